/*
 * Code-behind for a popup page; its close handler removes the most recently pushed popup from the
 * plugin's shared popup navigation.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Savings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserAnimationPage : PopupPage
    {
        public UserAnimationPage()
        {
            InitializeComponent();
        }

        void OnClose(object sender, EventArgs e)
        {
            // The returned task is not awaited, so the handler returns before the dismissal
            // finishes.
            PopupNavigation.Instance.PopAsync();
        }
    }
}
