// Part of the stand-in for the POS back-end (which can't be had here): the "Global" facade
// (Services/Data/GlobalService.cs): the version handshake.
using PosServer.Wire;

namespace PosServer.Facades
{
    public static class GlobalFacade
    {
        public const string Name = "Global";

        public static void Register(Dispatcher dispatcher)
        {
            dispatcher.Add(Name, "sayHello", SayHello);
        }

        /// <summary>
        /// Version (Version = the app's AppSettings.Version) + Store. Reply: RootVersion
        /// {"Message":[{Version, Hello, VersionPOS}]} with the version this server expects;
        /// a different app version also gets an ERROR_TABLE row (VER0001).
        /// </summary>
        private static object SayHello(PosRequest request)
        {
            var data = request.Data;
            var appVersion = Cell.Int(request.FirstRow("Version"), "Version");
            lock (data.Sync)
            {
                var expected = data.Info.AppVersion;
                var matches = appVersion == expected;
                var reply = new Dictionary<string, object?>
                {
                    ["Message"] = new[]
                    {
                        new
                        {
                            Version = (int?)expected,
                            Hello = matches ? "Hello" : $"Version mismatch: app {appVersion?.ToString() ?? "(none)"}, server expects {expected}",
                            VersionPOS = data.Info.VersionPOS,
                        },
                    },
                };
                if (!matches)
                {
                    reply["ERROR_TABLE"] = Replies.Errors("VER0001", $"Version mismatch. App version {appVersion?.ToString() ?? "(none)"}, server expects {expected}");
                }
                return reply;
            }
        }
    }
}
