namespace SolroNia.Models
{
    /// <summary>
    /// The store this app works for: its ID, name and address lines for receipts.
    /// </summary>
    public class StoreModel
    {
        public string StoreID { get; set; }
        public string StoreName { get; set; }
        public string StoreStreet { get; set; }
        public string StoreCity { get; set; }
        public string StoreState { get; set; }
        public string StoreZipCode { get; set; }
        public string StorePhone1 { get; set; }
    }
}
