/*
 * Flat record of one workstation's settings, with no logic of its own; every field is a plain
 * auto-property.
 */
namespace SolroNia.Models
{
    /// <summary>
    /// The workstation record as the server keeps it: names, printer, table and card terminal.
    /// </summary>
    public class WorkstationModel
    {
        public string WorkstationID { get; set; }
        public string WorkstationCode { get; set; }
        public string WorkstationName { get; set; }
        public string Description { get; set; }
        public string IPAddress { get; set; }
        public string Printer1Name { get; set; }
        public bool IsUsed { get; set; }
        public string StoreID { get; set; }
        public bool UsingTable { get; set; }
        /// <summary>
        /// TableID is text, the same type as the key of cached Table rows; UsingTable is a separate
        /// flag, so nothing here ties the two together.
        /// </summary>
        public string TableID { get; set; }
        public string TerminalDetailID { get; set; }
        public bool IsCredit { get; set; }
        public string MerchantID { get; set; }
        public string SerialNumber { get; set; }
        public string TerminalIPAddress { get; set; }
        public bool IsUseCreditCardVitural { get; set; }
    }
}
