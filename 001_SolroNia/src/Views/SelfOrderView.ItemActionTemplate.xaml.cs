/*
 * Builds a data template in code for a list item's action area: a vertical stack whose visibility
 * follows the item's IsItemGroup, holding a red Hold label and a blue Send label. Each label shows
 * or hides by passing the item's Status through its own converter. Tapping a label runs a command
 * from the page's binding context, with the tapped item as the parameter.
 */
using SolroNia.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolroNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelfOrderView : ContentPage, FormsControls.Base.IAnimationPage
    {
        private DataTemplate CreateItemActionTemplate()
        {
            // The factory runs once for each realized item, so every item gets its own container,
            // labels, converters and gesture recognizers.
            return new DataTemplate(() =>
            {
                var container = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                container.SetBinding(VisualElement.IsVisibleProperty, "IsItemGroup");

                container.Children.Add(CreateItemActionLabel(
                    "lable_Hold", "Hold", new HoldItemVisibleConverter(),
                    Color.Red, "BindingContext.HoldItemCommand"));
                container.Children.Add(CreateItemActionLabel(
                    "lable_Send", "Send", new SendItemVisibleConverter(),
                    Color.FromRgb(18, 120, 166), "BindingContext.SendItemCommand"));

                return container;
            });
        }

        private Label CreateItemActionLabel(string name, string text, IValueConverter visibleConverter, Color background, string commandPath)
        {
            var label = new Label
            {
                StyleId = name,
                Text = text,
                FontSize = 20,
                TextColor = Color.White,
                BackgroundColor = background,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // Status is read from the item because the label inherits the item as its binding
            // context.
            label.SetBinding(VisualElement.IsVisibleProperty, new Binding("Status", converter: visibleConverter));

            var tap = new TapGestureRecognizer();
            // The source is the page, so the path goes through BindingContext to reach the page's
            // commands rather than the item's.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(commandPath, source: this));
            // "." binds the whole item, which becomes the command parameter.
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            label.GestureRecognizers.Add(tap);

            return label;
        }
    }
}
