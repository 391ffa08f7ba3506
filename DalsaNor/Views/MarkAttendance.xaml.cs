/*
 * Records a mobile attendance punch from the device's position. On construction the page fills the
 * location labels, asks the server whether the employee may use the authorization checkbox, and
 * loads today's punches into the list. When the button is pressed it refreshes the position,
 * fetches the employee's allowed locations, works out and logs the distance to each, and with
 * geofencing on accepts the punch only inside a location's radius. The steps share state through
 * the label texts, which hold the punch's coordinates and time, and through GlobalVariables fields
 * such as AuthPunch, LocID, LocNameCurr and IsGeoFencingCheck. An accepted punch is posted to
 * insPunchInfo and a rejected one to insPunchInfo_Unauthorized.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Globalization;
using DalsaNor.Models;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator;
using Xamarin.Essentials;
using Plugin.Geolocator.Abstractions;

using Xamarin.Forms.Maps;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace DalsaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MarkAttendance : ContentPage
    {
       
        static protected int NumberOfWheels = 4;

        protected static string AuthPunch = "OK";
        /// <summary>
        /// Flips each time a list cell appears, so every second cell to appear is coloured; it
        /// starts false, so the first cell is left plain. It follows the order in which cells
        /// appear, not item positions, so cells that appear again during scrolling also flip it.
        /// </summary>
        bool isRowEven;

        public MarkAttendance()
        {
            InitializeComponent();

            // Stay hidden unless checkAnyLoc finds the employee marked as authorized.
            chkauth.IsVisible = false;
            lblauth.IsVisible = false;

            // The labels hold the current fix and its timestamp for the whole page, and other
            // methods test lblLat.Text against "" to tell whether a fix has been obtained yet.
            lblLat.Text = "";
            lblLong.Text = "";
            lblDate.Text = "";
            lblTime.Text = "";

            // None of the three calls is awaited, so they run concurrently and the constructor
            // returns before any of them finishes.
            getLocation();
            checkAnyLoc();
            GetTodayPunchList();
        }

        private void Cell_OnAppearing(object sender, EventArgs e)
        {
            // Only the cells that appear while the flag is true get the colour; the flag is
            // flipped for every cell, coloured or not.
            if (isRowEven)
            {
                ViewCell cell = (ViewCell)sender;
                if (cell.View != null)
                {
                    cell.View.BackgroundColor = Color.OrangeRed;
                }
            }
            isRowEven = !isRowEven;
        }

        /// <summary>
        /// Fetches the employee's allowed locations and sets GlobalVariables.AuthPunch to "OK",
        /// "NOTOK" or leaves it "", then posts an authorized or unauthorized punch or shows an
        /// alert according to that value.
        /// </summary>
        public  async Task CheckCurrentLocation()
        {
            try
            {
                // Cleared first so that a value left from an earlier press cannot decide this one;
                // if it is still "" at the end, no decision was reached and btn_clicked returns
                // early.
                GlobalVariables.AuthPunch = "";
                StringContent content = new StringContent(JsonConvert.SerializeObject(
                    new DalsaNor.Models.EmpLocation
                    {
                        DCEA_EmpId = GlobalVariables.UserPaycode
                    }
                    ), Encoding.UTF8, "application/json");

                HttpClient client = new HttpClient();
               
                HttpResponseMessage response = await client.PostAsync(""+GlobalVariables.ApiUrl + "/Location", content);
                string val = await response.Content.ReadAsStringAsync();

                GlobalVariables.str = response.ToString();
                List<EmpLocation> jsonDataCollection = JsonConvert.DeserializeObject<List<EmpLocation>>(val);

                // No allowed locations: a visible, ticked authorization checkbox makes the punch
                // authorized, and the loop below then does nothing; otherwise an unauthorized
                // record is posted and the method returns.
                if (jsonDataCollection.Count <= 0)
                {
                    if (chkauth.IsVisible == true && chkauth.IsChecked == true)
                    {
                        GlobalVariables.AuthPunch = "OK";
                    }
                    else
                    {
                        await InsUnAuthData();

                        await DisplayAlert("RalriTorAttApp", "You have not any Authorised punch Location.!", "OK");
                        return;
                    }
                }
                // Each location is tried in server order, and each try is reset to "" so that a
                // failed try cannot keep the result of the one before.
                for (int i = 0; i < jsonDataCollection.Count; i++)
                {
                    GlobalVariables.AuthPunch = "";

                    //Distance calculation
                    double ppointsDist = distance(Convert.ToDouble(lblLat.Text, CultureInfo.InvariantCulture),
                              Convert.ToDouble(lblLong.Text, CultureInfo.InvariantCulture),
                              Convert.ToDouble(jsonDataCollection[i].DCLM_Latitude, CultureInfo.InvariantCulture),
                              Convert.ToDouble(jsonDataCollection[i].DCLM_Longitude, CultureInfo.InvariantCulture), 'K');
                    try
                    {
                        // Logs every computed distance together with both coordinate pairs;
                        // OFFICEPUNCH is parsed back from the "dd-MMM-yyyy HH:mm:ss" text that
                        // getLocation wrote.
                        string urlRes = JsonConvert.SerializeObject(new Mob_Att_Distance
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

                        string str = string.Format("\"{0}\"", "AttDistance");
          
                        // Wraps the record under a single key, giving {"AttDistance":{...}}.
                        urlRes = "{" + str + ":" + urlRes + "}";

                        StringContent Dist_content = new StringContent(
                         urlRes, Encoding.UTF8, "application/json");
                        HttpClient DistClient = new HttpClient();
                        HttpResponseMessage Dist_response = await DistClient.PostAsync(GlobalVariables.ApiUrl + "/SaveAtt_Distance", Dist_content);

                        GlobalVariables.strRES = await Dist_response.Content.ReadAsStringAsync();

                        Thread.Sleep(100);


                        // distance returns kilometres for unit 'K', so this gives metres and
                        // DCLM_Radious is compared as metres: 0.25 km becomes 250, which passes a
                        // radius of "300".
                        ppointsDist = ppointsDist * 1000;
                        // With the flag "Y", the first location within its radius sets "OK" and
                        // LocID and ends the loop; if none is inside, "NOTOK" remains with LocID
                        // of the last location tried. With any other value every location sets
                        // "OK" without a check, and LocID is not set in that branch, so it keeps
                        // whatever value it already had.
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
                        // A failure for one location is shown and the loop continues; if it
                        // happens on the last location, AuthPunch stays "".
                        await DisplayAlert("Faild", ex.Message, "OK");
                    }

                }
            }
          
            catch (Exception ex)
            {
                // A failure while fetching or parsing the location list ends here: the user sees
                // an alert and the method returns without posting any punch.
                Mob_Att_Error Obj = new Mob_Att_Error();
                Obj.FuncName = "getLocation";
                Obj.ErrorDesc = ex.Message.ToString();
                Obj.CreatedDate = System.DateTime.Now;
                HttpClient clientErr = new HttpClient();
                var str = new StringContent(JsonConvert.SerializeObject(Obj));
                str.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                await DisplayAlert("RalriTorAttApp", "Geting Error", "OK");

                return;
            }

            // "OK" posts the punch, "NOTOK" records it as unauthorized, and "" means no location
            // produced a decision.
            if (GlobalVariables.AuthPunch == "OK")
            {
                await InsPunchinfo();
            }
            else if (GlobalVariables.AuthPunch == "NOTOK")
            {
                await InsUnAuthData();
                await DisplayAlert("RalriTorAttApp", "Your Punch Location Not Macth with Authorized Location!", "OK");

            }
            else
            {
                await DisplayAlert("RalriTorAttApp", " Not Result Matched ", "OK");
            }

        }

        /// <summary>
        /// Reads the geofencing flag synchronously, blocking the calling thread until GetConfigList
        /// answers. The JSON is taken apart by hand: braces and quotes are stripped and the text is
        /// split on ',' then ':', so {"ISGeofencing":"Y"} becomes ISGeofencing:Y and sets the flag
        /// to "Y". This works only for a flat object whose keys and values contain no comma or
        /// colon; any key containing the text matches, and the last match wins.
        /// </summary>
        public void checkGeoFenc()
        {
            var uri = new Uri(GlobalVariables.ApiUrl + "/GetConfigList");
            HttpClient client = new HttpClient();
            var response = client.GetAsync(uri);
            Task.WaitAll(new[] { response });
            String resVal = response.Result.Content.ReadAsStringAsync().Result;
            resVal=resVal.Replace("{", "").Trim().Replace("}", "").Trim().Replace("\"","");
            Array arrRes = resVal.Split(',');
            for (int i= 0; i < arrRes.Length; i++)
            {
                string[] ssitem= arrRes.GetValue(i).ToString().Split(':');
                if(ssitem.GetValue(0).ToString().Contains("ISGeofencing"))
                {
                    GlobalVariables.IsGeoFencingCheck=ssitem.GetValue(1).ToString().Trim();
                }
            }
 }
    
        /// <summary>
        /// Great-circle distance by the spherical law of cosines, returned in statute miles, or in
        /// kilometres for 'K' or nautical miles for 'N'. The central angle in degrees times 60
        /// gives minutes of arc, times 1.1515 statute miles. Example: two points 0.01° of latitude
        /// apart on the same meridian give 0.01 × 60 = 0.6, × 1.1515 = 0.6909 miles, × 1.609344 ≈
        /// 1.112 km.
        /// </summary>
        private double distance(double lat1, double lon1, double lat2, double lon2,
                        char unit)
        {
            // Equal points return 0 directly.
            if ((lat1 == lat2) && (lon1 == lon2))
            {
                return 0;
            }
            else
            {
                double theta = lon1 - lon2;
                double dist = Math.Sin(deg2rad(lat1)) * Math.Sin(deg2rad(lat2)) + Math.Cos(deg2rad(lat1)) * Math.Cos(deg2rad(lat2)) * Math.Cos(deg2rad(theta));
                // Rounding can push the cosine slightly above 1, where Acos would return NaN;
                // clamping to 1 yields 0 instead.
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
        /*:::  This function converts decimal degrees to radians             :*/
        private double deg2rad(double deg)
        {
            return (deg * Math.PI / 180.0);
        }

        /*::  This function converts radians to decimal degrees             :*/
        private double rad2deg(double rad)
        {
            return (rad / Math.PI * 180.0);
        }

        /// <summary>
        /// Fills the labels from a medium-accuracy fix, or from the last known position if the fix
        /// returns null. If both are null or an exception is caught, the labels keep their previous
        /// values, so callers notice the failure only through lblLat.Text.
        /// </summary>
        public  async Task getLocation()
        {

            try
            {
                var request = new GeolocationRequest(GeolocationAccuracy.Medium);
                var location = await Geolocation.GetLocationAsync(request);
                var locationl = await Geolocation.GetLastKnownLocationAsync();

                if (location != null)
                {
                    lblLat.Text = location.Latitude.ToString(CultureInfo.InvariantCulture);
                    lblLong.Text = location.Longitude.ToString(CultureInfo.InvariantCulture);
                    // The date and time come from the device clock at the moment of the fix and
                    // become the punch time sent to the server.
                    lblDate.Text = DateTime.Now.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture);
                    lblTime.Text = DateTime.Now.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
                }
                else
                {
                    location = await Geolocation.GetLastKnownLocationAsync();
                    if (location != null)
                    {
                        lblLat.Text = location.Latitude.ToString(CultureInfo.InvariantCulture);
                        lblLong.Text = location.Longitude.ToString(CultureInfo.InvariantCulture);
                        lblDate.Text = DateTime.Now.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture);
                        lblTime.Text = DateTime.Now.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
                    }
                }

            }
            catch (FeatureNotSupportedException fnsEx)
            {
                // Handle not supported on device exception
                Mob_Att_Error Obj = new Mob_Att_Error();
                Obj.FuncName = "getLocation";
                Obj.ErrorDesc = fnsEx.Message.ToString();
                Obj.CreatedDate = System.DateTime.Now;
                HttpClient client = new HttpClient();
                var str = new StringContent(JsonConvert.SerializeObject(Obj));
                str.Headers.ContentType = new MediaTypeHeaderValue("application/json");

            }
            catch (PermissionException pEx)
            {
                // Handle permission exception
                Mob_Att_Error Obj = new Mob_Att_Error();
                Obj.FuncName = "getLocation";
                Obj.ErrorDesc = pEx.Message.ToString();
                Obj.CreatedDate = System.DateTime.Now;
                HttpClient client = new HttpClient();
                var str = new StringContent(JsonConvert.SerializeObject(Obj));
                str.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            }
            catch (Exception ex)
            {
                Mob_Att_Error Obj = new Mob_Att_Error();
                Obj.FuncName = "getLocation";
                Obj.ErrorDesc = ex.Message.ToString();
                Obj.CreatedDate = System.DateTime.Now;
                HttpClient clientErr = new HttpClient();
                var str = new StringContent(JsonConvert.SerializeObject(Obj));
                str.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                // Unable to get location
            }

        }

        /// <summary>
        /// Button handler for a punch: refreshes the position, runs the location check, then
        /// reloads today's list.
        /// </summary>
        public  async void btn_clicked(object sender, System.EventArgs e)
        {
            await getLocation();

            try
            {
                // No coordinates were obtained, so nothing is checked or posted.
                if (lblLat.Text.Trim() == "")
                {
                    return;
                }
                

                // Ticking the visible checkbox turns geofencing off for this single check; the
                // saved value is put back right after.
                string geoFencing = GlobalVariables.IsGeoFencingCheck;
                if (chkauth.IsVisible == true && chkauth.IsChecked == true)
                {
                    GlobalVariables.IsGeoFencingCheck = "N";
                }

                await CheckCurrentLocation();
                GlobalVariables.IsGeoFencingCheck = geoFencing;
               
                // Reload is not awaited, so it may finish before the new punch shows up on the
                // server.
                GetTodayPunchList();
                // "" means no decision was reached, so the checkbox is left as it is.
                if (GlobalVariables.AuthPunch.Trim() == "")
                {
                    return;
                }

                // Cleared after a decision so that the next punch needs it ticked again.
                chkauth.IsChecked = false;
            }
            catch (Exception ex)
            {
                Mob_Att_Error Obj = new Mob_Att_Error();
                Obj.FuncName = "getLocation";
                Obj.ErrorDesc = ex.Message.ToString();
                Obj.CreatedDate = System.DateTime.Now;
                HttpClient clientErr = new HttpClient();
                var strErr = new StringContent(JsonConvert.SerializeObject(Obj));
                strErr.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                clientErr.PostAsync(string.Format(GlobalVariables.ApiUrl + "InsMOBError"), strErr);
                // Any exception in the handler is shown to the user with its message.
                this.DisplayAlert("Added",  ex.Message , "ok");
            }
        }



        /// <summary>
        /// Posts an authorized punch built from the labels and GlobalVariables.LocID and
        /// LocNameCurr.
        /// </summary>
        public   async Task InsPunchinfo()
        {
            try
            {
                 // MyAddress fills LocNameCurr; its failures are ignored so the punch is still
                 // posted with whatever name is already there.
                 await MyAddress();
            }
            catch
            { }
            try
            {  
                string urlRes = JsonConvert.SerializeObject(new PunchDataInfo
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
                    RAPD_Field2 = GlobalVariables.LocNameCurr

                });

                string str = string.Format("\"{0}\"", "punchinfo");

                // Wrapped as {"punchinfo":{...}}, the same shape InsUnAuthData sends.
                urlRes = "{" + str + ":" + urlRes + "}";

                var content = new StringContent(urlRes, Encoding.UTF8, "application/json");

                HttpClient client = new HttpClient();
                var response = await client.PostAsync(GlobalVariables.ApiUrl+ "/insPunchInfo", content);

                var val = await response.Content.ReadAsStringAsync();
                // The reply is read by stripping braces and quotes and splitting on ':'. For
                // {"k1":"v1","k2":"v2","k3":"Yes"} the pieces are k1, "v1,k2", "v2,k3" and Yes, so
                // piece 3 must equal "Yes" and the error text is piece 2 up to its comma (v2). A
                // reply with fewer pieces throws and is reported by the catch below.
                val = val.Replace("{", "").Replace("}", "").Replace("\"", string.Empty);

                if (val.Split(':').GetValue(3).ToString() != "Yes")
                {
                    await DisplayAlert("RalriTorAttApp", "Punches Not Post ! Error - " + val.Split(':').GetValue(2).ToString().Split(',').GetValue(0).ToString(), "OK");
                }
                else
                {
                    await DisplayAlert("RalriTorAttApp", "Punches Post Successfully!", "OK");
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("RalriTorAttApp", "Punches Not Post ! Error - " + ex.Message, "OK");
            }


        }

        /// <summary>
        /// Posts the same payload as InsPunchinfo to the unauthorized endpoint; the reply is read
        /// but not checked, and the caller shows the message to the user.
        /// </summary>
        public async Task InsUnAuthData()
        {
            try
            {
                await MyAddress();
            }
            catch
            { }
            try
            {
                string urlRes = JsonConvert.SerializeObject(new PunchDataInfo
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
                    RAPD_Field2 = GlobalVariables.LocNameCurr

                });

                string str = string.Format("\"{0}\"", "punchinfo");

                urlRes = "{" + str + ":" + urlRes + "}";

                var content = new StringContent(urlRes, Encoding.UTF8, "application/json");

                HttpClient client = new HttpClient();
                var response = await client.PostAsync(GlobalVariables.ApiUrl + "/insPunchInfo_Unauthorized", content);

                var val = await response.Content.ReadAsStringAsync();
            }
            catch (Exception ex)
            {
                await DisplayAlert("RalriTorAttApp", "Punches Not Post ! Error - " + ex.Message, "OK");
            }


        }





        /// <summary>
        /// Only runs once a fix is in the labels. It takes a separate position from the Geolocator
        /// plugin with a two-second timeout, so the address may come from a slightly different
        /// point than the labelled coordinates.
        /// </summary>
        public async Task MyAddress()
        {
          
            if (lblLat.Text!="" )
              {

                try
                {
                    var locator = CrossGeolocator.Current;
                    locator.DesiredAccuracy = 1;
                    var position = await locator.GetLastKnownLocationAsync();
                    position = await locator.GetPositionAsync(TimeSpan.FromSeconds(2), null, true);
                    var address = new Xamarin.Forms.Maps.Position(position.Latitude, position.Longitude);
                    // Reverse geocodes the position; the first six address strings returned are
                    // joined with no separator into LocNameCurr, and any further ones are ignored.
                    var possibleAddresses = await new Geocoder().GetAddressesForPositionAsync(address);
                    // Cleared only after the position and geocoding succeed, so an exception
                    // before this line leaves the previous name in place.
                    GlobalVariables.LocNameCurr = "";
                    int i = 0;
                    foreach (var add in possibleAddresses)
                    {
                        if (i == 0)
                         {
                            GlobalVariables.LocNameCurr = add.ToString();
                        }
                        if (i == 1)
                        { 
                            GlobalVariables.LocNameCurr += add.ToString();
                        }
                        if (i == 2)
                        {
                            GlobalVariables.LocNameCurr += add.ToString();
                        }
                        if (i == 3)
                        {
                            GlobalVariables.LocNameCurr += add.ToString();
                        }
                        if (i == 4)
                        {
                            GlobalVariables.LocNameCurr += add.ToString();
                        }
                        if (i == 5)
                        {
                            GlobalVariables.LocNameCurr += add.ToString();
                        }
                        i = i + 1;
                    }
                }
                catch(Exception ex)
                {
                    await DisplayAlert("Faild", ex.Message, "OK");
                }
            }
        }


        /// <summary>
        /// Asks GetEmployee for this paycode and shows the authorization checkbox only when the
        /// first record has EMPM_IsAuthorized equal to "1"; in every other case it stays hidden.
        /// </summary>
        public async void checkAnyLoc()
        {
            try
            {
                StringContent content = new StringContent(JsonConvert.SerializeObject(
                    new EmployeeMaster
                    {
                        EMPM_PayCode = GlobalVariables.UserPaycode
                    }
                    ), Encoding.UTF8, "application/json");

                HttpClient client = new HttpClient();
                HttpResponseMessage response = await client.PostAsync(GlobalVariables.ApiUrl + "/GetEmployee", content);
                string val = await response.Content.ReadAsStringAsync();

                List<EmployeeMaster> jsonDataCollection = JsonConvert.DeserializeObject<List<EmployeeMaster>>(val);
                if (jsonDataCollection.Count != 0)
                {
                    if (jsonDataCollection[0].EMPM_IsAuthorized == "1")
                    {
                        chkauth.IsVisible = true;
                        lblauth.IsVisible = true;
                    }
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Faild", ex.Message, "OK");
            }



        }

        /// <summary>
        /// Loads today's punches for the employee and shows them in PunchList.
        /// </summary>
        public  async void GetTodayPunchList()
        {
            try
            {
                if (lblLat.Text == "")
                {
                    // Starts a fix without waiting for it; the list request below does not use the
                    // coordinates.
                    getLocation();
                }
                StringContent content = new StringContent(JsonConvert.SerializeObject(
                    new PunchDataInfo
                    {
                        RAPD_BioID = GlobalVariables.UserPaycode,
                        RAPD_PunchDateTime = string.Format("{0:yyyy-MM-dd}", DateTime.Now)
                    }
                     ), Encoding.UTF8, "application/json");

                HttpClient client = new HttpClient();
                HttpResponseMessage response = await client.PostAsync(GlobalVariables.ApiUrl + "/GetinsPunchInfo", content);
                string val = await response.Content.ReadAsStringAsync();

                List<PunchDataInfo> jsonDataCollection = JsonConvert.DeserializeObject<List<PunchDataInfo>>(val);
                // An empty result leaves the previous list on screen; any failure is swallowed
                // without a message.
                if (jsonDataCollection.Count != 0)
                {
                    PunchList.ItemsSource=jsonDataCollection;
                }   
            }
            catch
            { }
        }
    


 }
}
