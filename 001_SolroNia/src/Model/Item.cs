/*
 * Defines two plain data shapes: Item, a menu item row whose properties sqlite-net maps to table
 * columns keyed by ItemID, and ImageItem, a set of string slots with one pair per ordering
 * channel. Neither type has logic, and values are stored and returned exactly as assigned, so any
 * defaulting or validation happens in the code that fills them.
 */
using System;
using SQLite;

namespace SolroNia.Model
{
    public class Item
    {
        /// <summary>
        /// sqlite-net uses ItemID as the table's primary key, so two rows with the same ID cannot
        /// coexist in the table.
        /// </summary>
        [PrimaryKey]
        public string ItemID { get; set; }

        public string TaxCodeID { get; set; }

        public     int DepartmentID { get; set; }

        public string Description1 { get; set; }

        public string Description2 { get; set; }

        public string Description3 { get; set; }

        public string LookupCode { get; set; }

        public bool    Taxable { get; set; }

        /// <summary>
        /// Prices and cost use decimal, which keeps exact cents in money arithmetic instead of
        /// binary floating-point rounding.
        /// </summary>
        public decimal RegularPrice          { get; set; }
      
        public string ItemName { get; set; }
        public decimal ItemCost { get; set; }
        public int DeptDeptID { get; set; }
        public DateTime DateCreated { get; set; }

        public int ItemOrder { get; set; }

        public string ForcedModifier { get; set; }

        public string ShortDescription { get; set; }

        public string TaxCodeIDFullService { get; set; }

        public bool ChangePrice { get; set; }

        public bool IsDefault { get; set; }

        public string DetailDescription { get; set; }

        public string ForceModifierTemplateID { get; set; }

        public int CategoryRange { get; set; }

        public int CategoryVisible { get; set; }

        public string Image { get; set; }

        public string BackgroundColor { get; set; }

        /// <summary>
        /// Nullable types here and below let a stored value be absent, which differs from zero,
        /// false or an empty GUID, so readers must handle null before using them.
        /// </summary>
        public int? Indent { get; set; }

        public string ItemTypeCode { get; set; }

        public string DetailImage { get; set; }

        public bool IsVisible { get; set; }

        public Guid? ServiceChargeTemplateID { get; set; }

        public int? ServiceChargeTypeForItems { get; set; }

        public decimal? ServiceChargeValueForItems { get; set; }

        /// <summary>
        /// Each of these per-channel tax code IDs is stored on its own as a string, and nothing
        /// here links them to TaxCodeID or TaxCodeIDFullService or checks that they exist.
        /// </summary>
        public string TaxCodeIDDoorDash { get; set; }

        public string TaxCodeIDGrubHub { get; set; }

        public string TaxCodeIDUberEat { get; set; }

        public string TaxCodeIDDelivery { get; set; }
        public string TaxCodeIDPostmates { get; set; }
        public string TaxCodeIDBento { get; set; }
        public string TaxCodeIDBentocart { get; set; }
        public string TaxCodeIDFuantuan { get; set; }
        public string TaxCodeIDTock { get; set; }
        public string TaxCodeIDTuango { get; set; }

        public string TaxCodeIDWalkin { get; set; }

        public string UseImageByType { get; set; }
        public string VisibleImgButton { get; set; }
        public string VisibleImgDetail { get; set; }

        public bool? IsModifierCombine { get; set; }
        public bool? IsOverwritePrintModifier { get; set; }
    }
    /// <summary>
    /// Each channel has a list image property and a matching Detail property, and the explicit
    /// backing fields behave exactly like auto-properties, with no checks on set.
    /// </summary>
    public class ImageItem
    {
        private string _POS;

        public string POS
        {
            get => _POS;
            set => _POS = value;
        }
        private string _SOrder;

        public string SOrder
        {
            get => _SOrder;
            set => _SOrder = value;
        }
        private string _QOrder;

        public string QOrder
        {
            get => _QOrder;
            set => _QOrder = value;
        }

        private string _OnlineApps;

        public string OnlineApps
        {
            get => _OnlineApps;
            set => _OnlineApps = value;
        }
        private string _PhoneApp;

        public string PhoneApp
        {
            get => _PhoneApp;
            set => _PhoneApp = value;
        }
        private string _SOrderDetail;

        public string SOrderDetail
        {
            get => _SOrderDetail;
            set => _SOrderDetail = value;
        }
        private string _QOrderDetail;

        public string QOrderDetail
        {
            get => _QOrderDetail;
            set => _QOrderDetail = value;
        }
        private string _OnlineAppsDetail;

        public string OnlineAppsDetail
        {
            get => _OnlineAppsDetail;
            set => _OnlineAppsDetail = value;
        }
        private string _PhoneAppDetail;

        public string PhoneAppDetail
        {
            get => _PhoneAppDetail;
            set => _PhoneAppDetail = value;
        }
    }
}
