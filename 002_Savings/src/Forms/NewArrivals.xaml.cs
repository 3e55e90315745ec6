/*
 * Page that, on appearing, stops and hides its loading control through a helper that switches both
 * properties together.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Savings.Forms
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NewArrivals: ContentPage
	{
		public NewArrivals ()
		{
			InitializeComponent ();
		}
		/// <summary>
		/// Sets running and visibility from one flag so they stay in step.
		/// </summary>
		void Fun_Loading(bool value)
		{
			lblLoading.IsRunning = value;
			lblLoading.IsVisible = value;
		}


		void ContentPage_Appearing(object sender, System.EventArgs e)
		{
			Fun_Loading(false);
		}
	}
}
