/*
 * Builds the main dashboard: the constructor registers Shell routes, then starts GetProfileData
 * and GetAnnouncement, each of which posts JSON to GlobalVariables.ApiUrl and binds the returned
 * list to a list view. Neither load is awaited, so the page appears before the lists are filled,
 * and the two requests can finish in either order. Each image handler navigates to an absolute
 * Shell route and then enables the flyout menu.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using DalsaNor.Models;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.NetworkInformation;
using System.Diagnostics.Contracts;
namespace DalsaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class Dashboard : ContentPage
    {
        public Dashboard()
        {
            // InitializeComponent must run first so that LvEmpDetailList and LvAnnouncement exist
            // before the loads below assign their ItemsSource.
            InitializeComponent();
            // Routes are registered on every construction of this page; registering a route again
            // for the same page type is allowed, so a second Dashboard (after a new login) does
            // not throw.
            Routing.RegisterRoute(nameof(Dashboard), typeof(Dashboard));
            Routing.RegisterRoute(nameof(Profile), typeof(Profile));
            Routing.RegisterRoute(nameof(AttendancePage), typeof(AttendancePage));
            Routing.RegisterRoute(nameof(HolidayList), typeof(HolidayList));
            Routing.RegisterRoute(nameof(PayslipPage), typeof(PayslipPage));
            Routing.RegisterRoute(nameof(MarkAttendancePhoto), typeof(MarkAttendancePhoto));
            Routing.RegisterRoute(nameof(RegisterLocationPage), typeof(RegisterLocationPage));
            Routing.RegisterRoute(nameof(ForgetPassword), typeof(ForgetPassword));
            Routing.RegisterRoute(nameof(DashboardN), typeof(DashboardN));
            Routing.RegisterRoute(nameof(AuthPunchLocList), typeof(AuthPunchLocList));
            // This route is registered under the literal name "MarkPunch", so navigation to
            // MarkAttendance through it uses that string rather than the type name.
            Routing.RegisterRoute("MarkPunch", typeof(MarkAttendance));
            GetProfileData();
            GetAnnouncement();

        }
        /// <summary>
        /// The handlers below share one pattern: the "//" prefix makes the route absolute, and the
        /// flyout is enabled only after the navigation has completed.
        /// </summary>
        private async void imgProfile_Clicked(object sender, EventArgs e)
        {
            await Shell.Current.GoToAsync("//Profile");
            Shell.Current.FlyoutBehavior = FlyoutBehavior.Flyout;
        }

        private async void imgCalender_Clicked(object sender, EventArgs e)
        {
            await Shell.Current.GoToAsync("//ViewAttendance");
            Shell.Current.FlyoutBehavior = FlyoutBehavior.Flyout;
        }
        private async void imgHoliday_Clicked(object sender, EventArgs e)
        {
            await Shell.Current.GoToAsync("//Holiday");
            Shell.Current.FlyoutBehavior = FlyoutBehavior.Flyout;
        }

        private async void imgPayslip_Clicked(object sender, EventArgs e)
        {
            await Shell.Current.GoToAsync("//PaySlip");
            Shell.Current.FlyoutBehavior = FlyoutBehavior.Flyout;
        }

        private async void imgAttendence_Clicked(object sender, EventArgs e)
        {
            await Shell.Current.GoToAsync("//MarkAttendance");
            Shell.Current.FlyoutBehavior = FlyoutBehavior.Flyout;

        }

        private async void imgLeave_Clicked(object sender, EventArgs e)
        {
            await Shell.Current.GoToAsync("//ManageLeave");
            Shell.Current.FlyoutBehavior = FlyoutBehavior.Flyout;
        }

        private async void imgMissedpunch_Clicked(object sender, EventArgs e)
        {
            await Shell.Current.GoToAsync("//ManageMissedPunch");
            Shell.Current.FlyoutBehavior = FlyoutBehavior.Flyout;

        }

        private async void imgLocation_Clicked(object sender, EventArgs e)
        {
            await Shell.Current.GoToAsync("//RegisterLocation");
            Shell.Current.FlyoutBehavior = FlyoutBehavior.Flyout;
        }
        public async void GetProfileData()
        {
            try
            {
                // Only the pay code is set, so the lookup is keyed on the logged-in user's
                // GlobalVariables.UserPaycode.
                var content = new StringContent(JsonConvert.SerializeObject(new EmployeeMaster() { EMPM_PayCode = GlobalVariables.UserPaycode }), Encoding.UTF8, "application/json");
                var client = new HttpClient();
                var response = await client.PostAsync(GlobalVariables.ApiUrl + "/GetEmployee", content);
                // The body is read whatever the status code. A body that is not a JSON array of
                // employees makes the next line throw, which the catch turns into an alert.
                var result = await response.Content.ReadAsStringAsync();
                List<EmployeeMaster> list = JsonConvert.DeserializeObject<List<EmployeeMaster>>(result);
                // The await resumed on the context captured when the constructor started the load,
                // so the list view is updated here directly.
                LvEmpDetailList.ItemsSource = list;
            }
            catch (Exception ex)
            {
                // The same "Not found" heading is shown for network failures and for unparseable
                // responses, followed by the exception message.
                await DisplayAlert("Info", "Not found  " + ex.Message, "OK");
            }
        }
        public async void GetAnnouncement()
        {
            try
            {
                // The payload carries only the current time, formatted by DateTime.ToString in the
                // device's current culture.
                var content = new StringContent(JsonConvert.SerializeObject(new ClsAnnouncement() { DCN_CREATEDDATE=DateTime.Now.ToString()}), Encoding.UTF8, "application/json");
                var client = new HttpClient();
                var response = await client.PostAsync(GlobalVariables.ApiUrl + "/GetAnnouncement", content);
                var result = await response.Content.ReadAsStringAsync();
                List<ClsAnnouncement> list = JsonConvert.DeserializeObject<List<ClsAnnouncement>>(result);
                // This follows the same binding path as the profile list. An empty array leaves
                // the announcements list empty.
                LvAnnouncement.ItemsSource = list;

            }
            catch (Exception ex)
            {
                await DisplayAlert("Info", "Not found  " + ex.Message, "OK");
            }
        }
    }
}
