#pragma warning disable 108 // new keyword hiding

namespace Savings.Forms {
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class TC_Popup : global::Rg.Plugins.Popup.Pages.PopupPage {
        
        public TC_Popup()
        {
            InitializeComponent();
        }
        
        private async void OK_Clicked(object sender, global::System.EventArgs e)
        {
            try
            {
                // Pops every open popup, including any beneath this one, not just this page.
                await global::Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync();
            }
            catch(global::System.Exception)
            {
            }
        }
        
        /// <summary>
        /// The XAML wires Disappearing to this handler, so removing it breaks the compiled XAML.
        /// </summary>
        private async void PopupPage_Disappearing(object sender, global::System.EventArgs e)
        {
        }
    }
}
