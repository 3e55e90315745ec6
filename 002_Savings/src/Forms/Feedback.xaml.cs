/*
 * Page whose loading indicator is switched off each time the page appears.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Savings.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Feedback : ContentPage
    {
        public Feedback()
        {
            InitializeComponent();
        }
        private void Fun_Loading(bool value)
        {
            // Running and visibility are set from the same flag, so the indicator is either shown
            // and running or hidden and stopped.
            lblLoading.IsRunning = value;
            lblLoading.IsVisible = value;
        }
        private void ContentPage_Appearing(object sender, EventArgs e)
        {
            Fun_Loading(false);
        }
    }
}
