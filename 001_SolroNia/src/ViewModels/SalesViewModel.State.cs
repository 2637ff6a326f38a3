/*
 * Keeps the state of the order-entry page and the handlers behind its buttons. InitializeAsync
 * picks the mode from the type of its argument, loads the menu and fee settings, resets the ticket
 * to empty and, for a recalled ticket, applies it last. Menu tiles come from ListCategory through
 * OnClickCategory or the search filter. (+) and (−) open, grow or shrink lines in
 * ListSaleReceiptDetails and pass them to ItemQuantityChange. The discount popup keeps its mode
 * and values in the Discount properties until OKDiscount writes them onto lines. Hold actions set
 * line status and _IsListItemChange, which SetVisibleButtonSend reads.
 */
using SolroNia.Contracts.General;
using SolroNia.Model;
using SolroNia.Model.Class;
using SolroNia.Model.Class.Customer;
using SolroNia.Model.Class.Discount;
using SolroNia.Model.Class.FullService;
using SolroNia.Model.CustomObject;
using SolroNia.Model.RootObject;
using SolroNia.Models;
using SolroNia.ObjectStatic;
using SolroNia.Services.Data;
using SolroNia.Utility;
using SolroNia.Utility.Common;
using SolroNia.Utility.Const;
using SolroNia.Utility.Enum;
using SolroNia.Utility.Logs;
using SolroNia.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace SolroNia.ViewModels
{
    /// <summary>
    /// The state, commands and ways in of the order-entry page; the other pieces hold the rest of
    /// the class.
    /// </summary>
    public partial class SalesViewModel : ViewModelBase
    {
        #region Variables

        /// <summary>
        /// Both services are created in the constructor, one pair per page model.
        /// </summary>
        private readonly ReceiptService receiptService;
        private readonly SecurityService securityService;
        private string sTargetFacade;
        private string sTargetAction;
        private string dsParamsNew;
        /// <summary>
        /// This is not the backing field of ListSaleReceiptDetails, which is
        /// _ListSaleReceiptDetailsValue; InitDataEmtry sets it back to null for every new ticket.
        /// </summary>
        private ObservableCollection<ItemViewModel> _ListSaleReceiptDetails;
        /// <summary>
        /// Same file name as the default of ConfirmTheImage, so ConfirmTheImage starts out matching
        /// icons_expand.
        /// </summary>
        private readonly string icons_collapse = "icons_collapse.png";
        private readonly string icons_expand = "icons_expand.png";
        private bool _GoEditForceModifier;
        private bool _AutoSubmit_ChangeLocation;
        private bool _IsTicketCLO;
        /// <summary>
        /// The hold-page row chosen by SendAutoTime. TapHoldMinutes applies the tapped minutes to
        /// it, and SetAutoSendTime forgets it each time the page opens.
        /// </summary>
        private ItemViewModel _ItemAutoSendTime;
        /// <summary>
        /// The line the discount popup works on. While it is null, choosing a mode does not
        /// recalculate and OKDiscount applies nothing.
        /// </summary>
        private ItemViewModel ItemDiscountCurrent;
        private RootPayment RootPay = new RootPayment();
        private PaymentMethodDetail PaymentMethodDetail;
        private Customers CustomerCurrent;
        private TableModel TableOld;
        /// <summary>
        /// InitDataEmtry sets PAID and TotalPAID back to zero for each new ticket.
        /// </summary>
        private decimal PAID;
        private decimal TotalPAID;
        private decimal TotalBalanceDue;
        private decimal TotalFinal;
        private decimal TotalSVCFee;
        private decimal SaleOrderFee;
        private decimal ServiceCharge_Total;
        private decimal TotalAmountForServiceCharge;
        private decimal TotalTaxServiceCharges;
        private decimal ServiceChargeTaxRate;
        /// <summary>
        /// AreaFeePercent comes from the table's area in InitAgainConfig; AreaFee and
        /// AreaFeePercent are both zero when there is no table.
        /// </summary>
        private decimal AreaFee, AreaFeePercent, AreaFeeTax;
        private decimal AutoGratuityAmount, AutoGratuityTax;
        private decimal ExtraFeeAmount, ExtraFeeTaxAmount;
        /// <summary>
        /// InitAgainConfig reads Party_GratuityPercent from AppSettings.PartyServiceFee each time
        /// it runs.
        /// </summary>
        private decimal Party_Gratuity, Party_GratuityPercent, Party_GratuityTax;
        private decimal ServiceFee, ServiceFeePercent, ServiceFeeTax;
        /// <summary>
        /// Set to true for every new ticket, while ServiceFee and ServiceFeePercent go to zero.
        /// </summary>
        private bool IsServiceFeePercent;
        /// <summary>
        /// A whole-number percent. OKDiscount rounds the ticket percent away from zero, so 12.5
        /// becomes 13, and CaculatorDiscountForItemModel copies it onto each line.
        /// </summary>
        private int TotalSaleDiscountPercent;
        private string ListEmployees;
        /// <summary>
        /// The search text; OnClickCategory clears it whenever a category is shown.
        /// </summary>
        private string ValueCategoryFilter;
        /// <summary>
        /// UpdateListItemAll looks tiles up here by ItemID to refresh their quantity badge; with no
        /// list, no badge changes.
        /// </summary>
        private ObservableCollection<ItemViewModel> ListItemAll;

        /// <summary>
        /// True once a hold or send choice changes the ticket. InitDataEmtry clears it, and
        /// SetVisibleButtonSend shows Send while it is set.
        /// </summary>
        public bool _IsListItemChange;
        /// <summary>
        /// The recalled ticket, or null. InitializeAsync sets it, a PaymentOrder message clears it,
        /// and SetAutoSendTime reads its SaleReceiptDetails for the hold page.
        /// </summary>
        public RootFindReceipt findReceiptFromRecall;
        /// <summary>
        /// The full-service table, or null for other tickets. While it is set, InitDataEmtry keeps
        /// the guest count and InitAgainConfig uses its area.
        /// </summary>
        public TableModel TableCurrent;
        public SaleTypesModel CurrentSaleType;
        public SaleTypesModel PreviousSaleType;
        public bool IsCallFromToGo;
        public bool IsCallFromOtherSaleType;
        public bool IsCallFromFullService;
        public bool IsCallFromRecall;
        public bool IsCallFromSelfOrder;
        /// <summary>
        /// False while the page is in use; OnDispose sets it when the page leaves for good.
        /// </summary>
        public bool IsDispose;
        public string NameItemBefore;
        public decimal PriceItemBefore;
        public string NameForceModifierBefore;

        #endregion

        #region Constructor

        /// <summary>
        /// Sets up the discount modes and hold minutes once per page model; the ticket itself is
        /// built in InitializeAsync.
        /// </summary>
        public SalesViewModel(INavigationService navigationService, IDialogService dialogService)
            : base(navigationService, dialogService)
        {
            receiptService = new ReceiptService();
            securityService = new SecurityService();
            // The IDs drive every discount switch: 0 is item percent, 1 item amount, 2 ticket
            // percent and 3 ticket amount. IDs of 2 and up are the ticket-wide modes in
            // InputDiscount and OKDiscount.
            ListDiscount = new List<ClsDiscount>
            {
                new ClsDiscount { ID = 0, Name = "Item %" },
                new ClsDiscount { ID = 1, Name = "Item $" },
                new ClsDiscount { ID = 2, Name = "Ticket %" },
                new ClsDiscount { ID = 3, Name = "Ticket $" }
            };
            ListHoldMinutes = Utility_Common.GetListHoldMinutes();
        }

        #endregion

        #region Command

        /// <summary>
        /// Each command property builds a new Command on every read; the handlers are methods of
        /// this class.
        /// </summary>
        public ICommand BackCommand => new Command(BackToHomeAsync);
        public ICommand PlusQuantityCommand => new Command(PlusQuantity);
        public ICommand MinusQuantityCommand => new Command(MinusQuantity);
        public ICommand RemoveAllCommand => new Command(RemoveAllAsync);
        public ICommand ConfirmTheDishesCommand => new Command(ConfirmTheDishes);
        public ICommand ShowSubTotalCommand => new Command(ShowSubTotal);
        public ICommand DeleteSaleReceiptCommand => new Command(DeleteSaleReceipt);
        public ICommand OnCloseViewSaleReceiptDetailCommand => new Command(OnCloseViewSaleReceiptDetail);
        public ICommand ItemNameModifyChangeCommand => new Command(async (obj) => await ItemNameModifyChange(obj));
        public ICommand ItemRegularPriceModifyChangeCommand => new Command(async (obj) => await ItemRegularPriceModifyChange(obj));
        public ICommand ItemQuantityChangeCommand => new Command(ItemQuantityChange);
        public ICommand ForceModifierItemRegularPriceModifyChangeCommand => new Command(ForceModifierItemRegularPriceModifyChange);
        public ICommand ForceModifierItemNameModifyChangeCommand => new Command(async (obj) => await ForceModifierItemNameModifyChange(obj));
        public ICommand ForcedModifier_MinusQuantityCommand => new Command(ForcedModifier_MinusQuantity);
        public ICommand ForcedModifier_PlusQuantityCommand => new Command(ForcedModifier_PlusQuantity);
        public ICommand LoadMoreItemFromCategoryCommand => new Command(LoadMoreItemFromCategory);
        public ICommand OnClickImageItemCommand => new Command(OnClickImageItem);
        public ICommand OnCloseImageItemCommand => new Command(OnCloseImageItem);
        public ICommand ClosePopupShowItemCommand => new Command(ClosePopupShowItem);
        public ICommand popupShowItem_PlusQuantityCommand => new Command(popupShowItem_PlusQuantity);
        public ICommand popupShowItem_MinusQuantityCommand => new Command(popupShowItem_MinusQuantity);
        public ICommand OnConfirmItemCommand => new Command(OnConfirmItem);
        public ICommand ExpandMenuCommand => new Command(ExpandMenuAsync);
        public ICommand ExpandMenu_CloseCommand => new Command(ExpandMenu_Close);
        public ICommand CloseExpandMenuCommand => new Command(CloseExpandMenu);
        public ICommand ExpandMenu_ServiceChargeCommand => new Command(ExpandMenu_ServiceCharge);
        public ICommand InputServiceChargeCommand => new Command(InputServiceCharge);
        public ICommand CancelServiceChargeCommand => new Command(CancelServiceCharge);
        public ICommand OKServiceChargeCommand => new Command(OKServiceCharge);
        public ICommand ServiceChargeToggledCommand => new Command(ServiceChargeToggled);
        public ICommand ExpandMenu_DiscountCommand => new Command(ExpandMenu_Discount);
        public ICommand InputDiscountCommand => new Command(InputDiscount);
        public ICommand OKDiscountCommand => new Command(OKDiscount);
        /// <summary>
        /// Cancel only hides the popup; the values typed stay in the Discount properties.
        /// </summary>
        public ICommand CancelDiscountCommand => new Command((obj) => popupShowDiscountVisible = false);
        public ICommand NumberOfGuestsCommand => new Command(async (obj) => await NumberOfGuests(obj));
        public ICommand InputNumberOfGuestsCommand => new Command(InputNumberOfGuests);
        public ICommand OKNumberOfGuestsCommand => new Command(OKNumberOfGuests);
        public ICommand CancelNumberOfGuestsCommand => new Command((obj) => popupShowNumberOfGuestVisible = false);
        public ICommand SubmitSaleReceiptCommand => new Command(SubmitSaleReceipt);
        public ICommand PrintCommand => new Command(PrintAsync);
        /// <summary>
        /// Same path as Submit, with true passed to SubmitSaleReceipt.
        /// </summary>
        public ICommand SendAndPrintCommand => new Command(() => SubmitSaleReceipt(true));
        public ICommand SetWaitingForServerCommand => new Command(async () => await SetWaitingForServerAsync());
        public ICommand SetVacantCommand => new Command(async () => await SetVacantAsync());
        /// <summary>
        /// Closes the expand menu before the location change starts.
        /// </summary>
        public ICommand ChangeLocationCommand => new Command(async (obj) => { popupShowExpandMenuVisible = false; await ChangeLocationAsync(obj); });
        public ICommand SetAutoSendTimeCommand => new Command(SetAutoSendTime);
        public ICommand HoldItemCommand => new Command(HoldItem);
        public ICommand SendItemCommand => new Command(SendItem);
        public ICommand HoldNowItemCommand => new Command(HoldNowItem);
        public ICommand SendNowItemCommand => new Command(SendNowItem);
        public ICommand SendAutoTimeCommand => new Command(SendAutoTime);
        public ICommand TapHoldMinutesCommand => new Command(TapHoldMinutes);
        public ICommand ClosePageSetHoldItemCommand => new Command(ActionHoldItemSaveData);
        public ICommand EditSubForceModifierCommand => new Command(EditSubForceModifier);
        public ICommand TicketNoteCommand => new Command(async () => await NavigateToTicketNoteAsync());
        public ICommand OpenPriceCommand => new Command(async () => await NavigateToOpenPriceAsync());
        public ICommand NavigateToPaymentSaleCommand => new Command(async (obj) => await NavigateToPaymentSale(obj));

        #endregion

        #region Properties

        ObservableCollection<CategoryViewModel> _ListCategory;
        public ObservableCollection<CategoryViewModel> ListCategory { get { return _ListCategory; } set { _ListCategory = value; OnPropertyChanged("ListCategory"); } }

        CategoryViewModel _CategorySelectedItem;
        /// <summary>
        /// Setting a non-null category also loads its items through OnClickCategory. The search
        /// filter writes the backing field directly so it can clear the selection without that
        /// load.
        /// </summary>
        public CategoryViewModel CategorySelectedItem
        {
            get { return _CategorySelectedItem; }
            set
            {
                _CategorySelectedItem = value;
                OnPropertyChanged("CategorySelectedItem");
                if (value != null)
                {
                    OnClickCategory(value);
                }
            }
        }

        ObservableCollection<ItemViewModel> _ListItem;
        public ObservableCollection<ItemViewModel> ListItem { get { return _ListItem; } set { _ListItem = value; OnPropertyChanged("ListItem"); } }

        ObservableCollection<ItemViewModel> _ListSaleReceiptDetailsValue;
        /// <summary>
        /// The ticket's lines. Resets replace the collection rather than clearing it.
        /// </summary>
        public ObservableCollection<ItemViewModel> ListSaleReceiptDetails { get { return _ListSaleReceiptDetailsValue; } set { _ListSaleReceiptDetailsValue = value; OnPropertyChanged("ListSaleReceiptDetails"); } }

        ItemViewModel _SaleReceiptSelectedItem;
        /// <summary>
        /// Setting null, as InitDataEmtry does, only clears the choice and leaves the editor's
        /// visibility alone.
        /// </summary>
        public ItemViewModel SaleReceiptSelectedItem
        {
            get { return _SaleReceiptSelectedItem; }
            set
            {
                _SaleReceiptSelectedItem = value;
                OnPropertyChanged("SaleReceiptSelectedItem");
                // Choosing a line marks it for the discount and opens its editor.
                if (value != null)
                {
                    SetColorIsChoose(value);
                    SaleReceiptDetailVisible = true;
                }
            }
        }

        ItemViewModel _ItemSelectedItem;
        public ItemViewModel ItemSelectedItem { get { return _ItemSelectedItem; } set { _ItemSelectedItem = value; OnPropertyChanged("ItemSelectedItem"); } }

        List<ItemViewModel> _ListItemPreHold = new List<ItemViewModel>();
        /// <summary>
        /// Rows of the hold page, rebuilt by SetAutoSendTime each time the page opens.
        /// </summary>
        public List<ItemViewModel> ListItemPreHold { get { return _ListItemPreHold; } set { _ListItemPreHold = value; OnPropertyChanged("ListItemPreHold"); } }

        string _NextCategoryName;
        public string NextCategoryName { get { return _NextCategoryName; } set { _NextCategoryName = value; OnPropertyChanged("NextCategoryName"); } }

        string _LoginName;
        public string LoginName { get { return _LoginName; } set { _LoginName = value; OnPropertyChanged("LoginName"); } }

        string _TicketName;
        public string TicketName { get { return _TicketName; } set { _TicketName = value; OnPropertyChanged("TicketName"); } }

        string _TicketNote;
        public string TicketNote { get { return _TicketNote; } set { _TicketNote = value; OnPropertyChanged("TicketNote"); } }

        /// <summary>
        /// Starts at the time the model was built; InitDataEmtry sets it to now for each new
        /// ticket.
        /// </summary>
        DateTime _ReceivedDate = DateTime.Now;
        public DateTime ReceivedDate { get { return _ReceivedDate; } set { _ReceivedDate = value; OnPropertyChanged("ReceivedDate"); } }

        ObservableCollection<object> _DateTimeCustomColumns;
        /// <summary>
        /// The three picker columns filled by SetDateTimeCustom: days, hours and minutes.
        /// </summary>
        public ObservableCollection<object> DateTimeCustomColumns { get { return _DateTimeCustomColumns; } set { _DateTimeCustomColumns = value; OnPropertyChanged("DateTimeCustomColumns"); } }

        ObservableCollection<object> _DateTimeCustomSelected;
        public ObservableCollection<object> DateTimeCustomSelected { get { return _DateTimeCustomSelected; } set { _DateTimeCustomSelected = value; OnPropertyChanged("DateTimeCustomSelected"); } }

        decimal _SubTotal;
        public decimal SubTotal { get { return _SubTotal; } set { _SubTotal = value; OnPropertyChanged("SubTotal"); } }

        decimal _TotalDiscount;
        public decimal TotalDiscount { get { return _TotalDiscount; } set { _TotalDiscount = value; OnPropertyChanged("TotalDiscount"); } }

        decimal _TotalServiceCharge;
        public decimal TotalServiceCharge { get { return _TotalServiceCharge; } set { _TotalServiceCharge = value; OnPropertyChanged("TotalServiceCharge"); } }

        decimal _TotalTax;
        public decimal TotalTax { get { return _TotalTax; } set { _TotalTax = value; OnPropertyChanged("TotalTax"); } }

        decimal _Total;
        public decimal Total { get { return _Total; } set { _Total = value; OnPropertyChanged("Total"); } }

        decimal _TotalAmount;
        public decimal TotalAmount { get { return _TotalAmount; } set { _TotalAmount = value; OnPropertyChanged("TotalAmount"); } }

        decimal _TotalQuantity;
        public decimal TotalQuantity { get { return _TotalQuantity; } set { _TotalQuantity = value; OnPropertyChanged("TotalQuantity"); } }

        string _TotalMoney;
        public string TotalMoney { get { return _TotalMoney; } set { _TotalMoney = value; OnPropertyChanged("TotalMoney"); } }

        bool _TotalQuantityVisible;
        public bool TotalQuantityVisible { get { return _TotalQuantityVisible; } set { _TotalQuantityVisible = value; OnPropertyChanged("TotalQuantityVisible"); } }

        bool _ConfirmTheDishesVisible;
        public bool ConfirmTheDishesVisible { get { return _ConfirmTheDishesVisible; } set { _ConfirmTheDishesVisible = value; OnPropertyChanged("ConfirmTheDishesVisible"); } }

        string _ConfirmTheImage = "icons_expand.png";
        public string ConfirmTheImage { get { return _ConfirmTheImage; } set { _ConfirmTheImage = value; OnPropertyChanged("ConfirmTheImage"); } }

        bool _SaleReceiptVisible;
        public bool SaleReceiptVisible { get { return _SaleReceiptVisible; } set { _SaleReceiptVisible = value; OnPropertyChanged("SaleReceiptVisible"); } }

        bool _SaleReceiptDetailVisible;
        public bool SaleReceiptDetailVisible { get { return _SaleReceiptDetailVisible; } set { _SaleReceiptDetailVisible = value; OnPropertyChanged("SaleReceiptDetailVisible"); } }

        bool _SaleReceiptDetail_SubTotal_Visible;
        public bool SaleReceiptDetail_SubTotal_Visible { get { return _SaleReceiptDetail_SubTotal_Visible; } set { _SaleReceiptDetail_SubTotal_Visible = value; OnPropertyChanged("SaleReceiptDetail_SubTotal_Visible"); } }

        string _ImageSubTotal = "icons_drop_down.png";
        public string ImageSubTotal { get { return _ImageSubTotal; } set { _ImageSubTotal = value; OnPropertyChanged("ImageSubTotal"); } }

        bool _SendAutoFocusOrderedAlready;
        public bool SendAutoFocusOrderedAlready { get { return _SendAutoFocusOrderedAlready; } set { _SendAutoFocusOrderedAlready = value; OnPropertyChanged("SendAutoFocusOrderedAlready"); } }

        bool _ButtonSendVisible;
        public bool ButtonSendVisible { get { return _ButtonSendVisible; } set { _ButtonSendVisible = value; OnPropertyChanged("ButtonSendVisible"); } }

        bool _PrintVisible;
        public bool PrintVisible { get { return _PrintVisible; } set { _PrintVisible = value; OnPropertyChanged("PrintVisible"); } }

        bool _NavigateToPaymentSaleVisible = true;
        public bool NavigateToPaymentSaleVisible { get { return _NavigateToPaymentSaleVisible; } set { _NavigateToPaymentSaleVisible = value; OnPropertyChanged("NavigateToPaymentSaleVisible"); } }

        bool _GroupTitleHeaderVisible;
        public bool GroupTitleHeaderVisible { get { return _GroupTitleHeaderVisible; } set { _GroupTitleHeaderVisible = value; OnPropertyChanged("GroupTitleHeaderVisible"); } }

        int _GroupTitleHeaderSize;
        public int GroupTitleHeaderSize { get { return _GroupTitleHeaderSize; } set { _GroupTitleHeaderSize = value; OnPropertyChanged("GroupTitleHeaderSize"); } }

        double _HeightFooterListItems;
        public double HeightFooterListItems { get { return _HeightFooterListItems; } set { _HeightFooterListItems = value; OnPropertyChanged("HeightFooterListItems"); } }

        bool _popupShowExpandMenuVisible;
        public bool popupShowExpandMenuVisible { get { return _popupShowExpandMenuVisible; } set { _popupShowExpandMenuVisible = value; OnPropertyChanged("popupShowExpandMenuVisible"); } }

        bool _popupShowItemVisible;
        public bool popupShowItemVisible { get { return _popupShowItemVisible; } set { _popupShowItemVisible = value; OnPropertyChanged("popupShowItemVisible"); } }

        decimal _popupShowItem_Quantity;
        public decimal popupShowItem_Quantity { get { return _popupShowItem_Quantity; } set { _popupShowItem_Quantity = value; OnPropertyChanged("popupShowItem_Quantity"); } }

        bool _popupShowSaleReceiptVisible;
        public bool popupShowSaleReceiptVisible { get { return _popupShowSaleReceiptVisible; } set { _popupShowSaleReceiptVisible = value; OnPropertyChanged("popupShowSaleReceiptVisible"); } }

        bool _popupShowServiceChargeVisible;
        public bool popupShowServiceChargeVisible { get { return _popupShowServiceChargeVisible; } set { _popupShowServiceChargeVisible = value; OnPropertyChanged("popupShowServiceChargeVisible"); } }

        bool _popupShowDiscountVisible;
        public bool popupShowDiscountVisible { get { return _popupShowDiscountVisible; } set { _popupShowDiscountVisible = value; OnPropertyChanged("popupShowDiscountVisible"); } }

        bool _popupShowNumberOfGuestVisible;
        public bool popupShowNumberOfGuestVisible { get { return _popupShowNumberOfGuestVisible; } set { _popupShowNumberOfGuestVisible = value; OnPropertyChanged("popupShowNumberOfGuestVisible"); } }

        bool _pageSetHoldItemVisible;
        public bool pageSetHoldItemVisible { get { return _pageSetHoldItemVisible; } set { _pageSetHoldItemVisible = value; OnPropertyChanged("pageSetHoldItemVisible"); } }

        bool _VisibleSetAutoSendTime;
        public bool VisibleSetAutoSendTime { get { return _VisibleSetAutoSendTime; } set { _VisibleSetAutoSendTime = value; OnPropertyChanged("VisibleSetAutoSendTime"); } }

        bool _VisibleSetWaitingForServer;
        public bool VisibleSetWaitingForServer { get { return _VisibleSetWaitingForServer; } set { _VisibleSetWaitingForServer = value; OnPropertyChanged("VisibleSetWaitingForServer"); } }

        bool _VisibleSetVacant;
        public bool VisibleSetVacant { get { return _VisibleSetVacant; } set { _VisibleSetVacant = value; OnPropertyChanged("VisibleSetVacant"); } }

        List<HoldMinuteModel> _ListHoldMinutes;
        public List<HoldMinuteModel> ListHoldMinutes { get { return _ListHoldMinutes; } set { _ListHoldMinutes = value; OnPropertyChanged("ListHoldMinutes"); } }

        bool _IsServiceChargePercent;
        public bool IsServiceChargePercent { get { return _IsServiceChargePercent; } set { _IsServiceChargePercent = value; OnPropertyChanged("IsServiceChargePercent"); } }

        decimal _ServiceChargePercent;
        public decimal ServiceChargePercent { get { return _ServiceChargePercent; } set { _ServiceChargePercent = value; OnPropertyChanged("ServiceChargePercent"); } }

        decimal _ServiceChargeMoney;
        public decimal ServiceChargeMoney { get { return _ServiceChargeMoney; } set { _ServiceChargeMoney = value; OnPropertyChanged("ServiceChargeMoney"); } }

        string _ServiceChargeString;
        public string ServiceChargeString { get { return _ServiceChargeString; } set { _ServiceChargeString = value; OnPropertyChanged("ServiceChargeString"); } }

        List<ClsDiscount> _ListDiscount;
        public List<ClsDiscount> ListDiscount { get { return _ListDiscount; } set { _ListDiscount = value; OnPropertyChanged("ListDiscount"); } }

        ClsDiscount _DiscountSelectedItem;
        /// <summary>
        /// Changing the mode recalculates the popup's values for ItemDiscountCurrent at once, so
        /// the shown text follows the new mode.
        /// </summary>
        public ClsDiscount DiscountSelectedItem
        {
            get { return _DiscountSelectedItem; }
            set
            {
                _DiscountSelectedItem = value;
                OnPropertyChanged("DiscountSelectedItem");
                if (ItemDiscountCurrent != null)
                {
                    CaculatorDiscount(ItemDiscountCurrent);
                }
            }
        }

        /// <summary>
        /// DiscountPerItemPercent/Money and DiscountEntirePercent/Money work as pairs:
        /// CaculatorDiscount derives the second value of each pair from the one the mode edits.
        /// </summary>
        decimal _DiscountPerItemPercent;
        public decimal DiscountPerItemPercent { get { return _DiscountPerItemPercent; } set { _DiscountPerItemPercent = value; OnPropertyChanged("DiscountPerItemPercent"); } }

        decimal _DiscountPerItemMoney;
        public decimal DiscountPerItemMoney { get { return _DiscountPerItemMoney; } set { _DiscountPerItemMoney = value; OnPropertyChanged("DiscountPerItemMoney"); } }

        decimal _DiscountEntirePercent;
        public decimal DiscountEntirePercent { get { return _DiscountEntirePercent; } set { _DiscountEntirePercent = value; OnPropertyChanged("DiscountEntirePercent"); } }

        decimal _DiscountEntireMoney;
        public decimal DiscountEntireMoney { get { return _DiscountEntireMoney; } set { _DiscountEntireMoney = value; OnPropertyChanged("DiscountEntireMoney"); } }

        /// <summary>
        /// The text shown in the popup. InputDiscount also reads it back, stripped of symbols and
        /// separators, as the digits typed so far.
        /// </summary>
        string _DiscountString;
        public string DiscountString { get { return _DiscountString; } set { _DiscountString = value; OnPropertyChanged("DiscountString"); } }

        /// <summary>
        /// The committed guest count; OKNumberOfGuests copies it from NumberOfGuestsString.
        /// </summary>
        int _NumberOfGuestsValue;
        public int NumberOfGuestsValue { get { return _NumberOfGuestsValue; } set { _NumberOfGuestsValue = value; OnPropertyChanged("NumberOfGuestsValue"); } }

        /// <summary>
        /// Despite its name, this is an int: the count being typed on the guest keypad.
        /// </summary>
        int _NumberOfGuestsString;
        public int NumberOfGuestsString { get { return _NumberOfGuestsString; } set { _NumberOfGuestsString = value; OnPropertyChanged("NumberOfGuestsString"); } }

        #endregion

        #region Ways in

        /// <summary>
        /// Opens the page for a new quick-service (To Go) ticket (null or "TO GO"), a sale
        /// type tile (a FeatureModel or its SaleTypeID), a table (Cls_ParamsForSale) or a recalled
        /// ticket (RootFindReceipt).
        /// </summary>
        public override Task InitializeAsync(object data)
        {
            // Runs synchronously even though it returns a Task; it hands back a completed task and
            // logs any exception instead of passing it to the caller.
            try
            {
                // IsBusy blocks the (+) and (−) handlers during setup, and the finally block
                // clears it even after a failure.
                IsBusy = true;
                IsDispose = false;
                LoginName = AppSettings.Employee?.EmployeeFirstName;
                // State from an earlier visit is cleared and quick sale becomes the default. An
                // argument of any type not handled below therefore opens a quick-sale ticket with
                // no branch taken.
                TableCurrent = null;
                findReceiptFromRecall = null;
                CurrentSaleType = Utility_Common.GetSaleTypeBySaleReceiptType(constMain.QuickSaleValue);

                // RecallViewModel sets CallFromRecall and CallFromFullService; the sale type
                // follows the first receipt's type.
                if (data is RootFindReceipt recall)
                {
                    findReceiptFromRecall = recall;
                    IsCallFromRecall = recall.CallFromRecall;
                    IsCallFromFullService = recall.CallFromFullService;
                    if (recall.SaleReceipts != null && recall.SaleReceipts.Count > 0)
                    {
                        CurrentSaleType = Utility_Common.GetSaleTypeBySaleReceiptType(recall.SaleReceipts[0].SaleReceiptType);
                    }
                }
                else if (data is Cls_ParamsForSale table)
                {
                    // A table always opens as dine-in full service. The table is looked up in the
                    // cached table list; when it is not there, TableCurrent stays null and the
                    // ticket has no name.
                    IsCallFromFullService = true;
                    CurrentSaleType = Utility_Common.GetSaleTypeBySaleReceiptType(constMain.DINein);
                    var tableDB = QOrderDBStatic.ListAllTable?.FirstOrDefault(o => o.TableID == table.TableID);
                    if (tableDB != null)
                    {
                        TableCurrent = new TableModel(tableDB);
                        TableCurrent.Status = table.TableStatus;
                        TicketName = tableDB.TableName;
                    }
                    // Both the committed and the typed guest count start from the table's
                    // parameters, and InitDataEmtry keeps them while TableCurrent is set.
                    NumberOfGuestsValue = NumberOfGuestsString = table.NumberOfGuests;
                }
                else if (data == null || data is string name && QOrderDBStatic.ListSaleTypes?.Any(o => o.SaleTypeID == name) != true)
                {
                    // The Sales tile ("TO GO"), or the name typed on the ticket-name page: a
                    // take-away ticket without a table.
                    IsCallFromToGo = true;
                    // A string counts as a ticket name only when no sale type has that ID, and
                    // every string does when the sale-type list is missing. For example, a typed
                    // name that matches no SaleTypeID opens a to-go ticket under that name.
                    CurrentSaleType = Utility_Common.GetSaleTypeBySaleTypeID("0");
                    AppSettings.OrderType = eOrderType.GoTo;
                    // When data is null, the ticket name and note are "TO GO"; otherwise both are
                    // the passed string.
                    TicketName = TicketNote = data as string ?? "TO GO";
                }
                else if (data is FeatureModel || data is string)
                {
                    // Reached by a FeatureModel, or by a string that matches a SaleTypeID; the
                    // sale type is looked up by that ID.
                    IsCallFromOtherSaleType = true;
                    string saleTypeID = data is FeatureModel feature ? feature.ID : (string)data;
                    CurrentSaleType = Utility_Common.GetSaleTypeBySaleTypeID(saleTypeID);
                    // Name and note come from the sale type's TicketNote, and are null when no
                    // sale type has that ID.
                    TicketName = TicketNote = CurrentSaleType?.TicketNote;
                }

                // Menu and fee settings come first, so InitDataEmtry reselects a category and runs
                // UpdateTotaldetail with this visit's values.
                InitData();
                InitDataEmtry();
                // After a paid to-go or sale-type ticket the page starts a new one.
                MessagingCenter.Subscribe<object>(this, "PaymentOrder", value => Device.BeginInvokeOnMainThread(() =>
                {
                    // The handler runs on the main thread because it changes bound properties. It
                    // drops the recalled ticket first, so the reset starts a plain new one.
                    findReceiptFromRecall = null;
                    InitDataEmtry();
                }));

                // Applied after InitDataEmtry, so the empty ticket is in place before the recalled
                // receipt is set on it.
                if (findReceiptFromRecall != null)
                {
                    SetAgainSaleReceipt(true);
                }
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("InitializeAsync on SalesViewModel", ex);
            }
            finally
            {
                IsBusy = false;
            }
            return Task.FromResult(true);
        }

        /// <summary>
        /// Loads the menu for the current sale type (the ticket's lines stay).
        /// </summary>
        private void InitData()
        {
            LoadData();
            InitAgainConfig();
        }

        /// <summary>
        /// The categories of the current sale type that the menu schedule shows now; the first
        /// one is selected.
        /// </summary>
        private void InitDataCategory()
        {
            List<CategoryViewModel> categories;
            // The order type picks the category list; any type not named here, including to-go,
            // uses the quick-service list.
            switch (AppSettings.OrderType)
            {
                case eOrderType.FullService: categories = QOrderDBStatic.ListCategoryFullService; break;
                case eOrderType.DoorDash: categories = QOrderDBStatic.ListCategoryDoorDash; break;
                case eOrderType.GrubHub: categories = QOrderDBStatic.ListCategoryGubhub; break;
                case eOrderType.UberEats: categories = QOrderDBStatic.ListCategoryUberEats; break;
                case eOrderType.Delivery: categories = QOrderDBStatic.ListCategoryDelivery; break;
                case eOrderType.Postmates: categories = QOrderDBStatic.ListCategoryPostmates; break;
                case eOrderType.Bento: categories = QOrderDBStatic.ListCategoryBento; break;
                case eOrderType.Bentocart: categories = QOrderDBStatic.ListCategoryBentocart; break;
                case eOrderType.FuanTuan: categories = QOrderDBStatic.ListCategoryFuantuan; break;
                case eOrderType.Tock: categories = QOrderDBStatic.ListCategoryTock; break;
                case eOrderType.Tuango: categories = QOrderDBStatic.ListCategoryTuango; break;
                case eOrderType.Walkin: categories = QOrderDBStatic.ListCategoryWalkin; break;
                default: categories = QOrderDBStatic.ListCategoryQuickService; break;
            }
            // A missing list gives no categories. Only categories whose day-and-hour schedule
            // allows them now are kept.
            ListCategory = new ObservableCollection<CategoryViewModel>((categories ?? new List<CategoryViewModel>()).Where(o => Utility_Common.CheckCategoryVisibleWithDayHour(o)));
            // This goes through the setter, so the first category's items load at once. With no
            // categories the selection is null and ListItem is left as it was.
            CategorySelectedItem = ListCategory.FirstOrDefault();
        }

        /// <summary>
        /// An empty ticket: no lines, no discount or service charge, nothing changed yet.
        /// </summary>
        private void InitDataEmtry()
        {
            QOrderDBStatic.InitItemViewModelForSales();
            // A fresh collection rather than a Clear, so the setter's notification rebinds the
            // view to an empty ticket.
            ListSaleReceiptDetails = new ObservableCollection<ItemViewModel>();
            _ListSaleReceiptDetails = null;
            // Clearing the selection does not open the line editor, because the setter only acts
            // on non-null values.
            SaleReceiptSelectedItem = null;
            SaleReceiptVisible = false;
            SaleReceiptDetailVisible = false;
            // The previous ticket's discount, service fee and payments are wiped, and
            // IsServiceFeePercent goes back to true.
            TotalSaleDiscountPercent = 0;
            TotalDiscount = decimal.Zero;
            ServiceFee = ServiceFeePercent = decimal.Zero;
            IsServiceFeePercent = true;
            PAID = TotalPAID = decimal.Zero;
            ReceivedDate = DateTime.Now;
            // A table ticket keeps the guest count set from the table in InitializeAsync; other
            // tickets start at zero.
            if (TableCurrent == null)
            {
                NumberOfGuestsValue = NumberOfGuestsString = 0;
            }
            // Showing the selected category again rebuilds ListItem and clears the search text.
            if (CategorySelectedItem != null)
            {
                OnClickCategory(CategorySelectedItem);
            }
            UpdateTotaldetail();
            // Cleared after the totals run, so Send shows only if there are unsent lines; on an
            // empty ticket it is hidden.
            _IsListItemChange = false;
            SetVisibleButtonSend();
        }

        /// <summary>
        /// The service-charge tax rate from the configured tax code, and the area and party fees
        /// of the current table.
        /// </summary>
        private void InitAgainConfig()
        {
            // The service-charge rate is the single rate of the tax authority behind the
            // configured tax code. With no matching tax code the rate is 0; when the code matches
            // but no authority does, the previous rate stays.
            var taxCodeDetail = QOrderDBStatic.ListAllTaxCodeDetail?.FirstOrDefault(o => o.TaxCodeID == AppSettings.TaxCodeIDForServiceCharge);
            if (taxCodeDetail != null)
            {
                var taxAuthority = QOrderDBStatic.ListAllTaxAuthority?.FirstOrDefault(o => o.TaxAuthorityID == taxCodeDetail.TaxAuthorityID);
                if (taxAuthority != null)
                {
                    ServiceChargeTaxRate = taxAuthority.SingleTaxRatePercentage;
                }
            }
            else
            {
                ServiceChargeTaxRate = 0;
            }
            Party_GratuityPercent = AppSettings.PartyServiceFee;
            // Without a table there is no area, so both area fee values are zero and the rest is
            // skipped.
            if (TableCurrent == null)
            {
                AreaFeePercent = AreaFee = 0;
                return;
            }
            var area = QOrderDBStatic.ListArea?.FirstOrDefault(o => o.AreaID == TableCurrent.AreaID);
            // AreaFeePercent is the area's AreaFee, or 0 when the table's area is not in the
            // cache.
            AreaFeePercent = area != null ? area.AreaFee : 0;
        }

        /// <summary>
        /// Leaving for good: the page may drop its controls (SalesView.OnDisappearing).
        /// </summary>
        private void OnDispose()
        {
            // Removes the OverridePermission and PaymentOrder handlers, so messages sent after the
            // page leaves no longer reach this model.
            IsDispose = true;
            MessagingCenter.Unsubscribe<object>(this, "OverridePermission");
            MessagingCenter.Unsubscribe<object>(this, "PaymentOrder");
        }

        #endregion

        #region Menu

        /// <summary>
        /// Shows the items of a category.
        /// </summary>
        private void OnClickCategory(object obj)
        {
            if (!(obj is CategoryViewModel category))
            {
                return;
            }
            // Only the shown category is marked chosen; all the others are unmarked.
            foreach (var cat in ListCategory)
            {
                cat.IsChoose = cat == category;
            }
            // The tiles are the category's own item objects, placed in a new collection.
            ListItem = new ObservableCollection<ItemViewModel>(category.ListItems);
            // Showing a category ends any search.
            ValueCategoryFilter = string.Empty;
            SetNextCategoryName();
        }

        /// <summary>
        /// Search: the visible items of the shown categories whose name holds the text; an empty
        /// text shows the selected category again.
        /// </summary>
        public void OnFilterItemTextChanged(string text)
        {
            try
            {
                ValueCategoryFilter = text;
                // With empty text and nothing selected, setting the property selects the first
                // category and loads it through the setter; otherwise the selected category is
                // shown again.
                if (string.IsNullOrEmpty(text))
                {
                    if (CategorySelectedItem == null)
                    {
                        CategorySelectedItem = ListCategory?.FirstOrDefault();
                    }
                    else
                    {
                        OnClickCategory(CategorySelectedItem);
                    }
                    return;
                }
                // The backing field is cleared directly so the setter does not load a category
                // over the results; the notification still clears the selection in the view.
                _CategorySelectedItem = null;
                OnPropertyChanged("CategorySelectedItem");
                // Searches every category in ListCategory, which holds only those on the schedule
                // now. Matching is by case-insensitive substring, so "chick" finds "Chicken
                // Wings". Items without a name never match, and an item in two categories appears
                // twice.
                ListItem = new ObservableCollection<ItemViewModel>(ListCategory
                    .SelectMany(o => o.ListItems)
                    .Where(o => !string.IsNullOrEmpty(o.ItemName) && o.ItemName.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0));
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("OnFilterItemTextChanged on SalesViewModel", ex);
            }
        }

        /// <summary>
        /// The ordered quantity of each category.
        /// </summary>
        private void UpdateTotalCategory()
        {
            if (ListCategory == null)
            {
                return;
            }
            foreach (var category in ListCategory)
            {
                // Only group lines count, matched by DepartmentID to the category id. For example,
                // lines of 2 and 1 in department 5 make category 5 show 3; without lines every
                // category shows 0.
                category.SumQtyItem = ListSaleReceiptDetails == null ? 0 : ListSaleReceiptDetails.Where(o => o.IsItemGroup && o.DepartmentID == category.id).Sum(o => o.Quantity);
            }
        }

        /// <summary>
        /// The menu tile of an item shows how many of it the ticket holds.
        /// </summary>
        private void UpdateListItemAll(ItemViewModel item)
        {
            var tile = ListItemAll?.FirstOrDefault(o => o.ItemID == item.ItemID);
            if (tile == null || ListSaleReceiptDetails == null)
            {
                return;
            }
            // Counts every group line of the item, sent or not; the minus button and badge show
            // only above zero.
            tile.Quantity = ListSaleReceiptDetails.Where(o => o.ItemID == item.ItemID && o.IsItemGroup).Sum(o => o.Quantity);
            tile.VisibleImageMinus = tile.VisibleQuantity = tile.Quantity > 0;
        }

        #endregion

        #region Lines

        /// <summary>
        /// (+) on a menu tile adds one to the item's open line, or opens a new line; (+) on a line
        /// adds one to it.
        /// </summary>
        private void PlusQuantity(object obj)
        {
            try
            {
                // Taps are ignored while IsBusy is set, for example during InitializeAsync.
                if (!(obj is ItemViewModel item) || IsBusy)
                {
                    return;
                }
                if (ListSaleReceiptDetails == null)
                {
                    ListSaleReceiptDetails = new ObservableCollection<ItemViewModel>();
                }
                // A ticket line is used as it is. A menu tile maps to the item's latest group line
                // not yet sent, so once that line is sent, the next (+) opens a new line instead
                // of changing the sent one.
                ItemViewModel line = ListSaleReceiptDetails.Contains(item) ? item : ListSaleReceiptDetails.LastOrDefault(o => o.ItemID == item.ItemID && o.IsItemGroup && !o.IsExistsReceipt);
                if (line == null)
                {
                    // A new line is allowed only while its category is on the menu now; the
                    // warning starts with the item's name.
                    string message = Utility_Common.CheckCategory(item.DepartmentID, false, IsCallFromToGo, ListCategory?.ToList());
                    if (!string.IsNullOrEmpty(message))
                    {
                        _dialogService.ShowDialog(item.ItemName + message, "Warning", "OK", eMessage.Warning);
                        return;
                    }
                    // A shallow copy keeps the tile apart from the line. The new GroupItemID is
                    // what later lookups, such as the selection below, use to find this line.
                    var newLine = item.ShallowCopy();
                    newLine.GroupItemID = Guid.NewGuid().ToString();
                    newLine.Quantity = 1;
                    newLine.Status = eItemStatus.Normal;
                    newLine.SubItemForcedModifierViewModels = new ObservableCollection<SubItemViewModel>();
                    if (!string.IsNullOrEmpty(newLine.ForcedModifierTypeJson))
                    {
                        // An item with forced modifiers is added once they are chosen.
                        _navigationService.NavigateToAsync<ForceModifierViewModel>(newLine);
                        // The handler unsubscribes on its first message, so it runs once per
                        // opened modifier page; a cancel adds nothing.
                        MessagingCenter.Subscribe<ItemViewModel, bool>(this, "OpenForceModifier", (value, isCancelSelectForce) =>
                        {
                            MessagingCenter.Unsubscribe<ItemViewModel, bool>(this, "OpenForceModifier");
                            if (!isCancelSelectForce)
                            {
                                AddItemForceModifier(value, true);
                                SetColorIsChoose(ListSaleReceiptDetails.LastOrDefault(o => o.GroupItemID == value.GroupItemID));
                            }
                        });
                        return;
                    }
                    AddItemForceModifier(newLine, true);
                    SetColorIsChoose(ListSaleReceiptDetails.LastOrDefault(o => o.GroupItemID == newLine.GroupItemID));
                    return;
                }
                // An existing line grows by one, and ItemQuantityChange then handles the new
                // quantity.
                line.Quantity += 1;
                ItemQuantityChange(line);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("PlusQuantity on SalesViewModel", ex);
            }
        }

        /// <summary>
        /// (−) takes one off a line (on a menu tile: off the item's last open line); at zero the
        /// line goes.
        /// </summary>
        private void MinusQuantity(object obj)
        {
            try
            {
                if (!(obj is ItemViewModel item) || IsBusy || ListSaleReceiptDetails == null)
                {
                    return;
                }
                // Uses the same choice of line as PlusQuantity; a tile with no unsent line does
                // nothing.
                ItemViewModel line = ListSaleReceiptDetails.Contains(item) ? item : ListSaleReceiptDetails.LastOrDefault(o => o.ItemID == item.ItemID && o.IsItemGroup && !o.IsExistsReceipt);
                // A line already at zero or below is not lowered further.
                if (line == null || line.Quantity <= 0)
                {
                    return;
                }
                line.Quantity -= 1;
                ItemQuantityChange(line);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("MinusQuantity on SalesViewModel", ex);
            }
        }

        /// <summary>
        /// A line already sent may change quantity only while its category is on the menu now.
        /// </summary>
        private bool CheckItemOrderedBeforeChangeQty(ItemViewModel item)
        {
            // Uses the same category check as for a new line. The dialog is not awaited, so false
            // is returned while the warning is still showing.
            string message = Utility_Common.CheckCategory(item.DepartmentID, false, IsCallFromToGo, ListCategory?.ToList());
            if (!string.IsNullOrEmpty(message))
            {
                _dialogService.ShowDialog(item.ItemName + message, "Warning", "OK", eMessage.Warning);
                return false;
            }
            return true;
        }

        /// <summary>
        /// A pending menu update opens the menu download; lines whose category is off the menu
        /// schedule now stop the order with a warning.
        /// </summary>
        private bool CheckMenuScheduler()
        {
            try
            {
                // A pending menu update takes priority: the download page opens on the main thread
                // and the order is stopped.
                if (AppSettings.IsNotifyGetMenu == true)
                {
                    Device.BeginInvokeOnMainThread(async () => await _navigationService.PushAsync<GetMenuViewModel>());
                    return false;
                }
                // Every line is checked against the schedule; a non-empty message is the reason to
                // stop.
                string result = Utility_Common.CheckSendOrderWithMenuScheduler(ListSaleReceiptDetails.ToList(), false, IsCallFromToGo, ListCategory?.ToList());
                if (!string.IsNullOrEmpty(result))
                {
                    _dialogService.ShowDialog(result, "Warning", "OK", eMessage.Warning);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("CheckMenuScheduler On SalesViewModel", ex);
                // Any exception is logged and the check counts as passed, so the order goes ahead.
                return true;
            }
        }

        /// <summary>
        /// Replaces a line with itself so the list repaints it after a hold/send change.
        /// </summary>
        private void UpdateItem_HoldSend(ItemViewModel item)
        {
            // A line not in the list (index -1) is skipped. Setting the same object at its index
            // raises a Replace change on the ObservableCollection, which makes the row redraw.
            int index = ListSaleReceiptDetails.IndexOf(item);
            if (index != -1)
            {
                ListSaleReceiptDetails[index] = item;
            }
        }

        /// <summary>
        /// Send shows while there are lines not yet sent or changes not yet sent.
        /// </summary>
        private void SetVisibleButtonSend()
        {
            // For example, a recalled ticket whose lines were all sent hides Send until a line is
            // added or a hold choice is made.
            ButtonSendVisible = _IsListItemChange || (ListSaleReceiptDetails != null && ListSaleReceiptDetails.Any(o => !o.IsExistsReceipt));
        }

        #endregion

        #region Discount

        /// <summary>
        /// A line's discount: its own rate, or the ticket's percent when it has none.
        /// </summary>
        private void CaculatorDiscountForItemModel(ItemViewModel item)
        {
            // The line rate applies to price times quantity, rounded to cents with halves away
            // from zero: 10.00 × 3 at 15% gives 4.50.
            item.ItemDiscountValue = Math.Round(item.RegularPriceModify * item.Quantity * item.ItemDiscountRate / 100, 2, MidpointRounding.AwayFromZero);
            item.TotalSaleDiscountPercent = TotalSaleDiscountPercent;
            // The ticket percent counts only on lines with no line discount. For example, 10.00 ×
            // 3 with no rate under a 10% ticket discount gives 3.00, while a line with 4.50 of its
            // own gets 0.
            item.TotalSaleDiscountAmount = item.ItemDiscountValue > 0 ? decimal.Zero
                : Math.Round(item.RegularPriceModify * item.Quantity * item.TotalSaleDiscountPercent / 100m, 2, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Keypad of the discount popup: digits, "clear", or a quick percent ("%10").
        /// </summary>
        private void InputDiscount(object obj)
        {
            string param = obj?.ToString() ?? string.Empty;
            decimal value;
            if (param == "clear")
            {
                value = 0;
            }
            else if (param.StartsWith("%"))
            {
                // A quick percent switches to the percent mode of the current scope: ticket (2)
                // when a ticket mode is chosen, otherwise item (0). The setter recalculates at
                // once.
                DiscountSelectedItem = ListDiscount.FirstOrDefault(o => o.ID == (DiscountSelectedItem != null && DiscountSelectedItem.ID >= 2 ? 2 : 0));
                // The text after "%" is the percent, so "%10" is 10.
                value = decimal.Parse(param.Substring(1), CultureInfo.InvariantCulture);
            }
            else
            {
                // Digits shift in from the right, as on a till. The shown text, without symbols
                // and separators, gets the new digit appended and is divided by 100, so "$1.25"
                // then 0 gives 1250 / 100 = 12.50.
                string str = (DiscountString ?? string.Empty).Replace("%", "").Replace("$", "").Replace(".", "").Replace(",", "") + param;
                // Keys past ten digits are ignored.
                if (str.Length > 10)
                {
                    return;
                }
                value = decimal.Parse(str, CultureInfo.InvariantCulture) / 100;
            }
            // With no mode chosen, the value goes to the item percent, matching the default branch
            // of CaculatorDiscount.
            switch (DiscountSelectedItem?.ID)
            {
                case 1: DiscountPerItemMoney = value; break;
                case 2: DiscountEntirePercent = value; break;
                case 3: DiscountEntireMoney = value; break;
                default: DiscountPerItemPercent = value; break;
            }
            CaculatorDiscount(ItemDiscountCurrent);
        }

        /// <summary>
        /// Works out the other half of the chosen mode (percent ↔ amount) and the text shown.
        /// </summary>
        private void CaculatorDiscount(object obj)
        {
            if (!(obj is ItemViewModel item))
            {
                return;
            }
            // The line base is price times quantity. The ticket base adds up, sent or not, only
            // lines that are not comp and have a positive price.
            decimal lineAmount = item.RegularPriceModify * item.Quantity;
            decimal ticketAmount = ListSaleReceiptDetails?.Where(o => !o.IsCompItem && o.RegularPriceModify > 0).Sum(o => o.RegularPriceModify * o.Quantity) ?? 0;
            switch (DiscountSelectedItem?.ID)
            {
                case 1:
                    // In amount mode the value is capped at the line and the percent follows, so
                    // 5.00 on a 20.00 line is 25%; a zero line gives 0%.
                    DiscountPerItemMoney = Math.Min(DiscountPerItemMoney, lineAmount);
                    DiscountPerItemPercent = lineAmount == 0 ? 0 : DiscountPerItemMoney / lineAmount * 100;
                    DiscountString = DiscountPerItemMoney.ToString("C", CultureInfo.CurrentCulture);
                    break;
                case 2:
                    // In ticket-percent mode the value is capped at 100, and the amount is the
                    // ticket base times it, rounded to cents, so 12.5% of 80.00 is 10.00.
                    DiscountEntirePercent = Math.Min(DiscountEntirePercent, 100);
                    DiscountEntireMoney = Math.Round(ticketAmount * DiscountEntirePercent / 100, 2, MidpointRounding.AwayFromZero);
                    DiscountString = DiscountEntirePercent.ToString("#,##0.00") + "%";
                    break;
                case 3:
                    // In ticket-amount mode the value is capped at the ticket base and the percent
                    // is derived, so 10.00 of 80.00 is 12.5%.
                    DiscountEntireMoney = Math.Min(DiscountEntireMoney, ticketAmount);
                    DiscountEntirePercent = ticketAmount == 0 ? 0 : DiscountEntireMoney / ticketAmount * 100;
                    DiscountString = DiscountEntireMoney.ToString("C", CultureInfo.CurrentCulture);
                    break;
                default:
                    // Item percent, which is also the case when no mode is chosen: capped at 100,
                    // so 15% of a 20.00 line is 3.00.
                    DiscountPerItemPercent = Math.Min(DiscountPerItemPercent, 100);
                    DiscountPerItemMoney = Math.Round(lineAmount * DiscountPerItemPercent / 100, 2, MidpointRounding.AwayFromZero);
                    DiscountString = DiscountPerItemPercent.ToString("#,##0.00") + "%";
                    break;
            }
        }

        /// <summary>
        /// Applies the discount: to the chosen line (item modes) or to every line (ticket modes).
        /// </summary>
        private void OKDiscount(object obj)
        {
            try
            {
                // The popup closes first, whether or not anything is applied.
                popupShowDiscountVisible = false;
                if (ItemDiscountCurrent == null || ListSaleReceiptDetails == null)
                {
                    return;
                }
                if (DiscountSelectedItem != null && DiscountSelectedItem.ID >= 2)
                {
                    // Ticket modes keep only a whole percent. For example, 10.00 off 80.00 is
                    // 12.5%, stored as 13, so each line is then discounted 13% rather than a flat
                    // 10.00.
                    TotalSaleDiscountPercent = (int)Math.Round(DiscountEntirePercent, MidpointRounding.AwayFromZero);
                }
                else
                {
                    // Item modes set the rate on the chosen line, found by GroupItemID and ItemID;
                    // in the amount mode the rate is the derived percent, unrounded.
                    var line = ListSaleReceiptDetails.FirstOrDefault(o => o.GroupItemID == ItemDiscountCurrent.GroupItemID && o.ItemID == ItemDiscountCurrent.ItemID);
                    if (line != null)
                    {
                        line.ItemDiscountRate = DiscountPerItemPercent;
                    }
                }
                // Only unsent lines are recalculated, so a ticket discount leaves sent lines as
                // they were. The loop walks a ToList copy, not the live collection.
                foreach (var line in ListSaleReceiptDetails.Where(o => !o.IsExistsReceipt).ToList())
                {
                    CaculatorDiscountForItemModel(line);
                    // The line total is price times quantity less SumDiscountAmount, and the
                    // line's tax is then worked out again.
                    line.TotalAmount = line.RegularPriceModify * line.Quantity - line.SumDiscountAmount;
                    line.TotalTax = Calculator_TotalTaxForItem(line);
                    UpdateItem(line);
                }
                UpdateTotaldetail();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("OKDiscount on SalesViewModel", ex);
            }
        }

        #endregion

        #region Number of guests

        private void InputNumberOfGuests(object obj)
        {
            string param = obj?.ToString() ?? string.Empty;
            // "clear" sets the typed count to 0; the committed count is unchanged until OK.
            if (param == "clear")
            {
                NumberOfGuestsString = 0;
                return;
            }
            // Each key is appended to the typed count: 1 then 2 gives 12, and 0 then 5 gives 5. A
            // result of 1000 or more, or a key that is not a digit, is ignored.
            if (int.TryParse(NumberOfGuestsString.ToString() + param, out int value) && value < 1000)
            {
                NumberOfGuestsString = value;
            }
        }

        private void OKNumberOfGuests(object obj)
        {
            popupShowNumberOfGuestVisible = false;
            // OK commits the typed count and recalculates the totals.
            NumberOfGuestsValue = NumberOfGuestsString;
            UpdateTotaldetail();
        }

        #endregion

        #region Hold / send

        /// <summary>
        /// Hold a line of the ticket (and its modifiers): the kitchen does not get it until it is
        /// sent.
        /// </summary>
        private void HoldItem(object obj)
        {
            // Only lines not yet sent can be held. Setting the change mark does not itself refresh
            // the Send button.
            if (obj is ItemViewModel item && !item.IsExistsReceipt)
            {
                SetGroupItemHoldStatus(item, eItemStatus.Hold);
                _IsListItemChange = true;
            }
        }

        /// <summary>
        /// Send a held line of the ticket now.
        /// </summary>
        private void SendItem(object obj)
        {
            // Sent lines are left alone; an unsent line goes back to UnHold.
            if (obj is ItemViewModel item && !item.IsExistsReceipt)
            {
                SetGroupItemHoldStatus(item, eItemStatus.UnHold);
                _IsListItemChange = true;
            }
        }

        /// <summary>
        /// The hold page: one row per item of the ticket, with Hold, Send Now and a timed send.
        /// </summary>
        private void SetAutoSendTime(object obj)
        {
            // Opening the page closes the expand menu and forgets any row picked for a timed send.
            popupShowExpandMenuVisible = false;
            _ItemAutoSendTime = null;
            // Rows come from the current lines and, for a recall, from the recalled receipt's
            // details; the page opens only if there is at least one row.
            ListItemPreHold = Utility_Common.GetListItemPreHold(ListSaleReceiptDetails?.ToList(), findReceiptFromRecall?.SaleReceiptDetails ?? new List<SaleReceiptDetails>()) ?? new List<ItemViewModel>();
            pageSetHoldItemVisible = ListItemPreHold.Count > 0;
        }

        /// <summary>
        /// Hold page: hold a row until it is sent by hand.
        /// </summary>
        private void HoldNowItem(object obj)
        {
            SetPreHoldStatus(obj as ItemViewModel, eItemStatus.Hold, 0);
        }

        /// <summary>
        /// Hold page: send a row with the order.
        /// </summary>
        private void SendNowItem(object obj)
        {
            SetPreHoldStatus(obj as ItemViewModel, eItemStatus.Normal, 0);
        }

        /// <summary>
        /// Hold page: a row goes out after the minutes tapped next.
        /// </summary>
        private void SendAutoTime(object obj)
        {
            _ItemAutoSendTime = obj as ItemViewModel;
            // The row is held with no minutes until a minutes tile is tapped.
            SetPreHoldStatus(_ItemAutoSendTime, eItemStatus.Hold, 0);
        }

        /// <summary>
        /// Hold page: the minutes of the row chosen for a timed send.
        /// </summary>
        private void TapHoldMinutes(object obj)
        {
            // Without a row picked by SendAutoTime, tapping a minutes tile does nothing.
            if (obj is HoldMinuteModel minutes && _ItemAutoSendTime != null)
            {
                SetPreHoldStatus(_ItemAutoSendTime, eItemStatus.Hold, minutes.Minutes);
            }
        }

        private void SetPreHoldStatus(ItemViewModel item, int status, int minutes)
        {
            if (item == null)
            {
                return;
            }
            // Each choice stamps the current time and the minutes on the row. SendAutoTime
            // followed by a 15-minute tile gives Hold with 15, stamped at the tap; Hold Now and
            // Send Now store 0.
            item.Status = status;
            item.ItemHoldDateTime = DateTime.Now;
            item.ItemHoldMinutes = minutes;
            item.SetBackgroundColorForHoldItem();
            _IsListItemChange = true;
        }

        #endregion

        #region Received date

        /// <summary>
        /// Fills the picker: the next seven days, hours and minutes, set to the received date.
        /// </summary>
        public void SetDateTimeCustom()
        {
            // The days are today and the next six, as MM/dd/yyyy in the invariant culture; hours
            // 00–23 and minutes 00–59 are two-digit strings.
            var days = Enumerable.Range(0, 7).Select(o => DateTime.Today.AddDays(o).ToString("MM/dd/yyyy", CultureInfo.InvariantCulture)).ToList();
            var hours = Enumerable.Range(0, 24).Select(o => o.ToString("00")).ToList();
            var minutes = Enumerable.Range(0, 60).Select(o => o.ToString("00")).ToList();
            DateTimeCustomColumns = new ObservableCollection<object> { days, hours, minutes };
            // The selection uses the same formats as the columns, so the picker can match its
            // entries.
            DateTimeCustomSelected = new ObservableCollection<object>
            {
                ReceivedDate.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture),
                ReceivedDate.Hour.ToString("00"),
                ReceivedDate.Minute.ToString("00")
            };
        }

        /// <summary>
        /// The date and time chosen in the picker.
        /// </summary>
        public DateTime GetDateTimeCustom()
        {
            // A picker with fewer than three selected values leaves the received date as it was.
            if (DateTimeCustomSelected == null || DateTimeCustomSelected.Count < 3)
            {
                return ReceivedDate;
            }
            DateTime day = DateTime.ParseExact(DateTimeCustomSelected[0].ToString(), "MM/dd/yyyy", CultureInfo.InvariantCulture);
            // Returns the chosen day plus the hour and minute, so "18" and "05" give that day at
            // 18:05 with zero seconds.
            return day.AddHours(int.Parse(DateTimeCustomSelected[1].ToString())).AddMinutes(int.Parse(DateTimeCustomSelected[2].ToString()));
        }

        #endregion
    }
}
