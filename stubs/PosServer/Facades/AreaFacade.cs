// Part of the stand-in for the POS back-end (which can't be had here): the "Area" facade
// (Services/Data/AreaService.cs, FullService.GetAreaListDataPDA): the dining areas.
using PosServer.Wire;

namespace PosServer.Facades
{
    public static class AreaFacade
    {
        public const string Name = "Area";

        public static void Register(Dispatcher dispatcher)
        {
            dispatcher.Add(Name, "findAreaAll", FindAll);
        }

        /// <summary>
        /// Session table + Store, or only a Store table with StoreID. Reply: RootModel
        /// {"Areas":[…]} of that store, in AreaOrder.
        /// </summary>
        private static object FindAll(PosRequest request)
        {
            return StoreScope.Reply(request, new[] { "Areas" }, (data, store) => new Dictionary<string, object?>
            {
                ["Areas"] = data.AreasOfStore(store),
            });
        }
    }
}
