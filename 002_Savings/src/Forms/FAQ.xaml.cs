/*
 * A XAML-compiled page whose toolbar button opens a NotificationPage by pushing it onto the
 * navigation stack.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Savings.Forms 
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class FAQ : ContentPage
	{
		public FAQ ()
		{
			InitializeComponent ();
        }

        async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            var loaddetails = new NotificationPage();
            // The true argument animates the page transition.
            await Navigation.PushAsync(loaddetails, true);
        }
    }
} 
