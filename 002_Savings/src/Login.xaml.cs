/*
 * Builds a sign-in page in code and runs two login paths against a REST service: a fingerprint
 * path started from the constructor and from the fingerprint button, and a credential path from
 * the Sign In button. Every request goes through the shared G_Obj client, and results are written
 * into static App fields such as Mobile, UUID, Pwd, TOKEN, cmpProfile and rate. A successful login
 * replaces the application's main page with a navigation page around Master, or opens a
 * mobile-number popup first when the account has no mobile. The Appearing handler fills the
 * username and stops the loading indicator the constructor started. Most handlers set
 * Content.IsEnabled to false before awaiting and back to true afterwards.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Plugin.Connectivity;
using Plugin.Fingerprint.Abstractions;
using Plugin.Fingerprint;
using Xamarin.Essentials ;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using System.Net.Http;
using Savings.Models;
using Android.Content;
using System.Resources;
using System.Reflection;
using Android.Content.PM;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Savings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Login : ContentPage
    {
        /// <summary>
        /// Holds the HTTP client, base URL and last response used by every request on this page;
        /// each request assigns G_Obj.response and reads it straight after, so a response is only
        /// meaningful until the next request from any method here.
        /// </summary>
        readonly Savings.Models.Methods G_Obj = new Savings.Models.Methods();
        String AppVer = "";
        /// <summary>
        /// Maintenance message fetched in the Appearing handler when App.LOCKWEBSITE is "Y" and
        /// shown by btnLogInClick; it stays empty if that request fails.
        /// </summary>
        String Alert = "";

        /// <summary>
        /// InitializeComponent must run first because the lines below read txtUserName, txtPwd,
        /// imgLogin and lblLoading, which it creates.
        /// </summary>
        public Login()
        {
            InitializeComponent();
            // Swapping the main page does not stop construction, so the rest of the constructor
            // still runs on this page.
            if (App.LOCKWEBSITE == "Y")
            {
                Application.Current.MainPage = new NavigationPage(new MaintenancePage());
            }
            // InitializeComponent sets no Text on either entry, so on a new page both are empty
            // and the fingerprint flow starts; being async void, it is not awaited by the
            // constructor.
            if (string.IsNullOrEmpty(txtUserName.Text) && string.IsNullOrEmpty(txtPwd.Text))
            {
                FingerPrintAsync();
            }
           
            // Overrides the fixed height of 150 with 21 percent of the screen height, e.g. a
            // ScreenHeight of 800 gives 800 * 21 / 100 = 168.
            imgLogin.HeightRequest = (App.ScreenHeight * 21) / 100;
            lblLoading.IsRunning = true ;
        }

        Image imgLogin;
        StackLayout pnl;
        Entry txtUserName;
        Entry txtPwd;
        CheckBox chkRem;
        Button btnLogIn;
        Button btnForgetPassword;
        Button btnNewuser;
        Button btnFP;
        ActivityIndicator lblLoading;

        /// <summary>
        /// Builds the visual tree by hand: a background image, the logo, a form with the two
        /// entries, the remember checkbox and the four buttons, then a bottom row of tappable icon
        /// labels. Every colour and style key goes through FindResource, so each key must exist in
        /// page or application resources. The hidden QuickPay label shares column 0 with the rate
        /// chart label. This method also subscribes the Appearing, button and tap handlers, so each
        /// handler runs only because of the wiring here.
        /// </summary>
        private void InitializeComponent()
        {
            NavigationPage.SetHasBackButton(this, true);
            NavigationPage.SetHasNavigationBar(this, false);
            this.Appearing += ContentPage_AppearingAsync;
            this.Title = "Detail";

            var root = new Grid
            {
                BackgroundColor = (Color)FindResource("BackColor")
            };
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var backPanel = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(backPanel, 0);
            Grid.SetRowSpan(backPanel, 3);
            backPanel.Children.Add(new Image
            {
                Source = "loginback.jpg",
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            });
            root.Children.Add(backPanel);

            imgLogin = new Image
            {
                Margin = new Thickness(10, 30, 10, 20),
                Source = "BELLEROIcon.png",
                WidthRequest = 200,
                HeightRequest = 150,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            root.Children.Add(imgLogin);

            var bodyPanel = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(bodyPanel, 2);

            var centerPanel = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            var formGrid = new Grid
            {
                Padding = new Thickness(0)
            };

            var formPanel = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(5),
                Margin = new OnIdiom<Thickness>
                {
                    Phone = new Thickness(20, 40, 20, 40),
                    Tablet = new Thickness(100, 10, 100, 100),
                    Desktop = new Thickness(100, 10, 100, 100)
                }
            };

            pnl = new StackLayout();

            var credentialGrid = new Grid();
            credentialGrid.RowDefinitions.Add(new RowDefinition { Height = 45 });
            credentialGrid.RowDefinitions.Add(new RowDefinition { Height = 45 });
            credentialGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 30 });
            credentialGrid.ColumnDefinitions.Add(new ColumnDefinition());
            credentialGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 30 });

            var userIcon = new Label
            {
                Text = "\uF007",
                TextColor = (Color)FindResource("IconColor"),
                FontSize = 20,
                Style = (Style)FindResource("Icon_lbl"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(userIcon, 0);
            Grid.SetColumn(userIcon, 0);
            credentialGrid.Children.Add(userIcon);

            txtUserName = new Entry
            {
                TextColor = (Color)FindResource("TxtColor6"),
                Opacity = 0.7,
                FontSize = 15,
                Style = (Style)FindResource("txtStyle"),
                Placeholder = " Mobile/Email",
                PlaceholderColor = (Color)FindResource("TxtColor6"),
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(txtUserName, 0);
            Grid.SetColumn(txtUserName, 1);
            Grid.SetColumnSpan(txtUserName, 2);
            credentialGrid.Children.Add(txtUserName);

            var passwordIcon = new Label
            {
                Text = "\uF13E",
                TextColor = (Color)FindResource("IconColor"),
                FontSize = 20,
                Style = (Style)FindResource("Icon_lbl"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(passwordIcon, 1);
            Grid.SetColumn(passwordIcon, 0);
            credentialGrid.Children.Add(passwordIcon);

            txtPwd = new Entry
            {
                TextColor = (Color)FindResource("TxtColor6"),
                Opacity = 0.7,
                FontSize = 15,
                Style = (Style)FindResource("txtStyle"),
                Placeholder = " Password",
                PlaceholderColor = (Color)FindResource("TxtColor6"),
                IsPassword = true,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetRow(txtPwd, 1);
            Grid.SetColumn(txtPwd, 1);
            Grid.SetColumnSpan(txtPwd, 2);
            txtPwd.Effects.Add(new Savings.Effects.ShowHidePassEffect());
            credentialGrid.Children.Add(txtPwd);

            pnl.Children.Add(credentialGrid);

            var actionPanel = new StackLayout();

            var actionGrid = new Grid();
            actionGrid.RowDefinitions.Add(new RowDefinition { Height = 40 });
            actionGrid.RowDefinitions.Add(new RowDefinition { Height = 35 });
            actionGrid.RowDefinitions.Add(new RowDefinition { Height = 36 });
            actionGrid.RowDefinitions.Add(new RowDefinition { Height = 50 });
            actionGrid.RowDefinitions.Add(new RowDefinition { Height = 50 });
            actionGrid.ColumnDefinitions.Add(new ColumnDefinition());
            actionGrid.ColumnDefinitions.Add(new ColumnDefinition());
            actionGrid.ColumnDefinitions.Add(new ColumnDefinition());

            var rememberPanel = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            Grid.SetRow(rememberPanel, 0);
            Grid.SetColumn(rememberPanel, 0);
            Grid.SetColumnSpan(rememberPanel, 3);

            chkRem = new CheckBox
            {
                HorizontalOptions = LayoutOptions.Center
            };
            rememberPanel.Children.Add(chkRem);
            rememberPanel.Children.Add(new Label
            {
                Text = "Remember me",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center,
                TextColor = (Color)FindResource("logocolor")
            });
            actionGrid.Children.Add(rememberPanel);

            btnLogIn = new Button
            {
                Text = "Sign In",
                FontSize = 13,
                Style = (Style)FindResource("btnStyleXXXLC"),
                CornerRadius = 25,
                BackgroundColor = (Color)FindResource("Color2"),
                WidthRequest = 120,
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.Center,
                TextColor = (Color)FindResource("TxtColor4")
            };
            Grid.SetRow(btnLogIn, 1);
            Grid.SetColumn(btnLogIn, 0);
            Grid.SetColumnSpan(btnLogIn, 3);
            btnLogIn.Clicked += btnLogInClick;
            actionGrid.Children.Add(btnLogIn);

            btnForgetPassword = new Button
            {
                Text = "Forgot Password?",
                FontSize = 13,
                Style = (Style)FindResource("btnStyleXXXLC"),
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Center,
                TextColor = (Color)FindResource("logocolor")
            };
            Grid.SetRow(btnForgetPassword, 2);
            Grid.SetColumn(btnForgetPassword, 0);
            Grid.SetColumnSpan(btnForgetPassword, 3);
            btnForgetPassword.Clicked += BtnForget_Clicked;
            actionGrid.Children.Add(btnForgetPassword);

            btnNewuser = new Button
            {
                VerticalOptions = LayoutOptions.Center,
                Text = "New user?",
                FontSize = 13,
                Style = (Style)FindResource("btnStyleXXXLC"),
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Center,
                TextColor = (Color)FindResource("logocolor")
            };
            Grid.SetRow(btnNewuser, 3);
            Grid.SetColumn(btnNewuser, 0);
            Grid.SetColumnSpan(btnNewuser, 3);
            btnNewuser.Clicked += BtnNewuser_Clicked;
            actionGrid.Children.Add(btnNewuser);

            btnFP = new Button
            {
                Text = "\uF577",
                FontSize = 30,
                TextColor = (Color)FindResource("IconColor"),
                FontFamily = "Font Awesome 5 Free-Solid-900.otf#Font Awesome 5 Free Solid",
                IsVisible = true,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.End
            };
            Grid.SetRow(btnFP, 4);
            Grid.SetColumn(btnFP, 1);
            btnFP.Clicked += btnFPClick;
            actionGrid.Children.Add(btnFP);

            actionPanel.Children.Add(actionGrid);

            lblLoading = new ActivityIndicator
            {
                Color = (Color)FindResource("Color2"),
                IsVisible = true,
                IsRunning = true,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            actionPanel.Children.Add(lblLoading);

            pnl.Children.Add(actionPanel);
            formPanel.Children.Add(pnl);
            formGrid.Children.Add(formPanel);
            centerPanel.Children.Add(formGrid);
            bodyPanel.Children.Add(centerPanel);

            var linkGrid = new Grid
            {
                Margin = new Thickness(0, 0, 0, 15)
            };
            linkGrid.RowDefinitions.Add(new RowDefinition());
            linkGrid.ColumnDefinitions.Add(new ColumnDefinition());
            linkGrid.ColumnDefinitions.Add(new ColumnDefinition());
            linkGrid.ColumnDefinitions.Add(new ColumnDefinition());

            var quickPayLabel = new Label
            {
                IsVisible = false,
                Text = "\uF42C",
                TextColor = (Color)FindResource("logocolor"),
                FontSize = 25,
                Style = (Style)FindResource("Dssh_lbl2"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(quickPayLabel, 0);
            Grid.SetColumn(quickPayLabel, 0);
            var quickPayTap = new TapGestureRecognizer();
            quickPayTap.SetValue(XamEffects.TouchEffect.ColorProperty, Color.Black);
            quickPayTap.Tapped += QuickPay_Clicked;
            quickPayLabel.GestureRecognizers.Add(quickPayTap);
            linkGrid.Children.Add(quickPayLabel);

            var rateChartLabel = new Label
            {
                Text = "\uF201",
                TextColor = (Color)FindResource("IconColor"),
                FontSize = 25,
                Style = (Style)FindResource("Icon_lbl"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(rateChartLabel, 0);
            Grid.SetColumn(rateChartLabel, 0);
            var rateChartTap = new TapGestureRecognizer();
            rateChartTap.Tapped += RateChart_Clicked;
            rateChartLabel.GestureRecognizers.Add(rateChartTap);
            linkGrid.Children.Add(rateChartLabel);

            var locationLabel = new Label
            {
                Text = "\uF3C5",
                TextColor = (Color)FindResource("IconColor"),
                FontSize = 25,
                Style = (Style)FindResource("Icon_lbl"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(locationLabel, 0);
            Grid.SetColumn(locationLabel, 1);
            var locationTap = new TapGestureRecognizer();
            locationTap.Tapped += Location_Clicked;
            locationLabel.GestureRecognizers.Add(locationTap);
            linkGrid.Children.Add(locationLabel);

            var moreLabel = new Label
            {
                Text = "\uF141",
                TextColor = (Color)FindResource("IconColor"),
                FontSize = 25,
                Style = (Style)FindResource("Icon_lbl"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(moreLabel, 0);
            Grid.SetColumn(moreLabel, 2);
            var moreTap = new TapGestureRecognizer();
            moreTap.Tapped += More_Clicked;
            moreLabel.GestureRecognizers.Add(moreTap);
            linkGrid.Children.Add(moreLabel);

            bodyPanel.Children.Add(linkGrid);
            root.Children.Add(bodyPanel);

            this.Content = root;
        }

        /// <summary>
        /// Looks in the page's own resources first and falls back to the application dictionary,
        /// whose indexer throws KeyNotFoundException when the key is in neither.
        /// </summary>
        object FindResource(string key)
        {
            if (this.Resources != null && this.Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Fingerprint login: loads company data, maps this device's Android ID to a mobile number
        /// on the server, and, if one is found and the sensor authenticates, opens Master without
        /// asking for a password. The empty catch means any failure leaves the page as it is
        /// without a message.
        /// </summary>
        private async void FingerPrintAsync()
        {
            try
            {
                if (!CrossConnectivity.Current.IsConnected)
                {
                     await DisplayAlert(App.RootName, "Unstable Internet connection", "OK");
                    return;
                }
                // GetDet is async void and not awaited, so the company and rate requests run
                // alongside the steps below.
                GetDet();
                // When no usable sensor is reported, the else branch hides the fingerprint button.
                if (await CrossFingerprint.Current.GetAvailabilityAsync() == FingerprintAvailability.Available)
                {
                    Context context = Android.App.Application.Context;
                    string androidId = Android.Provider.Settings.Secure.GetString(context.ContentResolver, Android.Provider.Settings.Secure.AndroidId);
                    string UUID = System.Convert.ToString(androidId);
                    // The Android ID is sent as the UUID; the server replies with the mobile
                    // number registered to that device.
                    G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + "UserMaster/GetMobileUUID?UUID=" + UUID);
                    if (G_Obj.response.IsSuccessStatusCode)
                    {
                        string response = G_Obj.response.Content.ReadAsStringAsync().Result;
                        response = System.Convert.ToString(response);
                        // The reply is a JSON string, so replacing quotes with spaces and trimming
                        // turns "\"9876\"" into 9876.
                        App.Mobile = response.Replace('"', ' ').Trim();
                    }
                    if (!string.IsNullOrEmpty(App.Mobile))
                    {
                        G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + "UserMaster/GetUUID?Mobile=" + App.Mobile);
                        if (G_Obj.response.IsSuccessStatusCode)
                        {
                            string response = G_Obj.response.Content.ReadAsStringAsync().Result;
                            response = System.Convert.ToString(response);
                            App.UUID = response.Replace('"', ' ').Trim();
                        }
                    }
                    else
                    {
                        // With no mobile linked to this device, the stored UUID is cleared instead
                        // of being requested.
                        App.UUID = "";
                    }
                    androidId = Android.Provider.Settings.Secure.GetString(context.ContentResolver, Android.Provider.Settings.Secure.AndroidId);
                    UUID = System.Convert.ToString(androidId);

                    // A device not linked to any account shows the form and returns before the
                    // sensor is ever prompted.
                    if (string.IsNullOrEmpty(App.Mobile))
                    {
                        Content.IsVisible = true;
                        return;
                    }
                    if ((await CrossFingerprint.Current.AuthenticateAsync("Welcome " + Environment.NewLine + Environment.NewLine + "Touch the Sensor!")).Authenticated)
                    {
                        // App.Mobile already holds the number from the server, so Master opens for
                        // that account.
                        Savings.Master.Master M = new Savings.Master.Master();
                        Application.Current.MainPage = new NavigationPage(M);
                        
                    }
                    else
                    {
                        // A failed or cancelled scan re-shows and re-enables the button so the
                        // user can try again or type credentials.
                        btnFP.IsVisible = true;
                        Content.IsVisible = true;
                        btnFP.IsEnabled = true;
                    }
                }
                else
                {
                    btnFP.IsVisible = false;
                }
            }
            catch
            {

            }

        }
        /// <summary>
        /// Checks connectivity, then starts GetCompany; because GetCompany is async void, this
        /// catch only sees exceptions thrown before its first await, and later failures are
        /// reported inside GetCompany.
        /// </summary>
        private async void GetDet()
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                await DisplayAlert(App.RootName, "Unstable Internet connection", "OK");
                return;
            }
            try
            {
                GetCompany();
            }
            catch(Exception ex)
            {
                await DisplayAlert("Error", "Something Went Wrong." + Environment.NewLine + " Please Try Again Later", "Ok");
            }

         }

        /// <summary>
        /// Fetches the rate object into App.rate; on a non-success status or an exception App.rate
        /// keeps whatever value it had.
        /// </summary>
        private async void GetRate()
        {
            App.Rate Rate = new App.Rate();
            try
            {
                
                G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + "GetRate/GetRate");
                if (G_Obj.response.IsSuccessStatusCode)
                {
                    var response = G_Obj.response.Content.ReadAsStringAsync().Result;
                    
                    App.rate = JsonConvert.DeserializeObject<App.Rate>(Convert.ToString(response));
                }
            }
            catch (Exception ex)
            {
                 
            }
        }


        /// <summary>
        /// Loads the company profile into App.cmpProfile and only then calls GetRate, so rates are
        /// requested only after a successful company response.
        /// </summary>
        private async void GetCompany()
        {
            try
            {
                G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + "Company/GetCompany");
                if (G_Obj.response.IsSuccessStatusCode)
                {
                    var response = G_Obj.response.Content.ReadAsStringAsync().Result;

                    App.cmpProfile = JsonConvert.DeserializeObject<App.CmpProfile>(Convert.ToString(response));
                    GetRate();


                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", "Something Went Wrong." + Environment.NewLine + " Please Try Again Later", "Ok");
            }
        }

        /// <summary>
        /// Returns false only when the installed build number is below the first dot-separated part
        /// of the server's version; it returns true otherwise, including on any exception. When the
        /// installed build is higher it reports that build back to the server.
        /// </summary>
        private async Task<bool> VersionCheckAsync()
        {
            try 
            {
                Context context = Android.App.Application.Context;
                var CurVer = context.PackageManager.GetPackageInfo(context.PackageName, PackageInfoFlags.MetaData).VersionName;
                // The Android version code, not the version name, is the number compared with the
                // server value.
                int BuildNumber = System.Convert.ToInt32(context.PackageManager.GetPackageInfo(context.PackageName, PackageInfoFlags.MetaData).VersionCode.ToString ());
                AssemblyName an = Assembly.GetExecutingAssembly().GetName();
                String Ver = an.VersionCompatibility.ToString();
                string OldVer = "";

                String responseString = "";
                G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + "Company/APPVERSION");
                if (G_Obj.response.IsSuccessStatusCode)
                {
                    responseString = Convert.ToString(G_Obj.response.Content.ReadAsStringAsync().Result);
                    responseString = responseString.Replace("/\"",""); 
                    responseString = responseString.Replace('"', ' ');
                    // The reply is a quoted JSON string; the quotes become spaces and Trim removes
                    // them, leaving e.g. 12.0.
                    OldVer = responseString.Trim();
                }

                MsgPopup _MsgPopup = new MsgPopup(App.RootName, "Update new version from Google Play store.", App.ImagePlayUrl);

                // Only the part before the first dot is compared: server "12.0" gives 12. If the
                // request failed, OldVer is empty, Convert.ToInt32 throws, and the catch returns
                // true.
                string[] CurVer_AR = OldVer.ToString().Split(new char[] { '.' });
                // Example: build 13 against 12 reports 13 to the server; build 12 against 12 skips
                // both branches and returns true.
                if (BuildNumber > Convert.ToInt32 (CurVer_AR[0].ToString()))
                {

                    G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + "Company/UPDATEAPPVERSION?appversion=" + BuildNumber.ToString ());
                    if (G_Obj.response.IsSuccessStatusCode)
                    {
                        responseString = Convert.ToString(G_Obj.response.Content.ReadAsStringAsync().Result);
                        responseString = responseString.Replace("/\"", "");
                        responseString = responseString.Replace('"', ' ');
                        OldVer = responseString.Trim();
                    }
                }
                 

                // CurVer_AR was split before the update above, so a build that just raised the
                // server value cannot also fall into this branch.
                if (BuildNumber < Convert.ToInt32 (CurVer_AR[0].ToString()))
                {
                    
                    // Example: build 11 against 12 shows the update popup and returns false, which
                    // makes btnLogInClick stop.
                    await PopupNavigation.Instance.PushAsync(_MsgPopup);
                    _MsgPopup.Disappearing += (sender, e) => { PopUpDisappear(this, null); };
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                return true;
            }
        }


        /// <summary>
        /// Pre-fills the username: App.Mobile first, then the remembered MobileNo preference, which
        /// wins when both exist. Then hides the indicator the constructor left running.
        /// </summary>
        private async void ContentPage_AppearingAsync(object sender, EventArgs e)
        {
            if (App.Mobile != "")
            {
                txtUserName.Text = App.Mobile;
            }
            bool storeevalueavailable = Preferences.ContainsKey("MobileNo");
            if (storeevalueavailable == true)
            {
                string storedevalue = Preferences.Get("MobileNo", "");
                txtUserName.Text = storedevalue.ToString();
            }


             
            // Only during maintenance is the alert text fetched; the body is a JSON string and is
            // deserialized to a plain string for btnLogInClick.
            if (App.LOCKWEBSITE == "Y")
            {
                string responseString = "";
                G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + "SoftControl/GetSoftControl?CTL=LOCKWEBSITE_ALERT");
                if (G_Obj.response.IsSuccessStatusCode)
                {
                    responseString = Convert.ToString(G_Obj.response.Content.ReadAsStringAsync().Result);
                    Alert = JsonConvert.DeserializeObject<string>(responseString);
                }

            }
            lblLoading.IsVisible = false;
            lblLoading.IsRunning = false;
        }

        private async void PopUpDisappear(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Runs when MobilePopupPage closes; it continues to Master only if App.MobileNoUpdated is
        /// true by then, and pushes it modally instead of replacing the main page.
        /// </summary>
        private async void PopUpDisappearingAsync(object sender, EventArgs e)
        {
            App.Pwd = txtPwd.Text.ToString();
            if (!App.MobileNoUpdated)
            {
                await DisplayAlert(App.RootName, "Update Mobile No.", "OK");
                return;
            }
            
            try
            {
                Savings.Master.Master M = new Savings.Master.Master();
                await Navigation.PushModalAsync(new NavigationPage(M));
            }
            catch (Exception ex)
            {
                await DisplayAlert(App.RootName, "Something Went Wrong." + Environment.NewLine + " Please Try Again Later", "OK");
                Content.IsEnabled = true;
            }

        }


        /// <summary>
        /// Credential login: validates input, gates on the version check, confirms the user exists,
        /// registers the device ID and token, logs in, resolves the account's mobile number,
        /// records the login, then opens Master or the mobile popup. The indicator and
        /// Content.IsEnabled are reset on each early return and again at the end.
        /// </summary>
        public async void btnLogInClick(object sender, EventArgs e)
        {
            lblLoading.IsVisible = true;
            lblLoading.IsRunning = true;
            txtUserName.Text = txtUserName.Text?.Trim();
            // Disabling Content blocks further taps while the awaits below run; every exit path
            // except maintenance sets it back to true.
            Content.IsEnabled = false;
            if (!CrossConnectivity.Current.IsConnected)
            {
                lblLoading.IsVisible = false;
                lblLoading.IsRunning = false;
                await DisplayAlert(App.RootName, "Unstable Internet connection", "OK");
                Content.IsEnabled = true;
                return;
            }
            // Maintenance mode shows the fetched alert and leaves the page disabled, so no login
            // can proceed.
            if (App.LOCKWEBSITE == "Y")
            {
                await DisplayAlert(App.RootName, Alert, "OK");
                Content.IsEnabled = false;
                return;
            }
            Content.IsEnabled = false;
            btnLogIn.Focus();
            if (string.IsNullOrEmpty(txtUserName.Text))
            {
                await DisplayAlert(App.RootName, "UserName Or PassWord " + Environment.NewLine + "Should Not Be Empty ", "OK");
                Content.IsEnabled = true;
                return;
            }

            if (string.IsNullOrEmpty(txtPwd.Text))
            {
                await DisplayAlert(App.RootName, "UserName Or PassWord " + Environment.NewLine + "Should Not Be Empty ", "OK");
                Content.IsEnabled = true;
                return;
            }
            App.Mobile = txtUserName.Text.ToString().TrimStart().TrimEnd().Trim();
            App.Pwd = txtPwd.Text.ToString();
            // A false result means the update popup is showing, so the flow stops here with the
            // form re-enabled.
            if (!await VersionCheckAsync())
            {
                lblLoading.IsRunning = false;
                lblLoading.IsVisible = false;
                Content.IsEnabled = true;
                return;
            }

            try
            {
                // Reset to true on each attempt; only the branch for an account without a mobile
                // sets it to false.
                App.MobileNoUpdated = true;
                // GetApi's result is compared with the raw body, so a JSON string "0" arrives with
                // its quotes as "\"0\"".
                if (G_Obj.GetApi("UserMaster/CheckUname?Uname=" + txtUserName.Text.ToString()) == "\"0\"")
                {
                    lblLoading.IsVisible = false;
                    lblLoading.IsRunning = false;
                    await DisplayAlert(App.RootName, "User Mobile No. Not Exist", "Ok");
                    Content.IsEnabled = true;
                    return;
                }
                else
                {

                   
                    String androidId = Android.Provider.Settings.Secure.GetString(Android.App.Application.Context.ContentResolver, Android.Provider.Settings.Secure.AndroidId);
                    String UUID = System.Convert.ToString(androidId);
                    // The device ID and the token from the IDeviceId service are sent together in
                    // a JSON body built by string concatenation, and App.TOKEN keeps the token.
                    String TOKEN = DependencyService.Get<IDeviceId>().GetDeviceId();
                    String URl = "UserMaster/UpdateUUID?UMOBILENO=" + App.Mobile;
                        String Send_Values = "";
                    Send_Values += "{";
                    Send_Values += "\"UUID\":\"" + UUID + "\"";
                    Send_Values += ",\"TOKEN\":\"" + TOKEN + "\"";
                    Send_Values += "}";
                    G_Obj.response = await G_Obj.client.PutAsync(G_Obj.URL + URl, new StringContent(Send_Values, Encoding.UTF8, "application/json"));
                    App.TOKEN = TOKEN;
                    // Remembered values go to Preferences; the Appearing handler reads MobileNo
                    // back on the next visit.
                    if ((chkRem.IsChecked))
                    {
                        if(!string.IsNullOrEmpty(txtUserName.Text) && !string.IsNullOrEmpty(txtPwd.Text))
                        {

                        Preferences.Set("MobileNo", App.Mobile.TrimStart().TrimEnd().Trim());
                        Preferences.Set("Password", App.Pwd.TrimStart().TrimEnd().Trim());
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                
            }
            // Starts as "0" so a failed or thrown login request falls through to the
            // incorrect-credentials branch.
            string Result = "0";
            try
            {
                G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + "UserMaster/Login?Uname=" + Uri.EscapeDataString(txtUserName.Text) + "&Pwd=" + Uri.EscapeDataString(txtPwd.Text));
                if (G_Obj.response.IsSuccessStatusCode)
                {
                    var response = G_Obj.response.Content.ReadAsStringAsync().Result;
                    Result = Convert.ToString(response);
                }
            }
            catch (Exception ex)
            {
                lblLoading.IsVisible = false;
                lblLoading.IsRunning = false;
                await DisplayAlert("Error", "Something Went Wrong." + Environment.NewLine + " Please Try Again Later", "OK");
            }
         
            // The server's success reply is the JSON string "1", quotes included.
            if (Result == "\"1\"")
            {
                // Fetches the account's mobile number. A success breaks out at once. After a
                // failure it waits one second and repeats only while App.Mobile still holds an
                // email, up to 3 attempts in all; a typed mobile number gets a single attempt.
                int tries = 0;
                do
                {
                    G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + "UserMaster/Mobileno?Uname=" + Uri.EscapeDataString(txtUserName.Text) + "&Pwd=" + Uri.EscapeDataString(txtPwd.Text));
                    if (G_Obj.response.IsSuccessStatusCode)
                    {
                        var response = G_Obj.response.Content.ReadAsStringAsync().Result;
                        Result = Convert.ToString(response);
                        App.Mobile =response.Replace('"', ' ').Trim();
                        break;
                    }
                    await Task.Delay(1000);
                } while (App.Mobile.Contains("@") && ++tries < 3);
                // If App.Mobile still contains "@", no number was obtained for an email login, so
                // the flow reports an error and stops.
                if (App.Mobile.Contains("@"))
                {
                    lblLoading.IsVisible = false;
                    lblLoading.IsRunning = false;
                    await DisplayAlert("Error", "Something Went Wrong." + Environment.NewLine + " Please Try Again Later", "OK");
                    Content.IsEnabled = true;
                    return;
                }
              
                
                // Records the login with the entered username and the local time as query values.
                G_Obj.response = await G_Obj.client.PostAsync( G_Obj.URL + "UserMaster/LoginEntry" + "?Mobile=" + txtUserName.Text + "&Datetime=" + DateTime.Now.ToString(), new StringContent("", Encoding.UTF8, "application/json"));
               
                // A mobile value of "0" means the account has no mobile number: the popup collects
                // one and its Disappearing handler decides whether to continue.
                if (App.Mobile.ToString() == "0")
                {
                    App.Email = txtUserName.Text.ToString();
                    App.MobileNoUpdated= false;
                    MobilePopupPage Obj = new MobilePopupPage();
                    await PopupNavigation.Instance.PushAsync(Obj);
                    Obj.Disappearing += (sender1, e1) => { PopUpDisappearingAsync(this, null); };

                }
                else
                {




                    lblLoading.BindingContext = "Loading";
                    try
                    {


                        Savings.Master.Master M = new Savings.Master.Master();
                        Application.Current.MainPage = new NavigationPage(M);
                    }
                    catch (Exception ex)
                    {
                        await DisplayAlert(App.RootName, "Something Went Wrong." + Environment.NewLine + " Please Try Again Later", "OK");
                        lblLoading.IsVisible = false;
                        lblLoading.IsRunning = false;
                        Content.IsEnabled = true;
                    }
                }
                // For a username typed as a mobile number, App.Mobile is set back to the typed
                // text instead of the server's reply; for an email it keeps the reply.
                if (!txtUserName.Text.Contains("@"))
                {
                    App.Mobile = txtUserName.Text.ToString().TrimStart().TrimEnd().Trim();
                }
                App.Pwd = txtPwd.Text.ToString();
            }
            else
            {
                await DisplayAlert(App.RootName, "UserName Or PassWord " + Environment.NewLine + "Incorrect ", "OK");
                lblLoading.IsVisible = false;
                lblLoading.IsRunning = false;
                Content.IsEnabled = true;
            }
            lblLoading.IsVisible = false;
            lblLoading.IsRunning = false;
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
            SignUp S = new SignUp();
            await Navigation.PushAsync(S);
            Content.IsEnabled = true;
        }

        /// <summary>
        /// Flips password masking on the password entry each time it runs.
        /// </summary>
        void ShowPass(object sender, EventArgs e)
        {
            txtPwd.IsPassword = !txtPwd.IsPassword;
        }

        private async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            Savings.Forms.NotificationPage notificationPage = new Forms.NotificationPage();
            await Navigation.PushAsync(notificationPage);
        }

        /// <summary>
        /// Like the other navigation handlers, it disables the page only while the push is awaited
        /// and re-enables it once the push completes.
        /// </summary>
        private async void BtnForget_Clicked(object sender, EventArgs e)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                await DisplayAlert(App.RootName, "Unstable Internet connection", "OK");
                return;
            }
            Content.IsEnabled = false;
            Forget A = new Forget();
            await Navigation.PushAsync(A);
            Content.IsEnabled = true;
        }

        private async void BtnNewuser_Clicked(object sender, EventArgs e)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                await DisplayAlert(App.RootName, "Unstable Internet Connection", "OK");
                return;
            }
            Content.IsEnabled = false;
            SignUp S = new SignUp();
            await Navigation.PushAsync(S);
            Content.IsEnabled = true;
        }

        private async void QuickPay_Clicked(object sender, EventArgs e)
        {
            await DisplayAlert("Lorbetro", "QuickPay Under construction", "Ok");
        }

        /// <summary>
        /// Opens the rate chart with the page disabled only for the duration of the push; unlike
        /// the sign-up and forgot-password handlers, it does not check connectivity first.
        /// </summary>
        private async void RateChart_Clicked(object sender, EventArgs e)
        {
            Content.IsEnabled = false;
            RateChart R = new RateChart();
            await Navigation.PushAsync(R);
            Content.IsEnabled = true;
        }

        private async void Location_Clicked(object sender, EventArgs e)
        {
            Content.IsEnabled = false;
            MapCustom map = new MapCustom();
            await Navigation.PushAsync(map);
            Content.IsEnabled = true;
        }

        private async void More_Clicked(object sender, EventArgs e)
        {
            Content.IsEnabled = false;
            More M = new More();
            await Navigation.PushAsync(M);
            Content.IsEnabled = true;
        }

        /// <summary>
        /// FingerPrintAsync is async void and returns at its first await, so the page is re-enabled
        /// right away, before the scan finishes.
        /// </summary>
        private void btnFPClick(object sender, EventArgs e)
        {
            Content.IsEnabled = false;
            FingerPrintAsync();
            Content.IsEnabled = true;
        }
    }
}
