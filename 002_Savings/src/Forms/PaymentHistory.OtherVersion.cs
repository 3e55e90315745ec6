/*
 * A page that lists a customer's pending amounts. Its constructor builds the list's row template
 * in code. Each time the page appears, it fetches the amounts from the web API as JSON, then shows
 * either the list or the empty panel. The fetched list also replaces DashboardDetail.schemesList,
 * and the next appearance checks that list to decide whether to fetch at all.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Savings.Core.Model.AllScheme;
using Savings.Forms.Core;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Savings.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentHistory : ContentPage
    {
        /// <summary>
        /// Holds the rows from the last successful load. The same list instance is also stored in
        /// DashboardDetail.schemesList.
        /// </summary>
        List<AllPendingAmount> xPaymentHistoryList = new List<AllPendingAmount>();

        public PaymentHistory()
        {
            InitializeComponent();
            // The factory runs once per cell the list creates. Each cell is a Color1 outer stack
            // holding a Color3 stack with one glyph label; stkSecondView and its title are built
            // but never attached to the cell.
            lstMain.ItemTemplate = new DataTemplate(() =>
            {
                StackLayout stkView1 = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = (Color)Application.Current.Resources["Color3"],
                };

                StackLayout stkSchemeNo = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(5, 0),
                };

                Label txtCustName = new Label()
                {
                    Style = (Style)Application.Current.Resources["DashBoard_lbl"],
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = 20,
                    Text = "\U0000f119",
                    TextColor = (Color)Application.Current.Resources["TxtColor1"]
                };

                StackLayout stkSecondView = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(5, 0),
                };

                Label txtTitle = new Label()
                {
                    HorizontalOptions = LayoutOptions.Center,
                    Style = (Style)Application.Current.Resources["lblStyleSM"],
                    Text = "",
                    TextColor = (Color)Application.Current.Resources["TxtColor1"]
                };

                stkSecondView.Children.Add(txtTitle);
                stkView1.Children.Add(txtCustName);

                StackLayout stkMain = new StackLayout()
                {
                    BackgroundColor = (Color)Application.Current.Resources["Color1"],
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(5, 0),
                };

                stkMain.Children.Add(stkView1);

                return new ViewCell { View = stkMain };
            });
        }


        /// <summary>
        /// Base runs first, then the load is awaited; as an async void override, an exception from
        /// the load is not returned to the caller.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            await LoadAllScheme();
        }

        /// <summary>
        /// Runs on every appearance. Hides the empty-schemes panel and the list and shows the
        /// spinner before the request. When DashboardDetail.schemesList is empty nothing is
        /// fetched and the empty panel shows.
        /// </summary>
        private async Task LoadAllScheme()
        {
            stkSchemes.IsVisible = lstMain.IsVisible = false;
            lblLoading.IsVisible = true;
            if (DashboardDetail.schemesList.Count > 0)
            {
                // The customer id is appended unencoded to the query string.
                var xContent = await WebAPIServices.GetAsync("GetAllCustmerPendingAmount?CustomerID=" + App.CustomerDetail.CustomerID);

                // A null or empty response hides the spinner and returns with both the list and
                // the empty panel hidden.
                lblLoading.IsVisible = false;
                if (string.IsNullOrEmpty(xContent))
                    return;

                // The ?? gives an empty list when the body deserializes to null. For example, if
                // zero rows come back, schemesList becomes empty, so the next appearance skips the
                // request and shows the empty panel.
                DashboardDetail.schemesList = xPaymentHistoryList = JsonConvert.DeserializeObject<List<AllPendingAmount>>(xContent) ?? new List<AllPendingAmount>();

                // Clearing first drops the previous rows; when nothing came back it stays null.
                lstMain.ItemsSource = null;
                // The empty panel shows only when no rows came back.
                lstMain.IsVisible = true;
                stkSchemes.IsVisible = xPaymentHistoryList.Count == 0;
                if (xPaymentHistoryList.Count > 0)
                    lstMain.ItemsSource = xPaymentHistoryList;
            }
            else
            {
                lblLoading.IsVisible = false;
                stkSchemes.IsVisible = true;
            }
        }

        private void ContentPage_Appearing(object sender, EventArgs e)
        {
        }

        private void ToolbarItem_Clicked(object sender, EventArgs e)
        {

        }

        private void lstMain_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {

        }
    }
}
