namespace SolroNia.Model.Class.Payment
{
    /// <summary>
    /// A card transaction as the payment service returns it: result, card, amounts and
    /// references. Amounts are nullable because the reply may leave them out.
    /// </summary>
    public class TransactionDetail
    {
        public string ID { get; set; }
        public string Number { get; set; }
        public string OrderID { get; set; }
        public string TranType { get; set; }
        public string TenderType { get; set; }
        public string TranStatus { get; set; }
        public string Result { get; set; }
        public string ReturnCode { get; set; }
        public string TextResponse { get; set; }
        public string Description { get; set; }
        public string CardNumber { get; set; }
        public string CustomerName { get; set; }
        public string CCEntry { get; set; }
        public string AuthCode { get; set; }
        public string RefNo { get; set; }
        public string InvNum { get; set; }
        public string BankTransactionID { get; set; }
        public decimal? AuthorizeAmount { get; set; }
        public decimal? Amount { get; set; }
        public decimal? Gratuity { get; set; }
        public decimal? Total { get; set; }
    }
}
