using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using StandIn;
using Xunit;

namespace DalsaNor.Tests
{
    // Manage Missed Punch and Manage Leave, as employee 1002 and as his manager 1001.
    public class LeaveJobTests : JobTest
    {
        // The flyout's Logout, then the login form, as a person switches users on the phone.
        string SignIn(string user)
        {
            // Logout asks first; the yes closes that alert so the login form's fields can be typed
            // into.
            Phone.Do("menu Logout");
            Phone.Do("yes");
            Phone.Do("type 1 " + user);
            // Every seeded user's password is pass followed by the paycode, so only the user is
            // passed in.
            Phone.Do("type 2 pass" + user);
            return Phone.Do("tap 3");
        }

        // The screen's line holding the text (a list row), and the number of a button on it.
        static string Row(string screen, string text) => screen.Split('\n').Single(l => l.Contains(text));

        /// <summary>
        /// Reads the number out of the row's "[n] Button: name" marker, so it only works on a row
        /// that shows the named button.
        /// </summary>
        static string Tap(string row, string button) => "tap " + Regex.Match(row, @"\[(\d+)\] Button: " + button).Groups[1].Value;

        /// <summary>
        /// Runs a command that must raise the given alert, answers it, and returns the screen left
        /// after the answer.
        /// </summary>
        string Answer(string command, string alert, string answer)
        {
            Assert.Contains("!! ALERT " + alert, Phone.Do(command));
            return Phone.Do(answer);
        }

        [Fact]
        public void MissedPunchIsAppliedCancelledApprovedAndShowsInAttendance()
        {
            StartSaved("1002", "pass1002");
            Phone.Do("go Manage Missed Punch");
            // Fields 1 to 3 are the punch's date, time and reason, and button 4 posts. The second
            // post changes only the time, so the two punches differ by time alone.
            Phone.Do("date 1 2026-12-09");
            Phone.Do("time 2 09:00");
            Phone.Do("type 3 Gate reader was down");
            Answer("tap 4", "RalriTorAttApp: Punch Post Successfully!", "ok");
            Phone.Do("time 2 18:00");
            Answer("tap 4", "RalriTorAttApp: Punch Post Successfully!", "ok");

            // Tab 2 is the employee's own list. The evening punch is picked by its time, because
            // that text occurs in only one row.
            var screen = Phone.Do("tab 2");
            Assert.Contains("PunchDateTime : 09-Dec-2026 09:00:00 | Reason : Gate reader was down | Status : Pending | ", screen);
            // Cancelling a punch asks for confirmation first; the success alert follows only after
            // yes.
            Assert.Contains("!! ALERT Warning: Are you sure to Cancle this Punch", Phone.Do(Tap(Row(screen, "18:00:00"), "Cancle")));
            screen = Answer("yes", "RalriTorAttApp: Punch Cancel Successfully!", "ok");
            Assert.DoesNotContain("18:00:00", screen);

            // As manager, tab 3 lists the requests; the row is found by paycode, name, designation
            // and punch time together.
            SignIn("1001");
            Phone.Do("go Manage Missed Punch");
            screen = Phone.Do("tab 3");
            var row = Row(screen, "Paycode: 1002 | Name : Ravi Kumar | Designation : Field Engineer | PunchDateTime : 09-Dec-2026 09:00:00");
            Assert.Contains("!! ALERT Warning: Are you sure to Approve this Punch", Phone.Do(Tap(row, "Approved")));
            // After the alert, the approved request is gone from the list that is shown.
            Assert.DoesNotContain("09-Dec-2026", Answer("yes", "RalriTorAttApp: Punch Approved Successfully!", "ok"));

            SignIn("1002");
            Phone.Do("go View Attendance");
            // Setting the month marks the approved punch's day with a LightGreen calendar button.
            Assert.Contains("Button: 9  [LightGreen]", Phone.Do("date 2 2026-12-01"));
            Phone.Do("tab 3");
            // Setting the month again loads tab 3's list, where the punch shows as the IN time
            // with status MIS.
            Assert.Contains("Date : 09-Dec-2026 | IN: 09:00 | OUT : | Status : MIS", Phone.Do("date 2 2026-12-01"));
        }

        [Fact]
        public void LeaveIsAppliedCancelledApprovedAndShowsInCalendar()
        {
            StartSaved("1002", "pass1002");
            Assert.StartsWith("== //ManageLeave  Application", Phone.Do("go Manage Leave"));
            var screen = Phone.Do("tab 2");
            Assert.StartsWith("== //ManageLeave  Balance", screen);
            Assert.Contains("Code : CL | Leave : Casual Leave", screen);
            Phone.Do("tab 1");
            // Fields 1 and 2 are the from and to dates, 3 the reason and 4 posts; each leave lasts
            // one day.
            Phone.Do("date 1 2026-12-11");
            Phone.Do("date 2 2026-12-11");
            Phone.Do("type 3 Viral fever");
            Answer("tap 4", "RalriTorAttApp: Leave Post Successfully!", "ok");
            Phone.Do("date 1 2026-12-28");
            Phone.Do("date 2 2026-12-28");
            Phone.Do("type 3 Bank work");
            Answer("tap 4", "RalriTorAttApp: Leave Post Successfully!", "ok");

            screen = Phone.Do("tab 3");
            Assert.StartsWith("== //ManageLeave  Status", screen);
            Assert.Contains("FromDate : 11-Dec-2026 00:00:00 | ToDate : 11-Dec-2026 00:00:00", screen);
            // Unlike a punch, cancelling a leave asks nothing first and goes straight to its own
            // alert.
            Answer(Tap(Row(screen, "Bank work"), "Cancle"), "ระบบแจ้งเตือน: Leave application cancelled", "ok");
            // Tab 3 is reloaded; Phone.Screen is the screen that reload left.
            Assert.Contains("Viral fever", Phone.Do("tab 3"));
            Assert.DoesNotContain("Bank work", Phone.Screen);

            SignIn("1001");
            Phone.Do("go Manage Leave");
            screen = Phone.Do("tab 4");
            var row = Row(screen, "Paycode: 1002 | Name : Ravi Kumar | Designation : Field Engineer | PunchDateTime : 11-Dec-2026 00:00:00 | Reason : CL Viral fever | Status : Pending");
            Assert.Contains("!! ALERT Warning: Are you sure to Approve this Leave", Phone.Do(Tap(row, "Approved")));
            Assert.DoesNotContain("Viral fever", Answer("yes", "RalriTorAttApp: Leave Approved Successfully!", "ok"));

            SignIn("1002");
            Phone.Do("go View Attendance");
            // The leave day's calendar button ends its line with no colour marker.
            Assert.Contains("Button: 11\n", Phone.Do("date 2 2026-12-01"));
            Phone.Do("tab 3");
            // The leave day has no IN or OUT and takes the leave code as its status.
            Assert.Contains("Date : 11-Dec-2026 | IN: | OUT : | Status : CL", Phone.Do("date 2 2026-12-01"));
        }

        // The seeded applications, one of each status (null: none), as each tab's row shows them. The tab opens
        // on Pending; the radios then ask for Y, E and ALL; only a pending row carries Cancel or Approve.
        [Theory]
        [InlineData("1002", "Manage Missed Punch", 2,
            "Apply DateTime : 08-Dec-2026 09:35:00 | PunchDateTime : 07-Dec-2026 18:30:00 | Reason : Forgot to punch out | Status : Pending",
            "Apply DateTime : 11-Dec-2026 09:10:00 | PunchDateTime : 10-Dec-2026 18:30:00 | Reason : Phone battery died | Status : Approved",
            "Apply DateTime : 11-Dec-2026 19:00:00 | PunchDateTime : 11-Dec-2026 09:30:00 | Reason : Was at the client site | Status : Not Approved")]
        [InlineData("1001", "Manage Missed Punch", 3,
            "PunchDateTime : 07-Dec-2026 18:30:00 | Reason : Forgot to punch out | Status : Pending",
            "PunchDateTime : 10-Dec-2026 18:30:00 | Reason : Phone battery died | Status : Approved",
            "PunchDateTime : 11-Dec-2026 09:30:00 | Reason : Was at the client site | Status : Not Approved")]
        [InlineData("1002", "Manage Leave", 3,
            "Apply Date : 12-Dec-2026 11:00:00 | FromDate : 21-Dec-2026 00:00:00 | ToDate : 22-Dec-2026 00:00:00 | Leave : Travel home",
            "Apply Date : 28-Nov-2026 10:00:00 | FromDate : 03-Dec-2026 00:00:00 | ToDate : 03-Dec-2026 00:00:00 | Leave : Family function",
            null)]
        [InlineData("1001", "Manage Leave", 4,
            "Paycode: 1002 | Name : Ravi Kumar | Designation : Field Engineer | PunchDateTime : 2026-12-21 to 2026-12-22 | Reason : EL Travel home | Status : Pending",
            "PunchDateTime : 03-Dec-2026 00:00:00 | Reason : CL Family function | Status : Approved",
            "Paycode: 1003 | Name : Sunil Das | Designation : Store Keeper | PunchDateTime : 2026-11-16 to 2026-11-17 | Reason : SL Fever | Status : Not Approved")]
        public void StatusFilterListsTheChosenStatusAndOnlyPendingRowsCanBeActedOn(string user, string page, int tab, string pending, string approved, string rejected)
        {
            StartSaved(user, "pass" + user);
            Phone.Do("go " + page);
            Phone.Do("tab " + tab);
            // Fields 5 and 6 bound the range and button 7 loads the list; the range spans every
            // seeded application.
            Phone.Do("date 5 2026-11-01");
            Phone.Do("date 6 2026-12-31");
            var rows = new[] { pending, approved, rejected };
            // Each pass pairs a radio with the index of the row it should show, where -1 means
            // all. The first pass sends an empty command, so the radio the tab opens with stays
            // chosen.
            foreach (var (radio, shown) in new[] { ("", 0), ("check 2", 1), ("check 3", 2), ("check 4", -1) })
            {
                Phone.Do(radio);
                var screen = Phone.Do("tap 7");
                for (int i = 0; i < 3; i++)
                {
                    // A null entry means no seeded application has that status.
                    if (rows[i] == null)
                    {
                        continue;
                    }
                    // A row must appear exactly when the filter matches its status or asks for
                    // all; for example, with check 3 only the rejected row shows.
                    Assert.Equal(shown == i || shown == -1, screen.Contains(rows[i]));
                    if (screen.Contains(rows[i]))
                    {
                        // Only the pending row may carry a button.
                        Assert.Equal(i == 0, Row(screen, rows[i]).Contains("Button:"));
                    }
                }
            }
        }

        [Theory]
        [InlineData("Manage Missed Punch", "Info: Enter valid reason to punch post !", 2)]
        [InlineData("Manage Leave", "Info: Enter valid reason to leave post !", 3)]
        public void EmptyReasonIsNotPosted(string page, string alert, int status)
        {
            StartSaved("1002", "pass1002");
            Phone.Do("go " + page);
            // Button 4 with the reason left empty must raise the page's own alert.
            Answer("tap 4", alert, "ok");
            Phone.Do("tab " + status);
            // With its range as it opens, the status list shows no Cancel button, so nothing
            // pending was posted.
            Assert.DoesNotContain("Cancle", Phone.Do("tap 7"));
        }

        [Fact]
        public void TheSamePunchAgainIsAlreadyPosted()
        {
            StartSaved("1002", "pass1002");
            Phone.Do("go Manage Missed Punch");
            Phone.Do("date 1 2026-12-10");
            // This time matches a seeded application, so the post is refused even though the
            // reason is new.
            Phone.Do("time 2 18:30");
            Phone.Do("type 3 Phone battery died again");
            Answer("tap 4", "RalriTorAttApp: Punch Already Posted!", "ok");
            // One minute later counts as a new punch, and posting that same punch again is
            // refused.
            Phone.Do("time 2 18:31");
            Answer("tap 4", "RalriTorAttApp: Punch Post Successfully!", "ok");
            Answer("tap 4", "RalriTorAttApp: Punch Already Posted!", "ok");
        }

        // With the service stopped, cancelling a pending row, viewing the own and the request lists of both pages,
        // and registering a location each tell the person in an alert; the app goes on.
        [Fact]
        public async Task AnUnreachableServiceIsToldInAnAlert()
        {
            // A GPS fix means Register Location has a location when it is tapped.
            DeviceState.SetFix(13.05, 77.7);
            StartSaved("1002", "pass1002");
            // The Cancel buttons are read while the service still answers. ToArray runs the lazy
            // Select before the stop, and each list must hold exactly one cancellable row.
            var cancel = new[] { ("Manage Missed Punch", 2), ("Manage Leave", 3) }.Select(p =>
            {
                Phone.Do("go " + p.Item1);
                Phone.Do("tab " + p.Item2);
                Phone.Do("date 5 2026-11-01");
                Phone.Do("date 6 2026-12-31");
                return Tap(Row(Phone.Do("tap 7"), "Button: Cancle"), "Cancle");
            }).ToArray();
            await Server.StopAsync();

            Phone.Do("go Manage Missed Punch");
            // The punch cancel still asks first; yes then brings the error as an Info alert.
            Assert.Contains("!! ALERT Info: ", Answer(cancel[0], "Warning: Are you sure to Cancle this Punch", "yes"));
            Phone.Do("ok");
            Answer("tap 7", "Info: ", "ok");
            Phone.Do("tab 3");
            Answer("tap 7", "Info: ", "ok");
            Phone.Do("go Manage Leave");
            // The leave cancel has no confirmation, so its command goes straight to the error
            // alert.
            Answer(cancel[1], "Info: ", "ok");
            Answer("tap 7", "Info: ", "ok");
            Phone.Do("tab 4");
            Answer("tap 7", "Info: ", "ok");
            Phone.Do("go RegisterLocation");
            // Once the failure alert is answered, no other alert is left on screen.
            Assert.DoesNotContain("!!", Answer("tap 1", "Faild: ", "ok"));
        }
    }
}
