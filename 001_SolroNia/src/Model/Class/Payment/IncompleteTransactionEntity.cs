using System;

namespace SolroNia.Model.Class.Payment
{
    /// <summary>
    /// A card sale the terminal did not finish, recorded so it can be found again: the
    /// TransactionDetailEntity fields that describe it (same names and types).
    /// </summary>
    public class IncompleteTransactionEntity
    {
        public string ID { get; set; }
        public DateTime Date { get; set; }
        public string TranType { get; set; }
        public string TenderType { get; set; }
        public string TranStatus { get; set; }
        public string RefNo { get; set; }
        public string InvoiceNo { get; set; }
        public string MerchantID { get; set; }
        public string RegisterID { get; set; }
        public string BatchID { get; set; }
        public decimal Amount { get; set; }
        public decimal Gratuity { get; set; }
        public decimal Total { get; set; }
        public string UserID { get; set; }
        public string Cashier { get; set; }
        public string WorkstationID { get; set; }
        public string WorkstationName { get; set; }
        public string TerminalName { get; set; }
        public string TableName { get; set; }
    }
}
