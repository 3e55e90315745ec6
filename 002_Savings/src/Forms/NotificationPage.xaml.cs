/*
 * Shows a list of notifications fetched from a server each time the page appears, with a busy
 * indicator running from construction until the fetch ends. Fetched items go into the app-wide
 * App.notificationList, and items with no image get a default one. Selecting an item opens a popup
 * showing its message and title, and the toolbar pushes another copy of this page.
 */
namespace Savings.Forms
{
    using Rg.Plugins.Popup.Services;
    using System;
    using System.Collections.Generic;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    using Savings.Models;
    using System.Net.Http;
    using Newtonsoft.Json;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationPage : ContentPage
    {
        /// <summary>
        /// Supplies the HTTP client, base URL and response slot that the fetch in
        /// ContentPage_Appearing uses.
        /// </summary>
        Methods G_Obj = new Methods();
        public NotificationPage()
        {
            InitializeComponent();
            // The spinner starts running here, and only the appearing handler turns it off.
            Fun_Load(true);
        }
        void Fun_Load(bool value)
        {
            lblLoading.IsRunning = value;
            lblLoading.IsVisible = value;
        }
        private async void lstMain_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                App.NotificationList selecteditem = lstMain.SelectedItem as App.NotificationList;
                NotificationDet p = new NotificationDet(selecteditem.Message, selecteditem.Title);
                await PopupNavigation.Instance.PushAsync(p);
                // Clearing the selection lets the same row be tapped again later.
                lstMain.SelectedItem = null;
            }
            catch (Exception)
            {

            }
        }

        private async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            NotificationPage p = new NotificationPage();
            await Navigation.PushAsync(p);
        }

        private async void ContentPage_Appearing(object sender, EventArgs e)
        {
            try
            {
                G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + "USERMASTER/GETNOTIFICATIONLIST?MOBILENO=" + App.Mobile + "&TOKEN=" + App.TOKEN);
                if (G_Obj.response.IsSuccessStatusCode)
                {
                    App.notificationList = JsonConvert.DeserializeObject<List<App.NotificationList>>(Convert.ToString(G_Obj.response.Content.ReadAsStringAsync().Result));
                    foreach(App.NotificationList l in App.notificationList)
                    {
                        // Rows with no image fall back to the bundled logo so each one shows a
                        // picture.
                        if (string.IsNullOrEmpty(l.Image))
                        {
                            l.Image = "logo.png";
                        }
                    }
                    Fun_Load(false);
                    lstMain.ItemsSource = App.notificationList;
                }
                // Also runs after a failed request, when it checks the list left by an earlier
                // load.
                if (App.notificationList.Count == 0)
                {
                    Fun_Load(false);
                    chknotify.IsVisible = true;
                }
            }
            catch (Exception)
            {
                // Any error during the fetch or parse stops the spinner before the alert appears.
                Fun_Load(false);
                await DisplayAlert("Alert", "Something went wrong" + Environment.NewLine + "Try Again Later", "Ok");
            }
        }
    }
}
