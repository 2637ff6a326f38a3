namespace SolroNia.Model.Class
{
    /// <summary>
    /// Licence-key request sent as JSON: the product and the device asking for the key.
    /// </summary>
    public class LicenseModel
    {
        /// <summary>
        /// Names as in LicenseDataTable (guess; the request is only built, never read back).
        /// </summary>
        public int ProductID { get; set; }
        public string DeviceID { get; set; }

        public LicenseModel(int productID, string deviceID)
        {
            ProductID = productID;
            DeviceID = deviceID;
        }
    }
}
