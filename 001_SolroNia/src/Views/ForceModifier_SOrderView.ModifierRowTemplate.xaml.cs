/*
 * Builds in code the row template for a list on this page. Each row is a ViewCell holding a grid
 * with one row and three columns: the item name, the quantity and the total amount. Each label is
 * bound by property name to the item object that becomes the cell's binding context.
 */
using Autofac;
using SolroNia.ViewModels;
using FormsControls.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolroNia.Views
{
    /// <summary>
    /// Interacción lógica para ForceModifier_SOrderView.xaml
    /// </summary>
    public partial class ForceModifier_SOrderView : ContentPage, IAnimationPage
    {
        private DataTemplate CreateItemTemplate()
        {
            // The factory lambda runs for each cell the list creates, so every row gets its own
            // grid and labels instead of sharing one view.
            return new DataTemplate(() =>
            {
                var grid = new Grid { ColumnSpacing = 0 };
                // The row background comes from the item's BackgroundColorItem, so changing that
                // property on an item recolors its row.
                grid.SetBinding(VisualElement.BackgroundColorProperty, "BackgroundColorItem");
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                // The name column takes whatever width the two fixed columns leave: 55 for the
                // quantity and 85 for the total. On a row 360 wide, the name gets 220.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(55) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(85) });

                var itemNameLabel = new Label
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    TextColor = Color.Black,
                    Margin = new Thickness(15, 5, 2, 5)
                };
                itemNameLabel.SetBinding(Label.TextProperty, "ItemName");
                Grid.SetRow(itemNameLabel, 0);
                Grid.SetColumn(itemNameLabel, 0);
                grid.Children.Add(itemNameLabel);

                var quantityLabel = new Label
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    TextColor = Color.Black
                };
                // The format groups thousands and shows at most two decimals, dropping trailing
                // zeros, so 1234.5 shows as 1,234.5 and 3 shows as 3.
                quantityLabel.SetBinding(Label.TextProperty, "Quantity", stringFormat: "{0:#,##0.##}");
                Grid.SetRow(quantityLabel, 0);
                Grid.SetColumn(quantityLabel, 1);
                grid.Children.Add(quantityLabel);

                var totalAmountLabel = new Label
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.End,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    TextColor = Color.Black
                };
                // VisibleTotalAmount hides only this label, and its column keeps its fixed 85
                // width, so the name and quantity columns do not shift.
                totalAmountLabel.SetBinding(VisualElement.IsVisibleProperty, "VisibleTotalAmount");
                // The currency format takes its symbol and decimals from the current culture.
                totalAmountLabel.SetBinding(Label.TextProperty, "TotalAmount", stringFormat: "{0:C}");
                Grid.SetRow(totalAmountLabel, 0);
                Grid.SetColumn(totalAmountLabel, 2);
                grid.Children.Add(totalAmountLabel);

                return new ViewCell { View = grid };
            });
        }
    }
}
