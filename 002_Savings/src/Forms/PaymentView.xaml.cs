/*
 * When the page appears, it fetches payment statuses for the mobile number in App.Mobile from the
 * PayDue/PaymentStatusView endpoint, binds them to lstMain, and shows stkTranview when there are
 * none. The loading indicator stays on for the request and is turned off whether it succeeds or
 * throws.
 */
using Newtonsoft.Json;
using Savings.Models;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Savings.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentView : ContentPage
    {
        public static string groupcode;
        Methods G_Obj = new Methods();
        public PaymentView()
        {
            InitializeComponent();
        }

        StatusView view = new StatusView();
        /// <summary>
        /// Starts empty, so the count check below shows the empty panel if the first request
        /// returns a non-success status.
        /// </summary>
        List<StatusView> lstview = new List<StatusView>();

        private async void ContentPage_Appearing(object sender, EventArgs e)
        { 
            try
            {
                Fun_load(true);
                string json = "";
                G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + "PayDue/PaymentStatusView?Mobileno=" + App.Mobile);
                if (G_Obj.response.IsSuccessStatusCode)
                {
                    json = Convert.ToString(G_Obj.response.Content.ReadAsStringAsync().Result);
                    lstview = JsonConvert.DeserializeObject<List<StatusView>>(json);
                    lstMain.ItemsSource = null;
                    lstMain.ItemsSource = lstview;
                }
                // On a non-success status the list keeps its earlier contents, so this reflects
                // the last good load.
                stkTranview.IsVisible = lstview.Count == 0;
                Fun_load(false);
            }
            catch
            {
                // Only the indicator is reset here; list and empty-panel visibility keep their
                // previous state.
                Fun_load(false);
            }
        }

        private void Fun_load(bool value)
        {
            lblLoading.IsVisible = value;
            lblLoading.IsRunning = value;
        }
    }
}
