/*
 * Builds a dashboard page entirely in code and fills its gold and silver rate labels from
 * App.rate. The constructor runs InitializeComponent, which builds the whole layout and assigns
 * the two label fields, and only then sets their text. Tapping a menu tile, option tile or toolbar
 * item pushes a new page onto the page's Navigation stack. The static helpers take styles from the
 * application-wide resources, so each key they use must be defined there.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Push;
using Plugin.Connectivity;

namespace Savings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class detail : ContentPage
    {
        public detail()
        {
            // This has to run before the next two lines, because lblGRate and lblSRate are only
            // created inside it; read earlier, they are still null and setting Text throws.
            InitializeComponent();
            lblGRate.Text = App.rate.GRate;
            lblSRate.Text = App.rate.SRate;
        }

        /// <summary>
        /// Both fields are assigned during layout building and then read by the constructor to show
        /// the current rates.
        /// </summary>
        Label lblGRate;
        Label lblSRate;

        /// <summary>
        /// This is async void because it is an event handler; each click pushes a new
        /// NotificationPage instance.
        /// </summary>
        async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            var nextPage = new Forms.NotificationPage();
            await Navigation.PushAsync(nextPage);
        }

        private void InitializeComponent()
        {
            var notificationItem = new ToolbarItem
            {
                Icon = "notification.png",
                Priority = 1,
                Order = ToolbarItemOrder.Primary
            };
            notificationItem.Clicked += ToolbarItem_Clicked;
            ToolbarItems.Add(notificationItem);

            var root = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromHex("#F2F8FF")
            };
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // Header background
            root.Children.Add(new Image
            {
                Source = "overlay.png",
                Aspect = Aspect.Fill,
                HeightRequest = 300,
                VerticalOptions = LayoutOptions.StartAndExpand
            });

            var welcomeStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 20,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(20, 50)
            };
            welcomeStack.Children.Add(new Label
            {
                Text = "WELCOME ",
                FontSize = 16,
                Style = ResourceStyle("lblStyleNew"),
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.Black
            });
            root.Children.Add(welcomeStack);

            var userStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(0, 20),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            var nameStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center
            };
            nameStack.Children.Add(new Label
            {
                Text = "JOHN SAMPLE DOE",
                TextColor = Color.Black,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                Style = ResourceStyle("lblStyleMD"),
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.Center
            });
            userStack.Children.Add(nameStack);
            userStack.Children.Add(new Label
            {
                Text = "Last Login On",
                TextColor = Color.Black,
                Style = ResourceStyle("lblStyleNew"),
                FontSize = 16,
                HorizontalOptions = LayoutOptions.Center
            });
            userStack.Children.Add(new Label
            {
                Text = "June 15, 09:03 AM",
                TextColor = Color.Black,
                FontSize = 12,
                HorizontalOptions = LayoutOptions.Center
            });
            root.Children.Add(userStack);

            // Rates and quick actions card
            var cardFrame = new Frame
            {
                HasShadow = true,
                CornerRadius = 10,
                Margin = new Thickness(20, -40, 20, 0),
                BackgroundColor = Color.Default,
                Padding = new Thickness(0),
                HeightRequest = 120,
                VerticalOptions = LayoutOptions.Start
            };
            var cardStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var rateFrame = new Frame
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(2),
                Padding = new Thickness(2, 5),
                BackgroundColor = Color.White,
                HasShadow = true
            };
            var rateStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal
            };

            var goldStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            goldStack.Children.Add(new Label
            {
                Text = "Gold : ",
                Style = ResourceStyle("lblStyleMD"),
                Margin = new Thickness(8, 0, 0, 0),
                TextColor = Color.Gray,
                HorizontalOptions = LayoutOptions.Start,
                VerticalTextAlignment = TextAlignment.Start
            });
            lblGRate = new Label
            {
                Style = ResourceStyle("lblStyleMD"),
                TextColor = Color.Gray,
                HorizontalOptions = LayoutOptions.Start,
                VerticalTextAlignment = TextAlignment.Start
            };
            goldStack.Children.Add(lblGRate);
            rateStack.Children.Add(goldStack);

            var silverStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            silverStack.Children.Add(new Label
            {
                Text = "Silver : ",
                Style = ResourceStyle("lblStyleMD"),
                Margin = new Thickness(0, 0, 0, 0),
                TextColor = Color.Gray,
                HorizontalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            });
            lblSRate = new Label
            {
                Style = ResourceStyle("lblStyleMD"),
                TextColor = Color.Gray,
                HorizontalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            silverStack.Children.Add(lblSRate);
            rateStack.Children.Add(silverStack);

            rateFrame.Content = rateStack;
            cardStack.Children.Add(rateFrame);

            var menuGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            menuGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            menuGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            menuGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            menuGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            menuGrid.Children.Add(Opens(MenuItemView("\uF3D1", "DashBoard_lbl", "PayDue"), () => new Forms.PayDue()), 0, 0);
            menuGrid.Children.Add(Opens(MenuItemView("\uF067", "DashBoard_lbl", "JoinScheme"), () => new Forms.JoinScheme()), 1, 0);
            menuGrid.Children.Add(Opens(MenuItemView("\uF0E4", "DashBoard_lbl", "Ledger"), () => new Forms.PaymentHistory()), 2, 0);
            menuGrid.Children.Add(MenuItemView("\uF217", "Dssh_lbl", "Add Existing"), 3, 0);
            cardStack.Children.Add(menuGrid);

            cardFrame.Content = cardStack;
            root.Children.Add(cardFrame, 0, 1);

            // Information links
            var optionsScroll = new ScrollView
            {
                Margin = new Thickness(20, 0),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Orientation = ScrollOrientation.Horizontal
            };
            var optionsLayout = new FlexLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Direction = FlexDirection.Row
            };
            optionsLayout.Children.Add(Opens(OptionFrame("\uF2EB", "Terms And Conditions"), () => new Forms.Terms()));
            optionsLayout.Children.Add(OptionFrame("\uF3ED", "Privacy Policy"));
            optionsLayout.Children.Add(OptionFrame("\uF2B5", "About Us"));
            optionsScroll.Content = optionsLayout;
            root.Children.Add(optionsScroll, 0, 3);

            var footer = new Label
            {
                Text = "© Example Traders.",
                Style = ResourceStyle("lblStyleMD"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End,
                TextColor = (Color)Application.Current.Resources["Color2"]
            };
            root.Children.Add(footer, 0, 4);

            Content = root;
        }

        /// <summary>
        /// Looks up the key in Application.Current.Resources and casts the result to Style, so the
        /// resource stored under that key must be a Style.
        /// </summary>
        private static Style ResourceStyle(string key)
        {
            return (Style)Application.Current.Resources[key];
        }

        private static double OptionSize()
        {
            // The platform sets the width and height of the option tiles: 140 on iOS, 100 on
            // Android, and 0 everywhere else.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    return 140;
                case Device.Android:
                    return 100;
                default:
                    return 0;
            }
        }

        /// <summary>A tapped tile opens its page in the dashboard's navigation.</summary>
        private View Opens(View tile, Func<Page> page)
        {
            var tap = new TapGestureRecognizer();
            // The factory is called on every tap, so each tap creates and pushes a fresh page
            // rather than reusing one instance.
            tap.Tapped += async (sender, e) => await Navigation.PushAsync(page());
            tile.GestureRecognizers.Add(tap);
            return tile;
        }

        private static StackLayout MenuItemView(string glyph, string glyphStyle, string caption)
        {
            // CornerRadius 20 is half of the 40×40 size, which rounds the frame into a circle
            // around the glyph.
            var iconFrame = new Frame
            {
                HeightRequest = 40,
                WidthRequest = 40,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent,
                CornerRadius = 20,
                HasShadow = false,
                Padding = new Thickness(2),
                Content = new Label
                {
                    Text = glyph,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    Style = ResourceStyle(glyphStyle),
                    TextColor = Color.FromHex("#757575"),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                }
            };

            var captionStack = new StackLayout
            {
                Spacing = 7,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            captionStack.Children.Add(new Label
            {
                Text = caption,
                TextColor = Color.FromHex("#7D7D7D"),
                FontSize = 11,
                HorizontalOptions = LayoutOptions.Center
            });

            // The icon sits above the caption, 10 units apart.
            var item = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 10,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            item.Children.Add(iconFrame);
            item.Children.Add(captionStack);
            return item;
        }

        private static Frame OptionFrame(string glyph, string caption)
        {
            var content = new StackLayout
            {
                Spacing = 0,
                VerticalOptions = LayoutOptions.Center
            };
            content.Children.Add(new Label
            {
                Text = glyph,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                Style = ResourceStyle("Dssh_lbl"),
                TextColor = Color.FromHex("#757575"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            });
            content.Children.Add(new Label
            {
                Text = caption,
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(10, 0)
            });

            // OptionSize is used for both the width and the height, so every option tile comes out
            // square.
            return new Frame
            {
                Style = ResourceStyle("FrameOptions"),
                Padding = new Thickness(0),
                HeightRequest = OptionSize(),
                WidthRequest = OptionSize(),
                CornerRadius = 25,
                BackgroundColor = Color.WhiteSmoke,
                Content = content
            };
        }
    }
}
