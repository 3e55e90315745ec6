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
        public static string message;
        clsGlobalData Gdata = new clsGlobalData();
        public Login()
        {
            InitializeComponent();
         
            NavigationPage.SetHasBackButton(this, true);
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
            this.Title = "Detail";
        }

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

        object FindResource(string key)
        {
            if (this.Resources != null && this.Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            return Application.Current.Resources[key];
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
            string t = $"Need help- login related issue.Version:{AppInfo.VersionString}";
            CrossShare.Current.OpenBrowser("http://wa.me/910000000000?text=" + t, new ShareBrowserOptions
            {
                UseSafariReaderMode = false,
                UseSafariWebViewController = true
            });
           
         
        }
        void btnFBPage_Click(object sender, EventArgs e)
        {
            string t = $"Need help- login related issue.Version:{AppInfo.VersionString}";
            CrossShare.Current.OpenBrowser("http://m.me/000000000000000?text=" + t, new ShareBrowserOptions
            {
                UseSafariReaderMode = false,
                UseSafariWebViewController = true
            });
     
        }
        public async void btnLogInClick(object sender, EventArgs e)
        {
            try
            {

                LogIn();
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
                HigherQNA.ShowToolbar = false;
                await Navigation.PushAsync(new CashFreePageView(Gdata.CustomerData), true);
            }
            catch
            {
                
            }
        }

        async void btnFPClick(System.Object sender, System.EventArgs e)
        {
            

            if (string.IsNullOrEmpty(txtUserName.Text))
            {
                msg("Please enter your Mobile/Email");
                txtUserName.Focus();
                return;
            }
            if (CrossFingerprint.IsAvailable)
            {
                string strData = Preferences.Get("CustomerData", "");
                AuthenticationRequestConfiguration conf = new AuthenticationRequestConfiguration("Authentication", "Authentication");

                var result = await CrossFingerprint.Current.AuthenticateAsync(conf);

                if(result.Authenticated && result.Status.Equals(FingerprintAuthenticationResultStatus.Succeeded))
                {
                    if(!string.IsNullOrEmpty(strData))
                    {
                        
                        var list = JsonConvert.DeserializeObject<ObservableCollection<ClsData>>(strData);

                        if (list.Count > 0)
                        {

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

                    if (txtUserName.Text.Equals(usr) && txtPwd.Text.Equals(pass))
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

        public async void LogIn()
        {
            HigherQNA.ShowToolbar = false;
           string strCheckVersion = await CloudServices.APIGetCall(APIStrings.CheckVersion + APIStrings.StrVersion);

            if(!string.IsNullOrEmpty(strCheckVersion))
            {
                var jsCheckVersion = JsonConvert.DeserializeObject<Versions>(strCheckVersion);

                if (jsCheckVersion != null)
                {
                    if (jsCheckVersion.status == 1)
                    {

                        try
                        {
                            if (CrossConnectivity.Current.IsConnected)
                            {

                                lblLoading.IsVisible = true;
                                lblLoading.IsRunning = true;

                             


                                if (string.IsNullOrEmpty(txtUserName.Text))
                                {
                                    msg("Please enter your Email id or Mobile number");
                                    txtUserName.Focus();
                                    return;
                                }

                                if (string.IsNullOrEmpty(txtPwd.Text))
                                {
                                    msg("Please enter your Password");
                                    txtPwd.Focus();
                                    return;
                                }



                                Gdata.CustomerData.Add(new ClsData
                                {
                                    EmailId = txtUserName.Text,
                                    Password = txtPwd.Text
                                });

                                var postandget = await CloudServices.APICall(APIStrings.mLogInpPUSH + $"username={txtUserName.Text}&password={txtPwd.Text}&apptype={APIStrings.AppType}&token={APIStrings.AppCenterToken}", ApiMethod.GET);
                                      
                                if (!string.IsNullOrEmpty(postandget))
                                {
                                    
                                    if (!string.IsNullOrEmpty(APIStrings.AppCenterToken))
                                    {
                                        string PN = await CloudServices.APICall(APIStrings.PNRegister + $"username={this.txtUserName.Text}&password={this.txtPwd.Text}&devicetoken={APIStrings.AppCenterToken}&apptype={APIStrings.AppType}", ApiMethod.GET);
                                    }

                                    lblLoading.IsVisible = false;
                                    lblLoading.IsRunning = false;

                                    if (!string.IsNullOrEmpty(postandget))
                                    {
                                        var list = JsonConvert.DeserializeObject<Member>(postandget.ToString());
                                        this.Content.IsVisible = true;
                                        lblLoading.IsVisible = false;
                                        lblLoading.IsRunning = false;


                                        if (list.status == 1)
                                        {
                                           
                                            if (list.ddltype != 0 && list.ddl.Count > 1)
                                            {
                                                await Navigation.PushModalAsync(new ModeOfLogIn(Gdata.CustomerData));

                                            }
                                            else
                                            {
                                                if (list.body.Count > 0)
                                                {
                                                    if (list.body[0].apptype == 0 || list.body[0].apptype == 2)
                                                    {
                                                        Preferences.Set("CustomerData", JsonConvert.SerializeObject(Gdata.CustomerData));
                                                        Preferences.Set("SchemeNo", list.body[0].body);
                                                        Preferences.Set("Mobile", list.body[0].mobile);

                                                        Gdata.CustomerData.Add(new ClsData
                                                        {
                                                            EmailId = list.body[0].email,
                                                            Password = list.body[0].password,
                                                            Mobile = list.body[0].mobile,
                                                            Username = list.body[0].name,
                                                            SubScriberId = list.body[0].subsid,
                                                            Content = list.body[0].body
                                                        });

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

                                                if (chkRem.IsChecked)
                                                {
                                                    

                                                    if (CrossFingerprint.IsAvailable)
                                                    {

                                                        string strAut = await Task.Run(async () => await AddFingerAuth2());


                                                        var jRes2 = JsonConvert.DeserializeObject<AuthMessage>(strAut);


                                                        if (jRes2 != null)
                                                        {
                                                            if (jRes2.result.Authenticated && jRes2.result.Status.Equals(FingerprintAuthenticationResultStatus.Succeeded))
                                                            {
                                                                Preferences.Set("UserName", txtUserName.Text);
                                                                Preferences.Set("Password", txtPwd.Text);
                                                                Preferences.Set("CustomerData", JsonConvert.SerializeObject(Gdata.CustomerData));
                                                                chkRem.IsChecked = false;
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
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
                            msg(message);
                            lblLoading.IsVisible = false;
                            lblLoading.IsRunning = false;
                        }
                    }
                    else
                    {
                        UpdatePrompt();
                    }


                }

            }
            else
            {
                msg("Unable to connect");
            }

         
        }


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

            message = strClsAuthMessage = JsonConvert.SerializeObject(result2);

            return strClsAuthMessage;
        }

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
                    if (clsAuth.result.ErrorMessage.Equals("ErrorCode.NoMatch"))
                    {
                        clsAuth.message = "Kindly remember your login credentials.";
                    }
                    else if (clsAuth.result.ErrorMessage.Equals("Fingerprint api not available"))
                    {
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
