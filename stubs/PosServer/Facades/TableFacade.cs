// Part of the stand-in for the POS back-end (which can't be had here): the "Table" facade
// (Services/Data/TableService.cs, FullService.FindTableByAreaId): the tables of the dining
// areas with their live status (PosStore.LiveTable; setTableStatus is in ReceiptFacade.cs).
using PosServer.Data;
using PosServer.Wire;

namespace PosServer.Facades
{
    public static class TableFacade
    {
        public const string Name = "Table";

        public static void Register(Dispatcher dispatcher)
        {
            dispatcher.Add(Name, "findTableAll", FindAll);
            dispatcher.Add(Name, "findTableByAreaId", FindByAreaId);
        }

        /// <summary>Session table + Store. Reply: RootModel {"Tables":[…]} of every area of the store.</summary>
        private static object FindAll(PosRequest request)
        {
            return StoreScope.Reply(request, new[] { "Tables" }, (data, store) => new Dictionary<string, object?>
            {
                ["Tables"] = data.TablesOfStore(store).Select(data.LiveTable).ToList(),
            });
        }

        /// <summary>
        /// Areas (AreaID) + Store. Reply: {"Tables":[…]} of that area (empty, with an
        /// ERROR_TABLE row, for an area the store does not have).
        /// </summary>
        private static object FindByAreaId(PosRequest request)
        {
            var areaId = Cell.String(request.FirstRow("Areas"), "AreaID") ?? request.FindValue("AreaID");
            return StoreScope.Reply(request, new[] { "Tables" }, (data, store) =>
            {
                var area = data.AreasOfStore(store).FirstOrDefault(a => PosStore.SameId(a.AreaID, areaId));
                var reply = new Dictionary<string, object?>
                {
                    ["Tables"] = area == null
                        ? new List<Table>()
                        : data.TablesOfStore(store).Where(t => PosStore.SameId(t.AreaID, area.AreaID)).Select(data.LiveTable).ToList(),
                };
                if (area == null)
                {
                    reply["ERROR_TABLE"] = Replies.Errors("TBL0001", $"Area '{areaId}' is not known to this store");
                }
                return reply;
            });
        }
    }
}
