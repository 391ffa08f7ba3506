/*
 * Sends a password reset for the typed user name and reports the outcome in an alert. The handler
 * wraps the serialized Logindata under a "log" key and posts it as JSON to ApiUrl/ForgetPassword.
 * It strips braces and quotes from the reply and reads fields by position after splitting on
 * colons. The shared strRES serves as scratch space and is cleared at the end.
 */
using DalsaNor.Models;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalsaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgetPassword : ContentPage
    {
        public ForgetPassword()
        {
            InitializeComponent();
        }

        public async void btn_clicked(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(Txt_UseName.Text))
            {
                await DisplayAlert("Error", "Please Enter User Name", "Ok");
                return;
            }
            Logindata ld = new Logindata
            {
                USMA_UserName = Txt_UseName.Text.Trim()
            };
            string s = JsonConvert.SerializeObject(ld);
            // An object serialized as {...} becomes {"log":{...}} after this line and the next.
            s = '"' + "log" + '"' + ":" + s;
            s = "{" + s + "}";

            var stringcontent = new StringContent(s, Encoding.UTF8, "application/json");
            var client = new HttpClient();
            var response = await client.PostAsync(GlobalVariables.ApiUrl + @"/ForgetPassword", stringcontent);
            GlobalVariables.strRES = await response.Content.ReadAsStringAsync();

            GlobalVariables.strRES = GlobalVariables.strRES.Replace("{", "");
            GlobalVariables.strRES = GlobalVariables.strRES.Replace("}", "");
            GlobalVariables.strRES = GlobalVariables.strRES.Replace("\"", string.Empty);

            // Example: the reply {"a":{"b":"msg","c":"Yes"}} becomes a:b:msg,c:Yes, which splits
            // into a, b, "msg,c" and Yes, so the fourth part decides success. A reply with fewer
            // than four parts makes GetValue throw.
            if (GlobalVariables.strRES.Split(':').GetValue(3).ToString() != "Yes")
            {
                // Takes the third colon part up to its first comma: "msg" in the example above.
                await DisplayAlert("Info", "Forget Password ! Error - " + GlobalVariables.strRES.Split(':').GetValue(2).ToString().Split(',').GetValue(0).ToString(), "OK");
            }
            else
            {
                await DisplayAlert("Info", "Password request sent Successfully!", "OK");
            }
            GlobalVariables.strRES = string.Empty;
        }
    }
}
