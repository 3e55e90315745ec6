/*
 * A login page for a savings app. It checks the app version with the server, validates the typed
 * credentials, sends them to the login API and, on success, opens either an account chooser or the
 * main tabbed menu. It can also save credentials in Xamarin.Essentials Preferences for a quick
 * login that runs behind a fingerprint prompt or an exact-match comparison. The Gdata.CustomerData
 * collection is shared state: LogIn appends to it, Preferences stores it as JSON, and btnFPClick
 * reads it back to fill in the password. Other buttons open help pages, chat links, the rate
 * chart, the location and a quick-pay page.
 */
namespace Savings
{
	using System;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;
    using Microsoft.AppCenter.Push;
    using Plugin.Permissions;
    using Plugin.Permissions.Abstractions;
    using Plugin.Connectivity;
    using Plugin.Fingerprint;
    using Xamarin.Essentials;
    using Plugin.Fingerprint.Abstractions;
    using System.Threading.Tasks;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Rg.Plugins.Popup.Services;
    using Savings.Services;
    using Newtonsoft.Json.Serialization;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Plugin.Share;
    using Plugin.Share.Abstractions;

    public partial class Login : ContentPage
    {
        public static Xamarin.Forms.Maps.Position Position;
        /// <summary>
        /// Set only by AddFingerAuth, to the serialized fingerprint result; the catch block in
        /// LogIn shows whatever it holds at that moment.
        /// </summary>
        public static string message;
        /// <summary>
        /// Holds the CustomerData collection shared by this page's methods. Entries are appended
        /// across login attempts on the same page instance, so index 0 keeps the first credentials
        /// typed.
        /// </summary>
        clsGlobalData Gdata = new clsGlobalData();
        /// <summary>
        /// Hides the navigation bar, so the page draws its own controls edge to edge.
        /// </summary>
        public Login()
        {
            InitializeComponent();
         
            NavigationPage.SetHasBackButton(this, true);
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
            this.Title = "Detail";
        }

        
        public async void ContentPage_AppearingAsync(object sender, EventArgs e)
        {
        }

        void BtnForget_Clicked(System.Object sender, System.EventArgs e)
        {
            Navigation.PushAsync(new FogottenPassword());
        }

        void BtnNewuser_Clicked(System.Object sender, System.EventArgs e)
        {
            Navigation.PushAsync(new NewUser());
        }
      
        void btnInstructionsClick(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri("http://app.depotplan.example/Instructions.aspx"));
        }
        void RateChart_Clicked(System.Object sender, System.EventArgs e)
        {
            Navigation.PushAsync(new RateChart());
        }
        void Location_Clicked(System.Object sender, System.EventArgs e)
        {
            Device.OpenUri(new Uri("https://maps.depotplan.example/office"));
        }
        void btnWhatsapp_Clicked(Object sender, EventArgs e)
        {
            // The app version comes from AppInfo, so the support message identifies the installed
            // build.
            string t = $"Need help- login related issue.Version:{AppInfo.VersionString}";
            // Opens the chat link with the prefilled text. On iOS it opens in an in-app Safari
            // view controller with reader mode off.
            CrossShare.Current.OpenBrowser("http://wa.me/910000000000?text=" + t, new ShareBrowserOptions
            {
                UseSafariReaderMode = false,
                UseSafariWebViewController = true
            });
           
         
        }
        void btnFBPage_Click(object sender, EventArgs e)
        {
            string t = $"Need help- login related issue.Version:{AppInfo.VersionString}";
            // Same prefilled help text as the chat button, sent to a different messaging link.
            CrossShare.Current.OpenBrowser("http://m.me/000000000000000?text=" + t, new ShareBrowserOptions
            {
                UseSafariReaderMode = false,
                UseSafariWebViewController = true
            });
     
        }
        /// <summary>
        /// Because this is an async void handler, any exception from LogIn is caught here. The page
        /// then pushes MasterPageSafeArea modally instead of showing an error.
        /// </summary>
        public async void btnLogInClick(object sender, EventArgs e)
        {
            try
            {

                await LogIn();
            }
            catch (Exception ex)
            {

                await Navigation.PushModalAsync(new MasterPageSafeArea());
            }
        }
        public async void QuickPay_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Cleared before navigating, as LogIn also does at its start.
                HigherQNA.ShowToolbar = false;
                // Passes whatever CustomerData LogIn has appended so far, which may be empty if no
                // login has run.
                await Navigation.PushAsync(new CashFreePageView(Gdata.CustomerData), true);
            }
            catch
            {
                
            }
        }

        /// <summary>
        /// Quick login. When fingerprint is available, a successful scan copies the first stored
        /// password into txtPwd and starts LogIn. Otherwise the typed username and password must
        /// exactly match the saved "UserName" and "Password" preferences. Either way, the server
        /// still receives the typed username.
        /// </summary>
        async void btnFPClick(System.Object sender, System.EventArgs e)
        {
            

            // Both paths need the username: the fingerprint path sends it to the server, and the
            // fallback compares it with the saved one.
            if (string.IsNullOrEmpty(txtUserName.Text))
            {
                msg("Please enter your Mobile/Email");
                txtUserName.Focus();
                return;
            }
            if (CrossFingerprint.IsAvailable)
            {
                // The default is an empty string when nothing has been saved, which leads to the
                // "Login with password" message after a successful scan.
                string strData = Preferences.Get("CustomerData", "");
                AuthenticationRequestConfiguration conf = new AuthenticationRequestConfiguration("Authentication", "Authentication");

                var result = await CrossFingerprint.Current.AuthenticateAsync(conf);

                // Both flags must agree; a scan that is cancelled or fails does not reach the
                // stored data.
                if(result.Authenticated && result.Status.Equals(FingerprintAuthenticationResultStatus.Succeeded))
                {
                    if(!string.IsNullOrEmpty(strData))
                    {
                        
                        // The stored JSON is the CustomerData list as serialized by LogIn. It is
                        // written before the server profile is appended, so element 0 holds typed
                        // credentials, with EmailId and Password.
                        var list = JsonConvert.DeserializeObject<ObservableCollection<ClsData>>(strData);

                        if (list.Count > 0)
                        {
                            txtPwd.Text = list[0].Password;
                            // Runs LogIn with the password just placed in txtPwd. The handler does
                            // not await it, so it returns while the login continues.
                            LogIn();
                        }
                        else
                        {
                            msg("Please Login with login credentials.");
                        }
                    }
                    else
                    {
                        msg("Please Login with password.Thanks !!!");
                    }
                }
                else
                {
                    msg("Please Login with password.Thanks !!");
                }
               
            }
            else
            {
                string usr = Preferences.Get("UserName", "");
                string pass = Preferences.Get("Password", "");

                if(!string.IsNullOrEmpty(usr) && !string.IsNullOrEmpty(pass))
                {

                    if (txtUserName.Text.Equals(usr) && pass.Equals(txtPwd.Text))
                    {

                        LogIn();

                    }
                    else
                    {
                        msg("Please Login with password.Thanks !!!");
                    }
                }
                else
                {
                    msg("Please Login with password.Thanks !!");
                }
            }

        }

        /// <summary>
        /// Steps run in this order: version check, connectivity check, field validation, append the
        /// typed credentials, login request, optional push registration, then a branch on the
        /// parsed Member response. Each early exit hides the loading indicator and shows a message.
        /// </summary>
        public async Task LogIn()
        {
            HigherQNA.ShowToolbar = false;
           // The version endpoint is built by joining the CheckVersion path and the app's version
           // string.
           string strCheckVersion = await CloudServices.APIGetCall(APIStrings.CheckVersion + APIStrings.StrVersion);

            // An empty response shows "Unable to connect". If it deserializes to null, nothing
            // further happens and no message appears.
            if(!string.IsNullOrEmpty(strCheckVersion))
            {
                var jsCheckVersion = JsonConvert.DeserializeObject<Versions>(strCheckVersion);

                if (jsCheckVersion != null)
                {
                    // Status 1 lets the login go ahead; any other value shows the update prompt
                    // instead.
                    if (jsCheckVersion.status == 1)
                    {

                        // Covers the network calls and JSON parsing. On an exception the catch
                        // shows the static message field and hides the indicator.
                        try
                        {
                            if (CrossConnectivity.Current.IsConnected)
                            {

                                // The indicator is turned on before validation, so each validation
                                // exit below must turn it off again.
                                lblLoading.IsVisible = true;
                                lblLoading.IsRunning = true;

                             


                                if (string.IsNullOrEmpty(txtUserName.Text))
                                {
                                    lblLoading.IsVisible = false;
                                    lblLoading.IsRunning = false;
                                    msg("Please enter your Email id or Mobile number");
                                    txtUserName.Focus();
                                    return;
                                }

                                if (string.IsNullOrEmpty(txtPwd.Text))
                                {
                                    lblLoading.IsVisible = false;
                                    lblLoading.IsRunning = false;
                                    msg("Please enter your Password");
                                    txtPwd.Focus();
                                    return;
                                }



                                // The typed credentials are appended before the request is sent,
                                // so they stay in CustomerData even if the login later fails.
                                Gdata.CustomerData.Add(new ClsData
                                {
                                    EmailId = txtUserName.Text,
                                    Password = txtPwd.Text
                                });

                                var postandget = await CloudServices.APICall(APIStrings.mLogInpPUSH + $"username={Uri.EscapeDataString(txtUserName.Text)}&password={Uri.EscapeDataString(txtPwd.Text)}&apptype={APIStrings.AppType}&token={APIStrings.AppCenterToken}", ApiMethod.GET);
                                      
                                if (!string.IsNullOrEmpty(postandget))
                                {
                                    
                                    // Push registration is attempted only when an App Center token
                                    // exists. Its response is not read, and the login continues
                                    // whatever it returns.
                                    if (!string.IsNullOrEmpty(APIStrings.AppCenterToken))
                                    {
                                        string PN = await CloudServices.APICall(APIStrings.PNRegister + $"username={Uri.EscapeDataString(this.txtUserName.Text)}&password={Uri.EscapeDataString(this.txtPwd.Text)}&devicetoken={APIStrings.AppCenterToken}&apptype={APIStrings.AppType}", ApiMethod.GET);
                                    }

                                    lblLoading.IsVisible = false;
                                    lblLoading.IsRunning = false;

                                    if (!string.IsNullOrEmpty(postandget))
                                    {
                                        var list = JsonConvert.DeserializeObject<Member>(postandget.ToString());
                                        this.Content.IsVisible = true;
                                        lblLoading.IsVisible = false;
                                        lblLoading.IsRunning = false;


                                        // Any status other than 1 shows the server's own message
                                        // text.
                                        if (list.status == 1)
                                        {
                                           
                                            // Several accounts with a nonzero ddltype send the
                                            // user to ModeOfLogIn to choose one. For example,
                                            // ddltype 1 with 2 entries opens the chooser, while
                                            // ddltype 1 with 1 entry falls through to the body or
                                            // ddl[0] handling.
                                            if (list.ddltype != 0 && list.ddl.Count > 1)
                                            {
                                                await Navigation.PushModalAsync(new ModeOfLogIn(Gdata.CustomerData));

                                            }
                                            else
                                            {
                                                // Body entries take priority. In the ddl branch the
                                                // email, password and mobile come from the top level
                                                // of the response, and the name, subscriber id and
                                                // scheme come from ddl[0].
                                                if (list.body.Count > 0)
                                                {
                                                    // Only apptype 0 or 2 navigates. Any other value
                                                    // shows no message and stays on this page, though
                                                    // the remember-me step below still runs.
                                                    if (list.body[0].apptype == 0 || list.body[0].apptype == 2)
                                                    {
                                                        // Serialized before the profile entry is added, so
                                                        // the saved JSON holds only the typed-credential
                                                        // entries that btnFPClick reads.
                                                        Preferences.Set("CustomerData", JsonConvert.SerializeObject(Gdata.CustomerData));
                                                        // The body field of the first entry is kept as the
                                                        // scheme number for later pages.
                                                        Preferences.Set("SchemeNo", list.body[0].body);
                                                        Preferences.Set("Mobile", list.body[0].mobile);

                                                        // The server profile is appended after the typed
                                                        // credentials, so pages that receive CustomerData
                                                        // see both entries.
                                                        Gdata.CustomerData.Add(new ClsData
                                                        {
                                                            EmailId = list.body[0].email,
                                                            Password = list.body[0].password,
                                                            Mobile = list.body[0].mobile,
                                                            Username = list.body[0].name,
                                                            SubScriberId = list.body[0].subsid,
                                                            Content = list.body[0].body
                                                        });

                                                        // PushModalAsync returns once the page is shown, so
                                                        // the remember-me step runs right after navigation.
                                                        await Navigation.PushModalAsync(new TabbedPageMenu());
                                                    }

                                                }
                                                else
                                                {
                                                    if (list.ddl.Count > 0)
                                                    {
                                                        if (list.ddl[0].apptype == 0 || list.ddl[0].apptype == 2)
                                                        {
                                                            Preferences.Set("CustomerData", JsonConvert.SerializeObject(Gdata.CustomerData));
                                                            Preferences.Set("SchemeNo", list.ddl[0].body);
                                                            Preferences.Set("Mobile", list.mobile);

                                                            Gdata.CustomerData.Add(new ClsData
                                                            {
                                                                EmailId = list.email,
                                                                Password = list.password,
                                                                Mobile = list.mobile,
                                                                Username = list.ddl[0].name,
                                                                SubScriberId = list.ddl[0].subsid,
                                                                Content = list.ddl[0].body
                                                            });

                                                            await Navigation.PushModalAsync(new TabbedPageMenu());

                                                        }

                                                    }
                                                }

                                                // Remember-me saves the credentials that the
                                                // quick-login button relies on.
                                                if (chkRem.IsChecked)
                                                {
                                                    

                                                    if (CrossFingerprint.IsAvailable)
                                                    {

                                                        // A second fingerprint prompt. The credentials are
                                                        // saved only if this scan succeeds; its AuthMessage
                                                        // result travels as JSON and is parsed back here.
                                                        string strAut = await AddFingerAuth2();


                                                        var jRes2 = JsonConvert.DeserializeObject<AuthMessage>(strAut);


                                                        if (jRes2 != null)
                                                        {
                                                            if (jRes2.result.Authenticated && jRes2.result.Status.Equals(FingerprintAuthenticationResultStatus.Succeeded))
                                                            {
                                                                Preferences.Set("UserName", txtUserName.Text);
                                                                Preferences.Set("Password", txtPwd.Text);
                                                                Preferences.Set("CustomerData", JsonConvert.SerializeObject(Gdata.CustomerData));
                                                                // Cleared after saving so the next login does not
                                                                // prompt or save again.
                                                                chkRem.IsChecked = false;
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Without fingerprint hardware, the credentials are
                                                        // saved directly; these feed the exact-match path in
                                                        // btnFPClick.
                                                        Preferences.Set("UserName", txtUserName.Text);
                                                        Preferences.Set("Password", txtPwd.Text);
                                                        Preferences.Set("CustomerData", JsonConvert.SerializeObject(Gdata.CustomerData));
                                                        chkRem.IsChecked = false;
                                                    }
                                                }

                                            }
                                        }
                                        else
                                        {
                                            msg(list.message);

                                        }
                                    }
                                    else
                                    {
                                        msg("Unable to connect");
                                    }
                                }
                                else
                                {
                                    msg("Unable to connect");
                                }

                            }
                            else
                            {

                                msg("Please connect to internet!!!");
                            }
                        }
                        catch (Exception ex)
                        {
                            // Shows the static message field, which only AddFingerAuth sets in
                            // this class.
                            msg(message);
                            lblLoading.IsVisible = false;
                            lblLoading.IsRunning = false;
                        }
                    }
                    else
                    {
                        // UpdatePrompt is async void and is not awaited, so LogIn returns while
                        // the alert is still open.
                        UpdatePrompt();
                    }


                }

            }
            else
            {
                msg("Unable to connect");
            }

         
        }


        /// <summary>
        /// Choosing Update opens the store page for the current platform; Cancel does nothing.
        /// </summary>
        async void UpdatePrompt()
        {
            bool IsPrompt = await DisplayAlert("Update", APIStrings.UpdatePrompt, "Update", "Cancel");
            if (IsPrompt)
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    Device.OpenUri(new Uri("https://apps.apple.com/app/id0000000000"));
                }
                else
                {
                    Device.OpenUri(new Uri("https://play.google.com/store/apps/details?id=com.example.depotplan"));
                }
            }
        }

        /// <summary>
        /// Runs a fingerprint prompt and serializes the result into both the return value and the
        /// static message field. When the hardware is unavailable, it builds a result whose
        /// ErrorMessage is "NotFound!!!". It parses a non-null ErrorMessage as a JSON
        /// ClsAuthMessage, and a "ErrorCode.NoMatch" code with a saved "UserName" setting starts
        /// FingerprintService.StartAuthAsync.
        /// </summary>
        public async Task<string> AddFingerAuth()
        {
            string strClsAuthMessage = string.Empty;
            FingerprintAuthenticationResult result2 = null;
            if (CrossFingerprint.IsAvailable)
            {

                AuthenticationRequestConfiguration conf = new AuthenticationRequestConfiguration("Login Authentication", "Login Authentication");

                result2 = await CrossFingerprint.Current.AuthenticateAsync(conf);

                if (result2 != null && result2.ErrorMessage != null)
                {
                    var resultStrClsAuthMessage = JsonConvert.DeserializeObject<ClsAuthMessage>(result2.ErrorMessage);
                    if (resultStrClsAuthMessage != null)
                    {
                        if (resultStrClsAuthMessage.Code.Equals("ErrorCode.NoMatch"))
                        {
                            // The second attempt starts only when a username has been saved.
                            if (CrossSettings.Current.Contains("UserName"))
                            {
                                await FingerprintService.StartAuthAsync();
                            }
                        }
                    }
                }

            }
            else
            {
                result2 = new FingerprintAuthenticationResult
                {
                    ErrorMessage = "NotFound!!!"
                };
            }

            // The result itself is serialized, not strClsAuthMessage, which has no other
            // assignment before this line.
            message = strClsAuthMessage = JsonConvert.SerializeObject(result2);

            return strClsAuthMessage;
        }

        /// <summary>
        /// Wraps the fingerprint result and a user-facing message in an AuthMessage and returns it
        /// as JSON for LogIn to parse. When fingerprint is unavailable, result stays unset and only
        /// the message is filled.
        /// </summary>
        public async Task<string> AddFingerAuth2()
        {
            string strClsAuthMessage2 = string.Empty;
            AuthMessage clsAuth = new AuthMessage();

            if (CrossFingerprint.IsAvailable)
            {

                AuthenticationRequestConfiguration conf = new AuthenticationRequestConfiguration("Login Authentication", "Login Authentication");

                clsAuth.result = await CrossFingerprint.Current.AuthenticateAsync(conf);

                if (clsAuth.result != null && clsAuth.result.ErrorMessage != null)
                {
                    // Compares the raw ErrorMessage text, whereas AddFingerAuth parses that text
                    // as JSON first.
                    if (clsAuth.result.ErrorMessage.Equals("ErrorCode.NoMatch"))
                    {
                        clsAuth.message = "Kindly remember your login credentials.";
                    }
                    else if (clsAuth.result.ErrorMessage.Equals("Fingerprint api not available"))
                    {
                        // Other error texts leave message unset; only these two known values get a
                        // user-facing message.
                        clsAuth.message = "Fingerprint API is not available/supported";
                    }
                }

            }
            else
            {
                clsAuth.message = "Fingerprint API is not available/supported";
            }

            strClsAuthMessage2 = JsonConvert.SerializeObject(clsAuth);

            return strClsAuthMessage2;
        }

    }
}
