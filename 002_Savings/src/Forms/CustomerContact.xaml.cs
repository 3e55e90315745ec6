/*
 * A popup that fetches a customer-contact mobile number and email address from two "SoftControl"
 * requests on the shared Methods client and shows them in labels. Tapping either label opens a
 * mail or phone URI built from that label's text.
 */
using System;
using System.Net.Http;
using Rg.Plugins.Popup.Pages;
using Savings.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Savings.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerContact : PopupPage
	{
        Methods G_Obj = new Methods();
        public CustomerContact ()
		{
			InitializeComponent ();
            // GetDet is not awaited, so the popup can appear before the labels are filled.
            GetDet();
		}
        private async void GetDet()
        {
            // Any exception ends both lookups, so a failed mobile request also leaves the email
            // label unset.
            try
            {
                string values = "";
                G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + "SoftControl/GetSoftControl?CTL=APP_CUSMOBILE");
                if (G_Obj.response.IsSuccessStatusCode)
                {
                    values = Convert.ToString(G_Obj.response.Content.ReadAsStringAsync().Result);
                    // Drops the body's first and last characters, so "\"12345\"" becomes 12345. A
                    // body shorter than two characters throws and is caught below.
                    values = values.Substring(1, values.Length - 2);
                    lblMobile.Text = values.Trim();
                }
                G_Obj.response = await G_Obj.client.GetAsync(G_Obj.URL + "SoftControl/GetSoftControl?CTL=APP_CUSEMAIL");
                if (G_Obj.response.IsSuccessStatusCode)
                {
                    values = Convert.ToString(G_Obj.response.Content.ReadAsStringAsync().Result);
                    values = values.Substring(1, values.Length - 2);
                    lblEmail.Text = values.Trim();
                }
            }
            catch (Exception)
            {}
        }
        void lblEmail_tapped(System.Object sender, System.EventArgs e)
        {
            // Uses whatever text the label currently holds, including its XAML default if the
            // lookup failed.
            Device.OpenUri(new System.Uri(("mailto:" + lblEmail.Text)));
        }

        void lblMobile_tapped(System.Object sender, System.EventArgs e)
        {
            Device.OpenUri(new System.Uri(("tel:" + lblMobile.Text)));
        }
    }
}
