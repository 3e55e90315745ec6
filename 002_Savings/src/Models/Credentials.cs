using System;

namespace Savings.Models
{
    /// <summary>
    /// The payment gateway's credentials, as the app's server hands them out with each order
    /// (App.APPID, App.SECRETKEY), and the gateway's addresses (PAYMENTS_API_URL).
    /// </summary>
    public static class Credentials
    {
        static string URL => Environment.GetEnvironmentVariable("PAYMENTS_API_URL") ?? "https://api.payments.example/";

        public static string GetAppId() => App.APPID;
        public static string GetSecret() => App.SECRETKEY;
        public static string PostURL() => URL + "api/v2/cftoken/order";
        public static string UpiPostURL(string stage) => URL + (stage == "INITIATE" ? "pg/orders" : "pg/orders/pay");
    }
}
