/*
 * Builds the payment page in code: an initially hidden empty-state panel, a running spinner, and a
 * list whose rows come from CreatePaymentCell.
 */
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Savings.Forms
{
	public partial class PaymentView : ContentPage
	{
		StackLayout stkTranview;
		ActivityIndicator lblLoading;
		ListView lstMain;

		private void InitializeComponent()
		{
			Title = "TRANVIEW";
			Appearing += ContentPage_Appearing;

			var root = new StackLayout();

			stkTranview = new StackLayout
			{
				BackgroundColor = (Color)GetResource("Color6"),
				IsVisible = false,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.StartAndExpand,
				Padding = new Thickness(100)
			};
			stkTranview.Children.Add(new Label
			{
				Text = "\uF119",
				FontSize = 20,
				Style = (Style)GetResource("DashBoard_lbl"),
				TextColor = (Color)GetResource("TxtColor1"),
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
			});
			stkTranview.Children.Add(new Label
			{
				Text = "No Pending Transaction",
				TextColor = (Color)GetResource("TxtColor1"),
				Style = (Style)GetResource("lblStyleSM"),
				HorizontalOptions = LayoutOptions.CenterAndExpand
			});
			root.Children.Add(stkTranview);

			lblLoading = new ActivityIndicator
			{
				IsVisible = true,
				IsRunning = true,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
			};
			root.Children.Add(lblLoading);

			lstMain = new ListView
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HasUnevenRows = true,
				SeparatorVisibility = SeparatorVisibility.None,
				BackgroundColor = (Color)GetResource("Color6"),
				ItemTemplate = new DataTemplate(CreatePaymentCell)
			};
			root.Children.Add(lstMain);

			Content = root;
		}

		/// <summary>
		/// Reads application-wide resources, so each key used here must be defined at app level.
		/// </summary>
		private static object GetResource(string key)
		{
			return Application.Current.Resources[key];
		}

		public class StatusView
		{
			public string DATE { get; set; }
			public string GROUPCODE { get; set; }
			public string INS { get; set; }
			public string TRANID { get; set; }
			public string PAYMENTID { get; set; }
			public string RECEIPTNO { get; set; }
			public string RESULT { get; set; }
		}
	}
}
