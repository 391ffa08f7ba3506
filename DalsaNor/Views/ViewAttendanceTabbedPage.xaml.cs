/*
 * Shows an employee's attendance for a chosen month across a tabbed page: a colour-coded calendar
 * grid, a summary list and a roster list. Each of the three has its own month control, and
 * changing that control or pressing its previous or next button re-runs that tab's loader. Each
 * loader formats the first of the month as dd-MMM-yyyy, posts it with the user's paycode from
 * GlobalVariables to a service endpoint, then draws or binds the JSON reply. The loaders are async
 * void and are never awaited, so they can overlap; after its reply arrives, each one drops the
 * reply if its control now shows another month. Logout deletes the files named by
 * GlobalVariables.FileUser and FilePwd and returns to the login route.
 */
using DalsaNor.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalsaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewAttendanceTabbedPage : TabbedPage
    {
        /// <summary>
        /// Builds the calendar's fixed grid, sets all three month controls to today, prepares the
        /// detail list's template and starts the three loads. The loads are not awaited, so the
        /// page appears before any reply arrives.
        /// </summary>
        public ViewAttendanceTabbedPage()
        {
            InitializeComponent();
            // Seven rows: row 0 holds the weekday headings and rows 1 to 6 hold up to six weeks.
            // The seven columns run Monday to Sunday, which matches Weeknum's 1-to-7 numbering.
            AttCalenderGrid.RowDefinitions.Add(new RowDefinition());
            AttCalenderGrid.RowDefinitions.Add(new RowDefinition());
            AttCalenderGrid.RowDefinitions.Add(new RowDefinition());
            AttCalenderGrid.RowDefinitions.Add(new RowDefinition());
            AttCalenderGrid.RowDefinitions.Add(new RowDefinition());
            AttCalenderGrid.RowDefinitions.Add(new RowDefinition());
            AttCalenderGrid.RowDefinitions.Add(new RowDefinition());
            AttCalenderGrid.ColumnDefinitions.Add(new ColumnDefinition());
            AttCalenderGrid.ColumnDefinitions.Add(new ColumnDefinition());
            AttCalenderGrid.ColumnDefinitions.Add(new ColumnDefinition());
            AttCalenderGrid.ColumnDefinitions.Add(new ColumnDefinition());
            AttCalenderGrid.ColumnDefinitions.Add(new ColumnDefinition());
            AttCalenderGrid.ColumnDefinitions.Add(new ColumnDefinition());
            AttCalenderGrid.ColumnDefinitions.Add(new ColumnDefinition());

            // Each loader reads its month from its own control, so these dates must be set before
            // the loads below start; each tab then opens on the current month.
            lblMonth.Date = DateTime.Now;
            lblSummMonth.Date = DateTime.Now;
            lblDetMonth.Date = DateTime.Now;
            LoadSummaryTemplate();
            // The detail list's template receives the third tab page, Children[2], as its parent
            // value. The lambda runs each time the list creates an item view.
            AttDetailList.ItemTemplate = new DataTemplate(() => new AttendanceDetailTemplate { parentValues = new object[] { Children[2] } }.LoadDataTemplate());
            // The three loads start in this order, but each runs on once its first await is
            // reached, so this order does not decide which reply lands first.
            LoadmyCalender();
            fillAttSummary();
            GetEmployeerRoster();
        }
        /// <summary>
        /// Only on Yes: deletes the two files named in GlobalVariables, replaces the main page with
        /// a new AppShell and then routes to the login page. The new shell must be in place before
        /// Shell.Current can navigate.
        /// </summary>
        private async void Logout_Clicked(object sender, EventArgs e)
        {
            bool ans = await DisplayAlert("Warning", "Are you sure you want to logout this application", "Yes", "No");
            if (ans)
            {
                System.IO.File.Delete(GlobalVariables.FileUser);
                System.IO.File.Delete(GlobalVariables.FilePwd);
                Application.Current.MainPage = new AppShell();
                await Shell.Current.GoToAsync("//LoginPage");
            }
        }

        /// <summary>
        /// async void so it can be started from the constructor and event handlers without
        /// awaiting; callers cannot observe completion or errors. With quick month changes a reply
        /// for a month no longer shown is dropped, so it cannot draw under the newer month.
        /// </summary>
        public async void LoadmyCalender()
        {
            try
            {             
                    // Month and year are captured before the request so that the check after the
                    // await can compare them with whatever the control shows by then.
                    string year = "";
                    int Month = 0;
                    year = lblMonth.Date.Year.ToString();
                    Month = lblMonth.Date.Month;

                    string monthname = MMtoMMM(Month);
                    // The date is built as "01/Mon/yyyy" and reformatted to dd-MMM-yyyy, e.g.
                    // March 2024 gives "01-Mar-2024"; this is the form the service receives in
                    // DCRC_DateOFFICE. It is parsed and formatted in the invariant culture, so
                    // the English month abbreviations hold on any device culture.
                    string firstdate = string.Format(CultureInfo.InvariantCulture, "{0:dd-MMM-yyyy}", Convert.ToDateTime("01/"+monthname+"/"+year, CultureInfo.InvariantCulture));

                    // Myclass carries the same two fields in the calendar, summary and roster
                    // requests: the paycode and the first-of-month string.
                    var data = new Myclass()
                    {                        
                        DCRC_PayCode = GlobalVariables.UserPaycode,
                        DCRC_DateOFFICE = firstdate
                    };

                    var content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");
                    var client = new HttpClient();
                    // The status code is not inspected: the body is read and parsed whatever the
                    // status, and only a send or parse failure reaches the catch.
                    var response = await client.PostAsync(GlobalVariables.ApiUrl + "/Calender", content);
                    string responses = await response.Content.ReadAsStringAsync();
                    // Example: the user requests March, then steps to April before March's reply
                    // arrives. March's reply fails this check and returns without touching the
                    // grid, so April's own request does the drawing.
                    if (lblMonth.Date.Month != Month || lblMonth.Date.Year.ToString() != year)
                    {
                        return;
                    }
                    // Stores the string form of the response message, not its body, in the shared
                    // GlobalVariables.str; the body is in responses.
                    GlobalVariables.str = response.ToString();

                    // Each element is one day, with its date in DCRC_DateOFFICE and its status
                    // code in DCRC_STATUS. The drawing below places elements in list order from
                    // the first cell, so the list must be in date order.
                    List<ClsAttCalender> calendarDays = JsonConvert.DeserializeObject<List<ClsAttCalender>>(responses);

                    // An empty list hides the calendar rather than drawing a grid of blank days; a
                    // null response body deserialises to null, and the resulting exception is
                    // shown by the catch below.
                    if (calendarDays.Count == 0)
                    {
                        // Returning here leaves the previous month's cells in the grid, only
                        // hidden; they are cleared the next time a non-empty reply is drawn.
                        AttCalenderGrid.IsVisible = false;
                        return;
                    }
                    else
                    {
                        AttCalenderGrid.IsVisible = true;
                        // For March 2024, totalDay is 31 and the first of the month falls on a
                        // Friday, so WeekNum is 5.
                        int totalDay = DayInMonth(Month, Convert.ToInt32(year));
                        // The weekday is taken as its enum name so that Weeknum can turn it into a
                        // column number.
                        string dt = Convert.ToDateTime(firstdate, CultureInfo.InvariantCulture).DayOfWeek.ToString();
                        int id = 0;
                        int WeekNum = Weeknum(dt);
                        int totalrow = 7;
                        int totalcol = 7;

                    // When the service returns fewer days than the month has, the first cell is
                    // placed by the weekday of the first returned date instead of the first of the
                    // month. A list that starts on a later date therefore still begins in that
                    // date's column.
                    if (calendarDays.Count < totalDay)
                    {
                        totalDay = calendarDays.Count;
                        WeekNum = Weeknum(Convert.ToDateTime(calendarDays[0].DCRC_DateOFFICE, CultureInfo.InvariantCulture).DayOfWeek.ToString());
                    }

                    // Clearing removes the previous month's headings and buttons; the loop below
                    // redraws everything, headings included.
                    AttCalenderGrid.Children.Clear();
                        for (int i = 0; i < totalrow; i++)
                        {
                            if (i == 0)
                            {
                                // Row 0 holds the headings Mon to Sun in columns 0 to 6, the same
                                // Monday-first order that Weeknum uses.
                                for (int j = 0; j < totalcol; j++)
                                {
                                    string day = "";
                                    switch (j)
                                    {
                                        case 0:
                                            day = "Mon";
                                            break;
                                        case 1:
                                            day = "Tue";
                                            break;
                                        case 2:
                                            day = "Wed";
                                            break;
                                        case 3:
                                            day = "Thu";
                                            break;
                                        case 4:
                                            day = "Fri";
                                            break;
                                        case 5:
                                            day = "Sat";
                                            break;
                                        case 6:
                                            day = "Sun";
                                            break;
                                    }

                                    Label label = new Label
                                    {
                                        Text = day,
                                        VerticalOptions = LayoutOptions.Center,
                                        HorizontalOptions = LayoutOptions.Center,
                                        TextColor = Color.Black,
                                        FontAttributes = FontAttributes.Bold
                                    };

                                    AttCalenderGrid.Children.Add(label, j, i);
                                }
                            }
                            else if (i == 1)
                            {
                                for (int j = 0; j < totalcol; j++)
                                {
                                    // Only the first week row is offset: a column gets a day when
                                    // its 1-based index is at least WeekNum. For March 2024
                                    // (WeekNum 5), columns 4, 5 and 6 get the 1st, 2nd and 3rd,
                                    // and Monday to Thursday stay empty.
                                    if (WeekNum <= (j + 1) && id < calendarDays.Count)
                                    {
                                        // The text is the day number of the returned date, not a
                                        // counter, so any gap in the returned dates shows as a
                                        // jump in the numbers.
                                        Button button1 = new Button
                                        {
                                            Text = Convert.ToDateTime(calendarDays[id].DCRC_DateOFFICE, CultureInfo.InvariantCulture).Day.ToString(),
                                            VerticalOptions = LayoutOptions.Center,
                                            HorizontalOptions = LayoutOptions.Center,
                                            TextColor = Color.Black,
                                            CornerRadius = 40,
                                        };
                                        // Status codes map to colours: MIS light green, A red, P,
                                        // POW and POH dark green, WO, OD and H_OD light blue, STR
                                        // orange-red, HLD green, any other code containing H_
                                        // gray, and anything else transparent. H_OD is tested
                                        // before the general H_ check, so it stays light blue;
                                        // moving that check higher would turn it gray. A null
                                        // status throws, which stops the drawing with the cells
                                        // placed so far and shows the alert.
                                        if (calendarDays[id].DCRC_STATUS.Trim() == "MIS")
                                        {
                                            button1.BackgroundColor = Color.LightGreen;
                                        }
                                        else if (calendarDays[id].DCRC_STATUS.Trim() == "A")
                                        {
                                            button1.BackgroundColor = Color.Red;
                                        }
                                        else if (calendarDays[id].DCRC_STATUS.Trim() == "P" || calendarDays[id].DCRC_STATUS.Trim() == "POW" || calendarDays[id].DCRC_STATUS.Trim() == "POH")
                                        {
                                            button1.BackgroundColor = Color.DarkGreen;
                                        }
                                        else if (calendarDays[id].DCRC_STATUS.Trim() == "WO")
                                        {
                                            button1.BackgroundColor = Color.LightBlue;
                                        }
                                        else if (calendarDays[id].DCRC_STATUS.Trim() == "STR")
                                        {
                                            button1.BackgroundColor = Color.OrangeRed;
                                        }
                                        else if (calendarDays[id].DCRC_STATUS.Trim() == "OD")
                                        {
                                            button1.BackgroundColor = Color.LightBlue;
                                        }
                                        else if (calendarDays[id].DCRC_STATUS.Trim() == "H_OD")
                                        {
                                            button1.BackgroundColor = Color.LightBlue;
                                        }
                                        else if (calendarDays[id].DCRC_STATUS.Trim() == "HLD")
                                        {
                                            button1.BackgroundColor = Color.Green;
                                        }
                                        else if (calendarDays[id].DCRC_STATUS.Trim().Contains("H_"))
                                        {
                                            button1.BackgroundColor = Color.Gray;
                                        }
                                        else
                                        {
                                            button1.BackgroundColor = Color.Transparent;
                                        }

                                        // id advances only when a button is placed, so it always
                                        // points at the next day still to be drawn, and the later
                                        // rows continue from it.
                                        AttCalenderGrid.Children.Add(button1, j, i);
                                        id += 1;
                                    }
                                }
                            }
                            else
                            {
                                // Later rows fill all seven columns until the returned days run
                                // out; the remaining cells stay blank.
                                for (int j = 0; j < totalcol && id < calendarDays.Count; j++)
                                {
                                    Button button = new Button
                                    {
                                        Text = Convert.ToDateTime(calendarDays[id].DCRC_DateOFFICE, CultureInfo.InvariantCulture).Day.ToString(),
                                        VerticalOptions = LayoutOptions.Center,
                                        HorizontalOptions = LayoutOptions.Center,
                                        TextColor = Color.Black,
                                        CornerRadius = 40,
                                    };

                                    // This is the same colour mapping as in the first week row; a
                                    // change to one must be repeated in the other, or the first
                                    // week will colour differently from the rest.
                                    if (calendarDays[id].DCRC_STATUS.Trim() == "MIS")
                                    {
                                        button.BackgroundColor = Color.LightGreen;
                                    }
                                    else if (calendarDays[id].DCRC_STATUS.Trim() == "A")
                                    {
                                        button.BackgroundColor = Color.Red;
                                    }
                                    else if (calendarDays[id].DCRC_STATUS.Trim() == "P" || calendarDays[id].DCRC_STATUS.Trim() == "POW" || calendarDays[id].DCRC_STATUS.Trim() == "POH")
                                    {
                                        button.BackgroundColor = Color.DarkGreen;
                                    }
                                    else if (calendarDays[id].DCRC_STATUS.Trim() == "WO")
                                    {
                                        button.BackgroundColor = Color.LightBlue;
                                    }
                                    else if (calendarDays[id].DCRC_STATUS.Trim() == "STR")
                                    {
                                        button.BackgroundColor = Color.OrangeRed;
                                    }
                                    else if (calendarDays[id].DCRC_STATUS.Trim() == "OD")
                                    {
                                        button.BackgroundColor = Color.LightBlue;
                                    }
                                    else if (calendarDays[id].DCRC_STATUS.Trim() == "H_OD")
                                    {
                                        button.BackgroundColor = Color.LightBlue;
                                    }
                                    else if (calendarDays[id].DCRC_STATUS.Trim() == "HLD")
                                    {
                                        button.BackgroundColor = Color.Green;
                                    }
                                    else if (calendarDays[id].DCRC_STATUS.Trim().Contains("H_"))
                                    {
                                        button.BackgroundColor = Color.Gray;
                                    }
                                    else
                                    {
                                        button.BackgroundColor = Color.Transparent;
                                    }

                                    AttCalenderGrid.Children.Add(button, j, i);
                                    // Six week rows hold at least 36 days: a month starting on
                                    // Sunday uses one cell in row 1 and 35 in rows 2 to 6, which
                                    // is enough for 31 days.
                                    id += 1;
                                }
                            }
                        }
                    }

                await Task.Delay(100);

            }
            catch (Exception ex)
            {
                // Network, parse and null-body failures all land here. Because the method is async
                // void, this alert is the only place they surface, and its text starts with Not
                // found whatever the cause.
                await DisplayAlert("Info", "Not found  " + ex.Message, "OK");
            }
        }

        /// <summary>
        /// Returns the days in a month under the Gregorian calendar; a month outside 1 to 12 yields
        /// 30 rather than failing.
        /// </summary>
        protected int DayInMonth(int month, int year)
        {
            int days;
            if (month == 1)
            {
                days = 31;
            }
            else if (month == 2)
            {
                // && binds tighter than ||, so a year is a leap year when it divides by 4 but not
                // by 100, or when it divides by 400. So 2024 and 2000 give 29, and 1900 gives 28.
                if ((year % 4 == 0) && (year % 100 != 0) || (year % 400 == 0))
                {
                    days = 29;
                }
                else
                {
                    days = 28;
                }
            }
            else if (month == 3)
            {
                days = 31;
            }
            else if (month == 4)
            {
                days = 30;
            }
            else if (month == 5)
            {
                days = 31;
            }
            else if (month == 6)
            {
                days = 30;
            }
            else if (month == 7)
            {
                days = 31;
            }
            else if (month == 8)
            {
                days = 31;
            }
            else if (month == 9)
            {
                days = 30;
            }
            else if (month == 10)
            {
                days = 31;
            }
            else if (month == 11)
            {
                days = 30;
            }
            else if (month == 12)
            {
                days = 31;
            }
            else
            {
                days = 30;
            }

            return days;
        }

        /// <summary>
        /// Maps an English DayOfWeek name to a Monday-first number, from Monday 1 through Sunday 7;
        /// any other string gives 0. The callers here pass DayOfWeek.ToString(), which yields the
        /// enum names whatever the device culture, so one of the seven branches always matches.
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
            else
            {
                return 0;
            }
        }
        /// <summary>
        /// Turns a month number into its three-letter English abbreviation for the date string; a
        /// number outside 1 to 12 returns an empty string. The callers pass DateTime.Month, which
        /// is always 1 to 12.
        /// </summary>
        public string MMtoMMM(int months)
        {
            string CMonth = "";
            switch (months)
            {
                case 1:
                    CMonth = "Jan";
                    break;
                case 2:
                    CMonth = "Feb";
                    break;
                case 3:
                    CMonth = "Mar";
                    break;
                case 4:
                    CMonth = "Apr";
                    break;
                case 5:
                    CMonth = "May";
                    break;
                case 6:
                    CMonth = "Jun";
                    break;
                case 7:
                    CMonth = "Jul";
                    break;
                case 8:
                    CMonth = "Aug";
                    break;
                case 9:
                    CMonth = "Sep";
                    break;
                case 10:
                    CMonth = "Oct";
                    break;
                case 11:
                    CMonth = "Nov";
                    break;
                case 12:
                    CMonth = "Dec";
                    break;
            }
            return CMonth;
        }


        /// <summary>
        /// A failed request or parse is shown in an alert, as the calendar load does.
        /// </summary>
        public async void fillAttSummary()
        {
            try
            {
                string year = "";
                string Month = "";
                year = lblSummMonth.Date.Year.ToString();
                // The month is kept as a two-digit string, for example "03" for March. It is
                // turned back into a number for MMtoMMM, and the check after the await compares
                // the same two-digit form.
                Month = lblSummMonth.Date.Month.ToString("00");
                string monthname = MMtoMMM(Convert.ToInt32(Month));
                string firstdate = string.Format(CultureInfo.InvariantCulture, "{0:dd-MMM-yyyy}", Convert.ToDateTime("01/" + monthname + "/" + year, CultureInfo.InvariantCulture));

                var data = new Myclass()
                {
                    DCRC_PayCode = GlobalVariables.UserPaycode,
                    DCRC_DateOFFICE = firstdate
                };

                var content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");
                var client = new HttpClient();
                // Posts to the summary endpoint with the same body as the calendar request, keyed
                // on the summary control's month rather than the calendar's.
                var response = await client.PostAsync(GlobalVariables.ApiUrl + "/SammaryDetails", content);
                string responses = await response.Content.ReadAsStringAsync();
                // Drops a reply whose month no longer matches the summary control, as the calendar
                // load does.
                if (lblSummMonth.Date.Month.ToString("00") != Month || lblSummMonth.Date.Year.ToString() != year)
                {
                    return;
                }

                // There is no emptiness check here: whatever list is deserialised replaces the
                // rows shown, and an empty list simply shows no rows.
                List<ClsAttSummary> summaryRows = JsonConvert.DeserializeObject<List<ClsAttSummary>>(responses);

                SummaryList.ItemsSource = summaryRows;
            }
            catch (Exception ex)
            {
                await DisplayAlert("Info", "Not found  " + ex.Message, "OK");
            }
        }
        /// <summary>
        /// Same request shape as the calendar and summary, keyed on the roster tab's own month;
        /// like the summary, errors are shown in an alert.
        /// </summary>
        public async void GetEmployeerRoster()
        {
            try
            {
                string year = "";
                string Month = "";

                year = lblDetMonth.Date.Year.ToString();
                Month = lblDetMonth.Date.Month.ToString("00");
                string monthname = MMtoMMM(Convert.ToInt32(Month));
                string firstdate = string.Format(CultureInfo.InvariantCulture, "{0:dd-MMM-yyyy}", Convert.ToDateTime("01/" + monthname + "/" + year, CultureInfo.InvariantCulture));

                var data = new Myclass()
                {
                    DCRC_PayCode = GlobalVariables.UserPaycode,
                    DCRC_DateOFFICE = firstdate
                };

                var content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");
                var client = new HttpClient();
                var response = await client.PostAsync(GlobalVariables.ApiUrl + "/GetEmployeerRoster", content);
                string responses = await response.Content.ReadAsStringAsync();
                if (lblDetMonth.Date.Month.ToString("00") != Month || lblDetMonth.Date.Year.ToString() != year)
                {
                    return;
                }

                // The roster rows go to the detail list, whose item template is set in the
                // constructor.
                List<ClsEmpRoster> rosterRows = JsonConvert.DeserializeObject<List<ClsEmpRoster>>(responses);
                AttDetailList.ItemsSource = rosterRows;
            }
            catch (Exception ex)
            {
                await DisplayAlert("Info", "Not found  " + ex.Message, "OK");
            }
        }

        /// <summary>
        /// Steps one month back and reloads the calendar. AddMonths keeps the day where it can and
        /// clamps it otherwise, so 31 March 2024 becomes 29 February 2024; only the month and year
        /// matter to the loader.
        /// </summary>
        private void btnPrevMon_Clicked(object sender, EventArgs e)
        {
            lblMonth.Date = lblMonth.Date.AddMonths(-1);
            LoadmyCalender();
        }
        /// <summary>
        /// Steps one month forward; only the calendar tab reloads, and the summary and roster keep
        /// their own months.
        /// </summary>
        private void btnNextMon_Clicked(object sender, EventArgs e)
        {
            lblMonth.Date = lblMonth.Date.AddMonths(1);
            LoadmyCalender();
        }
        /// <summary>
        /// The summary buttons move only the summary control, separately from the calendar's month.
        /// </summary>
        private void btnSummPrevMon_Clicked(object sender, EventArgs e)
        {
            lblSummMonth.Date = lblSummMonth.Date.AddMonths(-1);
            fillAttSummary();
        }
        private void btnSummNextMon_Clicked(object sender, EventArgs e)
        {
            lblSummMonth.Date = lblSummMonth.Date.AddMonths(1);
            fillAttSummary();
        }
        /// <summary>
        /// The roster buttons move only the roster control and reload the detail list for that
        /// month.
        /// </summary>
        private void btnDetPrevMon_Clicked(object sender, EventArgs e)
        {
            lblDetMonth.Date = lblDetMonth.Date.AddMonths(-1);
            GetEmployeerRoster();
        }
        private void btnDetNextMon_Clicked(object sender, EventArgs e)
        {
            lblDetMonth.Date = lblDetMonth.Date.AddMonths(1);
            GetEmployeerRoster();
        }
        /// <summary>
        /// Picking a date reloads the calendar. The loader reads the month back from the control,
        /// so e.Date is not needed.
        /// </summary>
        private void lblMonth_DateSelected(object sender, DateChangedEventArgs e)
        {
            LoadmyCalender();
        }
        /// <summary>
        /// Reloads the summary for the month the control now shows.
        /// </summary>
        private void lblSummMonth_DateSelected(object sender, DateChangedEventArgs e)
        {
            fillAttSummary();
        }
        /// <summary>
        /// Reloads the roster for the month the control now shows.
        /// </summary>
        private void lblDetMonth_DateSelected(object sender, DateChangedEventArgs e)
        {
            GetEmployeerRoster();
        }
    }
}
