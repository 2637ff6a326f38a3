// Part of the stand-in for the POS back-end (which can't be had here): the one admin call of the
// stand-in itself (the real back office is not here), to change the menu while the app runs:
// "Admin/changeItemPrice" sets an item's price, raises the "Items" version that
// AutoSendMesssage/findAutoSendMesssageAll reports and tells the hub's clients that the menu changed.
// From a shell: curl -d sTargetFacade=Admin -d sTargetAction=changeItemPrice
//   --data-urlencode 'dsParams={"Item":[{"ItemID":"<id>","RegularPrice":9.75}]}'
//   http://127.0.0.1:5080/QOrderConnectorService/Service.asmx/NewProcessRequest
using PosServer.Data;
using PosServer.Wire;

namespace PosServer.Facades
{
    public static class AdminFacade
    {
        public const string Name = "Admin";
        public const string ItemsTable = "Items";

        public static void Register(Dispatcher dispatcher)
        {
            dispatcher.Add(Name, "changeItemPrice", ChangeItemPrice);
        }

        /// <summary>
        /// Item (ItemID, RegularPrice). Reply: {"Items":[the changed item]} and
        /// {"AutoSendMesssage":[the new "Items" version]}, or an ERROR_TABLE row.
        /// </summary>
        private static object ChangeItemPrice(PosRequest request)
        {
            var data = request.Data;
            var row = request.FirstRow("Item");
            var itemId = Cell.String(row, "ItemID");
            var price = Cell.Decimal(row, "RegularPrice");
            AutoSendMesssage version;
            Item item;
            lock (data.Sync)
            {
                var found = data.Items.FirstOrDefault(i => PosStore.SameId(i.ItemID, itemId));
                if (found == null || price == null || price < 0)
                {
                    return Replies.Error("ADM0001", found == null ? $"Item '{itemId}' is not known to this server" : "RegularPrice must be a price of 0 or more");
                }
                found.RegularPrice = price.Value;
                item = found.Copy();
                var counter = data.TableVersions.First(v => v.TableName == ItemsTable);
                counter.Version++;
                version = new AutoSendMesssage { TableName = counter.TableName, Version = counter.Version };
            }
            data.RaiseMenuChanged(ItemsTable, string.Empty);
            return new Dictionary<string, object?>
            {
                ["Items"] = new[] { item },
                ["AutoSendMesssage"] = new[] { version },
            };
        }
    }
}
