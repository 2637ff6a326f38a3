/*
 * Builds the cell templates for three grid columns on the batch settlement page: customer name,
 * number, and amount shown as currency. Each template calls one shared label factory, so every
 * cell gets the same size and centering, and a text color that a converter derives from the row
 * item.
 */
using System.Timers;
using SolroNia.Converters;
using SolroNia.Utility;
using SolroNia.ViewModels;
using FFImageLoading.Forms;
using Plugin.Settings;
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolroNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BatchSettelmentView : ContentPage, FormsControls.Base.IAnimationPage
    {
        private static DataTemplate CreateCustomerNameCellTemplate()
        {
            // The lambda runs once per cell, so each cell gets its own new label instead of
            // sharing one instance.
            return new DataTemplate(() => CreateCellLabel(new Binding("CustomerName"), false));
        }

        private static DataTemplate CreateNumberCellTemplate()
        {
            return new DataTemplate(() => CreateCellLabel(new Binding("Number"), false));
        }

        private static DataTemplate CreateAmountCellTemplate()
        {
            // "{0:C}" formats Amount as currency in the current culture.
            return new DataTemplate(() => CreateCellLabel(new Binding("Amount", stringFormat: "{0:C}"), true));
        }

        private static Label CreateCellLabel(BindingBase textBinding, bool bold)
        {
            // Font size is 16 on iOS and 18 on every other platform.
            var label = new Label
            {
                FontSize = Device.RuntimePlatform == Device.iOS ? 16 : 18,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            if (bold)
            {
                label.FontAttributes = FontAttributes.Bold;
            }
            label.SetBinding(Label.TextProperty, textBinding);
            // The "." path hands the whole row object to the converter, so the text color can
            // depend on any of the row's fields.
            label.SetBinding(Label.TextColorProperty, new Binding(".", converter: new CellStyle_FontColor_BatchSettelment_Converter()));
            return label;
        }
    }
}
