// Part of the stand-in for the POS back-end (which can't be had here): the "AutoSendMesssage"
// facade (Services/Data/AutoSendMesssageService.cs; spelling as sent): version counters of the
// master-data tables, compared by the app to decide whether the menu must be downloaded again.
using PosServer.Data;
using PosServer.Wire;

namespace PosServer.Facades
{
    public static class AutoSendMesssageFacade
    {
        public const string Name = "AutoSendMesssage";

        public static void Register(Dispatcher dispatcher)
        {
            dispatcher.Add(Name, "findAutoSendMesssageAll", FindAll);
        }

        /// <summary>
        /// Session table (name left to the client's converter) + Store. Reply:
        /// {"AutoSendMesssage":[{TableName, Version}]}.
        /// </summary>
        private static object FindAll(PosRequest request)
        {
            var data = request.Data;
            lock (data.Sync)
            {
                var store = data.ResolveStore(request, out var requestedStore);
                if (store == null)
                {
                    return new Dictionary<string, object?>
                    {
                        ["AutoSendMesssage"] = new List<AutoSendMesssage>(),
                        ["ERROR_TABLE"] = PosStore.UnknownStore(requestedStore),
                    };
                }
                return new Dictionary<string, object?>
                {
                    ["AutoSendMesssage"] = data.TableVersions
                        .Select(v => new AutoSendMesssage { TableName = v.TableName, Version = v.Version })
                        .ToList(),
                };
            }
        }
    }
}
