/*
 * A Xamarin.Forms page whose layout comes from its paired XAML markup.
 */
using Xamarin.Forms;

namespace Savings.Droid
{
	public partial class BroadcastReceiver : ContentPage
	{
		public BroadcastReceiver ()
		{
			InitializeComponent();
		}
	}
}
