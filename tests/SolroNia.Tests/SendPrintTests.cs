/*
 * Checks how tickets reach the server from the sale page. Sending stores and numbers a ticket, a
 * second send updates the same ticket, and printing writes a guest check to the store. Changes
 * made by another workstation are refused or loaded back into the page. Tests open the sale page
 * by tapping, or by navigating with a parameter through Open and Recall. They act as another
 * workstation through PostAsync, which posts receipts to the server's NewProcessRequest endpoint.
 * SendAndAnswer taps a button, waits for the dialog and answers it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using FormsHost;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using PosServer.Data;
using SolroNia.Bootstrap;
using SolroNia.Contracts.General;
using SolroNia.Model.Class.FullService;
using SolroNia.Model.RootObject;
using SolroNia.Services.Data;
using SolroNia.Utility;
using SolroNia.ViewModels;
using SolroNia.Views;
using Xunit;

namespace SolroNia.Tests
{
    public class SendPrintTests
    {
        /// <summary>
        /// Item id that ColaLine uses for the cola lines other workstations add.
        /// </summary>
        private const string Cola = "17E00000-0000-4000-8000-000000000201";

        /// <summary>On the seed's "Tablet 1" (its receipt printer), kept signed in.</summary>
        private static Task<WebApplication> StartSignedInAsync() => AppFixture.InstallAndSignInAsync("2222", keepSignedIn: true, deviceId: "SOLRONIA-TAB-01");

        /// <summary>
        /// Returns the server's ticket and table store, which the tests read directly.
        /// </summary>
        private static PosStore Store(WebApplication server) => server.Services.GetRequiredService<PosStore>();

        /// <summary>
        /// Valid only while the sale page is current.
        /// </summary>
        private static SalesViewModel Model => (SalesViewModel)Host.CurrentPage.BindingContext;

        private static void Open(object parameter)
        {
            // Navigation must run on the UI thread, hence Host.Invoke. The parameter decides what
            // the sale page opens: a Cls_ParamsForSale for a table, or a RootFindReceipt for a
            // recalled ticket.
            Host.Invoke(() => { AppContainer.Resolve<INavigationService>().NavigateToAsync<SalesViewModel>(parameter); });
            // Waits until the sale page is current and no longer busy loading.
            AppFixture.WaitFor(() => Host.CurrentPage.BindingContext as SalesViewModel, model => model != null && !model.IsBusy, "the sale page");
            Host.Run("wait 1");
        }

        /// <summary>The ticket opened on the sale page as the recall list opens it.</summary>
        private static void Recall(Ticket ticket)
        {
            // Reads the ticket back in the app's own receipt format and marks it as coming from
            // recall before opening it.
            var root = JsonConvert.DeserializeObject<RootFindReceipt>(new ReceiptService().FindReceiptById(ticket.Id));
            root.CallFromRecall = true;
            Open(root);
        }

        private static void SendAndAnswer(string button, string expected, string answer = "OK")
        {
            Host.Run("tap " + button);
            // The expected text also serves as the failure message.
            AppFixture.WaitFor(() => Host.Dialog, dialog => dialog != null && dialog.Contains(expected), expected);
            Host.Run("answer " + answer);
            Host.Run("wait 1");
        }

        /// <summary>Another workstation's newReceipt / updateReceipt.</summary>
        internal static async Task<string> PostAsync(WebApplication server, string action, JsonObject header, IEnumerable<JsonNode> lines)
        {
            // dsParams holds one header under SaleReceipts and the lines under SaleReceiptDetails,
            // serialised as JSON in a form field.
            var data = new JsonObject { ["SaleReceipts"] = new JsonArray(header), ["SaleReceiptDetails"] = new JsonArray(lines.ToArray()) };
            using var http = new HttpClient();
            var reply = await http.PostAsync($"http://{AppFixture.AddressOf(server)}/QOrderConnectorService/Service.asmx/NewProcessRequest",
                new FormUrlEncodedContent(new Dictionary<string, string> { ["sTargetFacade"] = "Receipt", ["sTargetAction"] = action, ["dsParams"] = data.ToJsonString() }));
            // Returns the reply body, where the newReceipt test looks for ReceiptNum.
            return await reply.Content.ReadAsStringAsync();
        }

        /// <summary>
        /// Tax on 2.50 is 2.50 × 0.0625 = 0.15625, stored as 0.16. Each call gets a new GroupID.
        /// </summary>
        internal static JsonObject ColaLine() => new JsonObject
        {
            ["SaleReceiptDetailID"] = "", ["ItemID"] = Cola, ["GroupID"] = Guid.NewGuid().ToString(), ["Description"] = "Cola",
            ["Quantity"] = 1, ["Price"] = 2.50, ["ExtendedPrice"] = 2.50, ["PriceInitial"] = "P", ["Taxable"] = true, ["TaxAmount"] = 0.16,
        };

        /// <summary>A to-go ticket of one hamburger, sent from the app; the page stays for the next one.</summary>
        private static Ticket SendHamburger(PosStore store)
        {
            Host.Run("tap Sales");
            AppFixture.WaitForPage<SalesView>();
            Host.Run("wait 1");
            Host.Run("tap Hamburger");
            SendAndAnswer("btnSend", "Successfully");
            // Polls until the store holds a ticket, then returns the newest one.
            return AppFixture.WaitFor(() => store.Tickets.LastOrDefault(), ticket => ticket != null, "the stored ticket");
        }

        [Fact]
        public async Task ASentTicketIsStoredWithANumberAndASecondSendOfItUpdatesIt()
        {
            await using var server = await StartSignedInAsync();
            var store = Store(server);
            Host.Run("tap Sales");
            AppFixture.WaitForPage<SalesView>();
            Host.Run("wait 1");
            Host.Run("tap Hamburger");
            Host.Run("tap Drinks");
            AppFixture.WaitFor(() => Host.Screen(), screen => screen.Contains("Cola"), "the drinks");
            Host.Run("tap Cola");
            AppFixture.WaitFor(() => Model.ListSaleReceiptDetails.Count, count => count == 2, "the lines");
            // The page's total before the send must match the stored TotalAmount.
            decimal total = Model.Total;

            SendAndAnswer("btnSend", "Successfully");
            var ticket = Assert.Single(store.Tickets);
            // A new send is stored with status OPER and a number given by the server.
            Assert.Equal("OPER", ticket.Status);
            Assert.False(string.IsNullOrEmpty(ticket.Number));
            Assert.Equal(total, ticket.TotalAmount);
            Assert.Equal(new[] { "Hamburger", "Cola" }, ticket.Lines.Select(l => l["Description"].ToString()));
            // Ready for the next to-go ticket.
            Assert.Empty(Model.ListSaleReceiptDetails);

            // Opens the stored ticket as the recall list does, with its two lines.
            Recall(ticket);
            Assert.Equal(2, Model.ListSaleReceiptDetails.Count);
            Host.Run("tap Mains");
            AppFixture.WaitFor(() => Host.Screen(), screen => screen.Contains("Veggie Burger"), "the mains");
            Host.Run("tap Fish of the Day");
            SendAndAnswer("btnSend", "Successfully");
            // The second send updates the same stored Ticket object: still one ticket, now at
            // version 2 with three lines.
            Assert.Same(ticket, Assert.Single(store.Tickets));
            Assert.Equal(2, ticket.Version);
            Assert.Equal(3, ticket.Lines.Count);
            Assert.Contains(ticket.Lines, l => l["Description"].ToString() == "Fish of the Day");
        }

        [Fact]
        public async Task PrintPrintsTheStoredTicketAndMarksItsTable()
        {
            await using var server = await StartSignedInAsync();
            var store = Store(server);
            var ticket = SendHamburger(store);
            // Another workstation adds a cola to the ticket.
            var header = (JsonObject)ticket.Header.DeepClone();
            // The update also gives the ticket table T2, so that printing has a table to mark.
            header["TableID"] = store.Tables.First(t => t.TableName == "T2").TableID;
            await PostAsync(server, "updateReceipt", header, ticket.Lines.Select(l => l.DeepClone()).Append(ColaLine()));

            Recall(ticket);
            Host.Run("tap btnPrint");
            // Printing adds the guest check text to the store's PrintedTexts, and the test takes
            // the last entry.
            var printed = AppFixture.WaitFor(() => store.PrintedTexts.LastOrDefault(), text => text != null, "the guest check");
            Assert.Contains("[Printer Receipt Printer] GUEST CHECK", printed);
            Assert.Contains($"Ticket #{ticket.Number}", printed);
            Assert.Contains("1 Hamburger", printed);
            Assert.Contains("1 Cola", printed);
            Assert.Contains("TOTAL", printed);
            // The total is formatted with the invariant culture, so it has a dot whatever the
            // machine's culture.
            Assert.Contains(ticket.TotalAmount.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture), printed);
            // After printing, T2's status becomes 2.
            AppFixture.WaitFor(() => store.Tables.First(t => t.TableName == "T2").Status, status => status == 2, "the printed table");
        }

        [Fact]
        public async Task SendAndPrintRefusesAnEmptyTicketThenSendsAndPrintsTheTicket()
        {
            await using var server = await StartSignedInAsync();
            var store = Store(server);
            // Shows the Send & Print button, which is then tapped by its text.
            AppSettings.ShowSendAndPrint = true;
            Host.Run("tap Sales");
            AppFixture.WaitForPage<SalesView>();
            Host.Run("wait 1");

            // With no lines, Send & Print shows an error and stores nothing. The dialog is
            // answered with its "Diagnose and fix problems" button.
            SendAndAnswer("Send & Print", "An error occurred while sending the order to the store", "Diagnose and fix problems");
            Assert.Empty(store.Tickets);

            Host.Run("tap Hamburger");
            // With a hamburger, the ticket is both stored and printed under its number.
            SendAndAnswer("Send & Print", "Successfully");
            var ticket = Assert.Single(store.Tickets);
            var printed = AppFixture.WaitFor(() => store.PrintedTexts.LastOrDefault(), text => text != null, "the guest check");
            Assert.Contains($"Ticket #{ticket.Number}", printed);
            Assert.Contains("1 Hamburger", printed);
        }

        [Fact]
        public async Task AChangedMenuStopsTheSendAndOpensGetMenu()
        {
            await using var server = await StartSignedInAsync();
            Host.Run("tap Sales");
            AppFixture.WaitForPage<SalesView>();
            Host.Run("wait 1");
            Host.Run("tap Hamburger");
            // The flag is static, so the finally block resets it and later tests send normally.
            AppSettings.IsNotifyGetMenu = true;
            try
            {
                Host.Run("tap btnSend");
                AppFixture.WaitForPage<GetMenuView>();
                Assert.Empty(Store(server).Tickets);
            }
            finally
            {
                AppSettings.IsNotifyGetMenu = false;
            }
        }

        [Fact]
        public async Task ATableTakenByAnotherWorkstationIsRefusedAndItsTicketIsLoaded()
        {
            await using var server = await StartSignedInAsync();
            var store = Store(server);
            var table = store.Tables.First(t => t.TableName == "T1");
            // Opens the sale page for table T1 with two guests, as the floor plan would.
            Open(new Cls_ParamsForSale { TableID = table.TableID, TableName = table.TableName, NumberOfGuests = 2 });
            Host.Run("tap Hamburger");

            // Another workstation's new ticket on the same table holds one cola: 2.50 + 0.16 tax =
            // 2.66.
            var header = new JsonObject { ["TableID"] = table.TableID, ["TransactionStatusID"] = "OPER", ["SaleReceiptType"] = 16, ["CashierID"] = 1, ["TotalAmount"] = 2.66, ["TaxAmount"] = 0.16 };
            // The reply carries the new ticket's ReceiptNum, and the store then holds only that
            // ticket.
            Assert.Contains("\"ReceiptNum\"", await PostAsync(server, "newReceipt", header, new[] { ColaLine() }));
            var other = Assert.Single(store.Tickets);

            // Sending the page's hamburger for the taken table is refused with this message.
            SendAndAnswer("btnSend", "This ticket has been changed from other workstation");
            // The page then loads the other workstation's ticket in place of its own.
            AppFixture.WaitFor(() => Model.findReceiptFromRecall?.SaleReceipts?[0].SaleReceiptID, id => id == other.Id, "the other ticket\n" + Host.Screen());
            // Only the cola is on the page, so the unsent hamburger is dropped, and the stored
            // ticket keeps its one line.
            Assert.Equal("Cola", Assert.Single(Model.ListSaleReceiptDetails).ItemNameModify);
            Assert.Same(other, Assert.Single(store.Tickets));
            Assert.Single(other.Lines);
        }

        [Fact]
        public async Task SetVacantSetsTheTableStatus()
        {
            await using var server = await StartSignedInAsync();
            var table = Store(server).Tables.First(t => t.TableName == "T3");
            // Sets the stored table's status directly before the sale page opens it.
            table.Status = 3;
            // As the floor plan opens a table waiting for its server.
            Open(new Cls_ParamsForSale { TableID = table.TableID, TableName = table.TableName, NumberOfGuests = 2, TableStatus = 3 });
            Host.Run("tap btnExpandMenu");
            Host.Run("tap Set Vacant");
            AppFixture.WaitFor(() => Host.Dialog, dialog => dialog != null && dialog.Contains("to “Vacant”"), "the success message");
            // Set Vacant writes status 0 to the stored table before the dialog is answered.
            Assert.Equal(0, table.Status);
            // This answer leaves the sale page for the main menu.
            Host.Run("answer Back to previous screen");
            AppFixture.WaitForPage<MainView>();
        }

        [Fact]
        public async Task ATicketChangedByAnotherWorkstationIsRefreshedOnTheOpenSalePage()
        {
            await using var server = await StartSignedInAsync();
            var store = Store(server);
            var ticket = SendHamburger(store);
            Recall(ticket);
            // The recalled ticket shows its one hamburger line.
            Assert.Single(Model.ListSaleReceiptDetails);

            // No tap follows, so the update alone has to reach the open sale page.
            await PostAsync(server, "updateReceipt", (JsonObject)ticket.Header.DeepClone(), ticket.Lines.Select(l => l.DeepClone()).Append(ColaLine()));

            AppFixture.WaitFor(() => Model.ListSaleReceiptDetails.Count, count => count == 2, "the refreshed ticket\n" + Host.Screen());
            // After this one update, the recalled ticket's version is 2.
            Assert.Equal(2, Model.findReceiptFromRecall.SaleReceipts[0].Version);
            Assert.Contains("Cola", Host.Screen());
        }
    }
}
