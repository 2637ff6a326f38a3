/*
 * Builds, in code, the item template for the force-modifier tiles on this page: a card with an
 * image area, a round quantity badge and a price row, plus a text-only layout used in place of the
 * image. Each tile's controls bind to the properties of its own item, while the tap command comes
 * from the page's BindingContext. The page's view model must therefore expose
 * OnClickItemModifierCommand, which receives the tapped item. The factory lambda creates a new set
 * of controls each time the template is instantiated, so tiles share no controls.
 */
using FFImageLoading.Forms;
using FormsControls.Base;
using Syncfusion.XForms.Border;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace SolroNia.Views
{
    public partial class ForceModifier_SOrderView : ContentPage, IAnimationPage
    {
        private DataTemplate CreateForceModifierItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var itemImage = new CachedImage
                {
                    VerticalOptions = LayoutOptions.Fill,
                    HorizontalOptions = LayoutOptions.Fill,
                    Aspect = Aspect.AspectFill,
                    BackgroundColor = Color.WhiteSmoke,
                    ErrorPlaceholder = "ic_no_image.png"
                };
                itemImage.SetBinding(CachedImage.SourceProperty, "UrlItemImage");
                // Image mode and text-only mode are switched by two separate bound flags,
                // VisibleItemImage here and on the overlay label, and UnVisibleItemImage on
                // nameLabel. Nothing in this template keeps the two flags opposite, so both
                // layouts or neither can show.
                itemImage.SetBinding(VisualElement.IsVisibleProperty, "VisibleItemImage");
                Grid.SetRow(itemImage, 0);

                var imageNameLabel = new Label
                {
                    Margin = new Thickness(10, 0, 10, 0),
                    TextColor = Color.Black,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.Fill,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                imageNameLabel.SetBinding(Label.TextProperty, "ItemName");
                imageNameLabel.SetBinding(VisualElement.IsVisibleProperty, "VisibleItemImage");
                Grid.SetRow(imageNameLabel, 1);

                // The 50x50 size with a -10 top and right margin pushes the badge past the
                // top-right corner of the image grid.
                var quantityButton = new SfButton
                {
                    WidthRequest = 50,
                    HeightRequest = 50,
                    Margin = new Thickness(0, -10, -10, 0),
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.End
                };
                quantityButton.SetValue(SfBorder.CornerRadiusProperty, new Thickness(50));
                // Amounts use group separators and at most two decimals, formatted by the current
                // culture. For example, in en-US 1234.5 shows as "1,234.5" and 3 shows as "3".
                quantityButton.SetBinding(SfButton.TextProperty, new Binding("TotalQuantityForceModifier", stringFormat: "{0:#,##0.##}"));
                quantityButton.SetValue(SfButton.FontSizeProperty, Device.GetNamedSize(NamedSize.Large, typeof(SfButton)));
                quantityButton.SetValue(SfButton.FontAttributesProperty, FontAttributes.Bold);
                quantityButton.SetValue(SfButton.TextColorProperty, Color.White);
                quantityButton.SetBinding(VisualElement.IsVisibleProperty, "VisibleQuantityForceModifier");
                quantityButton.SetValue(SfButton.BackgroundColorProperty, Color.FromHex("#22B573"));
                // The badge shares row 0 with the image. It is added to the grid after the image,
                // so it draws on top.
                Grid.SetRow(quantityButton, 0);

                var imageGrid = new Grid
                {
                    ColumnSpacing = 0,
                    RowSpacing = 0,
                    HeightRequest = 150
                };
                // The fixed rows add up to 80 + 50 = 130 with no spacing, which leaves 20 of the
                // requested 150 height unused below the name row.
                imageGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(80) });
                imageGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
                imageGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                imageGrid.Children.Add(itemImage);
                imageGrid.Children.Add(imageNameLabel);
                imageGrid.Children.Add(quantityButton);
                Grid.SetRow(imageGrid, 0);

                var nameLabel = new Label
                {
                    TextColor = Color.Black,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.Fill,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    MaxLines = 2,
                    Margin = new Thickness(5, 0, 5, 0),
                    HeightRequest = 150
                };
                nameLabel.SetBinding(Label.TextProperty, "ItemName");
                nameLabel.SetBinding(VisualElement.IsVisibleProperty, "UnVisibleItemImage");
                // This label sits in the same row as imageGrid, so it replaces the image area when
                // UnVisibleItemImage is true.
                Grid.SetRow(nameLabel, 0);

                var priceLabel = new Label
                {
                    TextColor = Color.Black,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };
                // The "C" format uses the current culture's currency. For example, 12.5 shows as
                // "$12.50" under en-US.
                priceLabel.SetBinding(Label.TextProperty, new Binding("RegularPrice", stringFormat: "{0:C}"));
                Grid.SetRow(priceLabel, 1);

                var contentGrid = new Grid
                {
                    BackgroundColor = Color.White,
                    RowSpacing = 0,
                    ColumnSpacing = 0
                };
                // The star row takes whatever height is left above the fixed 30-unit price row.
                contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
                contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                contentGrid.Children.Add(imageGrid);
                contentGrid.Children.Add(nameLabel);
                contentGrid.Children.Add(priceLabel);

                // The gray background shows through the 1-unit padding around the white content
                // grid, which draws a thin border.
                var borderLayout = new StackLayout
                {
                    BackgroundColor = Color.Gray,
                    Padding = new Thickness(1)
                };
                borderLayout.Children.Add(contentGrid);

                var tapGesture = new TapGestureRecognizer();
                // The tile's own BindingContext is the item, so the binding uses the page as its
                // source and walks through the page's BindingContext to reach the command.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OnClickItemModifierCommand", source: this));
                // The "." path passes the whole item as the command parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                var itemLayout = new StackLayout
                {
                    Padding = new Thickness(5, 10, 10, 5),
                    BackgroundColor = Color.Transparent,
                    Spacing = 0
                };
                // The gesture is attached to the outer layout, so taps on its padding also trigger
                // the command.
                itemLayout.GestureRecognizers.Add(tapGesture);
                itemLayout.Children.Add(borderLayout);

                return itemLayout;
            });
        }
    }
}
