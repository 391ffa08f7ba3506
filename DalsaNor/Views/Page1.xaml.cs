/*
 * Startup page that tries to sign in automatically. The constructor publishes the three local file
 * paths to GlobalVariables, builds ApiUrl from the saved host, then starts getAutologin. That
 * method posts the stored credentials to the Login endpoint. It goes to the dashboard when the
 * reply marks the user active, and to the login page in every other case.
 */
using DalsaNor.Models;
using Plugin.Connectivity;
using System;
using System.Net.Http;
using System.Text;
using System.IO;
using Newtonsoft.Json;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalsaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Page1 : ContentPage
    {
        /// <summary>
        /// All three paths sit under the app's local data folder and are shared through
        /// GlobalVariables so other pages use the same files.
        /// </summary>
        string _fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ApiUrl.txt");
        string _User = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "notes1.txt");
        string _Pwd = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "notes2.txt");

        public Page1()
        {
            InitializeComponent();
            GlobalVariables.FileUser = _User;
            GlobalVariables.FilePwd = _Pwd;
            GlobalVariables.FileApiUrl = _fileName;

            if (CrossConnectivity.Current.IsConnected == false)
            {
                DisplayAlert("Network Error", "Please check internet connection", "Ok", "Abort");

            }
            if (File.Exists(GlobalVariables.FileApiUrl))
            {
                // The file holds only the host part, so the scheme is prefixed here.
                GlobalVariables.ApiUrl = "http://" + File.ReadAllText(GlobalVariables.FileApiUrl).Trim();
            }

            // Not awaited, so the constructor returns while the request is still running.
            getAutologin();
        }

        public async void getAutologin()
        {
            // Each path hides this overlay before navigating except the catch, where the final
            // statement hides it afterwards.
            poploadingView.IsVisible = true;
            if (!File.Exists(GlobalVariables.FileApiUrl))
            {
                poploadingView.IsVisible = false;
                await Shell.Current.GoToAsync("//LoginPage");
                return;
            }
            if (File.Exists(GlobalVariables.FileUser))
            {
                try
                {
                    // The password file is read whenever the user-name file exists; if it is
                    // absent the read throws into the catch.
                    Logindata dc = new Logindata { USMA_UserName = File.ReadAllText(GlobalVariables.FileUser), USMA_UserPassword = File.ReadAllText(GlobalVariables.FilePwd) };
                    var content = new StringContent(JsonConvert.SerializeObject(dc), Encoding.UTF8, "application/json");
                    var client = new HttpClient();
                    var response = await client.PostAsync(GlobalVariables.ApiUrl + "/Login", content);
                    var resultJson = await response.Content.ReadAsStringAsync();
                    // Only the first array element is used, so an empty or null reply throws and
                    // ends in the catch.
                    var newValues = JsonConvert.DeserializeObject<List<Logindata>>(resultJson);
                    // Set before the status check, so it is "Y" whether or not the user is active.
                    GlobalVariables.IsGeoFencingCheck = "Y";
                    if (newValues[0].status == "Yes")
                    {
                        GlobalVariables.UserID = File.ReadAllText(GlobalVariables.FileUser);
                        GlobalVariables.UserPaycode = newValues[0].USMA_Paycode.Trim();
                        poploadingView.IsVisible = false;
                        await Shell.Current.GoToAsync("//Dashboard");
                    }
                    else
                    {
                        await DisplayAlert("Info", "you Are Inactive", "OK");
                        poploadingView.IsVisible = false;
                        await Shell.Current.GoToAsync("//LoginPage");
                    }
                }
                catch (Exception)
                {
                    await DisplayAlert("Info", "Server Connection Error. \nPlease try after sometime.", "OK");
                    await Shell.Current.GoToAsync("//LoginPage");
                }

            }
            else
            {
                poploadingView.IsVisible = false;
                await Shell.Current.GoToAsync("//LoginPage");
            }
            poploadingView.IsVisible = false;
        }
    }
}
