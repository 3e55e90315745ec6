using System.Collections.Generic;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml.Internals;

namespace Savings.Forms {
    public partial class PaymentHistoryDet : ContentPage {

        Label lblScheme;

        Label lblPname;

        StackLayout slMobile;

        Label lblMobile;

        Label lblGroupCode;

        Label lblRegNo;

        Label lblNoOfIns;

        Label lblPainIns;

        ListView lstMain;

        ActivityIndicator lblLoading;

        /// <summary>
        /// When a resource loader or XAML file provider supplies content, the XAML is loaded at
        /// runtime. Otherwise, the same tree is built in code. Register keeps names findable and
        /// sets StyleId only when it is unset.
        /// </summary>
        private void InitializeComponent() {
            var query = new ResourceLoader.ResourceLoadingQuery {
                AssemblyName = typeof(PaymentHistoryDet).GetTypeInfo().Assembly.GetName(),
                ResourcePath = "Forms/PaymentHistoryDet.xaml",
                Instance = this
            };
            if (ResourceLoader.CanProvideContentFor(query)) {
                __InitComponentRuntime();
                return;
            }
            if (XamlLoader.XamlFileProvider != null && XamlLoader.XamlFileProvider(GetType()) != null) {
                __InitComponentRuntime();
                return;
            }

            var toolbarItem = new ToolbarItem();
            var rootGrid = new Grid();
            var mainLayout = new StackLayout();
            var headerLayout = new StackLayout();
            var headerFrame = new Frame();
            var headerContent = new StackLayout();
            var schemeRow = new StackLayout();
            var nameMobileRow = new StackLayout();
            var nameLayout = new StackLayout();
            var userIcon = new Label();
            var memberRow = new StackLayout();
            var groupLayout = new StackLayout();
            var groupCaption = new Label();
            var regLayout = new StackLayout();
            var regCaption = new Label();
            var advanceRow = new StackLayout();
            var totalLayout = new StackLayout();
            var totalCaption = new Label();
            var paidLayout = new StackLayout();
            var paidCaption = new Label();
            var mobileIcon = new Label();
            var listLayout = new StackLayout();
            var itemTemplate = new DataTemplate();

            lblScheme = new Label();
            lblPname = new Label();
            slMobile = new StackLayout();
            lblMobile = new Label();
            lblGroupCode = new Label();
            lblRegNo = new Label();
            lblNoOfIns = new Label();
            lblPainIns = new Label();
            lstMain = new ListView();
            lblLoading = new ActivityIndicator();

            INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            void Register(string name, Element element) {
                nameScope.RegisterName(name, element);
                if (element.StyleId == null)
                    element.StyleId = name;
            }
            Register("lblScheme", lblScheme);
            Register("lblPname", lblPname);
            Register("slMobile", slMobile);
            Register("lblMobile", lblMobile);
            Register("lblGroupCode", lblGroupCode);
            Register("lblRegNo", lblRegNo);
            Register("lblNoOfIns", lblNoOfIns);
            Register("lblPainIns", lblPainIns);
            Register("lstMain", lstMain);
            Register("lblLoading", lblLoading);

            Appearing += ContentPage_Appearing;
            NavigationPage.SetHasBackButton(this, true);
            Title = " ";

            toolbarItem.Icon = "notification.png";
            toolbarItem.Clicked += ToolbarItem_Clicked;
            toolbarItem.Priority = 1;
            toolbarItem.Order = ToolbarItemOrder.Primary;
            ToolbarItems.Add(toolbarItem);

            rootGrid.HorizontalOptions = LayoutOptions.FillAndExpand;
            rootGrid.VerticalOptions = LayoutOptions.FillAndExpand;
            rootGrid.BackgroundColor = (Color)FindStaticResource("BackColor");

            mainLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            mainLayout.VerticalOptions = LayoutOptions.FillAndExpand;
            mainLayout.BackgroundColor = (Color)FindStaticResource("BackColor");

            headerLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            headerLayout.VerticalOptions = LayoutOptions.Start;
            headerLayout.Padding = new Thickness(5);

            headerFrame.HorizontalOptions = LayoutOptions.FillAndExpand;
            headerFrame.VerticalOptions = LayoutOptions.Start;
            headerFrame.BackgroundColor = (Color)FindStaticResource("TxtColor4");
            headerFrame.Padding = new Thickness(2);

            headerContent.HorizontalOptions = LayoutOptions.FillAndExpand;
            headerContent.VerticalOptions = LayoutOptions.Start;

            schemeRow.HorizontalOptions = LayoutOptions.Center;
            schemeRow.VerticalOptions = LayoutOptions.Start;
            schemeRow.Orientation = StackOrientation.Horizontal;
            lblScheme.TextColor = (Color)FindStaticResource("TxtColor4");
            lblScheme.Style = (Style)FindStaticResource("lblStyleSM");
            lblScheme.HorizontalOptions = LayoutOptions.Center;
            schemeRow.Children.Add(lblScheme);
            headerContent.Children.Add(schemeRow);

            nameMobileRow.HorizontalOptions = LayoutOptions.FillAndExpand;
            nameMobileRow.VerticalOptions = LayoutOptions.Start;
            nameMobileRow.Orientation = StackOrientation.Horizontal;
            nameMobileRow.Padding = new Thickness(10, 0);

            nameLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            nameLayout.VerticalOptions = LayoutOptions.Start;
            nameLayout.Orientation = StackOrientation.Horizontal;
            userIcon.Text = "\uF007";
            userIcon.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
            userIcon.Style = (Style)FindStaticResource("Icon_lbl");
            userIcon.HorizontalOptions = LayoutOptions.Start;
            userIcon.VerticalOptions = LayoutOptions.Center;
            nameLayout.Children.Add(userIcon);
            lblPname.TextColor = (Color)FindStaticResource("TxtColor2");
            lblPname.Style = (Style)FindStaticResource("lblStyleSM");
            lblPname.HorizontalOptions = LayoutOptions.StartAndExpand;
            lblPname.VerticalOptions = LayoutOptions.Center;
            nameLayout.Children.Add(lblPname);
            nameMobileRow.Children.Add(nameLayout);

            slMobile.HorizontalOptions = LayoutOptions.EndAndExpand;
            slMobile.VerticalOptions = LayoutOptions.Start;
            slMobile.Orientation = StackOrientation.Horizontal;
            mobileIcon.Text = "\uF10B";
            mobileIcon.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
            mobileIcon.Style = (Style)FindStaticResource("Icon_lbl");
            mobileIcon.HorizontalOptions = LayoutOptions.End;
            mobileIcon.VerticalOptions = LayoutOptions.Center;
            slMobile.Children.Add(mobileIcon);
            lblMobile.TextColor = (Color)FindStaticResource("TxtColor2");
            lblMobile.Style = (Style)FindStaticResource("lblStyleSM");
            lblMobile.HorizontalOptions = LayoutOptions.End;
            lblMobile.VerticalOptions = LayoutOptions.Center;
            slMobile.Children.Add(lblMobile);
            nameMobileRow.Children.Add(slMobile);
            headerContent.Children.Add(nameMobileRow);

            memberRow.HorizontalOptions = LayoutOptions.FillAndExpand;
            memberRow.VerticalOptions = LayoutOptions.Start;
            memberRow.Orientation = StackOrientation.Horizontal;
            memberRow.Padding = new Thickness(10, 0);

            groupLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            groupLayout.VerticalOptions = LayoutOptions.Start;
            groupLayout.Orientation = StackOrientation.Horizontal;
            groupCaption.Text = "Ms No. : ";
            groupCaption.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            groupCaption.TextColor = (Color)FindStaticResource("TxtColor2");
            groupCaption.Style = (Style)FindStaticResource("lblStyleSM");
            groupCaption.HorizontalOptions = LayoutOptions.Start;
            groupLayout.Children.Add(groupCaption);
            lblGroupCode.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            lblGroupCode.TextColor = (Color)FindStaticResource("TxtColor2");
            lblGroupCode.Style = (Style)FindStaticResource("lblStyleSM");
            lblGroupCode.HorizontalOptions = LayoutOptions.StartAndExpand;
            groupLayout.Children.Add(lblGroupCode);
            memberRow.Children.Add(groupLayout);

            regLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            regLayout.VerticalOptions = LayoutOptions.End;
            regLayout.Orientation = StackOrientation.Horizontal;
            regCaption.Text = "Reg No : ";
            regCaption.IsVisible = false;
            regCaption.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            regCaption.TextColor = (Color)FindStaticResource("TxtColor2");
            regCaption.Style = (Style)FindStaticResource("lblStyleSM");
            regCaption.HorizontalOptions = LayoutOptions.EndAndExpand;
            regLayout.Children.Add(regCaption);
            lblRegNo.IsVisible = false;
            lblRegNo.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            lblRegNo.TextColor = (Color)FindStaticResource("TxtColor2");
            lblRegNo.Style = (Style)FindStaticResource("lblStyleSM");
            lblRegNo.HorizontalOptions = LayoutOptions.End;
            regLayout.Children.Add(lblRegNo);
            memberRow.Children.Add(regLayout);
            headerContent.Children.Add(memberRow);

            advanceRow.HorizontalOptions = LayoutOptions.FillAndExpand;
            advanceRow.VerticalOptions = LayoutOptions.Start;
            advanceRow.Orientation = StackOrientation.Horizontal;
            advanceRow.Padding = new Thickness(10, 0);

            totalLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            totalLayout.VerticalOptions = LayoutOptions.Start;
            totalLayout.Orientation = StackOrientation.Horizontal;
            totalCaption.Text = "Total Advance : ";
            totalCaption.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            totalCaption.TextColor = (Color)FindStaticResource("TxtColor2");
            totalCaption.Style = (Style)FindStaticResource("lblStyleSM");
            totalCaption.HorizontalOptions = LayoutOptions.Start;
            totalLayout.Children.Add(totalCaption);
            lblNoOfIns.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            lblNoOfIns.TextColor = (Color)FindStaticResource("TxtColor2");
            lblNoOfIns.Style = (Style)FindStaticResource("lblStyleSM");
            lblNoOfIns.HorizontalOptions = LayoutOptions.StartAndExpand;
            totalLayout.Children.Add(lblNoOfIns);
            advanceRow.Children.Add(totalLayout);

            paidLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            paidLayout.VerticalOptions = LayoutOptions.End;
            paidLayout.Orientation = StackOrientation.Horizontal;
            paidCaption.Text = "Paid Advance : ";
            paidCaption.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            paidCaption.TextColor = (Color)FindStaticResource("TxtColor2");
            paidCaption.Style = (Style)FindStaticResource("lblStyleSM");
            paidCaption.HorizontalOptions = LayoutOptions.EndAndExpand;
            paidLayout.Children.Add(paidCaption);
            lblPainIns.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            lblPainIns.TextColor = (Color)FindStaticResource("TxtColor2");
            lblPainIns.Style = (Style)FindStaticResource("lblStyleSM");
            lblPainIns.HorizontalOptions = LayoutOptions.End;
            paidLayout.Children.Add(lblPainIns);
            advanceRow.Children.Add(paidLayout);
            headerContent.Children.Add(advanceRow);

            headerFrame.Content = headerContent;
            headerLayout.Children.Add(headerFrame);
            mainLayout.Children.Add(headerLayout);

            listLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            listLayout.VerticalOptions = LayoutOptions.FillAndExpand;
            listLayout.Padding = new Thickness(5, 0);

            lstMain.HorizontalOptions = LayoutOptions.FillAndExpand;
            lstMain.VerticalOptions = LayoutOptions.FillAndExpand;
            lstMain.HasUnevenRows = true;
            lstMain.SeparatorVisibility = SeparatorVisibility.None;
            var templateLoader = new HistoryItemTemplate();
            ((IDataTemplate)itemTemplate).LoadTemplate = templateLoader.LoadDataTemplate;
            lstMain.ItemTemplate = itemTemplate;
            listLayout.Children.Add(lstMain);
            mainLayout.Children.Add(listLayout);
            rootGrid.Children.Add(mainLayout);

            lblLoading.IsVisible = true;
            lblLoading.IsRunning = true;
            lblLoading.HorizontalOptions = LayoutOptions.Center;
            lblLoading.VerticalOptions = LayoutOptions.Center;
            rootGrid.Children.Add(lblLoading);

            Content = rootGrid;
        }

        private void __InitComponentRuntime() {
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(PaymentHistoryDet));
        }

        /// <summary>
        /// Page resources are checked first, then application resources. A key found in neither
        /// throws KeyNotFoundException.
        /// </summary>
        private object FindStaticResource(string key) {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }
    }
}
