/*
 * Backs a batch history screen with two views. The summary view sends a date range and search text
 * to the "Merchant" facade, lists the returned batches newest first with returns negated, and adds
 * them up into footer totals. Choosing a batch opens the detail view, which loads that batch's
 * transactions once and then filters them locally by text. Each load runs on a worker thread
 * behind the shared IsBusy flag, so a load requested while another is still running is dropped.
 * Most user commands first return early when AppSettings.CheckIsOpened_DoubleClick() reports true.
 */
using SolroNia.Model;
using SolroNia.Model.Class.BatchSettelment;
using SolroNia.Model.RootObject;
using SolroNia.Utility;
using SolroNia.Utility.Enum;
using SolroNia.Utility.Logs;
using SolroNia.ViewModels.Base;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using SolroNia.Services.Data;

namespace SolroNia.ViewModels
{
    /// <summary>
    /// View model bound by the batch history page; every bindable property raises OnPropertyChanged
    /// with its own name in its setter.
    /// </summary>
    public class BatchHistoryViewModel : ViewModelBase
    {
        #region Bind Data

        /// <summary>
        /// Batches from the last summary load, newest first; may be null when the reply has no
        /// Batchs list.
        /// </summary>
        private List<Batchs> _ListBatchs;
        public List<Batchs> ListBatchs
        {
            get { return _ListBatchs; }
            set
            {
                _ListBatchs = value;
                OnPropertyChanged(nameof(ListBatchs));
            }
        }

        /// <summary>
        /// Free text sent to the server as SearchValue; it is cleared after a load started by
        /// SearchValueCommand.
        /// </summary>
        private string _ValueSearch { get; set; } = string.Empty;
        public string ValueSearch
        {
            get { return _ValueSearch; }
            set
            {
                _ValueSearch = value;
                OnPropertyChanged(nameof(ValueSearch));
            }
        }

        /// <summary>
        /// Caption for the fee column; the constructor replaces it when the terminal settings
        /// supply a non-empty label.
        /// </summary>
        private string _MerchantFeeLable = "Bank Fee";
        public string MerchantFeeLable
        {
            get { return _MerchantFeeLable; }
            set
            {
                _MerchantFeeLable = value;
                OnPropertyChanged(nameof(MerchantFeeLable));
            }
        }

        private string _DepositAmountLable = "Deposit Amount";
        public string DepositAmountLable
        {
            get { return _DepositAmountLable; }
            set
            {
                _DepositAmountLable = value;
                OnPropertyChanged(nameof(DepositAmountLable));
            }
        }


        /// <summary>
        /// Start day of the search; its time of day comes from TimeFrom when the request is built.
        /// </summary>
        private DateTime _DateFrom = DateTime.Today;
        public DateTime DateFrom
        { get { return _DateFrom; }
            // Keeps DateTo in the same month as DateFrom. If the new start is after DateTo, or
            // falls in another month, DateTo moves to the last day of the start's month; e.g.
            // picking the 10th of a 30-day month while DateTo lies in an earlier month sets DateTo
            // to the 30th. The end time is reset to 23:59:59 in every case.
            set {
                _DateFrom = value;
                if (_DateFrom.Date > DateTo.Date)
                {
                    DateTo = new DateTime(_DateFrom.Year, _DateFrom.Month, 1).AddMonths(1).AddSeconds(-1).Date;
                }
                else if (_DateFrom.Month != DateTo.Month)
                {
                    DateTo = new DateTime(_DateFrom.Year, _DateFrom.Month, 1).AddMonths(1).AddSeconds(-1).Date;
                }
                TimeTo = new TimeSpan(23, 59, 59);
                OnPropertyChanged(nameof(DateFrom));
            }
        }
        /// <summary>
        /// Start time of day added to DateFrom in the request; the quick-range buttons set it to
        /// midnight, because DateTime.Today.TimeOfDay is always zero.
        /// </summary>
        private TimeSpan _TimeFrom = new TimeSpan(00, 00, 00);
        public TimeSpan TimeFrom
        {
            get { return _TimeFrom; }
            set { _TimeFrom = value;
                OnPropertyChanged(nameof(TimeFrom));
            }
        }
        private DateTime _DateTo = DateTime.Today;
        public DateTime DateTo
        {
            get { return _DateTo; }
            // A value earlier than DateFrom is replaced by DateFrom itself, so the range never
            // runs backwards; the nested set finds the dates equal and stops.
            set { _DateTo = value;
                if (DateTo.Date < DateFrom.Date)
                {
                    DateTo = DateFrom.Date;
                }
                TimeTo = new TimeSpan(23, 59, 59);
                OnPropertyChanged(nameof(DateTo));
            }
        }
        /// <summary>
        /// End time added to DateTo in the request; 23:59:59 makes the last day count in full.
        /// </summary>
        private TimeSpan _TimeTo = new TimeSpan(23, 59, 59);
        public TimeSpan TimeTo
        {
            get { return _TimeTo; }
            set { _TimeTo = value;
                OnPropertyChanged(nameof(TimeTo));
            }
        }


        /// <summary>
        /// Footer totals computed by SetDataFooter from ListBatchs; they are zero when no batches
        /// are loaded.
        /// </summary>
        private int _F_Transactions;
        public int F_Transactions
        {
            get { return _F_Transactions; }
            set { _F_Transactions = value;
                OnPropertyChanged(nameof(F_Transactions));
            }
        }
        private decimal _F_Sales;
        public decimal F_Sales
        {
            get { return _F_Sales; }
            set { _F_Sales = value;
                OnPropertyChanged(nameof(F_Sales));
            }
        }
        private decimal _F_Tips;
        public decimal F_Tips
        {
            get { return _F_Tips; }
            set { _F_Tips = value;
                OnPropertyChanged(nameof(F_Tips));
            }
        }
        /// <summary>
        /// Sum of the batches' TotalReturns after they have been negated on load, so it shows as
        /// zero or negative.
        /// </summary>
        private decimal _F_Returns;
        public decimal F_Returns
        {
            get { return _F_Returns; }
            set { _F_Returns = value;
                OnPropertyChanged(nameof(F_Returns));
            }
        }
        private decimal _F_Total;
        public decimal F_Total
        {
            get { return _F_Total; }
            set { _F_Total = value;
                OnPropertyChanged(nameof(F_Total));
            }
        }

        private decimal _F_BankFee;
        public decimal F_BankFee
        {
            get { return _F_BankFee; }
            set
            {
                _F_BankFee = value;
                OnPropertyChanged(nameof(F_BankFee));
            }
        }

        private decimal _F_DepositAmount;
        public decimal F_DepositAmount
        {
            get { return _F_DepositAmount; }
            set
            {
                _F_DepositAmount = value;
                OnPropertyChanged(nameof(F_DepositAmount));
            }
        }


        #endregion
        #region Bind Data Detail

        /// <summary>
        /// Detail filter text matched against five transaction fields; empty means show everything.
        /// </summary>
        private string _ValueSearchDetail { get; set; } = string.Empty;
        public string ValueSearchDetail
        {
            get { return _ValueSearchDetail; }
            set
            {
                _ValueSearchDetail = value;
                OnPropertyChanged(nameof(ValueSearchDetail));
            }
        }

        /// <summary>
        /// Batch whose transactions are shown; its BatchUnique is the ID sent to the server.
        /// </summary>
        private Batchs _BatchCurrent;
        public Batchs BatchCurrent
        {
            get { return _BatchCurrent; }
            set { 
                _BatchCurrent = value;
                OnPropertyChanged(nameof(BatchCurrent));
            }
        }
        /// <summary>
        /// Full, unfiltered transaction list of the current batch; TransactionDetails is this list
        /// or a filtered copy of it.
        /// </summary>
        private List<Model.Class.Payment.TransactionDetailEntity> ListTransactionDetailsALl;
        private List<Model.Class.Payment.TransactionDetailEntity> _TransactionDetails;
        public List<Model.Class.Payment.TransactionDetailEntity> TransactionDetails
        {
            get { return _TransactionDetails; }
            set { _TransactionDetails = value;
                OnPropertyChanged(nameof(TransactionDetails));
            }
        }
        /// <summary>
        /// Switches the page between the batch list and the transaction detail panel.
        /// </summary>
        private bool _IsVisibleTransactionDetail;
        public bool IsVisibleTransactionDetail
        {
            get { return _IsVisibleTransactionDetail; }
            set {
                _IsVisibleTransactionDetail = value;
                OnPropertyChanged(nameof(IsVisibleTransactionDetail));
            }
        }

        #endregion

        #region Command
        private readonly ReceiptService receiptService;
        /// <summary>
        /// Each command property returns a new Command that wraps one of the handlers below.
        /// </summary>
        public ICommand BackCommand => new Command(BackAsync);
        public ICommand SearchCommand => new Command(Search);
        public ICommand SearchValueCommand => new Command(SearchValue);
        public ICommand BackDetailCommand => new Command(BackDetail);
        public ICommand ViewDetailCommand => new Command(ViewDetail);
        public ICommand SearchDetailAllCommand => new Command(SearchDetailAll);
        public ICommand SearchDetailCommand => new Command(SearchDetail);
        public ICommand ToDayCommand => new Command(ToDay);
        public ICommand ThisWeekCommand => new Command(ThisWeek);
        public ICommand LastWeekCommand => new Command(LastWeek);
        public ICommand ThisMonthCommand => new Command(ThisMonth);
        public ICommand LastMonthCommand => new Command(LastMonth);
        private string sTargetFacade = string.Empty;
        private string sTargetAction = string.Empty;
        private string dsParamsNew = string.Empty;
        #endregion

        /// <summary>
        /// Only the two column captions are read from AppSettings.TerminalInfo here; an empty or
        /// null value keeps the default caption.
        /// </summary>
        public BatchHistoryViewModel(Contracts.General.INavigationService navigationService , Contracts.General.IDialogService dialogService): base(navigationService, dialogService)
        {
            receiptService = new ReceiptService();
            if (!string.IsNullOrEmpty(AppSettings.TerminalInfo.MerchantFeeLable))
            {
                MerchantFeeLable = AppSettings.TerminalInfo.MerchantFeeLable;
            }
            if (!string.IsNullOrEmpty(AppSettings.TerminalInfo.DepositAmountLable))
            {
                DepositAmountLable = AppSettings.TerminalInfo.DepositAmountLable;
            }
        }

        public override Task InitializeAsync(object data)
        {
            // The load is started and not awaited, so the page finishes initialising at once;
            // after a 50 ms delay the double-click flag is cleared and the first history load runs
            // with the default range of today.
            Task.Run( async () => {
                await Task.Delay(50);
                AppSettings._IsOpened_DoubleClick = false;
                GetDataBatchHistory();
            }) ;
            return base.InitializeAsync(data);
        }

        #region Method Bind Data
        /// <summary>
        /// Navigates back unless the double-click check stops it.
        /// </summary>
        private async void BackAsync(object obj)
        {
            if(AppSettings.CheckIsOpened_DoubleClick())
            {
                return;
            }
            await _navigationService.NavigateBackAsync();
        }
        /// <summary>
        /// Builds the request: one table with one row holding SearchValue and the full DateFrom and
        /// DateTo instants. Columns added without a type are string columns, so the dates go into
        /// the row as text.
        /// </summary>
        private void InitDataSearch(DataSet dataSet)
        {
            DataTable dtSearch = new DataTable();                        
            dtSearch.Columns.Add("SearchValue");
            dtSearch.Columns.Add("DateFrom");
            dtSearch.Columns.Add("DateTo");
            DataRow data = dtSearch.NewRow();
            data["DateFrom"] = DateFrom.Date.Add(TimeFrom);
            data["DateTo"] = DateTo.Date.Add(TimeTo);
            data["SearchValue"] = ValueSearch;
            dtSearch.Rows.Add(data);

            dataSet.Tables.Add(dtSearch);
        }
        /// <summary>
        /// Sends the search DataSet as JSON to the GetBatchHistoryByValue action through the
        /// platform IRequestPaymentService and returns the raw reply text.
        /// </summary>
        private async Task<string> Task_GetBatchHistory(DataSet dataSet)
        {
            try 
            {
               
                var dsparam = JsonConvert.SerializeObject(dataSet);
                var _sTargetFacade = "Merchant";
                var _sTargetAction = "GetBatchHistoryByValue";
                var _dsParams = dsparam;
                return await DependencyService.Get<Contracts.Base.IRequestPaymentService>().ProcessRequestForQOrder(_sTargetFacade, _sTargetAction, _dsParams);

            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("Task_GetBatchHistory", ex);
                return string.Empty;
            }
        }
        /// <summary>
        /// Recomputes every footer total from ListBatchs; nullable fields count as zero through
        /// GetValueOrDefault, so a batch with no Quantity adds nothing to F_Transactions.
        /// </summary>
        private void SetDataFooter()
        {
            try
            {
                if (ListBatchs == null || ListBatchs.Count == 0)
                {
                    F_Transactions = 0;
                    F_Sales = 0;
                    F_Tips = 0;
                    F_Sales = 0;
                    F_Returns = 0;
                    F_Total = 0;

                    F_BankFee = 0;
                    F_DepositAmount = 0;
                }
                else
                {
                    F_Transactions = ListBatchs.Sum(o => o.Quantity.GetValueOrDefault());
                    F_Sales = ListBatchs.Sum(o => o.TotalSalesAndSVCFee);
                    F_Tips = ListBatchs.Sum(o => o.TotalTips.GetValueOrDefault());
                    F_Returns = ListBatchs.Sum(o => o.TotalReturns.GetValueOrDefault());
                    F_Total = ListBatchs.Sum(o => o.Total.GetValueOrDefault());

                    F_BankFee = ListBatchs.Sum(o => o.MerchantFeeAmount.GetValueOrDefault());
                    F_DepositAmount = ListBatchs.Sum(o => o.DepositAmount.GetValueOrDefault());                    
                }
                
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("SetDataFooter On BatchHistoryViewModel", ex);
            }
        }
        /// <summary>
        /// Loads the batch history for the current filters. The IsBusy check drops the call while
        /// another load or detail fetch is running; the flag is set here on the calling thread and
        /// cleared on the main thread once the worker finishes. Passing true clears ValueSearch
        /// after the load.
        /// </summary>
        private void GetDataBatchHistory(bool SearchValue = false)
        {
            try
            {
                if(IsBusy)
                {
                    return;
                }
                IsBusy = true;
                Task.Run(() =>
                {
                    try
                    {
                        
                        DataSet dataSet = new DataSet();
                        InitDataSearch(dataSet);

                        // Blocks the worker thread until the server replies, then parses the reply
                        // into RootResultBatchHistory.
                        var result = JsonConvert.DeserializeObject<RootResultBatchHistory>(Task_GetBatchHistory(dataSet).Result);
                        if (result == null)
                        {
                            ListBatchs = new List<Batchs>();
                        }
                        else
                        {
                            // Sorts newest first, with a missing Date treated as DateTime.MinValue
                            // so those batches go last. Then TotalReturns is negated on each
                            // batch, e.g. 25.00 becomes -25.00 and null stays null, so returns
                            // show as deductions in the grid and in F_Returns.
                            ListBatchs = result.Batchs?.OrderByDescending(o => o.Date.GetValueOrDefault()).ToList();
                            ListBatchs?.ForEach(o => o.TotalReturns = (o.TotalReturns * (-1)));
                        }


                        // Must run after ListBatchs is replaced so the footer matches the list
                        // just loaded.
                        SetDataFooter();

                        if (SearchValue)
                        {
                            ValueSearch = string.Empty; 

                        }
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            IsBusy = false;
                        });
                    }
                    catch(Exception ex)
                    {
                        // Clears IsBusy when the worker fails; without this, every later load
                        // would be rejected by the IsBusy check.
                        IsBusy = false;
                        MireTraOderLogger.Error("GetDataBatchHistory On Task Run", ex);
                    }                   
                });

            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GetDataBatchHistory On BatchHistoryViewModel", ex);
            }
        }
        /// <summary>
        /// Runs a search that uses ValueSearch and clears the text once the results arrive.
        /// </summary>
        private void SearchValue(object obj)
        {
            if (AppSettings.CheckIsOpened_DoubleClick())
            {
                return ;
            }
            
            GetDataBatchHistory(true);

        }
        /// <summary>
        /// Reloads with the current dates, times and search text, keeping the text afterwards.
        /// </summary>
        private void Search(object obj)
        {
            if (AppSettings.CheckIsOpened_DoubleClick())
            {
                return;
            }
            GetDataBatchHistory();

        }
        /// <summary>
        /// The quick-range handlers map to GetByButtonSearch indexes: 0 today, 1 this week, 2 last
        /// week, 3 this month, 4 last month.
        /// </summary>
        private void LastMonth(object obj)
        {
            GetByButtonSearch(4);
        }

        private void ThisMonth(object obj)
        {
            GetByButtonSearch(3);
        }

        private void LastWeek(object obj)
        {
            GetByButtonSearch(2);
        }

        private void ThisWeek(object obj)
        {
            GetByButtonSearch(1);
        }

        private void ToDay(object obj)
        {
            GetByButtonSearch(0);
        }

        /// <summary>
        /// Sets the date range for one quick-range button and then loads. DateFrom is set first,
        /// and its setter may move DateTo to the end of the month; the DateTo assignment after it
        /// replaces that value. An index outside 0 to 4 keeps the current range and only reloads.
        /// </summary>
        private void GetByButtonSearch(int indexButton)
        {
            if (AppSettings.CheckIsOpened_DoubleClick())
            {
                return;
            }

            switch (indexButton)
            {
                case 0:
                    DateFrom = DateTime.Today;
                    DateTo = DateTime.Today;
                    TimeFrom = DateTime.Today.TimeOfDay;
                    TimeTo = new TimeSpan(23, 59, 59);
                    break;

                case 1:
                    // Days since the start of the week in the current culture. With Monday first,
                    // a Wednesday gives 3 - 1 = 2, so the week runs from Monday to Sunday; a
                    // Sunday gives 0 - 1 = -1, and adding 7 makes it 6, six days back to Monday.
                    int dayNumToday = (int)DateTime.Today.DayOfWeek - (int)Thread.CurrentThread.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
                    if (dayNumToday < 0)
                    {
                        dayNumToday += 7;
                    }
                    DateFrom = DateTime.Today.AddDays(-dayNumToday).Date;
                    DateTo = DateFrom.AddDays(6);
                    TimeFrom = DateTime.Today.TimeOfDay;
                    TimeTo = new TimeSpan(23, 59, 59);
                    break;

                case 2:
                    int dayLastWeek = (int)DateTime.Today.DayOfWeek - (int)Thread.CurrentThread.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
                    if (dayLastWeek < 0)
                    {
                        dayLastWeek += 7;
                    }
                    // Same week start as this week, moved back seven days, covering the full
                    // previous week.
                    DateFrom = DateTime.Today.AddDays(-dayLastWeek).AddDays(-7).Date;
                    DateTo = DateFrom.AddDays(6);
                    TimeFrom = DateTime.Today.TimeOfDay;
                    TimeTo = new TimeSpan(23, 59, 59);
                    break;
                case 3:
                    DateTime dateThisMonth = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
                    DateFrom = dateThisMonth.Date;
                    // First day of the next month minus one second, cut to its date, gives the
                    // last day of this month; for a 30-day month that is the 30th.
                    DateTo = dateThisMonth.AddMonths(1).AddSeconds(-1).Date;
                    TimeFrom = DateTime.Today.TimeOfDay;
                    TimeTo = new TimeSpan(23, 59, 59);
                    break;
                case 4:
                    // First day of the previous month; from there the same month-end step gives
                    // that month's last day.
                    DateTime dateLastMonth = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-1);
                    DateFrom = dateLastMonth.Date;
                    DateTo = dateLastMonth.AddMonths(1).AddSeconds(-1).Date;
                    TimeFrom = DateTime.Today.TimeOfDay;
                    TimeTo = new TimeSpan(23, 59, 59);
                    break;
                
            }
            GetDataBatchHistory();
        }

        #endregion


        #region Method Bind Data Detail
        /// <summary>
        /// Builds the detail request: one table with a single ID column and one row holding the
        /// batch key.
        /// </summary>
        private void InitDataGetTransaction(DataSet dataSet, string ID)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("ID");
            DataRow data = dt.NewRow();
            data["ID"] = ID;
            dt.Rows.Add(data);

            dataSet.Tables.Add(dt);
        }

        /// <summary>
        /// Sends the batch ID as JSON to the GetByBatchID action and returns the raw reply, or an
        /// empty string after logging a failure.
        /// </summary>
        private async Task<string> Task_GetTransactionDetailByBatchID(DataSet dataSet)
        {
            try
            {

                var dsparam = JsonConvert.SerializeObject(dataSet);
                var _sTargetFacade = "Merchant";
                var _sTargetAction = "GetByBatchID";
                var _dsParams = dsparam;
                return await DependencyService.Get<Contracts.Base.IRequestPaymentService>().ProcessRequestForQOrder(_sTargetFacade, _sTargetAction, _dsParams);

            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("Task_GetTransactionDetailByBatchID", ex);
                return string.Empty;
            }
        }
        /// <summary>
        /// Fetches all transactions of one batch into ListTransactionDetailsALl and shows them
        /// unfiltered. It shares the IsBusy check with the summary load, so it is skipped while
        /// that load is running.
        /// </summary>
        private void GetTransactionDetailByBatchID(string BatchID)
        {
            try
            {
                if (IsBusy)
                {
                    return;
                }
                IsBusy = true;
                Task.Run(() =>
                {
                    try
                    {

                        DataSet dataSet = new DataSet();
                        InitDataGetTransaction(dataSet, BatchID);

                        var result = JsonConvert.DeserializeObject<RootResultBatchHistory>(Task_GetTransactionDetailByBatchID(dataSet).Result);
                        if (result == null)
                        {
                            ListTransactionDetailsALl = new List<Model.Class.Payment.TransactionDetailEntity>();
                        }
                        else
                        {
                            // Newest first; a reply without a TransactionDetails list gives an
                            // empty list, so the ForEach below and the later filtering never see
                            // null from this path.
                            ListTransactionDetailsALl = result.TransactionDetails?.OrderByDescending(o => o.Date).ToList() ?? new List<Model.Class.Payment.TransactionDetailEntity>();
                            ListTransactionDetailsALl.ForEach(o =>
                            {
                                // Return, VoidSale and VoidPreAuth rows get Amount, Total and
                                // Gratuity negated so they read as money going back. Only VoidSale
                                // is labelled "Voided"; every other type, Return and VoidPreAuth
                                // included, is labelled "Completed".
                                if (o.TranType == eTranType.Return.ToString() || o.TranType == eTranType.VoidSale.ToString() || o.TranType == eTranType.VoidPreAuth.ToString())
                                {
                                    o.Amount = o.Amount * (-1);
                                    o.Total= o.Total * (-1);
                                    o.Gratuity = o.Gratuity * (-1);
                                }
                                o.Description = o.TranType == eTranType.VoidSale.ToString() ? "Voided" : "Completed";
                            });
                        }


                        // The detail grid starts with the full list; SearchFilterTransactionDetail
                        // later narrows it from ListTransactionDetailsALl.
                        TransactionDetails = ListTransactionDetailsALl;


                        Device.BeginInvokeOnMainThread(() =>
                        {
                            IsBusy = false;
                        });
                    }
                    catch (Exception ex)
                    {
                        IsBusy = false;
                        MireTraOderLogger.Error("GetTransactionDetailByBatchID On Task Run", ex);
                    }
                });

            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GetTransactionDetailByBatchID On BatchHistoryViewModel", ex);
            }
        }

        #endregion

        #region Event Bind Data Detail
        /// <summary>
        /// Returns to the batch list and clears the shown transactions and the filter text;
        /// BatchCurrent and ListTransactionDetailsALl keep their values until the next ViewDetail.
        /// </summary>
        private void BackDetail(object obj)
        {
            IsVisibleTransactionDetail = false;
            TransactionDetails = null;
            ValueSearchDetail = string.Empty;
        }

        /// <summary>
        /// The command parameter is the selected row; anything that is not a Batchs is ignored. The
        /// detail panel opens before the fetch starts, so it is visible while IsBusy is set.
        /// </summary>
        private void ViewDetail(object obj)
        {
            if (AppSettings.CheckIsOpened_DoubleClick())
            {
                return ;
            }

            BatchCurrent = obj as Batchs;
            if(BatchCurrent== null)
            {
                return;
            }
            IsVisibleTransactionDetail = true;

            GetTransactionDetailByBatchID(BatchCurrent.BatchUnique);
            
        }

        /// <summary>
        /// Clears the filter and shows every transaction of the batch again.
        /// </summary>
        private void SearchDetailAll(object obj)
        {
            if (AppSettings.CheckIsOpened_DoubleClick())
            {
                return;
            }
            ValueSearchDetail = string.Empty;

            SearchFilterTransactionDetail();
        }
        /// <summary>
        /// Applies the current ValueSearchDetail to the loaded transactions without calling the
        /// server again.
        /// </summary>
        private void SearchDetail(object obj)
        {
            if (AppSettings.CheckIsOpened_DoubleClick())
            {
                return;
            }
            SearchFilterTransactionDetail();
        }

        /// <summary>
        /// Filters the cached transactions on a worker thread. IsBusy is set here without first
        /// checking it, and it is cleared on the main thread when filtering ends.
        /// </summary>
        private void SearchFilterTransactionDetail()
        {
            try
            {
               IsBusy = true;
               Task.Run(() =>
               {
                    if (string.IsNullOrEmpty(ValueSearchDetail))
                    {
                        TransactionDetails = ListTransactionDetailsALl;
                    }
                    else
                    {
                        // Lower-cases the text and the fields, so matching ignores case and
                        // matches any substring. For example "12" matches ticket "A123". A row
                        // matches when any of TicketNumber, Number, CustomerName, AuthCode or
                        // CardNumber contains the text, and empty fields are skipped. If nothing
                        // has been loaded yet, TransactionDetails becomes null.
                        var valueSearch = ValueSearchDetail.ToLower();

                        TransactionDetails = ListTransactionDetailsALl
                            ?.Where(o => (!string.IsNullOrEmpty(o.TicketNumber) && o.TicketNumber.ToLower().Contains(valueSearch))
                                     || (!string.IsNullOrEmpty(o.Number) && o.Number.ToLower().Contains(valueSearch))
                                     || (!string.IsNullOrEmpty(o.CustomerName) && o.CustomerName.ToLower().Contains(valueSearch))
                                     || (!string.IsNullOrEmpty(o.AuthCode) && o.AuthCode.ToLower().Contains(valueSearch))
                                     || (!string.IsNullOrEmpty(o.CardNumber) && o.CardNumber.ToLower().Contains(valueSearch))
                            ).ToList();
                    }

                   Device.BeginInvokeOnMainThread(() =>
                   {
                       IsBusy = false;
                   });
               });          
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("SearchFilterTransactionDetail On BatchHistoryViewModel", ex);
            }
        }
        
        #endregion
    }
}
