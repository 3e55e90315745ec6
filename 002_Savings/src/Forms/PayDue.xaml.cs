/*
 * Shows a member's live savings schemes in a list and leads a tap on a payable one to the payment
 * page. When the page appears, schemes for App.Mobile are fetched, each is marked payable, paid or
 * pending authorization, and the list is bound to lstMain. Selecting a row re-checks that status,
 * asks the server whether the last payment is verified, then pushes PayDueFor. All requests go
 * through the one Methods object, whose response field each call overwrites. A separate check
 * reads a maintenance window from the server and refuses payment inside it.
 */
using Newtonsoft.Json;
using Plugin.Connectivity;
using Savings.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Savings.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PayDue : TabbedPage
    {
        /// <summary>
        /// Holds the shared client, base URL and last response; since every request stores its
        /// result in response, that field is read right after the await that set it.
        /// </summary>
        Methods G_Obj = new Methods();
        string AppVer = "";
        /// <summary>
        /// Set true by the constructor and false at the end of each Appearing pass.
        /// </summary>
        bool Page_Load;
        public PayDue()
        {
            InitializeComponent();
            // Each row is built by PendingDueCellTemplate.LoadDataTemplate.
            lstMain.ItemTemplate = new DataTemplate(new PendingDueCellTemplate().LoadDataTemplate);
            // Not awaited, so the constructor returns while the company profile loads; an
            // exception there surfaces as an alert, not to the caller.
            GetCompany();
            Page_Load = true;
        }
        private async Task GetCompany()
        {
            try
            {
                G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + "Company/GetCompany");
                if (G_Obj.response.IsSuccessStatusCode)
                {
                    // The profile is stored in the static App.cmpProfile; a non-success status
                    // leaves the previous value unchanged.
                    App.cmpProfile = JsonConvert.DeserializeObject<App.CmpProfile>(Convert.ToString(G_Obj.response.Content.ReadAsStringAsync().Result));
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", "Something Went Wrong." + Environment.NewLine + " Please Try Again Later", "Ok");
            }
        }
        private async Task<bool> MaintenanceCheckAsync()
        {
            try
            {
                // Recorded on the AppVer field each time the check runs.
                AppVer = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                string maintenanceWindow = "";
                string content = "";

                G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + "SoftControl/GetSoftControl?CTL=APP_MAIN_TIME");

                if (G_Obj.response.IsSuccessStatusCode)
                {
                    content = Convert.ToString(G_Obj.response.Content.ReadAsStringAsync().Result);
                    // Drops slash-quote pairs, then turns the remaining quotes into spaces that
                    // Trim removes, so a quoted JSON string body leaves just the two times.
                    content = content.Replace(@"/""", "");
                    content = content.Replace('"', ' ');
                    maintenanceWindow = content.Trim();
                }
                // The control value must read "HH:mm:ss,HH:mm:ss" once quotes are stripped. If the
                // request fails, maintenanceWindow stays empty, a[1] throws, and the catch lets payment
                // proceed.
                string[] a = maintenanceWindow.Split(',');
                string[] b = a[0].Split(':');
                string[] c = a[1].Split(':');

                TimeSpan MaintenanceStart = new TimeSpan(Convert.ToInt16(b[0]), Convert.ToInt16(b[1]), Convert.ToInt16(b[2]));
                TimeSpan MaintenanceEnd = new TimeSpan(Convert.ToInt16(c[0]), Convert.ToInt16(c[1]), Convert.ToInt16(c[2]));
                TimeSpan CurrentTime = System.DateTime.Now.TimeOfDay;

                // The OR treats the window as running past midnight: with 23:00:00,01:00:00, both
                // 23:30 and 00:30 match and payment is refused, while 12:00 matches neither. The
                // comparison uses the device's local time of day.
                if (CurrentTime >= MaintenanceStart || CurrentTime <= MaintenanceEnd)
                {
                    await DisplayAlert(App.RootName, "Can't Pay in App From IST : " + MaintenanceStart.ToString(@"hh\:mm") + " to " + MaintenanceEnd.ToString(@"hh\:mm"), "OK");
                    return false;
                }
                return true;
            }
            catch
            {
                // A non-numeric field or a time with fewer than three parts also lands here and
                // allows payment.
                return true;
            }
        }
        private async void ContentPage_Appearing(object sender, EventArgs e)
        {
            try
            {
                lstMain.BeginRefresh();
                lstMain.EndRefresh();
            }
            catch
            {

            }
            // Offline, the spinner is stopped and nothing is fetched.
            if (!CrossConnectivity.Current.IsConnected)
            {
                lblLoading.IsVisible = false;
                lblLoading.IsRunning = false;
                await DisplayAlert(App.RootName, "Unstable Internet connection", "OK");
                return;
            }
            try
            {
                List<LiveScheme> schemes = new List<LiveScheme>();
                List<LiveScheme> Bindschemes = new List<LiveScheme>();
                G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + "PayDue/GetLiveSchemes?MobileNo=" + App.Mobile);
                if (G_Obj.response.IsSuccessStatusCode)
                {
                    schemes = JsonConvert.DeserializeObject<List<LiveScheme>>(Convert.ToString(G_Obj.response.Content.ReadAsStringAsync().Result));
                    foreach (var x in schemes)
                    {
                        // The payable window ends NOOFINS months after JOINDATE: a scheme joined
                        // five months ago with NOOFINS 12 is still inside it, so it stays green
                        // unless PAINDINS equals NOOFINS.
                        DateTime a = Convert.ToDateTime(x.JOINDATE);
                        DateTime b = a.AddMonths(Convert.ToInt32(x.NOOFINS));
                        DateTime c = DateTime.Now;
                        if (c.Date <= b.Date)
                        {
                            if (x.PAINDINS != x.NOOFINS)
                            {
                                x.PayStatus = "Click to Pay";
                                x.STATUS = "Green";
                                x.StkPending = false;
                                x.Stkdet = true;
                            }
                            else
                            {
                                x.PayStatus = "Already Paid";
                                x.STATUS = "Red";
                                x.StkPending = false;
                                x.Stkdet = true;
                            }
                        }
                        else
                        {
                            // Past the end date the scheme shows as paid whatever PAINDINS holds.
                            x.PayStatus = "Already Paid";
                            x.STATUS = "Red";
                            x.StkPending = false;
                            x.Stkdet = true;
                        }
                        // Runs after the date rules, so an unauthorized scheme overrides them;
                        // StkPending and Stkdet are set opposite to every other case.
                        if (x.ACTIVE == "N")
                        {
                            x.PayStatus = "Authorization Pending";
                            x.STATUS = "Red";
                            x.StkPending = true;
                            x.Stkdet = false;
                        }
                        // A null WEIGHTLEDGER counts as an amount ledger, as LOGO_AMOUNT has it.
                        if(x.WEIGHTLEDGER == null || x.WEIGHTLEDGER.Contains("N"))
                        {
                            x.DISPLAYWEIGHT = false;
                        }
                        else
                        {
                            x.DISPLAYWEIGHT = true;
                        }
                        Bindschemes.Add(x);
                    }
                    lblLoading.IsVisible = false;
                    lblLoading.IsRunning = false;
                    // Binds the same objects marked above; an empty result shows stkSchemes in
                    // place of rows.
                    lstMain.ItemsSource = schemes;
                    if (schemes.Count == 0)
                    {
                        stkSchemes.IsVisible = true;
                    }
                    else
                    {
                        stkSchemes.IsVisible = false;
                    }
                }
                else
                {
                    // Retries by calling the handler again after a pause, so a server that keeps
                    // failing is asked once every few seconds.
                    DependencyService.Get<IMessage>().LongTime("Please Wait! We are fetching your Details");
                    await Task.Delay(3500);
                    this.ContentPage_Appearing(this, e);
                }
            }
            catch (Exception ex)
            {
                // Also reached when JOINDATE or NOOFINS cannot be converted, in which case nothing
                // is bound.
                lblLoading.IsVisible = false;
                lblLoading.IsRunning = false;
                await DisplayAlert("Error", "Something Went Wrong." + Environment.NewLine + " Please Try Again Later", "Ok");
            }
            Page_Load = false;
        }
        /// <summary>
        /// Separate from the LiveScheme list declared locally in the Appearing handler.
        /// </summary>
        List<SCHEME> schemes = new List<SCHEME>();
        private async void lstMain_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                lblLoading.IsVisible = false;
                lblLoading.IsRunning = false;
                await DisplayAlert(App.RootName, "Unstable Internet connection", "OK");
                return;
            }
            var Item = lstMain.SelectedItem as LiveScheme;
            // A cleared selection raises the event with no item, which is ignored.
            if (Item == null)
                return;
            // Checked first: an inactive scheme is also marked "Red".
            if (Item.ACTIVE == "N")
            {
                await DisplayAlert(App.RootName, "Authorized Pending", "Ok");
                return;
            }
            try
            {
                // Compared as integers here, whereas the Appearing handler compares PAINDINS and
                // NOOFINS by equality; 12 paid of 12 stops here before the status check. If a
                // conversion fails or STATUS is null, the empty catch lets the flow go on to the
                // verification request.
                if (Convert.ToInt32(Item.PAINDINS) >= Convert.ToInt32(Item.NOOFINS))
                {
                    await DisplayAlert(App.RootName, "This Month Already Paid", "Ok");
                    return;
                }
                else if (Item.STATUS.ToUpper() == "RED")
                {
                    await DisplayAlert(App.RootName, "Already Paid Or Matured Scheme", "Ok");
                    return;
                }
            }
            catch
            {

            }
            try
            {
                // Asks whether this mobile number's last payment for the group has been verified.
                G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + "PaymentVerification/GetCheckData?UMOBILENO=" + App.Mobile.ToString() +
                    "&GROUPCODE=" + Item.GROUPCODE);
                if(G_Obj.response.IsSuccessStatusCode)
                {
                    // A body of 0, once quotes are stripped, blocks payment; any other body, or a
                    // non-success status, lets the payment page open.
                    if(G_Obj.response.Content.ReadAsStringAsync().Result.Replace('"', ' ').Trim() == "0")
                    {
                        await DisplayAlert(App.RootName, "Your Previous Payment Not Verified Kindly Wait for Sometime", "OK");
                        return;
                    }
                }
                // The selected scheme is handed to the payment page, which is pushed on the
                // navigation stack.
                PayDueFor PayDues = new PayDueFor(Item);
                await Navigation.PushAsync(PayDues);
            }
            catch (Exception ex)
            {
            }
        }
        private async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            // Opens the notification list on top of this page.
            NotificationPage notificationPage = new NotificationPage();
            await Navigation.PushAsync(notificationPage);
        }

        private void OnDeleteSwipeItemInvoked(object sender, EventArgs e)
        {
        }

    }
}
