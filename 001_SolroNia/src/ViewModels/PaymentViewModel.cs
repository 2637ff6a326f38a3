/*
 * Runs a point-of-sale payment screen. InitializeAsync takes a RootPayment, works out the totals,
 * balances and tip suggestions, and exposes them as bound properties. Cash and CCMobile, and the
 * tip commands that end in SaveCreditCard, first submit the receipt as closed when it has no
 * number. They then send an update that carries a payment row built by InitDatasetForPayment. Each
 * server call serializes a DataSet to JSON and sends it with a facade and action name through a
 * dependency service, blocking on a worker thread. Card payments add terminal, transaction-detail,
 * void and signature steps, and the print commands build their own DataSets for printer actions.
 */
#region Using Directives

using SolroNia.Contracts.Base;
using SolroNia.Contracts.General;
using SolroNia.Model;
using SolroNia.Model.Class;
using SolroNia.Model.Class.Payment;
using SolroNia.Model.Class.Payment.Printer;
using SolroNia.Model.RootObject;
using SolroNia.Model.RootObject.Payment;
using SolroNia.Model.RootObject.Printer;
using SolroNia.Models;
using SolroNia.ObjectStatic;
using SolroNia.Services.Data;
using SolroNia.Utility;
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

#endregion Using Directives

namespace SolroNia.ViewModels
{
    /// <summary>
    /// The receipt in rootCurrent is state shared by the payment, print and back handlers, and they
    /// all read and change it. IsBusy keeps most command handlers from running twice while a worker
    /// thread is still going. Workers clear IsBusy on the main thread through
    /// Device.BeginInvokeOnMainThread when they finish. Failure branches set it to false directly
    /// before returning.
    /// </summary>
    public class PaymentViewModel : ViewModelBase
    {
        /// <summary>
        /// Only SaveCreditCard sets this, and only after the card flow itself created the receipt
        /// through newReceipt. Back then sends that receipt over MessagingCenter under
        /// "OpenPaymentSale" before it leaves the page.
        /// </summary>
        private bool IsCreateReceiptOnPayment = false;
        /// <summary>
        /// Holds the last transaction-detail entity built for saving. InitForPrint_Receipt copies
        /// it into the card receipt, and both card success paths write the saved Number back into
        /// it.
        /// </summary>
        private TransactionDetailEntity transactionDetailCurrent;
        /// <summary>
        /// Holds the receipt that InitForPrint_SaleReceipt reloaded, or null when that reload
        /// returned nothing. Back sends this cached receipt instead of fetching it again by ID.
        /// </summary>
        private RootFindReceipt resultReceiptCurrent;

        #region Constructor/Destructor

        /// <summary>
        /// The setup runs on a thread-pool task, so the commands, labels and receiptService appear
        /// shortly after construction, not when the constructor returns. When the terminal gives an
        /// empty SVC or merchant fee label, the matching property keeps its earlier value.
        /// </summary>
        public PaymentViewModel(INavigationService navigationService, IDialogService dialogService)
            : base(navigationService, dialogService)
        {
            Task.Run(() =>
            {
                InitCommand();
                _LoginName = AppSettings.Employee?.EmployeeFirstName;
                PartyGratuityLable = AppSettings.ServiceChargeName;
                AreaGratuityLable = AppSettings.GratuityName;

                if (!string.IsNullOrEmpty(AppSettings.TerminalInfo.SVCFeeLable))
                {
                    SVCFeeLable = AppSettings.TerminalInfo.SVCFeeLable;
                }
                if (!string.IsNullOrEmpty(AppSettings.TerminalInfo.MerchantFeeLable))
                {
                    MerchantFeeLable = AppSettings.TerminalInfo.MerchantFeeLable;
                }

                // Back, SaveCreditCard, InitForPrint_SaleReceipt and InitAgainReceipt use this
                // service to find a receipt by ID or to store its RefNo.
                receiptService = new ReceiptService();
            });
        }

        #endregion Constructor/Destructor

        #region Commands

        /// <summary>
        /// InitCommand creates these command properties and OnDispose sets them to null. They are
        /// plain auto-properties, so assigning them raises no change notification.
        /// </summary>
        public ICommand BackCommand { get; set; }
        public ICommand CashCommand { get; set; }
        public ICommand CreditCardCommand { get; set; }
        public ICommand CCMobileCommand { get; set; }
        public ICommand BackTipCommand { get; set; }
        public ICommand NextTipCommand { get; set; }
        public ICommand InputTipCommand { get; set; }
        public ICommand NoTipCommand { get; set; }
        public ICommand CustomTipCommand { get; set; }
        public ICommand BackTipPerCentCommand { get; set; }
        public ICommand Suggest1Command { get; set; }
        public ICommand Suggest2Command { get; set; }
        public ICommand Suggest3Command { get; set; }
        public ICommand ButtonInforBackHomeCommand { get; set; }
        public ICommand PrintSaleReceiptCommand { get; set; }
        public ICommand PrintStoreReceiptCommand { get; set; }
        public ICommand PrintCustomerReceiptCommand { get; set; }

        #endregion Commands

        #region Properties

        /// <summary>
        /// The payment payload passed to InitializeAsync. Handlers change its saleReceipts in place
        /// (status, IDs, RefNo, paid fee amounts). After a reload from receiptService they replace
        /// its receipt and detail lists outright.
        /// </summary>
        private RootPayment rootCurrent;
        private ReceiptService receiptService;

        #region Login

        private string _LoginName;

        public string LoginName
        {
            get
            {
                return this._LoginName;
            }
            set
            {
                this._LoginName = value;
                OnPropertyChanged("LoginName");
            }
        }
        #endregion Login

        /// <summary>
        /// InitializeAsync looks this up in QOrderDBStatic.ListAllTable by the receipt's TableID.
        /// It stays null when the receipt has no table or the table is not in the list. The sale
        /// receipt prints it in its ParamsInfo row.
        /// </summary>
        private string _TableName; //TableName

        public string TableName
        {
            get
            {
                return _TableName;
            }
            set
            {
                _TableName = value;
                OnPropertyChanged("TableName");
            }
        }

        /// <summary>
        /// Starts equal to BlanceDueByCredit and becomes balance plus tip as the tip changes. For
        /// example, a 93.30 balance with a 14.21 tip gives 107.51. InitDatasetForPayment bases the
        /// card merchant fee on this value.
        /// </summary>
        private decimal _TotalFinalAmount;//Payment By Credit Card

        public decimal TotalFinalAmount
        {
            get
            {
                return this._TotalFinalAmount;
            }
            set
            {
                this._TotalFinalAmount = value;
                OnPropertyChanged("TotalFinalAmount");
            }
        }

        /// <summary>
        /// InitializeAsync sets this once as Total + TotalSVCFee, for example 110.00 + 3.30 =
        /// 113.30. Both balances start from it.
        /// </summary>
        private decimal _TotalFinalTotal;//Total = SubTotal + Tax + Service + SVCFee

        public decimal TotalFinalTotal
        {
            get
            {
                return this._TotalFinalTotal;
            }
            set
            {
                this._TotalFinalTotal = value;
                OnPropertyChanged("TotalFinalTotal");
            }
        }

        /// <summary>
        /// This is not read from the receipt. InitializeAsync derives it by adding the discount
        /// back to Total and taking out service, area, party and tax. For example, 110 + 10 − 5 − 0
        /// − 0 − 8 = 107.
        /// </summary>
        private decimal _TotalSubTotal;//SubTotal

        public decimal TotalSubTotal
        {
            get
            {
                return this._TotalSubTotal;
            }
            set
            {
                this._TotalSubTotal = value;
                OnPropertyChanged("TotalSubTotal");
            }
        }

        /// <summary>
        /// Read from saleReceipts.TotalDiscountAmount. It is added back when deriving
        /// TotalSubTotal, and it is copied into the saved transaction detail as DiscountAmount.
        /// </summary>
        private decimal _TotalDiscount;//Discount

        public decimal TotalDiscount
        {
            get
            {
                return this._TotalDiscount;
            }
            set
            {
                this._TotalDiscount = value;
                OnPropertyChanged("TotalDiscount");
            }
        }

        /// <summary>
        /// Read from saleReceipts.ServiceFee. It is one of the three amounts summed into the
        /// transaction detail's ServiceCharge, next to TotalArea and TotalParty.
        /// </summary>
        private decimal _TotalServiceFee; //Service

        public decimal TotalServiceFee
        {
            get
            {
                return this._TotalServiceFee;
            }
            set
            {
                this._TotalServiceFee = value;
                OnPropertyChanged("TotalServiceFee");
            }
        }

        private decimal _TotalArea; //Area fee

        public decimal TotalArea
        {
            get
            {
                return this._TotalArea;
            }
            set
            {
                this._TotalArea = value;
                OnPropertyChanged("TotalArea");
            }
        }

        private decimal _TotalParty; //Party service fee

        public decimal TotalParty
        {
            get
            {
                return this._TotalParty;
            }
            set
            {
                this._TotalParty = value;
                OnPropertyChanged("TotalParty");
            }
        }

        /// <summary>
        /// Read from saleReceipts.TaxAmount. When TipSuggestionCalculate is off, this amount is
        /// also taken out of the base for percentage tip suggestions.
        /// </summary>
        private decimal _TotalTax;//Tax

        public decimal TotalTax
        {
            get
            {
                return this._TotalTax;
            }
            set
            {
                this._TotalTax = value;
                OnPropertyChanged("TotalTax");
            }
        }

        /// <summary>
        /// Taken directly from saleReceipts.TotalAmount. Every other total in this class is either
        /// derived from it or read from the receipt next to it.
        /// </summary>
        private decimal _Total;//Total = SubTotal + Tax + Service

        public decimal Total
        {
            get
            {
                return this._Total;
            }
            set
            {
                this._Total = value;
                OnPropertyChanged("Total");
            }
        }

        /// <summary>
        /// Read from saleReceipts.SVCFeeAmount. It is added to Total for the card balance, and it
        /// is saved as the transaction's SVCFee.
        /// </summary>
        private decimal _TotalSVCFee;//SVCFee

        public decimal TotalSVCFee
        {
            get
            {
                return this._TotalSVCFee;
            }
            set
            {
                this._TotalSVCFee = value;
                OnPropertyChanged("TotalSVCFee");
            }
        }

        /// <summary>
        /// Read from saleReceipts.CashDiscountAmount. Only the cash balance subtracts it, and the
        /// Cash and CC Mobile payment rows record it.
        /// </summary>
        private decimal _TotalCashDiscount;//CashDiscount

        public decimal TotalCashDiscount
        {
            get
            {
                return this._TotalCashDiscount;
            }
            set
            {
                this._TotalCashDiscount = value;
                OnPropertyChanged("TotalCashDiscount");
            }
        }

        /// <summary>
        /// For example, 113.30 − 20.00 already paid = 93.30. This is the amount charged to the card
        /// before the tip, and it is the base of TotalFinalAmount.
        /// </summary>
        private decimal _BlanceDueByCredit;//BlanceDueByCredit = TotalFinalTotal - PAID

        public decimal BlanceDueByCredit
        {
            get
            {
                return this._BlanceDueByCredit;
            }
            set
            {
                this._BlanceDueByCredit = value;
                OnPropertyChanged("BlanceDueByCredit");
            }
        }

        /// <summary>
        /// For example, 113.30 − 3.30 cash discount − 20.00 paid = 90.00. It is the tendered amount
        /// of Cash and CC Mobile payment rows, and the sale receipt prints it.
        /// </summary>
        private decimal _BlanceDueByCash;//BlanceDueByCash = TotalFinalTotal - CashDiscount - PAID

        public decimal BlanceDueByCash
        {
            get
            {
                return this._BlanceDueByCash;
            }
            set
            {
                this._BlanceDueByCash = value;
                OnPropertyChanged("BlanceDueByCash");
            }
        }

        /// <summary>
        /// The amount already paid on the receipt, read from saleReceipts.PaidAmount. Both balances
        /// subtract it, and so does the base of percentage tip suggestions.
        /// </summary>
        private decimal _PAID;//Paid amount

        public decimal PAID
        {
            get
            {
                return this._PAID;
            }
            set
            {
                this._PAID = value;
                OnPropertyChanged("PAID");
            }
        }

        /// <summary>
        /// InitializeAsync replaces this with the receipt's own list, which can be null.
        /// VisibleListPAID turns on only when that list has rows.
        /// </summary>
        private List<SaleReceiptPaymentDetail> _SaleReceiptPaymentDetails = new List<SaleReceiptPaymentDetail>(); // List Payment

        public List<SaleReceiptPaymentDetail> SaleReceiptPaymentDetails
        {
            get
            {
                return _SaleReceiptPaymentDetails;
            }
            set
            {
                _SaleReceiptPaymentDetails = value;
                OnPropertyChanged("SaleReceiptPaymentDetails");
            }
        }

        private bool _VisibleListPAID;

        public bool VisibleListPAID
        {
            get
            {
                return this._VisibleListPAID;
            }
            set
            {
                this._VisibleListPAID = value;
                OnPropertyChanged("VisibleListPAID");
            }
        }

        /// <summary>
        /// This label is set from AppSettings.ServiceChargeName, while AreaGratuityLable is set
        /// from AppSettings.GratuityName.
        /// </summary>
        private string _PartyGratuityLable;

        public string PartyGratuityLable
        {
            get
            {
                return this._PartyGratuityLable;
            }
            set
            {
                this._PartyGratuityLable = value;
                OnPropertyChanged("PartyGratuityLable");
            }
        }

        private string _AreaGratuityLable;

        public string AreaGratuityLable
        {
            get
            {
                return this._AreaGratuityLable;
            }
            set
            {
                this._AreaGratuityLable = value;
                OnPropertyChanged("AreaGratuityLable");
            }
        }

        private string _SVCFeeLable;

        public string SVCFeeLable
        {
            get
            {
                return this._SVCFeeLable;
            }
            set
            {
                this._SVCFeeLable = value;
                OnPropertyChanged("SVCFeeLable");
            }
        }

        private string _MerchantFeeLable;

        public string MerchantFeeLable
        {
            get
            {
                return this._MerchantFeeLable;
            }
            set
            {
                this._MerchantFeeLable = value;
                OnPropertyChanged("MerchantFeeLable");
            }
        }

        /// <summary>
        /// These popup flags step through the card flow: percent tip popup, optional custom keypad,
        /// credit waiting, signature pad, then the credit-card info popup. Failures open the error
        /// or void popups instead.
        /// </summary>
        private bool _popupShowTipVisible;

        public bool popupShowTipVisible
        {
            get
            {
                return this._popupShowTipVisible;
            }
            set
            {
                this._popupShowTipVisible = value;
                OnPropertyChanged("popupShowTipVisible");
            }
        }

        private bool _popupShowTipPerCentVisible;

        public bool popupShowTipPerCentVisible
        {
            get
            {
                return this._popupShowTipPerCentVisible;
            }
            set
            {
                this._popupShowTipPerCentVisible = value;
                OnPropertyChanged("popupShowTipPerCentVisible");
            }
        }

        private bool _TipSuggest1Visible;

        public bool TipSuggest1Visible
        {
            get
            {
                return this._TipSuggest1Visible;
            }
            set
            {
                this._TipSuggest1Visible = value;
                OnPropertyChanged("TipSuggest1Visible");
            }
        }

        private bool _TipSuggest2Visible;

        public bool TipSuggest2Visible
        {
            get
            {
                return this._TipSuggest2Visible;
            }
            set
            {
                this._TipSuggest2Visible = value;
                OnPropertyChanged("TipSuggest2Visible");
            }
        }

        private bool _TipSuggest3Visible;

        public bool TipSuggest3Visible
        {
            get
            {
                return this._TipSuggest3Visible;
            }
            set
            {
                this._TipSuggest3Visible = value;
                OnPropertyChanged("TipSuggest3Visible");
            }
        }

        /// <summary>
        /// In percent mode this holds the configured percentage, for example 15, and it is used
        /// only for labels. The matching Value property holds the money charged when that
        /// suggestion is picked. In amount mode the percentages stay 0.
        /// </summary>
        private decimal _TipSuggest1;

        public decimal TipSuggest1
        {
            get
            {
                return _TipSuggest1;
            }
            set
            {
                _TipSuggest1 = value;
                OnPropertyChanged("TipSuggest1");
            }
        }

        private decimal _TipSuggest2;

        public decimal TipSuggest2
        {
            get
            {
                return _TipSuggest2;
            }
            set
            {
                _TipSuggest2 = value;
                OnPropertyChanged("TipSuggest2");
            }
        }

        private decimal _TipSuggest3;

        public decimal TipSuggest3
        {
            get
            {
                return _TipSuggest3;
            }
            set
            {
                _TipSuggest3 = value;
                OnPropertyChanged("TipSuggest3");
            }
        }

        /// <summary>
        /// In percent mode this is the suggested tip plus its SVC fee share. In amount mode it is
        /// the configured amount itself. The Suggest commands charge this value as the tip.
        /// </summary>
        private decimal _TipSuggest1Value;

        public decimal TipSuggest1Value
        {
            get
            {
                return _TipSuggest1Value;
            }
            set
            {
                _TipSuggest1Value = value;
                OnPropertyChanged("TipSuggest1Value");
            }
        }

        private decimal _TipSuggest2Value;

        public decimal TipSuggest2Value
        {
            get
            {
                return _TipSuggest2Value;
            }
            set
            {
                _TipSuggest2Value = value;
                OnPropertyChanged("TipSuggest2Value");
            }
        }

        private decimal _TipSuggest3Value;

        public decimal TipSuggest3Value
        {
            get
            {
                return _TipSuggest3Value;
            }
            set
            {
                _TipSuggest3Value = value;
                OnPropertyChanged("TipSuggest3Value");
            }
        }

        /// <summary>
        /// The display text of the custom tip keypad. InputTip strips its symbols, appends the
        /// pressed digit and formats it again. So this must hold either this starting text or text
        /// that InputTip produced.
        /// </summary>
        private string _TipString = "$0.00";

        public string TipString
        {
            get
            {
                return _TipString;
            }
            set
            {
                _TipString = value;
                OnPropertyChanged("TipString");
            }
        }

        /// <summary>
        /// The tip chosen by any tip command. It is added to the card charge, sent to the terminal
        /// as TipAmount, and stored as Gratuity on the card payment row.
        /// </summary>
        private decimal _TipMoney;

        public decimal TipMoney
        {
            get
            {
                return _TipMoney;
            }
            set
            {
                _TipMoney = value;
                OnPropertyChanged("TipMoney");
            }
        }

        /// <summary>
        /// SaveCreditCard sets this when it starts. It is true only when the chosen tip is above
        /// zero.
        /// </summary>
        private bool _TipMoneyVisible;

        public bool TipMoneyVisible
        {
            get
            {
                return this._TipMoneyVisible;
            }
            set
            {
                this._TipMoneyVisible = value;
                OnPropertyChanged("TipMoneyVisible");
            }
        }

        /// <summary>
        /// Each discount and fee line is shown only when its amount is above zero. A zero or
        /// negative amount hides the line.
        /// </summary>
        private bool _DiscountVisible;

        public bool DiscountVisible
        {
            get
            {
                return this._DiscountVisible;
            }
            set
            {
                this._DiscountVisible = value;
                OnPropertyChanged("DiscountVisible");
            }
        }

        private bool _ServiceChargeVisible;

        public bool ServiceChargeVisible
        {
            get
            {
                return this._ServiceChargeVisible;
            }
            set
            {
                this._ServiceChargeVisible = value;
                OnPropertyChanged("ServiceChargeVisible");
            }
        }

        private bool _AreaVisible;

        public bool AreaVisible
        {
            get
            {
                return this._AreaVisible;
            }
            set
            {
                this._AreaVisible = value;
                OnPropertyChanged("AreaVisible");
            }
        }

        private bool _PartyVisible;

        public bool PartyVisible
        {
            get
            {
                return this._PartyVisible;
            }
            set
            {
                this._PartyVisible = value;
                OnPropertyChanged("PartyVisible");
            }
        }

        private bool _TaxVisible;

        public bool TaxVisible
        {
            get
            {
                return this._TaxVisible;
            }
            set
            {
                this._TaxVisible = value;
                OnPropertyChanged("TaxVisible");
            }
        }

        private bool _SVCFeeVisible;

        public bool SVCFeeVisible
        {
            get
            {
                return this._SVCFeeVisible;
            }
            set
            {
                this._SVCFeeVisible = value;
                OnPropertyChanged("SVCFeeVisible");
            }
        }

        private bool _CashDiscountVisible;

        public bool CashDiscountVisible
        {
            get
            {
                return this._CashDiscountVisible;
            }
            set
            {
                this._CashDiscountVisible = value;
                OnPropertyChanged("CashDiscountVisible");
            }
        }

        /// <summary>
        /// InitializeAsync sets this and TipSuggestsAmountVisible together to opposite values, so
        /// only one suggestion layout is shown.
        /// </summary>
        private bool _TipSuggestsPercentVisible;

        public bool TipSuggestsPercentVisible
        {
            get
            {
                return this._TipSuggestsPercentVisible;
            }
            set
            {
                this._TipSuggestsPercentVisible = value;
                OnPropertyChanged("TipSuggestsPercentVisible");
            }
        }

        private bool _TipSuggestsAmountVisible;

        public bool TipSuggestsAmountVisible
        {
            get
            {
                return this._TipSuggestsAmountVisible;
            }
            set
            {
                this._TipSuggestsAmountVisible = value;
                OnPropertyChanged("TipSuggestsAmountVisible");
            }
        }

        private bool _popupShowSignaturePadVisible;

        public bool popupShowSignaturePadVisible
        {
            get
            {
                return this._popupShowSignaturePadVisible;
            }
            set
            {
                this._popupShowSignaturePadVisible = value;
                OnPropertyChanged("popupShowSignaturePadVisible");
            }
        }

        /// <summary>
        /// The summary shown on the signature pad. The success path writes plain numbers, such as
        /// "(93.30 + 14.21 tip)". The duplicate path writes dollar-formatted values, or leaves it
        /// empty when there is no tip.
        /// </summary>
        private string _TitleDetailSignaturePad = string.Empty;

        public string TitleDetailSignaturePad
        {
            get
            {
                return this._TitleDetailSignaturePad;
            }
            set
            {
                this._TitleDetailSignaturePad = value;
                OnPropertyChanged("TitleDetailSignaturePad");
            }
        }

        /// <summary>
        /// Shown from the start of SaveCreditCard until the worker finishes or returns early.
        /// </summary>
        private bool _popupShowCreditWaitingVisible;

        public bool popupShowCreditWaitingVisible
        {
            get
            {
                return this._popupShowCreditWaitingVisible;
            }
            set
            {
                this._popupShowCreditWaitingVisible = value;
                OnPropertyChanged("popupShowCreditWaitingVisible");
            }
        }

        /// <summary>
        /// Shown only while a void is sent for an approved sale that could not be saved. The
        /// closing block of SaveCreditCard hides it.
        /// </summary>
        private bool _popupShowCreditWaitingVOIDVisible;

        public bool popupShowCreditWaitingVOIDVisible
        {
            get
            {
                return this._popupShowCreditWaitingVOIDVisible;
            }
            set
            {
                this._popupShowCreditWaitingVOIDVisible = value;
                OnPropertyChanged("popupShowCreditWaitingVOIDVisible");
            }
        }

        /// <summary>
        /// The heading of the void popup. It includes the receipt number padded to six digits, so
        /// "42" becomes "000042".
        /// </summary>
        private string _TitleVoidTransaction;

        public string TitleVoidTransaction
        {
            get
            {
                return this._TitleVoidTransaction;
            }
            set
            {
                this._TitleVoidTransaction = value;
                OnPropertyChanged("TitleVoidTransaction");
            }
        }

        /// <summary>
        /// Opened, together with TitleInforError and DescriptionInforError, when a receipt update
        /// or a transaction-detail save fails after the terminal approved the charge.
        /// </summary>
        private bool _popupShowInforErrorVisible;

        public bool popupShowInforErrorVisible
        {
            get
            {
                return this._popupShowInforErrorVisible;
            }
            set
            {
                this._popupShowInforErrorVisible = value;
                OnPropertyChanged("popupShowInforErrorVisible");
            }
        }

        private string _TitleInforError;

        public string TitleInforError
        {
            get
            {
                return this._TitleInforError;
            }
            set
            {
                this._TitleInforError = value;
                OnPropertyChanged("TitleInforError");
            }
        }

        private string _DescriptionInforError;

        public string DescriptionInforError
        {
            get
            {
                return this._DescriptionInforError;
            }
            set
            {
                this._DescriptionInforError = value;
                OnPropertyChanged("DescriptionInforError");
            }
        }

        /// <summary>
        /// Opened after the signature is saved. It is the last popup of a card payment.
        /// </summary>
        private bool _popupShowInforCreditCardVisible;

        public bool popupShowInforCreditCardVisible
        {
            get
            {
                return this._popupShowInforCreditCardVisible;
            }
            set
            {
                this._popupShowInforCreditCardVisible = value;
                OnPropertyChanged("popupShowInforCreditCardVisible");
            }
        }

        /// <summary>
        /// Opened after a successful Cash or CC Mobile receipt update.
        /// </summary>
        private bool _popupShowInforCash_CCMobileVisible;

        public bool popupShowInforCash_CCMobileVisible
        {
            get
            {
                return this._popupShowInforCash_CCMobileVisible;
            }
            set
            {
                this._popupShowInforCash_CCMobileVisible = value;
                OnPropertyChanged("popupShowInforCash_CCMobileVisible");
            }
        }

        /// <summary>
        /// Cleared at the start of every SaveCreditCard run. Only the duplicate path sets it, when
        /// it reuses an earlier approval, so the note shows for that attempt only.
        /// </summary>
        private string _ApprovedPrevious;

        public string ApprovedPrevious
        {
            get
            {
                return this._ApprovedPrevious;
            }
            set
            {
                this._ApprovedPrevious = value;
                OnPropertyChanged("ApprovedPrevious");
            }
        }

        #endregion Properties

        #region Private Variable

        /// <summary>
        /// The facade, action and JSON payload of the latest request. Every request helper sets all
        /// three just before passing them to its service call.
        /// </summary>
        private string sTargetFacade = string.Empty;
        private string sTargetAction = string.Empty;
        private string dsParamsNew = string.Empty;

        /// <summary>
        /// The receipt identity returned by the submit step. SaveCreditCard falls back to
        /// rootCurrent.saleReceipts.SaleReceiptID when no submit ran in this view.
        /// </summary>
        private string SaleReceiptID = string.Empty;
        private string SaleReceiptNumber = string.Empty;
        /// <summary>
        /// The ID of the last transaction detail built for saving. The signature handlers join it
        /// to the terminal serial as the signature key, and use a new GUID while it is empty.
        /// </summary>
        private string TransactionDetailID = string.Empty;
        /// <summary>
        /// The reference sent to the terminal and stored with transaction records. When the receipt
        /// already has a RefNo it is reused, so a repeated card attempt keeps the same reference.
        /// </summary>
        private string RefNo = string.Empty;
        #endregion Private Variable

        #region Override Method

        /// <summary>
        /// Returns the base task at once while a background thread fills in the totals. IsBusy
        /// stays true until that thread ends. When data is not a RootPayment or has no
        /// saleReceipts, nothing is computed and IsBusy is left unchanged.
        /// </summary>
        public override Task InitializeAsync(object data)
        {
            rootCurrent = data as RootPayment;
            if (rootCurrent != null && rootCurrent.saleReceipts != null)
            {
                IsBusy = true;

                // This is a background thread, so it does not keep the process alive. Property
                // changes are raised from this thread, and only the final IsBusy reset is posted
                // to the main thread.
                new Thread(() =>
                    {
                        if (!string.IsNullOrEmpty(rootCurrent.saleReceipts.TableID))
                        {
                            var tbl = QOrderDBStatic.ListAllTable?.FirstOrDefault(o => o.TableID == rootCurrent.saleReceipts.TableID);
                            if (tbl != null)
                            {
                                TableName = tbl.TableName;
                            }
                        }
                        #region Init Prop

                        // The order matters. Total and the fee amounts must be set before
                        // TotalSubTotal and TotalFinalTotal. TotalCashDiscount and PAID must be
                        // set before the two balances are worked out.
                        Total = rootCurrent.saleReceipts.TotalAmount;
                        TotalDiscount = rootCurrent.saleReceipts.TotalDiscountAmount;
                        TotalServiceFee = rootCurrent.saleReceipts.ServiceFee;
                        TotalTax = rootCurrent.saleReceipts.TaxAmount;
                        TotalArea = rootCurrent.saleReceipts.AreaFeeAmount;
                        TotalParty = rootCurrent.saleReceipts.PartyServiceFeeAmount;
                        TotalSVCFee = rootCurrent.saleReceipts.SVCFeeAmount;
                        TotalSubTotal = Total + TotalDiscount - TotalServiceFee - TotalArea - TotalParty - TotalTax;
                        TotalFinalTotal = Total + TotalSVCFee;

                        TotalCashDiscount = rootCurrent.saleReceipts.CashDiscountAmount;
                        PAID = rootCurrent.saleReceipts.PaidAmount;
                        BlanceDueByCredit = TotalFinalTotal - PAID;//Total + SVCFee
                        BlanceDueByCash = TotalFinalTotal - TotalCashDiscount - PAID;
                        SaleReceiptPaymentDetails = rootCurrent.SaleReceiptPaymentDetails;

                        DiscountVisible = TotalDiscount > 0;
                        ServiceChargeVisible = TotalServiceFee > 0;
                        AreaVisible = TotalArea > 0;
                        PartyVisible = TotalParty > 0;
                        TaxVisible = TotalTax > 0;
                        SVCFeeVisible = TotalSVCFee > 0;
                        CashDiscountVisible = TotalCashDiscount > 0;
                        // This code only ever turns VisibleListPAID on, never off.
                        if (SaleReceiptPaymentDetails != null && SaleReceiptPaymentDetails.Count > 0)
                        {
                            VisibleListPAID = true;
                        }

                        // The card amount starts without a tip. The tip commands and
                        // SaveCreditCard add TipMoney to it later.
                        TotalFinalAmount = BlanceDueByCredit;

                        // suggested tips option
                        if (AppSettings.IsUseSuggestedTipsAmount && AppSettings.SuggestedTipsAmountValue >= Total)
                        {
                            // Amount mode applies when the setting is on and the receipt total is
                            // at or below the threshold. With a 20.00 threshold, a 15.00 Total
                            // shows fixed amounts and a 25.00 Total falls back to percentages.
                            // InitForPrint_Receipt uses the same test to blank its labels.
                            TipSuggestsAmountVisible = true;
                            TipSuggestsPercentVisible = false;

                            if (!string.IsNullOrEmpty(AppSettings.CCSuggestedTipsAmount))
                            {
                                // Up to three comma-separated entries are read, and any after the
                                // third are ignored. An entry that does not parse, or is not above
                                // zero, leaves its slot hidden. The visible flags are only turned
                                // on here, never reset.
                                List<string> listSuggest = AppSettings.CCSuggestedTipsAmount.Split(',').ToList();

                                if (listSuggest != null)
                                {
                                    decimal suggest;

                                    if (listSuggest.Count > 0)
                                    {
                                        decimal.TryParse(listSuggest[0], out suggest);
                                        if (suggest > 0)
                                        {
                                            TipSuggest1Visible = true;
                                            TipSuggest1Value = suggest;
                                        }
                                    }
                                    if (listSuggest.Count > 1)
                                    {
                                        decimal.TryParse(listSuggest[1], out suggest);
                                        if (suggest > 0)
                                        {
                                            TipSuggest2Visible = true;
                                            TipSuggest2Value = suggest;
                                        }
                                    }
                                    if (listSuggest.Count > 2)
                                    {
                                        decimal.TryParse(listSuggest[2], out suggest);
                                        if (suggest > 0)
                                        {
                                            TipSuggest3Visible = true;
                                            TipSuggest3Value = suggest;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // In percent mode, each suggestion shows both its percentage and the
                            // money value worked out below.
                            TipSuggestsAmountVisible = false;
                            TipSuggestsPercentVisible = true;

                            if (!string.IsNullOrEmpty(AppSettings.CCSuggestedTips))
                            {
                                decimal tipSuggestionValue = 0;

                                decimal totalOrg;
                                // TipSuggestionCalculate picks the tip base. When it is on, the
                                // base is the unpaid total including tax. When it is off, tax is
                                // taken out too. For example, Total 100.00, PAID 0 and tax 8.00
                                // give a base of 100.00 or 92.00.
                                if (AppSettings.TipSuggestionCalculate)
                                {
                                    totalOrg = Total - PAID;
                                }
                                else
                                {
                                    totalOrg = Total - PAID - TotalTax;
                                }
                                decimal svcFeeOrg = 0;

                                // Each percentage p becomes a tip of round(base × p / 100) plus
                                // that tip's SVC fee share, each rounded half away from zero to
                                // cents. With a base of 92.00, p = 15 and SVCFee 3: 13.80 +
                                // round(0.414) = 13.80 + 0.41 = 14.21.
                                List<string> listSuggest = AppSettings.CCSuggestedTips.Split(',').ToList();

                                if (listSuggest != null)
                                {
                                    decimal suggest;

                                    if (listSuggest.Count > 0)
                                    {
                                        decimal.TryParse(listSuggest[0], out suggest);
                                        if (suggest > 0)
                                        {
                                            TipSuggest1Visible = true;
                                            TipSuggest1 = suggest;
                                            decimal temp = Math.Round(totalOrg * TipSuggest1 / 100, 2, MidpointRounding.AwayFromZero);
                                            // The share uses the terminal's SVCFee percentage, so
                                            // a terminal with SVCFee 0 suggests the bare tip.
                                            svcFeeOrg = Math.Round(temp * AppSettings.TerminalInfo.SVCFee / 100, 2, MidpointRounding.AwayFromZero);
                                            tipSuggestionValue = temp + svcFeeOrg;
                                            TipSuggest1Value = tipSuggestionValue;
                                        }
                                    }
                                    if (listSuggest.Count > 1)
                                    {
                                        decimal.TryParse(listSuggest[1], out suggest);
                                        if (suggest > 0)
                                        {
                                            TipSuggest2Visible = true;
                                            TipSuggest2 = suggest;
                                            decimal temp = Math.Round(totalOrg * TipSuggest2 / 100, 2, MidpointRounding.AwayFromZero);
                                            svcFeeOrg = Math.Round(temp * AppSettings.TerminalInfo.SVCFee / 100, 2, MidpointRounding.AwayFromZero);
                                            tipSuggestionValue = temp + svcFeeOrg;
                                            TipSuggest2Value = tipSuggestionValue;
                                        }
                                    }
                                    if (listSuggest.Count > 2)
                                    {
                                        decimal.TryParse(listSuggest[2], out suggest);
                                        if (suggest > 0)
                                        {
                                            TipSuggest3Visible = true;
                                            TipSuggest3 = suggest;
                                            decimal temp = Math.Round(totalOrg * TipSuggest3 / 100, 2, MidpointRounding.AwayFromZero);
                                            svcFeeOrg = Math.Round(temp * AppSettings.TerminalInfo.SVCFee / 100, 2, MidpointRounding.AwayFromZero);
                                            tipSuggestionValue = temp + svcFeeOrg;
                                            TipSuggest3Value = tipSuggestionValue;
                                        }
                                    }
                                }
                            }
                        }

                        #endregion Init Prop

                        // Posted to the main thread once all the bound values are set, which ends
                        // the busy state started above.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            IsBusy = false;
                        });
                    }){IsBackground = true }.Start();
            }

            return base.InitializeAsync(data);
        }
        #endregion Override Method

        #region Method

        /// <summary>
        /// Creates each command only when its property is null, so running it again leaves existing
        /// commands in place. It runs once, from the constructor's task.
        /// </summary>
        private void InitCommand()
        {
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
            if (ButtonInforBackHomeCommand == null)
            {
                ButtonInforBackHomeCommand = new Command(ButtonInforBackHome);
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
        }

        /// <summary>
        /// Leaves the payment page. When this view's card flow created the receipt, that receipt is
        /// sent to "OpenPaymentSale" subscribers first. It is ignored while busy or on a repeated
        /// tap.
        /// </summary>
        private void Back(object obj)
        {
            if (IsBusy)
            {
                return;
            }
            // Back, Cash, CCMobile and the tip commands that lead to SaveCreditCard all check
            // CheckIsOpened_DoubleClick, and a true result drops the tap.
            if (AppSettings.CheckIsOpened_DoubleClick())
            {
                return;
            }
            if (IsCreateReceiptOnPayment)
            {
                if (!string.IsNullOrEmpty(SaleReceiptID))
                {
                    RootFindReceipt rootFindReceipt = new RootFindReceipt();

                    // The receipt cached by InitForPrint_SaleReceipt is sent when there is one.
                    // Otherwise it is fetched by ID and parsed here. Nothing is sent when parsing
                    // yields null.
                    if (resultReceiptCurrent != null)
                    {
                        rootFindReceipt = resultReceiptCurrent;
                    }else
                    rootFindReceipt = JsonConvert.DeserializeObject<RootFindReceipt>((receiptService.FindReceiptById(SaleReceiptID)));


                    if (rootFindReceipt != null)
                    {
                        MessagingCenter.Send(rootFindReceipt, "OpenPaymentSale");
                    }
                }
            }
            // The commands are set to null before navigating. InitCommand does not run again, so
            // this instance has no commands after it leaves.
            OnDispose();
            _navigationService.NavigateBackAsync();
        }

        /// <summary>
        /// Adds nothing to the base behavior when the view is navigated back to.
        /// </summary>
        public override Task OnViewIsBacked()
        {
            return base.OnViewIsBacked();
        }

        #region ReceiptPayment

        #region CLOSE Receipt
        /// <summary>
        /// Builds the newReceipt payload from rootCurrent: one table each for waiters, session,
        /// workstation and the receipt row, an item table built from an empty list, and NewDeleted
        /// only when that list has rows. The table names become the keys of the serialized JSON, so
        /// renaming one changes the request.
        /// </summary>
        private void InitDatasetForSumit(DataSet dataSet)
        {
            DataTable dtWaiters = new DataTable();
            dtWaiters = ConvertObjectVsDataTable.ObjectToDataTable(rootCurrent.waiters);
            dtWaiters.TableName = "Waiters";
            dataSet.Tables.Add(dtWaiters);

            DataTable dtSessionID = new DataTable();
            dtSessionID = ConvertObjectVsDataTable.ObjectToDataTable(rootCurrent.sessionModel);
            dtSessionID.TableName = "SessionID";
            dataSet.Tables.Add(dtSessionID);

            DataTable dtWorkstation = new DataTable();
            dtWorkstation = ConvertObjectVsDataTable.ObjectToDataTable(rootCurrent.workstation);
            dtWorkstation.TableName = "Workstation";
            dataSet.Tables.Add(dtWorkstation);

            DataTable dtSaleReceipts = new DataTable();
            dtSaleReceipts = ConvertObjectVsDataTable.ObjectToDataTable(rootCurrent.saleReceipts);
            dtSaleReceipts.TableName = "SaleReceipts";
            dataSet.Tables.Add(dtSaleReceipts);

            DataTable dtSaleReceiptDetails = new DataTable();
            // This table is built from an empty list, so the submit sends no item lines of its
            // own.
            dtSaleReceiptDetails = ConvertObjectVsDataTable.ListObjectToDataTable<SaleReceiptDetails>(new List<SaleReceiptDetails>());
            dtSaleReceiptDetails.TableName = "SaleReceiptDetails";
            dataSet.Tables.Add(dtSaleReceiptDetails);

            if (rootCurrent.NewDeleted != null && rootCurrent.NewDeleted.Count > 0)
            {
                DataTable dt = new DataTable();
                dt = ConvertObjectVsDataTable.ListObjectToDataTable(rootCurrent.NewDeleted);
                dt.TableName = "NewDeleted";
                dataSet.Tables.Add(dt);
            }
        }
        #endregion CLOSE Receipt

        #region PAYMENT by Cash,Credit Card or CC Mobile
        /// <summary>
        /// paymentMethodID: 1: Cash, 2: Credit Card, 4: CC Mobile
        /// </summary>
        /// <param name="rootPayment"></param>
        /// <param name="dataSet"></param>
        /// <param name="paymentMethodID">paymentMethodID: 1: Cash, 2: Credit Card, 4: CC Mobile</param>
        /// <param name="TransactionStatusID"></param>
        /// <param name="transactionDetail"></param>
        private void InitDatasetForPayment(RootPayment rootPayment, DataSet dataSet, int paymentMethodID, string TransactionStatusID = "FIN", TransactionDetail transactionDetail = null)
        {
            // Builds the updateReceipt payload. It sets the status and paid fee amounts on
            // rootCurrent.saleReceipts, then converts rootPayment.saleReceipts. Every caller
            // passes rootCurrent, so both refer to the same receipt.
            DataTable dtWaiters = new DataTable();
            dtWaiters = ConvertObjectVsDataTable.ObjectToDataTable(rootPayment.waiters);
            dtWaiters.TableName = "Waiters";
            dataSet.Tables.Add(dtWaiters);

            DataTable dtSessionID = new DataTable();
            dtSessionID = ConvertObjectVsDataTable.ObjectToDataTable(rootPayment.sessionModel);
            dtSessionID.TableName = "SessionID";
            dataSet.Tables.Add(dtSessionID);

            DataTable dtWorkstation = new DataTable();
            dtWorkstation = ConvertObjectVsDataTable.ObjectToDataTable(rootPayment.workstation);
            dtWorkstation.TableName = "Workstation";
            dataSet.Tables.Add(dtWorkstation);

            DataTable dtSaleReceipts = new DataTable();
            // Only a FIN update marks fees as paid. Card payments copy the customer name from the
            // terminal reply, other methods mark the whole cash discount as paid, and every method
            // marks the whole SVC fee as paid.
            if (TransactionStatusID == Utility.Enum.eTransactionStatus.FIN)
            {
                if (paymentMethodID == 2)
                {
                    if (transactionDetail != null)
                    {
                        rootCurrent.saleReceipts.CurrentCustomerName = transactionDetail.CustomerName;
                    }
                }
                else
                {
                    rootCurrent.saleReceipts.CashDiscountPaidAmount = rootCurrent.saleReceipts.CashDiscountAmount;
                }
                rootCurrent.saleReceipts.SVCFeePaidAmount = rootCurrent.saleReceipts.SVCFeeAmount;
            }
            rootCurrent.saleReceipts.TransactionStatusID = TransactionStatusID;
            dtSaleReceipts = ConvertObjectVsDataTable.ObjectToDataTable(rootPayment.saleReceipts);
            dtSaleReceipts.TableName = "SaleReceipts";
            dataSet.Tables.Add(dtSaleReceipts);

            DataTable dtSaleReceiptDetails = new DataTable();
            dtSaleReceiptDetails = ConvertObjectVsDataTable.ListObjectToDataTable(rootPayment.saleReceiptDetails);
            dtSaleReceiptDetails.TableName = "SaleReceiptDetails";
            dataSet.Tables.Add(dtSaleReceiptDetails);

            // A payment row is built only when the receipt has none yet. Existing rows are sent
            // unchanged. A null list is replaced by a local list, which leaves rootPayment's
            // property null. An empty list gets the new row added to it in place.
            var saleReceiptPaymentDetail = rootPayment.SaleReceiptPaymentDetails;

            if (saleReceiptPaymentDetail == null || saleReceiptPaymentDetail.Count == 0)
            {
                if (saleReceiptPaymentDetail == null)
                {
                    saleReceiptPaymentDetail = new List<SaleReceiptPaymentDetail>();
                }

                SaleReceiptPaymentDetail saleReceiptPaymentDetailCurrent = new SaleReceiptPaymentDetail();

                saleReceiptPaymentDetailCurrent.PaymentMethodID = paymentMethodID;
                decimal svcFeeAmount;
                switch (saleReceiptPaymentDetailCurrent.PaymentMethodID)
                {
                    case 1:
                        saleReceiptPaymentDetailCurrent.PaymentMethodName = "Cash";
                        // Cash and CC Mobile tender the cash balance, which already has the cash
                        // discount taken off. A CLO status tenders 0 instead.
                        saleReceiptPaymentDetailCurrent.AmountTendered = TransactionStatusID == Utility.Enum.eTransactionStatus.CLO ? 0 : BlanceDueByCash;
                        saleReceiptPaymentDetailCurrent.CashDiscountAmount = TotalCashDiscount;
                        break;
                    case 2:
                        saleReceiptPaymentDetailCurrent.PaymentMethodName = "Credit Card";
                        saleReceiptPaymentDetailCurrent.MerchantFeeForTip = TipMoney;
                        saleReceiptPaymentDetailCurrent.Gratuity = TipMoney;

                        // The card tender is the unpaid Total, without SVC fee or tip, and the tip
                        // goes to Gratuity and MerchantFeeForTip. For example, Total 110.00 with
                        // PAID 20.00 tenders 90.00.
                        saleReceiptPaymentDetailCurrent.AmountTendered = TransactionStatusID == Utility.Enum.eTransactionStatus.CLO ? 0 : (Total - PAID);

                        // The merchant fee is a percentage of the card charge including tip,
                        // rounded half away from zero. For example, 127.51 × 3 / 100 = 3.8253,
                        // which becomes 3.83.
                        decimal merchantFee = TotalFinalAmount * AppSettings.TerminalInfo.MerchantFee / 100;
                        saleReceiptPaymentDetailCurrent.MerchantFee = Math.Round(merchantFee, 2, MidpointRounding.AwayFromZero);

                        // Without a transaction detail, the card reference fields of the row keep
                        // their defaults.
                        if (transactionDetail != null)
                        {
                            saleReceiptPaymentDetailCurrent.CreditCardAuthCode = transactionDetail.AuthCode;
                            saleReceiptPaymentDetailCurrent.CreditCardTransactionCardNumber = transactionDetail.CardNumber;
                            saleReceiptPaymentDetailCurrent.CreditCardTransactionID = transactionDetail.ID;
                            saleReceiptPaymentDetailCurrent.CreditCardTransactionNumber = transactionDetail.Number.ToString();
                            saleReceiptPaymentDetailCurrent.CreditCardTransactionRefNo = transactionDetail.RefNo;
                            saleReceiptPaymentDetailCurrent.CreditCardTransactionType = transactionDetail.TranType;
                        }
                        break;

                    case 4:
                        saleReceiptPaymentDetailCurrent.PaymentMethodName = "CC Mobile";
                        saleReceiptPaymentDetailCurrent.AmountTendered = TransactionStatusID == Utility.Enum.eTransactionStatus.CLO ? 0 : BlanceDueByCash;
                        saleReceiptPaymentDetailCurrent.CashDiscountAmount = TotalCashDiscount;
                        break;
                }

                // Computed after the switch so it uses each method's AmountTendered. 90.00 at 3
                // percent gives 2.70. A CLO row tenders 0, so its share is 0 as well.
                svcFeeAmount = Math.Round(saleReceiptPaymentDetailCurrent.AmountTendered * AppSettings.TerminalInfo.SVCFee / 100, 2, MidpointRounding.AwayFromZero);
                saleReceiptPaymentDetailCurrent.SVCFeeAmount = svcFeeAmount;

                saleReceiptPaymentDetailCurrent.CurrencyID = 1;

                // Added to the list that the DataSet is built from just below.
                saleReceiptPaymentDetail.Add(saleReceiptPaymentDetailCurrent);
            }
            
            DataTable dtSaleReceiptPaymentDetails = new DataTable();
            dtSaleReceiptPaymentDetails = ConvertObjectVsDataTable.ListObjectToDataTable(saleReceiptPaymentDetail);
            dtSaleReceiptPaymentDetails.TableName = "SaleReceiptPaymentDetails";
            dataSet.Tables.Add(dtSaleReceiptPaymentDetails);
        }

        /// <summary>
        /// Sends the receipt as a new receipt (facade Receipt, action newReceipt) and returns the
        /// raw JSON reply. On an exception it logs and returns an empty string. Callers treat a
        /// null parse, or a reply with error rows, as a failed submit.
        /// </summary>
        private async Task<string> ResultSubmit(DataSet dataSet)
        {
            try
            {
                string strParam = JsonConvert.SerializeObject(dataSet);
                sTargetFacade = "Receipt";
                sTargetAction = "newReceipt";
                dsParamsNew = strParam;

                return await (DependencyService.Get<IRequestService>()).NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error(@"ResultPaymentUpdateReceipt on PaymentModel", ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Sends the receipt with its payment rows as an update (facade Receipt, action
        /// updateReceipt). It handles errors the same way as ResultSubmit.
        /// </summary>
        private async Task<string> ResultPaymentUpdateReceipt(DataSet dataSet)
        {
            try
            {
                string strParam = JsonConvert.SerializeObject(dataSet);
                sTargetFacade = "Receipt";
                sTargetAction = "updateReceipt";
                dsParamsNew = strParam;

                return await (DependencyService.Get<IRequestService>()).NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error(@"ResultPaymentUpdateReceipt on PaymentModel", ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Pays the receipt in cash on a background thread. It first submits the receipt as closed
        /// when it has no number, then sends one FIN update with a cash row. Success opens the
        /// cash/CC Mobile info popup, and failure shows a warning.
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

                new Thread(() =>
                {
                    //Submit
                    #region Submit
                    if (string.IsNullOrEmpty(rootCurrent.saleReceipts.SaleReceiptNumber))
                    {
                        // A receipt without a number is first saved as closed through newReceipt,
                        // which returns its ID and number. These are copied onto the receipt so
                        // the FIN update that follows refers to the saved record.
                        rootCurrent.saleReceipts.TransactionStatusID = Utility.Enum.eTransactionStatus.CLO;
                        //Close
                        DataSet dataSetSubmit = new DataSet();
                        InitDatasetForSumit(dataSetSubmit);

                        // Blocking on Result here holds up only the worker thread, not the UI
                        // thread.
                        string resString = ResultSubmit(dataSetSubmit).Result;
                        RootResultReceipt rootResultSubmit = JsonConvert.DeserializeObject<RootResultReceipt>(resString);

                        // A null reply, or a reply whose ERROR_TABLE has rows, stops the payment
                        // before any update is sent.
                        if (rootResultSubmit == null || (rootResultSubmit.ERROR_TABLE != null && rootResultSubmit.ERROR_TABLE.Count > 0))
                        {
                            _dialogService.ShowDialog(@"Submit Faild", @"Warning", @"OK", Utility.Enum.eMessage.Warning);
                            IsBusy = false;
                            return;
                        }

                        // When the reply carries no ID rows, the receipt keeps its empty number
                        // and the payment update still runs.
                        if (rootResultSubmit.ID != null && rootResultSubmit.ID.Count > 0)
                        {
                            SaleReceiptID = rootResultSubmit.ID[0].saleID;
                            SaleReceiptNumber = rootResultSubmit.ID[0].ReceiptNum;

                            rootCurrent.saleReceipts.SaleReceiptID = SaleReceiptID;
                            rootCurrent.saleReceipts.SaleReceiptNumber = SaleReceiptNumber;
                        }
                    }
                    #endregion Submit

                    //Payment
                    DataSet dataSet2 = new DataSet();
                    InitDatasetForPayment(rootCurrent, dataSet2, 1, Utility.Enum.eTransactionStatus.FIN);

                    string resString2 = ResultPaymentUpdateReceipt(dataSet2).Result;
                    RootResultReceipt rootResultPayment = JsonConvert.DeserializeObject<RootResultReceipt>(resString2);

                    // A parsed reply with no error rows counts as success. The popup flag is set
                    // from the worker thread.
                    if (rootResultPayment != null && (rootResultPayment.ERROR_TABLE == null || rootResultPayment.ERROR_TABLE.Count == 0))
                    {
                        popupShowInforCash_CCMobileVisible = true;
                    }
                    else
                    {
                        IsBusy = false;
                        _dialogService.ShowDialog(@"Cash Faild", @"Warning", @"OK", Utility.Enum.eMessage.Warning);
                        return;
                    }
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        IsBusy = false;
                    });
                }){ IsBackground = true }.Start();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error(@"Cash on PaymentViewModel", ex);
            }
        }

        /// <summary>
        /// Charges the card for BlanceDueByCredit plus TipMoney. On the worker, in order: check the
        /// payment service, submit the receipt if it has no number, settle RefNo, send the terminal
        /// SALE, then branch on ReturnCode to save, update and show the signature pad, or to
        /// record, void or report. Each return path closes the waiting popup and clears IsBusy,
        /// either directly or in the closing main-thread block.
        /// </summary>
        private void SaveCreditCard()
        {
            try
            {
                ApprovedPrevious = "";
                // The terminal IP is checked before the IsBusy guard, so a missing setup is
                // reported even while other work runs, and IsBusy is cleared.
                if (AppSettings.TerminalInfo == null || string.IsNullOrEmpty(AppSettings.TerminalInfo.IPAddress))
                {
                    _dialogService.ShowDialog("Please setup ID address of terminal", @"Information", @"OK", Utility.Enum.eMessage.Information);
                    IsBusy = false;
                    return;
                }
               
                if (IsBusy)
                {
                    return;
                }

                // The tip popups close and the waiting popup opens on the calling thread, before
                // the worker starts.
                popupShowTipPerCentVisible = false;
                popupShowTipVisible = false;
                popupShowCreditWaitingVisible = true;
                TipMoneyVisible = TipMoney > 0;

                // For example, a 93.30 balance plus a 14.21 tip gives 107.51.
                TotalFinalAmount = Math.Round(BlanceDueByCredit + TipMoney, 2, MidpointRounding.AwayFromZero);

                IsBusy = true;

                new Thread(() =>
                    {
                        // The payment service address is probed with the given timeouts before
                        // anything is written. If it cannot be reached, the attempt ends before
                        // the receipt is submitted.
                        if (!AppSettings.ServiceExists(string.Format(AppSettings.UrlPaymentService, AppSettings.QOrderPaymentServiceAddress), 4000, 2000, 2000))
                        {
                            IsBusy = false;
                            popupShowCreditWaitingVisible = false;
                            _dialogService.ShowDialog("Can not process payment service.", @"Warning", @"OK", Utility.Enum.eMessage.Warning);
                            IsBusy = false;
                            return;
                        }
                        //Submit
                        #region Submit
                        if (string.IsNullOrEmpty(rootCurrent.saleReceipts.SaleReceiptNumber))
                        {
                            rootCurrent.saleReceipts.TransactionStatusID = Utility.Enum.eTransactionStatus.CLO;
                            //Close
                            DataSet dataSetSubmit = new DataSet();
                            InitDatasetForSumit(dataSetSubmit);

                            string resString = ResultSubmit(dataSetSubmit).Result;
                            RootResultReceipt rootResultSubmit = JsonConvert.DeserializeObject<RootResultReceipt>(resString);

                            if (rootResultSubmit == null || (rootResultSubmit.ERROR_TABLE != null && rootResultSubmit.ERROR_TABLE.Count > 0))
                            {
                                IsBusy = false;
                                popupShowCreditWaitingVisible = false;
                                _dialogService.ShowDialog(@"Submit Faild", @"Warning", @"OK", Utility.Enum.eMessage.Warning);
                                IsBusy = false;
                                return;
                            }

                            if (rootResultSubmit.ID != null && rootResultSubmit.ID.Count > 0)
                            {
                                SaleReceiptID = rootResultSubmit.ID[0].saleID;
                                SaleReceiptNumber = rootResultSubmit.ID[0].ReceiptNum;
                                
                                // Marks that this card attempt created the receipt, so Back passes
                                // it on even when the charge does not complete.
                                IsCreateReceiptOnPayment = true;

                                rootCurrent.saleReceipts.SaleReceiptID = SaleReceiptID;
                                rootCurrent.saleReceipts.SaleReceiptNumber = SaleReceiptNumber;
                            }
                        }
                        #endregion Submit

                        DataSet dataSet2 = new DataSet();
                        RootResultPaymentCreditCard rootResultPaymentCC = new RootResultPaymentCreditCard();
                        
                        // When no submit ran here, the receipt's existing ID is used for the RefNo
                        // update.
                        if (string.IsNullOrEmpty(SaleReceiptID))
                        {
                            SaleReceiptID = rootCurrent.saleReceipts.SaleReceiptID;
                        }
                        // RefNo stays with the receipt. An existing one is reused; otherwise an
                        // "HHmmssff" time stamp is made (14:05:09.27 gives "14050927") and stored
                        // on the receipt through receiptService before the charge is sent.
                        if (!string.IsNullOrEmpty(rootCurrent.saleReceipts.RefNo))
                        {
                            RefNo = rootCurrent.saleReceipts.RefNo;
                        }
                        else
                        {
                            RefNo = DateTime.Now.ToString("HHmmssff");
                            receiptService.UpdateRefNoSaleReceipt(SaleReceiptID, RefNo);
                            rootCurrent.saleReceipts.RefNo = RefNo;
                        }

                        //Initial Credit Card
                        dataSet2 = new DataSet();
                        InitDatasetForCreditCard(dataSet2);
                        // Blocks this worker on the terminal SALE call. An empty reply, or one
                        // without TransactionDetail rows, leads to the "Credit Card: FAILD"
                        // warning below.
                        rootResultPaymentCC = JsonConvert.DeserializeObject<RootResultPaymentCreditCard>(Task_PaymentCreditCard(dataSet2).Result);

                        //Excute get result from Credit Card
                        if (rootResultPaymentCC != null && rootResultPaymentCC.TransactionDetail != null && rootResultPaymentCC.TransactionDetail.Count > 0)
                        {
                            TransactionDetail tranDetail = rootResultPaymentCC.TransactionDetail[0];
                            // The auth code is kept on rootCurrent whatever the return code is.
                            rootCurrent.AuthorCode = tranDetail.AuthCode;
                            if(tranDetail.ReturnCode == "000000") //Process PAX Sucessfull
                            {
                                //Save to DB [Transaction Detail]
                                dataSet2 = new DataSet();
                                // The approved sale is saved as a new transaction detail. This
                                // also sets TransactionDetailID and transactionDetailCurrent,
                                // which the signature and print steps use.
                                InitDataset_CreditCard_ForMerchant_TransactionDetail(dataSet2, tranDetail);
                                RootResultMerchant rootResultTran2 = JsonConvert.DeserializeObject<RootResultMerchant>(Task_Save_TransactionDetail(dataSet2).Result);

                                //Process to Update Receipt
                                if (rootResultTran2 != null && rootResultTran2.TransactionDetails != null && rootResultTran2.TransactionDetails.Count > 0)
                                {
                                    // The saved record returned by the service replaces the
                                    // terminal's copy. Its Number is copied onto
                                    // transactionDetailCurrent so the printed card receipt shows
                                    // it.
                                    tranDetail = rootResultTran2.TransactionDetails[0];
                                    if (transactionDetailCurrent != null)
                                    {
                                        transactionDetailCurrent.Number = tranDetail.Number;
                                    }
                                    //Send Result to OrderService
                                    InitDatasetForPayment(rootCurrent, dataSet2, 2, Utility.Enum.eTransactionStatus.FIN, tranDetail);

                                    // A successful update opens the signature pad. The worker then
                                    // falls through to the closing main-thread block, which hides
                                    // the waiting popups and clears IsBusy.
                                    string resString = ResultPaymentUpdateReceipt(dataSet2).Result;
                                    RootResultReceipt rootResulRreceipt = JsonConvert.DeserializeObject<RootResultReceipt>(resString);

                                    if (rootResulRreceipt != null && (rootResulRreceipt.ERROR_TABLE == null || rootResulRreceipt.ERROR_TABLE.Count == 0))
                                    {
                                        TotalFinalAmount = Math.Round(BlanceDueByCredit + TipMoney, 2, MidpointRounding.AwayFromZero);

                                        TitleDetailSignaturePad = $@"({BlanceDueByCredit} + {TipMoney} tip)";
                                        popupShowTipPerCentVisible = false;
                                        popupShowTipVisible = false;
                                        popupShowSignaturePadVisible = true;
                                    }
                                    else
                                    {
                                        // The error title includes the receipt number padded to
                                        // six digits. The description lists the tender type, card
                                        // number, description and total from the saved
                                        // transaction.
                                        TitleInforError = "Update Sale Receipt Faild #: " + SaleReceiptNumber.PadLeft(6, '0');
                                        DescriptionInforError = $@"{tranDetail.TenderType} - {tranDetail.CardNumber} - {tranDetail.Description} - {tranDetail.Total}";

                                        popupShowCreditWaitingVisible = false;
                                        popupShowInforErrorVisible = true;
                                        IsBusy = false;
                                        return;
                                    }
                                }
                                else //Save to DB faild => VOID => Call PAX with TransactionID
                                {
                                    // When the approved sale cannot be saved, the terminal is
                                    // asked to void it by its BankTransactionID while the void
                                    // popup is shown. The warning follows whatever the void
                                    // returns.
                                    TitleVoidTransaction = "Void Transaction#: " + SaleReceiptNumber.PadLeft(6, '0');
                                    popupShowCreditWaitingVisible = false;
                                    popupShowCreditWaitingVOIDVisible = true;
                                    dataSet2 = new DataSet();
                                    InitDatasetForCreditCard_VOID(dataSet2, tranDetail);
                                    RootResultMerchant rootResultMerchant1 = JsonConvert.DeserializeObject<RootResultMerchant>(Task_PaymentCreditCard_VOID(dataSet2).Result);

                                    this._dialogService.ShowDialog("Can not process payment service.", @"Warning", @"OK", Utility.Enum.eMessage.Warning);
                                }
                            }
                            else if (tranDetail.ReturnCode.ToUpper() == "ERROR")
                            {
                                //Save to DB [Incomplete Transaction]
                                dataSet2 = new DataSet();
                                // An ERROR return is recorded as an incomplete transaction under
                                // the current RefNo, and the terminal's text response is shown.
                                InitDataset_CreditCard_ForMerchant_IncompleteTransaction(dataSet2, tranDetail);
                                RootResultMerchant rootResulIncomplete = JsonConvert.DeserializeObject<RootResultMerchant>(Task_Save_IncompleteTransaction(dataSet2).Result);

                                this._dialogService.ShowDialog(tranDetail.TextResponse, @"Warning", @"OK", Utility.Enum.eMessage.Warning);
                            }
                            else if (tranDetail.ReturnCode.ToUpper()=="100011") //Duplication
                            {
                                if (RefNo == tranDetail.InvNum)  // update receipt when sale receiptID and RefNo in PAX transaction are the samo
                                {
                                    //Save to DB [Transaction Detail]
                                    dataSet2 = new DataSet();
                                    // The earlier approval is reused. The duplicate reply is
                                    // rewritten as an approved, active result before saving, so
                                    // the stored record looks like one from the success path.
                                    tranDetail.ReturnCode = "000000";
                                    tranDetail.TextResponse = "OK";
                                    tranDetail.Result = "Approved";
                                    tranDetail.Description = "Success";
                                    tranDetail.TranStatus = "ACTIVE";
                                    InitDataset_CreditCard_ForMerchant_TransactionDetail(dataSet2, tranDetail);
                                    RootResultMerchant rootResultTran2 = JsonConvert.DeserializeObject<RootResultMerchant>(Task_Save_TransactionDetail(dataSet2).Result);

                                    //Process to Update Receipt
                                    if (rootResultTran2 != null && rootResultTran2.TransactionDetails != null && rootResultTran2.TransactionDetails.Count > 0)
                                    {
                                        tranDetail = rootResultTran2.TransactionDetails[0];

                                        //Send Result to OrderService
                                        dataSet2 = new DataSet();

                                        // The receipt is reloaded first, so the FIN update is
                                        // built on the server's current receipt. If that receipt
                                        // already has payment rows, InitDatasetForPayment sends
                                        // those instead of adding a new row.
                                        InitAgainReceipt();

                                        InitDatasetForPayment(rootCurrent, dataSet2, 2, Utility.Enum.eTransactionStatus.FIN, tranDetail);

                                        // The update reply is discarded on this path, and the
                                        // signature pad opens anyway.
                                        _ = ResultPaymentUpdateReceipt(dataSet2).Result;

                                        if (transactionDetailCurrent != null)
                                        {
                                            transactionDetailCurrent.Number = tranDetail.Number;
                                        }

                                        TotalFinalAmount = Math.Round(BlanceDueByCredit + TipMoney, 2, MidpointRounding.AwayFromZero);

                                        if (TipMoney > 0)
                                        {
                                            TitleDetailSignaturePad = $@"(${BlanceDueByCredit.ToString("n2")} + ${TipMoney.ToString("n2")} tip)";
                                        }
                                        else
                                        {
                                            TitleDetailSignaturePad = string.Empty;
                                        }
                                        popupShowTipPerCentVisible = false;
                                        popupShowTipVisible = false;

                                        ApprovedPrevious = "*Transaction was approved from previous attempt";
                                        popupShowSignaturePadVisible = true;
                                    }
                                    else
                                    {
                                        IsBusy = false;
                                        TitleInforError = "Can not to save transaction detail on database";
                                        popupShowInforErrorVisible = true;
                                    }
                                }
                                else
                                { 
                                    // A duplicate whose reference differs from RefNo is refused,
                                    // and the user is asked to try again.
                                    IsBusy = false;
                                    this._dialogService.ShowDialog("Duplication. Same amount and same card is not allowed to consecutive transactions. Please try it again", @"Waring", @"OK", Utility.Enum.eMessage.Warning);
                                }
                            }
                            else
                            {
                                // Any other return code is shown as the terminal's result and text
                                // response.
                                this._dialogService.ShowDialog($@"{tranDetail.Result} - {tranDetail.TextResponse}", @"Warning", @"OK", Utility.Enum.eMessage.Warning);
                            }
                        }
                        else
                        {
                            this._dialogService.ShowDialog(@"Credit Card: FAILD", @"Warning", @"OK", Utility.Enum.eMessage.Warning);
                        }

                        // Runs after every branch that did not return early, including a
                        // successful charge. It hides both waiting popups and ends the busy state.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            IsBusy = false;
                            popupShowCreditWaitingVisible = false;
                            popupShowCreditWaitingVOIDVisible = false;
                        });
                    }){ IsBackground = true }.Start();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error(@"Credit Card on PaymentViewModel", ex);
            }
        }

        /// <summary>
        /// Only opens the percent tip popup. The charge starts from NoTip, from a suggestion, or
        /// from NextTip after a custom tip.
        /// </summary>
        private void CreditCard(object obj)
        {
            try
            {
                if (IsBusy)
                {
                    return;
                }

                popupShowTipPerCentVisible = true;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error(@"Credit Card on PaymentViewModel", ex);
            }
        }

        /// <summary>
        /// Builds a one-row table with RefNo and the terminal IP. This is the input of the
        /// CHECKSTATUS request below.
        /// </summary>
        private void InitDatasetFor_CheckStatus_CreditCard(DataSet dataSet)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("RefNo");
            dt.Columns.Add("IpAddress");
            DataRow dr = dt.NewRow();
            dr["RefNo"] = RefNo;
            dr["IpAddress"] = AppSettings.TerminalInfo.IPAddress;
            dt.Rows.Add(dr);
            dataSet.Tables.Add(dt);
        }

        /// <summary>
        /// Asks the payment service for the status of the terminal transaction under RefNo (facade
        /// PAX, action CHECKSTATUS). Like the other helpers, it logs exceptions and returns an
        /// empty string.
        /// </summary>
        private async Task<string> Task_CheckStatus_PaymentCreditCard(DataSet dataSet)
        {
            try
            {
                string strParam = JsonConvert.SerializeObject(dataSet);

                sTargetFacade = "PAX";
                sTargetAction = "CHECKSTATUS";
                dsParamsNew = strParam;

                return await (DependencyService.Get<IRequestPaymentService>()).ProcessRequestForQOrder(sTargetFacade, sTargetAction, dsParamsNew);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("Task_CheckStatus_PaymentCreditCard", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// The terminal SALE parameters. The purchase amount is the card balance without the tip,
        /// and the tip is sent separately, so together they make TotalFinalAmount. InvNum gets a
        /// new time stamp on every attempt, while RefNo stays with the receipt.
        /// </summary>
        private void InitDatasetForCreditCard(DataSet dataSet)
        {
            ParamCreditCard paramCreditCard = new ParamCreditCard();
            paramCreditCard.AmountPurchase = this.BlanceDueByCredit;
            paramCreditCard.InvNum = DateTime.Now.ToString("HHmmssff");
            paramCreditCard.IPAddress = AppSettings.TerminalInfo.IPAddress;
            paramCreditCard.TenderType = "CREDIT";
            paramCreditCard.TransType = "SALE";
            paramCreditCard.RefNo = RefNo;
            paramCreditCard.TipAmount = TipMoney;

            DataTable dt = new DataTable();
            dt = ConvertObjectVsDataTable.ObjectToDataTable(paramCreditCard);
            dt.TableName = "Params";
            dataSet.Tables.Add(dt);
        }

        /// <summary>
        /// Sends the SALE request through IRequestPaymentService. All terminal and merchant calls
        /// here use that service, while receipt and printer calls use IRequestService.
        /// </summary>
        private async Task<string> Task_PaymentCreditCard(DataSet dataSet)
        {
            try
            {
                string strParam = JsonConvert.SerializeObject(dataSet);

                sTargetFacade = "PAX";
                sTargetAction = "SALE";
                dsParamsNew = strParam;

                return await (DependencyService.Get<IRequestPaymentService>()).ProcessRequestForQOrder(sTargetFacade, sTargetAction, dsParamsNew);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("Task_PaymentCreditCard", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Turns the terminal's TransactionDetail into the entity that AddTransactionDetail saves.
        /// It copies matching fields, then overrides identity, date, batch and register data,
        /// staff, receipt totals, workstation data and the table name. It records the new ID in
        /// TransactionDetailID and stores the entity in the field at the end.
        /// </summary>
        private void InitDataset_CreditCard_ForMerchant_TransactionDetail(DataSet dataSet, TransactionDetail transactionDetail)
        {
            TransactionDetailEntity transactionDetailCurrent = new TransactionDetailEntity();
            Utility.CopyInitObject.CopyObject<TransactionDetailEntity>(transactionDetail, ref transactionDetailCurrent);

            // A new GUID is made for each save, so each saved detail has its own ID even when a
            // retry reuses RefNo.
            transactionDetailCurrent.ID = Guid.NewGuid().ToString();
            transactionDetailCurrent.Date = DateTime.Now;

            transactionDetailCurrent.BatchTotal = 0;
            transactionDetailCurrent.BatchStatus = string.Empty;

            transactionDetailCurrent.ItemID = string.Empty;
            transactionDetailCurrent.ShiftID = string.Empty;
            transactionDetailCurrent.Register = string.Empty;

            transactionDetailCurrent.RegisterID = AppSettings.TerminalInfo.Serial;
            transactionDetailCurrent.TicketNumber = rootCurrent.saleReceipts.SaleReceiptNumber;

            transactionDetailCurrent.MerchantAccount = AppSettings.TerminalInfo.MerchantID;
            transactionDetailCurrent.RefNo = RefNo;
            transactionDetailCurrent.InvoiceNo = rootCurrent.saleReceipts.InvoiceNum;

            transactionDetailCurrent.TranType = Utility.Enum.eTranType.Sale.ToString();
            transactionDetailCurrent.TenderType = Utility.Enum.eTenderType.CreditCard.ToString();

            // Staff fields come from the logged-in employee, or from the self-order employee when
            // nobody is logged in. When both are missing, they are null.
            transactionDetailCurrent.UserID = AppSettings.Employee != null ? AppSettings.Employee.EmployeeID.ToString() : AppSettings.SelfOrder?.EmployeeID.ToString();
            transactionDetailCurrent.Cashier = AppSettings.Employee == null ? AppSettings.SelfOrder?.EmployeeFirstName : AppSettings.Employee.EmployeeFirstName;

            transactionDetailCurrent.TranStatus = Utility.Enum.eTranStatus.ACTIVE.ToString();

            // The SVC fee of the whole receipt, with nothing charged on the tip. Merchant fees are
            // recorded as 0 here; the payment row computes them instead.
            transactionDetailCurrent.SVCFee = TotalSVCFee;

            transactionDetailCurrent.SVCFeeForGratuity = 0;

            transactionDetailCurrent.ServerID = AppSettings.Employee != null ? AppSettings.Employee.EmployeeID.ToString() : AppSettings.SelfOrder?.EmployeeID.ToString();
            transactionDetailCurrent.ServerName = AppSettings.Employee == null ? AppSettings.SelfOrder?.EmployeeFirstName : AppSettings.Employee.EmployeeFirstName;

            transactionDetailCurrent.SubTotal = TotalSubTotal;
            transactionDetailCurrent.TaxAmount = TotalTax;
            transactionDetailCurrent.DiscountAmount = TotalDiscount;
            transactionDetailCurrent.TotalAmount = Total;
            transactionDetailCurrent.PartyServiceFeeAmount = TotalParty;
            transactionDetailCurrent.ServiceFee = TotalServiceFee;
            transactionDetailCurrent.AreaFeeAmount = TotalArea;
            // ServiceCharge adds up the three fee kinds: 5.00 service + 2.00 area + 3.00 party =
            // 10.00.
            transactionDetailCurrent.ServiceCharge = TotalServiceFee + TotalArea + TotalParty;

            transactionDetailCurrent.WorkstationID = AppSettings.WorkStation?.WorkstationID;
            transactionDetailCurrent.WorkstationName = AppSettings.WorkStation?.WorkstationName;
            transactionDetailCurrent.TerminalName = AppSettings.WorkStation?.WorkstationCode;
            transactionDetailCurrent.TerminalIpAddress = AppSettings.TerminalInfo?.IPAddress;

            transactionDetailCurrent.MerchantFee = 0;
            transactionDetailCurrent.MerchantFeeForTip = 0;

            transactionDetailCurrent.IsTryVoidOpenTab = false;

            if (!string.IsNullOrEmpty(rootCurrent.saleReceipts.TableID))
            {
                var tbl = QOrderDBStatic.ListAllTable?.FirstOrDefault(o => o.TableID == rootCurrent.saleReceipts.TableID);
                if (tbl != null)
                {
                    transactionDetailCurrent.TableName = tbl.TableName;
                }
            }
            TransactionDetailID = transactionDetailCurrent.ID;
            DataTable dtTrans = new DataTable();
            dtTrans = ConvertObjectVsDataTable.ObjectToDataTable(transactionDetailCurrent);
            dtTrans.TableName = "TransactionDetail";
            dataSet.Tables.Add(dtTrans);
            // Stores the local entity in the field of the same name, which the local variable
            // hides until this line.
            this.transactionDetailCurrent = transactionDetailCurrent;
        }

        /// <summary>
        /// Saves the entity through Merchant AddTransactionDetail. The TransactionDetails list in
        /// the reply decides whether the receipt update and signature steps run.
        /// </summary>
        private async Task<string> Task_Save_TransactionDetail(DataSet dataSet)
        {
            try
            {
                string strParam = JsonConvert.SerializeObject(dataSet);

                sTargetFacade = "Merchant";
                sTargetAction = "AddTransactionDetail";
                dsParamsNew = strParam;

                return await (DependencyService.Get<IRequestPaymentService>()).ProcessRequestForQOrder(sTargetFacade, sTargetAction, dsParamsNew);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("Task_Save_TransactionDetail", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Builds the record saved when the terminal returns ERROR: copied terminal fields, a new
        /// ID, status ERROR, and amounts from the current balance and tip. For example, 93.30 +
        /// 14.21 gives a Total of 107.51.
        /// </summary>
        private void InitDataset_CreditCard_ForMerchant_IncompleteTransaction(DataSet dataSet, TransactionDetail transactionDetail)
        {
            IncompleteTransactionEntity incompleteTransactionCurrent = new IncompleteTransactionEntity();
            Utility.CopyInitObject.CopyObject<IncompleteTransactionEntity>(transactionDetail, ref incompleteTransactionCurrent);
            incompleteTransactionCurrent.ID = Guid.NewGuid().ToString();
            incompleteTransactionCurrent.Date = DateTime.Now;

            incompleteTransactionCurrent.RegisterID = AppSettings.TerminalInfo.Serial;
            incompleteTransactionCurrent.MerchantID = AppSettings.TerminalInfo.MerchantID;
            incompleteTransactionCurrent.InvoiceNo = rootCurrent.saleReceipts.InvoiceNum;
            // A RefNo is made here only when none exists yet. It is kept in the field for later
            // lookups by reference.
            if (string.IsNullOrEmpty(RefNo))
            {
                RefNo = DateTime.Now.ToString("HHmmssff");
            }
            incompleteTransactionCurrent.RefNo = RefNo;

            incompleteTransactionCurrent.TranType = Utility.Enum.eTranType.Sale.ToString();
            incompleteTransactionCurrent.TenderType = Utility.Enum.eTenderType.CreditCard.ToString();

            incompleteTransactionCurrent.UserID = AppSettings.Employee != null ? AppSettings.Employee.EmployeeID.ToString() : AppSettings.SelfOrder?.EmployeeID.ToString();
            incompleteTransactionCurrent.Cashier = AppSettings.Employee == null ? AppSettings.SelfOrder?.EmployeeFirstName : AppSettings.Employee.EmployeeFirstName;

            incompleteTransactionCurrent.BatchID = string.Empty;

            incompleteTransactionCurrent.TranStatus = Utility.Enum.eTranStatus.ERROR.ToString();

            incompleteTransactionCurrent.Amount = BlanceDueByCredit;
            incompleteTransactionCurrent.Gratuity = TipMoney;
            incompleteTransactionCurrent.Total = BlanceDueByCredit + TipMoney;

            incompleteTransactionCurrent.WorkstationID = AppSettings.WorkStation?.WorkstationID;
            incompleteTransactionCurrent.WorkstationName = AppSettings.WorkStation?.WorkstationName;
            incompleteTransactionCurrent.TerminalName = AppSettings.WorkStation?.WorkstationCode;

            if (!string.IsNullOrEmpty(rootCurrent.saleReceipts.TableID))
            {
                var tbl = QOrderDBStatic.ListAllTable?.FirstOrDefault(o => o.TableID == rootCurrent.saleReceipts.TableID);
                if (tbl != null)
                {
                    incompleteTransactionCurrent.TableName = tbl.TableName;
                }
            }
            DataTable dtTrans = new DataTable();
            dtTrans = ConvertObjectVsDataTable.ObjectToDataTable(incompleteTransactionCurrent);
            dtTrans.TableName = "IncompleteTransaction";
            dataSet.Tables.Add(dtTrans);
        }
        
        /// <summary>
        /// Saves the ERROR record through Merchant AddIncompleteTransaction.
        /// </summary>
        private async Task<string> Task_Save_IncompleteTransaction(DataSet dataSet)
        {
            try
            {
                string strParam = JsonConvert.SerializeObject(dataSet);

                sTargetFacade = "Merchant";
                sTargetAction = "AddIncompleteTransaction";
                dsParamsNew = strParam;

                return await (DependencyService.Get<IRequestPaymentService>()).ProcessRequestForQOrder(sTargetFacade, sTargetAction, dsParamsNew);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("Task_Save_IncompleteTransaction", ex);
                return string.Empty;
            }
        }
        
        #endregion PAYMENT by Cash,Credit Card or CC Mobile

        #region Delete IncompleteTransaction after Transaction failed

        /// <summary>
        /// A payload with only RefNo set, so the record is found by that reference alone.
        /// Task_Delete_IncompleteTransaction sends it.
        /// </summary>
        private void InitDataset_Delete_IncompleteTransaction(DataSet dataSet)
        {
            IncompleteTransactionEntity incompleteTransactionCurrent = new IncompleteTransactionEntity();
            incompleteTransactionCurrent.RefNo = RefNo;

            DataTable dtTrans = new DataTable();
            dtTrans = ConvertObjectVsDataTable.ObjectToDataTable(incompleteTransactionCurrent);
            dtTrans.TableName = "IncompleteTransaction";
            dataSet.Tables.Add(dtTrans);
        }

        /// <summary>
        /// Sends the reference through Merchant DeleteIncompleteTransactionByRefNo. It logs
        /// exceptions and returns an empty string like the other helpers.
        /// </summary>
        private async Task<string> Task_Delete_IncompleteTransaction(DataSet dataSet)
        {
            try
            {
                string strParam = JsonConvert.SerializeObject(dataSet);

                sTargetFacade = "Merchant";
                sTargetAction = "DeleteIncompleteTransactionByRefNo";
                dsParamsNew = strParam;

                return await (DependencyService.Get<IRequestPaymentService>()).ProcessRequestForQOrder(sTargetFacade, sTargetAction, dsParamsNew);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("Task_Save_IncompleteTransaction", ex);
                return string.Empty;
            }
        }

        #endregion Delete IncompleteTransaction after Transaction failed
        
        #region Get Incomplete Transaction after Print Failed

        /// <summary>
        /// Builds the same RefNo-only payload, for the lookup action below.
        /// </summary>
        private void InitDataset_Get_IncompleteTransaction(DataSet dataSet)
        {
            IncompleteTransactionEntity incompleteTransactionCurrent = new IncompleteTransactionEntity();
            incompleteTransactionCurrent.RefNo = RefNo;

            DataTable dtTrans = new DataTable();
            dtTrans = ConvertObjectVsDataTable.ObjectToDataTable(incompleteTransactionCurrent);
            dtTrans.TableName = "IncompleteTransaction";
            dataSet.Tables.Add(dtTrans);
        }

        /// <summary>
        /// Looks up records through Merchant GetIncompleteTransactionByRefNo and returns the raw
        /// reply, or an empty string when an exception is thrown.
        /// </summary>
        private async Task<string> Task_Get_IncompleteTransaction(DataSet dataSet)
        {
            try
            {
                string strParam = JsonConvert.SerializeObject(dataSet);

                sTargetFacade = "Merchant";
                sTargetAction = "GetIncompleteTransactionByRefNo";
                dsParamsNew = strParam;

                return await (DependencyService.Get<IRequestPaymentService>()).ProcessRequestForQOrder(sTargetFacade, sTargetAction, dsParamsNew);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("Task_Save_IncompleteTransaction", ex);
                return string.Empty;
            }
        }
        #endregion Get Incomplete Transaction after Print Failed

        #region  VOID PAX CREDIT
        /// <summary>
        /// The VOID parameters for the terminal. The approved sale's BankTransactionID names the
        /// sale to cancel. The balance, tip and RefNo match the sale, and InvNum gets a new time
        /// stamp.
        /// </summary>
        private void InitDatasetForCreditCard_VOID(DataSet dataSet, TransactionDetail transactionDetail)
        {
            ParamCreditCard paramCreditCard = new ParamCreditCard();
            paramCreditCard.AmountPurchase = this.BlanceDueByCredit;
            paramCreditCard.InvNum = DateTime.Now.ToString("HHmmssff");
            paramCreditCard.IPAddress = AppSettings.TerminalInfo.IPAddress;
            paramCreditCard.TenderType = "CREDIT";
            paramCreditCard.TransType = "VOID";
            paramCreditCard.TransactionID = transactionDetail.BankTransactionID;
            paramCreditCard.RefNo = RefNo;
            paramCreditCard.TipAmount = TipMoney;

            DataTable dt = new DataTable();
            dt = ConvertObjectVsDataTable.ObjectToDataTable(paramCreditCard);
            dt.TableName = "Params";
            dataSet.Tables.Add(dt);
        }

        /// <summary>
        /// Sends the terminal VOID request. Its reply is returned raw.
        /// </summary>
        private async Task<string> Task_PaymentCreditCard_VOID(DataSet dataSet)
        {
            try
            {
                string strParam = JsonConvert.SerializeObject(dataSet);

                sTargetFacade = "PAX";
                sTargetAction = "VOID";
                dsParamsNew = strParam;

                return await (DependencyService.Get<IRequestPaymentService>()).ProcessRequestForQOrder(sTargetFacade, sTargetAction, dsParamsNew);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("Task_PaymentCreditCard_VOID", ex);
                return string.Empty;
            }
        }
        #endregion  VOID PAX CREDIT

        /// <summary>
        /// Follows the same steps as Cash, with payment method 4. Its failure branch does not
        /// return, so the closing main-thread block still runs afterwards.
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
                new Thread(() =>
                {
                    //Submit
                    #region Submit
                    if (string.IsNullOrEmpty(rootCurrent.saleReceipts.SaleReceiptNumber))
                    {
                        rootCurrent.saleReceipts.TransactionStatusID = Utility.Enum.eTransactionStatus.CLO;
                        //Close
                        DataSet dataSetSubmit = new DataSet();
                        InitDatasetForSumit(dataSetSubmit);

                        string resString = ResultSubmit(dataSetSubmit).Result;
                        RootResultReceipt rootResultSubmit = JsonConvert.DeserializeObject<RootResultReceipt>(resString);

                        if (rootResultSubmit == null || (rootResultSubmit.ERROR_TABLE != null && rootResultSubmit.ERROR_TABLE.Count > 0))
                        {
                            IsBusy = false;
                            _dialogService.ShowDialog(@"Submit Faild", @"Warning", @"OK", Utility.Enum.eMessage.Warning);
                            return;
                        }

                        if (rootResultSubmit.ID != null && rootResultSubmit.ID.Count > 0)
                        {
                            SaleReceiptID = rootResultSubmit.ID[0].saleID;
                            SaleReceiptNumber = rootResultSubmit.ID[0].ReceiptNum;

                            rootCurrent.saleReceipts.SaleReceiptID = SaleReceiptID;
                            rootCurrent.saleReceipts.SaleReceiptNumber = SaleReceiptNumber;
                        }
                    }
                    #endregion Submit

                    //Payment
                    DataSet dataSet2 = new DataSet();
                    InitDatasetForPayment(rootCurrent, dataSet2, 4, Utility.Enum.eTransactionStatus.FIN);

                    string resString2 = ResultPaymentUpdateReceipt(dataSet2).Result;
                    RootResultReceipt rootResultPayment = JsonConvert.DeserializeObject<RootResultReceipt>(resString2);

                    if (rootResultPayment != null && (rootResultPayment.ERROR_TABLE == null || rootResultPayment.ERROR_TABLE.Count == 0))
                    {
                        popupShowInforCash_CCMobileVisible = true;
                    }
                    else
                    {
                        IsBusy = false;
                        _dialogService.ShowDialog(@"CCMobile Faild", @"Warning", @"OK", Utility.Enum.eMessage.Warning);
                    }
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        IsBusy = false;
                    });
                }){ IsBackground = true }.Start();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error(@"CCMobile on PaymentViewModel", ex);
            }
        }

        /// <summary>
        /// Closes the percent tip popup unless work is running. The tip value is left as it is.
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
        /// Switches from the percent popup to the keypad. No busy or double-tap check runs here.
        /// </summary>
        private void CustomTip(object obj)
        {
            popupShowTipPerCentVisible = false;
            popupShowTipVisible = true;
        }

        /// <summary>
        /// Charges the card with no tip, and does nothing on a repeated tap.
        /// </summary>
        private void NoTip(object obj)
        {
            if (AppSettings.CheckIsOpened_DoubleClick())
            {
                return;
            }
            TipMoney = 0;
            SaveCreditCard();
        }

        /// <summary>
        /// Charges the first suggestion. In percent mode this value already includes its SVC fee
        /// share. A hidden slot holds 0, so picking it charges no tip.
        /// </summary>
        private void Suggest1(object obj)
        {
            if (AppSettings.CheckIsOpened_DoubleClick())
            {
                return;
            }
            TipMoney = TipSuggest1Value;
            SaveCreditCard();
        }

        private void Suggest2(object obj)
        {
            if (AppSettings.CheckIsOpened_DoubleClick())
            {
                return;
            }
            TipMoney = TipSuggest2Value;
            SaveCreditCard();
        }

        private void Suggest3(object obj)
        {
            if (AppSettings.CheckIsOpened_DoubleClick())
            {
                return;
            }
            TipMoney = TipSuggest3Value;
            SaveCreditCard();
        }

        /// <summary>
        /// Leaves the keypad for the percent popup. It resets the custom tip to zero and sets the
        /// card amount back to the balance.
        /// </summary>
        private void BackTip(object obj)
        {
            if (IsBusy)
            {
                return;
            }

            TipMoney = 0;
            TipString = @"$0.00";

            TotalFinalAmount = BlanceDueByCredit;

            popupShowTipPerCentVisible = true;
            popupShowTipVisible = false;
        }

        /// <summary>
        /// Confirms the keypad tip already in TipMoney and starts the charge.
        /// </summary>
        private void NextTip(object obj)
        {
            if (AppSettings.CheckIsOpened_DoubleClick())
            {
                return;
            }
            SaveCreditCard();
        }

        /// <summary>
        /// Keypad digits shift in from the right as cents. "$1.23" plus "4" gives the digits
        /// "1234", and 12 + 34/100 = 12.34, shown as "$12.34". "clear" resets everything to zero.
        /// Input is ignored once the display is longer than 12 characters. Every other path then
        /// refreshes TotalFinalAmount.
        /// </summary>
        private void InputTip(object obj)
        {
            string stringInput = obj.ToString();
            string stringCurrent = TipString;

            if (stringInput == @"clear")
            {
                TipString = @"$0.00";
                TipMoney = 0;
            }
            else
            {
                if (stringCurrent.Length > 12)
                {
                    return;
                }

                // Only %, $ and . are removed, so the result is pure digits when the current
                // culture's currency format uses just those symbols.
                stringCurrent = stringCurrent.Replace(@"%", string.Empty).Replace(@"$", string.Empty).Replace(@".", string.Empty);
                stringCurrent = stringCurrent + stringInput;
                decimal firstDecimal = decimal.Parse(stringCurrent.Substring(0, stringCurrent.Length - 2));
                decimal scoundDecimal = decimal.Parse(stringCurrent.Substring(stringCurrent.Length - 2, 2)) / 100;
                TipMoney = firstDecimal + scoundDecimal;

                TipString = Math.Round(TipMoney, 2, MidpointRounding.AwayFromZero).ToString(@"C", CultureInfo.CurrentCulture);
            }
            TotalFinalAmount = BlanceDueByCredit + TipMoney;
        }

        #region SignaturePad
        /// <summary>
        /// Saves the signature passed in obj, storing its ToString as Base64String, then shows the
        /// credit-card info popup without printing. A null obj is ignored.
        /// </summary>
        public void NoReceipt(object obj)
        {
            try
            {
                if (obj == null)
                {
                    return;
                }

                new Thread(() =>
                {
                    ParamSaveSignturePad paramSaveSignturePad = new ParamSaveSignturePad();
                    // The key is the terminal serial, an underscore and the saved transaction
                    // detail ID. A new GUID is used when no detail has been saved.
                    paramSaveSignturePad.ID = AppSettings.TerminalInfo?.Serial + "_" + (string.IsNullOrEmpty(TransactionDetailID) ? Guid.NewGuid().ToString() : TransactionDetailID);
                    paramSaveSignturePad.Base64String = obj.ToString();

                    DataSet dataSet = new DataSet();
                    DataTable dt = new DataTable();
                    dt = ConvertObjectVsDataTable.ObjectToDataTable(paramSaveSignturePad);
                    dt.TableName = "SignaturePad";
                    dataSet.Tables.Add(dt);

                    //Save DB
                    RootResultMerchant rootResultMerchant = JsonConvert.DeserializeObject<RootResultMerchant>(ResultSave_SignaturePad(dataSet).Result);
                    // Only Result "1" in the first ResultMerchant row counts as saved. Anything
                    // else shows a warning and leaves the signature pad open.
                    if (rootResultMerchant != null && rootResultMerchant.ResultMerchant != null && rootResultMerchant.ResultMerchant.Count > 0 && rootResultMerchant.ResultMerchant[0].Result == @"1")
                    {
                        popupShowSignaturePadVisible = false;
                        popupShowInforCreditCardVisible = true;
                    }
                    else
                    {
                        IsBusy = false;
                        _dialogService.ShowDialog(@"Save SignaturePad: FAILD", @"Warning", @"OK", Utility.Enum.eMessage.Warning);
                        return;
                    }
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        IsBusy = false;
                    });
                }){ IsBackground = true }.Start();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error(@"SaveSignaturePad on PaymentViewModel", ex);
            }
        }

        /// <summary>
        /// Starts printing the sale receipt and the customer card receipt as two concurrent pool
        /// tasks and returns without waiting for them. Their replies are not checked here.
        /// </summary>
        private void PrintSale_Customer_Receipt()
        {
            DataSet dataSet;
            try
            {
                dataSet = new DataSet();

                Task.Run(() =>
                {
                    dataSet = InitForPrint_SaleReceipt();
                    Result_PrintSaleReceipt(dataSet);
                });

                Task.Run(() =>
                {
                    dataSet = InitForPrint_Receipt();
                    Result_PrintCustomerReceipt(dataSet);
                });
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error(@"PrintSale_Customer_Receipt on PaymentViewModel", ex);
            }
        }

        /// <summary>
        /// Saves the signature the same way as NoReceipt. Once the save succeeds, it prints the
        /// sale and customer receipts.
        /// </summary>
        public void PrintReceipt(object obj)
        {
            try
            {
                if (obj == null)
                {
                    return;
                }

                new Thread(() =>
                {
                    ParamSaveSignturePad paramSaveSignturePad = new ParamSaveSignturePad();
                    paramSaveSignturePad.ID = AppSettings.TerminalInfo?.Serial + "_" + (string.IsNullOrEmpty(TransactionDetailID) ? Guid.NewGuid().ToString() : TransactionDetailID);
                    paramSaveSignturePad.Base64String = obj.ToString();

                    DataSet dataSet = new DataSet();
                    DataTable dt = new DataTable();
                    dt = ConvertObjectVsDataTable.ObjectToDataTable(paramSaveSignturePad);
                    dt.TableName = "SignaturePad";
                    dataSet.Tables.Add(dt);

                    //Save DB
                    RootResultMerchant rootResultMerchant = JsonConvert.DeserializeObject<RootResultMerchant>(ResultSave_SignaturePad(dataSet).Result);
                    if (rootResultMerchant != null && rootResultMerchant.ResultMerchant != null && rootResultMerchant.ResultMerchant.Count > 0 && rootResultMerchant.ResultMerchant[0].Result == @"1")
                    {
                        popupShowSignaturePadVisible = false;
                        popupShowInforCreditCardVisible = true;
                        PrintSale_Customer_Receipt();
                    }
                    else
                    {
                        IsBusy = false;
                        _dialogService.ShowDialog(@"Save SignaturePad: FAILD", @"Warning", @"OK", Utility.Enum.eMessage.Warning);
                        return;
                    }
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        IsBusy = false;

                    });
                }){ IsBackground = true }.Start();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error(@"SaveSignaturePad on PaymentViewModel", ex);
            }
        }

        /// <summary>
        /// Sends the signature payload through Merchant SaveSignaturePad on the payment service.
        /// </summary>
        private async Task<string> ResultSave_SignaturePad(DataSet dataSet)
        {
            try
            {
                string strParam = JsonConvert.SerializeObject(dataSet);

                sTargetFacade = "Merchant";
                sTargetAction = "SaveSignaturePad";
                dsParamsNew = strParam;

                return await (DependencyService.Get<IRequestPaymentService>()).ProcessRequestForQOrder(sTargetFacade, sTargetAction, dsParamsNew);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error(@"ResultPaymentUpdateReceipt on PaymentModel", ex.Message);
                return string.Empty;
            }
        }
        #endregion SignaturePad

        #region Button Done Info
        /// <summary>
        /// Ends the flow from the info popups. It releases the commands and clears the navigation
        /// back stack, while Back only goes one page back.
        /// </summary>
        private void ButtonInforBackHome(object obj)
        {
            OnDispose();
            _navigationService.ClearBackStack();
        }
        #endregion Button Done Info

        #region Print
        
        /// <summary>
        /// Builds the card receipt print payload from three tables: store data, the saved
        /// transaction detail with tip suggestion lines, and selected configuration entries. It
        /// reads transactionDetailCurrent, which is set once a card transaction has been saved.
        /// </summary>
        private DataSet InitForPrint_Receipt()
        {
            DataSet dataSet = new DataSet();

            #region Store
            DataTable dtStore = new DataTable();

            StoreModel storeModel = new StoreModel();

            // Store data comes from the JSON in AppSettings.Store. When that setting is empty, an
            // empty StoreModel is printed.
            if (!string.IsNullOrEmpty(AppSettings.Store))
            {
                storeModel = JsonConvert.DeserializeObject<StoreModel>(AppSettings.Store);
            }

            dtStore = ConvertObjectVsDataTable.ObjectToDataTable(storeModel);
            dtStore.TableName = @"Stores";
            dataSet.Tables.Add(dtStore);
            #endregion Store

            #region Transaction
            DataTable dt = new DataTable();
            TransactionDetailPrinter transactionDetail = new TransactionDetailPrinter();

            Utility.CopyInitObject.CopyObject<TransactionDetailPrinter>(transactionDetailCurrent, ref transactionDetail);

            // Uses the same mode test as InitializeAsync. Labels are blank in amount mode and
            // otherwise show percentages such as "15%".
            if (AppSettings.IsUseSuggestedTipsAmount && AppSettings.SuggestedTipsAmountValue >= Total)
            {
                transactionDetail.SuggestTipLabel1 = string.Empty;
                transactionDetail.SuggestTipLabel2 = string.Empty;
                transactionDetail.SuggestTipLabel3 = string.Empty;
            }
            else
            {
                transactionDetail.SuggestTipLabel1 = $@"{TipSuggest1}%";
                transactionDetail.SuggestTipLabel2 = $@"{TipSuggest2}%";
                transactionDetail.SuggestTipLabel3 = $@"{TipSuggest3}%";
            }
            transactionDetail.SuggestTipValue1 = TipSuggest1Value.ToString("n2");
            transactionDetail.SuggestTipValue2 = TipSuggest2Value.ToString("n2");
            transactionDetail.SuggestTipValue3 = TipSuggest3Value.ToString("n2");
            // Each total line adds one suggestion to the transaction Amount, for example 93.30 +
            // 14.21 = 107.51.
            transactionDetail.TotalTip1 = transactionDetail.Amount + TipSuggest1Value;
            transactionDetail.TotalTip2 = transactionDetail.Amount + TipSuggest2Value;
            transactionDetail.TotalTip3 = transactionDetail.Amount + TipSuggest3Value;
            
            dt = ConvertObjectVsDataTable.ObjectToDataTable(transactionDetail);

            dt.TableName = "TransactionDetail";
            dataSet.Tables.Add(dt);
            #endregion Transaction

            #region Configuration
            dt = new DataTable();
            List<Configuration> configurations = new List<Configuration>();
            Configuration confg = null;

            // Each named entry is added only when it is found, and the first match wins. A name
            // that is not found is left out of the table.
            confg = QOrderDBStatic.ListConfiguration.FirstOrDefault(o => o.ConfigurationName == "CreditCardConfigValue.SVCFeeLabel");
            if (confg != null)
            {
                configurations.Add(confg);
            }
            confg = QOrderDBStatic.ListConfiguration.FirstOrDefault(o => o.ConfigurationName == "SystemConfigValue.PrintSubtotalInCreditCardReceipt");
            if (confg != null)
            {
                configurations.Add(confg);
            }
            confg = QOrderDBStatic.ListConfiguration.FirstOrDefault(o => o.ConfigurationName == "SystemConfigValue.GratuityName");
            if (confg != null)
            {
                configurations.Add(confg);
            }
            confg = QOrderDBStatic.ListConfiguration.FirstOrDefault(o => o.ConfigurationName == "SystemConfigValue.ServiceChargeName");
            if (confg != null)
            {
                configurations.Add(confg);
            }
            confg = QOrderDBStatic.ListConfiguration.FirstOrDefault(o => o.ConfigurationName == "SystemConfigValue.PrintTipLineForCreditCard");
            if (confg != null)
            {
                configurations.Add(confg);
            }
            confg = QOrderDBStatic.ListConfiguration.FirstOrDefault(o => o.ConfigurationName == "SystemConfigValue.PrintSuggestTipInCCReceipt");
            if (confg != null)
            {
                configurations.Add(confg);
            }
            confg = QOrderDBStatic.ListConfiguration.FirstOrDefault(o => o.ConfigurationName == "CreditCardConfigValue.IsUseSuggestedTipsAmount");
            if (confg != null)
            {
                configurations.Add(confg);
            }
            confg = QOrderDBStatic.ListConfiguration.FirstOrDefault(o => o.ConfigurationName == "CreditCardConfigValue.SuggestedTipsAmountValue");
            if (confg != null)
            {
                configurations.Add(confg);
            }

            dt = ConvertObjectVsDataTable.ListObjectToDataTable(configurations);
            dt.TableName = "Configuration";
            dataSet.Tables.Add(dt);
            #endregion Configuration

            return dataSet;
        }

        /// <summary>
        /// Builds the sale receipt print payload. When the receipt has no payment rows or no
        /// payment-method rows, it is first reloaded by ID. rootCurrent is then refreshed from the
        /// reply, and the reply is cached in resultReceiptCurrent for Back.
        /// </summary>
        private DataSet InitForPrint_SaleReceipt()
        {
            if (rootCurrent.SaleReceiptPaymentDetails == null ||
                                             rootCurrent.SaleReceiptPaymentDetails.Count == 0
                                             || rootCurrent.PaymentMethodDetails == null
                                             || rootCurrent.PaymentMethodDetails.Count == 0)
            {
                RootFindReceipt rootFindReceipt = new RootFindReceipt();
                rootFindReceipt = JsonConvert.DeserializeObject<RootFindReceipt>((receiptService.FindReceiptById(rootCurrent.saleReceipts.SaleReceiptID)));

                if (rootFindReceipt != null)
                {
                    if(rootFindReceipt.SaleReceipts!=null && rootFindReceipt.SaleReceipts.Count > 0)
                    {
                        rootCurrent.saleReceipts = rootFindReceipt.SaleReceipts[0];
                    }
                    // Unlike InitAgainReceipt, this replaces the detail and payment lists even
                    // when the reply has none.
                    rootCurrent.saleReceiptDetails = rootFindReceipt.SaleReceiptDetails;
                    rootCurrent.SaleReceiptPaymentDetails = rootFindReceipt.SaleReceiptPaymentDetails;
                    rootCurrent.PaymentMethodDetails = rootFindReceipt.PaymentMethodDetails;
                    resultReceiptCurrent = rootFindReceipt;
                    // Item indents are filled in from QOrderDBStatic.ListAllItem. Items not found
                    // there keep their value.
                    foreach (var item in rootCurrent.saleReceiptDetails)
                    {
                        var itm = QOrderDBStatic.ListAllItem.FirstOrDefault(o => o.ItemID == item.ItemID);
                        if (itm != null)
                        {
                            item.Indent = itm.Indent;
                        }
                    }
                }
                else
                {
                    resultReceiptCurrent = null;
                }
            }

            DataSet dataSet = new DataSet();
            DataTable dt = new DataTable();

            #region Store
            dt = new DataTable();

            StoreModel storeModel = new StoreModel();

            if (!string.IsNullOrEmpty(AppSettings.Store))
            {
                storeModel = JsonConvert.DeserializeObject<StoreModel>(AppSettings.Store);
            }

            dt = ConvertObjectVsDataTable.ObjectToDataTable(storeModel);
            dt.TableName = @"Stores";
            dataSet.Tables.Add(dt);
            #endregion Store

            #region Workstation
            dt = new DataTable();
            dt = ConvertObjectVsDataTable.ObjectToDataTable(rootCurrent.workstation);

            dt.TableName = "Workstation";
            dataSet.Tables.Add(dt);
            #endregion Workstation

            #region SaleReceipt
            dt = new DataTable();
            dt = ConvertObjectVsDataTable.ObjectToDataTable(rootCurrent.saleReceipts);

            dt.TableName = "SaleReceipts";
            dataSet.Tables.Add(dt);
            #endregion SaleReceipt

            #region List SaleReceiptDetail
            dt = new DataTable();
            dt = ConvertObjectVsDataTable.ListObjectToDataTable(rootCurrent.saleReceiptDetails);

            dt.TableName = "SaleReceiptDetails";
            dataSet.Tables.Add(dt);
            #endregion List SaleReceiptDetail

            #region List SaleReceiptPaymentDetail
            dt = new DataTable();
            dt = ConvertObjectVsDataTable.ListObjectToDataTable(rootCurrent.SaleReceiptPaymentDetails);

            dt.TableName = "SaleReceiptPaymentDetail";
            dataSet.Tables.Add(dt);
            #endregion List SaleReceiptPaymentDetail

            #region List PaymentMethodDetail
            dt = new DataTable();
            dt = ConvertObjectVsDataTable.ListObjectToDataTable(rootCurrent.PaymentMethodDetails);

            dt.TableName = "PaymentMethodDetail";
            dataSet.Tables.Add(dt);
            #endregion List PaymentMethodDetail

            #region SuggestedTips
            // Sends the raw comma-separated percentage setting, not the values computed in
            // InitializeAsync.
            dt = new DataTable();
            dt.Columns.Add("SuggestedTips");
            DataRow dr = dt.NewRow();
            dr["SuggestedTips"] = AppSettings.CCSuggestedTips;
            dt.Rows.Add(dr);
            dt.TableName = @"SuggestedTips";
            dataSet.Tables.Add(dt);
            #endregion SuggestedTips


            #region ParamsInfo
            // ParamsInfo is a one-row table of print options. ReceiptType and iNumberOfCopy are
            // sent as the fixed value 1, and the preview and child-print flags as false.
            dt = new DataTable();
            dt.Columns.Add("empName");
            dt.Columns.Add("WorkstationID");
            dt.Columns.Add("ReceiptType");
            dt.Columns.Add("TotalTendered");
            dt.Columns.Add("TotalChange");
            dt.Columns.Add("isPreview");
            dt.Columns.Add("custPhone");
            dt.Columns.Add("custAddress");
            dt.Columns.Add("TableName");
            dt.Columns.Add("ExtraFee");
            dt.Columns.Add("DeliveryFee");
            dt.Columns.Add("printChild");
            dt.Columns.Add("iNumberOfCopy");
            dt.Columns.Add("EmployeeNamePaid");

            dr = dt.NewRow();

            dr["empName"] = AppSettings.Employee == null ? AppSettings.SelfOrder?.EmployeeFirstName : AppSettings.Employee.EmployeeFirstName;
            dr["WorkstationID"] = AppSettings.WorkStation.WorkstationName;
            dr["ReceiptType"] = 1;
            dr["TotalTendered"] = BlanceDueByCash;
            dr["TotalChange"] = BlanceDueByCash;
            dr["isPreview"] = false;
            dr["custPhone"] = string.Empty;
            dr["custAddress"] = string.Empty;
            dr["TableName"] = TableName;
            dr["ExtraFee"] = 0;
            dr["DeliveryFee"] = 0;
            dr["printChild"] = false;
            dr["iNumberOfCopy"] = 1;
            dr["EmployeeNamePaid"] = string.Empty;

            dt.Rows.Add(dr);
            dt.TableName = "ParamsInfo";
            dataSet.Tables.Add(dt);
            #endregion ParamsInfo

            #region Configuration
            dt = new DataTable();
            // Every configuration entry whose name appears in this list is sent. Names missing
            // from ListConfiguration are skipped, and duplicate entries are all included.
            List<string> configs = new List<string>() { "SystemConfigValue.PrintPOSStation",
                            "SystemConfigValue.PrintServerName",
                            "SystemConfigValue.PrintTicketNumber",
                            "SystemConfigValue.PrintTicketNotesInSaleReceiptDetails",
                            "SystemConfigValue.PrintTaxRate",
                            "SystemConfigValue.PrintModifier",
                            "SystemConfigValue.PrintTaxableSymbol",
                            "SystemConfigValue.BillReOrganization",
                            "SystemConfigValue.PrintSuggestTip",
                            "SystemConfigValue.PrinterA5",
                            "SystemConfigValue.PrintBillCombineDiscount",
                            "SystemConfigValue.EmptyCharacter",
                            "SystemConfigValue.PrintAllModifiers",
                            "SystemConfigValue.AccessEvenlySplitTicketType",
                            "SystemConfigValue.EvenlySplitTicketNumber",
                            "SystemConfigValue.KitchentPrinterCopyMode",
                            "SystemConfigValue.OriginTotalAmount",
                            "SystemConfigValue.FontSizePrintShortTicketSaleReceipt",
                            "SystemConfigValue.FontSizePrintTicketNotesSaleReceipt",
                            "SystemConfigValue.FontSizeItemNameSaleReceipt",
                            "SystemConfigValue.FontSizePrintModifierSaleReceipt",
                            "ItemViewModeValue.ShowItemEmployee",
                            "ItemViewModeValue.ShowReward",
                            "CreditCardConfigValue.SVCFeeType",
                            "CreditCardConfigValue.SVCFee",
                            "CreditCardConfigValue.SVCFeeLabel",
                            "CreditCardConfigValue.CashDiscount",
                            "CreditCardConfigValue.CCSuggestedTipsAmount",
                            "CreditCardConfigValue.TipSuggestionCalculate",
                            "CreditCardConfigValue.IsUseSuggestedTipsAmount",
                            "CreditCardConfigValue.SuggestedTipsAmountValue",
                            "CreditCardConfigValue.IsCredit"
                          };

            List<Configuration> configurations = new List<Configuration>();

            dt = ConvertObjectVsDataTable.ListObjectToDataTable(QOrderDBStatic.ListConfiguration.Where(o => configs.Contains(o.ConfigurationName)).ToList());
            dt.TableName = @"Configuration";
            dataSet.Tables.Add(dt);
            #endregion Configuration
            return dataSet;
        }

        /// <summary>
        /// Sends the sale receipt payload to PrinterService Printer_SaleReceipt through
        /// IRequestService.
        /// </summary>
        private async Task<string> Result_PrintSaleReceipt(DataSet dataSet)
        {
            try
            {
                string strParam = JsonConvert.SerializeObject(dataSet);
                sTargetFacade = @"PrinterService";
                sTargetAction = @"Printer_SaleReceipt";
                dsParamsNew = strParam;

                return await (DependencyService.Get<IRequestService>()).NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error(@"Result_PrintSaleReceipt on PaymentModel", ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Builds the sale receipt payload, reloading the receipt if needed, and prints it on a
        /// worker thread. Only Result "1" in the first ResultPrinter row counts as printed, and
        /// anything else shows a warning.
        /// </summary>
        private void PrintSaleReceipt(object obj)
        {
            try
            {
                new Thread(() =>
                {
                    DataSet dataSet = InitForPrint_SaleReceipt();

                    string resString = Result_PrintSaleReceipt(dataSet).Result;
                    RootResultPrinter rootResultPrinter = JsonConvert.DeserializeObject<RootResultPrinter>(resString);
                    if (rootResultPrinter != null && rootResultPrinter.ResultPrinter != null && rootResultPrinter.ResultPrinter.Count > 0 && rootResultPrinter.ResultPrinter[0].Result == @"1")
                    {
                    }
                    else
                    {
                        _dialogService.ShowDialog(@"Print Sale Receipt: FAILD", @"Warning", @"OK", Utility.Enum.eMessage.Warning);
                    }
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        IsBusy = false;
                    });
                }){ IsBackground = true }.Start();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error(@"PrintSaleReceipt on PaymentViewModel", ex);
            }
        }

        /// <summary>
        /// Sends the card receipt payload to PrinterService Printer_StoreReceipt.
        /// </summary>
        private async Task<string> Result_PrintStoreReceipt(DataSet dataSet)
        {
            try
            {
                string strParam = JsonConvert.SerializeObject(dataSet);
                sTargetFacade = @"PrinterService";
                sTargetAction = @"Printer_StoreReceipt";
                dsParamsNew = strParam;

                return await (DependencyService.Get<IRequestService>()).NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error(@"Result_PrintSaleReceipt on PaymentModel", ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Prints the store copy of the card receipt from InitForPrint_Receipt. It uses the same
        /// reply check and warning as PrintSaleReceipt.
        /// </summary>
        private void PrintStoreReceipt(object obj)
        {
            try
            {
                new Thread(() =>
                {
                    DataSet dataSet = InitForPrint_Receipt();

                    string resString = Result_PrintStoreReceipt(dataSet).Result;
                    RootResultPrinter rootResultPrinter = JsonConvert.DeserializeObject<RootResultPrinter>(resString);
                    if (rootResultPrinter != null && rootResultPrinter.ResultPrinter != null && rootResultPrinter.ResultPrinter.Count > 0 && rootResultPrinter.ResultPrinter[0].Result == @"1")
                    {
                    }
                    else
                    {
                        _dialogService.ShowDialog(@"Print Store Receipt: FAILD", @"Warning", @"OK", Utility.Enum.eMessage.Warning);
                    }
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        IsBusy = false;
                    });
                }){ IsBackground = true }.Start();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error(@"PrintStoreReceipt on PaymentViewModel", ex);
            }
        }

        /// <summary>
        /// Sends the card receipt payload to PrinterService Printer_CustomerReceipt.
        /// </summary>
        private async Task<string> Result_PrintCustomerReceipt(DataSet dataSet)
        {
            try
            {
                string strParam = JsonConvert.SerializeObject(dataSet);
                sTargetFacade = @"PrinterService";
                sTargetAction = @"Printer_CustomerReceipt";
                dsParamsNew = strParam;

                return await (DependencyService.Get<IRequestService>()).NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error(@"Result_PrintCustomerReceipt on PaymentModel", ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Prints the customer copy of the card receipt. It builds the same payload as the store
        /// copy and sends it to a different printer action.
        /// </summary>
        private void PrintCustomerReceipt(object obj)
        {
            try
            {
                new Thread(() =>
                {
                    DataSet dataSet = InitForPrint_Receipt();

                    string resString = Result_PrintCustomerReceipt(dataSet).Result;
                    RootResultPrinter rootResultPrinter = JsonConvert.DeserializeObject<RootResultPrinter>(resString);
                    if (rootResultPrinter != null && rootResultPrinter.ResultPrinter != null && rootResultPrinter.ResultPrinter.Count > 0 && rootResultPrinter.ResultPrinter[0].Result == @"1")
                    {
                    }
                    else
                    {
                        _dialogService.ShowDialog(@"Print Customer Receipt: FAILD", @"Warning", @"OK", Utility.Enum.eMessage.Warning);
                    }
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        IsBusy = false;
                    });
                }){ IsBackground = true }.Start();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error(@"PrintStoreReceipt on PaymentViewModel", ex);
            }
        }

        /// <summary>
        /// Reloads the receipt by ID and refreshes rootCurrent. The receipt row and item details
        /// change only when the reply has them, while payment rows and payment methods are always
        /// replaced, even with null. Errors are logged, and any updates made before the error
        /// remain.
        /// </summary>
        private void InitAgainReceipt()
        {
            try
            {
                RootFindReceipt rootFindReceipt = new RootFindReceipt();
                rootFindReceipt = JsonConvert.DeserializeObject<RootFindReceipt>((receiptService.FindReceiptById(rootCurrent.saleReceipts.SaleReceiptID)));

                if (rootFindReceipt != null)
                {
                    if (rootFindReceipt.SaleReceipts != null && rootFindReceipt.SaleReceipts.Count > 0)
                    {
                        rootCurrent.saleReceipts = rootFindReceipt.SaleReceipts[0];
                    }

                    if (rootFindReceipt.SaleReceiptDetails != null && rootFindReceipt.SaleReceiptDetails.Count > 0)
                    {
                        rootCurrent.saleReceiptDetails = rootFindReceipt.SaleReceiptDetails;
                    }

                    rootCurrent.SaleReceiptPaymentDetails = rootFindReceipt.SaleReceiptPaymentDetails;
                    rootCurrent.PaymentMethodDetails = rootFindReceipt.PaymentMethodDetails;
                }
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error(@"InitAgainReceipt On Payment_SOrderViewModel", ex);
            }
        }

        #endregion Print

        #region OnDispose
        /// <summary>
        /// Drops the references to all 17 commands and forces a garbage collection. It runs from
        /// Back and from ButtonInforBackHome, just before navigation.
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
            GC.Collect();
        }
        #endregion OnDispose

        #endregion ReceiptPayment

        #endregion Method
    }
}
