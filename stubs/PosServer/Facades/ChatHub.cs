// Part of the stand-in for the POS back-end (which can't be had here): the live-update hub that
// the app's Utility/Hub/HubClient.cs reaches at AppSettings.UrlTransferMessage + "signalr/" with
// the SignalR 2 client (hub "ChatHub"). It speaks the SignalR 2 (ASP.NET) wire protocol with the
// long-polling transport: negotiate (no WebSockets offered; server-sent events are refused so the
// client falls back), connect/reconnect/poll, start, send, abort and ping. Every change of a
// ticket (PosStore.ReceiptChanged) goes to all clients as broadcastMessage(tableID,
// saleReceiptID), every menu change (PosStore.MenuChanged) as broadcastMessageForGetMenu(from,
// message). Messages are kept in one numbered log; a poll's messageId is the last number the
// client has seen.
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Collections.Concurrent;
using PosServer.Data;

namespace PosServer.Facades
{
    public static class ChatHub
    {
        public const string HubName = "ChatHub";
        public const string Path = "/BraroLioTransferMessageService/signalr";

        private const int KeptMessages = 256;
        private static readonly TimeSpan PollHold = TimeSpan.FromSeconds(20);

        private sealed class Hub
        {
            public readonly object Sync = new object();
            public readonly List<(long Id, JsonObject Message)> Log = new List<(long, JsonObject)>();
            public long LastId;
            public TaskCompletionSource Posted = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            /// <summary>Per connection token: cancelled by abort, ending the poll it holds.</summary>
            public readonly ConcurrentDictionary<string, CancellationTokenSource> Connections = new ConcurrentDictionary<string, CancellationTokenSource>();
        }

        public static void Map(WebApplication app)
        {
            var hub = new Hub();
            var store = app.Services.GetRequiredService<PosStore>();
            store.ReceiptChanged += (tableId, saleReceiptId) => Broadcast(hub, "broadcastMessage", tableId, saleReceiptId);
            store.MenuChanged += (from, message) => Broadcast(hub, "broadcastMessageForGetMenu", from, message);
            var stopping = app.Lifetime.ApplicationStopping;

            app.MapGet(Path + "/negotiate", () =>
            {
                var id = Guid.NewGuid().ToString();
                return Json(new JsonObject
                {
                    ["Url"] = Path,
                    ["ConnectionToken"] = id,
                    ["ConnectionId"] = id,
                    ["KeepAliveTimeout"] = 20.0,
                    ["DisconnectTimeout"] = 30.0,
                    ["ConnectionTimeout"] = 110.0,
                    ["TryWebSockets"] = false,
                    ["ProtocolVersion"] = "1.4",
                    ["TransportConnectTimeout"] = 5.0,
                    ["LongPollDelay"] = 0.0,
                });
            });
            foreach (var action in new[] { "connect", "reconnect", "poll" })
            {
                app.MapMethods(Path + "/" + action, new[] { "GET", "POST" }, async context =>
                {
                    if (await Param(context, "transport") != "longPolling")
                    {
                        context.Response.StatusCode = StatusCodes.Status404NotFound;
                        return;
                    }
                    var token = await Param(context, "connectionToken") ?? string.Empty;
                    var abort = hub.Connections.GetOrAdd(token, _ => new CancellationTokenSource());
                    if (action == "connect")
                    {
                        Console.WriteLine($"[PosServer] hub: {await HubNames(context)} connected ({token})");
                    }
                    long.TryParse(await Param(context, "messageId"), out var seen);
                    using var wait = CancellationTokenSource.CreateLinkedTokenSource(context.RequestAborted, stopping, abort.Token);
                    await WriteJson(context, await Poll(hub, action == "connect" ? (long?)null : seen, wait.Token));
                });
            }
            app.MapGet(Path + "/start", () => Json(new JsonObject { ["Response"] = "started" }));
            app.MapGet(Path + "/ping", () => Json(new JsonObject { ["Response"] = "pong" }));
            app.MapPost(Path + "/abort", async context =>
            {
                var token = await Param(context, "connectionToken") ?? string.Empty;
                if (hub.Connections.TryRemove(token, out var abort))
                {
                    abort.Cancel();
                }
                Console.WriteLine($"[PosServer] hub: connection closed ({token})");
            });
            app.MapPost(Path + "/send", async context =>
            {
                await WriteJson(context, Send(hub, JsonNode.Parse(await Param(context, "data") ?? "{}") as JsonObject));
            });
        }

        /// <summary>
        /// The messages after the client's last one. connect (seen null) only sets the client's
        /// cursor; a poll with nothing new waits until a message is posted (or the hold ends).
        /// </summary>
        private static async Task<JsonObject> Poll(Hub hub, long? seen, CancellationToken cancel)
        {
            var until = DateTime.UtcNow + PollHold;
            while (true)
            {
                Task posted;
                lock (hub.Sync)
                {
                    var after = seen ?? hub.LastId;
                    var messages = hub.Log.Where(m => m.Id > after).Select(m => (JsonNode)m.Message.DeepClone()).ToArray();
                    var reply = new JsonObject { ["C"] = hub.LastId.ToString(), ["M"] = new JsonArray(messages) };
                    if (seen == null)
                    {
                        reply["S"] = 1;
                    }
                    if (seen == null || messages.Length > 0 || after > hub.LastId || DateTime.UtcNow >= until || cancel.IsCancellationRequested)
                    {
                        return reply;
                    }
                    posted = hub.Posted.Task;
                }
                var left = until - DateTime.UtcNow;
                await Task.WhenAny(posted, Task.Delay(left > TimeSpan.Zero ? left : TimeSpan.Zero, cancel));
            }
        }

        private static void Broadcast(Hub hub, string method, params string[] args)
        {
            var message = new JsonObject
            {
                ["H"] = HubName,
                ["M"] = method,
                ["A"] = new JsonArray(args.Select(a => (JsonNode?)JsonValue.Create(a)).ToArray()),
            };
            TaskCompletionSource posted;
            lock (hub.Sync)
            {
                hub.LastId++;
                hub.Log.Add((hub.LastId, message));
                if (hub.Log.Count > KeptMessages)
                {
                    hub.Log.RemoveAt(0);
                }
                posted = hub.Posted;
                hub.Posted = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            }
            Console.WriteLine($"[PosServer] hub: {method}({string.Join(", ", args)})");
            posted.TrySetResult();
        }

        /// <summary>
        /// A client's hub call {"H","M","A","I"}: the hub's one method Send(from, message) sends
        /// broadcastMessage(from, message) to every client. Reply {"I"} (or {"I","E"} on error).
        /// </summary>
        private static JsonObject Send(Hub hub, JsonObject? call)
        {
            var id = call?["I"]?.ToString() ?? "0";
            var method = call?["M"]?.ToString();
            var args = (call?["A"] as JsonArray)?.Select(a => a?.ToString() ?? string.Empty).ToArray() ?? Array.Empty<string>();
            if (!string.Equals(call?["H"]?.ToString(), HubName, StringComparison.OrdinalIgnoreCase)
                || !string.Equals(method, "Send", StringComparison.OrdinalIgnoreCase) || args.Length != 2)
            {
                return new JsonObject { ["I"] = id, ["E"] = $"'{method}' method could not be resolved on hub '{call?["H"]}'." };
            }
            Broadcast(hub, "broadcastMessage", args);
            return new JsonObject { ["I"] = id };
        }

        /// <summary>A parameter from the query string, else from the form body.</summary>
        private static async Task<string?> Param(HttpContext context, string name)
        {
            string? value = context.Request.Query[name];
            if (string.IsNullOrEmpty(value) && context.Request.HasFormContentType)
            {
                value = (await context.Request.ReadFormAsync(context.RequestAborted))[name];
            }
            return string.IsNullOrEmpty(value) ? null : value;
        }

        private static async Task<string> HubNames(HttpContext context)
        {
            var hubs = JsonNode.Parse(await Param(context, "connectionData") ?? "[]") as JsonArray;
            return string.Join(", ", hubs?.Select(h => h?["Name"]?.ToString() ?? h?["name"]?.ToString()) ?? Array.Empty<string>());
        }

        private static IResult Json(JsonObject body)
        {
            return Results.Text(body.ToJsonString(), "application/json; charset=UTF-8");
        }

        private static Task WriteJson(HttpContext context, JsonObject body)
        {
            context.Response.ContentType = "application/json; charset=UTF-8";
            return context.Response.WriteAsync(body.ToJsonString(), context.RequestAborted);
        }
    }
}
