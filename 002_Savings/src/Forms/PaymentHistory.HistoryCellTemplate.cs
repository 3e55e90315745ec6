/*
 * Builds, in code, the visual layout for one row of a payment history list and returns it as a
 * ViewCell. The row is a shadowed card with two parts. The header holds a bound scheme name, a
 * static "View Details" badge, and a line with a bound name and installment amount. Below it, a
 * details area sets two blocks of title, colon and value columns side by side. Each call creates
 * brand-new controls, so no control is shared between rows. Data arrives only through
 * property-name bindings resolved against the cell's BindingContext, and colors and styles are
 * read from application resources while the cell is being built.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Services;

namespace Savings.Forms
{
	public partial class PaymentHistory : ContentPage
    {
        /// <summary>
        /// Nested helper that holds no state; its single method is the whole job, so the page can
        /// create one and call it whenever a row template is needed.
        /// </summary>
        private sealed class HistoryCellTemplate
        {
            /// <summary>
            /// Returns the cell typed as object, the shape DataTemplate's Func&lt;object&gt;
            /// constructor expects. Controls are created from the inside out and attached to their
            /// parents as they go, ending in ViewCell &gt; frm &gt; stk &gt; stkFull &gt;
            /// {frmHeader, stckDetails}.
            /// </summary>
            internal object LoadDataTemplate()
            {
                ViewCell vc = new ViewCell();

                // Outer card for the row. The ResourceDictionary indexer throws
                // KeyNotFoundException if "ListCellBackColor" is absent, and the (Color) cast
                // throws if the entry is not a Color, so a bad resource fails while the cell is
                // built, not when it is drawn.
                Frame frm = new Frame()
                {
                    Margin = new Thickness(2, 5, 2, 5),
                    Padding = new Thickness(2, 2, 2, 2),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = (Color)Application.Current.Resources["ListCellBackColor"],
                    HasShadow = true
                };

                // Horizontal wrapper whose only child is stkFull, so stkFull receives the card's
                // full width.
                StackLayout stk = new StackLayout()
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };

                // Vertical stack that places the header frame above the details area.
                StackLayout stkFull = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };

                // Header frame; its padding of 5 horizontal and 2 vertical applies to the whole
                // header block.
                Frame frmHeader = new Frame()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(5, 2)
                };

                StackLayout stckHeader = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start
                };

                // Vertical stack, so the scheme name sits on its own line above the "View Details"
                // badge rather than beside it.
                StackLayout stckTitle = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start
                };

                Label lblSchemeName = new Label();
                // The text comes from the item's SCHEMENAME property, and the label updates if the
                // item raises a change notification for it.
                lblSchemeName.SetBinding(Label.TextProperty, "SCHEMENAME");
                // Micro is one step smaller than the Small size used by every other label here,
                // which sets the scheme name apart as a caption.
                lblSchemeName.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
                lblSchemeName.TextColor = (Color)Application.Current.Resources["Color2"];
                // Style is assigned after FontSize and TextColor, but values set directly on a
                // control take precedence over style setters, so the order of these lines does not
                // change the result.
                lblSchemeName.Style = (Style)Application.Current.Resources["lblStyleSM"];
                lblSchemeName.HorizontalOptions = LayoutOptions.Center;
                lblSchemeName.HorizontalTextAlignment = TextAlignment.Center;
                stckTitle.Children.Add(lblSchemeName);

                // Badge frame aligned to the End of stckTitle. Its background matches the label's
                // Color2 background, so the badge reads as one rounded block, and the text
                // contrasts in Color1.
                Frame frmView = new Frame();
                frmView.Padding = new Thickness(5, 1);
                frmView.CornerRadius = 5;
                frmView.BackgroundColor = (Color)Application.Current.Resources["Color2"];
                frmView.HorizontalOptions = LayoutOptions.End;

                Label lblView = new Label();
                // Fixed text with no binding, so every row shows the same badge.
                lblView.Text = "View Details";
                lblView.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                lblView.BackgroundColor = (Color)Application.Current.Resources["Color2"];
                lblView.VerticalTextAlignment = TextAlignment.End;
                lblView.HorizontalTextAlignment = TextAlignment.End;
                lblView.HorizontalOptions = LayoutOptions.EndAndExpand;
                lblView.Style = (Style)Application.Current.Resources["lblStyleSM"];
                lblView.TextColor = (Color)Application.Current.Resources["Color1"];

                frmView.Content = lblView;
                stckTitle.Children.Add(frmView);
                stckHeader.Children.Add(stckTitle);

                // Horizontal line: PNAME on the left, then "Rs : " followed by INSAMOUNT on the
                // right.
                StackLayout stckName = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    Orientation = StackOrientation.Horizontal
                };

                Label lblPName = new Label();
                lblPName.SetBinding(Label.TextProperty, "PNAME");
                lblPName.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                lblPName.TextColor = (Color)Application.Current.Resources["Color2"];
                lblPName.Style = (Style)Application.Current.Resources["lblStyleSM"];
                // StartAndExpand here and EndAndExpand on lblRs split the spare width between the
                // two labels. Each sits at one end of its share, so "Rs : " ends flush against the
                // amount.
                lblPName.HorizontalOptions = LayoutOptions.StartAndExpand;
                stckName.Children.Add(lblPName);

                Label lblRs = new Label();
                lblRs.Text = "Rs : ";
                lblRs.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                lblRs.TextColor = (Color)Application.Current.Resources["Color2"];
                lblRs.Style = (Style)Application.Current.Resources["lblStyleSM"];
                lblRs.HorizontalOptions = LayoutOptions.EndAndExpand;
                stckName.Children.Add(lblRs);

                Label lblInsAmount = new Label();
                lblInsAmount.SetBinding(Label.TextProperty, "INSAMOUNT");
                lblInsAmount.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                lblInsAmount.TextColor = (Color)Application.Current.Resources["Color2"];
                lblInsAmount.Style = (Style)Application.Current.Resources["lblStyleSM"];
                // End without Expand means the amount takes only its own width, directly after "Rs
                // : ".
                lblInsAmount.HorizontalOptions = LayoutOptions.End;
                stckName.Children.Add(lblInsAmount);

                stckHeader.Children.Add(stckName);
                frmHeader.Content = stckHeader;
                stkFull.Children.Add(frmHeader);

                // Horizontal container that puts stckRow1 and stckRow2 side by side, each as a
                // three-column block of titles, colons and values.
                StackLayout stckDetails = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    Orientation = StackOrientation.Horizontal
                };

                // Spacing 0 keeps the colon column tight against the title and value columns.
                StackLayout stckRow1 = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0
                };

                // Titles column for the first block. Rows line up across columns only because the
                // label at index i in titles, colons and values matches, with the same font size.
                // Adding a label to one column needs a matching label in the other two.
                StackLayout stckFL = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };

                Label lblGroup = new Label()
                {
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    Text = "Ms No.",
                    VerticalTextAlignment = TextAlignment.Start,
                    HorizontalTextAlignment = TextAlignment.Start,
                    Style = (Style)Application.Current.Resources["lblStyleSM"]
                };
                stckFL.Children.Add(lblGroup);

                Label lblPaidInsTitle = new Label()
                {
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    Text = "Paid Ins",
                    VerticalTextAlignment = TextAlignment.End,
                    HorizontalTextAlignment = TextAlignment.Start,
                    Style = (Style)Application.Current.Resources["lblStyleSM"]
                };
                stckFL.Children.Add(lblPaidInsTitle);

                Label lblAmtTitle = new Label()
                {
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    Text = "Amount",
                    VerticalTextAlignment = TextAlignment.End,
                    HorizontalTextAlignment = TextAlignment.Start,
                    Style = (Style)Application.Current.Resources["lblStyleSM"]
                };
                stckFL.Children.Add(lblAmtTitle);
                stckRow1.Children.Add(stckFL);

                // Colon column with one ":" per title. HorizontalOptions is Start without Expand,
                // so it takes no spare width.
                StackLayout stckFor = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.Start
                };

                Label lblFor1 = new Label()
                {
                    Text = ":",
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    VerticalTextAlignment = TextAlignment.Start,
                    HorizontalTextAlignment = TextAlignment.End,
                    Style = (Style)Application.Current.Resources["lblStyleSM"]
                };
                stckFor.Children.Add(lblFor1);

                Label lblFor2 = new Label()
                {
                    Text = ":",
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    VerticalTextAlignment = TextAlignment.Start,
                    HorizontalTextAlignment = TextAlignment.End,
                    Style = (Style)Application.Current.Resources["lblStyleSM"]
                };
                stckFor.Children.Add(lblFor2);

                Label lblFor3 = new Label()
                {
                    Text = ":",
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    VerticalTextAlignment = TextAlignment.Start,
                    HorizontalTextAlignment = TextAlignment.End,
                    Style = (Style)Application.Current.Resources["lblStyleSM"]
                };
                stckFor.Children.Add(lblFor3);
                stckRow1.Children.Add(stckFor);

                // Values column; EndAndExpand gives it the block's leftover width and pushes
                // values to the right edge.
                StackLayout stckFR = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand
                };

                Label lblGroupCode = new Label()
                {
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    VerticalTextAlignment = TextAlignment.End,
                    HorizontalTextAlignment = TextAlignment.End,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Style = (Style)Application.Current.Resources["lblStyleSM"]
                };
                // Bound to GROUPCODE, the value for the "Ms No." title in the same position.
                lblGroupCode.SetBinding(Label.TextProperty, "GROUPCODE");
                stckFR.Children.Add(lblGroupCode);

                Label lblPaidIns = new Label()
                {
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    VerticalTextAlignment = TextAlignment.End,
                    HorizontalTextAlignment = TextAlignment.End,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Style = (Style)Application.Current.Resources["lblStyleSM"]
                };
                // The binding path must match the source property name exactly. A path that
                // matches nothing leaves the label empty instead of throwing, so a mismatch shows
                // only as a blank value.
                lblPaidIns.SetBinding(Label.TextProperty, "PAINDINS");
                stckFR.Children.Add(lblPaidIns);

                Label lblPaidAmt = new Label()
                {
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    VerticalTextAlignment = TextAlignment.End,
                    HorizontalTextAlignment = TextAlignment.End,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Style = (Style)Application.Current.Resources["lblStyleSM"]
                };
                // Bound to AMOUNT, paired with the "Amount" title.
                lblPaidAmt.SetBinding(Label.TextProperty, "AMOUNT");
                stckFR.Children.Add(lblPaidAmt);
                stckRow1.Children.Add(stckFR);
                stckDetails.Children.Add(stckRow1);

                // Second three-column block, placed to the right of stckRow1 inside stckDetails.
                StackLayout stckRow2 = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0
                };

                StackLayout stckTitles = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };

                // Hidden from the start, together with its colon lblFor4 and value lblRegNoVal. A
                // StackLayout child with IsVisible false takes no space, so the three columns stay
                // aligned; showing one of them needs the other two shown as well.
                Label lblRegNo = new Label()
                {
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    Text = "Reg No",
                    IsVisible = false,
                    VerticalTextAlignment = TextAlignment.Start,
                    HorizontalTextAlignment = TextAlignment.Start,
                    Style = (Style)Application.Current.Resources["lblStyleSM"]
                };
                stckTitles.Children.Add(lblRegNo);

                Label lblTotalIns = new Label()
                {
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    Text = "Total Ins",
                    VerticalTextAlignment = TextAlignment.End,
                    HorizontalTextAlignment = TextAlignment.Start,
                    Style = (Style)Application.Current.Resources["lblStyleSM"]
                };
                stckTitles.Children.Add(lblTotalIns);

                Label lblWeighttitle = new Label()
                {
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    Text = "Weight(g)",
                    VerticalTextAlignment = TextAlignment.End,
                    HorizontalTextAlignment = TextAlignment.Start,
                    Style = (Style)Application.Current.Resources["lblStyleSM"]
                };
                // DISPLAYWEIGHT must be a bool. It is bound to the visibility of this title, its
                // colon and its value, so all three appear or vanish together and the columns stay
                // aligned.
                lblWeighttitle.SetBinding(Label.IsVisibleProperty, "DISPLAYWEIGHT");
                stckTitles.Children.Add(lblWeighttitle);
                stckRow2.Children.Add(stckTitles);

                StackLayout stckFor2 = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.Start
                };

                // Colon for the hidden "Reg No" line; it must stay hidden to match lblRegNo.
                Label lblFor4 = new Label()
                {
                    Text = ":",
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    IsVisible = false,
                    VerticalTextAlignment = TextAlignment.Start,
                    HorizontalTextAlignment = TextAlignment.End,
                    Style = (Style)Application.Current.Resources["lblStyleSM"]
                };
                stckFor2.Children.Add(lblFor4);

                Label lblFor5 = new Label()
                {
                    Text = ":",
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    VerticalTextAlignment = TextAlignment.Start,
                    HorizontalTextAlignment = TextAlignment.End,
                    Style = (Style)Application.Current.Resources["lblStyleSM"]
                };
                stckFor2.Children.Add(lblFor5);

                Label lblFor6 = new Label()
                {
                    Text = ":",
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    VerticalTextAlignment = TextAlignment.Start,
                    HorizontalTextAlignment = TextAlignment.End,
                    Style = (Style)Application.Current.Resources["lblStyleSM"]
                };
                // Same DISPLAYWEIGHT visibility binding as the weight title and value, keeping
                // this colon in step with them.
                lblFor6.SetBinding(Label.IsVisibleProperty, "DISPLAYWEIGHT");
                stckFor2.Children.Add(lblFor6);
                stckRow2.Children.Add(stckFor2);

                StackLayout stckValues = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand
                };

                Label lblRegNoVal = new Label()
                {
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    IsVisible = false,
                    VerticalTextAlignment = TextAlignment.End,
                    HorizontalTextAlignment = TextAlignment.End,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Style = (Style)Application.Current.Resources["lblStyleSM"]
                };
                // REGNO is still bound, so the value is ready if this label and its title are made
                // visible.
                lblRegNoVal.SetBinding(Label.TextProperty, "REGNO");
                stckValues.Children.Add(lblRegNoVal);

                Label lblTotalInsVal = new Label()
                {
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    VerticalTextAlignment = TextAlignment.End,
                    HorizontalTextAlignment = TextAlignment.End,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Style = (Style)Application.Current.Resources["lblStyleSM"]
                };
                // NOOFINS feeds the "Total Ins" line.
                lblTotalInsVal.SetBinding(Label.TextProperty, "NOOFINS");
                stckValues.Children.Add(lblTotalInsVal);

                Label lblWeightVal = new Label()
                {
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    VerticalTextAlignment = TextAlignment.End,
                    HorizontalTextAlignment = TextAlignment.End,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Style = (Style)Application.Current.Resources["lblStyleSM"]
                };
                lblWeightVal.SetBinding(Label.TextProperty, "WEIGHT");
                // The weight value carries two bindings on one label: the text from WEIGHT and the
                // visibility from DISPLAYWEIGHT.
                lblWeightVal.SetBinding(Label.IsVisibleProperty, "DISPLAYWEIGHT");
                stckValues.Children.Add(lblWeightVal);
                stckRow2.Children.Add(stckValues);
                stckDetails.Children.Add(stckRow2);

                // Details go below the header, matching the order in which stkFull's children were
                // added.
                stkFull.Children.Add(stckDetails);
                stk.Children.Add(stkFull);
                frm.Content = stk;

                // The card becomes the cell's view. Any BindingContext the list assigns to the
                // cell flows down to every bound label inside it.
                vc.View = frm;
                return vc;
            }
        }
	}
}
