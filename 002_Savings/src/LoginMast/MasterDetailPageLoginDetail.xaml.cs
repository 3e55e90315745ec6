/*
 * Runs a Xamarin.Forms login page that talks to a web API through the shared G_Obj helper and
 * keeps session data in static App fields. Building the page starts the spinner and loads a rate
 * record into App.rate. A login tap checks connectivity and the two entries, then runs these steps
 * in order: compare the app version with the server's, check that the user name exists, send the
 * App Center install id, call Login, fetch the mobile number, and either show a mobile-number
 * popup or check payment status and open Master. Every request writes to the same G_Obj.response,
 * so each result is read right after its own call. The other handlers open the forgot-password and
 * sign-up pages, or toggle password masking.
 */
using Newtonsoft.Json;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Services;
using Savings.Master;
using Savings.Models;
using System;
using System.Net.Http;
using System.Reflection;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Savings.LoginMast
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterDetailPageLoginDetail : ContentPage
    {
        bool vi = false;
        /// <summary>
        /// Shared helper that supplies the HttpClient, base URL and response slot used by every
        /// call on this page.
        /// </summary>
        Methods G_Obj = new Methods();
        /// <summary>
        /// Version of the executing assembly, set in VersionCheckAsync and compared part by part
        /// with the server's version string.
        /// </summary>
        private string AppVer = "";
        public MasterDetailPageLoginDetail()
        {
            InitializeComponent();
            // The spinner runs from construction until ContentPage_AppearingAsync turns it off.
            lblLoading.IsRunning = true;
            GetDet();
        }
        private async void GetDet()
        {
            try
            {
                GetRate();
            }
            catch (System.Exception err)
            {
                await DisplayAlert("Error", "Something Went Wrong." + System.Environment.NewLine + " Please Try Again Later", "Ok");
            }
        }
        private async void GetRate()
        {
            App.Rate rate = new App.Rate();
            try
            {
                // The body is read with .Result only after the success check, and JSON is turned
                // into App.rate so other pages can use the rate.
                G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + "GetRate/GetRate");
                if (G_Obj.response.IsSuccessStatusCode)
                {
                    // On failure App.rate is not assigned, so it keeps whatever value it had
                    // before.
                    App.rate = JsonConvert.DeserializeObject<App.Rate>(Convert.ToString(G_Obj.response.Content.ReadAsStringAsync().Result));
                }
                else
                {
                    await DisplayAlert(App.RootName, "Unstable Internet connection", "Ok");
                }
            }
            catch (System.Exception err)
            {
                await DisplayAlert("Error", "Something Went Wrong." + System.Environment.NewLine + " Please Try Again Later", "Ok");
            }

        }
        /// <summary>
        /// Loads the company profile into App.cmpProfile, with the same success and error handling
        /// as GetRate.
        /// </summary>
        private async void GetCompany()
        {
            try
            {
                G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + "Company/GetCompany");
                if (G_Obj.response.IsSuccessStatusCode)
                {
                    App.cmpProfile = JsonConvert.DeserializeObject<App.CmpProfile>(Convert.ToString(G_Obj.response.Content.ReadAsStringAsync().Result));
                }
                else
                {
                    await DisplayAlert(App.RootName, "Unstable Internet connection", "Ok");
                }
            }
            catch (System.Exception err)
            {
                await DisplayAlert("Error", "Something Went Wrong." + System.Environment.NewLine + " Please Try Again Later", "Ok");
            }
        }
        /// <summary>
        /// Returns true when login may go on and false when it must stop. It returns false either
        /// because a newer server version exists, in which case the update popup is shown, or
        /// because an exception occurred. Parts are compared left to right, and the first part that
        /// differs decides the result.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> VersionCheckAsync()
        {
            try
            {
                AppVer = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                string OldVer = "";
                G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + "Company/APPVERSION");
                string Val = "";
                if (G_Obj.response.IsSuccessStatusCode)
                {
                    Val = Convert.ToString(G_Obj.response.Content.ReadAsStringAsync().Result);
                    Val = Val.Replace(@"/""", "");
                    Val = Val.Replace('"', ' ');
                    OldVer = Val.Trim();
                }
                // The popup is built before any comparison but is only pushed when the server
                // version is higher.
                MsgPopup Obj = new MsgPopup(App.RootName, "Update new version from Google Play store.", App.ImagePlayUrl);
                string[] Vers = OldVer.Split('.');
                string[] Vers1 = AppVer.ToString().Split('.');
                // A version is compared only when both sides have exactly four dotted parts. If
                // the request failed, OldVer stays empty and splits into one part, so the else
                // branch returns true and login goes on.
                if (Vers.Length == 4 && Vers1.Length == 4)
                {
                    if (Convert.ToDouble(Vers[0].ToString()) > Convert.ToDouble(Vers1[0].ToString()))
                    {
                        await PopupNavigation.Instance.PushAsync(Obj, true);
                        Obj.Disappearing += PopUpDisappear;
                        return false;
                    }
                    else if (Convert.ToDouble(Vers[0].ToString()) < Convert.ToDouble(Vers1[0].ToString()))
                    {
                        return true;
                    }
                    else
                    {
                        if (Convert.ToDouble(Vers[1].ToString()) > Convert.ToDouble(Vers1[1].ToString()))
                        {
                            await PopupNavigation.Instance.PushAsync(Obj, true);
                            Obj.Disappearing += PopUpDisappear;
                            return false;
                        }
                        else if (Convert.ToDouble(Vers[1].ToString()) < Convert.ToDouble(Vers1[1].ToString()))
                        {
                            return true;
                        }
                        else
                        {
                            if (Convert.ToDouble(Vers[2].ToString()) > Convert.ToDouble(Vers1[2].ToString()))
                            {
                                await PopupNavigation.Instance.PushAsync(Obj, true);
                                Obj.Disappearing += PopUpDisappear;
                                return false;
                            }
                            else if (Convert.ToDouble(Vers[2].ToString()) < Convert.ToDouble(Vers1[2].ToString()))
                            {
                                return true;
                            }
                            else
                            {
                                if (Convert.ToDouble(Vers[3].ToString()) > Convert.ToDouble(Vers1[3].ToString()))
                                {
                                    await PopupNavigation.Instance.PushAsync(Obj, true);
                                    Obj.Disappearing += PopUpDisappear;
                                    return false;
                                }
                                else if (Convert.ToDouble(Vers[3].ToString()) < Convert.ToDouble(Vers1[3].ToString()))
                                {
                                    return true;
                                }
                                else
                                {
                                    // All four parts are equal, so the versions match and login
                                    // goes on.
                                    return true;
                                }
                            }
                        }
                    }
                }
                else
                {
                    return true;
                }
            }
            catch (System.Exception err)
            {
                await DisplayAlert("Error", "Something Went Wrong." + System.Environment.NewLine + " Please Try Again Later", "OK");
                return false;
            }
        }
        /// <summary>
        /// Fills the entries from App.Mobile and App.Pwd, which btnLogInClick stores before its
        /// checks, and stops the spinner the constructor started.
        /// </summary>
        private async void ContentPage_AppearingAsync(object sender, EventArgs e)
        {
            if (App.Mobile != "")
            {
                txtUserName.Text = App.Mobile;
            }
            if (App.Pwd != "")
            {
                txtPwd.Text = App.Pwd;
            }
            lblLoading.IsVisible = false;
            lblLoading.IsRunning = false;
        }

        private async void PopUpDisappear(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Attached to MobilePopupPage.Disappearing when the server has no mobile number on record.
        /// It opens Master only if App.MobileNoUpdated is true by the time the popup closes.
        /// </summary>
        private async void PopUpDisappearingAsync(object sender, EventArgs e)
        {
            // Keeps the typed password so the entry can be refilled when this page appears again.
            App.Pwd = txtPwd.Text.ToString();
            if (App.MobileNoUpdated == false)
            {
                await DisplayAlert(App.RootName, "Update Mobile No", "OK");
                return;
            }



            try
            {
                Master.Master master = new Master.Master();
                // This path pushes Master modally over the login page, whereas the normal login
                // path replaces MainPage.
                await Navigation.PushModalAsync(new NavigationPage(master));
            }
            catch (System.Exception err)
            {
                await DisplayAlert(App.RootName, "Something Went Wrong." + System.Environment.NewLine + " Please Try Again Later", "OK");
                Content.IsEnabled = true;
            }
        }
        /// <summary>
        /// Drives the whole login sequence. Every early return turns off the spinner where it had
        /// started it and re-enables the page so the user can retry.
        /// </summary>
        public async void btnLogInClick(object sender, EventArgs e)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                await DisplayAlert(App.RootName, "Unstable Internet connection", "OK");
                return;
            }
            Content.IsEnabled = false;
            // Moves focus off the entry fields onto the button before their text is read.
            btnLogIn.Focus();
            if (txtUserName.Text == "" || txtUserName.Text == null)
            {
                await DisplayAlert(App.RootName, "UserName Or PassWord " + System.Environment.NewLine + "Not Empty ", "OK");
                Content.IsEnabled = true;
                return;
            }
            if (txtPwd.Text == "" || txtPwd.Text == null)
            {
                await DisplayAlert(App.RootName, "UserName Or PassWord " + System.Environment.NewLine + "Not Empty ", "OK");
                Content.IsEnabled = true;
                return;
            }
            // Credentials are stored before the remote checks so the entries can be refilled on
            // appearing even if login stops partway.
            App.Mobile = txtUserName.Text.ToString();
            App.Pwd = txtPwd.Text.ToString();
            lblLoading.IsVisible = true;
            lblLoading.IsRunning = true;
            Content.IsEnabled = false;
            // A false result means either an update is required or the check failed. In both cases
            // the page is unlocked and nothing is sent to the server.
            if (await VersionCheckAsync() == false)
            {
                lblLoading.IsVisible = false;
                lblLoading.IsRunning = false;
                Content.IsEnabled = true;
                return;
            }

            // Set to true here; it is set back to false only in the branch where the server
            // reports no mobile number.
            App.MobileNoUpdated = true;

            // The server answers with a JSON-quoted string, so a not-found user is matched against
            // "\"0\"" including the quotes.
            if (G_Obj.GetApi("UserMaster/CheckUname?Uname=" + txtUserName.Text.ToString()) == "\"0\"")
            {
                lblLoading.IsVisible = false;
                lblLoading.IsRunning = false;
                await DisplayAlert(App.RootName, "User Mobile No Not Exist", "Ok");
                Content.IsEnabled = true;
                return;
            }
            try
            {
                // Sends the App Center install id as {"UUID":"<id>"} to UpdateUUID for this user
                // name. Any failure here is ignored and login goes on.
                string ID = ".";
                Guid? Uuid = await Microsoft.AppCenter.AppCenter.GetInstallIdAsync();
                ID = Uuid.ToString();
                string URL = "UserMaster/UpdateUUID?UMOBILENO=" + txtUserName.Text.ToString();
                var putData = "";
                putData += "{";
                putData = putData + "\"UUID\":\"" + ID + "\"";
                putData += "}";
                G_Obj.response = await G_Obj.client.PutAsync(G_Obj.URL + URL, new StringContent(putData, System.Text.Encoding.UTF8, "application/json"));
            }
            catch (Exception err)
            {
            }
            // Starts as "0" so that a failed or non-success Login call falls through to the
            // incorrect-credentials branch.
            string Result = "0";

            try
            {
                // Both values are URL-escaped so characters such as & or + in the password cannot
                // break the query string.
                G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + "UserMaster/Login?Uname=" + Uri.EscapeDataString(txtUserName.Text) + "&Pwd=" + Uri.EscapeDataString(txtPwd.Text));
                if (G_Obj.response.IsSuccessStatusCode)
                {
                    var response = G_Obj.response.Content.ReadAsStringAsync().Result;
                    Result = Convert.ToString(response);
                }
            }
            catch (System.Exception err)
            {
                lblLoading.IsVisible = false;
                lblLoading.IsRunning = false;
                // Result is still "0" after this alert, so the incorrect-credentials alert below
                // is also shown.
                await DisplayAlert("Error", "Something Went Wrong." + System.Environment.NewLine + " Please Try Again Later", "OK");
            }
            lblLoading.IsVisible = false;
            lblLoading.IsRunning = false;
            // Only the exact JSON-quoted "1" counts as a successful login.
            if (Result == "\"1\"")
            {
                try
                {
                    G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + "UserMaster/Mobileno?Uname=" + Uri.EscapeDataString(txtUserName.Text) + "&Pwd=" + Uri.EscapeDataString(txtPwd.Text));
                    if (G_Obj.response.IsSuccessStatusCode)
                    {
                        var response = G_Obj.response.Content.ReadAsStringAsync().Result;
                        Result = Convert.ToString(response);
                        // The quotes are turned into spaces and trimmed, so "\"0\"" becomes 0;
                        // App.Mobile is what the next branch and the payment check use.
                        App.Mobile = response.Replace('"', ' ').ToString().Trim();
                    }
                }
                catch (System.Exception err)
                {
                    await DisplayAlert("Error", "Something Went Wrong." + System.Environment.NewLine + " Please Try Again Later", "OK");
                    Content.IsEnabled = true;
                    return;
                }
                // A value of 0 means there is no mobile number on record. The user name is kept in
                // App.Email and MobileNoUpdated is cleared, and PopUpDisappearingAsync decides
                // what happens once the popup closes.
                if (App.Mobile.ToString() == "0")
                {
                    App.Email = txtUserName.Text.ToString();
                    App.MobileNoUpdated = false;
                    MobilePopupPage Obj = new MobilePopupPage();
                    await PopupNavigation.Instance.PushAsync(Obj, true);
                    // The handler is attached after PushAsync completes, so it only reacts when
                    // the popup disappears later.
                    Obj.Disappearing += PopUpDisappearingAsync;
                }
                else
                {
                    lblLoading.BindingContext = "Loading";
                    try
                    {
                        G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + "PaymentVerification/GetCheckData?UMOBILENO=" + App.Mobile.ToString());
                        if (G_Obj.response.IsSuccessStatusCode)
                        {
                            var response = G_Obj.response.Content.ReadAsStringAsync().Result;
                            Result = Convert.ToString(response);
                            // A trimmed 0 shows an alert only and does not block login; the code
                            // still goes on to open Master.
                            if (response.Replace('"', ' ').ToString().Trim() == "0")
                            {
                                await DisplayAlert(App.RootName, "Your previous payment not verified kindly wait for sometime", "OK");
                            }
                        }
                    }
                    catch (System.Exception err)
                    {
                        await DisplayAlert("Error", "Something Went Wrong." + System.Environment.NewLine + " Please Try Again Later", "OK");
                        Content.IsEnabled = true;
                        return;
                    }

                    try
                    {
                        Master.Master master = new Master.Master();
                        // Replacing MainPage drops the login page from navigation instead of
                        // stacking Master on top of it.
                        Xamarin.Forms.Application.Current.MainPage = new NavigationPage(master);
                    }
                    catch (System.Exception err)
                    {
                        await DisplayAlert(App.RootName, "Something Went Wrong." + System.Environment.NewLine + " Please Try Again Later", "OK");
                        Content.IsEnabled = true;
                    }
                }
            }
            else
            {
                await DisplayAlert(App.RootName, "UserName Or PassWord " + System.Environment.NewLine + "Incorrect ", "OK");
                Content.IsEnabled = true;
            }
            // Runs on every path that reaches the end, including the popup branch, so the page is
            // usable again while the popup is open.
            Content.IsEnabled = true;
        }
        private async void lblForget_Clicked(object sender, EventArgs e)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                await DisplayAlert(App.RootName, "Unstable Internet connection", "OK");
                return;
            }
            // The page stays disabled until the pushed page's PushAsync finishes, so repeated taps
            // cannot start a second push.
            Content.IsEnabled = false;
            Forget Obj = new Forget();
            await Navigation.PushAsync(Obj);
            Content.IsEnabled = true;
        }
        private async void btnSignUp_Clicked(object sender, EventArgs e)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                await DisplayAlert(App.RootName, "Unstable Internet connection", "OK");
                return;
            }
            Content.IsEnabled = false;
            SignUp Obj = new SignUp();
            await Navigation.PushAsync(Obj);
            Content.IsEnabled = true;
        }
        private void ShowPass(object sender, EventArgs e)
        {
            // Flips masking on each tap, so the password is shown on one tap and hidden on the
            // next.
            txtPwd.IsPassword = (txtPwd.IsPassword == true) ? false : true;
        }

        /// <summary>
        /// Does the same as btnSignUp_Clicked, checking connectivity and then opening SignUp with
        /// the page locked during the push.
        /// </summary>
        private async void lblNewUser_Clicked(object sender, EventArgs e)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                await DisplayAlert(App.RootName, "Unstable Internet connection", "OK");
                return;
            }
            Content.IsEnabled = false;
            SignUp Obj = new SignUp();
            await Navigation.PushAsync(Obj);
            Content.IsEnabled = true;
        }
    }
}
