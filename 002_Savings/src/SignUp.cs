/*
 * Builds the sign-up page in code: a scrolling form for name, mobile, email, passwords and state,
 * then a hidden OTP panel and a loading spinner placed together in one grid.
 */
using Savings;
using Xamarin.Forms;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Extensions;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;

namespace Savings
{
    public partial class SignUp : ContentPage
    {
        Frame slSignUp;
        MyEntry txtName;
        MyEntry txtMobile;
        MyEntry txtEmail;
        MyEntry txtPwd;
        MyEntry txtConfirmPwd;
        MyPicker cmbState;
        Button btnSignup;
        /// <summary>
        /// Starts hidden; lblLoading shares its grid cell and is visible but not running.
        /// </summary>
        StackLayout slOTP;
        MyEntry txtOTP;
        Button btnReSendOTP;
        Button btnSubOTP;
        ActivityIndicator lblLoading;

        /// <summary>
        /// Assigns every field above, so it must run before they are read.
        /// </summary>
        private void InitializeComponent()
        {
            ResourceDictionary resources = Xamarin.Forms.Application.Current.Resources;

            Appearing += ContentPage_AppearingAsync;
            NavigationPage.SetHasBackButton(this, true);
            NavigationPage.SetHasNavigationBar(this, true);
            this.BackgroundColor = Color.WhiteSmoke;

            //ToolbarItemS
            var notification = new ToolbarItem
            {
                Icon = "notification.png",
                Priority = 1,
                Order = ToolbarItemOrder.Primary
            };
            notification.Clicked += ToolbarItem_Clicked;
            ToolbarItems.Add(notification);

            Grid rootGrid = new Grid();
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rootGrid.RowDefinitions.Add(new RowDefinition());

            // Background image
            StackLayout slBackground = new StackLayout
            {
                IsVisible = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(slBackground, 0);
            Grid.SetRowSpan(slBackground, 3);
            slBackground.Children.Add(new Image
            {
                Source = "loginback1.jpg",
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            });
            rootGrid.Children.Add(slBackground);

            ScrollView scroll = new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent
            };
            StackLayout slOuter = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent
            };
            StackLayout slCenter = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                BackgroundColor = Color.Transparent
            };
            StackLayout slForm = new StackLayout
            {
                BackgroundColor = Color.Transparent
            };

            // Header
            Frame headerFrame = new Frame
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                BackgroundColor = (Color)resources["Color2"],
                CornerRadius = 0f,
                Padding = new Thickness(2)
            };
            headerFrame.Content = new Label
            {
                Text = "New User",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = (Color)resources["Color1"],
                Style = (Style)resources["lblStyleSM"],
                HorizontalOptions = LayoutOptions.Center
            };
            slForm.Children.Add(headerFrame);

            // Sign up form
            slSignUp = new Frame
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(15),
                BackgroundColor = Color.Transparent
            };
            StackLayout slSignUpContent = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent
            };
            Grid formGrid = new Grid();
            for (int i = 0; i < 12; i++)
            {
                formGrid.RowDefinitions.Add(new RowDefinition { Height = 40 });
            }
            formGrid.ColumnDefinitions.Add(new ColumnDefinition());
            formGrid.ColumnDefinitions.Add(new ColumnDefinition());

            Label FieldLabel(string text, int row)
            {
                Label label = new Label
                {
                    Text = text,
                    TextColor = (Color)resources["logocolor"],
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(5, 0, 0, -10),
                    Style = (Style)resources["lblStyleSM"]
                };
                Grid.SetRow(label, row);
                Grid.SetColumn(label, 0);
                Grid.SetColumnSpan(label, 2);
                return label;
            }

            void PlaceField(View field, int row)
            {
                Grid.SetRow(field, row);
                Grid.SetColumn(field, 0);
                Grid.SetColumnSpan(field, 2);
            }

            formGrid.Children.Add(FieldLabel("Name *", 0));
            txtName = new MyEntry
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Entry)),
                Style = (Style)resources["txtStyleM"],
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent
            };
            txtName.TextChanged += txtName_TextChanged;
            PlaceField(txtName, 1);
            formGrid.Children.Add(txtName);

            formGrid.Children.Add(FieldLabel("Mobile *", 2));
            txtMobile = new MyEntry
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Entry)),
                MaxLength = 10,
                Style = (Style)resources["txtStyleM"],
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Keyboard = Keyboard.Numeric,
                BackgroundColor = Color.Transparent
            };
            txtMobile.TextChanged += txtMobile_TextChanged;
            PlaceField(txtMobile, 3);
            formGrid.Children.Add(txtMobile);

            formGrid.Children.Add(FieldLabel("Email", 4));
            txtEmail = new MyEntry
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Entry)),
                Keyboard = Keyboard.Email,
                Style = (Style)resources["txtStyleM"],
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent
            };
            PlaceField(txtEmail, 5);
            formGrid.Children.Add(txtEmail);

            formGrid.Children.Add(FieldLabel("Password", 6));
            txtPwd = new MyEntry
            {
                IsPassword = true,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Entry)),
                Style = (Style)resources["txtStyleM"],
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent
            };
            txtPwd.Effects.Add(new Savings.Effects.ShowHidePassEffect());
            PlaceField(txtPwd, 7);
            formGrid.Children.Add(txtPwd);

            formGrid.Children.Add(FieldLabel("Confirm Password", 8));
            txtConfirmPwd = new MyEntry
            {
                IsPassword = true,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Entry)),
                Style = (Style)resources["txtStyleM"],
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent
            };
            txtConfirmPwd.Effects.Add(new Savings.Effects.ShowHidePassEffect());
            PlaceField(txtConfirmPwd, 9);
            formGrid.Children.Add(txtConfirmPwd);

            formGrid.Children.Add(FieldLabel("State*", 10));
            cmbState = new MyPicker
            {
                Style = (Style)resources["PickerStyleSM"],
                Title = "Select State*",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Picker))
            };
            cmbState.SetValue(MyPicker.ImageProperty, "drop3_3");
            cmbState.SelectedIndexChanged += cmbState_SelectedIndexChanged;
            PlaceField(cmbState, 11);
            formGrid.Children.Add(cmbState);

            StackLayout slSignUpButton = new StackLayout
            {
                Margin = new Thickness(0, 20, 20, 0),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            Grid.SetRow(slSignUpButton, 12);
            Grid.SetColumn(slSignUpButton, 1);
            btnSignup = new Button
            {
                Text = " Sign Up ",
                BackgroundColor = (Color)resources["Color2"],
                TextColor = (Color)resources["Color3"],
                WidthRequest = 100,
                HeightRequest = 40,
                CornerRadius = 25,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 20, 20, 0),
                Style = (Style)resources["btnStyle"],
                HorizontalOptions = LayoutOptions.Center
            };
            btnSignup.Clicked += btnSignUp_Clicked;
            slSignUpButton.Children.Add(btnSignup);
            formGrid.Children.Add(slSignUpButton);

            slSignUpContent.Children.Add(formGrid);
            slSignUp.Content = slSignUpContent;
            slForm.Children.Add(slSignUp);
            slCenter.Children.Add(slForm);

            // OTP panel and loading indicator
            Grid otpGrid = new Grid
            {
                Padding = new Thickness(0, 0, 0, 10)
            };

            slOTP = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(5, 60, 5, 5),
                IsVisible = false,
                Margin = new OnIdiom<Thickness>
                {
                    Phone = new Thickness(10, 70, 10, 70),
                    Tablet = new Thickness(100, 10, 100, 100),
                    Desktop = new Thickness(100, 10, 100, 100)
                }
            };
            Grid otpContentGrid = new Grid();
            otpContentGrid.RowDefinitions.Add(new RowDefinition());
            otpContentGrid.RowDefinitions.Add(new RowDefinition());
            otpContentGrid.ColumnDefinitions.Add(new ColumnDefinition());
            otpContentGrid.ColumnDefinitions.Add(new ColumnDefinition());
            otpContentGrid.ColumnDefinitions.Add(new ColumnDefinition());

            Label lblOTP = new Label
            {
                Text = "Enter OTP",
                TextColor = (Color)resources["logocolor"],
                Margin = new Thickness(5, 0, 5, 0),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Style = (Style)resources["lblStyleSM"]
            };
            Grid.SetRow(lblOTP, 0);
            otpContentGrid.Children.Add(lblOTP);

            txtOTP = new MyEntry
            {
                MaxLength = 6,
                Style = (Style)resources["txtStyle"],
                Keyboard = Keyboard.Numeric,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(txtOTP, 1);
            Grid.SetColumnSpan(txtOTP, 3);
            Grid.SetColumn(txtOTP, 0);
            otpContentGrid.Children.Add(txtOTP);

            btnReSendOTP = new Button
            {
                Text = " ReSend OTP  ",
                BackgroundColor = (Color)resources["Color2"],
                TextColor = (Color)resources["Color3"],
                WidthRequest = 100,
                HeightRequest = 40,
                CornerRadius = 25,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 20, 20, 0),
                Style = (Style)resources["btnStyle"],
                HorizontalOptions = LayoutOptions.Center
            };
            btnReSendOTP.Clicked += btnReSendOTP_Clicked;
            Grid.SetRow(btnReSendOTP, 2);
            Grid.SetColumn(btnReSendOTP, 0);
            Grid.SetColumnSpan(btnReSendOTP, 2);
            otpContentGrid.Children.Add(btnReSendOTP);

            btnSubOTP = new Button
            {
                Text = " Sign Up  ",
                BackgroundColor = (Color)resources["Color2"],
                TextColor = (Color)resources["Color3"],
                WidthRequest = 100,
                HeightRequest = 40,
                CornerRadius = 25,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 20, 20, 0),
                Style = (Style)resources["btnStyle"],
                HorizontalOptions = LayoutOptions.Center
            };
            btnSubOTP.Clicked += btnSubOTP_Clicked;
            Grid.SetRow(btnSubOTP, 2);
            Grid.SetColumn(btnSubOTP, 1);
            Grid.SetColumnSpan(btnSubOTP, 2);
            otpContentGrid.Children.Add(btnSubOTP);

            slOTP.Children.Add(otpContentGrid);
            otpGrid.Children.Add(slOTP);

            lblLoading = new ActivityIndicator
            {
                Color = (Color)resources["Color2"],
                IsVisible = true,
                IsRunning = false,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            otpGrid.Children.Add(lblLoading);

            slCenter.Children.Add(otpGrid);
            slOuter.Children.Add(slCenter);
            scroll.Content = slOuter;
            rootGrid.Children.Add(scroll);

            Content = rootGrid;
        }
    }
}
