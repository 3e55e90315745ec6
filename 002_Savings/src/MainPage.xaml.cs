/*
 * A content page whose layout and event wiring come from its XAML, loaded in the constructor.
 */
using System;
using Xamarin.Forms;

namespace Savings
{
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            InitializeComponent();
        }

        private void ContentPage_Appearing(object sender, EventArgs e)
        {
        }

        private async void OnOpenPupup(object sender, EventArgs e)
        {
        }
    }
}
