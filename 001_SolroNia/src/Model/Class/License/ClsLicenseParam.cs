/*
 * Groups a license key and software code with the store's name, address and phone.
 */
namespace SolroNia.Model.Class.License
{
    public class ClsLicenseParam
    {
        public string LicenseKey { get; set; }
        public string SoftwareCode { get; set; }
        public string StoreName { get; set; }
        public string Address { get; set; }
        public string Phone { get; set; }
    }
}
