/*
 * Loads attendance for the id stored under "AttendID" from a web API and shows it three ways on
 * this page: a calendar grid of day labels, a summary list and a detail list, each for the month
 * of its own date control. Each time the page appears, the calendar load is awaited first. The
 * summary and detail loads then start without being awaited, so they may finish in either order.
 * All three read the same stored key, take their URL prefix from the shared objApi, and do nothing
 * when the key is missing. Exceptions raised inside a request end in an alert.
 */
using DalsaNor.Models;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using ImageCircle.Forms.Plugin.Abstractions;

namespace DalsaNor.Views
{
    public partial class ViewAttendanceTabbedPage : TabbedPage
    {
        /// <summary>
        /// Shared by all three loaders; Get() supplies the prefix that each endpoint path is
        /// appended to.
        /// </summary>
        ClsApiSetting objApi = new ClsApiSetting();
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Awaited so the grid is rebuilt before the other two loads start. Its bool result is
            // ignored, so a missing AttendID is not reported here.
            await GetAttendance();
            // GetSummery and GetDetails are async void, so OnAppearing returns while both requests
            // may still be in flight.
            GetSummery();
            GetDetails();
        }
        /// <summary>
        /// Colours a Label by its exact, case-sensitive text. Any other text, such as "absent", and
        /// any child that is not a Label, is left unchanged.
        /// </summary>
        void grdAtten_OnChildAdded(object sender, ElementEventArgs e)
        {
            if (e.Element is Label)
            {
                Label lbl = (Label)e.Element;
                if (lbl.Text == "Holiday")
                {
                    lbl.BackgroundColor = Color.DarkSeaGreen;
                }
                else if (lbl.Text == "Absent")
                {
                    lbl.BackgroundColor = Color.Red;
                    lbl.TextColor = Color.White;
                }
                else if (lbl.Text == "Present")
                {
                    lbl.BackgroundColor = Color.Green;
                }
            }
        }
        /// <summary>
        /// Returns false only when no "AttendID" is stored. A failed request or a bad response
        /// is shown in an alert and still returns true.
        /// </summary>
        async Task<bool> GetAttendance()
        {
            if (Application.Current.Properties.ContainsKey("AttendID"))
            {
                var pGrpID = Application.Current.Properties["AttendID"];
                // The month key is the first of the chosen month without zero padding: a date of
                // 15 March 2024 gives "2024-3-01".
                var pMonthYear = string.Format(@"{0}-{1}-01", lblMonth.Date.Year, lblMonth.Date.Month);
                try
                {
                    var client = new HttpClient();
                    var url = string.Format(objApi.Get() + "GetAttendCalendar/GetAttendDetails/{0}/{1}", pGrpID, pMonthYear);

                    // GetAsync does not throw on an HTTP error status. The body is still read and
                    // parsed, and a body that is not a JSON list throws in DeserializeObject
                    // before the grid is cleared, so the old labels remain.
                    var response = await client.GetAsync(url);
                    string result = await response.Content.ReadAsStringAsync();
                    // A body of "null" deserialises to a null list, which throws at the first
                    // Count check after the grid has been cleared, leaving it empty.
                    List<ClsAttendCalendar> lstAttenDay = JsonConvert.DeserializeObject<List<ClsAttendCalendar>>(result);
                    // The labels of an earlier appearance go before the month is drawn again.
                    AttCalenderGrid.Children.Clear();
                    // vDayOfMonth is a 1-based index into lstAttenDay, not a calendar day. It
                    // moves forward once per label placed, so each record is drawn once, in list
                    // order, and placing stops once it passes Count.
                    int vDayOfMonth = 1;
                    // Rows 0 and 1 never receive labels, so day labels start at row 2. Both loops
                    // run up to and including the definition count.
                    for (int rowNo = 0; rowNo <= AttCalenderGrid.RowDefinitions.Count; rowNo++)
                    {
                        if (rowNo >= 2)
                        {
                            for (int colNo = 0; colNo <= AttCalenderGrid.ColumnDefinitions.Count; colNo++)
                            {
                                if (colNo >= 1)
                                {
                                    // Columns after the first take the next record in turn, with
                                    // no weekday check.
                                    if (lstAttenDay.Count >= vDayOfMonth)
                                    {
                                        Label lblDayDet = new Label();
                                        lblDayDet.Text = lstAttenDay[vDayOfMonth - 1].DayOfMonth.ToString();
                                        // Touches pass through the label to whatever lies beneath
                                        // it.
                                        lblDayDet.InputTransparent = true;
                                        lblDayDet.HorizontalOptions = LayoutOptions.Center;
                                        // The record itself becomes the label's binding context,
                                        // so bindings on the label can reach its other fields.
                                        lblDayDet.BindingContext = lstAttenDay[vDayOfMonth - 1];
                                        AttCalenderGrid.Children.Add(lblDayDet, colNo, rowNo);
                                        vDayOfMonth += 1;
                                    }
                                }
                                else if (colNo == 0 && lstAttenDay.Count >= vDayOfMonth)
                                {
                                    // Puts the next record under its weekday, counted from
                                    // Sunday in column 1. DayOfWeek runs from Sunday = 0, so
                                    // colMax is 1 to 7. Example: a Wednesday (3) gives colMax 4,
                                    // so the day goes in column 4 and columns 1 to 3 stay empty.
                                    var day_of_week = lstAttenDay[vDayOfMonth - 1].Date.DayOfWeek;
                                    int colMax = (int)day_of_week + 1;
                                    // This loop runs exactly once, with colnewhead equal to
                                    // colMax.
                                    for (int colnewhead = colMax; colnewhead <= colMax; colnewhead += 1)
                                    {
                                        if (lstAttenDay.Count >= vDayOfMonth)
                                        {
                                            Label lblDayDet = new Label();
                                            lblDayDet.Text = lstAttenDay[vDayOfMonth - 1].DayOfMonth.ToString();
                                            lblDayDet.InputTransparent = true;
                                            lblDayDet.HorizontalOptions = LayoutOptions.Center;
                                            lblDayDet.BindingContext = lstAttenDay[vDayOfMonth - 1];
                                            AttCalenderGrid.Children.Add(lblDayDet, colnewhead, rowNo);
                                            vDayOfMonth += 1;
                                        }
                                        // Moving colNo to the placed column makes the outer loop
                                        // resume at the column after it, so the records that
                                        // follow fill the rest of the row.
                                        colNo = colnewhead;
                                    }
                                }
                            }
                        }
                    }

                    return true;
                }
                catch (Exception x)
                {
                    await DisplayAlert("Info", "Not found  " + x.Message, "OK");
                }
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Loads the summary list for the month of lblSummMonth, using the same id and month key
        /// format as the calendar.
        /// </summary>
        async void GetSummery()
        {
            if (Application.Current.Properties.ContainsKey("AttendID"))
            {
                var pGrpID = Application.Current.Properties["AttendID"];
                var pMonthYear = string.Format(@"{0}-{1}-01", lblSummMonth.Date.Year, lblSummMonth.Date.Month);
                try
                {
                    var client = new HttpClient();
                    var url = string.Format(objApi.Get() + "GetAttendCalendar/GetAttendSummery/{0}/{1}", pGrpID, pMonthYear);

                    var response = await client.GetAsync(url);
                    string result = await response.Content.ReadAsStringAsync();
                    List<ClsAttendCalendar> lstAttenDay = JsonConvert.DeserializeObject<List<ClsAttendCalendar>>(result);
                    // Setting ItemsSource replaces the previous month's rows. If the request
                    // throws, the old rows stay and an alert says so.
                    SummaryList.ItemsSource = lstAttenDay;
                }
                catch (Exception x)
                {
                    await DisplayAlert("Info", "Not found  " + x.Message, "OK");
                }
            }
        }
        /// <summary>
        /// Loads the detail list for the month of lblDetMonth; it does nothing when AttendID is
        /// missing.
        /// </summary>
        async void GetDetails()
        {

            if (Application.Current.Properties.ContainsKey("AttendID"))
            {
                var pGrpID = Application.Current.Properties["AttendID"];
                var pMonth = lblDetMonth.Date.Month;
                var pYear = lblDetMonth.Date.Year;

                try
                {
                    var client = new HttpClient();
                    // Unlike the other two, this sends year and month as separate path parts to
                    // GetAttendDetail: March 2024 gives ".../GetAttendDetail/{id}/2024/3".
                    var url = string.Format(objApi.Get() + "GetAttendCalendar/GetAttendDetail/{0}/{1}/{2}", pGrpID, pYear, pMonth);

                    var response = await client.GetAsync(url);
                    string result = await response.Content.ReadAsStringAsync();
                    List<ClsAttendCalendar> lstAttenDay = JsonConvert.DeserializeObject<List<ClsAttendCalendar>>(result);
                    // Replaces the detail rows. On an exception the previous rows stay and an
                    // alert is shown instead.
                    AttDetailList.ItemsSource = lstAttenDay;

                }
                catch (Exception x)
                {
                    await DisplayAlert("Info", "Not found  " + x.Message, "OK");
                }
            }
        }
    }
}
