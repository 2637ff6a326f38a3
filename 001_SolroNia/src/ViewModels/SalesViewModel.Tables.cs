/*
 * Handles table work for full-service sales. It builds modifier sub-items from department links
 * and sends table status changes to the server as a one-row "TablesData" DataSet serialized to
 * JSON through IRequestService. It runs the flows that mark a table waiting-for-server or vacant,
 * move a ticket to another table, and add an open-price line. The status flows share TableCurrent,
 * IsBusy and the double-click guard in AppSettings. The change-location flow registers a
 * "ChangeLocation" handler on a background thread before navigating to FullServiceViewModel; when
 * that message arrives, the handler retaxes the lines, resubmits a recalled receipt and reloads
 * the item grid on the main thread.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SolroNia.Contracts;
using SolroNia.Contracts.Base;
using SolroNia.Model;
using SolroNia.Model.Class.FullService;
using SolroNia.Model.CustomObject;
using SolroNia.Model.RootObject;
using SolroNia.Models;
using SolroNia.ObjectStatic;
using SolroNia.Utility;
using SolroNia.Utility.Common;
using SolroNia.Utility.Const;
using SolroNia.Utility.Enum;
using SolroNia.Utility.Logs;
using SolroNia.ViewModels.Base;
using SolroNia.Views;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Pages;
using SignaturePad.Forms;
using Syncfusion.SfNumericTextBox.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;
using PopupNavigation = Rg.Plugins.Popup.Services.PopupNavigation;

namespace SolroNia.ViewModels
{
    public partial class SalesViewModel : ViewModelBase
    {
        #region Get List Modifier

        /// <summary>
        /// Finds each department linked to the parent item in ListAllItemDepartmentModifiers,
        /// gathers every ListItemAll entry in those departments, and maps each one to a sub item. A
        /// null parent, an empty ItemID or a null link list yields an empty list. If the parent
        /// links to departments 5 and 7, the result lists department 5's items and then department
        /// 7's.
        /// </summary>
        List<SubItemViewModel> GetModifierForListSubItem(ItemViewModel ItemParent)
        {
            if (ItemParent == null || string.IsNullOrEmpty(ItemParent.ItemID))
                return new List<SubItemViewModel>();

            List<ItemViewModel> listItem = new List<ItemViewModel>();
            List<ItemViewModel> lstItemByDepartment;
            if (QOrderDBStatic.ListAllItemDepartmentModifiers == null)
                return new List<SubItemViewModel>();
            // A department linked twice to the same item adds its items twice, because the lists
            // are appended without removing duplicates.
            foreach (var itemDepartment in QOrderDBStatic.ListAllItemDepartmentModifiers.FindAll(o => o.ItemID == ItemParent.ItemID))
            {
                if (itemDepartment != null)
                {
                    lstItemByDepartment = ListItemAll.Where(o => o.DeptDeptID == itemDepartment.DepartmentID).ToList();
                    if (lstItemByDepartment != null && lstItemByDepartment.Count > 0)
                        listItem.AddRange(lstItemByDepartment);
                }
            }

            if (listItem == null)
                return new List<SubItemViewModel>();

            // SubItemID carries the modifier item's own ID, while ItemID and GroupItemID tie the
            // sub item to the parent line. Quantity starts at 0 with the minus image and quantity
            // label hidden.
            return listItem.Select(o => new SubItemViewModel()
            {
                GroupItemID = ItemParent.GroupItemID,
                ItemID = ItemParent.ItemID,
                SubItemID = o.ItemID,
                ItemName = o.ItemName,
                Quantity = 0,
                ChangePrice = o.ChangePrice,
                RegularPrice = o.RegularPrice,
                VisibleImageMinus = false,
                VisibleQuantity = false,
                PriceInitial = "p",
                Attribute = string.Empty,
                ItemNameModify = o.ItemName,
                IsModifierCombine = o.IsModifierCombine,
                IsOverwritePrintModifier = o.IsOverwritePrintModifier
            }).ToList();
        }
        #endregion

        #region Keep Printed Guest Check Status
        /// <summary>
        /// Re-sends PrintedGuestCheck status only when the current table already has that status
        /// and the ticket matches the recalled receipt. The ticket must have the same number of
        /// lines, equal quantities on lines found by SaleReceiptDetailID, and the same guest count
        /// and comments. Lines whose ID is not found in the recalled receipt do not stop the check.
        /// </summary>
        void KeepPrintedGuestCheckStatus()
        {
            if (TableCurrent?.Status == (int)eTableStatus.PrintedGuestCheck)
            {
                try
                {
                    if (findReceiptFromRecall?.SaleReceiptDetails != null
                        && findReceiptFromRecall.SaleReceiptDetails.Count == ListSaleReceiptDetails.Count)
                    {
                        foreach (var itemModel in ListSaleReceiptDetails)
                        {
                            var findItem = findReceiptFromRecall.SaleReceiptDetails.Find(o => o.SaleReceiptDetailID == itemModel.SaleReceiptDetailID);
                            // One changed quantity ends the method at once, so the status is not
                            // re-sent.
                            if (findItem != null && findItem.Quantity != itemModel.Quantity)
                                return;
                        }
                        // Indexes the first SaleReceipts entry directly. An empty list throws, and
                        // the catch below logs the exception.
                        if (findReceiptFromRecall?.SaleReceipts[0].GuestsNum == NumberOfGuestsValue
                            && findReceiptFromRecall?.SaleReceipts[0].Comments == TicketNote)
                        {
                            // The call is started without being awaited, so this method does not
                            // wait for the server's reply.
                            ChangeStatusTable(TableCurrent, (int)eTableStatus.PrintedGuestCheck);
                        }
                    }
                }
                catch (Exception ex)
                {
                    IsBusy = false;
                    MireTraOderLogger.Error("KeepPrintedGuestCheckStatus on SalesViewModel", ex);
                }
            }
        }

        /// <summary>
        /// Sends the given status for one table. Description is empty for WaitingForServer and
        /// "CustomerID;NumberOfGuest" for Occupied; for example, customer 12 with 4 guests gives
        /// "12;4". For any other status, Description is left unset. Returns false only when the
        /// service answers with the ERROR text; any other reply counts as success.
        /// </summary>
        async Task<bool> ChangeStatusTable(TableModel tableModel, int status)
        {
            string ServiceObject = "Table";
            string ServiceMethod = "setTableStatus";

            DataSet ds = new DataSet();

            DataTable dtTable = new DataTable();
            dtTable.Columns.Add("TableID");
            dtTable.Columns.Add("Status");
            dtTable.Columns.Add("Description");

            DataRow rowTable = dtTable.NewRow();
            rowTable["TableID"] = tableModel.TableID;
            rowTable["Status"] = status;
            if (status == (int)eTableStatus.WaitingForServer)
            {
                rowTable["Description"] = "";
            }
            else if (status == (int)eTableStatus.Occupied)
            {
                rowTable["Description"] = $"{tableModel.CustomerID};{tableModel.NumberOfGuest}";
            }
            dtTable.Rows.Add(rowTable);
            dtTable.TableName = "TablesData";
            ds.Tables.Add(dtTable);

            var ProcessRequestService = DependencyService.Get<IRequestService>();
            var returnObj = await ProcessRequestService.NewProcessRequest(ServiceObject, ServiceMethod, JsonConvert.SerializeObject(ds));
            if (returnObj == eConnection.ERROR.ToString())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Derives the status to send from the table's own Status. WaitingForServer sends "0" with
        /// an empty description, and Occupied sends "3" with "CustomerID;NumberOfGuest". For other
        /// statuses, both Status and Description stay unset. Returns the raw service reply rather
        /// than a bool.
        /// </summary>
        async Task<string> ChangeStatusTableForChangeLocation(TableModel tableModel)
        {
            string ServiceObject = "Table";
            string ServiceMethod = "setTableStatus";

            DataSet ds = new DataSet();

            DataTable dtTable = new DataTable();
            dtTable.Columns.Add("TableID");
            dtTable.Columns.Add("Status");
            dtTable.Columns.Add("Description");

            DataRow rowTable = dtTable.NewRow();
            rowTable["TableID"] = tableModel.TableID;
            if (tableModel.Status == (int)eTableStatus.WaitingForServer)
            {
                rowTable["Description"] = "";
                rowTable["Status"] = "0";
            }
            else if (tableModel.Status == (int)eTableStatus.Occupied)
            {
                rowTable["Description"] = $"{tableModel.CustomerID};{tableModel.NumberOfGuest}";
                rowTable["Status"] = "3";
            }
            dtTable.Rows.Add(rowTable);
            dtTable.TableName = "TablesData";
            ds.Tables.Add(dtTable);

            var ProcessRequestService = DependencyService.Get<IRequestService>();
            return await ProcessRequestService.NewProcessRequest(ServiceObject, ServiceMethod, JsonConvert.SerializeObject(ds));
        }

        #endregion

        #region Keyboard Number Model

        /// <summary>
        /// Sends status "3" with "CustomerID;NumberOfGuest" for the current table. Calls are
        /// ignored while IsBusy is set or when the double-click guard reports the action is already
        /// open. On an ERROR reply, it shows the check-server warning and stays on the screen.
        /// Otherwise it shows success, disposes the view model and navigates back. Exceptions clear
        /// IsBusy and are logged.
        /// </summary>
        async Task SetWaitingForServerAsync()
        {
            // The expand menu is closed first, even when a guard below then skips the request.
            popupShowExpandMenuVisible = false;
            try
            {
                if (IsBusy)
                    return;
                if (AppSettings.CheckIsOpened_DoubleClick())
                    return;

                string ServiceObject = "Table";
                string ServiceMethod = "setTableStatus";

                DataSet ds = new DataSet();

                DataTable dtTable = new DataTable();
                dtTable.Columns.Add("TableID");
                dtTable.Columns.Add("Status");
                dtTable.Columns.Add("Description");

                DataRow rowTable = dtTable.NewRow();
                rowTable["TableID"] = TableCurrent?.TableID;
                rowTable["Status"] = "3";
                rowTable["Description"] = $"{TableCurrent?.CustomerID};{TableCurrent?.NumberOfGuest}";
                dtTable.Rows.Add(rowTable);
                dtTable.TableName = "TablesData";
                ds.Tables.Add(dtTable);

                var ProcessRequestService = DependencyService.Get<IRequestService>();
                var returnObj = await ProcessRequestService.NewProcessRequest(ServiceObject, ServiceMethod, JsonConvert.SerializeObject(ds));
                if (returnObj == eConnection.ERROR.ToString())
                {
                    IsBusy = false;
                    await _dialogService.ShowDialog(constConnection.CheckServer, "Warning", "OK", eMessage.Warning);
                    return;
                }

                IsBusy = false;
                await _dialogService.ShowDialog($"Changed {TableCurrent.TableName} to “Waiting for Server” ",
                    "Success", "Back to previous screen", eMessage.Success);
                OnDispose();
                _navigationService.NavigateBackAsync();
            }
            catch (Exception ex)
            {
                IsBusy = false;
                MireTraOderLogger.Error("SetWaitingForServer on SalesViewModel", ex);
            }
        }

        /// <summary>
        /// Acts only when the current table is WaitingForServer, and sends status "0" with an empty
        /// description. This status check runs before the try, ahead of the busy and double-click
        /// guards.
        /// </summary>
        async Task SetVacantAsync()
        {
            popupShowExpandMenuVisible = false;
            if (TableCurrent.Status != (int)eTableStatus.WaitingForServer)
                return;
            try
            {
                if (IsBusy)
                    return;
                if (AppSettings.CheckIsOpened_DoubleClick())
                    return;

                string ServiceObject = "Table";
                string ServiceMethod = "setTableStatus";

                DataSet ds = new DataSet();

                DataTable dtTable = new DataTable();
                dtTable.Columns.Add("TableID");
                dtTable.Columns.Add("Status");
                dtTable.Columns.Add("Description");

                DataRow rowTable = dtTable.NewRow();
                rowTable["TableID"] = TableCurrent?.TableID;
                rowTable["Status"] = "0";
                rowTable["Description"] = "";
                dtTable.Rows.Add(rowTable);
                dtTable.TableName = "TablesData";
                ds.Tables.Add(dtTable);

                var ProcessRequestService = DependencyService.Get<IRequestService>();
                var returnObj = await ProcessRequestService.NewProcessRequest(ServiceObject, ServiceMethod, JsonConvert.SerializeObject(ds));
                if (returnObj == eConnection.ERROR.ToString())
                {
                    IsBusy = false;
                    await _dialogService.ShowDialog(constConnection.CheckServer, "Warning", "OK", eMessage.Warning);
                    return;
                }

                IsBusy = false;
                var returnShowConfirmAsync = await _dialogService.ShowConfirmAsync(
                    $"Changed {TableCurrent.TableName} from “Waiting for Server” to “Vacant” ", "Success", "Continue", "Back to previous screen", eMessage.Success);
                // A false answer disposes the view model and leaves the screen. A true answer
                // keeps the sale open, shows only the set-waiting option and sets the local status
                // to 0, so the table state matches the server without a reload.
                if (!returnShowConfirmAsync)
                {
                    OnDispose();
                    _navigationService.NavigateBackAsync();
                }
                else
                {
                    VisibleSetWaitingForServer = true;
                    VisibleSetVacant = false;
                    TableCurrent.Status = 0;
                }
            }
            catch (Exception ex)
            {
                IsBusy = false;
                MireTraOderLogger.Error("SetVacant on SalesViewModel", ex);
            }
        }

        /// <summary>
        /// Allows a move only when every group line belongs to full service. Each group line adds
        /// the number of full-service categories whose id equals its DepartmentID, plus one when
        /// the DepartmentID is -1, -2 or -3. Example: three group lines, two in full-service
        /// categories and one with department -2, give 3 against 3 and pass. Because only totals
        /// are compared, a department that matches two categories counts twice.
        /// </summary>
        async Task ChangeLocationAsync(object obj)
        {
            try
            {
                if (IsBusy)
                    return;
                if (AppSettings.CheckIsOpened_DoubleClick())
                    return;
                var countApply = 0;
                foreach (ItemViewModel itm in ListSaleReceiptDetails.Where(s => s.IsItemGroup).ToList())
                {
                    countApply = countApply + QOrderDBStatic.ListCategoryFullService.Where(o => o.id == itm.DepartmentID).Count();
                    if (itm.DepartmentID == -3 || itm.DepartmentID == -2 || itm.DepartmentID == -1)
                        countApply += 1;
                }

                int countItem = ListSaleReceiptDetails.Where(s => s.IsItemGroup).Count();

                if (countApply == countItem)
                {
                    // Without the CHANGE_TABLE permission, the user may choose an override login.
                    // That pushes EmployeeLoginView and listens for a single "OverridePermission"
                    // message.
                    if (!Utils.CheckPermission(Convert.ToInt32(AppSettings.Employee?.EmployeeID), ePermission.CHANGE_TABLE))
                    {
                        bool value = await _dialogService.ShowConfirmAsync(constMessage.Show_Permission_Message_Confirm,
                            "Warning", "Overwrite",
                            "OK", eMessage.Warning);
                        if (value)
                        {
                            await PopupNavigation.PushAsync(new EmployeeLoginView(eOverridePermission.PermissionLogin, ePermission.CHANGE_TABLE));
                            MessagingCenter.Subscribe<object>(this, "OverridePermission", async (value1) =>
                            {
                                // The move goes ahead only for a true message that comes with an
                                // override token and an override employee. The subscription is
                                // removed after the first message, whatever its value.
                                if (value1 != null && Convert.ToBoolean(value1) == true && !string.IsNullOrEmpty(AppSettings.OAuth_TokenOverride) && AppSettings.EmployeeOverride != null)
                                {
                                    ChangeLocationWithPermissionAsync();
                                }
                                MessagingCenter.Unsubscribe<object>(this, "OverridePermission");
                            });
                        }
                        else return;
                    }
                    else
                        ChangeLocationWithPermissionAsync();
                }
                else
                {
                    // The failure dialog is shown on the main thread, and IsBusy is cleared there.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        IsBusy = false;
                        _dialogService.ShowDialog(constMessage.ChangeLocation_CategoryNotBelongFullService, "Warning", "OK", eMessage.Warning);
                    });
                }
            }
            catch (Exception ex)
            {
                IsBusy = false;
                MireTraOderLogger.Error("ChangeLocationAsync(object obj) on SalesViewModel", ex);
            }
        }

        /// <summary>
        /// The background thread only registers the "ChangeLocation" handler. The method itself
        /// then navigates to FullServiceViewModel, passing the current guest count and table ID.
        /// The handler does its work only when a TableModel arrives with that message.
        /// </summary>
        async Task ChangeLocationWithPermissionAsync()
        {
            new Thread(() =>
            {
                MessagingCenter.Subscribe<TableModel>(this, "ChangeLocation", (value) =>
                {
                    IsBusy = true;
                    var item = value;
                    TicketName = item.TableName;

                    // A ticket that was never saved leaves the old table. If that table was
                    // WaitingForServer, it is reset through ChangeStatusTableForChangeLocation,
                    // which sends "0" with an empty description.
                    if (TableCurrent?.Status == (int)eTableStatus.WaitingForServer)
                    {
                        if (findReceiptFromRecall == null || findReceiptFromRecall.SaleReceipts.Count == 0)
                        {
                            ChangeStatusTableForChangeLocation(TableCurrent);
                        }
                    }

                    // From here on, TableCurrent is the new table, so the area fee, guests and tax
                    // below all come from it.
                    TableCurrent = item;

                    // Both fee values are zeroed only for a null table. Otherwise only
                    // AreaFeePercent is set, from the matching area, or 0 if no area matches.
                    if (TableCurrent == null)
                        AreaFeePercent = AreaFee = 0;
                    else
                    {
                        var _area = QOrderDBStatic.ListArea?.ToList()?.Where(o => o.AreaID == TableCurrent.AreaID)?.ToList()?.FirstOrDefault();
                        AreaFeePercent = _area == null ? 0 : _area.AreaFee;
                    }
                    if (item != null && !string.IsNullOrEmpty(item.NumberOfGuest))
                    {
                        int number = 0;
                        // Text that does not parse leaves the guest count at 0; for example, "4"
                        // gives 4. Both the string and the value properties receive the number.
                        int.TryParse(item.NumberOfGuest, out number);
                        NumberOfGuestsString = NumberOfGuestsValue = number;
                    }

                    UpdateTaxFullService();
                    #region Submit Sale Receipt change location
                    // A recalled receipt is resubmitted at once so it is saved under the new
                    // table. The double-click guard and the busy flag set above are cleared first so
                    // the submit is not blocked.
                    if (findReceiptFromRecall != null)
                    {
                        AppSettings._IsOpened_DoubleClick = false;
                        IsBusy = false;
                        _AutoSubmit_ChangeLocation = true;
                        SubmitSaleReceipt(null);
                    }
                    #endregion

                    // Unsubscribing after the first message means later "ChangeLocation" messages
                    // are not handled by this view model.
                    MessagingCenter.Unsubscribe<TableModel>(this, "ChangeLocation");

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        //type
                        PreviousSaleType = new SaleTypesModel();
                        // The old sale type is kept before the switch to SaleTypeID "1" with the
                        // FullService order type.
                        PreviousSaleType = CurrentSaleType;
                        AppSettings.OrderType = eOrderType.FullService;
                        CurrentSaleType = QOrderDBStatic.ListSaleTypes.FirstOrDefault(c => c.SaleTypeID == "1");
                        // data
                        InitData();
                        // InitData and OnClickCategory rebuild the item grid for the new sale type
                        // before the quantities below are restored.
                        OnClickCategory(CategorySelectedItem);

                        if (ListItem.Count > 0)
                        {
                            foreach (var itemView in ListItem)
                            {
                                // Each grid item shows the summed quantity of all ticket lines
                                // with its ItemID. For example, lines of 2 and 1 show 3, and the
                                // minus and quantity controls appear only when the sum is above 0.
                                itemView.Quantity = ListSaleReceiptDetails.Where(s => s.ItemID == itemView.ItemID).Sum(p => p.Quantity);
                                itemView.VisibleImageMinus = itemView.VisibleQuantity = itemView.Quantity > 0 ? true : false;
                            }
                        }
                        IsBusy = false;
                    });
                });
            })
            {
                IsBackground = true
            }.Start();

            var queryData = new Cls_ParamsForSale();
            queryData.NumberOfGuests = NumberOfGuestsValue;
            if (TableCurrent != null)
                queryData.TableID = TableCurrent.TableID;
            await _navigationService.NavigateToAsync<FullServiceViewModel>(queryData);
        }

        /// <summary>
        /// After a change of table the lines are taxed as dine-in, and the totals take the new
        /// table's area fee and number of guests.
        /// </summary>
        private void UpdateTaxFullService()
        {
            // Lines without a full-service tax code keep their current TaxCodeID, but their tax is
            // still recalculated.
            foreach (var item in ListSaleReceiptDetails)
            {
                if (!string.IsNullOrEmpty(item.TaxCodeIDFullService))
                {
                    item.TaxCodeID = item.TaxCodeIDFullService;
                }
                item.TotalTax = Calculator_TotalTaxForItem(item, true);
            }
            // UpdateTotaldetail runs once, after every line is retaxed, so the totals use the new
            // taxes.
            UpdateTotaldetail();
        }
        #endregion

        #region Open Price
        /// <summary>
        /// Copies the item into a new line with quantity 1. A fresh GUID as GroupItemID keeps the
        /// line separate from any existing line of the same item. The line is then passed to
        /// UpdateSaleReceiptDetails. Exceptions are logged only, and IsBusy is not changed here.
        /// </summary>
        void AddItemOpenPrice(ItemViewModel item)
        {
            try
            {
                ItemViewModel _item = new ItemViewModel();
                _item.ItemID = item.ItemID;
                _item.GroupItemID = Guid.NewGuid().ToString();
                _item.DepartmentID = item.DepartmentID;
                _item.ItemName = item.ItemName;
                _item.ItemNameModify = item.ItemNameModify;
                _item.RegularPrice = item.RegularPrice;
                _item.RegularPriceModify = item.RegularPriceModify;
                _item.Quantity = 1;
                _item.Taxable = item.Taxable;
                _item.VisibleImageMinus = true;
                _item.VisibleQuantity = true;
                _item.ChangePrice = item.ChangePrice;
                // The total is the modified price times the quantity, minus the new line's
                // SumDiscountAmount. A RegularPriceModify of 8.50 with no discount gives 8.50.
                _item.TotalAmount = _item.Quantity * _item.RegularPriceModify - _item.SumDiscountAmount;
                _item.PriceInitial = "P";
                // Tax is computed after TotalAmount is set on the line.
                _item.TotalTax = Calculator_TotalTaxForItem(_item);
                _item.IsModifierCombine = item.IsModifierCombine;

                UpdateSaleReceiptDetails(_item, true);
            }
            catch (Exception e)
            {
                MireTraOderLogger.Error("AddItemOpenPrice on SalesViewModel", e);
            }
        }

        #endregion
    }
}
