/*
 * Code-behind for a page of tap handlers: each one either builds a URI (tel, mailto or one taken
 * from the shared App.cmpProfile fields) and passes it to Device.OpenUri, opens the share sheet,
 * or pushes another page. Every handler that opens a link or shares, except the call handler,
 * catches any failure and shows a "Link Unavailable" alert titled with App.RootName.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Share;
using Savings.Forms;
using Plugin.Share.Abstractions;
namespace Savings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class More : ContentPage
    {

        public More()
        {
            InitializeComponent();
            lblCopyRights.Text = App.copyRights;
        }

        void Call_Tapped(object sender, EventArgs e)
        {
            // CPHONE is joined to the tel: scheme as it stands, so any spaces or symbols in it go
            // into the URI unchanged.
            Device.OpenUri(new Uri("tel:" + App.cmpProfile.CPHONE));
        }
        async void Address_Tapped(object sender, EventArgs e)
        {
            // Disabling the content while the push is awaited stops a second tap from pushing a
            // duplicate page. It is re-enabled as soon as the push completes.
            this.Content.IsEnabled = false;
            await Navigation.PushAsync(new ContactUs());
            this.Content.IsEnabled = true;
        }

        async void Feedback_Tapped(object sender, EventArgs e)
        {
            try
            {
                Device.OpenUri(new Uri("mailto: info@company.example"));
            }
            catch
            {
                await DisplayAlert(App.RootName, "Link Unavailable", "OK");
            }
        }

        async void ShareApp_Tapped(object er, EventArgs e)
        {
            try
            {
                await CrossShare.Current.Share(new ShareMessage
                {
                    Text = "Sample Store",
                    Url = App.cmpProfile.PLAYSTOREID ?? ""
                });
            }
            catch
            {
                await DisplayAlert(App.RootName, "Link Unavailable", "OK");
            }
        }
        async void Rating_Tapped(object sender, EventArgs e)
        {
            try
            {
                Device.OpenUri(new Uri(" " + App.cmpProfile.PLAYSTOREID));
            }
            catch
            {
                await DisplayAlert(App.RootName, "Link Unavailable", "OK");
            }
        }
        async void Facebook_Tapped(object sender, EventArgs e)
        {
            try
            {
                Device.OpenUri(new Uri(App.cmpProfile.FACEBOOKID + " "));
            }
            catch
            {
                await DisplayAlert(App.RootName, "Link Unavailable", "OK");
            }
        }
        async void Insta_Tapped(object sender, EventArgs e)
        {
            try
            {
                // A null id becomes an empty string, which the Uri constructor rejects, so the
                // alert is shown.
                Device.OpenUri(new Uri(App.cmpProfile.INSTAID ?? ""));
            }
            catch
            {
                await DisplayAlert(App.RootName, "Link Unavailable", "OK");
            }
        }
        async void Gmail_Tapped(object sender, EventArgs e)
        {
            try
            {
                Device.OpenUri(new Uri("mailto:" + App.cmpProfile.CEMAIL));
            }
            catch
            {
                await DisplayAlert(App.RootName, "Link Unavailable", "OK");
            }
        }

        async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            // Same guard against repeated taps as in Address_Tapped.
            this.Content.IsEnabled = false;
            await Navigation.PushAsync(new NotificationPage());
            this.Content.IsEnabled = true;
        }
    }
}
