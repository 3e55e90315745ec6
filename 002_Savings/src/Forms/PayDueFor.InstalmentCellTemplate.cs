/*
 * Builds, in code, the visual cell for one instalment item. The cell is a shadowed card holding
 * two horizontal groups side by side. The first group has label, colon and value columns for
 * advance, month and amount. The second group has weight and rate columns, whose visibility is
 * bound to SCHEMETYPE, and a selection checkbox. All values come from bindings against the item's
 * properties. Checkbox changes go to the owning page's CheckBox_CheckedChanged handler through
 * root. Colours and styles are looked up in the page's resources first, then in the application's.
 * root must be assigned before LoadDataTemplate runs.
 */
namespace Savings.Forms {
    using Xamarin.Forms;
    
    
    public partial class PayDueFor : ContentPage {
        private sealed class InstalmentCellTemplate {
            /// <summary>
            /// Owning page, used for resource lookup and as the target of the checkbox handler.
            /// FindResource copes with it being null, but the handler subscription in
            /// LoadDataTemplate needs an instance.
            /// </summary>
            internal PayDueFor root;

            /// <summary>
            /// Each call builds a fresh tree of views, so no view is shared between two cells. The
            /// returned ViewCell wraps the card.
            /// </summary>
            internal object LoadDataTemplate() {
                var orderCell = new ViewCell();

                // The background resource is cast to Color, so the cast fails if ListCellBackColor
                // holds any other type.
                var card = new Frame {
                    Margin = new Thickness(2.0, 5.0, 2.0, 5.0),
                    Padding = new Thickness(2.0, 2.0, 2.0, 2.0),
                    BackgroundColor = (Color)FindResource("ListCellBackColor"),
                    HasShadow = true,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };

                var rowsContainer = new StackLayout {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0.0
                };

                var mainContainer = new StackLayout {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0.0
                };

                // The header, colon and value stacks line up row by row only because each holds
                // three labels in the same order. Adding a row to one stack means adding it to all
                // three.
                var headerLabels = new StackLayout {
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                var advanceLabelHeader = CreateLabel(TextAlignment.Start, TextAlignment.Start);
                advanceLabelHeader.Text = "Advance";
                headerLabels.Children.Add(advanceLabelHeader);
                var monthLabelHeader = CreateLabel(TextAlignment.End, TextAlignment.Start);
                monthLabelHeader.Text = "Month";
                headerLabels.Children.Add(monthLabelHeader);
                var amountLabel = CreateLabel(TextAlignment.End, TextAlignment.Start);
                amountLabel.Text = "Amount";
                headerLabels.Children.Add(amountLabel);
                mainContainer.Children.Add(headerLabels);

                var separatorLabels = new StackLayout {
                    HorizontalOptions = LayoutOptions.Start
                };
                // Three colons, one for each header row above.
                for (int i = 0; i < 3; i++) {
                    var colonLabel = CreateLabel(TextAlignment.Start, TextAlignment.End);
                    colonLabel.Text = ":";
                    separatorLabels.Children.Add(colonLabel);
                }
                mainContainer.Children.Add(separatorLabels);

                var valueLabels = new StackLayout {
                    HorizontalOptions = LayoutOptions.EndAndExpand
                };
                var lblInstallment = CreateLabel(TextAlignment.End, TextAlignment.End);
                // The value labels carry no text of their own; each shows the bound property of
                // the current item.
                lblInstallment.SetBinding(Label.TextProperty, new Binding("INSTALLMENT"));
                lblInstallment.HorizontalOptions = LayoutOptions.StartAndExpand;
                valueLabels.Children.Add(lblInstallment);
                var lblInsDate = CreateLabel(TextAlignment.End, TextAlignment.End);
                // The date is formatted as a three-letter month and a two-digit year joined by a
                // hyphen, so the day and time are dropped.
                lblInsDate.SetBinding(Label.TextProperty, new Binding("INSDATE", stringFormat: "{0:MMM-yy}"));
                lblInsDate.HorizontalOptions = LayoutOptions.StartAndExpand;
                valueLabels.Children.Add(lblInsDate);
                var lblAmount = CreateLabel(TextAlignment.End, TextAlignment.End);
                lblAmount.SetBinding(Label.TextProperty, new Binding("AMOUNT"));
                lblAmount.HorizontalOptions = LayoutOptions.StartAndExpand;
                valueLabels.Children.Add(lblAmount);
                mainContainer.Children.Add(valueLabels);

                // Being one unit wide and filling vertically, this draws a faint vertical divider
                // (opacity 0.2) between the two groups.
                var separator = new BoxView {
                    Margin = new Thickness(7.0, 0.0, 0.0, 0.0),
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Color = Color.DarkGray,
                    Opacity = 0.2,
                    HeightRequest = 1.0,
                    WidthRequest = 1.0
                };
                mainContainer.Children.Add(separator);
                rowsContainer.Children.Add(mainContainer);

                var schemeContainer = new StackLayout {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0.0
                };

                var schemeHeaderLabels = new StackLayout {
                    Margin = new Thickness(8.0, 0.0, 0.0, 0.0),
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                // All three scheme stacks bind IsVisible to SCHEMETYPE, so the weight and rate
                // headers, colons and values hide and show together.
                schemeHeaderLabels.SetBinding(VisualElement.IsVisibleProperty, new Binding("SCHEMETYPE"));
                var lblActionOn = CreateLabel(TextAlignment.Start, TextAlignment.Start);
                // The blank header row pairs with the checkbox, which sits at the top of the value
                // column. This keeps Weight and Rate level with their values.
                lblActionOn.Text = " ";
                schemeHeaderLabels.Children.Add(lblActionOn);
                var weightLabelHeader = CreateLabel(TextAlignment.Start, TextAlignment.Start);
                weightLabelHeader.Text = "Weight(g)";
                schemeHeaderLabels.Children.Add(weightLabelHeader);
                var rateLabelHeader = CreateLabel(TextAlignment.Start, TextAlignment.Start);
                rateLabelHeader.Text = "Rate";
                schemeHeaderLabels.Children.Add(rateLabelHeader);
                schemeContainer.Children.Add(schemeHeaderLabels);

                var schemeSeparatorLabels = new StackLayout {
                    Margin = new Thickness(4.0, 0.0, 0.0, 0.0),
                    HorizontalOptions = LayoutOptions.Start
                };
                schemeSeparatorLabels.SetBinding(VisualElement.IsVisibleProperty, new Binding("SCHEMETYPE"));
                // Blank row matching the checkbox row, for the same alignment reason as the blank
                // header.
                var lblActionOff = CreateLabel(TextAlignment.Start, TextAlignment.End);
                lblActionOff.Text = " ";
                schemeSeparatorLabels.Children.Add(lblActionOff);
                for (int i = 0; i < 2; i++) {
                    var colonLabel = CreateLabel(TextAlignment.Start, TextAlignment.End);
                    colonLabel.Text = ":";
                    schemeSeparatorLabels.Children.Add(colonLabel);
                }
                schemeContainer.Children.Add(schemeSeparatorLabels);

                // This stack itself has no visibility binding, so the checkbox stays visible even
                // when SCHEMETYPE hides the weight and rate values.
                var selectionContainer = new StackLayout {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Spacing = 0.0
                };
                var cbSelected = new CheckBox {
                    HorizontalOptions = LayoutOptions.EndAndExpand
                };
                cbSelected.SetBinding(CheckBox.IsCheckedProperty, new Binding("Selected"));
                // CheckedChanged fires on every IsChecked change, including changes made by the
                // Selected binding. Each new cell subscribes its own checkbox.
                cbSelected.CheckedChanged += root.CheckBox_CheckedChanged;
                selectionContainer.Children.Add(cbSelected);

                var schemeValueLabels = new StackLayout();
                schemeValueLabels.SetBinding(VisualElement.IsVisibleProperty, new Binding("SCHEMETYPE"));
                var lblWt = CreateLabel(TextAlignment.Start, TextAlignment.End);
                lblWt.SetBinding(Label.TextProperty, new Binding("WEIGHT"));
                lblWt.HorizontalOptions = LayoutOptions.StartAndExpand;
                schemeValueLabels.Children.Add(lblWt);
                var lblRt = CreateLabel(TextAlignment.Start, TextAlignment.End);
                lblRt.SetBinding(Label.TextProperty, new Binding("RATE"));
                lblRt.HorizontalOptions = LayoutOptions.StartAndExpand;
                schemeValueLabels.Children.Add(lblRt);
                selectionContainer.Children.Add(schemeValueLabels);
                schemeContainer.Children.Add(selectionContainer);
                rowsContainer.Children.Add(schemeContainer);

                card.Content = rowsContainer;
                orderCell.View = card;
                return orderCell;
            }

            /// <summary>
            /// The first argument is the vertical alignment and the second the horizontal one. For
            /// example, CreateLabel(TextAlignment.End, TextAlignment.Start) gives text at the
            /// bottom and left. FontSize is set directly, and a locally set value takes precedence
            /// over a matching setter in lblStyleSM.
            /// </summary>
            private Label CreateLabel(TextAlignment verticalAlignment, TextAlignment horizontalAlignment) {
                return new Label {
                    VerticalTextAlignment = verticalAlignment,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    HorizontalTextAlignment = horizontalAlignment,
                    Style = (Style)FindResource("lblStyleSM")
                };
            }

            /// <summary>
            /// Page resources win over application resources for the same key. When root or its
            /// Resources is null, or the key is absent there, the lookup falls to the application
            /// dictionary's indexer, which throws if the key is missing there too.
            /// </summary>
            private object FindResource(string key) {
                if (root != null && root.Resources != null && root.Resources.TryGetValue(key, out object value)) {
                    return value;
                }
                return Application.Current.Resources[key];
            }
        }
    }
}
