/*
 * Contact page that asks the server a control flag and then shows either a list of locations or a
 * list of companies from the same server. GetCompany does the loading and keeps the deserialized
 * lists in lstmap and cmps. The search box filters whichever list is visible, using the City or
 * State picker for locations. Tapping an entry opens a ContactOption popup for it. The appearing
 * handler loads data first, then fills the picker and hides the spinner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using static Savings.App;
using static Savings.MapCustom;
using Newtonsoft.Json;
using Savings.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Savings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactUs : ContentPage
    {
        /// <summary>
        /// Holds the HTTP client, base URL and last response shared by every request here; each
        /// GetAsync overwrites response.
        /// </summary>
        Savings.Models.Methods G_Obj = new Models.Methods();


        public ContactUs()
        {
            InitializeComponent();
            ContentPage c = new ContentPage();
            c.Title = "Page";

            NavigationPage n = new NavigationPage(c);
            n.BarBackgroundColor = Color.FromHex("#fffff");
            GetCompany();
        }

        /// <summary>
        /// Drives both IsRunning and IsVisible so the spinner never spins while hidden.
        /// </summary>
        private void Fun_Loading(bool value)
        {
            lblLoading.IsRunning = value;
            lblLoading.IsVisible = value;
        }

        List<MapLocation> lstmap = new List<MapLocation>();
        List<CmpProfile> cmps = new List<CmpProfile>();

        async Task GetCompany()
        {
            try
            {
                string rslt = "";
                G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + "SoftControl/GetSoftControl?CTL=APP_CONTACTUS");
                if (G_Obj.response.IsSuccessStatusCode)
                {
                    var jsonString = G_Obj.response.Content.ReadAsStringAsync();
                    rslt = Convert.ToString(jsonString.Result);
                    // Drops the first and last characters, turning a JSON string body such as "Y"
                    // with its quotes into Y; a body shorter than two characters throws and ends
                    // up in the alert below.
                    rslt = rslt.Substring(1, rslt.Length - 2);
                }
                // Only an exact Y shows locations; any other value, including the empty string
                // left by a failed request, falls through to the company list.
                if (rslt == "Y")
                {
                    string location = "";
                    G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + "Company/GetLocation");
                    if (G_Obj.response.IsSuccessStatusCode)
                    {
                        var locations = G_Obj.response.Content.ReadAsStringAsync();
                        location = Convert.ToString(locations.Result);
                        // Kept in a field because the search handler filters this full list rather
                        // than the displayed ItemsSource.
                        lstmap = JsonConvert.DeserializeObject<List<MapLocation>>(location);
                        lstlocation.ItemsSource = lstmap;
                        lstlocation.IsVisible = true;
                    }
                }
                else
                {
                    string cmp = "";
                    G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + "Company/GetAllCompany");
                    if (G_Obj.response.IsSuccessStatusCode)
                    {
                        var cmprslt = G_Obj.response.Content.ReadAsStringAsync();
                        cmp = Convert.ToString(cmprslt.Result);
                        cmps = JsonConvert.DeserializeObject<List<CmpProfile>>(cmp);
                        lstMain.ItemsSource = cmps;
                        lstMain.IsVisible = true;
                    }
                }
            }
            catch (Exception)
            {
                await this.DisplayAlert("Error", "Something Went Wrong." + Environment.NewLine + " Please Try Again Later", "OK");
            }
        }

        private async void ContentPage_Appearing(object sender, EventArgs e)
        {

            // Awaited so the lists are loaded before the picker is reset and the spinner is
            // hidden.
            await GetCompany();
            lstBranch.Items.Clear();
            lstBranch.Items.Add("City");
            lstBranch.Items.Add("State");
            // City is the default search field, matching the first branch of the search handler.
            lstBranch.SelectedItem = "City";
            Fun_Loading(false);
        }

        private async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            NotificationPage frm = new NotificationPage();
            await Navigation.PushAsync(frm);
        }

        private void lstMain_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            CmpProfile d = lstMain.SelectedItem as CmpProfile;
            // SelectedItem is cleared right after so tapping the same entry again raises
            // ItemSelected; clearing it raises the event with a null item, which is ignored.
            if (d == null)
                return;
            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new ContactOption(d));
            lstMain.SelectedItem = null;
        }
        private void lstlocation_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                MapLocation d = lstlocation.SelectedItem as MapLocation;
                // Clearing SelectedItem afterwards lets the same location be tapped again; any
                // exception here is swallowed.
                Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new ContactOption(d));
                lstlocation.SelectedItem = null;
            }
            catch
            {
            }
        }


        private void txtsearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (lstlocation.IsVisible)
                {
                    if (lstBranch.SelectedItem.ToString() == "City")
                    {
                        // Upper-casing both sides makes the match case-insensitive, so typing spr
                        // matches Springfield; empty text matches every entry.
                        lstlocation.ItemsSource = lstmap.Where(s => s.City.ToUpper().Contains(e.NewTextValue.ToUpper()));
                    }
                    else if (lstBranch.SelectedItem.ToString() == "State")
                    {
                        lstlocation.ItemsSource = lstmap.Where(s => s.State.ToUpper().Contains(e.NewTextValue.ToUpper()));
                    }
                }
                else {
                    // With locations hidden, companies are filtered on CADDRESS2 the same
                    // case-insensitive way.
                    lstMain.ItemsSource = cmps.Where(s => s.CADDRESS2.ToUpper().Contains(e.NewTextValue.ToUpper()));
                }

            }
            catch (Exception ex)
            {
            }

        }
    }
}
