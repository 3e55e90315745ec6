using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using static Savings.Forms.MenuPage;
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
            GetCompany();
		}

        async System.Threading.Tasks.Task GetCompany()
        {
            try
            {
                G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + "Company/GetCompany");

                if (G_Obj.response.IsSuccessStatusCode)
                {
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

            this.Content.IsEnabled = false;
            lstMain.IsEnabled = true;
            try
            {
                // Exceptions from this refresh toggle are ignored so the scheme load below still
                // runs.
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
                    // "NO". A null WEIGHTLEDGER throws and ends in the error alert.
                    foreach (LiveScheme x in mod)
                    {
                        if (x.WEIGHTLEDGER.Contains("N"))
                        {
                            x.DISPLAYWEIGHT = false;
                        }
                        else
                        {
                            x.DISPLAYWEIGHT = true;
                        }
                    }
                    // An empty list shows the no-schemes notice instead.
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
                    // A non-success status restarts the whole load at once without awaiting it, so
                    // the retry runs alongside this alert. This repeats for as long as the server
                    // keeps failing.
                    ContentPage_Appearing(this, e);
                    await DisplayAlert(App.RootName, "This takes longer than Usual" + Environment.NewLine + "Please Wait", "Ok");
                }
            }
            catch (Exception ex)
            {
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
            // The list stays disabled while the details page is open. Appearing sets it back to
            // enabled when this page is shown again.
            lstMain.IsEnabled = false;

            LiveScheme d = (lstMain.SelectedItem) as LiveScheme;
            // SelectedItem is null when the selection is cleared, so nothing opens.
            if (d == null)
            {
                lstMain.IsEnabled = true;
                return;
            }

            PaymentHistoryDet s = new PaymentHistoryDet(d.GROUPCODE, d.REGNO, d.SCHEMENAME, d.PNAME, d.MOBILENO, d.NOOFINS, d.PAINDINS, d.DISPLAYWEIGHT);
            await Navigation.PushAsync(s);

        }

        private async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            NotificationPage n = new NotificationPage();
            await Navigation.PushAsync(n);
        }
    }
}
