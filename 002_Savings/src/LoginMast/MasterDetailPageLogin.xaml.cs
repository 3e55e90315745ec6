using Savings.LoginMast;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.CodeDom.Compiler;
using System.Reflection;

namespace Savings.LoginMast
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [XamlFilePath("LoginMast\\MasterDetailPageLogin.xaml")]
    public class MasterDetailPageLogin : MasterDetailPage
    {
        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Savings.LoginMast.MasterDetailPageLoginMaster MasterPage;

		public MasterDetailPageLogin()
        {
            InitializeComponent();
        }

        private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as MasterDetailPageLoginMenuItem;
            if (item == null)
                return;

            var page = (Page)System.Activator.CreateInstance(item.TargetType);
            page.Title = item.Title;

            Detail = new NavigationPage(page);
            IsPresented = false;
        }

        private void OnMenuItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            IsPresented = false;
        }

		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private void InitializeComponent()
		{
			if (global::Xamarin.Forms.Internals.ResourceLoader.CanProvideContentFor(new global::Xamarin.Forms.Internals.ResourceLoader.ResourceLoadingQuery { AssemblyName = typeof(global::Savings.LoginMast.MasterDetailPageLogin).GetTypeInfo().Assembly.GetName(), ResourcePath = "LoginMast/MasterDetailPageLogin.xaml", Instance = this }))
			{
				__InitComponentRuntime();
				return;
			}
			if (global::Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider != null && global::Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider(GetType()) != null)
			{
				__InitComponentRuntime();
				return;
			}
			var __rootClass = this;
			global::Savings.LoginMast.MasterDetailPageLoginMaster __masterpage;
			global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__masterpage = new global::Savings.LoginMast.MasterDetailPageLoginMaster(), new global::System.Uri("LoginMast\\MasterDetailPageLogin.xaml;assembly=Savings", global::System.UriKind.RelativeOrAbsolute), 10, 12);
			global::Savings.LoginMast.MasterDetailPageLoginDetail __detail1;
			global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__detail1 = new global::Savings.LoginMast.MasterDetailPageLoginDetail(), new global::System.Uri("LoginMast\\MasterDetailPageLogin.xaml;assembly=Savings", global::System.UriKind.RelativeOrAbsolute), 15, 10);
			global::Xamarin.Forms.NavigationPage __detail;
			global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__detail = new global::Xamarin.Forms.NavigationPage(__detail1), new global::System.Uri("LoginMast\\MasterDetailPageLogin.xaml;assembly=Savings", global::System.UriKind.RelativeOrAbsolute), 13, 6);
			global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__rootClass, new global::System.Uri("LoginMast\\MasterDetailPageLogin.xaml;assembly=Savings", global::System.UriKind.RelativeOrAbsolute), 2, 2);
			global::Xamarin.Forms.Internals.INameScope __nameScope = global::Xamarin.Forms.Internals.NameScope.GetNameScope((global::Xamarin.Forms.BindableObject)__rootClass);
			if ((object)__nameScope == null)
			{
				__nameScope = new global::Xamarin.Forms.Internals.NameScope();
			}
			global::Xamarin.Forms.Internals.NameScope.SetNameScope((global::Xamarin.Forms.BindableObject)__rootClass, (global::Xamarin.Forms.Internals.INameScope)__nameScope);
			((global::Xamarin.Forms.Internals.INameScope)__nameScope).RegisterName("MasterPage", (object)__masterpage);
			if (__masterpage.StyleId == null)
			{
				__masterpage.StyleId = "MasterPage";
			}
			MasterPage = __masterpage;
			__rootClass.SetValue(global::Xamarin.Forms.NavigationPage.HasNavigationBarProperty, (object)false);
			__rootClass.Master = (global::Xamarin.Forms.Page)__masterpage;
			__rootClass.Detail = (global::Xamarin.Forms.Page)__detail;
		}

		private void __InitComponentRuntime()
		{
			global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml<global::Savings.LoginMast.MasterDetailPageLogin>(this, typeof(global::Savings.LoginMast.MasterDetailPageLogin));
			MasterPage = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Savings.LoginMast.MasterDetailPageLoginMaster>((Element)this, "MasterPage");
		}
	}
}
