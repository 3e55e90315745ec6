/*
 * Shows a popup with one of three panels picked from a payment status string: success, failed, or
 * loading for any other status.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Savings.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentLoadingPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        public PaymentLoadingPage(string PaymentStatus)
        {
            InitializeComponent();
            // Upper-casing makes the match case-insensitive, and SUCCESS is tested first, so a
            // status containing both words shows only the success panel.
            if (PaymentStatus.ToUpper().Contains("SUCCESS"))
            {
                stksuccess.IsVisible = true;
            }
            else if (PaymentStatus.ToUpper().Contains("FAILED"))
            {
                stkfailed.IsVisible = true;
            }
            else
            {
                // A status such as "PENDING" matches neither word and lands here.
                stkloading.IsVisible = true;
            }
        }
    }
}
