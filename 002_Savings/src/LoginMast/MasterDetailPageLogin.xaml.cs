/*
 * Turns menu selections into detail pages. ListView_ItemSelected builds a page from the selected
 * item's type, shows it inside a NavigationPage and closes the menu. InitializeComponent either
 * loads the XAML at runtime or builds the master and detail pages directly.
 */
using Savings.LoginMast;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using System.Reflection;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml.Diagnostics;
using Xamarin.Forms.Xaml.Internals;

namespace Savings.LoginMast
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [XamlFilePath("LoginMast\\MasterDetailPageLogin.xaml")]
    public class MasterDetailPageLogin : MasterDetailPage
    {
		private MasterDetailPageLoginMaster MasterPage;

		public MasterDetailPageLogin()
        {
            InitializeComponent();
        }

        private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as MasterDetailPageLoginMenuItem;
            if (item == null)
                return;

            // The target type needs a public parameterless constructor and must derive from Page,
            // or the call or the cast throws.
            var page = (Page)System.Activator.CreateInstance(item.TargetType);
            page.Title = item.Title;

            Detail = new NavigationPage(page);
            IsPresented = false;
        }

        private void OnMenuItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            IsPresented = false;
        }

		/// <summary>
		/// Uses runtime loading when a resource or file provider supplies the XAML; otherwise it
		/// builds the master page and the NavigationPage-wrapped detail in code.
		/// </summary>
		private void InitializeComponent()
		{
			if (ResourceLoader.CanProvideContentFor(new ResourceLoader.ResourceLoadingQuery { AssemblyName = typeof(MasterDetailPageLogin).GetTypeInfo().Assembly.GetName(), ResourcePath = "LoginMast/MasterDetailPageLogin.xaml", Instance = this }))
			{
				__InitComponentRuntime();
				return;
			}
			if (XamlLoader.XamlFileProvider != null && XamlLoader.XamlFileProvider(GetType()) != null)
			{
				__InitComponentRuntime();
				return;
			}
			MasterDetailPageLoginMaster masterPage;
			VisualDiagnostics.RegisterSourceInfo(masterPage = new MasterDetailPageLoginMaster(), new Uri("LoginMast\\MasterDetailPageLogin.xaml;assembly=Savings", UriKind.RelativeOrAbsolute), 10, 12);
			MasterDetailPageLoginDetail detailPage;
			VisualDiagnostics.RegisterSourceInfo(detailPage = new MasterDetailPageLoginDetail(), new Uri("LoginMast\\MasterDetailPageLogin.xaml;assembly=Savings", UriKind.RelativeOrAbsolute), 15, 10);
			NavigationPage detailNavigation;
			VisualDiagnostics.RegisterSourceInfo(detailNavigation = new NavigationPage(detailPage), new Uri("LoginMast\\MasterDetailPageLogin.xaml;assembly=Savings", UriKind.RelativeOrAbsolute), 13, 6);
			VisualDiagnostics.RegisterSourceInfo(this, new Uri("LoginMast\\MasterDetailPageLogin.xaml;assembly=Savings", UriKind.RelativeOrAbsolute), 2, 2);
			INameScope nameScope = NameScope.GetNameScope(this);
			if (nameScope == null)
			{
				nameScope = new NameScope();
			}
			NameScope.SetNameScope(this, nameScope);
			nameScope.RegisterName("MasterPage", masterPage);
			if (masterPage.StyleId == null)
			{
				masterPage.StyleId = "MasterPage";
			}
			MasterPage = masterPage;
			SetValue(NavigationPage.HasNavigationBarProperty, false);
			Master = masterPage;
			Detail = detailNavigation;
		}

		private void __InitComponentRuntime()
		{
			this.LoadFromXaml(typeof(MasterDetailPageLogin));
			MasterPage = this.FindByName<MasterDetailPageLoginMaster>("MasterPage");
		}
	}
}
