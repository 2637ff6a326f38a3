/*
 * Builds receipt lines for an item and its forced modifiers, then sends the whole order to the
 * server on a background thread. AddItemForceModifier refreshes the parent item from the static
 * catalog and turns each force modifier into its own line sharing the parent's GroupItemID. It
 * then removes zero-quantity lines, inserts or updates the rest in ListSaleReceiptDetails and
 * recomputes totals. SubmitSaleReceipt guards against re-entry and runs the schedule and license
 * checks. It packs employee, session, workstation, receipt and detail data into named DataSet
 * tables, and ResultSubmit posts them as JSON. The reply is checked for a table conflict or an
 * error table, and dialogs and navigation for the outcome run on the main thread.
 */
using SolroNia.Contracts.Base;
using SolroNia.Models;
using SolroNia.Model;
using SolroNia.Model.Class;
using SolroNia.Model.RootObject;
using SolroNia.ObjectStatic;
using SolroNia.Utility;
using SolroNia.Utility.Const;
using SolroNia.Utility.Enum;
using SolroNia.Utility.Logs;
using Newtonsoft.Json;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Newtonsoft.Json.Linq;
using Xamarin.Forms.PlatformConfiguration;
using SolroNia.Model.CustomObject;
using System.Data;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.ObjectModel;

namespace SolroNia.ViewModels
{
    //Màn hình đặt hàng tương đương với màn hình thực hiện đặt hàng ở Smart POS
    public partial class SelfOrderViewModel : ViewModels.Base.ViewModelBase
    {
        /// <summary>
        /// With IsAddItem true, the parent line is written first and each modifier is then appended
        /// through UpdateSaleReceiptDetails. With IsAddItem false, existing modifier lines keep
        /// their discounts and are updated, new ones are placed by level, and the parent is
        /// rewritten last. Any exception is logged and swallowed, so the caller gets no signal and
        /// the list may be left partly updated.
        /// </summary>
        private void AddItemForceModifier(Model.ItemViewModel itemView, bool IsAddItem = false)
        {
            try
            {
                //Danh sách force modifier từ web trả về
                var lstSubItem = itemView.SubItemForcedModifierViewModels.Where(p => p.IsForceModifier).OrderBy(i => i.LevelID)
                    .Select(o => o.ShallowCopy()).ToList();
                Model.Item _items;
                string GroupItemID = itemView.GroupItemID;
                string itemName;
                decimal price;
                // Force modifier món
                if (IsAddItem)
                {
                    // If the parent ItemID is not in the catalog, the method returns before any
                    // modifier line is built, so nothing is added.
                    _items = ObjectStatic.QOrderDBStatic.ListAllItem.FirstOrDefault(o => o.ItemID == itemView.ItemID);
                    if (_items == null)
                    {
                        return;
                    }
                    itemView.ItemName = itemName = _items.ItemName;
                    itemView.ItemNameModify = itemName;
                    itemView.DepartmentID = _items.DepartmentID;
                    itemView.RegularPriceModify = price = _items.RegularPrice;
                    itemView.RegularPrice = price;
                    itemView.Taxable = _items.Taxable;
                    // A zero or negative quantity becomes 1; a positive one is kept.
                    itemView.Quantity = itemView.Quantity <= 0 ? 1 : itemView.Quantity;
                    itemView.VisibleImageMinus = true;
                    itemView.VisibleQuantity = true;

                    // Discounts are reset before the discount helper runs. TotalAmount = Quantity
                    // × RegularPriceModify − SumDiscountAmount, so 2 × 5.00 with no discount gives
                    // 10.00.
                    itemView.ItemDiscountRate = 0;
                    itemView.ItemDiscountValue = 0;
                    CaculatorDiscountForItemModel(itemView);
                    itemView.TotalAmount = itemView.Quantity * itemView.RegularPriceModify - itemView.SumDiscountAmount;
                    // With no table selected, TaxCodeIDGoTo is used; otherwise
                    // TaxCodeIDFullService is used. Every modifier line later copies this code
                    // from the parent.
                    itemView.TaxCodeID = TableCurrent == null ? itemView.TaxCodeIDGoTo : itemView.TaxCodeIDFullService;
                    itemView.TotalTax = Calculator_TotalTaxForItem(itemView);
                    // The same literal markers are written again in the update path further down.
                    itemView.PriceInitial = "P";
                    itemView.Attribute = "F";
                    itemView.IsExistsReceipt = false;

                    itemView.SubItemForcedModifierViewModels = new ObservableCollection<SubItemViewModel>(lstSubItem);

                    itemView.IsModifierCombine = _items.IsModifierCombine ?? false;
                    // The copy goes into the receipt list, while the original itemView is what
                    // UpdateListItemAll receives.
                    var item = itemView.ShallowCopy();
                    UpdateSaleReceiptDetails(item, true);
                    UpdateListItemAll(itemView);
                }

                //Modifier món
                var lstModifiersReceiptDetail = new List<Model.ItemViewModel>();
                // Modifiers whose SubItemID is not in the catalog are skipped without notice.
                foreach (var modifier in lstSubItem)
                {
                    _items = ObjectStatic.QOrderDBStatic.ListAllItem.FirstOrDefault(o => o.ItemID == modifier.SubItemID);
                    if (_items != null)
                    {
                        Model.ItemViewModel receiptDetails = new Model.ItemViewModel();
                        receiptDetails.ItemID = _items.ItemID;
                        // Sharing the parent's GroupItemID is what ties each modifier line to its
                        // parent for the lookups and insert positions below.
                        receiptDetails.GroupItemID = GroupItemID;
                        receiptDetails.ItemName = itemName = modifier.ItemName;
                        receiptDetails.ItemNameModify = itemName;
                        receiptDetails.DepartmentID = _items.DepartmentID;
                        receiptDetails.RegularPriceModify = price = modifier.RegularPrice;
                        receiptDetails.RegularPrice = price;
                        receiptDetails.LevelID = modifier.LevelID;
                        receiptDetails.QuantityForceModifier = modifier.QuantityForceModifier;
                        // When QuantityForceModifier is below 1, the modifier's own Quantity is
                        // used as is; otherwise it is multiplied by the parent quantity. For
                        // example, QuantityForceModifier 2 with parent Quantity 3 gives 6, and
                        // QuantityForceModifier 0 with Quantity 1 gives 1.
                        receiptDetails.Quantity = receiptDetails.QuantityForceModifier < 1 ? modifier.Quantity : receiptDetails.QuantityForceModifier * itemView.Quantity;
                        receiptDetails.VisibleImageMinus = true;
                        receiptDetails.VisibleQuantity = true;
                        // Taxable and TaxCodeID come from the parent rather than the catalog item,
                        // so a modifier is taxed like its parent.
                        receiptDetails.Taxable = itemView.Taxable;
                        receiptDetails.ItemDiscountRate = 0;
                        receiptDetails.ItemDiscountValue = 0;
                        CaculatorDiscountForItemModel(receiptDetails);
                        receiptDetails.TotalAmount = receiptDetails.Quantity * receiptDetails.RegularPriceModify - receiptDetails.SumDiscountAmount;
                        receiptDetails.TaxCodeID = itemView.TaxCodeID;
                        receiptDetails.TotalTax = Calculator_TotalTaxForItem(receiptDetails);
                        receiptDetails.IsForceModifierWhenRecall = true;
                        receiptDetails.PriceInitial = modifier.PriceInitial;
                        receiptDetails.Attribute = modifier.Attribute;
                        // Save Text Field
                        receiptDetails.Status = itemView.Status;
                        // Background Color
                        receiptDetails.BackgroundColorItem = itemView.BackgroundColorItem;

                        receiptDetails.IsModifierCombine = modifier.IsModifierCombine;
                        lstModifiersReceiptDetail.Add(receiptDetails);
                    }
                }

                // Lines with zero or negative quantity are set to 0 and hidden. Any matching line
                // already in the receipt is removed, and these lines never reach the insert loop
                // below.
                foreach (var modifier in lstModifiersReceiptDetail.Where(o => o.Quantity <= 0))
                {
                    if (modifier.Quantity <= 0)
                    {
                        modifier.Quantity = 0;
                        modifier.VisibleImageMinus = false;
                        modifier.VisibleQuantity = false;
                        // GroupItemID, ItemID and LevelID together identify one modifier line
                        // inside its parent's group.
                        var item = ListSaleReceiptDetails.Where(o => o.GroupItemID == modifier.GroupItemID && o.ItemID == modifier.ItemID && o.LevelID == modifier.LevelID)?.FirstOrDefault();
                        if (item != null)
                        {
                            ListSaleReceiptDetails.Remove(item);
                        }
                    }
                }

                // Only lines with a positive quantity are added, updated or inserted.
                foreach (var modifier in lstModifiersReceiptDetail.Where(o => o.Quantity > 0))
                {
                    // Thiết lập vị trí vào list
                    if (IsAddItem)
                    {
                        // On the add path, modifiers are appended in the LevelID order set when
                        // the list was built.
                        UpdateSaleReceiptDetails(modifier, true);
                    }
                    else
                    {
                        var itemUpdate = ListSaleReceiptDetails.Where(o => o.GroupItemID == modifier.GroupItemID && o.ItemID == modifier.ItemID && o.LevelID == modifier.LevelID)?.FirstOrDefault();
                        // Nếu update lại món được chọn
                        if (itemUpdate != null)
                        {
                            // An existing line keeps the discount rate and value it already had;
                            // only totals and tax are recomputed from the new quantity and price.
                            modifier.ItemDiscountRate = itemUpdate.ItemDiscountRate;
                            modifier.ItemDiscountValue = itemUpdate.ItemDiscountValue;
                            CaculatorDiscountForItemModel(modifier);
                            modifier.TotalAmount = modifier.Quantity * modifier.RegularPriceModify - modifier.SumDiscountAmount;
                            modifier.TotalTax = Calculator_TotalTaxForItem(modifier);
                            UpdateItem(modifier);
                        }
                        else
                        {
                            //chen item vao sau item lastgroup
                            var lastGroup = ListSaleReceiptDetails.Where(o => o.GroupItemID == modifier.GroupItemID && o.LevelID == modifier.LevelID).LastOrDefault();
                            int index = -1;
                            if (lastGroup != null)
                            {
                                index = ListSaleReceiptDetails.IndexOf(lastGroup);
                            }
                            else
                            {
                                // CompareTo is an ordinal-culture string comparison, so "1" sorts
                                // before "2" but "10" sorts before "9". Both LevelIDs must be
                                // non-empty for this branch to match.
                                lastGroup = ListSaleReceiptDetails.Where(o => o.GroupItemID == modifier.GroupItemID && !string.IsNullOrEmpty(o.LevelID) && !string.IsNullOrEmpty(modifier.LevelID) && o.LevelID.CompareTo(modifier.LevelID) == -1).LastOrDefault(); //Chen vàó trước item cùng modifier nhưng có mức độ cao hơn theo thứ tự 
                                if (lastGroup != null)
                                {
                                    // Cùng modifier nhưng có mức độ cao hơn
                                    index = ListSaleReceiptDetails.IndexOf(lastGroup);
                                }
                                else
                                {
                                    var item = ListSaleReceiptDetails.Where(o => o.GroupItemID == modifier.GroupItemID && o.IsItemGroup).FirstOrDefault();
                                    //item order firt
                                    if (item != null)
                                    {
                                        // only item
                                        index = ListSaleReceiptDetails.IndexOf(item);
                                    }
                                }
                            }
                            // An index of −1 means no anchor was found. Otherwise the line goes
                            // one past the anchor, so an anchor at index 4 gives an insert at 5.
                            if (index == -1)
                            {
                                ListSaleReceiptDetails.Add(modifier);
                            }
                            else
                            {
                                index += 1;
                                ListSaleReceiptDetails.Insert(index, modifier);
                            }
                        }
                    }
                }
                //Update lại record item order for modifier chưa save database hoặc cập nhật modifier
                //update lại toàn bộ cái item rồi tính lại tổng tiền
                if (!IsAddItem)
                {
                    // On the update path, the parent is refreshed after its modifiers. If the
                    // catalog lookup fails here, the modifier changes above stay, and the return
                    // skips UpdateTotaldetail.
                    _items = ObjectStatic.QOrderDBStatic.ListAllItem.FirstOrDefault(o => o.ItemID == itemView.ItemID);
                    if (_items == null)
                    {
                        return;
                    }
                    itemView.ItemName = itemName = _items.ItemName;
                    itemView.ItemNameModify = itemName;
                    itemView.DepartmentID = _items.DepartmentID;
                    itemView.RegularPriceModify = price = _items.RegularPrice;
                    itemView.RegularPrice = price;
                    itemView.Taxable = _items.Taxable;
                    itemView.Quantity = itemView.Quantity < 1 ? 1 : itemView.Quantity;
                    itemView.VisibleImageMinus = true;
                    itemView.VisibleQuantity = true;

                    itemView.ItemDiscountRate = 0;
                    itemView.ItemDiscountValue = 0;
                    CaculatorDiscountForItemModel(itemView);
                    itemView.TotalAmount = itemView.Quantity * itemView.RegularPriceModify - itemView.SumDiscountAmount;
                    itemView.TaxCodeID = TableCurrent == null ? itemView.TaxCodeIDGoTo : itemView.TaxCodeIDFullService;
                    itemView.TotalTax = Calculator_TotalTaxForItem(itemView);

                    itemView.PriceInitial = "P";
                    itemView.Attribute = "F";
                    itemView.IsExistsReceipt = false;

                    // The parent's collection is replaced by the filtered list, so sub-items not
                    // flagged IsForceModifier are no longer in it.
                    itemView.SubItemForcedModifierViewModels = new ObservableCollection<SubItemViewModel>(lstSubItem);
                    var item = itemView.ShallowCopy();
                    UpdateSaleReceiptDetails(item, true);
                    UpdateListItemAll(itemView);
                }

                // The selection is cleared and totals are recomputed once, after every line is in
                // place.
                SaleReceiptSelectedItem = null;
                UpdateTotaldetail();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("AddItemForceModifier on SalesViewModel", ex);

            }
        }
        /// <summary>
        /// Handles the send command. Checks run in order: busy, double-click, then empty order. The
        /// rest runs on a background thread, so this method returns before the server replies.
        /// </summary>
        private void SubmitSaleReceipt(object obj)
        {
            try
            {
                // IsBusy stays true while a submit thread is running, so a second tap does
                // nothing.
                if (IsBusy)
                {
                    return;
                }
                // The double-click flag is reset to false only on the success branch below.
                if (AppSettings.CheckIsOpened_DoubleClick())
                {
                    return;
                }
                // An empty order gets an error dialog, and IsBusy is never set to true.
                if (ListSaleReceiptDetails == null || ListSaleReceiptDetails.Count == 0)
                {
                    _dialogService.ShowDialog("An error occurred when sending the order to the store. Please contact the staff to diagnose and fix the problem", "Technical Problem", "Diagnose and fix problems", eMessage.Error);
                    IsBusy = false;
                    return;
                }
                IsBusy = true;
                // The send button is hidden for the duration of the submit. Most failure paths
                // show it again, but the TableExists branch does not.
                ButtonSendVisible = false;
                this.ChangeTicketNote = false;
                // The thread blocks on .Result, which keeps the wait off the UI thread. IsBusy and
                // ButtonSendVisible are set from this thread directly, while dialogs and
                // navigation after the reply are marshalled with BeginInvokeOnMainThread.
                var thread = new Thread(() =>
                {
                    try
                    {
                        #region Constructor checkMenuScheduler and Check licenses data table
                        //1.Check if work schedule changed -> check exists cache data then switch work schedule(work menu)
                        //2.Check configuration licenses refill 
                        if (!CheckMenuScheduler())
                        {
                            IsBusy = false;
                            ButtonSendVisible = true;
                            return;
                        }
                        // Runs only after CheckMenuScheduler succeeds; a failed schedule check
                        // aborts the submit and restores the button.
                        CheckLicenseDataTable();
                        #endregion
                        DataSet dataSet = new DataSet();
                        InitDatasetForSubmit(dataSet);
                        string result = ResultSubmit(dataSet).Result;
                        // The request service reports a connection failure by returning the name
                        // of eConnection.ERROR instead of JSON.
                        if (result == eConnection.ERROR.ToString())
                        {
                            IsBusy = false;
                            ButtonSendVisible = true;
                            _dialogService.ShowDialog(constConnection.CheckServer, "Warning", "OK", eMessage.Warning);
                            return;
                        }
                        // The same JSON string is deserialized twice: once as RootResultReceipt to
                        // read the status tables, and once as RootFindReceipt to keep the receipt
                        // data on success.
                        RootResultReceipt dataResult = JsonConvert.DeserializeObject<RootResultReceipt>(result);

                        // A TableExists conflict is handled only when a table is selected. IsBusy
                        // is cleared at once on this thread, and the table is reloaded by
                        // GetAgainTableID after the dialog closes.
                        if (dataResult != null && dataResult.TableExists != null && dataResult.TableExists.Count > 0 && dataResult.TableExists[0].Result == "TableExists" && TableCurrent != null)
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await _dialogService.ShowDialog("The order has been changed from other workstation. It will be refreshed now. Please contact the staff to diagnose and fix the problem", "Warning", "OK", eMessage.Warning);
                                GetAgainTableID(TableCurrent.TableID);
                                return;
                            });
                            IsBusy = false;
                            return;
                        }
                        var dataFindReceipt = JsonConvert.DeserializeObject<RootFindReceipt>(result);
                        // The remaining handling runs on the main thread, so dialogs and
                        // navigation happen there.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            IsBusy = false;
                            //Kiem tra khong co data
                            if (dataResult == null || (dataResult.ERROR_TABLE != null && dataResult.ERROR_TABLE.Count > 0))
                            {
                                _AutoSubmit_ChangeLocation = false;
                                // Error SER0008 with Retry set reloads the recalled receipt by ID,
                                // unless the receipt popup is visible. Without a recalled receipt,
                                // the screen is disposed and the user is navigated back.
                                if (dataResult.ERROR_TABLE[0].ErrorCode == "SER0008" && dataResult.ERROR_TABLE[0].Retry == true)
                                {
                                    await _dialogService.ShowDialog("The order has been changed from other workstation. It will be refreshed now. Please contact the staff to diagnose and fix the problem", "Warning", "OK", eMessage.Warning);
                                    if (findReceiptFromRecall != null && findReceiptFromRecall.SaleReceipts != null && findReceiptFromRecall.SaleReceipts.Count > 0)
                                    {
                                        Device.BeginInvokeOnMainThread(() =>
                                        {
                                            if (!popupShowSaleReceiptVisible)
                                            {
                                                GetAgainSaleReceipt(findReceiptFromRecall.SaleReceipts[0].SaleReceiptID);
                                            }
                                        });
                                        ;
                                        return;
                                    }
                                    else
                                    {
                                        OnDispose();
                                        //Set lại Employee đăng nhập
                                        if (IsCallFromSelfOrder)
                                        {
                                            // For self-order, the signed-in employee is cleared
                                            // before leaving.
                                            AppSettings.Employee = null;
                                        }
                                        await _navigationService.NavigateBackAsync();
                                    }
                                }
                                else
                                {
                                    // Any other error restores the send button and shows the error
                                    // dialog.
                                    ButtonSendVisible = true;
                                    await _dialogService.ShowDialog("An error occurred when sending the order to the store. Please contact the staff to diagnose and fix the problem", "Technical Problem", "Diagnose and fix problems", eMessage.Error);
                                    return;
                                }
                            }
                            else
                            {
                                //Kiểm tra nếu resõtore lại thì không thay đổi dữ liệu
                                AppSettings._IsOpened_DoubleClick = false;
                                // For self-order, the returned receipt becomes
                                // findReceiptFromRecall and is marked CallFromSelfOrder, and the
                                // screen stays open. Because of this, the next submit from
                                // ResultSubmit uses updateReceipt instead of newReceipt.
                                if (IsCallFromSelfOrder)
                                {
                                    findReceiptFromRecall = dataFindReceipt;
                                    this.findReceiptFromRecall.CallFromSelfOrder = true;
                                    SetAgainSaleReceipt();
                                    await _dialogService.ShowDialog(constMessage.SalesOrder_Message_Send_Success, "Success", "Continue", eMessage.Success);
                                }
                                else if (_AutoSubmit_ChangeLocation)
                                {
                                    string message = constMessage.SalesOrder_Message_Send_Success;
                                    try
                                    {
                                        if (_CallFromFullService == true)
                                        {
                                            message = String.Format("Successfully Change Location - Ticket #{0} from “{1}” was changed to “{2}”.", findReceiptFromRecall.SaleReceipts[0].SaleReceiptNumber, TableOld.TableName, TableCurrent.TableName);
                                        }
                                        else
                                        {
                                            message = String.Format("Successfully Change Location - Ticket #{0} was changed to “{1}”.", findReceiptFromRecall.SaleReceipts[0].SaleReceiptNumber, TableCurrent.TableName);
                                        }
                                    }
                                    catch { }
                                    await _dialogService.ShowDialog(message, "Success", "Continue", eMessage.Success);
                                    OnDispose();
                                    await _navigationService.NavigateBackAsync();
                                }
                                else
                                {
                                    // The plain path shows a toast, disposes the screen and
                                    // navigates back.
                                    _dialogService.ShowToast("Successfully");
                                    OnDispose();
                                    await _navigationService.NavigateBackAsync();
                                }
                            }
                        });
                    }
                    catch (Exception ex)
                    {
                        // An exception on the thread re-enables sending and is logged; the user
                        // sees no dialog.
                        IsBusy = false;
                        ButtonSendVisible = true;
                        MireTraOderLogger.Error("SubmitSaleReceipt on SalesViewModel", ex);
                    }
                })
                { IsBackground = true };
                // Start returns at once; the work above completes later on the background thread.
                thread.Start();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("SubmitSaleReceipt on SalesViewModel", ex);
            }
        }

        /// <summary>
        /// Fills the DataSet with named tables, each set from one object or list. Waiters,
        /// SessionID, Workstation, SaleReceipts and SaleReceiptDetails are always added. NewDeleted
        /// is added only when there are such lines, and SelfOrder and Receipt only in self-order
        /// mode.
        /// </summary>
        private void InitDatasetForSubmit(DataSet dataSet)
        {
            // add EmployeeID - số PIN - hoặc selforder
            var waristbuilder = new Waiters { EmployeeID = AppSettings.Employee != null ? AppSettings.Employee.EmployeeID.ToString() : AppSettings.SelfOrder?.EmployeeID.ToString() };

            // add SessionID - ID phiên làm việc
            var currentSession = AppSettings.GetSession();
            //add workstation
            var workstation = AppSettings.GetWorkstation();

            // add dữ liệu
            SaleReceipts saleReceipts = GetSaleReceipts();
            // Current detail lines, plus a separate list returned by
            // GetSaleReceiptDetails_NewDeleted that goes into its own table.
            List<SaleReceiptDetails> salereceiptDetails = GetSaleReceiptDetails();
            List<SaleReceiptDetails> lstNewDeleted = GetSaleReceiptDetails_NewDeleted();

            // Each new DataTable() is replaced right away by the conversion result; only the name
            // assignment after each call matters.
            DataTable itemTable = new DataTable();
            itemTable = ConvertObjectVsDataTable.ObjectToDataTable(waristbuilder);
            itemTable.TableName = "Waiters";
            dataSet.Tables.Add(itemTable);

            itemTable = new DataTable();
            itemTable = ConvertObjectVsDataTable.ObjectToDataTable(currentSession);
            itemTable.TableName = "SessionID";
            dataSet.Tables.Add(itemTable);

            itemTable = new DataTable();
            itemTable = ConvertObjectVsDataTable.ObjectToDataTable(workstation);
            itemTable.TableName = "Workstation";
            dataSet.Tables.Add(itemTable);

            itemTable = new DataTable();
            itemTable = ConvertObjectVsDataTable.ObjectToDataTable(saleReceipts);
            itemTable.TableName = "SaleReceipts";
            dataSet.Tables.Add(itemTable);

            itemTable = new DataTable();
            itemTable = ConvertObjectVsDataTable.ListObjectToDataTable(salereceiptDetails);
            itemTable.TableName = "SaleReceiptDetails";
            dataSet.Tables.Add(itemTable);

            if (lstNewDeleted != null && lstNewDeleted.Count > 0)
            {
                itemTable = new DataTable();
                itemTable = ConvertObjectVsDataTable.ListObjectToDataTable(lstNewDeleted);
                itemTable.TableName = "NewDeleted";
                dataSet.Tables.Add(itemTable);
            }
            if (IsCallFromSelfOrder)
            {
                itemTable = new DataTable();
                // A one-row table whose IsSelfOrder value is always true here, since this block
                // runs only in self-order mode.
                itemTable.TableName = "SelfOrder";
                itemTable.Columns.Add("IsSelfOrder", typeof(bool));
                var dr = itemTable.NewRow();
                dr["IsSelfOrder"] = IsCallFromSelfOrder;
                itemTable.Rows.Add(dr);
                dataSet.Tables.Add(itemTable);

                itemTable = new DataTable();
                itemTable.TableName = "Receipt";
                itemTable.Columns.Add("id", typeof(string));
                itemTable.Columns.Add("WorkstationID", typeof(string));
                itemTable.Columns.Add("WorkstationName", typeof(string));
                var drReceipt = itemTable.NewRow();
                //Chèn dòng code hardcode để hiểu giữa selfOrder và sale Admintable
                drReceipt["id"] = string.Empty;
                drReceipt["WorkstationID"] = AppSettings.WorkStation?.WorkstationID;
                drReceipt["WorkstationName"] = AppSettings.WorkStation?.WorkstationName;
                itemTable.Rows.Add(drReceipt);
                dataSet.Tables.Add(itemTable);
            }
        }

        /// <summary>
        /// Serializes the whole DataSet to JSON with Newtonsoft and posts it through the platform
        /// IRequestService.
        /// </summary>
        private async Task<string> ResultSubmit(DataSet dataSet)
        {
            var dataReceiptParam = JsonConvert.SerializeObject(dataSet);
            sTargetFacade = "Receipt";
            sTargetAction = "newReceipt";
            // The request is updateReceipt when a recalled receipt with a non-null SaleReceipts
            // list exists; otherwise it is newReceipt.
            if (findReceiptFromRecall != null && findReceiptFromRecall.SaleReceipts != null)
            {
                sTargetAction = "updateReceipt";
            }

            //the new way processing
            dsParamsNew = dataReceiptParam;

            return await DependencyService.Get<IRequestService>().NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew);
        }
    }
}
