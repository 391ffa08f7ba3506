/*
 * Drives the attendance screens end to end through the Phone helper. String commands such as "go",
 * "tap", "date", "tab" and "check" return the rendered screen as text, and the assertions match
 * that text or read the calendar grid directly. Each test opens the app with StartSaved, and tests
 * that need a position set DeviceState's fix before that call. Some tests point
 * GlobalVariables.ApiUrl at a short-lived Service built from route and reply pairs, to get answers
 * the main server does not give, and stop it afterwards. Changes to globals and calls on pages run
 * inside Phone.Do(action).
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using DalsaNor.Models;
using DalsaNor.Views;
using Newtonsoft.Json;
using StandIn;
using Xamarin.Forms;
using Xunit;

namespace DalsaNor.Tests
{
    public class AttendanceJobTests : JobTest
    {
        /// <summary>
        /// Uses the same day format as the date labels on the punch screens, so screen text can be
        /// matched against the current day; month names follow the current culture.
        /// </summary>
        static string Today => DateTime.Now.ToString("dd-MMM-yyyy");

        // Where the calendar put a day's button: "row,column" (row 0 is the weekday header), or null.
        string Cell(string day)
        {
            // Takes the first button whose text equals the day; day numbers are unique within one
            // month's grid.
            var button = Phone.Page.FindByName<Grid>("AttCalenderGrid").Children.OfType<Button>().FirstOrDefault(b => b.Text == day);
            return button == null ? null : Grid.GetRow(button) + "," + Grid.GetColumn(button);
        }

        /// <summary>
        /// Counts every button in the calendar grid; the calendar tests compare it with the month's
        /// length, e.g. 31 for January.
        /// </summary>
        int Days => Phone.Page.FindByName<Grid>("AttCalenderGrid").Children.OfType<Button>().Count();

        [Fact]
        public void ViewAttendanceShowsTheCalendarSummaryAndDetailsOfTheChosenMonth()
        {
            StartSaved("1002", "pass1002");
            Assert.Contains("Tabs: 1 Calender* | 2 Summary | 3 Details", Phone.Do("go ViewAttendance"));
            // "date 2" sets element [2], the date picker, which reloads the calendar for that
            // month; the colour after a day button reflects that day's status.
            var screen = Phone.Do("date 2 2026-11-20");
            Assert.Contains("[2] Date: November-2026", screen);
            Assert.Contains("[4] Button: 1  [LightBlue]\n[5] Button: 2  [DarkGreen]", screen);
            Assert.Contains("[7] Button: 4  [LightGreen]\n[8] Button: 5  [Red]", screen);
            // Button 3 steps the month forward and button 1 steps it back: November plus one gives
            // December, then two steps back give October.
            Assert.Contains("[2] Date: December-2026", Phone.Do("tap 3"));
            Assert.Contains("[2] Date: October-2026", Phone.Do("tap 1") + Phone.Do("tap 1"));

            Phone.Do("tab 2");
            // These are the November 2026 summary counts; tapping 3 moves to December, whose
            // present count is 5.
            Assert.Contains("Present : | 3 | Absent : | 21 | Early Departure : | 0 | Late Arrival : | 1 | Leave : | 0 | Holiday : | 1 | Week Off : | 4",
                Phone.Do("date 2 2026-11-01"));
            Assert.Contains("Present : | 5 |", Phone.Do("tap 3"));

            Phone.Do("tab 3");
            // The date is set to 1 December and tap 1 goes back a month, so the details list shows
            // November rows such as the 3rd.
            Phone.Do("date 2 2026-12-01");
            screen = Phone.Do("tap 1");
            Assert.Contains("[2] Date: November-2026", screen);
            Assert.Contains("Date : 03-Nov-2026 | IN: 09:50 | OUT : 18:35 | Status : P | Work Hours : 08:45 | Late Arrival: 00:20 | Early Departure: 00:00", screen);
        }

        [Fact]
        public void MarkAttendancePostsAPhotoPunchAtAnAuthorisedPlaceAndListsIt()
        {
            // The fix is set before the app starts, so the punch page reads it when it opens.
            DeviceState.SetFix(12.9716, 77.5946);
            StartSaved("1002", "pass1002");
            var screen = Phone.Do("go MarkAttendance");
            Assert.Contains("[1] [ ]\nAuthorised to Punch\n[2] Button: Take Photo", screen);
            Assert.Contains("Latitude :\n12.9716\nLongitude :\n77.5946\nDate :\n" + Today, screen);
            Assert.Contains("[3] ( ) IN\n[4] ( ) OUT\n[5] Button: Punch Post", screen);
            // While the device has no photo, Take Photo adds no image; once DeviceState.Photo
            // holds bytes, the picture appears above the button.
            Assert.DoesNotContain("Image:", Phone.Do("tap 2"));
            DeviceState.Photo = new byte[] { 1, 2, 3 };
            Assert.Contains("Image: (picture)\n[2] Button: Take Photo", Phone.Do("tap 2"));
            // Selects the IN radio button before posting.
            Phone.Do("tap 3");
            Assert.Contains("!! ALERT RalriTorAttApp: Punches Post Successfully!  [ok: OK]", Phone.Do("tap 5"));
            Phone.Do("ok");
            // After tool item 1, the new punch is listed as row 6 with today's date, a time to the
            // second, and its picture.
            Assert.Matches(@"\[6\] " + Today + @" \d\d:\d\d:\d\d \| Image: \(picture\)", Phone.Do("tool 1"));
        }

        [Fact]
        public void RegisterLocationMakesTheFixAnAuthorisedPunchPlace()
        {
            // This position is far from the user's seeded authorised places; once it is
            // registered, the same fix passes the punch check without the box being ticked.
            DeviceState.SetFix(13.05, 77.7);
            StartSaved("1002", "pass1002");
            var screen = Phone.Do("go RegisterLocation");
            Assert.Contains("Latitude :\n13.05\nLongitude :\n77.7\nDateTime :\n" + Today, screen);
            Assert.Contains("Near 13.0500, 77.7000\n[1] Button: Register Location", screen);
            Assert.Contains("!! ALERT RalriTorAttApp: Location Registered Successfully!", Phone.Do("tap 1"));
            Phone.Do("ok");
            Phone.Do("go MarkAttendance");
            Assert.Contains("Punches Post Successfully!", Phone.Do("tap 5"));
        }

        /// <summary>
        /// Columns run from Monday (0) to Sunday (6), and day d has offset firstColumn + d − 1,
        /// giving row 1 + offset / 7 and column offset % 7. March 2026 starts on a Sunday (column
        /// 6), so the 31st has offset 36, which is row 6 and column 1.
        /// </summary>
        [Theory]
        [InlineData("2026-01-15", "1,3", "31", "5,5")] // Thursday
        [InlineData("2026-03-15", "1,6", "31", "6,1")] // Sunday, 31 days: the sixth week row
        [InlineData("2026-04-15", "1,2", "30", "5,3")] // Wednesday
        [InlineData("2026-05-15", "1,4", "31", "5,6")] // Friday
        [InlineData("2026-06-15", "1,0", "30", "5,1")] // Monday
        [InlineData("2026-08-15", "1,5", "31", "6,0")] // Saturday
        [InlineData("2026-09-15", "1,1", "30", "5,2")] // Tuesday
        public void CalendarPutsTheFirstUnderItsWeekdayAndTheRestInWeekRows(string date, string first, string last, string lastCell)
        {
            StartSaved("1002", "pass1002");
            Phone.Do("go ViewAttendance");
            Phone.Do("date 2 " + date);
            Assert.Equal(first, Cell("1"));
            Assert.Equal(lastCell, Cell(last));
            // Only the month's days are buttons in the grid, so the count equals the last day.
            Assert.Equal(int.Parse(last), Days);
        }

        [Fact]
        public void ShortCalendarReplyStartsUnderItsFirstDaysWeekdayAndEachStatusHasItsColour()
        {
            StartSaved("1002", "pass1002");
            Phone.Do("go ViewAttendance");
            // Thirteen statuses for 10 to 22 December 2026; " P " is padded, and CL and the empty
            // status have no colour in the expected text.
            var statuses = new[] { " P ", "POW", "POH", "A", "MIS", "WO", "STR", "OD", "H_OD", "H_CL", "HLD", "CL", "" };
            var reply = JsonConvert.SerializeObject(statuses.Select((s, i) => new ClsAttCalender { DCRC_DateOFFICE = "2026-12-" + (10 + i), DCRC_STATUS = s }));
            // A service that answers fewer days than the month has (the server stand-in always answers the whole month).
            var service = Service(("/Calender", reply));
            // LoadmyCalender is called on the tabbed page, the calendar page's parent, after
            // ApiUrl points at the short service.
            var screen = Phone.Do(() =>
            {
                GlobalVariables.ApiUrl = service.Urls.First();
                ((ViewAttendanceTabbedPage)Phone.Page.Parent).LoadmyCalender();
            });
            service.StopAsync().Wait();
            // Expected colours: P, POW and POH are DarkGreen; A is Red; MIS is LightGreen; WO, OD
            // and H_OD are LightBlue; STR is OrangeRed; H_CL is Gray; HLD is Green. Padding around
            // P does not change its colour.
            Assert.Contains("[4] Button: 10  [DarkGreen]\n[5] Button: 11  [DarkGreen]\n[6] Button: 12  [DarkGreen]\n[7] Button: 13  [Red]\n"
                + "[8] Button: 14  [LightGreen]\n[9] Button: 15  [LightBlue]\n[10] Button: 16  [OrangeRed]\n[11] Button: 17  [LightBlue]\n"
                + "[12] Button: 18  [LightBlue]\n[13] Button: 19  [Gray]\n[14] Button: 20  [Green]\n[15] Button: 21\n[16] Button: 22\n", screen);
            // 10 December 2026 is a Thursday, so it sits in column 3 of row 1. The 22nd has offset
            // 3 + 12 = 15, giving row 1 + 15 / 7 = 3 and column 15 % 7 = 1. Only the 13 days in
            // the reply get buttons.
            Assert.Equal("1,3", Cell("10"));
            Assert.Equal("3,1", Cell("22"));
            Assert.Equal(13, Days);
        }

        /// <summary>
        /// This subclass lets the test call DayInMonth; the instance is created inside Phone.Do.
        /// </summary>
        class CalendarRules : ViewAttendanceTabbedPage
        {
            public int Days(int month, int year) => DayInMonth(month, year);
        }

        [Fact]
        public void DaysInMonthFollowTheGregorianLeapRule()
        {
            StartSaved();
            CalendarRules page = null;
            Phone.Do(() => page = new CalendarRules());
            // 2024 is divisible by 4 and 2000 by 400, so both give 29 days. 1900 is divisible by
            // 100 but not by 400, so it gives 28, like 2026. Month 13 yields 30.
            Assert.Equal(new[] { 29, 29, 28, 28, 31, 30, 30 },
                new[] { (2, 2024), (2, 2000), (2, 1900), (2, 2026), (1, 2026), (11, 2026), (13, 2026) }.Select(m => page.Days(m.Item1, m.Item2)));
        }

        /// <summary>
        /// A thousandth of a degree of latitude is about 111 m, so 0.0013° north is about 145 m and
        /// 0.0020° is about 222 m, which fall on either side of the 200 m radius.
        /// </summary>
        [Theory]
        [InlineData(12.9729, 77.5946, false, "Punches Post Successfully!")] // 145 m from Head Office (radius 200 m)
        [InlineData(12.9736, 77.5946, false, "Your Punch Location Not Macth with Authorized Location!")] // 222 m
        [InlineData(12.9364, 77.6245, false, "Punches Post Successfully!")] // 133 m from the warehouse (150 m), far from Head Office
        [InlineData(12.9368, 77.6245, false, "Your Punch Location Not Macth with Authorized Location!")] // 178 m
        [InlineData(13.0500, 77.7000, true, "Punches Post Successfully!")] // far from both, "Authorised to Punch" ticked
        public void PunchIsAuthorisedInsideALocationsRadiusOrWhenTicked(double latitude, double longitude, bool tick, string alert)
        {
            DeviceState.SetFix(latitude, longitude);
            StartSaved("1002", "pass1002");
            Phone.Do("go MarkAttendance");
            // Ticking checkbox 1, "Authorised to Punch", lets the punch through whatever the
            // distance.
            if (tick)
            {
                Phone.Do("check 1");
            }
            Assert.Contains("!! ALERT RalriTorAttApp: " + alert + "  [ok: OK]", Phone.Do("tap 5"));
        }

        [Theory]
        [InlineData(false, "!! ALERT RalriTorAttApp: You have not any Authorised punch Location.!  [ok: OK]\n")]
        [InlineData(true, "Punch Time\nPhoto\n")]
        public void WithoutAuthorisedLocationsOnlyATickedPunchIsAuthorised(bool tick, string end)
        {
            DeviceState.SetFix(12.9716, 77.5946);
            StartSaved("1002", "pass1002");
            Phone.Do("go MarkAttendance");
            // A paycode the service has no locations for, nor an employee: it refuses the punch, and its reason
            // shows in the alert; unticked, the app also says there is no authorised location.
            Phone.Do(() => GlobalVariables.UserPaycode = "1099");
            if (tick)
            {
                Phone.Do("check 1");
            }
            Assert.Contains("!! ALERT RalriTorAttApp: Punches Not Post ! Error - Employee not found  [ok: OK]", Phone.Do("tap 5"));
            // After the refusal is dismissed, an unticked punch raises a second alert saying there
            // is no authorised location, while a ticked one returns to the page, whose text ends
            // with the punch list headers.
            Assert.EndsWith(end, Phone.Do("ok"));
        }

        [Theory]
        [InlineData("MarkPunch", "2", null, "[3] ")]
        [InlineData("MarkAttendance", "5", "3", "[6] ")]
        public void ATickedPunchIsPostedListedAndResetSoTheNextPunchIsCheckedAgain(string route, string punch, string radio, string row)
        {
            DeviceState.SetFix(13.05, 77.7); // far from both authorised locations
            StartSaved("1002", "pass1002");
            Phone.Do("go " + route);
            Phone.Do("check 1");
            if (radio != null)
            {
                Phone.Do("tap " + radio);
            }
            Assert.Contains("!! ALERT RalriTorAttApp: Punches Post Successfully!  [ok: OK]", Phone.Do("tap " + punch));
            var screen = Phone.Do("ok");
            // After a post the box is unticked again, and on the photo page IN and OUT are
            // cleared, so the same far position is refused on the next tap.
            Assert.Contains("[1] [ ]\nAuthorised to Punch", screen);
            // The punch list now holds a row, numbered 3 or 6 depending on the page.
            Assert.Contains(row, screen);
            if (radio != null)
            {
                Assert.Contains("[3] ( ) IN\n[4] ( ) OUT", screen);
            }
            Assert.Contains("!! ALERT RalriTorAttApp: Your Punch Location Not Macth with Authorized Location!", Phone.Do("tap " + punch));
        }

        [Theory]
        [InlineData("MarkPunch", "2")]
        [InlineData("MarkAttendance", "5")]
        public void APunchTheServiceRefusesOrAnswersEmptyIsNotShownAsPosted(string route, string punch)
        {
            DeviceState.SetFix(12.9716, 77.5946);
            StartSaved("1002", "pass1002");
            Phone.Do("go " + route);
            Phone.Do("check 1");
            Phone.Do(() => GlobalVariables.UserPaycode = "1099"); // no locations and no employee: the service refuses the punch
            Assert.Contains("!! ALERT RalriTorAttApp: Punches Not Post ! Error - Employee not found  [ok: OK]", Phone.Do("tap " + punch));
            Phone.Do("ok");
            // The second service accepts the punch route but answers with an empty body, which
            // must still be reported as not posted.
            var service = Service(("/Location", "[]"), ("/insPunchInfo", ""), ("/GetinsPunchInfo", "[]"));
            Phone.Do(() => GlobalVariables.ApiUrl = service.Urls.First());
            Phone.Do("check 1");
            var screen = Phone.Do("tap " + punch);
            service.StopAsync().Wait();
            Assert.Contains("!! ALERT RalriTorAttApp: Punches Not Post ! Error - ", screen);
        }

        [Theory]
        [InlineData("MarkPunch")]
        [InlineData("MarkAttendance")]
        public async Task MarkAttendanceTellsWhenTheServiceCannotBeReached(string route)
        {
            DeviceState.SetFix(12.9716, 77.5946);
            StartSaved("1002", "pass1002");
            // The server stops before the page opens, so its first load fails; the screen must
            // show the app's own "Faild" alert, not the unhandled-error text.
            await Server.StopAsync();
            var screen = Phone.Do("go " + route);
            Assert.Contains("!! ALERT Faild: ", screen);
            Assert.DoesNotContain("The app failed", screen);
        }

        [Fact]
        public void GeofencingIsReadFromTheConfigurationWhenItIsTheLastEntry()
        {
            StartSaved("1002", "pass1002");
            // A configuration reply that turns geofencing off.
            var service = Service(("/GetConfigList", "{\"Version\":\"1\",\"ISGeofencing\":\"N\"}"));
            foreach (var route in new[] { "MarkPunch", "MarkAttendance" })
            {
                Phone.Do("go " + route);
                Phone.Do(() =>
                {
                    // Forces "Y" first, so the assertion proves the value came from the reply.
                    GlobalVariables.IsGeoFencingCheck = "Y";
                    var url = GlobalVariables.ApiUrl;
                    // ApiUrl is swapped only for this call and then restored, so the next route
                    // still loads from the main server.
                    GlobalVariables.ApiUrl = service.Urls.First();
                    (Phone.Page as MarkAttendance)?.checkGeoFenc();
                    (Phone.Page as MarkAttendancePhoto)?.checkGeoFenc();
                    GlobalVariables.ApiUrl = url;
                });
                Assert.Equal("N", GlobalVariables.IsGeoFencingCheck);
            }
            service.StopAsync().Wait();
        }

        [Theory]
        [InlineData("MarkPunch", "2")]
        [InlineData("MarkAttendance", "5")]
        public void APunchAtTheOfficeIsAuthorisedOnAPhoneWithADecimalComma(string route, string punch)
        {
            var culture = CultureInfo.CurrentCulture;
            // de-DE writes decimals with a comma; the office fix must still be read correctly and
            // fall inside its radius.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                DeviceState.SetFix(12.9716, 77.5946);
                StartSaved("1002", "pass1002");
                Phone.Do("go " + route);
                Assert.Contains("!! ALERT RalriTorAttApp: Punches Post Successfully!  [ok: OK]", Phone.Do("tap " + punch));
            }
            finally
            {
                // Restored in finally, because the culture is process-wide and tests run one after
                // another.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void WithoutAFixNothingIsPostedOrRegisteredAndTheRefusalShows()
        {
            StartSaved("1002", "pass1002");
            var screen = Phone.Do("go MarkAttendance");
            // Without SetFix, the position and time labels stay blank.
            Assert.Contains("Latitude :\nLongitude :\nDate :\nTime :\n", screen);
            // Tapping Punch Post leaves the screen unchanged: no alert and no new row.
            Assert.Equal(screen, Phone.Do("tap 5"));

            Assert.Contains("!! ALERT Faild: No GPS fix", Phone.Do("go RegisterLocation"));
            Phone.Do("ok");
            // Registering without a fix still sends the request, and the service's refusal reason
            // is shown.
            Assert.Contains("!! ALERT RalriTorAttApp: Location Not Registered ! Error - Invalid latitude or longitude  [ok: OK]", Phone.Do("tap 1"));
        }
    }
}
