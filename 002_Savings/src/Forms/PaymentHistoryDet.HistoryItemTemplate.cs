/*
 * Builds, in code, the visual cell for one row of a payment history list, bound by property name
 * to the row's data item. A framed horizontal row places the installment number on the left and,
 * to its right, a receipt block (date, receipt number, amount, total) beside a payment-mode badge
 * and rate/weight lines. Each labelled block is three parallel vertical stacks (captions, colons,
 * bound values) that line up only because each stack has the same count and order of equally
 * styled labels. Every call builds a new cell and reads all styles and colours from the
 * application resources at that moment.
 */
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Rg.Plugins.Popup.Extensions;

namespace Savings.Forms
{
    public partial class PaymentHistoryDet : ContentPage
    {
        /// <summary>
        /// Nested in the page class and holds no state, so each call of its one method is
        /// independent of the others.
        /// </summary>
        private sealed class HistoryItemTemplate
        {
            /// <summary>
            /// Returns a fresh ViewCell typed as object, which matches the Func&lt;object&gt; shape
            /// that a Xamarin.Forms DataTemplate constructor takes. Bindings carry no Source, so
            /// values come from whatever BindingContext the list assigns to the cell.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // Read once per cell and given to every label as a local FontSize. A local value
                // takes precedence over a Style setter, so the named styles here cannot change the
                // font size.
                var smallFont = Device.GetNamedSize (NamedSize.Small, typeof (Label));

                var viewCell = new ViewCell ();

                // The resource indexer is looked up on each call; a missing key fails when the
                // cell is built, and the cast fails if the stored value is not a Color.
                var listLayout = new Frame { Margin = new Thickness (2, 5, 2, 5), Padding = new Thickness (2, 2, 2, 2), BackgroundColor = (Color)Application.Current.Resources["ListCellBackColor"], HasShadow = true, HorizontalOptions = LayoutOptions.FillAndExpand };

                // Outer row: the installment column first, then everything else in nameLayout,
                // added at the end so it sits to the right.
                var orderLayout = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, Orientation = StackOrientation.Horizontal };

                // The fixed WidthRequest of 30 keeps the installment column the same width in
                // every row, so the blocks to its right start at the same x position.
                var installAmount = new StackLayout { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, WidthRequest = 30, Padding = new Thickness (2) };
                var installNo = new Label { FontSize = smallFont, Style = (Style) Application.Current.Resources["lblStyleXXXL"], HorizontalOptions = LayoutOptions.Center };
                // Path "INSTALLMENT" must match a property name on the bound item exactly; a wrong
                // name leaves the label empty and does not throw.
                installNo.SetBinding (Label.TextProperty, new Binding ("INSTALLMENT"));
                installAmount.Children.Add (installNo);
                orderLayout.Children.Add (installAmount);

                var nameLayout = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Start, Orientation = StackOrientation.Horizontal };

                // Spacing 0 keeps the caption, colon and value stacks tight against one another
                // horizontally.
                var receiptLayout = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Start, Orientation = StackOrientation.Horizontal, Spacing = 0 };

                var dateLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                };

                // Captions column. Row k of this stack pairs with row k of the colon and value
                // stacks, so adding or removing a field means editing all three stacks at the same
                // position.
                var lblDta = new Label { Text = "Date", FontSize = smallFont, VerticalTextAlignment = TextAlignment.End, HorizontalTextAlignment = TextAlignment.Start, Style = (Style) Application.Current.Resources["lblStyleSM"] };
                var lblReceiptNo = new Label { Text = "Receipt No.", FontSize = smallFont, VerticalTextAlignment = TextAlignment.End, HorizontalTextAlignment = TextAlignment.Start, Style = (Style) Application.Current.Resources["lblStyleSM"] };
                var lblamount = new Label { Text = "Amount", FontSize = smallFont, VerticalTextAlignment = TextAlignment.End, HorizontalTextAlignment = TextAlignment.Start, Style = (Style) Application.Current.Resources["lblStyleSM"] };
                var lblTot = new Label { Text = "Total Amount", FontSize = smallFont, VerticalTextAlignment = TextAlignment.End, HorizontalTextAlignment = TextAlignment.Start, Style = (Style) Application.Current.Resources["lblStyleSM"] };
                dateLayout.Children.Add (lblDta);
                dateLayout.Children.Add (lblReceiptNo);
                dateLayout.Children.Add (lblamount);
                dateLayout.Children.Add (lblTot);
                receiptLayout.Children.Add (dateLayout);

                // Start keeps the colon column at its natural width, right after the captions that
                // expand with StartAndExpand.
                var colonLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.Start,
                };

                var colDta = new Label { Text = ":", FontSize = smallFont, VerticalTextAlignment = TextAlignment.Start, HorizontalTextAlignment = TextAlignment.End, Style = (Style) Application.Current.Resources["lblStyleSM"] };
                var colReceiptNo = new Label { Text = ":", FontSize = smallFont, VerticalTextAlignment = TextAlignment.Start, HorizontalTextAlignment = TextAlignment.End, Style = (Style) Application.Current.Resources["lblStyleSM"] };
                var colAmount = new Label { Text = ":", FontSize = smallFont, VerticalTextAlignment = TextAlignment.Start, HorizontalTextAlignment = TextAlignment.End, Style = (Style) Application.Current.Resources["lblStyleSM"] };
                var colTot = new Label { Text = ":", FontSize = smallFont, VerticalTextAlignment = TextAlignment.Start, HorizontalTextAlignment = TextAlignment.End, Style = (Style) Application.Current.Resources["lblStyleSM"] };
                colonLayout.Children.Add (colDta);
                colonLayout.Children.Add (colReceiptNo);
                colonLayout.Children.Add (colAmount);
                colonLayout.Children.Add (colTot);
                receiptLayout.Children.Add (colonLayout);

                // EndAndExpand pushes the value column to the right edge, so the values end up
                // right-aligned against the frame.
                var valueLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                };

                // Date of the receipt, bound to "RDATE"; the text is shown as the bound value
                // converts to a string, with no format string applied here.
                var txtDta = new Label { FontSize = smallFont, VerticalTextAlignment = TextAlignment.End, HorizontalTextAlignment = TextAlignment.End, HorizontalOptions = LayoutOptions.EndAndExpand, Style = (Style) Application.Current.Resources["lblStyleSM"] };
                txtDta.SetBinding (Label.TextProperty, new Binding ("RDATE"));
                var txtReceiptNo = new Label { FontSize = smallFont, VerticalTextAlignment = TextAlignment.End, HorizontalTextAlignment = TextAlignment.End, HorizontalOptions = LayoutOptions.EndAndExpand, Style = (Style) Application.Current.Resources["lblStyleSM"] };
                txtReceiptNo.SetBinding (Label.TextProperty, new Binding ("RECEIPTNO"));
                var txtamount = new Label { FontSize = smallFont, VerticalTextAlignment = TextAlignment.End, HorizontalTextAlignment = TextAlignment.End, HorizontalOptions = LayoutOptions.EndAndExpand, Style = (Style) Application.Current.Resources["lblStyleSM"] };
                txtamount.SetBinding (Label.TextProperty, new Binding ("AMOUNT"));
                var txtTot = new Label { FontSize = smallFont, VerticalTextAlignment = TextAlignment.End, HorizontalTextAlignment = TextAlignment.End, HorizontalOptions = LayoutOptions.EndAndExpand, Style = (Style) Application.Current.Resources["lblStyleSM"] };
                txtTot.SetBinding (Label.TextProperty, new Binding ("TOTAMOUNT"));
                valueLayout.Children.Add (txtDta);
                valueLayout.Children.Add (txtReceiptNo);
                valueLayout.Children.Add (txtamount);
                valueLayout.Children.Add (txtTot);
                receiptLayout.Children.Add (valueLayout);

                nameLayout.Children.Add (receiptLayout);

                // Right-hand block stacked vertically: the payment-mode badge on top, then the
                // rate/weight rows below it.
                var sideLayout = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Start };

                var modeLayout = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };

                // Rounded, coloured frame around the mode text; Padding 1 keeps the badge only
                // slightly larger than its text.
                var modeFrame = new Frame { CornerRadius = 5, BackgroundColor = (Color)Application.Current.Resources["Color2"], HorizontalOptions = LayoutOptions.FillAndExpand, Margin = new Thickness (5, 0), Padding = new Thickness (1) };

                var lblMode = new Label { FontSize = smallFont, HorizontalOptions = LayoutOptions.Center, Style = (Style) Application.Current.Resources["lblStyleSM"] };
                lblMode.SetBinding (Label.TextProperty, new Binding ("MODEPAY"));
                // A TextColor set directly on the label overrides any TextColor coming from
                // lblStyleSM.
                lblMode.TextColor = (Color)Application.Current.Resources["TxtColor4"];
                modeFrame.Content = lblMode;
                modeLayout.Children.Add (modeFrame);
                sideLayout.Children.Add (modeLayout);

                // The same three-stack layout as the receipt block: captions, colons, values.
                var weightRowLayout = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Start, Orientation = StackOrientation.Horizontal, Spacing = 0 };

                var ratetLayout = new StackLayout { HorizontalOptions = LayoutOptions.StartAndExpand };
                var lblRate = new Label { FontSize = smallFont, Text = "Rate", VerticalTextAlignment = TextAlignment.End, HorizontalTextAlignment = TextAlignment.Start };
                // IsVisible is bound to "DISPLAYWEIGHT", so that property should give a bool. For
                // example, an item with DISPLAYWEIGHT false hides the Rate and Weight caption,
                // colon and value labels (six in all) and leaves just the badge.
                lblRate.SetBinding (Label.IsVisibleProperty, new Binding ("DISPLAYWEIGHT"));
                lblRate.Style = (Style) Application.Current.Resources["lblStyleSM"];
                ratetLayout.Children.Add (lblRate);

                var lblWeight = new Label { FontSize = smallFont, Text = "Weight(g)", VerticalTextAlignment = TextAlignment.End, HorizontalTextAlignment = TextAlignment.Start };
                lblWeight.SetBinding (Label.IsVisibleProperty, new Binding ("DISPLAYWEIGHT"));
                lblWeight.Style = (Style) Application.Current.Resources["lblStyleSM"];
                ratetLayout.Children.Add (lblWeight);

                // Created hidden and never bound to anything, so this row stays invisible in every
                // cell. Its colon and value partners are hidden the same way, which keeps the
                // three stacks the same length and in line.
                var lblToWeight = new Label { FontSize = smallFont, Text = "Total Weight", VerticalTextAlignment = TextAlignment.End, IsVisible = false, HorizontalTextAlignment = TextAlignment.Start };
                lblToWeight.Style = (Style) Application.Current.Resources["lblStyleSM"];
                ratetLayout.Children.Add (lblToWeight);
                weightRowLayout.Children.Add (ratetLayout);

                // Colon column for the weight block, in the same order as the captions: Rate,
                // Weight(g), Total Weight.
                var rateColon = new StackLayout { HorizontalOptions = LayoutOptions.Start };
                var lblRateCol = new Label { FontSize = smallFont, Text = ":", VerticalTextAlignment = TextAlignment.Start, HorizontalTextAlignment = TextAlignment.End };
                lblRateCol.SetBinding (Label.IsVisibleProperty, new Binding ("DISPLAYWEIGHT"));
                lblRateCol.Style = (Style) Application.Current.Resources["lblStyleSM"];
                rateColon.Children.Add (lblRateCol);

                var lblWeightCol = new Label { FontSize = smallFont, Text = ":", VerticalTextAlignment = TextAlignment.Start, HorizontalTextAlignment = TextAlignment.End };
                lblWeightCol.SetBinding (Label.IsVisibleProperty, new Binding ("DISPLAYWEIGHT"));
                lblWeightCol.Style = (Style) Application.Current.Resources["lblStyleSM"];
                rateColon.Children.Add (lblWeightCol);

                var lblToWeightColon = new Label { FontSize = smallFont, Text = ":", VerticalTextAlignment = TextAlignment.Start, IsVisible = false, HorizontalTextAlignment = TextAlignment.End };
                lblToWeightColon.Style = (Style) Application.Current.Resources["lblStyleSM"];
                rateColon.Children.Add (lblToWeightColon);
                weightRowLayout.Children.Add (rateColon);

                // Value column; each label here matches the caption at the same index and has the
                // same visibility source.
                var endRateOrderLayout = new StackLayout { HorizontalOptions = LayoutOptions.EndAndExpand };

                var lblRateVal = new Label
                {
                    FontSize = smallFont,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    HorizontalTextAlignment = TextAlignment.End,
                    VerticalTextAlignment = TextAlignment.End,
                    Style = (Style) Application.Current.Resources["lblStyleSM"]
                };
                lblRateVal.SetBinding (Label.TextProperty, new Binding ("RATE"));
                // The same DISPLAYWEIGHT binding as the caption and colon, so the three parts of
                // the Rate row appear or vanish together.
                lblRateVal.SetBinding (Label.IsVisibleProperty, new Binding ("DISPLAYWEIGHT"));
                endRateOrderLayout.Children.Add (lblRateVal);

                var lblWeightVal = new Label
                {
                    FontSize = smallFont,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    HorizontalTextAlignment = TextAlignment.End,
                    VerticalTextAlignment = TextAlignment.End,
                    Style = (Style) Application.Current.Resources["lblStyleSM"]
                };
                lblWeightVal.SetBinding (Label.TextProperty, new Binding ("WEIGHT"));
                lblWeightVal.SetBinding (Label.IsVisibleProperty, new Binding ("DISPLAYWEIGHT"));
                endRateOrderLayout.Children.Add (lblWeightVal);

                // Bound to "TOTWEIGHT" for its text, yet shown only if IsVisible is changed
                // elsewhere, because it starts false and has no visibility binding.
                var lblTotWeightVal = new Label
                {
                    FontSize = smallFont,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    HorizontalTextAlignment = TextAlignment.End,
                    IsVisible = false,
                    VerticalTextAlignment = TextAlignment.End,
                    Style = (Style) Application.Current.Resources["lblStyleSM"]
                };
                lblTotWeightVal.SetBinding (Label.TextProperty, new Binding ("TOTWEIGHT"));
                endRateOrderLayout.Children.Add (lblTotWeightVal);
                weightRowLayout.Children.Add (endRateOrderLayout);

                sideLayout.Children.Add (weightRowLayout);
                nameLayout.Children.Add (sideLayout);
                // nameLayout now holds the receipt block and the side block side by side, and it
                // is added after the installment column.
                orderLayout.Children.Add (nameLayout);

                // The framed row becomes the cell's single view; the ViewCell wraps it for use as
                // a list item.
                listLayout.Content = orderLayout;
                viewCell.View = listLayout;

                return viewCell;
            }
        }

    }
}
