using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using SolroNia.Model.CustomObject;
using SolroNia.ObjectStatic;
using SolroNia.Utility.Enum;
using Xamarin.Forms;

namespace SolroNia.Model
{
    /// <summary>
    /// A menu item or a sale line: the catalog item, its group and modifiers, quantity, prices,
    /// discounts, tax, service charge, hold state and display state. Displayed values raise
    /// PropertyChanged because lists show them and they change in place.
    /// </summary>
    public class ItemViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void SetProperty<T>(ref T field, T value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            field = value;
            OnPropertyChanged(propertyName);
        }

        #region Item

        public string ItemID { get; set; }

        private string _ItemName;
        public string ItemName
        {
            get { return _ItemName; }
            set { SetProperty(ref _ItemName, value); }
        }

        private string _ItemNameModify;
        /// <summary>
        /// The name as shown and sent for this line; starts as ItemName and may be edited.
        /// </summary>
        public string ItemNameModify
        {
            get { return _ItemNameModify; }
            set
            {
                SetProperty(ref _ItemNameModify, value);
                OnPropertyChanged("ItemNameModifyView");
            }
        }

        /// <summary>
        /// The name on a receipt line: a modifier line is indented under its item.
        /// </summary>
        public string ItemNameModifyView
        {
            get { return IsItemGroup ? _ItemNameModify : "   " + _ItemNameModify; }
        }

        public int DepartmentID { get; set; }
        public int DeptDeptID { get; set; }
        public string ItemTypeCode { get; set; }
        public string ShortDescription { get; set; }
        public string DetailDescription { get; set; }
        public string UseImageByType { get; set; }
        public string UrlDetailImage { get; set; }
        public bool VisibleImageItem { get; set; }
        public bool IsVisible { get; set; }

        private string _UrlImage;
        public string UrlImage
        {
            get { return _UrlImage; }
            set
            {
                SetProperty(ref _UrlImage, value);
                OnPropertyChanged("UrlItemImage");
            }
        }

        /// <summary>
        /// The menu tiles' name for UrlImage.
        /// </summary>
        public string UrlItemImage
        {
            get { return _UrlImage; }
        }

        private bool _VisibleItemImage;
        public bool VisibleItemImage
        {
            get { return _VisibleItemImage; }
            set
            {
                SetProperty(ref _VisibleItemImage, value);
                OnPropertyChanged("UnVisibleItemImage");
            }
        }

        /// <summary>
        /// A menu tile without its picture shows the item's name in its place.
        /// </summary>
        public bool UnVisibleItemImage
        {
            get { return !_VisibleItemImage; }
        }

        private string _BackgroundColor;
        /// <summary>
        /// Tile colour as text (for example "#FF0000"); null means transparent.
        /// </summary>
        public string BackgroundColor
        {
            get { return _BackgroundColor; }
            set { SetProperty(ref _BackgroundColor, value); }
        }

        public string ForceModifierTemplateID { get; set; }

        /// <summary>
        /// JSON list of ForcedModifier rows for this item: the ForcedModifier text of its
        /// ForceModifierTemplates row, else the catalog item's own ForcedModifier; null when it has
        /// none.
        /// </summary>
        public string ForcedModifierTypeJson
        {
            get
            {
                string json = null;
                if (!string.IsNullOrEmpty(ForceModifierTemplateID))
                {
                    json = QOrderDBStatic.ListAllForceModifierTemplates?
                        .FirstOrDefault(o => o.ForceModifierTemplateID == ForceModifierTemplateID)?.ForcedModifier;
                }
                return string.IsNullOrEmpty(json) ? CatalogItem?.ForcedModifier : json;
            }
        }

        /// <summary>
        /// The cached catalog row of ItemID, source of the per-channel tax codes.
        /// </summary>
        private Item CatalogItem
        {
            get { return QOrderDBStatic.ListAllItem?.FirstOrDefault(o => o.ItemID == ItemID); }
        }

        #endregion

        #region Line and group

        public string SaleReceiptDetailID { get; set; }

        /// <summary>
        /// Shared by an item line and its modifier lines.
        /// </summary>
        public string GroupItemID { get; set; }

        /// <summary>
        /// The group the line belongs to (its GroupItemID), so an item line and its modifier lines
        /// have the same MainItem.
        /// </summary>
        public string MainItem
        {
            get { return GroupItemID; }
        }

        public string LevelID { get; set; }
        public string GroupTitleHeader { get; set; }

        private string _PriceInitial;
        /// <summary>
        /// "P" for an item line, "p" for a modifier line, empty for an item line without
        /// modifiers.
        /// </summary>
        public string PriceInitial
        {
            get { return _PriceInitial; }
            set
            {
                SetProperty(ref _PriceInitial, value);
                OnPropertyChanged("IsItemGroup");
                OnPropertyChanged("IsForceModifier");
            }
        }

        /// <summary>
        /// True for an item line (the head of its group), false for a modifier line ("p").
        /// </summary>
        public bool IsItemGroup
        {
            get { return _PriceInitial != "p"; }
        }

        private string _Attribute;
        /// <summary>
        /// "F" on a forced-modifier line and on an item line whose group has forced modifiers.
        /// </summary>
        public string Attribute
        {
            get { return _Attribute; }
            set
            {
                SetProperty(ref _Attribute, value);
                OnPropertyChanged("IsForceModifier");
            }
        }

        /// <summary>
        /// True for a forced-modifier line: a modifier line ("p") with Attribute "F".
        /// </summary>
        public bool IsForceModifier
        {
            get { return _Attribute == "F" && _PriceInitial == "p"; }
        }

        public bool IsForceModifierWhenRecall { get; set; }
        public bool ModifierSelected { get; set; }
        public bool IsModifierCombine { get; set; }
        public bool IsOverwritePrintModifier { get; set; }
        public bool IsExistsReceipt { get; set; }
        public bool IsSelfOrder { get; set; }
        public bool IsSplitItems { get; set; }
        public bool IsCompItem { get; set; }
        public string EmployeeIDComp { get; set; }
        public string EmployeeNameCOMP { get; set; }
        public string ReturnCode { get; set; }
        public string Comments { get; set; }

        public ObservableCollection<SubItemViewModel> SubItemViewModels { get; set; }
        public ObservableCollection<SubItemViewModel> SubItemModifierViewModels { get; set; }
        public ObservableCollection<SubItemViewModel> SubItemForcedModifierViewModels { get; set; }

        #endregion

        #region Quantity and price

        private decimal _Quantity;
        public decimal Quantity
        {
            get { return _Quantity; }
            set { SetProperty(ref _Quantity, value); }
        }

        /// <summary>
        /// The quantity already on the stored receipt when the line was recalled.
        /// </summary>
        public decimal QuantityExistsReceipt { get; set; }

        private decimal _QuantityForceModifier;
        /// <summary>
        /// On a modifier line: how many go with one of the parent item.
        /// </summary>
        public decimal QuantityForceModifier
        {
            get { return _QuantityForceModifier; }
            set { SetProperty(ref _QuantityForceModifier, value); }
        }

        private decimal _RegularPrice;
        public decimal RegularPrice
        {
            get { return _RegularPrice; }
            set { SetProperty(ref _RegularPrice, value); }
        }

        private decimal _RegularPriceModify;
        /// <summary>
        /// The unit price used for this line; starts as RegularPrice and may be edited.
        /// </summary>
        public decimal RegularPriceModify
        {
            get { return _RegularPriceModify; }
            set { SetProperty(ref _RegularPriceModify, value); }
        }

        private bool _ChangePrice;
        public bool ChangePrice
        {
            get { return _ChangePrice; }
            set { SetProperty(ref _ChangePrice, value); }
        }

        public decimal ItemDiscountRate { get; set; }
        public decimal ItemDiscountValue { get; set; }
        public int TotalSaleDiscountPercent { get; set; }
        public decimal TotalSaleDiscountAmount { get; set; }

        /// <summary>
        /// The line's discount: the item discount plus the sale-wide discount (the callers keep one
        /// of them at zero).
        /// </summary>
        public decimal SumDiscountAmount
        {
            get { return ItemDiscountValue + TotalSaleDiscountAmount; }
        }

        private decimal _TotalAmount;
        public decimal TotalAmount
        {
            get { return _TotalAmount; }
            set { SetProperty(ref _TotalAmount, value); }
        }

        public decimal ExtraFeeAmountForItem { get; set; }
        public Guid ServiceChargeTemplateID { get; set; }
        /// <summary>
        /// 1 = fixed amount per unit, otherwise a percent of the line.
        /// </summary>
        public int ServiceChargeTypeForItems { get; set; }
        public decimal ServiceChargeValueForItems { get; set; }

        #endregion

        #region Tax

        public bool Taxable { get; set; }
        public string TaxCodeID { get; set; }
        public decimal TaxRate { get; set; }

        private decimal _TotalTax;
        public decimal TotalTax
        {
            get { return _TotalTax; }
            set { SetProperty(ref _TotalTax, value); }
        }

        /// <summary>
        /// The line's tax as summed into the ticket's tax (TotalTax).
        /// </summary>
        public decimal TotalTaxDetail
        {
            get { return TotalTax; }
        }

        /// <summary>
        /// Tax code per order channel, read from the catalog item; GoTo (take-away without a
        /// table) uses the item's default TaxCodeID.
        /// </summary>
        public string TaxCodeIDGoTo
        {
            get { return CatalogItem?.TaxCodeID; }
        }

        public string TaxCodeIDFullService
        {
            get { return CatalogItem?.TaxCodeIDFullService; }
        }

        public string TaxCodeIDDoorDash
        {
            get { return CatalogItem?.TaxCodeIDDoorDash; }
        }

        public string TaxCodeIDGrubHub
        {
            get { return CatalogItem?.TaxCodeIDGrubHub; }
        }

        public string TaxCodeIDUberEat
        {
            get { return CatalogItem?.TaxCodeIDUberEat; }
        }

        public string TaxCodeIDDelivery
        {
            get { return CatalogItem?.TaxCodeIDDelivery; }
        }

        public string TaxCodeIDPostmates
        {
            get { return CatalogItem?.TaxCodeIDPostmates; }
        }

        public string TaxCodeIDBento
        {
            get { return CatalogItem?.TaxCodeIDBento; }
        }

        public string TaxCodeIDBentocart
        {
            get { return CatalogItem?.TaxCodeIDBentocart; }
        }

        public string TaxCodeIDFuantuan
        {
            get { return CatalogItem?.TaxCodeIDFuantuan; }
        }

        public string TaxCodeIDTock
        {
            get { return CatalogItem?.TaxCodeIDTock; }
        }

        public string TaxCodeIDTuango
        {
            get { return CatalogItem?.TaxCodeIDTuango; }
        }

        public string TaxCodeIDWalkin
        {
            get { return CatalogItem?.TaxCodeIDWalkin; }
        }

        #endregion

        #region Hold and display state

        private int _Status;
        /// <summary>
        /// eItemStatus value: 0 normal, 1 held (2 only while picking a released line's colour).
        /// </summary>
        public int Status
        {
            get { return _Status; }
            set { SetProperty(ref _Status, value); }
        }

        public DateTime ItemHoldDateTime { get; set; }
        public int ItemHoldMinutes { get; set; }

        private string _TemplateNameForHold;
        /// <summary>
        /// Line text of the hold list, for example "Burger (Cheese, Bacon)".
        /// </summary>
        public string TemplateNameForHold
        {
            get { return _TemplateNameForHold; }
            set { SetProperty(ref _TemplateNameForHold, value); }
        }

        private Color _BackgroundColorItem;
        public Color BackgroundColorItem
        {
            get { return _BackgroundColorItem; }
            set { SetProperty(ref _BackgroundColorItem, value); }
        }

        private bool _IsChoose;
        public bool IsChoose
        {
            get { return _IsChoose; }
            set { SetProperty(ref _IsChoose, value); }
        }

        private Color _ColorIsChoose;
        public Color ColorIsChoose
        {
            get { return _ColorIsChoose; }
            set { SetProperty(ref _ColorIsChoose, value); }
        }

        private bool _VisibleImageMinus;
        public bool VisibleImageMinus
        {
            get { return _VisibleImageMinus; }
            set { SetProperty(ref _VisibleImageMinus, value); }
        }

        private bool _VisibleQuantity;
        public bool VisibleQuantity
        {
            get { return _VisibleQuantity; }
            set { SetProperty(ref _VisibleQuantity, value); }
        }

        /// <summary>
        /// Row colour for the line's status: the hold colour (App.xaml HoldBackColor) for a held
        /// line, transparent otherwise.
        /// </summary>
        public Color SetBackgroundColorItem()
        {
            return _Status == eItemStatus.Hold ? Color.FromHex("#24C2CB") : Color.Transparent;
        }

        /// <summary>
        /// Colours a line of the hold list after its status.
        /// </summary>
        public void SetBackgroundColorForHoldItem()
        {
            BackgroundColorItem = SetBackgroundColorItem();
        }

        #endregion

        /// <summary>
        /// A copy of the field values; the copy shares the modifier collections and has no
        /// PropertyChanged subscribers.
        /// </summary>
        public ItemViewModel ShallowCopy()
        {
            var copy = (ItemViewModel)this.MemberwiseClone();
            copy.PropertyChanged = null;
            return copy;
        }
    }
}
