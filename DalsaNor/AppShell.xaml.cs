/*
 * Code-behind for the app shell: it checks connectivity when built, binds to itself, and exposes
 * an isvisible flag that raises change notifications. getAutologin reads a stored username and
 * password from files and posts them as JSON to the Login endpoint. On a "Yes" status it records
 * the user ID and paycode in GlobalVariables, replaces the main page with a fresh shell and routes
 * to the dashboard; otherwise it routes to the login page. The logout handler deletes the
 * credential files, so the next auto-login goes to the login page. GetProfileData posts the stored
 * paycode to GetEmployee.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Xamarin.Forms;
using Plugin.Connectivity;
using Newtonsoft.Json;
using System.ComponentModel;
using DalsaNor.Models;

namespace DalsaNor
{
    public partial class AppShell : Shell, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for isvisible; the tap handler flips it.
        /// </summary>
        private bool _isvisible;

        public AppShell()
        {
            InitializeComponent();

            if (!CrossConnectivity.Current.IsConnected)
            {
                // The alert is not awaited, so construction continues and BindingContext is set
                // while it shows.
                DisplayAlert("Network Error", "Please check internet connection", "Ok", "Abort");

            }

            // XAML bindings such as isvisible resolve against this shell's own properties.
            BindingContext = this;
        }
        public bool isvisible
        {
            get { return _isvisible; }
            set
            {
                _isvisible = value;
                // The name passed must match the property name, or bound views will not refresh.
                OnPropertyChanged("isvisible");
            }
        }

        /// <summary>
        /// Being async void, callers cannot await it, so all failures must be handled by the catch
        /// below.
        /// </summary>
        public async void getAutologin()
        {
            try
            {
                if (System.IO.File.Exists(GlobalVariables.FileUser))
                {
                    Logindata _dc_UserMaster = new Logindata();
                    _dc_UserMaster.USMA_UserName = System.IO.File.ReadAllText(GlobalVariables.FileUser);
                    // Only FileUser's existence is checked; if FilePwd is missing, ReadAllText
                    // throws and the catch shows the server error.
                    _dc_UserMaster.USMA_UserPassword = System.IO.File.ReadAllText(GlobalVariables.FilePwd);
                    var json = JsonConvert.SerializeObject(_dc_UserMaster);
                    var content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");
                    HttpClient client = new HttpClient();
                    var response = await client.PostAsync(GlobalVariables.ApiUrl + "/Login", content);
                    var responseString = await response.Content.ReadAsStringAsync();
                    // The response must be a JSON array; an empty array makes data[0] throw, which
                    // lands in the catch.
                    var data = JsonConvert.DeserializeObject<List<Logindata>>(responseString);
                    // Set before the status test, so it is "Y" whether or not the user is active.
                    GlobalVariables.IsGeoFencingCheck = "Y";
                    if (data[0].status == "Yes")
                    {
                        GlobalVariables.UserID = System.IO.File.ReadAllText(GlobalVariables.FileUser);
                        GlobalVariables.UserPaycode = data[0].USMA_Paycode.Trim();
                        // A fresh shell resets navigation before the absolute "//Dashboard" route
                        // is applied.
                        Application.Current.MainPage = new AppShell();
                        await Shell.Current.GoToAsync("//Dashboard");
                    }
                    else
                    {
                        await DisplayAlert("Info", "you Are Inactive", "OK");
                        Application.Current.MainPage = new AppShell();
                        await Shell.Current.GoToAsync("//LoginPage");
                    }

                }
                else
                {
                    Application.Current.MainPage = new AppShell();
                    await Shell.Current.GoToAsync("//LoginPage");
                }
            }
            catch (Exception)
            {
                // File, network, parsing and indexing failures all end in this single message.
                await DisplayAlert("Info", "Server Connection Error. \nPlease try after sometime.", "OK");
            }
        }

        public void BindMasterDetails()
        {
        }
        private async void OnMenuItemClicked(object sender, EventArgs e)
        {

            bool authResult = await DisplayAlert("Warning", $"Are you sure you want to logout this application", "Yes", "No");
            if (authResult)
            {
                // Removing FileUser makes getAutologin's exists check fail, sending the next
                // launch to the login page.
                System.IO.File.Delete(GlobalVariables.FileUser);
                System.IO.File.Delete(GlobalVariables.FilePwd);
                Application.Current.MainPage = new AppShell();
                await Shell.Current.GoToAsync("//LoginPage");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected override void OnNavigating(ShellNavigatingEventArgs args)
        {
            base.OnNavigating(args);
        }
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Going through the property raises PropertyChanged, so bound views update on each
            // tap.
            isvisible = !isvisible;
        }


        public async void GetProfileData()
        {
            try
            {
                EmployeeMaster _dc_EmployeeMaster = new EmployeeMaster();
                _dc_EmployeeMaster.EMPM_PayCode = GlobalVariables.UserPaycode;
                var json = JsonConvert.SerializeObject(_dc_EmployeeMaster);
                var content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");
                HttpClient client = new HttpClient();
                var response = await client.PostAsync(GlobalVariables.ApiUrl + "/GetEmployee", content);
                var responseString = await response.Content.ReadAsStringAsync();
                var data = JsonConvert.DeserializeObject<List<EmployeeMaster>>(responseString);
            }
            catch (Exception ex)
            {
                // The exception text is appended so the alert shows the cause.
                await DisplayAlert("Info", "Not found  " + ex.Message, "OK");
            }
        }
    }
}
