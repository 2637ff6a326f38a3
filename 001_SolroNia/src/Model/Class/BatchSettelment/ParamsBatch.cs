/*
 * Groups the inputs of one transaction request: target address, tender and transaction type,
 * reference numbers, token and amounts. AmountPurchase and TipAmount are non-nullable decimals, so
 * unset values read as 0, not null.
 */
using SolroNia.Model.Class.BatchSettelment;

namespace SolroNia.Model.Class.BatchSettelment
{
    public class ParamsBatch
    {
        public string IPAddress { get; set; }
        public string TenderType { get; set; }
        public string TransType { get; set; }
        public string RefNo { get; set; }
        public decimal AmountPurchase { get; set; }
        public decimal TipAmount { get; set; }
        public string InvNum { get; set; }
        public string TransactionID { get; set; }
        public string OrigRefNum { get; set; }
        public string Token { get; set; }
        public string Forced { get; set; }
    }
}
