/*
 * Carries the outcome of one batch close: identifying and result strings, the host's code and
 * response text, and a count plus an amount for each of credit, debit and EBT. Every count and
 * amount is nullable, so an absent figure stays null.
 */
namespace SolroNia.Model.Class.BatchSettelment
{
    public class BatchInfo
    {
        public string BatchNum { get; set; }
        public string ResultCode { get; set; }

        public string MerchantID { get; set; }

        public int? CreditCount { get; set; }

        public decimal? CreditAmount { get; set; }

        public int? DebitCount { get; set; }

        public decimal? DebitAmount { get; set; }

        public int? EBTCount { get; set; }

        public decimal? EBTAmount { get; set; }

        public string Message { get; set; }

        public string AuthCode { get; set; }

        public string HostCode { get; set; }

        public string HostResponse { get; set; }
    }
}
