/*
 * Popup page that shows the description and title passed to its constructor in two labels.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using XamEffects;
using Rg.Plugins.Popup.Animations;


namespace Savings.Forms
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class NotificationDet : Rg.Plugins.Popup.Pages.PopupPage
    {
        public NotificationDet (string Description, string title)
        {
            // Must come first, because the named labels are null until the XAML loads here.
            InitializeComponent();
            lbldescription.Text = Description;
            lbltitle.Text = title;
        }
    }
}
