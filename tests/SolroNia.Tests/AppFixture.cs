using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FormsHost;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using SolroNia.Utility;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SolroNia.Tests
{
    /// <summary>
    /// Helpers shared by the tests: a fresh data folder per test, the in-process POS server, the
    /// app started as FormsHost starts it, and bounded waits.
    /// </summary>
    public static class AppFixture
    {
        /// <summary>
        /// Points the app's files (settings, SQLite cache, logs) at a new empty folder.
        /// </summary>
        public static void FreshData()
        {
            string folder = Path.Combine(Path.GetTempPath(), "solronia-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("SOLRONIA_DATA", folder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
            Database.Helpers.DatabaseHelper.sqliteconnection = null;
        }

        /// <summary>
        /// A new install (on the device deviceId when given): server address and menu download;
        /// then a launch connected to the hub and a sign-in, on the main menu.
        /// </summary>
        public static async Task<WebApplication> InstallAndSignInAsync(string employeeCode, bool keepSignedIn = false, string deviceId = null)
        {
            FreshData();
            var server = await StartServerAsync();
            if (deviceId != null)
            {
                File.WriteAllText(Path.Combine(Host.DataFolder, "DeviceId.txt"), deviceId);
            }
            AppSettings.QOrderServiceAddress = null;
            AppSettings.Employee = null;
            StartApp();
            WaitForPage<SolroNia.Views.ServerAddressView>();
            Host.Run("tap Enter POS Server IP Address Manually");
            WaitForPage<SolroNia.Views.EnterIpAddressView>();
            Host.Run("tap Skip");
            Host.Run("type AddressInput " + AddressOf(server));
            WaitForPage<SolroNia.Views.GetMenuView>();
            Host.Run("tap btnGetMenu_Get");
            WaitFor(() => Host.Dialog, dialog => dialog != null && dialog.Contains("reload data"), "the confirmation");
            Host.Run("answer OK");
            WaitFor(() => Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.LastOrDefault(), popup => popup is SolroNia.Views.EmployeeLoginView, "the sign-in popup");
            // The next launch connects to the hub at the saved address.
            AppSettings.IsConnectedTransferMessage = false;
            StartApp();
            WaitFor(() => Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.LastOrDefault(), popup => popup is SolroNia.Views.EmployeeLoginView, "the sign-in popup");
            WaitFor(() => AppSettings.IsConnectedTransferMessage, connected => connected, "the hub connection");
            if (keepSignedIn)
            {
                Host.Run("tap checkboxKeepMe");
            }
            Host.Run("type inputPassword " + employeeCode);
            WaitFor(() => Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count, count => count == 0, "the sign-in");
            // Taps within 500 ms of the last one are ignored (the app's double-tap guard).
            Host.Run("wait 1");
            return server;
        }

        public static async Task<WebApplication> StartServerAsync()
        {
            WebApplication server = await PosServer.Server.StartAsync();
            return server;
        }

        /// <summary>
        /// A web server that answers every call with a page that is not JSON, as a failing
        /// server's error page would.
        /// </summary>
        public static async Task<WebApplication> StartErrorPageServerAsync()
        {
            var builder = WebApplication.CreateBuilder();
            builder.WebHost.UseUrls("http://127.0.0.1:0");
            builder.Logging.ClearProviders();
            WebApplication server = builder.Build();
            ((IApplicationBuilder)server).Run(context => context.Response.WriteAsync("<html>Service Unavailable</html>"));
            await server.StartAsync();
            return server;
        }

        public static string AddressOf(WebApplication server)
        {
            return new Uri(server.Urls.First()).Authority;
        }

        public static void StartApp()
        {
            // The replaced app's subscription ends with it, as it would with the process.
            if (Host.App != null)
            {
                MessagingCenter.Unsubscribe<SolroNia.Model.Class.HubConnection.ClsOnBroadCast>(Host.App, "OnBroadCastMessageForGetMenu");
            }
            Host.Start();
        }

        /// <summary>
        /// Waits (at most 20 s) until the condition holds, letting the app's own work run.
        /// </summary>
        public static T WaitFor<T>(Func<T> probe, Func<T, bool> done, string what)
        {
            var clock = Stopwatch.StartNew();
            T value = probe();
            while (!done(value))
            {
                if (clock.Elapsed > TimeSpan.FromSeconds(20))
                {
                    throw new TimeoutException("Timed out waiting for " + what + "\n" + Host.Screen());
                }
                Thread.Sleep(100);
                Host.WaitIdle();
                value = probe();
            }
            return value;
        }

        public static Page WaitForPage<TPage>() where TPage : Page
        {
            return WaitFor(() => Host.CurrentPage, page => page is TPage, typeof(TPage).Name);
        }
    }
}
