/*
 * Builds the cell templates for the batch history grid's text columns. Each property passes one
 * row field name to a shared factory. The factory returns a template whose label shows that field.
 */
using FormsControls.Base;
using System;
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms;
using SolroNia.Converters;
namespace SolroNia.Views
{
    public partial class BatchHistoryView : ContentPage, IAnimationPage
    {
        /// <summary>
        /// Expression-bodied, so each read builds a new DataTemplate rather than reusing one.
        /// </summary>
        private static DataTemplate TicketNumberCellTemplate => CreateBatchCellTemplate("TicketNumber");

        private static DataTemplate CardNumberCellTemplate => CreateBatchCellTemplate("CardNumber");

        private static DataTemplate CustomerNameCellTemplate => CreateBatchCellTemplate("CustomerName");

        private static DataTemplate AuthCodeCellTemplate => CreateBatchCellTemplate("AuthCode");

        private static DataTemplate CreateBatchCellTemplate(string path)
        {
            return new DataTemplate(() =>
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
                // The path resolves against the row item, so "CardNumber" shows that row's
                // CardNumber value.
                label.SetBinding(Label.TextProperty, path);
                // Binding to "." passes the whole row item to the converter, so the text color can
                // depend on any field of the row.
                label.SetBinding(Label.TextColorProperty, new Binding(".", converter: new CellStyle_FontColor_BatchHistory_Converter()));
                return label;
            });
        }
    }
}
