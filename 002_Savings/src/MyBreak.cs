/*
 * A label that adds a bindable Image string, empty by default and updated in both directions when
 * bound.
 */
using Xamarin.Forms;

namespace Savings
{
    public class MyBreak : Label
    {
        public string Image
        {
            get { return (string)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }
        public static readonly BindableProperty ImageProperty =
            BindableProperty.Create("Image", typeof(string), typeof(MyBreak), string.Empty, BindingMode.TwoWay);
    }
}
