/*
 * Builds the master-detail shell page. Once the page is constructed, it fetches the
 * customer-support mobile number and email from the server's soft-control endpoint into the static
 * support object. The fetch is started from the constructor without being awaited, so
 * Master.support.Mobile and Email stay null until each reply arrives. A failure leaves them as
 * they were.
 */
using Savings.ViewModels;
using System;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Json = Newtonsoft.Json;
using JObject = Newtonsoft.Json.Linq.JObject;
using JArray = Newtonsoft.Json.Linq.JArray;
using JToken = Newtonsoft.Json.Linq.JToken;
using System.Net.Sockets;
using Newtonsoft.Json.Linq;
using System.Runtime.CompilerServices;
using Savings.Master;
using Savings.Models;

namespace Savings.Master
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Master : MasterDetailPage
    {
        Methods G_Obj = new Methods();
        /// <summary>
        /// Static, so every page reads the same support details, whichever Master instance loaded
        /// them.
        /// </summary>
        public static Support support = new Support();
        public class Support
        {
            public string Mobile { get; set; }
            public string Email { get; set; }
        }
		public Master()
        {
            InitializeComponent();
            GETDET();
        }
        public async void GETDET()
        {
            try
            {
                string Result = "";

                G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + "SoftControl/GetSoftControl?CTL=APP_CUSMOBILE");
                if (G_Obj.response.IsSuccessStatusCode)
                {
                    Result = System.Convert.ToString(G_Obj.response.Content.ReadAsStringAsync().Result);
                    // Drops the first and last character, the quotes around a JSON string body: a
                    // body of "x@y" (five characters) becomes x@y via Substring(1, 3).
                    Result = Result.Substring(1, Result.Length - 2);
                    support.Mobile = Result.Trim();
                }
                // Runs only after the mobile request completes and reuses the same response field.
                // An exception in the first request, including one from a body too short to strip,
                // skips this request as well.
                G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + "SoftControl/GetSoftControl?CTL=APP_CUSEMAIL");
                if (G_Obj.response.IsSuccessStatusCode)
                {
                    Result = System.Convert.ToString(G_Obj.response.Content.ReadAsStringAsync().Result);
                    Result = Result.Substring(1, Result.Length - 2);
                    support.Email = Result.Trim();
                }
            }
            catch (Exception) { }
        }
    }
}
