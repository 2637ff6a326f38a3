namespace SolroNia.Model
{
    /// <summary>
    /// Payment-method information of a receipt; only the card transaction type is read.
    /// </summary>
    public class PaymentMethodDetail
    {
        public string CreditCardTransactionType { get; set; }
    }
}
