/*
 * Runs a page where the signed-in employee records an attendance punch with the device position
 * and an optional photo. The constructor fills the location labels, asks the API which optional
 * controls this employee may see, and loads today's punches. When the punch button is pressed,
 * btn_clicked refreshes the position, then CheckCurrentLocation compares it with each assigned
 * location and sets GlobalVariables.AuthPunch. That value decides whether InsPunchinfo or
 * InsUnAuthData posts the punch. The position and time travel between methods as invariant-culture
 * strings in the label controls. Other results pass through GlobalVariables (AuthPunch, LocID,
 * LocNameCurr, strRES).
 */
using DalsaNor.Models;
using Newtonsoft.Json;
using Plugin.Geolocator;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalsaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MarkAttendancePhoto : ContentPage
    {

        /// <summary>
        /// Full path of a file named Photodata.txt under the platform's local application data
        /// folder.
        /// </summary>
        private string _fileName = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "Photodata.txt");
        /// <summary>
        /// Photo from the last capture in TakeuploadPhoto_Clicked, null until one is taken; the
        /// punch methods read its stream and send an empty image string when reading fails.
        /// </summary>
        Plugin.Media.Abstractions.MediaFile _mediaFile;
        /// <summary>
        /// Parity flag flipped by every appearing list cell; it lives on the page, so the
        /// alternation carries over when the list is reloaded.
        /// </summary>
        bool isRowEven;
        public MarkAttendancePhoto()
        {
            InitializeComponent();
            // The labels start empty because btn_clicked, MyAddress and GetTodayPunchList treat an
            // empty latitude as "no position yet".
            lblLat.Text = "";
            lblLong.Text = "";
            lblDate.Text = "";
            lblTime.Text = "";
            // The authorisation checkbox and the IN/OUT radios stay hidden until checkAnyLoc finds
            // the matching employee flags.
            chkauth.IsVisible = false;
            lblauth.IsVisible = false;
            radIN.IsVisible = false;
            radOUT.IsVisible = false;
            // These three calls run on after construction; each writes into the labels, control
            // visibility or PunchList when it finishes.
            getLocation();
            checkAnyLoc();
            GetTodayPunchList();
        }

        void Cell_OnAppearing(object sender, EventArgs e)
        {
            // Shades every second cell, e.g. with the flag false the first cell is left as it is
            // and the second gets AntiqueWhite.
            if (isRowEven)
            {
                ViewCell s = (ViewCell)sender;


                if (s.View != null)
                {

                    s.View.BackgroundColor = Color.AntiqueWhite;
                }
            }
            isRowEven = !isRowEven;
        }

        public async Task CheckCurrentLocation()
        {
            try
            {
                // Cleared first so a result from an earlier punch cannot reach the decision at the
                // end of this method.
                GlobalVariables.AuthPunch = "";


                // The request carries only the paycode; the reply is read as the list of locations
                // assigned to this employee.
                HttpContent str = new StringContent(JsonConvert.SerializeObject(new EmpLocation { DCEA_EmpId = GlobalVariables.UserPaycode }), Encoding.UTF8, "application/json");
                HttpClient client = new HttpClient();
                HttpResponseMessage response = await client.PostAsync(GlobalVariables.ApiUrl + "/Location", str);
                string result = await response.Content.ReadAsStringAsync();

                // Keeps the response object's text form (status and headers), not the body.
                GlobalVariables.str = response.ToString();
                var jsonDataCollection = JsonConvert.DeserializeObject<List<EmpLocation>>(result);

                // With no assigned location, a visible and ticked authorisation checkbox lets the
                // punch pass as OK: the loop below runs zero times and InsPunchinfo is called.
                // Otherwise an unauthorised punch is posted and the method stops.
                if (jsonDataCollection.Count <= 0)
                {
                    if (chkauth.IsVisible && chkauth.IsChecked == true)
                    {
                        GlobalVariables.AuthPunch = "OK";
                    }
                    else
                    {
                        await InsUnAuthData();
                        await this.DisplayAlert("RalriTorAttApp", "You have not any Authorised punch Location.!", "OK");
                        return;
                    }
                }

                // With geofencing on, the first location within its radius ends the loop with OK.
                // If none is within range, the result is NOTOK with the last location's id. With
                // geofencing off, every location sets OK.
                for (int i = 0; i < jsonDataCollection.Count; i++)
                {
                    // Reset per location, so a location that throws below leaves the result empty
                    // unless a later location sets it.
                    GlobalVariables.AuthPunch = "";
                    // Kilometres between the current label coordinates and the stored location.
                    // Both are parsed with the invariant culture, matching how getLocation writes
                    // the labels.
                    double ppointsDist = distance(Convert.ToDouble(lblLat.Text, CultureInfo.InvariantCulture), Convert.ToDouble(lblLong.Text, CultureInfo.InvariantCulture), Convert.ToDouble(jsonDataCollection[i].DCLM_Latitude, CultureInfo.InvariantCulture), Convert.ToDouble(jsonDataCollection[i].DCLM_Longitude, CultureInfo.InvariantCulture), 'K');
                    //Get Distance
                    try
                    {

                        // Each computed distance is posted with both coordinate pairs; OFFICEPUNCH
                        // is rebuilt from the "dd-MMM-yyyy" date label and the "HH:mm:ss" time
                        // label.
                        var st1 = JsonConvert.SerializeObject(new Mob_Att_Distance
                        {
                            Paycode = GlobalVariables.UserPaycode,
                            Loc_ID = jsonDataCollection[i].LocationId,
                            Latitude_O = jsonDataCollection[i].DCLM_Latitude,
                            Longitude_O = jsonDataCollection[i].DCLM_Longitude,
                            Latitude_N = lblLat.Text,
                            Longitude_N = lblLong.Text,
                            DifFlag = "K",
                            Distance = ppointsDist,
                            OFFICEPUNCH = Convert.ToDateTime(lblDate.Text + " " + lblTime.Text, CultureInfo.InvariantCulture)
                        });

                        string value1 = string.Format("\"{0}\"", "AttDistance");
                        // Wraps the serialized object under an "AttDistance" key by plain string
                        // joining.
                        var content1 = "{" + value1 + ":" + st1 + "}";

                        HttpContent cs1 = new StringContent(content1, Encoding.UTF8, "application/json");
                        HttpClient cl1 = new HttpClient();
                        HttpResponseMessage resp1 = await cl1.PostAsync(GlobalVariables.ApiUrl + "/SaveAtt_Distance", cs1);
                        GlobalVariables.strRES = await resp1.Content.ReadAsStringAsync();
                        System.Threading.Thread.Sleep(100);
                        // Kilometres become metres before the radius comparison, e.g. 0.25 km
                        // becomes 250 and passes a radius of 300.
                        ppointsDist = ppointsDist * 1000;

                        // btn_clicked sets this flag to "N" while the authorisation checkbox is
                        // ticked, which sends every location down the OK branch.
                        if (GlobalVariables.IsGeoFencingCheck == "Y")
                        {
                            if (ppointsDist <= Convert.ToDouble(jsonDataCollection[i].DCLM_Radious, CultureInfo.InvariantCulture))
                            {
                                GlobalVariables.AuthPunch = "OK";
                                GlobalVariables.LocID = jsonDataCollection[i].LocationId;
                                break;
                            }
                            else
                            {
                                GlobalVariables.AuthPunch = "NOTOK";
                                GlobalVariables.LocID = jsonDataCollection[i].LocationId;
                            }
                        }
                        else
                        {
                            GlobalVariables.AuthPunch = "OK";
                        }

                    }
                    catch (Exception ex)
                    {
                        // A failure for one location is shown and the loop moves on to the next.
                        await this.DisplayAlert("Faild", ex.Message, "OK");
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure outside the per-location block ends the method after an alert, so no
                // punch is posted.
                Mob_Att_Error obe = new Mob_Att_Error();


                obe.FuncName = "getLocation";
                obe.ErrorDesc = e.Message.ToString();
                obe.CreatedDate = DateTime.Now;

                HttpContent errcontent = new StringContent(JsonConvert.SerializeObject(obe));
                errcontent.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");

                await this.DisplayAlert("RalriTorAttApp", "Geting Error", "OK");
                return;
            }

            // An empty result means every location threw before setting it, so the user only sees
            // a no-match alert.
            if (GlobalVariables.AuthPunch == "OK")
            {
                await InsPunchinfo();
            }
            else if (GlobalVariables.AuthPunch == "NOTOK")
            {
                await InsUnAuthData();
            }
            else
            {
                await this.DisplayAlert("RalriTorAttApp", " Not Result Matched ", "OK");
            }

        }

        /// <summary>
        /// Reads the configuration list with a blocking wait. The reply is split as text: braces
        /// and quotes are stripped, then it is split on commas and colons. For example
        /// {"ISGeofencing":"Y","X":"1"} gives the pairs ISGeofencing:Y and X:1, so
        /// IsGeoFencingCheck becomes "Y".
        /// </summary>
        public void checkGeoFenc()
        {
            var uri = new Uri(GlobalVariables.ApiUrl + "/GetConfigList");
            var client = new HttpClient();
            var json = client.GetAsync(uri);
            System.Threading.Tasks.Task.WaitAll(json);

            var response = json.Result.Content.ReadAsStringAsync().Result.Replace("{", "").Trim().Replace("}", "").Trim().Replace("\"", "").Split(',');
            for (int i = 0; i < response.Length; i++)
            {
                string[] vars = response.GetValue(i).ToString().Split(':');

                if (vars.GetValue(0).ToString().Contains("ISGeofencing"))
                {
                    GlobalVariables.IsGeoFencingCheck = vars.GetValue(1).ToString().Trim();
                }
            }
        }

        /// <summary>
        /// Great-circle distance by the spherical law of cosines, in statute miles, kilometres for
        /// 'K' or nautical miles for 'N'. For example (0,0) to (1,0) gives a 1° angle, ×60×1.1515 =
        /// 69.09 miles, then ×1.609344 ≈ 111.19 km.
        /// </summary>
        private double distance(double lat1, double lon1, double lat2, double lon2, char unit)
        {
            // Identical points return 0 at once, without going through the trigonometry.
            if ((lat1 == lat2) && (lon1 == lon2))
            {
                return 0;
            }
            else
            {
                double theta = lon1 - lon2;
                double dist = Math.Sin(deg2rad(lat1)) * Math.Sin(deg2rad(lat2)) + Math.Cos(deg2rad(lat1)) * Math.Cos(deg2rad(lat2)) * Math.Cos(deg2rad(theta));
                // Clamping to 1 keeps Acos from returning NaN when rounding pushes the cosine of a
                // tiny angle just above 1.
                dist = Math.Acos(Math.Min(dist, 1));
                dist = rad2deg(dist);
                dist = dist * 60 * 1.1515;
                if (unit == 'K')
                {
                    dist = dist * 1.609344;
                }
                else if (unit == 'N')
                {
                    dist = dist * 0.8684;
                }
                return (dist);
            }
        }

        private double deg2rad(double deg)
        {
            return (deg * Math.PI / 180.0);
        }

        private double rad2deg(double rad)
        {
            return (rad / Math.PI * 180.0);
        }

        /// <summary>
        /// Asks for a medium-accuracy fix and falls back to the last known position. On success it
        /// writes latitude and longitude with the invariant culture, plus the device date and time.
        /// If both lookups are null, or an exception is caught, the labels keep their earlier
        /// values.
        /// </summary>
        public async Task getLocation()
        {
            try
            {
                var request = new Xamarin.Essentials.GeolocationRequest(Xamarin.Essentials.GeolocationAccuracy.Medium);
                var location = await Xamarin.Essentials.Geolocation.GetLocationAsync(request);
                var location1 = await Xamarin.Essentials.Geolocation.GetLastKnownLocationAsync();
                if (location != null)
                {
                    lblLat.Text = location.Latitude.ToString(CultureInfo.InvariantCulture);
                    lblLong.Text = location.Longitude.ToString(CultureInfo.InvariantCulture);
                    lblDate.Text = (DateTime.Now).ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture);
                    lblTime.Text = (DateTime.Now).ToString("HH:mm:ss", CultureInfo.InvariantCulture);
                }
                else if ((location1 = await Xamarin.Essentials.Geolocation.GetLastKnownLocationAsync()) != null)
                {
                    lblLat.Text = location1.Latitude.ToString(CultureInfo.InvariantCulture);
                    lblLong.Text = location1.Longitude.ToString(CultureInfo.InvariantCulture);
                    lblDate.Text = (DateTime.Now).ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture);
                    lblTime.Text = (DateTime.Now).ToString("HH:mm:ss", CultureInfo.InvariantCulture);
                }
            }
            catch (Xamarin.Essentials.FeatureNotSupportedException fnsEx)
            {
                // Handle not supported on device exception

                Mob_Att_Error obe = new Mob_Att_Error();


                obe.FuncName = "getLocation";
                obe.ErrorDesc = fnsEx.Message.ToString();
                obe.CreatedDate = DateTime.Now;

                HttpContent errcontent = new StringContent(JsonConvert.SerializeObject(obe));
                errcontent.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
            }
            catch (Xamarin.Essentials.PermissionException pEx)
            {
                
                Mob_Att_Error obe = new Mob_Att_Error();


                obe.FuncName = "getLocation";
                obe.ErrorDesc = pEx.Message.ToString();
                obe.CreatedDate = DateTime.Now;

                HttpContent errcontent = new StringContent(JsonConvert.SerializeObject(obe));
                errcontent.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
            }
            catch (Exception ex)
            {
                Mob_Att_Error obe = new Mob_Att_Error();


                obe.FuncName = "getLocation";
                obe.ErrorDesc = ex.Message.ToString();
                obe.CreatedDate = DateTime.Now;

                HttpContent errcontent = new StringContent(JsonConvert.SerializeObject(obe));
                errcontent.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
            }
        }

        /// <summary>
        /// Punch handler: refresh the position, stop quietly if there is still no latitude, run the
        /// location check and posting, then reload today's list.
        /// </summary>
        public async void btn_clicked(Object sender, EventArgs e)
        {
            await getLocation();

            try
            {
                if (lblLat.Text.Trim()== "")
                {
                    return;
                }
                // The geofencing flag is saved and restored around the check so that a ticked
                // authorisation checkbox lifts the radius test for this punch only.
                string geoFencing = GlobalVariables.IsGeoFencingCheck;
                if (chkauth.IsVisible && chkauth.IsChecked == true)
                {
                    GlobalVariables.IsGeoFencingCheck = "N";
                }
                await CheckCurrentLocation();
                GlobalVariables.IsGeoFencingCheck = geoFencing;
                GetTodayPunchList();

                // An empty result leaves the checkbox and radio choices in place; otherwise they
                // are cleared for the next punch.
                if (GlobalVariables.AuthPunch.Trim()=="")
                {
                    return;
                }

                chkauth.IsChecked = false;

                radIN.IsChecked = false;
                radOUT.IsChecked = false;
            }
            catch (Exception ex)
            {
                // Builds an error record, posts it to the InsMOBError path and shows the message.
                Mob_Att_Error obe = new Mob_Att_Error();


                obe.FuncName = "getLocation";
                obe.ErrorDesc = ex.Message.ToString();
                obe.CreatedDate = DateTime.Now;

                HttpClient client = new HttpClient();
                HttpContent content = new StringContent(JsonConvert.SerializeObject(obe));
                content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
                client.PostAsync(string.Format(GlobalVariables.ApiUrl + "InsMOBError"), content);

                DisplayAlert("Added", ex.Message, "ok");
            }

        }

        /// <summary>
        /// Posts an authorised punch. MyAddress first fills LocNameCurr; its failures are ignored,
        /// so the punch still goes out with whatever name was held before.
        /// </summary>
        public async Task InsPunchinfo()
        {
            try
            {
                await MyAddress();
            }
            catch { }
            string b64Photo = "";
            try
            {
                // Reads the whole photo stream into base64; with no photo taken the exception is
                // swallowed and the image field is sent empty.
                using (System.IO.BinaryReader reader = new System.IO.BinaryReader(_mediaFile.GetStream()))
                {
                    byte[] photoByte = reader.ReadBytes((int)reader.BaseStream.Length);
                    b64Photo = Convert.ToBase64String(photoByte, 0, photoByte.Length);
                }
            }
            catch
            { }
            try
            {
                // Direction stays "NA" unless a radio is checked; OUT is tested last, so it wins
                // if both are checked.
                string punch = "NA";
                if (radIN.IsChecked == true)
                {
                    punch = "IN";
                }
                if (radOUT.IsChecked == true)
                {
                    punch = "OUT";
                }

                var st = JsonConvert.SerializeObject(new PunchDataInfo
                {
                    RAPD_BioID = GlobalVariables.UserPaycode,
                    RAPD_PunchDateTime = lblDate.Text + " " + lblTime.Text,
                    RAPD_DeviceId = "10001",
                    RAPD_DeviceUniqueID = "MOB",
                    RAPD_latitude = lblLat.Text,
                    RAPD_longitude = lblLong.Text,
                    RAPD_PunchMode = "MOB",
                    RAPD_IsProcessed = "N",
                    RAPD_Field1 = GlobalVariables.LocID,
                    RAPD_Field2 = GlobalVariables.LocNameCurr,
                    RAPD_Field3 = "Authorised",
                    RAPD_PunchImage = b64Photo,
                    RAPD_Field5 = punch

                });

                string value = string.Format("\"{0}\"", "punchinfo");
                // Wraps the punch under a "punchinfo" key by plain string joining.
                var content = "{" + value + ":" + st + "}";

                HttpContent cs = new StringContent(content, Encoding.UTF8, "application/json");
                HttpClient cl = new HttpClient();
                HttpResponseMessage resp = await cl.PostAsync(GlobalVariables.ApiUrl + "/insPunchInfo", cs);
                GlobalVariables.strRES = await resp.Content.ReadAsStringAsync();
                // The reply is flattened by removing braces and quotes, then split on colons. For
                // {"a":"1","b":"Saved","c":"Yes"} the pieces are a, "1,b", "Saved,c", Yes. Index 3
                // is compared with "Yes", and index 2 up to its comma ("Saved") is the error text
                // shown. Fewer than four pieces throw, and the catch reports that.
                GlobalVariables.strRES = GlobalVariables.strRES.Replace("{", "");
                GlobalVariables.strRES = GlobalVariables.strRES.Replace("}", "");
                GlobalVariables.strRES = GlobalVariables.strRES.Replace("\"", string.Empty);

                if (GlobalVariables.strRES.Split(':').GetValue(3).ToString() != "Yes")
                {
                    await this.DisplayAlert("RalriTorAttApp", "Punches Not Post ! Error - " + GlobalVariables.strRES.Split(':').GetValue(2).ToString().Split(',').GetValue(0).ToString(), "OK");
                }
                else
                {
                    await this.DisplayAlert("RalriTorAttApp", "Punches Post Successfully!", "OK");
                }
                // Cleared so the next caller of strRES starts from an empty value.
                GlobalVariables.strRES = "";
            }
            catch (Exception ex)
            {
                await this.DisplayAlert("RalriTorAttApp", "Punches Not Post ! Error - " + ex.Message, "OK");
            }
        }

        /// <summary>
        /// Same flow as InsPunchinfo but posts to the unauthorised endpoint with Field3
        /// "UNAuthorised". It is also used when the employee has no assigned location, and its
        /// success alert tells the user the location did not match.
        /// </summary>
        public async Task InsUnAuthData()
        {
            try
            {
                await MyAddress();
            }
            catch { }

            try
            {
                // Same direction rule as InsPunchinfo: "NA" by default, and OUT overrides IN.
                string punch = "NA";
                if (radIN.IsChecked == true)
                {
                    punch = "IN";
                }
                if (radOUT.IsChecked == true)
                {
                    punch = "OUT";
                }
                string b64Photo = "";
                try
                {
                    using (System.IO.BinaryReader reader = new System.IO.BinaryReader(_mediaFile.GetStream()))
                    {
                        byte[] photoByte = reader.ReadBytes((int)reader.BaseStream.Length);
                        b64Photo = Convert.ToBase64String(photoByte, 0, photoByte.Length);
                    }
                }
                catch
                { }
                var st = JsonConvert.SerializeObject(new PunchDataInfo
                {
                    RAPD_BioID = GlobalVariables.UserPaycode,
                    RAPD_PunchDateTime = lblDate.Text + " " + lblTime.Text,
                    RAPD_DeviceId = "10001",
                    RAPD_DeviceUniqueID = "MOB",
                    RAPD_latitude = lblLat.Text,
                    RAPD_longitude = lblLong.Text,
                    RAPD_PunchMode = "MOB",
                    RAPD_IsProcessed = "N",
                    RAPD_Field1 = GlobalVariables.LocID,
                    RAPD_Field2 = GlobalVariables.LocNameCurr,
                    RAPD_PunchImage = b64Photo,
                    RAPD_Field5 = punch,
                    RAPD_Field3 = "UNAuthorised"
                });

                string value = string.Format("\"{0}\"", "punchinfo");
                var content = "{" + value + ":" + st + "}";

                HttpContent cs = new StringContent(content, Encoding.UTF8, "application/json");
                HttpClient cl = new HttpClient();
                HttpResponseMessage resp = await cl.PostAsync(GlobalVariables.ApiUrl + "/insPunchInfo_Unauthorized", cs);
                GlobalVariables.strRES = await resp.Content.ReadAsStringAsync();
                GlobalVariables.strRES = GlobalVariables.strRES.Replace("{", "");
                GlobalVariables.strRES = GlobalVariables.strRES.Replace("}", "");
                GlobalVariables.strRES = GlobalVariables.strRES.Replace("\"", string.Empty);

                if (GlobalVariables.strRES.Split(':').GetValue(3).ToString() != "Yes")
                {
                    await this.DisplayAlert("RalriTorAttApp", "Punches Not Post ! Error - " + GlobalVariables.strRES.Split(':').GetValue(2).ToString().Split(',').GetValue(0).ToString(), "OK");
                }
                else
                {
                    await this.DisplayAlert("RalriTorAttApp", "Your Punch Location Not Macth with Authorized Location!", "OK");
                }
                GlobalVariables.strRES = "";
            }
            catch (Exception ex)
            {
                await this.DisplayAlert("RalriTorAttApp", "Punches Not Post ! Error - " + ex.Message, "OK");
            }
        }

        /// <summary>
        /// Only runs once a latitude is shown. It takes a fresh position from the Geolocator
        /// plugin, reverse-geocodes it, and joins the first six addresses into LocNameCurr with no
        /// separator, e.g. addresses A, B, C give "ABC". Any further addresses are ignored.
        /// </summary>
        public async Task MyAddress()
        {
            if (lblLat.Text != "")
            {
                try
                {
                    var locator = CrossGeolocator.Current; locator.DesiredAccuracy = 1;

                    var position = await locator.GetLastKnownLocationAsync();
                    position = await locator.GetPositionAsync(TimeSpan.FromSeconds(2), null, true);

                    Xamarin.Forms.Maps.Position pos = new Xamarin.Forms.Maps.Position(position.Latitude, position.Longitude);

                    var possibleAddresses = await new Xamarin.Forms.Maps.Geocoder().GetAddressesForPositionAsync(pos);
                    // Emptied before the loop, so a lookup that finds no address leaves an empty
                    // name; a failure before this point keeps the old name.
                    GlobalVariables.LocNameCurr = "";
                    int j = 0;

                    foreach (var address in possibleAddresses)
                    {
                        if (j == 0)
                        {
                            GlobalVariables.LocNameCurr = address.ToString();
                        }
                        if (j == 1)
                        {
                            GlobalVariables.LocNameCurr = GlobalVariables.LocNameCurr + address.ToString();
                        }
                        if (j == 2)
                        {
                            GlobalVariables.LocNameCurr = GlobalVariables.LocNameCurr + address.ToString();
                        }
                        if (j == 3)
                        {
                            GlobalVariables.LocNameCurr = GlobalVariables.LocNameCurr + address.ToString();
                        }
                        if (j == 4)
                        {
                            GlobalVariables.LocNameCurr = GlobalVariables.LocNameCurr + address.ToString();
                        }
                        if (j == 5)
                        {
                            GlobalVariables.LocNameCurr = GlobalVariables.LocNameCurr + address.ToString();
                        }
                        j++;

                    }
                }
                catch (Exception ex)
                {
                    await this.DisplayAlert("Faild", ex.Message, "OK");
                }
            }
        }

        async void TakeuploadPhoto_Clicked(object sender, EventArgs e)
        {
            // Photo Upload
            try
            {
                await Plugin.Media.CrossMedia.Current.Initialize();

                // Both a camera and photo capture support are required before any capture is
                // tried.
                if (!Plugin.Media.CrossMedia.Current.IsCameraAvailable || !Plugin.Media.CrossMedia.Current.IsTakePhotoSupported)
                {
                    await DisplayAlert("No Camera", ":( No camera available.", "OK");
                    return;
                }

                // A small JPEG at quality 40, named from the paycode and a yyyyMMddHHmmss
                // timestamp; a cancelled capture sets _mediaFile to null, so a later punch carries
                // no photo.
                _mediaFile = await Plugin.Media.CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
                {
                    Directory = "Pictures",
                    CompressionQuality = 40,
                    CustomPhotoSize = 35,
                    PhotoSize = Plugin.Media.Abstractions.PhotoSize.Small,
                    Name = GlobalVariables.UserPaycode + "_" + System.DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) + ".jpg",
                    DefaultCamera = Plugin.Media.Abstractions.CameraDevice.Rear
                }).ConfigureAwait(true); ;
                if (_mediaFile == null)
                    return;

                PhotoImageCi.HeightRequest = 200;
                // The lambda opens a new stream from the media file each time the image source
                // loads.
                PhotoImageCi.Source = ImageSource.FromStream(() => { return _mediaFile.GetStream(); });

            }
            catch (Exception E)
            {
                await DisplayAlert("No Camera", E.Message, "OK");
            }
        }

        /// <summary>
        /// Reads the photo into base64 and builds a JSON body of paycode and photo. It returns
        /// "Ok", or the exception's message when reading fails, for example before any photo is
        /// taken.
        /// </summary>
        public string InsPunchPhotosData()
        {
            string fs = "Ok";
            try
            {

                System.IO.BinaryReader reader = new System.IO.BinaryReader(_mediaFile.GetStream());
                byte[] photoByte = reader.ReadBytes((int)_mediaFile.GetStream().Length);
                string b64Photo = Convert.ToBase64String(photoByte, 0, photoByte.Length);
                var punchPhoto = new ClsPunchPhoto();
                punchPhoto.Paycode = GlobalVariables.UserPaycode;
                punchPhoto.Photostr = b64Photo;

                HttpContent content = new StringContent(JsonConvert.SerializeObject(punchPhoto));
                content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
            }
            catch (Exception ex)
            {
                fs = ex.Message;
            }

            return fs;

        }

        /// <summary>
        /// Loads the employee record and looks only at its first entry. A flag of "1" shows the
        /// authorisation checkbox and label, or shows the IN/OUT radios with both unchecked. Other
        /// values, an empty list or an error leave the controls hidden.
        /// </summary>
        public async void checkAnyLoc()
        {
            try
            {
                HttpContent con = new StringContent(JsonConvert.SerializeObject(new EmployeeMaster { EMPM_PayCode = GlobalVariables.UserPaycode }), Encoding.UTF8, "application/json");
                HttpClient client = new HttpClient();
                HttpResponseMessage response = await client.PostAsync(GlobalVariables.ApiUrl + "/GetEmployee", con);
                string result = await response.Content.ReadAsStringAsync();

                var jsonData = JsonConvert.DeserializeObject<List<EmployeeMaster>>(result);

                if (jsonData.Count !=0)
                {
                    if (jsonData[0].EMPM_IsAuthorized== "1")
                    {
                        chkauth.IsVisible = true;
                        lblauth.IsVisible = true;
                    }
                    if (jsonData[0].EMPM_Is_InOut_Flag == "1")
                    {
                        radIN.IsVisible = true;
                        radOUT.IsVisible = true;
                        radIN.IsChecked = false;
                        radOUT.IsChecked = false;
                    }
                }
            }
            catch (Exception ex)
            {
                await this.DisplayAlert("Faild", ex.Message, "OK");
            }
        }

        /// <summary>
        /// Requests today's punches by paycode and a yyyy-MM-dd date string. An empty result leaves
        /// the existing list on screen, and all errors are swallowed.
        /// </summary>
        public async void GetTodayPunchList()
        {
            try
            {
                // Starts a position lookup when no latitude is shown yet.
                if (lblLat.Text == "")
                {
                    getLocation();
                }
                var st = JsonConvert.SerializeObject(new PunchDataInfo
                {
                    RAPD_BioID = GlobalVariables.UserPaycode,
                    RAPD_PunchDateTime = (string.Format("{0:yyyy-MM-dd}", DateTime.Now))
                });

                HttpContent cs = new StringContent(st, Encoding.UTF8, "application/json");
                HttpClient cl = new HttpClient();
                HttpResponseMessage resp = await cl.PostAsync(GlobalVariables.ApiUrl + "/GetinsPunchInfo", cs);
                string rslt = await resp.Content.ReadAsStringAsync();

                var jsonData = JsonConvert.DeserializeObject<List<PunchDataInfo>>(rslt);

                if (jsonData.Count != 0)
                {
                    PunchList.ItemsSource = jsonData;
                }
            }
            catch { }
        }

        /// <summary>
        /// Re-reads the position and reloads today's punches; any exception caught here is
        /// rethrown.
        /// </summary>
        private void refresh_Clicked(object sender, EventArgs e)
        {
            try
            {
                getLocation();
                GetTodayPunchList();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        async void Logout_Clicked(object sender, EventArgs e)
        {
            // Only a "Yes" answer logs out; "No" leaves the page unchanged.
            bool answer = await DisplayAlert("Warning", "Are you sure you want to logout this application", "Yes", "No");
            if (answer == true)
            {
                // Removes the files at the stored user and password paths, then replaces the main
                // page with a new AppShell and routes to LoginPage.
                System.IO.File.Delete(GlobalVariables.FileUser);
                System.IO.File.Delete(GlobalVariables.FilePwd);
                Application.Current.MainPage = new AppShell();
                await Shell.Current.GoToAsync("//LoginPage");
            }
        }

    }
}
