/*
 * A popup page that removes itself from the popup navigation stack about four seconds after it
 * appears.
 */
using System;
using Xamarin.Forms;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;

namespace Savings
{
	public partial class LoginSuccessPopupPage : Rg.Plugins.Popup.Pages.PopupPage
	{
		public LoginSuccessPopupPage()
		{
			InitializeComponent();
		}
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Not awaited, so appearing completes at once while the delay runs in the background.
            HidePopup();
        }
        private async void HidePopup()
        {
            await System.Threading.Tasks.Task.Delay(4000);
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.RemovePageAsync(this);
        }
    }
}
