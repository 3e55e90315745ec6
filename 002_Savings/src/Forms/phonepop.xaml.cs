/*
 * A popup page that shows a phone number and an email address, taken from a profile, a map
 * location or two strings, and opens the dialer or mail app when either is clicked.
 */
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Savings.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class phonepop : PopupPage
    {
        public phonepop(App.CmpProfile cmp)
        {
            // InitializeComponent creates the labels, so it must run before their text is set.
            InitializeComponent();
            lblcall.Text = cmp.CPHONE;
            lblmail.Text = cmp.CEMAIL;
        }
        public phonepop(string CPHONE, string CEMAIL)
        {
            InitializeComponent();
            lblcall.Text = CPHONE;
            lblmail.Text = CEMAIL;
        }
        public phonepop(MapCustom.MapLocation cmp)
        {
            InitializeComponent();
            lblcall.Text = cmp.Phone;
            lblmail.Text = cmp.Email;
        }

        private void lblcall_Clicked(object sender, EventArgs e)
        {
            // Dials whatever text the label currently shows.
            Device.OpenUri(new Uri("tel:" + lblcall.Text));
        }

        private void lblmail_Clicked(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri("mailto:" + lblmail.Text));
        }
    }
}
