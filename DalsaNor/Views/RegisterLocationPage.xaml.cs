/*
 * Code-behind for a page that shows the device's latitude, longitude, a timestamp and a
 * reverse-geocoded address, and posts the coordinates to a web API. The constructor and the
 * refresh button both call getLocation and then MyAddress. Both are async void and are not
 * awaited, so MyAddress starts before getLocation has filled the labels. btnSave_clicked reads the
 * latitude and longitude labels and sends them with the stored user code. Its reply is parsed
 * through the shared GlobalVariables.strRES.
 */
using DalsaNor.Models;
using Newtonsoft.Json;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Plugin.Geolocator.Abstractions;
using Plugin.Geolocator;

namespace DalsaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegisterLocationPage : ContentPage
    {
        public RegisterLocationPage()
        {
            // The XAML labels must exist before the location methods write to them.
            InitializeComponent();
            getLocation();
            MyAddress();
        }

        private void refresh_Clicked(object sender, EventArgs e)
        {
            try
            {
                getLocation();
                MyAddress();
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        private async void Logout_Clicked(object sender, EventArgs e)
        {
            // Logout only happens after the user confirms with Yes.
            bool answer = await DisplayAlert("Warning", "Are you sure you want to logout this application", "Yes", "No");
            if (answer == true)
            {
                // Deleting the stored user and password files clears the saved login. File.Delete
                // does not throw when a file is already missing.
                File.Delete(GlobalVariables.FileUser);
                File.Delete(GlobalVariables.FilePwd);
                // A fresh AppShell replaces the root page before navigating, so the absolute route
                // //LoginPage resolves against the new shell.
                Application.Current.MainPage = new AppShell();
                await Shell.Current.GoToAsync("//LoginPage");
            }
        }

        public async void getLocation()
        {
            try
            {
                // A medium-accuracy fix is tried first, and the cached last-known location is used
                // only if this returns null.
                Xamarin.Essentials.Location location = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Medium));
                await Geolocation.GetLastKnownLocationAsync();
                if (location != null)
                {
                    //Getting Method Get Current Location
                    lblLat.Text = location.Latitude.ToString().Trim();
                    lblLong.Text = location.Longitude.ToString().Trim();
                    // The date and time parts are joined with no separator between them.
                    lblDate.Text = DateTime.Now.ToString("dd-MMM-yyyy") + DateTime.Now.ToString("HH:mm:ss");
                }
                else
                {
                    // If no cached location exists either, all three labels keep whatever text
                    // they had before.
                    location = await Geolocation.GetLastKnownLocationAsync();
                    if(location != null)
                    {
                        //Getting Method Get Last Known Location
                        lblLat.Text = location.Latitude.ToString().Trim();
                        lblLong.Text = location.Longitude.ToString().Trim();
                        lblDate.Text = DateTime.Now.ToString("dd-MMM-yyyy") + DateTime.Now.ToString("HH:mm:ss");
                    }
                }
            }
            catch (FeatureNotSupportedException fnsEx)
            {
            }
            catch (PermissionException pEx)
            {
            }
            catch (Exception ex)
            {
                // Unable to get location
            }

        }


        public async void MyAddress()
        {
            // This check runs while getLocation may still be pending, so it sees the label text
            // from that moment.
            if (lblLat.Text != "")
            {
                try
                {
                    var locator = CrossGeolocator.Current;
                    // This position comes from a different plugin than getLocation, so the address
                    // may not match the coordinates shown.
                    locator.DesiredAccuracy = 1;
                    var position = await locator.GetLastKnownLocationAsync();
                    // The call waits up to two seconds, and its result replaces the last-known
                    // position fetched just before.
                    position = await locator.GetPositionAsync(TimeSpan.FromSeconds(2), null, true);
                    var lat = position.Latitude;
                    var lng = position.Longitude;
                    Xamarin.Forms.Maps.Position locationdetails = new Xamarin.Forms.Maps.Position(lat, lng);
                    // The Maps Geocoder turns the position into a list of candidate address
                    // strings.
                    var approximateLocations = await new Geocoder().GetAddressesForPositionAsync(locationdetails);
                    lblAddress.Text = "";
                    int i = 0;
                    // The first address replaces the label, and the next five are appended with no
                    // separator. With three results the label becomes a0+a1+a2, and any results
                    // after the sixth are ignored.
                    foreach (var address in approximateLocations)
                    {
                        if (i == 0)
                        {
                            lblAddress.Text = address.ToString();
                        }
                        if (i == 1)
                        {
                            lblAddress.Text += address.ToString();
                        }
                        if (i == 2)
                        {
                            lblAddress.Text += address.ToString();
                        }
                        if (i == 3)
                        {
                            lblAddress.Text += address.ToString();
                        }
                        if (i == 4)
                        {
                            lblAddress.Text += address.ToString();
                        }
                        if (i == 5)
                        {
                            lblAddress.Text += address.ToString();
                        }

                        i++;
                    }

                }
                catch (Exception ex)
                {
                    // Any failure in the lookup, such as a timeout, is shown to the user in an
                    // alert.
                    await DisplayAlert("Faild", ex.Message, "OK");
                }
            }

        }

        public async void btnSave_clicked(object sender, EventArgs e)
        {
            try
            {
                // With no latitude shown, the save stops silently and nothing is posted.
                if (lblLat.Text.Trim() == "")
                {
                    return;
                }
                var st = JsonConvert.SerializeObject(new MyLocation
                {
                    Userid = GlobalVariables.UserPaycode,
                    latitude = lblLat.Text,
                    longitude = lblLong.Text,
                    PDateTime = DateTime.Now
                });

                string value = string.Format("\"{0}\"", "location");
                // The serialized object is wrapped under a "location" key, giving
                // {"location":{...}}.
                var content = "{" + value + ":" + st + "}";

                HttpContent cs = new StringContent(content, Encoding.UTF8, "application/json");
                HttpClient cl = new HttpClient();
                HttpResponseMessage resp = await cl.PostAsync(GlobalVariables.ApiUrl + "/RegisterLocation", cs);
                GlobalVariables.strRES = await resp.Content.ReadAsStringAsync();
                // Removing braces and quotes flattens the reply, which is then split on colons.
                // For "k1":"v1","k2":"v2","k3":"Yes" the pieces are k1, "v1,k2", "v2,k3" and Yes,
                // so piece 3 is Yes.
                GlobalVariables.strRES = GlobalVariables.strRES.Replace("{", "");
                GlobalVariables.strRES = GlobalVariables.strRES.Replace("}", "");
                GlobalVariables.strRES = GlobalVariables.strRES.Replace("\"", string.Empty);

                // If the reply has fewer than four pieces, GetValue throws, and the catch below
                // shows that error.
                if (GlobalVariables.strRES.Split(':').GetValue(3).ToString() != "Yes")
                {
                    // The error text is the third piece cut at its first comma, which is v2 in the
                    // example above.
                    await DisplayAlert("RalriTorAttApp", "Location Not Registered ! Error - " + GlobalVariables.strRES.Split(':').GetValue(2).ToString().Split(',').GetValue(0).ToString(), "OK");
                }
                else
                {
                    await DisplayAlert("RalriTorAttApp", "Location Registered Successfully!", "OK");
                }
                GlobalVariables.strRES = "";
            }
            catch (Exception ex)
            {
                await DisplayAlert("Faild", ex.Message, "OK");
            }
        }

    }
}
