/*
 * Turns a sold item's forced modifiers into receipt-detail lines, and sends the finished receipt
 * to the store. AddItemForceModifier builds one ItemViewModel per forced modifier under the
 * parent's GroupItemID, places it in ListSaleReceiptDetails by group and level, drops lines whose
 * quantity is zero or less, and then recomputes totals. SubmitSaleReceipt checks for re-entry,
 * then works on a background thread: it builds a DataSet, blocks on ResultSubmit, reads the JSON
 * reply, and moves UI work to the main thread. On success it calls FinishReceipt, which either
 * resets the screen for a new ticket or navigates away, depending on AppSettings.RememberMe and
 * how the page was opened. IsBusy, ButtonSendVisible and _AutoSubmit_ChangeLocation are shared
 * across these steps.
 */
using SolroNia.Models;
using SolroNia.Model;
using SolroNia.Model.CustomObject;
using SolroNia.Model.RootObject;
using SolroNia.Services.Data;
using SolroNia.Utility;
using SolroNia.Utility.Const;
using SolroNia.Utility.Common;
using SolroNia.Utility.Enum;
using SolroNia.Utility.Logs;
using SolroNia.ViewModels.Base;
using Prism.Navigation;
using Syncfusion.SfNumericTextBox.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Threading;
using Const = SolroNia.Utility.Const;
namespace SolroNia.ViewModels
{
    public partial class SalesViewModel : ViewModelBase
    {

        #region METHOD

        #region DATA SAP TO LINE
        /// <summary>
        /// Expands the forced modifiers of itemView into receipt lines that share its GroupItemID.
        /// With IsAddItem set, the parent is first refreshed from the master item list and added to
        /// the receipt, and each modifier is added through UpdateSaleReceiptDetails. Without it, a
        /// modifier that already has a line (same group, item and level) is updated in place and
        /// keeps that line's discount; a new one is inserted next to its group.
        /// </summary>
        private void AddItemForceModifier(ItemViewModel itemView, bool IsAddItem = false)
        {
            try
            {
                // itemCopy drives the modifier loop, and its Quantity multiplies the per-item
                // modifier quantities. In the add path it is taken again after the refresh, so it
                // carries the clamped quantity and the master prices.
                var itemCopy = itemView.ShallowCopy();
                // Captured before any changes, so that every modifier line is tied to the parent's
                // group. All later lookups and removals match on this value together with ItemID
                // and LevelID.
                var GroupItemIDTemp = itemView.GroupItemID;

                if (IsAddItem)
                {
                    // If the item is missing from the master list, the method returns at once: no
                    // lines are added, and neither the selection nor the totals change.
                    var allItem = ObjectStatic.QOrderDBStatic.ListAllItem.FirstOrDefault(o => o.ItemID == itemView.ItemID);
                    if (allItem == null)
                        return;

                    itemView.ItemNameModify = itemView.ItemName = allItem.ItemName;
                    itemView.DepartmentID = allItem.DepartmentID;
                    itemView.RegularPriceModify = itemView.RegularPrice = allItem.RegularPrice;
                    itemView.Taxable = allItem.Taxable;
                    // Clamps the quantity to at least 1. For example, 0 or -2 become 1, while 3
                    // stays 3.
                    itemView.Quantity = itemView.Quantity < 1 ? 1 : itemView.Quantity;
                    itemView.VisibleImageMinus = true;
                    itemView.VisibleQuantity = true;
                    // Discounts are reset to zero before CaculatorDiscountForItemModel runs, so
                    // the line starts undiscounted. The amount is then Quantity ×
                    // RegularPriceModify − SumDiscountAmount, for example 2 × 4.50 − 0 = 9.00.
                    itemView.ItemDiscountRate = decimal.Zero;
                    itemView.ItemDiscountValue = decimal.Zero;
                    CaculatorDiscountForItemModel(itemView);
                    itemView.TotalAmount = itemView.Quantity * itemView.RegularPriceModify - itemView.SumDiscountAmount;
                    itemView.PriceInitial = "P";
                    itemView.TotalTax = Calculator_TotalTaxForItem(itemView);
                    itemView.Attribute = "F";
                    itemView.IsExistsReceipt = false;
                    itemView.IsModifierCombine = allItem.IsModifierCombine ?? false;
                    itemCopy = itemView.ShallowCopy();
                    // The parent enters the receipt details before any of its modifier lines are
                    // processed.
                    UpdateSaleReceiptDetails(itemCopy, true);
                    UpdateListItemAll(itemView);
                }

                var tempLstForceModifier = new List<ItemViewModel>();

                // Only forced modifiers are taken, in ascending LevelID order. The ToList calls
                // take a snapshot before the loop starts.
                foreach (var modifierViewModel in itemCopy.SubItemForcedModifierViewModels.Where(o => o.IsForceModifier).ToList().OrderByDescending(o => o.IsForceModifier).ThenBy(o => o.LevelID).ToList())
                {
                    // A modifier whose SubItemID is not in the master item list is skipped without
                    // any message.
                    var item = ObjectStatic.QOrderDBStatic.ListAllItem.FirstOrDefault(o => o.ItemID == modifierViewModel.SubItemID);
                    if (item != null)
                    {
                        // Quantity rule: if QuantityForceModifier is below 1, the modifier's own
                        // Quantity is used. Otherwise it is QuantityForceModifier times the parent
                        // quantity, for example 2 per item × 3 items = 6. Taxable comes from the
                        // parent.
                        var modifier = new ItemViewModel
                        {
                            ItemID = item.ItemID,
                            GroupItemID = GroupItemIDTemp,
                            ItemName = modifierViewModel.ItemName,
                            ItemNameModify = modifierViewModel.ItemNameModify,
                            DepartmentID = item.DepartmentID,
                            RegularPriceModify = modifierViewModel.RegularPrice,
                            RegularPrice = modifierViewModel.RegularPrice,
                            LevelID = modifierViewModel.LevelID,
                            QuantityForceModifier = modifierViewModel.QuantityForceModifier,
                            Quantity = modifierViewModel.QuantityForceModifier < 1 ? modifierViewModel.Quantity : modifierViewModel.QuantityForceModifier * itemCopy.Quantity,
                            VisibleImageMinus = true,
                            VisibleQuantity = true,
                            Taxable = itemView.Taxable,
                        };

                        // Same pricing steps as for the parent: no discount, then amount =
                        // quantity × price − SumDiscountAmount. For example, 6 × 1.00 − 0 = 6.00.
                        modifier.ItemDiscountRate = decimal.Zero;
                        modifier.ItemDiscountValue = decimal.Zero;
                        CaculatorDiscountForItemModel(modifier);
                        modifier.TotalAmount = modifier.Quantity * modifier.RegularPriceModify - modifier.SumDiscountAmount;

                        // Tax code, status and background colour come from the parent, so the
                        // modifier line is taxed and shown the same way as the item it belongs to.
                        modifier.TaxCodeID = itemView.TaxCodeID;
                        modifier.IsForceModifierWhenRecall = true;
                        modifier.PriceInitial = modifierViewModel.PriceInitial;
                        modifier.TotalTax = Calculator_TotalTaxForItem(modifier);
                        modifier.Attribute = modifierViewModel.Attribute;
                        modifier.Status = itemView.Status;
                        modifier.BackgroundColorItem = itemView.BackgroundColorItem;
                        modifier.IsModifierCombine = modifierViewModel.IsModifierCombine;
                        // Every built modifier is collected here, whatever its quantity, and the
                        // two passes after this loop walk the list again.
                        tempLstForceModifier.Add(modifier);

                        // A quantity of zero or less hides the quantity controls and removes any
                        // receipt line with the same group, item and level.
                        if (modifier.Quantity <= 0)
                        {
                            modifier.Quantity = 0;
                            modifier.VisibleImageMinus = false;
                            modifier.VisibleQuantity = false;
                            var gettedItem = ListSaleReceiptDetails.Where(o => o.GroupItemID == modifier.GroupItemID && o.ItemID == modifier.ItemID && o.LevelID == modifier.LevelID).FirstOrDefault();
                            if (gettedItem != null)
                            {
                                ListSaleReceiptDetails.Remove(gettedItem);
                            }
                        }
                        else
                        {
                            if (IsAddItem)
                            {
                                UpdateSaleReceiptDetails(modifier, true);
                            }
                            else
                            {
                                // For an existing line, its discount rate and value are kept and
                                // the amount and tax are recomputed for the new quantity. For
                                // example, if SumDiscountAmount comes to 0.50, then 6 × 1.00 −
                                // 0.50 = 5.50.
                                var item_temp = ListSaleReceiptDetails.Where(o => o.GroupItemID == modifier.GroupItemID && o.ItemID == modifier.ItemID && o.LevelID == modifier.LevelID).FirstOrDefault();
                                if (item_temp != null)
                                {
                                    modifier.ItemDiscountRate = item_temp.ItemDiscountRate;
                                    modifier.ItemDiscountValue = item_temp.ItemDiscountValue;
                                    CaculatorDiscountForItemModel(modifier);
                                    modifier.TotalAmount = modifier.Quantity * modifier.RegularPriceModify - modifier.SumDiscountAmount;
                                    modifier.TotalTax = Calculator_TotalTaxForItem(modifier);
                                    UpdateItem(modifier);
                                }
                                else
                                {
                                    // Finds where to insert a new modifier. The first choice is
                                    // after the last line of the same group and level. If there is
                                    // none, it goes after the last line in the group with a lower
                                    // LevelID, then after the group's IsItemGroup line. If none of
                                    // these exist, the modifier is appended at the end.
                                    var itemTemp = ListSaleReceiptDetails.LastOrDefault(o => o.GroupItemID == modifier.GroupItemID && o.LevelID == modifier.LevelID);
                                    int index = -1;
                                    if (itemTemp != null)
                                    {
                                        index = ListSaleReceiptDetails.IndexOf(itemTemp);
                                    }
                                    else
                                    {
                                        // Levels are compared as strings, so with lines at levels
                                        // "1" and "2" a modifier at "3" goes after the last of
                                        // those lines in list order. The null-or-empty checks keep
                                        // CompareTo from running on a missing level.
                                        itemTemp = ListSaleReceiptDetails.LastOrDefault(o => o.GroupItemID == modifier.GroupItemID && !string.IsNullOrEmpty(o.LevelID) && !string.IsNullOrEmpty(modifier.LevelID) && o.LevelID.CompareTo(modifier.LevelID) == -1);
                                        if (itemTemp != null)
                                        {
                                            index = ListSaleReceiptDetails.IndexOf(itemTemp);
                                        }
                                        else
                                        {
                                            itemTemp = ListSaleReceiptDetails.FirstOrDefault(o => o.GroupItemID == modifier.GroupItemID && o.IsItemGroup);
                                            if (itemTemp != null)
                                            {
                                                index = ListSaleReceiptDetails.IndexOf(itemTemp);
                                            }
                                        }
                                    }
                                    // An index of -1 means no anchor line was found. Otherwise the
                                    // pre-increment puts the modifier directly after the anchor.
                                    if (index == -1)
                                    {
                                        ListSaleReceiptDetails.Add(modifier);
                                    }
                                    else
                                    {
                                        ListSaleReceiptDetails.Insert(++index, modifier);
                                    }
                                }
                            }
                        }
                    }
                }

                // Runs after the first loop finishes. Each collected modifier with a quantity of
                // zero or less is cleared, and any matching line is removed from the receipt.
                foreach (var modifier in tempLstForceModifier.Where(o => o.Quantity <= 0))
                {
                    if (modifier.Quantity <= 0)
                    {
                        modifier.Quantity = 0;
                        modifier.VisibleImageMinus = false;
                        modifier.VisibleQuantity = false;
                        var gettedItem = ListSaleReceiptDetails.Where(o => o.GroupItemID == modifier.GroupItemID && o.ItemID == modifier.ItemID && o.LevelID == modifier.LevelID).FirstOrDefault();
                        if (gettedItem != null)
                        {
                            ListSaleReceiptDetails.Remove(gettedItem);
                        }
                    }
                }
                // Collected modifiers with a positive quantity go through the same add, update or
                // insert rules. A modifier inserted by the first loop now matches the group, item
                // and level lookup, so here it takes the update branch.
                foreach (var modifier in tempLstForceModifier.Where(o => o.Quantity > 0))
                {
                    if (IsAddItem)
                    {
                        UpdateSaleReceiptDetails(modifier, true);
                    }
                    else
                    {
                        var item_temp = ListSaleReceiptDetails.Where(o => o.GroupItemID == modifier.GroupItemID && o.ItemID == modifier.ItemID && o.LevelID == modifier.LevelID).FirstOrDefault();
                        if (item_temp != null)
                        {
                            modifier.ItemDiscountRate = item_temp.ItemDiscountRate;
                            modifier.ItemDiscountValue = item_temp.ItemDiscountValue;
                            CaculatorDiscountForItemModel(modifier);
                            modifier.TotalAmount = modifier.Quantity * modifier.RegularPriceModify - modifier.SumDiscountAmount;
                            modifier.TotalTax = Calculator_TotalTaxForItem(modifier);
                            UpdateItem(modifier);
                        }
                        else
                        {
                            var itemTemp = ListSaleReceiptDetails.LastOrDefault(o => o.GroupItemID == modifier.GroupItemID && o.LevelID == modifier.LevelID);
                            int index = -1;
                            if (itemTemp != null)
                            {
                                index = ListSaleReceiptDetails.IndexOf(itemTemp);
                            }
                            else
                            {
                                itemTemp = ListSaleReceiptDetails.LastOrDefault(o => o.GroupItemID == modifier.GroupItemID && !string.IsNullOrEmpty(o.LevelID) && !string.IsNullOrEmpty(modifier.LevelID) && o.LevelID.CompareTo(modifier.LevelID) == -1);
                                if (itemTemp != null)
                                {
                                    index = ListSaleReceiptDetails.IndexOf(itemTemp);
                                }
                                else
                                {
                                    itemTemp = ListSaleReceiptDetails.FirstOrDefault(o => o.GroupItemID == modifier.GroupItemID && o.IsItemGroup);
                                    if (itemTemp != null)
                                    {
                                        index = ListSaleReceiptDetails.IndexOf(itemTemp);
                                    }
                                }
                            }
                            if (index == -1)
                            {
                                ListSaleReceiptDetails.Add(modifier);
                            }
                            else
                            {
                                ListSaleReceiptDetails.Insert(++index, modifier);
                            }
                        }
                    }
                }

                // Keeps non-forced entries, plus forced entries with Quantity > 0 (&& binds
                // tighter than ||). Forced entries come first, then the rest by LevelID. Both
                // itemCopy and itemView get new collections.
                itemCopy.SubItemForcedModifierViewModels = new ObservableCollection<SubItemViewModel>
                    (itemCopy.SubItemForcedModifierViewModels.Where(o => o.Quantity > 0 && o.IsForceModifier || !o.IsForceModifier).OrderByDescending(o => o.IsForceModifier).ThenBy(p => p.LevelID));
                itemView.SubItemForcedModifierViewModels = new ObservableCollection<SubItemViewModel>
                    (itemView.SubItemForcedModifierViewModels.Where(o => o.Quantity > 0 && o.IsForceModifier || !o.IsForceModifier).OrderByDescending(o => o.IsForceModifier).ThenBy(p => p.LevelID));


                // The selection is cleared and the totals are recomputed because the receipt lines
                // have changed.
                SaleReceiptSelectedItem = null;
                UpdateTotaldetail();
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown. Any lines added or removed before the
                // failure stay as they are.
                MireTraOderLogger.Error("AddItemForceModifier on SalesViewModel", ex);
            }
        }

        /// <summary>
        /// Sends the current receipt. If obj is the boolean true, the guest check of the sent
        /// ticket is printed after a successful send.
        /// </summary>
        void SubmitSaleReceipt(object obj)
        {
            try
            {
                // The IsBusy check and the double-click check both stop a second submit while one
                // is running. IsBusy is set here and cleared on the exit paths below.
                if (IsBusy)
                    return;

                //double click
                if (AppSettings.CheckIsOpened_DoubleClick())
                    return;

                IsBusy = true;
                // An empty or null receipt never starts the thread: an error dialog is shown and
                // IsBusy is released.
                if (ListSaleReceiptDetails == null || ListSaleReceiptDetails.Count == 0)
                {
                    IsBusy = false;
                    _dialogService.ShowDialog(Const.constMessage.UnknowErrorSendOrder, "Technical Problem", "Diagnose and fix problems", eMessage.Error);
                    return;
                }
                // The Send button is hidden while the request is in flight. It is shown again
                // after a connection error, an error reply or an exception.
                ButtonSendVisible = false;

                // The work runs on a background thread because ResultSubmit(...).Result blocks.
                // Steps that change the screen after the reply are moved to the main thread with
                // BeginInvokeOnMainThread.
                new Thread(new ThreadStart(() =>
                {
                    try
                    {
                        // If the menu schedule check fails, the send stops before any data is
                        // built.
                        if (CheckMenuScheduler() == false)
                        {
                            IsBusy = false;
                            return;
                        }
                        CheckLicenseDataTable();

                        //neu la ticket full mode, thi cap nhat  sale_receipt_id thanh O
                        if (_IsTicketCLO == true)
                        {
                            // For this ticket mode, the status of the recalled receipt is updated
                            // on the server before the DataSet is built. The first recalled
                            // receipt is used.
                            receiptService.UpdateSaleReceiptToOPER(findReceiptFromRecall.SaleReceipts[0].SaleReceiptID);
                        }
                        // InitDatasetForSubmit fills the DataSet, and ResultSubmit sends it and
                        // returns the raw JSON reply.
                        DataSet data = new DataSet();
                        InitDatasetForSubmit(data);


                        string result_data = ResultSubmit(data).Result;


                        // The string form of eConnection.ERROR is how a failed connection is
                        // reported, so no JSON is parsed in that case.
                        if (result_data == eConnection.ERROR.ToString())
                        {
                            IsBusy = false;
                            ButtonSendVisible = true;
                            _dialogService.ShowDialog(Const.constConnection.CheckServer, "Warning", "OK", eMessage.Warning);
                            return;
                        }

                        // The same JSON is read twice: here as RootResultReceipt for the status
                        // tables, and at the RootFindReceipt line to get the saved receipt ID.
                        var dataResult = JsonConvert.DeserializeObject<RootResultReceipt>(result_data);
                        // A TableExists reply is handled only when a table is open. The ticket for
                        // that table is reloaded with GetAgainTableID. The return inside the
                        // lambda only ends the lambda; the one after it ends the thread.
                        if (dataResult != null && dataResult.TableExists != null && dataResult.TableExists.Count > 0 && dataResult.TableExists[0].Result == "TableExists" && TableCurrent != null)
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await _dialogService.ShowDialog("This ticket has been changed from other workstation. It will be refreshed now. Please check all the items and try again.", "Warning", "OK", eMessage.Warning);
                                GetAgainTableID(TableCurrent.TableID);
                                IsBusy = false;
                                return;
                            });
                            return;
                        }

                        var ojbRecept = JsonConvert.DeserializeObject<RootFindReceipt>(result_data);

                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            // A null reply or a non-empty ERROR_TABLE counts as failure.
                            // _AutoSubmit_ChangeLocation is cleared so that a later successful
                            // send does not show the location-change message.
                            if (dataResult == null || (dataResult.ERROR_TABLE != null && dataResult.ERROR_TABLE.Count > 0))
                            {
                                _AutoSubmit_ChangeLocation = false;

                                // The dataResult null check protects the index into ERROR_TABLE.
                                // On this code with Retry set, the page is disposed and the user
                                // leaves it instead of retrying in place.
                                if (dataResult != null && dataResult.ERROR_TABLE[0].ErrorCode == "SER0008" && dataResult.ERROR_TABLE[0].Retry == true)
                                {
                                    await _dialogService.ShowDialog("This ticket has been changed from other workstation. It will be refreshed now. Please check all the items and try again.", "Warning", "OK", eMessage.Warning);

                                    //Dispose
                                    OnDispose();

                                    // Nếu là DINING, quay trở về mà chưa cần login lại
                                    if (AppSettings.RememberMe == true)
                                    {
                                        await _navigationService.NavigateBackAsync();
                                    }
                                    else
                                    {
                                        //Quay về trang login
                                        await _navigationService.PopToRootAsync();
                                    }
                                    // IsBusy is released only after navigation has finished.
                                    IsBusy = false;
                                    return;
                                }

                                ButtonSendVisible = true;
                                IsBusy = false;
                                await _dialogService.ShowDialog("An error occurred when sending the order to the store. Please run diagnose and try again later", "Technical Problem", "Continue", eMessage.Error);
                                return;
                            }
                            // The double-click flag is reset only on this success path.
                            AppSettings._IsOpened_DoubleClick = false;

                            // Send & Print: the guest check of the ticket just sent.
                            if (obj is bool print && print)
                            {
                                // The receipt ID comes from the reply. If any link in the chain is
                                // missing, null is passed to PrintSentReceipt.
                                PrintSentReceipt(ojbRecept?.SaleReceipts?.FirstOrDefault()?.SaleReceiptID);
                            }
                            FinishReceipt();
                        });
                    }
                    catch (Exception ex)
                    {
                        IsBusy = false;
                        ButtonSendVisible = true;
                        MireTraOderLogger.Error("SubmitSaleReceipt on SalesViewModel", ex);
                    }
                }))
                { IsBackground = true }.Start();
            }
            catch (Exception ex)
            {
                IsBusy = false;
                MireTraOderLogger.Error("SubmitSaleReceipt on SalesViewModel", ex);
            }
        }

       
        /// <summary>
        /// Ends a successful send. After an automatic submit for a location change, a success
        /// dialog names the old and new tables. Otherwise the printed guest-check status is kept
        /// and a toast is shown. Both branches then either reset the page for the next ticket or
        /// leave it, depending on RememberMe and how the page was opened.
        /// </summary>
        private async void FinishReceipt()
        {
            if (_AutoSubmit_ChangeLocation == true)
            {
                // The flag is cleared first, so the change-location message is shown only once per
                // automatic submit.
                _AutoSubmit_ChangeLocation = false;
                //AutoSubmit message
                string message = Const.constMessage.SalesOrder_Message_Send_Success;
                try
                {
                    // When the old table has a name, the message gives both tables. Otherwise it
                    // gives only the new table.
                    if (!string.IsNullOrEmpty(TableOld?.TableName))
                    {
                        message = $"Changed Location - Ticket #{findReceiptFromRecall.SaleReceipts[0].SaleReceiptNumber} from “{TableOld.TableName}” was changed to “{TableCurrent.TableName}”.";
                    }
                    else
                    {
                        message = $"Changed Location - Ticket #{findReceiptFromRecall.SaleReceipts[0].SaleReceiptNumber} was changed to “{TableCurrent.TableName}”.";
                    }
                }
                catch (Exception ex)
                {
                    MireTraOderLogger.Error("SubmitSaleReceipt() _AutoSubmit_ChangeLocation", ex);

                }
                // IsBusy is released before the dialog. Navigation waits until the user closes the
                // dialog.
                IsBusy = false;
                await _dialogService.ShowDialog(message, "Success", "OK", eMessage.Success);
                if (AppSettings.RememberMe == true)
                {
                    if (IsCallFromToGo || IsCallFromOtherSaleType)
                    {
                        // The page stays open for the next ticket. TableCurrent is cleared so that
                        // ticket starts with no table.
                        TableCurrent = null;
                        if (IsCallFromToGo)
                        {
                            TicketName = "TO GO";
                            TicketNote = TicketName;

                            // A stored PreviousSaleType is restored and then cleared, so a
                            // temporary sale type lasts for one ticket only.
                            if (PreviousSaleType != null)
                            {
                                CurrentSaleType = PreviousSaleType;
                                Utility_Common.GetSaleTypeBySaleReceiptType(CurrentSaleType.SaleReceiptType);
                                PreviousSaleType = null;
                            }
                        }
                        else
                        {
                            if (PreviousSaleType != null)
                            {
                                TicketName = PreviousSaleType.TicketNote;
                                TicketNote = PreviousSaleType.TicketNote;
                                CurrentSaleType = PreviousSaleType;

                                //Lấy ra datachef
                                Utility_Common.GetSaleTypeBySaleReceiptType(CurrentSaleType.SaleReceiptType);

                                PreviousSaleType = null;
                            }
                            else
                            {
                                // With no previous sale type, the ticket name and note come from
                                // the current sale type.
                                TicketName = CurrentSaleType.TicketNote;
                                TicketNote = CurrentSaleType.TicketNote;
                            }
                        }
                        // Resets the page data so a new ticket can be entered without leaving the
                        // page.
                        InitDataEmtry();
                    }
                    else
                    {
                        // With RememberMe set, any other page origin disposes the page and goes
                        // back one page.
                        OnDispose();
                        await _navigationService.NavigateBackAsync();
                    }
                }
                else
                {
                    OnDispose();
                    // Without RememberMe, the stored token and employee are cleared after disposal
                    // and before navigation.
                    AppSettings.OAuth_Token = null;
                    AppSettings.Employee = null;
                    //Neu la to go hoac change sale type
                    if (IsCallFromToGo || IsCallFromOtherSaleType)
                    {
                        await _navigationService.PopToRootAsync();
                    }
                    else
                    {
                        await _navigationService.NavigateBackAsync();
                    }
                }
            }
            else
            {
                // Normal send path: the printed guest-check status is kept, then a short toast
                // replaces the dialog.
                KeepPrintedGuestCheckStatus();
                IsBusy = false;
                _dialogService.ShowToast("Successfully");
                // The navigation below matches the change-location branch above, case for case.
                if (AppSettings.RememberMe == true)
                {
                    if (IsCallFromToGo || IsCallFromOtherSaleType)
                    {
                        // Same reset as the change-location branch: clear the table, restore or
                        // keep the sale type, then reload the page data for the next ticket.
                        TableCurrent = null;
                        if (IsCallFromToGo)
                        {
                            TicketName = "TO GO";
                            TicketNote = TicketName;

                            if (PreviousSaleType != null)
                            {
                                CurrentSaleType = PreviousSaleType;
                                Utility_Common.GetSaleTypeBySaleReceiptType(CurrentSaleType.SaleReceiptType);
                                PreviousSaleType = null;
                            }
                        }
                        else
                        {
                            // A stored PreviousSaleType supplies the ticket name, note and sale
                            // type, and is then cleared.
                            if (PreviousSaleType != null)
                            {
                                TicketName = PreviousSaleType.TicketNote;
                                TicketNote = PreviousSaleType.TicketNote;
                                CurrentSaleType = PreviousSaleType;

                                //Lấy ra datachef
                                Utility_Common.GetSaleTypeBySaleReceiptType(CurrentSaleType.SaleReceiptType);

                                PreviousSaleType = null;
                            }
                            else
                            {
                                TicketName = CurrentSaleType.TicketNote;
                                TicketNote = CurrentSaleType.TicketNote;
                            }
                        }
                        InitDataEmtry();
                    }
                    else
                    {
                        // Dispose runs before navigating back, so the page state is released
                        // first.
                        OnDispose();
                        await _navigationService.NavigateBackAsync();
                    }
                }
                else
                {
                    // The session is cleared here as well. To-go and other sale-type orders return
                    // to the root page; any other order goes back one page.
                    OnDispose();
                    AppSettings.OAuth_Token = null;
                    AppSettings.Employee = null;
                    //Neu la to go hoac change sale type
                    if (IsCallFromToGo || IsCallFromOtherSaleType)
                    {
                        await _navigationService.PopToRootAsync();
                    }
                    else
                    {
                        await _navigationService.NavigateBackAsync();
                    }
                }
            }

        }

        #endregion

        #endregion

    }
}
