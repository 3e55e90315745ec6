/*
 * Starts the app. The constructor reads saved login details back from the WebView cookie store. It
 * then fetches three server control values through PayCheck and blocks until that finishes. It
 * fills branding and image URL settings and picks the first page. The static properties are
 * app-wide state read elsewhere. OnSleep writes the credentials back to cookies, or clears all
 * cookies, depending on RememberLog.
 */
using Android.Webkit;
using System;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Push;
using Newtonsoft.Json;
using Savings.Forms;
using Savings.Models;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Connectivity;
using System.Net.Http;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
namespace Savings
{
    public partial class App : Application
    {
        /// <summary>
        /// Static properties are shared, app-wide values. They are filled by the constructor, by
        /// PayCheck, or by code outside this class.
        /// </summary>
        public static string SYSTEMID { get; set; }
        public static string LOCKWEBSITE { get; set; }
        public static string PaymentLink { get; set; }
        public static string UUID { get; set; }
        public static string TOKEN { get; set; }
        public static int ScreenHeight { get; set; }
        public static int ScreenWidth { get; set; }

        public static string Mobile { get; set; }
        public static string Pwd { get; set; }
        public static bool RememberLog { get; set; }
        public static string Email { get; set; }
        public static bool MobileNoUpdated { get; set; }
        public static string RootName { get; set; }
        public static string ImageBaseUrl { get; set; }
        public static string copyRights { get; set; }
        public static string ImagePlayUrl { get; set; }
        public static string ImageCompUrl { get; set; }
        public static string LastLoginTime { get; set; }
        public static string LoginDateTime { get; set; }
        public static string APPID { get; set; }
        public static string APPENV { get; set; }
        public static string SECRETKEY { get; set; }
        public static string PINCODEURL { get; set; }
        Methods G_Obj = new Methods();

        public App(bool fromNotification)
        {
            InitializeComponent();

            AppCenter.Start("<APPCENTER_APP_SECRET>", typeof(Push));
            SYSTEMID = "APP";
            // These cookies are written in OnSleep. Before the first sleep they may not exist, so
            // Mobile and Pwd can start empty.
            Mobile = CookieManager.Instance.GetCookie("Lorbetro_Uname");
            Pwd = CookieManager.Instance.GetCookie("Lorbetro_Pwd");
            // Blocking here guarantees that LOCKWEBSITE has been fetched before the page choice
            // below reads it.
            Task.Run(PayCheck).Wait();
            // This is set to true on every launch, so OnSleep keeps the credentials unless
            // something changes the flag first.
            RememberLog = true;
            RootName = " Melralio Jewellers";
            ImageBaseUrl = "http://images.example/images/";
            // The year comes from the device clock at launch.
            copyRights = "©" + DateTime.Now.Year.ToString() + " Melralio Jewellers. ";
            ImagePlayUrl = "http://store.example/images/googleplay.png";
            ImageCompUrl = "logo.png";
            // Only the exact value "Y" shows the maintenance page. A null from a failed or skipped
            // fetch falls through to normal startup.
            if (LOCKWEBSITE == "Y")
                MainPage = new NavigationPage(new MaintenancePage());
            else
            {
                // The host that builds App decides this flag. True opens the notification page
                // instead of the login page.
                if (fromNotification == true)
                    MainPage = new NavigationPage(new NotificationPage());
                else
                    MainPage = new NavigationPage(new Login()); 
            }
        }
        public static async Task PayCheck()
        {
            // Any exception ends the remaining requests silently. Values fetched before the
            // failure are kept, and later ones stay at their previous value.
            try
            {
                Methods G_Obj = new Methods();
                // Each control is fetched from the same endpoint with a different CTL name, and
                // the body is read as a JSON string. A non-success status leaves the property
                // unchanged.
                G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + "SoftControl/GetSoftControl?CTL=LOCKWEBSITE");
                if (G_Obj.response.IsSuccessStatusCode)
                {
                    LOCKWEBSITE = JsonConvert.DeserializeObject<string>(Convert.ToString(G_Obj.response.Content.ReadAsStringAsync().Result));
                }
                G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + "SoftControl/GetSoftControl?CTL=APP_PAYTYPE");
                if (G_Obj.response.IsSuccessStatusCode)
                {
                    APPENV = JsonConvert.DeserializeObject<string>(Convert.ToString(G_Obj.response.Content.ReadAsStringAsync().Result));
                }
                G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + "SoftControl/GetSoftControl?CTL=APP_PINCODEURL");
                if (G_Obj.response.IsSuccessStatusCode)
                {
                    PINCODEURL = JsonConvert.DeserializeObject<string>(Convert.ToString(G_Obj.response.Content.ReadAsStringAsync().Result));
                }
            }
            catch (Exception)
            {
            }
        }
        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
            // The time of going to the background is recorded in LastLoginTime.
            LastLoginTime = DateTime.Now.ToString();
            // When true, the current Mobile and Pwd are saved so the next launch can read them
            // back. Otherwise every cookie, including session cookies, is removed.
            if (RememberLog == true)
            {
                CookieManager.Instance.SetCookie("Lorbetro_Uname", Mobile);
                CookieManager.Instance.SetCookie("Lorbetro_Pwd", Pwd);
            }
            else
            {
                CookieManager.Instance.RemoveAllCookie();
                CookieManager.Instance.RemoveSessionCookie();
            }
        }

        protected override async void OnResume()
        {
            // Resuming only refreshes the timestamp and does not re-run PayCheck.
            LastLoginTime = DateTime.Now.ToString();
        }
    }
}
