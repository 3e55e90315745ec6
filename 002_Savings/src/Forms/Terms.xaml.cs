/*
 * Shows the terms page either as in-app content or as a web page, depending on a server setting
 * read each time the page appears. The first request decides the mode; only in web mode does a
 * second request fetch the address to load. Any exception on the way falls back to the in-app
 * view.
 */
using Newtonsoft.Json;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Savings.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Terms : ContentPage
    {
        /// <summary>
        /// Supplies the HTTP client, base URL and a response field that both requests overwrite in
        /// turn.
        /// </summary>
        Models.Methods G_Obj = new Models.Methods();
        public Terms()
        {
            InitializeComponent();
        }
        async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            // Content stays disabled while the push is awaited, so taps are ignored until
            // navigation completes.
            Content.IsEnabled = false; NotificationPage NP_page = new NotificationPage(); await Navigation.PushAsync(NP_page); Content.IsEnabled = true;
        }
        private async void ContentPage_Appearing(object sender, EventArgs e)
        {
            try
            {
                string T_Sta = "";
                G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + "SoftControl/GetSoftControl?CTL=TERMSPAGE_TYPE");
                if (G_Obj.response.IsSuccessStatusCode)
                {
                    T_Sta = Convert.ToString(G_Obj.response.Content.ReadAsStringAsync().Result);
                    // The body is a JSON-encoded string, so it is deserialized to get the bare
                    // value.
                    T_Sta = JsonConvert.DeserializeObject<string>(T_Sta);
                    // A failed status, or any value other than Y or N, leaves both views as the
                    // XAML sets them.
                    if (T_Sta == "Y")
                    {
                        stkweb.IsVisible = false;
                        stkapp.IsVisible = true;
                    }
                    else if (T_Sta == "N")
                    {
                        stkweb.IsVisible = true;
                        stkapp.IsVisible = false;
                        string Tnc_URL = "";
                        G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + "SoftControl/GetSoftControl?CTL=TERMSPAGE_URL");
                        if (G_Obj.response.IsSuccessStatusCode)
                        {
                            Tnc_URL = Convert.ToString(G_Obj.response.Content.ReadAsStringAsync().Result);
                            Tnc_URL = JsonConvert.DeserializeObject<string>(Tnc_URL);
                            www_Terms.Source = (Tnc_URL.Contains("://") ? "" : "http://") + Tnc_URL;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // A network or parsing failure shows the in-app terms instead of a blank web view.
                stkweb.IsVisible = false;
                stkapp.IsVisible = true;
            }
        }
        void www_About_Navigating(object sender, WebNavigatingEventArgs e)
        {
        }

        void www_About_Navigated(object sender, WebNavigatedEventArgs e)
        {
        }
    }
}
