/*
 * Builds in code the ViewCell that shows one pending due as a shadowed card. The card's header
 * shows the scheme name with the instalment in brackets, then the member name beside a coloured
 * pay-status badge. An authorisation-pending line and a two-sided caption/value detail grid
 * follow, and each can be hidden. All text, colours and visibility come from bindings resolved
 * against the cell's BindingContext, so the template keeps no per-item state. The static helpers
 * build the repeated caption, colon and value labels and read fonts, colours and styles from the
 * application's resource dictionary, which must already hold those keys when a cell is built.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Savings.Forms
{

	
	public partial class PayDue : TabbedPage
	{
        /// <summary>
        /// Holds no fields, only a builder and static helpers, so a single instance can serve any
        /// number of cells.
        /// </summary>
        private sealed class PendingDueCellTemplate
        {
            /// <summary>
            /// Each call creates a fresh tree of controls, so no view is shared between cells; the
            /// result is typed as object but is always a ViewCell.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var schemeName = new Label
                {
                    TextColor = FromResources<Color>("Color2"),
                    Style = FromResources<Style>("lblStyleSM"),
                    FontSize = SmallFontSize(),
                    HorizontalOptions = LayoutOptions.Start,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                // The path is looked up on the bound item; if the item has no SCHEMENAME property
                // the label simply stays empty rather than throwing.
                schemeName.SetBinding(Label.TextProperty, "SCHEMENAME");

                // The brackets are separate fixed-text labels so the bound instalment value sits
                // between them without any string formatting.
                var openBracket = new Label
                {
                    Text = "(",
                    TextColor = FromResources<Color>("Color2"),
                    Style = FromResources<Style>("lblStyleSM"),
                    HorizontalOptions = LayoutOptions.Start
                };

                var instalment = new Label
                {
                    TextColor = FromResources<Color>("Color2"),
                    Style = FromResources<Style>("lblStyleSM"),
                    FontSize = SmallFontSize(),
                    HorizontalOptions = LayoutOptions.Start
                };
                instalment.SetBinding(Label.TextProperty, "INS");

                var closeBracket = new Label
                {
                    Text = ")",
                    TextColor = FromResources<Color>("Color2"),
                    Style = FromResources<Style>("lblStyleSM"),
                    HorizontalOptions = LayoutOptions.Start
                };

                // A horizontal row with the stack's default spacing between children, so
                // SCHEMENAME "Plan A" and INS "12" read roughly as "Plan A ( 12 )".
                var schemeLine = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Start,
                    Orientation = StackOrientation.Horizontal,
                    Children = { schemeName, openBracket, instalment, closeBracket }
                };

                // The full-width wrapper lets the centred scheme line centre across the whole card
                // instead of shrinking to its own width.
                var schemeRow = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    Children = { schemeLine }
                };

                var memberName = new Label
                {
                    FontSize = SmallFontSize(),
                    TextColor = FromResources<Color>("Color2"),
                    Style = FromResources<Style>("lblStyleSM"),
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                memberName.SetBinding(Label.TextProperty, "PNAME");

                // EndAndExpand pushes the badge to the right edge while the member name keeps the
                // left.
                var payStatus = new Label
                {
                    FontSize = SmallFontSize(),
                    VerticalTextAlignment = TextAlignment.End,
                    HorizontalTextAlignment = TextAlignment.End,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Style = FromResources<Style>("lblStyleSM"),
                    TextColor = FromResources<Color>("Color1")
                };
                payStatus.SetBinding(Label.TextProperty, "PayStatus");
                // The label and its surrounding frame are both bound to STATUS so the padding
                // around the text shows the same colour as the text's own background. No converter
                // is set, so STATUS must supply a value that BackgroundColor accepts directly.
                payStatus.SetBinding(VisualElement.BackgroundColorProperty, "STATUS");

                // Padding of 5 horizontal and 1 vertical with rounded corners turns the status
                // text into a compact pill.
                var statusFrame = new Frame
                {
                    Padding = new Thickness(5, 1),
                    CornerRadius = 5,
                    HorizontalOptions = LayoutOptions.End,
                    Content = payStatus
                };
                statusFrame.SetBinding(VisualElement.BackgroundColorProperty, "STATUS");

                var memberRow = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    Orientation = StackOrientation.Horizontal,
                    Children = { memberName, statusFrame }
                };

                // Groups the scheme line and the member/status row into one bordered header at the
                // top of the card.
                var headerFrame = new Frame
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(5, 2),
                    Content = new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.Start,
                        Children = { schemeRow, memberRow }
                    }
                };

                var authPending = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    TextColor = FromResources<Color>("Color2"),
                    Style = FromResources<Style>("lblStyleSM")
                };
                authPending.SetBinding(Label.TextProperty, "AUTHPENDING");

                var pendingPanel = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    Children = { authPending }
                };
                // StkPending and Stkdet are bound independently, so the item alone decides whether
                // the pending notice, the details, both or neither are shown.
                pendingPanel.SetBinding(VisualElement.IsVisibleProperty, "StkPending");

                // Each side is laid out as three vertical stacks of captions, colons and values.
                // Rows line up only because every stack holds the same number of visible labels of
                // the same font size.
                var leftColumn = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    Orientation = StackOrientation.Horizontal,
                    Children =
                    {
                        new StackLayout
                        {
                            // StartAndExpand on the captions and EndAndExpand on the values push
                            // them to opposite edges, with the colon stack between them.
                            HorizontalOptions = LayoutOptions.StartAndExpand,
                            Children =
                            {
                                CaptionLabel("Ms No.", TextAlignment.Start),
                                CaptionLabel("Paid Ins", TextAlignment.End),
                                CaptionLabel("Amount", TextAlignment.End)
                            }
                        },
                        new StackLayout
                        {
                            HorizontalOptions = LayoutOptions.Start,
                            Children = { SeparatorLabel(), SeparatorLabel(), SeparatorLabel() }
                        },
                        new StackLayout
                        {
                            HorizontalOptions = LayoutOptions.EndAndExpand,
                            Children = { ValueLabel("GROUPCODE"), ValueLabel("PAINDINS"), ValueLabel("AMOUNT") }
                        }
                    }
                };

                // The Reg No row is hidden in all three stacks at once. A hidden child takes no
                // space in a StackLayout, so hiding only one part would shift the rows below it
                // out of line.
                var regNoCaption = CaptionLabel("Reg No", TextAlignment.Start);
                regNoCaption.IsVisible = false;

                var totalWeightCaption = CaptionLabel("Total Wt", TextAlignment.End);
                // DISPLAYWEIGHT drives the caption, colon and value of the weight row together.
                // Any new row must bind all three the same way or the columns misalign.
                totalWeightCaption.SetBinding(VisualElement.IsVisibleProperty, "DISPLAYWEIGHT");

                var regNoSeparator = SeparatorLabel();
                regNoSeparator.IsVisible = false;

                var weightSeparator = SeparatorLabel();
                weightSeparator.SetBinding(VisualElement.IsVisibleProperty, "DISPLAYWEIGHT");

                var regNo = ValueLabel("REGNO");
                regNo.IsVisible = false;

                var weight = ValueLabel("WEIGHT");
                weight.SetBinding(VisualElement.IsVisibleProperty, "DISPLAYWEIGHT");

                var rightColumn = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    Orientation = StackOrientation.Horizontal,
                    Children =
                    {
                        new StackLayout
                        {
                            // With Reg No hidden, Total Ins is the first visible row here, and the
                            // weight row appears beneath it only when DISPLAYWEIGHT is true.
                            HorizontalOptions = LayoutOptions.StartAndExpand,
                            Children = { regNoCaption, CaptionLabel("Total Ins", TextAlignment.End), totalWeightCaption }
                        },
                        new StackLayout
                        {
                            HorizontalOptions = LayoutOptions.Start,
                            Children = { regNoSeparator, SeparatorLabel(), weightSeparator }
                        },
                        new StackLayout
                        {
                            HorizontalOptions = LayoutOptions.EndAndExpand,
                            Children = { regNo, ValueLabel("NOOFINS"), weight }
                        }
                    }
                };

                var detailPanel = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    Orientation = StackOrientation.Horizontal,
                    Children = { leftColumn, rightColumn }
                };
                // Stkdet hides both detail columns together as one panel.
                detailPanel.SetBinding(VisualElement.IsVisibleProperty, "Stkdet");

                var body = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children = { headerFrame, pendingPanel, detailPanel }
                };

                // The inner Color6 background sits inside the outer frame's 2-unit padding, so the
                // frame's ListCellBackColor shows as a thin border around the card.
                var cardLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    BackgroundColor = FromResources<Color>("Color6"),
                    Children = { body }
                };

                // The vertical margin of 5 keeps neighbouring cards apart in the list.
                var cardFrame = new Frame
                {
                    Margin = new Thickness(2, 5, 2, 5),
                    Padding = new Thickness(2, 2, 2, 2),
                    BackgroundColor = FromResources<Color>("ListCellBackColor"),
                    HasShadow = true,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Content = cardLayout
                };

                // The card is wrapped in a ViewCell because list rows take cells rather than plain
                // views.
                return new ViewCell { View = cardFrame };
            }

            /// <summary>
            /// The alignment argument sets vertical text alignment only; horizontal alignment is
            /// always Start.
            /// </summary>
            private static Label CaptionLabel(string text, TextAlignment verticalAlignment)
            {
                return new Label
                {
                    Text = text,
                    VerticalTextAlignment = verticalAlignment,
                    FontSize = SmallFontSize(),
                    HorizontalTextAlignment = TextAlignment.Start,
                    Style = FromResources<Style>("lblStyleSM")
                };
            }

            /// <summary>
            /// Produces a fresh colon label on every call, because a view can have only one parent
            /// and each stack needs its own instance.
            /// </summary>
            private static Label SeparatorLabel()
            {
                return new Label
                {
                    Text = ":",
                    FontSize = SmallFontSize(),
                    VerticalTextAlignment = TextAlignment.Start,
                    HorizontalTextAlignment = TextAlignment.End,
                    Style = FromResources<Style>("lblStyleSM")
                };
            }

            /// <summary>
            /// Values are end-aligned so a value stays level with its caption and colon in the
            /// neighbouring stacks.
            /// </summary>
            private static Label ValueLabel(string bindingPath)
            {
                var label = new Label
                {
                    FontSize = SmallFontSize(),
                    VerticalTextAlignment = TextAlignment.End,
                    HorizontalTextAlignment = TextAlignment.End,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Style = FromResources<Style>("lblStyleSM")
                };
                label.SetBinding(Label.TextProperty, bindingPath);
                return label;
            }

            /// <summary>
            /// Asks the platform for its named Small size, so the numeric font size can differ from
            /// one device to another.
            /// </summary>
            private static double SmallFontSize()
            {
                return Device.GetNamedSize(NamedSize.Small, typeof(Label));
            }

            private static T FromResources<T>(string key)
            {
                // The indexer throws KeyNotFoundException if the key is absent, and the cast
                // throws InvalidCastException if the stored value is not of type T; a Color key
                // therefore has to hold a Color value.
                return (T)Application.Current.Resources[key];
            }
        }
	}
}
