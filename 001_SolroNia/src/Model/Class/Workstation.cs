namespace SolroNia.Model.Class
{
    /// <summary>
    /// Workstation parameter of a request: the workstation, its store and how receipts are made.
    /// </summary>
    public class Workstation
    {
        public string WorkstationID { get; set; }
        public string StoreID { get; set; }
        public bool IsSaleReceiptFromOrder { get; set; }
        /// <summary>
        /// Sent as text, not as a bool.
        /// </summary>
        public string IsRemoteStore { get; set; }
    }
}
