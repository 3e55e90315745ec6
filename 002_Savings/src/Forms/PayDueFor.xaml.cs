/*
 * Drives a UPI payment from a Xamarin.Forms page. A pay button sends the amount and UPI id to a
 * web service, and its replies come back through callbacks on this page. RawResponse reads the
 * first row of each reply's Table. It either sends another payment check, whose reply returns to
 * RawResponse, or passes an Approved reply to RawResponseValidatePayment. That method stores the
 * voucher, order and token fields and starts a repeating System.Timers.Timer, and each tick polls
 * the check endpoint with the stored voucherno. The counters cnt, remSeconds and settled are
 * shared by these callbacks, and the first Approved poll reply stops the timer, records the
 * payment locally and opens a result page.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Maps;
using System.Timers;
using Xamarin.Forms.PlatformConfiguration;
using XamEffects;
using Android.OS;
using Newtonsoft.Json;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using GreenDaoDB;
using Android.Net;
using Android.Content;

namespace Savings.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PayDueFor : ContentPage
    {
        List<SchemeMasterCombodata> lstschemes = new List<SchemeMasterCombodata>();
        /// <summary>
        /// Builds the page, then creates the consent label only when General.NotClicked is true and
        /// General.vw is still null; otherwise it sends the user home through Functions.ReturnHome
        /// right after building the page.
        /// </summary>
        public PayDueFor()
        {
            InitializeComponent();     
            if (General.NotClicked == true && General.vw == null)
            {
                label = new Label
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Text = "Contoso Finance keeps your Personal details save no need to worry  about trusting us" +
                    " we use highly encrypted API to many banking gateway to recieve the payment. " +
                    "By clcking yes your Scheme Name and Amount will be save on Pay Due page for " +
                    "you future payment which will be used for Payment only",
                    WidthRequest = 500,
                    HeightRequest = 500
                };
            }
            else
            {
                Functions.ReturnHome(this);
            }
          

        }

        /// <summary>
        /// Controls the handlers below show, hide, clear and disable; several are touched from
        /// web-service callbacks and timer ticks, where most UI changes are wrapped in
        /// Device.BeginInvokeOnMainThread.
        /// </summary>
        ActivityIndicator lblLoading;
        StackLayout stkSchemes;
        ListView lstMain;
        StackLayout stkPay;
        RadioButton Rbtnupi;
        RadioButton Rbtnothers;
        Label lblselected;
        Label lblAmt;
        CheckBox boolupi;
        Button btnpay;



        /// <summary>
        /// Row shape with string identifiers, a decimal InvestInstall, a nullable decimal
        /// OpOutstand that may be absent, and an IsCheck selection flag.
        /// </summary>
        public class PayableData
        {
            public string VOUCHERNO { get; set; }
            public string TransMasterPid { get; set; }
            public string IName { get; set; }
            public string InvestMaturity { get; set; }
            public decimal InvestInstall { get; set; }
            public decimal? OpOutstand { get; set; }
            public bool IsCheck { get; set; }
        }

        /// <summary>
        /// Set on the pay click and reused later: BoCode goes into every check request, and
        /// TxnAmount goes into the local balance record and the confirmation page.
        /// </summary>
        string BoCode = string.Empty;
        string TxnAmount = string.Empty;
        string UpiId = string.Empty;
        /// <summary>
        /// Status text of the latest reply handled by RawResponse's second branch, compared with
        /// "True".
        /// </summary>
        string status = string.Empty;
        /// <summary>
        /// Incremented once per reply handled in RawResponse's second branch; the first branch acts
        /// only while it is 0 or 1, and RawResponseValidatePayment starts the timer only once it is
        /// at least 1.
        /// </summary>
        int cnt = 0;
        /// <summary>
        /// 0 until the first Approved poll reply swaps it to 1; nothing here sets it back, so one
        /// page instance settles at most one payment.
        /// </summary>
        int settled = 0;
        bool isconnect = false;
        decimal number;  

        protected override void OnAppearing()
        {
            // Runs only while General.vw is null; once the tap handler stores a non-null grid
            // there, later appearances skip this block.
            if (General.vw == null)
            {
                // Dimming layer: a black grid at opacity 0.5, stretched over the schemes stack.
                Grid gd = new Grid();
                gd.BackgroundColor = Color.Black;
                gd.Opacity = 0.5;
                gd.HorizontalOptions = LayoutOptions.FillAndExpand;
                gd.VerticalOptions = LayoutOptions.FillAndExpand;                
                stkSchemes.Children.Add(gd);            
                // A tap hides and empties stkSchemes, and an empty stkSchemes is what sends later
                // OK replies in RawResponse into its status-handling branch instead of the first
                // branch.
                tapGestureRecognizer.Tapped += (s, ee) =>
                {
                    stkSchemes.IsVisible = false;
                    // Null when the parent is not a ContentPage or its content is not a Grid.
                    General.vw = (this.Parent as ContentPage)?.Content as Grid;
                    stkSchemes.Children.Clear();
                    (General.vw as Grid)?.Children.Clear();
                };
            }
        }



        void HomeButton_Clicked(System.Object sender, System.EventArgs e)
        {
            
        }

        private void btnPay_Clicked(System.Object sender, System.EventArgs e)
        {
            // Unticked box: no request is sent; the button is disabled, the user is sent home and
            // the two labels reset to their empty texts.
            if (boolupi.IsChecked == false)
            {
                btnpay.IsEnabled = false;
                Functions.ReturnHome(this);
                lblselected.Text = "Invest For";
                lblAmt.Text = "Amount : ₹0";
                boolupi.IsChecked = false;
            }
            else
            {
                stkPay.Children.Clear();
                // Functions.upiid supplies the id sent in the X-UPIID header; UpiId below is taken
                // from General.upiid instead and is what the local records use.
                var lblupi = Functions.upiid(this, out string upiid_new);
                if (IsConnected)
                {
                    BoCode = General.TranMasterCode;
                    // The amount header carries a plain number with a decimal point, e.g. "1500.00",
                    // whatever the phone's culture.
                    TxnAmount = number.ToString(System.Globalization.CultureInfo.InvariantCulture).Replace(",", "");
                    UpiId = General.upiid;                                  
                    var Req = new CFWebRequest()
                    {
                        RequestType = CFConstants.UPI,
                        URL = Constants.websiteapiup,
                        RequestHeader = new System.Collections.Generic.Dictionary<string, object>()
                        {
                            {"X-REQUESTID",General.userid },
                            {"X-TOKENID",General.token },
                            {"X-BOCODE",BoCode },
                            {"X-TXNAMOUNT",TxnAmount },
                            {"X-UPIID",upiid_new },
                        }
                    };

                    // The reply arrives asynchronously in RawResponse; the button is disabled
                    // right after this call, without waiting for it.
                    WebServices.GetResponseDataAsync(Req, RawResponse);

                }
                else
                {
                    Functions.ErrorPage(this, "Network Error",
                        "Please check your network", "tryagain.png");
                }
                btnpay.IsEnabled = false;
            }
        }

        /// <summary>
        /// Handles the first UPI reply and every check reply it triggers; a null reply or a Message
        /// other than "OK" is ignored. Example with an empty stkSchemes: first reply Status "True",
        /// Description not Approved, so cnt becomes 1 and a check is sent; its reply says Approved,
        /// so cnt becomes 2 and validation starts.
        /// </summary>
        public void RawResponse(CFRawWebResponse cfRawWebResponse)
        {                   
            if (cfRawWebResponse != null && cfRawWebResponse.Message == "OK")
            {                                   
                // cnt does not change in this branch, so it only disables and clears while at most
                // one reply has gone through the other branch.
                if (stkSchemes.Children.Count != 0)
                {
                    if (cnt <= 1)
                    {
                        btnpay.IsEnabled = false;
                        stkPay.Children.Clear();
                        dynamic dynObj = JsonConvert.DeserializeObject(cfRawWebResponse.Content);                       
                    }
                }               
                else
                {
                    string paystatus = string.Empty;
                    cnt++;
                    dynamic dynObj = JsonConvert.DeserializeObject(cfRawWebResponse.Content);
                    // Only the first row is read; a reply without a Table array or with no rows
                    // throws here, inside the callback.
                    status = dynObj["Table"][0]["Status"].ToString();
                    paystatus = dynObj["Table"][0]["Description"].ToString();
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        lblLoading.IsVisible = true;
                    });
                    // Description is tested before Status, so an Approved reply goes to validation
                    // whatever its Status says.
                    if (paystatus == "Approved")
                    {
                        RawResponseValidatePayment(cfRawWebResponse);
                    }
                    else if (status == "True")
                    {
                        btnpay.IsEnabled = false;
                        stkPay.Children.Clear();
                        // Checks the order by the reply's Voucherno and sends the answer back into
                        // this method, so checks repeat reply by reply until one is Approved or
                        // Status is no longer "True".
                        var Req = new CFWebRequest()
                        {
                            RequestType = CFConstants.CheckPayment,
                            URL = Constants.websiteGetapiup,
                            RequestHeader = new System.Collections.Generic.Dictionary<string, object>()
                            {
                                {"X-REQUESTID",General.userid },
                                {"X-TOKENID",General.token },
                                {"X-BOCODE",BoCode },
                                {"X-ORDERNO",dynObj["Table"][0]["Voucherno"].ToString() }
                            }
                        };

                        WebServices.GetResponseDataAsync(Req, RawResponse);
                        btnpay.IsEnabled = false;
                    }
                    else
                    {
                        btnpay.IsEnabled = false;
                    }
                }
            }
        }       
     

        /// <summary>
        /// Filled from the Approved reply; voucherno is the X-ORDERNO of every timer poll, and
        /// together with orderid and secToken it goes into the stored records and the success text.
        /// </summary>
        string voucherno, description, secToken, orderid = string.Empty;
        /// <summary>
        /// Counts timer ticks; OnTimedEvent stops the timer when it reaches 5, and a two-row reply
        /// sets it back to 0.
        /// </summary>
        int remSeconds = 0;
        /// <summary>
        /// Called from RawResponse, which has already incremented cnt, so the timer branch below
        /// runs on that path.
        /// </summary>
        private void RawResponseValidatePayment(CFRawWebResponse cfRawWebResponse)
        {
            if (cfRawWebResponse != null && cfRawWebResponse.Message == "OK")
            {
                dynamic dynObj = JsonConvert.DeserializeObject(cfRawWebResponse.Content);               
                voucherno = dynObj["Table"][0]["Vouchernum"].ToString();
                description = dynObj["Table"][0]["Description"].ToString();
                secToken = dynObj["Table"][0]["SecurityToken"].ToString();
                orderid = dynObj["Table"][0]["OrderId"].ToString();

                if (cnt >= 1)
                {
                    btnpay.IsVisible = false;
                    FreezeUINotBusy(true, "In Progress");
                    SetTimer();
                    lblLoading.IsVisible = true;
                }
            }
            else
            {
                // A failed or non-OK reply only shows the loading indicator; no timer is started.
                Device.BeginInvokeOnMainThread(() =>
                {
                    lblLoading.IsVisible = true;
                });
            }
        }

        System.Timers.Timer _timer;
        CFWebResponse response = null;
        /// <summary>
        /// AutoReset true makes Elapsed fire every ElapsedInMilliSeconds until Enabled is set
        /// false; Elapsed is raised on a thread-pool thread, which is why tick code moves UI work
        /// to the main thread.
        /// </summary>
        public void SetTimer()
        {
            _timer = new System.Timers.Timer(ElapsedInMilliSeconds);
            _timer.Elapsed += OnTimedEvent;
            _timer.AutoReset = true;
            _timer.Enabled = true;
        }

        /// <summary>
        /// remSeconds rises by one after every tick, so ticks that see 0 to 4 each send one poll,
        /// and the sixth tick sees 5, stops the timer and unfreezes the page. That gives five polls
        /// unless a two-row reply resets the count. Replies are asynchronous and can arrive after
        /// later ticks.
        /// </summary>
        public void OnTimedEvent(Object source, ElapsedEventArgs e)
        {           
            if (remSeconds == 5)
            {
                _timer.Enabled = false;
                FreezeUINotBusy(false, "");

                Device.BeginInvokeOnMainThread(() =>
                {                    
                    lblLoading.IsVisible = true;
                });
            }
            else
            {
                var Req = new CFWebRequest()
                {
                    RequestType = CFConstants.CheckPayment,
                    URL = Constants.websiteGetapiup,
                    RequestHeader = new System.Collections.Generic.Dictionary<string, object>()
                    {
                        {"X-REQUESTID",General.userid },
                        {"X-TOKENID",General.token },
                        {"X-BOCODE",BoCode },                                                  
                        {"X-ORDERNO",voucherno } 
                    }
                };
                WebServices.GetResponseDataAsync(Req, response =>
                {
                    if (response != null)
                    {
                        // The content is parsed, written back to JSON text and parsed again as
                        // dynamic, so Table[0] is a JSON token whose Description is cast to
                        // string.
                        var responsedata = JsonConvert.DeserializeObject(response.Content);
                        var content = JsonConvert.DeserializeObject<dynamic>(responsedata.ToString());
                        var request = content.Table[0];
                        description = (string)request.Description;
                        dynamic acheck1 = JsonConvert.DeserializeObject(response.Content);
                        
                        // A two-row Table restarts the tick count, which lengthens the polling,
                        // and such a reply is not checked for approval.
                        if (acheck1.Table.Count == 2)
                        {
                            remSeconds = 0;                            
                        }
                        else
                        {
                            var acheck = 0.0;
                            // Only the first Approved reply settles the payment; a later one, from a
                            // poll still in flight or a tick before the timer stops, is not settled
                            // again.
                            if (request.Description.ToString() == "Approved" && System.Threading.Interlocked.Exchange(ref settled, 1) == 0)
                            {
                                // This local, not the string field, is passed to UBalancetable; it
                                // is still 0 at that call, so the stored status text is "0".
                                var status = 0;
                                // The timer is stopped on the main thread, not on this callback
                                // thread.
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    _timer.Enabled = false;
                                    FreezeUINotBusy(false, "");
                                });

                                var dataResponse = response as CFWebResponse;

                                var content1 = JsonConvert.DeserializeObject<dynamic>(responsedata.ToString());

                                var request1 = content1.Table[0];

                                if (!string.IsNullOrEmpty((string)request1.Description))
                                {
                                    description = (string)request1.Description;
                                    BoCode = General.TranMasterCode;
                                }
                                dynamic check = JsonConvert.DeserializeObject(dataResponse.Content);
                                acheck = Convert.ToDouble(check["Table"][0]["InAmount"].ToString());
                                var RefNumber = check["Table"][0]["RefNumber"].ToString();
                                // An empty or null result counts as a successful local update; any
                                // other text leads to the confirmation page with the same voucher
                                // number instead of the success page.
                                var valid = ClientSQLConnection.UBalancetable(Id:1, UpiId, TxnAmount, Securitytoken: secToken, acheck.ToString(), description, status.ToString());
                                if (string.IsNullOrEmpty(valid))
                                {
                                    status = 1;
                                    // The transaction details are saved on the callback thread,
                                    // before the mail and the success page are queued to the main
                                    // thread.
                                    Functions.savetransactiondetails(voucherno, orderid, RefNumber);
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        btnpay.IsEnabled = false;
                                        Functions.SendMailPayment();
                                        Functions.SuccessPage(this, "Successfull", "Your Transaction is Success.\nTxndescription:\n" + description + "\nVoucherno : " + voucherno + "\nOrderid : " + orderid, "success.png");
                                    });

                                }
                                else
                                {
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        btnpay.IsEnabled = false;
                                        Functions.SendMailPayment();
                                        Functions.ConformationPayemntPage(this, "Transaction Success! But Updation Failed", BoCode, TxnAmount, UpiId, VoucherNumber: voucherno);
                                    });
                                }

                            }
                            else
                            {
                                // Not Approved, or already settled: only shows the loading
                                // indicator, and the timer keeps polling.
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    lblLoading.IsVisible = true;
                                });
                            }
                        }
                    }
                });

                // Runs on each polling tick right after the request is sent, before its reply
                // arrives.
                Device.BeginInvokeOnMainThread(() => {
                    lblLoading.IsVisible = true;
                });
            }
            // Runs after either branch, the stopping one included.
            remSeconds++;
        }

       
    }
}
