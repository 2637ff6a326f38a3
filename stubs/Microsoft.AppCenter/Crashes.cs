// Stand-in for Microsoft.AppCenter.Crashes (package not served here): the app names the service
// in AppCenter.Start and reports caught exceptions (also from its logger). Nothing is recorded
// or sent; the app's own log keeps the error.
using System;

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception)
        {
        }
    }
}
