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
            // Builds the controls from the compiled XAML. Named elements stay null until this
            // runs, so it must precede any use of them.
            InitializeComponent();
        }
        /// <summary>
        /// One installment row. Amounts, rates and weights are held as text, so they are shown as
        /// given and never parsed here.
        /// </summary>
        public class LedgerDet
        {
            public string INSTALLMENT { get; set; }

            public string RECEIPTNO { get; set; }
            public string RDATE { get; set; }
            public string RATE { get; set; }
            public string AMOUNT { get; set; }
            public string WEIGHT { get; set; }


            /// <summary>
            /// The only non-text field; it stays false unless set.
            /// </summary>
            public bool DISPLAYWEIGHT { get; set; }
            public string TOTAMOUNT { get; set; }
            public string TOTWEIGHT { get; set; }
            public string MODEPAY { get; set; }

        }
    }
}
