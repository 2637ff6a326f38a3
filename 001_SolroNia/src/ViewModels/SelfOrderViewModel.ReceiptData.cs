/*
 * Builds the records for saving a self-order ticket: a receipt header from the view model's
 * totals, fees, table and signed-in employee, and one detail row per entry in
 * ListSaleReceiptDetails. When findReceiptFromRecall holds a recalled receipt, the header and each
 * matching line copy stored identifiers, dates and statuses, so the save targets the existing
 * records. GetSaleReceiptDetails_NewDeleted returns the stored lines whose quantity changed.
 * CheckLicenseDataTable packs session, workstation and device data into a DataSet, serializes it
 * to JSON and sends it through IRequestService, leaving the facade, action and payload in shared
 * fields.
 */
using SolroNia.Utility;
using SolroNia.Utility.Const;
using SolroNia.Models;
using Prism.Navigation;
using SolroNia.Views;
using System;
using System.Collections.Generic;
using System.Data;
using Xamarin.Forms;
using SolroNia.Model;
using SolroNia.ObjectStatic;
using System.Linq;
using SolroNia.Contracts.Base;
using SolroNia.Model.RootObject;
using SolroNia.Contracts.Data;
using SolroNia.Model.Class;
using Newtonsoft.Json;
using System.Linq.Expressions;
using SolroNia.ViewModels.Base;

namespace SolroNia.ViewModels
{
    public partial class SelfOrderViewModel: ViewModelBase
    {
        #region === Implementation =========================================

        #region --- Get data ---------------

        /// <summary>
        /// Fills a new header in three passes: fixed defaults and totals, cashier and workstation
        /// identity, then fees. If a receipt was recalled, its stored values are copied last so
        /// they override the defaults.
        /// </summary>
        private SaleReceipts GetSaleReceipts()
        {
            SaleReceipts saleReceipts = new SaleReceipts();

            #region total

            saleReceipts.GlobalDiscountAmount = decimal.Zero;
            saleReceipts.SalesOrderShipDate = "";
            saleReceipts.TaxAmount = TotalTax;
            saleReceipts.TotalAmount = TotalAmount;

            if (TableCurrent != null)
                saleReceipts.TableID = TableCurrent.TableID;

            saleReceipts.TransactionStatusName = "Open";
            saleReceipts.Version = 0;
            saleReceipts.PriceLevelName = "Default";

            // With no table, Comments falls back to TicketName when TicketNote is null or empty.
            // With a table, TicketNote is used as it is.
            if (TableCurrent == null)
                saleReceipts.Comments = string.IsNullOrEmpty(TicketNote) ? TicketName : TicketNote;
            else
                saleReceipts.Comments = TicketNote;

            // The signed-in employee takes priority over the self-order account; if both are null
            // the id is null and the concatenation adds nothing.
            var employeeId = AppSettings.Employee != null ? AppSettings.Employee.EmployeeID : AppSettings.SelfOrder?.EmployeeID;
            // EmployeeList is semicolon-delimited; with ListEmployees empty and id 42 it becomes
            // ";42;", with ListEmployees ";7;" it becomes ";7;42;".
            saleReceipts.EmployeeList = (ListEmployees == "" ? ";" : ListEmployees) + employeeId + ";";
            // Both dates get the same string, formatted by the current culture's default DateTime
            // format.
            saleReceipts.DateCreated = saleReceipts.StartDate = DateTime.Now.ToString();
            saleReceipts.TransactionStatusID = Utility.Enum.eTransactionStatus.OPER;
            saleReceipts.GlobalDiscountPercent = decimal.Zero;
            saleReceipts.PaidAmount = decimal.Zero;
            saleReceipts.PriceLevel = 0;
            saleReceipts.ClearDebitAmount = decimal.Zero;
            saleReceipts.ShippingID = "";
            saleReceipts.SoldQuantity = decimal.Zero;
            saleReceipts.CustomerInfo = "";
            saleReceipts.Balance = decimal.Zero;
            saleReceipts.TotalQuantity = decimal.Zero;
            // Type 8 is the default and becomes 16 when the ticket is tied to a table.
            saleReceipts.SaleReceiptType = 8;
            if (TableCurrent != null)
                saleReceipts.SaleReceiptType = 16;

            saleReceipts.DepositPaid = decimal.Zero;
            saleReceipts.DebitAmount = decimal.Zero;
           
            saleReceipts.SalesOrderCancelDate = "";
            saleReceipts.TicketType = 1;
            saleReceipts.DepositAmount = decimal.Zero;

            #endregion

            #region Information

            // Cashier identity cascade: signed-in employee, else the self-order account, else the
            // constMain constants; int.Parse throws FormatException if that constant is not
            // numeric.
            if (AppSettings.Employee == null)
            {
                if (AppSettings.SelfOrder == null)
                {
                    saleReceipts.CashierID = int.Parse(constMain.EmployeeID_SelfOrder);
                    saleReceipts.EmployeePaidID = int.Parse(constMain.EmployeeID_SelfOrder);
                    saleReceipts.LoginName = constMain.EmployeeName_SelfOrder;
                    saleReceipts.EmployeeName = constMain.EmployeeName_SelfOrder;
                }
                else
                {
                    saleReceipts.CashierID = Convert.ToInt32(AppSettings.SelfOrder?.EmployeeID);
                    saleReceipts.EmployeePaidID = Convert.ToInt32(AppSettings.SelfOrder?.EmployeeID);
                    saleReceipts.LoginName = AppSettings.SelfOrder?.EmployeeFirstName;
                    saleReceipts.EmployeeName = AppSettings.SelfOrder?.FullName;
                }
            }
            else
            {
                saleReceipts.CashierID = Convert.ToInt32(AppSettings.Employee.EmployeeID);
                saleReceipts.EmployeePaidID = Convert.ToInt32(AppSettings.Employee.EmployeeID);
                saleReceipts.LoginName = AppSettings.Employee?.EmployeeFirstName;
                saleReceipts.EmployeeName = AppSettings.Employee?.FullName;
            }

            saleReceipts.StoreID = AppSettings.StoreCurrent?.StoreID;
            saleReceipts.WorkstationID = AppSettings.WorkStation?.WorkstationID;
            saleReceipts.WorkstationCode = AppSettings.WorkStation?.WorkstationCode;
            saleReceipts.WorkstationName = AppSettings.WorkStation?.WorkstationName;
            // HHmmssff gives hours, minutes, seconds and hundredths, so 14:05:09.27 yields
            // "14050927". RefNo reads the clock again, so the two values can differ.
            saleReceipts.InvoiceNum = DateTime.Now.ToString("HHmmssff");
            // The SVC fee and cash discount percents stay zero unless TerminalInfo exists and the
            // workstation has IsUseCreditCardVitural set.
            saleReceipts.SVCFeePercent = AppSettings.TerminalInfo == null || !AppSettings.WorkStation.IsUseCreditCardVitural ? decimal.Zero : AppSettings.TerminalInfo.SVCFee;
            // Amounts round to cents with ties away from zero: a 12.50 total at 1 percent is 0.125
            // and becomes 0.13, where banker's rounding would give 0.12.
            saleReceipts.SVCFeeAmount = Math.Round((saleReceipts.TotalAmount * saleReceipts.SVCFeePercent) / 100, 2, MidpointRounding.AwayFromZero);
            saleReceipts.CashDiscountPercent = AppSettings.TerminalInfo == null || !AppSettings.WorkStation.IsUseCreditCardVitural ? decimal.Zero : AppSettings.TerminalInfo.CashDiscount;
            saleReceipts.CashDiscountAmount = Math.Round((saleReceipts.TotalAmount * saleReceipts.CashDiscountPercent) / 100, 2, MidpointRounding.AwayFromZero);
            saleReceipts.PartyServiceFee = AppSettings.PartyServiceFee;
            saleReceipts.PartyServiceFeeAmount = Party_Gratuity;
            saleReceipts.GuestsNum = NumberOfGuestsValue;
            saleReceipts.RefNo = DateTime.Now.ToString("HHmmssff");
            saleReceipts.SaleTypeName = "SOrder App";

            // The sale type id is 3 when opened from self-order and 2 otherwise; a recalled
            // receipt replaces it below.
            if (IsCallFromSelfOrder)
                saleReceipts.SaleTypeID = 3;
            else
                saleReceipts.SaleTypeID = 2;

            saleReceipts.DiscountType = 0;


            #endregion

            #region Fee

            saleReceipts.SalesOrderFee = TotalServiceCharge;
            saleReceipts.ServiceChargeTaxRate = ServiceChargeTaxRate;
            // Service charge tax is fee times rate over 100, rounded to cents; a 10.00 fee at 8.25
            // gives 0.825, stored as 0.83.
            saleReceipts.ServiceChargeTaxAmount = Math.Round(((saleReceipts.SalesOrderFee * saleReceipts.ServiceChargeTaxRate) / 100), 2, MidpointRounding.AwayFromZero);
            // The percent is only recorded when the service fee is percentage based; the fee
            // amount itself is always copied.
            saleReceipts.ServiceFeePercent = IsServiceFeePercent ? ServiceFeePercent : decimal.Zero;
            saleReceipts.ServiceFee = ServiceFee;
            saleReceipts.ServiceFeeTaxAmount = ServiceFeeTax;

            //=====================================

            saleReceipts.AreaFee = AreaFeePercent;
            // AreaFee holds the percent and AreaFeeAmount the money value.
            saleReceipts.AreaFeeAmount = AreaFee;
            saleReceipts.AreaFeeTaxAmount = AreaFeeTax;

            //=====================================


            saleReceipts.PartyServiceFee = AppSettings.PartyServiceFee;
            saleReceipts.PartyServiceFeeAmount = Party_Gratuity;
            saleReceipts.PartyServiceFeeTaxAmount = Party_GratuityTax;

            //=====================================

            saleReceipts.ExtraFeeAmount = ExtraFeeAmount;
            saleReceipts.ExtraFeeTaxAmount = ExtraFeeTaxAmount;

            //=====================================

            saleReceipts.AutoGratuityPercent = AppSettings.AutoGratuityPercent;
            saleReceipts.AutoGratuityAmount = AutoGratuityAmount;
            saleReceipts.AutoGratuityTaxAmount = AutoGratuityTax;

            //=====================================

            saleReceipts.TotalDiscountAmount = TotalDiscount;

            #endregion

            #region If update

            // Only the first stored receipt is used. Copying its ids, dates, version, payment,
            // customer, open-tab and type fields lets the save update that receipt instead of
            // creating a new one.
            if (findReceiptFromRecall != null && findReceiptFromRecall.SaleReceipts != null && findReceiptFromRecall.SaleReceipts.Count > 0)
            {
                SaleReceipts dr = findReceiptFromRecall.SaleReceipts[0];

                saleReceipts.SaleReceiptID = dr.SaleReceiptID;
                saleReceipts.SaleReceiptNumber = dr.SaleReceiptNumber;
                saleReceipts.SalesOrderShipDate = dr.SalesOrderShipDate;
                saleReceipts.DateCreated = dr.DateCreated;
                saleReceipts.StartDate = dr.StartDate;
                saleReceipts.ShiftID = dr.ShiftID;
                saleReceipts.ReturnCode = dr.ReturnCode;
                saleReceipts.PaidAmount = dr.PaidAmount;
                saleReceipts.InvoiceNum = dr.InvoiceNum;
                saleReceipts.Version = dr.Version;
                saleReceipts.RefSaleReceiptID = dr.RefSaleReceiptID;
                saleReceipts.CashDiscountPaidAmount = dr.CashDiscountPaidAmount;
                // Both names take the signed-in employee's first name here and are null when
                // nobody is signed in, even though the cashier id stays the stored one.
                saleReceipts.LoginName = AppSettings.Employee?.EmployeeFirstName;
                saleReceipts.EmployeeName = AppSettings.Employee?.EmployeeFirstName;
                saleReceipts.CashierID = dr.CashierID;
                // The stored guest count is kept in GuestsNumOld while GuestsNum takes the current
                // value, so both the old and new counts travel with the update.
                saleReceipts.GuestsNumOld = dr.GuestsNum;
                saleReceipts.GuestsNum = NumberOfGuestsValue;
                saleReceipts.CustomerID = dr.CustomerID;
                saleReceipts.CustomerInfo = dr.CustomerInfo;
                saleReceipts.CustomerName = dr.CustomerName;
                saleReceipts.CurrentCustomerName = dr.CurrentCustomerName;
                saleReceipts.RefNo = dr.RefNo;
                saleReceipts.IsOpenTab = dr.IsOpenTab;
                saleReceipts.OpenTabCreditCardTransactionID = dr.OpenTabCreditCardTransactionID;
                saleReceipts.OpenTabCardNumber = dr.OpenTabCardNumber;
                saleReceipts.OpenTabCustomer = dr.OpenTabCustomer;
                saleReceipts.OpenTabAmount = dr.OpenTabAmount;
                saleReceipts.SaleTypeName = dr.SaleTypeName;
                saleReceipts.SaleTypeID = dr.SaleTypeID;
                saleReceipts.DiscountType = dr.DiscountType;
                saleReceipts.SaleReceiptType = dr.SaleReceiptType;
                saleReceipts.IsPrintKitchen = dr.IsPrintKitchen;
            }

            #endregion

            return saleReceipts;
        }
        /// <summary>
        /// Turns each entry of ListSaleReceiptDetails into a detail row in list order. It splits
        /// the rounded tax total across lines, works out group and modifier fields, and, for a
        /// recalled receipt, carries over ids, status changes and hold times from the matching
        /// stored line.
        /// </summary>
        private List<SaleReceiptDetails> GetSaleReceiptDetails()
        {
            var listDetails = new List<SaleReceiptDetails>();
            SaleReceiptDetails detail = null;
            Item dataItem = null;
            var Range = 0;
            // All new lines share one modification timestamp; matched recalled lines take their
            // stored timestamp instead.
            var dtLog = DateTime.Now.ToString();
            // Tax budget to distribute: the per-line TotalTaxDetail of non-comp entries, summed
            // and then rounded to cents once.
            var totalTax = Math.Round(ListSaleReceiptDetails.Where(o => o.IsCompItem == false).Sum(o => o.TotalTaxDetail), 2, MidpointRounding.AwayFromZero);

            foreach (var item in ListSaleReceiptDetails)
            {
                // Catalog lookup by ItemID. When nothing matches, the catalog-based fields below
                // default to empty, zero or an indent of 0.
                dataItem = QOrderDBStatic.ListAllItem.FirstOrDefault(o => string.Equals(o.ItemID, item.ItemID));
                detail = new SaleReceiptDetails();

                detail.ItemID = item.ItemID;
                detail.LastModifyTime = dtLog;

                // Lines are marked to-go exactly when no table is selected.
                detail.OldIsToGo = TableCurrent != null ? false : true;
                detail.isToGo = TableCurrent != null ? false : true;
                detail.QuantitySold = decimal.Zero;
                detail.TotalSaleDiscountAmountBySystem = decimal.Zero;
                detail.TotalSaleDiscountAmountByCustomer = decimal.Zero;

                #region Get total tax by detail

                // Each line takes its own TotalTax while the budget is larger than it; the line
                // that meets or passes the budget gets what remains, and later lines get zero.
                // With a budget of 1.00 and three lines of 0.40 the lines receive 0.40, 0.40 and
                // 0.20.
                if (totalTax > 0)
                {
                    if (totalTax > item.TotalTax)
                    {
                        totalTax -= item.TotalTax;
                        detail.TaxAmount = item.TotalTax;
                    }
                    else
                    {
                        detail.TaxAmount = totalTax;
                        totalTax = 0;
                    }
                }
                else
                {
                    detail.TaxAmount = decimal.Zero;
                }

                #endregion

                detail.CommissionValue = decimal.Zero;
                detail.SaleReceiptDetailID = string.Empty;
                detail.OldItemDiscountAmount = decimal.Zero;
                detail.CommissionValue = decimal.Zero;
                detail.Taxable = item.Taxable;
                detail.DiscountCode = 1;
                detail.TaxRate = item.TaxRate;
                detail.Size = string.Empty;
                detail.Range = Range++;
                detail.SaleReceiptID = string.Empty;
                detail.ServiceFeeAmount = decimal.Zero;
                detail.Price = item.RegularPriceModify;
                detail.SalePersonID = string.Empty;
                detail.TaxCodeIDFullService = dataItem == null ? string.Empty : dataItem.TaxCodeIDFullService;
                detail.ItemUnitCost = dataItem == null ? decimal.Zero : dataItem.ItemCost;
                detail.ExtendedPrice = Math.Round(item.TotalAmount, 2, MidpointRounding.AwayFromZero);
                detail.TotalSaleDiscountPercentByCustomer = decimal.Zero;
                detail.ServiceFeePercent = decimal.Zero;
                detail.GroupID = item.GroupItemID;

                if (AppSettings.Employee == null)
                {
                    detail.EmployeeID = AppSettings.SelfOrder?.EmployeeID.ToString();
                    detail.EmployeeName = AppSettings.SelfOrder?.FullName;
                }
                else
                {
                    detail.EmployeeID = AppSettings.Employee?.EmployeeID.ToString();
                    detail.EmployeeName = AppSettings.Employee?.FullName;
                }

                detail.Lookup_Code = dataItem == null ? string.Empty : dataItem.LookupCode;
                detail.TotalSaleDiscountAmountBySystem = decimal.Zero;
                detail.DiscountAmount = decimal.Zero;
                detail.Description = item.ItemNameModify.Trim();
                // Description2 uses the catalog text, or the trimmed display name when the catalog
                // text is empty.
                detail.Description2 = dataItem == null ? string.Empty : string.IsNullOrEmpty(dataItem.Description2) ? item.ItemNameModify.Trim() : dataItem.Description2;
                // Description3 takes the trimmed display name when the item was renamed, otherwise
                // the catalog Description3.
                detail.Description3 = dataItem == null ? string.Empty : item.ItemName != item.ItemNameModify ? item.ItemNameModify.Trim() : dataItem.Description3;

                detail.IsDeleted = false;
                detail.TaxCodeID = item.TaxCodeID;
                detail.PartIndex = 0;
                detail.InventoryUpdatable = false;
                detail.MarkDown = 0;
                detail.Quantity = item.Quantity;
                detail.TaxMethod = 2;
                detail.RefeSale = string.Empty;
                detail.DiscountPercent = decimal.Zero;
                detail.PriceInitial = item.PriceInitial;
                detail.Attribute = item.Attribute;
                detail.IsCompItem = item.IsCompItem;
                detail.ReturnCode = item.ReturnCode;
                detail.EmployeeIDComp = item.EmployeeIDComp;
                detail.EmployeeNameCOMP = item.EmployeeNameCOMP;
                detail.ItemDiscountRate = item.ItemDiscountRate;
                detail.ItemDiscountValue = item.ItemDiscountValue;

                detail.TotalSaleDiscountPercent = item.TotalSaleDiscountPercent;
                detail.TotalSaleDiscountAmount = item.TotalSaleDiscountAmount;
                detail.Indent = dataItem == null ? new int?(0) : dataItem.Indent;
                detail.Status = item.Status;
                detail.HoldMinutes = item.ItemHoldMinutes;
                // The hold time is the current hour plus the current minute plus the hold minutes,
                // so seconds are dropped: at 14:37:52 with 20 minutes it is 14:57:00.
                if (item.ItemHoldMinutes > 0)
                    detail.HoldDateTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, 0, 0).AddMinutes(DateTime.Now.Minute + item.ItemHoldMinutes);
                else
                    detail.HoldDateTime = item.ItemHoldDateTime;
                // Status 1 maps to ModifyStatus 2 and anything else to 10; the recall branch below
                // can replace it with 6 or 5.
                detail.ModifyStatus = detail.Status == 1 ? 2 : 10;
                detail.Comments = item.Comments;
                detail.IsModifierCombine = item.IsModifierCombine;

                // For a group header, PriceInitial and Attribute are cleared when no other line
                // shares its GroupItemID. Otherwise Attribute becomes "F" if any line in the group
                // is a forced modifier.
                if (item.IsItemGroup)
                {
                    var check = ListSaleReceiptDetails.Where(o => o.GroupItemID == item.GroupItemID && !o.IsItemGroup).Count();
                    if (check == 0)
                    {
                        detail.PriceInitial = string.Empty;
                        detail.Attribute = string.Empty;
                    }
                    else
                    {
                        check = ListSaleReceiptDetails.Where(o => o.GroupItemID == item.GroupItemID && o.IsForceModifier).Count();
                        detail.Attribute = check == 0 ? string.Empty : "F";
                    }
                    detail.QtyPerItem = 1;
                }
                else
                {
                    // A child line's QtyPerItem is its quantity divided by its group header's
                    // quantity, so 6 under a header of 2 gives 3; lines without a header get 1.
                    var check = ListSaleReceiptDetails.FirstOrDefault(o => o.GroupItemID == item.GroupItemID && o.IsItemGroup);
                    detail.QtyPerItem = check == null ? 1 : item.Quantity / check.Quantity;
                }

                //check 2 : update
                if (findReceiptFromRecall != null && findReceiptFromRecall.SaleReceiptDetails != null)
                {
                    // Headers match a stored line by ItemID and GroupID, other lines also by
                    // Attribute. Only the first match is used, so duplicate keys all map to the
                    // same stored line.
                    SaleReceiptDetails dataCheck = null;
                    //ItemGroup
                    if (item.IsItemGroup)
                        dataCheck = findReceiptFromRecall.SaleReceiptDetails.FirstOrDefault(o => o.ItemID == detail.ItemID && o.GroupID == detail.GroupID);
                    else
                        dataCheck = findReceiptFromRecall.SaleReceiptDetails.FirstOrDefault(o => o.ItemID == detail.ItemID && o.GroupID == detail.GroupID && o.Attribute == detail.Attribute);
                    if (dataCheck != null)
                    {
                        // Ids are copied only when non-empty, so a line with no stored match keeps
                        // empty ids and is saved as new.
                        if (!string.IsNullOrEmpty(dataCheck.SaleReceiptID))
                            detail.SaleReceiptID = dataCheck.SaleReceiptID;
                        if (!string.IsNullOrEmpty(dataCheck.SaleReceiptDetailID))
                            detail.SaleReceiptDetailID = dataCheck.SaleReceiptDetailID;
                        detail.LastModifyTime = dataCheck.LastModifyTime;
                        if (dataCheck.Status == 1 && detail.Status == 0)
                            detail.ModifyStatus = 6;
                        if (dataCheck.Quantity != detail.Quantity)
                            detail.ModifyStatus = 5;

                        detail.HoldMinutes = item.ItemHoldMinutes;
                        // If the stored line had hold minutes, the hold time is recomputed only
                        // when the minutes changed, otherwise the stored time is kept. With no
                        // stored hold, the item's own hold date replaces the value computed above.
                        if (dataCheck.HoldMinutes > 0)
                        {
                            if (item.ItemHoldMinutes != dataCheck.HoldMinutes)
                                detail.HoldDateTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, 0, 0).AddMinutes(DateTime.Now.Minute + item.ItemHoldMinutes);
                            else if (item.ItemHoldMinutes == dataCheck.HoldMinutes)
                                detail.HoldDateTime = dataCheck.HoldDateTime;
                        }
                        else
                            detail.HoldDateTime = item.ItemHoldDateTime;

                        // The stored line keeps its original employee, not the current one.
                        detail.EmployeeID = dataCheck.EmployeeID;
                        detail.EmployeeName = dataCheck.EmployeeName;
                        detail.IsSplitItems = dataCheck.IsSplitItems;

                        // Split lines keep their stored price instead of RegularPriceModify.
                        if (dataCheck.IsSplitItems)
                            detail.Price = dataCheck.Price;

                        detail.IsModifierCombine = dataCheck.IsModifierCombine;
                    }
                }

                listDetails.Add(detail);
            }
            // Tax left over after the loop, when lines' TotalTax sum to less than the budget, is
            // added to the last line with positive tax. If no line has positive tax, the remainder
            // is not assigned.
            if (totalTax > 0)
            {
                var sDetails = listDetails.FindLast(o => o.TaxAmount > 0);
                if (sDetails != null)
                    sDetails.TaxAmount += totalTax;
            }
            return listDetails;
        }

        //SaleReceiptDetails_New_Deleted
        private List<SaleReceiptDetails> GetSaleReceiptDetails_NewDeleted()
        {
            // Null, not an empty list, signals that no receipt was recalled.
            if (findReceiptFromRecall == null)
            {
                return null;
            }
            else
            {
                var check = new List<SaleReceiptDetails>();
                foreach (var item in ListSaleReceiptDetails)
                {
                    // Lines are matched by ItemID and GroupID only, without Attribute. The stored
                    // line, with its old quantity, is returned when the quantity now differs;
                    // stored lines missing from the current list are not visited.
                    SaleReceiptDetails dataCheck = findReceiptFromRecall.SaleReceiptDetails.FirstOrDefault(o => o.ItemID == item.ItemID && o.GroupID == item.GroupItemID);
                    if (dataCheck != null && dataCheck.Quantity != item.Quantity)
                        check.Add(dataCheck);
                }

                return check;
            }
        }

        #endregion

        /// <summary>
        /// Returns true whenever the request completes without throwing, whatever the response
        /// holds; any exception, including one from the request task, returns false.
        /// </summary>
        private bool CheckLicenseDataTable()
        {
            try
            {
                DataSet resultData = new DataSet();

                var dataSession = AppSettings.GetSession();

                var dataWorkstation = new Model.Class.Workstation
                {
                    WorkstationID = AppSettings.WorkStation?.WorkstationID,
                    IsSaleReceiptFromOrder = false,
                    StoreID = AppSettings.StoreCurrent?.StoreID,
                    IsRemoteStore = "2"
                };
                // Without a registered device service, the device id and name are sent as empty
                // strings. ProductID carries the number of current detail lines.
                var device = DependencyService.Get<IDeviceService>();
                var dataLicense = new LicenseDataTable
                {
                    DeviceID = device == null ? string.Empty : device.GetDeviceID(),
                    DeviceName = device == null ? string.Empty : device.GetDeviceName(),
                    StoreID = AppSettings.StoreCurrent?.StoreID,
                    ProductID = ListSaleReceiptDetails.Count
                };

                DataTable data = new DataTable();

                // Each object becomes its own DataTable, named Session, Workstation or
                // LicenseDataTable, and they are sent together in one DataSet.
                data = ConvertObjectVsDataTable.ObjectToDataTable<SessionModel>(dataSession);
                data.TableName = "Session";
                resultData.Tables.Add(data);

                data = new DataTable();
                data = ConvertObjectVsDataTable.ObjectToDataTable<Model.Class.Workstation>(dataWorkstation);
                data.TableName = "Workstation";
                resultData.Tables.Add(data);

                data = new DataTable();
                data = ConvertObjectVsDataTable.ObjectToDataTable<LicenseDataTable>(dataLicense);

                data.TableName = "LicenseDataTable";
                resultData.Tables.Add(data);

                // Newtonsoft serializes the DataSet with its tables keyed by those names.
                string _dsParams = JsonConvert.SerializeObject(resultData);
                // These shared fields keep the last request's facade, action and payload on the
                // view model after the call.
                sTargetFacade = "LicenseFacade";
                sTargetAction = "CheckLicense";
                dsParamsNew = _dsParams;
                // .Result blocks the calling thread until the request finishes, and a failed task
                // surfaces as an exception caught below.
                var model = DependencyService.Get<IRequestService>().NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew).Result;

                return true;

            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion
    }
}
