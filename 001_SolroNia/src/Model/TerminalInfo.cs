/*
 * Terminal settings keyed by MerchantID, so sqlite-net allows only one row per merchant. The row
 * holds the terminal's serial number and address, fee and discount amounts with their display
 * labels, and the workstation link.
 */
using SQLite;
namespace SolroNia.Model
{
    public class TerminalInfo
    {
        [PrimaryKey]
        public string MerchantID { get; set; }

        public string Serial { get; set; }

        public string IPAddress { get; set; }

        public decimal SVCFee { get; set; }

        public decimal CashDiscount { get; set; }

        public string SVCFeeLable { get; set; }

        public decimal MerchantFee { get; set; }

        public string MerchantFeeLable { get; set; }

        public string DepositAmountLable { get; set; }

        public bool IsUseTipInline { get; set; }

        public string WorkstationID { get; set; }

        public string WorkstationName { get; set; }
    }
}
