// Stand-in for the company's HR web service, the back end the DalsaNor app posts JSON to.
// Every route sits at the root and answers in the shape the app parses: lists as a JSON array of the
// app's model, saves as {"<Name>Result":{"Error":"...","Status":"Yes|No"}}. The work is done by Store.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DalsaNor.Models;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DalsaNor.Server
{
    public static class StandInServer
    {
        static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };

        /// <summary>`dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080` (that address when no --urls is given).</summary>
        public static void Main(string[] args)
        {
            Build(args).Run();
        }

        /// <summary>
        /// Starts a server with a fresh store read from data.json on url (port 0 picks a free port; app.Urls then
        /// holds the real address). Stop it with StopAsync.
        /// </summary>
        public static WebApplication Start(string url)
        {
            WebApplication app = Build(new[] { "--urls", url });
            app.Start();
            return app;
        }

        static WebApplication Build(string[] args)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
            if (string.IsNullOrEmpty(builder.Configuration["urls"]))
            {
                builder.WebHost.UseUrls("http://127.0.0.1:5080");
            }
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            WebApplication app = builder.Build();
            Store s = Store.Load(Path.Combine(Path.GetDirectoryName(typeof(StandInServer).Assembly.Location), "data.json"));

            void List(string name, Func<JObject, object> work)
            {
                app.MapPost("/" + name, (HttpRequest request) => Answer(request, s, work));
            }
            void Save(string name, Func<JObject, string> work)
            {
                app.MapPost("/" + name, (HttpRequest request) => Answer(request, s, body => Store.Reply(name, work(body))));
            }

            List("Login", b => s.Login(b.ToObject<Logindata>()));
            List("GetEmployee", b => s.GetEmployee(b.ToObject<EmployeeMaster>()));
            List("GetAnnouncement", b => s.GetAnnouncement());
            List("GetHolidayreport", b => s.GetHolidays(b.ToObject<ClsHoliday>()));
            List("Calender", b => s.Calendar(b.ToObject<Myclass>()));
            List("SammaryDetails", b => s.Summary(b.ToObject<Myclass>()));
            List("GetEmployeerRoster", b => s.Roster(b.ToObject<Myclass>()));
            List("Location", b => s.GetLocations(b.ToObject<EmpLocation>()));
            List("GetinsPunchInfo", b => s.GetPunches(b.ToObject<PunchDataInfo>()));
            List("GetMyPunchStatus", b => s.MyPunchStatus(b.ToObject<PunchStatus>()));
            List("GetRequestPunchStatus", b => s.RequestPunchStatus(b.ToObject<ReprotingPunch>()));
            List("GetLeaveBalance", b => s.LeaveBalance(b.ToObject<EmployeeMaster>()));
            List("GetMyLeaveStatus", b => s.MyLeaveStatus(b.ToObject<PunchStatus>()));
            List("GetRequestLeaveStatus", b => s.RequestLeaveStatus(b.ToObject<ReprotingPunch>()));
            List("CancleLeaveByUser", b => s.CancelLeave((string)b["account"], (string)b["selectedLV"]));
            Save("SaveAtt_Distance", b => s.SaveDistance(Part<JObject>(b, "AttDistance")));
            Save("insPunchInfo", b => s.SavePunch(Part<PunchDataInfo>(b, "punchinfo"), false));
            Save("insPunchInfo_Unauthorized", b => s.SavePunch(Part<PunchDataInfo>(b, "punchinfo"), true));
            Save("UpdateUserMaster", b => s.UpdatePassword(Part<Logindata>(b, "log")));
            Save("ForgetPassword", b => s.ForgetPassword(Part<Logindata>(b, "log")));
            Save("SaveManualPunchInfo", b => s.SaveManualPunch(Part<PunchDataInfo>(b, "punchinfo")));
            Save("PunchCancel", b => s.CancelManualPunch(Part<PunchDataInfo>(b, "log")));
            Save("SavePunchInfo", b => s.DecideManualPunch(Part<PunchDataInfo>(b, "punchinfo")));
            Save("SaveLeaveApplication", b => s.SaveLeave(Part<LeaveManage>(b, "leave")));
            Save("SaveLeaveStatus", b => s.DecideLeave(Part<PunchDataInfo>(b, "punchinfo")));
            Save("RegisterLocation", b => s.RegisterLocation(Part<JObject>(b, "location")));
            return app;
        }

        /// <summary>The record under the wrapper key the app puts round it ({"punchinfo": ...}); null when absent.</summary>
        static T Part<T>(JObject body, string key) where T : class
        {
            return (body.GetValue(key, StringComparison.OrdinalIgnoreCase) as JObject)?.ToObject<T>();
        }

        /// <summary>Reads the JSON (or form) body, does the work under the store's lock and writes the reply as JSON.</summary>
        static async Task<IResult> Answer(HttpRequest request, Store s, Func<JObject, object> work)
        {
            JObject body;
            if (request.HasFormContentType)
            {
                body = new JObject((await request.ReadFormAsync()).Select(p => new JProperty(p.Key, p.Value.ToString())));
            }
            else
            {
                string text = await new StreamReader(request.Body).ReadToEndAsync();
                // Dates stay text, so each route reads them in the format the app sends.
                body = string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Load(new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None });
            }
            object reply;
            lock (s)
            {
                reply = work(body);
            }
            return Results.Content(JsonConvert.SerializeObject(reply, Settings), "application/json");
        }
    }
}
