/*
 * Builds the cell template for an area list: a grid showing the item's AreaName above a short gray
 * divider, and tapping it runs the page's area-tap command with the tapped item.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Prism.Navigation;
using FormsControls.Base;

namespace SolroNia.Views
{
    public partial class FullServiceView : ContentPage, IAnimationPage
    {
        DataTemplate LoadDataTemplate()
        {
            // The factory runs for each cell created, so every cell gets its own grid, label and
            // tap recognizer.
            DataTemplate dataTemplate = new DataTemplate(() =>
            {
                var grid = new Grid();
                var gestureTap = new TapGestureRecognizer();
                // The source is the page because the cell's binding context is the list item; the
                // path then finds the command on the page's own binding context.
                gestureTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.AreaTapItemCommand", source: ((ContentPage)this.FullServicePage)));
                // Binding to "." passes the whole item as the command parameter.
                gestureTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                grid.GestureRecognizers.Add(gestureTap);
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                // One unit high; the 40-wide centered StackLayout placed in this row below draws
                // the divider.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                var lblAreaName = new Label
                {
                    VerticalOptions = LayoutOptions.Fill,
                    HorizontalOptions = LayoutOptions.Fill,
                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                    TextColor = Color.Blue,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                };
                lblAreaName.SetBinding(Label.TextProperty, "AreaName");
                grid.Children.Add(lblAreaName);
                grid.Children.Add(new StackLayout
                {
                    BackgroundColor = Color.Gray,
                    HorizontalOptions = LayoutOptions.Center,
                    WidthRequest = 40d,
                },0,1);
                return new ViewCell { View = grid };
            });
            return dataTemplate;
        }
    }
}
