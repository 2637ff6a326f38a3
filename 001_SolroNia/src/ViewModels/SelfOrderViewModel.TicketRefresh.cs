/*
 * Reloads one sale receipt from the receipt service and decides how the self-order screen
 * continues. The service's JSON is deserialized and only the first receipt is checked: first its
 * transaction status, then a lock held by another workstation, then a discount. Two local flags
 * carry that decision into a final main-thread block, which resets entry data, reopens the ticket
 * through findReceiptFromRecall, or does neither. The method is async void, so callers cannot
 * await it or catch its exceptions.
 */
using SolroNia.Model.Class;
using SolroNia.Model.CustomObject;
using SolroNia.Utility;
using SolroNia.Utility.Enum;
using SolroNia.ViewModels.Base;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Prism.Navigation;
using Syncfusion.SfNumericTextBox.XForms;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SolroNia.ViewModels
{
    public partial class SelfOrderViewModel : ViewModelBase
    {
        /// <summary>
        /// Reloads one receipt by ID from the server and chooses one outcome: warn on a connection
        /// failure, reload the split or finished receipt, warn on a lock or discount, or reopen the
        /// ticket. IsBusy is cleared on every path.
        /// </summary>
        private async void RefreshInBackground(string SaleReceiptID)
        {
            // Set when a FIN or CANR receipt has no current table, or when no receipt came back;
            // the final block then calls InitDataEmtry.
            bool _error = false;
            // Set after a reload call is queued, so the final block does not also reopen the
            // ticket.
            bool _skipReopen = false;
            var resultReceipt = new Model.RootObject.RootFindReceipt();
            // The result is either JSON or the text of eConnection.ERROR, so it is compared as a
            // string before deserializing.
            var tmpstr = receiptService.FindReceiptById(SaleReceiptID);
            if (tmpstr == eConnection.ERROR.ToString())
            {
                IsBusy = false;
                await _dialogService.ShowDialog(Utility.Const.constConnection.CheckServer, "Warning", "OK", Utility.Enum.eMessage.Warning);
                return;
            }

            // A null result or an empty SaleReceipts list falls through to the failure dialog
            // below.
            resultReceipt = JsonConvert.DeserializeObject<Model.RootObject.RootFindReceipt>(tmpstr);
            if (resultReceipt != null && resultReceipt.SaleReceipts != null && resultReceipt.SaleReceipts.Count > 0)
            {
                // Only the first returned receipt is checked; any others are ignored.
                var sl = resultReceipt.SaleReceipts[0];
                //refresh sr if status is finish


                if (resultReceipt.SaleReceipts[0].TransactionStatusID == eTransactionStatus.FIN || resultReceipt.SaleReceipts[0].TransactionStatusID == eTransactionStatus.CANR)
                {
                    if (TableCurrent != null
                        && !string.IsNullOrEmpty(TableCurrent.TableID))
                    {
                        // Reloads by the requested ID, while the SLIPT branch reloads by the ID on
                        // the returned receipt.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            GetSaleReceiptByRefSaleReceiptID(SaleReceiptID);
                        });
                        _skipReopen = true;
                    }
                    else
                    {
                        // A finished or cancelled ticket with no current table is handled like a
                        // failed lookup.
                        _error = true;
                    }
                }
                else if (resultReceipt.SaleReceipts[0].TransactionStatusID == eTransactionStatus.SLIPT)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        GetSaleReceiptByRefSaleReceiptID(resultReceipt.SaleReceipts[0].SaleReceiptID);
                    });
                    _skipReopen = true;
                }
                else if (sl.IsOpen && !string.IsNullOrEmpty(sl.WorkstationID)
                                   && sl.WorkstationID != Utility.AppSettings.WorkStation?.WorkstationID)
                {
                    // Reached only for an open receipt whose workstation ID is non-empty and
                    // differs from this station's. Neither flag is set, so the ticket is still
                    // reopened after the warning.
                    var msg = $"Ticket {sl.SaleReceiptNumber} is locked by station {sl.WorkstationName}.\nEdit is not allowed for this ticket.";
                    await _dialogService.ShowDialog(msg, "Warning", "OK", Utility.Enum.eMessage.Warning);
                }
                else if (sl.TotalDiscountAmount > 0m)
                {
                    // Any discount above zero blocks the reopen. It is checked only after the lock
                    // branch, so a locked and discounted ticket shows only the lock warning.
                    var msg =
                        $"Discount is applied to this ticket. SOrder can't open a discounted ticket.\n Please use the main POS terminal to open this ticket.\n Useful tip: Only apply discount at the time customer want to pay";
                    await _dialogService.ShowDialog(msg, "Warning", "OK", Utility.Enum.eMessage.Warning);
                    // This is the only path that returns without reopening the
                    // ticket.
                    Device.BeginInvokeOnMainThread(() => { IsTicket = false; IsBusy = false; });
                    return;
                }
            }
            else
            {
                await _dialogService.ShowDialog("Refresh ticket faild", "Warning", "OK", Utility.Enum.eMessage.Warning);
                _error = true;
            }

            // Runs after the lock warning and after the FIN, CANR or SLIPT reload calls; the
            // reopen is skipped after the reload calls.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (_error)
                {
                    InitDataEmtry();
                }
                else if (!_skipReopen)
                {
                    findReceiptFromRecall = resultReceipt;
                    if (IsCallFromSelfOrder)
                    {
                        // The flag is only set here, never cleared.
                        findReceiptFromRecall.CallFromSelfOrder = true;
                    }
                    SetAgainSaleReceipt();
                }

                IsBusy = false;
            });
        }
    }
}
