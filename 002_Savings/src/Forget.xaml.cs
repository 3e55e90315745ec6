/*
 * Runs a three-step password reset: mobile number entry, OTP check, then a new password. Each
 * step's panel is shown through IsVisible_Layout. The text returned by the SendOTP call is kept in
 * OTP and checked in btnCheckOTP_Clicked. btnConfirmPWD_Clicked then sends the mobile number and
 * new password in a PUT request and, on success, replaces the app's main page with Login. The
 * constructor also loads the company profile into App.cmpProfile, which the toolbar's call action
 * reads.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Net.Http;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Savings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Forget : ContentPage
    {
        //Three Sections
        //1.Mobile No 
        //2.OTP
        //3. New Password

        Models.Methods G_Obj = new Models.Methods();
        public Forget()
        {
            InitializeComponent();
            // GetCompany is not awaited, so the constructor returns while the request is still
            // running and App.cmpProfile is filled in later.
            GetCompany();
        }

        async Task GetCompany()
        {
            try
            {
                G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + "Company/GetCompany");
                // On a non-success status nothing is assigned, so App.cmpProfile keeps whatever
                // value it already had.
                if (G_Obj.response.IsSuccessStatusCode)
                {
                    App.cmpProfile = JsonConvert.DeserializeObject<App.CmpProfile>(Convert.ToString(G_Obj.response.Content.ReadAsStringAsync().Result));
                }
            }
            catch (Exception ex)
            {
                // Any exception, whether from the network or from deserializing the JSON, ends
                // here with the same generic alert.
                await DisplayAlert("Error", "Something Went Wrong." + Environment.NewLine + " Please Try Again Later", "Ok");
            }
        }
        void IsVisible_Layout(string _str)
        {
            // Exactly one panel is shown when _str matches one of the three names; any other
            // string hides all three.
            slSendOTP.IsVisible = "slSendOTP".Equals(_str);
            slConfirmPWD.IsVisible = "slConfirmPWD".Equals(_str);
            slCheckOTP.IsVisible = "slCheckOTP".Equals(_str);
        }


        /// <summary>
        /// Holds the raw response body from SendOTP, which includes the surrounding JSON quote
        /// characters.
        /// </summary>
        private string OTP { get; set; }

        async void btnSendOTP_Clicked(object sender, EventArgs e)
        {
            //Mobile No Validate
            bool isvalid;
            // The pattern allows an optional leading 0 or 1, then a three-digit group starting
            // with 6–9 (optionally in parentheses), then 3 and 4 digits with optional '-', ' ' or
            // '.' separators. For example, "9876543210" splits into 987/654/3210, while
            // "5876543210" fails on its first digit.
            isvalid = !string.IsNullOrEmpty(txtMobile.Text) && Regex.IsMatch(txtMobile.Text, @"^[01]?[- .]?(\([6-9]\d{2}\)|[6-9]\d{2})[- .]?\d{3}[- .]?\d{4}$");
            if (string.IsNullOrEmpty(txtMobile.Text) || !isvalid)
            {
                await DisplayAlert(App.RootName,"Enter The Valid Mobile No.","OK");
                return;
            }
            if (txtMobile.Text.Length < 10)
            {
                await DisplayAlert(App.RootName, "Enter The Valid Mobile No.", "OK");
                return;
            }
            lblLoading.IsVisible = true;
            lblLoading.IsRunning = true;
            // GetApi returns the body as text, so a JSON string "0" arrives with its quotes. The
            // comparison therefore includes them, and "0" means no user has this mobile number.
            if (G_Obj.GetApi("UserMaster/CheckUname?Uname=" + txtMobile.Text) == "\"0\"")
            {
                lblLoading.IsVisible = false;
                lblLoading.IsRunning = false;
                await DisplayAlert(App.RootName, "User Mobile No Not Exist", "Ok");
                return;
            }
            try
            {
                OTP = G_Obj.GetApi("UserMaster/SendOTP?Mobile=" + txtMobile.Text);
                lblLoading.IsVisible = false;
                lblLoading.IsRunning = false;

            }
            catch (Exception ex)
            {
                lblLoading.IsVisible = false;
                lblLoading.IsRunning = false;
                await DisplayAlert("Error", "Something Went Wrong." + Environment.NewLine + " Please Try Again Later", "OK");
            }
            lblLoading.IsVisible = false;
            lblLoading.IsRunning = false;
            // This runs after both the success path and the exception path, so the OTP panel opens
            // in either case.
            IsVisible_Layout("slCheckOTP");
            btnSendOTP.IsEnabled = true;
        }
        async void btnCheckOTP_Clicked(object sender, EventArgs e)
        {
            btnCheckOTP.IsEnabled = false;
            // Substring(1, Length - 2) strips the first and last characters, which are the quotes.
            // For example, a 6-character "\"4821\"" becomes "4821". The Length >= 2 guard keeps
            // the substring length from going negative.
            if (OTP != null && OTP.Length >= 2 && txtOTP.Text == OTP.Substring(1, OTP.Length - 2))
            {
                IsVisible_Layout("slConfirmPWD");
            }
            else
            {
                // A failed match reveals the resend button so the user can ask for a new code.
                btnReSendOTP.IsVisible = true;
                await DisplayAlert(App.RootName, "Invalid OTP", "OK");
            }
            btnCheckOTP.IsEnabled = true;
        }

        async void btnConfirmPWD_Clicked(object sender, EventArgs e)
        {
            btnConfirmPWD.IsEnabled = false;
            lblLoading.IsVisible = true;
            lblLoading.IsRunning = true;
            if (txtPwd.Text == "" || txtPwd.Text == null)
            {
                lblLoading.IsVisible = false;
                lblLoading.IsRunning = false;
                btnConfirmPWD.IsEnabled = true;
                await DisplayAlert(App.RootName, "PassWord Should  Not Empty ", "OK");
                return;
            }
            // The password and its confirmation are compared case-sensitively under the current
            // culture.
            if (string.Equals(txtPwd.Text, txtConfirmPwd.Text, StringComparison.CurrentCulture))
            {
                string Url = "UserMaster/Forget";
                Url = Url + "?Mobile=" + txtMobile.Text;
                // Only the password is percent-encoded, so characters such as '&' or '+' in it do
                // not break the query string.
                Url = Url + "&Pwd=" + Uri.EscapeDataString(txtPwd.Text);
                try
                {
                    // The request body is empty; the server receives all of its data through the
                    // query string.
                    G_Obj.response = await G_Obj.client.PutAsync(G_Obj.URL + Url, new StringContent("", System.Text.Encoding.UTF8, "application/json"));
                    if (G_Obj.response.IsSuccessStatusCode)
                    {
                        await DisplayAlert(App.RootName, "Password changed.", "OK");
                        lblLoading.IsVisible = false;
                        lblLoading.IsRunning = false;
                        btnConfirmPWD.IsEnabled = true;
                        Login objHome = new Login();
                        // Replacing MainPage with a new NavigationPage rooted at Login drops this
                        // page, so the user cannot navigate back to it.
                        Xamarin.Forms.Application.Current.MainPage = new NavigationPage(objHome);
                    }
                    else
                    {
                        // A non-success status only resets the controls, without showing any
                        // message.
                        lblLoading.IsVisible = false;
                        lblLoading.IsRunning = false;
                        btnConfirmPWD.IsEnabled = true;
                    }
                }
                catch (Exception ex)
                {
                    lblLoading.IsVisible = false;
                    lblLoading.IsRunning = false;
                    btnConfirmPWD.IsEnabled = true;
                    await DisplayAlert("Error", "Something Went Wrong." + Environment.NewLine + " Please Try Again Later", "OK");
                }
            }
            else
            {
                lblLoading.IsVisible = false;
                lblLoading.IsRunning = false;
                //error confirm pass
                btnReSendOTP.IsVisible = true;
                await DisplayAlert(App.RootName, "Password Mismatch", "OK");
            }
            // Every path that reaches this point leaves the confirm button enabled again.
            btnConfirmPWD.IsEnabled = true;
        }

        private void ContentPage_Appearing(object sender, EventArgs e)
        {
            // This hides the loading indicator each time the page appears.
            lblLoading.IsVisible = false;
            lblLoading.IsRunning = false;
        }

        private void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            // The number dialed comes from App.cmpProfile, which is set by GetCompany.
            Device.OpenUri(new Uri("tel:"+App.cmpProfile.CPHONE));
        }

        private async void txtMobile_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Validation runs only when the text is exactly 10 characters long. For example,
            // "1234567890" fails the pattern because no grouping lets its three-digit block start
            // with 6–9.
            if (e.NewTextValue.Length == 10)
            {
                bool IsValid;
                IsValid = Regex.IsMatch(e.NewTextValue, @"^[01]?[- .]?(\([6-9]\d{2}\)|[6-9]\d{2})[- .]?\d{3}[- .]?\d{4}$");
                if (e.NewTextValue.Length > 0 && !IsValid)
                {
                    await DisplayAlert("", "Invalid Mobile No.", "OK");
                }
            }
        }
    }
}
