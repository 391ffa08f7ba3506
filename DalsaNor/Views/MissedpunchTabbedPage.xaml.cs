/*
 * Runs a tabbed page where the user posts a manual punch, checks the status of their own punch
 * requests, cancels them, and approves or rejects the requests listed on the second tab. Each
 * action builds a JSON body and posts it with a new HttpClient to a path under
 * GlobalVariables.ApiUrl. The reply is then either bound as a list to one of two list views, or
 * parsed by position from the shared GlobalVariables.strRES string. Two radio groups pick a status
 * code (N, Y, E or ALL), and date pickers bound the range searched. A successful post, cancel,
 * approve or reject reloads the matching list, and the constructor checks the pending radios and
 * starts both loads.
 */
#pragma warning disable CA1416 // Validate platform compatibility
using System;
using DalsaNor.Models;
using DalsaNor.ViewModels;
using DalsaNor.Views;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.DeviceInfo;
using Plugin.Media;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using System.Collections.Generic;
using System.IO;

namespace DalsaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MissedpunchTabbedPage : TabbedPage
    {
        /// <summary>
        /// Flips on every cell appearance; a cell is tinted only when the flag is true as it
        /// appears, so alternate appearances are striped.
        /// </summary>
        private bool isRowEven;
        public MissedpunchTabbedPage()
        {
            InitializeComponent();
            this.Title = "Missed Punch history";
            // DataTemplate calls the CreateMissedPunchCell factory each time the request list
            // needs a new row view.
            PunchRequestList.ItemTemplate = new DataTemplate(CreateMissedPunchCell);
            // Starting both filters on pending means the first loads of both lists ask for status
            // N.
            radPending.IsChecked = true;
            radReqPending.IsChecked = true;
            // Both loaders are async void, so they start here and finish later; the constructor
            // does not wait for them, and their errors surface only as alerts.
            GetMyPunchstatus();
            GetReportingPunchInfo();

        }

        private async void Logout_Clicked(object sender, EventArgs e)
        {
            var result = await DisplayAlert("Warning", "Are you sure you want to logout this application", "Yes", "No");
            if (result == true)
            {
                // Deletes the files at GlobalVariables.FileUser and FilePwd before leaving, so the
                // stored user and password are gone.
                File.Delete(GlobalVariables.FileUser);
                File.Delete(GlobalVariables.FilePwd);
                // The new AppShell becomes the main page first, so Shell.Current refers to it when
                // the absolute //LoginPage route is navigated.
                Application.Current.MainPage = new AppShell();
                await Shell.Current.GoToAsync("//LoginPage");
            }
        }

        /// <summary>
        /// Stripes follow the order in which cells appear, not the row index, because the flag
        /// flips on each appearance; scrolling back can tint a different set of rows.
        /// </summary>
        private void Cell_OnAppearing(object sender, EventArgs e)
        {
            if (isRowEven)
            {
                var viewCell = (ViewCell)sender;
                if (viewCell.View != null)
                {
                    viewCell.View.BackgroundColor = Color.AntiqueWhite;
                }
            }

            isRowEven = !isRowEven;
        }
        void OnDateSelected(object sender, DateChangedEventArgs args)
        {
            Recalculate();
        }

        void OnSwitchToggled(object sender, ToggledEventArgs args)
        {
            Recalculate();
        }

        void Recalculate()
        {
        }



        void OnTimePickerPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
        }
        /// <summary>
        /// Posts one manual punch for the signed-in paycode, built from the picked date and time
        /// and the typed reason, then reloads the own-status list unless the reply reports a
        /// duplicate.
        /// </summary>
        public async void btnPunchpost_clicked(object sender, EventArgs e)
        {
            try
            {
                // A blank or whitespace-only reason stops here, before any request is made.
                if (string.IsNullOrWhiteSpace(Reason.Text))
                {
                    DisplayAlert("Info", "Enter valid reason to punch post !", "OK");
                    return;
                }
                // RAPD_PunchDateTime joins the picked date as yyyy-MM-dd with the picked time as
                // HH:mm; a time of 14:30:00 prints as that string, Convert.ToDateTime reads it as
                // today at 14:30, and HH:mm keeps 14:30.
                PunchDataInfo _PunchInfo = new PunchDataInfo()
                {
                    RAPD_BioID = GlobalVariables.UserPaycode,
                    RAPD_PunchDateTime = PunchDate.Date.ToString("yyyy-MM-dd") + " " + Convert.ToDateTime(PunchTime.Time.ToString()).ToString("HH:mm"),
                    RAPD_DeviceId = "12345664",
                    RAPD_DeviceUniqueID = "MM",
                    RAPD_PunchMode = "MOB",
                    RAPD_IsProcessed = "N",
                    RAPD_latitude = "0",
                    RAPD_longitude = "0",
                    RAPD_Field1 = "Ismanual",
                    RAPD_manualpunch = "Y",
                    Remark = Reason.Text
                };
                string oPunch = JsonConvert.SerializeObject(_PunchInfo);
                string strPunch = string.Format("\"{0}\"", @"punchinfo");
                // Wraps the serialized punch in an outer object, giving {"punchinfo":{...}} as the
                // body sent to SaveManualPunchInfo.
                oPunch = "{" + strPunch + ":" + oPunch + "}";
                var contentPunch = new StringContent(oPunch, System.Text.Encoding.UTF8, "application/json");
                HttpClient client1 = new HttpClient();
                GlobalVariables.strRES = await (await client1.PostAsync(GlobalVariables.ApiUrl + "/SaveManualPunchInfo", contentPunch)).Content.ReadAsStringAsync();
                // A reply naming a duplicate key is taken to mean the punch was already posted;
                // the method returns before the reply is parsed or the list reloaded.
                if (GlobalVariables.strRES.Contains("duplicate key value"))
                {
                    await DisplayAlert("RalriTorAttApp", "Punch Already Posted!", "OK");
                    return;
                }
                // Braces and quotes are stripped so the reply can be cut by position, e.g.
                // {"status":"x","msg":"err text","ok":"Yes"} becomes status:x,msg:err text,ok:Yes,
                // which splits on ':' into status, "x,msg", "err text,ok", "Yes"; part 3 is the
                // success flag and part 2 up to its first comma is the error text.
                GlobalVariables.strRES = GlobalVariables.strRES.Replace("{", "");
                GlobalVariables.strRES = GlobalVariables.strRES.Replace("}", "");
                GlobalVariables.strRES = GlobalVariables.strRES.Replace("\"", string.Empty);
                // GetValue throws IndexOutOfRangeException when the reply has fewer than three
                // colons, and the catch below shows that message; a colon inside any value would
                // shift every later position.
                if (GlobalVariables.strRES.Split(':').GetValue(3).ToString() != "Yes")
                {
                    await DisplayAlert("RalriTorAttApp", "Punch Not Post ! Error - " + GlobalVariables.strRES.Split(':').GetValue(2).ToString().Split(',').GetValue(0).ToString(), "OK");
                }
                else
                {
                    await DisplayAlert("RalriTorAttApp", "Punch Post Successfully!", "OK");
                    
                }
                // Clearing the shared reply keeps the next method that reads strRES from seeing
                // this text.
                GlobalVariables.strRES = string.Empty;
                GetMyPunchstatus();
            }
            catch (Exception ex)
            {
                DisplayAlert("Info", ex.Message.ToString(), "OK");
            }
        }
        public void btnSearch_Clicked(object sender, EventArgs e)
        {
            GetMyPunchstatus();
        }
        public void btnReqSearch_Clicked(object sender, EventArgs e)
        {
            GetReportingPunchInfo();
        }

        public async void GetMyPunchstatus()
        {
            try
            {
                string validateStatus = "N";
                // The radios are tested in a fixed order and the first checked one wins; with none
                // checked the code falls back to N.
                if (radPending.IsChecked == true)
                { validateStatus = "N"; }
                else if (radApproved.IsChecked == true)
                { validateStatus = "Y"; }
                else if (radNotApproved.IsChecked == true)
                { validateStatus = "E"; }
                else if (radAll.IsChecked == true)
                { validateStatus = "ALL"; }
                else
                { validateStatus = "N"; }
                // Sends the paycode, the picker range as yyyy-MM-dd strings and the status code as
                // a plain JSON object, with no outer wrapper key, unlike the posting methods.
                var content = new StringContent(JsonConvert.SerializeObject(new PunchStatus() { RAPD_BioID = GlobalVariables.UserPaycode , fromdate = startDatePicker.Date.ToString("yyyy-MM-dd"), Todate = endDatePicker.Date.ToString("yyyy-MM-dd") , Status = validateStatus }), System.Text.Encoding.UTF8, "application/json");
                HttpClient client = new HttpClient();
                // A reply that is not a JSON array throws while deserializing and is shown by the
                // catch.
                List<PunchStatus> PunchList = JsonConvert.DeserializeObject<List<PunchStatus>>(await (await client.PostAsync(GlobalVariables.ApiUrl + "/GetMyPunchStatus", content)).Content.ReadAsStringAsync());
                // An empty list (or a null reply) hides the view but leaves the old ItemsSource in
                // place, so the earlier rows come back the next time a non-empty result sets it.
                if (PunchList?.Count > 0)
                {
                    MyStatusPunchList.ItemsSource = PunchList;
                    MyStatusPunchList.IsVisible = true;
                }
                else
                {
                    MyStatusPunchList.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Info", ex.Message.ToString(), "OK");
            }

        }
        /// <summary>
        /// Cancels one of the user's own punch requests after a Yes answer; the row id is the
        /// tapped button's CommandParameter as a string.
        /// </summary>
        public async void Delete(object Sender, EventArgs args)
        {
            var result = await DisplayAlert("Warning", "Are you sure to Cancle this Punch", "Yes", "No");
            if (result == true)
            {
                try
                {
                    var id = (((Button)Sender).CommandParameter).ToString();
                    // RAPD_Field5 = "0" goes with a cancel, the current local time is sent as the
                    // punch time, and the body is wrapped under a log key rather than punchinfo.
                    string oPunch = JsonConvert.SerializeObject(new PunchDataInfo() { RAPD_ID = id, RAPD_BioID = GlobalVariables.UserPaycode, RAPD_PunchDateTime= DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), RAPD_Field5="0" });
                    string strPunch = string.Format("\"{0}\"", @"log");
                    oPunch = "{" + strPunch + ":" + oPunch + "}";
                    var contentPunch = new StringContent(oPunch,System.Text.Encoding.UTF8,"application/json");
                    HttpClient client1 = new HttpClient();
                    GlobalVariables.strRES = await (await client1.PostAsync(GlobalVariables.ApiUrl + "/PunchCancel", contentPunch)).Content.ReadAsStringAsync();
                    GlobalVariables.strRES = GlobalVariables.strRES.Replace("{", "");
                    GlobalVariables.strRES = GlobalVariables.strRES.Replace("}", "");
                    GlobalVariables.strRES = GlobalVariables.strRES.Replace("\"", string.Empty);
                    // Same positional parse as posting a punch: part 3 must be Yes, and part 2 up
                    // to its first comma is the error text.
                    if (GlobalVariables.strRES.Split(':').GetValue(3).ToString() != "Yes")
                    {
                        await DisplayAlert("RalriTorAttApp", "Punch Cancel ! Error - " + GlobalVariables.strRES.Split(':').GetValue(2).ToString().Split(',').GetValue(0).ToString(), "OK");
                    }
                    else
                    {
                        await DisplayAlert("RalriTorAttApp", "Punch Cancel Successfully!", "OK");
                        // Only a successful cancel reloads the own-status list.
                        GetMyPunchstatus();
                    }
                }
                catch (Exception ex)
                {
                    await DisplayAlert("Info", ex.Message.ToString(), "OK");
                }
            }
            // Reached after either answer, so the shared reply is cleared whether or not a cancel
            // was sent.
            GlobalVariables.strRES = string.Empty;
        }

        /// <summary>
        /// Mirrors GetMyPunchstatus for the request tab, using the Req radios and date pickers, the
        /// GetRequestPunchStatus endpoint and PunchRequestList.
        /// </summary>
        public async void GetReportingPunchInfo()
        {
            try
            {
                string validateStatus = "N";
                if (radReqPending.IsChecked == true)
                { validateStatus = "N"; }
                else if (radReqApproved.IsChecked == true)
                { validateStatus = "Y"; }
                else if (radReqNotApproved.IsChecked == true)
                { validateStatus = "E"; }
                else if (radReqAll.IsChecked == true)
                { validateStatus = "ALL"; }
                else
                { validateStatus = "N"; }

                var content = new StringContent(JsonConvert.SerializeObject(new ReprotingPunch() { RAPD_BioID = GlobalVariables.UserPaycode, fromdate = startReqDatePicker.Date.ToString("yyyy-MM-dd"), Todate = endReqDatePicker.Date.ToString("yyyy-MM-dd"), Status = validateStatus }), System.Text.Encoding.UTF8, "application/json");
                HttpClient client = new HttpClient();
                List<ReprotingPunch> PunchList = JsonConvert.DeserializeObject<List<ReprotingPunch>>(await (await client.PostAsync(GlobalVariables.ApiUrl + "/GetRequestPunchStatus", content)).Content.ReadAsStringAsync());
                // As with the own-status list, an empty or null reply hides PunchRequestList
                // without clearing its earlier items.
                if (PunchList?.Count > 0)
                {
                    PunchRequestList.ItemsSource = PunchList;
                    PunchRequestList.IsVisible = true;
                }
                else
                {
                    PunchRequestList.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Info", ex.Message.ToString(), "OK");
            }

        }

        /// <summary>
        /// Approves one request by posting RAPD_Field5 = Y, the same code the status filter uses
        /// for approved, to SavePunchInfo; success reloads the request list.
        /// </summary>
        public async void Approve(object Sender, EventArgs args)
        {
            var result = await DisplayAlert("Warning", "Are you sure to Approve this Punch", "Yes", "No");
            if (result == true)
            {
                try
                {
                    var id = ((Button)Sender).CommandParameter.ToString();
                    string oPunch = JsonConvert.SerializeObject(new PunchDataInfo() { RAPD_ID = id, RAPD_BioID = GlobalVariables.UserPaycode, RAPD_PunchDateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), RAPD_Field5 = "Y" });
                    string strPunch = string.Format("\"{0}\"", @"punchinfo");
                    oPunch = "{" + strPunch + ":" + oPunch + "}";
                    var contentPunch = new StringContent(oPunch, System.Text.Encoding.UTF8, "application/json");
                    HttpClient client1 = new HttpClient();
                    GlobalVariables.strRES = await (await client1.PostAsync(GlobalVariables.ApiUrl + "/SavePunchInfo", contentPunch)).Content.ReadAsStringAsync();
                    GlobalVariables.strRES = GlobalVariables.strRES.Replace("{", "");
                    GlobalVariables.strRES = GlobalVariables.strRES.Replace("}", "");
                    GlobalVariables.strRES = GlobalVariables.strRES.Replace("\"", string.Empty);
                    // This uses the same positional parse as a punch post. Any failure here,
                    // including a short reply, falls into the catch and is shown.
                    if (GlobalVariables.strRES.Split(':').GetValue(3).ToString() != "Yes")
                    {
                        await DisplayAlert("RalriTorAttApp", "Punch Approved ! Error - " + GlobalVariables.strRES.Split(':').GetValue(2).ToString().Split(',').GetValue(0).ToString(), "OK");
                    }
                    else
                    {
                        await DisplayAlert("RalriTorAttApp", "Punch Approved Successfully!", "OK");
                        GetReportingPunchInfo();

                    }
                    // Cleared only when no exception occurs; after a failure the stripped reply
                    // stays in strRES until the next method writes it.
                    GlobalVariables.strRES = string.Empty;
                }
                catch (Exception ex)
                {
                    await DisplayAlert("Info", ex.Message.ToString(), "OK");
                }
            }
        }
        /// <summary>
        /// Same flow as Approve, but sends RAPD_Field5 = E, the not-approved status code, to the
        /// same endpoint.
        /// </summary>
        public async void notApprove(object Sender, EventArgs args)
        {
            var result = await DisplayAlert("Warning", "Are you sure to NotApprove this Punch", "Yes", "No");
            if (result == true)
            {
                try
                { 
                var id = ((Button)Sender).CommandParameter.ToString();
                string oPunch = JsonConvert.SerializeObject(new PunchDataInfo() { RAPD_ID = id, RAPD_BioID = GlobalVariables.UserPaycode, RAPD_PunchDateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), RAPD_Field5 = "E" });
                string strPunch = string.Format("\"{0}\"", @"punchinfo");
                oPunch = "{" + strPunch + ":" + oPunch + "}";
                var contentPunch = new StringContent(oPunch, System.Text.Encoding.UTF8, "application/json");
                HttpClient client1 = new HttpClient();
                GlobalVariables.strRES = await (await client1.PostAsync(GlobalVariables.ApiUrl + "/SavePunchInfo", contentPunch)).Content.ReadAsStringAsync();
                GlobalVariables.strRES = GlobalVariables.strRES.Replace("{", "");
                GlobalVariables.strRES = GlobalVariables.strRES.Replace("}", "");
                GlobalVariables.strRES = GlobalVariables.strRES.Replace("\"", string.Empty);
                if (GlobalVariables.strRES.Split(':').GetValue(3).ToString() != "Yes")
                {
                    await DisplayAlert("RalriTorAttApp", "Punch Not Approved ! Error - " + GlobalVariables.strRES.Split(':').GetValue(2).ToString().Split(',').GetValue(0).ToString(), "OK");
                }
                else
                {
                    await DisplayAlert("RalriTorAttApp", "Punch Not Approved Successfully!", "OK");
                    GetReportingPunchInfo();
                }
                GlobalVariables.strRES = string.Empty;
                }
                catch (Exception ex)
                {
                    await DisplayAlert("Info", ex.Message.ToString(), "OK");
                }
            }
        }
        /// <summary>
        /// Each request-tab radio reloads the list when raised; RadioButton raises CheckedChanged
        /// for the button being unchecked as well as the one checked, so one switch can start two
        /// loads, and whichever reply finishes last fills the list.
        /// </summary>
        private void radReqPending_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            GetReportingPunchInfo();
        }

        private void radReqApproved_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            GetReportingPunchInfo();
        }

        private void radReqNotApproved_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            GetReportingPunchInfo();
        }

        private void radReqAll_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            GetReportingPunchInfo();
        }

        /// <summary>
        /// The own-status radios do the same for MyStatusPunchList; the status is read from the
        /// radios inside GetMyPunchstatus, not from the event arguments.
        /// </summary>
        private void radPending_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            GetMyPunchstatus();
        }

        private void radApproved_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            GetMyPunchstatus();
        }

        private void radAll_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            GetMyPunchstatus();
        }

        private void radNotApproved_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            GetMyPunchstatus();
        }
    }
}
