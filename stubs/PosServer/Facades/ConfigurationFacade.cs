// Part of the stand-in for the POS back-end (which can't be had here): the "ConfigurationFacade"
// facade (Services/Data/ConfigurationService.cs, sent with NewProcessRequestServer): stores and
// card terminals.
using PosServer.Data;
using PosServer.Wire;

namespace PosServer.Facades
{
    public static class ConfigurationFacade
    {
        public const string Name = "ConfigurationFacade";

        public static void Register(Dispatcher dispatcher)
        {
            dispatcher.Add(Name, "LoadStoreListForTransferSlip", LoadStoreList);
            dispatcher.Add(Name, "GetListTerminal", GetListTerminal);
        }

        /// <summary>
        /// No parameters. Reply: RootModel with Stores; the client makes Stores[0] its current
        /// store and echoes that row back in every "Store" table.
        /// </summary>
        private static object LoadStoreList(PosRequest request)
        {
            var data = request.Data;
            lock (data.Sync)
            {
                return new Dictionary<string, object?>
                {
                    ["Stores"] = data.Stores.ToList(),
                };
            }
        }

        /// <summary>
        /// No parameters. Reply: RootResult with TerminalDetails — every card terminal with the
        /// workstation it is paired with.
        /// </summary>
        private static object GetListTerminal(PosRequest request)
        {
            var data = request.Data;
            lock (data.Sync)
            {
                return new Dictionary<string, object?>
                {
                    ["TerminalDetails"] = data.TerminalDetails.Select(data.TerminalReply).ToList(),
                };
            }
        }
    }
}
