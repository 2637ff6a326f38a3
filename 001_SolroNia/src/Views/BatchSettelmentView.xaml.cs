/*
 * Builds the page's transaction grid in code. Once InitializeComponent has loaded the markup, the
 * constructor inserts nine template columns at the front of dataGridTransactions. Some columns
 * take their cell templates from the readonly fields, which all wrap CreateCellLabel. Others take
 * them from factory methods. Any exception is logged rather than thrown.
 */
#pragma warning disable RECS0017 // Possible compare of value type with 'null'
using System;
using SolroNia.Converters;
using SolroNia.Utility.Logs;
using FormsControls.Base;
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms;

namespace SolroNia.Views
{
    public partial class BatchSettelmentView : ContentPage, IAnimationPage
    {
        public BatchSettelmentView()
        {
            // A failure is logged and swallowed, so the page still opens, holding only the columns
            // inserted before the error.
            try
            {
                // This must run first because it assigns dataGridTransactions from the markup, and
                // the loop below uses that grid.
                InitializeComponent();
                // The grid shows its columns through the cell templates of these pieces; the
                // Total column, last, is in the XAML.
                var columns = new GridColumn[]
                {
                    new GridTemplateColumn { HeaderText = "Date", MappingName = "Date", CellTemplate = dateCellTemplate },
                    new GridTemplateColumn { HeaderText = "Number", MappingName = "Number", CellTemplate = CreateNumberCellTemplate() },
                    new GridTemplateColumn { HeaderText = "Ticket", MappingName = "TicketNumber", CellTemplate = ticketNumberCellTemplate },
                    new GridTemplateColumn { HeaderText = "Table", MappingName = "TableName", CellTemplate = tableNameCellTemplate },
                    new GridTemplateColumn { HeaderText = "Card", MappingName = "CardNumber", CellTemplate = cardNumberCellTemplate },
                    new GridTemplateColumn { HeaderText = "Name", MappingName = "CustomerName", CellTemplate = CreateCustomerNameCellTemplate() },
                    new GridTemplateColumn { HeaderText = "Type", MappingName = "TranType", CellTemplate = CreateTranTypeLabelTemplate() },
                    new GridTemplateColumn { HeaderText = "Amount", MappingName = "Amount", CellTemplate = CreateAmountCellTemplate() },
                    new GridTemplateColumn { HeaderText = "Gratuity", MappingName = "Gratuity", CellTemplate = CreateGratuityButtonTemplate() },
                };
                // Insert at index i, rather than Add, keeps these columns in array order ahead of
                // any columns already present. For example, a column already at index 0 ends at
                // index 9.
                for (int i = 0; i < columns.Length; i++)
                {
                    dataGridTransactions.Columns.Insert(i, columns[i]);
                }
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("Ctor on BatchSettelmentView", ex);
            }
        }

        /// <summary>
        /// Field initializers run before the constructor body, so this template is set when the
        /// columns array reads it. The format shows month/day/four-digit year and a 12-hour time
        /// with AM/PM.
        /// </summary>
        private readonly DataTemplate dateCellTemplate = new DataTemplate(() => CreateCellLabel("Date", "{0:M/d/yyyy h:mm tt}"));

        private readonly DataTemplate ticketNumberCellTemplate = new DataTemplate(() => CreateCellLabel("TicketNumber"));

        private readonly DataTemplate tableNameCellTemplate = new DataTemplate(() => CreateCellLabel("TableName"));

        private readonly DataTemplate cardNumberCellTemplate = new DataTemplate(() => CreateCellLabel("CardNumber"));

        /// <summary>
        /// A null stringFormat shows the bound value unformatted.
        /// </summary>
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
            label.SetBinding(Label.TextProperty, new Binding(path, stringFormat: stringFormat));
            // Binding to "." hands the whole row to the converter, so the text color can depend on
            // any field of the row.
            label.SetBinding(Label.TextColorProperty, new Binding(".", converter: new CellStyle_FontColor_BatchSettelment_Converter()));
            return label;
        }
    }
}
