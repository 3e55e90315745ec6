/*
 * Loads a website address from a server setting into an embedded web view and shows a spinner
 * while that view loads pages. When the page appears it requests the setting, trims the reply and
 * sets the view's source. On any failure it alerts the user and pops itself off the navigation
 * stack.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Savings.Models;
namespace Savings.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Privileged : ContentPage
    {
        bool Page_Load = false;
        Methods G_Obj = new Methods();
        public Privileged()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Keeps the spinner's animation and visibility in step, so one flag shows or hides it.
        /// </summary>
        void Fun_Loading(bool value)
        {
            lblLoading.IsRunning = value;
            lblLoading.IsVisible = value;
        }
        private async void ContentPage_AppearingAsync(object sender, EventArgs e)
        {
            try
            {
                G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + "SoftControl/GetSoftControl?CTL=WEBSITE_URL");
                string JsonData = (Convert.ToString(G_Obj.response.Content.ReadAsStringAsync().Result));
                // An error status or an empty address means no address came back, so the page
                // reports it and leaves. An address without a scheme is loaded over http.
                if (G_Obj.response.IsSuccessStatusCode && JsonData.Length > 2)
                {
                    // Drops the first and last characters, the quotes around the value, so a
                    // 10-character reply yields its 8 inner characters.
                    JsonData = JsonData.Substring(1, JsonData.Length - 2);
                    www_Website.Source = (JsonData.Contains("://") ? "" : "http://") + JsonData;
                }
                else
                {
                    await DisplayAlert(App.RootName, "Page Not Found", "Ok");
                    await Navigation.PopAsync();
                }
            }
            catch (Exception)
            {
                // Catches request and read failures alike, then leaves the page like the
                // empty-reply case.
                await DisplayAlert("Error", "Something Went Wrong." + Environment.NewLine + " Please Try Again Later", "Ok");
                await Navigation.PopAsync();
            }
        }
        private void www_Website_Navigating(object sender, WebNavigatingEventArgs e)
        {
            // Each navigation in the view turns the spinner on until the matching Navigated event
            // turns it off.
            Fun_Loading(true);
        }

        private void www_Website_Navigated(object sender, WebNavigatedEventArgs e)
        {
            Fun_Loading(false);
        }

        private void ContentPage_Appearing(object sender, EventArgs e)
        {

        }
    }
}
