/*
 * Fetches company locations from the web service when the page appears and shows them in a list.
 * Once location permission is granted, it also builds a map with one pin per location inside the
 * stkMap container. The list and the map share lstmap, which the fetch fills before GenMap reads
 * it. Selecting a list row pans the map to that location, but only after GenMap has run and set
 * the IsShowingUser flag. A toolbar button opens the notification page.
 */
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.Permissions;
using Savings.Forms;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Savings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapCustom : ContentPage
    {
        Xamarin.Forms.Maps.Map mappin;
        Models.Methods G_Obj = new Models.Methods();
        MapLocation mapLocation = new MapLocation();
        /// <summary>
        /// Starts empty and is replaced by the deserialized web response; both the list and GenMap
        /// read it.
        /// </summary>
        List<MapLocation> lstmap = new List<MapLocation>();
        /// <summary>
        /// Page-level flag, separate from the map's own IsShowingUser property. It turns true only
        /// at the end of GenMap and gates panning in lstMain_ItemSelected, where mappin would
        /// otherwise still be null.
        /// </summary>
        bool IsShowingUser;
        public class MapLocation
        {
            public string Label { get; set; }
            public string City { get; set; }
            public string State { get; set; }
            public string Address { get; set; }
            public string Phone { get; set; }
            public string Email { get; set; }
            public double Latitude { get; set; }
            public double Longitude { get; set; }
        }
        public MapCustom()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Builds a new map on each call and swaps it into stkMap after clearing its children, so
        /// repeated appearances leave a single map on the page.
        /// </summary>
        void GenMap()
        {
            mappin = new Xamarin.Forms.Maps.Map
            {
                IsShowingUser = true,
                HeightRequest = 100,
                WidthRequest = 960,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // Centers on the first location with a 0.4-mile radius, so lstmap needs at least one
            // entry; an empty list throws here, and the caller's catch shows the location alert.
            mappin.MoveToRegion(Xamarin.Forms.Maps.MapSpan.FromCenterAndRadius(new Xamarin.Forms.Maps.Position(lstmap[0].Latitude, lstmap[0].Longitude), Xamarin.Forms.Maps.Distance.FromMiles(0.4)));
            Xamarin.Forms.Maps.Pin pin = new Xamarin.Forms.Maps.Pin();

            foreach (var item in lstmap)
            {
                pin = new Xamarin.Forms.Maps.Pin();
                pin.Position = new Xamarin.Forms.Maps.Position(item.Latitude, item.Longitude);
                pin.Type = Xamarin.Forms.Maps.PinType.Place;
                pin.Label = item.Label;
                pin.Address = item.Address;
                mappin.Pins.Add(pin);
            }

            stkMap.Children.Clear();
            stkMap.Children.Add(mappin);
            IsShowingUser = true;
        }
        private async void ContentPage_Appearing(object sender, EventArgs e)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                await DisplayAlert(App.RootName, "Unstable Internet connection", "OK");
                return;
            }
            try
            {
                string result = "";
                G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + "Company/GetLocation");
                // On a non-success status, nothing is deserialized and lstmap keeps its previous
                // contents.
                if (G_Obj.response.IsSuccessStatusCode)
                {
                    result = Convert.ToString(G_Obj.response.Content.ReadAsStringAsync().Result);
                    lstmap = JsonConvert.DeserializeObject<List<MapLocation>>(result);
                    lstMain.ItemsSource = lstmap;
                }

                // Permission is requested only when it is not already granted. The rationale alert
                // appears first when the platform reports that one should be shown.
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Location);
                if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Plugin.Permissions.Abstractions.Permission.Location))
                    {
                        await DisplayAlert("Need location", "App need that location", "OK");
                    }
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Location);
                    // The request result replaces status, so the branch below sees the user's
                    // answer instead of the earlier check.
                    status = results[Plugin.Permissions.Abstractions.Permission.Location];
                }

                if (status == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    GenMap();
                    lblMap.IsVisible = true;
                }
                else
                {
                    lblMap.IsVisible = true;
                }
                Fun_load(false);
            }
            catch (Exception ex)
            {
                await DisplayAlert("Need location", "App need that location", "OK");
            }
        }
        /// <summary>
        /// Disables the list while the map pans, then re-enables it; the BeginRefresh/EndRefresh
        /// pair forces the list to redraw.
        /// </summary>
        private void lstMain_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            lstMain.IsEnabled = false;
            var item = lstMain.SelectedItem as MapLocation;
            if (IsShowingUser)
            {
                mappin.MoveToRegion(Xamarin.Forms.Maps.MapSpan.FromCenterAndRadius(new Xamarin.Forms.Maps.Position(item.Latitude, item.Longitude), Xamarin.Forms.Maps.Distance.FromMiles(0.4)));
            }

            lstMain.IsEnabled = true;
            lstMain.BeginRefresh(); lstMain.EndRefresh();
        }

        private async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            // Disabling the page content blocks repeated taps while the navigation push is
            // awaited.
            Content.IsEnabled = false;
            var notify = new NotificationPage();
            await Navigation.PushAsync(notify);
            Content.IsEnabled = true;
        }
        void Fun_load(bool value)
        {
            lblLoading.IsVisible = false;
            lblLoading.IsRunning = true;
        }
    }
}
