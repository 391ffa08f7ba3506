using System;
using System.IO;
using System.Linq;
using DalsaNor.Server;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using StandIn;

namespace DalsaNor.Tests
{
    /// <summary>
    /// A job run as a person runs it: the server stand-in on a free loopback port with a fresh store, the app on
    /// the phone stand-in, its saved files in a folder of the test's own, and a phone with no GPS fix or picture.
    /// </summary>
    public abstract class JobTest : IDisposable
    {
        protected readonly string Data = Directory.CreateTempSubdirectory("dalsanor-").FullName;
        protected readonly WebApplication Server = StandInServer.Start("http://127.0.0.1:0");
        protected readonly Phone Phone = new Phone();

        protected JobTest()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Data);
            DeviceState.ClearFix();
            DeviceState.Photo = null;
        }

        // The server's address as a person types it into "Enter Domain".
        protected string Domain => new Uri(Server.Urls.First()).Authority;

        // Starts the app as after an earlier session: the domain saved and, when given, the user's login too.
        protected string StartSaved(string user = null, string password = null)
        {
            File.WriteAllText(Path.Combine(Data, "ApiUrl.txt"), Domain);
            if (user != null)
            {
                File.WriteAllText(Path.Combine(Data, "notes1.txt"), user);
                File.WriteAllText(Path.Combine(Data, "notes2.txt"), password);
            }
            return Phone.Start();
        }

        // A service of the test's own that answers each route with the given body.
        protected static WebApplication Service(params (string route, string body)[] routes)
        {
            var builder = WebApplication.CreateBuilder();
            builder.WebHost.UseUrls("http://127.0.0.1:0");
            builder.Logging.ClearProviders();
            var service = builder.Build();
            foreach (var (route, body) in routes)
            {
                service.MapMethods(route, new[] { "GET", "POST" }, () => Results.Content(body, "application/json"));
            }
            service.Start();
            return service;
        }

        public void Dispose()
        {
            Server.StopAsync().Wait();
            Directory.Delete(Data, true);
        }
    }
}
