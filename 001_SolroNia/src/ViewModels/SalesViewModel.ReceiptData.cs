/*
 * Builds the DataSet that describes the current sale and submits it as a new or updated receipt.
 * InitDatasetForSubmit fills the caller's DataSet with named tables. It takes the header from
 * GetSaleReceipts and the lines from GetSaleReceiptDetails, and adds waiter, session and
 * workstation objects. ResultSubmit then serializes that DataSet to JSON and passes it to the
 * request service, so InitDatasetForSubmit must run first. Several view-model fields steer the
 * build: findReceiptFromRecall picks update over insert and supplies stored IDs,
 * ListSaleReceiptDetails is the source of the lines, and TableCurrent separates dine-in from
 * to-go.
 */
using Syncfusion.SfNumericTextBox.XForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Newtonsoft.Json;
using SolroNia.ViewModels.Base;
using SolroNia.Model;
using SolroNia.Models;
using SolroNia.Utility;
using SolroNia.Contracts.Base;
using SolroNia.Model.Class;
using SolroNia.ObjectStatic;
using SolroNia.Utility.Common;
using SolroNia.Utility.Enum;

namespace SolroNia.ViewModels
{
    public partial class SalesViewModel : ViewModelBase
    {
        /// <summary>
        /// Adds tables to the DataSet the caller passes in and returns nothing. The table names set
        /// here are the keys the receiving side reads.
        /// </summary>
        void InitDatasetForSubmit(DataSet dataSet)
        {
            // With no logged-in employee, a warning is queued on the UI thread. There it clears
            // IsBusy, shows the dialog and calls AutoBackHomeAsync, after BeginInvokeOnMainThread
            // has already returned to this method.
            if (AppSettings.Employee == null)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    IsBusy = false;

                    await _dialogService.ShowDialog("Login failed for user. Please try login again", "Warning", "OK", Utility.Enum.eMessage.Warning);

                    AutoBackHomeAsync();
                    return;
                });
            }

            // Waiters carries only the employee ID, as a string. The null-conditional gives a null
            // ID when no employee is set.
            var waiters = new Waiters() { EmployeeID = AppSettings.Employee?.EmployeeID.ToString() };
            var sessionModel = AppSettings.GetSession();
            var registerWorkstation = AppSettings.GetWorkstation();
            // The header and the lines are built separately from view-model state; neither call
            // reads the other's result.
            var saleReceipts = GetSaleReceipts();

            var receiptDetailsCurrent = GetSaleReceiptDetails();
            var saleReceiptDetails_NewDeleted = GetSaleReceiptDetails_NewDeleted();

            DataTable tbl = new DataTable();
            // ObjectToDataTable turns a single object into a table. ListObjectToDataTable, used
            // for the line lists below, takes a list instead.
            tbl = ConvertObjectVsDataTable.ObjectToDataTable(waiters);
            tbl.TableName = "Waiters";
            dataSet.Tables.Add(tbl);

            tbl = new DataTable();
            tbl = ConvertObjectVsDataTable.ObjectToDataTable(sessionModel);
            tbl.TableName = "SessionID";
            dataSet.Tables.Add(tbl);

            tbl = new DataTable();
            tbl = ConvertObjectVsDataTable.ObjectToDataTable(registerWorkstation);
            tbl.TableName = "Workstation";
            dataSet.Tables.Add(tbl);


            tbl = new DataTable();
            tbl = ConvertObjectVsDataTable.ObjectToDataTable(saleReceipts);
            tbl.TableName = "SaleReceipts";
            dataSet.Tables.Add(tbl);

            tbl = new DataTable();
            tbl = ConvertObjectVsDataTable.ListObjectToDataTable(receiptDetailsCurrent);
            tbl.TableName = "SaleReceiptDetails";
            dataSet.Tables.Add(tbl);

            //Collection Remove
            if (saleReceiptDetails_NewDeleted != null && saleReceiptDetails_NewDeleted.Count > 0)
            {
                // This table is added only when the list is non-null and non-empty. Otherwise the
                // DataSet holds five tables, so the receiver has to cope with NewDeleted being
                // absent.
                tbl = new DataTable();
                tbl = ConvertObjectVsDataTable.ListObjectToDataTable(saleReceiptDetails_NewDeleted);
                tbl.TableName = "NewDeleted";
                dataSet.Tables.Add(tbl);
            }
        }

        /// <summary>
        /// Serializes the filled DataSet and sends it. It returns the service's string response as
        /// is.
        /// </summary>
        private async Task<string> ResultSubmit(DataSet dataSet)
        {
            // Json.NET writes each DataTable as a named JSON array of row objects, keyed by table
            // name.
            string dsparams = JsonConvert.SerializeObject(dataSet);
            sTargetFacade = "Receipt";

            // The action defaults to creating a receipt. It becomes an update only when a recalled
            // receipt with a non-null SaleReceipts list is loaded.
            sTargetAction = "newReceipt";
            if (findReceiptFromRecall != null && findReceiptFromRecall.SaleReceipts != null)
            {
                sTargetAction = "updateReceipt";
            }

            // The JSON is also kept in the dsParamsNew field, so it stays on the view model after
            // the call.
            dsParamsNew = dsparams;
            // The request service is resolved through DependencyService at call time, so a
            // platform implementation must be registered.
            return await (DependencyService.Get<IRequestService>().NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew));
        }

        /// <summary>
        /// Builds the receipt header from view-model totals and AppSettings. When a recalled
        /// receipt exists, its stored identity, customer and tab fields replace the freshly
        /// generated ones.
        /// </summary>
        private SaleReceipts GetSaleReceipts()
        {
            var srp = new SaleReceipts();
            srp.GlobalDiscountAmount = 0;
            srp.SalesOrderShipDate = "";
            // These amounts are copied from values the view model has already computed; nothing
            // here recalculates them.
            srp.TaxAmount = TotalTax;
            srp.TotalAmount = TotalAmount;
            srp.ServiceChargeTaxRate = ServiceChargeTaxRate;
            // The percent is sent only for a percent-based service fee; otherwise it is 0 and
            // ServiceFee carries the amount.
            srp.ServiceFeePercent = IsServiceFeePercent ? ServiceFeePercent : 0;
            srp.ServiceFee = ServiceFee;
            srp.ServiceFeeTaxAmount = ServiceFeeTax;
            srp.AreaFee = AreaFeePercent;
            srp.AreaFeeAmount = AreaFee;
            srp.AreaFeeTaxAmount = AreaFeeTax;
            srp.PartyServiceFee = AppSettings.PartyServiceFee;
            srp.PartyServiceFeeAmount = Party_Gratuity;
            srp.PartyServiceFeeTaxAmount = Party_GratuityTax;
            srp.ExtraFeeAmount = ExtraFeeAmount;
            srp.ExtraFeeTaxAmount = ExtraFeeTaxAmount;
            srp.AutoGratuityPercent = AppSettings.AutoGratuityPercent;
            srp.AutoGratuityAmount = AutoGratuityAmount;
            srp.AutoGratuityTaxAmount = AutoGratuityTax;

            srp.SalesOrderFee = TotalServiceCharge;
            // Example: SalesOrderFee 10.00 at rate 8.25 gives 0.825, which rounds away from zero
            // to 0.83.
            srp.ServiceChargeTaxAmount = Math.Round((srp.SalesOrderFee * srp.ServiceChargeTaxRate) / 100, 2, MidpointRounding.AwayFromZero);
            srp.TotalDiscountAmount = TotalDiscount;

            // TableID is left at its default for to-go orders.
            if (TableCurrent != null)
            {
                srp.TableID = TableCurrent.TableID;
            }

            // A new receipt starts open, at version 0, with no payment, balance or quantities.
            srp.TransactionStatusName = "Open";
            srp.DateCreated = srp.StartDate = DateTime.Now.ToString();
            srp.TransactionStatusID = eTransactionStatus.OPER;
            srp.Version = 0;
            srp.GlobalDiscountPercent = 0;
            srp.PaidAmount = 0;
            srp.PriceLevel = 0;
            srp.PriceLevelName = "Default";
            srp.ClearDebitAmount = 0;
            srp.ShippingID = "";
            srp.SoldQuantity = 0;
            srp.DebitAmount = 0;
            srp.CustomerInfo = "";
            srp.Balance = 0;
            srp.TotalQuantity = 0;
            if (TableCurrent == null)
            {
                // For to-go orders an empty TicketNote falls back to the sale type's note, then to
                // an empty string; table orders use TicketNote unchanged.
                srp.Comments = string.IsNullOrEmpty(TicketNote) ?  (CurrentSaleType != null ?CurrentSaleType?.TicketNote : string.Empty):TicketNote;
            }
            else
            {
                srp.Comments = TicketNote;
            }
            // Example: with ListEmployees empty and employee 7 the list becomes ";7;"; with ";3;"
            // it becomes ";3;7;". A null ID appends nothing, because a valueless nullable formats
            // as an empty string.
            string employeeLstStr = !string.IsNullOrEmpty(ListEmployees) ? ListEmployees : ";";
            int? employeeId = AppSettings.Employee?.EmployeeID;
            employeeLstStr = $"{employeeLstStr}{employeeId.ToString()};";
            srp.EmployeeList = employeeLstStr;

            // A table makes it a dining-room tab. Otherwise the chosen sale type decides, and
            // ToGoTab is used when there is none.
            if (TableCurrent != null)
            {
                srp.SaleReceiptType = (int)SaleReceiptType.DiningRoomTab;//(12 - On-Counter Tab,16 - Dining Room Tab)
            }
            else
            {
                if (CurrentSaleType != null)
                {
                    srp.SaleReceiptType = CurrentSaleType.SaleReceiptType;
                }
                else
                {
                    srp.SaleReceiptType = (int)SaleReceiptType.ToGoTab;
                }
            }

            srp.DepositPaid = 0;
            srp.DebitAmount = 0;
            srp.SalesOrderCancelDate = "";
            srp.TicketType = (int)TicketType.Dining;
            srp.DepositAmount = 0;

            // Cashier, paying employee and names come from the logged-in employee. When there is
            // none, the same warning is queued instead.
            if (AppSettings.Employee == null)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    IsBusy = false;

                    await _dialogService.ShowDialog("Login failed for user. Please try login again", "Warning", "OK", Utility.Enum.eMessage.Warning);

                    AutoBackHomeAsync();
                    return;
                });
            }
            else
            {
                srp.CashierID = Convert.ToInt32(AppSettings.Employee.EmployeeID);
                srp.EmployeePaidID = Convert.ToInt32(AppSettings.Employee.EmployeeID);
                srp.LoginName = AppSettings.Employee?.EmployeeFirstName;
                srp.EmployeeName = AppSettings.Employee?.FullName;
            }
            srp.StoreID = AppSettings.StoreCurrent?.StoreID;
            srp.WorkstationID = AppSettings.WorkStation?.WorkstationID;
            srp.WorkstationCode = AppSettings.WorkStation?.WorkstationCode;
            srp.WorkstationName = AppSettings.WorkStation?.WorkstationName;

            // A time-of-day stamp with hundredths, for example 14:05:09.27 gives "14050927". A
            // recalled receipt's stored number replaces it.
            srp.InvoiceNum = DateTime.Now.ToString("HHmmssff");
            // Example: a 3 percent SVC fee on a TotalAmount of 45.50 gives 1.365, rounded to 1.37.
            // Both this and the cash discount are 0 unless terminal info exists and the
            // workstation uses the virtual credit card flag.
            srp.SVCFeePercent = AppSettings.TerminalInfo == null || !AppSettings.WorkStation.IsUseCreditCardVitural
                ? 0
                : AppSettings.TerminalInfo.SVCFee;
            srp.SVCFeeAmount = Math.Round((srp.TotalAmount * srp.SVCFeePercent) / 100, 2, MidpointRounding.AwayFromZero);

            srp.CashDiscountPercent = AppSettings.TerminalInfo == null || !AppSettings.WorkStation.IsUseCreditCardVitural
                ? 0
                : AppSettings.TerminalInfo.CashDiscount;
            // Same rounding as the SVC fee, applied with the terminal's cash-discount percent to
            // the same total.
            srp.CashDiscountAmount = Math.Round((srp.TotalAmount * srp.CashDiscountPercent) / 100, 2, MidpointRounding.AwayFromZero);

            srp.PartyServiceFee = AppSettings.PartyServiceFee;
            srp.PartyServiceFeeAmount = Party_Gratuity;

            srp.GuestsNum = NumberOfGuestsValue;

            // Uses the same format as InvoiceNum but reads the clock again. Recall replaces it
            // with the stored RefNo.
            srp.RefNo = DateTime.Now.ToString("HHmmssff");
            srp.SaleTypeName = "SOrder App";
            srp.SaleTypeID = 2;
            srp.DiscountType = 0;
            srp.IsPrintKitchen = false;

            // The Count check guarantees that index 0 exists. Only the first stored receipt is
            // used.
            if (findReceiptFromRecall != null && findReceiptFromRecall.SaleReceipts != null &&
                findReceiptFromRecall.SaleReceipts.Count > 0)
            {
                var findSaleReceiptCur = findReceiptFromRecall.SaleReceipts[0];
                srp.SaleReceiptID = findSaleReceiptCur.SaleReceiptID;
                srp.SaleReceiptNumber = findSaleReceiptCur.SaleReceiptNumber;
                srp.SalesOrderShipDate = findSaleReceiptCur.SalesOrderShipDate;
                srp.DateCreated = findSaleReceiptCur.DateCreated;
                srp.StartDate = findSaleReceiptCur.StartDate;
                srp.ShiftID = findSaleReceiptCur.ShiftID;
                srp.ReturnCode = findSaleReceiptCur.ReturnCode;
                srp.PaidAmount = findSaleReceiptCur.PaidAmount;
                srp.InvoiceNum = findSaleReceiptCur.InvoiceNum;
                // Carrying Version and SaleReceiptID forward lets the update target the stored
                // receipt instead of creating another.
                srp.Version = findSaleReceiptCur.Version;
                srp.RefSaleReceiptID = findSaleReceiptCur.RefSaleReceiptID;

                srp.LoginName = AppSettings.Employee?.EmployeeFirstName;
                srp.EmployeeName = AppSettings.Employee?.EmployeeFirstName;
                srp.CashierID = findSaleReceiptCur.CashierID;
                srp.CashDiscountPaidAmount = findSaleReceiptCur.CashDiscountPaidAmount;
                // GuestsNumOld keeps the stored guest count, while GuestsNum takes the count
                // currently entered.
                srp.GuestsNumOld = findSaleReceiptCur.GuestsNum;


                srp.GuestsNum = NumberOfGuestsValue;


                srp.CustomerID = findSaleReceiptCur.CustomerID;
                srp.CustomerInfo = findSaleReceiptCur.CustomerInfo;
                srp.CustomerName = findSaleReceiptCur.CustomerName;
                srp.CurrentCustomerName = findSaleReceiptCur.CurrentCustomerName;


                srp.RefNo = findSaleReceiptCur.RefNo;
                srp.IsOpenTab = findSaleReceiptCur.IsOpenTab;
                srp.OpenTabCreditCardTransactionID = findSaleReceiptCur.OpenTabCreditCardTransactionID;
                srp.OpenTabCardNumber = findSaleReceiptCur.OpenTabCardNumber;
                srp.OpenTabCustomer = findSaleReceiptCur.OpenTabCustomer;
                srp.OpenTabAmount = findSaleReceiptCur.OpenTabAmount;

                srp.SaleTypeName = findSaleReceiptCur.SaleTypeName;
                srp.SaleTypeID = findSaleReceiptCur.SaleTypeID;

                srp.DiscountType = findSaleReceiptCur.DiscountType;

                // The stored receipt type wins over the table or sale-type choice made above.
                srp.SaleReceiptType = findSaleReceiptCur.SaleReceiptType;

                srp.IsPrintKitchen = findSaleReceiptCur.IsPrintKitchen;
            }
            
            return srp;
        }

        /// <summary>
        /// Turns each cart line into a SaleReceiptDetails in list order. It can merge repeated
        /// standalone items and splits the receipt's rounded tax total across the lines.
        /// </summary>
        private List<SaleReceiptDetails> GetSaleReceiptDetails()
        {
            // Group parents always get a QtyPerItem of this value.
            const int qtyPerItem = 1;

            var receiptDetails = new List<SaleReceiptDetails>();
            SaleReceiptDetails receiptDetail = null;
            Model.Item item = null;
            // Incremented only for lines that are added, so Range stays consecutive even when
            // merged lines are skipped.
            var itemSortModifyIndex = 0;
            // One timestamp is shared by every new line; recalled lines keep their stored time.
            var lastModifyTime = DateTime.Now.ToString();
            // The tax pool is the rounded tax of non-comp lines. Each line below draws at most its
            // own TotalTax from it, comp lines included, in list order.
            var totalTaxAmount = Math.Round(ListSaleReceiptDetails.Where(o => !o.IsCompItem).Sum(o => o.TotalTaxDetail), 2,
                MidpointRounding.AwayFromZero);

            foreach (var item_ in ListSaleReceiptDetails)
            {
                // The catalogue item may be missing. Fields taken from it then fall back to empty
                // strings or 0.
                item = QOrderDBStatic.ListAllItem.FirstOrDefault(o => o.ItemID == item_.ItemID);
                receiptDetail = new SaleReceiptDetails();
                receiptDetail.ItemID = item_.ItemID;
                receiptDetail.GroupID = item_.GroupItemID;
                receiptDetail.LastModifyTime = lastModifyTime;
                receiptDetail.Attribute = string.Empty;
                receiptDetail.PriceInitial = string.IsNullOrEmpty(item_.PriceInitial) ? string.Empty : item_.PriceInitial;
                {
                    // Group parents are handled here; modifier lines take the else branch further
                    // down.
                    if (item_.IsItemGroup)
                    {
                        int countChildMod = ListSaleReceiptDetails.Where(o => o.GroupItemID == item_.GroupItemID && !o.IsItemGroup).Count();
                        // A parent with no modifier lines is a plain item and may be merged into
                        // an earlier detail.
                        if (countChildMod == 0)
                        {
                            receiptDetail.PriceInitial = string.Empty;
                            if (AppSettings.AllowCombineSameItem && receiptDetails.Count > 0 && Utility_Common.CheckItemByType(item_))
                            {
                                // The earlier detail must have the same ItemID, a different group,
                                // an empty PriceInitial or "P", and pass the type check against
                                // the cart.
                                var itemSales = receiptDetails.Where(e => e.ItemID == item_.ItemID && e.GroupID != item_.GroupItemID && (string.IsNullOrEmpty(e.PriceInitial) || e.PriceInitial == "P")
                                && Utility_Common.CheckSaleDetailByType(receiptDetails, e, ListSaleReceiptDetails, item_)
                                ).FirstOrDefault();
                                if (itemSales != null)
                                {
                                    // The merged quantity replaces the earlier detail's quantity.
                                    // Its discount, price and tax are then recomputed from the
                                    // earlier group's parent line.
                                    itemSales.Quantity = itemSales.Quantity + item_.Quantity;
                                    var iTemp = ListSaleReceiptDetails.Where(o => o.ItemID == itemSales.ItemID && o.GroupItemID == itemSales.GroupID && o.IsItemGroup).FirstOrDefault();
                                    if (iTemp != null)
                                    {
                                        decimal iTempQuantity = itemSales.Quantity;
                                        // Example: price 12.00, quantity 3, item rate 10 gives
                                        // 3.60. Because that is positive, the sale discount stays
                                        // 0, and the extended price is 36.00 - 3.60 = 32.40.
                                        var itemItemDiscountValue = Math.Round((iTemp.RegularPriceModify * iTempQuantity) * (iTemp.ItemDiscountRate / 100), 2, MidpointRounding.AwayFromZero);
                                        decimal totalSaleDiscountAmount = 0;//For item EDiscount, item Manual discount => TotalSaleDiscountAmount = 0
                                        if (itemItemDiscountValue > 0)
                                        {
                                            totalSaleDiscountAmount = 0;
                                        }
                                        else
                                        {
                                            totalSaleDiscountAmount = Math.Round((iTemp.RegularPriceModify * iTempQuantity) * (iTemp.TotalSaleDiscountPercent / 100), 2, MidpointRounding.AwayFromZero);
                                        }
                                        var itemExtendedPrice = iTemp.RegularPriceModify * iTempQuantity - (itemItemDiscountValue + totalSaleDiscountAmount);

                                        decimal itemRegularPriceModify_Tax = 0;
                                        // Uses the first tax-code detail for the code and its
                                        // authority's single rate. Example: 8 percent on 32.40
                                        // gives 2.592, rounded to 2.59; with no match the tax is
                                        // 0.
                                        var taxCodeDetail = QOrderDBStatic.ListAllTaxCodeDetail.FirstOrDefault(o => o.TaxCodeID == iTemp.TaxCodeID);
                                        if (taxCodeDetail != null)
                                        {
                                            var taxAuthority = QOrderDBStatic.ListAllTaxAuthority.FirstOrDefault(o => o.TaxAuthorityID == taxCodeDetail.TaxAuthorityID);
                                            if (taxAuthority != null)
                                            {
                                                itemRegularPriceModify_Tax = Math.Round((itemExtendedPrice) * (taxAuthority.SingleTaxRatePercentage / 100), 2, MidpointRounding.AwayFromZero);
                                            }
                                        }
                                        // The earlier detail's tax is returned to the pool before
                                        // it draws its recomputed tax, capped by what the pool
                                        // holds.
                                        totalTaxAmount = totalTaxAmount + itemSales.TaxAmount;
                                        if (totalTaxAmount > 0)
                                        {
                                            if (totalTaxAmount > itemRegularPriceModify_Tax)
                                            {
                                                totalTaxAmount = totalTaxAmount - itemRegularPriceModify_Tax;
                                                itemSales.TaxAmount = itemRegularPriceModify_Tax;
                                            }
                                            else
                                            {
                                                itemSales.TaxAmount = totalTaxAmount;
                                                totalTaxAmount = 0;
                                            }
                                        }
                                        else
                                        {
                                            itemSales.TaxAmount = 0;
                                        }

                                        itemSales.ExtendedPrice = Math.Round(itemExtendedPrice, 2, MidpointRounding.AwayFromZero);

                                        itemSales.ItemDiscountValue = itemItemDiscountValue;
                                        itemSales.TotalSaleDiscountAmount = totalSaleDiscountAmount;
                                        
                                    }

                                    // No detail is added for the merged line, and it draws no tax
                                    // of its own.
                                    continue;
                                }
                            }
                        }
                        else
                        {
                            int countChildMod_forceModify = 0;
                            // A parent is marked "F" when any line in its group is a forced
                            // modifier.
                            countChildMod_forceModify = ListSaleReceiptDetails.Where(o => o.GroupItemID == item_.GroupItemID && o.IsForceModifier).Count();
                            receiptDetail.Attribute = countChildMod_forceModify == 0 ? string.Empty : "F";
                        }
                        receiptDetail.QtyPerItem = qtyPerItem;
                    }
                    else
                    {
                        // A modifier's QtyPerItem is its quantity per parent unit. Example: a
                        // parent quantity of 2 with a modifier quantity of 4 gives 2; with no
                        // parent it is 1.
                        var itemCurrent = ListSaleReceiptDetails.FirstOrDefault(o => o.GroupItemID == item_.GroupItemID && o.IsItemGroup);
                        if (itemCurrent != null)
                            receiptDetail.QtyPerItem = item_.Quantity / itemCurrent.Quantity;
                        else
                            receiptDetail.QtyPerItem = 1;
                    }
                }
                
                // A line counts as to-go exactly when no table is selected.
                receiptDetail.OldIsToGo = TableCurrent == null ? true : false;
                receiptDetail.isToGo = TableCurrent == null ? true : false;
                receiptDetail.QuantitySold = 0;
                receiptDetail.TotalSaleDiscountAmountBySystem = 0;
                receiptDetail.TotalSaleDiscountAmountByCustomer = 0;
                // Example: with a pool of 1.00 and lines taxed 0.33, 0.33 and 0.34, the lines take
                // 0.33, 0.33 and 0.34, and the pool ends at 0. Once the pool is empty, later lines
                // get 0.
                if (totalTaxAmount > 0)
                {
                    if (totalTaxAmount > item_.TotalTax)
                    {
                        totalTaxAmount = totalTaxAmount - item_.TotalTax;
                        receiptDetail.TaxAmount = item_.TotalTax;
                    }
                    else
                    {
                        receiptDetail.TaxAmount = totalTaxAmount;
                        totalTaxAmount = 0;
                    }    
                }
                else
                {
                    receiptDetail.TaxAmount = 0;
                }

                receiptDetail.CommissionValue = 0;
                receiptDetail.SaleReceiptDetailID = string.Empty;
                receiptDetail.OldItemDiscountAmount = 0;
                receiptDetail.CommissionValue = 0;
                receiptDetail.Taxable = item_.Taxable;
                receiptDetail.DiscountCode = 1;
                receiptDetail.TaxRate = item_.TaxRate;
                receiptDetail.Size = string.Empty;
                // Range records the position among the added details, starting at 0.
                receiptDetail.Range = itemSortModifyIndex++;
                receiptDetail.SaleReceiptID = string.Empty;
                receiptDetail.ServiceFeeAmount = 0;
                receiptDetail.Price = item_.RegularPriceModify;
                receiptDetail.SalePersonID = string.Empty;
                receiptDetail.TaxCodeIDFullService = item == null ? string.Empty : item.TaxCodeIDFullService;
                receiptDetail.ItemUnitCost = item == null ? 0 : item.ItemCost;
                // ExtendedPrice is the cart line's total rounded to two places; merged lines were
                // set separately above.
                receiptDetail.ExtendedPrice = Math.Round(item_.TotalAmount, 2, MidpointRounding.AwayFromZero);
                receiptDetail.TotalSaleDiscountPercentByCustomer = 0;
                receiptDetail.ServiceFeePercent = 0;
                if (AppSettings.Employee == null)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        IsBusy = false;

                        await _dialogService.ShowDialog("Login failed for user. Please try login again", "Warning", "OK", Utility.Enum.eMessage.Warning);

                        AutoBackHomeAsync();
                        return;
                    });
                }
                else
                {
                    receiptDetail.EmployeeID = AppSettings.Employee?.EmployeeID.ToString();
                    receiptDetail.EmployeeName = AppSettings.Employee.FullName;
                }
                receiptDetail.Lookup_Code = item == null ? string.Empty : item.LookupCode;
                receiptDetail.TotalSaleDiscountAmountBySystem = 0;
                receiptDetail.DiscountAmount = 0;
                receiptDetail.Description = item_.ItemNameModify.Trim();
                // Description2 and Description3 take the edited name when the item was renamed in
                // the cart. Otherwise they take the catalogue values.
                receiptDetail.Description2 = item == null ? string.Empty : (item_.ItemName != item_.ItemNameModify ? item_.ItemNameModify.Trim() : item.Description2);
                receiptDetail.Description3 = item == null ? string.Empty : (item_.ItemName != item_.ItemNameModify ? item_.ItemNameModify.Trim() : item.Description3);
                receiptDetail.IsDeleted = false;
                receiptDetail.TaxCodeID = item_.TaxCodeID;
                receiptDetail.PartIndex = 0;
                receiptDetail.InventoryUpdatable = false;
                receiptDetail.MarkDown = 0.0;
                receiptDetail.Quantity = item_.Quantity;
                receiptDetail.TaxMethod = 2;
                receiptDetail.RefeSale = string.Empty;
                receiptDetail.DiscountPercent = 0;
                receiptDetail.IsCompItem = item_.IsCompItem;
                receiptDetail.ReturnCode = item_.ReturnCode;
                receiptDetail.EmployeeIDComp = item_.EmployeeIDComp;
                receiptDetail.EmployeeNameCOMP = item_.EmployeeNameCOMP;
                receiptDetail.ItemDiscountRate = item_.ItemDiscountRate;
                receiptDetail.ItemDiscountValue = item_.ItemDiscountValue;
                receiptDetail.TotalSaleDiscountPercent = item_.TotalSaleDiscountPercent;
                receiptDetail.TotalSaleDiscountAmount = item_.TotalSaleDiscountAmount;
                receiptDetail.Indent = item == null ? 0 : item.Indent;
                receiptDetail.Status = item_.Status;
                receiptDetail.HoldMinutes = item_.ItemHoldMinutes;
                if (receiptDetail.HoldMinutes > 0)
                {
                    // The time is cut to the hour, then the current minute plus the hold is added,
                    // dropping seconds. Example: 14:37:52 with a 15-minute hold gives 14:52:00.
                    receiptDetail.HoldDateTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, 0, 0).AddMinutes(DateTime.Now.Minute + item_.ItemHoldMinutes);
                }
                else
                {
                    receiptDetail.HoldDateTime = item_.ItemHoldDateTime;

                }

                // The status starts at 2 for Status 1 and at 10 otherwise. For recalled lines it
                // can be changed below.
                receiptDetail.ModifyStatus = receiptDetail.Status == 1 ? 2 : 10;
                receiptDetail.Comments = item_.Comments;
                receiptDetail.IsModifierCombine = item_.IsModifierCombine;
                receiptDetail.IsOverwritePrintModifier = item?.IsOverwritePrintModifier ?? false;
                // Lines are matched to the recalled receipt by SaleReceiptDetailID. Unmatched
                // lines keep empty IDs and are sent as new.
                if (this.findReceiptFromRecall != null && this.findReceiptFromRecall.SaleReceiptDetails != null)
                {
                    //Item Current
                    var itemCur = this.findReceiptFromRecall.SaleReceiptDetails.Find(o => o.SaleReceiptDetailID == item_.SaleReceiptDetailID);
                    if (itemCur != null)
                    {

                        if (!string.IsNullOrEmpty(itemCur.SaleReceiptID))
                        {
                            receiptDetail.SaleReceiptID = itemCur.SaleReceiptID;
                        }

                        if (!string.IsNullOrEmpty(itemCur.SaleReceiptDetailID))
                        {
                            receiptDetail.SaleReceiptDetailID = itemCur.SaleReceiptDetailID;
                        }

                        receiptDetail.LastModifyTime = itemCur.LastModifyTime;
                        // A line moving from Status 1 to 0 gets 6. A changed quantity is checked
                        // afterwards, so 5 takes precedence when both apply.
                        if (itemCur.Status == 1 && receiptDetail.Status == 0)
                            receiptDetail.ModifyStatus = 6;
                        if (itemCur.Quantity != receiptDetail.Quantity)
                            receiptDetail.ModifyStatus = 5;

                        receiptDetail.HoldMinutes = item_.ItemHoldMinutes;
                        // A stored hold is kept when the hold minutes are unchanged and restarted
                        // from now when they differ. With no stored hold, the cart's hold time is
                        // used.
                        if (itemCur.HoldMinutes > 0)
                        {
                            if (item_.ItemHoldMinutes != itemCur.HoldMinutes)
                                receiptDetail.HoldDateTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, 0, 0).AddMinutes(DateTime.Now.Minute + item_.ItemHoldMinutes);
                            else if (item_.ItemHoldMinutes == itemCur.HoldMinutes)
                            {
                                receiptDetail.HoldDateTime = itemCur.HoldDateTime;
                            }
                            else
                                receiptDetail.HoldDateTime = item_.ItemHoldDateTime;
                        }
                        else
                            receiptDetail.HoldDateTime = item_.ItemHoldDateTime;

                        // The employee who first entered the line is kept, not the current one.
                        receiptDetail.EmployeeID = itemCur.EmployeeID;
                        receiptDetail.EmployeeName = itemCur.EmployeeName;

                        receiptDetail.IsSplitItems = itemCur.IsSplitItems;
                        // Split lines keep their stored price instead of the cart price.
                        if (itemCur.IsSplitItems)
                        {
                            receiptDetail.Price = itemCur.Price;

                        }

                        receiptDetail.IsModifierCombine = itemCur.IsModifierCombine;
                        receiptDetail.IsOverwritePrintModifier = itemCur.IsOverwritePrintModifier;
                    }

                }
                receiptDetails.Add(receiptDetail);
            }

            //Update tax cho item khac neu o item cuoi = 0 => update tax cho item khac
            if (totalTaxAmount > 0)
            {
                // Any tax left in the pool is added to the last detail that already has tax. With
                // no such detail, the remainder is not assigned.
                var receiptDetail_last = receiptDetails.FindLast(o => o.TaxAmount > 0);
                if (receiptDetail_last != null)
                {
                    receiptDetail_last.TaxAmount = receiptDetail_last.TaxAmount + totalTaxAmount;
                }

            }


            return receiptDetails;
        }
    }
}
