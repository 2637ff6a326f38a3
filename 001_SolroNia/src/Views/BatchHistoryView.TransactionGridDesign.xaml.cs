/*
 * Sets up the batch-history page's transaction grid and fills it with the current day's
 * transaction records when asked. InitTransactionDetailGrid builds nine centered text columns,
 * fixes their display order and a descending sort on ID, then wires the two search buttons. Each
 * button opens a modal activity indicator on BatchHistoryPage, waits half a second, runs its
 * search and then closes the indicator. Both searches ask QOrderGetDatabase for records between
 * local midnight and 23:59:59 today. They show a localized alert when nothing comes back or an
 * exception is caught, and otherwise bind the records to the grid.
 */
using SolroNia.Database;
using SolroNia.Models;
using SolroNia.Utility;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Syncfusion.DataSource;
using Syncfusion.SfDataGrid.XForms;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolroNia.Views
{
    public partial class BatchHistoryView : ContentPage, FormsControls.Base.IAnimationPage
    {
        /// <summary>
        /// Builds the grid columns and attaches the button handlers. A second call would add all
        /// nine columns and both click handlers again, because nothing here clears or detaches what
        /// an earlier call added.
        /// </summary>
        private void InitTransactionDetailGrid()
        {
            this.Title = AppResourceQOrder.VENBatchHistoryReceipt;
            // The overlay view starts enabled, and the searches switch it off only while they run.
            viewPreventMulitiClick.IsEnabled = true;

            #region Column Name

            // On phones both header and data rows are fixed at 54 units. On tablets and desktops
            // the heights are left as they were.
            if (Xamarin.Forms.Device.Idiom == TargetIdiom.Phone)
            {
                listviewTransactionDetail.HeaderRowHeight = 54;
                listviewTransactionDetail.RowHeight = 54;
            }

            // Cells use a template label rather than the column's default text. The font is 16 on
            // iOS and 18 elsewhere. The binding format gives 12-hour time with AM/PM and an
            // unpadded month and day, so 14:05 shows as 2:05 PM.
            GridTextColumn columnTime = new GridTextColumn() { HeaderText = AppResourceQOrder.ReceiptTime, MappingName = "Date", TextAlignment = Xamarin.Forms.TextAlignment.Center, HeaderTextAlignment = Xamarin.Forms.TextAlignment.Center, ValueBindingTemplate = new DataTemplate(() => { var label = new Xamarin.Forms.Label { FontSize = (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS) ? 16 : 18, VerticalOptions = LayoutOptions.Fill, HorizontalOptions = LayoutOptions.Fill, VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.Black }; label.SetBinding(Xamarin.Forms.Label.TextProperty, "Date", stringFormat: "{0:M/d/yyyy h:mm tt}"); return label; }) };
            GridTextColumn columnStation = new GridTextColumn() { HeaderText = AppResourceQOrder.WorkStation, MappingName = "WorkStationName", TextAlignment = Xamarin.Forms.TextAlignment.Center, HeaderTextAlignment = Xamarin.Forms.TextAlignment.Center, ValueBindingTemplate = new DataTemplate(() => { var label = new Xamarin.Forms.Label { FontSize = (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS) ? 16 : 18, VerticalOptions = LayoutOptions.Fill, HorizontalOptions = LayoutOptions.Fill, VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.Black }; label.SetBinding(Xamarin.Forms.Label.TextProperty, "WorkStationName"); return label; }) };
            GridTextColumn columnMerchantID = new GridTextColumn() { HeaderText = AppResourceQOrder.MerchantID, MappingName = "MerchantID", TextAlignment = Xamarin.Forms.TextAlignment.Center, HeaderTextAlignment = Xamarin.Forms.TextAlignment.Center, ValueBindingTemplate = new DataTemplate(() => { var label = new Xamarin.Forms.Label { FontSize = (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS) ? 16 : 18, VerticalOptions = LayoutOptions.Fill, HorizontalOptions = LayoutOptions.Fill, VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.Black }; label.SetBinding(Xamarin.Forms.Label.TextProperty, "MerchantID"); return label; }) };
            // The header text is a fixed literal rather than a resource string, so it is not
            // localized. The cells bind to the record's ID property.
            GridTextColumn columnTransactionID = new GridTextColumn() { HeaderText = "TransactionID", MappingName = "ID", TextAlignment = Xamarin.Forms.TextAlignment.Center, HeaderTextAlignment = Xamarin.Forms.TextAlignment.Center, ValueBindingTemplate = new DataTemplate(() => { var label = new Xamarin.Forms.Label { FontSize = (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS) ? 16 : 18, VerticalOptions = LayoutOptions.Fill, HorizontalOptions = LayoutOptions.Fill, VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.Black }; label.SetBinding(Xamarin.Forms.Label.TextProperty, "ID"); return label; }) };
            // From here the font size follows the device idiom, not the platform. On an Android
            // phone the first four columns get 18 and these get 16. On an iPad the first four get
            // 16 and these get 18.
            GridTextColumn columnCreditInvoice = new GridTextColumn() { HeaderText = AppResourceQOrder.CreditInvoice, MappingName = "CreditInvoice", TextAlignment = Xamarin.Forms.TextAlignment.Center, HeaderTextAlignment = Xamarin.Forms.TextAlignment.Center, ValueBindingTemplate = new DataTemplate(() => { var label = new Xamarin.Forms.Label { FontSize = (Xamarin.Forms.Device.Idiom == TargetIdiom.Phone) ? 16 : 18, VerticalOptions = LayoutOptions.Fill, HorizontalOptions = LayoutOptions.Fill, VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.Black }; label.SetBinding(Xamarin.Forms.Label.TextProperty, "CreditInvoice"); return label; }) };
            GridTextColumn columnCashRefundInvoice = new GridTextColumn() { HeaderText = AppResourceQOrder.CashRefundInvoice, MappingName = "CashRefundInvoice", TextAlignment = Xamarin.Forms.TextAlignment.Center, HeaderTextAlignment = Xamarin.Forms.TextAlignment.Center, ValueBindingTemplate = new DataTemplate(() => { var label = new Xamarin.Forms.Label { FontSize = (Xamarin.Forms.Device.Idiom == TargetIdiom.Phone) ? 16 : 18, VerticalOptions = LayoutOptions.Fill, HorizontalOptions = LayoutOptions.Fill, VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.Black }; label.SetBinding(Xamarin.Forms.Label.TextProperty, "CashRefundInvoice"); return label; }) };
            GridTextColumn columnCreditRefundInvoice = new GridTextColumn() { HeaderText = AppResourceQOrder.CreditRefundInvoice, MappingName = "CreditRefundInvoice", TextAlignment = Xamarin.Forms.TextAlignment.Center, HeaderTextAlignment = Xamarin.Forms.TextAlignment.Center, ValueBindingTemplate = new DataTemplate(() => { var label = new Xamarin.Forms.Label { FontSize = (Xamarin.Forms.Device.Idiom == TargetIdiom.Phone) ? 16 : 18, VerticalOptions = LayoutOptions.Fill, HorizontalOptions = LayoutOptions.Fill, VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.Black }; label.SetBinding(Xamarin.Forms.Label.TextProperty, "CreditRefundInvoice"); return label; }) };
            GridTextColumn columnCashInvoice = new GridTextColumn() { HeaderText = AppResourceQOrder.CashInvoice, MappingName = "CashInvoice", TextAlignment = Xamarin.Forms.TextAlignment.Center, HeaderTextAlignment = Xamarin.Forms.TextAlignment.Center, ValueBindingTemplate = new DataTemplate(() => { var label = new Xamarin.Forms.Label { FontSize = (Xamarin.Forms.Device.Idiom == TargetIdiom.Phone) ? 16 : 18, VerticalOptions = LayoutOptions.Fill, HorizontalOptions = LayoutOptions.Fill, VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.Black }; label.SetBinding(Xamarin.Forms.Label.TextProperty, "CashInvoice"); return label; }) };
            GridTextColumn columnLevel = new GridTextColumn() { HeaderText = AppResourceQOrder.Level, MappingName = "Level", TextAlignment = Xamarin.Forms.TextAlignment.Center, HeaderTextAlignment = Xamarin.Forms.TextAlignment.Center, ValueBindingTemplate = new DataTemplate(() => { var label = new Xamarin.Forms.Label { FontSize = (Xamarin.Forms.Device.Idiom == TargetIdiom.Phone) ? 16 : 18, VerticalOptions = LayoutOptions.Fill, HorizontalOptions = LayoutOptions.Fill, VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.Black }; label.SetBinding(Xamarin.Forms.Label.TextProperty, "Level"); return label; }) };

            // The display order comes from the order of these Add calls, not from the declarations
            // above. Level therefore sits third, and the four invoice columns run cash, cash
            // refund, credit, credit refund.
            listviewTransactionDetail.Columns.Add(columnTime);
            listviewTransactionDetail.Columns.Add(columnStation);
            listviewTransactionDetail.Columns.Add(columnLevel);
            listviewTransactionDetail.Columns.Add(columnMerchantID);
            listviewTransactionDetail.Columns.Add(columnTransactionID);
            listviewTransactionDetail.Columns.Add(columnCashInvoice);
            listviewTransactionDetail.Columns.Add(columnCashRefundInvoice);
            listviewTransactionDetail.Columns.Add(columnCreditInvoice);
            listviewTransactionDetail.Columns.Add(columnCreditRefundInvoice);

            // The rows are ordered by ID with the highest first. This is set once here, and each
            // successful search adds the same description again.
            listviewTransactionDetail.SortColumnDescriptions.Add(new SortColumnDescription()
            {
                ColumnName = "ID",
                SortDirection = System.ComponentModel.ListSortDirection.Descending
            });
            #endregion   

            // Runs a search for today's records. The Run methods catch their own exceptions, so
            // control normally reaches CloseIndicator after any alert.
            btnSearchDetail.Clicked += async (sender, e) =>
            {
                ActivityIndicatorModal.OpenIndicator(BatchHistoryPage);
                // This adds a fixed half-second pause after the indicator opens, so every search
                // takes at least 500 ms.
                await Task.Delay(500);
                await RunSearchAsync();
                // The alerts inside the search are awaited. The indicator therefore stays open
                // until the user dismisses any "no record" or failure message.
                ActivityIndicatorModal.CloseIndicator(BatchHistoryPage);
            };

            btnSearchAllDetail.Clicked += async (sender, e) =>
            {
                ActivityIndicatorModal.OpenIndicator(BatchHistoryPage);
                await Task.Delay(500);
                await RunSearchAllAsync();
                ActivityIndicatorModal.CloseIndicator(BatchHistoryPage);
            };
        }

        /// <summary>
        /// Loads every transaction record from today's local midnight to 23:59:59 and binds them to
        /// the grid. It applies no filter beyond the date range and works the same way as
        /// RunSearchAsync.
        /// </summary>
        async Task RunSearchAllAsync()
        {
            try
            {
                // Disabling the overlay view for the length of the query blocks repeat input, and
                // the finally block turns it back on.
                viewPreventMulitiClick.IsEnabled = false;
                // DateTime.Today is local midnight, so dateFrom equals it and dateTo is the same
                // day at 23:59:59.
                DateTime dateFrom = DateTime.Today.AddHours(0).AddMinutes(0).AddSeconds(0); // ToDay 00:00:00
                DateTime dateTo = DateTime.Today.AddHours(23).AddMinutes(59).AddSeconds(59); // ToDay 23:59:59
                var transactions = await QOrderGetDatabase.GetTransactionRecordAsync(dateFrom, dateTo);
                // A null result and an empty list are handled alike. The grid keeps whatever rows
                // it showed before, because ItemsSource is assigned only further down.
                if (transactions == null || transactions.Count == 0)
                {
                    // The message text comes from the platform service registered for
                    // IQOrderSharedService, looked up by resource key.
                    var dataNull = DependencyService.Get<IQOrderSharedService>().GetResourceString("StringNorecordisfoundontoday");
                    await DisplayAlert("", dataNull, AppResourceQOrder.OK);
                    // Returning here still runs the finally block, so the overlay view is
                    // re-enabled after the alert closes.
                    return;
                }

                // Turning off auto-generation keeps the grid to the nine columns added in
                // InitTransactionDetailGrid. Otherwise it could add columns for the record's other
                // properties.
                listviewTransactionDetail.AutoGenerateColumns = false;
                listviewTransactionDetail.AllowSorting = true;
                listviewTransactionDetail.SortColumnDescriptions.Add(new SortColumnDescription()
                {
                    ColumnName = "ID",
                    SortDirection = System.ComponentModel.ListSortDirection.Descending
                });
                // Assigning the list replaces the previous rows in one step. The records shown are
                // exactly those returned for today's range.
                listviewTransactionDetail.ItemsSource = transactions;
            }
            catch
            {
                // Any exception from the query or the grid updates lands here. The user sees a
                // generic localized failure message with no details.
                var failed = DependencyService.Get<IQOrderSharedService>().GetResourceString("TextFunctionFailed");
                await DisplayAlert("", failed, AppResourceQOrder.OK);
                viewPreventMulitiClick.IsEnabled = false;
            }
            finally
            {
                // This runs on success, on the early return and after the failure alert. It
                // overrides the false set in the catch block, so the view always ends enabled.
                viewPreventMulitiClick.IsEnabled = true;
            }
        }


        /// <summary>
        /// Handles the btnSearchDetail click. It queries the same today-only range, shows the same
        /// alerts and binds the grid the same way as RunSearchAllAsync.
        /// </summary>
        async Task RunSearchAsync()
        {
            try
            {
                viewPreventMulitiClick.IsEnabled = false;
                // The range runs from local midnight to 23:59:59 of the same day. Records from
                // earlier days are never returned by this search.
                DateTime dateFrom = DateTime.Today.AddHours(0).AddMinutes(0).AddSeconds(0); // ToDay 00:00:00
                DateTime dateTo = DateTime.Today.AddHours(23).AddMinutes(59).AddSeconds(59); // ToDay 23:59:59
                var transactions = await QOrderGetDatabase.GetTransactionRecordAsync(dateFrom, dateTo);
                // When nothing is found, the user gets the "no record today" message and the
                // current grid contents stay unchanged.
                if (transactions == null || transactions.Count == 0)
                {
                    var dataNull = DependencyService.Get<IQOrderSharedService>().GetResourceString("StringNorecordisfoundontoday");
                    await DisplayAlert("", dataNull, AppResourceQOrder.OK);
                    return;
                }

                listviewTransactionDetail.AutoGenerateColumns = false;
                listviewTransactionDetail.AllowSorting = true;
                listviewTransactionDetail.SortColumnDescriptions.Add(new SortColumnDescription()
                {
                    ColumnName = "ID",
                    SortDirection = System.ComponentModel.ListSortDirection.Descending
                });
                // The grid shows the fresh records sorted by the ID descriptions added earlier.
                listviewTransactionDetail.ItemsSource = transactions;
            }
            catch
            {
                var failed = DependencyService.Get<IQOrderSharedService>().GetResourceString("TextFunctionFailed");
                await DisplayAlert("", failed, AppResourceQOrder.OK);
                viewPreventMulitiClick.IsEnabled = false;
            }
            finally
            {
                // This re-enables the overlay view on every way out of the method, including after
                // a caught failure.
                viewPreventMulitiClick.IsEnabled = true;
            }
        }

    }
}
