/*
 * Supplies the self-order page's entry animation, a group-collapse handler for the item grid, and
 * a tile template for menu items built in code. StartPageAnimation hides the item list, sets the
 * page grid transparent and starts a 600 ms fade-in, then shows the list after 200 ms.
 * OnCustomCollapsing walks the grid's item source and collapses every expanded group row except
 * the one at the event's group index. LoadItemTemplate builds one tile whose surface, image and
 * quantity badge each send a tap to the page view model's PlusQuantityCommand, passing the tile's
 * item.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SolroNia.ViewModels;
using FFImageLoading.Forms;
using FormsControls.Base;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolroNia.Views
{
    public partial class SelfOrderView : ContentPage, IAnimationPage
    {
        public async Task StartPageAnimation()
        {
            // The list stays hidden for the first 200 ms of the fade, so it only appears once the
            // page grid is partly visible.
            ItemCollectionListView.IsVisible = false;
            // A duration of 0 sets opacity to 0 at once, so the fade on the next line always
            // starts from fully transparent.
            SelfOrderGrid.FadeTo(0, 0);
            // This fade is not awaited. The method returns after about 200 ms while the fade runs
            // for about 400 ms more.
            SelfOrderGrid.FadeTo(1, 600);
            await Task.Delay(200);
            // The offset is reset to 0 so the list appears at its laid-out position.
            ItemCollectionListView.TranslationY = 0;
            ItemCollectionListView.IsVisible = true;
        }
        private void SelectedItem(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
        }

        private void OnCustomCollapsing(object sender, Syncfusion.ListView.XForms.RowCustomCollapsingEventArgs e)
        {

            // If the item source does not implement IList<object>, viewModel is null and the
            // handler returns without collapsing any group.
            IList<object> viewModel = (sender as Syncfusion.SfDataGrid.XForms.SfDataGrid).ItemsSource as IList<object>;

            if (viewModel == null)
                return;
            for (int i = 0; i < viewModel.Count; i++)
            {
                if (viewModel[i] is SfGroupExpanderRow)
                {
                    // This compares object references. The row at e.GroupIndex is skipped so its
                    // group keeps its state. For example, with expander rows at 0, 3 and 7 and
                    // GroupIndex 3, only rows 0 and 7 are checked.
                    if (viewModel[i] == viewModel[e.GroupIndex])
                        continue;

                    // Source index i is turned into a record index and then into a row index,
                    // because IsGroupExpanded and CollapseGroupAt both take row indexes.
                    var rowIndex =
                            ItemCollectionSfDataGrid.ResolveToRowIndex(
                            ItemCollectionSfDataGrid.ResolveToRecordIndex(i));
                    if (ItemCollectionSfDataGrid.IsGroupExpanded(rowIndex))
                        ItemCollectionSfDataGrid.CollapseGroupAt(rowIndex);
                }
            }

        }

        private object LoadItemTemplate()
        {
            var itemGrid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                BackgroundColor = Color.White,
                Margin = new Thickness(10)
            };

            var itemTap = new TapGestureRecognizer();
            // The binding source is the SelfOrderPage element, so the path reaches the command on
            // the page's view model. The "." parameter passes the tile's own binding context, the
            // menu item.
            itemTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.PlusQuantityCommand", source: SelfOrderPage));
            itemTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            itemGrid.GestureRecognizers.Add(itemTap);

            // The rows are an image area that takes the remaining height, a 0.5-unit separator and
            // a 50-unit bar for name and price. In that bar the name fills the width and the price
            // column sizes to its text.
            itemGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            itemGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.5) });
            itemGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
            itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var imageGrid = new Grid { ColumnSpacing = 0 };
            Grid.SetColumnSpan(imageGrid, 2);
            Grid.SetColumn(imageGrid, 0);
            Grid.SetRow(imageGrid, 0);
            imageGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            // The second column has zero width, so the image, the fallback label and the badge all
            // sit in the first column.
            imageGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0) });

            var itemImage = new CachedImage
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                Aspect = Aspect.Fill,
                BackgroundColor = Color.WhiteSmoke,
                ErrorPlaceholder = "ic_no_image.png"
            };
            Grid.SetColumn(itemImage, 0);
            itemImage.SetBinding(CachedImage.SourceProperty, new Binding("UrlItemImage"));
            // Visibility of the image and of the fallback name label depends on two separate bound
            // flags.
            itemImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("VisibleItemImage"));
            // The image has its own tap recognizer with the same bindings, so a tap on the image
            // also adds to the quantity.
            var imageTap = new TapGestureRecognizer();
            imageTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.PlusQuantityCommand", source: SelfOrderPage));
            imageTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            itemImage.GestureRecognizers.Add(imageTap);
            imageGrid.Children.Add(itemImage);

            var nameInsteadOfImageLabel = new Label
            {
                Margin = new Thickness(10, 5, 10, 5),
                TextColor = Color.Black,
                FontSize = Device.RuntimePlatform == Device.Android ? 19 : 18,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                MaxLines = 4
            };
            Grid.SetColumn(nameInsteadOfImageLabel, 0);
            nameInsteadOfImageLabel.SetBinding(Label.TextProperty, new Binding("ItemName"));
            nameInsteadOfImageLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("UnVisibleItemImage"));
            imageGrid.Children.Add(nameInsteadOfImageLabel);

            // A 50×50 button with a corner radius of 50 is drawn round. The negative top and right
            // margins push it 10 units past the tile's top-right corner.
            var quantityButton = new SfButton
            {
                WidthRequest = 50,
                HeightRequest = 50,
                CornerRadius = new Thickness(50),
                Margin = new Thickness(0, -10, -10, 0),
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.End,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(SfButton)),
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.White,
                BackgroundColor = Color.FromRgb(0x22, 0xB5, 0x73)
            };
            Grid.SetRow(quantityButton, 0);
            Grid.SetColumn(quantityButton, 0);
            Grid.SetColumnSpan(quantityButton, 2);
            // Example: a quantity of 1234.5 shows as "1,234.5" and 2 shows as "2", using the
            // current culture's separators.
            quantityButton.SetBinding(SfButton.TextProperty, new Binding("Quantity", stringFormat: "{0:#,##0.##}"));
            quantityButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("VisibleQuantity"));
            quantityButton.SetBinding(SfButton.CommandProperty, new Binding("BindingContext.PlusQuantityCommand", source: SelfOrderPage));
            quantityButton.SetBinding(SfButton.CommandParameterProperty, new Binding("."));
            imageGrid.Children.Add(quantityButton);

            itemGrid.Children.Add(imageGrid);

            // The separator takes its height from the 0.5-unit row and spans both columns.
            var separator = new StackLayout
            {
                WidthRequest = 1,
                BackgroundColor = Color.LightGray
            };
            Grid.SetRow(separator, 1);
            Grid.SetColumn(separator, 0);
            Grid.SetColumnSpan(separator, 2);
            itemGrid.Children.Add(separator);

            var nameLabel = new Label
            {
                TextColor = Color.Black,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                MaxLines = 2,
                Margin = new Thickness(5, 0, 0, 0)
            };
            Grid.SetRow(nameLabel, 2);
            Grid.SetColumn(nameLabel, 0);
            nameLabel.SetBinding(Label.TextProperty, new Binding("ItemName"));
            // The bottom name shows only when the image is shown, because the large label already
            // shows the name when there is no image.
            nameLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("VisibleItemImage"));
            itemGrid.Children.Add(nameLabel);

            var priceLabel = new Label
            {
                TextColor = Color.Black,
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.End,
                Margin = new Thickness(5, 0, 5, 0)
            };
            Grid.SetRow(priceLabel, 2);
            Grid.SetColumn(priceLabel, 1);
            // "{0:C}" uses the current culture's currency format. For example, 12.5 becomes
            // "$12.50" under en-US.
            priceLabel.SetBinding(Label.TextProperty, new Binding("RegularPrice", stringFormat: "{0:C}"));
            itemGrid.Children.Add(priceLabel);

            return itemGrid;
        }
    }
}
