// Stand-in for Syncfusion's SyncfusionLicenseProvider (package not served here): the app
// registers its licence key at start-up; the stand-in controls need no licence, so the key is
// neither recorded nor checked.
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        public static void RegisterLicense(string licenseKey)
        {
        }
    }
}
