/*
 * A date picker that carries an image name, placeholder text and a colour code as extra display
 * values.
 */
using Xamarin.Forms;

namespace Savings
{
    public class DatePickerCtrl : DatePicker
    {
        public static readonly BindableProperty EnterTextProperty =
         BindableProperty.Create("Placeholder", typeof(string), typeof(DatePickerCtrl), null, BindingMode.TwoWay);
        /// <summary>
        /// Placeholder and ColorCode are plain instance properties, not stored through a bindable
        /// property, so setting them raises no property change.
        /// </summary>
        public string Placeholder { get; set; }

        public string ColorCode { get; set; }

        public string Image
        {
            get { return (string)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }
        public static readonly BindableProperty ImageProperty =
            BindableProperty.Create("Image", typeof(string), typeof(DatePickerCtrl), string.Empty, BindingMode.TwoWay);
    }
}
