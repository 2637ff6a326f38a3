// Part of the stand-in for the POS back-end (which can't be had here): the dispatch table
// (facade, action) -> handler. Each Facades/*.cs file registers its own actions; phone requests
// (NewProcessPhoneRequest) are registered with an empty facade.
namespace PosServer.Wire
{
    public delegate object Handler(PosRequest request);

    public sealed class Dispatcher
    {
        private readonly Dictionary<string, Handler> _handlers = new Dictionary<string, Handler>(StringComparer.OrdinalIgnoreCase);

        public void Add(string facade, string action, Handler handler)
        {
            _handlers[Key(facade, action)] = handler;
        }

        /// <summary>Every registered (facade, action), facade "" for phone requests.</summary>
        public IEnumerable<(string Facade, string Action)> Registered
        {
            get
            {
                return _handlers.Keys
                    .Select(k => k.Split('\u001F'))
                    .Select(p => (p[0], p[1]))
                    .OrderBy(p => p.Item1, StringComparer.OrdinalIgnoreCase)
                    .ThenBy(p => p.Item2, StringComparer.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Runs the handler and returns the reply body. An unknown (facade, action) or a failing
        /// handler still gives a JSON object (with an ERROR_TABLE row), never a bare string.
        /// </summary>
        public string Dispatch(PosRequest request)
        {
            if (!_handlers.TryGetValue(Key(request.Facade, request.Action), out var handler))
            {
                var what = string.IsNullOrEmpty(request.Facade) ? $"phone request '{request.Action}'" : $"facade/action '{request.Facade}/{request.Action}'";
                Console.WriteLine($"[PosServer] unknown {what} on {request.Endpoint}");
                return Replies.Serialize(Replies.Error("SRV0404", $"Unknown {what}"));
            }
            try
            {
                var reply = handler(request);
                return reply as string ?? Replies.Serialize(reply);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"[PosServer] {request} failed: {ex}");
                return Replies.Serialize(Replies.Error("SRV0500", $"{request.Facade}/{request.Action} failed: {ex.Message}"));
            }
        }

        private static string Key(string facade, string action)
        {
            return (facade ?? string.Empty).Trim() + "\u001F" + (action ?? string.Empty).Trim();
        }
    }
}
