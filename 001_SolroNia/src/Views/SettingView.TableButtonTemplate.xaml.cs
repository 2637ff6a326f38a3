/*
 * Builds the per-table cell template, a bordered button showing the table's name, whose colours
 * and text bind to each item while taps go to SelectedTableCommand on SettingPage's binding
 * context.
 */
using SolroNia.ViewModels;
using FormsControls.Base;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolroNia.Views
{
    public partial class SettingView : ContentPage, IAnimationPage
    {
        #region Templates

        private DataTemplate CreateTableTemplate()
        {
            // The factory runs once for each created cell, so every item gets its own button and
            // label instances.
            return new DataTemplate(() =>
            {
                var tableButton = new SfButton
                {
                    CornerRadius = new Thickness(0),
                    Margin = new Thickness(5),
                    Padding = new Thickness(5),
                    BorderWidth = 0.5,
                    BorderColor = Color.Black
                };
                tableButton.SetBinding(SfButton.BackgroundColorProperty, "BackGroundColor");
                // The cell's binding context is the table item, so the explicit source is needed
                // to reach the command on SettingPage's context rather than on the item.
                tableButton.SetBinding(SfButton.CommandProperty, new Binding("BindingContext.SelectedTableCommand", source: SettingPage));
                // "." passes the whole bound item as the parameter, so the command knows which
                // table was tapped.
                tableButton.SetBinding(SfButton.CommandParameterProperty, ".");

                var tableNameLabel = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    MaxLines = 2
                };
                tableNameLabel.SetBinding(Label.TextProperty, "TableName");
                tableNameLabel.SetBinding(Label.TextColorProperty, "TextColor");

                tableButton.Content = tableNameLabel;

                // Wrapping the button in a ViewCell makes the template yield a Cell rather than a
                // bare view.
                return new ViewCell { View = tableButton };
            });
        }
        #endregion
    }
}
