/*
 * Gives the XAML-compiled PaymentHistoryDet page a parameterless constructor that only builds its
 * declared controls.
 */
using Xamarin.Forms;
using Cashfree;
using Xamarin.Forms.Xaml;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using System.Net.Http;
using Savings.ViewModel;
using Savings.DBase;
using XamEffects;
using Savings.Helper;
using Plugin.Share;
using Plugin.Share.Abstractions;
using Rg.Plugins.Popup.Animations;
using ScaleAnimation = Rg.Plugins.Popup.Animations.ScaleAnimation;

namespace Savings.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentHistoryDet : ContentPage
    {
        public PaymentHistoryDet()
        {
            // Loads the compiled XAML and creates its named controls, so any code using those
            // controls must run after this call.
            InitializeComponent();
        }
    }
}
