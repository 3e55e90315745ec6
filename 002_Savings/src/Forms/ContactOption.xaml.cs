/*
 * Shows a popup with one phone number and one email, taken from either a company profile or a map
 * location. Tapping an entry opens the device's dialer, messaging app or mail client. Both
 * constructors fill the same three labels, and the click handlers read those labels back, so the
 * shown text is what gets used.
 */
using Rg.Plugins.Popup.Pages;
using System;
using static Savings.App;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Savings.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactOption : PopupPage
    {
       

        public ContactOption(CmpProfile cmp)
        {
            // This must run before the labels are set, because they are created when the XAML
            // loads.
            InitializeComponent();
            lblcall.Text = cmp.CPHONE;
            // The call and message entries both use the phone number.
            lblmessage.Text = cmp.CPHONE;
            lblmail.Text = cmp.CEMAIL;
        }
        public ContactOption(MapCustom.MapLocation cmp)
        {
            InitializeComponent();
            lblcall.Text = cmp.Phone;
            lblmessage.Text = cmp.Phone;
            lblmail.Text = cmp.Email;
        }

        private void lblcall_Clicked(object sender, EventArgs e)
        {
            // The label text is appended to the URI scheme as it is, so "tel:" plus "555" opens
            // "tel:555".
            Device.OpenUri(new Uri("tel:" + lblcall.Text));
        }

        private void lblmessage_Clicked(object sender, EventArgs e)
        {
                Device.OpenUri(new Uri("sms:" + lblmessage.Text));
            
        }

        private void lblmail_Clicked(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri("mailto:" + lblmail.Text));
        }
    }
}
