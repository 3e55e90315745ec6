/*
 * Talks to the payment gateway: it requests an order token for either a classic checkout or a UPI
 * flow, builds the checkout parameter map, and fetches the UPI app link. The orderId field is
 * shared state, so GetOrderToken or GetOrderTokenUpi must run before GetCheckoutParams, which
 * reads it as is. Token requests use a fresh HttpClient carrying the app id and secret headers
 * from Models.Credentials. Each reply is parsed with JObject and one named property is taken from
 * it.
 */
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;
using Savings.Models;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Savings.ViewModels
{
    public class MainViewModel
    {
        private string orderId;
        private HttpClient Client;
        Methods G_Obj = new Methods();
        string Result = "";
        public MainViewModel()
        {
        }

        /// <summary>
        /// Uses _orderId as the order id, or Forms.Payment.Ord when it is null or empty. Posts the
        /// order id, amount and INR as indented JSON to Credentials.PostURL() and returns the
        /// reply's cftoken as text. A reply without cftoken makes GetValue return null, so ToString
        /// throws to the caller.
        /// </summary>
        public async Task<string> GetOrderToken(string _orderId, string _OrderAmount)
        {
            if (string.IsNullOrEmpty(_orderId))
            {
                this.orderId = Forms.Payment.Ord;
            }
            else
            {
                this.orderId = _orderId;
            }
            // Replaces the Client field with a new instance on every call, so headers added here
            // are never added twice to the same client.
            Client = new HttpClient();
            Client.DefaultRequestHeaders.Add("x-client-id", Models.Credentials.GetAppId());
            Client.DefaultRequestHeaders.Add("x-client-secret", Models.Credentials.GetSecret());
            var st = JsonConvert.SerializeObject(GetOrderParams(_OrderAmount), Newtonsoft.Json.Formatting.Indented);
            var JsonPostdata = new StringContent(st, Encoding.UTF8, "application/json");
            var response = await Client.PostAsync(Models.Credentials.PostURL(), JsonPostdata);
            var responseJson = await response.Content.ReadAsStringAsync();

            var responseObject = JObject.Parse(responseJson);
            var ordertoken = responseObject.GetValue("cftoken");
            return ordertoken.ToString();
        }
        /// <summary>
        /// Fills any empty customer email, note, name or phone with a fixed placeholder. These are
        /// combined with the app id, the orderId set by the last token call, INR and the fixed list
        /// of allowed payment modes.
        /// </summary>
        public Dictionary<string, string> GetCheckoutParams(string ParamOrderAmount,string ParamOrderNote, string ParamCustomerName, string ParamCustomerPhone, string ParamCustomerEmail)
        {
            if (string.IsNullOrEmpty(ParamCustomerEmail))
            {
                ParamCustomerEmail = "test@gmail.com";
            }
            if (string.IsNullOrEmpty(ParamOrderNote))
            {
                ParamOrderNote = "Test User";
            }
            if (string.IsNullOrEmpty(ParamCustomerName))
            {
                ParamCustomerName = "Unknown Customer";
            }
            if (string.IsNullOrEmpty(ParamCustomerPhone))
            {
                ParamCustomerPhone = "9999999999";
            }
            return new Dictionary<string, string>
            {
                {"appId", Models.Credentials.GetAppId()},
                {"orderId",  orderId},
                {"orderAmount",  ParamOrderAmount },
                {"orderCurrency", "INR"},
                {"orderNote", ParamOrderNote},
                {"customerName", ParamCustomerName},
                {"customerPhone", ParamCustomerPhone},
                {"customerEmail", ParamCustomerEmail },
                {"paymentModes", "cc,dc,nb,paypal,wallet"}
            };
        }

        /// <summary>
        /// The amount defaults to "1" when omitted, and the conditional passes every other value
        /// unchanged, so orderAmount always equals _Amount; for example "250.00" is sent as
        /// "250.00".
        /// </summary>
        private Dictionary<string, string> GetOrderParams(string _Amount= "1")
        {
            return new Dictionary<string, string>
            {
                {"orderId", this.orderId},
                {"orderAmount", _Amount=="1"?"1":_Amount},
                {"orderCurrency", "INR"}
            };
        }

        /// <summary>
        /// Builds the UPI order body with nested customer_details and order_meta, posts it to the
        /// INITIATE address with a version header and a fixed request id, and returns order_token
        /// from the reply. An empty email gets a placeholder, while a null customer id, name or
        /// phone throws at the Trim calls.
        /// </summary>
        public async Task<string> GetOrderTokenUpi(string _orderId, string _OrderAmount, string _customerid, string _customername, string phone,string email)
        {
            if (string.IsNullOrEmpty(_orderId))
            {
                this.orderId = Forms.Payment.Ord;
            }
            else
            {
                this.orderId = _orderId;
            }
            // This local client shadows the Client field, which this method leaves untouched.
            HttpClient Client = new HttpClient();
            Token _Obj = new Token();   
            Client.DefaultRequestHeaders.Add("x-client-id", Models.Credentials.GetAppId());
            Client.DefaultRequestHeaders.Add("x-client-secret", Models.Credentials.GetSecret());
            Client.DefaultRequestHeaders.Add("x-api-version", "2021-05-21");
            Client.DefaultRequestHeaders.Add("x-request-id", "c");
            if(string.IsNullOrEmpty(email))
            {
                email = "testc@gmail.com";
            }
            _Obj.order_id = this.orderId;
            _Obj.order_amount = _OrderAmount;
            _Obj.order_currency = "INR";
            _Obj.customer_details.customer_id = _customerid.TrimStart().TrimEnd().Trim();
            _Obj.customer_details.customer_name = _customername.TrimStart().TrimEnd().Trim();
            _Obj.customer_details.customer_phone = phone.TrimStart().TrimEnd().Trim();
            _Obj.customer_details.customer_email = email.TrimStart().TrimEnd().Trim();
            _Obj.order_meta.notify_url=G_Obj.URL.Replace("http:", "httpS:") + "PG/";
            // The {order_id} and {order_token} markers are sent as literal text, since the string
            // is not interpolated.
            _Obj.order_meta.return_url= G_Obj.URL.Replace("http:", "httpS:") + "PG/HandleResponse?order_id={order_id}&order_token={order_token}";
            _Obj.order_meta.payment_methods = "";
            var st = JsonConvert.SerializeObject(_Obj);

            var JsonPostdata = new StringContent(st, Encoding.UTF8, "application/json");
            var response = await Client.PostAsync(Models.Credentials.UpiPostURL("INITIATE"), JsonPostdata);
            var responseJson = await response.Content.ReadAsStringAsync();

            var responseObject = JObject.Parse(responseJson);
            var ordertoken = responseObject.GetValue("order_token");
            return ordertoken.ToString();
        }
        /// <summary>
        /// Posts a caller-built JSON body to the PAY address with only the version header. It then
        /// walks data, then payload, then default, re-parsing each level from its text, and returns
        /// that last value. A missing level gives null, and the next ToString throws.
        /// </summary>
        public async Task<string> GetLink(string jsonstr)
        {
            Client = new HttpClient();
            Client.DefaultRequestHeaders.Add("x-api-version", "2021-05-21");
            var JsonPostdata = new StringContent(jsonstr, Encoding.UTF8, "application/json");
            var response = await Client.PostAsync(Models.Credentials.UpiPostURL("PAY"), JsonPostdata);
            var responseJson = await response.Content.ReadAsStringAsync();
            var responseObject = JObject.Parse(responseJson);
            var data = responseObject.GetValue("data");
            var deeplink= JObject.Parse(data.ToString());
            var upiurl = deeplink.GetValue("payload");
            var app_url= JObject.Parse(upiurl.ToString());
            var defaultLink = app_url.GetValue("default");
            return defaultLink.ToString();
        }

        public class Token
        {
            public string order_id { get; set; }
            public string order_amount { get; set; }
            public string order_currency { get; set; }
            /// <summary>
            /// These public fields are created up front, so customer_details and order_meta can be
            /// filled without null checks, and Json.NET writes them out as nested objects.
            /// </summary>
            public Cusdet customer_details = new Cusdet();
            public UPIURL order_meta = new UPIURL();

        }
        public class Cusdet
        {
            public string customer_id { get; set; }
            public string customer_name { get; set; }
            public string customer_email { get; set; }
            public string customer_phone { get; set; }

        }
        public class UPIURL
        {
            public string notify_url { get; set; }
            public string return_url { get; set; }
            public string payment_methods { get; set; }
        }
    }
}
