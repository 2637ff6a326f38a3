// Part of the stand-in for the POS back-end (which can't be had here): entry point, endpoints
// and wiring. Run: dotnet run --project stubs/PosServer -- --urls http://127.0.0.1:5080
// In-process (tests): var app = await PosServer.Server.StartAsync(); read app.Urls.
using System.Text;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.Extensions.Primitives;
using PosServer.Data;
using PosServer.Facades;
using PosServer.Wire;

namespace PosServer
{
    public static class Server
    {
        public const string DefaultUrl = "http://127.0.0.1:5080";

        public const string ConnectorService = "/QOrderConnectorService/Service.asmx";
        public const string PosService = "/BraroLioService/Service.asmx";
        public const string PaymentService = "/BraroLioPaymentService/PaymentService.asmx";

        public static async Task Main(string[] args)
        {
            var app = Build(args);
            await app.StartAsync();
            Console.WriteLine($"[PosServer] listening on {string.Join(", ", app.Urls)}");
            await app.WaitForShutdownAsync();
        }

        /// <summary>
        /// Builds and starts the server (seeded from seed.json next to the assembly, or from
        /// seedPath) and returns it; the bound address is in app.Urls (port 0 = a free port).
        /// Stop it with StopAsync/DisposeAsync. Each call has its own in-memory data.
        /// </summary>
        public static async Task<WebApplication> StartAsync(string url = "http://127.0.0.1:0", string? seedPath = null)
        {
            var app = Build(Array.Empty<string>(), url, seedPath);
            await app.StartAsync();
            return app;
        }

        /// <summary>
        /// Builds the app. url overrides --urls/ASPNETCORE_URLS; without any of them the server
        /// listens on http://127.0.0.1:5080. The data is available as the PosStore service.
        /// </summary>
        public static WebApplication Build(string[] args, string? url = null, string? seedPath = null)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                Args = args,
                ApplicationName = typeof(Server).Assembly.GetName().Name,
                ContentRootPath = AppContext.BaseDirectory,
            });
            builder.Logging.AddFilter("Microsoft", LogLevel.Warning);
            builder.Logging.AddFilter("Microsoft.Hosting.Lifetime", LogLevel.Information);
            if (!string.IsNullOrEmpty(url))
            {
                builder.WebHost.UseUrls(url);
            }
            else if (string.IsNullOrEmpty(builder.Configuration["urls"]))
            {
                builder.WebHost.UseUrls(DefaultUrl);
            }
            builder.WebHost.ConfigureKestrel(options => options.Limits.MaxRequestBodySize = 64 * 1024 * 1024);
            builder.Services.Configure<FormOptions>(options =>
            {
                options.ValueLengthLimit = int.MaxValue;
                options.KeyLengthLimit = 1024;
            });

            var store = new PosStore(SeedData.Load(seedPath));
            builder.Services.AddSingleton(store);
            builder.Services.AddSingleton(CreateDispatcher());

            var app = builder.Build();
            MapEndpoints(app);
            return app;
        }

        /// <summary>The dispatch table: each facade file registers its actions.</summary>
        public static Dispatcher CreateDispatcher()
        {
            var dispatcher = new Dispatcher();
            SecurityFacade.Register(dispatcher);
            ConfigurationFacade.Register(dispatcher);
            AutoSendMesssageFacade.Register(dispatcher);
            CategoryFacade.Register(dispatcher);
            ItemFacade.Register(dispatcher);
            AreaFacade.Register(dispatcher);
            TableFacade.Register(dispatcher);
            ForceModifierTemplateFacade.Register(dispatcher);
            EmployeeFacade.Register(dispatcher);
            GlobalFacade.Register(dispatcher);
            LicenseFacade.Register(dispatcher);
            PhoneRequests.Register(dispatcher);
            ReceiptFacade.Register(dispatcher);
            PrinterFacade.Register(dispatcher);
            AdminFacade.Register(dispatcher);
            CardTerminalFacade.Register(dispatcher);
            MerchantFacade.Register(dispatcher);
            TimeClockFacade.Register(dispatcher);
            ShiftFacade.Register(dispatcher);
            SettingsRequests.Register(dispatcher);
            MailFacade.Register(dispatcher);
            return dispatcher;
        }

        private static void MapEndpoints(WebApplication app)
        {
            // Address check of the server-address page (AppSettings.ServiceExistsIPAddress).
            app.MapGet(ConnectorService, (Dispatcher dispatcher) =>
            {
                var text = new StringBuilder();
                text.AppendLine("QOrderConnectorService (PosServer stand-in)");
                foreach (var (facade, action) in dispatcher.Registered)
                {
                    text.AppendLine(string.IsNullOrEmpty(facade) ? $"  phone {action}" : $"  {facade}/{action}");
                }
                return Results.Text(text.ToString(), "text/plain", Encoding.UTF8);
            });

            app.MapPost(ConnectorService + "/NewProcessRequest", context => Process(context, "NewProcessRequest", phone: false));
            app.MapPost(ConnectorService + "/NewProcessPhoneRequest", context => Process(context, "NewProcessPhoneRequest", phone: true));
            app.MapPost(PosService + "/NewProcessRequestServer", context => Process(context, "NewProcessRequestServer", phone: false));
            app.MapPost(PaymentService + "/ProcessRequestForQOrder", context => Process(context, "ProcessRequestForQOrder", phone: false));
            ChatHub.Map(app);

            // Item images (AppSettings.Path_Folder_ItemImages, spelled BrarolioService there;
            // routes match case-insensitively) and sale-type icons (Path_Folder_SaleTypeIcon).
            app.MapGet("/BraroLioService/ItemImages/{file}", (string file, PosStore store) =>
            {
                bool known;
                lock (store.Sync)
                {
                    known = store.IsItemImage(file);
                }
                return known ? Results.Bytes(BlankPng.Image, "image/png") : Results.NotFound();
            });
            app.MapGet("/BraroLioService/Theme/Button/{file}", (string file, PosStore store) =>
            {
                bool known;
                lock (store.Sync)
                {
                    known = store.IsSaleTypeIcon(file);
                }
                return known ? Results.Bytes(BlankPng.Image, "image/png") : Results.NotFound();
            });
        }

        /// <summary>
        /// Reads sTargetFacade, sTargetAction and dsParams (form, else query string), runs the
        /// handler and answers 200 text/plain with the reply body.
        /// </summary>
        private static async Task Process(HttpContext context, string endpoint, bool phone)
        {
            var facade = string.Empty;
            var action = string.Empty;
            var dsParams = string.Empty;
            if (context.Request.HasFormContentType)
            {
                var form = await context.Request.ReadFormAsync(context.RequestAborted);
                facade = Field(form["sTargetFacade"], context.Request.Query["sTargetFacade"]);
                action = Field(form["sTargetAction"], context.Request.Query["sTargetAction"]);
                dsParams = Field(form["dsParams"], context.Request.Query["dsParams"]);
            }
            else
            {
                facade = Field(StringValues.Empty, context.Request.Query["sTargetFacade"]);
                action = Field(StringValues.Empty, context.Request.Query["sTargetAction"]);
                dsParams = Field(StringValues.Empty, context.Request.Query["dsParams"]);
            }
            if (phone)
            {
                facade = PhoneRequests.Facade;
            }

            var store = context.RequestServices.GetRequiredService<PosStore>();
            var dispatcher = context.RequestServices.GetRequiredService<Dispatcher>();
            var request = new PosRequest(store, endpoint, facade, action, dsParams);
            Console.WriteLine($"[PosServer] {endpoint} {(phone ? "(phone)" : facade)}/{action}");
            var body = dispatcher.Dispatch(request);

            context.Response.StatusCode = StatusCodes.Status200OK;
            context.Response.ContentType = "text/plain; charset=utf-8";
            await context.Response.WriteAsync(body, Encoding.UTF8, context.RequestAborted);
        }

        private static string Field(StringValues form, StringValues query)
        {
            if (!StringValues.IsNullOrEmpty(form))
            {
                return form.ToString();
            }
            return StringValues.IsNullOrEmpty(query) ? string.Empty : query.ToString();
        }
    }
}
