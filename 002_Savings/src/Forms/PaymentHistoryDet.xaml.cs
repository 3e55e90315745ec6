/*
 * Shows a member's installment payment history for a savings scheme. The parameterized constructor
 * fills the header labels from caller-supplied values and stores the weight-display flag. When the
 * page appears, it checks connectivity and requests ledger rows from a web endpoint, using the
 * group code and registration number read back from those labels. It then stamps each row with the
 * flag and binds the rows to the list. Page content is disabled during the request, and a failing
 * status or an exception hides the spinner and shows an alert.
 */
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.Fingerprint;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Savings.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentHistoryDet : ContentPage
    {
        Models.Methods G_Obj = new Models.Methods();
        /// <summary>
        /// One ledger row deserialized from the JSON response; its property names map to the
        /// response fields.
        /// </summary>
        public class LedgerDet
        {
            public string INSTALLMENT { get; set; }

            public string RECEIPTNO { get; set; }
            public string RDATE { get; set; }
            public string RATE { get; set; }
            public string AMOUNT { get; set; }
            public string WEIGHT { get; set; }


            public bool DISPLAYWEIGHT { get; set; }
            public string TOTAMOUNT { get; set; }
            public string TOTWEIGHT { get; set; }
            public string MODEPAY { get; set; }

        }

        /// <summary>
        /// Defaults to true, so the parameterless constructor leaves weights shown.
        /// </summary>
        bool DISPLAYWEIGHT = true;
        public PaymentHistoryDet()
        {
            InitializeComponent();

        }
        public PaymentHistoryDet(string _GROUPCODE,string _REGNO,string _SCHEME,string _PNAME,string _MOBILE,string _NOOFINS,string _PAIDINS,bool _DISPLAYWEIGHT)
        {
            InitializeComponent();
            lblScheme.Text = _SCHEME;
            lblPname.Text = _PNAME;
            lblMobile.Text = _MOBILE;
            // Hides the mobile row when the caller passed an empty or null number.
            if (lblMobile.Text =="" || lblMobile.Text == null)
            {
                slMobile.IsVisible = false;

            }
            // These two labels double as the request's query values in ContentPage_Appearing, so
            // they must be set before the page appears.
            lblGroupCode.Text = _GROUPCODE;
            lblRegNo.Text = _REGNO;
            DISPLAYWEIGHT = _DISPLAYWEIGHT;
            lblNoOfIns.Text = _NOOFINS;
            lblPainIns.Text = _PAIDINS;


        }
        private async void ContentPage_Appearing(object sender, EventArgs e)
        {
            // When offline, the spinner stops and an alert shows, and the list and content state
            // are left untouched.
            if (!CrossConnectivity.Current.IsConnected)
            {
                lblLoading.IsVisible = false;
                lblLoading.IsRunning = false;
                await DisplayAlert(App.RootName, "Unstable Internet connection", "OK");
                return;
            }         
            Content.IsEnabled = false;
            
            
                try
                {
                    lstMain.BeginRefresh();
                    lstMain.EndRefresh();

                }
                catch
                {

                }
                try
                {

                    List<LedgerDet> lstLeg = new List<LedgerDet>();
                    // For example, group code "A1" and registration "7" give the URL plus
                    // "Ledger/GetLedgerDet?GROUPCODE=A1&REGNO=7".
                    G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + "Ledger/GetLedgerDet?GROUPCODE=" + lblGroupCode.Text.ToString()+ "&REGNO=" + lblRegNo.Text.ToString());
                    if (G_Obj.response.IsSuccessStatusCode)
                    {
                        lstLeg = JsonConvert.DeserializeObject<List<LedgerDet>>(Convert.ToString(G_Obj.response.Content.ReadAsStringAsync().Result));
                        lblLoading.IsVisible = false;
                        lblLoading.IsRunning = false;
                        // The item templates bind per row, so the page-level flag is copied onto
                        // every row.
                        foreach (var lst in lstLeg)
                        {
                            lst.DISPLAYWEIGHT = DISPLAYWEIGHT;
                        }
                       
                        lstMain.ItemsSource = lstLeg;
                    }
                    else
                    {
                        // A non-success status shows the same connection message as being offline.
                        lblLoading.IsVisible = false;
                        lblLoading.IsRunning = false;
                        await DisplayAlert(App.RootName, "Unstable Internet connection", "Ok");
                    }
                }
                catch (Exception ex)
                {
                    lblLoading.IsVisible = false;
                    lblLoading.IsRunning = false;
                    await DisplayAlert("Error", "Something Went Wrong." + Environment.NewLine + " Please Try Again Later", "Ok");
                    

                }

            // Runs after success, a non-success status or a caught exception, because neither
            // catch rethrows.
            Content.IsEnabled = true;
        }
        private async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            // Each tap pushes a fresh NotificationPage onto the navigation stack.
            NotificationPage NP = new NotificationPage();
            await Navigation.PushAsync(NP);
        }
    }
}
