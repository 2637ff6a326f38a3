/*
 * Shows the store's areas and a floor plan of the chosen area, with each table's live status.
 * InitializeAsync picks the starting area and loads its tables, and an area tap loads them again.
 * Tables are read from the server on a background task and handed back on the main thread. A table
 * tap, or SeatOn on a vacant table, goes through OpenTableAsync. It asks the server whether the
 * table has an open ticket, then opens the sale page with that receipt or with a new
 * Cls_ParamsForSale. IsBusy is set while a ticket opens, and taps that arrive during that time are
 * dropped.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SolroNia.Contracts.General;
using SolroNia.DatasetModels;
using SolroNia.Model.Class.FullService;
using SolroNia.Model.RootObject;
using SolroNia.Models;
using SolroNia.ObjectStatic;
using SolroNia.Services.Data;
using SolroNia.Utility;
using SolroNia.Utility.Const;
using SolroNia.Utility.Enum;
using SolroNia.Utility.Logs;
using SolroNia.ViewModels.Base;
using Xamarin.Forms;

namespace SolroNia.ViewModels
{
    /// <summary>
    /// Dine In: the areas of the store and the floor plan of the chosen one with each table's live
    /// status. A tap opens the table's open ticket, or a new dine-in ticket on a vacant table.
    /// Opened from the sale page's Change location (with Cls_ParamsForSale), a tap hands the
    /// table back to the sale page instead.
    /// </summary>
    public class FullServiceViewModel : ViewModelBase
    {
        /// <summary>
        /// Server clients whose calls return their reply text directly, so this class wraps each
        /// call in Task.Run to keep the main thread free.
        /// </summary>
        private readonly FullService fullService = new FullService();
        private readonly ReceiptService receiptService = new ReceiptService();

        /// <summary>
        /// Set when the sale page opened this page to change the ticket's table.
        /// </summary>
        private Cls_ParamsForSale _ParamsForSale;

        private string _LoginName;
        /// <summary>
        /// Starts at 0 and only SeatOn sets it, so a plain tap reuses the last seated count for a
        /// new ticket (for example 4 after seating four guests, otherwise 0).
        /// </summary>
        private int _NumberOfGuestsValue;
        private int _NumberOfGuestsString;
        private ObservableCollection<AreaModel> _ListArea;
        private AreaModel _AreaSelected;
        private List<TableModel> _ListTables;

        public string LoginName
        {
            get { return _LoginName; }
            set { _LoginName = value; OnPropertyChanged("LoginName"); }
        }

        public int NumberOfGuestsValue
        {
            get { return _NumberOfGuestsValue; }
            set { _NumberOfGuestsValue = value; OnPropertyChanged("NumberOfGuestsValue"); }
        }

        public int NumberOfGuestsString
        {
            get { return _NumberOfGuestsString; }
            set { _NumberOfGuestsString = value; OnPropertyChanged("NumberOfGuestsString"); }
        }

        public ObservableCollection<AreaModel> ListArea
        {
            get { return _ListArea; }
            set { _ListArea = value; OnPropertyChanged("ListArea"); }
        }

        public AreaModel AreaSelected
        {
            get { return _AreaSelected; }
            set { _AreaSelected = value; OnPropertyChanged("AreaSelected"); }
        }

        /// <summary>
        /// The tables of the chosen area; the view draws the floor plan whenever a new list is set.
        /// </summary>
        public List<TableModel> ListTables
        {
            get { return _ListTables; }
            set { _ListTables = value; OnPropertyChanged("ListTables"); }
        }

        /// <summary>
        /// Expression-bodied, so every read of these properties builds a new Command.
        /// </summary>
        public ICommand BackCommand => new Command(async () => await _navigationService.NavigateBackAsync());
        public ICommand AreaTapItemCommand => new Command(AreaTapItem);
        public ICommand TableTappedCommand => new Command(async (obj) => await TableTappedAsync(obj));

        public FullServiceViewModel(INavigationService navigationService, IDialogService dialogService) : base(navigationService, dialogService)
        {
        }

        public override Task InitializeAsync(object data)
        {
            try
            {
                // Any data other than Cls_ParamsForSale, including null, leaves this null, and
                // taps then open tickets instead of changing location.
                _ParamsForSale = data as Cls_ParamsForSale;
                LoginName = AppSettings.Employee?.EmployeeFirstName;
                // Areas are listed by AreaOrder. A null cached list gives an empty ListArea, and
                // Height and Width are narrowed to short for AreaModel.
                ListArea = new ObservableCollection<AreaModel>((QOrderDBStatic.ListArea ?? new List<Model.Area>()).OrderBy(o => o.AreaOrder)
                    .Select(o => new AreaModel(o.AreaID, o.AreaCode, o.AreaName, o.AreaFee, o.StoreID, o.Description, o.Status, (short)o.Height, (short)o.Width, o.LayoutPrefix, o.AreaOrder)));
                // Change location starts on the area of the ticket's table.
                var areaID = QOrderDBStatic.ListAllTable?.FirstOrDefault(o => o.TableID == _ParamsForSale?.TableID)?.AreaID;
                // Falls back to the first area when there is no ticket table or its area is not
                // listed. With no areas, AreaSelected stays null and LoadTables returns at once.
                AreaSelected = ListArea.FirstOrDefault(o => o.AreaID == areaID) ?? ListArea.FirstOrDefault();
                LoadTables();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("InitializeAsync on FullServiceViewModel", ex);
            }
            // The catch only logs, so the base initialization runs even when setup fails.
            return base.InitializeAsync(data);
        }

        private void AreaTapItem(object obj)
        {
            if (obj is AreaModel area)
            {
                AreaSelected = area;
                LoadTables();
            }
        }

        /// <summary>
        /// Reads the tables of the chosen area with their live status from the server.
        /// </summary>
        public void LoadTables()
        {
            // The area is captured before the background work so the reply is tied to the area
            // that asked for it, even if the user taps another area meanwhile.
            var area = AreaSelected;
            if (area == null)
                return;
            Task.Run(() =>
            {
                try
                {
                    string result = fullService.FindTableByAreaId(area.AreaID);
                    // An empty reply or the ERROR text means the server could not be reached. The
                    // warning is marshalled to the main thread because this code runs on a
                    // background task.
                    if (string.IsNullOrEmpty(result) || result == eConnection.ERROR.ToString())
                    {
                        Device.BeginInvokeOnMainThread(async () => await _dialogService.ShowDialog(constConnection.CheckServer, "Warning", "OK", eMessage.Warning));
                        return;
                    }
                    // A reply with no "Tables" key gives an empty floor plan rather than null.
                    var tables = JObject.Parse(result)["Tables"]?.ToObject<List<TableModel>>() ?? new List<TableModel>();
                    // The alphabetical layout places the tables in list order.
                    if (AppSettings.IsSortedAlphabe)
                        tables = tables.OrderBy(o => o.TableName).ToList();
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // The result is always cached on its area, but it is shown only if that
                        // area is still selected. For example, after tapping A and then B, a late
                        // reply for A fills A.ListTables and leaves B's plan in place.
                        area.ListTables = tables;
                        if (area == AreaSelected)
                            ListTables = tables;
                    });
                }
                catch (Exception ex)
                {
                    MireTraOderLogger.Error("LoadTables on FullServiceViewModel", ex);
                }
            });
        }

        /// <summary>
        /// A tap on a table (its TableID).
        /// </summary>
        public async Task TableTappedAsync(object obj)
        {
            try
            {
                // IsBusy stays true while OpenTableAsync works, so a second tap during that time
                // does nothing.
                if (IsBusy || obj == null)
                    return;
                // The label of a table and its border both report one tap; the second is ignored.
                if (AppSettings.CheckIsOpened_DoubleClick())
                    return;
                // The tap carries the TableID, compared here as text against the loaded tables.
                var table = ListTables?.FirstOrDefault(o => o.TableID == obj.ToString());
                if (table == null)
                    return;
                // In change-location mode no ticket is opened: the chosen table is sent as
                // "ChangeLocation" and the page closes.
                if (_ParamsForSale != null)
                {
                    MessagingCenter.Send<TableModel>(table, "ChangeLocation");
                    await _navigationService.NavigateBackAsync();
                    return;
                }
                await OpenTableAsync(table, NumberOfGuestsValue);
            }
            catch (Exception ex)
            {
                // Clears IsBusy so a failure inside OpenTableAsync does not leave every later tap
                // ignored.
                IsBusy = false;
                MireTraOderLogger.Error("TableTappedAsync on FullServiceViewModel", ex);
            }
        }

        /// <summary>
        /// Holding a vacant table seats guests: their number is asked, then the ticket opens.
        /// </summary>
        public async Task SeatOn(object obj)
        {
            try
            {
                if (IsBusy || obj == null)
                    return;
                var table = ListTables?.FirstOrDefault(o => o.TableID == obj.ToString());
                // Unknown or occupied tables, and change-location mode, fall back to the ordinary
                // tap.
                if (table == null || _ParamsForSale != null || table.Status != TableStatus.Vacant)
                {
                    await TableTappedAsync(obj);
                    return;
                }
                // Offers 1 to 12 guests. Cancel, or any answer that is not a number, returns
                // without opening a ticket.
                string guests = await _dialogService.SelectActionAsync("Number of guests", table.TableName, "Cancel", Enumerable.Range(1, 12).Select(o => o.ToString()));
                if (!int.TryParse(guests, out int number))
                    return;
                NumberOfGuestsValue = NumberOfGuestsString = number;
                await OpenTableAsync(table, number);
            }
            catch (Exception ex)
            {
                IsBusy = false;
                MireTraOderLogger.Error("SeatOn on FullServiceViewModel", ex);
            }
        }

        /// <summary>
        /// Opens the table's open ticket on the sale page, or a new dine-in ticket when it has none.
        /// </summary>
        private async Task OpenTableAsync(TableModel table, int numberOfGuests)
        {
            IsBusy = true;
            // The existence check runs off the main thread while IsBusy blocks further taps.
            string result = await Task.Run(() => receiptService.CheckExistTableByID(table.TableID));
            if (string.IsNullOrEmpty(result) || result == eConnection.ERROR.ToString())
            {
                IsBusy = false;
                await _dialogService.ShowDialog(constConnection.CheckServer, "Warning", "OK", eMessage.Warning);
                return;
            }
            // The same reply is parsed twice: once for the TableExists result row and once for its
            // SaleReceipts.
            var exists = JsonConvert.DeserializeObject<RootResultReceipt>(result);
            var open = JsonConvert.DeserializeObject<SaleReceiptDatasetModel>(result);
            // The table counts as open only when the result text is "TableExists" and at least one
            // receipt came back. Otherwise a new ticket is started.
            if (exists?.TableExists?.FirstOrDefault()?.Result == "TableExists" && open?.SaleReceipts?.Count > 0)
            {
                // Only the first receipt returned for the table is opened.
                string receiptID = open.SaleReceipts[0].SaleReceiptID;
                result = await Task.Run(() => receiptService.FindReceiptById(receiptID));
                var receipt = string.IsNullOrEmpty(result) || result == eConnection.ERROR.ToString() ? null : JsonConvert.DeserializeObject<RootFindReceipt>(result);
                // IsBusy is cleared before any dialog or navigation, so the page accepts taps
                // again whatever happens next.
                IsBusy = false;
                if (receipt?.SaleReceipts == null || receipt.SaleReceipts.Count == 0)
                {
                    await _dialogService.ShowDialog(constConnection.CheckServer, "Warning", "OK", eMessage.Warning);
                    return;
                }
                // Marks the receipt as opened from this page before it is passed to the sale page.
                receipt.CallFromFullService = true;
                await _navigationService.NavigateToAsync<SalesViewModel>(receipt);
                return;
            }
            IsBusy = false;
            // A new ticket carries the table, the guest count passed in and the table's current
            // status.
            await _navigationService.NavigateToAsync<SalesViewModel>(new Cls_ParamsForSale
            {
                TableID = table.TableID,
                TableName = table.TableName,
                NumberOfGuests = numberOfGuests,
                TableStatus = table.Status,
            });
        }
    }
}
