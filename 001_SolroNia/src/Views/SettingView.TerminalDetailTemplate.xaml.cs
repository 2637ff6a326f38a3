/*
 * Builds the list cell used for each setting entry. It is a two-column grid with the item's Name
 * on the left and its Value pushed to the right, above a one-unit grey separator line. The cell's
 * labels bind to the Name and Value properties of whatever item becomes the cell's BindingContext.
 */
using Xamarin.Forms.Xaml;
using FormsControls.Base;
using Xamarin.Forms;

namespace SolroNia.Views
{
    public partial class SettingView : ContentPage, IAnimationPage
    {
        private sealed class SettingItemTemplate
        {
            internal object[] parentValues;
            internal SettingView root;

            /// <summary>
            /// Returns object rather than ViewCell so it fits the Func&lt;object&gt; factory that a
            /// DataTemplate takes. Each call builds a fresh, independent cell.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var grid = new Grid
                {
                    RowSpacing = 0
                };
                // The Star column takes all width left over after the Auto column has sized itself
                // to the value text. This way a long name shrinks before the value is cut.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                // A fixed row one unit high, reserved for the separator below the text row.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });

                var nameLabel = new Label
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Start,
                    TextColor = Color.FromHex("#434141"),
                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
                };
                // The binding path resolves against the cell's BindingContext. An item without a
                // Name property leaves the label blank instead of throwing.
                nameLabel.SetBinding(Label.TextProperty, "Name");
                Grid.SetRow(nameLabel, 0);
                Grid.SetColumn(nameLabel, 0);
                grid.Children.Add(nameLabel);

                var valueLabel = new Label
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.End,
                    TextColor = Color.FromHex("#434141"),
                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
                };
                valueLabel.SetBinding(Label.TextProperty, "Value");
                Grid.SetRow(valueLabel, 0);
                Grid.SetColumn(valueLabel, 1);
                grid.Children.Add(valueLabel);

                var separator = new StackLayout
                {
                    BackgroundColor = Color.FromHex("#E4E4E4"),
                    HeightRequest = 1
                };
                Grid.SetRow(separator, 1);
                // Spanning both columns makes the line run under the name and the value alike.
                Grid.SetColumnSpan(separator, 2);
                grid.Children.Add(separator);

                return new ViewCell
                {
                    View = grid
                };
            }
        }
    }
}
