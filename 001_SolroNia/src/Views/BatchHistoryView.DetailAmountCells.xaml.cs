/*
 * Builds the label cells for the batch history amount columns: each template property returns a
 * new DataTemplate whose factory calls CreateCellLabel with a property path, an optional format
 * and an iOS font size. Each label binds its text to that property and its color to the whole row
 * item.
 */
using FormsControls.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolroNia.Views
{
    public partial class BatchHistoryView : ContentPage, IAnimationPage
    {
        /// <summary>
        /// Expression-bodied, so every read creates a new template.
        /// </summary>
        private static DataTemplate NumberCellTemplate =>
            new DataTemplate(() => CreateCellLabel("Number", null, 16));

        /// <summary>
        /// "{0:C}" shows Total as currency in the current culture.
        /// </summary>
        private static DataTemplate TotalCellTemplate =>
            new DataTemplate(() => CreateCellLabel("Total", "{0:C}", 16));

        private static DataTemplate DescriptionCellTemplate =>
            new DataTemplate(() => CreateCellLabel("Description", null, 14));

        private static Label CreateCellLabel(string path, string stringFormat, double iosFontSize)
        {
            var label = new Label
            {
                FontSize = Device.RuntimePlatform == Device.iOS ? iosFontSize : 18,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };

            label.SetBinding(Label.TextProperty, new Binding(path, stringFormat: stringFormat));
            // Path "." passes the whole row object to the converter, not a single property.
            label.SetBinding(Label.TextColorProperty, new Binding(".", converter: new Converters.CellStyle_FontColor_BatchHistory_Converter()));

            return label;
        }
    }
}
