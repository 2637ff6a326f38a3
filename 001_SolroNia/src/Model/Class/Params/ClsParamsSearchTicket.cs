/*
 * Holds ticket search filters: store, receipt type, employee and table as strings, plus four flags
 * that are false when unset.
 */
namespace SolroNia.Model.Class.Params
{
    public class ClsParamsSearchTicket
    {
        public string StoreID { get; set; }
        public string SaleReceiptType { get; set; }
        public string EmployeeID { get; set; }
        public string TableID { get; set; }
        public bool MultiSales { get; set; }
        public bool CheckAll { get; set; }
        public bool IsPOS { get; set; }
        public bool IsSOrder { get; set; }
    }
}
