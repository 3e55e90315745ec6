/*
 * A text entry that adds a bindable Image string, empty by default; CompareValidationBehavior
 * attaches to this type.
 */
using Xamarin.Forms;

namespace Savings
{
    public class MyEntry : Entry
    {
        public string Image
        {
            get { return (string)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }
        public static readonly BindableProperty ImageProperty =
            BindableProperty.Create("Image", typeof(string), typeof(MyPicker), string.Empty, BindingMode.TwoWay);
    }
}
