/*
 * Starts the app with no saved data and checks the first-run domain step. Saving an empty domain
 * only raises an alert and writes no file; saving text stores it in ApiUrl.txt and replaces the
 * domain form with the login form.
 */
using System;
using System.IO;
using StandIn;
using Xunit;

// The app and Xamarin.Forms keep process-wide state (Application.Current, the platform services, the saved files'
// paths): tests that start the app run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DalsaNor.Tests
{
    public class DomainJobTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own fresh temporary
        /// folder.
        /// </summary>
        readonly string _data = Directory.CreateTempSubdirectory("dalsanor-").FullName;

        public DomainJobTests()
        {
            // The app's saved files are placed under XDG_DATA_HOME, as the ApiUrl.txt checks show,
            // so they land in this test's folder.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _data);
        }

        /// <summary>
        /// Deletes the folder together with everything the app wrote into it.
        /// </summary>
        public void Dispose() => Directory.Delete(_data, true);

        [Fact]
        public void WithoutSavedDomainLoginPageAsksForItAndSavingItShowsTheLoginForm()
        {
            var phone = new Phone();

            var screen = phone.Start();
            Assert.StartsWith("== //LoginPage", screen);
            Assert.Contains("[1] Editor: (Enter Domain)", screen);
            Assert.Contains("[2] Button: Save URL", screen);
            Assert.DoesNotContain("User Name", screen);

            Assert.Contains("!! ALERT Info: Enter API Server Url.. ,", phone.Do("tap 2"));
            Assert.DoesNotContain("ALERT", phone.Do("ok"));
            Assert.False(File.Exists(Path.Combine(_data, "ApiUrl.txt")));

            phone.Do("type 1 127.0.0.1:5080");
            screen = phone.Do("tap 2");
            Assert.Contains("[1] Entry: (User Name)", screen);
            Assert.Contains("[2] Entry: (Password)", screen);
            Assert.Contains("[3] Button: Login", screen);
            Assert.DoesNotContain("Enter Domain", screen);
            // The file holds exactly the typed text, with nothing added.
            Assert.Equal("127.0.0.1:5080", File.ReadAllText(Path.Combine(_data, "ApiUrl.txt")));
        }
    }
}
