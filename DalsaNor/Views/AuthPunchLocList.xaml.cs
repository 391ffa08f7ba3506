/*
 * Shows the current user's punch locations: the constructor starts a request that posts the user
 * id as JSON to the API's Location endpoint and binds the returned list to LocList, with any
 * exception reported in an alert.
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
    public partial class AuthPunchLocList : ContentPage
    {
        public AuthPunchLocList()
        {
            InitializeComponent();
            // GetLocation is async void, so the constructor returns before the request completes
            // and the list fills in later.
            GetLocation();
        }
        public async void GetLocation()
        {
            try
            {
                EmpLocation obj = new EmpLocation()
                {
                    DCEA_EmpId = GlobalVariables.UserID
                };
                var postdata = JsonConvert.SerializeObject(obj);
                var data = new StringContent(postdata, Encoding.UTF8, "application/json");
                var client = new HttpClient();
                var response = await client.PostAsync(GlobalVariables.ApiUrl + "/Location", data);
                var returncontent = await response.Content.ReadAsStringAsync();
                GlobalVariables.str = response.ToString();
                // A null or empty body deserializes to null, which leaves LocList empty.
                var val = JsonConvert.DeserializeObject<List<EmpLocation>>(returncontent);
                LocList.ItemsSource = val;
            }
            catch (Exception eV)
            {
                // Any failure, including a network or JSON error, ends up here with its message
                // appended.
                DisplayAlert("Info", "Not found  " + eV.Message, "OK");
            }
        }
    }
}
