using System;

namespace SolroNia.Model
{
    /// <summary>
    /// Receipt line as sent to and read from the server: the item, its group, quantities, prices,
    /// discounts, tax, hold state and comp/split flags. The server matches the columns by name.
    /// </summary>
    public class SaleReceiptDetails
    {
        public string SaleReceiptDetailID { get; set; }
        public string SaleReceiptID { get; set; }
        public string ItemID { get; set; }
        /// <summary>
        /// Groups an item with its modifiers.
        /// </summary>
        public string GroupID { get; set; }
        public int Range { get; set; }
        public int PartIndex { get; set; }
        public int? Indent { get; set; }
        public string Description { get; set; }
        public string Description2 { get; set; }
        public string Description3 { get; set; }
        public string Lookup_Code { get; set; }
        public string Size { get; set; }
        /// <summary>
        /// "P" for an item, "p" for a modifier, empty for an item without modifiers.
        /// </summary>
        public string PriceInitial { get; set; }
        /// <summary>
        /// "F" when the group has forced modifiers.
        /// </summary>
        public string Attribute { get; set; }
        public string Comments { get; set; }
        public string LastModifyTime { get; set; }
        public int ModifyStatus { get; set; }
        /// <summary>
        /// 0 normal, 1 held.
        /// </summary>
        public int Status { get; set; }
        public DateTime? HoldDateTime { get; set; }
        public int? HoldMinutes { get; set; }
        public bool IsDeleted { get; set; }
        public bool InventoryUpdatable { get; set; }
        public bool isToGo { get; set; }
        public bool OldIsToGo { get; set; }

        public decimal Quantity { get; set; }
        public decimal QtyPerItem { get; set; }
        public decimal QuantitySold { get; set; }
        public decimal Price { get; set; }
        public decimal ItemUnitCost { get; set; }
        public decimal ExtendedPrice { get; set; }
        public double MarkDown { get; set; }
        public decimal CommissionValue { get; set; }
        public string SalePersonID { get; set; }
        public string EmployeeID { get; set; }
        public string EmployeeName { get; set; }
        public string RefeSale { get; set; }
        public string ReturnCode { get; set; }

        public bool Taxable { get; set; }
        public string TaxCodeID { get; set; }
        public string TaxCodeIDFullService { get; set; }
        public decimal TaxRate { get; set; }
        public decimal TaxAmount { get; set; }
        public int TaxMethod { get; set; }

        public int DiscountCode { get; set; }
        public decimal DiscountPercent { get; set; }
        public decimal DiscountAmount { get; set; }
        public decimal ItemDiscountRate { get; set; }
        public decimal ItemDiscountValue { get; set; }
        public decimal OldItemDiscountAmount { get; set; }
        public int TotalSaleDiscountPercent { get; set; }
        public decimal TotalSaleDiscountAmount { get; set; }
        public decimal TotalSaleDiscountAmountBySystem { get; set; }
        public decimal TotalSaleDiscountAmountByCustomer { get; set; }
        public decimal TotalSaleDiscountPercentByCustomer { get; set; }
        public decimal ServiceFeeAmount { get; set; }
        public decimal ServiceFeePercent { get; set; }

        public bool IsCompItem { get; set; }
        public string EmployeeIDComp { get; set; }
        public string EmployeeNameCOMP { get; set; }
        public bool IsSplitItems { get; set; }
        public bool IsModifierCombine { get; set; }
        public bool IsOverwritePrintModifier { get; set; }
    }
}
