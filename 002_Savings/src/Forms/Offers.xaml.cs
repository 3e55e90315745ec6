/*
 * Shows a list of offers fetched over HTTP. When the page appears, it asks the server which URL
 * holds the offers, fetches that URL and deserializes the JSON array into Offer items. It then
 * binds the items to the list view and hides the loading indicator. Each request reuses the shared
 * response field on G_Obj, and any exception along the way is swallowed.
 */
using Newtonsoft.Json;
using Savings.Models;
using System;
using System.Collections.Generic;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Savings.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Offers : ContentPage
    {
        private Methods G_Obj = new Methods();
        /// <summary>
        /// Starts empty, so a failed first fetch binds an empty list instead of null, and a later
        /// failed fetch leaves the previous offers in place.
        /// </summary>
        List<Offer> lstoffer = new List<Offer>();
        public Offers()
        {
            InitializeComponent();
        }
        async void LoadList()
        {
            string result = "";
            G_Obj.response = await G_Obj.client.GetAsync (G_Obj.URL + "123.json");
            if (G_Obj.response.IsSuccessStatusCode)
            {
                result = Convert.ToString(G_Obj.response.Content.ReadAsStringAsync().Result);
             lstoffer = JsonConvert.DeserializeObject<List<Offer>>(result);
            }
            Offerslstview.ItemsSource = lstoffer;
        }
        private void Fun_Loading(bool value)
        {
            lblLoading.IsRunning = value;
            lblLoading.IsVisible = value;
        }
        private async void ContentPage_Appearing(object sender, EventArgs e)
        {
            try
            {
                string result = "";
                string LOfferURL;
                G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + "SoftControl/GetSoftControl?CTL=OFFER_URL");
                LOfferURL = Convert.ToString(G_Obj.response.Content.ReadAsStringAsync().Result);
                // The first and last characters are dropped, so a 10-character body such as
                // "abcdefgh" in quotes becomes the 8 characters abcdefgh; a body shorter than 2
                // characters makes Substring throw, and the catch below absorbs it.
                LOfferURL = LOfferURL.Substring(1,LOfferURL.Length-2);
                G_Obj.response = await G_Obj.client.GetAsync(LOfferURL);
                if (G_Obj.response.IsSuccessStatusCode)
                {
                    result = Convert.ToString(G_Obj.response.Content.ReadAsStringAsync().Result);
                    lstoffer = JsonConvert.DeserializeObject<List<Offer>>(result);
                }
                // This runs even on a non-success status, binding whatever lstoffer already held.
                Offerslstview.ItemsSource = lstoffer;
            }
            catch (Exception)
            {
            }
            // This sits outside the try, so the spinner is hidden on failure as well as on
            // success.
            Fun_Loading(false);
        }

        async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new NotificationPage());
        }
        private void Offers_ItemTapped(object sender, ItemTappedEventArgs e)
        {
        }
        private void Copy_Clicked(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Json.NET fills these properties from the JSON field names, matching them without regard
        /// to case.
        /// </summary>
        public class Offer
        {
            public string Image { get; set; }
            public string Description { get; set; }
        }
    }
}
