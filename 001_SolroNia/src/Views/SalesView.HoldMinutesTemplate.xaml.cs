/*
 * Builds the row template for a list of hold-minute options: each row is a ViewCell wrapping a
 * bordered button whose content is a bold, centred label. The label text and button background
 * bind to the row's item, while tapping runs TapHoldMinutesCommand from the listHoldMinutes
 * element's BindingContext with the item as parameter. Colours come from page resources, falling
 * back to application resources.
 */
using SolroNia.Utility;
using SolroNia.ViewModels;
using FormsControls.Base;
using Syncfusion.XForms.Border;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;

namespace SolroNia.Views
{
    public partial class SalesView : ContentPage, IAnimationPage
    {
        private DataTemplate CreateHoldMinutesTemplate()
        {
            // The lambda runs once per realised cell, so every row gets its own label and button.
            return new DataTemplate(() =>
            {
                var minutesLabel = new Label
                {
                    TextColor = GetResourceColor("UnSelect_HoldMinutesFontColor"),
                    FontAttributes = FontAttributes.Bold,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };
                minutesLabel.SetBinding(Label.TextProperty, "NameMinutes");

                var minutesButton = new SfButton
                {
                    Margin = new Thickness(20),
                    BorderWidth = 1,
                    BorderColor = GetResourceColor("Border_HoldMinutesColor")
                };
                minutesButton.SetValue(SfBorder.CornerRadiusProperty, new Thickness(0));
                minutesButton.SetValue(SfButton.PaddingProperty, new Thickness(15, 5, 15, 5));
                minutesButton.SetBinding(SfButton.BackgroundColorProperty, "BackgroundColor");
                // Binding against listHoldMinutes reaches the list's BindingContext; the row item,
                // the default source, is not where the command is looked up.
                minutesButton.SetBinding(SfButton.CommandProperty,
                    new Binding("BindingContext.TapHoldMinutesCommand", source: listHoldMinutes));
                // "." passes the whole row item, letting the command tell which option was tapped.
                minutesButton.SetBinding(SfButton.CommandParameterProperty, ".");
                minutesButton.Content = minutesLabel;

                return new ViewCell { View = minutesButton };
            });
        }

        /// <summary>
        /// A key absent from both dictionaries makes the application indexer throw; a non-Color
        /// value fails the cast.
        /// </summary>
        private Color GetResourceColor(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (Color)value;
            return (Color)Application.Current.Resources[key];
        }
    }
}
