/*
 * Code-behind for a popup page that loads its XAML markup and overrides back-button handling to
 * stay open.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Savings
{
    public partial class LoadingPopupPage : PopupPage
    {
        public LoadingPopupPage()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the back button does not close
            // this popup.
            return true;
        }
    }
}
