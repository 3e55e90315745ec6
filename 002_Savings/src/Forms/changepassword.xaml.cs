/*
 * Lets a user change their password. The constructor starts loading the company profile into the
 * App-wide cmpProfile. The save handler checks the entered fields against the stored Pwd, then
 * sends the new password with a PUT to UserMaster/Forget, keyed by Mobile. On success the root
 * page is replaced by Login. Pwd, Mobile, cmpProfile and RootName are static members of App,
 * imported with using static.
 */
using System;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;

using Xamarin.Essentials;
using Xamarin.Forms;
using static Savings.App;

namespace Savings.Forms
{
    public partial class changepassword : ContentPage
    {
        /// <summary>
        /// Supplies the HttpClient, base URL and a shared response field; each request overwrites
        /// response.
        /// </summary>
        private Savings.Models.Methods G_Obj = new Savings.Models.Methods();

        public changepassword()
        {
            InitializeComponent();
            // Not awaited, so the constructor returns before the profile arrives; any failure
            // surfaces later as an alert.
            GetCompany();
        }

        async System.Threading.Tasks.Task GetCompany()
        {
            try
            {
                G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + "Company/GetCompany");
                if (G_Obj.response.IsSuccessStatusCode)
                {
                    // Stores the deserialized body in the static cmpProfile, where other pages
                    // read the same value.
                    cmpProfile = JsonConvert.DeserializeObject<App.CmpProfile>(Convert.ToString(G_Obj.response.Content.ReadAsStringAsync().Result));
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", "Something Went Wrong." + Environment.NewLine + " Please Try Again Later", "Ok");
                return;
            }
        }
        private async void btnSave_Clicked(object sender, EventArgs e)
        {
            lblLoading.IsVisible = false;
            try
            {
                if (string.IsNullOrEmpty(txtoldpassword.Text))
                {
                    await DisplayAlert("Info", "Existing Password Required!", "OK");
                    return;
                }
                else if (Pwd != txtoldpassword.Text.ToString())
                {
                    await DisplayAlert("Info", "Existing Password does not match", "OK"); return;
                }

                if (string.IsNullOrEmpty(txtnewpassword.Text))
                {
                    await DisplayAlert("Info", "New Password Required!", "ok");
                    return;                    
                }

                if (string.IsNullOrEmpty(txtretypepassword.Text))
                {
                    await DisplayAlert("Info", "Confirm Password Required!", "ok");
                    return;                    
                }

                // Rejects reuse: old "abc" and new "abc" stop here, before the retype check runs.
                if (string.Equals(txtnewpassword.Text, txtoldpassword.Text, StringComparison.CurrentCulture))
                {
                    await DisplayAlert("Info", "New Password Must Not be your Old Password", "OK");
                    return;
                    
                }

                if (!string.Equals(txtnewpassword.Text, txtretypepassword.Text, StringComparison.CurrentCulture))
                {
                    await DisplayAlert("Info", "New Password does not match", "OK");return;
                }
            }
            catch (Exception)
            {
                // Any exception raised while validating is reported as missing fields rather than
                // as an error.
                await DisplayAlert("Info", "All Fields are Mandatory", "OK");
                return;
            }

            if (string.Equals(txtnewpassword.Text, txtretypepassword.Text, StringComparison.CurrentCulture))
            {

                // Both values travel in the query string. Escaping the password keeps characters
                // such as "&" from splitting the query: "a&b" is sent as "a%26b".
                string postUrl = "UserMaster/Forget";
                postUrl += "?Mobile=" + Mobile.ToString();
                postUrl += "&Pwd=" + Uri.EscapeDataString(txtnewpassword.Text.ToString());

                try
                {
                    // The body is empty; the server receives everything through the URL.
                    G_Obj.response = await G_Obj.client.PutAsync(G_Obj.URL + postUrl, new StringContent("", Encoding.UTF8, "application/json"));
                    lblLoading.IsVisible = false; lblLoading.IsRunning = false; ;
                    // On a non-success status no message appears, and the user stays on this page
                    // with the fields intact.
                    if (G_Obj.response.IsSuccessStatusCode)
                    {
                        await DisplayAlert(RootName, "Password Changed.", "OK");
                        Login page = new Login();
                        // Setting MainPage discards the current navigation stack, so Back cannot
                        // return to this page.
                        Xamarin.Forms.Application.Current.MainPage = new NavigationPage(page);
                    }
                }
                catch (Exception ex)
                {
                    lblLoading.IsVisible = false; lblLoading.IsRunning = false; 
                    await DisplayAlert("Error", "Something Went Wrong." + Environment.NewLine + " Please Try Again Later", "OK");
                    return;
                }
            }
        }

        private void btnClear_Clicked(object sender, EventArgs e)
        {
            txtoldpassword.Text = "";
            txtnewpassword.Text = "";
            txtretypepassword.Text = "";
        }
        private async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            // Disables the page while the push is pending, so repeated taps do not stack several
            // notification pages.
            Content.IsEnabled = false;
            NotificationPage page = new NotificationPage();
            await Navigation.PushAsync(page);
            Content.IsEnabled = true;
        }
    }
}
