/*
 * Runs the payment screen for one sale receipt. InitializeAsync copies totals from a RootPayment
 * into bindable properties, works out the card and cash balances and the tip suggestions, and
 * about 1.5 seconds later starts a card sale by itself. Cash and CC Mobile each post a single
 * payment row to the receipt service. The card path (SaveCreditCard) creates the receipt when it
 * has no number, sends a SALE to the terminal service, stores the transaction, and then either
 * records a partial approval or opens the tip chooser. The tip buttons lead to the signature pad,
 * whose handlers save the signature and call SaveTipAsync, which adjusts the tip and finalizes the
 * receipt. Shared fields such as rootCurrent, RefNo, transactionCurrent and the popup flags carry
 * state from step to step, and most network work runs on background threads that block on task
 * results.
 */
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
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace SolroNia.ViewModels
{
    /// <summary>
    /// Every property setter here raises OnPropertyChanged with no equality check, so assigning the
    /// same value still notifies the view. Many of these setters are called from the background
    /// threads that the payment handlers start, not only from the UI thread.
    /// </summary>
    public class Payment_SOrder_NoTipInLineViewModel : ViewModelBase
    {
        /// <summary>
        /// Tạo receipt trên màn hình thanh toán
        /// </summary>
        private bool IsCreateReceiptOnPayment = false;
        /// <summary>
        /// Set to true once a receipt update succeeds: cash, CC Mobile, partial approval,
        /// SaveTipAsync or CloseTip. ButtonInforBackHome reads it to choose between undoing the
        /// visit through Back and the success navigation.
        /// </summary>
        private bool _paySuccess = false;
        /// <summary>
        /// Holds the entity that InitDataset_CreditCard_ForMerchant_TransactionDetail built most
        /// recently. Customer and store printouts copy it, DonePartialAmount reads its amounts, and
        /// SendMailReceipt attaches it to rootCurrent before opening the mail screen.
        /// </summary>
        private TransactionDetailEntity transactionDetailCurrent;
        /// <summary>
        /// Holds the transaction record returned by the merchant service after a SALE is saved. The
        /// tip ADJUST takes its RefNo and OrderID, and the no-tip finalize paths in SaveTipAsync
        /// and CloseTip pass it to InitDatasetForPayment.
        /// </summary>
        private TransactionDetail transactionCurrent;
        /// <summary>
        /// Holds the receipt lookup fetched by InitForPrint_SaleReceipt, or null when that lookup
        /// returned nothing.
        /// </summary>
        private RootFindReceipt resultReceiptCurrent;
        /// <summary>
        /// Guards the receipt fetch in InitForPrint_SaleReceipt. After the first successful fetch
        /// it stays true, and later sale-receipt prints reuse rootCurrent as it stands, including
        /// any changes made to it since.
        /// </summary>
        private bool _IsGetForPrint = false;
        /// <summary>
        /// When true, InitDatasetForCreditCard sends Forced as "1", and return code 100011 goes
        /// straight to Forced instead of showing the "Duplicate?" prompt. It is loaded from
        /// rootCurrent.IsForced at start and set by Forced and by confirming the duplicate alert.
        /// </summary>
        private bool ForcedDuplicate;
        private bool _IsVisibleSendMail;
        /// <summary>
        /// Counts the card SALE datasets that have been built. Only the first one, while the count
        /// is still 0, gets the PingFirstTime table; after that the count is 1 and no later request
        /// carries that table.
        /// </summary>
        private int GoPing;

        /// <summary>
        /// Set on the constructor's background task from AppSettings.ShowEmailReceiptAfterCC; the
        /// view uses it to offer the e-mail receipt.
        /// </summary>
        public bool IsVisibleSendMail
        {
            get => _IsVisibleSendMail;
            set
            {
                _IsVisibleSendMail = value;
                OnPropertyChanged(nameof(IsVisibleSendMail));
            }
        }

        #region Constructors

        /// <summary>
        /// Commands are created synchronously so the bindings find them at once. The labels, the
        /// terminal info and receiptService are filled on a thread-pool task, so they are not yet
        /// set when the constructor returns.
        /// </summary>
        public Payment_SOrder_NoTipInLineViewModel(INavigationService navigationService, IDialogService dialogService) : base(navigationService, dialogService)
{
            InitCommand();
            Task.Run(() =>
            {
                // Writes the backing field directly, so no change notice is raised for this first
                // value of LoginName.
                _LoginName = AppSettings.Employee?.EmployeeFirstName;
                AutoGratuityLabel = AppSettings.AutoGratuityName;
                PartyGratuityLable = AppSettings.ServiceChargeName;
                AreaGratuityLable = AppSettings.GratuityName;

                #region Terminal Infor

                // InitTerminalInfo runs when TerminalInfo is null, so that the label reads below
                // find an object. The fee percentages and IP address that the rest of the class
                // reads from TerminalInfo depend on this too.
                if (AppSettings.TerminalInfo == null)
                {
                    AppSettings.InitTerminalInfo();
                }
                // When the terminal has no custom text, SVCFeeLable and MerchantFeeLable keep
                // their earlier values, which are null unless set before.
                if (!string.IsNullOrEmpty(AppSettings.TerminalInfo.SVCFeeLable))
                {
                    SVCFeeLable = AppSettings.TerminalInfo.SVCFeeLable;
                }
                if (!string.IsNullOrEmpty(AppSettings.TerminalInfo.MerchantFeeLable))
                {
                    MerchantFeeLable = AppSettings.TerminalInfo.MerchantFeeLable;
                }

                #endregion

                #region
                IsVisibleSendMail = AppSettings.ShowEmailReceiptAfterCC;
                receiptService = new ReceiptService();
                #endregion
            });
        }
        #endregion

        
        #region Commands

        /// <summary>
        /// The view binds to these commands, and InitCommand wires each one to a private handler.
        /// OnDispose sets many of them back to null before the screen is left.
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
        #endregion Commands

        #region Properties


        private string _LoginName;
        public string LoginName
        {
            get => _LoginName;
            set
            {
                _LoginName = value;
                OnPropertyChanged(nameof(LoginName));
            }
        }

        /// <summary>
        /// Cleared at the start of every SaveCreditCard. It is set to a note only when return code
        /// 100011 carries the same RefNo as the invoice number, so the sale is treated as approved
        /// by an earlier attempt.
        /// </summary>
        private string _ApprovedPrevious;
        public string ApprovedPrevious
        {
            get => _ApprovedPrevious;
            set
            {
                _ApprovedPrevious = value;
                OnPropertyChanged(nameof(ApprovedPrevious));
            }
        }

        #region Thông tin hóa đơn
        /// <summary>
        /// Found in InitializeAsync by matching the receipt's TableID in
        /// QOrderDBStatic.ListAllTable. It stays null when the receipt has no table, the cache is
        /// null, or nothing matches. It is printed in the sale receipt ParamsInfo row.
        /// </summary>
        private string _TableName;
        public string TableName
        {
            get => _TableName;
            set
            {
                _TableName = value;
                OnPropertyChanged(nameof(TableName));
            }
        }
        #region Final
        /// <summary>
        /// The amount shown as about to be charged. It is BlanceDueByCredit, plus TipMoney while a
        /// tip is chosen, or the authorized amount after a partial approval. With a balance of
        /// 82.40 and a 5.00 tip it reads 87.40.
        /// </summary>
        private decimal _TotalFinalAmount;
        public decimal TotalFinalAmount
        {
            get => _TotalFinalAmount;
            set
            {
                _TotalFinalAmount = value;
                OnPropertyChanged(nameof(TotalFinalAmount));
            }
        }
        /// <summary>
        /// Total plus TotalSVCFee, set in InitializeAsync. SaveTipAsync adds the tip to it for
        /// Total_Include_Tip, and the partial-approval message quotes it as the full total.
        /// </summary>
        private decimal _TotalFinalTotal;
        public decimal TotalFinalTotal
        {
            get => _TotalFinalTotal;
            set
            {
                _TotalFinalTotal = value;
                OnPropertyChanged(nameof(TotalFinalTotal));
            }
        }
        #endregion Final
        /// <summary>
        /// Derived in InitializeAsync by taking the fees and tax back out of Total and adding the
        /// discount back. The transaction record stores it as SubTotal.
        /// </summary>
        private decimal _TotalSubTotal;
        public decimal TotalSubTotal
        {
            get => _TotalSubTotal;
            set
            {
                _TotalSubTotal = value;
                OnPropertyChanged(nameof(TotalSubTotal));
            }
        }
        private decimal _TotalDiscount;
        public decimal TotalDiscount
        {
            get => _TotalDiscount;
            set
            {
                _TotalDiscount = value;
                OnPropertyChanged(nameof(TotalDiscount));
            }
        }
        /// <summary>
        /// The receipt's ServiceFee plus its ExtraFeeAmount. It goes into the transaction record's
        /// ServiceCharge and into the printed ExtraFee sum.
        /// </summary>
        private decimal _TotalServiceFee;
        public decimal TotalServiceFee
        {
            get => _TotalServiceFee;
            set
            {
                _TotalServiceFee = value;
                OnPropertyChanged(nameof(TotalServiceFee));
            }
        }

        private decimal _TotalArea;
        public decimal TotalArea
        {
            get => _TotalArea;
            set
            {
                _TotalArea = value;
                OnPropertyChanged(nameof(TotalArea));
            }
        }
        private decimal _TotalParty;
        public decimal TotalParty
        {
            get => _TotalParty;
            set
            {
                _TotalParty = value;
                OnPropertyChanged(nameof(TotalParty));
            }
        }
        private decimal _TotalAutoGratuity;
        public decimal TotalAutoGratuity
        {
            get => _TotalAutoGratuity;
            set
            {
                _TotalAutoGratuity = value;
                OnPropertyChanged(nameof(TotalAutoGratuity));
            }
        }
        private decimal _TotalTax;
        public decimal TotalTax
        {
            get => _TotalTax;
            set
            {
                _TotalTax = value;
                OnPropertyChanged(nameof(TotalTax));
            }
        }
        private decimal _Total;
        public decimal Total
        {
            get => _Total;
            set
            {
                _Total = value;
                OnPropertyChanged(nameof(Total));
            }
        }

        /// <summary>
        /// Starts as the receipt's SVCFeeAmount. When earlier payments exist, InitializeAsync
        /// recomputes it, and the transaction record copies it as SVCFee.
        /// </summary>
        private decimal _TotalSVCFee;
        public decimal TotalSVCFee
        {
            get => _TotalSVCFee;
            set
            {
                _TotalSVCFee = value;
                OnPropertyChanged(nameof(TotalSVCFee));
            }
        }
        /// <summary>
        /// Subtracted only from BlanceDueByCash, so a cash or CC Mobile payment is cheaper than a
        /// card payment by this amount.
        /// </summary>
        private decimal _TotalCashDiscount;
        public decimal TotalCashDiscount
        {
            get => _TotalCashDiscount;
            set
            {
                _TotalCashDiscount = value;
                OnPropertyChanged(nameof(TotalCashDiscount));
            }
        }
        /// <summary>
        /// The remaining balance plus the terminal SVCFee percent of it, rounded to cents. With
        /// Total 100.00, PAID 20.00 and SVCFee 3 it is 80.00 + 2.40 = 82.40. Every SALE, ADJUST and
        /// VOID request built here sends it as AmountPurchase.
        /// </summary>
        private decimal _BlanceDueByCredit;
        public decimal BlanceDueByCredit
        {
            get => _BlanceDueByCredit;
            set
            {
                _BlanceDueByCredit = value;
                OnPropertyChanged(nameof(BlanceDueByCredit));
            }
        }
        /// <summary>
        /// TotalFinalTotal minus TotalCashDiscount minus PAID. It is the tendered amount on cash
        /// and CC Mobile rows, and the sale receipt prints it as both tendered and change.
        /// </summary>
        private decimal _BlanceDueByCash;
        public decimal BlanceDueByCash
        {
            get => _BlanceDueByCash;
            set
            {
                _BlanceDueByCash = value;
                OnPropertyChanged(nameof(BlanceDueByCash));
            }
        }
        /// <summary>
        /// The amount already paid on the receipt when the screen opened. It is set only in
        /// InitializeAsync, so payments made on this screen do not change it.
        /// </summary>
        private decimal _PAID;
        public decimal PAID
        {
            get => _PAID;
            set
            {
                _PAID = value;
                OnPropertyChanged(nameof(PAID));
            }
        }

        /// <summary>
        /// After InitializeAsync this is the same list object as
        /// rootCurrent.SaleReceiptPaymentDetails. Rows that InitDatasetForPayment removes from or
        /// adds to that list therefore show up here without a change notice, until rootCurrent's
        /// list is replaced.
        /// </summary>
        private List<SaleReceiptPaymentDetail> _SaleReceiptPaymentDetails = new List<SaleReceiptPaymentDetail>();
        public List<SaleReceiptPaymentDetail> SaleReceiptPaymentDetails
        {
            get => _SaleReceiptPaymentDetails;
            set
            {
                _SaleReceiptPaymentDetails = value;
                OnPropertyChanged(nameof(SaleReceiptPaymentDetails));
            }
        }

        /// <summary>
        /// Turned on when the receipt already has at least one payment row; nothing here turns it
        /// off again.
        /// </summary>
        private bool _VisibleListPAID;
        public bool VisibleListPAID
        {
            get => _VisibleListPAID;
            set
            {
                _VisibleListPAID = value;
                OnPropertyChanged(nameof(VisibleListPAID));
            }
        }

        /// <summary>
        /// The three gratuity labels are copied from AppSettings in the constructor: the party
        /// label from ServiceChargeName, the area label from GratuityName and the auto label from
        /// AutoGratuityName.
        /// </summary>
        private string _PartyGratuityLable;
        public string PartyGratuityLable
        {
            get => _PartyGratuityLable;
            set
            {
                _PartyGratuityLable = value;
                OnPropertyChanged(nameof(PartyGratuityLable));
            }
        }
        private string _AreaGratuityLable;
        public string AreaGratuityLable
        {
            get => _AreaGratuityLable;
            set
            {
                _AreaGratuityLable = value;
                OnPropertyChanged(nameof(AreaGratuityLable));
            }
        }
        private string _AutoGratuityLabel = string.Empty;
        public string AutoGratuityLabel
        {
            get => _AutoGratuityLabel;
            set
            {
                _AutoGratuityLabel = value;
                OnPropertyChanged(nameof(AutoGratuityLabel));
            }
        }

        /// <summary>
        /// Both fee labels come from TerminalInfo and are applied only when the terminal text is
        /// non-empty.
        /// </summary>
        private string _SVCFeeLable;
        public string SVCFeeLable
        {
            get => _SVCFeeLable;
            set
            {
                _SVCFeeLable = value;
                OnPropertyChanged(nameof(SVCFeeLable));
            }
        }
        private string _MerchantFeeLable;
        public string MerchantFeeLable
        {
            get => _MerchantFeeLable;
            set
            {
                _MerchantFeeLable = value;
                OnPropertyChanged(nameof(MerchantFeeLable));
            }
        }
        #endregion

        #region Thông tin TIP
        /// <summary>
        /// The custom-tip keypad. CustomTip opens it, and BackTip and BackShowSignaturePad close
        /// it.
        /// </summary>
        private bool _popupShowTipVisible = false;
        public bool popupShowTipVisible
        {
            get => _popupShowTipVisible;
            set
            {
                _popupShowTipVisible = value;
                OnPropertyChanged(nameof(popupShowTipVisible));
            }
        }

        /// <summary>
        /// The suggested-tip chooser. It opens after a full card approval or after an approval
        /// accepted from an earlier attempt. ShowSignature hides it when the signature pad opens
        /// and shows it again when the pad is closed with false.
        /// </summary>
        private bool _popupShowTipPerCentVisible = false;
        public bool popupShowTipPerCentVisible
        {
            get => _popupShowTipPerCentVisible;
            set
            {
                _popupShowTipPerCentVisible = value;
                OnPropertyChanged(nameof(popupShowTipPerCentVisible));
            }
        }

        /// <summary>
        /// Each of the four suggestion buttons becomes visible only when its configured entry
        /// parses to a value above zero. Entries beyond the fourth are ignored.
        /// </summary>
        private bool _TipSuggest1Visible = false;
        public bool TipSuggest1Visible
        {
            get => _TipSuggest1Visible;
            set
            {
                _TipSuggest1Visible = value;
                OnPropertyChanged(nameof(TipSuggest1Visible));
            }
        }

        private bool _TipSuggest2Visible = false;
        public bool TipSuggest2Visible
        {
            get => _TipSuggest2Visible;
            set
            {
                _TipSuggest2Visible = value;
                OnPropertyChanged(nameof(TipSuggest2Visible));
            }
        }
        private bool _TipSuggest3Visible = false;
        public bool TipSuggest3Visible
        {
            get => _TipSuggest3Visible;
            set
            {
                _TipSuggest3Visible = value;
                OnPropertyChanged(nameof(TipSuggest3Visible));
            }
        }
        private bool _TipSuggest4Visible = false;
        public bool TipSuggest4Visible
        {
            get => _TipSuggest4Visible;
            set
            {
                _TipSuggest4Visible = value;
                OnPropertyChanged(nameof(TipSuggest4Visible));
            }
        }

        /// <summary>
        /// The percentage behind button 1 in percent mode. It stays 0 in fixed-amount mode, where
        /// only TipSuggest1Value is set.
        /// </summary>
        private decimal _TipSuggest1;
        public decimal TipSuggest1
        {
            get => _TipSuggest1;
            set
            {
                _TipSuggest1 = value;
                OnPropertyChanged(nameof(TipSuggest1));
            }
        }
        private decimal _TipSuggest2;
        public decimal TipSuggest2
        {
            get => _TipSuggest2;
            set
            {
                _TipSuggest2 = value;
                OnPropertyChanged(nameof(TipSuggest2));
            }
        }
        private decimal _TipSuggest3;
        public decimal TipSuggest3
        {
            get => _TipSuggest3;
            set
            {
                _TipSuggest3 = value;
                OnPropertyChanged(nameof(TipSuggest3));
            }
        }
        private decimal _TipSuggest4;
        public decimal TipSuggest4
        {
            get => _TipSuggest4;
            set
            {
                _TipSuggest4 = value;
                OnPropertyChanged(nameof(TipSuggest4));
            }
        }

        /// <summary>
        /// The money the button puts into TipMoney. In fixed-amount mode this is the configured
        /// amount; in percent mode it is the rounded percentage of the tip base worked out in
        /// InitializeAsync.
        /// </summary>
        private decimal _TipSuggest1Value;
        public decimal TipSuggest1Value
        {
            get => _TipSuggest1Value;
            set
            {
                _TipSuggest1Value = value;
                OnPropertyChanged(nameof(TipSuggest1Value));
            }
        }
        private decimal _TipSuggest2Value;
        public decimal TipSuggest2Value
        {
            get => _TipSuggest2Value;
            set
            {
                _TipSuggest2Value = value;
                OnPropertyChanged(nameof(TipSuggest2Value));
            }
        }
        private decimal _TipSuggest3Value;
        public decimal TipSuggest3Value
        {
            get => _TipSuggest3Value;
            set
            {
                _TipSuggest3Value = value;
                OnPropertyChanged(nameof(TipSuggest3Value));
            }
        }
        private decimal _TipSuggest4Value;
        public decimal TipSuggest4Value
        {
            get => _TipSuggest4Value;
            set
            {
                _TipSuggest4Value = value;
                OnPropertyChanged(nameof(TipSuggest4Value));
            }
        }

        /// <summary>
        /// Display text for the keypad, formatted as currency in the current culture. InputTip
        /// rebuilds TipMoney from the digits of this text, so the format must stay a plain digit
        /// string with a currency sign and a decimal point.
        /// </summary>
        private string _TipString = "$0.00";
        public string TipString
        {
            get => _TipString;
            set
            {
                _TipString = value;
                OnPropertyChanged(nameof(TipString));
            }
        }

        /// <summary>
        /// The tip for the card payment. It is added into TotalFinalAmount, sent as TipAmount on
        /// terminal requests, and stored as Gratuity on the payment row. When it is above zero,
        /// SaveTipAsync runs an ADJUST on the terminal before finalizing.
        /// </summary>
        private decimal _TipMoney;
        public decimal TipMoney
        {
            get => _TipMoney;
            set
            {
                _TipMoney = value;
                OnPropertyChanged(nameof(TipMoney));
            }
        }
        /// <summary>
        /// Set by SaveCreditCard from TipMoney, so the card popup shows a tip line only when a tip
        /// is present.
        /// </summary>
        private bool _TipMoneyVisible;
        public bool TipMoneyVisible
        {
            get => _TipMoneyVisible;
            set
            {
                _TipMoneyVisible = value;
                OnPropertyChanged(nameof(TipMoneyVisible));
            }
        }
        /// <summary>
        /// Exactly one of the percent and amount modes is turned on by InitializeAsync, depending
        /// on the fixed-amount setting and threshold.
        /// </summary>
        private bool _TipSuggestsPercentVisible;
        public bool TipSuggestsPercentVisible
        {
            get => _TipSuggestsPercentVisible;
            set
            {
                _TipSuggestsPercentVisible = value;
                OnPropertyChanged(nameof(TipSuggestsPercentVisible));
            }
        }
        private bool _TipSuggestsAmountVisible;
        public bool TipSuggestsAmountVisible
        {
            get => _TipSuggestsAmountVisible;
            set
            {
                _TipSuggestsAmountVisible = value;
                OnPropertyChanged(nameof(TipSuggestsAmountVisible));
            }
        }
        /// <summary>
        /// ShowNoTipButton and HideNoTipButton are always opposite, both taken from
        /// AppSettings.HideNoTipButton, so the view can bind to whichever it needs.
        /// </summary>
        private bool _ShowNoTipButton;
        public bool ShowNoTipButton
        {
            get => _ShowNoTipButton;
            set
            {
                _ShowNoTipButton = value;
                OnPropertyChanged(nameof(ShowNoTipButton));
            }
        }
        private bool _HideNoTipButton;
        public bool HideNoTipButton
        {
            get => _HideNoTipButton;
            set
            {
                _HideNoTipButton = value;
                OnPropertyChanged(nameof(HideNoTipButton));
            }
        }

        /// <summary>
        /// ShowSignature switches this pad against the tip chooser; SaveTipAsync and the
        /// partial-approval path close it.
        /// </summary>
        private bool _popupShowSignaturePadVisible = false;
        public bool popupShowSignaturePadVisible
        {
            get => _popupShowSignaturePadVisible;
            set
            {
                _popupShowSignaturePadVisible = value;
                OnPropertyChanged(nameof(popupShowSignaturePadVisible));
            }
        }

        /// <summary>
        /// Reads like "($82.40 + $5.00 tip)" when a tip is chosen and is empty otherwise.
        /// ShowSignature sets it each time the pad is toggled.
        /// </summary>
        private string _TitleDetailSignaturePad = string.Empty;
        public string TitleDetailSignaturePad
        {
            get => _TitleDetailSignaturePad;
            set
            {
                _TitleDetailSignaturePad = value;
                OnPropertyChanged(nameof(TitleDetailSignaturePad));
            }
        }
        /// <summary>
        /// The card holder name returned by the terminal for the SALE or the tip ADJUST.
        /// </summary>
        private string _CustomerName  = string.Empty;
        public string CustomerName
        {
            get => _CustomerName;
            set
            {
                _CustomerName = value;
                OnPropertyChanged(nameof(CustomerName));
            }
        }

        #endregion

        #region Thông tin CC
        /// <summary>
        /// Shown while SaveCreditCard works. Its thread hides it again on the UI thread at the end,
        /// unless that thread returned early.
        /// </summary>
        private bool _popupShowCreditCardVisible;
        public bool popupShowCreditCardVisible
        {
            get => _popupShowCreditCardVisible;
            set
            {
                _popupShowCreditCardVisible = value;
                OnPropertyChanged(nameof(popupShowCreditCardVisible));
            }
        }
        /// <summary>
        /// Shown during the tip ADJUST in SaveTipAsync and hidden when that step ends or fails.
        /// </summary>
        private bool _popupShowCreditWaitingVisible;
        public bool popupShowCreditWaitingVisible
        {
            get => _popupShowCreditWaitingVisible;
            set
            {
                _popupShowCreditWaitingVisible = value;
                OnPropertyChanged(nameof(popupShowCreditWaitingVisible));
            }
        }
        private bool _popupShowCreditWaitingVOIDVisible;
        public bool popupShowCreditWaitingVOIDVisible
        {
            get => _popupShowCreditWaitingVOIDVisible;
            set
            {
                _popupShowCreditWaitingVOIDVisible = value;
                OnPropertyChanged(nameof(popupShowCreditWaitingVOIDVisible));
            }
        }

        private string _TitleVoidTransaction;
        public string TitleVoidTransaction
        {
            get => _TitleVoidTransaction;
            set
            {
                _TitleVoidTransaction = value;
                OnPropertyChanged(nameof(TitleVoidTransaction));
            }
        }

        /// <summary>
        /// Shown by SaveCreditCard when the card covered less than the balance. DonePartialAmount
        /// hides it and moves on to the completed panel.
        /// </summary>
        private bool _popupShowApprovedPartialAmountVisible = false;
        public bool popupShowApprovedPartialAmountVisible
        {
            get => _popupShowApprovedPartialAmountVisible;
            set
            {
                _popupShowApprovedPartialAmountVisible = value;
                OnPropertyChanged(nameof(popupShowApprovedPartialAmountVisible));
            }
        }
        private bool _popupShowDuplicateTransactionVisible = false;
        public bool popupShowDuplicateTransactionVisible
        {
            get => _popupShowDuplicateTransactionVisible;
            set
            {
                _popupShowDuplicateTransactionVisible = value;
                OnPropertyChanged(nameof(popupShowDuplicateTransactionVisible));
            }
        }
        /// <summary>
        /// CreditCard hides this popup before it starts a new card attempt.
        /// </summary>
        private bool _popupShowInforCreditCardErrorVisible;
        public bool popupShowInforCreditCardErrorVisible
        {
            get => _popupShowInforCreditCardErrorVisible;
            set
            {
                _popupShowInforCreditCardErrorVisible = value;
                OnPropertyChanged(nameof(popupShowInforCreditCardErrorVisible));
            }
        }

        /// <summary>
        /// Shown when the tip ADJUST is declined or its record cannot be saved. AddTipContinue
        /// hides it and retries SaveTipAsync; CloseTip finalizes without a tip and hides it.
        /// </summary>
        private bool _popupShowInforTIPErrorVisible;
        public bool popupShowInforTIPErrorVisible
        {
            get => _popupShowInforTIPErrorVisible;
            set
            {
                _popupShowInforTIPErrorVisible = value;
                OnPropertyChanged(nameof(popupShowInforTIPErrorVisible));
            }
        }

        /// <summary>
        /// Shown when the transaction record or the receipt update fails, including after the
        /// automatic re-login retry.
        /// </summary>
        private bool _popupShowInforErrorVisible;
        public bool popupShowInforErrorVisible
        {
            get => _popupShowInforErrorVisible;
            set
            {
                _popupShowInforErrorVisible = value;
                OnPropertyChanged(nameof(popupShowInforErrorVisible));
            }
        }
        #endregion Thông tin CC

        #region Failed and Alerts Payment
        /// <summary>
        /// The full-screen alert for terminal errors, timeouts and duplicate charges. The two
        /// ShowAndHide methods toggle it, and CallBackSaveCreditCard, Forced and
        /// ButtonInforBackHome hide it before going on.
        /// </summary>
        private bool _DisplayFullScreenAlertVisible = false;
        public bool DisplayFullScreenAlertVisible
        {
            get => _DisplayFullScreenAlertVisible;
            set
            {
                _DisplayFullScreenAlertVisible = value;
                OnPropertyChanged(nameof(DisplayFullScreenAlertVisible));
            }
        }
        /// <summary>
        /// BgHeaderAlertView and IconAlertView are chosen per message type by the two ShowAndHide
        /// methods.
        /// </summary>
        private Color _BgHeaderAlertView;
        public Color BgHeaderAlertView
        {
            get => _BgHeaderAlertView;
            set
            {
                _BgHeaderAlertView = value;
                OnPropertyChanged(nameof(BgHeaderAlertView));
            }
        }
        private ImageSource iconAlertView;
        public ImageSource IconAlertView
        {
            get => iconAlertView;
            set
            {
                iconAlertView = value;
                OnPropertyChanged(nameof(IconAlertView));
            }
        }
        /// <summary>
        /// The shared title for the full-screen alert and the error popups. CallBackSaveCreditCard
        /// compares it with "Duplicate?" to decide whether the retry is forced, so that text has to
        /// stay identical to the one SaveCreditCard sets.
        /// </summary>
        private string _TitleInforError;
        public string TitleInforError
        {
            get => _TitleInforError;
            set
            {
                _TitleInforError = value;
                OnPropertyChanged(nameof(TitleInforError));
            }
        }
        private string _SubTitleInforError;
        public string SubTitleInforError
        {
            get => _SubTitleInforError;
            set
            {
                _SubTitleInforError = value;
                OnPropertyChanged(nameof(SubTitleInforError));
            }
        }
        private string _DescriptionInforError;
        public string DescriptionInforError
        {
            get => _DescriptionInforError;
            set
            {
                _DescriptionInforError = value;
                OnPropertyChanged(nameof(DescriptionInforError));
            }
        }
        /// <summary>
        /// CancelBtnAlert and OKBtnAlert carry the alert's button captions, such as "Retry" or
        /// "Continue to charge" with the amount. They are cleared whenever the alert is dismissed
        /// through this class.
        /// </summary>
        private string _CancelBtnAlert;
        public string CancelBtnAlert 
        {
            get => _CancelBtnAlert;
            set
            {
                _CancelBtnAlert = value;
                OnPropertyChanged(nameof(CancelBtnAlert));
            }
        }

        private string _OKBtnAlert;
        public string OKBtnAlert
        {
            get => _OKBtnAlert;
            set
            {
                _OKBtnAlert = value;
                OnPropertyChanged(nameof(OKBtnAlert));
            }
        }

        /// <summary>
        /// IsOneButton and IsTwoButtons are always set as an opposite pair by the two ShowAndHide
        /// methods; the two-button layout is the default.
        /// </summary>
        private bool _IsOneButton;
        public bool IsOneButton
        {
            get => _IsOneButton;
            set
            {
                _IsOneButton = value;
                OnPropertyChanged(nameof(IsOneButton));
            }
        }

        private bool _IsTwoButtons = true;
        public bool IsTwoButtons
        {
            get => _IsTwoButtons;
            set
            {
                _IsTwoButtons = value;
                OnPropertyChanged(nameof(IsTwoButtons));
            }
        }

        private eMessage _typeEmessage;
        public eMessage TypeEmessage
        {
            get => _typeEmessage;
            set
            {
                _typeEmessage = value;
                OnPropertyChanged(nameof(TypeEmessage));
            }
        }


        #endregion Failed and Alerts Payment

        #region Tiền mặt,CCMobile
        /// <summary>
        /// The completed panel after a card payment. SaveTipAsync, CloseTip and DonePartialAmount
        /// show it.
        /// </summary>
        private bool _popupShowInforCreditCardVisible = false;
        public bool popupShowInforCreditCardVisible
        {
            get => _popupShowInforCreditCardVisible;
            set
            {
                _popupShowInforCreditCardVisible = value;
                OnPropertyChanged(nameof(popupShowInforCreditCardVisible));
            }
        }

        /// <summary>
        /// The completed panel for Cash and CC Mobile, shown only when their receipt update
        /// succeeds.
        /// </summary>
        private bool _popupShowInforCash_CCMobileVisible = false;
        public bool popupShowInforCash_CCMobileVisible
        {
            get => _popupShowInforCash_CCMobileVisible;
            set
            {
                _popupShowInforCash_CCMobileVisible = value;
                OnPropertyChanged(nameof(popupShowInforCash_CCMobileVisible));
            }
        }

        /// <summary>
        /// Has no field of its own. TenderVisible's setter raises the change notice for it, so the
        /// view updates both when DonePartialAmount shows the tender line.
        /// </summary>
        public bool TotalVisible
        {
            get => !TenderVisible;
        }

        private bool _TenderVisible;
        public bool TenderVisible
        {
            get => _TenderVisible;
            set
            {
                _TenderVisible = value;
                OnPropertyChanged(nameof(TenderVisible));
                OnPropertyChanged(nameof(TotalVisible));
            }
        }

        /// <summary>
        /// Holds the card amount from the partial approval, set by DonePartialAmount.
        /// </summary>
        private decimal _TenderAmount;
        public decimal TenderAmount
        {
            get => _TenderAmount;
            set
            {
                _TenderAmount = value;
                OnPropertyChanged(nameof(TenderAmount));
            }
        }
        /// <summary>
        /// Total plus the merchant fee on the authorized amount, set by DonePartialAmount.
        /// </summary>
        private decimal _Total_TenderAmount;
        public decimal Total_TenderAmount
        {
            get => _Total_TenderAmount;
            set
            {
                _Total_TenderAmount = value;
                OnPropertyChanged(nameof(Total_TenderAmount));
            }
        }

        /// <summary>
        /// Set at the start of SaveTipAsync to TotalFinalTotal plus TipMoney.
        /// </summary>
        private decimal _Total_Include_Tip;
        public decimal Total_Include_Tip
        {
            get => _Total_Include_Tip;
            set
            {
                _Total_Include_Tip = value;
                OnPropertyChanged(nameof(Total_Include_Tip));
            }
        }
        #endregion
        #endregion Properties

        #region Variables
        /// <summary>
        /// The RootPayment passed to InitializeAsync. Most methods read and change its saleReceipts
        /// header, detail lists and payment rows in place. InitForPrint_SaleReceipt and
        /// InitAgainReceipt replace those parts with fresh copies from receiptService.
        /// </summary>
        private RootPayment rootCurrent;

        /// <summary>
        /// Each request helper writes these three fields and then passes them to the service, so
        /// they hold the values of the latest request.
        /// </summary>
        private string sTargetFacade = string.Empty;
        private string sTargetAction = string.Empty;
        private string dsParamsNew = String.Empty;
        /// <summary>
        /// Filled when a receipt is created on this screen; SaveCreditCard otherwise copies it from
        /// rootCurrent before the card sale.
        /// </summary>
        private string SaleReceiptID = string.Empty;
        /// <summary>
        /// Taken from the receipt at start or from a receipt created here. Error titles pad it to
        /// six digits, so "42" shows as "000042".
        /// </summary>
        private string SaleReceiptNumber = string.Empty;
        /// <summary>
        /// The ID of the transaction entity built most recently. The signature save joins it with
        /// the terminal serial to name the image, and uses a new GUID when it is empty.
        /// </summary>
        private string TransactionDetailID = string.Empty;
        /// <summary>
        /// The reference shared by the SALE, ADJUST, VOID and incomplete-transaction requests. It
        /// is taken from the receipt, or made from the clock as HHmmssff, so 14:05:09.27 gives
        /// "14050927".
        /// </summary>
        private string RefNo = string.Empty;
        /// <summary>
        /// The GUID given to the transaction entity when it is inserted. The tip ADJUST builds its
        /// update with this same ID, so the record inserted after the sale is the one updated.
        /// </summary>
        private string TransactionID = string.Empty;
        private ReceiptService receiptService;
        /// <summary>
        /// Set by PrintReceipt (true) or NoReceipt (false) just before SaveTipAsync. When it is
        /// true, a successful finalize prints the sale and customer receipts.
        /// </summary>
        private bool GoPrint;
        private int retryPingIP;
        #endregion

        #region Init Command
        /// <summary>
        /// Each command is created only when its property is null, so existing instances are kept;
        /// the constructor is the only caller.
        /// </summary>
        private void InitCommand()
        {
            #region Main
            if (BackCommand == null)
            {
                BackCommand = new Command(Back);
            }
            if (CashCommand == null)
            {
                CashCommand = new Command(Cash);
            }
            if (CreditCardCommand == null)
            {
                CreditCardCommand = new Command(CreditCard);
            }
            if (CCMobileCommand == null)
            {
                CCMobileCommand = new Command(CCMobile);
            }
            if (ForcedCommand == null)
            {
                ForcedCommand = new Command(Forced);
            }

            if (DonePartialAmountCommand == null)
            {
                DonePartialAmountCommand = new Command(DonePartialAmount);
            }
            if (BackTipCommand == null)
            {
                BackTipCommand = new Command(BackTip);
            }
            if (NextTipCommand == null)
            {
                NextTipCommand = new Command(NextTip);
            }
            if (InputTipCommand == null)
            {
                InputTipCommand = new Command(InputTip);
            }
            if (NoTipCommand == null)
            {
                NoTipCommand = new Command(NoTip);
            }
            if (CustomTipCommand == null)
            {
                CustomTipCommand = new Command(CustomTip);
            }
            if (BackTipPerCentCommand == null)
            {
                BackTipPerCentCommand = new Command(BackTipPerCent);
            }
            if (Suggest1Command == null)
            {
                Suggest1Command = new Command(Suggest1);
            }
            if (Suggest2Command == null)
            {
                Suggest2Command = new Command(Suggest2);
            }
            if (Suggest3Command == null)
            {
                Suggest3Command = new Command(Suggest3);
            }
            if (Suggest4Command == null)
            {
                Suggest4Command = new Command(Suggest4);
            }
            
            if (ButtonInforBackHomeCommand == null)
            {
                ButtonInforBackHomeCommand = new Command(ButtonInforBackHome);
            }
            if (AddTipContinueCommand == null)
            {
                AddTipContinueCommand = new Command(AddTipContinue);
            }
            if (PrintSaleReceiptCommand == null)
            {
                PrintSaleReceiptCommand = new Command(PrintSaleReceipt);
            }
            if (PrintStoreReceiptCommand == null)
            {
                PrintStoreReceiptCommand = new Command(PrintStoreReceipt);
            }
            if (PrintCustomerReceiptCommand == null)
            {
                PrintCustomerReceiptCommand = new Command(PrintCustomerReceipt);
            }
            if (BackShowSignaturePadCommand == null)
            {
                BackShowSignaturePadCommand = new Command(BackShowSignaturePad);
            }

            if (CloseTipCommand == null)
            {
                CloseTipCommand = new Command(CloseTip);
            }
            if (SendMailReceiptCommand == null)
            {
                SendMailReceiptCommand = new Command(SendMailReceipt);
            }
            if (CallBackSaveCreditCardCommand == null)
            {
                CallBackSaveCreditCardCommand = new Command(CallBackSaveCreditCard);
            }
            #endregion Main
        }
        #endregion Init Command

        #region Custom Methods

        /// <summary>
        /// Fills the screen from a RootPayment; data that is not a RootPayment with saleReceipts
        /// leaves everything untouched. Exceptions are logged, and the base task is returned either
        /// way. When setup succeeds, a pool task waits 1.5 seconds and calls SaveCreditCard, so
        /// opening the screen starts a card sale with no button press.
        /// </summary>
        public override Task InitializeAsync(object data)
        {
            try
            {
                rootCurrent = data as RootPayment;
                if (rootCurrent != null && rootCurrent.saleReceipts != null)
                {
                    #region Inforamtions
                    SaleReceiptNumber = rootCurrent.saleReceipts.SaleReceiptNumber;
                    // SaveCreditCard returns at once while IsBusy is true. This flag is cleared on
                    // the main thread near the end of setup, before the delayed card sale runs.
                    IsBusy = true;
                    if (!string.IsNullOrEmpty(rootCurrent.saleReceipts.TableID))
                    {
                        // A null ListAllTable cache or a table with no match simply leaves
                        // TableName unset.
                        Table table = QOrderDBStatic.ListAllTable?.FirstOrDefault(o => o.TableID == rootCurrent.saleReceipts.TableID);
                        if (table != null)
                        {
                            TableName = table.TableName;
                        }
                    }
                    Total = rootCurrent.saleReceipts.TotalAmount;
                    TotalDiscount = rootCurrent.saleReceipts.TotalDiscountAmount;
                    TotalServiceFee = (rootCurrent.saleReceipts.ServiceFee + rootCurrent.saleReceipts.ExtraFeeAmount);
                    TotalTax = rootCurrent.saleReceipts.TaxAmount;
                    TotalArea = rootCurrent.saleReceipts.AreaFeeAmount;
                    TotalParty = rootCurrent.saleReceipts.PartyServiceFeeAmount;
                    TotalAutoGratuity = rootCurrent.saleReceipts.AutoGratuityAmount;
                    TotalSVCFee = rootCurrent.saleReceipts.SVCFeeAmount;
                    PAID = rootCurrent.saleReceipts.PaidAmount;
                    // With earlier payments, the fee is recomputed. It is the MerchantFee percent
                    // of the remaining balance plus the SVC fees already charged on earlier card
                    // rows (method 2). With Total 100.00, PAID 40.00, MerchantFee 3 and 1.20 in
                    // earlier card fees, this is 1.80 + 1.20 = 3.00, written to the header and to
                    // TotalSVCFee.
                    if (PAID > 0 && rootCurrent.SaleReceiptPaymentDetails != null && rootCurrent.SaleReceiptPaymentDetails.Count > 0)
                    {
                        decimal dsSalvQuanRandom = Math.Round((Total - PAID) * AppSettings.TerminalInfo.MerchantFee / 100, 2, MidpointRounding.AwayFromZero);
                        decimal dsMerchQuanRandom = rootCurrent.SaleReceiptPaymentDetails.Where(p => p.PaymentMethodID == 2).Sum(o => o.SVCFeeAmount);
                        rootCurrent.saleReceipts.SVCFeeAmount = dsMerchQuanRandom + dsSalvQuanRandom;
                        rootCurrent.saleReceipts.SVCFeePaidAmount = dsMerchQuanRandom + dsSalvQuanRandom;
                        TotalSVCFee = dsMerchQuanRandom + dsSalvQuanRandom;
                    }

                    // With Total 118.00, discount 5.00, service fees 10.00, no area, party or auto
                    // gratuity, and tax 8.00, the subtotal is 118 + 5 - 10 - 8 = 105.00.
                    TotalSubTotal = Total + TotalDiscount - TotalServiceFee - TotalArea - TotalParty - TotalAutoGratuity - TotalTax;
                    TotalFinalTotal = Total + TotalSVCFee;
                    TotalCashDiscount = rootCurrent.saleReceipts.CashDiscountAmount;
                    decimal balanceByCredit = Total - PAID;
                    // Rounded half away from zero to cents: 80.15 at 3 percent is 2.4045, which
                    // rounds to 2.40, and a raw 0.125 would round to 0.13.
                    decimal svcFee = Math.Round(balanceByCredit * AppSettings.TerminalInfo.SVCFee / 100, 2, MidpointRounding.AwayFromZero);
                    BlanceDueByCredit = balanceByCredit + svcFee;
                    // With TotalFinalTotal 103.00, a cash discount of 3.00 and PAID 20.00, the
                    // cash balance is 80.00.
                    BlanceDueByCash = TotalFinalTotal - TotalCashDiscount - PAID;
                    SaleReceiptPaymentDetails = rootCurrent.SaleReceiptPaymentDetails;
                    if (SaleReceiptPaymentDetails != null && SaleReceiptPaymentDetails.Count > 0)
                    {
                        VisibleListPAID = true;
                    }
                    // The first amount shown is the card balance with no tip.
                    TotalFinalAmount = BlanceDueByCredit;
                    #endregion Inforamtions

                    #region TIP

                    ShowNoTipButton = !AppSettings.HideNoTipButton;
                    HideNoTipButton = AppSettings.HideNoTipButton;
                    // Fixed amounts are used only when the setting is on and
                    // SuggestedTipsAmountValue is above Total. With a threshold of 20, a Total of
                    // 15.00 gets amount buttons, while a Total of 20.00 or more falls back to
                    // percentages.
                    if (AppSettings.IsUseSuggestedTipsAmount && AppSettings.SuggestedTipsAmountValue > Total)
                    {
                        TipSuggestsAmountVisible = true;
                        TipSuggestsPercentVisible = false;
                        if (!string.IsNullOrEmpty(AppSettings.CCSuggestedTipsAmount))
                        {
                            // The configuration string is split on commas and its first four
                            // entries are read. decimal.TryParse uses the current culture and sets
                            // tip to 0 when an entry does not parse, so that button stays hidden.
                            List<string> lstTip = AppSettings.CCSuggestedTipsAmount.Split(new char[] { ',' }).ToList();
                            if (lstTip != null)
                            {
                                decimal tip = 0;

                                if (lstTip.Count > 0)
                                {
                                    decimal.TryParse(lstTip[0], out tip);
                                    if (tip > 0)
                                    {
                                        TipSuggest1Visible = true;
                                        TipSuggest1Value = tip;
                                    }
                                }
                                if (lstTip.Count > 1)
                                {
                                    decimal.TryParse(lstTip[1], out tip);
                                    if (tip > 0)
                                    {
                                        TipSuggest2Visible = true;
                                        TipSuggest2Value = tip;
                                    }
                                }
                                if (lstTip.Count > 2)
                                {
                                    decimal.TryParse(lstTip[2], out tip);
                                    if (tip > 0)
                                    {
                                        TipSuggest3Visible = true;
                                        TipSuggest3Value = tip;
                                    }
                                }
                                if (lstTip.Count > 3)
                                {
                                    decimal.TryParse(lstTip[3], out tip);
                                    if (tip > 0)
                                    {
                                        TipSuggest4Visible = true;
                                        TipSuggest4Value = tip;
                                    }
                                }
                            }
                        }
                       
                    }
                    else
                    {
                        TipSuggestsAmountVisible = false;
                        TipSuggestsPercentVisible = true;

                        if (!string.IsNullOrEmpty(AppSettings.CCSuggestedTips))
                        {
                            // The base for percentage tips is the remaining balance, with the tax
                            // left out when TipSuggestionCalculate is false. With Total 110.00,
                            // PAID 0 and tax 10.00, the base is 110.00 or 100.00, so 18 percent
                            // gives 19.80 or 18.00.
                            decimal tipRemain = AppSettings.TipSuggestionCalculate ? Total - PAID : Total - PAID - TotalTax;
                            decimal amountPercentageTip = 0;
                            decimal feePercentageTip = 0;
                            List<string> lstPercentageTip = AppSettings.CCSuggestedTips.Split(new char[] { ',' }).ToList();
                            if (lstPercentageTip != null)
                            {
                                decimal percentageTip = 0;

                                if (lstPercentageTip.Count > 0)
                                {
                                    decimal.TryParse(lstPercentageTip[0], out percentageTip);
                                    if (percentageTip > 0)
                                    {
                                        TipSuggest1Visible = true;
                                        TipSuggest1 = percentageTip;

                                        // Rounded half away from zero: 15 percent of 33.30 is
                                        // 4.995, which becomes 5.00.
                                        amountPercentageTip = Math.Round(tipRemain * TipSuggest1 / 100, 2, MidpointRounding.AwayFromZero);
                                        TipSuggest1Value = amountPercentageTip + feePercentageTip;
                                    }
                                }
                                if (lstPercentageTip.Count > 1)
                                {
                                    decimal.TryParse(lstPercentageTip[1], out percentageTip);
                                    if (percentageTip > 0)
                                    {
                                        TipSuggest2Visible = true;
                                        TipSuggest2 = percentageTip;
                                        amountPercentageTip = Math.Round(tipRemain * TipSuggest2 / 100, 2, MidpointRounding.AwayFromZero);
                                        TipSuggest2Value = amountPercentageTip + feePercentageTip;
                                    }
                                }
                                if (lstPercentageTip.Count > 2)
                                {
                                    decimal.TryParse(lstPercentageTip[2], out percentageTip);
                                    if (percentageTip > 0)
                                    {
                                        TipSuggest3Visible = true;
                                        TipSuggest3 = percentageTip;
                                        amountPercentageTip = Math.Round(tipRemain * TipSuggest3 / 100, 2, MidpointRounding.AwayFromZero);
                                        TipSuggest3Value = amountPercentageTip + feePercentageTip;
                                    }
                                }
                                if (lstPercentageTip.Count > 3)
                                {
                                    decimal.TryParse(lstPercentageTip[3], out percentageTip);
                                    if (percentageTip > 0)
                                    {
                                        TipSuggest4Visible = true;
                                        TipSuggest4 = percentageTip;
                                        amountPercentageTip = Math.Round(tipRemain * TipSuggest4 / 100, 2, MidpointRounding.AwayFromZero);
                                        TipSuggest4Value = amountPercentageTip + feePercentageTip;
                                    }
                                }
                            }
                        }
                    }
                    #endregion TIP

                    // A screen opened for a charge that is already forced skips the duplicate
                    // prompt on its first SALE.
                    ForcedDuplicate = rootCurrent.IsForced;
                    DisplayFullScreenAlertVisible = false;
                    // Marshalled to the main thread because the busy indicator is bound to the
                    // view.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        IsBusy = false;
                    });

                    // The delay runs on the thread pool, so InitializeAsync returns without
                    // waiting for the card sale.
                    Task.Run(async () =>
                    {
                        await Task.Delay(1500);
                        SaveCreditCard();
                    });


                }
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("InitializeAsync On Payment_SOrder_NoTipInLineViewModel", ex);
            }
            return base.InitializeAsync(data);
        }

        private void Back(object obj)
        {
            try
            {
                // This flag is set only by the card path, after it has created a receipt.
                if (IsCreateReceiptOnPayment)
                {
                    // xóa những receipts tạo trên màn hình này hết khi thanh toán không thành công
                    MessagingCenter.Send(rootCurrent, "RefreshTicket_CreateNew");
                }

                // Runs whether or not the receipt was created here, as long as rootCurrent has a
                // header.
                if (rootCurrent != null && rootCurrent.saleReceipts != null)
                {
                    receiptService.UpdateIsOpenTicket(rootCurrent.saleReceipts.SaleReceiptID);
                }
                this.OnDispose();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("Back() On Payment_SOrderViewModel", ex);
            }
            // Sits after the catch, so the page is popped even when the steps above throw.
            _navigationService.PopAsync();
        }

        /// <summary>
        /// Adds nothing to the base behaviour.
        /// </summary>
        public override Task OnViewIsBacked()
        {
            return base.OnViewIsBacked();
        }

        // Init Dataset for Submit
        private void InitDatasetForSumit(DataSet dataSet)
        {
            #region WAITERS
            // Builds the "newReceipt" dataset from rootCurrent: waiters, session, workstation and
            // the receipt header. Cash, SaveCreditCard and CCMobile call it after setting the
            // header status to CLO, when the receipt has no number yet.
            DataTable dtWaiter = new DataTable();
            dtWaiter = ConvertObjectVsDataTable.ObjectToDataTable(rootCurrent.waiters);
            dtWaiter.TableName = "Waiters";
            dataSet.Tables.Add(dtWaiter);
            #endregion WAITERS

            #region SessionID
            DataTable dtSessionID = new DataTable();
            dtSessionID = ConvertObjectVsDataTable.ObjectToDataTable(rootCurrent.sessionModel);
            dtSessionID.TableName = "SessionID";
            dataSet.Tables.Add(dtSessionID);
            #endregion SessionID

            #region Workstation
            DataTable dtWorkstation = new DataTable();
            dtWorkstation = ConvertObjectVsDataTable.ObjectToDataTable(rootCurrent.workstation);
            dtWorkstation.TableName = "Workstation";
            dataSet.Tables.Add(dtWorkstation);
            #endregion Workstation

            #region SaleReceipts
            DataTable dtSaleReceipts = new DataTable();
            dtSaleReceipts = ConvertObjectVsDataTable.ObjectToDataTable(rootCurrent.saleReceipts);
            dtSaleReceipts.TableName = "SaleReceipts";
            dataSet.Tables.Add(dtSaleReceipts);
            #endregion SaleReceipts

            #region SaleReceiptDetails
            DataTable dtSaleReceiptDetails = new DataTable();
            // The detail table is built from a new, empty list, not from
            // rootCurrent.saleReceiptDetails.
            dtSaleReceiptDetails = ConvertObjectVsDataTable.ListObjectToDataTable(new List<SaleReceiptDetails>());
            dtSaleReceiptDetails.TableName = "SaleReceiptDetails";
            dataSet.Tables.Add(dtSaleReceiptDetails);
            #endregion SaleReceiptDetails

            #region NewDeleted
            // The NewDeleted table is added only when that list has rows; otherwise the dataset
            // has no table by that name.
            if (rootCurrent.NewDeleted != null && rootCurrent.NewDeleted.Count > 0)
            {
                DataTable dtSaleReceiptDetailsNewDeleted = new DataTable();
                dtSaleReceiptDetailsNewDeleted = ConvertObjectVsDataTable.ListObjectToDataTable(rootCurrent.NewDeleted);
                dtSaleReceiptDetailsNewDeleted.TableName = "NewDeleted";
                dataSet.Tables.Add(dtSaleReceiptDetailsNewDeleted);
            }
            #endregion NewDeleted
        }

        /// <summary>
        /// Builds the "updateReceipt" dataset for one payment and changes rootCurrent in place
        /// along the way: header fees, paid amount, status, hold flag, RefNo and the payment list.
        /// A second call therefore sees the first call's changes. Every caller shown passes
        /// rootCurrent as rootPayment. Errors are logged, and the dataset may then be left partly
        /// built.
        /// </summary>
        private void InitDatasetForPayment(RootPayment rootPayment, DataSet dataSet, int paymentMethodID, string TransactionStatusID = "FIN", TransactionDetail transactionDetail = null)
        {
            try
            {
                #region WAITERS
                DataTable dtWaiter = new DataTable();
                dtWaiter = ConvertObjectVsDataTable.ObjectToDataTable(rootPayment.waiters);
                dtWaiter.TableName = "Waiters";
                dataSet.Tables.Add(dtWaiter);
                #endregion WAITERS

                #region SessionID
                DataTable dtSessionID = new DataTable();
                dtSessionID = ConvertObjectVsDataTable.ObjectToDataTable(rootPayment.sessionModel);
                dtSessionID.TableName = "SessionID";
                dataSet.Tables.Add(dtSessionID);
                #endregion SessionID

                #region Workstation
                DataTable dtWorkstation = new DataTable();
                dtWorkstation = ConvertObjectVsDataTable.ObjectToDataTable(rootPayment.workstation);
                dtWorkstation.TableName = "Workstation";
                dataSet.Tables.Add(dtWorkstation);
                #endregion Workstation

                #region SaleReceipts
                DataTable dtSaleReceipts = new DataTable();
                // The authorized amount of the card transaction, or 0 when no transaction is
                // passed, as for cash and CC Mobile.
                decimal amtSR = (transactionDetail?.AuthorizeAmount).GetValueOrDefault();
                // The MerchantFee percent of that amount, rounded to cents: 60.00 at 3 percent
                // gives 1.80, and it is 0 for cash.
                decimal merchantQuantityFee = Math.Round(amtSR * AppSettings.TerminalInfo.MerchantFee / 100, 2, MidpointRounding.AwayFromZero);

                // FIN ends the payment. OPER records a partial approval and leaves the receipt
                // open for more payments.
                if (TransactionStatusID == eTransactionStatus.FIN)
                {
                    if (paymentMethodID == 2 && transactionDetail != null)
                    {
                        // Only card payments with a transaction copy the card holder name onto the
                        // header.
                        rootCurrent.saleReceipts.CurrentCustomerName = transactionDetail.CustomerName;
                    }
                    // SVC Fee Amount : thu ind payment isn't cash _ untouch
                    if ((rootCurrent.SaleReceiptPaymentDetails != null && rootCurrent.SaleReceiptPaymentDetails.Count > 0))
                    {
                        // Fees already charged on earlier card rows plus the fee on this
                        // authorization: 1.20 earlier and 60.00 authorized at 3 percent gives 1.20
                        // + 1.80 = 3.00, stored as both the fee and the paid fee.
                        decimal amtExceptCash = rootCurrent.SaleReceiptPaymentDetails.Where(p => p.PaymentMethodID == 2).Sum(o => o.SVCFeeAmount);
                        rootCurrent.saleReceipts.SVCFeeAmount = amtExceptCash + merchantQuantityFee;
                        rootCurrent.saleReceipts.SVCFeePaidAmount = amtExceptCash + merchantQuantityFee;
                    }
                    else
                    {
                        // With no payment rows yet, the whole SVCFeeAmount on the header is marked
                        // as paid.
                        rootCurrent.saleReceipts.SVCFeePaidAmount = rootCurrent.saleReceipts.SVCFeeAmount;
                    }
                }
                else if (TransactionStatusID == eTransactionStatus.OPER)
                {
                    if (paymentMethodID == 2 && transactionDetail != null)
                    {
                        rootCurrent.saleReceipts.CurrentCustomerName = transactionDetail.CustomerName;
                    }
                    // For a partial approval, the approved amount covers the fee as well. With
                    // 50.00 approved and MerchantFee 3, the fee is 1.50 and PaidAmount grows by
                    // 48.50.
                    rootCurrent.saleReceipts.PaidAmount += amtSR - merchantQuantityFee;
                    // Replaces the paid fee with the fee on this authorization rather than adding
                    // to it.
                    rootCurrent.saleReceipts.SVCFeePaidAmount = merchantQuantityFee;
                }

                // Every payment method writes its status onto the header, so cash and CC Mobile
                // calls store the default FIN.
                rootCurrent.saleReceipts.TransactionStatusID = TransactionStatusID;

                // IsHold: "Held and unsent" : dsHold and not send order to restaurant
                if (rootCurrent.saleReceiptDetails != null)
                {
                    // Recomputed on every call: true when any detail row has Status 1, false
                    // otherwise.
                    rootCurrent.saleReceipts.IsHold = rootCurrent.saleReceiptDetails.Any(o => o.Status == 1);
                }

                // Cash and CC Mobile calls use the default FIN and therefore keep the header's
                // RefNo.
                if (TransactionStatusID != eTransactionStatus.FIN)
                {
                    // Prevent RefNo duplicate on merchant opentabs table
                    rootCurrent.saleReceipts.RefNo = DateTime.Now.ToString("HHmmssff");
                }

                // Serialized after the changes above, so the table carries the updated fees,
                // status and RefNo.
                dtSaleReceipts = ConvertObjectVsDataTable.ObjectToDataTable(rootPayment.saleReceipts);
                dtSaleReceipts.TableName = "SaleReceipts";
                dataSet.Tables.Add(dtSaleReceipts);
                #endregion SaleReceipts

                #region SaleReceiptDetails
                DataTable dtSaleReceiptDetails = new DataTable();
                // Unlike InitDatasetForSumit, this sends rootCurrent's real item rows.
                dtSaleReceiptDetails = ConvertObjectVsDataTable.ListObjectToDataTable(rootPayment.saleReceiptDetails);
                dtSaleReceiptDetails.TableName = "SaleReceiptDetails";
                dataSet.Tables.Add(dtSaleReceiptDetails);
                #endregion SaleReceiptDetails


                #region SaleReceiptPaymentDetail
                // Only the row built below goes into the SaleReceiptPaymentDetails table; earlier
                // payments are not sent again.
                List<SaleReceiptPaymentDetail> lstSaleReceiptPaymentDetail = new List<SaleReceiptPaymentDetail>();
                if (lstSaleReceiptPaymentDetail == null || lstSaleReceiptPaymentDetail.Count == 0)
                {
                    SaleReceiptPaymentDetail obj = new SaleReceiptPaymentDetail
                    {
                        PaymentMethodID = paymentMethodID
                    };
                    // Method IDs map to names here: 1 Cash, 2 Credit Card, 4 CC Mobile. Any other
                    // ID gets a row with only the method and currency set.
                    switch (obj.PaymentMethodID)
                    {
                        case 1:
                            obj.PaymentMethodName = "Cash";
                            // A CLO status records nothing tendered; otherwise the whole cash
                            // balance, with its cash discount, is tendered.
                            obj.AmountTendered = TransactionStatusID == eTransactionStatus.CLO ? 0 : BlanceDueByCash;
                            obj.CashDiscountAmount = TotalCashDiscount;
                            break;
                        case 2:
                            obj.PaymentMethodName = "Credit Card";
                            // The tip is read from TipMoney at call time; CloseTip sets it to 0
                            // just before it calls this method.
                            obj.Gratuity = TipMoney;
                            decimal amtPayment = 0;
                            decimal amtMerchant = 0;
                            // hiện chỉ có 1 hình thức tipinline, khi có nhiều hình thức tipinline thì cần phải truyền vào PaymentMethod muốn tính.
                            if (TransactionStatusID == eTransactionStatus.CLO)
                            {
                                // CLO leaves the tender and both fees at 0, since amtPayment and
                                // amtMerchant keep their starting values.
                                obj.AmountTendered = 0;
                            }
                            else if (TransactionStatusID == eTransactionStatus.FIN)
                            {
                                // Full payment: the tender is Total - PAID, and the SVC fee is the
                                // SVCFee percent of that tender. With Total 100.00, PAID 20.00 and
                                // SVCFee 3, that is 80.00 tendered and 2.40 fee. The merchant fee
                                // is the MerchantFee percent of the transaction Amount.
                                obj.AmountTendered = Total - PAID;
                                amtMerchant = Math.Round(transactionDetail.Amount.GetValueOrDefault() * AppSettings.TerminalInfo.MerchantFee / 100, 2, MidpointRounding.AwayFromZero);
                                amtPayment = Math.Round(obj.AmountTendered * AppSettings.TerminalInfo.SVCFee / 100, 2, MidpointRounding.AwayFromZero);
                            }
                            else if (TransactionStatusID == eTransactionStatus.OPER)
                            {
                                // Partial approval: the fee comes out of the authorized amount.
                                // 80.00 authorized at 2.5 percent gives a 2.00 fee, so 78.00 is
                                // tendered, and both fee fields hold 2.00.
                                obj.AmountTendered = transactionDetail.Amount.GetValueOrDefault() - merchantQuantityFee;
                                amtPayment = merchantQuantityFee;
                                amtMerchant = merchantQuantityFee;
                            }
                            obj.SVCFeeAmount = amtPayment;
                            // The fee on the tip uses MerchantFee for OPER and SVCFee otherwise: a
                            // 5.00 tip at 3 percent gives 0.15.
                            obj.SVCFeeForGratuity = Math.Round(obj.Gratuity * (TransactionStatusID == eTransactionStatus.OPER ? AppSettings.TerminalInfo.MerchantFee : AppSettings.TerminalInfo.SVCFee) / 100, 2, MidpointRounding.AwayFromZero);
                            obj.MerchantFee = amtMerchant;
                            obj.MerchantFeeForTip = Math.Round(obj.Gratuity * AppSettings.TerminalInfo.MerchantFee / 100, 2, MidpointRounding.AwayFromZero);
                            // Card details are copied only when a transaction is passed; without
                            // one these fields keep their defaults.
                            if (transactionDetail != null)
                            {
                                obj.CreditCardAuthCode = transactionDetail.AuthCode;
                                obj.CreditCardTransactionCardNumber = transactionDetail.CardNumber;
                                obj.CreditCardTransactionID = transactionDetail.ID;
                                obj.CreditCardTransactionNumber = transactionDetail.Number.ToString();
                                obj.CreditCardTransactionRefNo = transactionDetail.RefNo;
                                obj.CreditCardTransactionType = transactionDetail.TranType;
                                obj.CardHolderName = transactionDetail.CustomerName;
                            }

                            // Without tip-inline, the tip fee is the MerchantFee percent, but only
                            // when the terminal SVCFee is above zero. A 10.00 tip with SVCFee 0
                            // gives 0.00; with SVCFee 3 and MerchantFee 3.5 it gives 0.35.
                            if (!AppSettings.UsingTipInLine)
                            {
                                obj.SVCFeeForGratuity = Math.Round(obj.Gratuity * (AppSettings.TerminalInfo.SVCFee > 0 ? AppSettings.TerminalInfo.MerchantFee : 0) / 100, 2, MidpointRounding.AwayFromZero);
                                obj.MerchantFeeForTip = Math.Round(obj.Gratuity * AppSettings.TerminalInfo.MerchantFee / 100, 2, MidpointRounding.AwayFromZero);
                            }
                            break;
                        case 4:
                            obj.PaymentMethodName = "CC Mobile";
                            obj.AmountTendered = TransactionStatusID == eTransactionStatus.CLO ? 0 : BlanceDueByCash;
                            obj.CashDiscountAmount = TotalCashDiscount;
                            break;
                    }
                    obj.CurrencyID = 1;

                    lstSaleReceiptPaymentDetail.Add(obj);

                    if (rootCurrent.SaleReceiptPaymentDetails == null)
                    {
                        rootCurrent.SaleReceiptPaymentDetails = new List<SaleReceiptPaymentDetail>();
                    }
                    // Rows without a positive SaleReceiptPaymentDetailID are dropped before this
                    // row is added. Rows that are not yet saved are therefore replaced instead of
                    // piling up in rootCurrent.
                    rootCurrent.SaleReceiptPaymentDetails.RemoveAll(o => o.SaleReceiptPaymentDetailID <= 0);
                    rootCurrent.SaleReceiptPaymentDetails.Add(obj);
                }

                DataTable dtSaleReceiptPaymentDetail = new DataTable();
                dtSaleReceiptPaymentDetail = ConvertObjectVsDataTable.ListObjectToDataTable(lstSaleReceiptPaymentDetail);
                dtSaleReceiptPaymentDetail.TableName = "SaleReceiptPaymentDetails";
                dataSet.Tables.Add(dtSaleReceiptPaymentDetail);
                #endregion SaleReceiptPaymentDetail
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("InitDataSetForPayment On Payment_SOrder_NoTipInLineViewModel", ex);
            }
        }



        /// <summary>
        /// Serializes the dataset with Json.NET and sends "Receipt"/"newReceipt" through
        /// IRequestService, returning the raw response. On an exception it logs and returns an
        /// empty string. Json.NET turns that into null, which every caller treats as "Submit
        /// Failed".
        /// </summary>
        private async Task<string> ResultSubmit(DataSet dataSet)
        {
            try
            {
                string jsonParams = JsonConvert.SerializeObject(dataSet);
                sTargetFacade = "Receipt";
                sTargetAction = "newReceipt";
                dsParamsNew = jsonParams;

                var result = await DependencyService.Get<IRequestService>().NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew);
                return result;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("ResultPaymentUpdateReceipt on Payment_SOrder_NoTipInLineViewModel", ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// The same request pattern with "updateReceipt". An empty response deserializes to null,
        /// which callers handle as a failed update; the card paths then try once more after
        /// AutoLoginAgain.
        /// </summary>
        private async Task<string> ResultPaymentUpdateReceipt(DataSet dataSet)
        {
            try
            {
                string jsonParams = JsonConvert.SerializeObject(dataSet);
                sTargetFacade = "Receipt";
                sTargetAction = "updateReceipt";
                dsParamsNew = jsonParams;

                var result = await DependencyService.Get<IRequestService>().NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew);
                return result;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("ResultPaymentUpdateReceipt on Payment_SOrder_NoTipInLineViewModel", ex.Message);
                return string.Empty;
            }
        }


        /// <summary>
        /// Receives the captured signature; obj's string form is sent as Base64String. A null obj
        /// only sets GoPrint to false. Otherwise a background thread saves the signature through
        /// "Merchant"/"SaveSignaturePad", and calls SaveTipAsync only when the first result row
        /// reports "1"; any other outcome shows a warning and stops.
        /// </summary>
        public void NoReceipt(object obj)
        {
            try
            {
                GoPrint = false;
               
                if (obj == null)
                {
                    return;
                }

                Thread thrSaveSignaturePad = new Thread(async () =>
                {
                    try
                    {
                        ParamSaveSignturePad param = new ParamSaveSignturePad();
                        // The image ID is the terminal serial, an underscore and
                        // TransactionDetailID: serial "S1" with ID "abc" gives "S1_abc". A null
                        // TerminalInfo leaves the serial part empty.
                        param.ID = AppSettings.TerminalInfo?.Serial + "_" + (string.IsNullOrEmpty(TransactionDetailID) ? Guid.NewGuid().ToString() : TransactionDetailID);
                        param.Base64String = obj.ToString();

                        DataSet dsSignaturePad = new DataSet();
                        DataTable dtSignaturePad = new DataTable();
                        dtSignaturePad = ConvertObjectVsDataTable.ObjectToDataTable(param);
                        dtSignaturePad.TableName = "SignaturePad";
                        dsSignaturePad.Tables.Add(dtSignaturePad);

                        // .Result blocks this dedicated thread until the save returns, which is
                        // why the whole step runs off the UI thread.
                        var resultEntities = JsonConvert.DeserializeObject<RootResultMerchant>(ResultSave_SignaturePad(dsSignaturePad).Result);
                        if (resultEntities != null && resultEntities.ResultMerchant != null && resultEntities.ResultMerchant.Count > 0 && resultEntities.ResultMerchant[0].Result == "1")
                        {
                            await SaveTipAsync();
                        }
                        else
                        {
                            // On failure the busy flag is cleared straight from this background
                            // thread, and SaveTipAsync is never reached.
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
                        MireTraOderLogger.Error("NoReceipt On Payment_SOrder_NoTipInLineViewModel", ex);
                    }


                });
                thrSaveSignaturePad.IsBackground = true;
                thrSaveSignaturePad.Start();

            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("SaveSignaturePad on Payment_SOrder_NoTipInLineViewModel", ex);
            }
        }
        /// <summary>
        /// Same flow as NoReceipt, except that GoPrint is set to true first, so a successful
        /// SaveTipAsync prints the sale and customer receipts.
        /// </summary>
        public void PrintReceipt(object obj)
        {
            try
            {
                GoPrint = true;
                if (obj == null)
                {
                    return;
                }

                Thread thrSaveSignaturePad = new Thread(async () =>
                {
                    try
                    {
                        ParamSaveSignturePad param = new ParamSaveSignturePad();
                        param.ID = AppSettings.TerminalInfo?.Serial + "_" + (string.IsNullOrEmpty(TransactionDetailID) ? Guid.NewGuid().ToString() : TransactionDetailID);
                        param.Base64String = obj.ToString();

                        DataSet dsSignaturePad = new DataSet();
                        DataTable dtSignaturePad = new DataTable();
                        dtSignaturePad = ConvertObjectVsDataTable.ObjectToDataTable(param);
                        dtSignaturePad.TableName = "SignaturePad";
                        dsSignaturePad.Tables.Add(dtSignaturePad);

                        var resultEntities = JsonConvert.DeserializeObject<RootResultMerchant>(ResultSave_SignaturePad(dsSignaturePad).Result);
                        if (resultEntities != null && resultEntities.ResultMerchant != null && resultEntities.ResultMerchant.Count > 0 && resultEntities.ResultMerchant[0].Result == "1")
                        {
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
                        MireTraOderLogger.Error("PrintReceipt On Payment_SOrder_NoTipInLineViewModel", ex);
                    }


                });
                thrSaveSignaturePad.IsBackground = true;
                thrSaveSignaturePad.Start();

            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("SaveSignaturePad on Payment_SOrder_NoTipInLineViewModel", ex);
            }
        }

        /// <summary>
        /// Used by DonePartialAmount. It builds the sale-receipt dataset and starts the print
        /// request on a pool task; the method returns at once and nothing waits for the print
        /// result.
        /// </summary>
        private void PrintSale_Receipt() {
            try
            {
                DataSet _dataSet = new DataSet();
                Task.Run(() =>
                {
                    try
                    {
                        #region PrintSaleReceipt
                        _dataSet = InitForPrint_SaleReceipt();
                        var resultPrinterEntitys_SaleReceipt = Result_PrintSaleReceipt(_dataSet);
                        #endregion
                    }
                    catch
                    {
                    }
                });
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("PrintSale_Customer_Receipt on Payment_SOrder_NoTipInLineViewModel", ex);
            }
        }

        /// <summary>
        /// Prints the sale receipt and then the customer receipt. The customer receipt is built
        /// from transactionDetailCurrent, and the second request is started without waiting for the
        /// first.
        /// </summary>
        private void PrintSale_Customer_Receipt()
        {
            try
            {
                DataSet _dataSet = new DataSet();
                Task.Run(() =>
                {
                    try
                    {
                        #region PrintSaleReceipt
                        _dataSet = InitForPrint_SaleReceipt();
                        var resultPrinterEntitys_SaleReceipt = Result_PrintSaleReceipt(_dataSet);
                        #endregion

                        _dataSet = InitForPrint_Receipt();
                        var resultPrinterEntitys_Receipt = Result_PrintCustomerReceipt(_dataSet);
                    }
                    catch
                    {
                    }
                });
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("PrintSale_Customer_Receipt on Payment_SOrder_NoTipInLineViewModel", ex);
            }

        }
        /// <summary>
        /// Prints the customer and store receipts from a single transaction dataset; the same
        /// DataSet object is serialized for both requests. SaveCreditCard uses it after a partial
        /// approval.
        /// </summary>
        private void PrintSale_Customer_Store()
        {
            try
            {
                DataSet _dataSet = new DataSet();
                Task.Run(() =>
                {
                    try
                    {
                        _dataSet = InitForPrint_Receipt();
                        var resultPrinterEntitys_Receipt = Result_PrintCustomerReceipt(_dataSet);

                        var resultPrinterEntitys_Store = Result_PrintStoreReceipt(_dataSet);
                    }
                    catch
                    {
                    }
                });
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("PrintSale_Customer_Receipt on Payment_SOrder_NoTipInLineViewModel", ex);
            }

        }

        /// <summary>
        /// Sent through IRequestPaymentService rather than IRequestService. The callers parse the
        /// response as RootResultMerchant and look for "1" in its first row.
        /// </summary>
        private async Task<string> ResultSave_SignaturePad(DataSet dataSet)
        {
            try
            {
                string jsonParams = JsonConvert.SerializeObject(dataSet);
                sTargetFacade = "Merchant";
                sTargetAction = "SaveSignaturePad";
                dsParamsNew = jsonParams;

                var result = await DependencyService.Get<IRequestPaymentService>().ProcessRequestForQOrder(sTargetFacade, sTargetAction, dsParamsNew);
                return result;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("ResultPaymentUpdateReceipt on Payment_SOrder_NoTipInLineViewModel", ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// The retry button of the tip error popup. It hides the popup, waits 100 ms on a pool task
        /// and runs SaveTipAsync again with the current TipMoney. Like most handlers here, it does
        /// nothing when AppSettings.CheckIsOpened_DoubleClick() returns true.
        /// </summary>
        private void AddTipContinue(object obj)
        {
            if (AppSettings.CheckIsOpened_DoubleClick())
            {
                return;
            }

            Task.Run(async () =>
            {
                popupShowInforTIPErrorVisible = false;
                await Task.Delay(100);
                await SaveTipAsync();
            });
        }
        /// <summary>
        /// Finalizes the card payment without a tip. It sets TipMoney to 0, resets the shown
        /// amount, and sends a FIN update built from transactionCurrent. On failure it shows a
        /// dialog and stops; unlike SaveTipAsync, it makes no re-login retry. Being async void, it
        /// catches its own exceptions and clears _paySuccess on them.
        /// </summary>
        private async void CloseTip(object obj)
        {
            if (AppSettings.CheckIsOpened_DoubleClick())
            {
                return;
            }

            if (IsBusy)
            {
                return;
            }
            
            IsBusy = true;
            try
            {
                TipMoney = 0;
                DataSet _dataSetTrans = new DataSet();
                TotalFinalAmount = BlanceDueByCredit;
                InitDatasetForPayment(rootCurrent, _dataSetTrans, 2, eTransactionStatus.FIN, transactionCurrent);
                var resulRootResultReceipt = JsonConvert.DeserializeObject<RootResultReceipt>(await ResultPaymentUpdateReceipt(_dataSetTrans));
                if (resulRootResultReceipt == null || (resulRootResultReceipt.ERROR_TABLE != null && resulRootResultReceipt.ERROR_TABLE.Count > 0))
                {
                    IsBusy = false;
                    // The dialog is not awaited; the method returns while it is still open.
                    _dialogService.ShowDialog("Update Sale Receipt Failed", "Warning", "OK", eMessage.Warning);
                    return;
                }
                _paySuccess = true;
                IsBusy = false;
                popupShowInforTIPErrorVisible = false;
                if (GoPrint)
                {
                    // Printing is started only when the signature step chose PrintReceipt.
                    PrintSale_Customer_Receipt();
                }
                // The completed panel shows only once the receipt is settled.
                popupShowInforCreditCardVisible = true;
            }
            catch (Exception ex)
            {
                _paySuccess = false;
                IsBusy = false;
                MireTraOderLogger.Error("CloseTip On Payment_SOrder_NoTipInline", ex);
            }
        }

        /// <summary>
        /// Picks the header colour and icon for the message type, with None and any unlisted type
        /// getting the error look, and then selects the one-button layout. Calling it with
        /// isVisible false still changes the layout flags.
        /// </summary>
        public void ShowAndHideFullScreenAlertWithOneButton(bool isVisible, eMessage type = eMessage.None)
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
        /// The two-button variant with the same look table. SaveCreditCard uses it for every
        /// terminal alert, such as Cancel/Retry or Stop/Continue.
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
                IsOneButton = false;
                IsTwoButtons = true;
                DisplayFullScreenAlertVisible = isVisible;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("ShowAndHideFullScreenAlert On Payment_SOrder_NoTipInLineViewModel", ex);
            }
        }

        /// <summary>
        /// The retry action of the full-screen alert, ignored while busy. If the alert was the
        /// duplicate prompt, the retry is forced: ForcedDuplicate and rootCurrent.IsForced are set,
        /// so the next SALE sends Forced "1". Timeout and error alerts retry without forcing. The
        /// alert texts are cleared before SaveCreditCard starts again.
        /// </summary>
        private void CallBackSaveCreditCard(object obj)
        {
            try
            {
                if (IsBusy)
                {
                    return;
                }

                if (AppSettings.CheckIsOpened_DoubleClick())
                {
                    return;
                }

                if (TitleInforError.Equals("Duplicate?"))
                {
                    ForcedDuplicate = rootCurrent.IsForced = true;
                }
                this.ShowAndHideFullScreenAlert(isVisible: false);
                TitleInforError = "";
                SubTitleInforError = "";
                DescriptionInforError = "";
                CancelBtnAlert = "";
                OKBtnAlert = "";
                SaveCreditCard();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("CallBackSaveCreditCard On Payment_SOrder_NoTipInLineView", ex);
            }
        }

        /// <summary>
        /// Leaves the screen once the outcome is known. Without a successful payment it runs Back,
        /// which undoes a receipt created here and pops the page. After a payment it clears
        /// rootCurrent.IsForced and navigates according to where the order came from and whether
        /// RememberMe keeps the employee logged in.
        /// </summary>
        private void ButtonInforBackHome(object obj)
        {
            if (IsBusy)
            {
                return;
            }

            if (AppSettings.CheckIsOpened_DoubleClick())
            {
                return;
            }

            this.OnDispose();
            if (!_paySuccess)
            {
                Back(null);
            
                return;
            }
            else
            {
                rootCurrent.IsForced = false;
                // To-go and other sale types either send "PaymentOrder" and pop one page, when
                // RememberMe is on, or pop to the root page.
                if (rootCurrent.CallFromToGo || rootCurrent.CallFromOtherSaleType)
                {
                    if (AppSettings.RememberMe)
                    {
                        // trả về màn hình tablebasic
                        MessagingCenter.Send<object>(_paySuccess, "PaymentOrder");
                        this._navigationService.PopAsync();
                    }
                    else
                    {
                        _navigationService.PopToRootAsync();
                    }
                }
                else if (AppSettings.OrderType == eOrderType.SelfOrder)
                {
                    //Trường hợp 1
                    MessagingCenter.Send<object>(_paySuccess, "LoginNameChange");   // Select Quyền
                   
                    // The self-order case returns one page after announcing the payment.
                    this._navigationService.PopAsync();
                }
                else
                {
                    // Both branches send "RefreshData_PaymentOrder", pop this page and then call
                    // NavigateBackAsync, without awaiting either navigation call. Only the branch
                    // without RememberMe clears the login first.
                    if (AppSettings.RememberMe)
                    {
                        MessagingCenter.Send<object>(_paySuccess, "RefreshData_PaymentOrder");
                        this._navigationService.PopAsync();

                        this._navigationService.NavigateBackAsync(); // trả về màn log Option
                    }
                    else
                    {
                        AppSettings.OAuth_Token = null; // Xóa token của login
                        AppSettings.Employee = null;    // Logout trên app
                        MessagingCenter.Send<object>(_paySuccess, "RefreshData_PaymentOrder");
                        this._navigationService.PopAsync();

                        this._navigationService.NavigateBackAsync(); // trả về màn log Option
                    }
                }
            }

            // Reached only after a successful payment, since the unpaid branch returned earlier;
            // the alert is reset on the success path only.
            this.ShowAndHideFullScreenAlertWithOneButton(isVisible: false);
            this.ShowAndHideFullScreenAlert(isVisible: false);
            TitleInforError = "";
            SubTitleInforError = "";
            DescriptionInforError = "";
            CancelBtnAlert = "";
            OKBtnAlert = "";

            IsOneButton = false;
        }

        /// <summary>
        /// Builds the printer payload for the customer and store receipts. It holds the store from
        /// the AppSettings.Store JSON (an empty StoreModel when that is unset), a TransactionDetail
        /// table copied from transactionDetailCurrent with the tip suggestion lines, the
        /// configuration and a ParamsInfo row with the printer name. The tip lines depend on
        /// whether the charge was partial.
        /// </summary>
        private DataSet InitForPrint_Receipt()
        {
            DataSet _dataSet = new DataSet();
            DataTable dtData = new DataTable();

            StoreModel objstore = new StoreModel();

            if (!string.IsNullOrEmpty(AppSettings.Store))
            {
                objstore = JsonConvert.DeserializeObject<StoreModel>(AppSettings.Store);
            }

            dtData = ConvertObjectVsDataTable.ObjectToDataTable(objstore);
            dtData.TableName = "Stores";
            _dataSet.Tables.Add(dtData);

            dtData = new DataTable();
            TransactionDetailPrinter obj = new TransactionDetailPrinter();
            CopyInitObject.CopyObject(transactionDetailCurrent, ref obj);
            // The charge counts as partial when the balance exceeds the authorized amount after
            // rounding to cents. A balance of 82.40 with 60.00 authorized leaves 22.40, so it is
            // partial; an exact match gives 0 and takes the full branch.
            if (Math.Round(BlanceDueByCredit - obj.AuthorizeAmount, 2, MidpointRounding.AwayFromZero) > 0)
            {
                obj.IsPartialApproval = "1";
                decimal serviceFee = 0;
                decimal tipAmount1 = 0;
                decimal tipAmount2 = 0;
                decimal tipAmount3 = 0;
                decimal tipAmount4 = 0;
                // In the partial branch, fixed amounts need the threshold to be strictly above
                // obj.Amount; the full-approval branch below also accepts equality.
                if (AppSettings.IsUseSuggestedTipsAmount && AppSettings.SuggestedTipsAmountValue > obj.Amount)
                {
                    obj.SuggestTipLabel1 = string.Empty;
                    obj.SuggestTipLabel2 = string.Empty;
                    obj.SuggestTipLabel3 = string.Empty;
                    obj.SuggestTipLabel4 = string.Empty;
                    // Entries that do not parse give 0. Each parsed amount is printed as is,
                    // without scaling to the authorized amount.
                    List<string> lstTip = AppSettings.CCSuggestedTipsAmount.Split(new char[] { ',' }).ToList();
                    if (lstTip != null)
                    {
                        decimal tip = 0;

                        if (lstTip.Count > 0)
                        {
                            decimal.TryParse(lstTip[0], out tip);
                            tipAmount1 = tip;
                        }
                        if (lstTip.Count > 1)
                        {
                            decimal.TryParse(lstTip[1], out tip);
                            tipAmount2 = tip;
                        }
                        if (lstTip.Count > 2)
                        {
                            decimal.TryParse(lstTip[2], out tip);
                            tipAmount3 = tip;
                        }
                        if (lstTip.Count > 3)
                        {
                            decimal.TryParse(lstTip[3], out tip);
                            tipAmount4 = tip;
                        }
                    }
                    else
                    {
                        tipAmount1 = TipSuggest1Value;
                        tipAmount2 = TipSuggest2Value;
                        tipAmount3 = TipSuggest3Value;
                        tipAmount4 = TipSuggest4Value;
                    }
                }
                else
                {
                    obj.SuggestTipLabel1 = string.Format("{0}%", TipSuggest1);
                    obj.SuggestTipLabel2 = string.Format("{0}%", TipSuggest2);
                    obj.SuggestTipLabel3 = string.Format("{0}%", TipSuggest3);
                    obj.SuggestTipLabel4 = string.Format("{0}%", TipSuggest4);
                    // Percentage tips on a partial receipt are taken from the amount after the
                    // merchant fee. An Amount of 50.00 at MerchantFee 3 leaves 48.50, so 18
                    // percent prints 8.73.
                    serviceFee = Math.Round(obj.Amount * AppSettings.TerminalInfo.MerchantFee / 100, 2, MidpointRounding.AwayFromZero);
                    decimal procass = obj.Amount - serviceFee;
                    tipAmount1 = Math.Round(procass * TipSuggest1 / 100, 2, MidpointRounding.AwayFromZero);
                    tipAmount2 = Math.Round(procass * TipSuggest2 / 100, 2, MidpointRounding.AwayFromZero);
                    tipAmount4 = tipAmount3 = Math.Round(procass * TipSuggest3 / 100, 2, MidpointRounding.AwayFromZero);
                }
                obj.SuggestTipValue1 = tipAmount1.ToString("n2");
                obj.SuggestTipValue2 = tipAmount2.ToString("n2");
                obj.SuggestTipValue3 = tipAmount3.ToString("n2");
                obj.SuggestTipValue4 = tipAmount4.ToString("n2");
                // Each printed total is the charged amount plus that tip line, so 50.00 with an
                // 8.73 tip prints 58.73.
                obj.TotalTip1 = obj.Amount + tipAmount1;
                obj.TotalTip2 = obj.Amount + tipAmount2;
                obj.TotalTip3 = obj.Amount + tipAmount3;
                obj.TotalTip4 = obj.Amount + tipAmount4;
                // The printed fee is the MerchantFee percent of the authorized amount.
                decimal amountFee = Math.Round(obj.AuthorizeAmount * AppSettings.TerminalInfo.MerchantFee / 100, 2, MidpointRounding.AwayFromZero);
                obj.SVCFee = amountFee;
            }
            else
            {
                // Here the parsed amounts are written to the _TipSuggestNValue backing fields. The
                // view gets no change notice, and the printout below reads these new values
                // through the properties.
                if (AppSettings.IsUseSuggestedTipsAmount && AppSettings.SuggestedTipsAmountValue >= obj.Amount)
                {
                    obj.SuggestTipLabel1 = string.Empty;
                    obj.SuggestTipLabel2 = string.Empty;
                    obj.SuggestTipLabel3 = string.Empty;
                    obj.SuggestTipLabel4 = string.Empty;
                    List<string> lstTip = AppSettings.CCSuggestedTipsAmount.Split(new char[] { ',' }).ToList();
                    if (lstTip != null)
                    {
                        decimal tip = 0;

                        if (lstTip.Count > 0)
                        {
                            decimal.TryParse(lstTip[0], out tip);
                            _TipSuggest1Value = tip;
                        }
                        if (lstTip.Count > 1)
                        {
                            decimal.TryParse(lstTip[1], out tip);
                            _TipSuggest2Value = tip;
                        }
                        if (lstTip.Count > 2)
                        {
                            decimal.TryParse(lstTip[2], out tip);
                            _TipSuggest3Value = tip;
                        }
                        if (lstTip.Count > 3)
                        {
                            decimal.TryParse(lstTip[3], out tip);
                            _TipSuggest4Value = tip;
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
                    obj.SuggestTipLabel1 = string.Format("{0}%", TipSuggest1);
                    obj.SuggestTipLabel2 = string.Format("{0}%", TipSuggest2);
                    obj.SuggestTipLabel3 = string.Format("{0}%", TipSuggest3);
                    obj.SuggestTipLabel4 = string.Format("{0}%", TipSuggest4);
                }
                // The fee line is filled only when something had been paid before this screen
                // opened.
                if (PAID > 0)
                {
                    decimal fee = Math.Round(obj.AuthorizeAmount * AppSettings.TerminalInfo.MerchantFee / 100, 2, MidpointRounding.AwayFromZero);
                    obj.SVCFee = fee;
                }
                // Formatted with "n2" in the current culture, so 5 becomes "5.00" and 1234.5
                // becomes "1,234.50" under en-US.
                obj.SuggestTipValue1 = TipSuggest1Value.ToString("n2");
                obj.SuggestTipValue2 = TipSuggest2Value.ToString("n2");
                obj.SuggestTipValue3 = TipSuggest3Value.ToString("n2");
                obj.SuggestTipValue4 = TipSuggest4Value.ToString("n2");

                obj.TotalTip1 = obj.Amount + TipSuggest1Value;
                obj.TotalTip2 = obj.Amount + TipSuggest2Value;
                obj.TotalTip3 = obj.Amount + TipSuggest3Value;
                obj.TotalTip4 = obj.Amount + TipSuggest4Value;
            }
            dtData = ConvertObjectVsDataTable.ObjectToDataTable(obj);
            dtData.TableName = "TransactionDetail";
            _dataSet.Tables.Add(dtData);

            dtData = new DataTable();
            // The shared configuration list from QOrderDBStatic is sent as is.
            dtData = ConvertObjectVsDataTable.ListObjectToDataTable(QOrderDBStatic.ListConfiguration);
            dtData.TableName = "Configuration";
            _dataSet.Tables.Add(dtData);

            dtData = new DataTable();
            dtData.TableName = "ParamsInfo";
            dtData.Columns.Add("PrinterName");
            
            DataRow row = dtData.NewRow();
            // The printer name is null when no workstation is set; the manual print handlers check
            // for this before they get here.
            row["PrinterName"] = AppSettings.WorkStation?.Printer1Name;
            
            dtData.Rows.Add(row);
            _dataSet.Tables.Add(dtData);

            return _dataSet;
        }
        /// <summary>
        /// On its first successful call it fetches the receipt by ID through receiptService. It
        /// then replaces rootCurrent's header, details, payment rows and method rows with the
        /// fetched ones and copies each item's Indent from the item cache; later calls skip the
        /// fetch. The rest builds the sale-receipt tables, the suggested-tips string, the customer
        /// and the ParamsInfo row.
        /// </summary>
        private DataSet InitForPrint_SaleReceipt()
        {
            if (!_IsGetForPrint)
            {
                RootFindReceipt result = new RootFindReceipt();
                result = JsonConvert.DeserializeObject<RootFindReceipt>(receiptService.FindReceiptById(rootCurrent.saleReceipts.SaleReceiptID));

                if (result != null)
                {
                    if (result.SaleReceipts != null && result.SaleReceipts.Count > 0)
                    {
                        rootCurrent.saleReceipts = result.SaleReceipts[0];
                    }
                    rootCurrent.saleReceiptDetails = result.SaleReceiptDetails;
                    rootCurrent.SaleReceiptPaymentDetails = result.SaleReceiptPaymentDetails;
                    rootCurrent.PaymentMethodDetails = result.PaymentMethodDetails;
                    resultReceiptCurrent = result;

                    // Items missing from QOrderDBStatic.ListAllItem keep whatever Indent the
                    // fetched row already had.
                    foreach (var obj in rootCurrent.saleReceiptDetails)
                    {
                        Item item = QOrderDBStatic.ListAllItem.FirstOrDefault(o => o.ItemID == obj.ItemID);
                        if (item != null)
                        {
                            obj.Indent = item.Indent;
                        }
                    }
                    _IsGetForPrint = true;
                }
                else
                {
                    resultReceiptCurrent = null;
                }
            }

            // Null payment and method lists are replaced with empty ones, so that their tables can
            // still be built.
            if (rootCurrent.SaleReceiptPaymentDetails == null)
            {
                rootCurrent.SaleReceiptPaymentDetails = new List<SaleReceiptPaymentDetail>();
            }

            if (rootCurrent.PaymentMethodDetails == null)
            {
                rootCurrent.PaymentMethodDetails = new List<PaymentMethodDetail>();
            }

            // An empty TableID is filled with Guid.Empty.ToString() before the header is
            // serialized.
            if (rootCurrent.saleReceipts != null && string.IsNullOrEmpty(rootCurrent.saleReceipts.TableID))
            {
                rootCurrent.saleReceipts.TableID = Guid.Empty.ToString();
            }

            DataSet _dataSet = new DataSet();
            DataTable dtData = new DataTable();

            StoreModel objstore = new StoreModel();

            if (!string.IsNullOrEmpty(AppSettings.Store))
            {
                objstore = JsonConvert.DeserializeObject<StoreModel>(AppSettings.Store);
            }

            dtData = ConvertObjectVsDataTable.ObjectToDataTable(objstore);
            dtData.TableName = "Stores";
            _dataSet.Tables.Add(dtData);

            dtData = new DataTable();
            dtData = ConvertObjectVsDataTable.ObjectToDataTable(rootCurrent.workstation);
            dtData.TableName = "Workstation";
            _dataSet.Tables.Add(dtData);

            dtData = new DataTable();
            dtData = ConvertObjectVsDataTable.ObjectToDataTable(rootCurrent.saleReceipts);
            dtData.TableName = "SaleReceipts";
            _dataSet.Tables.Add(dtData);

            dtData = new DataTable();
            dtData = ConvertObjectVsDataTable.ListObjectToDataTable(rootCurrent.saleReceiptDetails);
            dtData.TableName = "SaleReceiptDetails";
            _dataSet.Tables.Add(dtData);

            dtData = new DataTable();
            dtData = ConvertObjectVsDataTable.ListObjectToDataTable(rootCurrent.SaleReceiptPaymentDetails);
            dtData.TableName = "SaleReceiptPaymentDetail";
            _dataSet.Tables.Add(dtData);

            dtData = new DataTable();
            dtData = ConvertObjectVsDataTable.ListObjectToDataTable(rootCurrent.PaymentMethodDetails);
            dtData.TableName = "PaymentMethodDetail";
            _dataSet.Tables.Add(dtData);

            dtData = new DataTable();
            dtData.Columns.Add("SuggestedTips");
            DataRow row = dtData.NewRow();
            // The raw percentage configuration string is passed to the printer unchanged.
            row["SuggestedTips"] = AppSettings.CCSuggestedTips;
            dtData.Rows.Add(row);
            dtData.TableName = "SuggestedTips";
            _dataSet.Tables.Add(dtData);

            // customer
            if (rootCurrent.Customers == null && rootCurrent.saleReceipts != null && !string.IsNullOrEmpty(rootCurrent.saleReceipts.CustomerID))
            {
                // Looked up only when nothing is cached on rootCurrent and the receipt has a
                // CustomerID; the first match is kept for later prints.
                var result = JsonConvert.DeserializeObject<List<Customers>>(CustomerService.GetCustomerByID(rootCurrent.saleReceipts.CustomerID));
                if (result != null && result.Count > 0)
                {
                    rootCurrent.Customers = result[0];
                }
            }

            dtData = new DataTable();
            dtData.Columns.Add("empName");
            dtData.Columns.Add("WorkstationID");
            dtData.Columns.Add("ReceiptType");
            dtData.Columns.Add("TotalTendered");
            dtData.Columns.Add("TotalChange");
            dtData.Columns.Add("isPreview");
            dtData.Columns.Add("custPhone");
            dtData.Columns.Add("custAddress");
            dtData.Columns.Add("TableName");
            dtData.Columns.Add("ExtraFee");
            dtData.Columns.Add("DeliveryFee");
            dtData.Columns.Add("printChild");
            dtData.Columns.Add("iNumberOfCopy");
            dtData.Columns.Add("EmployeeNamePaid");
            dtData.Columns.Add("PrinterName");
            row = dtData.NewRow();
            string empName = string.Empty;
            string empPaidName = string.Empty;
            // The name of the employee who paid is blanked when it is the same name as the server,
            // so the receipt does not show one name twice.
            empName = Utility_Common.GetServerNamePrintReceipt(rootCurrent.saleReceipts.CashierID);
            empPaidName = AppSettings.Employee?.EmployeeFirstName;
            if (empName == empPaidName)
            {
                empPaidName = string.Empty;
            }

            row["empName"] = empName;
            row["WorkstationID"] = AppSettings.WorkStation.WorkstationName;
            row["ReceiptType"] = 1;
            // Tendered and change both take the cash balance.
            row["TotalTendered"] = BlanceDueByCash;
            row["TotalChange"] = BlanceDueByCash;
            row["isPreview"] = false;
            row["custPhone"] = rootCurrent.Customers == null ? string.Empty : rootCurrent.Customers.CustomerPhone1;
            row["custAddress"] = string.Empty;
            row["TableName"] = TableName;
            // The sum of the service, party, area and auto-gratuity fees: 10.00 + 0 + 2.00 + 5.00
            // prints 17.00.
            row["ExtraFee"] = TotalServiceFee + TotalParty + TotalArea + TotalAutoGratuity;
            row["DeliveryFee"] = 0;
            row["printChild"] = false;
            row["iNumberOfCopy"] = 1;
            row["EmployeeNamePaid"] = empPaidName;
            row["PrinterName"] = AppSettings.WorkStation?.Printer1Name;
            dtData.Rows.Add(row);
            dtData.TableName = "ParamsInfo";
            _dataSet.Tables.Add(dtData);

            dtData = new DataTable();
            dtData = ConvertObjectVsDataTable.ListObjectToDataTable(QOrderDBStatic.ListConfiguration);
            dtData.TableName = "Configuration";
            _dataSet.Tables.Add(dtData);


            return _dataSet;
        }

        /// <summary>
        /// Sends "PrinterService"/"Printer_SaleReceipt". Callers that check the result treat
        /// anything other than "1" in the first ResultPrinter row as a failed print.
        /// </summary>
        private async Task<string> Result_PrintSaleReceipt(DataSet dataSet)
        {
            try
            {
                string jsonParams = JsonConvert.SerializeObject(dataSet);
                sTargetFacade = "PrinterService";
                sTargetAction = "Printer_SaleReceipt";
                dsParamsNew = jsonParams;

                var result = await DependencyService.Get<IRequestService>().NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew);
                return result;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("Result_PrintSaleReceipt on Payment_SOrder_NoTipInLineViewModel", ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Manual reprint of the sale receipt. It is ignored while busy or during the double-click
        /// guard, and stops with a dialog when no receipt printer is set. The print runs on a
        /// background thread and warns unless the first result row is "1". It never sets IsBusy
        /// itself; the thread only clears it at the end.
        /// </summary>
        private void PrintSaleReceipt(object obj)
        {
            try
            {
                if (IsBusy)
                {
                    return;
                }

                if (AppSettings.CheckIsOpened_DoubleClick())
                {
                    return;
                }

                if (string.IsNullOrEmpty(AppSettings.WorkStation?.Printer1Name))
                {
                    IsBusy = false;
                    _dialogService.ShowDialog("No printers are assigned. \n Please setup Receipt Printer in Settings", "Printing Problem", "OK", eMessage.Warning);
                    return;
                }

                Thread thrLogin = new Thread(() =>
                {
                    try
                    {
                        DataSet _dataSetTrans = InitForPrint_SaleReceipt();
                        var resultPrinterEntitys = JsonConvert.DeserializeObject<RootResultPrinter>(Result_PrintSaleReceipt(_dataSetTrans).Result);
                        if (resultPrinterEntitys == null || resultPrinterEntitys.ResultPrinter == null || resultPrinterEntitys.ResultPrinter.Count == 0 || resultPrinterEntitys.ResultPrinter[0].Result != "1")
                        {
                            _dialogService.ShowDialog("Print Sale Receipt: FAILED", "Warning", "OK", eMessage.Warning);
                        }

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            IsBusy = false;
                        });
                    }
                    catch (Exception ex)
                    {
                        MireTraOderLogger.Error("PrintSaleReceipt On Payment_SOrder_NoTipInLineViewModel", ex);
                    }
                });
                thrLogin.IsBackground = true;
                thrLogin.Start();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("PrintSaleReceipt on Payment_SOrder_NoTipInLineViewModel", ex);
            }
        }

        /// <summary>
        /// Sends "PrinterService"/"Printer_StoreReceipt" with the transaction payload.
        /// </summary>
        private async Task<string> Result_PrintStoreReceipt(DataSet dataSet)
        {
            try
            {
                string jsonParams = JsonConvert.SerializeObject(dataSet);
                sTargetFacade = "PrinterService";
                sTargetAction = "Printer_StoreReceipt";
                dsParamsNew = jsonParams;

                var result = await DependencyService.Get<IRequestService>().NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew);
                return result;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("Result_PrintSaleReceipt on Payment_SOrder_NoTipInLineViewModel", ex.Message);
                return string.Empty;
            }
        }
        /// <summary>
        /// Works like PrintSaleReceipt, but the payload comes from InitForPrint_Receipt, which is
        /// built from transactionDetailCurrent.
        /// </summary>
        private void PrintStoreReceipt(object obj)
        {
            try
            {
                if (IsBusy)
                {
                    return;
                }

                if (AppSettings.CheckIsOpened_DoubleClick())
                {
                    return;
                }

                if (string.IsNullOrEmpty(AppSettings.WorkStation?.Printer1Name))
                {
                    IsBusy = false;
                    _dialogService.ShowDialog("No printers are assigned. \n Please setup Receipt Printer in Settings", "Printing Problem", "OK", eMessage.Warning);
                    return;
                }

                Thread thrLogin = new Thread(() =>
                {
                    try
                    {
                        DataSet _dataSetTrans = InitForPrint_Receipt();
                        var resultPrinterEntitys = JsonConvert.DeserializeObject<RootResultPrinter>(Result_PrintStoreReceipt(_dataSetTrans).Result);
                        if (resultPrinterEntitys == null || resultPrinterEntitys.ResultPrinter == null || resultPrinterEntitys.ResultPrinter.Count == 0 || resultPrinterEntitys.ResultPrinter[0].Result != "1")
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
                        MireTraOderLogger.Error("PrintStoreReceipt On Payment_SOrder_NoTipInLineViewModel", ex);
                    }
                });
                thrLogin.IsBackground = true;
                thrLogin.Start();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("PrintStoreReceipt on Payment_SOrder_NoTipInLineViewModel", ex);
            }
        }

        /// <summary>
        /// Sends "PrinterService"/"Printer_CustomerReceipt" with the transaction payload.
        /// </summary>
        private async Task<string> Result_PrintCustomerReceipt(DataSet dataSet)
        {
            try
            {
                string jsonParams = JsonConvert.SerializeObject(dataSet);
                sTargetFacade = "PrinterService";
                sTargetAction = "Printer_CustomerReceipt";
                dsParamsNew = jsonParams;

                var result = await DependencyService.Get<IRequestService>().NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew);
                return result;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("Result_PrintCustomerReceipt on Payment_SOrder_NoTipInLineViewModel", ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Works like PrintStoreReceipt but asks for the customer copy.
        /// </summary>
        private void PrintCustomerReceipt(object obj)
        {
            try
            {
                if (IsBusy)
                {
                    return;
                }

                if (AppSettings.CheckIsOpened_DoubleClick())
                {
                    return;
                }

                if (string.IsNullOrEmpty(AppSettings.WorkStation?.Printer1Name))
                {
                    IsBusy = false;
                    _dialogService.ShowDialog("No printers are assigned. \n Please setup Receipt Printer in Settings", "Printing Problem", "OK", eMessage.Warning);
                    return;
                }

                Thread thrLogin = new Thread(() =>
                {
                    try
                    {
                        DataSet _dataSetTrans = InitForPrint_Receipt();
                        var resultPrinterEntitys = JsonConvert.DeserializeObject<RootResultPrinter>(Result_PrintCustomerReceipt(_dataSetTrans).Result);
                        if (resultPrinterEntitys == null || resultPrinterEntitys.ResultPrinter == null || resultPrinterEntitys.ResultPrinter.Count == 0 || resultPrinterEntitys.ResultPrinter[0].Result != "1")
                        {
                            _dialogService.ShowDialog("Print Customer Receipt: FAILED", "Warning", "OK", eMessage.Warning);
                        }
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            IsBusy = false;
                        });

                    }
                    catch (Exception ex)
                    {
                        MireTraOderLogger.Error("PrintCustomerReceipt On Payment_SOrder_NoTipInLineViewModel", ex);
                    }
                });
                thrLogin.IsBackground = true;
                thrLogin.Start();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("PrintStoreReceipt on Payment_SOrder_NoTipInLineViewModel", ex);
            }
        }

        /// <summary>
        /// Drops the references to the listed command objects and then forces a collection with
        /// GC.Collect. Back and ButtonInforBackHome both call it before leaving the page.
        /// </summary>
        protected void OnDispose()
        {
            this.BackCommand = null;
            this.BackTipCommand = null;
            this.BackTipPerCentCommand = null;
            this.ButtonInforBackHomeCommand = null;
            this.CashCommand = null;
            this.CCMobileCommand = null;
            this.ForcedCommand = null;
            this.CreditCardCommand = null;
            this.CustomTipCommand = null;
            this.InputTipCommand = null;
            this.NextTipCommand = null;
            this.NoTipCommand = null;
            this.PrintCustomerReceiptCommand = null;
            this.PrintSaleReceiptCommand = null;
            this.PrintStoreReceiptCommand = null;
            this.Suggest1Command = null;
            this.Suggest2Command = null;
            this.Suggest3Command = null;
            this.AddTipContinueCommand = null;
           
            this.BackShowSignaturePadCommand = null;
            
            this.CloseTipCommand = null;

            GC.Collect();
        }
        #endregion

        #region Events

        #region Cash
        /// <summary>
        /// Records a cash payment. It is guarded by IsBusy and the double-click check. A background
        /// thread first creates the receipt when it has no number, then sends an "updateReceipt"
        /// with a method-1 row for the whole cash balance. Success sets _paySuccess and shows the
        /// cash panel. Unlike the card path, this path does not set IsCreateReceiptOnPayment.
        /// </summary>
        private void Cash(object obj)
        {
            try
            {
               
                if (IsBusy)
                {
                    return;
                }

                if (AppSettings.CheckIsOpened_DoubleClick())
                {
                    return;
                }

                IsBusy = true;
                Thread thrSaveSignaturePad = new Thread(() =>
                {
                    try
                    {
                        #region Create Receipt
                        if (string.IsNullOrEmpty(rootCurrent.saleReceipts.SaleReceiptNumber))
                        {
                            // The new receipt is created with status CLO; InitDatasetForPayment
                            // then stores its own status on the header.
                            rootCurrent.saleReceipts.TransactionStatusID = eTransactionStatus.CLO;
                            DataSet _dataSetReceipt = new DataSet();
                            InitDatasetForSumit(_dataSetReceipt);

                            var resultReceiptNumber = JsonConvert.DeserializeObject<RootResultReceipt>(ResultSubmit(_dataSetReceipt).Result);
                            if (resultReceiptNumber == null || (resultReceiptNumber.ERROR_TABLE != null && resultReceiptNumber.ERROR_TABLE.Count > 0))
                            {
                                _dialogService.ShowDialog("Submit Failed", "Warning", "OK", eMessage.Warning);
                                IsBusy = false;
                                return;
                            }
                            else if (resultReceiptNumber.ID != null && resultReceiptNumber.ID.Count > 0)
                            {
                                // The first ID row gives the new receipt's ID and number, stored
                                // both in the fields and on rootCurrent so that the update below
                                // targets this receipt. A response with neither errors nor ID rows
                                // continues without a number.
                                SaleReceiptID = resultReceiptNumber.ID[0].saleID;
                                SaleReceiptNumber = resultReceiptNumber.ID[0].ReceiptNum;
                                rootCurrent.saleReceipts.SaleReceiptID = SaleReceiptID;
                                rootCurrent.saleReceipts.SaleReceiptNumber = SaleReceiptNumber;
                            }
                        }
                        #endregion Create Receipt

                        DataSet _dataSet  = new DataSet();

                        InitDatasetForPayment(rootCurrent, _dataSet, 1);
                        var resultRootResultReceipt = JsonConvert.DeserializeObject<RootResultReceipt>(ResultPaymentUpdateReceipt(_dataSet).Result);
                        if (resultRootResultReceipt != null && (resultRootResultReceipt.ERROR_TABLE == null || resultRootResultReceipt.ERROR_TABLE.Count == 0))
                        {
                            _paySuccess = true;
                            popupShowInforCash_CCMobileVisible = true;
                        }
                        else
                        {
                            // Failures clear IsBusy straight away and return, which skips the
                            // UI-thread reset at the end.
                            IsBusy = false;
                            _dialogService.ShowDialog("Cash Failed", "Warning", "OK", eMessage.Warning);
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        MireTraOderLogger.Error("Cash on Payment_SOrder_NoTipInLineViewModel", ex);
                    }
                    
                    // Runs after a success, and also after an exception is logged.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        IsBusy = false;
                    });
                });
                thrSaveSignaturePad.IsBackground = true;
                thrSaveSignaturePad.Start();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("Cash on Payment_SOrder_NoTipInLineViewModel", ex);
            }
        }
        #endregion

        #region Credit Card
        /// <summary>
        /// The card sale. It stops with a dialog when the terminal IP is missing, and returns if
        /// busy. It then shows the card popup, sets the amount to balance plus tip and marks the
        /// view busy. A dedicated thread checks the payment service, creates the receipt when
        /// needed, settles RefNo, sends the PAX SALE and branches on the ReturnCode. Paths that do
        /// not return early clear the busy flag and the card popups on the UI thread at the end.
        /// </summary>
        private void SaveCreditCard()
        {
            try
            {
                ApprovedPrevious = "";
                if (AppSettings.TerminalInfo == null || string.IsNullOrEmpty(AppSettings.TerminalInfo.IPAddress))
                {
                    _dialogService.ShowDialog("Please setup ID address of terminal", "Information", "OK", eMessage.Information);
                    return;
                }

                if (IsBusy)
                {
                    return;
                }

                popupShowCreditCardVisible = true;
                TipMoneyVisible = TipMoney > 0 ? true : false;

                // On the automatic start TipMoney is 0, so the amount is just the balance, for
                // example 82.40.
                TotalFinalAmount = Math.Round(BlanceDueByCredit + TipMoney, 2, MidpointRounding.AwayFromZero);
                IsBusy = true;
                Thread thrLogin = new Thread(async () =>
                {
                    try
                    {
                        // The service address is built from AppSettings.UrlPaymentService and
                        // QOrderPaymentServiceAddress. When the check fails, the popup is hidden
                        // and the dialog is awaited before the busy flag is cleared.
                        if (!AppSettings.ServiceExists(string.Format(AppSettings.UrlPaymentService, AppSettings.QOrderPaymentServiceAddress),4000,2000 ,2000))
                        {
                            popupShowCreditCardVisible = false;
                            await _dialogService.ShowDialog("Can not process payment service.", "Warning", "OK", eMessage.None);
                            IsBusy = false;
                            return;
                        }
                        #region Create Receipt
                        if (string.IsNullOrEmpty(rootCurrent.saleReceipts.SaleReceiptNumber))
                        {
                            // Only this path sets IsCreateReceiptOnPayment, so Back later sends
                            // the refresh message for the receipt created here.
                            rootCurrent.saleReceipts.TransactionStatusID = eTransactionStatus.CLO;
                            DataSet _dataSetReceipt = new DataSet();
                            InitDatasetForSumit(_dataSetReceipt);

                            var resultReceiptNumber = JsonConvert.DeserializeObject<RootResultReceipt>(ResultSubmit(_dataSetReceipt).Result);
                            if (resultReceiptNumber == null || (resultReceiptNumber.ERROR_TABLE != null && resultReceiptNumber.ERROR_TABLE.Count > 0))
                            {
                                popupShowCreditCardVisible = false;
                                await _dialogService.ShowDialog("Submit Failed", "Warning", "OK", eMessage.Warning);
                                IsBusy = false;
                                return;
                            }
                            else if (resultReceiptNumber.ID != null && resultReceiptNumber.ID.Count > 0)
                            {
                                SaleReceiptID = resultReceiptNumber.ID[0].saleID;
                                SaleReceiptNumber = resultReceiptNumber.ID[0].ReceiptNum;
                                IsCreateReceiptOnPayment = true;
                                rootCurrent.saleReceipts.SaleReceiptID = SaleReceiptID;
                                rootCurrent.saleReceipts.SaleReceiptNumber = SaleReceiptNumber;
                            }
                        }
                        #endregion Create Receipt

                        DataSet _dataset = new DataSet();
                        RootResultPaymentCreditCard taskResult = new RootResultPaymentCreditCard();
                        // Without a receipt created on this screen, the ID comes from rootCurrent.
                        if (string.IsNullOrEmpty(SaleReceiptID))
                        {
                            SaleReceiptID = rootCurrent.saleReceipts.SaleReceiptID;
                        }
                        // An existing RefNo is reused. Otherwise a clock-based one is made and
                        // passed with the receipt ID to receiptService.UpdateRefNoSaleReceipt.
                        if (!string.IsNullOrEmpty(rootCurrent.saleReceipts.RefNo))
                        {
                            RefNo = rootCurrent.saleReceipts.RefNo;
                        }
                        else
                        {
                            RefNo = DateTime.Now.ToString("HHmmssff");
                            receiptService.UpdateRefNoSaleReceipt(SaleReceiptID, RefNo);
                        }

                        _dataset = new DataSet();
                        InitDatasetForCreditCard(_dataset);
                        // Blocks this thread until the terminal service answers. An empty or
                        // unparsable response gives null, which leads to the "Technical Problem"
                        // alert below.
                        taskResult = JsonConvert.DeserializeObject<RootResultPaymentCreditCard>(Task_PaymentCreditCard(_dataset).Result);
                        if (taskResult != null && taskResult.TransactionDetail != null && taskResult.TransactionDetail.Count > 0)
                        {
                            TransactionDetail transactionDetail = taskResult.TransactionDetail[0];
                            CustomerName = transactionDetail.CustomerName;
                            rootCurrent.AuthorCode = transactionDetail.AuthCode;
                            // Return code 4444 gets a communication alert with Cancel and Retry.
                            if (transactionDetail.ReturnCode == "4444")
                            {
                                IsBusy = false;
                                TitleInforError = "Communication Error";
                                SubTitleInforError = "";
                                DescriptionInforError = "Please turn on or check ethernet cable / wifi on the credit card terminal";
                                CancelBtnAlert = "Cancel";
                                OKBtnAlert = "Retry";
                                ShowAndHideFullScreenAlert(true, eMessage.Error);
                            }
                            else if (transactionDetail.ReturnCode == "000000")
                            {
                                #region Insert TransactionDetail
                                // Approved: the terminal's answer is saved as a new record through
                                // "AddTransactionDetail". Building that entity also sets
                                // TransactionID, TransactionDetailID and transactionDetailCurrent.
                                _dataset = new DataSet();
                                InitDataset_CreditCard_ForMerchant_TransactionDetail(_dataset, transactionDetail);
                                var result_anDetail = JsonConvert.DeserializeObject<RootResultMerchant>(Task_Save_TransactionDetail(_dataset, true).Result);
                                if (result_anDetail != null && result_anDetail.TransactionDetails != null && result_anDetail.TransactionDetails.Count > 0)
                                {
                                    transactionDetail = result_anDetail.TransactionDetails[0];
                                    if (transactionDetailCurrent != null)
                                    {
                                        // Copies back the Number that the merchant service gave
                                        // the saved record.
                                        transactionDetailCurrent.Number = transactionDetail.Number;
                                    }
                                    transactionCurrent = transactionDetail;
                                    // dsHien chi 1 loại payment tip inline
                                    if (Math.Round(BlanceDueByCredit - transactionDetail.AuthorizeAmount.GetValueOrDefault(), 2, MidpointRounding.AwayFromZero) > 0)
                                    {
                                        // Partial approval: with a balance of 82.40 and 60.00
                                        // authorized, 22.40 is still due. The receipt is updated
                                        // with status OPER, so only the authorized amount less its
                                        // fee is added to PaidAmount, and the rest is left for
                                        // another payment.
                                        _dataset = new DataSet();
                                        InitDatasetForPayment(rootCurrent, _dataset, 2, eTransactionStatus.OPER, transactionDetail);
                                        var updateReceipt = JsonConvert.DeserializeObject<RootResultReceipt>(ResultPaymentUpdateReceipt(_dataset).Result);
                                        if (updateReceipt != null && (updateReceipt.ERROR_TABLE == null || updateReceipt.ERROR_TABLE.Count == 0))
                                        {
                                            // The shown amount becomes the authorized amount, and
                                            // the message formats both figures with "n2".
                                            TotalFinalAmount = Math.Round(transactionDetail.AuthorizeAmount.GetValueOrDefault(), 2, MidpointRounding.AwayFromZero);
                                            popupShowTipPerCentVisible = false;
                                            popupShowTipVisible = false;
                                            popupShowSignaturePadVisible = false;
                                            TitleInforError = "APPROVED PARTIAL AMOUNT";
                                            DescriptionInforError = $"Total is {TotalFinalTotal.ToString("n2")} but the card don't have enough fund. Only approved for {transactionDetail.AuthorizeAmount.GetValueOrDefault().ToString("n2")}";
                                            popupShowApprovedPartialAmountVisible = true;

                                            // Counts as a successful payment for navigation, and
                                            // starts printing the customer and store receipts
                                            // without waiting for them.
                                            _paySuccess = true;
                                            PrintSale_Customer_Store();
                                        }
                                        else
                                        {
                                            // A failed update leads to a re-login with the
                                            // employee code, a reload of the receipt through
                                            // InitAgainReceipt and one more OPER update.
                                            AppSettings.AutoLoginAgain(AppSettings.Employee?.EmployeeCode.ToString());
                                            _dataset = new DataSet();
                                            InitAgainReceipt();
                                            InitDatasetForPayment(rootCurrent, _dataset, 2, eTransactionStatus.OPER, transactionDetail);
                                            var updateReceipt_autoLogin = JsonConvert.DeserializeObject<RootResultReceipt>(ResultPaymentUpdateReceipt(_dataset).Result);
                                            if (updateReceipt_autoLogin != null && (updateReceipt_autoLogin.ERROR_TABLE == null || updateReceipt_autoLogin.ERROR_TABLE.Count == 0))
                                            {
                                                TotalFinalAmount = Math.Round(transactionDetail.Amount.GetValueOrDefault(), 2, MidpointRounding.AwayFromZero);
                                                popupShowTipPerCentVisible = false;
                                                popupShowTipVisible = false;
                                                popupShowSignaturePadVisible = false;
                                                TitleInforError = "APPROVED PARTIAL AMOUNT";
                                                DescriptionInforError = $"Total is {TotalFinalTotal} but the card don't have enough fund. Only approved for {transactionDetail.Amount}";
                                                popupShowApprovedPartialAmountVisible = true;

                                                _paySuccess = true;
                                                PrintSale_Customer_Store();
                                            }
                                            else
                                            {
                                                // Shows the receipt number padded to six digits, or
                                                // "xxxxxx" when there is none, along with the card
                                                // details of the transaction.
                                                TitleInforError = "Update Sale Receipt Failed #: " + (string.IsNullOrEmpty(SaleReceiptNumber) ? "xxxxxx" : SaleReceiptNumber.PadLeft(6, '0'));
                                                DescriptionInforError = $"{transactionDetail.TenderType} - {transactionDetail.CardNumber} - {transactionDetail.Description} - {transactionDetail.Total}";
                                                popupShowCreditWaitingVisible = false;
                                                popupShowInforErrorVisible = true;
                                                IsBusy = false;
                                                return;
                                            }
                                        }
                                    }
                                    else
                                    {

                                        // Full approval: the tip chooser opens. The payment then
                                        // continues in the tip and signature handlers and ends in
                                        // SaveTipAsync or CloseTip.
                                        popupShowTipPerCentVisible = true;
                                    }
                                }
                                else
                                {
                                    // The terminal approved the sale but no record could be saved;
                                    // only an error popup follows.
                                    IsBusy = false;
                                    TitleInforError = "Can not to save transaction detail on database";
                                    popupShowInforErrorVisible = true;
                                }
                                #endregion
                            }
                            else if (transactionDetail.ReturnCode.ToUpper() == "ERROR")
                            {
                                // The text of an ERROR response picks the case. The exact POSLINK
                                // connect-error text shows a Retry alert. A plain "CONNECT ERROR"
                                // only calls AppSettings.InitAgainWorkstaion and shows no alert.
                                // Any other text becomes the alert description.
                                TitleInforError = "Error";
                                SubTitleInforError = "";

                                if (transactionDetail.TextResponse.Equals("POSLINK COMMUNICATION ERROR: CONNECT ERROR"))
                                {
                                    DescriptionInforError = "Please turn on or check ethernet cable / wifi on the credit card terminal";
                                    CancelBtnAlert = "Cancel";
                                    OKBtnAlert = "Retry";
                                    ShowAndHideFullScreenAlert(true, eMessage.Error);
                                }
                                else if (transactionDetail.TextResponse == "CONNECT ERROR")
                                {
                                    AppSettings.InitAgainWorkstaion();
                                }
                                else
                                {
                                    DescriptionInforError = transactionDetail.TextResponse;
                                    CancelBtnAlert = "Cancel";
                                    OKBtnAlert = "Retry";
                                    ShowAndHideFullScreenAlert(true, eMessage.Error);
                                }
                            }
                            else if (transactionDetail.ReturnCode.ToUpper() == "100011")
                            {
                                //RefNum is the same as previous attempt.Use InvNum for new RefNum.
                                if (RefNo == transactionDetail.InvNum)
                                {
                                    #region Insert TransactionDetail
                                    // The response is rewritten to approved values before it is
                                    // saved, so the record looks like a fresh approval. This path
                                    // makes no partial-amount check and opens the tip chooser
                                    // directly.
                                    _dataset = new DataSet();
                                    transactionDetail.ReturnCode = "000000";
                                    transactionDetail.TextResponse = "OK";
                                    transactionDetail.Result = "Approved";
                                    transactionDetail.Description = "Success";
                                    transactionDetail.TranStatus = "ACTIVE";
                                    InitDataset_CreditCard_ForMerchant_TransactionDetail(_dataset, transactionDetail);
                                    var result_anDetail = JsonConvert.DeserializeObject<RootResultMerchant>(Task_Save_TransactionDetail(_dataset, true).Result);
                                    if (result_anDetail != null && result_anDetail.TransactionDetails != null && result_anDetail.TransactionDetails.Count > 0)
                                    {
                                        transactionDetail = result_anDetail.TransactionDetails[0];
                                        if (transactionDetailCurrent != null)
                                        {
                                            transactionDetailCurrent.Number = transactionDetail.Number;
                                        }
                                        transactionCurrent = transactionDetail;
                                        ApprovedPrevious = "*Transaction was approved from previous attempt";
                                        popupShowTipPerCentVisible = true;
                                    }
                                    else
                                    {
                                        IsBusy = false;
                                        TitleInforError = "Can not to save transaction detail on database";
                                        popupShowInforErrorVisible = true;
                                    }
                                    #endregion
                                }
                                else
                                {
                                    // A different reference means the same card and amount were
                                    // charged before. Unless the charge is already forced or
                                    // duplicate checking is off, the "Duplicate?" alert asks
                                    // whether to continue.
                                    IsBusy = false;
                                    if (!ForcedDuplicate && AppSettings.CheckDuplicateTransactions)
                                    {
                                        TitleInforError = "Duplicate?";
                                        SubTitleInforError = "";
                                        DescriptionInforError = $"This card was previously charged for the same amount of {TotalFinalAmount.ToString("C")}";
                                        CancelBtnAlert = "Stop";
                                        OKBtnAlert = $"Continue to charge {TotalFinalAmount.ToString("C", System.Globalization.CultureInfo.DefaultThreadCurrentCulture)}";
                                        ShowAndHideFullScreenAlert(true, eMessage.Warning);
                                    }
                                    else
                                    {
                                        // IsBusy was cleared just above, so the SaveCreditCard
                                        // inside Forced passes its busy check and starts a new
                                        // thread with Forced "1".
                                        Forced(null);
                                        // The forced charge clears the busy flag and popups itself.
                                        return;
                                    }
                                }
                            }
                            else if (transactionDetail.ReturnCode == "100002")
                            {
                                // Return code 100002 leaves the screen through Back on the main
                                // thread, and the return skips this thread's final reset.
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    this.Back(null);
                                });
                            
                                return;
                            }
                            else
                            {
                                // A "TIMEOUT" response gets a warning alert offering to continue
                                // with the same amount. Any other code shows the terminal text as
                                // the title with Stop and Continue buttons.
                                if (transactionDetail.TextResponse.Equals("TIMEOUT"))
                                {
                                    TitleInforError = "Timeout Expire";
                                    SubTitleInforError = "";
                                    DescriptionInforError = $"This processing of credit card terminal is timeout.\n Do you want to continue with the amount {TotalFinalAmount.ToString("C")}?";
                                    CancelBtnAlert = "Cancel";
                                    OKBtnAlert = "Continue";
                                    ShowAndHideFullScreenAlert(true, eMessage.Warning);
                                }
                                else
                                {
                                    TitleInforError = transactionDetail.TextResponse;
                                    SubTitleInforError = "";
                                    DescriptionInforError = $"Unable to process credit card with the amount {TotalFinalAmount.ToString("C")}.\n Do you want try again?";
                                    CancelBtnAlert = "Stop";
                                    OKBtnAlert = $"Continue to charge {TotalFinalAmount.ToString("C", System.Globalization.CultureInfo.DefaultThreadCurrentCulture)}";
                                    ShowAndHideFullScreenAlert(true, eMessage.Error);
                                }
                            }
                        }
                        else
                        {
                            // No transaction rows at all, including an empty response, counts as a
                            // technical problem.
                            TitleInforError = "Technical Problem";
                            SubTitleInforError = "";
                            DescriptionInforError = $"Unable to process credit card with the amount {TotalFinalAmount.ToString("C")} due to a technical problem.\n Please run diagnose and try again later";
                            CancelBtnAlert = "Cancel";
                            OKBtnAlert = "Diagnose and fix problems";
                            ShowAndHideFullScreenAlert(true, eMessage.Error);

                        }
                    }
                    catch (Exception ex)
                    {
                        // After an exception is logged, the reset block below still runs.
                        MireTraOderLogger.Error("Credit Card on Payment_SOrder_NoTipInLineViewModel", ex);
                    }
                    // Clears the busy flag and every card popup on the UI thread, since the view
                    // binds to them.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        IsBusy = false;
                        popupShowCreditCardVisible = false;
                        popupShowCreditWaitingVisible = false;
                        popupShowCreditWaitingVOIDVisible = false;
                    });
                });
                thrLogin.IsBackground = true;
                thrLogin.Start();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("Credit Card on Payment_SOrder_NoTipInLineViewModel", ex);
            }
        }
        /// <summary>
        /// The manual card button. It has no double-click guard, hides the card error popup and
        /// calls SaveCreditCard, which repeats the IP and busy checks.
        /// </summary>
        private void CreditCard(object obj)
        {
            try
            {
                if (IsBusy)
                {
                    return;
                }
                popupShowInforCreditCardErrorVisible = false;
                SaveCreditCard();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("Credit Card on Payment_SOrder_NoTipInLineViewModel", ex);
            }
        }
        #region Task

        /// <summary>
        /// Builds a one-row table with the current RefNo and the terminal IP for a status check on
        /// the terminal.
        /// </summary>
        private void InitDatasetFor_CheckStatus_CreditCard(DataSet dataSet)
        {
            DataTable dtRefNo = new DataTable();
            dtRefNo.Columns.Add("RefNo");
            dtRefNo.Columns.Add("IpAddress");
            DataRow row = dtRefNo.NewRow();
            row["RefNo"] = RefNo;
            row["IpAddress"] = AppSettings.TerminalInfo.IPAddress;
            dtRefNo.Rows.Add(row);
            dataSet.Tables.Add(dtRefNo);
        }

        /// <summary>
        /// Sends "PAX"/"CHECKSTATUS" through the payment service and returns the raw response, or
        /// an empty string after logging an exception.
        /// </summary>
        private async Task<string> Task_CheckStatus_PaymentCreditCard(DataSet dataSet)
        {
            try
            {
                string jsonParams = JsonConvert.SerializeObject(dataSet);
                sTargetFacade = "PAX";
                sTargetAction = "CHECKSTATUS";
                dsParamsNew = jsonParams;

                var result = await DependencyService.Get<IRequestPaymentService>().ProcessRequestForQOrder(sTargetFacade, sTargetAction, dsParamsNew);
                return result;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("Task_CheckStatus_PaymentCreditCard", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Builds the Params table for a PAX SALE: the card balance as purchase, TipMoney as tip,
        /// the shared RefNo, the terminal IP and a new clock-based InvNum. Return code 100011 later
        /// compares RefNo against the InvNum the terminal reports.
        /// </summary>
        private void InitDatasetForCreditCard(DataSet dataSet)
        {
            ParamCreditCard param = new ParamCreditCard
            {
                AmountPurchase = BlanceDueByCredit,
                InvNum = DateTime.Now.ToString("HHmmssff"),
                IPAddress = AppSettings.TerminalInfo.IPAddress,
                TenderType = "CREDIT",
                TransType = "SALE",
                RefNo = RefNo,
                TipAmount = TipMoney
            };
            // Anything other than "1" is sent as an empty string, meaning the charge is not
            // forced.
            param.Forced = ForcedDuplicate ? "1" : string.Empty;

            DataTable dtParm = new DataTable();
            dtParm = ConvertObjectVsDataTable.ObjectToDataTable(param);
            dtParm.TableName = "Params";
            dataSet.Tables.Add(dtParm);

            if (GoPing < 1)
            {
                //Kiểm tra host có available hay không?
                DataTable dtPing = new DataTable();
                // Added only to the first SALE request of this view model, because GoPing goes
                // from 0 to 1 below.
                dtPing.TableName = "PingFirstTime";
                dtPing.Columns.Add("IsPing");
                dtPing.Rows.Add("");
                dataSet.Tables.Add(dtPing);

                ++GoPing;
            }
        }

        /// <summary>
        /// Sends "PAX"/"SALE" and returns the raw response; an exception is logged and gives an
        /// empty string.
        /// </summary>
        private async Task<string> Task_PaymentCreditCard(DataSet dataSet)
        {
            try
            {
                string jsonParams = JsonConvert.SerializeObject(dataSet);
                sTargetFacade = "PAX";
                sTargetAction = "SALE";
                dsParamsNew = jsonParams;

                var result = await DependencyService.Get<IRequestPaymentService>().ProcessRequestForQOrder(sTargetFacade, sTargetAction, dsParamsNew);
                return result;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("Task_PaymentCreditCard", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Builds the Params table for a PAX ADJUST that applies TipMoney. When a saved transaction
        /// exists, its RefNo replaces the screen RefNo and its OrderID is sent as OrigRefNum.
        /// </summary>
        private void InitDatasetForTIPCreditCard(DataSet dataSet)
        {
            ParamCreditCard param = new ParamCreditCard
            {
                AmountPurchase = BlanceDueByCredit,
                InvNum = DateTime.Now.ToString("HHmmssff"),
                IPAddress = AppSettings.TerminalInfo.IPAddress,
                TenderType = "CREDIT",
                TransType = "ADJUST",
                RefNo = RefNo,
                TipAmount = TipMoney
            };
            if (transactionCurrent != null)
            {
                param.RefNo = transactionCurrent.RefNo;
                param.OrigRefNum = transactionCurrent.OrderID;
            }

            DataTable dtParm = new DataTable();
            dtParm = ConvertObjectVsDataTable.ObjectToDataTable(param);
            dtParm.TableName = "Params";
            dataSet.Tables.Add(dtParm);
        }

        /// <summary>
        /// Sends "PAX"/"ADJUST"; SaveTipAsync parses the answer the same way as the SALE.
        /// </summary>
        private async Task<string> Task_PaymentForTIPCreditCard(DataSet dataSet)
        {
            try
            {
                string jsonParams = JsonConvert.SerializeObject(dataSet);
                sTargetFacade = "PAX";
                sTargetAction = "ADJUST";
                dsParamsNew = jsonParams;

                var result = await DependencyService.Get<IRequestPaymentService>().ProcessRequestForQOrder(sTargetFacade, sTargetAction, dsParamsNew);
                return result;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("Task_PaymentForTIPCreditCard", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Copies the terminal's TransactionDetail into an entity and fills in the receipt,
        /// terminal, employee, fee and table fields. A new record gets a fresh GUID kept in
        /// TransactionID; with _IsAddNew false, the ADJUST path reuses TransactionID so that the
        /// sale's record is updated. TransactionDetailID and transactionDetailCurrent are set as
        /// side effects.
        /// </summary>
        private void InitDataset_CreditCard_ForMerchant_TransactionDetail(DataSet dataSet, TransactionDetail transactionDetail, bool _IsAddNew = true)
        {
            TransactionDetailEntity transactionDetailEntity = new TransactionDetailEntity();
            CopyInitObject.CopyObject(transactionDetail, ref transactionDetailEntity);

            if (_IsAddNew)
            {
                transactionDetailEntity.ID = Guid.NewGuid().ToString();
                TransactionID = transactionDetailEntity.ID;
            }
            else
            {
                transactionDetailEntity.ID = TransactionID;
            }

            transactionDetailEntity.IsTipInLine = false;
            transactionDetailEntity.Date = DateTime.Now;
            transactionDetailEntity.BatchTotal = 0;
            transactionDetailEntity.BatchStatus = string.Empty;
            transactionDetailEntity.ItemID = string.Empty;
            transactionDetailEntity.ShiftID = string.Empty;
            transactionDetailEntity.Register = string.Empty;
            transactionDetailEntity.RegisterID = AppSettings.TerminalInfo.Serial;
            transactionDetailEntity.TicketNumber = rootCurrent.saleReceipts.SaleReceiptNumber;
            transactionDetailEntity.MerchantAccount = AppSettings.TerminalInfo.MerchantID;
            transactionDetailEntity.MerchantID = AppSettings.TerminalInfo.Serial;
            transactionDetailEntity.RefNo = RefNo;
            transactionDetailEntity.InvoiceNo = rootCurrent.saleReceipts.InvoiceNum;
            transactionDetailEntity.TranType = eTranType.Sale.ToString();
            transactionDetailEntity.TenderType = eTenderType.CreditCard.ToString();
            transactionDetailEntity.TranStatus = eTranStatus.ACTIVE.ToString();
            // Stores the screen's current TotalSVCFee, including the recomputation done for
            // earlier payments.
            transactionDetailEntity.SVCFee = TotalSVCFee;
            // A 5.00 tip with the terminal SVCFee above zero and MerchantFee 3 gives 0.15; a
            // terminal SVCFee of 0 makes it 0.
            transactionDetailEntity.SVCFeeForGratuity = Math.Round(TipMoney * (AppSettings.TerminalInfo.SVCFee > 0 ? AppSettings.TerminalInfo.MerchantFee : 0) / 100, 2, MidpointRounding.AwayFromZero);
            // List.Find returns null when no employee matches, and the names below are then null.
            Employee employee = QOrderDBStatic.ListAllEmployee.Find(o => o.EmployeeID == rootCurrent.saleReceipts.CashierID);
            Employee employeePaid = QOrderDBStatic.ListAllEmployee.Find(o => o.EmployeeID == rootCurrent.saleReceipts.EmployeePaidID);

            // A null EmployeePaidID gives the string form of the type's default value.
            transactionDetailEntity.UserID = rootCurrent.saleReceipts.EmployeePaidID.GetValueOrDefault().ToString();
            transactionDetailEntity.Cashier = employeePaid?.EmployeeFirstName;
            transactionDetailEntity.ServerID = rootCurrent.saleReceipts.CashierID.ToString();
            transactionDetailEntity.ServerName = employee?.EmployeeFirstName;

            transactionDetailEntity.SubTotal = TotalSubTotal;
            transactionDetailEntity.TaxAmount = TotalTax;
            transactionDetailEntity.DiscountAmount = TotalDiscount;
            transactionDetailEntity.TotalAmount = Total;

            transactionDetailEntity.PartyServiceFeeAmount = TotalParty;
            transactionDetailEntity.ServiceFee = TotalServiceFee;
            transactionDetailEntity.AreaFeeAmount = TotalArea;
            // The service charge adds the service, area, party and auto-gratuity fees.
            transactionDetailEntity.ServiceCharge = TotalServiceFee + TotalArea + TotalParty + TotalAutoGratuity;
            transactionDetailEntity.AutoGratuityAmount = TotalAutoGratuity;

            transactionDetailEntity.WorkstationID = AppSettings.WorkStation?.WorkstationID;
            transactionDetailEntity.WorkstationName = AppSettings.WorkStation?.WorkstationName;
            transactionDetailEntity.TerminalName = AppSettings.WorkStation?.WorkstationCode;

            transactionDetailEntity.TerminalIpAddress = AppSettings.TerminalInfo?.IPAddress;
            // These two fees use AppSettings.MerchantFee: an Amount of 80.00 at 3 percent gives
            // 2.40.
            transactionDetailEntity.MerchantFee = Math.Round(transactionDetailEntity.Amount * AppSettings.MerchantFee / 100, 2, MidpointRounding.AwayFromZero);
            transactionDetailEntity.MerchantFeeForTip = Math.Round(TipMoney * AppSettings.MerchantFee / 100, 2, MidpointRounding.AwayFromZero);
            transactionDetailEntity.IsTryVoidOpenTab = false;
            transactionDetailEntity.TicketCaptured = string.Empty;
            transactionDetailEntity.AmountCaptured = -1;
            transactionDetailEntity.TipCaptured = -1;

            if (!string.IsNullOrEmpty(rootCurrent.saleReceipts.TableID))
            {
                Table table = QOrderDBStatic.ListAllTable?.FirstOrDefault(o => o.TableID == rootCurrent.saleReceipts.TableID);
                if (table != null)
                {
                    transactionDetailEntity.TableName = table.TableName;
                }
            }
            // The signature save uses this ID as part of the image name.
            TransactionDetailID = transactionDetailEntity.ID;
            DataTable dtDetail = new DataTable();
            dtDetail = ConvertObjectVsDataTable.ObjectToDataTable(transactionDetailEntity);
            dtDetail.TableName = "TransactionDetail";
            dataSet.Tables.Add(dtDetail);

            // Replaced on every call, so printing and mailing use the latest SALE or ADJUST
            // record.
            transactionDetailCurrent = transactionDetailEntity;
        }

        /// <summary>
        /// Sends "Merchant" with "AddTransactionDetail" for a new record or
        /// "UpdateTransactionDetail" for the ADJUST. Callers look for at least one
        /// TransactionDetails row in the answer.
        /// </summary>
        private async Task<string> Task_Save_TransactionDetail(DataSet dataSet, bool _AddNew = true)
        {
            try
            {
                string jsonParams = JsonConvert.SerializeObject(dataSet);
                sTargetFacade = "Merchant";
                if (_AddNew)
                {
                    sTargetAction = "AddTransactionDetail";
                }
                else
                {
                    sTargetAction = "UpdateTransactionDetail";
                }
                dsParamsNew = jsonParams;

                var result = await DependencyService.Get<IRequestPaymentService>().ProcessRequestForQOrder(sTargetFacade, sTargetAction, dsParamsNew);
                return result;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("Task_Save_TransactionDetail", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Builds an IncompleteTransaction row with a new GUID and ERROR status. Its amount is the
        /// card balance, its gratuity TipMoney, and its total their sum: 82.40 + 5.00 gives 87.40.
        /// A missing RefNo is made from the clock and kept in the field, so later requests share
        /// it.
        /// </summary>
        private void InitDataset_CreditCard_ForMerchant_IncompleteTransaction(DataSet dataSet, TransactionDetail transactionDetail)
        {
            IncompleteTransactionEntity incompleteTransactionEntity = new IncompleteTransactionEntity();
            CopyInitObject.CopyObject(transactionDetail, ref incompleteTransactionEntity);
            incompleteTransactionEntity.ID = Guid.NewGuid().ToString();

            incompleteTransactionEntity.Date = DateTime.Now;
            incompleteTransactionEntity.RegisterID = AppSettings.TerminalInfo.MerchantID;
            incompleteTransactionEntity.MerchantID = AppSettings.TerminalInfo.Serial;

            incompleteTransactionEntity.InvoiceNo = rootCurrent.saleReceipts.InvoiceNum;
            if (string.IsNullOrEmpty(RefNo))
            {
                RefNo = DateTime.Now.ToString("HHmmssff");
            }
            incompleteTransactionEntity.RefNo = RefNo;
            incompleteTransactionEntity.TranType = eTranType.Sale.ToString();
            incompleteTransactionEntity.TenderType = eTenderType.CreditCard.ToString();
            // Falls back to the self-order employee when no employee is logged in.
            incompleteTransactionEntity.UserID = AppSettings.Employee != null ? AppSettings.Employee.EmployeeID.ToString() : AppSettings.SelfOrder?.EmployeeID.ToString();
            incompleteTransactionEntity.Cashier = AppSettings.Employee == null ? AppSettings.SelfOrder?.EmployeeFirstName : AppSettings.Employee?.EmployeeFirstName;
            incompleteTransactionEntity.BatchID = string.Empty;
            incompleteTransactionEntity.TranStatus = eTranStatus.ERROR.ToString();

            incompleteTransactionEntity.Amount = BlanceDueByCredit;
            incompleteTransactionEntity.Gratuity = TipMoney;
            incompleteTransactionEntity.Total = BlanceDueByCredit + TipMoney;

            incompleteTransactionEntity.WorkstationID = AppSettings.WorkStation?.WorkstationID;
            incompleteTransactionEntity.WorkstationName = AppSettings.WorkStation?.WorkstationName;
            incompleteTransactionEntity.TerminalName = AppSettings.WorkStation?.WorkstationCode;

            if (!string.IsNullOrEmpty(rootCurrent.saleReceipts.TableID))
            {
                Table table = QOrderDBStatic.ListAllTable?.FirstOrDefault(o => o.TableID == rootCurrent.saleReceipts.TableID);
                if (table != null)
                {
                    incompleteTransactionEntity.TableName = table.TableName;
                }
            }
            DataTable dtDetail = new DataTable();
            dtDetail = ConvertObjectVsDataTable.ObjectToDataTable(incompleteTransactionEntity);
            dtDetail.TableName = "IncompleteTransaction";
            dataSet.Tables.Add(dtDetail);
        }
        /// <summary>
        /// Sends "Merchant"/"AddIncompleteTransaction"; an exception is logged and gives an empty
        /// string.
        /// </summary>
        private async Task<string> Task_Save_IncompleteTransaction(DataSet dataSet)
        {
            try
            {
                string jsonParams = JsonConvert.SerializeObject(dataSet);
                sTargetFacade = "Merchant";
                sTargetAction = "AddIncompleteTransaction";
                dsParamsNew = jsonParams;

                var result = await DependencyService.Get<IRequestPaymentService>().ProcessRequestForQOrder(sTargetFacade, sTargetAction, dsParamsNew);
                return result;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("Task_Save_IncompleteTransaction", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Only RefNo is set, so the delete is matched on the current reference.
        /// </summary>
        private void InitDataset_Delete_IncompleteTransaction(DataSet dataSet)
        {
            IncompleteTransactionEntity incompleteTransactionEntity = new IncompleteTransactionEntity()
            {
                RefNo = RefNo
            };

            DataTable dtDetail = new DataTable();
            dtDetail = ConvertObjectVsDataTable.ObjectToDataTable(incompleteTransactionEntity);
            dtDetail.TableName = "IncompleteTransaction";
            dataSet.Tables.Add(dtDetail);
        }

        /// <summary>
        /// Sends "Merchant"/"DeleteIncompleteTransactionByRefNo".
        /// </summary>
        private async Task<string> Task_Delete_IncompleteTransaction(DataSet dataSet)
        {
            try
            {
                string jsonParams = JsonConvert.SerializeObject(dataSet);
                sTargetFacade = "Merchant";
                sTargetAction = "DeleteIncompleteTransactionByRefNo";
                dsParamsNew = jsonParams;

                var result = await DependencyService.Get<IRequestPaymentService>().ProcessRequestForQOrder(sTargetFacade, sTargetAction, dsParamsNew);
                return result;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("Task_Save_IncompleteTransaction", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Like the delete builder, it carries only RefNo.
        /// </summary>
        private void InitDataset_Get_IncompleteTransaction(DataSet dataSet)
        {
            IncompleteTransactionEntity incompleteTransactionEntity = new IncompleteTransactionEntity()
            {
                RefNo = RefNo
            };

            DataTable dtDetail = new DataTable();
            dtDetail = ConvertObjectVsDataTable.ObjectToDataTable(incompleteTransactionEntity);
            dtDetail.TableName = "IncompleteTransaction";
            dataSet.Tables.Add(dtDetail);
        }

        /// <summary>
        /// Sends "Merchant"/"GetIncompleteTransactionByRefNo".
        /// </summary>
        private async Task<string> Task_Get_IncompleteTransaction(DataSet dataSet)
        {
            try
            {
                string jsonParams = JsonConvert.SerializeObject(dataSet);
                sTargetFacade = "Merchant";
                sTargetAction = "GetIncompleteTransactionByRefNo";
                dsParamsNew = jsonParams;

                var result = await DependencyService.Get<IRequestPaymentService>().ProcessRequestForQOrder(sTargetFacade, sTargetAction, dsParamsNew);
                return result;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("Task_Save_IncompleteTransaction", ex);
                return string.Empty;
            }
        }

        #region VOID
        /// <summary>
        /// Builds a PAX VOID for the given transaction, identified by its BankTransactionID and
        /// sent with the current balance, tip and RefNo.
        /// </summary>
        private void InitDatasetForCreditCard_VOID(DataSet dataSet, TransactionDetail transactionDetail)
        {
            ParamCreditCard param = new ParamCreditCard
            {
                AmountPurchase = BlanceDueByCredit,
                InvNum = DateTime.Now.ToString("HHmmssff"),
                IPAddress = AppSettings.TerminalInfo.IPAddress,
                TenderType = "CREDIT",
                TransType = "VOID",
                TransactionID = transactionDetail.BankTransactionID,
                RefNo = RefNo,
                TipAmount = TipMoney
            };

            DataTable dtParm = new DataTable();
            dtParm = ConvertObjectVsDataTable.ObjectToDataTable(param);
            dtParm.TableName = "Params";
            dataSet.Tables.Add(dtParm);
        }

        /// <summary>
        /// Sends "PAX"/"VOID" and returns the raw response, or an empty string after logging an
        /// exception.
        /// </summary>
        private async Task<string> Task_PaymentCreditCard_VOID(DataSet dataSet)
        {
            try
            {
                string jsonParams = JsonConvert.SerializeObject(dataSet);
                sTargetFacade = "PAX";
                sTargetAction = "VOID";
                dsParamsNew = jsonParams;

                var result = await DependencyService.Get<IRequestPaymentService>().ProcessRequestForQOrder(sTargetFacade, sTargetAction, dsParamsNew);
                return result;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("Task_PaymentCreditCard_VOID", ex);
                return string.Empty;
            }
        }
        #endregion VOID
        #endregion

        #endregion
        #region CCMobile
        /// <summary>
        /// Records a CC Mobile payment the same way as Cash, but with method 4: the receipt is
        /// created first when it has no number, then one payment row is posted, and success shows
        /// the cash panel.
        /// </summary>
        private void CCMobile(object obj)
        {
            try
            {
                if (IsBusy)
                {
                    return;
                }

                if (AppSettings.CheckIsOpened_DoubleClick())
                {
                    return;
                }

                IsBusy = true;

                Thread thrSaveSignaturePad = new Thread(() =>
                {
                    try
                    {
                        #region Create Receipt
                        if (string.IsNullOrEmpty(rootCurrent.saleReceipts.SaleReceiptNumber))
                        {
                            rootCurrent.saleReceipts.TransactionStatusID = eTransactionStatus.CLO;
                            DataSet _dataSetReceipt = new DataSet();
                            InitDatasetForSumit(_dataSetReceipt);

                            var resultReceiptNumber = JsonConvert.DeserializeObject<RootResultReceipt>(ResultSubmit(_dataSetReceipt).Result);
                            if (resultReceiptNumber == null || (resultReceiptNumber.ERROR_TABLE != null && resultReceiptNumber.ERROR_TABLE.Count > 0))
                            {
                                IsBusy = false;
                                _dialogService.ShowDialog("Submit Failed", "Warning", "OK", eMessage.Warning);
                                return;
                            }
                            else if (resultReceiptNumber.ID != null && resultReceiptNumber.ID.Count > 0)
                            {
                                SaleReceiptID = resultReceiptNumber.ID[0].saleID;
                                SaleReceiptNumber = resultReceiptNumber.ID[0].ReceiptNum;
                                rootCurrent.saleReceipts.SaleReceiptID = SaleReceiptID;
                                rootCurrent.saleReceipts.SaleReceiptNumber = SaleReceiptNumber;
                            }
                        }
                        #endregion Create Receipt

                        DataSet _dataSet = new DataSet();

                        InitDatasetForPayment(rootCurrent, _dataSet, 4);
                        var resultRootResultReceipt = JsonConvert.DeserializeObject<RootResultReceipt>(ResultPaymentUpdateReceipt(_dataSet).Result);
                        if (resultRootResultReceipt != null && (resultRootResultReceipt.ERROR_TABLE == null || resultRootResultReceipt.ERROR_TABLE.Count == 0))
                        {
                            _paySuccess = true;
                            popupShowInforCash_CCMobileVisible = true;
                        }
                        else
                        {
                            IsBusy = false;
                            _dialogService.ShowDialog("CCMobile Failed", "Warning", "OK", eMessage.Warning);
                        }
                    }
                    catch (Exception ex)
                    {
                        MireTraOderLogger.Error("CCMobile on Payment_SOrder_NoTipInLineViewModel", ex);
                    }
                    
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        IsBusy = false;
                    });
                });
                thrSaveSignaturePad.IsBackground = true;
                thrSaveSignaturePad.Start();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("CCMobile on Payment_SOrder_NoTipInLineViewModel", ex);
            }
        }

        #region TIP
        /// <summary>
        /// Closes the chooser unless a request is running.
        /// </summary>
        private void BackTipPerCent(object obj)
        {
            if (IsBusy)
            {
                return;
            }

            popupShowTipPerCentVisible = false;

        }
        /// <summary>
        /// Switches from the chooser to the custom keypad; the tip already chosen is kept until
        /// BackTip clears it.
        /// </summary>
        private void CustomTip(object obj)
        {
            popupShowTipPerCentVisible = false;
            popupShowTipVisible = true;
        }

        /// <summary>
        /// Finalizes a card payment after the tip and signature. With a tip, it sends a PAX ADJUST,
        /// updates the saved record under the same ID and posts a FIN update with the adjusted
        /// transaction. Without a tip, it posts the FIN update with transactionCurrent. A failed
        /// FIN update is retried once after AutoLoginAgain and InitAgainReceipt. The signature
        /// threads and AddTipContinue call it off the UI thread.
        /// </summary>
        private async Task SaveTipAsync()
        {
            try
            {
                #region Check IP
                // Returns before setting IsBusy, so no request is in flight when this dialog
                // appears.
                if (AppSettings.TerminalInfo == null || string.IsNullOrEmpty(AppSettings.TerminalInfo.IPAddress))
                {
                    IsBusy = false;
                    await _dialogService.ShowDialog("Please setup IP address of terminal", "Information", "OK", eMessage.Information);
                    return;
                }

                #endregion

                if (!AppSettings.ServiceExists(string.Format(AppSettings.UrlPaymentService, AppSettings.QOrderPaymentServiceAddress), 4000, 2000, 2000))
                {
                    IsBusy = false;
                    await _dialogService.ShowDialog("Can not process payment service.", "Warning", "OK", eMessage.Warning);
                    return;
                }

                DataSet _dataset = new DataSet();
                RootResultPaymentCreditCard taskResult = new RootResultPaymentCreditCard();

                // With TotalFinalTotal 103.00 and a 5.00 tip, this is 108.00.
                Total_Include_Tip = Math.Round(TotalFinalTotal + TipMoney, 2, MidpointRounding.AwayFromZero);

                IsBusy = true;
                if (TipMoney > 0)
                {
                    popupShowCreditWaitingVisible = true;
                    // Payment by TIP inline
                    // Mặc định lưu kết quả từ hàm check mặc định -> biến code lưu dữ liệu
                    InitDatasetForTIPCreditCard(_dataset);
                    // Blocks on the ADJUST. An empty response lands in the generic error below,
                    // from which AddTipContinue can retry.
                    taskResult = JsonConvert.DeserializeObject<RootResultPaymentCreditCard>(Task_PaymentForTIPCreditCard(_dataset).Result);
                    if (taskResult != null && taskResult.TransactionDetail != null && taskResult.TransactionDetail.Count > 0)
                    {
                        TransactionDetail transactionDetail = taskResult.TransactionDetail[0];
                        CustomerName = transactionDetail.CustomerName;
                        if (transactionDetail.ReturnCode == "000000")
                        {
                            #region Insert TransactionDetail
                            _dataset = new DataSet();
                            // Passing false reuses TransactionID, so the record saved after the
                            // sale is updated instead of a second one being added.
                            InitDataset_CreditCard_ForMerchant_TransactionDetail(_dataset, transactionDetail, false);
                            var result_anDetail = JsonConvert.DeserializeObject<RootResultMerchant>(Task_Save_TransactionDetail(_dataset, false).Result);
                            if (result_anDetail != null && result_anDetail.TransactionDetails != null && result_anDetail.TransactionDetails.Count > 0)
                            {
                                transactionDetail = result_anDetail.TransactionDetails[0];

                                if (transactionDetailCurrent != null)
                                {
                                    // The entity built above already replaced
                                    // transactionDetailCurrent; these fields come from the record
                                    // the service saved.
                                    transactionDetailCurrent.AuthCode = transactionDetail.AuthCode;
                                    transactionDetailCurrent.CCEntry = transactionDetail.CCEntry;
                                    transactionDetailCurrent.Number = transactionDetail.Number;
                                }
                                // Update ReceiptPayment
                                _dataset = new DataSet();
                                // FIN with the adjusted transaction: the tip becomes the row's
                                // Gratuity and the receipt is closed.
                                InitDatasetForPayment(rootCurrent, _dataset, 2, eTransactionStatus.FIN, transactionDetail);
                                var updateReceipt = JsonConvert.DeserializeObject<RootResultReceipt>(ResultPaymentUpdateReceipt(_dataset).Result);
                                if (updateReceipt != null && (updateReceipt.ERROR_TABLE == null || updateReceipt.ERROR_TABLE.Count == 0))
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
                                    // -- Kiểm tra xem có thay đổi shift hay không
                                    AppSettings.AutoLoginAgain(AppSettings.Employee?.EmployeeCode.ToString());
                                    _dataset = new DataSet();
                                    InitAgainReceipt();
                                    InitDatasetForPayment(rootCurrent, _dataset, 2, eTransactionStatus.FIN, transactionDetail);
                                    var updateReceipt_autoLogin = JsonConvert.DeserializeObject<RootResultReceipt>(ResultPaymentUpdateReceipt(_dataset).Result);
                                    if (updateReceipt_autoLogin != null && (updateReceipt_autoLogin.ERROR_TABLE == null || updateReceipt_autoLogin.ERROR_TABLE.Count == 0))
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
                                        TitleInforError = "Update Sale Receipt Failed #: " + SaleReceiptNumber.PadLeft(6, '0');
                                        DescriptionInforError = $"{transactionDetail.TenderType} - {transactionDetail.CardNumber} - {transactionDetail.Description} - {transactionDetail.Total}";
                                        popupShowCreditWaitingVisible = false;
                                        popupShowInforErrorVisible = true;
                                        IsBusy = false;
                                        return;
                                    }
                                }
                            }
                            else
                            {
                                // The ADJUST went through but its record could not be saved; the
                                // tip error popup offers AddTipContinue or CloseTip.
                                TitleInforError = "Can not process payment service.";
                                popupShowCreditWaitingVisible = false;
                                popupShowInforTIPErrorVisible = true;
                            }
                            #endregion
                        }
                        else
                        {
                            // A declined ADJUST shows the terminal text as the title of the tip
                            // error popup.
                            TitleInforError = transactionDetail.TextResponse;
                            popupShowInforTIPErrorVisible = true;
                        }
                    }
                    else
                    {
                        TitleInforError = "An error has occurred during transaction processing.Please try again.";
                        popupShowInforTIPErrorVisible = true;
                    }
                }
                else
                {
                    // No tip: no terminal call is made, and the sale saved earlier is used for the
                    // FIN update.
                    _dataset = new DataSet();
                    InitDatasetForPayment(rootCurrent, _dataset, 2, eTransactionStatus.FIN, transactionCurrent);
                    var updateReceiptNoTip = JsonConvert.DeserializeObject<RootResultReceipt>(ResultPaymentUpdateReceipt(_dataset).Result);
                    if (updateReceiptNoTip != null && (updateReceiptNoTip.ERROR_TABLE == null || updateReceiptNoTip.ERROR_TABLE.Count == 0))
                    {
                        popupShowInforCreditCardVisible = true;
                        popupShowSignaturePadVisible = false;
                        _paySuccess = true;
                        if (GoPrint)
                        {
                            PrintSale_Customer_Receipt();
                        }
                    }
                    else
                    {
                        AppSettings.AutoLoginAgain(AppSettings.Employee?.EmployeeCode.ToString());
                        _dataset = new DataSet();
                        InitAgainReceipt();
                        InitDatasetForPayment(rootCurrent, _dataset, 2, eTransactionStatus.FIN, transactionCurrent);
                        var updateReceipt_autoLogin = JsonConvert.DeserializeObject<RootResultReceipt>(ResultPaymentUpdateReceipt(_dataset).Result);
                        if (updateReceipt_autoLogin != null && (updateReceipt_autoLogin.ERROR_TABLE == null || updateReceipt_autoLogin.ERROR_TABLE.Count == 0))
                        {
                            popupShowInforCreditCardVisible = true;
                            popupShowSignaturePadVisible = false;
                            _paySuccess = true;
                            if (GoPrint)
                            {
                                PrintSale_Customer_Receipt();
                            }
                        }
                        else
                        {
                            TitleInforError = "Update Sale Receipt Failed #: " + (string.IsNullOrEmpty(SaleReceiptNumber) ? "xxxxxx" : SaleReceiptNumber.PadLeft(6, '0'));
                            DescriptionInforError = $"{transactionCurrent.TenderType} - {transactionCurrent.CardNumber} - {transactionCurrent.Description} - {transactionCurrent.Total}";
                            popupShowInforErrorVisible = true;
                            IsBusy = false;
                            return;
                        }
                    }
                }
                // Early returns, for example after the final update fails, skip this reset.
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
                MireTraOderLogger.Error("SaveTipAsync() on Payment_SOrder_NoTipInLineViewModel", ex);
            }
        }
        /// <summary>
        /// Chooses no tip and opens the signature pad, which shows only the balance.
        /// </summary>
        private void NoTip(object obj)
        {
            if (AppSettings.CheckIsOpened_DoubleClick())
            {
                return;
            }
            TipMoney = 0;
            ShowSignature(true);
        }
        /// <summary>
        /// Suggest1 to Suggest4 each copy their button's value into TipMoney and open the signature
        /// pad; a hidden button keeps a value of 0.
        /// </summary>
        private void Suggest1(object obj)
        {
            if (AppSettings.CheckIsOpened_DoubleClick())
            {
                return;
            }
            TipMoney = TipSuggest1Value;
            ShowSignature(true);
        }
        private void Suggest2(object obj)
        {
            if (AppSettings.CheckIsOpened_DoubleClick())
            {
                return;
            }
            TipMoney = TipSuggest2Value;
            ShowSignature(true);
        }
        private void Suggest3(object obj)
        {
            if (AppSettings.CheckIsOpened_DoubleClick())
            {
                return;
            }
            TipMoney = TipSuggest3Value;
            ShowSignature(true);
        }
        private void Suggest4(object obj)
        {
            if (AppSettings.CheckIsOpened_DoubleClick())
            {
                return;
            }
            TipMoney = TipSuggest4Value;
            ShowSignature(true);
        }
        /// <summary>
        /// Leaves the keypad for the chooser and throws away the tip typed so far.
        /// </summary>
        private void BackTip(object obj)
        {
            if (IsBusy)
            {
                return;
            }
            TipMoney = 0;
            TipString = "$0.00";
            TotalFinalAmount = BlanceDueByCredit;

            popupShowTipPerCentVisible = true;
            popupShowTipVisible = false;
        }
        /// <summary>
        /// Confirms the keypad tip and opens the signature pad with the amount recomputed.
        /// </summary>
        private void NextTip(object obj)
        {
            if (AppSettings.CheckIsOpened_DoubleClick())
            {
                return;
            }

            ShowSignature(true);
        }
        /// <summary>
        /// Keypad input where digits are shifted in as cents. From "$0.00", key "5" gives digits
        /// "0005", so 0 + 0.05 shows "$0.05"; key "2" then gives "0052", which shows "$0.52".
        /// "clear" resets to zero, and input stops once the text is longer than 12 characters.
        /// </summary>
        private void InputTip(object obj)
        {
            string key = obj.ToString();
            var tipstring = TipString;

            if (key == "clear")
            {
                TipString = "$0.00";
                TipMoney = 0;
            }
            else
            {
                if (tipstring.Length > 12)
                {
                    return;
                }

                tipstring = tipstring.Replace("%", "").Replace("$", "").Replace(".", "");
                tipstring = tipstring + key;
                decimal wholePart = decimal.Parse(tipstring.Substring(0, tipstring.Length - 2));
                decimal fraction = decimal.Parse(tipstring.Substring(tipstring.Length - 2, 2)) / 100;
                TipMoney = wholePart + fraction;
                TipString = Math.Round(TipMoney, 2, MidpointRounding.AwayFromZero).ToString("C", System.Globalization.CultureInfo.CurrentCulture);
            }
            // With a balance of 82.40 and a 0.52 tip, the shown amount is 82.92.
            TotalFinalAmount = BlanceDueByCredit + TipMoney;
        }

        /// <summary>
        /// Recomputes the amount with rounding and sets the pad title. It then shows the pad and
        /// hides the chooser when _visible is true, or does the reverse when it is false.
        /// </summary>
        private void ShowSignature(bool _visible)
        {
            TotalFinalAmount = Math.Round(BlanceDueByCredit + TipMoney, 2, MidpointRounding.AwayFromZero);
            if(TipMoney > 0)
            {
                TitleDetailSignaturePad = string.Format("(${0} + ${1} tip)", BlanceDueByCredit.ToString("n2"), TipMoney.ToString("n2"));
            } else
            {
                TitleDetailSignaturePad = string.Empty;
            }
            popupShowSignaturePadVisible = _visible;
            popupShowTipPerCentVisible = !_visible;
        }
        /// <summary>
        /// Returns from the pad to the chooser with the tip and the keypad text cleared.
        /// </summary>
        private void BackShowSignaturePad(object obj)
        {
            popupShowTipVisible = false;
            TipMoney = 0;
            TipString = "$0.00";
            ShowSignature(false);
        }
        #endregion
        #endregion

        /// <summary>
        /// Clears the alert, marks the charge as forced on both the field and rootCurrent, and runs
        /// the SALE again. It is called from the alert and also directly from the card thread for
        /// code 100011.
        /// </summary>
        private void Forced(object obj)
        {
            try
            {
                if (AppSettings.CheckIsOpened_DoubleClick())
                {
                    return;
                }

                ShowAndHideFullScreenAlert(isVisible: false);

                TitleInforError = "";
                SubTitleInforError = "";
                DescriptionInforError = "";
                CancelBtnAlert = "";
                OKBtnAlert = "";

                ForcedDuplicate = rootCurrent.IsForced = true;
                SaveCreditCard();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("Forced On Payment_SOrder_NoTipInLineView", ex);
            }
        }

        /// <summary>
        /// Accepts a partial approval. The tender total is Total plus the merchant fee on the
        /// authorized amount: Total 100.00 with 60.00 authorized at 3 percent gives 101.80. The
        /// tender line replaces the totals through TenderVisible, the completed panel opens and the
        /// sale receipt is printed.
        /// </summary>
        private void DonePartialAmount(object obj)
        {
            decimal fee = Math.Round(transactionDetailCurrent.AuthorizeAmount * AppSettings.TerminalInfo.MerchantFee / 100, 2, MidpointRounding.AwayFromZero);
            Total_TenderAmount = Total + fee;
            TenderVisible = true;
            TenderAmount = transactionDetailCurrent.Amount;
            popupShowInforCreditCardVisible = true;
            popupShowApprovedPartialAmountVisible = false;
            PrintSale_Receipt(); //xử lý khi thanh toán một phần
        }

        /// <summary>
        /// Reloads the receipt by ID after a re-login. The header and details are replaced only
        /// when the response has rows, while the payment and method lists are always replaced, even
        /// with null. Errors are logged and rootCurrent is left as it was.
        /// </summary>
        private void InitAgainReceipt()
        {
            try
            {
                RootFindReceipt result = new RootFindReceipt();
                result = JsonConvert.DeserializeObject<RootFindReceipt>(receiptService.FindReceiptById(rootCurrent.saleReceipts.SaleReceiptID));
                if (result != null)
                {
                    if (result.SaleReceipts != null && result.SaleReceipts.Count > 0)
                    {
                        rootCurrent.saleReceipts = result.SaleReceipts[0];
                    }
                    if (result.SaleReceiptDetails != null && result.SaleReceiptDetails.Count > 0)
                    {
                        rootCurrent.saleReceiptDetails = result.SaleReceiptDetails;
                    }
                    rootCurrent.SaleReceiptPaymentDetails = result.SaleReceiptPaymentDetails;
                    rootCurrent.PaymentMethodDetails = result.PaymentMethodDetails;
                }
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("InitAgainReceipt On Payment_SOrder_NoTipInLineViewModel", ex);
            }
        }
        #endregion

        /// <summary>
        /// Puts the latest transaction entity on rootCurrent and opens the mail screen with
        /// rootCurrent as its data.
        /// </summary>
        private void SendMailReceipt(object obj)
        {
            if (AppSettings.CheckIsOpened_DoubleClick())
            {
                return;
            }

            rootCurrent.TransactionDetail = transactionDetailCurrent;
            _navigationService.PushAsync<SendMailReceiptViewModel>(rootCurrent);
        }
    }
}
