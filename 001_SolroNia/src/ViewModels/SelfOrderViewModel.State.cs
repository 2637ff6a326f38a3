/*
 * Holds the state of the kiosk ordering page and the helpers that change it. Picking a category or
 * typing in the search box replaces ListItem, and each change to the ticket goes through
 * UpdateSaleReceiptDetails into ListSaleReceiptDetails before the totals are worked again. The
 * discount popup works in three steps: CaculatorInputDiscount stores the typed value in the chosen
 * mode's field, CaculatorDiscount works out the other half onto the copy in ItemDiscountCurrent,
 * and OKDiscount copies that onto the matching line and applies the entire-sale percent to every
 * line. InitializeAsync must run before any of this, because it sets up the self-order employee
 * and either shows a handed-over ticket or starts an empty one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using SolroNia.Contracts.General;
using SolroNia.DatasetModels;
using SolroNia.Model;
using SolroNia.Model.Class.Discount;
using SolroNia.Model.CustomObject;
using SolroNia.Model.RootObject;
using SolroNia.Models;
using SolroNia.ObjectStatic;
using SolroNia.Services.Data;
using SolroNia.Utility;
using SolroNia.Utility.Common;
using SolroNia.Utility.Const;
using SolroNia.Utility.Logs;
using SolroNia.ViewModels.Base;
using Xamarin.Forms;

namespace SolroNia.ViewModels
{
    /// <summary>
    /// The self-order (kiosk) page: its state, commands, start, and the helpers the other pieces
    /// call. The kiosk takes orders as the self-order pseudo-employee; only a staff sign-in leaves
    /// it.
    /// </summary>
    public partial class SelfOrderViewModel : ViewModelBase
    {
        #region Variables

        /// <summary>
        /// Created once in the constructor and kept for the page's lifetime.
        /// </summary>
        private readonly ReceiptService receiptService;
        private string sTargetFacade;
        private string sTargetAction;
        private string dsParamsNew;

        /// <summary>
        /// The ticket recalled for this page; null means no ticket exists yet. GetAgainTableID
        /// reads the first of its SaleReceipts when the ticket has to be reloaded.
        /// </summary>
        public RootFindReceipt findReceiptFromRecall { get; set; }
        /// <summary>
        /// Counts as an unsent change in SetVisibleButtonSend, so Send stays offered even when
        /// every line is already sent; InitData clears it.
        /// </summary>
        public bool _IsListItemChange { get; set; }
        private bool _AutoSubmit_ChangeLocation;
        private bool _CallFromFullService;

        #endregion

        #region Command

        /// <summary>
        /// Every command property builds a new Command each time it is read, so two reads of one
        /// property never return the same instance.
        /// </summary>
        public ICommand BackToHomeCommand => new Command((obj) => BackToHomeAsync(obj));
        public ICommand PlusQuantityCommand => new Command(AddItem);
        public ICommand EditSubForceModifierCommand => new Command(EditSubForceModifier);
        public ICommand DeleteSaleReceiptCommand => new Command(async (obj) => await DeleteSaleReceiptAsync(obj));
        public ICommand RemoveAllCommand => new Command(RemoveAllAsync);
        public ICommand SubmitSaleReceiptCommand => new Command(SubmitSaleReceipt);
        public ICommand ConfirmTheDishesCommand => new Command(ConfirmTheDishes);
        public ICommand CloseQuestionViewOrderCommand => new Command(CloseQuestionViewOrder);
        public ICommand ShowSubTotalCommand => new Command(ShowSubTotal);
        public ICommand ExpandMenuCommand => new Command(ExpandMenuAsync);
        public ICommand CloseExpandMenuCommand => new Command(CloseExpandMenu);
        public ICommand DiscountCommand => new Command(ExpandMenu_Discount);
        public ICommand InputDiscountCommand => new Command(InputDiscount);
        public ICommand InputButtonDiscountCommand => new Command(InputButtonDiscount);
        public ICommand OKDiscountCommand => new Command(OKDiscount);
        public ICommand CancelDiscountCommand => new Command(CancelDiscount);
        public ICommand ServiceChargeCommand => new Command(ExpandMenu_ServiceCharge);
        public ICommand InputServiceChargeCommand => new Command(InputServiceCharge);
        public ICommand ServiceChargeToggledCommand => new Command(ServiceChargeToggled);
        public ICommand OKServiceChargeCommand => new Command(OKServiceCharge);
        public ICommand CancelServiceChargeCommand => new Command(CancelServiceCharge);
        public ICommand NumberOfGuestsCommand => new Command(NumberOfGuests);
        public ICommand OKNumberOfGuestsCommand => new Command(OKNumberOfGuests);
        public ICommand TicketNoteCommand => new Command(async () => await NavigateToTicketNoteAsync());
        public ICommand OpenPriceCommand => new Command(async () => await NavigateToOpenPriceAsync());
        public ICommand ChangeLocationCommand => new Command(async (obj) => await ChangeLocationAsync(obj));
        public ICommand GetMenuCommand => new Command(GetMenu);
        public ICommand ClosePopupSaleReceiptCommand => new Command(ClosePopupSaleReceipt);

        #endregion

        #region Properties

        string _LoginName;
        public string LoginName { get { return _LoginName; } set { _LoginName = value; OnPropertyChanged("LoginName"); } }

        List<CategoryViewModel> _ListCategory = new List<CategoryViewModel>();
        public List<CategoryViewModel> ListCategory { get { return _ListCategory; } set { _ListCategory = value; OnPropertyChanged("ListCategory"); } }

        /// <summary>
        /// Only the categories that pass the day and hour check in InitDataCategory; rebuilt on
        /// each call and never null afterwards.
        /// </summary>
        public List<CategoryViewModel> ListVisibleCategory { get; set; } = new List<CategoryViewModel>();

        CategoryViewModel _CategorySelectedItem;
        /// <summary>
        /// Choosing a category shows its items.
        /// </summary>
        public CategoryViewModel CategorySelectedItem
        {
            get { return _CategorySelectedItem; }
            // The setter always runs OnClickCategory, even when the same category is set again, so
            // setting it is also how the chosen category's items are restored; setting null
            // empties ListItem.
            set
            {
                _CategorySelectedItem = value;
                OnPropertyChanged("CategorySelectedItem");
                OnClickCategory(value);
            }
        }

        ObservableCollection<ItemViewModel> _ListItem = new ObservableCollection<ItemViewModel>();
        /// <summary>
        /// Always replaced by a new collection, never changed in place, so the setter's
        /// notification is the only signal a bound list gets.
        /// </summary>
        public ObservableCollection<ItemViewModel> ListItem { get { return _ListItem; } set { _ListItem = value; OnPropertyChanged("ListItem"); } }

        /// <summary>
        /// The menu tiles whose Quantity and minus/quantity visibility UpdateListItemAll keeps
        /// equal to the ticket's count of each item.
        /// </summary>
        public ObservableCollection<ItemViewModel> ListItemAll { get; set; }
        /// <summary>
        /// The last search text; OnFilterItemTextChanged turns a non-string or null into an empty
        /// string, so it is never null after a search.
        /// </summary>
        public string ValueCategoryFilter { get; set; }

        string _NextCategoryName;
        public string NextCategoryName { get { return _NextCategoryName; } set { _NextCategoryName = value; OnPropertyChanged("NextCategoryName"); } }

        ObservableCollection<ItemViewModel> _ListSaleReceiptDetails;
        /// <summary>
        /// The ticket lines. A main item line (IsItemGroup) and its modifier lines share a
        /// GroupItemID; UpdateSaleReceiptDetails puts new modifiers straight after their group,
        /// which keeps each group together.
        /// </summary>
        public ObservableCollection<ItemViewModel> ListSaleReceiptDetails { get { return _ListSaleReceiptDetails; } set { _ListSaleReceiptDetails = value; OnPropertyChanged("ListSaleReceiptDetails"); } }

        ItemViewModel _SaleReceiptSelectedItem;
        public ItemViewModel SaleReceiptSelectedItem { get { return _SaleReceiptSelectedItem; } set { _SaleReceiptSelectedItem = value; OnPropertyChanged("SaleReceiptSelectedItem"); } }

        ItemViewModel _ItemSelectedItem;
        public ItemViewModel ItemSelectedItem { get { return _ItemSelectedItem; } set { _ItemSelectedItem = value; OnPropertyChanged("ItemSelectedItem"); } }

        public ItemViewModel ItemCurrent { get; set; }
        /// <summary>
        /// The copy of a line being edited in the discount popup. CaculatorDiscount writes onto it,
        /// and OKDiscount copies its rate and value onto the matching ticket line.
        /// </summary>
        public ItemViewModel ItemDiscountCurrent { get; set; }

        string _AddToCartItemName;
        public string AddToCartItemName { get { return _AddToCartItemName; } set { _AddToCartItemName = value; OnPropertyChanged("AddToCartItemName"); } }

        bool _SaleReceiptVisible;
        public bool SaleReceiptVisible { get { return _SaleReceiptVisible; } set { _SaleReceiptVisible = value; OnPropertyChanged("SaleReceiptVisible"); } }

        bool _SaleReceiptDetailVisible;
        public bool SaleReceiptDetailVisible { get { return _SaleReceiptDetailVisible; } set { _SaleReceiptDetailVisible = value; OnPropertyChanged("SaleReceiptDetailVisible"); } }

        bool _SaleReceiptDetail_SubTotal_Visible;
        public bool SaleReceiptDetail_SubTotal_Visible { get { return _SaleReceiptDetail_SubTotal_Visible; } set { _SaleReceiptDetail_SubTotal_Visible = value; OnPropertyChanged("SaleReceiptDetail_SubTotal_Visible"); } }

        bool _ConfirmTheDishesVisible;
        public bool ConfirmTheDishesVisible { get { return _ConfirmTheDishesVisible; } set { _ConfirmTheDishesVisible = value; OnPropertyChanged("ConfirmTheDishesVisible"); } }

        bool _TotalQuantityVisible;
        public bool TotalQuantityVisible { get { return _TotalQuantityVisible; } set { _TotalQuantityVisible = value; OnPropertyChanged("TotalQuantityVisible"); } }

        bool _StartOrverVisible;
        public bool StartOrverVisible { get { return _StartOrverVisible; } set { _StartOrverVisible = value; OnPropertyChanged("StartOrverVisible"); } }

        bool _ButtonSendVisible;
        public bool ButtonSendVisible { get { return _ButtonSendVisible; } set { _ButtonSendVisible = value; OnPropertyChanged("ButtonSendVisible"); } }

        /// <summary>
        /// Cleared when the kiosk starts an empty ticket in InitializeAsync.
        /// </summary>
        bool _SendAutoFocusOrderedAlready;
        public bool SendAutoFocusOrderedAlready { get { return _SendAutoFocusOrderedAlready; } set { _SendAutoFocusOrderedAlready = value; OnPropertyChanged("SendAutoFocusOrderedAlready"); } }

        /// <summary>
        /// True when InitializeAsync got no RootFindReceipt; otherwise it takes the handed-over
        /// object's CallFromSelfOrder.
        /// </summary>
        public bool IsCallFromSelfOrder { get; set; }
        public bool PrintVisible { get; set; }
        public bool NavigateToPaymentSaleVisible { get; set; }
        public bool VisibleCreditCard { get; set; }
        public bool IsTicket { get; set; }

        double _HeightFooterListItems;
        public double HeightFooterListItems { get { return _HeightFooterListItems; } set { _HeightFooterListItems = value; OnPropertyChanged("HeightFooterListItems"); } }

        int _HeightListViewDetail;
        public int HeightListViewDetail { get { return _HeightListViewDetail; } set { _HeightListViewDetail = value; OnPropertyChanged("HeightListViewDetail"); } }

        int _HeightListViewDetail_Exists;
        public int HeightListViewDetail_Exists { get { return _HeightListViewDetail_Exists; } set { _HeightListViewDetail_Exists = value; OnPropertyChanged("HeightListViewDetail_Exists"); } }

        public bool GroupTitleHeaderVisible { get; set; }
        public int GroupTitleHeaderSize { get; set; }

        /// <summary>
        /// Starts red.
        /// </summary>
        Color _ColorNotify = Color.Red;
        public Color ColorNotify { get { return _ColorNotify; } set { _ColorNotify = value; OnPropertyChanged("ColorNotify"); } }

        string _TicketName;
        public string TicketName { get { return _TicketName; } set { _TicketName = value; OnPropertyChanged("TicketName"); } }

        string _TicketNote;
        public string TicketNote { get { return _TicketNote; } set { _TicketNote = value; OnPropertyChanged("TicketNote"); } }

        public bool ChangeTicketNote { get; set; }
        public bool FocusTicketNote { get; set; }
        public SaleReceipts SaleReceipt { get; set; }
        public string ListEmployees { get; set; }

        public TableModel TableCurrent { get; set; }
        public TableModel TableOld { get; set; }
        public string TableNameCurrent { get; set; }

        List<SaleReceiptModel> _ListSaleReceiptsInTable;
        public List<SaleReceiptModel> ListSaleReceiptsInTable { get { return _ListSaleReceiptsInTable; } set { _ListSaleReceiptsInTable = value; OnPropertyChanged("ListSaleReceiptsInTable"); } }

        int _NumberOfGuestsValue;
        /// <summary>
        /// The committed guest count. OKNumberOfGuests copies NumberOfGuestsString into it unless
        /// the popup is cancelled, and InitData resets both to 0.
        /// </summary>
        public int NumberOfGuestsValue { get { return _NumberOfGuestsValue; } set { _NumberOfGuestsValue = value; OnPropertyChanged("NumberOfGuestsValue"); } }

        int _NumberOfGuestsString;
        public int NumberOfGuestsString { get { return _NumberOfGuestsString; } set { _NumberOfGuestsString = value; OnPropertyChanged("NumberOfGuestsString"); } }

        string _CurrentLocation;
        public string CurrentLocation { get { return _CurrentLocation; } set { _CurrentLocation = value; OnPropertyChanged("CurrentLocation"); } }

        string _CurrentServerName;
        public string CurrentServerName { get { return _CurrentServerName; } set { _CurrentServerName = value; OnPropertyChanged("CurrentServerName"); } }

        #region Popups

        bool _popupShowExpandMenuVisible;
        /// <summary>
        /// Each flag here shows or hides one popup of the page.
        /// </summary>
        public bool popupShowExpandMenuVisible { get { return _popupShowExpandMenuVisible; } set { _popupShowExpandMenuVisible = value; OnPropertyChanged("popupShowExpandMenuVisible"); } }

        bool _popupShowDiscountVisible;
        public bool popupShowDiscountVisible { get { return _popupShowDiscountVisible; } set { _popupShowDiscountVisible = value; OnPropertyChanged("popupShowDiscountVisible"); } }

        bool _popupShowServiceChargeVisible;
        public bool popupShowServiceChargeVisible { get { return _popupShowServiceChargeVisible; } set { _popupShowServiceChargeVisible = value; OnPropertyChanged("popupShowServiceChargeVisible"); } }

        bool _popupShowNumberOfGuestVisible;
        public bool popupShowNumberOfGuestVisible { get { return _popupShowNumberOfGuestVisible; } set { _popupShowNumberOfGuestVisible = value; OnPropertyChanged("popupShowNumberOfGuestVisible"); } }

        bool _popupShowQuestionViewOrderVisible;
        public bool popupShowQuestionViewOrderVisible { get { return _popupShowQuestionViewOrderVisible; } set { _popupShowQuestionViewOrderVisible = value; OnPropertyChanged("popupShowQuestionViewOrderVisible"); } }

        bool _popupShowSaleReceiptVisible;
        public bool popupShowSaleReceiptVisible { get { return _popupShowSaleReceiptVisible; } set { _popupShowSaleReceiptVisible = value; OnPropertyChanged("popupShowSaleReceiptVisible"); } }

        bool _popupShowSaleReceiptDetailItemVisible;
        public bool popupShowSaleReceiptDetailItemVisible { get { return _popupShowSaleReceiptDetailItemVisible; } set { _popupShowSaleReceiptDetailItemVisible = value; OnPropertyChanged("popupShowSaleReceiptDetailItemVisible"); } }

        bool _popupShowItemVisible;
        public bool popupShowItemVisible { get { return _popupShowItemVisible; } set { _popupShowItemVisible = value; OnPropertyChanged("popupShowItemVisible"); } }

        decimal _popupShowItem_Quantity;
        public decimal popupShowItem_Quantity { get { return _popupShowItem_Quantity; } set { _popupShowItem_Quantity = value; OnPropertyChanged("popupShowItem_Quantity"); } }

        #endregion

        #region Discount

        /// <summary>
        /// The four discount modes. Their IDs drive the switches in CaculatorInputDiscount and
        /// CaculatorDiscount: 1 is a per-line amount, 2 a per-line percent, 3 an entire-sale amount
        /// and 4 an entire-sale percent. Any other ID falls into the branches used for 4.
        /// </summary>
        public List<ClsDiscount> ListDiscount { get; } = new List<ClsDiscount>
        {
            new ClsDiscount { ID = 1, Name = "$ Item" },
            new ClsDiscount { ID = 2, Name = "% Item" },
            new ClsDiscount { ID = 3, Name = "$ Entire Sale" },
            new ClsDiscount { ID = 4, Name = "% Entire Sale" },
        };

        ClsDiscount _DiscountSelectedItem;
        /// <summary>
        /// A new discount mode shows its amount at once.
        /// </summary>
        public ClsDiscount DiscountSelectedItem
        {
            get { return _DiscountSelectedItem; }
            // In the constructor ItemDiscountCurrent is still null, so this call returns without
            // doing anything.
            set
            {
                _DiscountSelectedItem = value;
                OnPropertyChanged("DiscountSelectedItem");
                CaculatorDiscount(ItemDiscountCurrent);
            }
        }

        string _DiscountString;
        /// <summary>
        /// The chosen mode's value as shown: currency for modes 1 and 3, and a percent such as
        /// "12.50%" for modes 2 and 4.
        /// </summary>
        public string DiscountString { get { return _DiscountString; } set { _DiscountString = value; OnPropertyChanged("DiscountString"); } }

        /// <summary>
        /// Each mode keeps a money half and a percent half; CaculatorDiscount works out whichever
        /// half the chosen mode does not type.
        /// </summary>
        public string DiscountPerItemString { get; set; }
        public decimal DiscountPerItemPercent { get; set; }
        public decimal DiscountPerItemMoney { get; set; }
        public string DiscountEntireString { get; set; }
        public decimal DiscountEntirePercent { get; set; }
        public decimal DiscountEntireMoney { get; set; }
        /// <summary>
        /// The entire-sale percent actually applied to the lines; only OKDiscount sets it (from
        /// DiscountEntirePercent), and InitData resets it to zero.
        /// </summary>
        public decimal TotalSaleDiscountPercent { get; set; }

        #endregion

        #region Service charge and fees

        /// <summary>
        /// Starts in percent mode.
        /// </summary>
        bool _IsServiceChargePercent = true;
        public bool IsServiceChargePercent { get { return _IsServiceChargePercent; } set { _IsServiceChargePercent = value; OnPropertyChanged("IsServiceChargePercent"); } }

        string _ServiceChargeString;
        public string ServiceChargeString { get { return _ServiceChargeString; } set { _ServiceChargeString = value; OnPropertyChanged("ServiceChargeString"); } }

        public decimal ServiceChargePercent { get; set; }
        public decimal ServiceChargeMoney { get; set; }
        public decimal ServiceChargeTaxRate { get; set; }
        public decimal ServiceCharge_Total { get; set; }
        /// <summary>
        /// Of this group, InitData resets only IsServiceFeePercent and the three ServiceFee values.
        /// </summary>
        public bool IsServiceFeePercent { get; set; } = true;
        public decimal ServiceFee { get; set; }
        public decimal ServiceFeePercent { get; set; }
        public decimal ServiceFeeTax { get; set; }
        public decimal SaleOrderFee { get; set; }
        public decimal AreaFee { get; set; }
        public decimal AreaFeePercent { get; set; }
        public decimal AreaFeeTax { get; set; }
        public decimal Party_Gratuity { get; set; }
        public decimal Party_GratuityPercent { get; set; }
        public decimal Party_GratuityTax { get; set; }
        public decimal AutoGratuityAmount { get; set; }
        public decimal AutoGratuityTax { get; set; }
        public decimal ExtraFeeAmount { get; set; }
        public decimal ExtraFeeTaxAmount { get; set; }
        public string AutoGratuityLabel { get; set; }
        public string PartyGratuityLable { get; set; }
        public string AreaGratuityLable { get; set; }
        public string SVCFeeLable { get; set; }

        #endregion

        #region Totals

        decimal _SubTotal;
        public decimal SubTotal { get { return _SubTotal; } set { _SubTotal = value; OnPropertyChanged("SubTotal"); } }

        decimal _TotalTax;
        public decimal TotalTax { get { return _TotalTax; } set { _TotalTax = value; OnPropertyChanged("TotalTax"); } }

        decimal _TotalServiceCharge;
        public decimal TotalServiceCharge { get { return _TotalServiceCharge; } set { _TotalServiceCharge = value; OnPropertyChanged("TotalServiceCharge"); } }

        decimal _Total;
        public decimal Total { get { return _Total; } set { _Total = value; OnPropertyChanged("Total"); } }

        string _TotalMoney;
        public string TotalMoney { get { return _TotalMoney; } set { _TotalMoney = value; OnPropertyChanged("TotalMoney"); } }

        decimal _TotalQuantity;
        public decimal TotalQuantity { get { return _TotalQuantity; } set { _TotalQuantity = value; OnPropertyChanged("TotalQuantity"); } }

        public decimal TotalAmount { get; set; }
        /// <summary>
        /// CaculatorDiscount adds TotalDiscount back onto this to get the sale amount that the
        /// entire-sale modes work on.
        /// </summary>
        public decimal TotalAmountForServiceCharge { get; set; }
        public decimal TotalDiscount { get; set; }
        public decimal TotalFinal { get; set; }
        public decimal TotalSVCFee { get; set; }
        public decimal TotalTaxServiceCharges { get; set; }
        /// <summary>
        /// Both reset to zero by InitData.
        /// </summary>
        public decimal TotalPAID { get; set; }
        public decimal PAID { get; set; }

        #endregion

        #endregion

        #region Constructor

        public SelfOrderViewModel(INavigationService navigationService, IDialogService dialogService) : base(navigationService, dialogService)
        {
            receiptService = new ReceiptService();
            // Created here so that line operations have a collection before InitializeAsync runs.
            ListSaleReceiptDetails = new ObservableCollection<ItemViewModel>();
            // Set through the property, so CaculatorDiscount runs; it returns at once because
            // ItemDiscountCurrent is still null.
            DiscountSelectedItem = ListDiscount[0];
        }

        /// <summary>
        /// Opens the kiosk: it is signed in as the self-order pseudo-employee (nobody else stays
        /// signed in), the menu is loaded and the ticket handed over (a new one when none is).
        /// </summary>
        public override Task InitializeAsync(object data)
        {
            try
            {
                // int.Parse throws if the constant is not a whole number; the catch below then
                // logs it, and the rest of this block is skipped.
                AppSettings.SelfOrder = new EmployeeModel
                {
                    EmployeeID = int.Parse(constMain.EmployeeID_SelfOrder),
                    EmployeeCode = constMain.EmployeeCode_SelfOrder,
                    LoginName = constMain.EmployeeName_SelfOrder,
                    EmployeeFirstName = constMain.EmployeeName_SelfOrder,
                    FullName = constMain.EmployeeName_SelfOrder
                };
                AppSettings.Employee = null;
                LoginName = AppSettings.SelfOrder.EmployeeFirstName;

                // A ticket handed over with its lines is shown; otherwise the kiosk starts a new
                // one (no recalled ticket, so the send is a newReceipt).
                var root = data as RootFindReceipt;
                if (root?.SaleReceiptDetails != null)
                {
                    findReceiptFromRecall = root;
                    SetAgainSaleReceipt();
                }
                else
                {
                    // When data is not a RootFindReceipt, root is null and the flag defaults to
                    // true.
                    IsCallFromSelfOrder = root?.CallFromSelfOrder ?? true;
                    InitDataEmtry();
                    SendAutoFocusOrderedAlready = false;
                }

                // The background-colour timer starts only when menu notification is switched on.
                if (AppSettings.IsNotifyGetMenu)
                {
                    StartTimerSetBackgroundColor();
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so the base initialization below is still
                // returned.
                MireTraOderLogger.Error("InitializeAsync on SelfOrderViewModel", ex);
            }
            // The method is not async itself; it returns the base class's task.
            return base.InitializeAsync(data);
        }

        #endregion

        #region Data

        /// <summary>
        /// Empties the order and reloads the menu, keeping the ticket handed over.
        /// </summary>
        private void InitData()
        {
            // A new collection is assigned rather than the old one cleared, so the change reaches
            // bindings through the property setter.
            ListSaleReceiptDetails = new ObservableCollection<ItemViewModel>();
            TableCurrent = null;
            TableOld = null;
            TicketName = string.Empty;
            TicketNote = string.Empty;
            ListEmployees = string.Empty;
            // The chained assignment sets NumberOfGuestsString to 0 first, then copies it into
            // NumberOfGuestsValue.
            NumberOfGuestsValue = NumberOfGuestsString = 0;
            IsServiceFeePercent = true;
            ServiceFee = ServiceFeePercent = ServiceFeeTax = decimal.Zero;
            TotalSaleDiscountPercent = TotalPAID = PAID = decimal.Zero;
            ChangeTicketNote = false;
            SaleReceiptVisible = false;
            LoadData();
            InitAgainConfig();
            // Totals are worked only after the menu and configuration are loaded, so the empty
            // ticket shows zero totals under the current settings.
            UpdateTotaldetail();
            // Cleared after the calls above, so nothing they flag counts as an unsent change.
            _IsListItemChange = false;
        }

        /// <summary>
        /// Drops the ticket: the next send makes a new one.
        /// </summary>
        private void InitDataEmtry()
        {
            // Cleared before InitData so that the next send makes a new ticket.
            findReceiptFromRecall = null;
            InitData();
        }

        /// <summary>
        /// The self-order categories shown now (menu schedule), the first one chosen.
        /// </summary>
        private void InitDataCategory()
        {
            // A null source list gives an empty list rather than null.
            ListVisibleCategory = QOrderDBStatic.ListAllCategoryViewModelForSelfOrder?
                .Where(o => Utility_Common.CheckCategoryVisibleWithDayHour(o)).ToList() ?? new List<CategoryViewModel>();
            ListCategory = GetCategories();
            // Goes through the setter, so the first category's items are shown; with no categories
            // it is null and ListItem is emptied.
            CategorySelectedItem = ListCategory.FirstOrDefault();
        }

        private void OnClickCategory(object obj)
        {
            // Anything that is not a category, null included, empties the items and the
            // next-category name.
            var category = obj as CategoryViewModel;
            if (category == null)
            {
                ListItem = new ObservableCollection<ItemViewModel>();
                NextCategoryName = string.Empty;
                return;
            }
            SetColorIsChooseCategory(category);
            // The category's items are copied into a new collection; ListItems must not be null,
            // because the collection constructor throws on null.
            ListItem = new ObservableCollection<ItemViewModel>(category.ListItems);
            SetNextCategoryName();
        }

        /// <summary>
        /// Search box: the items of every shown category whose name holds the text; an empty text
        /// shows the chosen category again.
        /// </summary>
        public void OnFilterItemTextChanged(object obj)
        {
            ValueCategoryFilter = obj as string ?? string.Empty;
            if (string.IsNullOrEmpty(ValueCategoryFilter))
            {
                // Keeps the chosen category or falls back to the first one; since the setter
                // always runs OnClickCategory, the category's items come back even when the
                // selection did not change.
                CategorySelectedItem = CategorySelectedItem ?? ListCategory.FirstOrDefault();
                return;
            }
            // The backing field is written directly so that the setter's OnClickCategory does not
            // overwrite the filtered list; the notification still clears the selection in the
            // view.
            _CategorySelectedItem = null;
            OnPropertyChanged("CategorySelectedItem");
            // Searches ListCategory, not ListVisibleCategory, ignoring case and skipping items
            // with no name. For example "cof" matches "Iced Coffee".
            ListItem = new ObservableCollection<ItemViewModel>(ListCategory.SelectMany(o => o.ListItems)
                .Where(o => o.ItemName != null && o.ItemName.IndexOf(ValueCategoryFilter, StringComparison.OrdinalIgnoreCase) >= 0));
        }

        /// <summary>
        /// Send is offered while the ticket has lines not yet sent, or a change (note, quantity).
        /// </summary>
        public void SetVisibleButtonSend()
        {
            // An empty ticket never shows Send, even with a changed note. With lines, one unsent
            // line (IsExistsReceipt false) is enough; when every line is sent, only a note change
            // or a list change shows it.
            ButtonSendVisible = ListSaleReceiptDetails != null && ListSaleReceiptDetails.Count > 0
                && (ListSaleReceiptDetails.Any(o => !o.IsExistsReceipt) || ChangeTicketNote || _IsListItemChange);
        }

        /// <summary>
        /// Reloads a ticket from the server (Receipt/findReceiptById) and shows it.
        /// </summary>
        public void GetAgainSaleReceipt(object saleReceiptID)
        {
            // IsBusy is set on the caller's thread before the reload starts on a pool thread; the
            // task is not awaited, so this returns at once. A null id becomes a null string.
            IsBusy = true;
            Task.Run(() => RefreshInBackground(saleReceiptID?.ToString()));
        }

        /// <summary>
        /// The table's ticket was changed elsewhere: the recalled ticket is read again, a new one
        /// starts empty.
        /// </summary>
        private void GetAgainTableID(object tableID)
        {
            if (findReceiptFromRecall?.SaleReceipts != null && findReceiptFromRecall.SaleReceipts.Count > 0)
            {
                // Only the first receipt of the recalled ticket is reloaded.
                GetAgainSaleReceipt(findReceiptFromRecall.SaleReceipts[0].SaleReceiptID);
            }
            else
            {
                InitDataEmtry();
            }
        }

        /// <summary>
        /// Leaving the page: no more replies from the pages it opened, and the menu tiles show no
        /// quantities.
        /// </summary>
        private void OnDispose()
        {
            // Each Unsubscribe names the same sender and argument types as its subscription,
            // because MessagingCenter only removes an entry when those types match.
            MessagingCenter.Unsubscribe<ItemViewModel, bool>(this, "OpenForceModifier");
            MessagingCenter.Unsubscribe<string>(this, "TicketNote");
            MessagingCenter.Unsubscribe<Item>(this, "OpenPrice");
            MessagingCenter.Unsubscribe<TableModel>(this, "ChangeLocation");
            QOrderDBStatic.InitCategoryForSelfOrder();
        }

        #endregion

        #region Lines

        /// <summary>
        /// Adds a line (a main item at the end, a modifier after the last line of its group; a line
        /// already there is replaced in place), or, with isAdd false, updates it; an item at
        /// quantity 0 leaves with its whole group, a modifier alone.
        /// </summary>
        private void UpdateSaleReceiptDetails(ItemViewModel item, bool isAdd)
        {
            try
            {
                if (item == null)
                {
                    return;
                }
                // A line is "the same" when group, item, main-or-modifier flag and level all
                // match; this match is used both for replacing and for removing a modifier.
                var same = ListSaleReceiptDetails.FirstOrDefault(o => o.GroupItemID == item.GroupItemID && o.ItemID == item.ItemID && o.IsItemGroup == item.IsItemGroup && o.LevelID == item.LevelID);
                if (isAdd && same != null)
                {
                    // Replacing at the same index keeps the line's place in the ticket.
                    ListSaleReceiptDetails[ListSaleReceiptDetails.IndexOf(same)] = item;
                }
                else if (isAdd)
                {
                    // A main item always goes to the end. A modifier goes after the last line of
                    // its group, or to the end when its group has no lines. For example, with
                    // [A(g1), A-mod(g1), B(g2)], a new g1 modifier is inserted at index 2, before
                    // B.
                    var last = item.IsItemGroup ? null : ListSaleReceiptDetails.LastOrDefault(o => o.GroupItemID == item.GroupItemID);
                    if (last == null)
                    {
                        ListSaleReceiptDetails.Add(item);
                    }
                    else
                    {
                        ListSaleReceiptDetails.Insert(ListSaleReceiptDetails.IndexOf(last) + 1, item);
                    }
                }
                else if (item.Quantity <= decimal.Zero)
                {
                    // A main item at zero takes every line of its group; a modifier takes only its
                    // matched line, and nothing when there is no match. The list is copied first
                    // because removing while enumerating would throw.
                    foreach (var line in ListSaleReceiptDetails.Where(o => o.GroupItemID == item.GroupItemID && (item.IsItemGroup || o == same)).ToList())
                    {
                        ListSaleReceiptDetails.Remove(line);
                    }
                }
                else
                {
                    UpdateItem(item);
                }
                // Runs after every branch; a null item returns before it.
                UpdateTotaldetail();
            }
            catch (Exception ex)
            {
                // Errors are logged, not rethrown, and the totals are then not recalculated.
                MireTraOderLogger.Error("UpdateSaleReceiptDetails on SelfOrderViewModel", ex);
            }
        }

        /// <summary>
        /// The menu tile of the line's item shows how many of it the ticket holds.
        /// </summary>
        private void UpdateListItemAll(ItemViewModel item)
        {
            var tile = ListItemAll?.FirstOrDefault(o => o.ItemID == item?.ItemID);
            if (tile == null)
            {
                return;
            }
            // Counts only main-item lines of this item, across all groups. For example, two lines
            // of the item with quantities 2 and 1 give the tile 3; modifier lines with the same
            // ItemID are not counted.
            tile.Quantity = ListSaleReceiptDetails.Where(o => o.ItemID == tile.ItemID && o.IsItemGroup).Sum(o => o.Quantity);
            // The minus button and the quantity badge show only when the count is above zero.
            tile.VisibleImageMinus = tile.VisibleQuantity = tile.Quantity > decimal.Zero;
        }

        /// <summary>
        /// The modifier lines of the item's group follow its quantity: a counted modifier is its
        /// count per item times the items, a chosen one the items.
        /// </summary>
        private void UpdateAll_Quantity_Force_Modifier_FromItem(ItemViewModel item)
        {
            // A copy of the group's modifier lines is enumerated, because UpdateItem runs on them
            // inside the loop.
            foreach (var modifier in ListSaleReceiptDetails.Where(o => o.GroupItemID == item.GroupItemID && !o.IsItemGroup).ToList())
            {
                // For example, with QuantityForceModifier 2 and the item at 3, the modifier
                // becomes 6; with QuantityForceModifier 0 it simply becomes 3.
                modifier.Quantity = modifier.QuantityForceModifier > decimal.Zero ? modifier.QuantityForceModifier * item.Quantity : item.Quantity;
                // The discount is worked before TotalAmount, which subtracts SumDiscountAmount,
                // and the tax after TotalAmount is set.
                CaculatorDiscountForItemModel(modifier);
                modifier.TotalAmount = modifier.RegularPriceModify * modifier.Quantity - modifier.SumDiscountAmount;
                modifier.TotalTax = Calculator_TotalTaxForItem(modifier);
                UpdateItem(modifier);
            }
        }

        /// <summary>
        /// A changed table changes the tax code of every line (full service or to go).
        /// </summary>
        private void UpdateTaxFullService()
        {
            foreach (var line in ListSaleReceiptDetails.ToList())
            {
                // With no table the line takes its to-go tax code; with a table, its full-service
                // code.
                line.TaxCodeID = TableCurrent == null ? line.TaxCodeIDGoTo : line.TaxCodeIDFullService;
                line.TotalTax = Calculator_TotalTaxForItem(line);
            }
            // Totals are worked once, after every line has its new tax.
            UpdateTotaldetail();
        }

        /// <summary>
        /// A sent modifier line as the modifier of its recalled main item.
        /// </summary>
        private SubItemViewModel ConvertReceiptDetailToSubItem(SaleReceiptDetails detail, ItemViewModel itemParent)
        {
            // ItemID takes the parent's id and SubItemID the modifier's own, so the modifier is
            // attached to the recalled main item.
            return new SubItemViewModel
            {
                GroupItemID = detail.GroupID,
                ItemID = itemParent.ItemID,
                SubItemID = detail.ItemID,
                ItemName = detail.Description,
                Quantity = detail.Quantity,
                QuantityForceModifier = itemParent.Quantity == decimal.Zero ? decimal.Zero : detail.Quantity / itemParent.Quantity,
                RegularPrice = detail.Price,
                PriceInitial = detail.PriceInitial,
                Attribute = detail.Attribute,
                IsExistsReceipt = true,
                IsModifierCombine = detail.IsModifierCombine,
                VisibleImageMinus = true,
                VisibleQuantity = true
            };
        }

        #endregion

        #region Discount, guests

        /// <summary>
        /// The line's discount: its rate (when set) gives its amount, and the entire-sale percent
        /// applies to what is left.
        /// </summary>
        private void CaculatorDiscountForItemModel(ItemViewModel item)
        {
            // The line amount before any discount, price times quantity.
            decimal amount = item.RegularPriceModify * item.Quantity;
            // With no rate the existing ItemDiscountValue is kept, which is how a fixed-amount
            // line discount survives a recalculation.
            if (item.ItemDiscountRate > decimal.Zero)
            {
                // For example, 4.50 × 3 = 13.50 at a 10% rate gives 1.35.
                item.ItemDiscountValue = Math.Round(amount * item.ItemDiscountRate / 100, 2, MidpointRounding.AwayFromZero);
            }
            // The entire-sale percent applies after the line discount. Continuing the example,
            // (13.50 − 1.35) × 5% = 0.6075, which rounds to 0.61; midpoints round away from zero.
            item.TotalSaleDiscountAmount = Math.Round((amount - item.ItemDiscountValue) * TotalSaleDiscountPercent / 100, 2, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Typed discount digits: with isWhole the number as it is (quick percent buttons), else
        /// the last two digits are cents; it goes to the amount of the chosen mode.
        /// </summary>
        private void CaculatorInputDiscount(string digits, bool isWhole)
        {
            // Empty input clears the chosen mode's value to zero.
            decimal value = decimal.Zero;
            if (!string.IsNullOrEmpty(digits))
            {
                // Input must parse as an invariant-culture decimal; otherwise decimal.Parse throws
                // and nothing here catches it.
                value = decimal.Parse(digits, CultureInfo.InvariantCulture);
                if (!isWhole)
                {
                    // For example, "1250" becomes 12.50; with isWhole set, "15" stays 15.
                    value /= 100;
                }
            }
            switch (DiscountSelectedItem.ID)
            {
                case 1: DiscountPerItemMoney = value; break;
                case 2: DiscountPerItemPercent = value; break;
                case 3: DiscountEntireMoney = value; break;
                default: DiscountEntirePercent = value; break;
            }
        }

        /// <summary>
        /// Works the other half of the chosen mode (percent from amount or amount from percent),
        /// shows it and puts the line's part on the copy being edited.
        /// </summary>
        private void CaculatorDiscount(object obj)
        {
            var item = obj as ItemViewModel;
            if (item == null || DiscountSelectedItem == null)
            {
                return;
            }
            decimal lineAmount = item.RegularPriceModify * item.Quantity;
            // The sale amount that the entire-sale modes work on.
            decimal saleAmount = TotalAmountForServiceCharge + TotalDiscount;
            switch (DiscountSelectedItem.ID)
            {
                case 1:
                    // For example, 2.00 off an 8.00 line gives 25 percent. The result is not
                    // rounded, and a zero line gives 0 instead of dividing by zero.
                    DiscountPerItemPercent = lineAmount == decimal.Zero ? decimal.Zero : DiscountPerItemMoney * 100 / lineAmount;
                    DiscountString = DiscountPerItemMoney.ToString("C", CultureInfo.CurrentCulture);
                    break;
                case 2:
                    // For example, 12.5% of an 8.00 line gives 1.00, rounded to cents with
                    // midpoints away from zero.
                    DiscountPerItemMoney = Math.Round(lineAmount * DiscountPerItemPercent / 100, 2, MidpointRounding.AwayFromZero);
                    DiscountString = DiscountPerItemPercent.ToString("#,##0.00") + "%";
                    break;
                case 3:
                    DiscountEntirePercent = saleAmount == decimal.Zero ? decimal.Zero : DiscountEntireMoney * 100 / saleAmount;
                    DiscountString = DiscountEntireMoney.ToString("C", CultureInfo.CurrentCulture);
                    break;
                default:
                    DiscountEntireMoney = Math.Round(saleAmount * DiscountEntirePercent / 100, 2, MidpointRounding.AwayFromZero);
                    DiscountString = DiscountEntirePercent.ToString("#,##0.00") + "%";
                    break;
            }
            // Both money strings are refreshed in every mode, not just the chosen one.
            DiscountPerItemString = DiscountPerItemMoney.ToString("C", CultureInfo.CurrentCulture);
            DiscountEntireString = DiscountEntireMoney.ToString("C", CultureInfo.CurrentCulture);
            // The rate is kept only in per-line percent mode. In the other modes it is 0, so
            // CaculatorDiscountForItemModel keeps the fixed ItemDiscountValue instead of working
            // it out from a rate.
            item.ItemDiscountRate = DiscountSelectedItem.ID == 2 ? DiscountPerItemPercent : decimal.Zero;
            item.ItemDiscountValue = DiscountPerItemMoney;
        }

        /// <summary>
        /// OK on the discount popup: the chosen line takes its discount, every line the
        /// entire-sale percent.
        /// </summary>
        private void OKDiscount(object obj)
        {
            // The popup closes first, even when there is no line to apply to.
            popupShowDiscountVisible = false;
            if (ItemDiscountCurrent == null)
            {
                return;
            }
            // Matched by group, item and IsForceModifier, not by level; the first match wins, and
            // with no match only the entire-sale part below is applied.
            var chosen = ListSaleReceiptDetails.FirstOrDefault(o => o.GroupItemID == ItemDiscountCurrent.GroupItemID && o.ItemID == ItemDiscountCurrent.ItemID && o.IsForceModifier == ItemDiscountCurrent.IsForceModifier);
            if (chosen != null)
            {
                chosen.ItemDiscountRate = ItemDiscountCurrent.ItemDiscountRate;
                chosen.ItemDiscountValue = ItemDiscountCurrent.ItemDiscountValue;
            }
            // The entire-sale percent is applied even when no chosen line was found.
            TotalSaleDiscountPercent = DiscountEntirePercent;
            foreach (var line in ListSaleReceiptDetails.ToList())
            {
                // The line's own field gets the percent truncated to a whole number (12.5 becomes
                // 12), while CaculatorDiscountForItemModel uses the unrounded
                // TotalSaleDiscountPercent held on this view model.
                line.TotalSaleDiscountPercent = (int)TotalSaleDiscountPercent;
                CaculatorDiscountForItemModel(line);
                // The line total is worked after its discounts are updated, and the tax after the
                // total.
                line.TotalAmount = line.RegularPriceModify * line.Quantity - line.SumDiscountAmount;
                line.TotalTax = Calculator_TotalTaxForItem(line);
                UpdateItem(line);
            }
            UpdateTotaldetail();
        }

        private void OKNumberOfGuests(object obj)
        {
            popupShowNumberOfGuestVisible = false;
            // The "cancel" parameter closes the popup without committing; any other value, null
            // included, commits the count.
            if (obj?.ToString() == "cancel")
            {
                return;
            }
            NumberOfGuestsValue = NumberOfGuestsString;
            UpdateTotaldetail();
        }

        #endregion
    }
}
