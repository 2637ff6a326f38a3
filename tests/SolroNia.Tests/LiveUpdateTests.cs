/*
 * Drives the app through a host harness against a test server and checks that changes made on the
 * server reach the running app. A menu price change raises a get-menu notice, and a changed ticket
 * arrives as a sale-receipts message. A ticket paid or locked elsewhere empties or closes the open
 * sale page. Each test starts its own server and disposes it on exit, and reaches the server's
 * PosStore through its service provider to change tickets and raise change events. Every test
 * first waits for IsConnectedTransferMessage, so the app holds a hub connection before any change
 * is raised.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using FormsHost;
using Microsoft.Extensions.DependencyInjection;
using PosServer.Data;
using Rg.Plugins.Popup.Services;
using SolroNia.Model.Class.HubConnection;
using SolroNia.Utility;
using SolroNia.Views;
using Xamarin.Forms;
using Xunit;

namespace SolroNia.Tests
{
    public class LiveUpdateTests
    {
        /// <summary>
        /// Resets the data, starts a server and points the app at it. The signed-in employee and
        /// both flags are cleared before StartApp, so the waits that follow can only pass on values
        /// set by this run. Returns once the hub connection flag turns true.
        /// </summary>
        private static async Task<Microsoft.AspNetCore.Builder.WebApplication> StartConnectedAsync()
        {
            AppFixture.FreshData();
            var server = await AppFixture.StartServerAsync();
            AppSettings.QOrderServiceAddress = AppFixture.AddressOf(server);
            AppSettings.Employee = null;
            AppSettings.IsConnectedTransferMessage = false;
            AppSettings.IsNotifyGetMenu = false;
            AppFixture.StartApp();
            AppFixture.WaitFor(() => AppSettings.IsConnectedTransferMessage, connected => connected, "the hub connection");
            return server;
        }

        [Fact]
        public async Task AMenuChangeOnTheServerShowsTheGetMenuNoticeOnTheMainMenu()
        {
            await using var server = await StartConnectedAsync();
            // No employee is set, so the app opens with the sign-in popup; typing the code into it
            // signs in and empties the popup stack.
            AppFixture.WaitFor(() => PopupNavigation.Instance.PopupStack.LastOrDefault(), popup => popup is EmployeeLoginView, "the sign-in popup");
            Host.Run("type inputPassword 2222");
            AppFixture.WaitFor(() => PopupNavigation.Instance.PopupStack.Count, count => count == 0, "the sign-in");
            // Taps within 500 ms of the sign-in are ignored (the app's double-tap guard), as a user's pause would be.
            Host.Run("wait 1");
            Host.Run("tap GetMenu");
            AppFixture.WaitForPage<GetMenuView>();
            Host.Run("tap btnGetMenu_Get");
            // The download is confirmed through a dialog before it runs; IsSuccess on the page's
            // model marks the finished download.
            AppFixture.WaitFor(() => Host.Dialog, dialog => dialog != null && dialog.Contains("reload data"), "the confirmation");
            Host.Run("answer OK");
            AppFixture.WaitFor(() => ((SolroNia.ViewModels.GetMenuViewModel)Host.CurrentPage.BindingContext).IsSuccess, done => done, "the downloaded menu");
            Host.Run("tap btnGetMenu_Home");
            // Back on the main menu, which signs out (Remember Me is off) and asks for an ID.
            AppFixture.WaitFor(() => PopupNavigation.Instance.PopupStack.LastOrDefault(), popup => popup is EmployeeLoginView, "the main menu");
            // Checked before the price change, so the later notice can only come from that change.
            Assert.DoesNotContain("The menu has changed", Host.Screen());

            using (var http = new HttpClient())
            {
                // Posts a price change for one menu item straight to the service endpoint; the
                // form fields name the facade, the action and a JSON parameter set.
                var reply = await http.PostAsync($"http://{AppFixture.AddressOf(server)}/QOrderConnectorService/Service.asmx/NewProcessRequest",
                    new FormUrlEncodedContent(new Dictionary<string, string>
                    {
                        ["sTargetFacade"] = "Admin",
                        ["sTargetAction"] = "changeItemPrice",
                        ["dsParams"] = "{\"Item\":[{\"ItemID\":\"17E00000-0000-4000-8000-000000000101\",\"RegularPrice\":11.25}]}",
                    }));
                // The reply must report version 2, which shows the change was applied and the menu
                // version moved.
                Assert.Contains("\"Version\":2", await reply.Content.ReadAsStringAsync());
            }

            // The notice comes through the hub connection without any tap, and IsNotifyGetMenu
            // records it.
            AppFixture.WaitFor(() => Host.Screen(), screen => screen.Contains("The menu has changed"), "the get-menu notice");
            Assert.True(AppSettings.IsNotifyGetMenu);
        }

        [Fact]
        public async Task AChangedTicketReachesTheAppAsTheSaleReceiptsMessage()
        {
            await using var server = await StartConnectedAsync();
            ClsOnBroadCast received = null;
            // A fresh object keys the subscription, so unsubscribing removes only this handler.
            var subscriber = new object();
            // The handler copies TableID and SaleReceiptID into a new object when the message is
            // delivered, and the assertions read that copy.
            MessagingCenter.Subscribe<ClsOnBroadCast>(subscriber, "OnBroadCastMessageForSaleReceipts",
                message => received = new ClsOnBroadCast { TableID = message.TableID, SaleReceiptID = message.SaleReceiptID });

            // Raising the change on the server's store is what sends the broadcast over the hub.
            server.Services.GetRequiredService<PosStore>().RaiseReceiptChanged("T-7", "6C1E2D3F-AAAA-4BBB-8CCC-000000000123");

            AppFixture.WaitFor(() => received, message => message != null, "the broadcast");
            // Unsubscribed before the assertions, so a failing assertion does not leave the
            // handler attached.
            MessagingCenter.Unsubscribe<ClsOnBroadCast>(subscriber, "OnBroadCastMessageForSaleReceipts");
            Assert.Equal("T-7", received.TableID);
            Assert.Equal("6C1E2D3F-AAAA-4BBB-8CCC-000000000123", received.SaleReceiptID);
        }

        /// <summary>Table 1's ticket, sent and opened again on the sale page; returns the page's model.</summary>
        private static SolroNia.ViewModels.SalesViewModel OpenTheSentTableTicket()
        {
            // Waits for the hub first, so the ticket's later change events can reach the page this
            // method opens.
            AppFixture.WaitFor(() => AppSettings.IsConnectedTransferMessage, connected => connected, "the hub connection");
            Host.Run("tap FullService");
            AppFixture.WaitForPage<FullServiceView>();
            Host.Run("wait 1");
            Host.Run("tap 1");
            AppFixture.WaitForPage<SalesView>();
            Host.Run("tap Hamburger");
            Host.Run("wait 1");
            // Sending stores the ticket on the server, so the callers' store.Tickets.Single()
            // finds it; tapping table 1 again reopens that stored ticket.
            Host.Run("tap btnSend");
            AppFixture.WaitFor(() => Host.Dialog, dialog => dialog != null && dialog.Contains("Successfully"), "the sent notice");
            Host.Run("answer OK");
            AppFixture.WaitForPage<FullServiceView>();
            Host.Run("wait 1");
            Host.Run("tap 1");
            AppFixture.WaitForPage<SalesView>();
            var sale = (SolroNia.ViewModels.SalesViewModel)Host.CurrentPage.BindingContext;
            // One line is expected, since the single Hamburger tap makes one line.
            AppFixture.WaitFor(() => sale.ListSaleReceiptDetails.Count, count => count == 1, "the ticket's line");
            return sale;
        }

        [Fact]
        public async Task ATableTicketPaidElsewhereLeavesTheOpenSalePageEmpty()
        {
            await using var server = await AppFixture.InstallAndSignInAsync("2222", keepSignedIn: true);
            var sale = OpenTheSentTableTicket();
            var store = server.Services.GetRequiredService<PosStore>();
            var ticket = store.Tickets.Single();
            // Marking the stored ticket FIN and raising its change stands for a payment made at
            // another station.
            ticket.Set("TransactionStatusID", "FIN");
            store.RaiseReceiptChanged(ticket.TableID, ticket.Id);

            AppFixture.WaitFor(() => sale.findReceiptFromRecall, recall => recall == null, "the emptied ticket");
            // A further pause shows that the emptied state holds after the page has handled the
            // update, not just at one moment.
            Host.Run("wait 1");
            Assert.Null(sale.findReceiptFromRecall);
            Assert.Empty(sale.ListSaleReceiptDetails);
        }

        [Fact]
        public async Task ATableTicketLockedByAnotherStationClosesTheOpenSalePage()
        {
            await using var server = await AppFixture.InstallAndSignInAsync("2222", keepSignedIn: true);
            OpenTheSentTableTicket();
            var store = server.Services.GetRequiredService<PosStore>();
            var ticket = store.Tickets.Single();
            // IsOpen with another workstation's ID and name marks the ticket as held elsewhere;
            // the name Bar is what the warning shows.
            ticket.Set("IsOpen", true);
            ticket.Set("WorkstationID", "00000000-0000-4000-8000-0000000000B2");
            ticket.Set("WorkstationName", "Bar");
            store.RaiseReceiptChanged(ticket.TableID, ticket.Id);

            AppFixture.WaitFor(() => Host.Dialog, dialog => dialog != null && dialog.Contains("is locked by station Bar"), "the warning");
            Host.Run("answer OK");
            // Confirming the warning takes the app from the sale page back to the table list.
            AppFixture.WaitForPage<FullServiceView>();
        }
    }
}
