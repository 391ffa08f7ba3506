/*
 * Builds a page that, once created, posts the signed-in user's paycode as JSON to the holiday
 * report endpoint and binds the returned list to lvholiday, showing any exception as an alert.
 * Logging out asks for confirmation, deletes the stored user and password files, then installs a
 * new shell and routes to the login page.
 */
using DalsaNor.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalsaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HolidayList : ContentPage
    {
        public HolidayList()
        {
            InitializeComponent();
            // GetHoliday is async void, so the constructor returns before the request completes
            // and the list fills in later.
            GetHoliday();
        }

        public async void GetHoliday()
        {
            try
            {
                var emp_holiday = new ClsHoliday
                {
                    EMPM_BioID = GlobalVariables.UserPaycode,
                };
                var myContent = JsonConvert.SerializeObject(emp_holiday);

                HttpClient httpClient = new HttpClient();
                var content = new StringContent(myContent, Encoding.UTF8, "application/json");
                var response = await httpClient.PostAsync(GlobalVariables.ApiUrl + "/GetHolidayreport", content);
                var returnJson = await response.Content.ReadAsStringAsync();
                // The body is read whatever the status code; a body that isn't a holiday list
                // throws here and reaches the alert.
                var emp_holidaylist = JsonConvert.DeserializeObject<List<ClsHoliday>>(returnJson);
                lvholiday.ItemsSource = emp_holidaylist;
            }
            catch (Exception e)
            {
                await DisplayAlert("Info", "Not found  " + e.Message, "OK");
            }
        }


        private async void Logout_Clicked(object sender, EventArgs e)
        {
            var answer = await DisplayAlert("Warning", "Are you sure you want to logout this application", "Yes", "No");
            if (answer)
            {
                System.IO.File.Delete(GlobalVariables.FileUser);
                System.IO.File.Delete(GlobalVariables.FilePwd);
                // Replacing MainPage first makes Shell.Current the new shell that the next line
                // navigates.
                Application.Current.MainPage = new AppShell();
                await Shell.Current.GoToAsync("//LoginPage");

            }
        }
    }
}
