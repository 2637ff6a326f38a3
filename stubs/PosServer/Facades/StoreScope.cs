// Part of the stand-in for the POS back-end (which can't be had here): shared shape of the
// replies that list a store's data. A request for a store this server does not have gets the
// same keys with empty lists (callers dereference them) plus an ERROR_TABLE row.
using PosServer.Data;
using PosServer.Wire;

namespace PosServer.Facades
{
    public static class StoreScope
    {
        /// <summary>Builds the reply for the request's store under the data lock.</summary>
        public static object Reply(PosRequest request, string[] keys, Func<PosStore, StoreModel, Dictionary<string, object?>> build)
        {
            var data = request.Data;
            lock (data.Sync)
            {
                var store = data.ResolveStore(request, out var requestedStore);
                if (store == null)
                {
                    var empty = new Dictionary<string, object?>();
                    foreach (var key in keys)
                    {
                        empty[key] = Array.Empty<object>();
                    }
                    empty["ERROR_TABLE"] = PosStore.UnknownStore(requestedStore);
                    return empty;
                }
                return build(data, store);
            }
        }
    }
}
