/*
 * Builds in code the cell that shows one modifier level: a header with the level's description, an
 * optional minimum-quantity note and "Required" tag, a round badge with the running total, and a
 * horizontal list of that level's modifier items. Every visible value comes from bindings, so one
 * cell layout serves any level object set as the cell's binding context. The inner list is
 * registered by name in a name scope owned by the cell, so code working from inside a cell can
 * look it up.
 */
using SolroNia.ViewModels;
using FormsControls.Base;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace SolroNia.Views
{
    public partial class ForceModifier_SOrderView : ContentPage, IAnimationPage
    {
        /// <summary>
        /// Returns a new cell with its own element tree on each call, so no views are shared
        /// between rows.
        /// </summary>
        private ViewCell CreateModifierLevelCell()
        {
            var cell = new ViewCell();

            var grid = new Grid
            {
                Margin = new Thickness(10),
                Padding = new Thickness(5),
                BackgroundColor = Color.White,
                RowSpacing = 0
            };
            // The first row is fixed at 40 units for the header and badge, and the list takes all
            // remaining height.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var header = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };
            Grid.SetRow(header, 0);

            var descriptionLabel = new Label
            {
                Margin = new Thickness(0, 0, 50, 0),
                TextColor = Color.Black,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Start
            };
            Grid.SetRow(descriptionLabel, 0);
            Grid.SetColumn(descriptionLabel, 1);
            // The right margin of 50 on this label keeps room for the badge, which sits at the
            // top-right of the same row.
            descriptionLabel.SetBinding(Label.TextProperty, "LevelDescription");
            header.Children.Add(descriptionLabel);

            var minimumLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = Color.Green,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Start
            };
            Grid.SetRow(minimumLabel, 1);
            Grid.SetColumn(minimumLabel, 0);
            // N0 rounds to a whole number with group separators, so a value of 1234 shows as
            // "(1,234 Minimum)".
            minimumLabel.SetBinding(Label.TextProperty, "LevelMinQty", stringFormat: "({0:N0} Minimum)");
            minimumLabel.SetBinding(VisualElement.IsVisibleProperty, "VisibleLevelMinQty");
            header.Children.Add(minimumLabel);

            var requiredLabel = new Label
            {
                Margin = new Thickness(5, 0, 0, 0),
                Text = "Required",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = Color.Red,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Start
            };
            Grid.SetRow(requiredLabel, 2);
            Grid.SetColumn(requiredLabel, 0);
            // It shares the minimum label's visibility flag, so the "Required" tag appears exactly
            // when a minimum is shown.
            requiredLabel.SetBinding(VisualElement.IsVisibleProperty, "VisibleLevelMinQty");
            header.Children.Add(requiredLabel);

            grid.Children.Add(header);

            // A 50×50 button with corner radius 50 renders as a circle, and the negative top and
            // right margins push it partly past the grid's corner.
            var totalButton = new SfButton
            {
                WidthRequest = 50,
                HeightRequest = 50,
                CornerRadius = new Thickness(50),
                Margin = new Thickness(0, -15, -15, 0),
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.End,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(SfButton)),
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.White,
                BackgroundColor = Color.FromHex("#22B573")
            };
            Grid.SetRow(totalButton, 0);
            // Up to two decimals are kept and trailing zeros dropped, so 1234.5 shows as "1,234.5"
            // and 3 shows as "3".
            totalButton.SetBinding(SfButton.TextProperty, "TotalQuantity", stringFormat: "{0:#,##0.##}");
            totalButton.SetBinding(VisualElement.IsVisibleProperty, "VisibleTotalQuantity");
            grid.Children.Add(totalButton);

            // With horizontal orientation, ItemSize sets each item's width to 150, and items
            // scroll sideways within the second row.
            var listViewModifier = new SfListView
            {
                Margin = new Thickness(5, 0, 5, 0),
                BackgroundColor = Color.Transparent,
                Orientation = Orientation.Horizontal,
                ItemSize = 150,
                ItemSpacing = new Thickness(2),
                IsScrollingEnabled = true,
                ItemTemplate = CreateForceModifierItemTemplate()
            };
            Grid.SetRow(listViewModifier, 1);
            listViewModifier.SetBinding(SfListView.ItemsSourceProperty, ".ListItemModifier");
            // The list is newly created here, so the name is assigned unless the control supplies
            // its own default.
            if (listViewModifier.StyleId == null)
            {
                listViewModifier.StyleId = "ListViewModifier";
            }
            grid.Children.Add(listViewModifier);

            // Each cell gets its own scope, so the same name can be registered in every row
            // without clashing.
            var nameScope = new NameScope();
            NameScope.SetNameScope(cell, nameScope);
            ((INameScope)nameScope).RegisterName("ListViewModifier", listViewModifier);

            cell.View = grid;
            return cell;
        }
    }
}
