/*
 * Popup page whose OK button closes every popup on the Rg.Plugins.Popup stack, including itself,
 * rather than only the top one.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Xaml;

namespace Savings.Forms {
    
    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TC_Popup : PopupPage {
        
        public TC_Popup()
        {
            InitializeComponent();
        }
        
        private async void OK_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Any exception from closing the popups is caught and discarded, so none leaves
                // this async void handler.
                await PopupNavigation.Instance.PopAllAsync();
            }
            catch(Exception)
            {
            }
        }
        
        private async void PopupPage_Disappearing(object sender, EventArgs e)
        {
        }
    }
}
