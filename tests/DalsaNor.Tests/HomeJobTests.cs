/*
 * Covers the dashboard and the screens reached from it, comparing the rendered text with what the
 * service answers. Reply posts a JSON body to a route and deserialises the list, so expected
 * names, dates and counts come from that data rather than being written out. Failure cases stop
 * Server first, use a short-lived Service, or switch to a paycode the service has no employee for.
 * Culture changes are undone in finally because the culture is process-wide.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DalsaNor.Models;
using DalsaNor.Views;
using Newtonsoft.Json;
using StandIn;
using Xamarin.Forms;
using Xunit;

namespace DalsaNor.Tests
{
    public class HomeJobTests : JobTest
    {
        // What the service answers the app on a route, to hold the screen against.
        List<T> Reply<T>(string route, object body) =>
            JsonConvert.DeserializeObject<List<T>>(new HttpClient().PostAsync("http://" + Domain + "/" + route,
                new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result);

        [Fact]
        public void DashboardShowsTheCardAndAnnouncementsAndEachTileOpensItsSection()
        {
            DeviceState.SetFix(12.9716, 77.5946);
            var screen = StartSaved("1002", "pass1002");
            Assert.StartsWith("== //Dashboard  DASHBOARD", screen);
            Assert.Contains("- Image: (picture) | Department : | Operations | Designation : | Field Engineer | Division : | Bengaluru", screen);
            foreach (var a in Reply<ClsAnnouncement>("GetAnnouncement", new ClsAnnouncement()))
            {
                // Each announcement date is reparsed and shown as dd-MMM-yyyy, one line per
                // announcement.
                Assert.Contains("- " + DateTime.Parse(a.DCN_CREATEDDATE).ToString("dd-MMM-yyyy") + " | " + a.DCN_MESSAGE + "\n", screen);
            }
            // The tiles are numbered 1 to 8 in this order; each tap must open its route, and "go
            // Dashboard" returns before the next tap.
            var routes = new[] { "Profile", "ViewAttendance", "Holiday", "PaySlip", "MarkAttendance", "ManageLeave", "ManageMissedPunch", "RegisterLocation" };
            for (var i = 0; i < routes.Length; i++)
            {
                Assert.StartsWith("== //" + routes[i], Phone.Do("tap " + (i + 1)));
                Assert.StartsWith("== //Dashboard", Phone.Do("go Dashboard"));
            }
        }

        [Fact]
        public void MyProfileShowsEveryFieldAndThePhoto()
        {
            StartSaved("1002", "pass1002");
            Assert.Contains("[1] Image: (picture) | BioID | 1002 | PayCode | 1002 | Name | Ravi Kumar | Date Of Birth | 05-Aug-1990"
                + " | Date Of Join | 15-Jan-2018 | Company | Dalsa Nor Industries | Department | Operations | Location | Bengaluru"
                + " | Degination | Field Engineer | Present Address | 12 MG Road Bengaluru | Permanent Address | 12 MG Road Bengaluru"
                + " | Gender | Male | Pan No. | BCDPK2345L | Aadhar No. | 4321 8765 1002 | PF No. | KA/BLR/1002 | ESIC No. | 51001002\n",
                Phone.Do("go My Profile"));
        }

        [Fact]
        public void HolidayListShowsTheEmployeesHolidaysAndItsLogoutAsksFirst()
        {
            StartSaved("1002", "pass1002");
            var screen = Phone.Do("go Holiday");
            var holidays = Reply<ClsHoliday>("GetHolidayreport", new ClsHoliday { EMPM_BioID = "1002" });
            Assert.NotEmpty(holidays);
            // Each holiday row ends its line with the date, the day and the reason; the "] "
            // prefix ties the match to a list row.
            Assert.All(holidays, h => Assert.Contains("] " + h.DCHM_date + " | " + h.DayOfMonth + " | " + h.DCHM_Reason + "\n", screen));
            // Tool item 1 asks to log out; answering "no" keeps the user on Holiday.
            Assert.Contains("!! ALERT Warning: Are you sure you want to logout this application  [yes: Yes, no: No]", Phone.Do("tool 1"));
            Assert.StartsWith("== //Holiday", Phone.Do("no"));
        }

        [Fact]
        public void PayslipOpensWithItsPlaceholder()
        {
            StartSaved("1002", "pass1002");
            // "go Payslip" lands on the PaySlip route, whose page shows only its placeholder text.
            Assert.EndsWith("\nWelcome to Xamarin.Forms!\n", Phone.Do("go Payslip"));
            Assert.StartsWith("== //PaySlip", Phone.Screen);
        }

        // The unlinked screens, opened as the app's routes would open them.

        [Theory]
        [InlineData("AttendancePage")]
        [InlineData("DashboardN")]
        public void CalendarScreensShowThisMonthAndItsSummary(string page)
        {
            StartSaved("1002", "pass1002");
            var screen = Phone.Do("go " + page);
            // More than four Ms gives the full month name, and the header puts two spaces before
            // the year.
            Assert.Contains("\n" + string.Format("{0:MMMMMMM  yyyy}", DateTime.Now) + "\n", screen);
            var days = Enumerable.Range(1, DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month));
            var buttons = screen.Split('\n').Where(l => l.Contains("] Button: ")).Select(l => l.Split("Button: ")[1].Split("  [")[0]);
            // Leaving out the "<" and ">" arrows, the buttons must be exactly 1 to the month's
            // last day, in order.
            Assert.Equal(days.Select(d => d.ToString()), buttons.Where(b => b != "<" && b != ">"));
            // The summary reply holds a single row for the paycode, and its present and absent
            // counts must appear on screen.
            var s = Reply<ClsAttSummary>("SammaryDetails", new Myclass { DCRC_PayCode = "1002" }).Single();
            Assert.Contains("] Present : | " + s.DCRC_PersentValue + " | Absent : | " + s.DCRC_AbsentValue + " | ", screen);
        }

        // The day buttons a calendar screen shows, without its month arrows.
        static IEnumerable<string> DayButtons(string screen) => screen.Split('\n').Where(l => l.Contains("] Button: "))
            .Select(l => l.Split("Button: ")[1].Split("  [")[0]).Where(b => b != "<" && b != ">");

        // Answers each alert a command raises; returns every screen shown on the way.
        string WithAlerts(string command)
        {
            var screens = Phone.Do(command);
            // Loops because answering one alert may raise another, and stops when the current
            // screen shows none.
            while (Phone.Screen.Contains("!! ALERT"))
            {
                screens += Phone.Do("ok");
            }
            return screens;
        }

        [Theory]
        [InlineData("ViewAttendance")]
        [InlineData("AttendancePage")]
        [InlineData("DashboardN")]
        public async Task CalendarScreensTellWhenTheServiceCannotBeReached(string page)
        {
            StartSaved("1002", "pass1002");
            await Server.StopAsync();
            var screens = WithAlerts("go " + page);
            // Each calendar screen must report the failure in an Info alert rather than crash.
            Assert.Contains("!! ALERT Info: Not found  ", screens);
            Assert.DoesNotContain("!! The app failed", screens);
        }

        [Theory]
        [InlineData("ViewAttendance")]
        [InlineData("AttendancePage")]
        [InlineData("DashboardN")]
        public void CalendarScreensPutTheFirstUnderItsWeekdayOnAThaiPhone(string page)
        {
            StartSaved("1002", "pass1002");
            var culture = CultureInfo.CurrentCulture;
            // Thai phones count years in the Buddhist era.
            CultureInfo.CurrentCulture = new CultureInfo("th-TH");
            string screen;
            try
            {
                // Only the navigation runs under th-TH; the culture is restored before the
                // assertions, so a failing assertion cannot leave it set.
                screen = Phone.Do("go " + page);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
            Assert.DoesNotContain("!!", screen);
            Assert.Equal(Enumerable.Range(1, DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month)).Select(d => d.ToString()), DayButtons(screen));
            var first = Phone.Page.FindByName<Grid>("AttCalenderGrid").Children.OfType<Button>().Single(b => b.Text == "1");
            // Columns run from Monday (0) to Sunday (6): (DayOfWeek + 6) % 7 maps Sunday (0) to 6
            // and Wednesday (3) to (3 + 6) % 7 = 2.
            Assert.Equal(((int)new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).DayOfWeek + 6) % 7, Grid.GetColumn(first));
        }

        [Fact]
        public void AttendancePageShowsNoDaysForAMonthTheServiceHasNone()
        {
            StartSaved("1002", "pass1002");
            Assert.NotEmpty(DayButtons(Phone.Do("go AttendancePage")));
            // A paycode the service has no employee for: it answers every month with an empty list.
            Phone.Do(() => GlobalVariables.UserPaycode = "1099");
            // Button 2 moves to the next month; the header must name that month, and no day
            // buttons are drawn.
            var screen = Phone.Do("tap 2");
            Assert.Contains("\n" + string.Format(CultureInfo.InvariantCulture, "{0:MMMMMMM  yyyy}", DateTime.Now.AddMonths(1)) + "\n", screen);
            Assert.Empty(DayButtons(screen));
        }

        [Fact]
        public void AttendIdCalendarPutsTheFirstUnderItsWeekday()
        {
            StartSaved("1002", "pass1002");
            Phone.Do("go ViewAttendance");
            Phone.Do("go Dashboard");
            // The calendar of a stored AttendID: April 2026, whose 1st is a Wednesday.
            var reply = JsonConvert.SerializeObject(Enumerable.Range(1, 30).Select(d => new ClsAttendCalendar { DayOfMonth = d, Date = new DateTime(2026, 4, d) }));
            // The route template takes the id and the month in the path; the reply covers every
            // day of April 2026.
            var service = Service(("/GetAttendCalendar/GetAttendDetails/{id}/{month}", reply));
            Phone.Do(() =>
            {
                GlobalVariables.ApiUrl = service.Urls.First();
                // AttendID is stored in the application properties before ViewAttendance is opened
                // again.
                Application.Current.Properties["AttendID"] = "1002";
            });
            Phone.Do("go ViewAttendance");
            service.StopAsync().Wait();
            // Where a day's label is, "row,column": the weeks start at row 2, Sunday in column 1.
            string Cell(int day)
            {
                var label = Phone.Page.FindByName<Grid>("AttCalenderGrid").Children.OfType<Label>().Single(l => (l.BindingContext as ClsAttendCalendar)?.DayOfMonth == day);
                return Grid.GetRow(label) + "," + Grid.GetColumn(label);
            }
            // April 1 2026 is a Wednesday, so with Sunday in column 1 it sits in column 4. The
            // 4th, a Saturday, is in column 7, and the 5th, a Sunday, starts row 3. The 30th is
            // the Thursday of the fifth week, row 6 and column 5.
            Assert.Equal(new[] { "2,4", "2,7", "3,1", "6,5" }, new[] { 1, 4, 5, 30 }.Select(Cell));
        }

        [Fact]
        public void MarkAttendanceShowsTheFixAndTodaysPunches()
        {
            DeviceState.SetFix(12.9716, 77.5946);
            StartSaved("1002", "pass1002");
            var screen = Phone.Do("go MarkPunch");
            Assert.Contains("Latitude :\n12.9716\nLongitude :\n77.5946\nDate :\n" + DateTime.Now.ToString("dd-MMM-yyyy") + "\n", screen);
            // Reads the date and time shown on the page and parses them together, so the listed
            // punch can be compared to the second.
            var posted = DateTime.Parse(screen.Split("Date :\n")[1].Split('\n')[0] + " " + screen.Split("Time :\n")[1].Split('\n')[0]);
            Assert.Contains("!! ALERT RalriTorAttApp: Punches Post Successfully!", Phone.Do("tap 2"));
            Phone.Do("ok");
            // The punch list shows the posted time as yyyy-MM-dd HH:mm:ss, equal to the time shown
            // when the page opened.
            Assert.EndsWith("Punch Time\n[3] " + posted.ToString("yyyy-MM-dd HH:mm:ss") + "\n", Phone.Do("go MarkPunch"));
        }

        [Fact]
        public void AuthPunchLocListShowsTheUsersAuthorisedLocations()
        {
            StartSaved("1002", "pass1002");
            Assert.EndsWith("Name\nAddress\n[1] Head Office | Address\n[2] Koramangala Warehouse | Address\n",
                Phone.Do("go AuthPunchLocList"));
        }

        [Fact]
        public void ErrorShowsItsTwoEntries()
        {
            StartSaved();
            // With no saved login the app stays on LoginPage, so the relative route "Error" is
            // pushed on top of it.
            var screen = Phone.Do(() => Shell.Current.GoToAsync("Error"));
            Assert.StartsWith("== //LoginPage/Error", screen);
            Assert.EndsWith("Welcome to Xamarin.Forms! Error\n[1] Entry: (Custom Entry)\n[2] Entry: (I'm an entry)\n", screen);
        }

        // The rules those screens rest on.

        [Theory]
        [InlineData("1001", "pass1001")]
        [InlineData("1002", "pass1002")]
        public void ProfilePhotoIsTheEmployeesPictureFromTheReply(string user, string password)
        {
            StartSaved(user, password);
            Phone.Do("go My Profile");
            byte[] shown = null;
            Phone.Do(() =>
            {
                // Takes the list view's first templated cell, whose layout's first child is the
                // profile image.
                var cell = (ViewCell)((ITemplatedItemsView<Cell>)Phone.Page.FindByName<ListView>("LvEmpDetailList")).TemplatedItems[0];
                var source = (StreamImageSource)((Image)((StackLayout)cell.View).Children[0]).Source;
                var stream = new MemoryStream();
                // Copies the image's stream into bytes; this runs inside Phone.Do, alongside the
                // page objects.
                source.Stream(CancellationToken.None).Result.CopyTo(stream);
                shown = stream.ToArray();
            });
            // The shown bytes must equal the base64-decoded profile data the service returns for
            // that paycode.
            Assert.Equal(Convert.FromBase64String(Reply<EmployeeMaster>("GetEmployee", new EmployeeMaster { EMPM_PayCode = user }).Single().EMPM_ProfileData), shown);
        }

        [Theory]
        [InlineData("1001", "pass1001", false)]
        [InlineData("1002", "pass1002", true)]
        public void MarkAttendanceOffersTheAuthorisedBoxOnlyToAuthorisedEmployees(string user, string password, bool offered)
        {
            DeviceState.SetFix(12.9716, 77.5946);
            StartSaved(user, password);
            var screen = Phone.Do("go MarkPunch");
            // Here only 1002 is offered the "Authorised to Punch" box; 1001 is not.
            Assert.Equal(offered, screen.Contains("Authorised to Punch"));
        }

        [Fact]
        public void MarkAttendanceWithoutAFixPostsNothing()
        {
            StartSaved("1002", "pass1002");
            var screen = Phone.Do("go MarkPunch");
            Assert.Contains("Latitude :\nLongitude :\nDate :\nTime :\n", screen);
            // With no fix, tapping Punch Post raises no alert, and the service then holds no punch
            // for 1002.
            Assert.DoesNotContain("ALERT", Phone.Do("tap 2"));
            Assert.Empty(Reply<PunchDataInfo>("GetinsPunchInfo", new PunchDataInfo { RAPD_BioID = "1002" }));
        }

        [Fact]
        public async Task HolidayListTellsWhenTheServiceCannotBeReached()
        {
            StartSaved("1002", "pass1002");
            await Server.StopAsync();
            var screen = Phone.Do("go Holiday");
            Assert.Contains("!! ALERT Info: Not found  ", screen);
            // The text between the page title and the alert must contain no list rows.
            Assert.DoesNotContain("] ", screen.Split("Holiday\n")[1].Split("!!")[0]);
        }
    }
}
