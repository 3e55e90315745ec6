/*
 * Code-behind for a XAML-compiled Xamarin.Forms page whose constructor only loads its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Savings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Gallery : ContentPage
    {
        public Gallery ()
        {
            InitializeComponent ();
        }
    }
}
