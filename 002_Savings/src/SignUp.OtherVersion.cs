/*
 * Drives customer registration across two panels: the sign-up form (slSignUp) posts the details,
 * and the server's reply either opens the Identity popup or swaps to the OTP panel (slOTP). On the
 * OTP panel the user submits the code or asks for a new one. Each reply is a quoted string whose
 * quotes are stripped before it is compared against codes, and ret_Case keeps the latest one. Each
 * request turns on the spinner and makes the active panel ignore input, then resets both after the
 * reply or on an exception.
 */
using Rg.Plugins.Popup.Extensions;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using Savings.Master;
using Savings.Models;
using Savings.ViewModels;
using System;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Savings
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SignUp : ContentPage
	{
		Methods G_Obj = new Methods();
		/// <summary>
		/// state starts as "tn", but State_CasteBind, called from the constructor, sets it to "co"
		/// before its first await, which turns off the "tn"-only checks in Check_EditBox.
		/// </summary>
		public string ret_Case = "0", UsrImg = "", UsrMob = "", UsrMail = "", state = "tn",country="in";
		
		public SignUp()
		{
			InitializeComponent();
			Title = "Register | " + Helpers.Settings.SchemeCode;
			State_CasteBind();
		}
        /// <summary>
        /// Returning true consumes the back press, so from the OTP panel it goes back to the
        /// sign-up form instead of leaving the page. From the sign-up form it clears BackUpOrderSeq
        /// and returns false, letting the normal back navigation happen.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (slOTP.IsVisible == true)
            {
                slOTP.IsVisible = false;
                slSignUp.IsVisible = true;
                return true;
            }
            else if (slSignUp.IsVisible == true)
            {
				Helpers.Settings.BackUpOrderSeq = 0;
				return false;
            }
            else
            {
				return false;
            }
        }
        /// <summary>
        /// Validates the form, then posts mobile, password, email and name to
        /// Registration/AppLoginReg and branches on the unquoted reply. "1" marks the customer in
        /// settings and opens the Identity popup, "0" or "2" switch to the OTP panel, and "-1"
        /// reports the number as taken. Any other code shows nothing.
        /// </summary>
        async void Check_SignIn()
		{
			if (CrossConnectivity.Current.IsConnected == false)
			{
				await DisplayAlert("Alert!", "Check your network connection..", "Ok");
				return;
			}
			if (Check_EditBox() == false)
				return;
			try
			{
				lblLoading.IsRunning = true;
				slSignUp.InputTransparent = true;
				var clslogin = new Login_Class();
				var uri = new Uri(G_Obj.URL + "Registration/AppLoginReg");
				HttpResponseMessage response = await G_Obj.client.PostAsync(uri, clslogin.from_login_save(txtMobile.Text, txtPwd.Text, txtEmail.Text, txtName.Text));
				if (response.IsSuccessStatusCode)
				{
					ret_Case = Convert.ToString(response.Content.ReadAsStringAsync().Result);
					// An empty body is reported as a connectivity problem rather than passed to
					// Substring, which would throw on it.
					if (ret_Case != "")
					{
						ret_Case = ret_Case.Substring(1, ret_Case.Length - 2);
						if (ret_Case == "1")
						{
							Helpers.Settings.ClosedCustomer = 1;
							await App.Current.MainPage.Navigation.PushPopupAsync(new Identity(txtMobile.Text));
						}
						else if (ret_Case == "0" || ret_Case == "2")
						{
							slSignUp.IsVisible = false;
							slOTP.IsVisible = true; txtOTP.Focus();
						}
						else if (ret_Case == "-1")
						{
							await DisplayAlert("Alert!", "Mobile Number Already Exists..", "Ok");
						}
					}
					else await DisplayAlert("Alert!", "Kindly check your internet connectivity...!", "Ok");
				}
				// Reached after any HTTP status, so a non-success reply only re-enables the form
				// and shows no message.
				lblLoading.IsRunning = false;
				slSignUp.InputTransparent = false;
			}
			catch (Exception)
			{
				lblLoading.IsRunning = false;
				slSignUp.InputTransparent = false;
				await DisplayAlert("Alert!", "Kindly check your internet connectivity...!", "Ok");
			}
		}

        /// <summary>
        /// While the email box holds text that lacks gmail.com, the sign-up button ignores taps,
        /// and an empty box re-enables it. A null Text leaves the button as it was.
        /// </summary>
        private void TxtMail_Changed(object sender, TextChangedEventArgs e)
        {
			try
			{
				if (txtEmail.Text != null)
				{
					if (!string.IsNullOrEmpty(txtEmail.Text))
					{
						if (!txtEmail.Text.Contains("gmail.com"))
						{
							btnSignup.InputTransparent = true;
						}
						else
						{
							btnSignup.InputTransparent = false;
						}
					}
					else
					{
						btnSignup.InputTransparent = false;
					}
				}
			}
			catch (Exception)
			{
			};
		}

        void BtnReSendOTP(object sender, EventArgs e)
		{
			ResendOTP();
		}
		/// <summary>
		/// Re-runs the full form validation before asking Registration/ResendOTP for a new code for
		/// txtMobile, so an invalid form blocks resending too. A reply of "1" confirms the send and
		/// "0" reports a bad number.
		/// </summary>
		async void ResendOTP()
		{
			if (CrossConnectivity.Current.IsConnected == false)
			{
				await DisplayAlert("Alert!", "Check your network connection..", "Ok");
				return;
			}
			if (Check_EditBox() == false)
				return;
			try
			{
				lblLoading.IsRunning = true;
				slOTP.InputTransparent = true;
				var clslogin = new Login_Class();
				var uri = new Uri(G_Obj.URL + "Registration/ResendOTP?CUS_CODE=" + txtMobile.Text);
				HttpResponseMessage response = await G_Obj.client.GetAsync(uri);
				if (response.IsSuccessStatusCode)
				{
					ret_Case = Convert.ToString(response.Content.ReadAsStringAsync().Result);
					if (ret_Case != "")
					{
						ret_Case = ret_Case.Substring(1, ret_Case.Length - 2);
						if (ret_Case == "1")
							await DisplayAlert("Alert!", "OTP has been sent to " + txtMobile.Text, "Ok");
						else if (ret_Case == "0")
						{
							await DisplayAlert("Alert!", "Invalid Mobile Number..", "Ok");
						}
					}
					else await DisplayAlert("Alert!", "Kindly check your internet connectivity...!", "Ok");
				}
				lblLoading.IsRunning = false;
				slOTP.InputTransparent = false;
			}
			catch (Exception)
			{
				lblLoading.IsRunning = false;
				slOTP.InputTransparent = false;
				await DisplayAlert("Alert!", "Kindly check your internet connectivity...!", "Ok");
			}
		}

		void BtnSubOTP(object sender, EventArgs args)
		{
			SubmitOTP();
		}
		/// <summary>
		/// Sends the mobile number and the typed code to Registration/SubmitOTP as query
		/// parameters. "1" completes registration the same way a direct "1" from sign-up does, and
		/// "0" reports a wrong code.
		/// </summary>
		async void SubmitOTP()
		{
			if (CrossConnectivity.Current.IsConnected == false)
			{
				await DisplayAlert("Alert!", "Check your network connection..", "Ok");
				return;
			}
			if (string.IsNullOrEmpty(txtOTP.Text))
			{
				await DisplayAlert("Alert!", "Otp cannot be empty!!", "Ok");
				return;
			}
			try
			{
				lblLoading.IsRunning = true;
				slOTP.InputTransparent = true;
				var clslogin = new Login_Class();
				var uri = new Uri(G_Obj.URL + "Registration/SubmitOTP?CUS_CODE=" + txtMobile.Text + "&OTP=" + txtOTP.Text);
				HttpResponseMessage response = await G_Obj.client.GetAsync(uri);
				if (response.IsSuccessStatusCode)
				{
					ret_Case = Convert.ToString(response.Content.ReadAsStringAsync().Result);
					if (ret_Case != "")
					{
						ret_Case = ret_Case.Substring(1, ret_Case.Length - 2);
						if (ret_Case == "1")
						{
							Helpers.Settings.ClosedCustomer = 1;
							await App.Current.MainPage.Navigation.PushPopupAsync(new Identity(txtMobile.Text));
						}
						else if (ret_Case == "0")
							await DisplayAlert("Alert!", "Invalid OTP!!", "Ok");
					}
					else await DisplayAlert("Alert!", "Kindly check your internet connectivity...!", "Ok");
				}
				lblLoading.IsRunning = false;
				slOTP.InputTransparent = false;
			}
			catch (Exception)
			{
				lblLoading.IsRunning = false;
				slOTP.InputTransparent = false;
				await DisplayAlert("Alert!", "Kindly check your internet connectivity...!", "Ok");
			}
		}
		/// <summary>
		/// Checks fields in order and stops at the first failure, so only one alert shows at a
		/// time. DisplayAlert is not awaited, so false is returned while the alert is still open.
		/// Mobile must be exactly 10 characters. Email and a state selection are demanded only when
		/// state is "tn", but any non-empty email must still match the pattern.
		/// </summary>
		bool Check_EditBox()
		{
			if (string.IsNullOrEmpty(txtName.Text))
			{
				DisplayAlert("Alert!", "Name is a must...!!", "Ok");
				return false;
			}
			if (string.IsNullOrEmpty(txtMobile.Text))
			{
				DisplayAlert("Alert!", "Mobile number is a must...!!", "Ok");
				return false;
			}
			if (txtMobile.Text.Length != 10)
			{
				DisplayAlert("Alert!", "Invalid mobile number...!!", "Ok");
				return false;
			}
			if (string.IsNullOrEmpty(txtPwd.Text))
			{
				DisplayAlert("Alert!", "Password is a must...!!", "Ok");
				return false;
			}
			
			if (state == "tn" && string.IsNullOrEmpty(txtEmail.Text))
			{
				DisplayAlert("Alert!", "Email is a must...!!", "Ok");
				return false;
			}
			if (!string.IsNullOrEmpty(txtEmail.Text))
			{
				// Accepts either a quoted local part, or one that starts and ends with a letter or
				// digit and has no two dots in a row. After the @ it accepts a bracketed dotted
				// IPv4 address or host labels ending in a 2 to 20 letter top-level name. A
				// mismatch clears the box and refocuses it.
				bool res = string.IsNullOrEmpty(txtEmail.Text) ? false : System.Text.RegularExpressions.Regex.IsMatch(txtEmail.Text, @"^(?("")(""[^""]+?""@)|(([0-9a-zA-Z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-zA-Z])@))" + @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-zA-Z][-\w]*[0-9a-zA-Z]\.)+[a-zA-Z]{2,20}))$", System.Text.RegularExpressions.RegexOptions.CultureInvariant);
				if (res == false)
				{
					DisplayAlert("Alert!", "Email ID is invalid..,Try again...", "Ok");
					txtEmail.Text = "";
					txtEmail.Focus();
					return false;
				}
			}
			if (state == "tn" && cmbState.SelectedIndex < 0)
			{
				DisplayAlert("Alert!", "State is a must...!!", "Ok");
				return false;
			}
			return true;
		}

        private async void State_CasteBind()
        {
			// The picker is disabled and state becomes "co" before the request, so the "tn" rules
			// in Check_EditBox do not apply while state stays "co".
			cmbState.IsEnabled = false; state = "co";
			try
            {
				var uri = new Uri(G_Obj.URL + "Registration/SP_StateCaste");
				var clslogin = new Login_Class();
				HttpResponseMessage response = await G_Obj.client.PostAsync(uri, clslogin.from_StateCaste("1"));
				if (response.IsSuccessStatusCode)
				{
					string Result = response.Content.ReadAsStringAsync().Result;
					// Strips the outer quotes of the returned JSON string before the emptiness
					// check. A non-empty remainder must parse as a JSON array, otherwise the catch
					// shows the connectivity alert.
					Result = Result.Substring(1, Result.Length - 2);
					if (Result != "")
					{
						JArray JArr = JArray.Parse(Result);
						Pickers pData = new Pickers();
						pData.Pick_Code = "co";
						pData.Pick_Name = "India";
						// Whatever the array holds, the picker gets the single item India,
						// selected at index 0.
						cmbState.Items.Add("India");
						cmbState.SelectedIndex = 0;
					}
					else await DisplayAlert("Alert!", "Kindly check your internet connectivity...!", "Ok");
				}
			}
            catch (Exception)
            {
				await DisplayAlert("Alert!", "Kindly check your internet connectivity...!", "Ok");
			}
        }

        void BtnSignup_Clicked(object sender, System.EventArgs e)
		{
			Check_SignIn();
		}
	}
}
