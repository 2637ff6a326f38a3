/*
 * Builds the row template for the modifier list. Each item becomes a cell: a black-bordered box
 * that shows the item's name and, when enabled, its price. Tapping the box sends the item to a
 * command on the list's view model. Each cell binds ItemName, TextColor, BackGroundColor,
 * VisibleTotalAmount and RegularPrice on its item, and the command comes from ListViewModifier's
 * BindingContext, so ListViewModifier must be assigned before cells are created.
 */
using SolroNia.ViewModels;
using FormsControls.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolroNia.Views
{
    public partial class ForceModifierView : ContentPage, IAnimationPage
    {
        #region Item Template

        private DataTemplate CreateModifierItemTemplate()
        {
            // The factory lambda runs once for each created cell, so every cell gets its own
            // layouts, labels and gesture recognizer rather than sharing them.
            return new DataTemplate(() =>
            {
                var cell = new ViewCell();

                // The one-unit padding over a black background shows as a thin black border around
                // the inner layout, whose colour comes from the item.
                var outerLayout = new StackLayout
                {
                    Margin = new Thickness(5),
                    Padding = new Thickness(1),
                    BackgroundColor = Color.Black
                };

                var tapGesture = new TapGestureRecognizer();
                // The command is read through the list's BindingContext because each cell's own
                // BindingContext is the item, not the page's view model.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.OnClickItemModifierCommand", source: ListViewModifier));
                // Binding "." passes the tapped item itself as the command parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                outerLayout.GestureRecognizers.Add(tapGesture);

                var innerLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                innerLayout.SetBinding(VisualElement.BackgroundColorProperty, new Binding("BackGroundColor"));

                var grid = new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(2, GridUnitType.Star) },
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                    }
                };
                innerLayout.Children.Add(grid);

                var nameLabel = new Label
                {
                    Margin = new Thickness(0),
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    BackgroundColor = Color.Transparent,
                    MaxLines = 2,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    HeightRequest = 50
                };
                Grid.SetRow(nameLabel, 0);
                nameLabel.SetBinding(Label.TextProperty, new Binding("ItemName"));
                nameLabel.SetBinding(Label.TextColorProperty, new Binding("TextColor"));
                innerLayout.Children.Add(nameLabel);

                var priceLabel = new Label
                {
                    Margin = new Thickness(0),
                    FontFamily = "Medium",
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.End,
                    BackgroundColor = Color.Transparent
                };
                Grid.SetRow(priceLabel, 1);
                // When VisibleTotalAmount is false the price label is hidden and takes no space in
                // the stack.
                priceLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("VisibleTotalAmount"));
                // The C format follows the current culture, so a RegularPrice of 2.5 shows as
                // "$2.50" under en-US.
                priceLabel.SetBinding(Label.TextProperty, new Binding("RegularPrice", stringFormat: "{0:C}"));
                priceLabel.SetBinding(Label.TextColorProperty, new Binding("TextColor"));
                innerLayout.Children.Add(priceLabel);

                outerLayout.Children.Add(innerLayout);
                cell.View = outerLayout;
                return cell;
            });
        }
        #endregion
    }
}
