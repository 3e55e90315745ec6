/*
 * Fetches company locations from a web service when the page appears, then shows them both in a
 * list and as pins on a map. The fetched list, the map built from it and the IsShowingUser flag
 * are shared between the appearing handler, GenMap and the list-selection handler. The appearing
 * path must run first: it fills lstmap, binds the list, then builds the map that selection later
 * recentres.
 */
using Newtonsoft.Json;
using Plugin.Connectivity;
using Savings.Forms;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace Savings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapDemo : ContentPage
    {
        /// <summary>
        /// Item shape deserialized from the location endpoint's JSON, also used directly as the
        /// list's items.
        /// </summary>
        public class MapLocation
        {
            public string Label { get; set; }

            public string City { get; set; }

            public string Address { get; set; }

            public string Phone { get; set; }

            public string Email { get; set; }

            public double Latitude { get; set; }

            public double Longitude { get; set; }
        }

        private Map mappin;

        private Models.Methods G_Obj = new Models.Methods();
        /// <summary>
        /// Becomes true only after GenMap has built mappin, so selection never moves a map that
        /// does not exist yet.
        /// </summary>
        private bool IsShowingUser;

        private MapLocation mapLocation = new MapLocation();
        /// <summary>
        /// Starts empty and is replaced only after a successful response; otherwise the previous
        /// contents stay.
        /// </summary>
        private List<MapLocation> lstmap = new List<MapLocation>();

        public MapDemo()
        {
            InitializeComponent();
        }

        private void GenMap()
        {
            mappin = new Map
            {
                IsShowingUser = true,
                HeightRequest = 100,
                WidthRequest = 960,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // Centres on the first location with a 0.4-mile radius; an empty list throws here, and
            // the caller's catch turns that into an alert.
            mappin.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(lstmap[0].Latitude, lstmap[0].Longitude), Distance.FromMiles(0.4)));
            foreach (MapLocation mapLocation in lstmap)
            {
                Pin map_Pin = new Pin();
                map_Pin.Position = new Position(mapLocation.Latitude, mapLocation.Longitude);
                map_Pin.Type = PinType.Place;
                map_Pin.Label = mapLocation.Label;
                map_Pin.Address = mapLocation.Address;
                mappin.Pins.Add(map_Pin);
            }

            // Clearing first makes each reappearance replace the previous map instead of stacking
            // another.
            stkMap.Children.Clear();
            stkMap.Children.Add(mappin);
            IsShowingUser = true;
        }

        private async Task ContentPage_AppearingAsync(object sender, EventArgs e)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                await DisplayAlert(App.RootName, "Unstable Internet connection", "OK");
                return;
            }
            else
            {
                try
                {
                    string Value_Json = "";
                    // G_Obj supplies the shared client and base URL and keeps the response.
                    G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + "Company/GetLocation");
                    if (G_Obj.response.IsSuccessStatusCode)
                    {
                        Value_Json = Convert.ToString(G_Obj.response.Content.ReadAsStringAsync().Result);
                        lstmap = JsonConvert.DeserializeObject<List<MapLocation>>(Value_Json);
                    }
                    // Bound before GenMap, so the list still shows if building the map throws.
                    lstMain.ItemsSource = lstmap;
                    Fun_load(false);
                    GenMap();
                    lblMap.IsVisible = true;
                }
                catch (Exception)
                {
                    await DisplayAlert("Need location", "App need that location", "OK");
                }
            }
        }

        private async void ContentPage_Appearing(object sender, EventArgs e)
        {
            await ContentPage_AppearingAsync(this, e);
        }

        private void lstMain_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Only recentres; the pins stay as GenMap created them.
            lstMain.IsEnabled = false;
            MapLocation t = lstMain.SelectedItem as MapLocation;
            if (IsShowingUser)
            {
                mappin.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(t.Latitude, t.Longitude), Distance.FromMiles(0.4)));
            }
            lstMain.IsEnabled = true;
        }

        private async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            // Disabled while navigating so repeated taps cannot push a second page.
            Content.IsEnabled = false;
            NotificationPage form = new NotificationPage();
            await Navigation.PushAsync(form);
            Content.IsEnabled = true;
        }

        private void Fun_load(bool value)
        {
            lblLoading.IsVisible = false;
            lblLoading.IsRunning = true;
        }
    }
}
