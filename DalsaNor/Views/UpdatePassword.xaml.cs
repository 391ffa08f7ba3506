/*
 * Lets the signed-in user change their password: the page shows the stored user ID and paycode,
 * and the click handler posts the trimmed new password to the UpdateUserMaster endpoint. The reply
 * is flattened and split on colons to find a success flag; on success, the paycode and new
 * password are written to the stored user files.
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
	public partial class UpdatePassword : ContentPage
	{

		public UpdatePassword()
		{
			InitializeComponent();
			lblUname.Text = GlobalVariables.UserID;
			lblPaycode.Text = GlobalVariables.UserPaycode;
		}

		public async void btn_clicked(object sender, EventArgs e)
		{
			try
			{
				Logindata ld = new Logindata
				{
					USMA_Paycode = GlobalVariables.UserPaycode,
					USMA_UserPassword = NewPass.Text?.Trim()
				};
				string s = JsonConvert.SerializeObject(ld);
				// Nests the serialized object under a "log" key, so {...} becomes {"log":{...}}.
				s = '"' + "log" + '"' + ":" + s;
				s = "{" + s + "}";

				var stringcontent = new StringContent(s, Encoding.UTF8, "application/json");
				var client = new HttpClient();
				var response = await client.PostAsync(GlobalVariables.ApiUrl + @"/UpdateUserMaster", stringcontent);
				GlobalVariables.strRES = await response.Content.ReadAsStringAsync();

				GlobalVariables.strRES = GlobalVariables.strRES.Replace("{", "");
				GlobalVariables.strRES = GlobalVariables.strRES.Replace("}", "");
				GlobalVariables.strRES = GlobalVariables.strRES.Replace("\"", string.Empty);

				// With braces and quotes stripped, the fourth colon-separated part must be "Yes";
				// a reply with fewer parts throws and reaches the catch.
				if (GlobalVariables.strRES.Split(':').GetValue(3).ToString() != "Yes")
				{
					// The error text is the third colon-separated part, cut at its first comma.
					await DisplayAlert("RalriTorAttApp", "Update Password ! Error - " + GlobalVariables.strRES.Split(':').GetValue(2).ToString().Split(',').GetValue(0).ToString(), "OK");
				}
				else
				{
					System.IO.File.WriteAllText(GlobalVariables.FileUser, GlobalVariables.UserPaycode);
					System.IO.File.WriteAllText(GlobalVariables.FilePwd, NewPass.Text.Trim());
					await DisplayAlert("RalriTorAttApp", "Password Upated Successfully!", "OK");
				}
				// Reset only when no exception was thrown earlier.
				GlobalVariables.strRES = string.Empty;
			}
			catch (Exception)
			{
				await DisplayAlert("RalriTorAttApp", "Update Password ! Error - Server Connection Error", "OK");
			}
		}
	}
}
