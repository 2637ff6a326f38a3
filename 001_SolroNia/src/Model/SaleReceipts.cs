/*
 * Plain property bag for one receipt header with no logic of its own; because the server pairs
 * columns with property names, renaming or retyping a property changes what the server receives.
 * Money fields are decimal, so base-10 amounts stay exact: 0.10 + 0.20 is exactly 0.30, which a
 * double would not give.
 */
namespace SolroNia.Model
{
    /// <summary>
    /// Receipt (ticket) header as sent to and read from the server: identity, status, people,
    /// table and customer, totals, fees, discounts and open-tab data. The server matches the
    /// columns by name.
    /// </summary>
    public class SaleReceipts
    {
        public string SaleReceiptID { get; set; }
        public string SaleReceiptNumber { get; set; }
        public string InvoiceNum { get; set; }
        public string RefNo { get; set; }
        public string RefSaleReceiptID { get; set; }
        public string ReturnCode { get; set; }
        public int Version { get; set; }
        public string TransactionStatusID { get; set; }
        public string TransactionStatusName { get; set; }
        /// <summary>
        /// IsOpen and IsHold are separate flags beside the status text fields, so nothing here
        /// keeps them consistent with TransactionStatusID.
        /// </summary>
        public bool IsOpen { get; set; }
        public bool IsHold { get; set; }
        public bool IsPrintKitchen { get; set; }
        public int SaleReceiptType { get; set; }
        public int SaleTypeID { get; set; }
        public string SaleTypeName { get; set; }
        public int TicketType { get; set; }

        /// <summary>
        /// Dates are sent as text in the device's format.
        /// </summary>
        public string DateCreated { get; set; }
        /// <summary>
        /// These three dates are text as well, so reading them back as DateTime depends on the same
        /// device format as DateCreated.
        /// </summary>
        public string StartDate { get; set; }
        public string SalesOrderShipDate { get; set; }
        public string SalesOrderCancelDate { get; set; }

        public string StoreID { get; set; }
        public string WorkstationID { get; set; }
        public string WorkstationCode { get; set; }
        public string WorkstationName { get; set; }
        public string ShiftID { get; set; }
        public int CashierID { get; set; }
        /// <summary>
        /// EmployeePaidID is nullable and can carry no value at all, unlike CashierID, which reads
        /// 0 when never set.
        /// </summary>
        public int? EmployeePaidID { get; set; }
        public string EmployeeName { get; set; }
        public string LoginName { get; set; }
        /// <summary>
        /// ';'-separated employee IDs, for example ";3;5;".
        /// </summary>
        public string EmployeeList { get; set; }

        public string TableID { get; set; }
        public int GuestsNum { get; set; }
        public int GuestsNumOld { get; set; }
        public string Comments { get; set; }
        public string CustomerID { get; set; }
        public string CustomerInfo { get; set; }
        public string CustomerName { get; set; }
        public string CurrentCustomerName { get; set; }
        public int PriceLevel { get; set; }
        public string PriceLevelName { get; set; }
        public string ShippingID { get; set; }

        /// <summary>
        /// The quantities are decimal rather than int, so fractional amounts such as 1.5 can be
        /// carried.
        /// </summary>
        public decimal TotalQuantity { get; set; }
        public decimal SoldQuantity { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal TaxAmount { get; set; }
        public decimal PaidAmount { get; set; }
        /// <summary>
        /// Balance is stored, not computed from TotalAmount and PaidAmount, so code that changes
        /// either total has to set it too.
        /// </summary>
        public decimal Balance { get; set; }
        public decimal DebitAmount { get; set; }
        public decimal ClearDebitAmount { get; set; }
        public decimal DepositAmount { get; set; }
        public decimal DepositPaid { get; set; }

        public int DiscountType { get; set; }
        /// <summary>
        /// The discount is held both as an amount and as a percent; nothing here derives one from
        /// the other.
        /// </summary>
        public decimal GlobalDiscountAmount { get; set; }
        public decimal GlobalDiscountPercent { get; set; }
        public decimal TotalDiscountAmount { get; set; }

        /// <summary>
        /// Most fees below come as a rate or amount plus its own tax amount, each stored
        /// separately; adding them up is left to the code that fills the receipt.
        /// </summary>
        public decimal ServiceFee { get; set; }
        public decimal ServiceFeePercent { get; set; }
        public decimal ServiceFeeTaxAmount { get; set; }
        public decimal ServiceChargeTaxRate { get; set; }
        public decimal ServiceChargeTaxAmount { get; set; }
        public decimal AreaFee { get; set; }
        public decimal AreaFeeAmount { get; set; }
        public decimal AreaFeeTaxAmount { get; set; }
        public decimal PartyServiceFee { get; set; }
        public decimal PartyServiceFeeAmount { get; set; }
        public decimal PartyServiceFeeTaxAmount { get; set; }
        public decimal ExtraFeeAmount { get; set; }
        public decimal ExtraFeeTaxAmount { get; set; }
        public decimal AutoGratuityPercent { get; set; }
        public decimal AutoGratuityAmount { get; set; }
        public decimal AutoGratuityTaxAmount { get; set; }
        public decimal SalesOrderFee { get; set; }
        public decimal SVCFeePercent { get; set; }
        public decimal SVCFeeAmount { get; set; }
        public decimal SVCFeePaidAmount { get; set; }
        public decimal CashDiscountPercent { get; set; }
        public decimal CashDiscountAmount { get; set; }
        public decimal CashDiscountPaidAmount { get; set; }

        /// <summary>
        /// The open-tab fields are independent of IsOpenTab here; nothing clears them when the flag
        /// is false.
        /// </summary>
        public bool IsOpenTab { get; set; }
        public string OpenTabCreditCardTransactionID { get; set; }
        public string OpenTabCardNumber { get; set; }
        public string OpenTabCustomer { get; set; }
        public decimal OpenTabAmount { get; set; }
    }
}
