/*
 * Colours a MyEntry red while its text differs from a target string and back to the default colour
 * once they match, by listening to text changes from attach until detach.
 */
using Xamarin.Forms;

namespace Savings
{
    public class CompareValidationBehavior : Behavior<MyEntry>
    {
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static BindableProperty TextProperty = BindableProperty.Create<CompareValidationBehavior, string>(tc => tc.Text, string.Empty);

        protected override void OnAttachedTo(MyEntry bindable)
        {
            bindable.TextChanged += HandleTextChanged;
            base.OnAttachedTo(bindable);
        }

        private void HandleTextChanged(object sender, TextChangedEventArgs e)
        {
            bool IsValid = false;
            // Uses exact, case-sensitive equality; with Text left at its empty default, only an
            // empty entry counts as matching.
            IsValid = e.NewTextValue == Text;
            ((MyEntry)sender).TextColor = IsValid ? Color.Default : Color.Red;
        }

        protected override void OnDetachingFrom(MyEntry bindable)
        {
            bindable.TextChanged -= HandleTextChanged;
            base.OnDetachingFrom(bindable);
        }
    }
}
