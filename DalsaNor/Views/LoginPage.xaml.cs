/*
 * Drives a login screen that first asks for an API server address, saves it to a file, and then
 * signs the user in over HTTP before switching the Shell to the dashboard. The constructor checks
 * for the saved address file to decide which of two frames (URL entry or login) is visible, and
 * registers the Shell routes the other handlers navigate to. Saveurl_Clicked and the URL tap
 * handler turn the file's contents into GlobalVariables.ApiUrl, which getdata and Button_Clicked1
 * then use to post credentials. Button_Clicked takes a separate path to a fixed endpoint with a
 * different request shape. Successful logins leave their results in GlobalVariables and navigate
 * with an absolute route.
 */
using DalsaNor.Models;
using DalsaNor.ViewModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalsaNor.Views
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        /// <summary>
        /// Filled from the trimmed text boxes by both button handlers after validation;
        /// Button_Clicked builds its request from these, while Button_Clicked1 reads the text boxes
        /// again instead.
        /// </summary>
        private string UserName = "";
        private string Password = "";

        /// <summary>
        /// Fixed login endpoint used only by Button_Clicked, which does not go through
        /// GlobalVariables.ApiUrl.
        /// </summary>
        string Url_Somee = "http://203.0.113.10:85/zenvibexservice.svc/Login";

        public LoginPage()
        {
            InitializeComponent();
            // Both frames start hidden so that exactly one is shown below, depending on whether an
            // address was saved earlier.
            Urlfrm.IsVisible = false;
            Loginfrm.IsVisible = false;
            if (File.Exists(GlobalVariables.FileApiUrl))
            {
                _editor.Text = File.ReadAllText(GlobalVariables.FileApiUrl);
                Loginfrm.IsVisible = true;
            }
            else
            {
                Urlfrm.IsVisible = true;
            }
            
            var name = AppInfo.Name;
            var packageName = AppInfo.PackageName;
            var versionString = AppInfo.VersionString;
            var build = AppInfo.BuildString;
            // Only the version and build strings are put on screen; the label text is a prefix
            // followed by the raw value.
            lblversion.Text = "App Version :-" + versionString;

            lblBuild.Text = "Build No :-" + build;


            // These relative routes must be registered before any GoToAsync call below uses them
            // by name.
            Routing.RegisterRoute("Dashboard", typeof(Dashboard));
            Routing.RegisterRoute("Profile", typeof(Profile));
            Routing.RegisterRoute("AttendancePage", typeof(AttendancePage));
            Routing.RegisterRoute("HolidayList", typeof(HolidayList));
            Routing.RegisterRoute("PayslipPage", typeof(PayslipPage));
            Routing.RegisterRoute("MarkAttendancePhoto", typeof(MarkAttendancePhoto));
            Routing.RegisterRoute("RegisterLocationPage", typeof(RegisterLocationPage));
            Routing.RegisterRoute("ForgetPassword", typeof(ForgetPassword));
            Routing.RegisterRoute("Error", typeof(Error));
            
            // The page binds to a fresh LoginViewModel; the view models built inside
            // Button_Clicked are separate objects used only for the request and response.
            BindingContext = new LoginViewModel();

        }
        /// <summary>
        /// Shows the URL frame again so the address can be edited, and reloads the saved address
        /// into the editor and into ApiUrl.
        /// </summary>
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Urlfrm.IsVisible = true;
            Loginfrm.IsVisible = false;
            if (File.Exists(GlobalVariables.FileApiUrl))
            {
                _editor.Text = File.ReadAllText(GlobalVariables.FileApiUrl);
                GlobalVariables.ApiUrl = "http://" + File.ReadAllText(GlobalVariables.FileApiUrl).Trim();
            }
            else
            {
                Urlfrm.IsVisible = true;
            }

        }
        private async void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            await Shell.Current.GoToAsync("ForgetPassword");
        }
        private async void TapGestureRecognizer_Tapped_2(object sender, EventArgs e)
        {
            await Shell.Current.GoToAsync("PDFView");
        }
        private async void TapGestureRecognizer_Tapped_3(object sender, EventArgs e)
        {
            await Shell.Current.GoToAsync("SBank7videomanual");
        }
        public async void getdata()
        {
            try
            {
                // Posts the same request as Button_Clicked1, but the deserialized list is kept
                // only in a local and any exception is swallowed.
                string Uri = GlobalVariables.ApiUrl + "/Login";
                var _DCUserMaster = new Logindata()
                {
                    USMA_UserName = Txt_UseName.Text.Trim(),
                    USMA_UserPassword = Txt_Password.Text.Trim(),
                };
                var json = JsonConvert.SerializeObject(_DCUserMaster);
                var content = new StringContent(json, Encoding.UTF8, "application/json");
                HttpClient client = new HttpClient();

                HttpResponseMessage response = await client.PostAsync(Uri, content);
                string Userdata = await response.Content.ReadAsStringAsync();

                List<Logindata> _DCUserMaster1 = JsonConvert.DeserializeObject<List<Logindata>>(Userdata);

            }
            catch
            {

            }
        }
        public async void Button_Clicked1(object sender, EventArgs e)
        {
            // Blank or whitespace-only input is rejected here, so the Trim calls below never see
            // null.
            if (string.IsNullOrEmpty(Txt_UseName.Text) || string.IsNullOrWhiteSpace(Txt_UseName.Text))
            {
                await DisplayAlert("Error", "Please Enter User Name", "Ok");
                return;
            }

            if (string.IsNullOrEmpty(Txt_Password.Text) || string.IsNullOrWhiteSpace(Txt_Password.Text))
            {
                await DisplayAlert("Error", "Please Enter Password", "Ok");
                return;
            }
            UserName = Txt_UseName.Text.Trim();
            Password = Txt_Password.Text.Trim();

            try
            {
                string Uri = GlobalVariables.ApiUrl + "/Login";
                var _DCUserMaster = new Logindata()
                {
                    USMA_UserName = Txt_UseName.Text.Trim(),
                    USMA_UserPassword = Txt_Password.Text.Trim(),
                };
                var json = JsonConvert.SerializeObject(_DCUserMaster);
                var content = new StringContent(json, Encoding.UTF8, "application/json");
                HttpClient client = new HttpClient();

                HttpResponseMessage response = await client.PostAsync(Uri, content);
                string Userdata = await response.Content.ReadAsStringAsync();

                // The server answers with a JSON array and only its first element is read; an
                // empty array or a null result throws and ends in the catch below.
                List<Logindata> _DCUserMaster1 = JsonConvert.DeserializeObject<List<Logindata>>(Userdata);
                // Set before the status test, so it is "Y" after any response that deserializes,
                // whether or not the login succeeds.
                GlobalVariables.IsGeoFencingCheck = "Y";
                // Only the exact string "Yes" counts as success; any other status falls through to
                // the wrong-credentials alert.
                if (_DCUserMaster1[0].status == "Yes")
                {
                    GlobalVariables.UserID = Txt_UseName.Text.Trim();
                    GlobalVariables.UserPaycode = _DCUserMaster1[0].USMA_Paycode.Trim();
                    // The saved-credential writes have their own try so a file error does not stop
                    // navigation to the dashboard.
                    try
                    {
                        File.WriteAllText(GlobalVariables.FileUser, Txt_UseName.Text.Trim());
                        File.WriteAllText(GlobalVariables.FilePwd, Txt_Password.Text.Trim());
                    }
                    catch
                    {

                    }
                    // The leading "//" makes this an absolute Shell route, replacing the
                    // navigation stack rather than pushing onto it.
                    await Shell.Current.GoToAsync("//Dashboard");
                    return;
                }
                await DisplayAlert("Info", "Please enter Correct UserID And Password", "OK");
            }
            catch (Exception ex)
            {
                // Connection failures are detected by message text and shown as a generic server
                // error; any other exception message is shown as is.
                if (ex.Message.Contains("Failed to connect"))
                {
                    await DisplayAlert("Info", "Server Connection Error. \nPlease try after sometime.", "OK");
                }
                else
                {
                    await DisplayAlert("Info", ex.Message, "OK");
                }
            }
        }

        public async void Button_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Started without await, so getdata runs alongside the checks and request below
                // and its outcome does not affect this method.
                getdata();
                if (string.IsNullOrWhiteSpace(Txt_UseName.Text?.Trim()))
                {
                    await DisplayAlert("Error", "Please Enter User Name", "Ok");
                    return;
                }

                if (string.IsNullOrEmpty(Txt_Password.Text?.Trim()))
                {
                    await DisplayAlert("Error", "Please Enter Password", "Ok");
                    return;
                }
                UserName = Txt_UseName.Text.Trim();
                Password = Txt_Password.Text.Trim();

                if (!(String.IsNullOrEmpty(UserName)) && !(string.IsNullOrEmpty(Password)))
                {
                    // The password is sent joined to the device id with a hyphen, so "abc" on
                    // device id "X" is sent as "abc-X"; Flag "LOG" goes with it in the body.
                    var lv = new LoginViewModel() { CEmail = UserName, Pass = Password + "-" + Plugin.DeviceInfo.CrossDeviceInfo.Current.Id, Flag = "LOG" };

                    var client = new System.Net.Http.HttpClient();
                    // The 17-minute timeout means a stalled server keeps this handler waiting that
                    // long before the catch runs.
                    client.Timeout = TimeSpan.FromMinutes(17.0);
                    client.BaseAddress = new Uri(Url_Somee);
                    var content = new StringContent(await Task.Run(() => JsonConvert.SerializeObject(lv)), Encoding.UTF8, "application/json");
                    HttpResponseMessage response = await client.PostAsync(Url_Somee, content);
                    // A non-success status code shows nothing and leaves the page as it is.
                    if (response.IsSuccessStatusCode)
                    {
                        var data = await response.Content.ReadAsStringAsync();
                        lv = JsonConvert.DeserializeObject<LoginViewModel>(data);
                        // Any reply other than this exact message is treated as a successful login
                        // and navigates to the dashboard.
                        if (lv.OpMsg != "Invalid User Name")
                        {
                            lv.CName = lv.CName;
                            lv.AC_No = lv.AC_No;
                            lv.AC_Balance = lv.AC_Balance;

                            await Shell.Current.GoToAsync("//Dashboard");
                        }
                        else
                        {
                            // Both fields are cleared after the alert so the user re-enters the
                            // credentials from scratch.
                            await DisplayAlert("Error", lv.OpMsg, "Ok", "Cancel");
                            Txt_Password.Text = "";
                            Txt_UseName.Text = "";
                        }
                    }
                }
                else
                {
                    await DisplayAlert("Error", "Please Enter All fields", "Ok", "Cancel");
                }
            }
            catch
            {
                // Any exception, including one from navigation, leads to this alert followed by a
                // move to the Error route.
                await DisplayAlert("Error", "Please Check internet connection", "Ok", "Cancel");
                await Shell.Current.GoToAsync("Error");
            }
        }

        private void Saveurl_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Only an empty or null editor is rejected; whitespace-only text is saved and
                // later trims to an empty host.
                if (string.IsNullOrEmpty(_editor.Text))
                {
                    DisplayAlert("Info", "Enter API Server Url.. ,", "OK");
                    return;
                }

                // The text is saved untrimmed; trimming happens only when ApiUrl is built from it.
                File.WriteAllText(GlobalVariables.FileApiUrl, _editor.Text);
                // The file is read back after writing, so the editor and ApiUrl reflect what was
                // actually stored before the login frame replaces the URL frame.
                if (File.Exists(GlobalVariables.FileApiUrl))
                {
                    _editor.Text = File.ReadAllText(GlobalVariables.FileApiUrl);
                    GlobalVariables.ApiUrl = "http://" + File.ReadAllText(GlobalVariables.FileApiUrl).Trim();
                    Loginfrm.IsVisible = true;
                    Urlfrm.IsVisible = false;
                }
                else
                {
                    Loginfrm.IsVisible = false;
                    Urlfrm.IsVisible = true;
                }
            }
            catch
            {

            }
        }
    }
}
