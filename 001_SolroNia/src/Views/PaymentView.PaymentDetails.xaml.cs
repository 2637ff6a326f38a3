/*
 * Builds the row template for a list of payment entries, creating fresh controls for each row.
 * Each row is a two-column grid. The left column is a transparent button holding a delete icon and
 * the payment method name. The right column shows the tendered amount as currency. Both labels and
 * the button's command are data-bound rather than set directly.
 */
using FFImageLoading.Forms;
using FormsControls.Base;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;

namespace SolroNia.Views
{
    public partial class PaymentView : ContentPage, IAnimationPage
    {
        private DataTemplate CreatePaymentDetailTemplate()
        {
            // The factory lambda runs for every row that is created, so no controls are shared
            // between rows, and all binding paths resolve against that row's item.
            return new DataTemplate(() =>
            {
                var grid = new Grid { ColumnSpacing = 0 };
                // One star row and two equal star columns split the row width in half: the button
                // goes on the left and the amount on the right.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                var removeButton = new SfButton
                {
                    Padding = new Thickness(0, 2, 0, 2),
                    BackgroundColor = Color.Transparent,
                    VerticalOptions = LayoutOptions.Fill,
                    HorizontalOptions = LayoutOptions.Fill
                };
                Grid.SetColumn(removeButton, 0);
                // The command path is looked up on the row's item, so tapping the icon-and-name
                // button invokes that item's BackCommand.
                removeButton.SetBinding(SfButton.CommandProperty, new Binding("BackCommand"));

                var buttonContent = new StackLayout { Orientation = StackOrientation.Horizontal };
                buttonContent.Children.Add(new CachedImage
                {
                    Source = "icons_delete_payment.png",
                    HeightRequest = 35,
                    WidthRequest = 35
                });

                var methodNameLabel = new Label
                {
                    FontSize = 20,
                    TextColor = Color.Blue,
                    VerticalTextAlignment = TextAlignment.Center
                };
                methodNameLabel.SetBinding(Label.TextProperty, new Binding("PaymentMethodName"));
                buttonContent.Children.Add(methodNameLabel);

                removeButton.Content = buttonContent;
                grid.Children.Add(removeButton);

                var amountLabel = new Label
                {
                    FontSize = 20,
                    TextColor = Color.Blue,
                    VerticalTextAlignment = TextAlignment.Center
                };
                Grid.SetColumn(amountLabel, 1);
                // The C format follows the current culture; under en-US an AmountTendered of 12.5
                // displays as $12.50.
                amountLabel.SetBinding(Label.TextProperty, new Binding("AmountTendered", stringFormat: "{0:C}"));
                grid.Children.Add(amountLabel);

                // List item templates must produce a Cell, so the grid is wrapped in a ViewCell.
                return new ViewCell { View = grid };
            });
        }
    }
}
