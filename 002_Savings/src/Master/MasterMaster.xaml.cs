/*
 * Side menu for a master-detail page. It refreshes its labels from App state whenever the menu
 * opens or closes. The change-password button pushes a page onto the detail's navigation stack and
 * closes the menu, and tapping support shows a popup with the support contact.
 */
using Rg.Plugins.Popup.Services;
using System;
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

		/// <summary>The menu shows the company, the member and the support contact each time it opens.</summary>
		protected override void OnParentSet()
		{
			base.OnParentSet();
			// The handler is attached only when the parent is a MasterDetailPage, and it runs on
			// both opening and closing of the menu.
			if (Parent is MasterDetailPage master)
				master.IsPresentedChanged += (sender, e) =>
				{
					lblCompany.Text = App.cmpProfile.CNAME;
					lblUser.Text = App.userProfile.PNAME;
					lblMobile.Text = App.Mobile;
					lblCall.Text = Master.support.Mobile;
				};
		}

		private void btnpwd_Clicked(object sender, EventArgs e)
		{
			// The cast throws if the parent is not a MasterDetailPage, and PushAsync needs the
			// detail to be a NavigationPage.
			MasterDetailPage master = (MasterDetailPage)Parent;
			master.Detail.Navigation.PushAsync(new Forms.changepassword());
			master.IsPresented = false;
		}

		private async void Support_Tapped(object sender, EventArgs e)
		{
			await PopupNavigation.Instance.PushAsync(new Forms.phonepop(Master.support.Mobile, Master.support.Email));
		}

		private void __InitComponentRuntime()
		{
			// Named controls are looked up again after loading, so the handlers above can reach
			// them.
			this.LoadFromXaml(typeof(MasterMaster));
			lblCompany = this.FindByName<Label>("lblCompany");
			lblUser = this.FindByName<Label>("lblUser");
			lblMobile = this.FindByName<Label>("lblMobile");
			btnEdit = this.FindByName<Button>("btnEdit");
			btnpwd = this.FindByName<Button>("btnpwd");
			stksupport = this.FindByName<StackLayout>("stksupport");
			lblCall = this.FindByName<Label>("lblCall");
		}
	}
}
