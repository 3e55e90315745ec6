using Xamarin.Forms;

namespace Savings.LoginMast
{
    /// <summary>The menu page of MasterDetailPageLogin; a master page must have a title.</summary>
    public class MasterDetailPageLoginMaster : ContentPage
    {
        public MasterDetailPageLoginMaster()
        {
            Title = "Menu";
        }
    }

    /// <summary>An entry of the menu: the page it opens and its title.</summary>
    public class MasterDetailPageLoginMenuItem
    {
        public System.Type TargetType { get; set; }
        public string Title { get; set; }
    }
}
