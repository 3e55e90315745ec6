/*
 * Records the user's payment choice in a popup. Each constructor clears Payment.UPI. Tapping the
 * UPI option sets it to true and tapping the other option sets it to false, then the popup closes.
 * Code reading Payment.UPI afterwards sees that choice, or false from the constructor if neither
 * option was tapped.
 */
using System;
using System.Collections.ObjectModel;
using Rg.Plugins.Popup.Services;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Savings.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentSelection : Rg.Plugins.Popup.Pages.PopupPage
    {
        public ObservableCollection<App.PayDuesFor> duesList = new ObservableCollection<App.PayDuesFor>();
        PayDueFor pay = new PayDueFor();

        public PaymentSelection(ObservableCollection<App.PayDuesFor> dues)
        {
            InitializeComponent();
            Payment.UPI = false;
            // The caller's collection reference is kept rather than copied, so later changes to it
            // show here too.
            duesList = dues;
        }
        public PaymentSelection()
        {
            InitializeComponent();
            Payment.UPI = false;
        }

        private async void lblUpi_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The flag is set before PopAsync so it already holds the choice when the popup
                // closes.
                Payment.UPI = true;
                await PopupNavigation.Instance.PopAsync();
            }
            catch (Exception)
            { }
        }

        private async void lblOthers_Clicked(object sender, EventArgs e)
        {
            try
            {
                Payment.UPI = false;
                await PopupNavigation.Instance.PopAsync();
            }
            catch (Exception)
            { }

        }
    }
}
