#pragma warning disable RECS0017 // Possible compare of value type with 'null'
using SolroNia.Converters;
using FormsControls.Base;
using Xamarin.Forms;

namespace SolroNia.Views
{
    public partial class BatchSettelmentView : ContentPage, IAnimationPage
    {
        /// <summary>
        /// Each DataTemplate runs its factory once per realized cell, so every grid cell gets its
        /// own Label and converter rather than sharing one instance.
        /// </summary>
        private readonly DataTemplate dateCellTemplate = new DataTemplate(() => CreateCellLabel("Date", "{0:M/d/yyyy h:mm tt}"));

        private readonly DataTemplate ticketNumberCellTemplate = new DataTemplate(() => CreateCellLabel("TicketNumber"));

        private readonly DataTemplate tableNameCellTemplate = new DataTemplate(() => CreateCellLabel("TableName"));

        private readonly DataTemplate cardNumberCellTemplate = new DataTemplate(() => CreateCellLabel("CardNumber"));

        private static Label CreateCellLabel(string path, string stringFormat = null)
        {
            var label = new Label
            {
                FontSize = Device.RuntimePlatform == Device.iOS ? 16 : 18,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            // A null stringFormat leaves the value unformatted; only the date column passes one.
            label.SetBinding(Label.TextProperty, new Binding(path, stringFormat: stringFormat));
            // Binding to "." hands the converter the whole row item, so the text colour can follow
            // the payment's state instead of the single shown field.
            label.SetBinding(Label.TextColorProperty, new Binding(".", converter: new CellStyle_FontColor_BatchSettelment_Converter()));
            return label;
        }
    }
}
