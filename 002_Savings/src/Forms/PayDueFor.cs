using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Savings.Models;
using Savings.Animations;
using Savings.ViewModels;
namespace Savings.Forms
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PayDueFor : ContentPage
	{
		private ActivityIndicator lblLoading;

		private StackLayout stkSchemes;

		private ListView lstMain;

		private StackLayout stkPay;

		private RadioButton Rbtnupi;

		private RadioButton Rbtnothers;

		private Label lblselected;

		private Label lblAmt;

		private CheckBox boolupi;

		private Button btnpay;

		private Methods G_Obj = new Methods();

		public ObservableCollection<App.PayDuesFor> payduefor = new ObservableCollection<App.PayDuesFor>();

		public ObservableCollection<App.PayDuesFor> selectedList = new ObservableCollection<App.PayDuesFor>();

		private string AppVer = "";

		private string PAYMENTBLOCK_ALERT = "";

		private PayDue.LiveScheme liveschemedet = new PayDue.LiveScheme();

		private MainViewModel mainViewModel = new MainViewModel();

		public PayDueFor()
		{
			this.InitializeComponent();
			Device.SetFlags(new string[]
			{
				"RadioButton_Experimental"
			});
		}

		public PayDueFor(string groupcode, string _schemetype)
		{
			this.InitializeComponent();
			Device.SetFlags(new string[]
			{
				"RadioButton_Experimental"
			});
			PaymentView.groupcode = groupcode;
			this.BindData(groupcode, _schemetype);
		}

		public PayDueFor(PayDue.LiveScheme liveScheme)
		{
			this.InitializeComponent();
			Device.SetFlags(new string[]
			{
				"RadioButton_Experimental"
			});
			this.liveschemedet = liveScheme;
			PaymentView.groupcode = liveScheme.GROUPCODE;
			this.BindData(liveScheme.GROUPCODE, liveScheme.WEIGHTLEDGER);
		}

		private async Task<bool> MaintenanceCheckAsync()
		{
			bool result;
			try
			{
				this.AppVer = Assembly.GetExecutingAssembly().GetName().Version.ToString();
				string maintenanceWindow = "";
				string content = "";
				this.G_Obj.response = await this.G_Obj.client.GetAsync(G_Obj.URL + "SoftControl/GetSoftControl?CTL=APP_MAIN_TIME");
				if (this.G_Obj.response.IsSuccessStatusCode)
				{
					content = Convert.ToString(this.G_Obj.response.Content.ReadAsStringAsync().Result);
					content = content.Replace("/\"", "");
					content = content.Replace('"', ' ');
					maintenanceWindow = content.Trim();
				}
				string[] timestamp = maintenanceWindow.Split(',');
				string[] starttime = timestamp[0].Split(':');
				string[] endtime = timestamp[1].Split(':');
				TimeSpan M_STARTTIME = new TimeSpan(Convert.ToInt16(starttime[0]), Convert.ToInt16(starttime[1]), Convert.ToInt16(starttime[2]));
				TimeSpan M_ENDTIME = new TimeSpan(Convert.ToInt16(endtime[0]), Convert.ToInt16(endtime[1]), Convert.ToInt16(endtime[2]));
				TimeSpan Ctime = DateTime.Now.TimeOfDay;
				if (Ctime >= M_STARTTIME || Ctime <= M_ENDTIME)
				{
					result = false;
				}
				else
				{
					result = true;
				}
			}
			catch
			{
				result = true;
			}
			return result;
		}

		private async void ContentPage_Appearing(object sender, EventArgs e)
		{
			try
			{
				this.lstMain.BeginRefresh();
				this.lstMain.EndRefresh();
				this.Rbtnupi.IsChecked = Payment.UPI;
				string content = "";
				this.G_Obj.response = await this.G_Obj.client.GetAsync(G_Obj.URL + "SoftControl/GetSoftControl?CTL=PAYMENTBLOCK_ALERT");
				if (this.G_Obj.response.IsSuccessStatusCode)
				{
					content = Convert.ToString(this.G_Obj.response.Content.ReadAsStringAsync().Result);
					this.PAYMENTBLOCK_ALERT = JsonConvert.DeserializeObject<string>(content);
				}
			}
			catch
			{
				await base.DisplayAlert("Error", "Something Went Wrong." + Environment.NewLine + " Please Try Again Later", "Ok");
			}
		}

		public async void BindData(string groupcode, string _schemetype)
		{
			try
			{
				this.G_Obj.response = await this.G_Obj.client.GetAsync(this.G_Obj.URL + "PayDue/GetallMissingData?groupcode=" + groupcode + "&Umobileno=" + App.Mobile);
				if (G_Obj.response.IsSuccessStatusCode)
				{
					string content = Convert.ToString(this.G_Obj.response.Content.ReadAsStringAsync().Result);
					foreach (App.PayDuesFor i in JsonConvert.DeserializeObject<ObservableCollection<App.PayDuesFor>>(content))
					{
						i.SCHTYPE = _schemetype;
						if (i.PAYABLE == "YES")
						{
							this.payduefor.Add(i);
						}
					}
					if (this.payduefor.Count > 0)
					{
						this.lstMain.ItemsSource = this.payduefor;
					}
					else
					{
						this.lstMain.ItemsSource = null;
						this.stkSchemes.IsVisible = true;
					}
					this.Fun_load(false);
					try
					{
						if (this.selectedList == null)
						{
							await clsAnimation.Ani_FadeDown(this.stkPay);
						}
						else
						{
							if (this.selectedList.Count == 0)
							{
								await clsAnimation.Ani_FadeDown(this.stkPay);
							}
							else
							{
								await clsAnimation.Ani_FadeUp(this.stkPay);
							}
						}
					}
					catch
					{
					}
				}
				else
				{
					await base.DisplayAlert(App.RootName, "This takes longer than Usual" + Environment.NewLine + "Please Wait", "Ok");
					this.BindData(groupcode, _schemetype);
				}
			}
			catch (Exception)
			{
				this.Fun_load(false);
				await base.DisplayAlert("Error", "Something Went Wrong." + Environment.NewLine + " Please Try Again Later", "Ok");
			}
		}

		private void Fun_load(bool value)
		{
			this.lblLoading.IsRunning = value;
			this.lblLoading.IsVisible = value;
		}

		private void lstMain_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
		}

		private async void ToolbarItem_Clicked(object sender, EventArgs e)
		{
			base.Content.IsEnabled = false;
			NotificationPage p = new NotificationPage();
			await base.Navigation.PushAsync(p, true);
			base.Content.IsEnabled = true;
		}

		private void ViewBy_SelectedIndexChanged(object sender, EventArgs e)
		{
		}

		private async void btnPay_Clicked(object sender, EventArgs e)
		{
			try
			{
				this.btnpay.IsEnabled = false;
				if (!this.Rbtnupi.IsChecked && !this.Rbtnothers.IsChecked)
				{
					this.btnpay.IsEnabled = true;
					await base.DisplayAlert(App.RootName, "Please Select Payment type", "OK");
				}
				else if (!(await this.MaintenanceCheckAsync()))
				{
					this.btnpay.IsEnabled = true;
					await base.DisplayAlert("Notification", this.PAYMENTBLOCK_ALERT, "OK");
				}
				else
				{
					Payment p = new Payment(this.selectedList);
					await base.Navigation.PushAsync(p);
					await PopupNavigation.Instance.PushAsync(new LoadingPopupPage(), true);
					this.btnpay.IsEnabled = true;
				}
			}
			catch (Exception)
			{
				this.btnpay.IsEnabled = true;
			}
		}

		public async void Navigate()
		{
			Payment page = new Payment(this.selectedList);
			await base.Navigation.PushAsync(page);
			await PopupNavigation.Instance.PushAsync(new LoadingPopupPage(), true);
		}

		private async void CheckBox_CheckedChanged(object sender, CheckedChangedEventArgs e)
		{
			try
			{
				this.selectedList = new ObservableCollection<App.PayDuesFor>();
				App.PayDuesFor currentSelected = ((CheckBox)sender).BindingContext as App.PayDuesFor;
				if (currentSelected != null)
				{
					for (int i = 0; i <= this.payduefor.Count - 1; i++)
					{
						if (this.payduefor[i].INSTALLMENT < currentSelected.INSTALLMENT && !this.payduefor[i].Selected && currentSelected.Selected)
						{
							await base.DisplayAlert(App.RootName, "Select Current Installment", "OK");
							IEnumerable itemsSource = this.lstMain.ItemsSource;
							foreach (App.PayDuesFor item in itemsSource)
							{
								item.Selected = false;
							}
							this.lstMain.ItemsSource = null;
							this.lstMain.ItemsSource = itemsSource;
							return;
						}
						if (this.payduefor[i].INSTALLMENT > currentSelected.INSTALLMENT && this.payduefor[i].Selected && !currentSelected.Selected)
						{
							await base.DisplayAlert(App.RootName, "Select Current Installment", "OK");
							IEnumerable itemsSource = this.lstMain.ItemsSource;
							foreach (App.PayDuesFor item in itemsSource)
							{
								item.Selected = false;
							}
							this.lstMain.ItemsSource = null;
							this.lstMain.ItemsSource = itemsSource;
							return;
						}
					}
				}
				foreach (App.PayDuesFor pay in this.payduefor)
				{
					if (pay.Selected)
					{
						this.selectedList.Add(pay);
					}
				}
				this.lblselected.Text = this.selectedList.Count().ToString();
				this.lblAmt.Text = this.selectedList.Sum(s => s.AMOUNT).ToString();
				if (this.selectedList == null)
				{
					await clsAnimation.Ani_FadeDown(this.stkPay);
				}
				else
				{
					if (this.selectedList.Count == 0)
					{
						await clsAnimation.Ani_FadeDown(this.stkPay);
					}
					else
					{
						await clsAnimation.Ani_FadeUp(this.stkPay);
					}
				}
			}
			catch (Exception)
			{
			}
		}

		private void boolupi_CheckedChanged(object sender, CheckedChangedEventArgs e)
		{
			Payment.UPI = this.boolupi.IsChecked;
		}

		private void UPI_CheckedChanged(object sender, CheckedChangedEventArgs e)
		{
			Payment.UPI = this.Rbtnupi.IsChecked;
		}

		private void Others_CheckedChanged(object sender, CheckedChangedEventArgs e)
		{
			Payment.UPI = this.Rbtnupi.IsChecked;
		}

			private void InitializeComponent()
        {
            var resources = Application.Current.Resources;

            Appearing += ContentPage_Appearing;

            var notificationItem = new ToolbarItem
            {
                Icon = "notification.png",
                Priority = 1,
                Order = ToolbarItemOrder.Primary
            };
            notificationItem.Clicked += ToolbarItem_Clicked;
            ToolbarItems.Add(notificationItem);

            var headerLabel = new Label
            {
                Text = "Pay Dues For",
                FontSize = 15,
                TextColor = (Color)resources["Color1"],
                Style = (Style)resources["lblStyleSM"],
                HorizontalOptions = LayoutOptions.Center
            };

            var headerFrame = new Frame
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = (Color)resources["Color2"],
                CornerRadius = 0,
                Padding = new Thickness(2),
                Content = headerLabel
            };

            lblLoading = new ActivityIndicator
            {
                Color = (Color)resources["Color2"],
                IsVisible = true,
                IsRunning = true,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            stkSchemes = new StackLayout
            {
                BackgroundColor = (Color)resources["Color6"],
                IsVisible = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Padding = new Thickness(100)
            };
            stkSchemes.Children.Add(new Label
            {
                Text = "\uF119",
                FontSize = 20,
                Style = (Style)resources["DashBoard_lbl"],
                TextColor = (Color)resources["TxtColor1"],
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            });
            stkSchemes.Children.Add(new Label
            {
                Text = "No Active Payment",
                TextColor = (Color)resources["TxtColor1"],
                Style = (Style)resources["lblStyleSM"],
                HorizontalOptions = LayoutOptions.CenterAndExpand
            });

            lstMain = new ListView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
                BackgroundColor = (Color)resources["Color6"]
            };
            lstMain.ItemSelected += lstMain_ItemSelected;
            lstMain.ItemTemplate = new DataTemplate(new InstalmentCellTemplate { root = this }.LoadDataTemplate);

            var scrollView = new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = lstMain
            };

            Rbtnupi = new RadioButton
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button)),
                GroupName = "PAYMENTTYPE",
                Content = "UPI",
                TextColor = Color.FromHex("#464646"),
                HorizontalOptions = LayoutOptions.End,
                BackgroundColor = Color.Transparent,
                IsChecked = false
            };
            Rbtnupi.CheckedChanged += UPI_CheckedChanged;

            Rbtnothers = new RadioButton
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button)),
                GroupName = "PAYMENTTYPE",
                Content = "Others",
                TextColor = Color.FromHex("#464646"),
                HorizontalOptions = LayoutOptions.End,
                BackgroundColor = Color.Transparent,
                IsChecked = false
            };
            Rbtnothers.CheckedChanged += Others_CheckedChanged;

            var paymentTypeLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            paymentTypeLayout.Children.Add(Rbtnupi);
            paymentTypeLayout.Children.Add(new Label
            {
                Text = "UPI",
                TextColor = (Color)resources["logocolor"],
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(5, 0, 0, -10),
                Style = (Style)resources["lblStyleMD"]
            });
            paymentTypeLayout.Children.Add(Rbtnothers);
            paymentTypeLayout.Children.Add(new Label
            {
                Text = "Others",
                TextColor = (Color)resources["logocolor"],
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(5, 0, 0, -10),
                Style = (Style)resources["lblStyleMD"]
            });

            lblselected = new Label { HorizontalOptions = LayoutOptions.CenterAndExpand };
            var selectedLayout = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };
            selectedLayout.Children.Add(new Label { Text = "Selected", HorizontalOptions = LayoutOptions.CenterAndExpand });
            selectedLayout.Children.Add(lblselected);

            lblAmt = new Label { HorizontalOptions = LayoutOptions.CenterAndExpand };
            var amountLayout = new StackLayout { HorizontalOptions = LayoutOptions.CenterAndExpand };
            amountLayout.Children.Add(new Label { Text = "Payable Amount", HorizontalOptions = LayoutOptions.CenterAndExpand });
            amountLayout.Children.Add(lblAmt);

            boolupi = new CheckBox
            {
                IsVisible = false,
                HorizontalOptions = LayoutOptions.End
            };
            boolupi.CheckedChanged += boolupi_CheckedChanged;

            btnpay = new Button
            {
                Text = "Pay",
                CornerRadius = 5,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                TextColor = Color.White,
                BackgroundColor = (Color)resources["Color2"]
            };
            btnpay.Clicked += btnPay_Clicked;

            var payRowLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            payRowLayout.Children.Add(selectedLayout);
            payRowLayout.Children.Add(amountLayout);
            payRowLayout.Children.Add(boolupi);
            payRowLayout.Children.Add(new Label
            {
                Text = "UPI",
                IsVisible = false,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                TextColor = (Color)resources["Color2"]
            });
            payRowLayout.Children.Add(btnpay);

            stkPay = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            stkPay.Children.Add(paymentTypeLayout);
            stkPay.Children.Add(payRowLayout);

            var rootLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            rootLayout.Children.Add(headerFrame);
            rootLayout.Children.Add(lblLoading);
            rootLayout.Children.Add(stkSchemes);
            rootLayout.Children.Add(scrollView);
            rootLayout.Children.Add(stkPay);

            Content = rootLayout;
        }
	}
}
