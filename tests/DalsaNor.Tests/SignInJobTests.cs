using System;
using System.IO;
using System.Threading.Tasks;
using DalsaNor.Views;
using Xamarin.Forms;
using Xunit;

namespace DalsaNor.Tests
{
    // The sign-in jobs: start and auto-login, Reset Domain, login, forgot password, change password, logout.
    public class SignInJobTests : JobTest
    {
        /// <summary>
        /// Gives null for an absent file, so a deleted login differs from an empty one.
        /// </summary>
        string Saved(string name) => File.Exists(Path.Combine(Data, name)) ? File.ReadAllText(Path.Combine(Data, name)) : null;

        /// <summary>
        /// Field 1 is the user name, 2 the password, and button 3 logs in.
        /// </summary>
        string Login(string user, string password)
        {
            Phone.Do("type 1 " + user);
            Phone.Do("type 2 " + password);
            return Phone.Do("tap 3");
        }

        [Fact]
        public void StartWithSavedLoginOfActiveUserOpensDashboard()
        {
            Assert.StartsWith("== //Dashboard", StartSaved("1002", "pass1002"));
        }

        [Fact]
        public void StartWithSavedLoginOfInactiveUserAlertsThenShowsLoginPage()
        {
            // The saved login of the inactive paycode 1003 is refused at start with an alert.
            Assert.Contains("!! ALERT Info: you Are Inactive", StartSaved("1003", "pass1003"));
            var screen = Phone.Do("ok");
            Assert.StartsWith("== //LoginPage", screen);
            Assert.Contains("[1] Entry: (User Name)", screen);
        }

        [Fact]
        public void StartWithoutSavedLoginShowsLoginForm()
        {
            var screen = StartSaved();
            Assert.StartsWith("== //LoginPage", screen);
            Assert.Contains("[3] Button: Login", screen);
        }

        [Fact]
        public void ResetDomainShowsDomainFormWithSavedText()
        {
            StartSaved();
            // Button 4 is Reset Domain; the editor holds the domain StartSaved wrote, and button 2
            // goes back.
            var screen = Phone.Do("tap 4");
            Assert.Contains("[1] Editor: " + Domain, screen);
            Assert.DoesNotContain("User Name", screen);
            Assert.Contains("[1] Entry: (User Name)", Phone.Do("tap 2"));
        }

        [Fact]
        public void LoginOpensDashboardAndNextStartSignsInByItself()
        {
            StartSaved();
            Assert.StartsWith("== //Dashboard", Login("1002", "pass1002"));
            // A successful login writes both files, and the next Start uses them to reach the
            // dashboard.
            Assert.Equal("1002", Saved("notes1.txt"));
            Assert.Equal("pass1002", Saved("notes2.txt"));
            Assert.StartsWith("== //Dashboard", Phone.Start());
        }

        [Fact]
        public void LoginWithSpaceAfterPasswordSavesWhatItSentSoNextStartSignsIn()
        {
            StartSaved();
            Phone.Do("type 1 1002");
            // The trailing space is set on the entry's Text directly rather than typed.
            Phone.Do(() => Phone.Page.FindByName<Entry>("Txt_Password").Text = "pass1002 ");
            Assert.StartsWith("== //Dashboard", Phone.Do("tap 3"));
            Assert.StartsWith("== //Dashboard", Phone.Start());
        }

        // The other login handler (no button calls it) with a field never typed into.
        [Theory]
        [InlineData(null, "Error: Please Enter User Name")]
        [InlineData("1002", "Error: Please Enter Password")]
        public void OtherLoginHandlerAsksForUntouchedField(string user, string alert)
        {
            // A null user means neither field is typed into.
            StartSaved();
            if (user != null)
            {
                Phone.Do("type 1 " + user);
            }
            Assert.Contains("!! ALERT " + alert, Phone.Do(() => ((LoginPage)Phone.Page).Button_Clicked(null, EventArgs.Empty)));
        }

        [Fact]
        public async Task SignInJobsTellWhenTheServiceCannotBeReached()
        {
            StartSaved("1002", "pass1002");
            Phone.Do("go Change Password");
            // The service stops after the page opens, so only the update meets the outage.
            await Server.StopAsync();
            Phone.Do("type 1 new1002");
            Assert.Contains("!! ALERT RalriTorAttApp: Update Password ! Error - Server Connection Error", Phone.Do("tap 3"));
            Phone.Do("ok");
            // The failed update leaves the saved password as it was.
            Assert.Equal("pass1002", Saved("notes2.txt"));
            // Auto-login is run on the current shell directly.
            Assert.Contains("!! ALERT Info: Server Connection Error.", Phone.Do(() => ((AppShell)Shell.Current).getAutologin()));
            Phone.Do("ok");

            Assert.Contains("!! ALERT Info: Server Connection Error.", Phone.Start());
            Assert.StartsWith("== //LoginPage", Phone.Do("ok"));
            // After the start falls back to the login page, the login button reports the outage
            // with a different message.
            Assert.Contains("!! ALERT Info: Connection refused", Login("1002", "pass1002"));
        }

        [Theory]
        [InlineData("", "", "Error: Please Enter User Name")]
        [InlineData("1002", "", "Error: Please Enter Password")]
        [InlineData("1002", "pass1001", "Info: Please enter Correct UserID And Password")]
        public void LoginRefusedAlertsAndSavesNothing(string user, string password, string alert)
        {
            StartSaved();
            Phone.Do("type 1 " + user);
            Phone.Do("type 2 " + password);
            Assert.Contains("!! ALERT " + alert, Phone.Do("tap 3"));
            Assert.StartsWith("== //LoginPage", Phone.Do("ok"));
            // A refused login writes no user name file.
            Assert.Null(Saved("notes1.txt"));
        }

        [Fact]
        public void ForgetPasswordOfKnownUserGetsServiceSuccess()
        {
            StartSaved();
            // Button 5 opens the forgot-password page under the login route; field 1 takes the
            // user and button 2 sends.
            Assert.StartsWith("== //LoginPage/ForgetPassword", Phone.Do("tap 5"));
            Phone.Do("type 1 1002");
            Assert.Contains("!! ALERT Info: Password request sent Successfully!", Phone.Do("tap 2"));
        }

        [Theory]
        [InlineData("", "Error: Please Enter User Name")]
        [InlineData("9999", "Info: Forget Password ! Error - User name not found")]
        public void ForgetPasswordRefusedShowsWhy(string user, string alert)
        {
            StartSaved();
            Phone.Do("tap 5");
            Phone.Do("type 1 " + user);
            Assert.Contains("!! ALERT " + alert, Phone.Do("tap 2"));
        }

        [Fact]
        public void ChangedPasswordIsSavedAndNeededByNextLogin()
        {
            StartSaved("1002", "pass1002");
            var screen = Phone.Do("go Change Password");
            // Carriage returns are removed so the label and value lines match across line-ending
            // styles.
            Assert.Contains("User Name :\n1002\nPaycode :\n1002", screen.Replace("\r", ""));
            Phone.Do("type 1 new1002");
            Assert.Contains("!! ALERT RalriTorAttApp: Password Upated Successfully!", Phone.Do("tap 3"));
            Phone.Do("ok");
            // The new password replaces the saved one, and the next start signs in with it.
            Assert.Equal("new1002", Saved("notes2.txt"));
            Assert.StartsWith("== //Dashboard", Phone.Start());

            Phone.Do("menu Logout");
            Phone.Do("yes");
            // After logout the old password is refused and the new one accepted.
            Assert.Contains("Please enter Correct UserID And Password", Login("1002", "pass1002"));
            Phone.Do("ok");
            Assert.StartsWith("== //Dashboard", Login("1002", "new1002"));
        }

        [Fact]
        public void ChangePasswordRefusedByServiceShowsItsErrorAndKeepsSavedLogin()
        {
            StartSaved("1002", "pass1002");
            Phone.Do("go Change Password");
            // With the new password left empty, the update is refused and the saved login is kept.
            Assert.Contains("!! ALERT RalriTorAttApp: Update Password ! Error - Password is empty", Phone.Do("tap 3"));
            Assert.Equal("pass1002", Saved("notes2.txt"));
        }

        /// <summary>
        /// Logout comes from the flyout on the starting screen, or from the Holiday page's first
        /// toolbar item.
        /// </summary>
        [Theory]
        [InlineData("show", "menu Logout")]
        [InlineData("go Holiday", "tool 1")]
        public void LogoutAsksAndYesDeletesSavedLoginAndShowsLoginPage(string page, string logout)
        {
            StartSaved("1002", "pass1002");
            // The first line holds the route, which is used to check that no keeps the page.
            var before = Phone.Do(page).Split('\n')[0];
            Assert.Contains("!! ALERT Warning: Are you sure you want to logout this application", Phone.Do(logout));
            Assert.StartsWith(before, Phone.Do("no"));
            Assert.Equal("1002", Saved("notes1.txt"));

            Phone.Do(logout);
            Assert.StartsWith("== //LoginPage", Phone.Do("yes"));
            // Yes deletes both saved files, so the next start shows the login page.
            Assert.Null(Saved("notes1.txt"));
            Assert.Null(Saved("notes2.txt"));
            Assert.StartsWith("== //LoginPage", Phone.Start());
        }
    }
}
