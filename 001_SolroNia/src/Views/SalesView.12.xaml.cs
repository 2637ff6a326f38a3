using System.Runtime.CompilerServices;
using SolroNia.Interface;
using FormsControls.Base;
using Rg.Plugins.Popup.Extensions;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolroNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SalesView : ContentPage, IAnimationPage
    {
        private DataTemplate CreateHoldMinutesTemplate()
        {
            // The factory runs once per realised list item, so each row gets its own button and
            // label rather than sharing one instance.
            return new DataTemplate(() =>
            {
                var holdButton = new SfButton
                {
                    CornerRadius = new Thickness(0),
                    Margin = new Thickness(20),
                    Padding = new Thickness(15, 5, 15, 5),
                    BorderWidth = 1,
                    BorderColor = (Color)FindStaticResource("Border_HoldMinutesColor")
                };
                // Background follows each item's BackgroundColor property, so state changes
                // recolour the row without rebuilding it.
                holdButton.SetBinding(SfButton.BackgroundColorProperty, "BackgroundColor");

                var minutesLabel = new Label
                {
                    TextColor = (Color)FindStaticResource("UnSelect_HoldMinutesFontColor"),
                    FontAttributes = FontAttributes.Bold,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };
                minutesLabel.SetBinding(Label.TextProperty, "NameMinutes");

                holdButton.Content = minutesLabel;
                return holdButton;
            });
        }

        /// <summary>
        /// Looks only at the page's own dictionary, then the application's, so a key defined in a
        /// merged or parent scope elsewhere is not found here.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            // Falls back to the application-wide dictionary when the page's own Resources lack the
            // key; a key missing from both makes this indexer throw rather than return null.
            return Application.Current.Resources[key];
        }
    }
}
