using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Savings.Master
{
	public partial class MasterMaster : ContentPage
	{
		public MasterMaster()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Runtime path: inflates the page from its XAML resource, then rebinds each named field by
		/// name, so every x:Name here must match the XAML or the field stays null.
		/// </summary>
		private void __InitComponentRuntime()
		{
			// Must run before the lookups, since the names exist only after loading.
			global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml<global::Savings.Master.MasterMaster>(this, typeof(global::Savings.Master.MasterMaster));
			lblCompany = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((Element)this, "lblCompany");
			lblUser = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((Element)this, "lblUser");
			lblMobile = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((Element)this, "lblMobile");
			btnEdit = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Button>((Element)this, "btnEdit");
			btnpwd = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Button>((Element)this, "btnpwd");
			stksupport = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>((Element)this, "stksupport");
			lblCall = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>((Element)this, "lblCall");
		}
	}
}
