namespace SolroNia.Model
{
    /// <summary>
    /// One payment line of a receipt: method, amounts, tip, fees and the card transaction.
    /// </summary>
    public class SaleReceiptPaymentDetail
    {
        /// <summary>
        /// 0 or below for a row the server has not saved yet.
        /// </summary>
        public int SaleReceiptPaymentDetailID { get; set; }
        public int PaymentMethodID { get; set; }
        public string PaymentMethodName { get; set; }
        public int CurrencyID { get; set; }
        public decimal AmountTendered { get; set; }
        public decimal Gratuity { get; set; }
        public decimal CashDiscountAmount { get; set; }
        public decimal MerchantFee { get; set; }
        public decimal MerchantFeeForTip { get; set; }
        public decimal SVCFeeAmount { get; set; }
        public decimal SVCFeeForGratuity { get; set; }
        public string CardHolderName { get; set; }
        public string CreditCardAuthCode { get; set; }
        public string CreditCardTransactionID { get; set; }
        public string CreditCardTransactionNumber { get; set; }
        public string CreditCardTransactionCardNumber { get; set; }
        public string CreditCardTransactionRefNo { get; set; }
        public string CreditCardTransactionType { get; set; }
    }
}
