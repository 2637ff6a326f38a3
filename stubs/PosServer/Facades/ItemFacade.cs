// Part of the stand-in for the POS back-end (which can't be had here): the "Item" facade
// (Services/Data/ItemService.cs): the menu items, one page at a time, with what pricing them
// needs (optional modifiers by department and the tax codes, their details and authorities).
using PosServer.Data;
using PosServer.Wire;

namespace PosServer.Facades
{
    public static class ItemFacade
    {
        public const string Name = "Item";

        public static void Register(Dispatcher dispatcher)
        {
            dispatcher.Add(Name, "findItemAllBeginEnd", FindAllBeginEnd);
        }

        /// <summary>
        /// Page table (Begin, End; its name is left to the client's converter, so it is found by
        /// its columns) + Store. Items are numbered from 0 in menu order and those from Begin to
        /// End (both included) are returned; without a page table, all. Reply: RootModel with
        /// Items, ItemDepartmentModifiers, TaxCodes, TaxCodeDetails, TaxAuthorities, and Page
        /// (Begin, End, Total) telling how many items there are.
        /// </summary>
        private static object FindAllBeginEnd(PosRequest request)
        {
            var page = request.FirstRowWithColumns("Begin", "End");
            var begin = Math.Max(0, Cell.Int(page, "Begin") ?? 0);
            var end = Cell.Int(page, "End") ?? int.MaxValue;
            var keys = new[] { "Items", "ItemDepartmentModifiers", "TaxCodes", "TaxCodeDetails", "TaxAuthorities", "Page" };
            return StoreScope.Reply(request, keys, (data, store) =>
            {
                var all = data.ItemRows();
                var items = end < begin ? new List<Item>() : all.Skip(begin).Take((int)Math.Min((long)end - begin + 1, int.MaxValue)).ToList();
                return new Dictionary<string, object?>
                {
                    ["Items"] = items,
                    ["ItemDepartmentModifiers"] = data.ItemDepartmentModifiers.ToList(),
                    ["TaxCodes"] = data.TaxCodes.ToList(),
                    ["TaxCodeDetails"] = data.TaxCodeDetails.ToList(),
                    ["TaxAuthorities"] = data.TaxAuthorities.ToList(),
                    ["Page"] = new[] { new { Begin = begin, End = page == null ? all.Count - 1 : end, Total = all.Count } },
                };
            });
        }
    }
}
