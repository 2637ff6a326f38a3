// Part of the stand-in for the POS back-end (which can't be had here): the "Employee" facade,
// menu-download part (Services/Data/EmployeeService.cs): the store's employees (the app prints
// server and cashier names from them) and the store.
using PosServer.Data;
using PosServer.Wire;

namespace PosServer.Facades
{
    public static class EmployeeFacade
    {
        public const string Name = "Employee";

        public static void Register(Dispatcher dispatcher)
        {
            dispatcher.Add(Name, "GetEmployeeAndStore", GetEmployeeAndStore);
        }

        /// <summary>
        /// Stores (StoreID) + Store. Reply: RootModel {"Employees":[…],"Stores":[…]}; disabled
        /// employees are listed too (old tickets still name them), with Enable false.
        /// </summary>
        private static object GetEmployeeAndStore(PosRequest request)
        {
            return StoreScope.Reply(request, new[] { "Employees", "Stores" }, (data, store) => new Dictionary<string, object?>
            {
                ["Employees"] = data.Employees
                    .Where(e => string.IsNullOrEmpty(e.StoreID) || PosStore.SameId(e.StoreID, store.StoreID))
                    .Select(data.EmployeeReply)
                    .ToList(),
                ["Stores"] = new List<StoreModel> { store },
            });
        }
    }
}
