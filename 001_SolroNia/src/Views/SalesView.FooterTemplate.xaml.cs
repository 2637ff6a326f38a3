/*
 * Builds a list footer that is an invisible spacer whose height follows HeightFooterListItems on
 * the list view's binding context.
 */
using FormsControls.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolroNia.Views
{
    public partial class SalesView : ContentPage,IAnimationPage
    {
        private DataTemplate CreateFooterTemplate()
        {
            // The lambda runs each time the template is instantiated, so every footer gets its own
            // layout and binding.
            return new DataTemplate(() =>
            {
                var footerLayout = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Fill
                };
                // The source is the list view, so the path goes through its BindingContext rather
                // than the cell's.
                footerLayout.SetBinding(VisualElement.HeightRequestProperty,
                    new Binding("BindingContext.HeightFooterListItems", source: ListViewItem));
                footerLayout.BackgroundColor = Color.Transparent;

                // Transparent text keeps the label as invisible filler.
                var footerLabel = new Label
                {
                    Text = "Footer",
                    TextColor = Color.Transparent,
                    VerticalOptions = LayoutOptions.Fill
                };
                footerLayout.Children.Add(footerLabel);

                return new ViewCell { View = footerLayout };
            });
        }
    }
}
