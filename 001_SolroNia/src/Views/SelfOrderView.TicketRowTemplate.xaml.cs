/*
 * Builds, in code, a list row for one order: a two-column grid with labels bound to the row's
 * DateCreated and TotalAmount, and a thin gray line beneath them. Each call returns a new cell
 * with its own views.
 */
using SolroNia.Services;
using SolroNia.ViewModels;
using SolroNia.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SolroNia.Utility;

namespace SolroNia.Views
{
    public partial class SelfOrderView : ContentPage, FormsControls.Base.IAnimationPage
    {
        private static ViewCell CreateOrderCell()
        {
            // The second row is one unit high and holds only the separator, while the star row
            // takes the rest of the height.
            var grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = new GridLength(1) }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };

            var dateLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = Color.Blue
            };
            // Shows month/day/year with 12-hour time and an AM/PM marker.
            dateLabel.SetBinding(Label.TextProperty, new Binding("DateCreated", stringFormat: "{0:MM/dd/yyyy hh:mm tt}"));
            grid.Children.Add(dateLabel, 0, 0);

            var totalLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = Color.Blue
            };
            // The C format uses the current culture's currency symbol and decimal places.
            totalLabel.SetBinding(Label.TextProperty, new Binding("TotalAmount", stringFormat: "{0:C}"));
            grid.Children.Add(totalLabel, 1, 0);

            var separator = new StackLayout
            {
                BackgroundColor = Color.Gray
            };
            // Spans both columns so the separator crosses the full row width.
            Grid.SetColumnSpan(separator, 2);
            grid.Children.Add(separator, 0, 1);

            return new ViewCell { View = grid };
        }
    }
}
