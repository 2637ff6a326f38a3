/*
 * Drives the floor plan and sale page with Host.Run commands against a local server that each test
 * starts, then checks both the page models and the server's PosStore. Each test starts signed in
 * and follows a ticket as it is sent to a table, recalled, moved to another table or area, or
 * refused because the server is gone. WaitForTable reads table state back by polling the floor
 * plan's model. OpenTicket reads stored tickets from the store under its lock.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using FormsHost;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using PosServer.Data;
using SolroNia.Utility;
using SolroNia.ViewModels;
using SolroNia.Views;
using Xunit;

namespace SolroNia.Tests
{
    public class DineInTests
    {
        /// <summary>
        /// Table ids the floor plan is expected to list. WaitForTable matches them against TableID,
        /// while taps pick tables by their label, so tapping "1" leads to T1, as the first test
        /// asserts.
        /// </summary>
        private const string T1 = "7AB1E000-0000-4000-8000-000000000001";
        private const string T2 = "7AB1E000-0000-4000-8000-000000000002";
        private const string T3 = "7AB1E000-0000-4000-8000-000000000003";

        private static Task<WebApplication> StartSignedInAsync() => AppFixture.InstallAndSignInAsync("2222", keepSignedIn: true);

        /// <summary>
        /// Casts the current page's binding context, so it is only valid after
        /// WaitForPage&lt;SalesView&gt;. On any other page the cast throws InvalidCastException.
        /// </summary>
        private static SalesViewModel Sale => (SalesViewModel)Host.CurrentPage.BindingContext;

        /// <summary>
        /// The same rule applies to the floor plan: read it only once FullServiceView is showing,
        /// which WaitForTable makes sure of before it polls.
        /// </summary>
        private static FullServiceViewModel FloorPlan => (FullServiceViewModel)Host.CurrentPage.BindingContext;

        /// <summary>
        /// Returns the store's one open ticket, or null when none is open. SingleOrDefault throws
        /// if two are open, so a send that created a second ticket would also fail here.
        /// </summary>
        private static Ticket OpenTicket(WebApplication server)
        {
            var store = server.Services.GetRequiredService<PosStore>();
            // The server may change the ticket list on its own threads, so the query runs under
            // the store's Sync lock.
            lock (store.Sync)
            {
                return store.Tickets.SingleOrDefault(t => t.IsOpenTicket);
            }
        }

        /// <summary>
        /// Waits until the floor plan shows the given table with the given status.
        /// </summary>
        private static void WaitForTable(string tableID, int status)
        {
            // The floor plan must be the current page before FloorPlan casts its binding context.
            AppFixture.WaitForPage<FullServiceView>();
            // The null-conditionals turn a missing table list or table into null, which never
            // matches, so the wait goes on instead of throwing. The failure message appends the
            // screen text.
            AppFixture.WaitFor(() => FloorPlan.ListTables?.FirstOrDefault(t => t.TableID == tableID)?.Status, s => s == status, "table " + tableID + " with status " + status + "\n" + Host.Screen());
        }

        [Fact]
        public async Task AVacantTableTakesTheSentTicketAndOpensItAgain()
        {
            await using var server = await StartSignedInAsync();
            Host.Run("tap FullService");
            // The status change this test checks on T1 is 0 before the send and 1 after it.
            WaitForTable(T1, 0);
            Host.Run("wait 1");
            // The control labelled "1" opens table T1, as the TableID assertion after the send
            // confirms.
            Host.Run("tap 1");
            AppFixture.WaitForPage<SalesView>();
            Host.Run("tap Hamburger");
            Host.Run("tap Drinks");
            AppFixture.WaitFor(() => Host.Screen(), screen => screen.Contains("Cola"), "the drinks");
            Host.Run("tap Cola");
            Host.Run("tap btnSend");

            // The send notice must be answered before the floor plan shows again.
            AppFixture.WaitFor(() => Host.Dialog, dialog => dialog != null && dialog.Contains("Successfully"), "the sent notice");
            Host.Run("answer OK");
            WaitForTable(T1, 1);
            var ticket = OpenTicket(server);
            Assert.Equal(T1, ticket.TableID);
            // The two lines are the hamburger and the cola.
            Assert.Equal(2, ticket.Lines.Count);

            Host.Run("wait 1");
            // Tapping the now occupied table opens its stored ticket rather than a new one: the
            // page loads both lines, and its recall data carries the stored ticket's id.
            Host.Run("tap 1");
            AppFixture.WaitForPage<SalesView>();
            AppFixture.WaitFor(() => Sale.ListSaleReceiptDetails.Count, count => count == 2, "the ticket's lines");
            Assert.Equal(ticket.Id, Sale.findReceiptFromRecall.SaleReceipts[0].SaleReceiptID);
        }
        [Fact]
        public async Task RecallOpensTheOpenTicketAndChangeLocationMovesItToATable()
        {
            await using var server = await StartSignedInAsync();
            // Sales opens a ticket with no table, which is why the stored ticket's TableID is
            // null.
            Host.Run("tap Sales");
            AppFixture.WaitForPage<SalesView>();
            Host.Run("tap Hamburger");
            Host.Run("tap Drinks");
            AppFixture.WaitFor(() => Host.Screen(), screen => screen.Contains("Cola"), "the drinks");
            Host.Run("tap Cola");
            Host.Run("tap btnSend");
            AppFixture.WaitFor(() => Host.Dialog, dialog => dialog != null && dialog.Contains("Successfully"), "the sent notice");
            Host.Run("answer OK");
            var ticket = OpenTicket(server);
            Assert.Null(ticket.TableID);
            Host.Run("wait 1");
            Host.Run("tap btnBack");
            AppFixture.WaitForPage<MainView>();
            Host.Run("wait 1");

            // The first "Recall" taps the main menu entry. The second, once the list shows the
            // ticket's number, opens that ticket on the sale page.
            Host.Run("tap Recall");
            AppFixture.WaitForPage<RecallView>();
            AppFixture.WaitFor(() => Host.Screen(), screen => screen.Contains("#" + ticket.Number), "the open ticket");
            Host.Run("tap Recall");
            AppFixture.WaitForPage<SalesView>();
            AppFixture.WaitFor(() => Sale.ListSaleReceiptDetails.Count, count => count == 2, "the recalled lines");
            Assert.True(Sale.IsCallFromRecall);

            Host.Run("wait 1");
            Host.Run("tap btnExpandMenu");
            // Change Location from a recalled ticket shows the floor plan. Tapping table "2" moves
            // the stored ticket there with both its lines.
            Host.Run("tap Change Location");
            WaitForTable(T2, 0);
            Host.Run("wait 1");
            Host.Run("tap 2");
            AppFixture.WaitFor(() => Host.Dialog, dialog => dialog != null && dialog.Contains("Changed Location"), "the moved notice\n" + Host.Screen());
            Host.Run("answer OK");
            ticket = OpenTicket(server);
            Assert.Equal(T2, ticket.TableID);
            Assert.Equal(2, ticket.Lines.Count);

            // After the move the app returns to the recall list, not to the sale page.
            AppFixture.WaitForPage<RecallView>();
            Host.Run("tap btnBack");
            AppFixture.WaitForPage<MainView>();
            Host.Run("wait 1");
            Host.Run("tap FullService");
            // T2 now shows status 1, the same occupied status the first test saw on T1.
            WaitForTable(T2, 1);
        }
        [Fact]
        public async Task ANewTicketMovedToATableKeepsItsLinesAndTakesTheAreaFee()
        {
            await using var server = await StartSignedInAsync();
            Host.Run("tap Sales");
            AppFixture.WaitForPage<SalesView>();
            Host.Run("tap Hamburger");
            AppFixture.WaitFor(() => Sale.ListSaleReceiptDetails.Count, count => count == 1, "the line");
            // A ticket with no table carries no service charge.
            Assert.Equal(0m, Sale.TotalServiceCharge);

            Host.Run("tap btnExpandMenu");
            Host.Run("tap Change Location");
            WaitForTable(T1, 0);
            // Picks the Patio area. The waits on AreaSelected and on a patio table make sure the
            // table list has switched before "1" is tapped, so the tap reaches the patio's table
            // rather than T1.
            Host.Run("tap listViewAreas/1/Patio");
            AppFixture.WaitFor(() => FloorPlan.AreaSelected?.AreaName, name => name == "Patio", "the patio");
            WaitForTable("7AB1E000-0000-4000-8000-000000000005", 0);
            Host.Run("wait 1");
            Host.Run("tap 1");

            // The patio's 5 % area fee on 10.50.
            AppFixture.WaitForPage<SalesView>();
            // 5 % of 10.50 is 0.525, so the expected 0.53 means the half cent rounds up, not to
            // even.
            AppFixture.WaitFor(() => Sale.TotalServiceCharge, charge => charge == 0.53m, "the area fee\n" + Host.Screen());
            // The patio table's name becomes the ticket name.
            Assert.Equal("P1", Sale.TicketName);
            Assert.Single(Sale.ListSaleReceiptDetails);
            // Moving an unsent ticket does not store it: the server still has no open ticket.
            Assert.Null(OpenTicket(server));
        }

        [Fact]
        public async Task TheFloorPlanShowsATableThatAnotherWorkstationSetsWaiting()
        {
            await using var server = await StartSignedInAsync();
            // Waits for the app's hub connection before opening the floor plan, so that a status
            // posted to the server can reach the app without any tap.
            AppFixture.WaitFor(() => AppSettings.IsConnectedTransferMessage, connected => connected, "the hub connection");
            Host.Run("tap FullService");
            WaitForTable(T3, 0);

            using (var http = new HttpClient())
            {
                // Posts the form another workstation would send: the Table facade's setTableStatus
                // action with a JSON list of table id and status.
                await http.PostAsync($"http://{AppFixture.AddressOf(server)}/QOrderConnectorService/Service.asmx/NewProcessRequest",
                    new FormUrlEncodedContent(new Dictionary<string, string>
                    {
                        ["sTargetFacade"] = "Table",
                        ["sTargetAction"] = "setTableStatus",
                        ["dsParams"] = "{\"TablesData\":[{\"TableID\":\"" + T3 + "\",\"Status\":3,\"Description\":\"\"}]}",
                    }));
            }

            // The floor plan has to refresh T3 from 0 to 3 on its own.
            WaitForTable(T3, 3);
        }
        [Fact]
        public async Task ATableWhoseTicketsCannotBeCheckedIsNotOpenedAsANewTicket()
        {
            await using var server = await StartSignedInAsync();
            Host.Run("tap FullService");
            WaitForTable(T1, 0);
            // Stops the server after the floor plan has loaded, so the table tap is the first call
            // that fails.
            await server.StopAsync();

            Host.Run("wait 1");
            Host.Run("tap 1");
            AppFixture.WaitFor(() => Host.Dialog, dialog => dialog != null && dialog.Contains("Can not connect"), "the connection warning");
            Host.Run("answer OK");
            // The warning leaves the floor plan in place, and no sale page opens for the table.
            Assert.IsType<FullServiceView>(Host.CurrentPage);
        }
    }
}
