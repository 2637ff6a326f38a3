/*
 * Drives a screen that lists card transactions, lets the user change the tip or total on one of
 * them, and settles the terminal's batch. Every server call works the same way: one or more
 * parameter tables go into a DataSet, Json.NET serializes it, a dependency-service request
 * interface sends it with a facade and action name, and the JSON reply is deserialized into a root
 * result object. Loading runs on a background task guarded by IsBusy and sets bound properties for
 * the list, the quick-search button colours and several popup flags. Settlement reads the pending
 * transactions, sends a batch close to the terminal, then saves a computed batch summary. A tip
 * edit sends an adjust to the terminal, then saves the transaction and updates the receipt, in
 * that order.
 */
using SolroNia.Contracts.General;
using SolroNia.ViewModels.Base;
using System;
using System.Collections.Generic;
using SolroNia.Services.Data;
using Xamarin.Forms;
using SolroNia.Model.Class.Payment;
using SolroNia.Utility;
using SolroNia.Model.RootObject.Payment;
using SolroNia.Model.RootObject;
using SolroNia.Contracts.Base;
using System.Threading.Tasks;
using System.Data;
using Plugin.Settings;
using Newtonsoft.Json;
using SolroNia.Model.Class.BatchSettelment;
using System.Globalization;
using SolroNia.Utility.Enum;
using SolroNia.Utility.Const;
using SolroNia.Model;
using System.Linq;
using System.Windows.Input;

namespace SolroNia.ViewModels
{
    /// <summary>
    /// View model bound to the batch settlement page. The command properties route button taps to
    /// the private handlers below, and most handlers first call
    /// AppSettings.CheckIsOpened_DoubleClick and return if it reports true.
    /// </summary>
    public class BatchSettelmentViewModel : ViewModelBase
    {
        /// <summary>
        /// Background of the first quick-search button. Like the other seven colour values, it
        /// starts at its default and only SetColorDefault_QuickSearch changes it.
        /// </summary>
        private string _Background_MyTransactions_ThisTerminal { get; set; } = _BackgroundColor_Default;
        /// <summary>
        /// Background for every quick-search button that is not the current selection.
        /// </summary>
        private const string _BackgroundColor_Default        = "#00000000";

        /// <summary>
        /// Each bound setter raises PropertyChanged with a hand-written name, so that string must
        /// match the property name exactly or the view will not refresh.
        /// </summary>
        public string Background_MyTransactions_ThisTerminal
        {
            get { return _Background_MyTransactions_ThisTerminal; }
            set
            {
                _Background_MyTransactions_ThisTerminal = value;
                OnPropertyChanged("Background_MyTransactions_ThisTerminal");
            }
        }

        /// <summary>
        /// Text colour of the same button. The selected button gets _BackgroundColor_Selected with
        /// _TextColor_Selected; all other buttons get the two default values.
        /// </summary>
        private string _TextColor_MyTransactions_ThisTerminal { get; set; } = _TextColor_Default;
        private const string _TextColor_Default        = "#FFFFFF";
        private const string _BackgroundColor_Selected = "#6495ED";
        private const string _TextColor_Selected       = "#000000";
        public string TextColor_MyTransactions_ThisTerminal
        {
            get { return _TextColor_MyTransactions_ThisTerminal; }
            set
            {
                _TextColor_MyTransactions_ThisTerminal = value;
                OnPropertyChanged("TextColor_MyTransactions_ThisTerminal");
            }
        }

        private string _Background_AllTransactions_ThisTerminal { get; set; } = _BackgroundColor_Default;
        public string Background_AllTransactions_ThisTerminal
        {
            get { return _Background_AllTransactions_ThisTerminal; }
            set
            {
                _Background_AllTransactions_ThisTerminal = value;
                OnPropertyChanged("Background_AllTransactions_ThisTerminal");
            }
        }

        private string _TextColor_AllTransactions_ThisTerminal { get; set; } = _TextColor_Default;
        public string TextColor_AllTransactions_ThisTerminal
        {
            get { return _TextColor_AllTransactions_ThisTerminal; }
            set
            {
                _TextColor_AllTransactions_ThisTerminal = value;
                OnPropertyChanged("TextColor_AllTransactions_ThisTerminal");
            }
        }

        /// <summary>
        /// The two AllTerminal buttons follow the same pattern as the two ThisTerminal buttons
        /// above.
        /// </summary>
        private string _Background_MyTransactions_AllTerminal { get; set; } = _BackgroundColor_Default;
        public string Background_MyTransactions_AllTerminal
        {
            get { return _Background_MyTransactions_AllTerminal; }
            set
            {
                _Background_MyTransactions_AllTerminal = value;
                OnPropertyChanged("Background_MyTransactions_AllTerminal");
            }
        }

        private string _TextColor_MyTransactions_AllTerminal { get; set; } = _TextColor_Default;
        public string TextColor_MyTransactions_AllTerminal
        {
            get { return _TextColor_MyTransactions_AllTerminal; }
            set
            {
                _TextColor_MyTransactions_AllTerminal = value;
                OnPropertyChanged("TextColor_MyTransactions_AllTerminal");
            }
        }

        private string _Background_AllTransactions_AllTerminal { get; set; } = _BackgroundColor_Default;
        public string Background_AllTransactions_AllTerminal
        {
            get { return _Background_AllTransactions_AllTerminal; }
            set
            {
                _Background_AllTransactions_AllTerminal = value;
                OnPropertyChanged("Background_AllTransactions_AllTerminal");
            }
        }

        private string _TextColor_AllTransactions_AllTerminal { get; set; } = _TextColor_Default;
        public string TextColor_AllTransactions_AllTerminal
        {
            get { return _TextColor_AllTransactions_AllTerminal; }
            set
            {
                _TextColor_AllTransactions_AllTerminal = value;
                OnPropertyChanged("TextColor_AllTransactions_AllTerminal");
            }
        }

        /// <summary>
        /// Free text sent as ValueCondition by InitData. GetTransactionDetail clears it after every
        /// successful load, whichever search type ran.
        /// </summary>
        private string _ValueSearch { get; set; } = string.Empty;
        public string ValueSearch
        {
            get { return _ValueSearch; }
            set
            {
                _ValueSearch = value;
                OnPropertyChanged("ValueSearch");
            }
        }

        /// <summary>
        /// Rows shown in the list. Code only ever assigns this property as a whole, so the setter
        /// raises PropertyChanged. Return, void sale and void pre-auth rows in it carry amounts
        /// negated by GetTransactionDetail.
        /// </summary>
        private List<TransactionDetailEntity> _TransactionDetails { get; set; } = new List<TransactionDetailEntity>();
        public List<TransactionDetailEntity> TransactionDetails
        {
            get { return _TransactionDetails; }
            set
            {
                _TransactionDetails = value;
                OnPropertyChanged("TransactionDetails");
            }
        }

        /// <summary>
        /// Row chosen for a tip or total edit by SetAddTip. OKTip, the dataset builders and
        /// SaveTipAsync all read it, and the tip save writes the new Total, Gratuity, fees and
        /// Number back into this same object.
        /// </summary>
        private TransactionDetailEntity _transactionDetailCurrent;
        public TransactionDetailEntity transactionDetailCurrent
        {
            get { return _transactionDetailCurrent; }
            set
            {
                _transactionDetailCurrent = value;
                OnPropertyChanged("transactionDetailCurrent");
            }
        }

        #region Danh cho Settel all
        /// <summary>
        /// Shows the settle button. It is set from the server's SettelmentExists list on each load,
        /// and from InitButtonSettelment after a batch that was already settled.
        /// </summary>
        private bool _BatchSettelmentVisible;
        public bool BatchSettelmentVisible
        {
            get { return _BatchSettelmentVisible; }
            set
            {
                _BatchSettelmentVisible = value;
                OnPropertyChanged("BatchSettelmentVisible");
            }
        }

        /// <summary>
        /// Progress popup shown while BatchSettelment works. It is cleared on the main thread when
        /// the method ends, or directly in its catch.
        /// </summary>
        private bool _popupShowBatchSettelmentVisible;
        public bool popupShowBatchSettelmentVisible
        {
            get { return _popupShowBatchSettelmentVisible; }
            set
            {
                _popupShowBatchSettelmentVisible = value;
                OnPropertyChanged("popupShowBatchSettelmentVisible");
            }
        }
        #endregion
        /// <summary>
        /// Keypad popup for entering a tip or a total. SetAddTip opens it; CancelTip and OKTip
        /// close it.
        /// </summary>
        private bool _popupShowTipVisible;
        public bool popupShowTipVisible
        {
            get { return _popupShowTipVisible; }
            set
            {
                _popupShowTipVisible = value;
                OnPropertyChanged("popupShowTipVisible");
            }
        }

        /// <summary>
        /// Popup caption. SetAddTip switches it between ADJUST TIP and ADJUST TOTAL.
        /// </summary>
        private string _TextAdjust = "ADJUST TIP";
        public string TextAdjust
        {
            get { return _TextAdjust; }
            set
            {
                _TextAdjust = value;
                OnPropertyChanged("TextAdjust");
            }
        }

        /// <summary>
        /// Formatted amount shown on the keypad. InputTip strips it and rebuilds it on every key
        /// press.
        /// </summary>
        private string _TipString = "$0.00";
        public string TipString
        {
            get { return _TipString; }
            set
            {
                _TipString = value;
                OnPropertyChanged("TipString");
            }
        }
        /// <summary>
        /// Numeric value of the keypad entry. It holds either a tip or a full total, depending on
        /// TipFromTotal, until InitDatasetForTIPCreditCard overwrites it with the tip part alone.
        /// </summary>
        private decimal _TipMoney;
        public decimal TipMoney
        {
            get { return _TipMoney; }
            set
            {
                _TipMoney = value;
                OnPropertyChanged("TipMoney");
            }
        }

        /// <summary>
        /// True when the keypad edits the transaction total rather than the tip. OKTip and
        /// InitDatasetForTIPCreditCard branch on it.
        /// </summary>
        private bool _TipFromTotal;
        public bool TipFromTotal
        {
            get { return _TipFromTotal; }
            set
            {
                _TipFromTotal = value;
                OnPropertyChanged("TipFromTotal");
            }
        }

        /// <summary>
        /// Set by SetAddTip so the first key press replaces the prefilled amount instead of
        /// appending to it. InputTip clears it on that first key.
        /// </summary>
        public bool InputFirst;

        /// <summary>
        /// Waiting popup shown while SaveTipAsync runs the adjust.
        /// </summary>
        private bool _popupShowCreditWaitingVisible;
        public bool popupShowCreditWaitingVisible
        {
            get { return _popupShowCreditWaitingVisible; }
            set
            {
                _popupShowCreditWaitingVisible = value;
                OnPropertyChanged("popupShowCreditWaitingVisible");
            }
        }

        #region ShowInfor Error
        /// <summary>
        /// Full error popup showing TitleInforError and DescriptionInforError. It is used when the
        /// receipt update fails, when the adjust reply is missing, and when an exception occurs.
        /// </summary>
        private bool _popupShowInforErrorVisible;
        public bool popupShowInforErrorVisible
        {
            get { return _popupShowInforErrorVisible; }
            set
            {
                _popupShowInforErrorVisible = value;
                OnPropertyChanged("popupShowInforErrorVisible");
            }
        }

        private string _TitleInforError;
        public string TitleInforError
        {
            get { return _TitleInforError; }
            set
            {
                _TitleInforError = value;
                OnPropertyChanged("TitleInforError");
            }
        }

        private string _DescriptionInforError;
        public string DescriptionInforError
        {
            get { return _DescriptionInforError; }
            set
            {
                _DescriptionInforError = value;
                OnPropertyChanged("DescriptionInforError");
            }
        }

        /// <summary>
        /// Second error popup that uses only TitleInforError. It is shown when the terminal returns
        /// a different code for the adjust, or when saving the transaction returns no rows.
        /// </summary>
        private bool _popupShowInforTIPErrorVisible;
        public bool popupShowInforTIPErrorVisible
        {
            get { return _popupShowInforTIPErrorVisible; }
            set
            {
                _popupShowInforTIPErrorVisible = value;
                OnPropertyChanged("popupShowInforTIPErrorVisible");
            }
        }

        #endregion

        #region "Commands"
        /// <summary>
        /// Each getter creates a new Command around its handler on every read, so the binding keeps
        /// whichever instance it read.
        /// </summary>
        public ICommand BackCommand => new Command(BackAsync);
        public ICommand SearchCommand => new Command(Search);
        public ICommand SettelBatchCommand => new Command(SettelBatch);
        public ICommand MyTransactions_ThisTerminalCommand => new Command(MyTransactions_ThisTerminal);
        public ICommand AllTransactions_ThisTerminalCommand => new Command(AllTransactions_ThisTerminal);
        public ICommand MyTransactions_AllTerminalCommand => new Command(MyTransactions_AllTerminal);
        public ICommand AllTransactions_AllTerminalCommand => new Command(AllTransactions_AllTerminal);
        public ICommand AddTipTotalCommand => new Command(AddTipTotal);
        public ICommand AddTipCommand => new Command(AddTip);
        public ICommand CancelTipCommand => new Command(CancelTip);
        public ICommand OKTipCommand => new Command(OKTip);
        public ICommand InputTipCommand => new Command(InputTip);
        public ICommand CloseShowInforTIPCommand => new Command(CloseShowInforTIP);
        public ICommand CloseShowInforCommand => new Command(CloseShowInfor);

        #endregion
        private ReceiptService receiptService;

        /// <summary>
        /// Shared request fields. Most request builders write the facade, the action and the
        /// serialized dataset here just before their call, so afterwards they hold the values of
        /// the last such request.
        /// </summary>
        private string sTargetFacade = string.Empty;
        private string sTargetAction = string.Empty;
        private string dsParamsNew = string.Empty;

        public BatchSettelmentViewModel(INavigationService navigationService, IDialogService dialogService)
            : base(navigationService, dialogService)
        {
            receiptService = new ReceiptService();
        }

        /// <summary>
        /// Starts the first load without awaiting it, so base initialization continues while the
        /// transactions load in the background.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            _ = Task.Run(async () =>
              {
                  // After a 50 ms delay, _IsOpened_DoubleClick is cleared just before calling a
                  // handler that begins with CheckIsOpened_DoubleClick.
                  await Task.Delay(50);
                  AppSettings._IsOpened_DoubleClick = false;
                  // A missing employee converts to ID 0. Users without
                  // ALLOW_VIEW_ALL_CC_TRANSACTIONS start on their own transactions for this
                  // terminal; others start on all transactions for this terminal, and that handler
                  // checks the same permission again.
                  var ePermission_AllTransactions = Utils.CheckPermission(Convert.ToInt32(AppSettings.Employee?.EmployeeID), ePermission.ALLOW_VIEW_ALL_CC_TRANSACTIONS);
                  if (!ePermission_AllTransactions)
                  {
                      MyTransactions_ThisTerminal(null);
                  }
                  else
                  {
                      AllTransactions_ThisTerminal(null);
                  }
              });

            await base.InitializeAsync(data);
        }

        private async void BackAsync(object obj)
        {
            await _navigationService.NavigateBackAsync();
        }
        /// <summary>
        /// Builds the one-row table named params for the terminal batch close: the terminal IP and
        /// the BATCHCLOSE transaction type.
        /// </summary>
        private void InitDataset_BatchSettement(DataSet dataSet)
        {
            var _Params = new ParamsBatch();
            _Params.IPAddress = AppSettings.TerminalInfo?.IPAddress;
            _Params.TransType = eTranType.BATCHCLOSE.ToString();
            var dataTable = new DataTable();
            dataTable = ConvertObjectVsDataTable.ObjectToDataTable<ParamsBatch>(_Params);
            dataTable.TableName = "params";
            dataSet.Tables.Add(dataTable);
        }
        /// <summary>
        /// Sends the batch close to the PAX facade with BATCHCLOSE as the action. Any exception is
        /// logged and becomes an empty string, which deserializes to null and leads BatchSettelment
        /// to its FAILED dialog.
        /// </summary>
        async Task<string> Task_BATCHCLOSE(DataSet dataSet)
        {
            try
            {
                var sJson     = JsonConvert.SerializeObject(dataSet);
                sTargetFacade = "PAX";
                sTargetAction = eTranType.BATCHCLOSE.ToString();
                dsParamsNew   = sJson;

                return await DependencyService.Get<IRequestPaymentService>().ProcessRequestForQOrder(sTargetFacade, sTargetAction, dsParamsNew);

            }
            catch (Exception ex)
            {
                Utility.Logs.MireTraOderLogger.Error("Task_Save_TransactionDetail", ex);
                return string.Empty;
            }
        }
        /// <summary>
        /// Reads the transactions for one merchant serial from the Merchant facade, sending a
        /// one-column, one-row MerchantID table. BatchSettelment and InitButtonSettelment parse the
        /// reply as RootResultTransactionDetailEntity.
        /// </summary>
        async Task<string> Task_GetTransactionByMerchantID(string MerchantID)
        {
            try
            {
                var dataSet = new DataSet();
                var Params = new DataTable();
                Params.Columns.Add("MerchantID");
                Params.Rows.Add(MerchantID);
                dataSet.Tables.Add(Params);
                var sJson = JsonConvert.SerializeObject(dataSet);
                sTargetFacade = "Merchant";
                sTargetAction = "GetTransactionForSettelBatchByMerchantID";
                dsParamsNew = sJson;

                return await DependencyService.Get<IRequestPaymentService>().ProcessRequestForQOrder(sTargetFacade, sTargetAction, dsParamsNew);

            }
            catch (Exception ex)
            {
                Utility.Logs.MireTraOderLogger.Error("Task_GetTransactionByMerchantID", ex);
                return string.Empty;
            }
        }
        /// <summary>
        /// Sums the fetched transactions into one BatchEntity row. Only rows whose Result is
        /// Approved count. Sale and PreAuthCapture rows add to the totals only while TranStatus is
        /// ACTIVE. Return rows subtract their Total from the batch and add their Amount to
        /// TotalReturns. Any other approved row only raises Quantity.
        /// </summary>
        private void InitDataset_Batch(DataSet dataSet, BatchInfo info, List<TransactionDetailEntity> transactionDetails)
        {
            // The sums start at zero. Both callers pass this method only a list with at least one
            // row.
            var Quantity = 0;
            var TotalBatch = 0M;
            var TotalSVCFeeAmount = 0M;
            var TotalSVCFeeForTip = 0M;
            var TotalSales = 0M;
            var TotalTips = 0M;
            var TotalReturns = 0M;
            var TotalForMerchantFee = 0M;

            var Result = string.Empty;
            var TranType = string.Empty;

            var Total = 0M;
            var Amount = 0M;
            var SVCFee = 0M;
            var SVCFeeForGratuity = 0M;
            var Gratuity = 0M;
            var AmountForSVCFee = 0M;
            var TranStatus = string.Empty;

            // The list comes from a fresh server read, so return amounts are positive here and are
            // subtracted explicitly, unlike the negated values shown in TransactionDetails.
            foreach (TransactionDetailEntity item in transactionDetails)
            {
                Result = item.Result;
                TranType = item.TranType;
                Total = item.Total;
                Amount = item.Amount;
                SVCFee = item.SVCFee;
                SVCFeeForGratuity = item.SVCFeeForGratuity;
                Gratuity = item.Gratuity;
                AmountForSVCFee = item.Amount;
                TranStatus = item.TranStatus;
                if (Result == eBatchStatus.Approved.ToString())
                {
                    // Quantity counts every approved row, including inactive sales and types that
                    // add no money.
                    Quantity++;
                    if (TranType == eTranType.Sale.ToString() || TranType == eTranType.PreAuthCapture.ToString())
                    {
                        if (TranStatus == eTranStatus.ACTIVE.ToString())
                        {
                            TotalBatch += Total;
                            // Sales are net of the service fee: Amount 100.00 with SVCFee 3.00
                            // adds 97.00, while TotalBatch and the merchant fee base both take the
                            // full Total.
                            TotalSales += Amount - SVCFee;
                            TotalTips += Gratuity;
                            TotalSVCFeeAmount += SVCFee;
                            TotalSVCFeeForTip += SVCFeeForGratuity;
                            TotalForMerchantFee += Total;
                        }
                    }
                    else if (TranType == eTranType.Return.ToString())
                    {
                        // Example: an active sale with Total 110.00 and a return with Total 20.00
                        // give TotalBatch 90.00 and TotalReturns 20.00. The merchant fee base
                        // stays at 110.00, because returns do not reduce TotalForMerchantFee.
                        TotalBatch -= Total;
                        TotalReturns += AmountForSVCFee;
                    }
                }
            }
            // Each batch gets a new GUID as BatchUnique, and OnCloseBatchImages later sends it
            // together with the batch ID. MerchantID is filled from the terminal serial.
            var _Batch = new BatchEntity
            {
                BatchUnique = Guid.NewGuid().ToString(),
                Date = DateTime.Now,
                ID = info.BatchNum,
                Status = eBatchStatus.Closed.ToString(),
                MerchantID = AppSettings.TerminalInfo?.Serial,
                WorkStationName = AppSettings.WorkStation?.WorkstationName,
                Quantity = Quantity,
                TotalSales = TotalSales,
                TotalReturns = TotalReturns,
                TotalTips = TotalTips,
                TotalSVCFeeForTip = TotalSVCFeeForTip,
                TotalSVCFeeAmount = TotalSVCFeeAmount,
                MerchantFeePercent = AppSettings.TerminalInfo.MerchantFee,
                Total = TotalBatch
            };
            // Merchant fee is a percentage of the sale totals, rounded to cents with midpoints
            // away from zero. With a base of 110.00 and 2.5 percent it is 2.75, so DepositAmount
            // is 90.00 - 2.75 = 87.25. A zero or negative base, or a null percent, gives 0.
            _Batch.MerchantFeeAmount = TotalForMerchantFee > 0 ? Math.Round((TotalForMerchantFee * _Batch.MerchantFeePercent.GetValueOrDefault()) / 100, 2, MidpointRounding.AwayFromZero) : 0;
            _Batch.DepositAmount = _Batch.Total - _Batch.MerchantFeeAmount;

            // When the terminal reply has no batch number, the first transaction's BatchID is
            // used, and failing that a local yyyyMMddHHmmss timestamp. Index 0 exists because
            // callers pass a non-empty list.
            if (string.IsNullOrEmpty(_Batch.ID))
            {
                var BatchID = transactionDetails[0].BatchID;
                if (string.IsNullOrEmpty(BatchID))
                {
                    BatchID = DateTime.Now.ToString("yyyyMMddHHmmss");
                }
                _Batch.ID = BatchID;
            }

            // The summary is sent as a single-row table named Batch.
            var _dataTable = new DataTable();
            _dataTable = ConvertObjectVsDataTable.ObjectToDataTable<BatchEntity>(_Batch);
            _dataTable.TableName = "Batch";
            dataSet.Tables.Add(_dataTable);
        }
        /// <summary>
        /// Posts the Batch table to the Merchant facade's AddBatchSettelment action. On an
        /// exception it logs and returns an empty string.
        /// </summary>
        async Task<string> Task_SaveSettelBatch(DataSet dataSet)
        {
            try
            {
                var sJson = JsonConvert.SerializeObject(dataSet);
                sTargetFacade = "Merchant";
                sTargetAction = "AddBatchSettelment";
                dsParamsNew = sJson;

                return await DependencyService.Get<IRequestPaymentService>().ProcessRequestForQOrder(sTargetFacade, sTargetAction, dsParamsNew);
            }
            catch (Exception ex)
            {
                Utility.Logs.MireTraOderLogger.Error("Task_GetTransactionByMerchantID", ex);
                return string.Empty;
            }
        }
        /// <summary>
        /// Settle button handler. After the double-click guard and the
        /// ALLOW_PERFORM_CREDITCARD_SETTLEMENT check, it runs the whole settlement on a thread pool
        /// task. Because it is async void, exceptions are caught here rather than returned to a
        /// caller.
        /// </summary>
        async void SettelBatch(object obj)
        {
            try
            {
              
                if (AppSettings.CheckIsOpened_DoubleClick()) { return; }
                var ePermission_SettelBatch = Utils.CheckPermission(Convert.ToInt32(AppSettings.Employee?.EmployeeID), ePermission.ALLOW_PERFORM_CREDITCARD_SETTLEMENT);
                if (!ePermission_SettelBatch)
                {
                    await _dialogService.ShowDialog(constMessage.Show_No_Permission_Message, "No Permission", "CLOSE", eMessage.Warning);
                    return;
                }
                await Task.Run(async () =>
                {
                    await BatchSettelment();
                });
            }
            catch (Exception ex)
            {
                Utility.Logs.MireTraOderLogger.Error("OKTip on BatchSettelmentViewModel", ex);
            }
        }
        /// <summary>
        /// Full settlement, run off the UI thread. It checks the terminal IP and that the payment
        /// service is reachable, then reads this terminal's pending transactions. It refuses to
        /// continue if any is a pre-auth, asks for confirmation about untipped ones, sends the
        /// batch close, and branches on the reply code. On the code that leads to SUCCESS it saves
        /// the batch summary, closes batch images and navigates back.
        /// </summary>
        async Task BatchSettelment()
        {
            try
            {
                // Neither precondition check sets a popup, so returning here leaves the screen as
                // it was.
                if (AppSettings.TerminalInfo == null || string.IsNullOrEmpty(AppSettings.TerminalInfo.IPAddress))
                {
                    await _dialogService.ShowDialog($"Please setup IP address of terminal", "Information", "OK", eMessage.Information);
                    return;
                }
                // Reachability is checked against UrlPaymentService formatted with
                // QOrderPaymentServiceAddress, before any request is sent.
                if (!AppSettings.ServiceExists(string.Format(AppSettings.UrlPaymentService, AppSettings.QOrderPaymentServiceAddress)))
                {
                    IsBusy = false;
                    await _dialogService.ShowDialog("Can not process payment service.", "Warning", "OK", eMessage.Warning);
                    return;
                }
                // Transactions are read before the close so the pre-auth block and the untipped
                // warning can run. The same list is summed after a successful close, without a
                // second read.
                var sJson = await Task_GetTransactionByMerchantID(AppSettings.TerminalInfo?.Serial);
                var transactionDetails = JsonConvert.DeserializeObject<RootResultTransactionDetailEntity>(sJson);
                if (transactionDetails != null && transactionDetails.TransactionDetail != null && transactionDetails.TransactionDetail.Count > 0)
                {
                    // Xử lý pre auth
                    if (transactionDetails.TransactionDetail.Any(o => o.TranType.ToString() == eTranType.PreAuth.ToString()) == true)
                    {
                        // Any PreAuth row blocks the close entirely, before the terminal is
                        // contacted.
                        await _dialogService.ShowDialog("Unable to settle this batch. There are Pre-Auth transactions need to be captured or canceled. Please cancel all Pre-Auth transactions or complete the tickets that have Pre-Auth transaction by POS service", "Warning", "CLOSE", eMessage.Warning);
                        return;
                    }
                    // Xử lý cảnh báo Chưa tip
                    if (transactionDetails.TransactionDetail.Where(o => o.TranType != eTranType.Return.ToString()).Any(o => o.Gratuity == 0) == true)
                    {
                        // Rows other than returns whose Gratuity is exactly 0 trigger a yes/no
                        // prompt. Answering NO ends the flow before the terminal is contacted.
                        if (!await _dialogService.ShowConfirmAsync("There are untip transactions. Are you sure to continue to settle this batch?", "Confirm", "YES", "NO", eMessage.Information))
                        {
                            IsBusy = false;
                            return;
                        }
                    }
                }
                // From here the progress popup stays up until the main-thread reset at the end, or
                // the catch. Every branch below falls through to that reset.
                popupShowBatchSettelmentVisible = true;
                var dataSet = new DataSet();
                InitDataset_BatchSettement(dataSet);
                var info = new RootResultBatchSettelment();
                IsBusy = true;
                // The close is sent even if no transactions were fetched. In that case the branch
                // that would save the batch instead shows the terminal's message.
                sJson = await Task_BATCHCLOSE(dataSet);

                info = JsonConvert.DeserializeObject<RootResultBatchSettelment>(sJson);
                // Only the first BatchInfo entry is read. A reply with no entry shows Batch
                // settelment FAILED.
                if (info != null && info.BatchInfo != null && info.BatchInfo.Count > 0)
                {
                    var batchInfo = info.BatchInfo[0];
                    // Reply codes are compared as exact strings. Only this first code's branch
                    // saves the list fetched earlier and reports SUCCESS.
                    if (batchInfo.ResultCode == "000000")
                    {
                        if (transactionDetails != null && transactionDetails.TransactionDetail != null && transactionDetails.TransactionDetail.Count > 0)
                        {
                            dataSet = new DataSet();
                            InitDataset_Batch(dataSet, batchInfo, transactionDetails.TransactionDetail);
                            sJson = await Task_SaveSettelBatch(dataSet);
                            info = JsonConvert.DeserializeObject<RootResultBatchSettelment>(sJson);
                            if (info != null && info.Batchs != null && info.Batchs.Count > 0)
                            {
                                // The saved batch row in the reply supplies the ID and BatchUnique
                                // for the image close request.
                                OnCloseBatchImages(info.Batchs[0]);
                                await _dialogService.ShowDialog("SUCCESS", "Batch Settlement", "CLOSE", eMessage.Success);
                                // Navigation back is posted to the main thread because this method
                                // runs on a pool task. The returned navigation task is not
                                // awaited.
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    this._navigationService.NavigateBackAsync();
                                });
                            }
                            else
                            {
                                // Reached when the save reply has no Batchs rows. Nothing is
                                // retried.
                                await _dialogService.ShowDialog("Update TransactionDetail FAILED", "Error", "CLOSE", eMessage.Error);
                            }
                        }
                        else
                        {
                            await _dialogService.ShowDialog(batchInfo.Message, "Error", "CLOSE", eMessage.Error);
                        }
                    }
                    else if (batchInfo.ResultCode == "100023")
                    {
                        // In the branch that ends with Batch Already Settled, transactions are
                        // read again. If any remain, they are saved as a batch and their images
                        // closed, and a failure in these steps shows no message.
                        sJson = await Task_GetTransactionByMerchantID(AppSettings.TerminalInfo?.Serial);
                        if (!string.IsNullOrEmpty(sJson))
                        {
                            // A reply equal to the ERROR connection marker is skipped rather than
                            // parsed.
                            if (sJson != eConnection.ERROR.ToString())
                            {
                                transactionDetails = JsonConvert.DeserializeObject<RootResultTransactionDetailEntity>(sJson);
                                if (transactionDetails != null && transactionDetails.TransactionDetail != null && transactionDetails.TransactionDetail.Count > 0)
                                {
                                    dataSet = new DataSet();
                                    InitDataset_Batch(dataSet, batchInfo, transactionDetails.TransactionDetail);
                                    sJson = await Task_SaveSettelBatch(dataSet);
                                    info = JsonConvert.DeserializeObject<RootResultBatchSettelment>(sJson);
                                    if (info != null && info.Batchs != null && info.Batchs.Count > 0)
                                    {
                                        OnCloseBatchImages(info.Batchs[0]);
                                    }
                                }
                            }
                        }

                        // Rows whose MerchantID equals this terminal's serial are dropped from the
                        // displayed list. InitButtonSettelment then asks the server again whether
                        // the settle button should stay visible.
                        TransactionDetails = TransactionDetails.Where(o => o.MerchantID != AppSettings.TerminalInfo.Serial).ToList();
                        InitButtonSettelment();
                        await _dialogService.ShowDialog("Batch Already Settled", "Information", "CLOSE", eMessage.Information);
                    }
                    else
                    {
                        await _dialogService.ShowDialog(batchInfo.Message, "Error", "CLOSE", eMessage.Error);
                    }
                }
                else
                {
                    await _dialogService.ShowDialog("Batch settelment FAILED", "Error", "CLOSE", eMessage.Error);
                }
                // Common cleanup for every branch after the close, posted to the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsBusy = false;
                    popupShowBatchSettelmentVisible = false;

                });
            }
            catch (Exception ex)
            {
                // On an exception the flags are reset on the current thread and no dialog is
                // shown; only the log records it.
                IsBusy = false;
                popupShowBatchSettelmentVisible = false;
                Utility.Logs.MireTraOderLogger.Error("SettelBatch On BatchSettelment", ex);
            }
        }
        /// <summary>
        /// Sends a list query whose action name is the enum member's name, so each
        /// eSearchTransactionDetail value maps to a server action of the same name. It uses locals,
        /// so the shared request fields keep their previous values.
        /// </summary>
        async Task<string> Task_GetTransactionDetail(DataSet dataSet, eSearchTransactionDetail type)
        {
            try
            {
                var sJson = JsonConvert.SerializeObject(dataSet);
                var sTargetFacade = "Merchant";
                var sTargetAction = type.ToString();
                var sDataConfigNew_NewProc = sJson;
                return await DependencyService.Get<IRequestPaymentService>().ProcessRequestForQOrder(sTargetFacade, sTargetAction, sDataConfigNew_NewProc);
            }
            catch (Exception ex)
            {
                Utility.Logs.MireTraOderLogger.Error("Task_GetTransactionDetail", ex);
                return string.Empty;
            }
        }
        /// <summary>
        /// One-row filter table holding the current employee ID, the terminal serial and the search
        /// text. It is sent for every search type, including the quick searches.
        /// </summary>
        private void InitData(DataSet dataSet)
        {
            var Params = new DataTable();
            Params.Columns.Add("UserID");
            Params.Columns.Add("MerchantID");
            Params.Columns.Add("ValueCondition");
            var dr = Params.NewRow();
            dr["UserID"] = AppSettings.Employee?.EmployeeID;
            dr["MerchantID"] = AppSettings.TerminalInfo?.Serial;
            dr["ValueCondition"] = ValueSearch;
            Params.Rows.Add(dr);
            dataSet.Tables.Add(Params);
        }
        /// <summary>
        /// Loads the list for one search type. IsBusy acts as a re-entry guard: a call made while
        /// another load runs returns at once. The work runs on an unawaited pool task, so this
        /// method returns before the list arrives, and IsBusy is cleared on the main thread when
        /// the load finishes.
        /// </summary>
        void GetTransactionDetail(eSearchTransactionDetail type)
        {
            try
            {
                if (IsBusy) { return; }
                IsBusy = true;
                Task.Run(() =>
                {
                    try
                    {
                        var sJson = string.Empty;
                        var dataSet = new DataSet();
                        InitData(dataSet);
                        // .Result blocks the pool thread until the reply arrives. An empty-string
                        // reply deserializes to null and takes the branch below.
                        sJson = Task_GetTransactionDetail(dataSet, type).Result;
                        var transactionDetails = JsonConvert.DeserializeObject<RootResultTransactionDetailEntity>(sJson);
                        // A null reply empties the list and hides the settle button.
                        if (transactionDetails == null)
                        {
                            TransactionDetails = new List<TransactionDetailEntity>();
                            BatchSettelmentVisible = false;
                        }
                        else
                        {
                            // Return, VoidSale and VoidPreAuth rows get negative Amount, Total and
                            // Gratuity for display, so a return of 20.00 shows as -20.00.
                            transactionDetails.TransactionDetail.ForEach(o =>
                            {
                                if (o.TranType == eTranType.Return.ToString() || o.TranType == eTranType.VoidSale.ToString() || o.TranType == eTranType.VoidPreAuth.ToString())
                                {
                                    o.Amount *= -1;
                                    o.Total *= -1;
                                    o.Gratuity *= -1;
                                }
                            });
                            // Only free-text searches filter on the client. Without
                            // ALLOW_VIEW_ALL_CC_TRANSACTIONS, both the rows and the settle button
                            // check are limited to entries whose UserID equals the employee ID as
                            // a string. The four quick searches show whatever the server returns.
                            if (type == eSearchTransactionDetail.GetTransactions_WithCondition)
                            {
                                if (!Utils.CheckPermission(Convert.ToInt32(AppSettings.Employee?.EmployeeID), ePermission.ALLOW_VIEW_ALL_CC_TRANSACTIONS))
                                {
                                    TransactionDetails = transactionDetails.TransactionDetail?.Where(o => o.UserID == AppSettings.Employee?.EmployeeID.ToString()).ToList();
                                    BatchSettelmentVisible = transactionDetails.SettelmentExists != null && transactionDetails.SettelmentExists.Where(o => o.UserID == AppSettings.Employee?.EmployeeID.ToString()).Count() > 0;
                                }
                                else
                                {
                                    TransactionDetails = transactionDetails.TransactionDetail;
                                    BatchSettelmentVisible = transactionDetails.SettelmentExists != null && transactionDetails.SettelmentExists.Count > 0;
                                }
                            }
                            else
                            {
                                TransactionDetails = transactionDetails.TransactionDetail;
                                BatchSettelmentVisible = transactionDetails.SettelmentExists != null && transactionDetails.SettelmentExists.Count > 0;
                            }
                        }
                        // The search box is emptied after every successful load, including quick
                        // searches.
                        ValueSearch = string.Empty;
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            IsBusy = false;
                        });
                    }
                    catch (Exception ex)
                    {
                        IsBusy = false;
                        Utility.Logs.MireTraOderLogger.Error("GetTransactionDetail On Task Run", ex);
                    }
                });
            }
            catch (Exception ex)
            {
                Utility.Logs.MireTraOderLogger.Error("GetTransactionDetail On BatchSettelmentViewModel", ex);
            }
        }

        /// <summary>
        /// A free-text search removes the highlight from all four quick-search buttons before
        /// loading.
        /// </summary>
        void Search(object obj)
        {
            if (AppSettings.CheckIsOpened_DoubleClick()) { return; }
            SetColorDefault_QuickSearch(eSearchTransactionDetail.GetTransactions_WithCondition);
            GetTransactionDetail(eSearchTransactionDetail.GetTransactions_WithCondition);
        }

        void MyTransactions_ThisTerminal(object obj)
        {
            if (AppSettings.CheckIsOpened_DoubleClick()) { return; }
            SetColorDefault_QuickSearch(eSearchTransactionDetail.GetMyTransactions_ThisTerminal);
            GetTransactionDetail(eSearchTransactionDetail.GetMyTransactions_ThisTerminal);
        }

        /// <summary>
        /// The permission is checked here as well, so the All buttons show a no-permission dialog
        /// instead of loading. The dialog task is not awaited.
        /// </summary>
        void AllTransactions_ThisTerminal(object obj)
        {
            if (AppSettings.CheckIsOpened_DoubleClick()) { return; }
            var ePermission_AllTransactions = Utils.CheckPermission(Convert.ToInt32(AppSettings.Employee?.EmployeeID), ePermission.ALLOW_VIEW_ALL_CC_TRANSACTIONS);
            if (!ePermission_AllTransactions)
            {
                _dialogService.ShowDialog(constMessage.Show_No_Permission_Message, "No Permission", "CLOSE", eMessage.Warning);
                return;
            }
            SetColorDefault_QuickSearch(eSearchTransactionDetail.GetAllTransactions_ThisTerminal);
            GetTransactionDetail(eSearchTransactionDetail.GetAllTransactions_ThisTerminal);
        }

        void MyTransactions_AllTerminal(object obj)
        {
            if (AppSettings.CheckIsOpened_DoubleClick()) { return; }
            SetColorDefault_QuickSearch(eSearchTransactionDetail.GetMyTransactions_AllTerminal);
            GetTransactionDetail(eSearchTransactionDetail.GetMyTransactions_AllTerminal);
        }

        void AllTransactions_AllTerminal(object obj)
        {
            if (AppSettings.CheckIsOpened_DoubleClick()) { return; }
            var ePermission_AllTransactions = Utils.CheckPermission(Convert.ToInt32(AppSettings.Employee?.EmployeeID), ePermission.ALLOW_VIEW_ALL_CC_TRANSACTIONS);
            if (!ePermission_AllTransactions)
            {
                _dialogService.ShowDialog(constMessage.Show_No_Permission_Message, "No Permission", "CLOSE", eMessage.Warning);
                return;
            }
            SetColorDefault_QuickSearch(eSearchTransactionDetail.GetAllTransactions_AllTerminal);
            GetTransactionDetail(eSearchTransactionDetail.GetAllTransactions_AllTerminal);
        }

        /// <summary>
        /// Sets all eight colour properties so exactly one quick-search button looks selected, or
        /// none for a free-text search. Each matched case raises eight PropertyChanged events.
        /// </summary>
        private void SetColorDefault_QuickSearch(eSearchTransactionDetail eSearch)
        {
            switch (eSearch)
            {
                case eSearchTransactionDetail.GetMyTransactions_ThisTerminal:
                    Background_AllTransactions_ThisTerminal = _BackgroundColor_Default;
                    Background_MyTransactions_ThisTerminal = _BackgroundColor_Selected;
                    Background_AllTransactions_AllTerminal = _BackgroundColor_Default;
                    Background_MyTransactions_AllTerminal = _BackgroundColor_Default;
                    TextColor_AllTransactions_ThisTerminal = _TextColor_Default;
                    TextColor_MyTransactions_ThisTerminal = _TextColor_Selected;
                    TextColor_AllTransactions_AllTerminal = _TextColor_Default;
                    TextColor_MyTransactions_AllTerminal = _TextColor_Default;
                    break;
                case eSearchTransactionDetail.GetAllTransactions_ThisTerminal:
                    Background_AllTransactions_ThisTerminal = _BackgroundColor_Selected;
                    Background_MyTransactions_ThisTerminal = _BackgroundColor_Default;
                    Background_AllTransactions_AllTerminal = _BackgroundColor_Default;
                    Background_MyTransactions_AllTerminal = _BackgroundColor_Default;
                    TextColor_AllTransactions_ThisTerminal = _TextColor_Selected;
                    TextColor_MyTransactions_ThisTerminal = _TextColor_Default;
                    TextColor_AllTransactions_AllTerminal = _TextColor_Default;
                    TextColor_MyTransactions_AllTerminal = _TextColor_Default;
                    break;
                case eSearchTransactionDetail.GetMyTransactions_AllTerminal:
                    Background_AllTransactions_ThisTerminal = _BackgroundColor_Default;
                    Background_MyTransactions_ThisTerminal = _BackgroundColor_Default;
                    Background_AllTransactions_AllTerminal = _BackgroundColor_Default;
                    Background_MyTransactions_AllTerminal = _BackgroundColor_Selected;
                    TextColor_AllTransactions_ThisTerminal = _TextColor_Default;
                    TextColor_MyTransactions_ThisTerminal = _TextColor_Default;
                    TextColor_AllTransactions_AllTerminal = _TextColor_Default;
                    TextColor_MyTransactions_AllTerminal = _TextColor_Selected;
                    break;
                case eSearchTransactionDetail.GetAllTransactions_AllTerminal:
                    Background_AllTransactions_ThisTerminal = _BackgroundColor_Default;
                    Background_MyTransactions_ThisTerminal = _BackgroundColor_Default;
                    Background_AllTransactions_AllTerminal = _BackgroundColor_Selected;
                    Background_MyTransactions_AllTerminal = _BackgroundColor_Default;
                    TextColor_AllTransactions_ThisTerminal = _TextColor_Default;
                    TextColor_MyTransactions_ThisTerminal = _TextColor_Default;
                    TextColor_AllTransactions_AllTerminal = _TextColor_Selected;
                    TextColor_MyTransactions_AllTerminal = _TextColor_Default;
                    break;
                case eSearchTransactionDetail.GetTransactions_WithCondition:
                    Background_AllTransactions_ThisTerminal = _BackgroundColor_Default;
                    Background_MyTransactions_ThisTerminal = _BackgroundColor_Default;
                    Background_AllTransactions_AllTerminal = _BackgroundColor_Default;
                    Background_MyTransactions_AllTerminal = _BackgroundColor_Default;
                    TextColor_AllTransactions_ThisTerminal = _TextColor_Default;
                    TextColor_MyTransactions_ThisTerminal = _TextColor_Default;
                    TextColor_AllTransactions_AllTerminal = _TextColor_Default;
                    TextColor_MyTransactions_AllTerminal = _TextColor_Default;
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Keypad handler. It strips $, % and . from the current display, appends the key, and
        /// reads the last two digits as cents. Example: $0.05 plus key 0 gives 0050, split into 00
        /// and 50, so TipMoney becomes 0.50 and TipString is formatted as currency in the current
        /// culture.
        /// </summary>
        private void InputTip(object obj)
        {
            var InputKey = obj.ToString();
            var _TipString = this.TipString;
            // The first key after SetAddTip starts from $0.00, so typing 7 over a prefilled $12.00
            // gives $0.07 instead of $120.07.
            if (InputFirst)
            {
                _TipString = "$0.00";
                InputFirst = false;
            }
            // The clear key resets both the display and the amount. InputFirst has already been
            // cleared above if it was set.
            if (InputKey == "clear")
            {
                TipString = "$0.00";
                TipMoney = 0;
                return;
            }
            // Once the formatted string is longer than 12 characters, further keys are ignored.
            // This check runs on the display text before the new key is added.
            if (_TipString.Length > 12)
            {
                return;
            }
            _TipString = _TipString.Replace("%", "").Replace("$", "").Replace(".", "");
            _TipString += InputKey;
            var SoTienChan = decimal.Parse(_TipString.Substring(0, _TipString.Length - 2));
            var SoThapQuat = (decimal.Parse(_TipString.Substring(_TipString.Length - 2, 2))) / 100;
            TipMoney = SoTienChan + SoThapQuat;
            TipString = Math.Round(TipMoney, 2, MidpointRounding.AwayFromZero).ToString("C", System.Globalization.CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Opens the keypad for a row, prefilled with the row's Total or its Gratuity depending on
        /// the mode. Void sale, voided, return, pre-auth and void pre-auth rows are ignored, as is
        /// a null argument or one of another type. transactionDetailCurrent is assigned before
        /// these checks, so an ignored row still becomes the current row.
        /// </summary>
        void SetAddTip(object obj, bool AddTiFromTotal)
        {
            transactionDetailCurrent = obj as TransactionDetailEntity;
            if (transactionDetailCurrent == null) { return; }
            if (transactionDetailCurrent.TranType == eTranType.VoidSale.ToString()
                || transactionDetailCurrent.TranStatus == eTranStatus.VOIDED.ToString()
                || transactionDetailCurrent.TranType == eTranType.Return.ToString()
                || transactionDetailCurrent.TranType == eTranType.PreAuth.ToString()
                || transactionDetailCurrent.TranType == eTranType.VoidPreAuth.ToString()) { return; }

            TipFromTotal = AddTiFromTotal;
            TextAdjust = AddTiFromTotal ? "ADJUST TOTAL" : "ADJUST TIP";
            TipMoney = AddTiFromTotal ? transactionDetailCurrent.Total : transactionDetailCurrent.Gratuity;
            TipString = Math.Round(TipMoney, 2, MidpointRounding.AwayFromZero).ToString("C", System.Globalization.CultureInfo.CurrentCulture);
            InputFirst = true;
            popupShowTipVisible = true;
        }

        void AddTip(object obj)
        {
            if (AppSettings.CheckIsOpened_DoubleClick()) { return; }
            SetAddTip(obj, false);
        }
        void AddTipTotal(object obj)
        {
            if (AppSettings.CheckIsOpened_DoubleClick()) { return; }
            SetAddTip(obj, true);
        }

        /// <summary>
        /// Closing the keypad leaves TipMoney and transactionDetailCurrent as they were. The next
        /// SetAddTip sets them again.
        /// </summary>
        void CancelTip(object obj)
        {
            if (AppSettings.CheckIsOpened_DoubleClick()) { return; }
            popupShowTipVisible = false;
        }
        /// <summary>
        /// Checks the keypad value and starts the adjust on a pool task. In total mode the entry
        /// must be greater than Amount: with Amount 20.00, an entry of 20.00 is rejected, 45.00
        /// asks for confirmation because the tip part 25.00 exceeds 20.00, and a value equal to the
        /// current Total does nothing. In tip mode an unchanged Gratuity does nothing.
        /// </summary>
        async void OKTip(object obj)
        {
            try
            {
                if (AppSettings.CheckIsOpened_DoubleClick()) { return; }
                popupShowTipVisible = false;
                if (TipFromTotal)
                {
                    if (TipMoney <= transactionDetailCurrent.Amount)
                    {
                        await _dialogService.ShowDialog("Total Amount must be the equal or greater than the original Amount.", "ADJUST TOTAL", "CLOSE", eMessage.Information);
                        return;
                    }
                    if (TipMoney - transactionDetailCurrent.Amount > transactionDetailCurrent.Amount)
                    {
                        if (!await _dialogService.ShowConfirmAsync($"Tip adjust amount {TipMoney.ToString("C", CultureInfo.CurrentCulture)} is greater than the original amount {transactionDetailCurrent.Amount.ToString("C", CultureInfo.CurrentCulture)}.\nDo you want to continue?", "ADJUST TOTAL", "YES", "NO", eMessage.Information))
                        {
                            return;
                        }
                    }
                    if (TipMoney == transactionDetailCurrent.Total)
                    {
                        return;
                    }
                }
                else if (TipMoney == transactionDetailCurrent.Gratuity)
                {
                    return;
                }
                await Task.Run(async () =>
                {
                    await SaveTipAsync();
                });
            }
            catch (Exception ex)
            {
                Utility.Logs.MireTraOderLogger.Error("OKTip on BatchSettelmentViewModel", ex);
            }
        }
        /// <summary>
        /// Recomputes the fee fields on the current row itself, since revert refers to the same
        /// object as transactionDetailCurrent, and turns the row into the TransactionDetail table.
        /// TipMoney already holds only the tip part here. With a 5.00 tip and a terminal
        /// MerchantFee of 3, SVCFeeForGratuity is 0.15; it is 0 when the terminal's SVCFee is not
        /// positive.
        /// </summary>
        private void InitDataset_CreditCard_ForMerchant_TransactionDetail(DataSet dataSet)
        {
            var revert = transactionDetailCurrent;
            var _TipMoney = TipMoney;
            revert.SVCFeeForGratuity = Math.Round(_TipMoney * (AppSettings.TerminalInfo.SVCFee > 0 ? AppSettings.TerminalInfo.MerchantFee : 0) / 100, 2, MidpointRounding.AwayFromZero);
            // The tip and total merchant fees use AppSettings.MerchantFee, while the line above
            // takes its percent from the terminal info. MerchantFee is computed from Total after
            // SaveTipAsync has set it from the terminal reply.
            revert.MerchantFeeForTip = Math.Round(_TipMoney * AppSettings.MerchantFee / 100, 2, MidpointRounding.AwayFromZero);
            revert.MerchantFee = Math.Round(revert.Total * AppSettings.MerchantFee / 100, 2, MidpointRounding.AwayFromZero);
            var dataTable = new DataTable();
            dataTable = ConvertObjectVsDataTable.ObjectToDataTable<TransactionDetailEntity>(revert);
            dataTable.TableName = "TransactionDetail";
            dataSet.Tables.Add(dataTable);
        }

        /// <summary>
        /// Saves the updated row through the Merchant facade's UpdateTransactionDetail action. An
        /// exception becomes an empty string.
        /// </summary>
        async Task<string> Task_Save_TransactionDetail(DataSet dataSet)
        {
            try
            {
                var sJson = JsonConvert.SerializeObject(dataSet);
                sTargetFacade = "Merchant";
                sTargetAction = "UpdateTransactionDetail";
                dsParamsNew = sJson;

                return await DependencyService.Get<IRequestPaymentService>().ProcessRequestForQOrder(sTargetFacade, sTargetAction, dsParamsNew);
            }
            catch (Exception ex)
            {
                Utility.Logs.MireTraOderLogger.Error("Task_Save_TransactionDetail", ex);
                return string.Empty;
            }
        }
        /// <summary>
        /// Adds a one-row CCInfo table carrying the row's ID as both the old and the new
        /// transaction, its Number, workstation, tip and fee values. It reads
        /// transactionDetailCurrent after SaveTipAsync has written the new values into it.
        /// </summary>
        private void InitDataset_UpdateGratuityForCredicardPaymentDetail(DataSet dataSet)
        {
            var CCInfo = new DataTable();
            CCInfo.TableName = "CCInfo";
            CCInfo.Columns.Add("OldCCTransaction", typeof(string));
            CCInfo.Columns.Add("NewCCTransaction", typeof(string));
            CCInfo.Columns.Add("NewCCNumber", typeof(string));
            CCInfo.Columns.Add("WorkstationID", typeof(string));
            CCInfo.Columns.Add("Gratuity", typeof(decimal));
            CCInfo.Columns.Add("SVCFeeForGratuity", typeof(decimal));
            CCInfo.Columns.Add("MerchantFee", typeof(decimal));
            CCInfo.Columns.Add("MerchantFeeForTip", typeof(decimal));
            CCInfo.Rows.Add(transactionDetailCurrent.ID, transactionDetailCurrent.ID, transactionDetailCurrent.Number, transactionDetailCurrent.WorkstationID, transactionDetailCurrent.Gratuity, transactionDetailCurrent.SVCFeeForGratuity, transactionDetailCurrent.MerchantFee, transactionDetailCurrent.MerchantFeeForTip);
            dataSet.Tables.Add(CCInfo);
        }
        /// <summary>
        /// Unlike the payment calls, this one goes through IRequestService.NewProcessRequest to the
        /// Receipt facade. On an exception it logs only the exception message.
        /// </summary>
        async Task<string> ResultPaymentUpdateReceipt(DataSet dataSet)
        {
            try
            {
                var sJson = JsonConvert.SerializeObject(dataSet);
                sTargetFacade = "Receipt";
                sTargetAction = "UpdateGratuityForCredicardPaymentDetail";
                dsParamsNew = sJson;

                return await DependencyService.Get<IRequestService>().NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew);
            }
            catch (Exception ex)
            {
                Utility.Logs.MireTraOderLogger.Error("ResultPaymentUpdateReceipt on BatchSettelmentViewModel", ex.Message);
                return string.Empty;
            }
        }
        /// <summary>
        /// Builds the ADJUST request for the terminal, using the local time as an eight-digit
        /// HHmmssff InvNum. In total mode the tip sent is the entry minus Amount, and TipMoney is
        /// overwritten with that value: a 25.00 total on a 20.00 sale sends and stores 5.00. When a
        /// row is set, its own TerminalIpAddress replaces the IP from the settings.
        /// </summary>
        private void InitDatasetForTIPCreditCard(DataSet dataSet)
        {
            var _Params = new ParamCreditCard();
            _Params.InvNum = DateTime.Now.ToString("HHmmssff");
            _Params.IPAddress = AppSettings.TerminalInfo.IPAddress;
            _Params.TenderType = eTenderType.CREDIT.ToString();
            _Params.TransType = eTranType.ADJUST.ToString();
            _Params.TipAmount = TipMoney = TipFromTotal ? TipMoney - transactionDetailCurrent.Amount : TipMoney;
            if (transactionDetailCurrent != null)
            {
                _Params.RefNo = transactionDetailCurrent.RefNo;
                _Params.OrigRefNum = transactionDetailCurrent.OrderID;
                _Params.IPAddress = transactionDetailCurrent.TerminalIpAddress;
            }
            var dataTable = new DataTable();
            dataTable = ConvertObjectVsDataTable.ObjectToDataTable<ParamCreditCard>(_Params);
            dataTable.TableName = "Params";
            dataSet.Tables.Add(dataTable);
        }

        /// <summary>
        /// Sends the adjust through the PAX facade with ADJUST as the action. An exception becomes
        /// an empty string.
        /// </summary>
        async Task<string> Task_PaymentForTIPCreditCard(DataSet dataSet)
        {
            try
            {
                var sJson = JsonConvert.SerializeObject(dataSet);
                sTargetFacade = "PAX";
                sTargetAction = eTranType.ADJUST.ToString();
                dsParamsNew = sJson;

                return await DependencyService.Get<IRequestPaymentService>().ProcessRequestForQOrder(sTargetFacade, sTargetAction, dsParamsNew);

            }
            catch (Exception ex)
            {
                Utility.Logs.MireTraOderLogger.Error("Task_PaymentForTIPCreditCard", ex);
                return string.Empty;
            }
        }
        /// <summary>
        /// Tip adjust flow, with the same two preconditions as BatchSettelment. It sends the adjust
        /// to the terminal; on the code checked below, the row takes the Total and Gratuity from
        /// the reply, is saved through the Merchant facade, and the receipt is updated through the
        /// Receipt facade. Each step runs only if the previous one returned data.
        /// </summary>
        async Task SaveTipAsync()
        {
            try
            {
                if (AppSettings.TerminalInfo == null || string.IsNullOrEmpty(AppSettings.TerminalInfo.IPAddress))
                {
                    await _dialogService.ShowDialog($"Please setup IP address of terminal", "Information", "OK", eMessage.Information);
                    return;
                }
                if (!AppSettings.ServiceExists(string.Format(AppSettings.UrlPaymentService, AppSettings.QOrderPaymentServiceAddress)))
                {
                    IsBusy = false;
                    await _dialogService.ShowDialog("Can not process payment service.", "Warning", "OK", eMessage.Warning);
                    return;
                }
                var dataSet = new DataSet();
                var result = new RootResultPaymentCreditCard();
                // The busy state and the waiting popup stay on until an early-returning branch or
                // the final main-thread reset clears them.
                IsBusy = true;
                popupShowCreditWaitingVisible = true;
                dataSet = new DataSet();
                InitDatasetForTIPCreditCard(dataSet);
                result = JsonConvert.DeserializeObject<RootResultPaymentCreditCard>(await Task_PaymentForTIPCreditCard(dataSet));

                if (result != null && result.TransactionDetail != null && result.TransactionDetail.Count > 0)
                {
                    var resultCreditCard = result.TransactionDetail[0];
                    if (resultCreditCard.ReturnCode == "000000")
                    {
                        // thanh toán tip thành công
                        //Total
                        transactionDetailCurrent.Total = resultCreditCard.Total.GetValueOrDefault();
                        // Missing values in the reply become 0 through GetValueOrDefault. They
                        // overwrite the row before the fee recalculation reads Total.
                        transactionDetailCurrent.Gratuity = resultCreditCard.Gratuity.GetValueOrDefault();

                        // A new dataset holds only the TransactionDetail table for the save.
                        dataSet = new DataSet();
                        InitDataset_CreditCard_ForMerchant_TransactionDetail(dataSet);
                        var resultMerchant = JsonConvert.DeserializeObject<RootResultMerchant>(await Task_Save_TransactionDetail(dataSet));
                        if (resultMerchant != null && resultMerchant.TransactionDetails != null && resultMerchant.TransactionDetails.Count > 0)
                        {
                            //lưu thành công
                            resultCreditCard = resultMerchant.TransactionDetails[0];
                            if (transactionDetailCurrent != null)
                            {
                                // Only Number is copied back from the saved row. resultCreditCard
                                // now refers to that saved row and supplies the error text below.
                                transactionDetailCurrent.Number = resultCreditCard.Number;
                            }
                            // CCInfo is added to the same dataset, so the receipt request carries
                            // both the TransactionDetail table and the CCInfo table.
                            InitDataset_UpdateGratuityForCredicardPaymentDetail(dataSet);
                            var resultReceipt = JsonConvert.DeserializeObject<RootResultReceipt>(await ResultPaymentUpdateReceipt(dataSet));
                            // The receipt update counts as done when the reply parses and its
                            // ERROR_TABLE is missing or empty.
                            if (resultReceipt != null && (resultReceipt.ERROR_TABLE == null || resultReceipt.ERROR_TABLE.Count == 0))
                            {
                                popupShowCreditWaitingVisible = false;
                                // The edited row is already in TransactionDetails. Assigning a
                                // copy of the list raises PropertyChanged, so the view redraws the
                                // new tip and total.
                                var trans = TransactionDetails.Find(o => o.ID == transactionDetailCurrent.ID);
                                if (trans != null)
                                {
                                    TransactionDetails = new List<TransactionDetailEntity>(TransactionDetails);
                                }
                            }
                            else
                            {
                                // The ticket number is left-padded to six digits, so 42 becomes
                                // 000042. This branch clears the busy state itself and returns
                                // before the common reset.
                                TitleInforError = "Update Sale Receipt Failed #: " + transactionDetailCurrent.TicketNumber.PadLeft(6, '0');
                                DescriptionInforError = $"{resultCreditCard.TenderType} - {resultCreditCard.CardNumber} - {resultCreditCard.Description} - {resultCreditCard.Total}";
                                popupShowCreditWaitingVisible = false;
                                popupShowInforErrorVisible = true;
                                IsBusy = false;
                                return;
                            }
                        }
                        else
                        {
                            // Reached only after the terminal adjust returned the code checked
                            // above. IsBusy is cleared by the common reset after the branch.
                            TitleInforError = "Can not process payment service.";
                            popupShowCreditWaitingVisible = false;
                            popupShowInforTIPErrorVisible = true;
                        }
                    }
                    else
                    {
                        // The terminal's TextResponse becomes the popup title. The waiting popup
                        // is cleared by the common reset below.
                        TitleInforError = resultCreditCard.TextResponse;
                        popupShowInforTIPErrorVisible = true;
                    }
                }
                else
                {
                    // No usable adjust reply at all: the full error popup is shown and the method
                    // returns early.
                    TitleInforError = "Credit Card For TIP: FAILED";
                    DescriptionInforError = string.Empty;
                    popupShowCreditWaitingVisible = false;
                    popupShowInforErrorVisible = true;
                    IsBusy = false;
                    return;
                }
                // Common reset, posted to the main thread, for branches that do not return early.
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsBusy = false;
                    popupShowCreditWaitingVisible = false;
                });
            }
            catch (Exception ex)
            {
                // Any exception ends with the full error popup and a log entry.
                IsBusy = false;
                popupShowCreditWaitingVisible = false;
                TitleInforError = "Credit Card For TIP: FAILED";
                DescriptionInforError = string.Empty;
                popupShowInforErrorVisible = true;
                Utility.Logs.MireTraOderLogger.Error("Credit Card on BatchSettelmentViewModel", ex);
            }
        }


        private void CloseShowInforTIP(object obj)
        {
            popupShowInforTIPErrorVisible = false;
        }

        private void CloseShowInfor(object obj)
        {
            popupShowInforErrorVisible = false;
        }

        /// <summary>
        /// Asks the Merchant facade's CheckTransactionExistsForSettelBatch action about one
        /// merchant serial, sending the same MerchantID table as Task_GetTransactionByMerchantID.
        /// It returns the raw JSON, or an empty string on an exception.
        /// </summary>
        async Task<string> Task_CheckTransactionExistsForSettelBatch(string MerchantID)
        {
            try
            {
                var dataSet = new DataSet();
                var Params = new DataTable();
                Params.Columns.Add("MerchantID");
                Params.Rows.Add(MerchantID);
                dataSet.Tables.Add(Params);
                var sJson = JsonConvert.SerializeObject(dataSet);
                sTargetFacade = "Merchant";
                sTargetAction = "CheckTransactionExistsForSettelBatch";
                dsParamsNew = sJson;

                return await DependencyService.Get<IRequestPaymentService>().ProcessRequestForQOrder(sTargetFacade, sTargetAction, dsParamsNew);

            }
            catch (Exception ex)
            {
                Utility.Logs.MireTraOderLogger.Error("CheckTransactionExistsForSettelBatch On BatchSettelmentViewModel", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Blocks on Task_GetTransactionByMerchantID with .Result. It shows the settle button only
        /// if the server still returns at least one transaction for this terminal's serial; an
        /// empty reply, or a failed one that becomes an empty string, hides it.
        /// </summary>
        private void InitButtonSettelment()
        {
            try
            {
               var transactionDetails = JsonConvert.DeserializeObject<RootResultTransactionDetailEntity>(Task_GetTransactionByMerchantID(AppSettings.TerminalInfo?.Serial).Result);
                if (transactionDetails != null && transactionDetails.TransactionDetail != null && transactionDetails.TransactionDetail.Count > 0)
                {
                    BatchSettelmentVisible = true;
                }
                else
                {
                    BatchSettelmentVisible = false;
                }

            }
            catch (Exception ex)
            {
                Utility.Logs.MireTraOderLogger.Error("InitButtonSettelment On BatchSettelmentViewModel", ex);
            }
        }

        /// <summary>
        /// Builds the image close request from the saved batch and starts it without awaiting. The
        /// caller continues at once, and the reply is never read.
        /// </summary>
        private void OnCloseBatchImages(BatchEntity info)
        {
            try
            {
                var dataSet = new DataSet();
                InitData_OnCloseBatchImages(dataSet, info, AppSettings.TerminalInfo?.Serial);
                Task_OnCloseBatchImages(dataSet);
            }
            catch (Exception ex)
            {
                Utility.Logs.MireTraOderLogger.Error("OnCloseBatchImages On BatchSettelmentViewModel", ex);
            }
        }
        /// <summary>
        /// One-row table holding the batch ID as Folder, the merchant serial and the batch's
        /// BatchUnique.
        /// </summary>
        private void InitData_OnCloseBatchImages(DataSet dataSet, BatchEntity info, string MerchantID)
        {
            var Params = new DataTable();
            Params.Columns.Add("Folder");
            Params.Columns.Add("MerchantID");
            Params.Columns.Add("BatchUnique");
            Params.Rows.Add(info.ID, MerchantID, info.BatchUnique);
            dataSet.Tables.Add(Params);
        }
        /// <summary>
        /// Posts to the Receipt facade's OnCloseBatchImages action through IRequestService. On an
        /// exception it logs only the exception message and returns an empty string.
        /// </summary>
        async Task<string> Task_OnCloseBatchImages(DataSet dataSet)
        {
            try
            {
                var sJson = JsonConvert.SerializeObject(dataSet);
                sTargetFacade = "Receipt";
                sTargetAction = "OnCloseBatchImages";
                dsParamsNew = sJson;

                return await DependencyService.Get<IRequestService>().NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew);
            }
            catch (Exception ex)
            {
                Utility.Logs.MireTraOderLogger.Error("Task_OnCloseBatchImages on BatchSettelmentViewModel", ex.Message);
                return string.Empty;
            }
        }
    }
}
