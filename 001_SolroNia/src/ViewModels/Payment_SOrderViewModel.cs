/*
 * Pays a sales-order ticket. It reads the ticket's totals from a RootPayment, works out the card
 * and cash balances, and settles the ticket by cash, CC Mobile, or a card charged on a PAX
 * terminal. The card path is SaveCreditCard, which also starts by itself 1.5 seconds after
 * InitializeAsync. Then come a tip choice, a signature saved by PrintReceipt or NoReceipt, and
 * SaveTipAsync, which adjusts a positive tip and marks the ticket FIN. Most steps post a JSON
 * DataSet from a background thread and block on the reply. rootCurrent, RefNo, TransactionID and
 * the two transaction-detail fields carry state between steps, and IsBusy guards against re-entry.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using SolroNia.Contracts.Base;
using SolroNia.Contracts.General;
using SolroNia.Model;
using SolroNia.Model.Class;
using SolroNia.Model.Class.Customer;
using SolroNia.Model.Class.Payment;
using SolroNia.Model.Class.Payment.Printer;
using SolroNia.Model.RootObject;
using SolroNia.Model.RootObject.Payment;
using SolroNia.Model.RootObject.Printer;
using SolroNia.Models;
using SolroNia.ObjectStatic;
using SolroNia.Services.Data;
using SolroNia.Utility;
using SolroNia.Utility.Common;
using SolroNia.Utility.Enum;
using SolroNia.Utility.Logs;
using SolroNia.ViewModels.Base;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SolroNia.ViewModels
{
    public partial class Payment_SOrderViewModel : ViewModelBase
    {
        #region OrderType: Sales Order

        /// <summary>
        /// Scratch target for the request helpers. Each helper overwrites it just before posting,
        /// so it only ever holds the facade of the most recent request from any method here.
        /// </summary>
        private string sTargetFacade = string.Empty;
        /// <summary>
        /// Scratch action name. It is overwritten together with sTargetFacade by every request
        /// helper, for example "newReceipt", "SALE", "ADJUST" or "AddTransactionDetail".
        /// </summary>
        private string sTargetAction = string.Empty;
        /// <summary>
        /// Serialized DataSet JSON of the most recent request. It is kept only until the next
        /// helper call replaces it.
        /// </summary>
        private string dsParamsNew = string.Empty;
        /// <summary>
        /// Receipt id used by the card flow. It comes from the newReceipt reply when the ticket had
        /// no number, and otherwise falls back to rootCurrent.saleReceipts.SaleReceiptID.
        /// UpdateRefNoSaleReceipt uses it to store a new RefNo.
        /// </summary>
        private string SaleReceiptID = string.Empty;
        /// <summary>
        /// Receipt number, first copied from the ticket in InitializeAsync and replaced after a
        /// successful newReceipt. It is shown padded to six digits in the update-failure titles.
        /// </summary>
        private string SaleReceiptNumber = string.Empty;
        /// <summary>
        /// Id of the last transaction detail built for the Merchant service. NoReceipt and
        /// PrintReceipt use it to key the saved signature image, and fall back to a fresh GUID
        /// while it is empty.
        /// </summary>
        private string TransactionDetailID = string.Empty;
        /// <summary>
        /// Reference number sent with the card SALE. It is reused from the ticket when the ticket
        /// already has one, otherwise it is made from the clock. On return code 100011 it is
        /// compared with the terminal's InvNum to tell a retry from a true duplicate.
        /// </summary>
        private string RefNo = string.Empty;
        /// <summary>
        /// GUID of the stored transaction detail. It is minted when
        /// InitDataset_CreditCard_ForMerchant_TransactionDetail adds a record and reused when the
        /// same record is updated after a tip adjust.
        /// </summary>
        private string TransactionID = string.Empty;
        /// <summary>
        /// Set only when the card flow itself created the receipt. Back then sends
        /// "RefreshTicket_CreateNew" with the ticket so listeners can pick up the new receipt.
        /// </summary>
        private bool IsCreateReceiptOnPayment;
        /// <summary>
        /// Becomes true once a receipt update for a payment succeeds. CloseTip resets it on an
        /// exception. ButtonInforBackHome uses it to choose between Back and the post-payment
        /// navigation.
        /// </summary>
        private bool _paySuccess;
        /// <summary>
        /// Entity last sent to the Merchant service. Its Number, and after a tip adjust its
        /// AuthCode and CCEntry, are refreshed from the saved reply. InitForPrint_Receipt,
        /// DonePartialAmount and SendMailReceipt read it, so a card sale must have been saved
        /// first.
        /// </summary>
        private TransactionDetailEntity transactionDetailCurrent;
        /// <summary>
        /// Transaction detail as returned by the Merchant save. Its RefNo and OrderID feed the
        /// ADJUST request, and it is passed to the FIN update when no tip is charged.
        /// </summary>
        private TransactionDetail transactionCurrent;
        /// <summary>
        /// Last FindReceiptById result loaded for printing, or null when that lookup returned
        /// nothing.
        /// </summary>
        private RootFindReceipt resultReceiptCurrent;
        /// <summary>
        /// Once true, InitForPrint_SaleReceipt stops reloading the receipt and prints from
        /// rootCurrent as it stands.
        /// </summary>
        private bool _IsGetForPrint;
        /// <summary>
        /// Copied from rootCurrent.IsForced. When true, the SALE request carries Forced "1" and a
        /// 100011 reply with a different InvNum skips the "Duplicate?" prompt.
        /// </summary>
        private bool ForcedDuplicate;

        /// <summary>
        /// Set true by PrintReceipt and false by NoReceipt before the signature is saved. After the
        /// ticket is settled, it decides whether the sale and customer receipts print.
        /// </summary>
        private bool GoPrint;
        /// <summary>
        /// Counts card SALE requests built on this page, so that only the first carries the
        /// PingFirstTime table.
        /// </summary>
        private int GoPing;

        /// <summary>
        /// True after NextTip confirms a keypad tip, false after a suggestion button. It picks
        /// whether the SVC fee on the gratuity is computed from the tip or taken from
        /// _SVCTipCurrent.
        /// </summary>
        private bool IsCustomTip;
        /// <summary>
        /// SVC fee of the chosen percent suggestion, copied from the matching _SVCFeeTipN. It is
        /// used as SVCFeeForGratuity when the tip came from a suggestion in percent mode.
        /// </summary>
        private decimal _SVCTipCurrent;
        /// <summary>
        /// SVC fee of the first percent suggestion, worked out in InitializeAsync. It stays 0 in
        /// amount mode or when that suggestion is not positive.
        /// </summary>
        private decimal _SVCFeeTip1;
        /// <summary>
        /// SVC fee of the second percent suggestion, filled the same way as _SVCFeeTip1.
        /// </summary>
        private decimal _SVCFeeTip2;
        /// <summary>
        /// SVC fee of the third percent suggestion, filled the same way as _SVCFeeTip1.
        /// </summary>
        private decimal _SVCFeeTip3;
        /// <summary>
        /// SVC fee of the fourth percent suggestion, filled the same way as _SVCFeeTip1.
        /// </summary>
        private decimal _SVCFeeTip4;

        private bool _IsVisibleSendMail;
        /// <summary>
        /// Whether the email-receipt action is offered. The constructor copies it from
        /// AppSettings.ShowEmailReceiptAfterCC.
        /// </summary>
        public bool IsVisibleSendMail
        {
            set
            {
                _IsVisibleSendMail = value;
                OnPropertyChanged(nameof(IsVisibleSendMail));
            }
            get
            {
                return _IsVisibleSendMail;
            }
        }

        private string _LoginName;
        /// <summary>
        /// Employee first name. The constructor writes the backing field directly, so the first
        /// value raises no change notification.
        /// </summary>
        public string LoginName
        {
            set
            {
                _LoginName = value;
                OnPropertyChanged(nameof(LoginName));
            }
            get
            {
                return _LoginName;
            }
        }

        private string _ApprovedPrevious;
        /// <summary>
        /// Notice shown after a card attempt. It is cleared at the start of every SaveCreditCard
        /// and set when a 100011 reply matches this ticket's RefNo.
        /// </summary>
        public string ApprovedPrevious
        {
            set
            {
                _ApprovedPrevious = value;
                OnPropertyChanged(nameof(ApprovedPrevious));
            }
            get
            {
                return _ApprovedPrevious;
            }
        }

        /// <summary>
        /// Commands bound by the view. InitCommand creates them, and OnDispose sets most of them to
        /// null before the page is left.
        /// </summary>
        public ICommand BackCommand { get; set; }
        public ICommand CashCommand { get; set; }
        public ICommand CreditCardCommand { get; set; }
        public ICommand CCMobileCommand { get; set; }

        public ICommand ForcedCommand { get; set; }

        public ICommand DonePartialAmountCommand { get; set; }

        public ICommand BackTipCommand { get; set; }
        public ICommand NextTipCommand { get; set; }
        public ICommand InputTipCommand { get; set; }
        public ICommand NoTipCommand { get; set; }

        public ICommand CustomTipCommand { get; set; }
        public ICommand BackTipPerCentCommand { get; set; }
        public ICommand Suggest1Command { get; set; }
        public ICommand Suggest2Command { get; set; }
        public ICommand Suggest3Command { get; set; }
        public ICommand Suggest4Command { get; set; }

        public ICommand CallBackSaveCreditCardCommand { get; set; }
        public ICommand ButtonInforBackHomeCommand { get; set; }
        public ICommand AddTipContinueCommand { get; set; }

        public ICommand PrintSaleReceiptCommand { get; set; }
        public ICommand PrintStoreReceiptCommand { get; set; }
        public ICommand PrintCustomerReceiptCommand { get; set; }

        public ICommand BackShowSignaturePadCommand { get; set; }
        public ICommand CloseTipCommand { get; set; }
        public ICommand SendMailReceiptCommand { get; set; }

        public Payment_SOrderViewModel(
            INavigationService navigationService, IDialogService dialogService)
            : base(navigationService, dialogService)
        {
            // The commands are made before the page binds them; the labels are filled on a worker
            // thread and may be empty for a moment.
            InitCommand();
            Task.Run(() =>
            {
                // Writes the backing field rather than the property, so no change notification is
                // raised for this value.
                _LoginName = AppSettings.Employee?.EmployeeFirstName;
                AutoGratuityLabel = AppSettings.AutoGratuityName;
                PartyGratuityLable = AppSettings.ServiceChargeName;
                AreaGratuityLable = AppSettings.GratuityName;
                // TerminalInfo is filled here when missing, because the label lines below and
                // InitializeAsync read its fee fields.
                if (AppSettings.TerminalInfo == null)
                    AppSettings.InitTerminalInfo();
                if (!String.IsNullOrEmpty(AppSettings.TerminalInfo.SVCFeeLable))
                    SVCFeeLable = AppSettings.TerminalInfo.SVCFeeLable;
                if (!String.IsNullOrEmpty(AppSettings.TerminalInfo.MerchantFeeLable))
                    MerchantFeeLable = AppSettings.TerminalInfo.MerchantFeeLable;
                IsVisibleSendMail = AppSettings.ShowEmailReceiptAfterCC;
                // receiptService is created on this worker thread too. Back, the card flow and
                // printing use it.
                receiptService = new ReceiptService();
            });
        }

        /// <summary>
        /// Creates each command only if it is still null, so a command already set is left as it
        /// is.
        /// </summary>
        private void InitCommand()
        {
            if (BackCommand == null)
                BackCommand = new Command(Back);
            if (CashCommand == null)
                CashCommand = new Command(Cash);
            if (CreditCardCommand == null)
                CreditCardCommand = new Command(CreditCard);
            if (CCMobileCommand == null)
                CCMobileCommand = new Command(CCMobile);

            if (ForcedCommand == null)
                ForcedCommand = new Command(Forced);

            if (DonePartialAmountCommand == null)
                DonePartialAmountCommand = new Command(DonePartialAmount);

            if (BackTipCommand == null)
                BackTipCommand = new Command(BackTip);
            if (NextTipCommand == null)
                NextTipCommand = new Command(NextTip);
            if (InputTipCommand == null)
                InputTipCommand = new Command(InputTip);
            if (NoTipCommand == null)
                NoTipCommand = new Command(NoTip);

            if (CustomTipCommand == null)
                CustomTipCommand = new Command(CustomTip);
            if (BackTipPerCentCommand == null)
                BackTipPerCentCommand = new Command(BackTipPerCent);
            if (Suggest1Command == null)
                Suggest1Command = new Command(Suggest1);
            if (Suggest2Command == null)
                Suggest2Command = new Command(Suggest2);
            if (Suggest3Command == null)
                Suggest3Command = new Command(Suggest3);
            if (Suggest4Command == null)
                Suggest4Command = new Command(Suggest4);

            if (ButtonInforBackHomeCommand == null)
                ButtonInforBackHomeCommand = new Command(ButtonInforBackHome);
            if (AddTipContinueCommand == null)
                AddTipContinueCommand = new Command(AddTipContinue);
            if (PrintSaleReceiptCommand == null)
                PrintSaleReceiptCommand = new Command(PrintSaleReceipt);
            if (PrintStoreReceiptCommand == null)
                PrintStoreReceiptCommand = new Command(PrintStoreReceipt);
            if (PrintCustomerReceiptCommand == null)
                PrintCustomerReceiptCommand = new Command(PrintCustomerReceipt);
            if (BackShowSignaturePadCommand == null)
                BackShowSignaturePadCommand = new Command(BackShowSignaturePad);

            if (CloseTipCommand == null)
                CloseTipCommand = new Command(CloseTip);
            if (SendMailReceiptCommand == null)
                SendMailReceiptCommand = new Command(SendMailReceipt);

            if (CallBackSaveCreditCardCommand == null)
                CallBackSaveCreditCardCommand = new Command(CallBackSaveCreditCard);
        }

        /// <summary>
        /// Loads the ticket and fills the totals, balances and tip suggestions, then starts the
        /// card sale on its own. Input that is not a RootPayment with saleReceipts skips all of
        /// this. The base task is returned even after a logged exception.
        /// </summary>
        public override Task InitializeAsync(object data)
        {
            try
            {
                // A non-RootPayment argument leaves rootCurrent null, and every step below is
                // skipped.
                rootCurrent = data as RootPayment;
                if (rootCurrent != null && rootCurrent.saleReceipts != null)
                {
                    SaleReceiptNumber = rootCurrent.saleReceipts.SaleReceiptNumber;
                    IsBusy = true;
                    if (!string.IsNullOrEmpty(rootCurrent.saleReceipts.TableID))
                    {
                        // Looks the table up in the cached table list by TableID. TableName stays
                        // unset when no match is found.
                        var itemTable = QOrderDBStatic.ListAllTable?.FirstOrDefault(o => o.TableID == rootCurrent.saleReceipts.TableID);
                        if (itemTable != null)
                        {
                            TableName = itemTable.TableName;
                        }
                    }

                    // Total is the ticket total before the SVC fee. The subtotal and both balances
                    // below are derived from it.
                    Total = rootCurrent.saleReceipts.TotalAmount;
                    TotalDiscount = rootCurrent.saleReceipts.TotalDiscountAmount;
                    // ServiceFee and ExtraFeeAmount are shown as one service-fee line.
                    TotalServiceFee = rootCurrent.saleReceipts.ServiceFee + rootCurrent.saleReceipts.ExtraFeeAmount;
                    TotalTax = rootCurrent.saleReceipts.TaxAmount;
                    TotalArea = rootCurrent.saleReceipts.AreaFeeAmount;
                    TotalParty = rootCurrent.saleReceipts.PartyServiceFeeAmount;
                    TotalAutoGratuity = rootCurrent.saleReceipts.AutoGratuityAmount;
                    TotalSVCFee = rootCurrent.saleReceipts.SVCFeeAmount;
                    PAID = rootCurrent.saleReceipts.PaidAmount;

                    // Applies when earlier payments exist. The SVC fee becomes the card SVC fees
                    // already paid plus the merchant fee on what is still owed.
                    if (PAID > 0 && rootCurrent.SaleReceiptPaymentDetails != null && rootCurrent.SaleReceiptPaymentDetails.Count > 0)
                    {
                        // Merchant fee on the unpaid part. Example: Total 100.00, PAID 40.00 and
                        // MerchantFee 3 give 60.00 × 3 / 100 = 1.80.
                        var _merchantFeeTemp = Math.Round(((Total - PAID) * AppSettings.TerminalInfo.MerchantFee / 100), 2, MidpointRounding.AwayFromZero);

                        // PaymentMethodID 2 is the card method, as in InitDatasetForPayment. With
                        // 1.20 of earlier card SVC fees and the 1.80 above, the SVC fee becomes
                        // 3.00.
                        var _svscFee = rootCurrent.SaleReceiptPaymentDetails.Where(p => p.PaymentMethodID == 2).Sum(o => o.SVCFeeAmount);

                        // The ticket's SVC fee and SVC fee paid are overwritten in place, so later
                        // datasets built from rootCurrent carry the new value.
                        rootCurrent.saleReceipts.SVCFeeAmount = _svscFee + _merchantFeeTemp;
                        rootCurrent.saleReceipts.SVCFeePaidAmount = _svscFee + _merchantFeeTemp;

                        TotalSVCFee = _svscFee + _merchantFeeTemp;
                    }

                    // Backs the subtotal out of Total. Example: Total 118, discount 5, service fee
                    // 10 and tax 8, with no area, party or auto-gratuity fees, give 118 + 5 − 10 −
                    // 8 = 105.
                    TotalSubTotal = Total + TotalDiscount - TotalServiceFee - TotalArea - TotalParty - TotalAutoGratuity - TotalTax;
                    // Grand total shown to the guest, including the SVC fee.
                    TotalFinalTotal = Total + TotalSVCFee;
                    // Cash discount applies only to the cash balance below.
                    TotalCashDiscount = rootCurrent.saleReceipts.CashDiscountAmount;
                    // Unpaid part of the ticket, before any fee on the card balance.
                    var total = Total - PAID;
                    // SVC fee on the card balance, rounded half away from zero to cents. Example:
                    // 60.00 owed with SVCFee 3.5 gives 2.10.
                    var svcFee = Math.Round((total * AppSettings.TerminalInfo.SVCFee / 100), 2, MidpointRounding.AwayFromZero);
                    // Card balance is what is owed plus that fee. With the numbers above it is
                    // 62.10, and this is the amount the SALE request asks for.
                    BlanceDueByCredit = total + svcFee;
                    // Cash balance. Example: TotalFinalTotal 103.00, cash discount 3.00 and PAID
                    // 40.00 give 60.00.
                    BlanceDueByCash = TotalFinalTotal - TotalCashDiscount - PAID;

                    // When the ticket carries a list, the property holds that same list object, so
                    // rows InitDatasetForPayment adds later land in it without a change
                    // notification.
                    SaleReceiptPaymentDetails = rootCurrent.SaleReceiptPaymentDetails;//add 03/11/2020 for show payment detail

                    if (SaleReceiptPaymentDetails != null && SaleReceiptPaymentDetails.Count > 0)//add 03/11/2020 for show payment detail
                        VisibleListPAID = true;

                    // The amount shown for the card starts as the card balance. ShowSignature and
                    // InputTip later add the tip to it.
                    TotalFinalAmount = BlanceDueByCredit;
                    // Total including tip starts at the grand total, because no tip is chosen yet.
                    Total_Include_Tip = TotalFinalTotal;//add 05/11/2020
                    // ShowNoTipButton and HideNoTipButton are always opposite. Both come from the
                    // same setting.
                    ShowNoTipButton = !AppSettings.HideNoTipButton;//add 05/11/2020
                    HideNoTipButton = AppSettings.HideNoTipButton;//add 05/11/2020
                    //SuggestedTipsAmount
                    if (AppSettings.IsUseSuggestedTipsAmount &&
                        AppSettings.SuggestedTipsAmountValue > Total)
                    {
                        // Fixed-amount mode: it is used when that setting is on and its threshold
                        // is above Total. Example: threshold 15 with Total 12.00 shows dollar
                        // amounts, while Total 20.00 falls to percent mode.
                        TipSuggestsAmountVisible = true;
                        TipSuggestsPercentVisible = false;
                        if (!string.IsNullOrEmpty(AppSettings.CCSuggestedTipsAmount))
                        {
                            // The setting is comma-separated, and only its first four entries are
                            // read. An entry that fails to parse leaves temp at 0, and any value
                            // of 0 or less keeps that button hidden.
                            var suggestedValues = AppSettings.CCSuggestedTipsAmount.Split(',').ToList();
                            if (suggestedValues != null)
                            {
                                // temp is reused for all four entries. TryParse overwrites it each
                                // time, so a failed entry cannot carry the previous value forward.
                                decimal temp = 0;
                                if (suggestedValues.Count > 0)
                                {
                                    decimal.TryParse(suggestedValues[0], out temp);
                                    if (temp > 0)
                                    {
                                        TipSuggest1Visible = true;
                                        TipSuggest1Value = temp;
                                    }
                                }
                                if (suggestedValues.Count > 1)
                                {
                                    decimal.TryParse(suggestedValues[1], out temp);
                                    if (temp > 0)
                                    {
                                        TipSuggest2Visible = true;
                                        TipSuggest2Value = temp;
                                    }
                                }
                                if (suggestedValues.Count > 2)
                                {
                                    decimal.TryParse(suggestedValues[2], out temp);
                                    if (temp > 0)
                                    {
                                        TipSuggest3Visible = true;
                                        TipSuggest3Value = temp;
                                    }
                                }
                                if (suggestedValues.Count > 3)
                                {
                                    decimal.TryParse(suggestedValues[3], out temp);
                                    if (temp > 0)
                                    {
                                        TipSuggest4Visible = true;
                                        TipSuggest4Value = temp;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Percent mode: each suggestion is a percentage of a base amount, plus the
                        // SVC fee on that tip.
                        TipSuggestsAmountVisible = false;
                        TipSuggestsPercentVisible = true;
                        // With no percent list set, no suggestion button is made visible.
                        if (!string.IsNullOrEmpty(AppSettings.CCSuggestedTips))
                        {
                            // Base for the percentages. It is the unpaid total when
                            // TipSuggestionCalculate is on, otherwise the unpaid total less tax.
                            // Example: Total 100, PAID 0, tax 8 gives 100 or 92.
                            var totalCalulate = AppSettings.TipSuggestionCalculate ?
                                (Total - PAID) : (Total - PAID) - TotalTax;
                            // tipResult and svsFeeTip are reused for each suggestion in turn. Each
                            // block overwrites both before storing them.
                            decimal tipResult = 0;
                            decimal svsFeeTip = 0;
                            // Same parsing rule as amount mode: at most four entries, and only
                            // positive ones are shown.
                            var suggestedTips = AppSettings.CCSuggestedTips.Split(',').ToList();
                            if (suggestedTips != null)
                            {
                                decimal temp = 0;
                                if (suggestedTips.Count > 0)
                                {
                                    decimal.TryParse(suggestedTips[0], out temp);
                                    if (temp > 0)
                                    {
                                        TipSuggest1Visible = true;
                                        TipSuggest1 = temp;
                                        // Example: base 92.00 at 18% gives 16.56. The SVC fee at
                                        // 3% is 0.4968, rounded to 0.50. The button then shows
                                        // 17.06 and _SVCFeeTip1 keeps 0.50.
                                        tipResult = Math.Round((totalCalulate * TipSuggest1 / 100), 2, MidpointRounding.AwayFromZero);
                                        svsFeeTip = Math.Round((tipResult * AppSettings.TerminalInfo.SVCFee) / 100, 2, MidpointRounding.AwayFromZero);
                                        // Kept apart from the button value so Suggest1 can pass
                                        // the fee on through _SVCTipCurrent.
                                        _SVCFeeTip1 = svsFeeTip;
                                        // The button value already includes its SVC fee. Choosing
                                        // it makes TipMoney the full 17.06 of the example.
                                        TipSuggest1Value = tipResult + svsFeeTip;
                                    }
                                }
                                if (suggestedTips.Count > 1)
                                {
                                    decimal.TryParse(suggestedTips[1], out temp);
                                    if (temp > 0)
                                    {
                                        TipSuggest2Visible = true;
                                        TipSuggest2 = temp;
                                        tipResult = Math.Round((totalCalulate * TipSuggest2 / 100), 2, MidpointRounding.AwayFromZero);
                                        svsFeeTip = Math.Round((tipResult * AppSettings.TerminalInfo.SVCFee) / 100, 2, MidpointRounding.AwayFromZero);
                                        _SVCFeeTip2 = svsFeeTip;
                                        TipSuggest2Value = tipResult + svsFeeTip;
                                    }
                                }
                                if (suggestedTips.Count > 2)
                                {
                                    decimal.TryParse(suggestedTips[2], out temp);
                                    if (temp > 0)
                                    {
                                        TipSuggest3Visible = true;
                                        TipSuggest3 = temp;
                                        tipResult = Math.Round((totalCalulate * TipSuggest3 / 100), 2, MidpointRounding.AwayFromZero);
                                        svsFeeTip = Math.Round((tipResult * AppSettings.TerminalInfo.SVCFee) / 100, 2, MidpointRounding.AwayFromZero);
                                        _SVCFeeTip3 = svsFeeTip;
                                        TipSuggest3Value = tipResult + svsFeeTip;
                                    }
                                }
                                if (suggestedTips.Count > 3)
                                {
                                    decimal.TryParse(suggestedTips[3], out temp);
                                    if (temp > 0)
                                    {
                                        TipSuggest4Visible = true;
                                        TipSuggest4 = temp;
                                        tipResult = Math.Round((totalCalulate * TipSuggest4 / 100), 2, MidpointRounding.AwayFromZero);
                                        svsFeeTip = Math.Round((tipResult * AppSettings.TerminalInfo.SVCFee) / 100, 2, MidpointRounding.AwayFromZero);
                                        _SVCFeeTip4 = svsFeeTip;
                                        TipSuggest4Value = tipResult + svsFeeTip;
                                    }
                                }
                            }
                        }
                    }
                    // A ticket that arrives already forced skips the duplicate prompt in
                    // SaveCreditCard.
                    ForcedDuplicate = rootCurrent.IsForced;
                    DisplayFullScreenAlertVisible = false;
                    // IsBusy must be false before SaveCreditCard runs, because that method returns
                    // at once while busy.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        IsBusy = false;
                    });
                    // Starts the card sale with no user action, after a 1.5 second pause on a pool
                    // thread.
                    Task.Run(async () =>
                    {
                        await Task.Delay(1500);
                        SaveCreditCard();
                    });
                }
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("InitializeAsync On Payment_SOrderViewModel", ex);
            }
            // The base task is returned on every path, including after the logged exception above.
            return base.InitializeAsync(data);
        }

        /// <summary>
        /// Leaves the payment page without settling. It tells listeners when this page created the
        /// receipt, clears the ticket's open flag through receiptService, nulls the commands, and
        /// pops the page even if those steps threw.
        /// </summary>
        private void Back(object obj)
        {
            try
            {
                // Only a receipt created by the card flow is announced here. Cash and CC Mobile do
                // not set this flag.
                if (IsCreateReceiptOnPayment)
                    MessagingCenter.Send(rootCurrent, "RefreshTicket_CreateNew");
                // UpdateIsOpenTicket is called with the receipt id whenever a ticket is loaded.
                if (rootCurrent != null && rootCurrent.saleReceipts != null)
                    receiptService.UpdateIsOpenTicket(rootCurrent.saleReceipts.SaleReceiptID);
                // Runs before PopAsync, so the commands are already null while the page is
                // leaving.
                OnDispose();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("Back() On Payment_SOrderViewModel", ex);
            }
            // Sits outside the try, so the page is popped even when an earlier step threw.
            _navigationService.PopAsync();
        }

        /// <summary>
        /// Adds nothing to the base behavior.
        /// </summary>
        public override Task OnViewIsBacked()
        {
            return base.OnViewIsBacked();
        }

        /// <summary>
        /// Builds the newReceipt request that creates the receipt before the first payment. It adds
        /// tables named Waiters, SessionID, Workstation and SaleReceipts, an empty
        /// SaleReceiptDetails table, and NewDeleted when deleted items exist.
        /// </summary>
        private void InitDatasetForSumit(DataSet dataSet)
        {
            var _dt = new DataTable();
            _dt = ConvertObjectVsDataTable.ObjectToDataTable(rootCurrent.waiters);
            _dt.TableName = "Waiters";
            dataSet.Tables.Add(_dt);

            _dt = new DataTable();
            _dt = ConvertObjectVsDataTable.ObjectToDataTable(rootCurrent.sessionModel);
            _dt.TableName = "SessionID";
            dataSet.Tables.Add(_dt);

            _dt = new DataTable();
            _dt = ConvertObjectVsDataTable.ObjectToDataTable(rootCurrent.workstation);
            _dt.TableName = "Workstation";
            dataSet.Tables.Add(_dt);

            _dt = new DataTable();
            _dt = ConvertObjectVsDataTable.ObjectToDataTable(rootCurrent.saleReceipts);
            _dt.TableName = "SaleReceipts";
            dataSet.Tables.Add(_dt);

            _dt = new DataTable();
            // The detail table is built from an empty list. Only the header, and deleted items if
            // any, go with the create request.
            _dt = ConvertObjectVsDataTable.ListObjectToDataTable(new List<SaleReceiptDetails>());
            _dt.TableName = "SaleReceiptDetails";
            dataSet.Tables.Add(_dt);
            //Add 05/11/2020 for deleted item
            if (rootCurrent.NewDeleted != null && rootCurrent.NewDeleted.Count > 0)
            {
                // Added only when deleted items exist. Otherwise the dataset has no NewDeleted
                // table at all.
                _dt = new DataTable();
                _dt = ConvertObjectVsDataTable.ListObjectToDataTable(rootCurrent.NewDeleted);
                _dt.TableName = "NewDeleted";
                dataSet.Tables.Add(_dt);
            }
        }

        /// <summary>
        /// Builds the updateReceipt dataset for one payment and applies that payment to rootCurrent
        /// first. FIN recalculates the SVC fee from earlier card rows, OPER (partial approval) adds
        /// the approved amount to PaidAmount, and CLO tenders 0. A card row built for FIN or OPER
        /// needs transactionDetail, because its Amount is read without a null check. An exception
        /// is logged, and the caller still sends whatever tables were added.
        /// </summary>
        private void InitDatasetForPayment(RootPayment rootPayment, DataSet dataSet, int paymentMethodID, string TransactionStatusID = "FIN", TransactionDetail transactionDetail = null)
        {
            try
            {
                // Waiters, SessionID and Workstation come from the rootPayment argument. The
                // receipt fields below are changed on rootCurrent, and every caller passes the
                // same object.
                var _dt = new DataTable();
                _dt = ConvertObjectVsDataTable.ObjectToDataTable(rootPayment.waiters);
                _dt.TableName = "Waiters";
                dataSet.Tables.Add(_dt);

                _dt = new DataTable();
                _dt = ConvertObjectVsDataTable.ObjectToDataTable(rootPayment.sessionModel);
                _dt.TableName = "SessionID";
                dataSet.Tables.Add(_dt);

                _dt = new DataTable();
                _dt = ConvertObjectVsDataTable.ObjectToDataTable(rootPayment.workstation);
                _dt.TableName = "Workstation";
                dataSet.Tables.Add(_dt);

                // Approved amount from the terminal, or 0 when there is no transaction detail, for
                // example for cash.
                var _amountFromPay = transactionDetail?.AuthorizeAmount ?? 0;
                // Merchant fee on the approved amount less its gratuity. Example: AuthorizeAmount
                // 53.00, Gratuity 3.00, MerchantFee 3 gives 50.00 × 3 / 100 = 1.50.
                var _merchantFeeTemp = Math.Round((_amountFromPay - (transactionDetail?.Gratuity ?? 0)) * AppSettings.TerminalInfo.MerchantFee / 100, 2, MidpointRounding.AwayFromZero);
                // A settled ticket either re-sums the card SVC fees with this fee, or copies the
                // SVC fee into the paid SVC fee when no payment rows exist yet.
                if (TransactionStatusID == eTransactionStatus.FIN)
                {
                    // Only a card payment with a transaction sets the current customer name, taken
                    // from the card holder.
                    if (paymentMethodID == 2 && transactionDetail != null)
                        rootCurrent.saleReceipts.CurrentCustomerName = transactionDetail.CustomerName;
                    if (rootCurrent.SaleReceiptPaymentDetails != null && rootCurrent.SaleReceiptPaymentDetails.Count > 0)
                    {
                        // The sum covers every card row in the list, including one left by an
                        // earlier partial approval. Example: 1.20 earlier plus 1.50 now makes
                        // 2.70.
                        var _svscFee = rootCurrent.SaleReceiptPaymentDetails.Where(p => p.PaymentMethodID == 2).Sum(o => o.SVCFeeAmount);

                        rootCurrent.saleReceipts.SVCFeeAmount = _svscFee + _merchantFeeTemp;
                        rootCurrent.saleReceipts.SVCFeePaidAmount = _svscFee + _merchantFeeTemp;
                    }
                    else
                    {
                        // With no payment rows there is nothing to re-sum, so the fee already on
                        // the ticket counts as paid.
                        rootCurrent.saleReceipts.SVCFeePaidAmount = rootCurrent.saleReceipts.SVCFeeAmount;
                    }
                }
                else if (TransactionStatusID == eTransactionStatus.OPER)
                {
                    // Same card-holder rule as the FIN branch.
                    if (paymentMethodID == 2 && transactionDetail != null)
                        rootCurrent.saleReceipts.CurrentCustomerName = transactionDetail.CustomerName;
                    // On a partial approval, what the card approved less the merchant fee is added
                    // to the paid amount, and that fee is booked as the SVC fee paid. Example: 53.00
                    // approved with a 1.50 fee adds 51.50 paid.
                    rootCurrent.saleReceipts.PaidAmount += _amountFromPay - _merchantFeeTemp;
                    rootCurrent.saleReceipts.SVCFeePaidAmount = _merchantFeeTemp;
                }

                // Written after the amounts, so the SaleReceipts table built below carries both.
                rootCurrent.saleReceipts.TransactionStatusID = TransactionStatusID;
                if (rootCurrent.saleReceiptDetails != null)
                {
                    // The receipt is on hold when any detail line has Status 1. The flag is left
                    // as it was when the detail list is null.
                    rootCurrent.saleReceipts.IsHold = rootCurrent.saleReceiptDetails.Any(o => o.Status == 1);
                }
                // Every status but FIN gets a new RefNo from the clock, such as "14050937" at
                // 14:05:09.37.
                if (TransactionStatusID != eTransactionStatus.FIN)
                    rootCurrent.saleReceipts.RefNo = DateTime.Now.ToString("HHmmssff");

                // Collects the payment rows for this request, and only the row built below goes
                // into it.
                var _lstSaleReceiptPaymentDetail = new List<SaleReceiptPaymentDetail>();
                if (_lstSaleReceiptPaymentDetail == null || _lstSaleReceiptPaymentDetail.Count == 0)
                {
                    // One payment row is made for the given method. Methods 1, 2 and 4 have cases,
                    // and any other ID gets only the currency and method ID.
                    var saleReceiptPaymentDtail = new SaleReceiptPaymentDetail();
                    saleReceiptPaymentDtail.PaymentMethodID = paymentMethodID;
                    switch (saleReceiptPaymentDtail.PaymentMethodID)
                    {
                        // Cash tenders the whole cash balance, or 0 when closing with CLO, and
                        // records the cash discount given.
                        case 1:
                            saleReceiptPaymentDtail.PaymentMethodName = "Cash";
                            saleReceiptPaymentDtail.AmountTendered = TransactionStatusID == eTransactionStatus.CLO ? 0 : BlanceDueByCash;
                            saleReceiptPaymentDtail.CashDiscountAmount = TotalCashDiscount;
                            break;
                        // Card: fees and tender depend on the status. CLO tenders nothing, FIN
                        // tenders the unpaid total, OPER tenders the approved amount less the
                        // merchant fee.
                        case 2:
                            saleReceiptPaymentDtail.PaymentMethodName = "Credit Card";
                            if (transactionDetail != null)
                            {
                                // The terminal's gratuity replaces TipMoney, so the row records
                                // what the card actually carried.
                                var _tip = (decimal)transactionDetail.Gratuity;
                                TipMoney = _tip;
                            }
                            // Without a transaction detail, the keypad or suggestion tip already
                            // in TipMoney is used.
                            saleReceiptPaymentDtail.Gratuity = TipMoney;
                            decimal _amountTemp = 0;
                            decimal _serviceFee = 0;
                            // A closing update records no tender and no fees.
                            if (TransactionStatusID == eTransactionStatus.CLO)
                            {
                                saleReceiptPaymentDtail.AmountTendered = 0;
                            }
                            else if (TransactionStatusID == eTransactionStatus.FIN)
                            {
                                // Settles the unpaid total. Example: Total 100.00, PAID 0 tenders
                                // 100.00.
                                saleReceiptPaymentDtail.AmountTendered = Total - PAID;
                                // Merchant fee on the terminal's Amount, which must be set here.
                                // Example: Amount 100.00 at 3% gives 3.00.
                                _amountTemp = Math.Round((transactionDetail.Amount ?? 0) * AppSettings.TerminalInfo.MerchantFee / 100, 2, MidpointRounding.AwayFromZero);
                                // SVC fee on the tender. Example: 100.00 at SVCFee 3.5 gives 3.50.
                                _serviceFee = Math.Round((saleReceiptPaymentDtail.AmountTendered * AppSettings.TerminalInfo.SVCFee / 100), 2, MidpointRounding.AwayFromZero);
                            }
                            else if (TransactionStatusID == eTransactionStatus.OPER)
                            {
                                // Partial approval: tender is the Amount less the merchant fee
                                // worked out above. Example: 53.00 − 1.50 = 51.50.
                                saleReceiptPaymentDtail.AmountTendered = (transactionDetail.Amount ?? 0) - _merchantFeeTemp;
                                _amountTemp = _merchantFeeTemp;
                                _serviceFee = _merchantFeeTemp;
                            }

                            // The merchant fee, SVC fee and gratuity SVC fee below are stored on
                            // the row as worked out above.
                            saleReceiptPaymentDtail.MerchantFee = _amountTemp;
                            // Merchant fee on the tip alone. Example: gratuity 10.00 at 3% gives
                            // 0.30.
                            saleReceiptPaymentDtail.MerchantFeeForTip = Math.Round((saleReceiptPaymentDtail.Gratuity * AppSettings.TerminalInfo.MerchantFee / 100), 2, MidpointRounding.AwayFromZero);
                            saleReceiptPaymentDtail.SVCFeeAmount = _serviceFee;
                            // A keypad tip, or a tip in fixed-amount mode, gets its gratuity SVC
                            // fee from the tip itself. The rate is MerchantFee, or SVCFee when
                            // MerchantFee is 0. Example: 10.00 with MerchantFee 0 and SVCFee 3.5
                            // gives 0.35.
                            if (IsCustomTip ||
                               (AppSettings.IsUseSuggestedTipsAmount &&
                               AppSettings.SuggestedTipsAmountValue > Total))
                            {
                                saleReceiptPaymentDtail.SVCFeeForGratuity =
                                Math.Round((saleReceiptPaymentDtail.Gratuity *
                                (AppSettings.TerminalInfo.MerchantFee == 0 ?
                                AppSettings.TerminalInfo.SVCFee :
                                AppSettings.TerminalInfo.MerchantFee) / 100), 2, MidpointRounding.AwayFromZero);
                            }
                            else
                            {
                                // A percent suggestion reuses the fee worked out in
                                // InitializeAsync for that button, or 0 if no suggestion was
                                // chosen.
                                saleReceiptPaymentDtail.SVCFeeForGratuity = _SVCTipCurrent;
                            }
                            // Card references from the terminal reply travel with the row so the
                            // receipt can be matched to the charge.
                            if (transactionDetail != null)
                            {
                                saleReceiptPaymentDtail.CreditCardAuthCode = transactionDetail.AuthCode;
                                saleReceiptPaymentDtail.CreditCardTransactionCardNumber = transactionDetail.CardNumber;
                                saleReceiptPaymentDtail.CreditCardTransactionID = transactionDetail.ID;
                                saleReceiptPaymentDtail.CreditCardTransactionNumber = transactionDetail.Number.ToString();
                                saleReceiptPaymentDtail.CreditCardTransactionRefNo = transactionDetail.RefNo;
                                saleReceiptPaymentDtail.CreditCardTransactionType = transactionDetail.TranType;
                                saleReceiptPaymentDtail.CardHolderName = transactionDetail.CustomerName;
                            }
                            break;
                        // CC Mobile tenders like cash: the whole cash balance with the cash
                        // discount, or 0 on CLO.
                        case 4:
                            saleReceiptPaymentDtail.PaymentMethodName = "CC Mobile";
                            saleReceiptPaymentDtail.AmountTendered = TransactionStatusID == eTransactionStatus.CLO ? 0 : BlanceDueByCash;
                            saleReceiptPaymentDtail.CashDiscountAmount = TotalCashDiscount;
                            break;
                    }
                    // Every row is sent with currency 1.
                    saleReceiptPaymentDtail.CurrencyID = 1;
                    _lstSaleReceiptPaymentDetail.Add(saleReceiptPaymentDtail);
                    if (rootCurrent.SaleReceiptPaymentDetails == null)
                    {
                        rootCurrent.SaleReceiptPaymentDetails = new List<SaleReceiptPaymentDetail>();
                    }
                    // Rows never saved (ID 0 or less) are dropped before this one is added.
                    // Repeated attempts then leave one pending row, and saved rows stay.
                    rootCurrent.SaleReceiptPaymentDetails.RemoveAll(o => o.SaleReceiptPaymentDetailID <= 0);
                    // The ticket keeps the new row, so a later FIN sum over card rows includes it.
                    rootCurrent.SaleReceiptPaymentDetails.Add(saleReceiptPaymentDtail);
                }
                // Built after the changes above, so the SaleReceipts table carries the new paid
                // amount, fees, status and RefNo.
                _dt = new DataTable();
                _dt = ConvertObjectVsDataTable.ObjectToDataTable(rootPayment.saleReceipts);
                _dt.TableName = "SaleReceipts";
                dataSet.Tables.Add(_dt);

                _dt = new DataTable();
                _dt = ConvertObjectVsDataTable.ListObjectToDataTable(rootPayment.saleReceiptDetails);
                _dt.TableName = "SaleReceiptDetails";
                dataSet.Tables.Add(_dt);

                _dt = new DataTable();
                // Only the row for this payment is sent, not the ticket's whole payment list.
                _dt = ConvertObjectVsDataTable.ListObjectToDataTable(_lstSaleReceiptPaymentDetail);
                _dt.TableName = "SaleReceiptPaymentDetails";
                dataSet.Tables.Add(_dt);
            }
            catch (Exception ex)
            {
                // Logged only. The caller still posts the dataset with the tables added so far.
                MireTraOderLogger.Error("InitDataSetForPayment On Payment_SOrder_ViewModel", ex);
            }
        }

        /// <summary>
        /// Posts the newReceipt request through IRequestService and returns the raw JSON reply.
        /// </summary>
        private async Task<string> ResultSubmit(DataSet dataSet)
        {
            try
            {
                string sParams = JsonConvert.SerializeObject(dataSet);
                sTargetFacade = "Receipt";
                sTargetAction = "newReceipt";
                dsParamsNew = sParams;
                var requestService = DependencyService.Get<IRequestService>();
                return await requestService.NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew);
            }
            catch (Exception exception)
            {
                MireTraOderLogger.Error("ResultPaymentUpdateReceipt on PaymentModel", exception.Message);
                // On an exception the reply is an empty string. The callers' null-result checks
                // then report failure.
                return string.Empty;
            }
        }

        /// <summary>
        /// Posts an updateReceipt request with the payment dataset and returns the raw JSON reply,
        /// or an empty string after a logged exception.
        /// </summary>
        private async Task<string> ResultPaymentUpdateReceipt(DataSet dataSet)
        {
            try
            {
                string sParams = JsonConvert.SerializeObject(dataSet);
                sTargetFacade = "Receipt";
                sTargetAction = "updateReceipt";
                dsParamsNew = sParams;
                var requestService = DependencyService.Get<IRequestService>();
                return await requestService.NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew);
            }
            catch (Exception exception)
            {
                MireTraOderLogger.Error("ResultPaymentUpdateReceipt on PaymentModel", exception.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Settles the balance in cash. When the ticket is unsaved it first creates the receipt,
        /// then sends a cash payment row, and shows the cash/CC Mobile result popup when the update
        /// succeeds.
        /// </summary>
        private void Cash(object obj)// Add 20/11/2020 for double click
        {
            try
            {
                // A call while busy is ignored.
                if (IsBusy) return;
                // A second tap inside the double-click window is ignored.
                if (AppSettings.CheckIsOpened_DoubleClick()) return;
                // Set before the thread starts, so a quick second tap sees it and returns.
                IsBusy = true;
                // Background thread so that the blocking .Result waits below stay off the UI
                // thread.
                new Thread(() =>
                  {
                      try
                      {
                          // No receipt number means the ticket is not stored yet. It is created
                          // with status CLO to get an id and number first.
                          if (string.IsNullOrEmpty(rootCurrent.saleReceipts.SaleReceiptNumber))
                          {
                              // The status is set before the dataset is built, so the create
                              // request carries CLO.
                              rootCurrent.saleReceipts.TransactionStatusID = eTransactionStatus.CLO;
                              var _dataSet = new DataSet();
                              InitDatasetForSumit(_dataSet);
                              // Blocks this worker until the reply arrives. A null result or a
                              // non-empty ERROR_TABLE counts as failure.
                              var _resultSubmit = JsonConvert.DeserializeObject<RootResultReceipt>(ResultSubmit(_dataSet).Result);
                              if (_resultSubmit == null || (_resultSubmit.ERROR_TABLE != null && _resultSubmit.ERROR_TABLE.Count > 0))
                              {
                                  _dialogService.ShowDialog("Submit Failed", "Warning", "OK", eMessage.Warning);
                                  IsBusy = false;
                                  return;
                              }
                              // The new id and number go into the ticket too, so the payment
                              // update targets the receipt just created.
                              if (_resultSubmit.ID != null && _resultSubmit.ID.Count > 0)
                              {
                                  SaleReceiptID = _resultSubmit.ID[0].saleID;
                                  SaleReceiptNumber = _resultSubmit.ID[0].ReceiptNum;
                                  rootCurrent.saleReceipts.SaleReceiptID = SaleReceiptID;
                                  rootCurrent.saleReceipts.SaleReceiptNumber = SaleReceiptNumber;
                              }
                          }
                          // The payment update is sent whether the receipt was just created or
                          // already existed.
                          var dataSet = new DataSet();
                          // Method 1 is cash, with the default status.
                          InitDatasetForPayment(rootCurrent, dataSet, 1);
                          var resultTransactionCashUpdate = JsonConvert.DeserializeObject<RootResultReceipt>(ResultPaymentUpdateReceipt(dataSet).Result);

                          // A null reply or any row in ERROR_TABLE is a failure and leaves
                          // _paySuccess false.
                          if (resultTransactionCashUpdate == null ||
                              (resultTransactionCashUpdate != null
                              && resultTransactionCashUpdate.ERROR_TABLE != null
                              && resultTransactionCashUpdate.ERROR_TABLE.Count > 0))
                          {
                              IsBusy = false;
                              _dialogService.ShowDialog("Cash Failed", "Warning", "OK", eMessage.Warning);
                              return;
                          }
                          else
                          {
                              // Marks the payment done for ButtonInforBackHome and opens the
                              // result popup.
                              _paySuccess = true;
                              popupShowInforCash_CCMobileVisible = true;
                          }
                      }
                      catch (Exception ex)
                      {
                          MireTraOderLogger.Error("Cash on PaymentViewModel", ex);
                      }

                      // Clears the busy flag on the main thread after success or an exception. The
                      // early returns above clear it on this worker instead.
                      Device.BeginInvokeOnMainThread(async () =>
                      {
                          IsBusy = false;
                      });
                  })
                { IsBackground = true }.Start();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("Cash on PaymentViewModel", ex);
            }
        }

        /// <summary>
        /// Charges the card balance on the terminal and handles each return code. It creates the
        /// receipt if needed, sends a PAX SALE, and saves an approval as a transaction detail. A
        /// partial approval is recorded as OPER and shown with the partial-amount popup, and a full
        /// approval opens the tip popup. A duplicate, timeout, communication error or decline
        /// raises the full-screen alert, whose OK button calls CallBackSaveCreditCard to try again.
        /// InitializeAsync, CreditCard, CallBackSaveCreditCard and Forced all enter here.
        /// </summary>
        private void SaveCreditCard()
        {
            try
            {
                // Cleared on every attempt, so the notice only shows for the attempt that set it.
                ApprovedPrevious = string.Empty;
                // Returns while busy, which is why InitializeAsync clears IsBusy before starting
                // this.
                if (IsBusy) return;

                // Without a terminal IP there is nothing to charge, so the busy flag is cleared
                // and a dialog is shown.
                if (AppSettings.TerminalInfo == null || string.IsNullOrEmpty(AppSettings.TerminalInfo.IPAddress))
                {
                    _dialogService.ShowDialog("Please setup ID address of terminal", "Information", "OK", eMessage.Information);
                    IsBusy = false;
                    return;
                }

                // Swaps any open tip popup for the card-waiting popup.
                popupShowTipPerCentVisible = false;
                popupShowTipVisible = false;
                popupShowCreditCardVisible = true;
                // The tip line is shown only when a tip is already set.
                TipMoneyVisible = TipMoney > 0 ? true : false;
                // Amount the guest sees on the card popup. Example: 62.10 balance with no tip
                // shows 62.10.
                TotalFinalAmount = Math.Round(BlanceDueByCredit + TipMoney, 2, MidpointRounding.AwayFromZero);
                // Busy from here until the main-thread reset at the end of the worker, or until an
                // early return clears it.
                IsBusy = true;
                // The terminal call and database saves block, so they run on a background thread.
                new Thread(() =>
                {
                    try
                    {
                        // Probes the payment service URL with the three timeout values given. If
                        // it fails, the card popup closes and a warning is shown.
                        if (!AppSettings.ServiceExists(string.Format(AppSettings.UrlPaymentService, AppSettings.QOrderPaymentServiceAddress), 4000, 2000, 2000))
                        {
                            popupShowCreditCardVisible = false;
                            _dialogService.ShowDialog("Can not process payment service.", "Warning", "OK", eMessage.Warning);
                            IsBusy = false;
                            return;
                        }

                        // Same create-before-pay step as Cash. The card flow also records that it
                        // created the receipt, for Back.
                        if (string.IsNullOrEmpty(rootCurrent.saleReceipts.SaleReceiptNumber))
                        {
                            // The create request carries status CLO, as in Cash.
                            rootCurrent.saleReceipts.TransactionStatusID = eTransactionStatus.CLO;
                            var _dataSet = new DataSet();
                            InitDatasetForSumit(_dataSet);
                            var _resultSubmit = JsonConvert.DeserializeObject<RootResultReceipt>(ResultSubmit(_dataSet).Result);
                            if (_resultSubmit == null || (_resultSubmit.ERROR_TABLE != null && _resultSubmit.ERROR_TABLE.Count > 0))
                            {
                                popupShowCreditCardVisible = false;
                                _dialogService.ShowDialog("Submit Failed", "Warning", "OK", eMessage.Warning);
                                IsBusy = false;
                                return;
                            }
                            if (_resultSubmit.ID != null && _resultSubmit.ID.Count > 0)
                            {
                                SaleReceiptID = _resultSubmit.ID[0].saleID;
                                SaleReceiptNumber = _resultSubmit.ID[0].ReceiptNum;
                                // Tells Back to send the refresh message for a receipt made here.
                                IsCreateReceiptOnPayment = true;
                                rootCurrent.saleReceipts.SaleReceiptID = SaleReceiptID;
                                rootCurrent.saleReceipts.SaleReceiptNumber = SaleReceiptNumber;
                            }
                        }

                        // dataSet and the result object are replaced before each use below. The
                        // initial values are not read.
                        var dataSet = new System.Data.DataSet();
                        var resultPaymentCreditCard = new RootResultPaymentCreditCard();
                        // Used by UpdateRefNoSaleReceipt below when a new RefNo is made.
                        if (string.IsNullOrEmpty(SaleReceiptID))
                        {
                            SaleReceiptID = rootCurrent.saleReceipts.SaleReceiptID;
                        }
                        // A RefNo already on the ticket is reused for the charge. 100011 replies
                        // are matched against it.
                        if (!string.IsNullOrEmpty(rootCurrent.saleReceipts.RefNo))
                        {
                            RefNo = rootCurrent.saleReceipts.RefNo;
                        }
                        else
                        {
                            // Clock-based reference, eight digits such as "14050937", written to
                            // the receipt through receiptService.
                            RefNo = System.DateTime.Now.ToString("HHmmssff");
                            // Stores the new RefNo on the receipt through receiptService.
                            // rootCurrent.saleReceipts.RefNo is not changed here.
                            receiptService.UpdateRefNoSaleReceipt(SaleReceiptID, RefNo);
                        }
                        // Fresh dataset for the SALE request.
                        dataSet = new System.Data.DataSet();
                        // Adds the SALE parameters, and on the first attempt only the
                        // PingFirstTime table.
                        InitDatasetForCreditCard(dataSet);
                        // Blocks this worker until the terminal answers. An empty reply
                        // deserializes to null and falls to the technical-problem alert.
                        resultPaymentCreditCard = JsonConvert.DeserializeObject<RootResultPaymentCreditCard>(Task_PaymentCreditCard(dataSet).Result);

                        // Only the first transaction detail of the reply is used.
                        if (resultPaymentCreditCard != null && resultPaymentCreditCard.TransactionDetail != null && resultPaymentCreditCard.TransactionDetail.Count > 0)
                        {
                            // The terminal's own record. It is replaced by the saved copy once the
                            // Merchant service stores it.
                            var _transactionDetail = resultPaymentCreditCard.TransactionDetail[0];
                            CustomerName = _transactionDetail.CustomerName;
                            // The auth code is kept on the ticket whatever the return code.
                            rootCurrent.AuthorCode = _transactionDetail.AuthCode;
                            // Return code 4444 is treated as lost contact with the terminal, and
                            // the alert offers Retry.
                            if (_transactionDetail.ReturnCode == "4444")
                            {
                                IsBusy = false;
                                TitleInforError = "Communication Error";
                                SubTitleInforError = "";
                                DescriptionInforError = "Please turn on or check ethernet cable / wifi on the credit card terminal";
                                CancelBtnAlert = "Cancel";
                                OKBtnAlert = "Retry";
                                ShowAndHideFullScreenAlert(true, eMessage.Error);
                            }
                            else if (_transactionDetail.ReturnCode == "000000")
                            {
                                // Approved: the reply is stored as a new transaction detail before
                                // the receipt is touched, so the charge is on record even if the
                                // receipt update fails.
                                dataSet = new System.Data.DataSet();
                                // Builds the TransactionDetail table and mints TransactionID for
                                // the later tip adjust.
                                InitDataset_CreditCard_ForMerchant_TransactionDetail(dataSet, _transactionDetail);
                                // Posts AddTransactionDetail and blocks on the reply.
                                var _resultAddTransactionDetail = JsonConvert.DeserializeObject<RootResultMerchant>(Task_Save_TransactionDetail(dataSet).Result);
                                // A reply with no TransactionDetails rows means the record was not
                                // saved. The flow then stops with an error popup.
                                if (_resultAddTransactionDetail != null && _resultAddTransactionDetail.TransactionDetails != null && _resultAddTransactionDetail.TransactionDetails.Count > 0)
                                {
                                    // The saved copy carries the server-side Number, and it
                                    // replaces the terminal reply from here on.
                                    _transactionDetail = _resultAddTransactionDetail.TransactionDetails[0];
                                    // Keeps the entity used for printing and email in step with
                                    // the saved number.
                                    if (transactionDetailCurrent != null)
                                        transactionDetailCurrent.Number = _transactionDetail.Number;
                                    // The saved detail becomes the source for the ADJUST request
                                    // and the no-tip FIN update.
                                    transactionCurrent = _transactionDetail;
                                    // Partial approval when the card balance less the approved
                                    // amount, rounded to cents, is above zero. Example: 62.10 −
                                    // 50.00 = 12.10 is partial, while 62.10 − 62.10 = 0 goes to
                                    // the tip popup.
                                    if (Math.Round(BlanceDueByCredit - (_transactionDetail.AuthorizeAmount ?? 0), 2, MidpointRounding.AwayFromZero) > 0)
                                    {
                                        dataSet = new System.Data.DataSet();
                                        // Records the partial amount with status OPER.
                                        // InitDatasetForPayment adds it to PaidAmount less the
                                        // merchant fee and gives the ticket a new RefNo.
                                        InitDatasetForPayment(rootCurrent, dataSet, 2, eTransactionStatus.OPER, _transactionDetail);
                                        var resultTransactionCardUpdate = JsonConvert.DeserializeObject<RootResultReceipt>(ResultPaymentUpdateReceipt(dataSet).Result);
                                        if (resultTransactionCardUpdate != null &&
                                        (resultTransactionCardUpdate.ERROR_TABLE == null || resultTransactionCardUpdate.ERROR_TABLE.Count == 0))
                                        {
                                            // The amount shown becomes what the card approved.
                                            TotalFinalAmount = Math.Round(_transactionDetail.AuthorizeAmount ?? 0, 2, MidpointRounding.AwayFromZero);
                                            popupShowTipPerCentVisible = false;
                                            popupShowTipVisible = false;
                                            popupShowSignaturePadVisible = false;
                                            TitleInforError = "APPROVED PARTIAL AMOUNT";
                                            // The message compares the grand total with the
                                            // approved amount, both formatted with two decimals.
                                            DescriptionInforError = $"Total is {TotalFinalTotal.ToString("n2")} but the card don't have enough fund. Only approved for {(_transactionDetail.AuthorizeAmount ?? 0).ToString("n2")}";
                                            popupShowApprovedPartialAmountVisible = true;
                                            _paySuccess = true;
                                            // Customer and store copies print in the background.
                                            // The sale receipt prints later from
                                            // DonePartialAmount.
                                            PrintSale_Customer_Store();
                                        }
                                        else
                                        {
                                            // After a failed update, logs in again, reloads the
                                            // ticket from storage and sends the same OPER update
                                            // once more.
                                            AppSettings.AutoLoginAgain(AppSettings.Employee?.EmployeeCode.ToString());
                                            dataSet = new System.Data.DataSet();
                                            // Reloads rootCurrent from the receipt service so the
                                            // retry starts from the stored ticket, not the one
                                            // already changed by the first try.
                                            InitAgainReceipt();
                                            InitDatasetForPayment(rootCurrent, dataSet, 2, eTransactionStatus.OPER, _transactionDetail);
                                            // The second and last try. If it fails, the error
                                            // popup gives the receipt number and card details.
                                            resultTransactionCardUpdate = JsonConvert.DeserializeObject<RootResultReceipt>(ResultPaymentUpdateReceipt(dataSet).Result);
                                            if (resultTransactionCardUpdate != null &&
                                            (resultTransactionCardUpdate.ERROR_TABLE == null || resultTransactionCardUpdate.ERROR_TABLE.Count == 0))
                                            {
                                                // This retry path shows the terminal Amount rather
                                                // than AuthorizeAmount.
                                                TotalFinalAmount = Math.Round(_transactionDetail.Amount ?? 0, 2, MidpointRounding.AwayFromZero);
                                                popupShowTipPerCentVisible = false;
                                                popupShowTipVisible = false;
                                                popupShowSignaturePadVisible = false;
                                                TitleInforError = "APPROVED PARTIAL AMOUNT";
                                                DescriptionInforError = $"Total is {TotalFinalTotal} but the card don't have enough fund. Only approved for {_transactionDetail.Amount}";
                                                popupShowApprovedPartialAmountVisible = true;
                                                _paySuccess = true;
                                                PrintSale_Customer_Store();
                                            }
                                            else
                                            {
                                                // The title carries the receipt number padded to six
                                                // digits, or "xxxxxx" when there is none.
                                                TitleInforError = "Update Sale Receipt Failed #: " + (string.IsNullOrEmpty(SaleReceiptNumber) ? "xxxxxx" : SaleReceiptNumber.PadLeft(6, '0'));
                                                DescriptionInforError = $"{_transactionDetail.TenderType} - {_transactionDetail.CardNumber} - {_transactionDetail.Description} - {_transactionDetail.Total}";
                                                popupShowCreditWaitingVisible = false;
                                                popupShowInforErrorVisible = true;
                                                IsBusy = false;
                                                return;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Full approval: the tip popup opens and the tip and
                                        // signature steps finish the ticket.
                                        popupShowTipPerCentVisible = true;
                                    }
                                }
                                else
                                {
                                    // The charge was approved but not stored, and an error popup
                                    // says so.
                                    IsBusy = false;
                                    TitleInforError = "Can not to save transaction detail on database";
                                    popupShowInforErrorVisible = true;
                                }
                            }
                            else if (_transactionDetail.ReturnCode.ToUpper() == "ERROR")
                            {
                                // Terminal-side error. The alert depends on the TextResponse text.
                                TitleInforError = "Error";
                                SubTitleInforError = "";
                                // A connect error from the terminal link offers Retry through the
                                // full-screen alert.
                                if (_transactionDetail.TextResponse.Equals("POSLINK COMMUNICATION ERROR: CONNECT ERROR"))
                                {
                                    DescriptionInforError = "Please turn on or check ethernet cable / wifi on the credit card terminal";
                                    CancelBtnAlert = "Cancel";
                                    OKBtnAlert = "Retry";
                                    ShowAndHideFullScreenAlert(true, eMessage.Error);
                                }
                                else if (_transactionDetail.TextResponse == "CONNECT ERROR")
                                {
                                    // A plain "CONNECT ERROR" only re-initialises the workstation
                                    // and raises no alert.
                                    AppSettings.InitAgainWorkstaion();
                                }
                                else
                                {
                                    // Any other error text is shown as is, with Retry offered.
                                    DescriptionInforError = _transactionDetail.TextResponse;
                                    CancelBtnAlert = "Cancel";
                                    OKBtnAlert = "Retry";
                                    ShowAndHideFullScreenAlert(true, eMessage.Error);
                                }
                            }
                            else if (_transactionDetail.ReturnCode.ToUpper() == "100011")// Duplicate transaction from previous attempt
                            {
                                //process payment from previous attempt
                                if (RefNo == _transactionDetail.InvNum)
                                {
                                    // The terminal's InvNum matches this ticket's RefNo, so the
                                    // earlier charge is taken as this sale. The reply is rewritten
                                    // as an approval and saved like a normal one.
                                    dataSet = new System.Data.DataSet();
                                    // These fields are overwritten so the stored record reads as
                                    // an active, approved sale.
                                    _transactionDetail.ReturnCode = "000000";
                                    _transactionDetail.TextResponse = "OK";
                                    _transactionDetail.Result = "Approved";
                                    _transactionDetail.Description = "Success";
                                    _transactionDetail.TranStatus = "ACTIVE";
                                    // Stored as a new record with a new TransactionID, as in the
                                    // approved path.
                                    InitDataset_CreditCard_ForMerchant_TransactionDetail(dataSet, _transactionDetail);
                                    var _resultAddTransactionDetail = JsonConvert.DeserializeObject<RootResultMerchant>(Task_Save_TransactionDetail(dataSet).Result);
                                    if (_resultAddTransactionDetail != null && _resultAddTransactionDetail.TransactionDetails != null && _resultAddTransactionDetail.TransactionDetails.Count > 0)
                                    {
                                        _transactionDetail = _resultAddTransactionDetail.TransactionDetails[0];
                                        if (transactionDetailCurrent != null)
                                            transactionDetailCurrent.Number = _transactionDetail.Number;
                                        transactionCurrent = _transactionDetail;
                                        // Shown so staff know no new charge was made on this
                                        // attempt.
                                        ApprovedPrevious = "*Transaction was approved from previous attempt";

                                        // Goes on to the tip popup. No partial-amount check is
                                        // made on this path.
                                        popupShowTipPerCentVisible = true;
                                    }
                                    else
                                    {
                                        IsBusy = false;
                                        TitleInforError = "Can not to save transaction detail on database";
                                        popupShowInforErrorVisible = true;
                                    }
                                }
                                else//process duplicate
                                {
                                    // A different InvNum means the same card was already charged
                                    // for the same amount on another sale.
                                    IsBusy = false;
                                    // The prompt appears only when the duplicate check is on and
                                    // the ticket is not already forced.
                                    if (!ForcedDuplicate && AppSettings.CheckDuplicateTransactions)
                                    {
                                        TitleInforError = "Duplicate?";
                                        SubTitleInforError = "";
                                        // CallBackSaveCreditCard recognises the "Duplicate?" title
                                        // when OK is tapped, and forces the next attempt.
                                        DescriptionInforError = $"This card was previously charged for the same amount of {TotalFinalAmount:C}";
                                        CancelBtnAlert = "Stop";
                                        OKBtnAlert = $"Continue to charge {TotalFinalAmount.ToString("C", System.Globalization.CultureInfo.DefaultThreadCurrentCulture)}";
                                        ShowAndHideFullScreenAlert(true, eMessage.Warning);
                                    }
                                    else
                                    {
                                        // With the check off, or already forced, the charge is
                                        // resent at once with Forced set.
                                        Forced(null);
                                        // The forced charge clears the busy flag and popups itself.
                                        return;
                                    }
                                }

                            }
                            else
                            {
                                // Return code 100002 leaves the page through Back on the main
                                // thread and returns before the final reset.
                                if (_transactionDetail.ReturnCode == "100002")
                                {
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        Back(null);
                                    });
                                    return;
                                }
                                else
                                {
                                    // A terminal timeout offers to continue with the same amount.
                                    if (_transactionDetail.TextResponse.Equals("TIMEOUT"))
                                    {
                                        TitleInforError = "Timeout Expire";
                                        SubTitleInforError = "";
                                        DescriptionInforError = $"This processing of credit card terminal is timeout.\n Do you want to continue with the amount {TotalFinalAmount:C}?";
                                        CancelBtnAlert = "Cancel";
                                        OKBtnAlert = "Continue";
                                        ShowAndHideFullScreenAlert(true, eMessage.Warning);
                                    }
                                    else
                                    {
                                        // Any other decline shows the terminal's text as the title
                                        // and offers to charge again.
                                        TitleInforError = _transactionDetail.TextResponse;
                                        SubTitleInforError = "";
                                        DescriptionInforError = $"Unable to process credit card with the amount {TotalFinalAmount:C}.\n Do you want try again?";
                                        CancelBtnAlert = "Stop";
                                        OKBtnAlert = $"Continue to charge {TotalFinalAmount.ToString("C", System.Globalization.CultureInfo.DefaultThreadCurrentCulture)}";
                                        ShowAndHideFullScreenAlert(true, eMessage.Error);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // No transaction detail came back, for example because the reply was
                            // empty or unreadable.
                            TitleInforError = "Technical Problem";
                            SubTitleInforError = "";
                            DescriptionInforError = $"Unable to process credit card with the amount {TotalFinalAmount:C} due to a technical problem.\n Please run diagnose and try again later";
                            CancelBtnAlert = "Cancel";
                            OKBtnAlert = "Diagnose and fix problems";
                            ShowAndHideFullScreenAlert(true, eMessage.Error);
                        }
                    }
                    catch (Exception ex)
                    {
                        MireTraOderLogger.Error("Credit Card on PaymentViewModel", ex);
                    }
                    // Final reset on the main thread for every path that does not return early:
                    // clears busy and closes the card and waiting popups.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        IsBusy = false;
                        popupShowCreditCardVisible = false;
                        popupShowCreditWaitingVisible = false;
                        popupShowCreditWaitingVOIDVisible = false;
                    });
                })
                { IsBackground = true }.Start();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("Credit Card on PaymentViewModel", ex);
            }
        }

        /// <summary>
        /// Manual retry of the card charge. It is ignored while busy and hides the card error popup
        /// first.
        /// </summary>
        private void CreditCard(object obj)// Add 20/11/2020 for double click
        {
            try
            {
                if (IsBusy) return;
                // Hidden before the charge starts, so a stale error popup does not stay open over
                // it.
                popupShowInforCreditCardErrorVisible = false;
                SaveCreditCard();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("Credit Card on PaymentViewModel", ex);
            }
        }

        /// <summary>
        /// Adds the Params table for a PAX SALE of the card balance. The tip travels separately as
        /// TipAmount.
        /// </summary>
        private void InitDatasetForCreditCard(System.Data.DataSet dataSet)
        {
            // InvNum is made from the clock for each request, while RefNo is the ticket reference
            // kept by SaveCreditCard.
            var _paramsTemp = new ParamCreditCard()
            {
                AmountPurchase = BlanceDueByCredit,
                InvNum = System.DateTime.Now.ToString("HHmmssff"),
                IPAddress = AppSettings.TerminalInfo.IPAddress,
                TenderType = "CREDIT",
                TransType = "SALE",
                RefNo = RefNo,
                TipAmount = TipMoney,
            };
            // "1" asks the terminal to accept a charge it would flag as a duplicate, and is set
            // only after the user or the settings force it.
            _paramsTemp.Forced = ForcedDuplicate ? "1" : string.Empty;
            var _dt = new DataTable();
            _dt = ConvertObjectVsDataTable.ObjectToDataTable(_paramsTemp);
            _dt.TableName = "Params";
            dataSet.Tables.Add(_dt);

            // Only the first request on this page carries the PingFirstTime table, with one column
            // and one empty row.
            if (GoPing < 1)
            {
                var _dt2 = new DataTable() { TableName = "PingFirstTime" };
                _dt2.Columns.Add("IsPing");
                _dt2.Rows.Add("");
                dataSet.Tables.Add(_dt2);
                // Counting up means every later request skips the ping table.
                GoPing++;
            }
        }

        /// <summary>
        /// Posts the SALE to the "PAX" facade through IRequestPaymentService. It returns the raw
        /// reply, or an empty string after a logged exception.
        /// </summary>
        private async Task<string> Task_PaymentCreditCard(System.Data.DataSet dataSet)
        {
            try
            {
                var _json = Newtonsoft.Json.JsonConvert.SerializeObject(dataSet);
                sTargetFacade = "PAX";
                sTargetAction = "SALE";
                dsParamsNew = _json;
                var requestService = DependencyService.Get<IRequestPaymentService>();
                return await requestService.ProcessRequestForQOrder(sTargetFacade, sTargetAction, dsParamsNew);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("Task_PaymentCreditCard", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Turns a terminal reply into the TransactionDetail table for the Merchant service and
        /// keeps it as transactionDetailCurrent. With _IsAddNew true a new GUID is minted. With
        /// false the stored TransactionID is reused, so the update after a tip adjust targets the
        /// record the sale created. An add must therefore come before any update.
        /// </summary>
        private void InitDataset_CreditCard_ForMerchant_TransactionDetail(DataSet dataSet, TransactionDetail transactionDetail, bool _IsAddNew = true)
        {
            // CopyObject fills the entity from the terminal reply, and the fields below then
            // overwrite or add to it.
            var _transactionDetail = new TransactionDetailEntity();
            CopyInitObject.CopyObject(transactionDetail, ref _transactionDetail);
            // The add path is used for the SALE and for duplicates matched by RefNo.
            if (_IsAddNew)
            {
                // The new id is remembered for the update that follows a tip adjust.
                _transactionDetail.ID = System.Guid.NewGuid().ToString();
                TransactionID = _transactionDetail.ID;
            }
            else
            {
                // Reuses the sale's id, so the update changes that record.
                _transactionDetail.ID = TransactionID;
            }
            // Marks the tip as taken in line with the sale.
            _transactionDetail.IsTipInLine = true;
            _transactionDetail.Date = DateTime.Now;
            _transactionDetail.BatchTotal = decimal.Zero;
            _transactionDetail.BatchStatus = string.Empty;
            _transactionDetail.ItemID = string.Empty;
            _transactionDetail.ShiftID = string.Empty;
            _transactionDetail.Register = string.Empty;
            // The terminal serial fills RegisterID and MerchantID, and MerchantAccount gets the
            // terminal's merchant ID.
            _transactionDetail.RegisterID = AppSettings.TerminalInfo.Serial;
            // Ties the card record to the receipt number on the ticket.
            _transactionDetail.TicketNumber = rootCurrent.saleReceipts.SaleReceiptNumber;
            _transactionDetail.MerchantAccount = AppSettings.TerminalInfo.MerchantID;
            _transactionDetail.MerchantID = AppSettings.TerminalInfo.Serial;
            _transactionDetail.RefNo = RefNo;
            _transactionDetail.InvoiceNo = rootCurrent.saleReceipts.InvoiceNum;
            _transactionDetail.TranType = eTranType.Sale.ToString();
            _transactionDetail.TenderType = eTenderType.CreditCard.ToString();
            _transactionDetail.TranStatus = eTranStatus.ACTIVE.ToString();
            // Stores the SVC fee total as worked out in InitializeAsync.
            _transactionDetail.SVCFee = TotalSVCFee;
            // Same gratuity-fee rule as the payment row: worked out from TipMoney for keypad or
            // amount-mode tips, otherwise the chosen suggestion's fee.
            if (IsCustomTip ||
                (AppSettings.IsUseSuggestedTipsAmount && AppSettings.SuggestedTipsAmountValue > Total))
            {
                _transactionDetail.SVCFeeForGratuity =
                Math.Round((TipMoney *
                (AppSettings.TerminalInfo.MerchantFee == 0 ?
                    AppSettings.TerminalInfo.SVCFee :
                    AppSettings.TerminalInfo.MerchantFee) / 100), 2, MidpointRounding.AwayFromZero);
            }
            else
            {
                _transactionDetail.SVCFeeForGratuity = _SVCTipCurrent;
            }
            // Names are looked up in the cached employee list. A missing employee gives a null
            // name.
            var _cashier = QOrderDBStatic.ListAllEmployee.Find(o => o.EmployeeID == rootCurrent.saleReceipts.CashierID)?.EmployeeFirstName;
            var _serverName = QOrderDBStatic.ListAllEmployee.Find(o => o.EmployeeID == rootCurrent.saleReceipts.EmployeePaidID)?.EmployeeFirstName;
            // UserID is the paying employee's id as text, or "0" when it is not set.
            _transactionDetail.UserID = rootCurrent.saleReceipts.EmployeePaidID.GetValueOrDefault().ToString();
            // The name found for EmployeePaidID goes into Cashier, and the one for CashierID into
            // ServerName, alongside ServerID taken from CashierID.
            _transactionDetail.Cashier = _serverName;
            _transactionDetail.ServerID = rootCurrent.saleReceipts.CashierID.ToString();
            _transactionDetail.ServerName = _cashier;
            _transactionDetail.SubTotal = TotalSubTotal;
            _transactionDetail.TaxAmount = TotalTax;
            _transactionDetail.DiscountAmount = TotalDiscount;
            _transactionDetail.TotalAmount = Total;
            _transactionDetail.PartyServiceFeeAmount = TotalParty;
            _transactionDetail.ServiceFee = TotalServiceFee;
            _transactionDetail.AreaFeeAmount = TotalArea;
            // ServiceCharge adds the four fee totals. Example: service 10, area 2, party 0 and
            // auto gratuity 5 give 17.
            _transactionDetail.ServiceCharge = TotalServiceFee + TotalArea + TotalParty + TotalAutoGratuity;
            _transactionDetail.AutoGratuityAmount = TotalAutoGratuity;//Change 22/09/2020
            _transactionDetail.WorkstationID = AppSettings.WorkStation?.WorkstationID;
            _transactionDetail.WorkstationName = AppSettings.WorkStation?.WorkstationName;
            _transactionDetail.TerminalName = AppSettings.WorkStation?.WorkstationCode;
            _transactionDetail.TerminalIpAddress = AppSettings.TerminalInfo?.IPAddress;
            // These two fees use AppSettings.MerchantFee rather than the terminal's rate. Example:
            // Amount 100.00 at 3 gives 3.00.
            _transactionDetail.MerchantFee =
                Math.Round(_transactionDetail.Amount * AppSettings.MerchantFee / 100, 2, MidpointRounding.AwayFromZero);
            // Merchant fee on the current tip with the same rate, such as 0.30 on a 10.00 tip.
            _transactionDetail.MerchantFeeForTip =
                Math.Round(TipMoney * AppSettings.MerchantFee / 100, 2, MidpointRounding.AwayFromZero);
            _transactionDetail.IsTryVoidOpenTab = false;
            _transactionDetail.TicketCaptured = string.Empty;
            // The captured amount and tip start at -1, and the captured ticket is empty.
            _transactionDetail.AmountCaptured = -1;
            _transactionDetail.TipCaptured = -1;

            // Table name comes from the cached table list, as in InitializeAsync.
            if (!string.IsNullOrEmpty(rootCurrent.saleReceipts.TableID))
            {
                var itemTable = QOrderDBStatic.ListAllTable?.FirstOrDefault(o => o.TableID == rootCurrent.saleReceipts.TableID);
                if (itemTable != null)
                {
                    _transactionDetail.TableName = itemTable.TableName;
                }
            }
            // Kept so the signature image saved afterwards is keyed by this record's id.
            TransactionDetailID = _transactionDetail.ID;
            var _dt = new DataTable();
            _dt = ConvertObjectVsDataTable.ObjectToDataTable(_transactionDetail);
            _dt.TableName = "TransactionDetail";
            dataSet.Tables.Add(_dt);
            // Kept for printing, email and DonePartialAmount, and refreshed after each save.
            transactionDetailCurrent = _transactionDetail;
        }

        /// <summary>
        /// Posts the transaction detail to the "Merchant" facade, as AddTransactionDetail for a new
        /// record or UpdateTransactionDetail otherwise.
        /// </summary>
        private async Task<string> Task_Save_TransactionDetail(System.Data.DataSet dataSet, bool _AddNew = true)
        {
            try
            {
                var _json = Newtonsoft.Json.JsonConvert.SerializeObject(dataSet);
                sTargetFacade = "Merchant";
                // The flag must match the one given to
                // InitDataset_CreditCard_ForMerchant_TransactionDetail, so an update carries the
                // reused TransactionID.
                if (_AddNew)
                {
                    sTargetAction = "AddTransactionDetail";
                }
                else
                {
                    sTargetAction = "UpdateTransactionDetail";
                }
                dsParamsNew = _json;
                var requestService = DependencyService.Get<IRequestPaymentService>();
                return await requestService.ProcessRequestForQOrder(sTargetFacade, sTargetAction, dsParamsNew);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("Task_Save_TransactionDetail", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Settles the balance as CC Mobile. It follows Cash step for step, with method 4 and its
        /// own failure text.
        /// </summary>
        private void CCMobile(object obj)
        {
            try
            {
                if (IsBusy) return;
                if (AppSettings.CheckIsOpened_DoubleClick()) return;
                IsBusy = true;
                new Thread(() =>
                {
                    try
                    {
                        if (string.IsNullOrEmpty(rootCurrent.saleReceipts.SaleReceiptNumber))
                        {
                            rootCurrent.saleReceipts.TransactionStatusID = eTransactionStatus.CLO;
                            var _dataSet = new DataSet();
                            InitDatasetForSumit(_dataSet);
                            var _resultSubmit = JsonConvert.DeserializeObject<RootResultReceipt>(ResultSubmit(_dataSet).Result);
                            if (_resultSubmit == null || (_resultSubmit.ERROR_TABLE != null && _resultSubmit.ERROR_TABLE.Count > 0))
                            {
                                IsBusy = false;
                                _dialogService.ShowDialog("Submit Failed", "Warning", "OK", eMessage.Warning);
                                return;
                            }
                            if (_resultSubmit.ID != null && _resultSubmit.ID.Count > 0)
                            {
                                SaleReceiptID = _resultSubmit.ID[0].saleID;
                                SaleReceiptNumber = _resultSubmit.ID[0].ReceiptNum;
                                rootCurrent.saleReceipts.SaleReceiptID = SaleReceiptID;
                                rootCurrent.saleReceipts.SaleReceiptNumber = SaleReceiptNumber;
                            }
                        }
                        // The update is sent after any create step, as in Cash.
                        var dataSet = new DataSet();
                        // Method 4 tenders the cash balance with the cash discount, as cash does.
                        InitDatasetForPayment(rootCurrent, dataSet, 4);
                        var resultTransactionCashUpdate = JsonConvert.DeserializeObject<RootResultReceipt>(ResultPaymentUpdateReceipt(dataSet).Result);

                        if (resultTransactionCashUpdate == null ||
                            (resultTransactionCashUpdate != null
                            && resultTransactionCashUpdate.ERROR_TABLE != null
                            && resultTransactionCashUpdate.ERROR_TABLE.Count > 0))
                        {
                            IsBusy = false;
                            _dialogService.ShowDialog("CCMobile Failed", "Warning", "OK", eMessage.Warning);
                        }
                        else
                        {
                            // Same success handling as Cash, with the same result popup.
                            _paySuccess = true;
                            popupShowInforCash_CCMobileVisible = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        MireTraOderLogger.Error("CCMobile on PaymentViewModel", ex);
                    }

                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        IsBusy = false;
                    });
                })
                { IsBackground = true }.Start();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("CCMobile on PaymentViewModel", ex);
            }
        }

        /// <summary>
        /// Adds the Params table for a PAX ADJUST that puts TipMoney on the approved sale.
        /// </summary>
        private void InitDatasetForTIPCreditCard(System.Data.DataSet dataSet)
        {
            var _paramsTemp = new ParamCreditCard()
            {
                AmountPurchase = BlanceDueByCredit,
                InvNum = System.DateTime.Now.ToString("HHmmssff"),
                IPAddress = AppSettings.TerminalInfo.IPAddress,
                TenderType = "CREDIT",
                TransType = "ADJUST",
                RefNo = RefNo,
                TipAmount = TipMoney,
            };
            // When a saved sale exists, its RefNo and OrderID point the adjust at the original
            // charge.
            if (transactionCurrent != null)
            {
                _paramsTemp.RefNo = transactionCurrent.RefNo;
                _paramsTemp.OrigRefNum = transactionCurrent.OrderID;
            }
            var _dt = new System.Data.DataTable();
            _dt = ConvertObjectVsDataTable.ObjectToDataTable(_paramsTemp);
            _dt.TableName = "Params";
            dataSet.Tables.Add(_dt);
        }

        /// <summary>
        /// Posts the ADJUST to the "PAX" facade through IRequestPaymentService. It returns the raw
        /// reply, or an empty string after a logged exception.
        /// </summary>
        private async Task<string> Task_PaymentForTIPCreditCard(System.Data.DataSet dataSet)
        {
            try
            {
                string sParams = JsonConvert.SerializeObject(dataSet);
                sTargetFacade = "PAX";
                sTargetAction = "ADJUST";
                dsParamsNew = sParams;
                var requestService = DependencyService.Get<IRequestPaymentService>();
                return await requestService.ProcessRequestForQOrder(sTargetFacade, sTargetAction, dsParamsNew);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("Task_PaymentForTIPCreditCard() on Payment_SOrderViewModel", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Closes the percent popup unless a request is in progress.
        /// </summary>
        private void BackTipPerCent(object obj)
        {
            if (IsBusy) return;
            popupShowTipPerCentVisible = false;
        }

        /// <summary>
        /// First suggestion: TipMoney becomes the button value, which includes the SVC fee in
        /// percent mode (17.06 in the earlier example). Its fee is kept for the receipt row, then
        /// the signature pad opens.
        /// </summary>
        private void Suggest1(object obj)
        {
            if (AppSettings.CheckIsOpened_DoubleClick()) return;
            // In amount mode this is the plain dollar value from the setting.
            TipMoney = TipSuggest1Value;
            IsCustomTip = false;
            // Used as SVCFeeForGratuity because IsCustomTip is false.
            _SVCTipCurrent = _SVCFeeTip1;
            ShowSignature(true);
        }

        /// <summary>
        /// Second suggestion, handled like Suggest1 with the second value and fee.
        /// </summary>
        private void Suggest2(object obj)
        {
            if (AppSettings.CheckIsOpened_DoubleClick()) return;
            TipMoney = TipSuggest2Value;
            IsCustomTip = false;
            _SVCTipCurrent = _SVCFeeTip2;
            ShowSignature(true);
        }

        /// <summary>
        /// Third suggestion, handled like Suggest1 with the third value and fee.
        /// </summary>
        private void Suggest3(object obj)
        {
            if (AppSettings.CheckIsOpened_DoubleClick()) return;
            TipMoney = TipSuggest3Value;
            IsCustomTip = false;
            _SVCTipCurrent = _SVCFeeTip3;
            ShowSignature(true);
        }

        /// <summary>
        /// Fourth suggestion, handled like Suggest1 with the fourth value and fee.
        /// </summary>
        private void Suggest4(object obj)
        {
            if (AppSettings.CheckIsOpened_DoubleClick()) return;
            TipMoney = TipSuggest4Value;
            IsCustomTip = false;
            _SVCTipCurrent = _SVCFeeTip4;
            ShowSignature(true);
        }

        /// <summary>
        /// Retries the tip step from the tip error popup. It hides that popup and runs SaveTipAsync
        /// on a pool thread.
        /// </summary>
        private void AddTipContinue(object obj)
        {
            if (AppSettings.CheckIsOpened_DoubleClick()) return;
            Task.Run(async () =>
            {
                // Hidden first, so the popup closes before the retry starts.
                popupShowInforTIPErrorVisible = false;
                await Task.Delay(100);
                await SaveTipAsync();
            });
        }

        /// <summary>
        /// Leaves the keypad. The tip goes back to zero and the amount to the card balance, and the
        /// percent popup opens again.
        /// </summary>
        private void BackTip(object obj)
        {
            if (IsBusy) return;
            TipMoney = decimal.Zero;
            TipString = "$0.00";
            TotalFinalAmount = BlanceDueByCredit;
            popupShowTipPerCentVisible = true;
            popupShowTipVisible = false;
        }

        /// <summary>
        /// Confirms the keypad tip. IsCustomTip makes the gratuity SVC fee come from the tip amount
        /// rather than a suggestion.
        /// </summary>
        private void NextTip(object obj)
        {
            if (AppSettings.CheckIsOpened_DoubleClick()) return;
            IsCustomTip = true;
            ShowSignature(true);
        }

        /// <summary>
        /// Save On From InforTIPError
        /// </summary>
        /// <param name="obj"></param>
        private async void CloseTip(object obj)
        {
            // Finishes the card payment with no tip after a tip adjust failed, settling the ticket
            // as FIN on the sale already approved. A refused update keeps the tip error open.
            if (AppSettings.CheckIsOpened_DoubleClick()) return;
            // Busy is checked after the double-click guard and set before the await, so a second
            // tap cannot start a second update.
            if (IsBusy) return;
            IsBusy = true;
            try
            {
                // Cleared, though the card row takes its gratuity from transactionCurrent when
                // that is set.
                TipMoney = 0;
                var dataSet = new System.Data.DataSet();
                TotalFinalAmount = BlanceDueByCredit;
                // Settles the ticket as FIN on the sale already saved, with no adjust sent to the
                // terminal.
                InitDatasetForPayment(rootCurrent, dataSet, 2, eTransactionStatus.FIN, transactionCurrent); //Add 26/09/2020
                var resultTipUpdate = JsonConvert.DeserializeObject<RootResultReceipt>(await ResultPaymentUpdateReceipt(dataSet));
                if (resultTipUpdate == null || (resultTipUpdate.ERROR_TABLE != null && resultTipUpdate.ERROR_TABLE.Count > 0))
                {
                    IsBusy = false;
                    _dialogService.ShowDialog("Update Sale Receipt Failed", "Warning", "OK", eMessage.Warning);
                    return;
                }

                _paySuccess = true;
                IsBusy = false;
                popupShowInforTIPErrorVisible = false;
                // Prints only when the signature was saved through PrintReceipt.
                if (GoPrint)
                {
                    PrintSale_Customer_Receipt();
                }
                // The card result popup closes the flow, as after a successful tip.
                popupShowInforCreditCardVisible = true;
            }
            catch (Exception ex)
            {
                _paySuccess = false;
                IsBusy = false;
                MireTraOderLogger.Error("CloseTip On Payment_SOrderViewModel", ex);
            }
        }

        /// <summary>
        /// Keypad entry for a custom tip. Digits are appended as if typed into a cents register,
        /// and "clear" resets the tip to zero.
        /// </summary>
        private void InputTip(object obj)
        {
            string _inputValue = obj.ToString();
            string _inputDisplay = TipString;
            // "clear" zeroes both the shown text and the amount.
            if (_inputValue == "clear")
            {
                TipString = "$0.00";
                TipMoney = 0;
            }
            else
            {
                // At more than 12 shown characters the key is ignored, which caps the size of the
                // tip.
                if (_inputDisplay.Length > 12)
                {
                    return;
                }
                // Strips symbols so only digits remain, then appends the new key. Example: "$1.25"
                // plus "0" becomes "1250".
                _inputDisplay = _inputDisplay.Replace("%", "").Replace("$", "").Replace(".", "");
                _inputDisplay += _inputValue;
                // All but the last two digits are dollars, so "1250" gives 12.
                var _dollar = decimal.Parse(_inputDisplay.Substring(0, _inputDisplay.Length - 2));
                // The last two digits are cents, so "1250" gives 0.50 and the tip 12.50.
                var _cents = decimal.Parse(_inputDisplay.Substring(_inputDisplay.Length - 2, 2)) / 100;
                TipMoney = _dollar + _cents;
                // Shown with the device culture's currency format.
                TipString = Math.Round(TipMoney, 2, MidpointRounding.AwayFromZero).ToString("C", System.Globalization.CultureInfo.CurrentCulture);
            }
            //Add 05/11/2020 for show total
            TotalFinalAmount = BlanceDueByCredit + TipMoney;
            // The total including tip is refreshed on every key, for example 103.00 + 12.50 =
            // 115.50.
            Total_Include_Tip = Math.Round(TotalFinalTotal + TipMoney, 2, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Switches from the percent suggestions to the keypad.
        /// </summary>
        private void CustomTip(object obj)
        {
            popupShowTipPerCentVisible = false;
            popupShowTipVisible = true;
        }

        /// <summary>
        /// Add Tip -> Using Another Thread
        /// </summary>
        /// <returns></returns>
        private async Task SaveTipAsync()
        {
            // Runs after the signature is saved, or from AddTipContinue. A positive tip is
            // adjusted on the terminal and the stored record updated, and in every case the ticket
            // is settled as FIN. Failures open the tip error popup or the error popup. On a
            // background thread it blocks on each reply.
            try
            {
                // The dialog is awaited before busy is cleared.
                if (AppSettings.TerminalInfo == null || string.IsNullOrEmpty(AppSettings.TerminalInfo.IPAddress))
                {
                    await _dialogService.ShowDialog("Please setup IP address of terminal", "Information", "OK", eMessage.Information);
                    IsBusy = false;
                    return;
                }

                // Same service probe as SaveCreditCard.
                if (!AppSettings.ServiceExists(string.Format(AppSettings.UrlPaymentService, AppSettings.QOrderPaymentServiceAddress), 4000, 2000, 2000))
                {
                    await _dialogService.ShowDialog("Can not process payment service.", "Warning", "OK", eMessage.Warning);
                    IsBusy = false;
                    return;
                }

                var dataSet = new System.Data.DataSet();
                var resultPaymentCreditCard = new RootResultPaymentCreditCard();
                // Recomputed here because a suggestion button sets TipMoney without updating it.
                Total_Include_Tip = Math.Round(TotalFinalTotal + TipMoney, 2, MidpointRounding.AwayFromZero);
                IsBusy = true;
                // Only a positive tip goes to the terminal. A zero tip skips straight to the FIN
                // update.
                if (TipMoney > 0)
                {
                    // The waiting popup stays open until the result is known.
                    popupShowCreditWaitingVisible = true;
                    // The ADJUST points at the saved sale through transactionCurrent.
                    InitDatasetForTIPCreditCard(dataSet);
                    // Blocks until the terminal answers the adjust.
                    resultPaymentCreditCard = JsonConvert.DeserializeObject<RootResultPaymentCreditCard>(Task_PaymentForTIPCreditCard(dataSet).Result);
                    if (resultPaymentCreditCard != null && resultPaymentCreditCard.TransactionDetail != null && resultPaymentCreditCard.TransactionDetail.Count > 0)
                    {
                        var _transactionDetail = resultPaymentCreditCard.TransactionDetail[0];
                        CustomerName = _transactionDetail.CustomerName;
                        // Any code but 000000 shows the terminal text in the tip error popup.
                        if (_transactionDetail.ReturnCode == "000000")
                        {
                            dataSet = new System.Data.DataSet();
                            // false reuses TransactionID, so the stored sale record is updated
                            // instead of a new one being added.
                            InitDataset_CreditCard_ForMerchant_TransactionDetail(dataSet, _transactionDetail, false);
                            // Posts UpdateTransactionDetail and blocks on the reply.
                            var _resultUpdateTransactionDetail = JsonConvert.DeserializeObject<RootResultMerchant>(Task_Save_TransactionDetail(dataSet, false).Result);
                            if (_resultUpdateTransactionDetail != null && _resultUpdateTransactionDetail.TransactionDetails != null && _resultUpdateTransactionDetail.TransactionDetails.Count > 0)
                            {
                                _transactionDetail = _resultUpdateTransactionDetail.TransactionDetails[0];
                                // Copies the adjusted auth code, entry mode and number into the
                                // entity used for printing and email.
                                if (transactionDetailCurrent != null)
                                {
                                    transactionDetailCurrent.AuthCode = _transactionDetail.AuthCode;
                                    transactionDetailCurrent.CCEntry = _transactionDetail.CCEntry;
                                    transactionDetailCurrent.Number = _transactionDetail.Number;
                                }
                                dataSet = new System.Data.DataSet();
                                // FIN with the adjusted detail, so the card row takes its gratuity
                                // from the adjusted record.
                                InitDatasetForPayment(rootCurrent, dataSet, 2, eTransactionStatus.FIN, _transactionDetail);// FIN
                                var resultTransactionCardUpdate = JsonConvert.DeserializeObject<RootResultReceipt>(ResultPaymentUpdateReceipt(dataSet).Result);
                                if (resultTransactionCardUpdate != null &&
                                    (resultTransactionCardUpdate.ERROR_TABLE == null || resultTransactionCardUpdate.ERROR_TABLE.Count == 0))
                                {
                                    popupShowCreditWaitingVisible = false;
                                    popupShowSignaturePadVisible = false;
                                    popupShowInforCreditCardVisible = true;
                                    _paySuccess = true;
                                    if (GoPrint)
                                    {
                                        PrintSale_Customer_Receipt();
                                    }
                                    IsBusy = false;
                                }
                                else
                                {
                                    // Same single retry as in SaveCreditCard: log in again, reload
                                    // the ticket, resend the FIN update.
                                    AppSettings.AutoLoginAgain(AppSettings.Employee?.EmployeeCode.ToString());
                                    dataSet = new System.Data.DataSet();
                                    InitAgainReceipt();
                                    InitDatasetForPayment(rootCurrent, dataSet, 2, eTransactionStatus.FIN, _transactionDetail);
                                    resultTransactionCardUpdate = JsonConvert.DeserializeObject<RootResultReceipt>(ResultPaymentUpdateReceipt(dataSet).Result);
                                    if (resultTransactionCardUpdate != null &&
                                    (resultTransactionCardUpdate.ERROR_TABLE == null || resultTransactionCardUpdate.ERROR_TABLE.Count == 0))
                                    {
                                        popupShowCreditWaitingVisible = false;
                                        popupShowSignaturePadVisible = false;
                                        popupShowInforCreditCardVisible = true;
                                        _paySuccess = true;
                                        if (GoPrint)
                                        {
                                            PrintSale_Customer_Receipt();
                                        }
                                        IsBusy = false;
                                    }
                                    else
                                    {
                                        // The title gives the receipt number padded to six digits.
                                        TitleInforError = "Update Sale Receipt Failed #: " + SaleReceiptNumber.PadLeft(6, '0');
                                        DescriptionInforError = $"{_transactionDetail.TenderType} - {_transactionDetail.CardNumber} - {_transactionDetail.Description} - {_transactionDetail.Total}";
                                        popupShowCreditWaitingVisible = false;
                                        popupShowInforErrorVisible = true;
                                        IsBusy = false;
                                        return;
                                    }
                                }
                            }
                            else
                            {
                                // The record update failed, so the tip error popup opens.
                                // AddTipContinue retries from there, and CloseTip settles with no
                                // tip.
                                TitleInforError = "Can not process payment service.";
                                popupShowCreditWaitingVisible = false;
                                popupShowInforTIPErrorVisible = true;
                            }
                        }
                        else
                        {
                            // A declined adjust shows the terminal's text.
                            TitleInforError = _transactionDetail.TextResponse;
                            popupShowInforTIPErrorVisible = true;
                        }
                    }
                    else
                    {
                        // No transaction detail came back from the adjust.
                        TitleInforError = "An error has occurred during transaction processing.Please try again.";
                        popupShowInforTIPErrorVisible = true;
                    }
                }
                else
                {
                    // Zero tip: no terminal call, only the FIN update on the saved sale.
                    dataSet = new System.Data.DataSet();
                    // transactionCurrent supplies the card details and gratuity for the row.
                    InitDatasetForPayment(rootCurrent, dataSet, 2, eTransactionStatus.FIN, transactionCurrent); //Add 26/09/2020
                    var resultTransactionCardUpdate = JsonConvert.DeserializeObject<RootResultReceipt>(ResultPaymentUpdateReceipt(dataSet).Result);
                    if (resultTransactionCardUpdate != null &&
                        (resultTransactionCardUpdate.ERROR_TABLE == null || resultTransactionCardUpdate.ERROR_TABLE.Count == 0))
                    {
                        popupShowInforCreditCardVisible = true;
                        popupShowSignaturePadVisible = false;
                        _paySuccess = true;
                        // Prints only when the signature was saved through PrintReceipt.
                        if (GoPrint) PrintSale_Customer_Receipt();
                    }
                    else
                    {
                        // Same single retry as the tipped path.
                        AppSettings.AutoLoginAgain(AppSettings.Employee?.EmployeeCode.ToString());
                        dataSet = new System.Data.DataSet();
                        InitAgainReceipt();
                        InitDatasetForPayment(rootCurrent, dataSet, 2, eTransactionStatus.FIN, transactionCurrent);
                        resultTransactionCardUpdate = JsonConvert.DeserializeObject<RootResultReceipt>(ResultPaymentUpdateReceipt(dataSet).Result);
                        if (resultTransactionCardUpdate != null &&
                        (resultTransactionCardUpdate.ERROR_TABLE == null || resultTransactionCardUpdate.ERROR_TABLE.Count == 0))
                        {
                            popupShowInforCreditCardVisible = true;
                            popupShowSignaturePadVisible = false;
                            _paySuccess = true;
                            if (GoPrint) PrintSale_Customer_Receipt();
                        }
                        else
                        {
                            // Uses "xxxxxx" when there is no receipt number, and card details from
                            // transactionCurrent.
                            TitleInforError = "Update Sale Receipt Failed #: " + (string.IsNullOrEmpty(SaleReceiptNumber) ? "xxxxxx" : SaleReceiptNumber.PadLeft(6, '0'));
                            DescriptionInforError = $"{transactionCurrent.TenderType} - {transactionCurrent.CardNumber} - {transactionCurrent.Description} - {transactionCurrent.Total}";
                            popupShowInforErrorVisible = true;
                            IsBusy = false;
                            return;
                        }
                    }
                }
                // Final main-thread reset for paths that did not return early.
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsBusy = false;
                    popupShowCreditCardVisible = false;
                    popupShowCreditWaitingVisible = false;
                    popupShowCreditWaitingVOIDVisible = false;
                });
            }
            catch (Exception ex)
            {
                // Logged, and busy is cleared so the page stays usable.
                MireTraOderLogger.Error("SaveTipAsync() on Payment_SOrderViewModel", ex);
                IsBusy = false;
            }
        }

        /// <summary>
        /// No tip: TipMoney is zeroed and the signature pad opens. IsCustomTip and _SVCTipCurrent
        /// keep their earlier values.
        /// </summary>
        private void NoTip(object obj)
        {
            if (AppSettings.CheckIsOpened_DoubleClick()) return;
            TipMoney = 0;
            ShowSignature(true);
        }

        /// <summary>
        /// Opens or closes the signature pad and always shows the percent popup opposite to it. It
        /// refreshes the amount to sign for: card balance plus tip.
        /// </summary>
        private void ShowSignature(bool _visible)
        {
            // Example: 62.10 balance with a 5.00 tip gives 67.10.
            TotalFinalAmount = Math.Round(BlanceDueByCredit + TipMoney, 2, MidpointRounding.AwayFromZero);
            // With a tip the pad shows the breakdown, such as "($62.10 + $5.00 tip)". With none
            // the breakdown is empty.
            if (TipMoney > 0)
            {
                TitleDetailSignaturePad = $"(${(BlanceDueByCredit).ToString("n2")} + ${TipMoney.ToString("n2")} tip)";
            }
            else
            {
                TitleDetailSignaturePad = string.Empty;
            }
            // The two popups are always set opposite, so closing the pad returns to the
            // suggestions.
            popupShowSignaturePadVisible = _visible;
            popupShowTipPerCentVisible = !_visible;
        }

        /// <summary>
        /// Leaves the signature pad. It closes the keypad, drops the tip to zero and returns to the
        /// percent popup.
        /// </summary>
        private void BackShowSignaturePad(object obj)
        {
            popupShowTipVisible = false;

            TipMoney = 0;
            TipString = "$0.00";

            ShowSignature(false);
        }

        /// <summary>
        /// Saves the signature without printing, then runs SaveTipAsync. A null signature only
        /// clears GoPrint and saves nothing.
        /// </summary>
        public void NoReceipt(object obj)
        {
            try
            {
                // Set before the null check, so even a null call turns printing off for the settle
                // step.
                GoPrint = false;
                // No signature means nothing to save, and the ticket stays unsettled.
                if (obj == null)
                    return;
                // The signature save and the settle both block, so they run on a background
                // thread.
                new Thread(async () =>
                    {
                        try
                        {
                            // The id joins the terminal serial and the saved transaction id with
                            // "_", or a new GUID if none is stored yet. The image is sent as the
                            // signature's string form.
                            var _params = new ParamSaveSignturePad()
                            {
                                ID = AppSettings.TerminalInfo?.Serial + "_" + (!string.IsNullOrEmpty(TransactionDetailID) ? TransactionDetailID : System.Guid.NewGuid().ToString()),
                                Base64String = obj.ToString()
                            };
                            var _dataSet = new DataSet();
                            var _dt = new DataTable();
                            _dt = ConvertObjectVsDataTable.ObjectToDataTable(_params);
                            _dt.TableName = "SignaturePad";
                            _dataSet.Tables.Add(_dt);

                            var _result = JsonConvert.DeserializeObject<RootResultMerchant>(ResultSave_SignaturePad(_dataSet).Result);
                            // Only a first ResultMerchant row with Result "1" counts as saved.
                            // Anything else shows a failure dialog and does not settle.
                            if (_result != null && _result.ResultMerchant != null && _result.ResultMerchant.Count > 0 && _result.ResultMerchant[0].Result == "1")
                            {
                                // Settling happens only after the signature is stored.
                                await SaveTipAsync();
                            }
                            else
                            {
                                // Busy is cleared on this worker before the failure dialog is
                                // shown.
                                IsBusy = false;
                                _dialogService.ShowDialog("Save SignaturePad: FAILED", "Warning", "OK", eMessage.Warning);
                                return;
                            }

                            // Main-thread reset after the settle step has finished.
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                IsBusy = false;
                            });
                        }
                        catch (Exception ex)
                        {
                            MireTraOderLogger.Error("NoReceipt On PaymentViewModel", ex);
                        }
                    })
                {
                    IsBackground = true
                }.Start();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("SaveSignaturePad on PaymentViewModel", ex);
            }
        }

        /// <summary>
        /// Prints the sale receipt on a pool thread. Exceptions there are swallowed, and the print
        /// request's task and reply are not awaited.
        /// </summary>
        private void PrintSale_Receipt()
        {
            System.Data.DataSet dataSet;
            try
            {
                dataSet = new System.Data.DataSet();
                // The dataset made above is replaced inside the task by the one
                // InitForPrint_SaleReceipt builds.
                System.Threading.Tasks.Task.Run(() =>
                {
                    try
                    {
                        dataSet = InitForPrint_SaleReceipt();
                        Result_PrintSaleReceipt(dataSet);
                    }
                    catch { }
                });
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("PrintSale_Customer_Receipt on PaymentViewModel", ex);
            }
        }

        /// <summary>
        /// Prints the sale receipt and then the customer card receipt on a pool thread. Both
        /// requests are started without waiting for their replies.
        /// </summary>
        private void PrintSale_Customer_Receipt()
        {
            System.Data.DataSet dataSet;
            try
            {
                dataSet = new System.Data.DataSet();
                // Errors inside the task are swallowed, so a failed print shows nothing.
                System.Threading.Tasks.Task.Run(() =>
                {
                    try
                    {
                        dataSet = InitForPrint_SaleReceipt();
                        Result_PrintSaleReceipt(dataSet);

                        // The customer receipt comes from InitForPrint_Receipt, which needs
                        // transactionDetailCurrent to be set.
                        dataSet = InitForPrint_Receipt();
                        Result_PrintCustomerReceipt(dataSet);
                    }
                    catch { }
                });
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("PrintSale_Customer_Receipt on PaymentViewModel", ex);
            }
        }

        /// <summary>
        /// Prints the customer and store card copies. It is used after a partial approval.
        /// </summary>
        private void PrintSale_Customer_Store()
        {
            System.Data.DataSet dataSet;
            try
            {
                dataSet = new System.Data.DataSet();
                System.Threading.Tasks.Task.Run(() =>
                {
                    try
                    {
                        // One dataset serves both copies.
                        dataSet = InitForPrint_Receipt();
                        Result_PrintCustomerReceipt(dataSet);
                        // Started right after the customer copy. Neither reply is awaited.
                        Result_PrintStoreReceipt(dataSet);
                    }
                    catch { }
                });
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("PrintSale_Customer_Receipt on PaymentViewModel", ex);
            }
        }

        /// <summary>
        /// Saves the signature and asks for printing, then runs SaveTipAsync. It matches NoReceipt
        /// except GoPrint becomes true and the failure dialog is awaited.
        /// </summary>
        public void PrintReceipt(object obj)
        {
            try
            {
                // Set before the null check, so printing is requested even when no signature
                // comes.
                GoPrint = true;
                if (obj == null)
                    return;
                // The signature save and the settle both block, so they run on a background
                // thread.
                new Thread(async () =>
                     {
                         try
                         {
                             var _params = new ParamSaveSignturePad()
                             {
                                 ID = AppSettings.TerminalInfo?.Serial + "_" + (!string.IsNullOrEmpty(TransactionDetailID) ? TransactionDetailID : System.Guid.NewGuid().ToString()),
                                 Base64String = obj.ToString()
                             };
                             var _dataSet = new DataSet();
                             var _dt = new DataTable();
                             _dt = ConvertObjectVsDataTable.ObjectToDataTable(_params);
                             _dt.TableName = "SignaturePad";
                             _dataSet.Tables.Add(_dt);

                             var _result = JsonConvert.DeserializeObject<RootResultMerchant>(ResultSave_SignaturePad(_dataSet).Result);
                             if (_result != null && _result.ResultMerchant != null && _result.ResultMerchant.Count > 0 && _result.ResultMerchant[0].Result == "1")
                             {
                                 // On success the settle step prints the sale and customer
                                 // receipts, because GoPrint is true.
                                 await SaveTipAsync();
                             }
                             else
                             {
                                 IsBusy = false;
                                 await _dialogService.ShowDialog("Save SignaturePad: FAILED", "Warning", "OK", eMessage.Warning);
                                 return;
                             }

                             Device.BeginInvokeOnMainThread(() =>
                             {
                                 IsBusy = false;
                             });
                         }
                         catch (Exception ex)
                         {
                             MireTraOderLogger.Error("PrintReceipt On PaymentViewModel", ex);
                         }
                     })
                { IsBackground = true }.Start();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("SaveSignaturePad on PaymentViewModel", ex);
            }
        }

        /// <summary>
        /// Posts the signature to the "Merchant" facade as SaveSignaturePad. It returns the raw
        /// reply, or an empty string after a logged exception.
        /// </summary>
        private async Task<string> ResultSave_SignaturePad(DataSet dataSet)
        {
            try
            {
                string sParams = JsonConvert.SerializeObject(dataSet);
                sTargetFacade = "Merchant";
                sTargetAction = "SaveSignaturePad";
                dsParamsNew = sParams;
                var requestService = DependencyService.Get<IRequestPaymentService>();
                return await requestService.ProcessRequestForQOrder(sTargetFacade, sTargetAction, dsParamsNew);
            }
            catch (Exception exception)
            {
                MireTraOderLogger.Error("ResultPaymentUpdateReceipt on PaymentModel", exception.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// OK button of the full-screen alert. It clears the alert and charges the card again.
        /// After the "Duplicate?" alert it marks the ticket forced first, so the terminal accepts
        /// the repeat charge.
        /// </summary>
        private void CallBackSaveCreditCard(object obj)
        {
            try
            {
                if (IsBusy) return;
                if (AppSettings.CheckIsOpened_DoubleClick()) return;
                // The alert title doubles as the marker for the duplicate case. Changing that text
                // breaks forcing.
                if (TitleInforError.Equals("Duplicate?"))
                {
                    ForcedDuplicate = rootCurrent.IsForced = true;
                }
                // The alert is hidden and its texts cleared before the new attempt fills them
                // again.
                ShowAndHideFullScreenAlert(false);
                TitleInforError = "";
                SubTitleInforError = "";
                DescriptionInforError = "";
                CancelBtnAlert = "";
                OKBtnAlert = "";
                // Subject to the same busy check as any other entry into the card charge.
                SaveCreditCard();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("CallBackSaveCreditCard On Payment_SOrder_NoTipInLineView", ex);
            }
        }

        /// <summary>
        /// Closes the result popup and leaves the page. Without a successful payment it goes
        /// through Back. Otherwise it picks the route by how the page was opened, the order type,
        /// and whether the employee stays signed in. The alert state is reset last.
        /// </summary>
        private void ButtonInforBackHome(object obj)
        {
            if (IsBusy)
            {
                return;
            }
            if (AppSettings.CheckIsOpened_DoubleClick()) return;
            // Commands are nulled before either route.
            OnDispose();
            // No payment means Back, which also clears the open-ticket flag.
            if (!_paySuccess)
            {
                Back(null);
                return;
            }
            // The forced flag is cleared so the ticket's next payment starts with the duplicate
            // check.
            rootCurrent.IsForced = false;
            // Pages opened from to-go or another sale type return to their caller, or to the root
            // when the employee is not remembered.
            if (rootCurrent.CallFromToGo || rootCurrent.CallFromOtherSaleType)
            {
                // A remembered employee returns one page and is told "PaymentOrder" with the
                // success flag.
                if (AppSettings.RememberMe)
                {
                    MessagingCenter.Send<object>(_paySuccess, "PaymentOrder");
                    _navigationService.PopAsync();
                }
                else
                {
                    // Without RememberMe the stack is unwound to the root page and no message is
                    // sent.
                    _navigationService.PopToRootAsync();
                }
            }
            else if (AppSettings.OrderType == eOrderType.SelfOrder)
            {
                // Self-order sends "LoginNameChange" and returns one page.
                MessagingCenter.Send<object>(_paySuccess, "LoginNameChange");
                _navigationService.PopAsync();
            }
            else if (AppSettings.RememberMe)
            {
                // A remembered employee refreshes the order list and goes back two steps.
                MessagingCenter.Send<object>(_paySuccess, "RefreshData_PaymentOrder");
                _navigationService.PopAsync();
                _navigationService.NavigateBackAsync();
            }
            else
            {
                // Otherwise the token and employee are cleared, which signs the employee out,
                // before the same refresh and back steps.
                AppSettings.OAuth_Token = null;
                AppSettings.Employee = null;

                MessagingCenter.Send<object>(_paySuccess, "RefreshData_PaymentOrder");
                _navigationService.PopAsync();
                _navigationService.NavigateBackAsync();
            }
            // The alert is hidden and its texts cleared after navigation is started.
            ShowAndHideFullScreenAlertWithOneButton(false);
            ShowAndHideFullScreenAlert(false);
            TitleInforError = "";
            SubTitleInforError = "";
            DescriptionInforError = "";
            CancelBtnAlert = "";
            OKBtnAlert = "";
            IsOneButton = false;
        }

        /// <summary>
        /// Builds the card receipt dataset: a Stores table, a TransactionDetail printer copy with
        /// four tip suggestions and totals-with-tip, Configuration, and ParamsInfo holding the
        /// printer name. transactionDetailCurrent must already hold the saved sale.
        /// </summary>
        private System.Data.DataSet InitForPrint_Receipt()
        {
            var dataSetTemp = new System.Data.DataSet();
            var _dataT = new System.Data.DataTable();

            // An empty store model is used when no store JSON is saved.
            var _stores = new StoreModel();
            if (!string.IsNullOrEmpty(AppSettings.Store))
            {
                _stores = Newtonsoft.Json.JsonConvert.DeserializeObject<StoreModel>(AppSettings.Store);
            }
            // The store settings go out as one table named Stores.
            _dataT = ConvertObjectVsDataTable.ObjectToDataTable(_stores);
            _dataT.TableName = "Stores";
            dataSetTemp.Tables.Add(_dataT);

            TransactionDetailPrinter _transactionDetailPrint = new TransactionDetailPrinter();
            _dataT = new System.Data.DataTable();
            // Works on a printer copy, so the changes below do not touch transactionDetailCurrent.
            CopyInitObject.CopyObject(transactionDetailCurrent, ref _transactionDetailPrint);
            // Partial approval: the card balance less the authorized amount is above zero after
            // rounding, so the suggestions are based on the approved Amount.
            if (Math.Round((BlanceDueByCredit - _transactionDetailPrint.AuthorizeAmount), 2, MidpointRounding.AwayFromZero) > 0)
            {
                // The printed copy marks the approval as partial, and the four suggestions below
                // are based on that Amount.
                _transactionDetailPrint.IsPartialApproval = "1";
                decimal _amountTemp = 0;
                decimal _tip1 = 0;
                decimal _tip2 = 0;
                decimal _tip3 = 0;
                decimal _tip4 = 0;
                decimal _amountTemp2 = 0;
                //SuggestedTipsAmount
                if (AppSettings.IsUseSuggestedTipsAmount &&
                    AppSettings.SuggestedTipsAmountValue > _transactionDetailPrint.Amount)
                {
                    // Amount mode, checked against the approved Amount: no percent labels, and the
                    // values are read straight from the setting.
                    _transactionDetailPrint.SuggestTipLabel1 = string.Empty;
                    _transactionDetailPrint.SuggestTipLabel2 = string.Empty;
                    _transactionDetailPrint.SuggestTipLabel3 = string.Empty;
                    _transactionDetailPrint.SuggestTipLabel4 = string.Empty;

                    // An empty setting gives one empty entry, which TryParse turns into 0.
                    var suggestedValues = AppSettings.CCSuggestedTipsAmount.Split(',').ToList();
                    if (suggestedValues != null)
                    {
                        decimal temp = 0;
                        if (suggestedValues.Count > 0)
                        {
                            decimal.TryParse(suggestedValues[0], out temp);
                            _tip1 = temp;
                        }
                        if (suggestedValues.Count > 1)
                        {
                            decimal.TryParse(suggestedValues[1], out temp);
                            _tip2 = temp;
                        }
                        if (suggestedValues.Count > 2)
                        {
                            decimal.TryParse(suggestedValues[2], out temp);
                            _tip3 = temp;
                        }
                        if (suggestedValues.Count > 3)
                        {
                            decimal.TryParse(suggestedValues[3], out temp);
                            _tip4 = temp;
                        }
                    }
                    else
                    {
                        _tip1 = TipSuggest1Value;
                        _tip2 = TipSuggest2Value;
                        _tip3 = TipSuggest3Value;
                        _tip4 = TipSuggest4Value;
                    }
                }
                else
                {
                    // Percent mode on a partial approval. Example: Amount 50.00 at MerchantFee 3
                    // leaves 48.50. At 18% that is 8.73, plus SVC fee 0.26 at 3%, so the tip is
                    // 8.99 and TotalTip1 is 58.99.
                    _transactionDetailPrint.SuggestTipLabel1 = $"{TipSuggest1}%";
                    _transactionDetailPrint.SuggestTipLabel2 = $"{TipSuggest2}%";
                    _transactionDetailPrint.SuggestTipLabel3 = $"{TipSuggest3}%";
                    _transactionDetailPrint.SuggestTipLabel4 = $"{TipSuggest4}%";
                    // Merchant fee on the approved Amount, removed from the base before the
                    // percentages apply.
                    _amountTemp = Math.Round((_transactionDetailPrint.Amount * AppSettings.TerminalInfo.MerchantFee / 100), 2, MidpointRounding.AwayFromZero);
                    // Base for all four percentages, such as 48.50 in the example.
                    var _amountAfter = _transactionDetailPrint.Amount - _amountTemp;
                    var _result = Math.Round((_amountAfter * TipSuggest1 / 100), 2, MidpointRounding.AwayFromZero);
                    _amountTemp = Math.Round((_result * AppSettings.TerminalInfo.SVCFee / 100), 2, MidpointRounding.AwayFromZero);
                    _tip1 = _result + _amountTemp;
                    _result = Math.Round((_amountAfter * TipSuggest2 / 100), 2, MidpointRounding.AwayFromZero);
                    _amountTemp = Math.Round((_result * AppSettings.TerminalInfo.SVCFee / 100), 2, MidpointRounding.AwayFromZero);
                    _tip2 = _result + _amountTemp;
                    _result = Math.Round((_amountAfter * TipSuggest3 / 100), 2, MidpointRounding.AwayFromZero);
                    _amountTemp = Math.Round((_result * AppSettings.TerminalInfo.SVCFee / 100), 2, MidpointRounding.AwayFromZero);
                    _tip3 = _result + _amountTemp;
                    _result = Math.Round((_amountAfter * TipSuggest4 / 100), 2, MidpointRounding.AwayFromZero);
                    _amountTemp = Math.Round((_result * AppSettings.TerminalInfo.SVCFee / 100), 2, MidpointRounding.AwayFromZero);
                    _tip4 = _result + _amountTemp;
                }
                // Values are printed with two decimals whichever mode filled them.
                _transactionDetailPrint.SuggestTipValue1 = _tip1.ToString("n2");
                _transactionDetailPrint.SuggestTipValue2 = _tip2.ToString("n2");
                _transactionDetailPrint.SuggestTipValue3 = _tip3.ToString("n2");
                _transactionDetailPrint.SuggestTipValue4 = _tip4.ToString("n2");
                // Each total is the approved Amount plus that suggestion.
                _transactionDetailPrint.TotalTip1 = _transactionDetailPrint.Amount + _tip1;
                _transactionDetailPrint.TotalTip2 = _transactionDetailPrint.Amount + _tip2;
                _transactionDetailPrint.TotalTip3 = _transactionDetailPrint.Amount + _tip3;
                _transactionDetailPrint.TotalTip4 = _transactionDetailPrint.Amount + _tip4;
                // The printed SVC fee on a partial approval is the merchant fee on the approved
                // Amount.
                _amountTemp2 = Math.Round((_transactionDetailPrint.Amount * AppSettings.TerminalInfo.MerchantFee / 100), 2, MidpointRounding.AwayFromZero);
                _transactionDetailPrint.SVCFee = _amountTemp2;
            }
            else
            {
                //SuggestedTipsAmount
                if (AppSettings.IsUseSuggestedTipsAmount &&
                    AppSettings.SuggestedTipsAmountValue > _transactionDetailPrint.Amount)
                {
                    // Full approval in amount mode: labels are cleared and values re-read from the
                    // setting into the backing fields.
                    _transactionDetailPrint.SuggestTipLabel1 = string.Empty;
                    _transactionDetailPrint.SuggestTipLabel2 = string.Empty;
                    _transactionDetailPrint.SuggestTipLabel3 = string.Empty;
                    _transactionDetailPrint.SuggestTipLabel4 = string.Empty;

                    // Same parsing as in InitializeAsync, without the positive-value filter.
                    var suggestedValues = AppSettings.CCSuggestedTipsAmount.Split(',').ToList();
                    if (suggestedValues != null)
                    {
                        decimal temp = 0;
                        if (suggestedValues.Count > 0)
                        {
                            decimal.TryParse(suggestedValues[0], out temp);
                            // Backing fields are written directly, so no change notification is
                            // raised. The lines below read these values for printing.
                            _TipSuggest1Value = temp;
                        }
                        if (suggestedValues.Count > 1)
                        {
                            decimal.TryParse(suggestedValues[1], out temp);
                            _TipSuggest2Value = temp;
                        }
                        if (suggestedValues.Count > 2)
                        {
                            decimal.TryParse(suggestedValues[2], out temp);
                            _TipSuggest3Value = temp;
                        }
                        if (suggestedValues.Count > 3)
                        {
                            decimal.TryParse(suggestedValues[3], out temp);
                            _TipSuggest4Value = temp;
                        }
                    }
                    else
                    {
                        _TipSuggest1Value = TipSuggest1Value;

                        _TipSuggest2Value = TipSuggest2Value;

                        _TipSuggest3Value = TipSuggest3Value;

                        _TipSuggest4Value = TipSuggest4Value;
                    }
                }
                else
                {
                    // Percent mode: labels show each percentage. The values keep what
                    // InitializeAsync worked out.
                    _transactionDetailPrint.SuggestTipLabel1 = $"{TipSuggest1}%";
                    _transactionDetailPrint.SuggestTipLabel2 = $"{TipSuggest2}%";
                    _transactionDetailPrint.SuggestTipLabel3 = $"{TipSuggest3}%";
                    _transactionDetailPrint.SuggestTipLabel4 = $"{TipSuggest4}%";
                }
                // With earlier payments, the printed SVC fee is the merchant fee on the Amount.
                // Otherwise the copied fee stays.
                if (PAID > 0)
                {
                    var _amountTemp2 = Math.Round((_transactionDetailPrint.Amount * AppSettings.TerminalInfo.MerchantFee / 100), 2, MidpointRounding.AwayFromZero);
                    _transactionDetailPrint.SVCFee = _amountTemp2;
                }
                // Printed from the suggestion properties, which hold either the InitializeAsync
                // values or the amounts just re-read.
                _transactionDetailPrint.SuggestTipValue1 = TipSuggest1Value.ToString("n2");
                _transactionDetailPrint.SuggestTipValue2 = TipSuggest2Value.ToString("n2");
                _transactionDetailPrint.SuggestTipValue3 = TipSuggest3Value.ToString("n2");
                _transactionDetailPrint.SuggestTipValue4 = TipSuggest4Value.ToString("n2");
                // Each total is the Amount plus that suggestion.
                _transactionDetailPrint.TotalTip1 = _transactionDetailPrint.Amount + TipSuggest1Value;
                _transactionDetailPrint.TotalTip2 = _transactionDetailPrint.Amount + TipSuggest2Value;
                _transactionDetailPrint.TotalTip3 = _transactionDetailPrint.Amount + TipSuggest3Value;
                _transactionDetailPrint.TotalTip4 = _transactionDetailPrint.Amount + TipSuggest4Value;
            }
            _dataT = ConvertObjectVsDataTable.ObjectToDataTable(_transactionDetailPrint);
            _dataT.TableName = "TransactionDetail";
            dataSetTemp.Tables.Add(_dataT);

            _dataT = new System.Data.DataTable();
            _dataT = ConvertObjectVsDataTable.ListObjectToDataTable(QOrderDBStatic.ListConfiguration);
            _dataT.TableName = "Configuration";
            dataSetTemp.Tables.Add(_dataT);

            // Printer named from the workstation's first printer.
            _dataT = new System.Data.DataTable();
            _dataT.TableName = "ParamsInfo";
            _dataT.Columns.Add("PrinterName");
            var _dataR = _dataT.NewRow();
            _dataR["PrinterName"] = AppSettings.WorkStation?.Printer1Name;
            _dataT.Rows.Add(_dataR);
            dataSetTemp.Tables.Add(_dataT);
            return dataSetTemp;
        }

        /// <summary>
        /// Builds the sale-receipt dataset. On the first call it reloads the ticket from
        /// receiptService and caches it, and later calls print rootCurrent as it stands. The tables
        /// are Stores, Workstation, SaleReceipts, SaleReceiptDetails, SaleReceiptPaymentDetail,
        /// PaymentMethodDetail, SuggestedTips, ParamsInfo and Configuration.
        /// </summary>
        private System.Data.DataSet InitForPrint_SaleReceipt()
        {
            // After one successful load the cached ticket is used. A null lookup leaves the flag
            // false, so the next print tries again.
            if (!_IsGetForPrint)
            {
                var _resultFindReceiptById = new RootFindReceipt();
                // Reloads so the printout shows what is stored, including the payment just made.
                _resultFindReceiptById = JsonConvert.DeserializeObject<RootFindReceipt>(receiptService.FindReceiptById(rootCurrent.saleReceipts.SaleReceiptID));
                if (_resultFindReceiptById != null)
                {
                    if (_resultFindReceiptById.SaleReceipts != null && _resultFindReceiptById.SaleReceipts.Count > 0)
                    {
                        // The header is replaced only when the reply has one. The detail and
                        // payment lists below are replaced even when null.
                        rootCurrent.saleReceipts = _resultFindReceiptById.SaleReceipts[0];
                    }
                    // Line items, payment rows and method details all come from the reloaded
                    // receipt.
                    rootCurrent.saleReceiptDetails = _resultFindReceiptById.SaleReceiptDetails;
                    rootCurrent.SaleReceiptPaymentDetails = _resultFindReceiptById.SaleReceiptPaymentDetails;
                    rootCurrent.PaymentMethodDetails = _resultFindReceiptById.PaymentMethodDetails;
                    resultReceiptCurrent = _resultFindReceiptById;
                    // Each line gets its Indent from the cached item list. Lines with no matching
                    // item keep their own.
                    foreach (var item in rootCurrent.saleReceiptDetails)
                    {
                        var _itemTemp = QOrderDBStatic.ListAllItem.FirstOrDefault(o => o.ItemID == item.ItemID);
                        if (_itemTemp != null)
                        {
                            item.Indent = _itemTemp.Indent;
                        }
                    }

                    // Set only after a non-null reply, so the reload happens once per page.
                    _IsGetForPrint = true;
                }
                else
                {
                    // A null reply clears resultReceiptCurrent and leaves rootCurrent as it was.
                    resultReceiptCurrent = null;
                }
            }
            // Empty lists replace nulls so the payment tables can still be built.
            if (rootCurrent.SaleReceiptPaymentDetails == null)
            {
                rootCurrent.SaleReceiptPaymentDetails = new List<SaleReceiptPaymentDetail>();
            }
            if (rootCurrent.PaymentMethodDetails == null)
            {
                rootCurrent.PaymentMethodDetails = new List<PaymentMethodDetail>();
            }
            // An empty TableID is replaced by the empty-GUID text before the receipt is
            // serialized.
            if (rootCurrent.saleReceipts != null && string.IsNullOrEmpty(rootCurrent.saleReceipts.TableID))
            {
                rootCurrent.saleReceipts.TableID = System.Guid.Empty.ToString();
            }
            System.Data.DataSet dataSet = new System.Data.DataSet();
            System.Data.DataTable _dt = new System.Data.DataTable();
            // Same store loading as InitForPrint_Receipt.
            var _stores = new StoreModel();
            if (!string.IsNullOrEmpty(AppSettings.Store))
            {
                _stores = Newtonsoft.Json.JsonConvert.DeserializeObject<StoreModel>(AppSettings.Store);
            }
            _dt = ConvertObjectVsDataTable.ObjectToDataTable(_stores);
            _dt.TableName = "Stores";
            dataSet.Tables.Add(_dt);

            _dt = new System.Data.DataTable();
            _dt = ConvertObjectVsDataTable.ObjectToDataTable(rootCurrent.workstation);
            _dt.TableName = "Workstation";
            dataSet.Tables.Add(_dt);

            _dt = new System.Data.DataTable();
            _dt = ConvertObjectVsDataTable.ObjectToDataTable(rootCurrent.saleReceipts);
            _dt.TableName = "SaleReceipts";
            dataSet.Tables.Add(_dt);

            _dt = new System.Data.DataTable();
            _dt = ConvertObjectVsDataTable.ListObjectToDataTable(rootCurrent.saleReceiptDetails);
            _dt.TableName = "SaleReceiptDetails";
            dataSet.Tables.Add(_dt);

            _dt = new System.Data.DataTable();
            _dt = ConvertObjectVsDataTable.ListObjectToDataTable(rootCurrent.SaleReceiptPaymentDetails);
            _dt.TableName = "SaleReceiptPaymentDetail";
            dataSet.Tables.Add(_dt);

            _dt = new System.Data.DataTable();
            _dt = ConvertObjectVsDataTable.ListObjectToDataTable(rootCurrent.PaymentMethodDetails);
            _dt.TableName = "PaymentMethodDetail";
            dataSet.Tables.Add(_dt);

            // Carries the raw percent list so the receipt can print it.
            _dt = new System.Data.DataTable();
            _dt.Columns.Add("SuggestedTips");
            var _dr1 = _dt.NewRow();
            _dr1["SuggestedTips"] = AppSettings.CCSuggestedTips;
            _dt.Rows.Add(_dr1);
            _dt.TableName = "SuggestedTips";
            dataSet.Tables.Add(_dt);

            // The customer is fetched once, only when the ticket names one and none is loaded yet.
            // It supplies the phone number.
            if (rootCurrent.Customers == null && rootCurrent.saleReceipts != null && !string.IsNullOrEmpty(rootCurrent.saleReceipts.CustomerID))
            {
                var _result = JsonConvert.DeserializeObject<List<Customers>>(CustomerService.GetCustomerByID(rootCurrent.saleReceipts.CustomerID));
                if (_result != null && _result.Count > 0)
                {
                    rootCurrent.Customers = _result[0];
                }
            }

            // One-row ParamsInfo table with print options and names.
            _dt = new System.Data.DataTable();
            _dt.Columns.Add("empName");
            _dt.Columns.Add("WorkstationID");
            _dt.Columns.Add("ReceiptType");
            _dt.Columns.Add("TotalTendered");
            _dt.Columns.Add("TotalChange");
            _dt.Columns.Add("isPreview");
            _dt.Columns.Add("custPhone");
            _dt.Columns.Add("custAddress");
            _dt.Columns.Add("TableName");
            _dt.Columns.Add("ExtraFee");
            _dt.Columns.Add("DeliveryFee");
            _dt.Columns.Add("printChild");
            _dt.Columns.Add("iNumberOfCopy");
            _dt.Columns.Add("EmployeeNamePaid");
            _dt.Columns.Add("PrinterName");
            var _dr = _dt.NewRow();
            // The server name comes from CashierID. The paying employee's name is printed only
            // when it differs.
            var _name = Utility_Common.GetServerNamePrintReceipt(rootCurrent.saleReceipts.CashierID);
            var _employeeNamePaid = AppSettings.Employee?.EmployeeFirstName;
            // Equal names blank the paid-by field, so each name prints at most once.
            if (_name == _employeeNamePaid)
            {
                _employeeNamePaid = string.Empty;
            }
            _dr["empName"] = _name;
            _dr["WorkstationID"] = AppSettings.WorkStation.WorkstationName;
            _dr["ReceiptType"] = 1;
            // Both tendered and change carry the cash balance.
            _dr["TotalTendered"] = BlanceDueByCash;
            _dr["TotalChange"] = BlanceDueByCash;
            _dr["isPreview"] = false;
            _dr["custPhone"] = rootCurrent.Customers == null ? string.Empty : rootCurrent.Customers.CustomerPhone1;
            _dr["custAddress"] = string.Empty;
            _dr["TableName"] = TableName;
            // Extra fee adds service, party, area and auto-gratuity amounts.
            _dr["ExtraFee"] = TotalServiceFee + TotalParty + TotalArea + TotalAutoGratuity;
            _dr["DeliveryFee"] = 0;
            _dr["printChild"] = false;
            // One copy, no preview, no child lines.
            _dr["iNumberOfCopy"] = 1;
            _dr["EmployeeNamePaid"] = _employeeNamePaid;
            _dr["PrinterName"] = AppSettings.WorkStation?.Printer1Name;
            _dt.Rows.Add(_dr);
            _dt.TableName = "ParamsInfo";
            dataSet.Tables.Add(_dt);

            // The cached configuration list is sent as a table.
            _dt = new System.Data.DataTable();
            _dt = ConvertObjectVsDataTable.ListObjectToDataTable(QOrderDBStatic.ListConfiguration);
            _dt.TableName = "Configuration";
            dataSet.Tables.Add(_dt);

            return dataSet;
        }

        /// <summary>
        /// Posts to the "PrinterService" facade as Printer_SaleReceipt through IRequestService. It
        /// returns the raw reply, or an empty string after a logged exception.
        /// </summary>
        private async Task<string> Result_PrintSaleReceipt(DataSet dataSet)
        {
            try
            {
                string sParams = JsonConvert.SerializeObject(dataSet);
                sTargetFacade = "PrinterService";
                sTargetAction = "Printer_SaleReceipt";
                dsParamsNew = sParams;
                var requestService = DependencyService.Get<IRequestService>();
                return await requestService.NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew);
            }
            catch (Exception exception)
            {
                MireTraOderLogger.Error("Result_PrintSaleReceipt on PaymentModel", exception.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Reprints the sale receipt on request. It checks busy, double-click and printer setup,
        /// then prints on a background thread and warns unless the first ResultPrinter row has
        /// Result "1".
        /// </summary>
        private void PrintSaleReceipt(object obj)
        {
            try
            {
                if (IsBusy) return;
                if (AppSettings.CheckIsOpened_DoubleClick()) return;
                // With no receipt printer assigned, a dialog is shown and nothing is sent.
                if (string.IsNullOrEmpty(AppSettings.WorkStation?.Printer1Name))
                {
                    IsBusy = false;
                    _dialogService.ShowDialog("No printers are assigned. \n Please setup Receipt Printer in Settings", "Printing Problem", "OK", eMessage.Warning);
                    return;
                }
                // Building the dataset may reload the ticket and customer, and the print call
                // blocks, so both run off the UI thread.
                new Thread(() =>
                 {
                     try
                     {
                         var dataSet = InitForPrint_SaleReceipt();
                         var _result = JsonConvert.DeserializeObject<RootResultPrinter>(Result_PrintSaleReceipt(dataSet).Result);
                         // A null reply, an empty list or a first Result other than "1" counts as
                         // a failed print.
                         if (_result == null || _result.ResultPrinter == null || _result.ResultPrinter.Count == 0 || _result.ResultPrinter[0].Result != "1")
                         {
                             IsBusy = false;
                             _dialogService.ShowDialog("Print Sale Receipt: FAILED", "Warning", "OK", eMessage.Warning);
                         }
                         Device.BeginInvokeOnMainThread(() =>
                         {
                             IsBusy = false;
                         });
                     }
                     catch (Exception ex)
                     {
                         MireTraOderLogger.Error("PrintSaleReceipt On PaymentViewModel", ex);
                     }
                 })
                { IsBackground = true }.Start();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("PrintSaleReceipt on PaymentViewModel", ex);
            }
        }

        /// <summary>
        /// Posts to "PrinterService" as Printer_StoreReceipt. It returns the raw reply, or an empty
        /// string after a logged exception.
        /// </summary>
        private async Task<string> Result_PrintStoreReceipt(DataSet dataSet)
        {
            try
            {
                string sParams = JsonConvert.SerializeObject(dataSet);
                sTargetFacade = "PrinterService";
                sTargetAction = "Printer_StoreReceipt";
                dsParamsNew = sParams;
                var requestService = DependencyService.Get<IRequestService>();
                return await requestService.NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew);
            }
            catch (Exception exception)
            {
                MireTraOderLogger.Error("Result_PrintSaleReceipt on PaymentModel", exception.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Reprints the store copy of the card receipt. It has the same guards and result check as
        /// PrintSaleReceipt, and uses InitForPrint_Receipt.
        /// </summary>
        private void PrintStoreReceipt(object obj)
        {
            try
            {
                if (IsBusy) return;
                if (AppSettings.CheckIsOpened_DoubleClick()) return;
                if (string.IsNullOrEmpty(AppSettings.WorkStation?.Printer1Name))
                {
                    IsBusy = false;
                    _dialogService.ShowDialog("No printers are assigned. \n Please setup Receipt Printer in Settings", "Printing Problem", "OK", eMessage.Warning);
                    return;
                }
                new Thread(() =>
               {
                   try
                   {
                       // Needs transactionDetailCurrent. An exception here is logged by the catch
                       // below.
                       var dataSet = InitForPrint_Receipt();
                       var _result = JsonConvert.DeserializeObject<RootResultPrinter>(Result_PrintStoreReceipt(dataSet).Result);
                       // The same result rule applies: only a first Result of "1" counts as
                       // printed.
                       if (_result == null || _result.ResultPrinter == null || _result.ResultPrinter.Count == 0 || _result.ResultPrinter[0].Result != "1")
                       {
                           _dialogService.ShowDialog("Print Store Receipt: FAILED", "Warning", "OK", eMessage.Warning);

                       }
                       Device.BeginInvokeOnMainThread(() =>
                       {
                           IsBusy = false;
                       });
                   }
                   catch (Exception ex)
                   {
                       MireTraOderLogger.Error("PrintStoreReceipt On PaymentViewModel", ex);
                   }
               })
                { IsBackground = true }.Start();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("PrintStoreReceipt on PaymentViewModel", ex);
            }
        }

        /// <summary>
        /// Posts to "PrinterService" as Printer_CustomerReceipt. It returns the raw reply, or an
        /// empty string after a logged exception.
        /// </summary>
        private async Task<string> Result_PrintCustomerReceipt(DataSet dataSet)
        {
            try
            {
                string sParams = JsonConvert.SerializeObject(dataSet);
                sTargetFacade = "PrinterService";
                sTargetAction = "Printer_CustomerReceipt";
                dsParamsNew = sParams;
                var requestService = DependencyService.Get<IRequestService>();
                return await requestService.NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew);
            }
            catch (Exception exception)
            {
                MireTraOderLogger.Error("Result_PrintCustomerReceipt on PaymentModel", exception.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Reprints the customer copy of the card receipt. It works like PrintStoreReceipt apart
        /// from the target action and the failure text.
        /// </summary>
        private void PrintCustomerReceipt(object obj)
        {
            try
            {
                if (IsBusy) return;
                if (AppSettings.CheckIsOpened_DoubleClick()) return;
                if (string.IsNullOrEmpty(AppSettings.WorkStation?.Printer1Name))
                {
                    IsBusy = false;
                    _dialogService.ShowDialog("No printers are assigned. \n Please setup Receipt Printer in Settings", "Printing Problem", "OK", eMessage.Warning);
                    return;
                }
                new Thread(() =>
                 {
                     try
                     {
                         // Same card dataset as the store copy.
                         var dataSet = InitForPrint_Receipt();
                         var _result = JsonConvert.DeserializeObject<RootResultPrinter>(Result_PrintCustomerReceipt(dataSet).Result);
                         if (_result == null || _result.ResultPrinter == null || _result.ResultPrinter.Count == 0 || _result.ResultPrinter[0].Result != "1")
                         {
                             IsBusy = false;
                             _dialogService.ShowDialog("Print Customer Receipt: FAILED", "Warning", "OK", eMessage.Warning);

                         }
                         Device.BeginInvokeOnMainThread(() =>
                         {
                             IsBusy = false;
                         });
                     }
                     catch (Exception ex)
                     {
                         MireTraOderLogger.Error("PrintCustomerReceipt On PaymentViewModel", ex);
                     }
                 })
                { IsBackground = true }.Start();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("PrintStoreReceipt on PaymentViewModel", ex);
            }
        }

        /// <summary>
        /// Sets the listed command properties to null and then forces a garbage collection. Back
        /// and ButtonInforBackHome call it before leaving the page.
        /// </summary>
        protected void OnDispose()
        {
            BackCommand = null;
            BackTipCommand = null;
            BackTipPerCentCommand = null;
            ButtonInforBackHomeCommand = null;
            CashCommand = null;
            CCMobileCommand = null;
            CreditCardCommand = null;
            CustomTipCommand = null;
            InputTipCommand = null;
            NextTipCommand = null;
            NoTipCommand = null;
            PrintCustomerReceiptCommand = null;
            PrintSaleReceiptCommand = null;
            PrintStoreReceiptCommand = null;
            Suggest1Command = null;
            Suggest2Command = null;
            Suggest3Command = null;
            AddTipContinueCommand = null;
            // Forces a full collection after the references are dropped.
            GC.Collect();
        }

        /// <summary>
        /// Forces the card charge after a duplicate warning. It clears the alert, marks both the
        /// page and the ticket as forced, and charges again with Forced "1". ForcedCommand and
        /// SaveCreditCard's duplicate branch call it.
        /// </summary>
        private void Forced(object obj)// Add 02/11/2020 for forced credit
        {
            try
            {
                if (AppSettings.CheckIsOpened_DoubleClick()) return;
                ShowAndHideFullScreenAlert(false);
                TitleInforError = "";
                SubTitleInforError = "";
                DescriptionInforError = "";
                CancelBtnAlert = "";
                OKBtnAlert = "";
                // The ticket keeps the flag too, so a page opened again with the same RootPayment
                // starts forced until ButtonInforBackHome clears it.
                ForcedDuplicate = rootCurrent.IsForced = true;
                SaveCreditCard();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("Forced On Payment_SOrder_NoTipInLineView", ex);
            }
        }

        //Add 04/11/2020
        private void DonePartialAmount(object obj)
        {
            // Closes the partial-approval popup, shows the tendered view and prints the sale
            // receipt. The tender total is Total plus the merchant fee on the authorized amount.
            // Example: Total 100.00, authorized 50.00 at 3% gives 1.50 and 101.50.
            // transactionDetailCurrent must be set.
            var _merchantFee = Math.Round((transactionDetailCurrent.AuthorizeAmount * AppSettings.TerminalInfo.MerchantFee / 100), 2, MidpointRounding.AwayFromZero);
            // Shown next to the tendered amount in place of the normal total.
            Total_TenderAmount = Total + _merchantFee;
            // TenderVisible also flips TotalVisible off through its setter.
            TenderVisible = true;
            // The tendered amount shown is the terminal Amount of the partial charge.
            TenderAmount = transactionDetailCurrent.Amount;
            popupShowInforCreditCardVisible = true;
            popupShowApprovedPartialAmountVisible = false;
            // Only the sale receipt prints here. The customer and store copies were started when
            // the partial approval arrived.
            PrintSale_Receipt();
        }

        /// <summary>
        /// Initialize again neccessary for QOrder for fault tolerance
        /// </summary>
        private void InitAgainReceipt()
        {
            try
            {
                var _resultFindReceiptById = new RootFindReceipt();
                // Reloads the stored receipt by id before a retried update.
                _resultFindReceiptById = JsonConvert.DeserializeObject<RootFindReceipt>(receiptService.FindReceiptById(rootCurrent.saleReceipts.SaleReceiptID));
                if (_resultFindReceiptById != null)
                {
                    if (_resultFindReceiptById.SaleReceipts != null && _resultFindReceiptById.SaleReceipts.Count > 0)
                    {
                        rootCurrent.saleReceipts = _resultFindReceiptById.SaleReceipts[0];
                    }
                    // Line items are replaced only when the reply has some, so the loaded ones
                    // survive an empty reply.
                    if (_resultFindReceiptById.SaleReceiptDetails != null && _resultFindReceiptById.SaleReceiptDetails.Count > 0)
                    {
                        rootCurrent.saleReceiptDetails = _resultFindReceiptById.SaleReceiptDetails;
                    }
                    // Payment rows and method details are replaced even when null.
                    // InitDatasetForPayment then starts a new list if needed.
                    rootCurrent.SaleReceiptPaymentDetails = _resultFindReceiptById.SaleReceiptPaymentDetails;
                    rootCurrent.PaymentMethodDetails = _resultFindReceiptById.PaymentMethodDetails;
                }
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("InitAgainReceipt On Payment_SOrderViewModel", ex);
            }
        }

        /// <summary>
        /// Opens the email page, after attaching the current transaction detail to the ticket so
        /// that page has the card data.
        /// </summary>
        private void SendMailReceipt(object obj)
        {
            if (AppSettings.CheckIsOpened_DoubleClick()) return;
            rootCurrent.TransactionDetail = transactionDetailCurrent;
            _navigationService.PushAsync<SendMailReceiptViewModel>(rootCurrent);
        }

        #region [Full Screen Alert]
        /// <summary>
        /// Styles the full-screen alert by message type and shows or hides it in one-button mode.
        /// The type is optional, so a call that only hides still resets the header to the error
        /// look.
        /// </summary>
        public void ShowAndHideFullScreenAlertWithOneButton(bool isVisible, eMessage type = eMessage.None)
        {
            try
            {
                // Each type sets a header color and an icon file.
                switch (type)
                {
                    case eMessage.Success:
                        BgHeaderAlertView = Color.FromHex("21b99a");
                        IconAlertView = ImageSource.FromFile("ic_success.png");
                        break;

                    case eMessage.Information:
                        BgHeaderAlertView = Color.FromHex("39a4dd");
                        IconAlertView = ImageSource.FromFile("ic_info.png");
                        break;

                    case eMessage.Warning:
                        BgHeaderAlertView = Color.FromHex("f7ba21");
                        IconAlertView = ImageSource.FromFile("ic_warning.png");
                        break;

                    case eMessage.Error:
                        BgHeaderAlertView = Color.FromHex("ef4136");
                        IconAlertView = ImageSource.FromFile("ic_error.png");
                        break;

                    // No type, or None, uses the error look.
                    default:
                        BgHeaderAlertView = Color.FromHex("ef4136");
                        IconAlertView = ImageSource.FromFile("ic_error.png");
                        break;
                }
                // One-button mode is set on every call, whether the alert is being shown or
                // hidden.
                IsOneButton = true;
                IsTwoButtons = false;
                DisplayFullScreenAlertVisible = isVisible;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("ShowAndHideFullScreenAlert On Payment_SOrder_NoTipInLineViewModel", ex);
            }
        }
        /// <summary>
        /// Two-button version of the alert: the same styling, with Cancel and OK shown. Every error
        /// and warning alert in the card flow uses it.
        /// </summary>
        public void ShowAndHideFullScreenAlert(bool isVisible, eMessage type = eMessage.None)
        {
            try
            {
                switch (type)
                {
                    case eMessage.Success:
                        BgHeaderAlertView = Color.FromHex("21b99a");
                        IconAlertView = ImageSource.FromFile("ic_success.png");
                        break;

                    case eMessage.Information:
                        BgHeaderAlertView = Color.FromHex("39a4dd");
                        IconAlertView = ImageSource.FromFile("ic_info.png");
                        break;

                    case eMessage.Warning:
                        BgHeaderAlertView = Color.FromHex("f7ba21");
                        IconAlertView = ImageSource.FromFile("ic_warning.png");
                        break;

                    case eMessage.Error:
                        BgHeaderAlertView = Color.FromHex("ef4136");
                        IconAlertView = ImageSource.FromFile("ic_error.png");
                        break;

                    default:
                        BgHeaderAlertView = Color.FromHex("ef4136");
                        IconAlertView = ImageSource.FromFile("ic_error.png");
                        break;
                }
                // Two-button mode is set on every call, including when hiding.
                IsOneButton = false;
                IsTwoButtons = true;
                DisplayFullScreenAlertVisible = isVisible;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("ShowAndHideFullScreenAlert On Payment_SOrder_NoTipInLineViewModel", ex);
            }
        }
        #endregion
        #endregion

        #region Variables

        #region Place Setup
        private bool _popupShowTipVisible;
        /// <summary>
        /// Keypad popup for a custom tip. CustomTip opens it, BackTip and BackShowSignaturePad
        /// close it.
        /// </summary>
        public bool popupShowTipVisible
        {
            set
            {
                _popupShowTipVisible = value;
                OnPropertyChanged(nameof(popupShowTipVisible));
            }
            get
            {
                return _popupShowTipVisible;
            }
        }

        private bool _popupShowTipPerCentVisible;
        /// <summary>
        /// Popup with the suggested tips. A full approval opens it, and ShowSignature always sets
        /// it opposite to the signature pad.
        /// </summary>
        public bool popupShowTipPerCentVisible
        {
            set
            {
                _popupShowTipPerCentVisible = value;
                OnPropertyChanged(nameof(popupShowTipPerCentVisible));
            }
            get
            {
                return _popupShowTipPerCentVisible;
            }
        }

        private bool _TipSuggest1Visible;
        /// <summary>
        /// Shown only when the first suggestion parsed to a positive value in InitializeAsync.
        /// </summary>
        public bool TipSuggest1Visible
        {
            set
            {
                _TipSuggest1Visible = value;
                OnPropertyChanged(nameof(TipSuggest1Visible));
            }
            get
            {
                return _TipSuggest1Visible;
            }
        }

        private bool _TipSuggest2Visible;
        public bool TipSuggest2Visible
        {
            set
            {
                _TipSuggest2Visible = value;
                OnPropertyChanged(nameof(TipSuggest2Visible));
            }
            get
            {
                return _TipSuggest2Visible;
            }
        }
        private bool _TipSuggest3Visible;
        public bool TipSuggest3Visible
        {
            set
            {
                _TipSuggest3Visible = value;
                OnPropertyChanged(nameof(TipSuggest3Visible));
            }
            get
            {
                return _TipSuggest3Visible;
            }
        }
        private bool _TipSuggest4Visible;
        public bool TipSuggest4Visible
        {
            set
            {
                _TipSuggest4Visible = value;
                OnPropertyChanged(nameof(TipSuggest4Visible));
            }
            get
            {
                return _TipSuggest4Visible;
            }
        }

        private decimal _TipSuggest1;
        /// <summary>
        /// Percentage of the first suggestion in percent mode. It is also used for printed labels
        /// such as "18%".
        /// </summary>
        public decimal TipSuggest1
        {
            set
            {
                _TipSuggest1 = value;
                OnPropertyChanged(nameof(TipSuggest1));
            }
            get
            {
                return _TipSuggest1;
            }
        }

        private decimal _TipSuggest2;
        public decimal TipSuggest2
        {
            set
            {
                _TipSuggest2 = value;
                OnPropertyChanged(nameof(TipSuggest2));
            }
            get
            {
                return _TipSuggest2;
            }
        }
        private decimal _TipSuggest3;
        public decimal TipSuggest3
        {
            set
            {
                _TipSuggest3 = value;
                OnPropertyChanged(nameof(TipSuggest3));
            }
            get
            {
                return _TipSuggest3;
            }
        }
        private decimal _TipSuggest4;
        public decimal TipSuggest4
        {
            set
            {
                _TipSuggest4 = value;
                OnPropertyChanged(nameof(TipSuggest4));
            }
            get
            {
                return _TipSuggest4;
            }
        }

        private decimal _TipSuggest1Value;
        /// <summary>
        /// Dollar value of the first suggestion. In percent mode it includes the SVC fee on the
        /// tip, and choosing it copies it into TipMoney.
        /// </summary>
        public decimal TipSuggest1Value
        {
            set
            {
                _TipSuggest1Value = value;
                OnPropertyChanged(nameof(TipSuggest1Value));
            }
            get
            {
                return _TipSuggest1Value;
            }
        }

        private decimal _TipSuggest2Value;
        public decimal TipSuggest2Value
        {
            set
            {
                _TipSuggest2Value = value;
                OnPropertyChanged(nameof(TipSuggest2Value));
            }
            get
            {
                return _TipSuggest2Value;
            }
        }
        private decimal _TipSuggest3Value;
        public decimal TipSuggest3Value
        {
            set
            {
                _TipSuggest3Value = value;
                OnPropertyChanged(nameof(TipSuggest3Value));
            }
            get
            {
                return _TipSuggest3Value;
            }
        }
        private decimal _TipSuggest4Value;
        public decimal TipSuggest4Value
        {
            set
            {
                _TipSuggest4Value = value;
                OnPropertyChanged(nameof(TipSuggest4Value));
            }
            get
            {
                return _TipSuggest4Value;
            }
        }

        private string _TipString = "$0.00";
        /// <summary>
        /// Formatted keypad text. InputTip strips its symbols and parses it back, so it must keep
        /// the "$d.cc" shape that method expects.
        /// </summary>
        public string TipString
        {
            set
            {
                _TipString = value;
                OnPropertyChanged(nameof(TipString));
            }
            get
            {
                return _TipString;
            }
        }

        private decimal _TipMoney;
        /// <summary>
        /// Tip to charge. It feeds the SALE and ADJUST requests, the signature title, the totals,
        /// and the card row when no terminal gratuity is present.
        /// </summary>
        public decimal TipMoney
        {
            set
            {
                _TipMoney = value;
                OnPropertyChanged(nameof(TipMoney));
            }
            get
            {
                return _TipMoney;
            }
        }

        private bool _TipMoneyVisible;
        /// <summary>
        /// Shows the tip line on the card popup when a tip is already set as the charge starts.
        /// </summary>
        public bool TipMoneyVisible
        {
            set
            {
                _TipMoneyVisible = value;
                OnPropertyChanged(nameof(TipMoneyVisible));
            }
            get
            {
                return _TipMoneyVisible;
            }
        }

        #region Add 05/11/2020
        private bool _TipSuggestsPercentVisible;
        /// <summary>
        /// Percent-mode suggestion row. It is always opposite to TipSuggestsAmountVisible.
        /// </summary>
        public bool TipSuggestsPercentVisible
        {
            set
            {
                _TipSuggestsPercentVisible = value;
                OnPropertyChanged(nameof(TipSuggestsPercentVisible));
            }
            get
            {
                return _TipSuggestsPercentVisible;
            }
        }

        private bool _TipSuggestsAmountVisible;
        /// <summary>
        /// Fixed-amount suggestion row, used when the amount threshold is above Total.
        /// </summary>
        public bool TipSuggestsAmountVisible
        {
            set
            {
                _TipSuggestsAmountVisible = value;
                OnPropertyChanged(nameof(TipSuggestsAmountVisible));
            }
            get
            {
                return _TipSuggestsAmountVisible;
            }
        }

        private bool _ShowNoTipButton;
        /// <summary>
        /// The No Tip button shows unless HideNoTipButton is set in the settings.
        /// </summary>
        public bool ShowNoTipButton
        {
            set
            {
                _ShowNoTipButton = value;
                OnPropertyChanged(nameof(ShowNoTipButton));
            }
            get
            {
                return _ShowNoTipButton;
            }
        }

        private bool _HideNoTipButton;
        /// <summary>
        /// Mirror of ShowNoTipButton, for views bound to the hidden state.
        /// </summary>
        public bool HideNoTipButton
        {
            set
            {
                _HideNoTipButton = value;
                OnPropertyChanged(nameof(HideNoTipButton));
            }
            get
            {
                return _HideNoTipButton;
            }
        }
        #endregion

        private bool _popupShowSignaturePadVisible;
        /// <summary>
        /// Signature pad popup. ShowSignature sets it and a settled ticket closes it.
        /// </summary>
        public bool popupShowSignaturePadVisible
        {
            set
            {
                _popupShowSignaturePadVisible = value;
                OnPropertyChanged(nameof(popupShowSignaturePadVisible));
            }
            get
            {
                return _popupShowSignaturePadVisible;
            }
        }

        private string _TitleDetailSignaturePad = string.Empty;
        /// <summary>
        /// Breakdown of balance plus tip under the signature pad. It is empty when there is no tip.
        /// </summary>
        public string TitleDetailSignaturePad
        {
            set
            {
                _TitleDetailSignaturePad = value;
                OnPropertyChanged(nameof(TitleDetailSignaturePad));
            }
            get
            {
                return _TitleDetailSignaturePad;
            }
        }
        private string _CustomerName = string.Empty;
        /// <summary>
        /// Card holder name from the last terminal reply.
        /// </summary>
        public string CustomerName
        {
            set
            {
                _CustomerName = value;
                OnPropertyChanged(nameof(CustomerName));
            }
            get
            {
                return _CustomerName;
            }
        }

        private bool _popupShowCreditCardVisible;
        /// <summary>
        /// Card-in-progress popup. SaveCreditCard opens it and its final main-thread reset closes
        /// it.
        /// </summary>
        public bool popupShowCreditCardVisible
        {
            set
            {
                _popupShowCreditCardVisible = value;
                OnPropertyChanged(nameof(popupShowCreditCardVisible));
            }
            get
            {
                return _popupShowCreditCardVisible;
            }
        }

        private bool _popupShowCreditWaitingVisible;
        /// <summary>
        /// Waiting popup during a tip adjust, closed when the adjust finishes or fails.
        /// </summary>
        public bool popupShowCreditWaitingVisible
        {
            set
            {
                _popupShowCreditWaitingVisible = value;
                OnPropertyChanged(nameof(popupShowCreditWaitingVisible));
            }
            get
            {
                return _popupShowCreditWaitingVisible;
            }
        }

        private bool _popupShowCreditWaitingVOIDVisible;
        /// <summary>
        /// Only ever cleared in this class, by the final resets of the card and tip steps.
        /// </summary>
        public bool popupShowCreditWaitingVOIDVisible
        {
            set
            {
                _popupShowCreditWaitingVOIDVisible = value;
                OnPropertyChanged(nameof(popupShowCreditWaitingVOIDVisible));
            }
            get
            {
                return _popupShowCreditWaitingVOIDVisible;
            }
        }

        private string _TitleVoidTransaction;
        public string TitleVoidTransaction
        {
            set
            {
                _TitleVoidTransaction = value;
                OnPropertyChanged(nameof(TitleVoidTransaction));
            }
            get
            {
                return _TitleVoidTransaction;
            }
        }

        private bool _popupShowApprovedPartialAmountVisible;
        /// <summary>
        /// Popup for a partial approval. DonePartialAmount closes it.
        /// </summary>
        public bool popupShowApprovedPartialAmountVisible
        {
            set
            {
                _popupShowApprovedPartialAmountVisible = value;
                OnPropertyChanged(nameof(popupShowApprovedPartialAmountVisible));
            }
            get
            {
                return _popupShowApprovedPartialAmountVisible;
            }
        }

        private bool _popupShowDuplicateTransactionVisible;
        public bool popupShowDuplicateTransactionVisible
        {
            set
            {
                _popupShowDuplicateTransactionVisible = value;
                OnPropertyChanged(nameof(popupShowDuplicateTransactionVisible));
            }
            get
            {
                return _popupShowDuplicateTransactionVisible;
            }
        }

        private bool _popupShowInforCreditCardErrorVisible;
        /// <summary>
        /// Card error popup, hidden by CreditCard before a retry.
        /// </summary>
        public bool popupShowInforCreditCardErrorVisible
        {
            set
            {
                _popupShowInforCreditCardErrorVisible = value;
                OnPropertyChanged(nameof(popupShowInforCreditCardErrorVisible));
            }
            get
            {
                return _popupShowInforCreditCardErrorVisible;
            }
        }

        private bool _popupShowInforTIPErrorVisible;
        /// <summary>
        /// Tip error popup. Its actions are AddTipContinue to retry and CloseTip to settle without
        /// a tip.
        /// </summary>
        public bool popupShowInforTIPErrorVisible
        {
            set
            {
                _popupShowInforTIPErrorVisible = value;
                OnPropertyChanged(nameof(popupShowInforTIPErrorVisible));
            }
            get
            {
                return _popupShowInforTIPErrorVisible;
            }
        }
        private bool _popupShowInforErrorVisible;
        /// <summary>
        /// Error popup for failed record or receipt saves. The title and description hold the
        /// details.
        /// </summary>
        public bool popupShowInforErrorVisible
        {
            set
            {
                _popupShowInforErrorVisible = value;
                OnPropertyChanged(nameof(popupShowInforErrorVisible));
            }
            get
            {
                return _popupShowInforErrorVisible;
            }
        }
        private bool _DisplayFullScreenAlertVisible;
        /// <summary>
        /// Full-screen alert. The ShowAndHide methods set it together with the button mode.
        /// </summary>
        public bool DisplayFullScreenAlertVisible
        {
            set
            {
                _DisplayFullScreenAlertVisible = value;
                OnPropertyChanged(nameof(DisplayFullScreenAlertVisible));
            }
            get
            {
                return _DisplayFullScreenAlertVisible;
            }
        }
        private Color _BgHeaderAlertView;
        /// <summary>
        /// Header color picked by alert type.
        /// </summary>
        public Color BgHeaderAlertView
        {
            set
            {
                _BgHeaderAlertView = value;
                OnPropertyChanged(nameof(BgHeaderAlertView));
            }
            get
            {
                return _BgHeaderAlertView;
            }
        }

        private ImageSource iconAlertView;
        /// <summary>
        /// Icon file picked by alert type.
        /// </summary>
        public ImageSource IconAlertView
        {
            set
            {
                iconAlertView = value;
                OnPropertyChanged(nameof(IconAlertView));
            }
            get
            {
                return iconAlertView;
            }
        }
        private string _TitleInforError;
        /// <summary>
        /// Alert and popup title. CallBackSaveCreditCard also reads it to detect the "Duplicate?"
        /// alert, so it acts as state as well as text.
        /// </summary>
        public string TitleInforError
        {
            set
            {
                _TitleInforError = value;
                OnPropertyChanged(nameof(TitleInforError));
            }
            get
            {
                return _TitleInforError;
            }
        }
        private string _SubTitleInforError;
        public string SubTitleInforError
        {
            set
            {
                _SubTitleInforError = value;
                OnPropertyChanged(nameof(SubTitleInforError));
            }
            get
            {
                return _SubTitleInforError;
            }
        }
        private string _DescriptionInforError;
        public string DescriptionInforError
        {
            set
            {
                _DescriptionInforError = value;
                OnPropertyChanged(nameof(DescriptionInforError));
            }
            get
            {
                return _DescriptionInforError;
            }
        }
        private string _CancelBtnAlert;
        /// <summary>
        /// Text of the alert's cancel button, set for each alert and cleared when it closes.
        /// </summary>
        public string CancelBtnAlert
        {
            set
            {
                _CancelBtnAlert = value;
                OnPropertyChanged(nameof(CancelBtnAlert));
            }
            get
            {
                return _CancelBtnAlert;
            }
        }
        private string _OKBtnAlert;
        /// <summary>
        /// Text of the alert's confirm button. Its command, CallBackSaveCreditCard, retries the
        /// charge.
        /// </summary>
        public string OKBtnAlert
        {
            set
            {
                _OKBtnAlert = value;
                OnPropertyChanged(nameof(OKBtnAlert));
            }
            get
            {
                return _OKBtnAlert;
            }
        }
        private bool _IsOneButton;
        /// <summary>
        /// One-button alert layout, set only by ShowAndHideFullScreenAlertWithOneButton and reset
        /// by ButtonInforBackHome.
        /// </summary>
        public bool IsOneButton
        {
            set
            {
                _IsOneButton = value;
                OnPropertyChanged(nameof(IsOneButton));
            }
            get
            {
                return _IsOneButton;
            }
        }
        private bool _IsTwoButtons = true;
        /// <summary>
        /// Starts true, so the alert defaults to the two-button layout.
        /// </summary>
        public bool IsTwoButtons
        {
            set
            {
                _IsTwoButtons = value;
                OnPropertyChanged(nameof(IsTwoButtons));
            }
            get
            {
                return _IsTwoButtons;
            }
        }
        private eMessage _typeEmessage;
        public eMessage TypeEmessage
        {
            set
            {
                _typeEmessage = value;
                OnPropertyChanged(nameof(TypeEmessage));
            }
            get
            {
                return _typeEmessage;
            }
        }

        private bool _popupShowInforCreditCardVisible;
        /// <summary>
        /// Final card-success popup. Its button runs ButtonInforBackHome.
        /// </summary>
        public bool popupShowInforCreditCardVisible
        {
            set
            {
                _popupShowInforCreditCardVisible = value;
                OnPropertyChanged(nameof(popupShowInforCreditCardVisible));
            }
            get
            {
                return _popupShowInforCreditCardVisible;
            }
        }
        private bool _popupShowInforCash_CCMobileVisible;
        /// <summary>
        /// Final popup after a cash or CC Mobile payment.
        /// </summary>
        public bool popupShowInforCash_CCMobileVisible
        {
            set
            {
                _popupShowInforCash_CCMobileVisible = value;
                OnPropertyChanged(nameof(popupShowInforCash_CCMobileVisible));
            }
            get
            {
                return _popupShowInforCash_CCMobileVisible;
            }
        }

        private bool _TenderVisible;
        /// <summary>
        /// Read-only opposite of TenderVisible. The TenderVisible setter raises its change too.
        /// </summary>
        public bool TotalVisible
        {
            get { return !TenderVisible; }
        }
        public bool TenderVisible
        {
            set
            {
                _TenderVisible = value;
                OnPropertyChanged(nameof(TenderVisible));
                OnPropertyChanged(nameof(TotalVisible));
            }
            get
            {
                return _TenderVisible;
            }
        }
        private decimal _TenderAmount;
        /// <summary>
        /// Amount the card actually tendered, shown after a partial approval.
        /// </summary>
        public decimal TenderAmount
        {
            set
            {
                _TenderAmount = value;
                OnPropertyChanged(nameof(TenderAmount));
            }
            get
            {
                return _TenderAmount;
            }
        }

        //Add 06/11/2020
        private decimal _Total_TenderAmount;
        /// <summary>
        /// Total plus the merchant fee on the authorized amount, set by DonePartialAmount.
        /// </summary>
        public decimal Total_TenderAmount
        {
            set
            {
                _Total_TenderAmount = value;
                OnPropertyChanged(nameof(Total_TenderAmount));
            }
            get
            {
                return _Total_TenderAmount;
            }
        }

        private decimal _Total_Include_Tip;
        /// <summary>
        /// Grand total plus tip, refreshed by InputTip and SaveTipAsync.
        /// </summary>
        public decimal Total_Include_Tip
        {
            set
            {
                _Total_Include_Tip = value;
                OnPropertyChanged(nameof(Total_Include_Tip));
            }
            get
            {
                return _Total_Include_Tip;
            }
        }
        #endregion
        #region OrderType: Sales Order
        /// <summary>
        /// Ticket passed to InitializeAsync. Payments, status and RefNo are written onto it, and
        /// printing reloads it.
        /// </summary>
        private RootPayment rootCurrent;
        /// <summary>
        /// Receipt store access created in the constructor's worker task. It is used to reload
        /// tickets, set RefNo and clear the open flag.
        /// </summary>
        ReceiptService receiptService;
        /// <summary>
        /// Backing field of AutoGratuityLabel, filled from the settings in the constructor.
        /// </summary>
        private string _AutoGratuityLabel = string.Empty;
        /// <summary>
        /// Starts as an empty list. InitializeAsync replaces it with the ticket's payment list.
        /// </summary>
        private List<SaleReceiptPaymentDetail> _SaleReceiptPaymentDetails = new List<SaleReceiptPaymentDetail>();

        private string _TableName;
        /// <summary>
        /// Name of the ticket's table, found by TableID in the cached tables.
        /// </summary>
        public string TableName
        {
            set
            {
                _TableName = value;
                OnPropertyChanged(nameof(TableName));
            }
            get
            {
                return _TableName;
            }
        }

        private decimal _TotalFinalAmount;
        /// <summary>
        /// Amount shown for the charge: the card balance, plus the tip once one is chosen, or the
        /// approved amount after a partial approval.
        /// </summary>
        public decimal TotalFinalAmount
        {
            set
            {
                _TotalFinalAmount = value;
                OnPropertyChanged(nameof(TotalFinalAmount));
            }
            get
            {
                return _TotalFinalAmount;
            }
        }

        private decimal _TotalFinalTotal;
        /// <summary>
        /// Grand total: Total plus the SVC fee.
        /// </summary>
        public decimal TotalFinalTotal
        {
            set
            {
                _TotalFinalTotal = value;
                OnPropertyChanged(nameof(TotalFinalTotal));
            }
            get
            {
                return _TotalFinalTotal;
            }
        }

        private decimal _TotalSubTotal;
        /// <summary>
        /// Subtotal backed out of Total in InitializeAsync.
        /// </summary>
        public decimal TotalSubTotal
        {
            set
            {
                _TotalSubTotal = value;
                OnPropertyChanged(nameof(TotalSubTotal));
            }
            get
            {
                return _TotalSubTotal;
            }
        }

        private decimal _TotalDiscount;
        /// <summary>
        /// Discount total from the ticket, added back when the subtotal is worked out.
        /// </summary>
        public decimal TotalDiscount
        {
            set
            {
                _TotalDiscount = value;
                OnPropertyChanged(nameof(TotalDiscount));
            }
            get
            {
                return _TotalDiscount;
            }
        }

        private decimal _TotalServiceFee;
        /// <summary>
        /// Service fee plus extra fee from the ticket.
        /// </summary>
        public decimal TotalServiceFee
        {
            set
            {
                _TotalServiceFee = value;
                OnPropertyChanged(nameof(TotalServiceFee));
            }
            get
            {
                return _TotalServiceFee;
            }
        }

        private decimal _TotalArea;
        /// <summary>
        /// Area fee amount from the ticket.
        /// </summary>
        public decimal TotalArea
        {
            set
            {
                _TotalArea = value;
                OnPropertyChanged(nameof(TotalArea));
            }
            get
            {
                return _TotalArea;
            }
        }

        private decimal _TotalParty;
        /// <summary>
        /// Party service fee amount from the ticket.
        /// </summary>
        public decimal TotalParty
        {
            set
            {
                _TotalParty = value;
                OnPropertyChanged(nameof(TotalParty));
            }
            get
            {
                return _TotalParty;
            }
        }

        private decimal _TotalAutoGratuity;
        /// <summary>
        /// Auto-gratuity amount from the ticket.
        /// </summary>
        public decimal TotalAutoGratuity
        {
            set
            {
                _TotalAutoGratuity = value;
                OnPropertyChanged(nameof(TotalAutoGratuity));
            }
            get
            {
                return _TotalAutoGratuity;
            }
        }

        private decimal _TotalTax;
        /// <summary>
        /// Tax from the ticket. It is also taken off the tip base when TipSuggestionCalculate is
        /// off.
        /// </summary>
        public decimal TotalTax
        {
            set
            {
                _TotalTax = value;
                OnPropertyChanged(nameof(TotalTax));
            }
            get
            {
                return _TotalTax;
            }
        }

        private decimal _Total;
        /// <summary>
        /// Ticket total before the SVC fee. The balances, tenders and suggestion thresholds are
        /// measured against it.
        /// </summary>
        public decimal Total
        {
            set
            {
                _Total = value;
                OnPropertyChanged(nameof(Total));
            }
            get
            {
                return _Total;
            }
        }

        private decimal _TotalSVCFee;
        /// <summary>
        /// SVC fee shown. With earlier payments it is replaced by the card SVC fees paid plus the
        /// merchant fee on the rest.
        /// </summary>
        public decimal TotalSVCFee
        {
            set
            {
                _TotalSVCFee = value;
                OnPropertyChanged(nameof(TotalSVCFee));
            }
            get
            {
                return _TotalSVCFee;
            }
        }

        private decimal _TotalCashDiscount;
        /// <summary>
        /// Cash discount, taken off only the cash balance.
        /// </summary>
        public decimal TotalCashDiscount
        {
            set
            {
                _TotalCashDiscount = value;
                OnPropertyChanged(nameof(TotalCashDiscount));
            }
            get
            {
                return _TotalCashDiscount;
            }
        }

        private decimal _BlanceDueByCredit;
        /// <summary>
        /// Amount the SALE asks for: unpaid total plus its SVC fee.
        /// </summary>
        public decimal BlanceDueByCredit
        {
            set
            {
                _BlanceDueByCredit = value;
                OnPropertyChanged(nameof(BlanceDueByCredit));
            }
            get
            {
                return _BlanceDueByCredit;
            }
        }

        private decimal _BlanceDueByCash;
        /// <summary>
        /// Amount due in cash: grand total less cash discount and amount paid.
        /// </summary>
        public decimal BlanceDueByCash
        {
            set
            {
                _BlanceDueByCash = value;
                OnPropertyChanged(nameof(BlanceDueByCash));
            }
            get
            {
                return _BlanceDueByCash;
            }
        }

        private decimal _PAID;
        /// <summary>
        /// Amount already paid, read once from the ticket. Later partial payments change the
        /// ticket, not this value.
        /// </summary>
        public decimal PAID
        {
            set
            {
                _PAID = value;
                OnPropertyChanged(nameof(PAID));
            }
            get
            {
                return _PAID;
            }
        }

        public List<SaleReceiptPaymentDetail> SaleReceiptPaymentDetails
        {
            set
            {
                _SaleReceiptPaymentDetails = value;
                OnPropertyChanged(nameof(SaleReceiptPaymentDetails));
            }
            get
            {
                return _SaleReceiptPaymentDetails;
            }
        }

        private bool _VisibleListPAID;
        /// <summary>
        /// Shows the paid list when the ticket arrives with payment rows.
        /// </summary>
        public bool VisibleListPAID
        {
            set
            {
                _VisibleListPAID = value;
                OnPropertyChanged(nameof(VisibleListPAID));
            }
            get
            {
                return _VisibleListPAID;
            }
        }

        private string _PartyGratuityLable;
        /// <summary>
        /// Label for the party gratuity line, from ServiceChargeName.
        /// </summary>
        public string PartyGratuityLable
        {
            set
            {
                _PartyGratuityLable = value;
                OnPropertyChanged(nameof(PartyGratuityLable));
            }
            get
            {
                return _PartyGratuityLable;
            }
        }

        private string _AreaGratuityLable;
        /// <summary>
        /// Label for the area gratuity line, from GratuityName.
        /// </summary>
        public string AreaGratuityLable
        {
            set
            {
                _AreaGratuityLable = value;
                OnPropertyChanged(nameof(AreaGratuityLable));
            }
            get
            {
                return _AreaGratuityLable;
            }
        }

        public string AutoGratuityLabel
        {
            set
            {
                _AutoGratuityLabel = value;
                OnPropertyChanged(nameof(AutoGratuityLabel));
            }
            get
            {
                return _AutoGratuityLabel;
            }
        }

        private string _SVCFeeLable;
        /// <summary>
        /// SVC fee label. It is set only when the terminal provides a non-empty one.
        /// </summary>
        public string SVCFeeLable
        {
            set
            {
                _SVCFeeLable = value;
                OnPropertyChanged(nameof(SVCFeeLable));
            }
            get
            {
                return _SVCFeeLable;
            }
        }

        private string _MerchantFeeLable;
        /// <summary>
        /// Merchant fee label. It is set only when the terminal provides a non-empty one.
        /// </summary>
        public string MerchantFeeLable
        {
            set
            {
                _MerchantFeeLable = value;
                OnPropertyChanged(nameof(MerchantFeeLable));
            }
            get
            {
                return _MerchantFeeLable;
            }
        }

        #endregion
        #endregion
    }
}
