/*
 * Reloads the sales page's ticket from the receipt service and applies hold status to groups of
 * item lines. RefreshTicket fetches a receipt by ID and routes by its state. A finished or
 * cancelled ticket on a table goes to GetAgainTableID, and a split ticket goes to
 * GetSaleReceiptByRefSaleReceiptID; both may call RefreshTicket again with another ID. A ticket
 * locked by another station or carrying a discount leaves the page; otherwise
 * findReceiptFromRecall is bound through SetAgainSaleReceipt, or InitDataEmtry starts an empty
 * ticket. The hold methods copy a status to every detail line sharing a GroupItemID, recompute
 * each line's color and send each line through UpdateItem_HoldSend.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Xamarin.Essentials;
using SolroNia.ViewModels.Base;

using Prism.Navigation;

using SolroNia.Utility;
using SolroNia.Utility.Enum;
using SolroNia.Utility.Const;


using SolroNia.Model;
using SolroNia.Model.Class;
using SolroNia.Model.RootObject;
using Xamarin.Forms;
using Rg.Plugins.Popup.Services;
using Syncfusion.SfDataGrid.XForms;
using Newtonsoft.Json;
using SolroNia.DatasetModels;
using SolroNia.Utility.Logs;

namespace SolroNia.ViewModels
{
    public partial class SalesViewModel : ViewModelBase
    {
        #region RefreshTickePage
        /// <summary>
        /// The table's ticket changed elsewhere: the table's open ticket (checkExistTableByID) is
        /// loaded again; a table without one starts an empty ticket.
        /// </summary>
        void GetAgainTableID(string TableID)
        {
            // Exceptions thrown by the lookup or the deserialization here are logged and
            // swallowed, leaving the page as it was.
            try
            {
                var open = JsonConvert.DeserializeObject<SaleReceiptDatasetModel>(receiptService.CheckExistTableByID(TableID));
                // Only the first receipt is taken; RefreshTicket runs all its checks again on it.
                if (open?.SaleReceipts != null && open.SaleReceipts.Count > 0)
                {
                    RefreshTicket(open.SaleReceipts[0].SaleReceiptID);
                    return;
                }
                // findReceiptFromRecall is cleared so no earlier found receipt stays set when the
                // empty ticket starts.
                findReceiptFromRecall = null;
                InitDataEmtry();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GetAgainTableID on SalesViewModel", ex);
            }
        }

        /// <summary>
        /// A split ticket: its one open part (GetSalesByRefSaleReceiptID) is loaded in its place;
        /// no part leaves an empty ticket.
        /// </summary>
        void GetSaleReceiptByRefSaleReceiptID(string RefSaleReceiptID)
        {
            try
            {
                var parts = JsonConvert.DeserializeObject<SaleReceiptDatasetModel>(receiptService.GetSalesByRefSaleReceiptID(RefSaleReceiptID));
                // A null result and an empty list both start an empty ticket; two or more parts
                // match neither branch and leave the current ticket as it is.
                if (parts?.SaleReceipts == null || parts.SaleReceipts.Count == 0)
                {
                    InitDataEmtry();
                }
                else if (parts.SaleReceipts.Count == 1)
                {
                    RefreshTicket(parts.SaleReceipts[0].SaleReceiptID);
                }
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GetSaleReceiptByRefSaleReceiptID on SalesViewModel", ex);
            }
        }

        /// <summary>
        /// Exceptions from this async void method don't reach its callers, and the page changes are
        /// queued with BeginInvokeOnMainThread or follow a dialog.
        /// </summary>
        public async void RefreshTicket(string SaleReceiptID)
        {
            // _error marks outcomes that end in an empty ticket instead of binding resultReceipt:
            // a finished or cancelled ticket with no current table, or no receipt found.
            bool _error = false;
            var resultReceipt = new RootFindReceipt();
            string result = receiptService.FindReceiptById(SaleReceiptID);
            // The service signals failure with the text of eConnection.ERROR, so the raw string is
            // compared before any JSON parsing; on a match only the dialog is shown and the page
            // keeps its data.
            if (result == eConnection.ERROR.ToString())
            {
                this.IsBusy = false;
                await _dialogService.ShowDialog(constConnection.CheckServer, "Warning", "OK", eMessage.Warning);
                return;
            }
            resultReceipt = JsonConvert.DeserializeObject<RootFindReceipt>(result);
            if (resultReceipt != null && resultReceipt.SaleReceipts != null && resultReceipt.SaleReceipts.Count > 0)
            {
                SaleReceipts receiptFind = resultReceipt.SaleReceipts[0];
                // A closed ticket isn't reloaded itself: with a current table, that table's open
                // ticket is looked up instead; without one, _error leads to an empty ticket below.
                if (resultReceipt.SaleReceipts[0].TransactionStatusID == eTransactionStatus.FIN || resultReceipt.SaleReceipts[0].TransactionStatusID == eTransactionStatus.CANR)
                {
                    if (TableCurrent != null && !string.IsNullOrEmpty(TableCurrent.TableID))
                    {
                        // IsBusy is cleared only after GetAgainTableID returns, which may already
                        // have started another RefreshTicket for the table's open receipt.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            GetAgainTableID(TableCurrent.TableID);
                            this.IsBusy = false;
                        });
                        return;
                    }
                    else
                        _error = true;
                }
                else if (resultReceipt.SaleReceipts[0].TransactionStatusID == eTransactionStatus.SLIPT)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // The split ticket's own ID is passed as the reference ID, so its single
                        // remaining part is loaded in its place.
                        GetSaleReceiptByRefSaleReceiptID(resultReceipt.SaleReceipts[0].SaleReceiptID);
                        this.IsBusy = false;
                    });
                    return;
                }
                else
                {
                    //Check Vertify
                    if (receiptFind.IsOpen == true && !string.IsNullOrEmpty(receiptFind.WorkstationID) && receiptFind.WorkstationID != AppSettings.WorkStation?.WorkstationID)
                    {
                        // A ticket held open by another workstation is not bound: after the warning
                        // the page is left, as for a discounted ticket. A blank WorkstationID, or a
                        // match with this station, skips the warning.
                        string notify = "Ticket " + receiptFind.SaleReceiptNumber + " is locked by station " + receiptFind.WorkstationName + ".\nEdit is not allowed for this ticket.";
                        // Navigation waits until the user closes the dialog, and OnDispose is
                        // called before NavigateBackAsync.
                        this.IsBusy = false;
                        await _dialogService.ShowDialog(notify, "Warning", "OK", eMessage.Warning);
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            OnDispose();
                            await _navigationService.NavigateBackAsync();
                        });
                        return;
                    }
                    else
                    {
                        // Reached only when the ticket isn't locked by another station; any
                        // positive TotalDiscountAmount, for example 0.01, blocks editing the same
                        // way.
                        if (receiptFind.TotalDiscountAmount > 0)
                        {
                            string notifyDiscount = "Discount is applied to this ticket. SOrder can't open a discounted ticket.\n Please use the main POS terminal to open this ticket.\n Useful tip: Only apply discount at the time customer want to pay";
                            this.IsBusy = false;
                            await _dialogService.ShowDialog(notifyDiscount, "Warning", "OK", eMessage.Warning);
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                OnDispose();
                                this.IsBusy = false;
                                await _navigationService.NavigateBackAsync();
                            });
                            return;
                        }
                    }
                }
            }
            else
            {
                // The reply wasn't ERROR but held no receipt (null object, null list or empty
                // list); the dialog comes first, then the ticket is reset below.
                this.IsBusy = false;
                await _dialogService.ShowDialog("Refresh ticket faild", "Warning", "OK", eMessage.Warning);
                _error = true;
            }
            // Runs after every path that did not return early; the finished branch with a table
            // and the split branch return early, so only the other paths reach
            // SetAgainSaleReceipt with the found receipt unless _error was set.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (_error)
                {
                    InitDataEmtry();
                }
                else
                {
                    // The found receipt is stored first because SetAgainSaleReceipt is called
                    // right after with no receipt argument.
                    findReceiptFromRecall = resultReceipt;
                    SetAgainSaleReceipt(false);
                }
                this.IsBusy = false;
            });
        }
        #endregion

        #region Hold item
        async void ActionHoldItemSaveData()
        {
            #region Extend function to update.
            // Each pre-hold entry stands for its whole group: its status and hold times are copied
            // to every detail line with the same GroupItemID. If two entries share a group, the
            // later entry's values remain.
            foreach (ItemViewModel itemHold in ListItemPreHold)
            {
                List<ItemViewModel> listItemGroup = ListSaleReceiptDetails.Where((ItemViewModel o) => o.GroupItemID == itemHold.GroupItemID).ToList();
                if (listItemGroup != null && listItemGroup.Count > 0)
                {
                    foreach (ItemViewModel it in listItemGroup)
                    {
                        it.Status = itemHold.Status;
                        it.ItemHoldDateTime = itemHold.ItemHoldDateTime;
                        it.ItemHoldMinutes = itemHold.ItemHoldMinutes;
                        // Status 0 is handled as an unhold: the color is computed while the status
                        // reads UnHold, then the line is stored as Normal.
                        if (it.Status == 0)
                        {
                            it.Status = eItemStatus.UnHold;
                            it.BackgroundColorItem = it.SetBackgroundColorItem();
                            it.Status = eItemStatus.Normal;
                        }
                        else
                        {
                            it.BackgroundColorItem = it.SetBackgroundColorItem();
                        }
                        // Called once per line, so a group of three lines sends three updates.
                        UpdateItem_HoldSend(it);
                    }
                }
            }
            #endregion
            // The hold page is hidden after all groups are processed, and also when
            // ListItemPreHold is empty.
            pageSetHoldItemVisible = false;
        }

        async void SetGroupItemHoldStatus(ItemViewModel _Item, int status)
        {
            // Every line sharing _Item's GroupItemID gets the same status, _Item included when it
            // is in ListSaleReceiptDetails.
            List<ItemViewModel> listItemGroup = ListSaleReceiptDetails.Where((ItemViewModel o) => o.GroupItemID == _Item.GroupItemID).ToList();
            if (listItemGroup != null && listItemGroup.Count > 0)
            {
                foreach (ItemViewModel item in listItemGroup)
                {
                    item.Status = status;
                    // Setting Hold starts the hold clock: ItemHoldDateTime becomes now and
                    // ItemHoldMinutes restarts at 0.
                    if (item.Status == eItemStatus.Hold)
                    {
                        item.ItemHoldDateTime = DateTime.Now;
                        item.ItemHoldMinutes = 0;
                    }
                    // The color is set while Status still holds the requested value; for UnHold it
                    // is computed from UnHold, and only then is the line reset to Normal with a
                    // fresh hold time.
                    item.BackgroundColorItem = item.SetBackgroundColorItem();
                    if (status == eItemStatus.UnHold)
                    {
                        item.Status = eItemStatus.Normal;
                        item.ItemHoldDateTime = DateTime.Now;
                        item.ItemHoldMinutes = 0;
                    }
                    UpdateItem_HoldSend(item);
                }
            }
        }
        #endregion
    }
}
