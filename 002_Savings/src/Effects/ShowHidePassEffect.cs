/*
 * RoutingEffect resolved by the platform under the id "Xamarin.ShowHidePassEffect", carrying an
 * EntryText string.
 */
using Xamarin.Forms;

namespace Savings.Effects
{
    public class ShowHidePassEffect : RoutingEffect {
        public string EntryText { get; set; }
        public ShowHidePassEffect() : base("Xamarin.ShowHidePassEffect") { }
    }
}
