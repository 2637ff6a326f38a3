/*
 * Builds the data behind the sales screen's Pay and Print actions and sends it on. Pay runs
 * NavigateToPaymentSale, which checks permission, then NavigateToPaymentSaleWithPermission. That
 * method applies guards in order: pre-auth, terminal setup, positive total, open shift, ticket
 * lock and version, menu scheduler. Then it pushes a payment view model built from
 * InitDataForPayment. Printing runs on a background thread: InitDtForPrint_SaleReceipt assembles
 * named DataTables into a DataSet, and Print sends it as JSON. Shared state includes
 * findReceiptFromRecall (null for a new ticket), ListSaleReceiptDetails, TableCurrent,
 * CustomerCurrent, IsBusy and the request fields sTargetFacade, sTargetAction and dsParamsNew.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Rg.Plugins.Popup.Services;

using Newtonsoft.Json;

using Xamarin.Forms;

using SolroNia.Utility;
using SolroNia.Utility.Enum;
using SolroNia.Utility.Logs;
using SolroNia.Utility.Common;
using SolroNia.Utility.Const;

using SolroNia.Model;
using SolroNia.Model.Class;
using SolroNia.Model.RootObject;
using SolroNia.Model.Class.Customer;
using SolroNia.Model.CustomObject;

using SolroNia.Views;
using SolroNia.ViewModels.Base;

using SolroNia.Contracts.Base;
using SolroNia.Contracts.Data;

using SolroNia.DatasetModels;
using SolroNia.Models;

using SolroNia.Services.Data;

// Don't Remove this library
using SolroNia.ObjectStatic;

namespace SolroNia.ViewModels
{
    public partial class SalesViewModel : ViewModelBase
    {
        #region DATASETPARAM Page Payment_SOrder.

        /// <summary>
        /// Returns null when the ticket was not recalled. Otherwise it matches each current line to
        /// the stored ticket line with the same SaleReceiptDetailID. It collects the stored record
        /// wherever the quantities differ. For example, a stored line with quantity 2 that now
        /// shows 3 adds the stored record, still holding quantity 2. Current lines with no stored
        /// match are not included.
        /// </summary>
        private List<SaleReceiptDetails> GetSaleReceiptDetails_NewDeleted()
        {
            if (findReceiptFromRecall == null)
                return null;

            List<SaleReceiptDetails> listNewDeleted = new List<SaleReceiptDetails>();
            foreach (ItemViewModel detail in ListSaleReceiptDetails)
            {
                // If the recalled ticket has no detail list, the null-conditional yields null and
                // the line is skipped rather than throwing.
                SaleReceiptDetails saleDetail = findReceiptFromRecall?.SaleReceiptDetails?.Find(o => o.SaleReceiptDetailID == detail.SaleReceiptDetailID);
                if (saleDetail != null && saleDetail.Quantity != detail.Quantity)
                {
                    listNewDeleted.Add(saleDetail);
                }
            }

            return listNewDeleted;
        }

        /// <summary>
        /// Packs the session, this workstation and a license record into a three-table DataSet and
        /// sends it as JSON to LicenseFacade/CheckLicense. It blocks until the reply arrives. The
        /// reply is not read, so true means only that the request finished without an exception.
        /// Any exception is logged and gives false.
        /// </summary>
        private bool CheckLicenseDataTable()
        {
            try
            {
                DataSet dataSet = new DataSet();

                SessionModel session = AppSettings.GetSession();

                Workstation ws = new Workstation
                {
                    WorkstationID = AppSettings.WorkStation?.WorkstationID,
                    IsSaleReceiptFromOrder = false,
                    StoreID = AppSettings.StoreCurrent?.StoreID,
                    IsRemoteStore = "2"
                };

                IDeviceService device = DependencyService.Get<IDeviceService>();

                // Device fields fall back to empty strings when no IDeviceService is registered.
                // ProductID carries the number of lines on the current sale.
                LicenseDataTable license = new LicenseDataTable
                {
                    DeviceID = device == null ? string.Empty : device.GetDeviceID(),
                    DeviceName = device == null ? string.Empty : device.GetDeviceName(),
                    StoreID = AppSettings.StoreCurrent?.StoreID,
                    ProductID = ListSaleReceiptDetails.Count
                };

                // ObjectToDataTable returns a new table that replaces the one just created. The
                // TableName set on it becomes the property name for that table in the serialized
                // JSON.
                DataTable table = new DataTable();
                table = session.ObjectToDataTable<SessionModel>();
                table.TableName = "Session";
                dataSet.Tables.Add(table);

                table = new DataTable();
                table = ws.ObjectToDataTable<Workstation>();
                table.TableName = "Workstation";
                dataSet.Tables.Add(table);

                table = new DataTable();
                table = license.ObjectToDataTable<LicenseDataTable>();
                table.TableName = "LicenseDataTable";
                dataSet.Tables.Add(table);

                string recordWorkStation = JsonConvert.SerializeObject(dataSet);

                // These are instance fields that Print also writes, so each request overwrites the
                // values left by the previous one.
                sTargetFacade = "LicenseFacade";
                sTargetAction = "CheckLicense";
                dsParamsNew = recordWorkStation;

                IRequestService service = DependencyService.Get<IRequestService>();
                // Reading .Result blocks the calling thread until the request completes. When
                // called from PrintAsync, that is the print thread, not the UI thread.
                string resultWorkStation = service.NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew).Result;

                return true;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("CheckLicenseDataTable() on SalesViewModel", ex);
                return false;
            }
        }

        #endregion

        private async Task NavigateToPaymentSale(object obj)
        {
            try
            {
                // Stops a second tap from starting the payment flow twice.
                if (AppSettings.CheckIsOpened_DoubleClick())
                    return;

                // A missing employee converts to 0 here, so the permission check runs against ID
                // 0.
                if (!Utils.CheckPermission(Convert.ToInt32(AppSettings.Employee?.EmployeeID), ePermission.PAYMENT_BILL))
                {
                    // When the confirm dialog is accepted, a manager login popup opens. Payment
                    // can then only continue through the message handler below.
                    if (await _dialogService.ShowConfirmAsync(constMessage.Show_Permission_Message_Confirm, "Warning", "Overwrite", "OK"))
                    {
                        await PopupNavigation.PushAsync(new EmployeeLoginView(eOverridePermission.PermissionLogin, ePermission.PAYMENT_BILL));
                        // The handler is registered after the popup is pushed and unsubscribes
                        // itself on its first message, whatever the value. It continues only when
                        // the message is true and both an override token and an override employee
                        // are set.
                        MessagingCenter.Subscribe<object>(this, "OverridePermission", async value1 =>
                        {
                            if (value1 != null && Convert.ToBoolean(value1) && !string.IsNullOrEmpty(AppSettings.OAuth_TokenOverride) && AppSettings.EmployeeOverride != null)
                            {
                                NavigateToPaymentSaleWithPermission();
                            }
                            MessagingCenter.Unsubscribe<Object>(this, "OverridePermission");
                        });
                    }
                    // Returns whether or not the override was attempted; the normal path below is
                    // reached only with the permission already granted.
                    return;
                }
                NavigateToPaymentSaleWithPermission();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("NavigateToPaymentSale on SalesViewModel", ex);
            }
        }

        /// <summary>
        /// Runs the guards in order and returns at the first one that fails, usually after a
        /// dialog. Only when all pass does it push a payment page.
        /// </summary>
        private async void NavigateToPaymentSaleWithPermission()
        {
            // Check PreAuth
            if (findReceiptFromRecall != null && findReceiptFromRecall.PaymentMethodDetails != null && findReceiptFromRecall.PaymentMethodDetails.Count > 0)
            {
                // Only the first payment method of a recalled ticket is checked for a PreAuth
                // transaction.
                PaymentMethodDetail = findReceiptFromRecall.PaymentMethodDetails[0];
                if (PaymentMethodDetail != null && PaymentMethodDetail.CreditCardTransactionType.Equals("PreAuth"))
                {
                    await _dialogService.ShowDialog("This ticket was Pre-Auth. Please using POS service to pay this ticket", "Information", "CLOSE", eMessage.Information);
                    return;
                }
            }

            // Check IsSetup TerminalInfo
            if (AppSettings.TerminalInfo == null || string.IsNullOrEmpty(AppSettings.TerminalInfo.IPAddress))
            {
                // When no terminal IP is known, the workstation record is looked up by this
                // device's IP address and name. The first workstation returned is stored and the
                // terminal info rebuilt from it.
                string deviceName = DependencyService.Get<IDeviceService>().GetDeviceName();
                string ipAddress = DependencyService.Get<IDeviceService>().GetIpAddress();

                string record = securityService.CheckAndGetWorkStation(ipAddress, deviceName);

                // An empty reply or an empty JSON object "{}" counts as no workstation found.
                if (!string.IsNullOrEmpty(record) && !record.Equals("{}"))
                {
                    WorkStationDatasetModel model = JsonConvert.DeserializeObject<WorkStationDatasetModel>(record);
                    if (model.Workstations.Count > 0)
                    {
                        AppSettings.WorkStation = model.Workstations[0];
                        AppSettings.InitTerminalInfo();
                    }
                }
                // Rechecked after the lookup, so payment stops only if terminal info is still
                // incomplete.
                if (AppSettings.TerminalInfo == null || string.IsNullOrEmpty(AppSettings.TerminalInfo.IPAddress))
                {
                    await _dialogService.ShowDialog("Please setup IP address of terminal", "Information", "OK", eMessage.Information);
                    return;
                }
            }

            // Check Valid Total to Payment
            double result = 0;
            // The "$" sign is stripped before parsing. "$12.50" gives 12.5 and passes. "$0.00" or
            // text that fails to parse leaves 0, which is stopped just like a negative total.
            double.TryParse(TotalMoney.Replace("$", string.Empty), out result);
            if (result <= 0)
            {
                await _dialogService.ShowDialog("Cannot make payment for transaction with negative total amount.", "Warning", "OK", eMessage.Warning);
                return;
            }

            // Check AutoStart Shift
            if (!AppSettings.IsOpenShift)
            {
                // Tries to start a shift automatically on a worker thread, then reads IsOpenShift
                // again to see whether it worked.
                Start_EndShiftService shiftService = new Start_EndShiftService();
                await Task.Run(() => shiftService.Start_EndShift(false, 0));

                if (!AppSettings.IsOpenShift)
                {
                    await _dialogService.ShowDialog("A new shift must be started before doing this task.", "Warning", "OK", eMessage.Warning);
                    return;
                }
            }

            // Check locked Ticket
            RootFindReceipt root = JsonConvert.DeserializeObject<RootFindReceipt>(receiptService.CheckLockTicketPayment(findReceiptFromRecall?.SaleReceipts[0].SaleReceiptID));
            if (root != null && root.SaleReceipts != null && root.SaleReceipts.Count > 0)
            {
                SaleReceipts sale = root.SaleReceipts[0];

                // A different Version means the ticket was saved elsewhere since it was recalled.
                // The screen is disposed and the user sent back: one page back with RememberMe,
                // otherwise to the root page.
                if (sale.Version != findReceiptFromRecall?.SaleReceipts[0].Version)
                {
                    await _dialogService.ShowDialog("This ticket has been changed from other workstation. It will be refreshed now. Please check all the items and try again.", "Warning", "OK", eMessage.Warning);
                    OnDispose();

                    if (AppSettings.RememberMe)
                        await _navigationService.NavigateBackAsync();
                    else
                        await _navigationService.PopToRootAsync();
                    return;
                }

                // Nếu Ticket bị Lock by other personal station
                if (sale.TransactionStatusID != eTransactionStatus.CLO)
                {
                    // Closed (CLO) tickets skip this test. Any other status is allowed only if it
                    // is OPER and not held open by a different workstation. For example, status
                    // OPER, IsOpen true, workstation "B" while this one is "A" blocks payment.
                    if (sale.TransactionStatusID != eTransactionStatus.OPER || (sale.IsOpen && !string.IsNullOrEmpty(sale.WorkstationID) && sale.WorkstationID != AppSettings.WorkStation?.WorkstationID))
                    {
                        var result_message = "Ticket " + sale.SaleReceiptNumber + " is locked by station " + sale.WorkstationName + ".\nPay is not allowed for this ticket.";
                        await _dialogService.ShowDialog(result_message, "Warning", "OK", eMessage.Warning);
                        OnDispose();

                        if (AppSettings.RememberMe)
                            await _navigationService.NavigateBackAsync();
                        else
                            await _navigationService.PopToRootAsync();
                        return;
                    }
                }

                // Once the checks pass, this workstation takes the lock on the ticket before
                // moving to payment.
                receiptService.UpdateLockTicket(findReceiptFromRecall?.SaleReceipts[0].SaleReceiptID);
            }

            // A false result from the menu scheduler check stops payment here.
            if (!CheckMenuScheduler())
            {
                return;
            }

            // The setting only chooses which payment page opens; both receive the same
            // RootPayment.
            if (AppSettings.UsingTipInLine)
            {
                await _navigationService.PushAsync<Payment_SOrderViewModel>(InitDataForPayment());
            }
            else
            {
                await _navigationService.PushAsync<Payment_SOrder_NoTipInLineViewModel>(InitDataForPayment());
            }
        }

        // DATASETPARAM Payment_SOrder
        private RootPayment InitDataForPayment()
        {
            // With no logged-in employee, the warning and return home are queued on the UI thread.
            // The return inside the lambda exits only the lambda, so building continues and the
            // payload gets a null EmployeeID.
            if (AppSettings.Employee == null)
                Device.BeginInvokeOnMainThread(async () =>
                {
                    IsBusy = false;
                    await _dialogService.ShowDialog("Login failed for user. Please try login again", "Warning", "OK", eMessage.Warning);
                    AutoBackHomeAsync();
                    return;
                });

            var waiters = new Waiters
            {
                EmployeeID = AppSettings.Employee?.EmployeeID.ToString(),
            };

            var sessionModel = AppSettings.GetSession();

            var workstation = new Workstation
            {
                WorkstationID = AppSettings.WorkStation?.WorkstationID,
                IsSaleReceiptFromOrder = false,
                StoreID = AppSettings.StoreCurrent?.StoreID,
                IsRemoteStore = "2"
            };

            var saleReceipts = GetSaleReceipts();
            var saleReceiptDetails = GetSaleReceiptDetails();
            // Null for a new ticket, since GetSaleReceiptDetails_NewDeleted returns null when
            // nothing was recalled.
            var new_deleted = GetSaleReceiptDetails_NewDeleted();

            var mainAddOrder = new RootPayment
            {
                waiters = waiters,
                sessionModel = sessionModel,
                workstation = workstation,
                saleReceipts = saleReceipts,
                saleReceiptDetails = saleReceiptDetails,
                Customers = CustomerCurrent,
                NewDeleted = new_deleted,
                PreviousSaleType = PreviousSaleType
            };

            // A new ticket starts with empty payment lists, IsForced false and this view model's
            // own call-source flags. A recalled ticket keeps its existing payments and flags, and
            // IsForced comes from RootPay. CallFromSelfOrder is false in both branches.
            if (findReceiptFromRecall == null)
            {
                mainAddOrder.PaymentMethodDetails = new List<PaymentMethodDetail>();
                mainAddOrder.SaleReceiptPaymentDetails = new List<SaleReceiptPaymentDetail>();
                mainAddOrder.IsForced = false;
                mainAddOrder.CallFromFullService = IsCallFromFullService;
                mainAddOrder.CallFromOtherSaleType = IsCallFromOtherSaleType;
                mainAddOrder.CallFromRecall = IsCallFromRecall;
                mainAddOrder.CallFromSelfOrder = false;
                mainAddOrder.CallFromToGo = IsCallFromToGo;
            }
            else // Nếu ticket được gọi đến từ nút Recall thì gán giá trị bằng nhau
            {
                mainAddOrder.PaymentMethodDetails = findReceiptFromRecall.PaymentMethodDetails;
                mainAddOrder.SaleReceiptPaymentDetails = findReceiptFromRecall.SaleReceiptPaymentDetails;
                mainAddOrder.IsForced = RootPay.IsForced;
                mainAddOrder.CallFromFullService = findReceiptFromRecall.CallFromFullService;
                mainAddOrder.CallFromOtherSaleType = findReceiptFromRecall.CallFromOtherSaleType;
                mainAddOrder.CallFromRecall = findReceiptFromRecall.CallFromRecall;
                mainAddOrder.CallFromSelfOrder = false;
                mainAddOrder.CallFromToGo = findReceiptFromRecall.CallFromToGo;
            }
            return mainAddOrder;
        }

        #region Print

        /// <summary>
        /// Picks the receipt to print: first the recalled ticket, then the given SaleReceiptID,
        /// else an empty receipt with no lines. Either stored ticket is reloaded from the server
        /// and printed only while its status is OPER. Otherwise a message is queued and null is
        /// returned so callers stop. The result has tables Stores, Workstation, SaleReceipts,
        /// SaleReceiptDetails, ParamsInfo, Configuration and sometimes SuggestedTips. It also
        /// overwrites CustomerCurrent.
        /// </summary>
        private DataSet InitDtForPrint_SaleReceipt(string SaleReceiptID = null)
        {
            DataSet dataSet = new DataSet();
            DataTable table = new DataTable();
            DataRow dataRow = table.NewRow();

            StoreModel store = new StoreModel();
            Workstation workstation = AppSettings.GetWorkstation();
            SaleReceipts receipt = new SaleReceipts();
            List<SaleReceiptDetails> details = new List<SaleReceiptDetails>();
            RootFindReceipt root = new RootFindReceipt();
            Item item;

            // Get Data from Receipt
            if (findReceiptFromRecall?.SaleReceipts != null)
            {
                // The recalled copy supplies only the ID; it is replaced by the server copy below
                // so the print reflects changes made on other workstations.
                receipt = findReceiptFromRecall.SaleReceipts[0];
                if (receipt != null)
                {
                    root = JsonConvert.DeserializeObject<RootFindReceipt>(receiptService.FindReceiptById(receipt.SaleReceiptID));
                    if (root != null && root.SaleReceipts != null && root.SaleReceipts.Count > 0)
                    {
                        if (root.SaleReceipts[0].TransactionStatusID.Equals("OPER"))
                        {
                            receipt = root.SaleReceipts[0];
                            details = root.SaleReceiptDetails;
                            // Each line's Indent is copied from the local item catalog by ItemID.
                            // Lines whose item is not in the catalog keep the value they came
                            // with.
                            foreach (SaleReceiptDetails ob in details)
                            {
                                item = QOrderDBStatic.ListAllItem.FirstOrDefault(o => o.ItemID == ob.ItemID);
                                if (item != null)
                                {
                                    ob.Indent = item.Indent;
                                }
                            }
                        }
                        else
                        {
                            // Paid (FIN) and cancelled (CANR) tickets get their own message and
                            // return home. Any other non-OPER status gets "Cannot print the
                            // ticket" without navigating.
                            if (root.SaleReceipts[0].TransactionStatusID.Equals("FIN"))
                            {
                                var strMessage = "The ticket was paid from another workstation";
                                // This method runs on the print thread, so the dialog is posted to
                                // the main thread. null is returned at once, without waiting for
                                // the dialog.
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    IsBusy = false;
                                    await _dialogService.ShowDialog(strMessage, "Warning", "OK", eMessage.Warning);
                                    AutoBackHomeAsync();
                                    return;
                                });
                                return null;
                            }
                            else
                            {
                                if (root.SaleReceipts[0].TransactionStatusID.Equals("CANR"))
                                {
                                    var strMessage = "The ticket was cancelled from another workstation";
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {
                                        IsBusy = false;
                                        await _dialogService.ShowDialog(strMessage, "Warning", "OK", eMessage.Warning);
                                        AutoBackHomeAsync();
                                        return;
                                    });
                                    return null;
                                }
                            }

                            Device.BeginInvokeOnMainThread(() =>
                            {
                                IsBusy = false;
                                _dialogService.ShowDialog("Cannot print the ticket", "Warning", "OK", eMessage.Warning);
                                return;
                            });
                            return null;
                        }
                    }
                }
            }
            else
                if (!string.IsNullOrEmpty(SaleReceiptID))
            {
                root = JsonConvert.DeserializeObject<RootFindReceipt>(receiptService.FindReceiptById(SaleReceiptID));
                if (root != null && root.SaleReceipts != null && root.SaleReceipts.Count > 0)
                {
                    if (root.SaleReceipts[0].TransactionStatusID.Equals("OPER"))
                    {
                        receipt = root.SaleReceipts[0];
                        details = root.SaleReceiptDetails;
                        foreach (SaleReceiptDetails ob in details)
                        {
                            item = QOrderDBStatic.ListAllItem.FirstOrDefault(o => o.ItemID == ob.ItemID);
                            if (item != null)
                            {
                                ob.Indent = item.Indent;
                            }
                        }
                    }
                    else
                    {
                        if (root.SaleReceipts[0].TransactionStatusID.Equals("FIN"))
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                IsBusy = false;
                                await _dialogService.ShowDialog("The ticket was paid", "Warning", "OK", eMessage.Warning);
                                AutoBackHomeAsync();
                                return;
                            });
                            return null;
                        }

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            IsBusy = false;
                            _dialogService.ShowDialog("Cannot print the ticket", "Warning", "OK", eMessage.Warning);
                            return;
                        });
                        return null;
                    }
                }
            }

            if (receipt != null)
            {
                // An empty TableID is replaced with the Guid.Empty text so the column always holds
                // GUID-formatted text.
                if (string.IsNullOrEmpty(receipt.TableID))
                    receipt.TableID = Guid.Empty.ToString();

                // Filled in only when the receipt has no SVC fee. The percent is SVCFee/100
                // rounded to two places, and is zero without terminal info or a virtual-card
                // workstation. With SVCFee 3, the percent is 0.03, and a 45.50 total gives 1.365,
                // rounded away from zero to 1.37. SVCFee 3.5 rounds to 0.04 first.
                if (receipt.SVCFeeAmount == 0)
                {
                    decimal svcFeePercent = Math.Round(AppSettings.TerminalInfo == null || !AppSettings.WorkStation.IsUseCreditCardVitural ? 0 : AppSettings.TerminalInfo.SVCFee / 100, 2, MidpointRounding.AwayFromZero);
                    receipt.SVCFeeAmount = Math.Round(receipt.TotalAmount * svcFeePercent, 2, MidpointRounding.AwayFromZero);
                }
            }

            //Create StoreModel
            if (!string.IsNullOrEmpty(AppSettings.Store))
            {
                // Without a stored store JSON, the Stores table is built from an empty StoreModel.
                store = JsonConvert.DeserializeObject<StoreModel>(AppSettings.Store);
            }

            // Add Data Table Store
            table = new DataTable();
            table = store.ObjectToDataTable<StoreModel>();
            table.TableName = "Stores";
            dataSet.Tables.Add(table);

            // Add Data Table Workstation
            table = new DataTable();
            table = workstation.ObjectToDataTable<Workstation>();
            table.TableName = "Workstation";
            dataSet.Tables.Add(table);

            // Add Data Table SaleReceipts
            table = new DataTable();
            table = receipt.ObjectToDataTable<SaleReceipts>();
            table.TableName = "SaleReceipts";
            dataSet.Tables.Add(table);

            // Add Data Table SaleReceiptDetails
            table = new DataTable();
            table = details.ListObjectToDataTable<SaleReceiptDetails>();
            table.TableName = "SaleReceiptDetails";
            dataSet.Tables.Add(table);

            // The paid-by name is blanked when it equals the cashier's name, so the same person is
            // not printed twice.
            string empName = Utility_Common.GetServerNamePrintReceipt(receipt.CashierID);
            string EmployeeNamePaidName = AppSettings.Employee?.EmployeeFirstName;

            if (empName == EmployeeNamePaidName)
                EmployeeNamePaidName = string.Empty;

            // Add Data Table ParamsInfo
            // Get Customer
            if (receipt != null && !string.IsNullOrEmpty(receipt.CustomerID))
            {
                // The customer found here replaces CustomerCurrent for the rest of the view model,
                // not just for this print.
                List<Customers> customers = JsonConvert.DeserializeObject<List<Customers>>(CustomerService.GetCustomerByID(receipt.CustomerID));
                if (customers != null && customers.Count > 0)
                    CustomerCurrent = customers[0];
            }

            // ParamsInfo holds a single row of print settings: receipt type 1, nothing tendered or
            // returned, not a preview, one copy, and the first receipt printer.
            table = new DataTable();
            table.Columns.Add("empName");
            table.Columns.Add("WorkstationID");
            table.Columns.Add("ReceiptType");
            table.Columns.Add("TotalTendered");
            table.Columns.Add("TotalChange");
            table.Columns.Add("isPreview");
            table.Columns.Add("custPhone");
            table.Columns.Add("custAddress");
            table.Columns.Add("TableName");
            table.Columns.Add("ExtraFee");
            table.Columns.Add("DeliveryFee");
            table.Columns.Add("printChild");
            table.Columns.Add("iNumberOfCopy");
            table.Columns.Add("EmployeeNamePaid");
            table.Columns.Add("PrinterName");

            dataRow = table.NewRow();
            dataRow["empName"] = empName;
            // The WorkstationID column is filled with the workstation's name.
            dataRow["WorkstationID"] = AppSettings.WorkStation.WorkstationName;
            dataRow["ReceiptType"] = 1;
            dataRow["TotalTendered"] = 0;
            dataRow["TotalChange"] = 0;
            dataRow["isPreview"] = false;
            dataRow["custPhone"] = CustomerCurrent == null ? string.Empty : CustomerCurrent.CustomerPhone1;
            dataRow["custAddress"] = string.Empty;
            if (TableCurrent != null && !string.IsNullOrEmpty(TableCurrent.TableName))
                dataRow["TableName"] = TableCurrent.TableName;
            else
                dataRow["TableName"] = string.Empty;
            // ExtraFee is the sum of five receipt fees. For example, service 2 + extra 1 + party 0
            // + area 0.5 + auto gratuity 3 gives 6.5.
            dataRow["ExtraFee"] = receipt.ServiceFee + receipt.ExtraFeeAmount + receipt.PartyServiceFeeAmount + receipt.AreaFeeAmount + receipt.AutoGratuityAmount;
            dataRow["DeliveryFee"] = 0;
            dataRow["printChild"] = false;
            dataRow["iNumberOfCopy"] = 1;
            dataRow["EmployeeNamePaid"] = EmployeeNamePaidName;
            dataRow["PrinterName"] = AppSettings.WorkStation?.Printer1Name;
            table.Rows.Add(dataRow);

            table.TableName = "ParamsInfo";
            dataSet.Tables.Add(table);

            // Add Data Table Configurations
            table = new DataTable();
            table = QOrderDBStatic.ListConfiguration.ListObjectToDataTable<Configuration>();
            table.TableName = "Configuration";
            dataSet.Tables.Add(table);

            // Add Data Table Suggested Tips
            if (AppSettings.CCSuggestedTips.Equals("0.00,0.00,0.00,0.00"))
            {
                if (AppSettings.IsUseSuggestedTipsAmount && AppSettings.SuggestedTipsAmountValue > Total)
                {
                    table = new DataTable();
                    table.TableName = "SuggestedTips";
                    table.Columns.Add("SuggestedTips");
                    dataRow = table.NewRow();
                    dataRow["SuggestedTips"] = AppSettings.CCSuggestedTips;
                    table.Rows.Add(dataRow);
                    dataSet.Tables.Add(table);
                }
            }
            else
            {
                table = new DataTable();
                table.TableName = "SuggestedTips";
                table.Columns.Add("SuggestedTips");
                dataRow = table.NewRow();
                dataRow["SuggestedTips"] = AppSettings.CCSuggestedTips;
                table.Rows.Add(dataRow);
                dataSet.Tables.Add(table);
            }

            return dataSet;
        }

        /// <summary>
        /// Runs on the UI thread only the quick guards: busy, double tap, printer assigned, lines
        /// present. It sets IsBusy, and the slow requests then run on a background thread.
        /// </summary>
        private void PrintAsync(object obj)
        {
            try
            {
                if (IsBusy)
                    return;

                if (AppSettings.CheckIsOpened_DoubleClick())
                    return;

                // Printing needs Printer1Name; the same name is later sent in ParamsInfo as
                // PrinterName.
                if (string.IsNullOrEmpty(AppSettings.WorkStation?.Printer1Name))
                {
                    IsBusy = false;
                    _dialogService.ShowDialog("No printers are assigned. \n Please setup Receipt Printer in Settings", "Printing Problem", "OK", eMessage.Warning);
                    return;
                }

                if (ListSaleReceiptDetails == null || ListSaleReceiptDetails.Count == 0)
                {
                    IsBusy = false;
                    _dialogService.ShowDialog("An error occurred while printing the order. Please run diagnose and try again later", "Technical Problem", "Diagnose and fix problems", eMessage.Error);
                    return;
                }

                IsBusy = true;
                // Runs the license request, builds the DataSet, sends it to the printer and marks
                // the table with status 2. IsBusy is cleared on the UI thread at the end. With an
                // async lambda, the thread itself ends at the first await and the rest runs as a
                // continuation.
                Thread printThread = new Thread(async () =>
                {
                    CheckLicenseDataTable();
                    DataSet dataResult_SaleReceipt = InitDtForPrint_SaleReceipt(null);
                    // Any receipt state that stops printing shows up here as a null DataSet, so
                    // nothing is sent.
                    if (dataResult_SaleReceipt == null || dataResult_SaleReceipt.Tables.Contains("ERROR_TABLE") || dataResult_SaleReceipt.Tables.Contains("ERROR"))
                        return;

                    Print(dataResult_SaleReceipt);

                    if (TableCurrent != null)
                    {
                        if (!await ChangeStatusTable(TableCurrent, 2))
                            Device.BeginInvokeOnMainThread(() => { IsBusy = false; _dialogService.ShowDialog(constConnection.CheckServer, "Warning", "OK", eMessage.Warning); return; });
                        // The local table status is set to 2 after the request, whether it
                        // succeeded or the warning above was posted.
                        TableCurrent.Status = 2;
                    }

                    Device.BeginInvokeOnMainThread(() => { IsBusy = false; return; });
                });
                // A background thread does not keep the app process alive if the app closes.
                printThread.IsBackground = true;
                printThread.Start();
            }
            catch (Exception e)
            {
                // This catch covers only the guards and starting the thread. Exceptions raised
                // inside the thread are not caught here.
                IsBusy = false;
                MireTraOderLogger.Error("PrintAsync on SalesViewModel", e);
            }
        }

        /// <summary>
        /// Send &amp; Print: prints the guest check of the ticket just sent, found by its ID, as Print
        /// does.
        /// </summary>
        private void PrintSentReceipt(string SaleReceiptID)
        {
            // Unlike PrintAsync, this makes no license request and does not touch IsBusy. The
            // table status changes locally only when the server update succeeds. Exceptions inside
            // the thread are logged here.
            new Thread(async () =>
            {
                try
                {
                    DataSet dataResult_SaleReceipt = InitDtForPrint_SaleReceipt(SaleReceiptID);
                    if (dataResult_SaleReceipt == null || dataResult_SaleReceipt.Tables.Contains("ERROR_TABLE") || dataResult_SaleReceipt.Tables.Contains("ERROR"))
                        return;

                    Print(dataResult_SaleReceipt);
                    if (TableCurrent != null && await ChangeStatusTable(TableCurrent, 2))
                        TableCurrent.Status = 2;
                }
                catch (Exception ex)
                {
                    MireTraOderLogger.Error("PrintSentReceipt on SalesViewModel", ex);
                }
            })
            { IsBackground = true }.Start();
        }

        /// <summary>
        /// Serializes the DataSet to JSON and sends it to PrinterService/Printer_SaleReceipt,
        /// blocking until the reply. The reply is ignored, and errors are logged rather than passed
        /// to the caller.
        /// </summary>
        private void Print(DataSet dataSet)
        {
            try
            {
                string recordWorkStation = JsonConvert.SerializeObject(dataSet);

                sTargetFacade = "PrinterService";
                sTargetAction = "Printer_SaleReceipt";
                dsParamsNew = recordWorkStation;

                IRequestService service = DependencyService.Get<IRequestService>();
                string resultWorkStation = service.NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew).Result;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("Print on SalesViewModel", ex);
            }
        }

        #endregion

        #region OTHER

        /// <summary>
        /// Builds a read-only sub-item from a stored receipt line. IsExistsReceipt is set and the
        /// minus button and quantity are hidden. QuantityForceModifier is the sub-item quantity per
        /// parent item, computed the same way in both branches. For example, a modifier quantity of
        /// 4 on a parent quantity of 2 gives 2.
        /// </summary>
        private SubItemViewModel ConvertReceiptDetailToSubItem(SaleReceiptDetails detail, ItemViewModel itemView)
        {
            SubItemViewModel subItemView = new SubItemViewModel
            {
                GroupItemID = detail.GroupID,
                SubItemID = detail.ItemID,
                ItemName = detail.Description,
                Quantity = detail.Quantity,
                RegularPrice = detail.Price,

                VisibleImageMinus = false,
                VisibleQuantity = false,

                PriceInitial = detail.PriceInitial,

                Attribute = detail.Attribute,

                IsExistsReceipt = true,
                ItemNameModify = detail.Description
            };
            if (subItemView.IsForceModifier)
                subItemView.QuantityForceModifier = subItemView.Quantity / itemView.Quantity;
            else
                subItemView.QuantityForceModifier = subItemView.Quantity / itemView.Quantity;

            return subItemView;
        }

        #endregion
    }
}
