/*
 * Builds the payment history page, whose XAML layout is compiled at build time.
 */
using Savings.BLL;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Savings.Classes;
using Xamarin.Forms.PlatformConfiguration;

namespace Savings.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentHistory : ContentPage
    {

        public PaymentHistory()
        {
            // Builds the XAML-defined controls; named elements stay unset until this call runs.
            InitializeComponent();
        }
    }
}
