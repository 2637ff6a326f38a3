/*
 * Builds the data template for the feature tiles: each item becomes a grid holding a cached image
 * whose visibility, icon and fallback icon bind to the item's properties. Tapping a tile runs the
 * page-level sale navigation command with the item's ID. Styles come from the page's resources
 * first, then the application's.
 */
using SolroNia.Utility;
using FFImageLoading.Forms;
using FormsControls.Base;
using Prism.Navigation;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;

namespace SolroNia.Views
{
    public partial class MainView : ContentPage, IAnimationPage
    {
        private DataTemplate CreateMenuItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid();

                var image = new CachedImage
                {
                    Style = FindStyle("FFBaseButton"),
                    BackgroundColor = Color.Transparent,
                    WidthRequest = 140d,
                    HeightRequest = 130d,
                    Aspect = Aspect.AspectFit
                };
                image.SetBinding(VisualElement.IsVisibleProperty, "Visible");
                image.SetBinding(CachedImage.SourceProperty, "ImageIcon");
                image.SetBinding(CachedImage.ErrorPlaceholderProperty, "ErrorImageIcon");

                var tap = new TapGestureRecognizer();
                // The command comes from MainPage's binding context, not from the tile's own
                // context, which is the item.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.NavigateSaleCommand", source: MainPage));
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "ID");
                image.GestureRecognizers.Add(tap);

                grid.Children.Add(image);
                return grid;
            });
        }

        private Style FindStyle(string key)
        {
            object value;
            // Page resources win over application ones. A key found here whose value is not a
            // Style returns null without checking the application dictionary.
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value as Style;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as Style;
            // With no match, the image gets a null Style and keeps its default look.
            return null;
        }
    }
}
