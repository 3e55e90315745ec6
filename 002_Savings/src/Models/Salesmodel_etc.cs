/*
 * Holds plain data shapes for payment checks and a small HTTP helper, Methods. The pages and view
 * models build their requests on the base URL and HttpClient that Methods provides, and each new
 * Methods object carries its own client and response slot.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;

namespace Savings.Models
{
    public class ChkPayments
    {
        public string Result { get; set; }
        public string TranId { get; set; }
        public string PaymentId { get; set; }
        public string PaymentMode { get; set; }
    }
    public class ChkSchemepg
    {
        public string TRANID { get; set; }
        public string PAYMENTID { get; set; }
        public string RECEIPTNO { get; set; }
        public string GROUPCODE { get; set; }
        public decimal AMOUNT { get; set; }
        public int INSTALLMENT { get; set; }
    }
    internal class Methods
    {
        /// <summary>
        /// Read from the SAVINGS_API_URL environment variable, falling back to the fixed default
        /// when it is unset. Callers append paths such as Registration/AppLoginReg directly, so the
        /// value needs its trailing slash.
        /// </summary>
        public string URL = Environment.GetEnvironmentVariable("SAVINGS_API_URL") ?? "https://savings-api.example/";
        /// <summary>
        /// Each page or view model that creates a Methods instance gets its own HttpClient rather
        /// than sharing one.
        /// </summary>
        public System.Net.Http.HttpClient client = new System.Net.Http.HttpClient();
        public HttpResponseMessage response;
        public HttpContent content;
        public TimeSpan Timeout { set; get; }
        public string UrlParameters { set; get; }
        /// <summary>
        /// Does a synchronous GET of URL + Parameter through the system proxy with default
        /// credentials and returns the whole body as text. Any exception yields the string "0" with
        /// its quotes, the same shape that callers strip from successful replies.
        /// </summary>
        public string GetApi(string Parameter)
        {
            try
            {
                string strURI = URL + Parameter;
                IWebProxy proxy = WebRequest.GetSystemWebProxy();
                proxy.Credentials = CredentialCache.DefaultCredentials;
                WebRequest GetRequest = WebRequest.Create(strURI);
                GetRequest.Credentials = CredentialCache.DefaultCredentials;
                GetRequest.Proxy = proxy;
                using (var GetResponse = GetRequest.GetResponse())
                using (var reader = new System.IO.StreamReader(GetResponse.GetResponseStream()))
                {
                    return reader.ReadToEnd();
                }
            }
            catch { return "\"0\""; }
        }
    }
    public class Print
    {
        public async void PrintLn(List<string> Ls, string PrinterName)
        {
        }
    }
}
