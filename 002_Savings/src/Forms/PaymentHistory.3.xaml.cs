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
        /// <summary>
        /// Amounts and counts are held as strings and are not parsed here.
        /// </summary>
        class LiveScheme
        {
            public string SCHEMEID { get; set; }
            public string SCHEMENAME { get; set; }
            public string GROUPCODE { get; set; }
            public string REGNO { get; set; }
            public string PNAME { get; set; }
            public string MOBILENO { get; set; }
            public string INSAMOUNT { get; set; }
            public string PAINDINS { get; set; }
            public string NOOFINS { get; set; }
            public string AMOUNT { get; set; }
            public string WEIGHT { get; set; }
            /// <summary>
            /// Exactly one of these flags is true. Only an exact "Y" selects weight; any other
            /// value, including null or lowercase "y", selects amount.
            /// </summary>
            public bool LOGO_AMOUNT => WEIGHTLEDGER != "Y";
            public bool LOGO_WEIGHT => WEIGHTLEDGER == "Y";
            public string WEIGHTLEDGER { get; set; }
            public int MAXINSPERMONTH { get; set; }
            public int PAIDINSMONTH { get; set; }
            /// <summary>
            /// Set on its own, independent of WEIGHTLEDGER and LOGO_WEIGHT.
            /// </summary>
            public bool DISPLAYWEIGHT { get; set; }
        }

        public PaymentHistory()
        {
            InitializeComponent();
        }
    }
}
