/*
 * Carries the table, sale receipt and table-name values of one broadcast message.
 */
namespace SolroNia.Model.Class.HubConnection
{
    public class ClsOnBroadCast
    {
        public string TableID { get; set; }
        public string SaleReceiptID { get; set; }
        public string TableNameAutoGetMenu { get; set; }
    }
}
