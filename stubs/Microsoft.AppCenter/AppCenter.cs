// Stand-in for Microsoft.AppCenter (package not served here): the app starts App Center with an
// app secret and the services to use. Nothing is recorded, sent or checked.
using System;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        /// <summary>
        /// Accepts any secret and services and does nothing.
        /// </summary>
        public static void Start(string appSecret, params Type[] services)
        {
        }
    }
}
