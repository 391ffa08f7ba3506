/*
 * Fetches the current user's employee record from the web API and binds it to the page's list. The
 * constructor builds the page, then starts the fetch without awaiting it. The fetch posts the
 * user's paycode from GlobalVariables to the GetEmployee endpoint. It then reads the reply as a
 * list of EmployeeMaster and assigns it as the list's ItemsSource.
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
    public partial class Profile : ContentPage
    {
        public Profile()
        {
            InitializeComponent();
            // InitializeComponent must run first so LvEmpDetailList exists before the fetch
            // assigns its ItemsSource.
            GetEmpDetails();
        }

        /// <summary>
        /// Async void, called from the constructor without awaiting: the page shows before data
        /// arrives, and any failure is shown below as a message, leaving the list empty.
        /// </summary>
        public async void GetEmpDetails()
        {
            try
            {
                EmployeeMaster empMaster = new EmployeeMaster();
                // Only the paycode is set, so every other field is serialized with its default
                // value.
                empMaster.EMPM_PayCode = GlobalVariables.UserPaycode;

                var Uri = GlobalVariables.ApiUrl + "/GetEmployee";
                var json = JsonConvert.SerializeObject(empMaster);
                var content = new StringContent(json, Encoding.UTF8, "application/json");
                var response = await new HttpClient().PostAsync(Uri, content);
                var responsestring = await response.Content.ReadAsStringAsync();

                // The status code is not checked, so any body is parsed as a JSON array, and a
                // body that isn't one throws into the catch below.
                List<EmployeeMaster> lstEmpMaster = JsonConvert.DeserializeObject<List<EmployeeMaster>>(responsestring);
                LvEmpDetailList.ItemsSource = lstEmpMaster;
            }
            catch (Exception ex)
            {
                await DisplayAlert("Info", "Not found  " + ex.Message, "OK");
            }
        }
    }
}
