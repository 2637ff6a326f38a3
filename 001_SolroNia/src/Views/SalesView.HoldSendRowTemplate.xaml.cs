/*
 * Builds the row template for a list of orders that can be held, sent now or sent on a timer. Each
 * row is a ViewCell wrapping a grid with a name label, three buttons and a thin separator. The
 * label text and the button colours bind to the row's own item. The button commands bind to the
 * BindingContext of the element named "SalePage", and each passes the row item as its parameter.
 */
using SolroNia.Utility;
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolroNia.Views
{
    public partial class SalesView : ContentPage, FormsControls.Base.IAnimationPage
    {
        /// <summary>
        /// Only the factory lambda is stored here; it runs once for each cell the consuming control
        /// creates, so every row gets its own fresh set of controls.
        /// </summary>
        public DataTemplate CreateHoldSendRowTemplate()
        {
            var template = new DataTemplate(() =>
            {
                // Row 0 is 100 units tall and holds the content, and row 1 is the 1-unit
                // separator. The star column takes whatever width is left after the 500 fixed
                // units (100 + 150 + 250), so an 800-wide row gives the label 300.
                var grid = new Grid();
                grid.BackgroundColor = Color.White;
                grid.RowDefinitions.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("100") });
                grid.RowDefinitions.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("1") });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("1*") });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("100") });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("150") });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("250") });

                // The cell's binding context is the row item, so the commands have to come from
                // the page's view model; this named element is the route to it.
                var salePage = FindByName("SalePage");

                var item = new Label
                {
                    VerticalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Center"),
                    FontSize = (double)Application.Current.Resources["FontSmall"],
                    TextColor = Color.Black
                };
                Grid.SetColumn(item, 0);
                // A binding with no Source resolves against the row item, so each row shows that
                // item's TemplateNameForHold.
                item.SetBinding(Label.TextProperty, new Binding { Path = "TemplateNameForHold" });

                var bbtnHold = new Syncfusion.XForms.Buttons.SfButton
                {
                    Margin = new Thickness(0, 10, 0, 5),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    FontSize = (double)Application.Current.Resources["FontSmall"],
                    TextColor = Color.Black,
                    Text = "Hold",
                    HorizontalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Center"),
                    VerticalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Center"),
                    BorderWidth = 1.0,
                    BorderColor = Color.DarkGray
                };
                Grid.SetColumn(bbtnHold, 1);
                // The colour comes from the item, so each row can show its own hold state
                // independently of the others.
                bbtnHold.SetBinding(Syncfusion.XForms.Buttons.SfButton.BackgroundColorProperty, new Binding { Path = "BackgroundColorHoldItem" });
                bbtnHold.SetBinding(Syncfusion.XForms.Buttons.SfButton.CommandProperty, new Binding { Source = salePage, Path = "BindingContext.HoldNowItemCommand" });
                // The path "." passes the whole row item, which lets the shared page command tell
                // which row was tapped.
                bbtnHold.SetBinding(Syncfusion.XForms.Buttons.SfButton.CommandParameterProperty, new Binding { Path = "." });

                // Despite its name, this variable is the "Send Now" button in column 2, bound to
                // the send-now colour and command.
                var btnHold = new Syncfusion.XForms.Buttons.SfButton
                {
                    Margin = new Thickness(0, 10, 0, 5),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    FontSize = (double)Application.Current.Resources["FontSmall"],
                    TextColor = Color.Black,
                    Text = "Send Now",
                    HorizontalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Center"),
                    VerticalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Center"),
                    BorderWidth = 1.0,
                    BorderColor = Color.DarkGray
                };
                Grid.SetColumn(btnHold, 2);
                btnHold.SetBinding(Syncfusion.XForms.Buttons.SfButton.BackgroundColorProperty, new Binding { Path = "BackgroundColorSendItem" });
                btnHold.SetBinding(Syncfusion.XForms.Buttons.SfButton.CommandProperty, new Binding { Source = salePage, Path = "BindingContext.SendNowItemCommand" });
                btnHold.SetBinding(Syncfusion.XForms.Buttons.SfButton.CommandParameterProperty, new Binding { Path = "." });

                // This button gets no Text of its own; its content is replaced by a label so the
                // title can wrap.
                var bbtnOrder = new Syncfusion.XForms.Buttons.SfButton
                {
                    Margin = new Thickness(0, 10, 0, 5),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    BorderWidth = 1.0,
                    BorderColor = Color.DarkGray
                };
                Grid.SetColumn(bbtnOrder, 3);
                bbtnOrder.SetBinding(Syncfusion.XForms.Buttons.SfButton.BackgroundColorProperty, new Binding { Path = "BackgroundColorAutoTimeItem" });
                bbtnOrder.SetBinding(Syncfusion.XForms.Buttons.SfButton.CommandProperty, new Binding { Source = salePage, Path = "BindingContext.SendAutoTimeCommand" });
                bbtnOrder.SetBinding(Syncfusion.XForms.Buttons.SfButton.CommandParameterProperty, new Binding { Path = "." });

                // MaxLines of 2 lets a longer auto-send title wrap within the 250-unit column
                // instead of running on a single line.
                var lblOrder = new Label { TextColor = Color.Black, FontSize = (double)Application.Current.Resources["FontSmall"], HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, HorizontalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Center"), VerticalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Center"), MaxLines = 2 };
                // The title is bound per item, so each row can show its own auto-send text.
                lblOrder.SetBinding(Label.TextProperty, new Binding { Path = "TitleSetAutoSend" });
                bbtnOrder.Content = lblOrder;

                // Only this label's background is visible, which draws a grey rule across the row.
                var line = new Label { BackgroundColor = Color.DarkGray, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
                Grid.SetRow(line, 1);
                // Spanning all four columns stretches the rule under the label and all three
                // buttons.
                Grid.SetColumnSpan(line, 4);

                // Each child's row and column were already set through the attached Grid
                // properties, so the order of these adds does not change where anything is placed.
                grid.Children.Add(item);
                grid.Children.Add(bbtnHold);
                grid.Children.Add(btnHold);
                grid.Children.Add(bbtnOrder);
                grid.Children.Add(line);

                // The factory has to return a cell, so the grid is wrapped in a ViewCell rather
                // than returned directly.
                var _cell = new ViewCell();
                _cell.View = grid;
                return _cell;
            });

            return template;
        }
    }
}
