// Part of the stand-in for the POS back-end (which can't be had here): the "Category" facade
// (Services/Data/CategoryService.cs): the menu's categories (departments).
using PosServer.Wire;

namespace PosServer.Facades
{
    public static class CategoryFacade
    {
        public const string Name = "Category";

        public static void Register(Dispatcher dispatcher)
        {
            dispatcher.Add(Name, "findCategoryAll", FindAll);
        }

        /// <summary>
        /// Session table + Store. Reply: RootModel {"Category":[…]}, in range order; categories
        /// with visible 0 hold modifier items only.
        /// </summary>
        private static object FindAll(PosRequest request)
        {
            return StoreScope.Reply(request, new[] { "Category" }, (data, store) => new Dictionary<string, object?>
            {
                ["Category"] = data.Categories.OrderBy(c => c.range).ThenBy(c => c.id).ToList(),
            });
        }
    }
}
