/*
 * Builds the tile for one menu item in code: a white grid with the item's image or an in-image
 * name on top, a round quantity badge in the top corner, a thin separator, and a bottom row with
 * name and price. Every element binds to properties of the item the tile is bound to. Taps go
 * through the page's own binding context to PlusQuantityCommand, with the item as the command
 * parameter. The price cell stacks a text label and an image, and one application converter on
 * PriceInMenu, given different parameters, picks which one is visible.
 */
using FormsControls.Base;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;

namespace SolroNia.Views
{
    public partial class SalesView : ContentPage, IAnimationPage
    {
        /// <summary>
        /// Each call builds a new grid that is not yet attached to anything. Bindings created
        /// without a source resolve against whatever BindingContext the returned grid receives
        /// later.
        /// </summary>
        private object CreateMenuItemView()
        {
            // Row heights are a star row for the image area, a 0.5 unit row for the separator
            // line, and a fixed 50 unit row for name and price. The star column holds the name,
            // and the auto column shrinks to fit the price.
            var listViewItem = new Grid()
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                BackgroundColor = Color.White,
                Margin = new Thickness(10),
                RowDefinitions = {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = new GridLength(0.5) },
                    new RowDefinition { Height = new GridLength(50) },
                },
                ColumnDefinitions = {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto },
                },
            };

            var itemTap = new TapGestureRecognizer();
            // Setting SalePage as the source makes the path look up the command on the page's view
            // model rather than on the item.
            itemTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.PlusQuantityCommand", source: SalePage));
            // Binding to "." passes the tile's own item, so the command knows which menu item was
            // tapped.
            itemTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            listViewItem.GestureRecognizers.Add(itemTap);

            // The second column has zero width, so every child placed in column 0 overlaps in the
            // same cell.
            var imageGrid = new Grid()
            {
                ColumnSpacing = 0,
                ColumnDefinitions = {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(0) },
                },
            };
            // The image area spans both outer columns of row 0, so it runs the full width of the
            // tile.
            Grid.SetColumnSpan(imageGrid, 2);
            Grid.SetColumn(imageGrid, 0);
            Grid.SetRow(imageGrid, 0);

            var itemImage = new FFImageLoading.Forms.CachedImage
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                Aspect = Aspect.Fill,
                BackgroundColor = Color.WhiteSmoke,
                ErrorPlaceholder = "ic_no_image.png",
            };
            Grid.SetColumn(itemImage, 0);
            itemImage.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, new Binding("UrlImage"));
            itemImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("VisibleItemImage"));

            // The image gets its own recognizer with the same command and parameter, so a tap on
            // the image also reaches PlusQuantityCommand.
            var imageTap = new TapGestureRecognizer();
            imageTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.PlusQuantityCommand", source: SalePage));
            imageTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            itemImage.GestureRecognizers.Add(imageTap);
            imageGrid.Children.Add(itemImage);

            // The font is 19 on Android and 18 on other platforms, and the text wraps to at most 4
            // lines.
            var nameInImageLabel = new Label()
            {
                Margin = new Thickness(10, 5, 10, 5),
                FontSize = Device.RuntimePlatform == Device.Android ? 19 : 18,
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                MaxLines = 4,
            };
            Grid.SetColumn(nameInImageLabel, 0);
            nameInImageLabel.SetBinding(Label.TextProperty, new Binding("ItemName"));
            // This label shares the image's cell and its visibility comes from VisibleItemImage
            // passed through a converter.
            nameInImageLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("VisibleItemImage", converter: new Converters.CheckBoolNoVisibleConverter()));
            imageGrid.Children.Add(nameInImageLabel);

            // A 50 by 50 button with corner radius 50 draws as a circle. The negative top and
            // right margins push it 10 units past the image area's corner.
            var quantityButton = new SfButton()
            {
                WidthRequest = 50,
                HeightRequest = 50,
                CornerRadius = new Thickness(50),
                Margin = new Thickness(0, -10, -10, 0),
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.End,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(SfButton)),
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.White,
                BackgroundColor = Color.FromRgb(34, 181, 115)
            };
            Grid.SetRow(quantityButton, 0);
            Grid.SetColumn(quantityButton, 0);
            Grid.SetColumnSpan(quantityButton, 2);
            // The format drops trailing zeros and groups thousands. For example, 2 shows as "2"
            // and 1234.5 shows as "1,234.5" under a culture that groups with commas.
            quantityButton.SetBinding(SfButton.TextProperty, new Binding("Quantity", stringFormat: "{0:#,##0.##}"));
            quantityButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("VisibleQuantity"));
            imageGrid.Children.Add(quantityButton);

            listViewItem.Children.Add(imageGrid);

            // The 0.5 unit row sets the line's thickness, and the light grey background makes it
            // visible.
            var separator = new StackLayout()
            {
                WidthRequest = 1,
                BackgroundColor = Color.LightGray,
            };
            Grid.SetRow(separator, 1);
            Grid.SetColumn(separator, 0);
            Grid.SetColumnSpan(separator, 2);
            listViewItem.Children.Add(separator);

            var nameLabel = new Label()
            {
                TextColor = Color.Black,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                MaxLines = 2,
                Margin = new Thickness(5, 0, 0, 0),
            };
            Grid.SetRow(nameLabel, 2);
            Grid.SetColumn(nameLabel, 0);
            nameLabel.SetBinding(Label.TextProperty, new Binding("ItemName"));
            // Unlike the name label in the image area, this one uses VisibleItemImage directly
            // without a converter.
            nameLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("VisibleItemImage"));
            listViewItem.Children.Add(nameLabel);

            var priceLabel = new Label()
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
            // "{0:C}" formats the price as currency in the current culture.
            priceLabel.SetBinding(Label.TextProperty, new Binding("RegularPrice", stringFormat: "{0:C}"));
            // The converter is fetched from Application.Current.Resources while the tile is being
            // built, so the "sorder_PriceItem" key must be registered before this method runs.
            priceLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("PriceInMenu", converter: (IValueConverter)Application.Current.Resources["sorder_PriceItem"], converterParameter: "Label"));
            listViewItem.Children.Add(priceLabel);

            var priceImage = new Image()
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(5, 0, 5, 0),
            };
            Grid.SetRow(priceImage, 2);
            Grid.SetColumn(priceImage, 1);
            // The image shares the price label's cell, and PriceInMenu is used directly as its
            // source. The parameter "Image" in the next line, against "Label" above, lets the
            // converter decide which of the two to show.
            priceImage.SetBinding(Image.SourceProperty, new Binding("PriceInMenu"));
            priceImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("PriceInMenu", converter: (IValueConverter)Application.Current.Resources["sorder_PriceItem"], converterParameter: "Image"));
            listViewItem.Children.Add(priceImage);

            return listViewItem;
        }
    }
}
