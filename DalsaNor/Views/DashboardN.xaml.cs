/*
 * Shows an attendance dashboard for GlobalVariables.UserPaycode: a month calendar whose day
 * buttons are coloured by status, and a list of summary rows, both fetched from
 * GlobalVariables.ApiUrl. The constructor gives the grid seven rows and seven columns and sets the
 * month heading. It then starts LoadmyCalender and fillAttSummary without awaiting them, so the
 * page appears before either request finishes and the two run side by side. LoadmyCalender posts
 * the paycode and turns the returned records into one button per day under Monday-first weekday
 * headers, using MMtoMMM, DayInMonth and Weeknum to find the month's first date, its length and
 * its starting column. fillAttSummary posts the same paycode to another endpoint and binds the
 * result to SummaryList, and each loader turns an exception in its body into an alert.
 */
using DalsaNor.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static System.Net.Mime.MediaTypeNames;

namespace DalsaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardN : ContentPage
    {
        /// <summary>
        /// Weekday header entries for row 0. Each load replaces the list with an empty one, so
        /// index cnt in the header loop points at the entry just added.
        /// </summary>
        List<CalenderDay> calenderDaysList;
        /// <summary>
        /// Sets up the page before any data exists: the grid shape, the heading, then two loads
        /// that are started but not awaited. The constructor returns while both requests are still
        /// in flight.
        /// </summary>
        public DashboardN()
        {
            InitializeComponent();
            // The grid gets seven rows and seven columns. Row 0 holds the weekday headers, and
            // rows 1 to 6 hold up to six weeks. These counts must match rownum and columnCount in
            // LoadmyCalender.
            AttCalenderGrid.RowDefinitions.Add(new RowDefinition { });
            AttCalenderGrid.RowDefinitions.Add(new RowDefinition { });
            AttCalenderGrid.RowDefinitions.Add(new RowDefinition { });
            AttCalenderGrid.RowDefinitions.Add(new RowDefinition { });
            AttCalenderGrid.RowDefinitions.Add(new RowDefinition { });
            AttCalenderGrid.RowDefinitions.Add(new RowDefinition { });
            AttCalenderGrid.RowDefinitions.Add(new RowDefinition { });
            
            
            AttCalenderGrid.ColumnDefinitions.Add(new ColumnDefinition { });
            AttCalenderGrid.ColumnDefinitions.Add(new ColumnDefinition { });
            AttCalenderGrid.ColumnDefinitions.Add(new ColumnDefinition { });
            AttCalenderGrid.ColumnDefinitions.Add(new ColumnDefinition { });
            AttCalenderGrid.ColumnDefinitions.Add(new ColumnDefinition { });
            AttCalenderGrid.ColumnDefinitions.Add(new ColumnDefinition { });
            AttCalenderGrid.ColumnDefinitions.Add(new ColumnDefinition { });

            // Seven M's give the full month name, formatted with the device's current culture
            // because no culture is passed, then two spaces and the four-digit year. The heading
            // is set only here, from the device clock.
            lblMonth.Text = string.Format("{0:MMMMMMM  yyyy}", DateTime.Now);
            
            // Neither call is awaited. Each is async void and handles its own exceptions, so the
            // order of these two lines does not decide which view fills first.
            LoadmyCalender();
            fillAttSummary();
        }

        /// <summary>
        /// Builds the calendar grid from the /Calender response for the signed-in paycode. Any
        /// exception ends the drawing with an alert, and cells already added stay in the grid.
        /// </summary>
        public async void LoadmyCalender()
        {
            try
            {
                // The request body is the JSON form of a Myclass carrying the signed-in paycode.
                // fillAttSummary sends the same body to a different endpoint.
                var myclass = new DalsaNor.Models.Myclass
                {
                    DCRC_PayCode = GlobalVariables.UserPaycode
                };
                var content = new StringContent(JsonConvert.SerializeObject(myclass), Encoding.UTF8, "application/json");
                var client = new HttpClient();
                // The body is read whatever the status code. A reply that is not a JSON array
                // makes the deserializer throw, which ends in the alert in the catch block.
                HttpResponseMessage response = await client.PostAsync(GlobalVariables.ApiUrl + "/Calender", content);
                var jsonRes = await response.Content.ReadAsStringAsync();
                // Keeps the response's text form in GlobalVariables.str, where other code can read
                // it. HttpResponseMessage builds that text from the status code, reason phrase and
                // headers.
                GlobalVariables.str = response.ToString();
                List<ClsAttCalender> calenderList = JsonConvert.DeserializeObject<List<ClsAttCalender>>(jsonRes);
                

                // An empty list returns before the grid is cleared, so whatever was drawn before
                // stays on screen. A body of null gives a null list, and the Count access throws
                // into the catch instead.
                if (calenderList.Count == 0 )
                {
                    return;
                }
                string strYear = "";
                int strMonth = 0;
                
                strYear = DateTime.Now.Year.ToString();
                strMonth = DateTime.Now.Month;
                // Converts the month number to the English abbreviation that the invariant culture
                // accepts when parsing, such as 3 to "Mar".
                string mmm = MMtoMMM(strMonth);

                // The date text is put together as "01/Mmm/yyyy" and parsed with the invariant
                // culture's rules, then formatted back as dd-MMM-yyyy, so any device culture reads it.
                string FirstOfMonth = String.Format(CultureInfo.InvariantCulture, "{0:dd-MMM-yyyy}", Convert.ToDateTime("01/" + mmm + "/" + strYear, CultureInfo.InvariantCulture));
                string LastOfMonth = String.Format(CultureInfo.InvariantCulture, "{0:dd-MMM-yyyy}", Convert.ToDateTime(FirstOfMonth, CultureInfo.InvariantCulture).AddMonths(1).AddDays(-1));

                // The month length is compared with the record count below. For month 2 it depends
                // on the leap-year rule in DayInMonth.
                int TotalDaysInMonth = DayInMonth(strMonth, Convert.ToInt32(strYear));
                string LastDate = String.Format(CultureInfo.InvariantCulture, "{0:dd-MMM-yyyy}", Convert.ToDateTime(FirstOfMonth, CultureInfo.InvariantCulture).AddDays(TotalDaysInMonth - 1));

                // DayOfWeek.ToString gives the enum name, such as "Wednesday", whatever the device
                // culture. That is the form Weeknum compares against.
                string dow = Convert.ToDateTime(FirstOfMonth, CultureInfo.InvariantCulture).DayOfWeek.ToString();
                int recordIndex = 0;
                DateTime FirstDate = Convert.ToDateTime(FirstOfMonth, CultureInfo.InvariantCulture);


                // startColumn is the column position of day 1 counted from Monday as 1. For example, a
                // month starting on Wednesday gives 3, so columns 0 and 1 of the first week are
                // left blank and day 1 lands in column 2.
                int startColumn = Weeknum(dow);
                int rownum = 7;
                int columnCount = 7;
                string Today = Convert.ToDateTime(DateTime.Now.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture).ToString();

                // With fewer records than days, the first week is anchored to the weekday of the
                // first record instead of day 1. For example, in a 30-day month whose records
                // begin on a Friday, startColumn becomes 5 and four blanks come before that
                // record. With as many records as days or more, the weekday of day 1 is kept.
                if (calenderList.Count < TotalDaysInMonth)
                {
                    TotalDaysInMonth = calenderList.Count;
                    // The first record's DCRC_DateOFFICE is parsed with the invariant culture,
                    // like the other dates here. Text it cannot read throws into the catch before
                    // anything is drawn.
                    startColumn = Weeknum(Convert.ToDateTime(calenderList[0].DCRC_DateOFFICE, CultureInfo.InvariantCulture).DayOfWeek.ToString());
                }

                // A reload draws the month afresh instead of stacking it on the cells already shown.
                AttCalenderGrid.Children.Clear();
                // Recreated together with the clear above, so the header loop starts from an empty
                // list.
                this.calenderDaysList = new List<CalenderDay>();


                // Row 0 takes the headers, row 1 the first, partly blank week, and rows 2 to 6 the
                // rest. At most 42 cells exist, so at most 42 minus the blank cells records
                // appear, and any record past the last cell of row 6 is not drawn.
                for (int i = 0; i < rownum; i++)
                {
                    if (i == 0)
                    {
                        for (int cnt = 0; cnt < columnCount; cnt++)
                        {
                            switch (cnt)
                            {
                                case 0:
                                    {
                                        calenderDaysList.Add(new CalenderDay { DayName = "Mon" });
                                        break;
                                    }
                                case 1:
                                    {
                                        calenderDaysList.Add(new CalenderDay { DayName = "Tue" });
                                        break;
                                    }
                                case 2:
                                    {
                                        calenderDaysList.Add(new CalenderDay { DayName = "Wed" });
                                        break;
                                    }
                                case 3:
                                    {
                                        calenderDaysList.Add(new CalenderDay { DayName = "Thu" });
                                        break;
                                    }
                                case 4:
                                    {
                                        calenderDaysList.Add(new CalenderDay { DayName = "Fri" });
                                        break;
                                    }
                                case 5:
                                    {
                                        calenderDaysList.Add(new CalenderDay { DayName = "Sat" });
                                        break;
                                    }
                                case 6:
                                    {
                                        calenderDaysList.Add(new CalenderDay { DayName = "Sun" });
                                        break;
                                    }
                            }

                            // Index cnt matches the entry just added, because the list began empty
                            // and each column adds exactly one entry, in order from Mon to Sun.
                            Label lblDay = new Label
                            {
                                Text = calenderDaysList[cnt].DayName,
                                VerticalOptions = LayoutOptions.Center,
                                HorizontalOptions = LayoutOptions.Center,
                                TextColor = Color.Black,
                                FontAttributes = FontAttributes.Bold
                            };
                            // Grid.Children.Add takes the column first, then the row.
                            AttCalenderGrid.Children.Add(lblDay, cnt, i);
                        }
                    }
                    else if (i == 1)
                    {
                        for (int cnt = 0; cnt < columnCount; cnt++)
                        {
                            // A cell stays blank while its column comes before the start column.
                            // For example, with startColumn 3, cnt 0 and 1 are blank because 3 > 1 and 3
                            // > 2.
                            if (startColumn > cnt + 1)
                            {
                                // A transparent empty label fills the skipped cell without showing
                                // anything.
                                Label lblEmpty = new Label
                                {
                                    Text = "",
                                    VerticalOptions = LayoutOptions.Center,
                                    HorizontalOptions = LayoutOptions.Center,
                                    TextColor = Color.Transparent,
                                    
                                };
                                AttCalenderGrid.Children.Add(lblEmpty, cnt, i);
                            }

                            else if (recordIndex < calenderList.Count)
                            {
                                Button btn = new Button();
                                // recordIndex walks the records in order and moves on only when a
                                // day button is drawn. Blank cells therefore use up no record.
                                DateTime recordDate = Convert.ToDateTime(calenderList[recordIndex].DCRC_DateOFFICE, CultureInfo.InvariantCulture);
                                // The label is the day of the record's own date, but the cell
                                // comes from record order. A day missing from the records
                                // therefore moves every later day one cell earlier.
                                btn.Text = recordDate.Day.ToString();

                                btn.VerticalOptions = LayoutOptions.Center;
                                btn.HorizontalOptions = LayoutOptions.Center;
                                btn.TextColor = Color.Black;
                                // A radius of 40 rounds the button's corners.
                                btn.CornerRadius = 40;

                                // Statuses are trimmed and tested in this order: MIS light green,
                                // A red, P, POW or POH dark green, WO light blue, STR orange red,
                                // OD and H_OD light blue, HLD green, any other containing H_ gray,
                                // and the rest transparent. Matching is exact and case-sensitive.
                                // A null status throws and stops the drawing at this cell.
                                if (calenderList[recordIndex].DCRC_STATUS.Trim() == "MIS")
                                {
                                    btn.BackgroundColor = Color.LightGreen;
                                }

                                else if (calenderList[recordIndex].DCRC_STATUS.Trim() == "A")
                                {
                                    btn.BackgroundColor = Color.Red;
                                }

                                else if (calenderList[recordIndex].DCRC_STATUS.Trim() == "P" || calenderList[recordIndex].DCRC_STATUS.Trim() == "POW" || calenderList[recordIndex].DCRC_STATUS.Trim() == "POH")
                                {
                                    btn.BackgroundColor = Color.DarkGreen;
                                }
                                else if (calenderList[recordIndex].DCRC_STATUS.Trim() == "WO")
                                {
                                    btn.BackgroundColor = Color.LightBlue;
                                }
                                else if (calenderList[recordIndex].DCRC_STATUS.Trim() == "STR")
                                {
                                    btn.BackgroundColor = Color.OrangeRed;
                                }
                                else if (calenderList[recordIndex].DCRC_STATUS.Trim() == "OD")
                                {
                                    btn.BackgroundColor = Color.LightBlue;
                                }
                                else if (calenderList[recordIndex].DCRC_STATUS.Trim() == "H_OD")
                                {
                                    btn.BackgroundColor = Color.LightBlue;
                                }
                                else if (calenderList[recordIndex].DCRC_STATUS.Trim() == "HLD")
                                {
                                    btn.BackgroundColor = Color.Green;
                                }
                                else if (calenderList[recordIndex].DCRC_STATUS.Trim().Contains("H_"))
                                {
                                    // Only statuses not matched above reach this test. H_OD
                                    // therefore keeps its light blue, and any other status with
                                    // "H_" anywhere in it turns gray.
                                    btn.BackgroundColor = Color.Gray;
                                }
                               
                                else
                                {
                                    // An unlisted status still gets a day button, just with no
                                    // colour behind the number.
                                    btn.BackgroundColor = Color.Transparent;
                                }

                                AttCalenderGrid.Children.Add(btn, cnt, i);
                                recordIndex++;
                            }
                        }
                    }
                    else if (i > 1)
                    {
                        // Later weeks draw all seven columns, each taking the next record in
                        // order, until the records run out.
                        for (int cnt = 0; cnt < columnCount && recordIndex < calenderList.Count; cnt++)
                        {
                            // For example, with startColumn 7, row 1 draws one button and rows 2
                            // to 6 hold 35 more. That is room for 36 records, enough for any month
                            // of 31 days.
                            Button btn = new Button();
                            DateTime recordDate = Convert.ToDateTime(calenderList[recordIndex].DCRC_DateOFFICE, CultureInfo.InvariantCulture);
                            btn.Text = recordDate.Day.ToString();

                            btn.VerticalOptions = LayoutOptions.Center;
                            btn.HorizontalOptions = LayoutOptions.Center;
                            btn.TextColor = Color.Black;
                            btn.CornerRadius = 40;

                            // Same colour mapping as the first week. The two chains are separate
                            // copies, so a change to one must be repeated in the other for the
                            // weeks to agree.
                            if (calenderList[recordIndex].DCRC_STATUS.Trim() == "MIS")
                            {
                                btn.BackgroundColor = Color.LightGreen;
                            }

                            else if (calenderList[recordIndex].DCRC_STATUS.Trim() == "A")
                            {
                                btn.BackgroundColor = Color.Red;
                            }
                            else if (calenderList[recordIndex].DCRC_STATUS.Trim() == "P" || calenderList[recordIndex].DCRC_STATUS.Trim() == "POW" || calenderList[recordIndex].DCRC_STATUS.Trim() == "POH")
                            {
                                btn.BackgroundColor = Color.DarkGreen;

                            }
                            else if (calenderList[recordIndex].DCRC_STATUS.Trim() == "WO")
                            {
                                btn.BackgroundColor = Color.LightBlue;
                            }
                            else if (calenderList[recordIndex].DCRC_STATUS.Trim() == "STR")
                            {
                                btn.BackgroundColor = Color.OrangeRed;
                            }
                            else if (calenderList[recordIndex].DCRC_STATUS.Trim() == "OD")
                            {
                                btn.BackgroundColor = Color.LightBlue;
                            }
                            else if (calenderList[recordIndex].DCRC_STATUS.Trim() == "H_OD")
                            {
                                btn.BackgroundColor = Color.LightBlue;
                            }
                            else if (calenderList[recordIndex].DCRC_STATUS.Trim() == "HLD")
                            {
                                btn.BackgroundColor = Color.Green;
                            }
                            else if (calenderList[recordIndex].DCRC_STATUS.Trim().Contains("H_"))
                            {
                                btn.BackgroundColor = Color.Gray;
                            }
                            
                            else
                            {
                                btn.BackgroundColor = Color.Transparent;
                            }

                            AttCalenderGrid.Children.Add(btn, cnt, i);
                            // The loop condition tests recordIndex after each increment, so the
                            // row stops as soon as the records run out and its remaining cells
                            // stay empty.
                            recordIndex++;
                        }

                    }
                }

               // The method completes 100 milliseconds after the last cell is added.
               await Task.Delay(100);

            }
            catch (Exception ex)
            {
                // The message begins with "Not found" whatever the exception was, followed by the
                // exception's own text.
                await DisplayAlert("Info", "Not found  " + ex.Message, "OK");
            }
        }

        /// <summary>
        /// Returns the number of days in months 1 to 12, using the Gregorian leap rule. February
        /// has 29 days in a year divisible by 4 but not by 100, or divisible by 400. Because
        /// &amp;&amp; binds tighter than ||, a year divisible by 100 but not by 400 gets 28.
        /// </summary>
        protected int DayInMonth(int month, int year)
        {
            if (month == 1)
                return 31;
            else if (month == 2)
                if (year % 4 == 0 && year % 100 != 0 || year % 400 == 0)
                    return 29;
                else
                    return 28;
            else if (month == 3)
                return 31;
            else if (month == 4)
                return 30;
            else if (month == 5)
                return 31;
            else if (month == 6)
                return 30;
            else if (month == 7)
                return 31;
            else if (month == 8)
                return 31;
            else if (month == 9)
                return 30;
            else if (month == 10)
                return 31;
            else if (month == 11)
                return 30;
            else if (month == 12)
                return 31;
            // Any month number outside 1 to 12 falls through to 30.
            return 30;

        }

        /// <summary>
        /// Maps an English weekday name, as produced by DayOfWeek.ToString, to a Monday-first
        /// position from Monday 1 to Sunday 7. The comparison is exact and case-sensitive.
        /// </summary>
        protected int Weeknum(string WeekDayName)
        {
            if (WeekDayName == DayOfWeek.Monday.ToString())
            {
                return 1;
            }
            else if (WeekDayName == DayOfWeek.Tuesday.ToString())
            {
                return 2;
            }
            else if (WeekDayName == DayOfWeek.Wednesday.ToString())
            {
                return 3;
            }
            else if (WeekDayName == DayOfWeek.Thursday.ToString())
            {
                return 4;
            }
            else if (WeekDayName == DayOfWeek.Friday.ToString())
            {
                return 5;
            }
            else if (WeekDayName == DayOfWeek.Saturday.ToString())
            {
                return 6;
            }

            else if (WeekDayName == DayOfWeek.Sunday.ToString())
            {
                return 7;
            }
            // Any other string returns 0, which leaves no cell blank in the first week, since 0 is
            // never greater than cnt + 1.
            return 0;

        }


        /// <summary>
        /// Turns a month number into the three-letter English abbreviation that LoadmyCalender
        /// builds into its date text for the invariant culture to parse.
        /// </summary>
        public string MMtoMMM(int months)
        {
            string month = "";
            switch (months)
            {
                case 1:
                    {
                        month = "Jan";
                        break;
                    }
                case 2:
                    {
                        month = "Feb";
                        break;
                    }
                case 3:
                    {
                        month = "Mar";
                        break;
                    }
                case 4:
                    {
                        month = "Apr";
                        break;
                    }
                case 5:
                    {
                        month = "May";
                        break;
                    }
                case 6:
                    {
                        month = "Jun";
                        break;
                    }
                case 7:
                    {
                        month = "Jul";
                        break;
                    }
                case 8:
                    {
                        month = "Aug";
                        break;
                    }
                case 9:
                    {
                        month = "Sep";
                        break;
                    }
                case 10:
                    {
                        month = "Oct";
                        break;
                    }
                case 11:
                    {
                        month = "Nov";
                        break;
                    }
                case 12:
                    {
                        month = "Dec";
                        break;
                    }
            }
            return month;
        }

        /// <summary>
        /// Runs the same load again for the current month; the load clears the grid before drawing.
        /// </summary>
        private void btnNextMon_Clicked(object sender, EventArgs e)
        {
            // Not awaited, so the handler returns at once, and failures surface through the load's
            // own alert.
            LoadmyCalender();
        }

        

        /// <summary>
        /// Fetches the attendance summary rows for the signed-in paycode and binds them to
        /// SummaryList. It runs alongside LoadmyCalender, shares no fields with it and reports
        /// failures in the same style of alert.
        /// </summary>
        public async void fillAttSummary()
        {
            try
            {
                var myclass = new DalsaNor.Models.Myclass
                {
                    DCRC_PayCode = GlobalVariables.UserPaycode
                };

                var content = new StringContent(JsonConvert.SerializeObject(myclass), Encoding.UTF8, "application/json");
                var client = new HttpClient();
            
                // Posts to ApiUrl plus "/SammaryDetails". Unlike the calendar load, it keeps no
                // text form of the response.
                HttpResponseMessage response = await client.PostAsync(GlobalVariables.ApiUrl + "/SammaryDetails", content);
                var jsonRes = await response.Content.ReadAsStringAsync();
                List<ClsAttSummary> AttendanceSummaryList = JsonConvert.DeserializeObject<List<ClsAttSummary>>(jsonRes);

                // The list is bound as deserialized, with no sorting or filtering. A body of null
                // sets ItemsSource to null.
                SummaryList.ItemsSource = AttendanceSummaryList;            
            }
            catch (Exception ex)
            {
                // A failed request or unreadable reply leaves the list's previous items in place
                // and shows the alert.
                await DisplayAlert("Info", "Not found  " + ex.Message, "OK");
            }
        }
    }
}
