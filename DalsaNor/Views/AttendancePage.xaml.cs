/*
 * Shows one employee's attendance for a month: a Monday-first calendar grid coloured by daily
 * status, a list of summary counts, and a roster list. The month exists only as the lblMonth text,
 * which the constructor sets to the current month and the previous and next buttons shift. Each
 * loader parses that text, builds a request from the user's pay code and the month's first day,
 * posts it to its own endpoint under GlobalVariables.ApiUrl and binds the JSON reply to its view.
 * The loaders are async void calls that are not awaited, so their replies can arrive in any order;
 * the calendar and summary loaders drop a reply once the label has changed. A logout handler swaps
 * in a new shell and routes to the login page.
 */
using DalsaNor.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalsaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AttendancePage : ContentPage
    {
        /// <summary>
        /// Day-name entries for the header row, rebuilt from empty on every draw; only DayName is
        /// set, and entry c is the heading of column c.
        /// </summary>
        private List<CalenderDay> calenderDaysList;

        /// <summary>
        /// Builds the fixed 7 by 7 calendar grid, sets the month label to the current month and
        /// then starts all three loaders without awaiting them, so the page appears before any
        /// reply arrives. The label must be set before the loaders start, because each one reads
        /// the month back from it.
        /// </summary>
        public AttendancePage ()
		{
			InitializeComponent();

            // Seven rows: row 0 for the day names and rows 1 to 6 for up to six weeks of dates;
            // default row definitions share the grid height equally.
            AttCalenderGrid.RowDefinitions.Add(new RowDefinition());
            AttCalenderGrid.RowDefinitions.Add(new RowDefinition());
            AttCalenderGrid.RowDefinitions.Add(new RowDefinition());
            AttCalenderGrid.RowDefinitions.Add(new RowDefinition());
            AttCalenderGrid.RowDefinitions.Add(new RowDefinition());
            AttCalenderGrid.RowDefinitions.Add(new RowDefinition());
            AttCalenderGrid.RowDefinitions.Add(new RowDefinition());

            // Seven columns, Monday in column 0 through Sunday in column 6, matching the header
            // labels and the column numbers from Weeknum.
            AttCalenderGrid.ColumnDefinitions.Add(new ColumnDefinition());
            AttCalenderGrid.ColumnDefinitions.Add(new ColumnDefinition());
            AttCalenderGrid.ColumnDefinitions.Add(new ColumnDefinition());
            AttCalenderGrid.ColumnDefinitions.Add(new ColumnDefinition());
            AttCalenderGrid.ColumnDefinitions.Add(new ColumnDefinition());
            AttCalenderGrid.ColumnDefinitions.Add(new ColumnDefinition());
            AttCalenderGrid.ColumnDefinitions.Add(new ColumnDefinition());

            // Every loader reads the month back by parsing this text with Convert.ToDateTime, so
            // it is formatted and parsed in the invariant culture, which reads it back on any
            // device culture. The text is the full month name, two spaces, then the four-digit year.
            lblMonth.Text = String.Format(CultureInfo.InvariantCulture, "{0:MMMMMMM  yyyy}", DateTime.Now);
            LoadmyCalender();
            fillAttSummary();
            GetEmployeerRoster();
        }

        #region Calender

        /// <summary>
        /// Builds the month grid from the service's day list. Row 0 holds the day names and rows 1
        /// to 6 hold the dates, in Monday-to-Sunday columns. Every exception ends up in the catch,
        /// which shows it in an alert; a failure part way through leaves whatever cells were
        /// already added. A reply for a month no longer shown is dropped.
        /// </summary>
        public async void LoadmyCalender()
        {
            try
            {
                // The label text is captured before the await and compared with the current text
                // once the reply arrives. Moving to another month and back before the reply lands
                // makes the two texts equal again, and that reply is then drawn.
                string shown = lblMonth.Text;
                string year = "";
                int Month = 0;

                // Each parse reads the month name and year back from the label; text that does not
                // parse throws a FormatException into the catch below.
                year = Convert.ToDateTime(lblMonth.Text, CultureInfo.InvariantCulture).Year.ToString();
                Month = Convert.ToDateTime(lblMonth.Text, CultureInfo.InvariantCulture).Month;

                string MM = MMtoMMM(Month);
                // The request date is always the first day of the shown month, sent in dd-MMM-yyyy
                // form with a three-letter month name taken from MMtoMMM, in the invariant culture.
                string firstdate = String.Format(CultureInfo.InvariantCulture, "{0:dd-MMM-yyyy}", Convert.ToDateTime("01/" + MM + "/" + year, CultureInfo.InvariantCulture));

                // The request body is the user's pay code and the first-of-month date; the summary
                // and roster loaders post the same body to other endpoints.
                var RequestData = new Myclass()
                {
                    DCRC_PayCode = GlobalVariables.UserPaycode,
                    DCRC_DateOFFICE = firstdate
                };

                var myContent = JsonConvert.SerializeObject(RequestData);
                var stringContent = new StringContent(myContent, System.Text.Encoding.UTF8, "application/json");
                // The body is read whatever the status code. A body that is not a JSON array makes
                // the deserialisation throw, and an empty body deserialises to null, so the Count
                // check below throws; both end in the alert.
                HttpClient hc = new HttpClient();
                var response = await hc.PostAsync(GlobalVariables.ApiUrl + "/Calender", stringContent);
                string jsonString = await response.Content.ReadAsStringAsync();
                if (lblMonth.Text != shown)
                {
                    return;
                }

                // Keeps the text form of the response message, which carries the status and
                // headers rather than the body, in the shared GlobalVariables.str.
                GlobalVariables.str = response.ToString();
                List<ClsAttCalender> lstAttendance = JsonConvert.DeserializeObject<List<ClsAttCalender>>(jsonString);

                // An empty reply clears the cells of the previously shown month and draws none.
                if (lstAttendance.Count == 0)
                {
                    AttCalenderGrid.Children.Clear();
                    return;
                }

                int dayofMonth = DayInMonth(Month, Convert.ToInt32(year));
                // The weekday of the month's first day decides how many blank cells lead row 1.
                string WeekName = Convert.ToDateTime(firstdate, CultureInfo.InvariantCulture).DayOfWeek.ToString();
                // c1 indexes the next entry to draw and carries across all rows; it advances only
                // when a date button is placed, so blank cells use up no entries.
                int c1 = 0;
                int wNo = Weeknum(WeekName);
                // The header row plus six weekly rows give 42 date cells. A 31-day month starting
                // on Sunday needs six blanks and 31 dates, 37 cells, so every month fits; entries
                // beyond the last cell are not drawn.
                int ROW = 7, Col = 7;
                // When the reply holds fewer days than the month has, the leading offset comes
                // from the first entry's own date instead, so the grid starts at the weekday of
                // the first day actually returned. For example, if that entry falls on a Thursday,
                // Weeknum gives 4 and three blanks lead row 1.
                if (lstAttendance.Count < dayofMonth)
                {
                    dayofMonth = lstAttendance.Count;
                    // The first entry's date is parsed in the invariant culture; text that does
                    // not parse throws into the catch before the old cells are cleared.
                    wNo = Weeknum(Convert.ToDateTime(lstAttendance[0].DCRC_DateOFFICE, CultureInfo.InvariantCulture).DayOfWeek.ToString());
                }
                // Clearing happens only after the reply has been checked and parsed, so the
                // previous month stays on screen while the request is in flight.
                AttCalenderGrid.Children.Clear();
                calenderDaysList = new List<CalenderDay>();
                for (int r = 0; r < ROW; r++)
                {
                    // Row 0 is the header of day names, Monday first.
                    if (r == 0)
                    {
                        for (int c = 0; c < Col; c++)
                        {
                            switch (c)
                            {
                                case 0:
                                    calenderDaysList.Add(new CalenderDay { DayName = "Mon" });
                                    break;
                                case 1:
                                    calenderDaysList.Add(new CalenderDay { DayName = "Tue" });
                                    break;
                                case 2:
                                    calenderDaysList.Add(new CalenderDay { DayName = "Wed" });
                                    break;
                                case 3:
                                    calenderDaysList.Add(new CalenderDay { DayName = "Thu" });
                                    break;
                                case 4:
                                    calenderDaysList.Add(new CalenderDay { DayName = "Fri" });
                                    break;
                                case 5:
                                    calenderDaysList.Add(new CalenderDay { DayName = "Sat" });
                                    break;
                                case 6:
                                    calenderDaysList.Add(new CalenderDay { DayName = "Sun" });
                                    break;
                            }

                            // The label reads back the entry just appended; because the list
                            // starts empty on each draw, index c is that entry.
                            Label label = new Label {
                                Text = calenderDaysList[c].DayName,
                                VerticalOptions = LayoutOptions.Center,
                                HorizontalOptions = LayoutOptions.Center,
                                TextColor=Color.Black,
                                FontAttributes=FontAttributes.Bold
                            };
                            AttCalenderGrid.Children.Add(label, c, r);
                        }

                    }
                    else if (r == 1)
                    {
                        for (int c = 0; c < Col; c++)
                        {
                            // wNo is the 1-based column of the first date, so the columns before
                            // it get transparent blanks. For a month starting on Wednesday wNo is
                            // 3: columns 0 and 1 are blank and the first date lands in column 2.
                            // If wNo is 0, no cell is blanked.
                            if (wNo > c + 1)
                            { //Blank
                                Label label = new Label {
                                    Text = "",
                                    VerticalOptions = LayoutOptions.Center,
                                    HorizontalOptions = LayoutOptions.Center,
                                    TextColor=Color.Transparent
                                };
                                AttCalenderGrid.Children.Add(label, c, r);
                            }
                            else if (c1 < lstAttendance.Count)
                            {

                                //Date
                                Button button = new Button {
                                    Text = Convert.ToDateTime(lstAttendance[c1].DCRC_DateOFFICE, CultureInfo.InvariantCulture).Day.ToString(),
                                    VerticalOptions = LayoutOptions.Center,
                                    HorizontalOptions = LayoutOptions.Center,
                                    TextColor=Color.Black,
                                    CornerRadius=40
                                };
                                // The colour chain tests the trimmed status in order: MIS light
                                // green, A red, P, POW and POH dark green, WO, OD and H_OD light
                                // blue, STR orange red, HLD green, any other status containing H_
                                // gray, anything else transparent. A null status throws and the
                                // draw stops at this cell.
                                button.Clicked += DynamicBtn_Clicked;
                                //Status color
                                if (lstAttendance[c1].DCRC_STATUS.Trim() == "MIS")
                                {
                                    button.BackgroundColor = Color.LightGreen;
                                }
                                else if (lstAttendance[c1].DCRC_STATUS.Trim() == "A")
                                {
                                    button.BackgroundColor = Color.Red;
                                }
                                else if (lstAttendance[c1].DCRC_STATUS.Trim() == "P" || lstAttendance[c1].DCRC_STATUS.Trim() == "POW" || lstAttendance[c1].DCRC_STATUS.Trim() == "POH")
                                {
                                    button.BackgroundColor = Color.DarkGreen;
                                }
                                else if (lstAttendance[c1].DCRC_STATUS.Trim() == "WO")
                                {
                                    button.BackgroundColor = Color.LightBlue;
                                }
                                else if (lstAttendance[c1].DCRC_STATUS.Trim() == "STR")
                                {
                                    button.BackgroundColor = Color.OrangeRed;
                                }
                                else if (lstAttendance[c1].DCRC_STATUS.Trim() == "OD")
                                {
                                    button.BackgroundColor = Color.LightBlue;
                                }
                                else if (lstAttendance[c1].DCRC_STATUS.Trim() == "H_OD")
                                {
                                    button.BackgroundColor = Color.LightBlue;
                                }
                                else if (lstAttendance[c1].DCRC_STATUS.Trim() == "HLD")
                                {
                                    button.BackgroundColor = Color.Green;
                                }
                                else if (lstAttendance[c1].DCRC_STATUS.Trim().Contains("H_"))
                                {
                                    // H_OD was matched above, so it stays light blue; only the
                                    // remaining statuses that contain H_ reach this gray branch.
                                    button.BackgroundColor = Color.Gray;
                                }
                                else
                                {
                                    button.BackgroundColor = Color.Transparent;
                                }

                                //Adding button to grid
                                AttCalenderGrid.Children.Add(button, c, r);
                                c1 = c1 + 1;
                                //Adding button to grid ends here
                            }
                        }
                    }
                    else
                    {

                        // Rows 2 onward take one entry per column until the entries run out; the
                        // remaining cells stay empty.
                        for (int c = 0; c < Col && c1 < lstAttendance.Count; c++)
                        {
                            // Later rows use the same button look, click handler and colour chain
                            // as row 1, with c1 continuing from where row 1 stopped.
                            var Btn = new Button
                            {
                                Text = Convert.ToDateTime(lstAttendance[c1].DCRC_DateOFFICE, CultureInfo.InvariantCulture).Day.ToString(),
                                VerticalOptions = LayoutOptions.Center,
                                HorizontalOptions = LayoutOptions.Center,
                                TextColor = Color.Black,
                                CornerRadius = 40
                            };
                            Btn.Clicked += DynamicBtn_Clicked;

                            //Status Color 
                            if (lstAttendance[c1].DCRC_STATUS.Trim() == "MIS")
                            {
                                Btn.BackgroundColor = Color.LightGreen;
                            }
                            else if (lstAttendance[c1].DCRC_STATUS.Trim() == "A")
                            {
                                Btn.BackgroundColor = Color.Red;
                            }
                            else if (lstAttendance[c1].DCRC_STATUS.Trim() == "P" || lstAttendance[c1].DCRC_STATUS.Trim() == "POW" || lstAttendance[c1].DCRC_STATUS.Trim() == "POH")
                            {
                                Btn.BackgroundColor = Color.DarkGreen;
                            }
                            else if (lstAttendance[c1].DCRC_STATUS.Trim() == "WO")
                            {
                                Btn.BackgroundColor = Color.LightBlue;
                            }
                            else if (lstAttendance[c1].DCRC_STATUS.Trim() == "STR")
                            {
                                Btn.BackgroundColor = Color.OrangeRed;
                            }
                            else if (lstAttendance[c1].DCRC_STATUS.Trim() == "OD")
                            {
                                Btn.BackgroundColor = Color.LightBlue;
                            }
                            else if (lstAttendance[c1].DCRC_STATUS.Trim() == "H_OD")
                            {
                                Btn.BackgroundColor = Color.LightBlue;
                            }
                            else if (lstAttendance[c1].DCRC_STATUS.Trim() == "HLD")
                            {
                                Btn.BackgroundColor = Color.Green;
                            }
                            else if (lstAttendance[c1].DCRC_STATUS.Trim().Contains("H_"))
                            {
                                Btn.BackgroundColor = Color.Gray;
                            }
                            else
                            {
                                Btn.BackgroundColor = Color.Transparent;
                            }

                            //Adding Button to Grid
                            AttCalenderGrid.Children.Add(Btn, c, r);
                            c1 = c1 + 1;
                            //Adding Button To Grid Ends Here
                        }
                    }
                }

                await System.Threading.Tasks.Task.Delay(100);

            }
            catch (Exception ex)
            {
                // Every failure, whether network, parse or a null status, shows this same alert
                // with the exception message appended.
                await DisplayAlert("Info", "Not found  " + ex.Message, "OK");
            }
        }

        /// <summary>
        /// Returns the day count of a month numbered 1 to 12; any other month value falls through
        /// to 30.
        /// </summary>
        protected int DayInMonth(int month, int year)
        {
            int NoOfDay;

            if (month == 01)
            {
                NoOfDay = 31;
            }
            else if (month == 02)
            {
                // Gregorian leap rule: a year divisible by 4 gives 29 days unless it is also
                // divisible by 100, and a year divisible by 400 gives 29 again.
                if (year % 4 == 0 && year % 100 != 0 || year % 400 == 0)
                {
                    NoOfDay = 29;
                }
                else
                {
                    NoOfDay = 28;
                }
            }
            else if (month == 03)
            {
                NoOfDay = 31;
            }
            else if (month == 04)
            {
                NoOfDay = 30;
            }
            else if (month == 05)
            {
                NoOfDay = 31;
            }
            else if (month == 06)
            {
                NoOfDay = 30;
            }
            else if (month == 07)
            {
                NoOfDay = 31;
            }
            else if (month == 8)
            {
                NoOfDay = 31;
            }
            else if (month == 09)
            {
                NoOfDay = 30;
            }
            else if (month == 10)
            {
                NoOfDay = 31;
            }
            else if (month == 11)
            {
                NoOfDay = 30;
            }
            else if (month == 12)
            {
                NoOfDay = 31;
            }
            else
            {
                NoOfDay = 30;
            }


            return NoOfDay;
        }
        /// <summary>
        /// Maps an English day name, as DayOfWeek.ToString produces it regardless of device
        /// culture, to a Monday-first column number from 1 to 7. Any other text returns 0, which in
        /// LoadmyCalender means no leading blanks.
        /// </summary>
        protected int Weeknum(string WeekDayName)
        {
            if (WeekDayName == DayOfWeek.Monday.ToString())
            {
                return 1;
            }

            if (WeekDayName == DayOfWeek.Tuesday.ToString())
            {
                return 2;
            }

            if (WeekDayName == DayOfWeek.Wednesday.ToString())
            {
                return 3;
            }

            if (WeekDayName == DayOfWeek.Thursday.ToString())
            {
                return 4;
            }

            if (WeekDayName == DayOfWeek.Friday.ToString())
            {
                return 5;
            }

            if (WeekDayName == DayOfWeek.Saturday.ToString())
            {
                return 6;
            }

            if (WeekDayName == DayOfWeek.Sunday.ToString())
            {
                return 7;
            }

            return 0;
        }

        /// <summary>
        /// Turns a month number into a fixed English three-letter name, so the day/month/year text
        /// the loaders build parses in the invariant culture whatever the device language. The
        /// loaders pass DateTime.Month, so the value is always 1 to 12.
        /// </summary>
        public string MMtoMMM(int months)
        {
            string Mon = "";

            switch (months)
            {
                case 1:
                    Mon = "Jan";
                    break;

                case 2:
                    Mon = "Feb";
                    break;

                case 3:
                    Mon = "Mar";
                    break;

                case 4:
                    Mon = "Apr";
                    break;

                case 5:
                    Mon = "May";
                    break;

                case 6:
                    Mon = "Jun";
                    break;

                case 7:
                    Mon = "Jul";
                    break;

                case 8:
                    Mon = "Aug";
                    break;

                case 9:
                    Mon = "Sep";
                    break;

                case 10:
                    Mon = "Oct";
                    break;

                case 11:
                    Mon = "Nov";
                    break;

                case 12:
                    Mon = "Dec";
                    break;
            }

            return Mon;
        }

        /// <summary>
        /// Parsing the label's month-and-year text yields the first of that month, so stepping back
        /// one month never clips a day; the result is written back in the same format the loaders
        /// parse.
        /// </summary>
        private void btnPrevMon_Clicked(object sender, EventArgs e)
        {
            lblMonth.Text = String.Format(CultureInfo.InvariantCulture, "{0:MMMMMMM  yyyy}", Convert.ToDateTime(lblMonth.Text, CultureInfo.InvariantCulture).AddMonths(-1));
            // These loaders are async void calls that are not awaited. They run side by side, and
            // each sets its own view when its response arrives, unless the month moved on.
            LoadmyCalender();
            // The roster is not reloaded on a month change; AttDetailList keeps the month that the
            // constructor loaded.
            fillAttSummary();
        }

        private void btnNextMon_Clicked(object sender, EventArgs e)
        {
            // Same as the previous-month handler, one month forward; December rolls into January
            // of the next year through AddMonths.
            lblMonth.Text = String.Format(CultureInfo.InvariantCulture, "{0:MMMMMMM  yyyy}", Convert.ToDateTime(lblMonth.Text, CultureInfo.InvariantCulture).AddMonths(1));
            LoadmyCalender();
            fillAttSummary();
        }

        /// <summary>
        /// Fetches the month's summary counts and binds them to SummaryList. A network or parse
        /// error is shown in an alert; a reply for a month no longer shown is dropped.
        /// </summary>
        public async void fillAttSummary()
        {
            try
            {
                // As in LoadmyCalender, the label is captured before the await and compared again
                // once the reply has been read.
                string shown = lblMonth.Text;
                string year = "";
                int Month = 0;

                year = Convert.ToDateTime(lblMonth.Text, CultureInfo.InvariantCulture).Year.ToString();
                Month = Convert.ToDateTime(lblMonth.Text, CultureInfo.InvariantCulture).Month;

                string MM = MMtoMMM(Month);
                string firstdate = String.Format(CultureInfo.InvariantCulture, "{0:dd-MMM-yyyy}", Convert.ToDateTime("01/" + MM + "/" + year, CultureInfo.InvariantCulture));

                var RequestData = new Myclass()
                {
                    DCRC_PayCode = GlobalVariables.UserPaycode,
                    DCRC_DateOFFICE = firstdate
                };

                var myContent = JsonConvert.SerializeObject(RequestData);
                var stringContent = new StringContent(myContent, System.Text.Encoding.UTF8, "application/json");
                HttpClient hc = new HttpClient();           
                // The reply is expected to be a JSON array of summary rows, which becomes
                // SummaryList's items directly.
                var response = await hc.PostAsync(GlobalVariables.ApiUrl + "/SammaryDetails", stringContent);
                string jsonString = await response.Content.ReadAsStringAsync();
                if (lblMonth.Text != shown)
                {
                    return;
                }
                List<ClsAttSummary> lstclsAttSummary = JsonConvert.DeserializeObject<List<ClsAttSummary>>(jsonString);
                SummaryList.ItemsSource = lstclsAttSummary;
            }
            catch (Exception ex)
            {
                await DisplayAlert("Info", "Not found  " + ex.Message, "OK");
            }
        }

        private void DynamicBtn_Clicked(object sender, EventArgs e)
        {
        }

        #endregion Calender

        /// <summary>
        /// Replaces the main page with a new AppShell first, so Shell.Current is that new shell,
        /// then goes to the absolute route //LoginPage, which resets navigation rather than pushing
        /// onto the old stack.
        /// </summary>
        private async void Logout_Clicked(object sender, EventArgs e)
        {
            try
            {
                Application.Current.MainPage = new AppShell();
                await Shell.Current.GoToAsync("//LoginPage");
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Loads the roster for whatever month the label shows when it runs; the constructor calls
        /// it once, right after setting the label to the current month. It posts the same pay-code
        /// and first-of-month body as the other loaders and binds the reply to AttDetailList.
        /// </summary>
        public async void GetEmployeerRoster()
        {
            try
            {
                string year = "";
                int Month = 0;

                // If the label cannot be parsed, the catch shows the alert and the roster list
                // stays unbound.
                year = Convert.ToDateTime(lblMonth.Text, CultureInfo.InvariantCulture).Year.ToString();
                Month = Convert.ToDateTime(lblMonth.Text, CultureInfo.InvariantCulture).Month;

                string MM = MMtoMMM(Month);
                string firstdate = String.Format(CultureInfo.InvariantCulture, "{0:dd-MMM-yyyy}", Convert.ToDateTime("01/" + MM + "/" + year, CultureInfo.InvariantCulture));

                var RequestData = new Myclass()
                {
                    DCRC_PayCode = GlobalVariables.UserPaycode,
                    DCRC_DateOFFICE = firstdate
                };

                var myContent = JsonConvert.SerializeObject(RequestData);
                var stringContent = new StringContent(myContent, System.Text.Encoding.UTF8, "application/json");
                HttpClient hc = new HttpClient();
                var response = await hc.PostAsync(GlobalVariables.ApiUrl + "/GetEmployeerRoster", stringContent);
                string jsonString = await response.Content.ReadAsStringAsync();
                List<ClsEmpRoster> lstEmpRoster = JsonConvert.DeserializeObject<List<ClsEmpRoster>>(jsonString);
                AttDetailList.ItemsSource = lstEmpRoster;
            }
            catch (Exception ex)
            {
                await DisplayAlert("Info", "Not found  " + ex.Message, "OK");
            }
        }
    }
}
