/*
 * Fills a payment receipt page and then looks up the branch behind the paid account. One
 * constructor builds the receipt from a list of scheme payment rows. The other builds it from an
 * amount alone and leaves receipt, account and installment blank. On appearing, a non-empty
 * account code triggers a web lookup that fills the name and contact fields. Pressing back
 * replaces the app's main page with a new navigation page around Master.
 */
using Savings.Master;
using Savings.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;

namespace Savings.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReceiptPage : ContentPage
	{
        /// <summary>
        /// Shape of the JSON returned by the PaymentCostId lookup. Only COSTNAME and CONTACT are
        /// shown on the page.
        /// </summary>
        public class COSTCENTRE
        {
            public string COSTID { get; set; }
            public string COSTNAME { get; set; }
            public string CONTACT { get; set; }
        }
        Methods G_Obj = new Methods();
        COSTCENTRE GetC = new COSTCENTRE();

        /// <summary>
        /// chk must hold at least one row, since receipt, transaction and account are read from
        /// chk[0].
        /// </summary>
        public ReceiptPage (string Result,string Mode,string PaymentId, List<ChkSchemepg> chk,string TxtDate)
		{
			InitializeComponent ();

            txtStatus.Text = Result;
            txtDate.Text = TxtDate;
            txtTransactionNo.Text= chk[0].TRANID.ToString();
            // The row's own PAYMENTID wins, and the passed PaymentId is used only when that is
            // null or empty.
            if (string.IsNullOrEmpty(chk[0].PAYMENTID))
                txtRefNo.Text = PaymentId;
            else
                txtRefNo.Text = chk[0].PAYMENTID;
            txtPaymentMode.Text = Mode;
            txtReceiptNo.Text = chk[0].RECEIPTNO.ToString();
            txtAccount.Text = chk[0].GROUPCODE.ToString();
            // For two rows with AMOUNT 500 and 250 and INSTALLMENT 3 and 4, this shows 750, and
            // the next line shows "3,4".
            txtAmount.Text = chk.Sum(S => S.AMOUNT).ToString();
            txtInstallment.Text = string.Join(",", chk.Select(s => s.INSTALLMENT));
        }

        /// <summary>
        /// The account is left empty here, so the lookup on appearing is skipped for this path.
        /// </summary>
        public ReceiptPage(string Result, string Mode, string PaymentId,string Amount, string TxtDate)
        {
            InitializeComponent();

            txtStatus.Text = Result;
            txtDate.Text = TxtDate;
            txtTransactionNo.Text = Payment.Ord;
            txtRefNo.Text = PaymentId;
            txtPaymentMode.Text = Mode;
            txtReceiptNo.Text = "";
            txtAccount.Text = "";
            txtAmount.Text = Amount;
            txtInstallment.Text = "";
        }

        void ContentPage_Disappearing(object sender, EventArgs e)
        {
        }


        private async void ContentPage_Appearing(object sender, EventArgs e)
        {
            try
            {
                // The lookup is keyed by the group code shown in txtAccount.
                if (txtAccount.Text.Length > 0)
                {
                    string cusdata = string.Empty;
                    G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + "PayDue/PaymentCostId?GROUPCODE=" + txtAccount.Text);
                    if (G_Obj.response.IsSuccessStatusCode)
                    {
                        cusdata = Convert.ToString(G_Obj.response.Content.ReadAsStringAsync().Result);
                        // A failed status leaves the name and mobile fields unchanged.
                        GetC = JsonConvert.DeserializeObject<COSTCENTRE>(cusdata);
                        txtSName.Text = GetC.COSTNAME;
                        txtSMobile.Text = GetC.CONTACT;
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        protected override bool OnBackButtonPressed()
        {
            // A fresh Master is set as the root, rather than popping back to the previous page.
            Master.Master Master = new Master.Master();
            Application.Current.MainPage = new NavigationPage(Master);
            return base.OnBackButtonPressed();
        }
    }
}
