/*
 * Page whose call handler opens a tel: URI built from the phone number held in App.cmpProfile.
 */
using Plugin.Share;
using Plugin.Share.Abstractions;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Savings.Forms
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Manageyourapp : ContentPage
	{
		public Manageyourapp()
		{
			InitializeComponent();
		}
        void call_Clicked(object sender, EventArgs e)
        {
            // CPHONE is appended without escaping, so its characters go into the URI exactly as
            // stored.
            Device.OpenUri(new Uri("tel:"+App.cmpProfile.CPHONE));
        }
    }
}
