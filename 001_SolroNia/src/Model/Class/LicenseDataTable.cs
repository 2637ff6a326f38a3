namespace SolroNia.Model.Class
{
    /// <summary>
    /// Licence check parameter: the device, its store and the product.
    /// </summary>
    public class LicenseDataTable
    {
        public string DeviceID { get; set; }
        public string DeviceName { get; set; }
        public string StoreID { get; set; }
        public int ProductID { get; set; }
    }
}
