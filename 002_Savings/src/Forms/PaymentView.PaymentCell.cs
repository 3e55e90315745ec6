/*
 * Builds the list cell that shows one payment record as a framed row of three columns: captions,
 * colon separators and bound values. The Nth caption, colon and value line up by position, so the
 * three columns must keep the same count and order. Each value label binds to an upper-case
 * property name on the cell's binding context. The style and background colour come from resources
 * looked up by key, first on the page and then on the application, and are left at their defaults
 * when not found.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Savings.Forms
{
    public partial class PaymentView : ContentPage
    {
        /// <summary>
        /// Each call builds a new cell tree with its own labels and bindings, so no views are
        /// shared between cells.
        /// </summary>
        private ViewCell CreatePaymentCell()
        {
            var captions = new StackLayout
            {
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            // The order here must match the value bindings below. Adding a field means adding a
            // caption, a separator and a value together.
            captions.Children.Add(CreateCaptionLabel("Date", TextAlignment.Start));
            // The first caption passes Start and the rest pass End. The argument only sets
            // vertical text alignment within each label.
            captions.Children.Add(CreateCaptionLabel("GroupCode", TextAlignment.End));
            captions.Children.Add(CreateCaptionLabel("Ins", TextAlignment.End));
            captions.Children.Add(CreateCaptionLabel("TranID", TextAlignment.End));
            captions.Children.Add(CreateCaptionLabel("PaymentID", TextAlignment.End));
            captions.Children.Add(CreateCaptionLabel("ReceiptNo.", TextAlignment.End));
            captions.Children.Add(CreateCaptionLabel("Status", TextAlignment.End));

            var separators = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Start
            };
            // Seven colons, one per caption and value. If this count differs from the other
            // columns, the colons drift out of line with their rows.
            for (int i = 0; i < 7; i++)
            {
                separators.Children.Add(CreateSeparatorLabel());
            }

            var values = new StackLayout
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Padding = new Thickness(5, 0, 0, 0)
            };
            values.Children.Add(CreateValueLabel(new Binding("DATE")));
            // The custom pattern applies only when GROUPCODE is a DateTime, giving an abbreviated
            // month and two-digit year. A string value is not formattable, so it shows unchanged.
            values.Children.Add(CreateValueLabel(new Binding("GROUPCODE", stringFormat: "{0:MMM-yy}")));
            values.Children.Add(CreateValueLabel(new Binding("INS")));
            values.Children.Add(CreateValueLabel(new Binding("TRANID")));
            values.Children.Add(CreateValueLabel(new Binding("PAYMENTID")));
            values.Children.Add(CreateValueLabel(new Binding("RECEIPTNO")));
            values.Children.Add(CreateValueLabel(new Binding("RESULT")));

            // Zero spacing puts each colon directly after its caption. The values column's left
            // padding of 5 supplies the only gap before the value.
            var columns = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };
            columns.Children.Add(captions);
            columns.Children.Add(separators);
            columns.Children.Add(values);

            var body = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };
            body.Children.Add(columns);

            var frame = new Frame
            {
                Margin = new Thickness(2, 5, 2, 5),
                Padding = new Thickness(2),
                HasShadow = true,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = body
            };
            // The pattern match skips the assignment when the key is missing or holds something
            // other than a Color, leaving the frame's default background.
            if (FindResource("ListCellBackColor") is Color backColor)
            {
                frame.BackgroundColor = backColor;
            }

            return new ViewCell { View = frame };
        }

        private Label CreateCaptionLabel(string text, TextAlignment verticalAlignment)
        {
            var label = new Label
            {
                Text = text,
                VerticalTextAlignment = verticalAlignment,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Start
            };
            // Applied after FontSize is set locally. In Xamarin.Forms, a locally set value takes
            // precedence over the style's setter for the same property.
            ApplySmallLabelStyle(label);
            return label;
        }

        private Label CreateSeparatorLabel()
        {
            var label = new Label
            {
                Text = ":",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                VerticalTextAlignment = TextAlignment.Start,
                HorizontalTextAlignment = TextAlignment.End
            };
            ApplySmallLabelStyle(label);
            return label;
        }

        private Label CreateValueLabel(BindingBase binding)
        {
            var label = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                VerticalTextAlignment = TextAlignment.End,
                HorizontalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            // The text stays empty until the cell receives a binding context carrying the bound
            // property.
            label.SetBinding(Label.TextProperty, binding);
            ApplySmallLabelStyle(label);
            return label;
        }

        private void ApplySmallLabelStyle(Label label)
        {
            if (FindResource("lblStyleSM") is Style style)
            {
                label.Style = style;
            }
        }

        /// <summary>
        /// Page resources win over application resources when both define the key. The method
        /// returns null when neither has the key or when either resource dictionary is null.
        /// </summary>
        private object FindResource(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
            {
                return value;
            }
            if (Application.Current != null && Application.Current.Resources != null
                && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }
            return null;
        }
    }
}
