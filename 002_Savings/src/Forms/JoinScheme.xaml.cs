/*
 * Loads the savings schemes from the web service and shows them in a list, where the user can
 * expand one row, choose an instalment amount and continue to the address page. The appearing
 * handler fills the shared schemes list and loads it only on the first appearance. Selection,
 * picker and Join handlers share Item and Index, so the picker and Join rely on a row having been
 * selected first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;

namespace Savings.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JoinScheme : ContentPage
    {
        /// <summary>
        /// True from construction until the first appearing handler finishes; after that, any
        /// appearance, such as coming back from a pushed page, pops this page instead.
        /// </summary>
        bool Page_Load;
        SCHEME Item = null;
        /// <summary>
        /// Position of Item in schemes, so a collapsed row goes back to the same place.
        /// </summary>
        int Index;
        Models.Methods G_Obj = new Models.Methods();
        public class SCHEME
        {
            public string SCHEMEID { get; set; }
            public string SCHEMENAME { get; set; }
            public string INSTALMENT { get; set; }
            /// <summary>
            /// WEIGHTLEDGER "Y" shows the weight logo; any other value, null included, shows the
            /// amount logo.
            /// </summary>
            public bool LOGO_AMOUNT { get { return WEIGHTLEDGER != "Y"; } }
            public bool LOGO_WEIGHT { get { return WEIGHTLEDGER == "Y"; } }
            public string WEIGHTLEDGER { get; set; }
            public string MAXINSPERMONTH { get; set; }
            /// <summary>
            /// Write-only: the JSON code is mapped for display, so "G" gives Gold, "S" gives Silver
            /// and anything else gives Others.
            /// </summary>
            public string METALTYPE {
                set
                {
                    if (value == "G")
                        METALTYPE_ = "Gold";
                    else if (value == "S")
                        METALTYPE_ = "Silver";
                    else
                        METALTYPE_ = "Others";
                }
            }
            public string METALTYPE_ { get; set; }
            public string GIFTMININS { get; set; }
            /// <summary>
            /// Only "Y" makes the free-instalment section visible; any other value hides it.
            /// </summary>
            public string FREEINS { set {
                    if (value == "Y")
                        FREEINS_IsVisible = true;
                    else
                        FREEINS_IsVisible = false;


                } }
            public bool FREEINS_IsVisible { get; set; }
            public string FREEINSNO { get; set; }
            public string FREEINSCODE { get; set; }
            public List<string> AMOUNT { get; set; }
            /// <summary>
            /// Marks the single expanded row whose details and amount picker are shown.
            /// </summary>
            public bool IsDet { get; set; }
            public string SELECT_AMOUNT { get; set; }
        }
        List<SCHEME> schemes = new List<SCHEME>();
        public JoinScheme()
		{
			InitializeComponent ();
            Page_Load = true;
        }

        private async void ContentPage_Appearing(object sender, EventArgs e)
        {
            if (!Page_Load)
            {
                await Navigation.PopAsync();
                return;
            }
            Item = null;
            try
            {
                string result = "";
                G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + "JoinScheme/GetSchemes");
                if (G_Obj.response.IsSuccessStatusCode)
                {
                    result = Convert.ToString(G_Obj.response.Content.ReadAsStringAsync().Result);
                    schemes = JsonConvert.DeserializeObject<List<SCHEME>>(result);
                    // No row starts expanded after a load.
                    foreach (var z in schemes)
                    {
                        z.IsDet = false;
                    }
                    lblLoading.IsVisible = false;
                    lblLoading.IsRunning = false;
                    lstMain.ItemsSource = schemes;
                }
                else
                {
                    lblLoading.IsVisible = false;
                    lblLoading.IsRunning = false;
                    await DisplayAlert(App.RootName, "Unstable Internet connection", "Ok");
                }
            }
            catch (Exception err)
            {
                lblLoading.IsVisible = false;
                lblLoading.IsRunning = false;
                await DisplayAlert("Error", "Something Went Wrong." + Environment.NewLine + " Please Try Again Later", "Ok");
            }
            // Set even after a failed load, so the page never retries and pops on its next
            // appearance.
            Page_Load = false;
        }
        private void lstMain_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (lstMain.SelectedItem == null)
                return;
            // Collapses the previously expanded row and clears its amount, so an old choice is not
            // carried to a later Join.
            if (Item != null)
            {
                schemes.Remove(Item);
                Item.IsDet = false;
                Item.SELECT_AMOUNT = null;
                schemes.Insert(Index, Item);
            }
            // For example, selecting the row at position 2 and then the one at 5 collapses row 2
            // in place and expands row 5.
            Item = lstMain.SelectedItem as SCHEME;
            Index = schemes.IndexOf(Item);
            schemes.Remove(Item);
            Item.IsDet = true;
            schemes.Insert(Index, Item);
            // A plain List raises no change events, so the source is reset to make the ListView
            // redraw the changed rows.
            lstMain.ItemsSource = null;
            lstMain.ItemsSource = schemes;
        }
        private void cmbAmt_SelectedIndexChanged(object sender, EventArgs e)
        {
            var _pick = sender as Picker;
            if (_pick.SelectedItem == null)
                return;
            Item.SELECT_AMOUNT = _pick.SelectedItem.ToString();
        }
        async private void Join_Clicked(object sender, EventArgs e)
        {
            // With no amount picked yet, the amounts are offered in an action sheet; Cancel, or
            // dismissing the sheet, leaves SELECT_AMOUNT null and stays on this page.
            if (Item.SELECT_AMOUNT == null)
            {
                // The buttons are the scheme's amount strings; the chosen text comes back as the
                // result.
                var _selAmt = await DisplayActionSheet("Select Amount","Cancel", null, Item.AMOUNT.ToArray());
                if (_selAmt == "Cancel" || _selAmt == null)
                    return;
                Item.SELECT_AMOUNT = _selAmt;
            }
            // The scheme id, name and chosen amount are passed on as strings.
            AddressInfo _addr = new AddressInfo(Item.SCHEMEID, Item.SCHEMENAME, Item.SELECT_AMOUNT);
            await Navigation.PushAsync(_addr);
        }
        private async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            var _noti = new NotificationPage();
            await Navigation.PushAsync(_noti);
        }
    }
}
