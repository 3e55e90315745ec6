/*
 * Pays the dues it is given through the payment gateway and records the outcome. On the page's
 * first Appearing it posts the dues to PayDue/PaymentOrder and keeps the returned order id in Ord
 * and the gateway keys in App. The static UPI flag then picks one of two paths. The UPI path opens
 * a pay link in the phone's UPI app and records that answer at once. The checkout path hands
 * control to CFPaymentService, whose result comes back later through OnComplete. Both paths end in
 * Record, which posts the result and shows the receipt; any failure goes through Failed, which
 * leaves the page.
 */
using Com.Telsalin.PG;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using Savings.Models;
using Savings.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Savings.Forms
{
    /// <summary>
    /// Pays the dues chosen on PayDueFor: the app's server opens the order and hands out the
    /// gateway credentials, the gateway is paid by UPI or through its checkout, and the result is
    /// recorded at the server before the receipt is shown.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Payment : ContentPage, IPaymentResult
    {
        /// <summary>
        /// Static, so the path set for an earlier payment stays until something sets it again; it
        /// is read only on the first Appearing.
        /// </summary>
        public static bool UPI { get; set; }
        /// <summary>
        /// Record sends this as TranId; because it is static, a newer Payment page overwrites it.
        /// </summary>
        public static string Ord { get; set; }

        Methods G_Obj = new Methods();
        MainViewModel mainViewModel = new MainViewModel();
        ObservableCollection<App.PayDuesFor> dues;
        string Amount;
        /// <summary>
        /// Appearing can fire again when this page comes back to the top, for example after the
        /// checkout closes, so this flag makes the order open only once.
        /// </summary>
        bool started;

        public Payment(ObservableCollection<App.PayDuesFor> dues)
        {
            InitializeComponent();
            this.dues = dues;
            // For example, dues of 500 and 750 give an Amount of 1250, which is both shown and
            // sent to the gateway.
            Amount = dues.Sum(s => s.AMOUNT).ToString();
            // Only the first due's group code is shown; an empty collection shows "Account : "
            // with nothing after it.
            lblAccount.Text = "Account : " + dues.Select(s => s.GROUPCODE).FirstOrDefault();
            lblInstallment.Text = "Installment : " + string.Join(",", dues.Select(s => s.INSTALLMENT));
            lblAmount.Text = "Amount : " + Amount;
        }

        private async void ContentPage_Appearing(object sender, EventArgs e)
        {
            if (started)
                return;
            started = true;
            try
            {
                G_Obj.response = await G_Obj.client.PostAsync(G_Obj.URL + "PayDue/PaymentOrder?Mobileno=" + App.Mobile, new StringContent(JsonConvert.SerializeObject(dues), Encoding.UTF8, "application/json"));
                if (!G_Obj.response.IsSuccessStatusCode)
                {
                    await Failed();
                    return;
                }
                App.PGCredentials pg = JsonConvert.DeserializeObject<App.PGCredentials>(G_Obj.response.Content.ReadAsStringAsync().Result);
                Ord = pg.TRANID;
                App.APPID = pg.APPID;
                App.SECRETKEY = pg.SECRETKEY;
                if (UPI)
                {
                    string token = await mainViewModel.GetOrderTokenUpi(Ord, Amount, App.Mobile, App.userProfile.PNAME ?? App.Mobile, App.Mobile, App.Email);
                    string link = await mainViewModel.GetLink(JsonConvert.SerializeObject(new { order_token = token, payment_method = new { upi = new { channel = "link" } } }));
                    await CloseLoading();
                    // On Android the answer is PENDING once the UPI app opens, or FAILED without
                    // one, and Record gets it with an empty payment id.
                    string status = DependencyService.Get<IAppPaymentService>().UpiIntentPay(link);
                    await Record(status, "", "UPI");
                }
                else
                {
                    string token = await mainViewModel.GetOrderToken(Ord, Amount);
                    Dictionary<string, string> param = mainViewModel.GetCheckoutParams(Amount, "", App.userProfile.PNAME, App.Mobile, App.Email);
                    await CloseLoading();
                    // This page is passed as the IPaymentResult, and the checkout's outcome
                    // arrives later through OnComplete.
                    CFPaymentService.Instance.DoPayment(Navigation, param, token, App.APPENV, this);
                }
            }
            catch (Exception)
            {
                await Failed();
            }
        }

        /// <summary>The gateway's result: JSON members without braces.</summary>
        public async void OnComplete(string result)
        {
            try
            {
                // The braces are added so that the text parses as one object; for example
                // "txStatus":"SUCCESS","referenceId":"42" parses, and the missing paymentMode
                // becomes "".
                JObject res = JObject.Parse("{" + result + "}");
                await Record((string)res["txStatus"], (string)res["referenceId"] ?? "", (string)res["paymentMode"] ?? "");
            }
            catch (Exception)
            {
                await Failed();
            }
        }

        private async Task Record(string status, string paymentId, string mode)
        {
            ChkPayments chk = new ChkPayments { Result = status, TranId = Ord, PaymentId = paymentId, PaymentMode = mode };
            List<ChkSchemepg> chkScheme = new List<ChkSchemepg>();
            G_Obj.response = await G_Obj.client.PostAsync(G_Obj.URL + "PayDue/PaymentResult", new StringContent(JsonConvert.SerializeObject(chk), Encoding.UTF8, "application/json"));
            // If the reply fails, chkScheme stays empty, and the receipt below is built from
            // Amount instead of the server's lines.
            if (G_Obj.response.IsSuccessStatusCode)
                chkScheme = JsonConvert.DeserializeObject<List<ChkSchemepg>>(G_Obj.response.Content.ReadAsStringAsync().Result);
            PaymentLoadingPage loading = new PaymentLoadingPage(status);
            await PopupNavigation.Instance.PushAsync(loading);
            // The status popup stays up for two seconds, then it is removed and the receipt is
            // pushed.
            await Task.Delay(2000);
            await PopupNavigation.Instance.RemovePageAsync(loading);
            string date = DateTime.Now.ToString("dd-MM-yyyy hh:mm tt");
            if (chkScheme.Count > 0)
                await Navigation.PushAsync(new ReceiptPage(status, mode, paymentId, chkScheme, date));
            else
                await Navigation.PushAsync(new ReceiptPage(status, mode, paymentId, Amount, date));
        }

        private async Task CloseLoading()
        {
            // Only the first LoadingPopupPage found is removed; when none is open, nothing
            // happens.
            LoadingPopupPage loading = PopupNavigation.Instance.PopupStack.OfType<LoadingPopupPage>().FirstOrDefault();
            if (loading != null)
                await PopupNavigation.Instance.RemovePageAsync(loading);
        }

        private async Task Failed()
        {
            await CloseLoading();
            await DisplayAlert("Error", "Something Went Wrong." + Environment.NewLine + " Please Try Again Later", "OK");
            await Navigation.PopAsync();
        }
    }
}
