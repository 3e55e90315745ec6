/*
 * Builds a ledger page in code that lists the live schemes for the signed-in mobile number and
 * opens a detail page for the one picked. The constructor builds the layout, sets the list's cell
 * template and starts a company-profile fetch without awaiting it. Each time the page appears, the
 * Appearing handler checks connectivity, downloads the scheme list through the shared Methods
 * object, sets DISPLAYWEIGHT on each row and shows or hides the empty-state panel. Picking a row
 * hands its fields to PaymentHistoryDet, and the toolbar item opens NotificationPage. Both fetches
 * store their reply in the same G_Obj.response field.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using static Savings.Models.Methods;

namespace Savings.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentHistory : ContentPage
	{
        public bool Isvisible { get; private set; }
        Models.Methods G_Obj = new Models.Methods();
        public PaymentHistory ()
		{
			InitializeComponent ();
            // This must follow InitializeComponent, which is where lstMain is created.
            lstMain.ItemTemplate = new DataTemplate(new HistoryCellTemplate().LoadDataTemplate);
            // Not awaited, so the page shows at once; any failure is caught inside GetCompany and
            // shown as an alert.
            GetCompany();
		}
        private StackLayout stkSchemes;
        private ListView lstMain;
        private ActivityIndicator lblLoading;

        /// <summary>
        /// Shape of one JSON row from Ledger/GetLiveSchemes; most counts and amounts arrive as
        /// strings.
        /// </summary>
        class LiveScheme
        {
            public string SCHEMEID { get; set; }
            public string SCHEMENAME { get; set; }
            public string GROUPCODE { get; set; }
            public string REGNO { get; set; }
            public string PNAME { get; set; }
            public string MOBILENO { get; set; }
            public string INSAMOUNT { get; set; }
            public string PAINDINS { get; set; }
            public string NOOFINS { get; set; }
            public string AMOUNT { get; set; }
            public string WEIGHT { get; set; }
            /// <summary>
            /// Exactly one of LOGO_AMOUNT and LOGO_WEIGHT is true: "Y" gives weight, while any
            /// other value, null included, gives amount.
            /// </summary>
            public bool LOGO_AMOUNT => WEIGHTLEDGER != "Y";
            public bool LOGO_WEIGHT => WEIGHTLEDGER == "Y";
            public string WEIGHTLEDGER { get; set; }
            public int MAXINSPERMONTH { get; set; }
            public int PAIDINSMONTH { get; set; }
            public bool DISPLAYWEIGHT { get; set; }
        }

        /// <summary>
        /// The loading indicator is added to the grid after the scroll view, so it sits on top of
        /// the list until a load ends.
        /// </summary>
        private void InitializeComponent()
        {
            Title = "Ledger";
            NavigationPage.SetHasBackButton(this, true);
            NavigationPage.SetHasNavigationBar(this, true);
            BackgroundColor = Color.FromHex("#F2F8FF");
            Appearing += ContentPage_Appearing;

            ToolbarItem toolbarItem = new ToolbarItem()
            {
                Icon = "notification.png",
                Priority = 1,
                Order = ToolbarItemOrder.Primary,
            };
            toolbarItem.Clicked += ToolbarItem_Clicked;
            ToolbarItems.Add(toolbarItem);

            Grid grdMain = new Grid()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Default,
            };

            ScrollView scrMain = new ScrollView()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            StackLayout stkContent = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            StackLayout stkHeader = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
            };

            StackLayout stkTitle = new StackLayout();

            Frame frmTitle = new Frame()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                BackgroundColor = (Color)Application.Current.Resources["Color2"],
                CornerRadius = 0,
                Padding = new Thickness(2),
            };

            Label lblTitle = new Label()
            {
                Text = "Payment History",
                FontSize = 15,
                TextColor = (Color)Application.Current.Resources["Color1"],
                Style = (Style)Application.Current.Resources["lblStyleSM"],
                HorizontalOptions = LayoutOptions.Center,
            };

            frmTitle.Content = lblTitle;
            stkTitle.Children.Add(frmTitle);
            stkHeader.Children.Add(stkTitle);
            stkContent.Children.Add(stkHeader);

            StackLayout stkBody = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(5, 0),
            };

            stkSchemes = new StackLayout()
            {
                StyleId = "stkSchemes",
                IsVisible = false,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(100),
            };

            Label lblIcon = new Label()
            {
                Text = "\uF119",
                FontSize = 20,
                Style = (Style)Application.Current.Resources["DashBoard_lbl"],
                TextColor = (Color)Application.Current.Resources["TxtColor1"],
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
            };

            Label lblEmpty = new Label()
            {
                Text = "No Active Schemes",
                TextColor = (Color)Application.Current.Resources["TxtColor1"],
                Style = (Style)Application.Current.Resources["lblStyleSM"],
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
            };

            stkSchemes.Children.Add(lblIcon);
            stkSchemes.Children.Add(lblEmpty);
            stkBody.Children.Add(stkSchemes);

            StackLayout stkList = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(5, 0),
                BackgroundColor = (Color)Application.Current.Resources["Color1"],
            };

            lstMain = new ListView()
            {
                StyleId = "lstMain",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
                BackgroundColor = (Color)Application.Current.Resources["Color3"],
            };
            lstMain.ItemSelected += lstMain_ItemSelected;

            stkList.Children.Add(lstMain);
            stkBody.Children.Add(stkList);
            stkContent.Children.Add(stkBody);
            scrMain.Content = stkContent;
            grdMain.Children.Add(scrMain);

            lblLoading = new ActivityIndicator()
            {
                StyleId = "lblLoading",
                IsVisible = true,
                IsRunning = true,
                Color = (Color)Application.Current.Resources["Color2"],
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
            };

            grdMain.Children.Add(lblLoading);
            Content = grdMain;
        }

        async System.Threading.Tasks.Task GetCompany()
        {
            try
            {
                G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + "Company/GetCompany");

                if (G_Obj.response.IsSuccessStatusCode)
                {
                    // The body is read with Result, blocking until it arrives; the profile is
                    // stored app-wide in App.cmpProfile.
                    App.cmpProfile = JsonConvert.DeserializeObject<App.CmpProfile>(Convert.ToString(G_Obj.response.Content.ReadAsStringAsync().Result));

                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", "Something Went Wrong." + Environment.NewLine + " Please Try Again Later", "Ok");
            }

        }

        private async void ContentPage_Appearing(object sender, EventArgs e)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                lblLoading.IsVisible = false;
                lblLoading.IsRunning = false;
                await DisplayAlert(App.RootName, "Unstable Internet connection", "OK");
                return;
            }

            // The page stays disabled until the load ends. The list is re-enabled here because
            // picking a row disables it, so coming back from the detail page unlocks it.
            this.Content.IsEnabled = false;
            lstMain.IsEnabled = true;
            try
            {
                // Refresh starts and ends at once; any exception from it is ignored.
                lstMain.BeginRefresh();
                lstMain.EndRefresh();
            }

            catch
            {

            }

            try
            {
                List<LiveScheme> mod = new List<LiveScheme>();
                G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + "Ledger/GetLiveSchemes?MobileNo=" + App.Mobile);
                if (G_Obj.response.IsSuccessStatusCode)
                {
                    mod = JsonConvert.DeserializeObject<List<LiveScheme>>(Convert.ToString(G_Obj.response.Content.ReadAsStringAsync().Result));

                    lblLoading.IsVisible = false;
                    lblLoading.IsRunning = false;
                    lstMain.ItemsSource = mod;

                    // DISPLAYWEIGHT is false when WEIGHTLEDGER contains "N" anywhere, as in "N" or
                    // "NO", or is null, which LOGO_AMOUNT also counts as an amount ledger.
                    foreach (LiveScheme x in mod)
                    {
                        // Example: "Y" gives true, while "N", "NO" or null gives false.
                        if (x.WEIGHTLEDGER == null || x.WEIGHTLEDGER.Contains("N"))
                        {
                            x.DISPLAYWEIGHT = false;
                        }
                        else
                        {
                            x.DISPLAYWEIGHT = true;
                        }
                    }
                    // An empty list shows the "No Active Schemes" panel in place of rows.
                    if (mod.Count == 0)
                    {
                        stkSchemes.IsVisible = true;
                    }
                    else
                    {
                        stkSchemes.IsVisible = false;
                    }

                }
                else
                {
                    // A non-success status restarts the whole load once the alert is answered; the
                    // restarted load enables the page when it ends. This repeats for as long as the
                    // server keeps failing.
                    await DisplayAlert(App.RootName, "This takes longer than Usual" + Environment.NewLine + "Please Wait", "Ok");
                    ContentPage_Appearing(this, e);
                    return;
                }
            }
            catch (Exception ex)
            {
                // After the alert, the step after this block re-enables the page so the user is
                // not locked out.
                lblLoading.IsVisible = false;
                lblLoading.IsRunning = false;
                await DisplayAlert("Error", "Something Went Wrong." + Environment.NewLine + " Please Try Again Later", "Ok");
            }

            this.Content.IsEnabled = true;
        }

        private async void lstMain_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                lblLoading.IsVisible = false;
                lblLoading.IsRunning = false;
                await DisplayAlert(App.RootName, "Unstable Internet connection", "OK"); return;
            }
            // Blocks a second tap while the detail page is being pushed.
            lstMain.IsEnabled = false;

            LiveScheme d = (lstMain.SelectedItem) as LiveScheme;
            // SelectedItem is null when the selection is cleared, which also raises this event.
            if (d == null)
            {
                lstMain.IsEnabled = true;
                return;
            }

            // DISPLAYWEIGHT is passed as the last argument, so the detail page gets the value
            // worked out during the load.
            PaymentHistoryDet s = new PaymentHistoryDet(d.GROUPCODE, d.REGNO, d.SCHEMENAME, d.PNAME, d.MOBILENO, d.NOOFINS, d.PAINDINS, d.DISPLAYWEIGHT);
            await Navigation.PushAsync(s);

        }

        private async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            // A new NotificationPage is made on each tap.
            NotificationPage n = new NotificationPage();
            await Navigation.PushAsync(n);
        }
    }
}
