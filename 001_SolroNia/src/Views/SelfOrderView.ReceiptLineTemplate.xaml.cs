/*
 * Builds the visual cell for one sale-receipt line: a single-row grid holding the item name,
 * quantity, total amount and delete and edit icons. Each label binds to properties of the row's
 * item, and several take the whole item through converters to pick font size, weight and colour.
 * The two icons share one visibility flag from the item. Taps on them run commands on the page's
 * own view model, with the row item passed as the command parameter.
 */
using SolroNia.Converters;
using FFImageLoading.Forms;
using FormsControls.Base;
using Prism.Navigation;
using Syncfusion.ListView.XForms;
using SolroNia.ViewModels;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace SolroNia.Views
{
    public partial class SelfOrderView : ContentPage, IAnimationPage
    {
        /// <summary>
        /// Each call builds a new, independent visual tree, and its bindings resolve against
        /// whichever row item becomes the cell's binding context.
        /// </summary>
        private object LoadReceiptItemTemplate()
        {
            var grid = new Grid
            {
                ColumnSpacing = 0
            };
            grid.SetBinding(VisualElement.BackgroundColorProperty, "BackgroundColorItem");
            grid.RowDefinitions.Add(new RowDefinition { Height = 55 });
            // The first two columns are zero width, and nothing is placed in them, so the name
            // label in column 2 starts at the left edge. The rest are fixed: 55 for quantity, 85
            // for total, 60 for delete and 70 for edit, 270 units in all, and the name's star
            // column takes what remains.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 0 });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 0 });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 55 });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 85 });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 60 });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 70 });

            var itemNameLabel = new Label
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(10, 5, 2, 5)
            };
            // The "." path binds the entire row item, so each converter receives the item object
            // itself rather than one of its properties.
            itemNameLabel.SetBinding(Label.FontAttributesProperty, ".", converter: new SOrder_SubItemToFontAttributeConverter());
            itemNameLabel.SetBinding(Label.FontSizeProperty, ".", converter: new SOrder_SubItemToFontSizeConverter());
            itemNameLabel.SetBinding(Label.TextColorProperty, ".", converter: new SOrder_SubItemTextColorConverter());
            itemNameLabel.SetBinding(Label.TextProperty, "ItemNameModifyView");
            grid.Children.Add(itemNameLabel, 2, 0);

            var quantityLabel = new Label
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                MinimumHeightRequest = 40
            };
            quantityLabel.SetBinding(Label.FontSizeProperty, ".", converter: new SOrder_SubItemToFontSizeConverter());
            quantityLabel.SetBinding(Label.TextColorProperty, ".", converter: new SOrder_SubItemTextColorConverter());
            // The custom format groups thousands and keeps at most two decimals, dropping trailing
            // zeros: 1234.5 shows as "1,234.5", 2 as "2" and 1.456 as "1.46", with separators
            // taken from the current culture.
            quantityLabel.SetBinding(Label.TextProperty, "Quantity", stringFormat: "{0:#,##0.##}");
            grid.Children.Add(quantityLabel, 3, 0);

            var totalAmountLabel = new Label
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.End
            };
            totalAmountLabel.SetBinding(Label.FontSizeProperty, ".", converter: new SOrder_SubItemToFontSizeConverter());
            totalAmountLabel.SetBinding(Label.TextColorProperty, ".", converter: new SOrder_SubItemTextColorConverter());
            // "C" formats the value as currency in the current culture.
            totalAmountLabel.SetBinding(Label.TextProperty, "TotalAmount", stringFormat: "{0:C}");
            grid.Children.Add(totalAmountLabel, 4, 0);

            var deleteImage = new CachedImage
            {
                BackgroundColor = Color.Transparent,
                Source = "icons_delete_payment.png",
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 40,
                WidthRequest = 40,
                Margin = new Thickness(5),
                Aspect = Aspect.AspectFill
            };
            // The delete and edit icons both bind to this same flag, so they are shown or hidden
            // together.
            deleteImage.SetBinding(VisualElement.IsVisibleProperty, "IsVisiblePlus_Minus_SaleReceipt");
            var deleteTap = new TapGestureRecognizer();
            // The cell's binding context is the row item, so the command is looked up through this
            // page's BindingContext, while the parameter binding on the next line passes the row
            // item.
            deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DeleteSaleReceiptCommand", source: this));
            deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            deleteImage.GestureRecognizers.Add(deleteTap);
            grid.Children.Add(deleteImage, 5, 0);

            var editImage = new CachedImage
            {
                BackgroundColor = Color.Transparent,
                Source = "icons_edit.png",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(5),
                HeightRequest = 45,
                WidthRequest = 45,
                Aspect = Aspect.AspectFill
            };
            editImage.SetBinding(VisualElement.IsVisibleProperty, "IsVisiblePlus_Minus_SaleReceipt");
            var editTap = new TapGestureRecognizer();
            // This uses the same pattern as the delete tap: the command comes from the page's view
            // model and the tapped row item is the parameter.
            editTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.EditSubForceModifierCommand", source: this));
            editTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            editImage.GestureRecognizers.Add(editTap);
            grid.Children.Add(editImage, 6, 0);

            // The grid is returned wrapped in a ViewCell, typed as object.
            return new ViewCell
            {
                View = grid
            };
        }
    }
}
