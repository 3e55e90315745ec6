using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Savings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MaintenancePage : ContentPage
    {
        public MaintenancePage()
        {
            InitializeComponent();
        }

        private async void Retry_Clicked(object sender, EventArgs e)
        {
            await App.PayCheck();
            // The server is asked again; any value but "Y", null included, counts as unlocked,
            // and login becomes a fresh navigation root.
            if (App.LOCKWEBSITE != "Y")
                Application.Current.MainPage = new NavigationPage(new Login());
        }
    }
}
