/*
 * Loads a rate chart web page whose address is fetched from the server when the page appears. The
 * reply is unquoted, given an http scheme if it lacks one, and set as the web view source. An
 * empty reply or any failure shows an alert and pops the page, while web view navigation events
 * toggle the loading indicator.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Savings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RateChart : ContentPage
    {
        bool Page_Load;
        /// <summary>
        /// Supplies the HTTP client and base URL, and the reply is stored back in its response
        /// field.
        /// </summary>
        Models.Methods G_Obj = new Models.Methods();
        public RateChart()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Sets running and visibility together, so the indicator is hidden rather than only
        /// stopped.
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
                G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + "SoftControl/GetSoftControl?CTL=RATE_URL");
                string Str_Url = Convert.ToString(G_Obj.response.Content.ReadAsStringAsync().Result);
                if (Str_Url.Length > 0)
                {
                    // Substring assumes a reply of at least 2 characters, such as a quoted string:
                    // it drops the first and last character. A 1-character reply throws and ends in
                    // the alert below.
                    Str_Url = Str_Url.Substring(1, Str_Url.Length - 2);
                    www_Website.Source = (Str_Url.Contains("://") ? "" : "http://") + Str_Url;
                }
                else
                {
                    await DisplayAlert(App.RootName, "Page Not Found", "Ok");
                    await Navigation.PopAsync();
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", "Something Went Wrong." + Environment.NewLine + " Please Try Again Later", "Ok");
                await Navigation.PopAsync();
            }
        }

        /// <summary>
        /// Raised as each page load in the web view starts, and Navigated below ends it.
        /// </summary>
        private void www_Website_Navigating(object sender, WebNavigatingEventArgs e)
        {
            Fun_Loading(true);
        }

        private void www_Website_Navigated(object sender, WebNavigatedEventArgs e)
        {
            Fun_Loading(false);
        }
    }
}
