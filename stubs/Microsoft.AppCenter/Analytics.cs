// Stand-in for Microsoft.AppCenter.Analytics (package not served here): the app names the service
// in AppCenter.Start and tracks events. Nothing is recorded or sent.
namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name)
        {
        }
    }
}
