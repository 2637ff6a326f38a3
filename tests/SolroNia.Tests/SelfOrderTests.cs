/*
 * Tests the self-order kiosk. A staff member signs in, reloads the menu and opens Self Order,
 * after which the kiosk runs with no signed-in employee. Items are added through the kiosk's
 * modifier page, viewed, and sent as one ticket. The tests check the stored ticket, the kiosk's
 * view of it, the staff sign-in needed to leave, line deletion and the stop on a changed menu.
 * Each test gets its own server from OpenKioskAsync and disposes of it at the end.
 */
using System.Linq;
using System.Threading.Tasks;
using FormsHost;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using PosServer.Data;
using Cell = PosServer.Wire.Cell;
using Rg.Plugins.Popup.Services;
using SolroNia.ObjectStatic;
using SolroNia.Utility;
using SolroNia.ViewModels;
using SolroNia.Views;
using Xunit;

namespace SolroNia.Tests
{
    public class SelfOrderTests
    {
        /// <summary>
        /// A staff member signs in, gets the menu and opens Self Order.
        /// </summary>
        private static async Task<WebApplication> OpenKioskAsync()
        {
            // Every test gets fresh data and a new server, and the app is pointed at that server's
            // address.
            AppFixture.FreshData();
            var server = await AppFixture.StartServerAsync();
            AppSettings.QOrderServiceAddress = AppFixture.AddressOf(server);
            // With no employee stored, the app starts with the sign-in popup.
            AppSettings.Employee = null;
            AppFixture.StartApp();
            AppFixture.WaitFor(() => PopupNavigation.Instance.PopupStack.LastOrDefault(), popup => popup is EmployeeLoginView, "the sign-in popup");
            // Kept signed in, so coming back from Get Menu does not sign out.
            Host.Run("tap checkboxKeepMe");
            Host.Run("type inputPassword 2222");
            AppFixture.WaitFor(() => PopupNavigation.Instance.PopupStack.Count, count => count == 0, "the sign-in");
            Host.Run("wait 0.6");
            // Get Menu asks for confirmation before reloading, and the kiosk opens only after
            // IsSuccess reports that the menu has loaded.
            Host.Run("tap GetMenu");
            AppFixture.WaitForPage<GetMenuView>();
            Host.Run("tap btnGetMenu_Get");
            AppFixture.WaitFor(() => Host.Dialog, dialog => dialog != null && dialog.Contains("reload data"), "the confirmation");
            Host.Run("answer OK");
            AppFixture.WaitFor(() => ((GetMenuViewModel)Host.CurrentPage.BindingContext).IsSuccess, done => done, "the menu");
            Host.Run("tap btnGetMenu_Home");
            AppFixture.WaitForPage<MainView>();
            Host.Run("wait 0.6");
            Host.Run("tap SelfOrder");
            AppFixture.WaitForPage<SelfOrderView>();
            // The caller owns the server and disposes of it with await using.
            return server;
        }

        /// <summary>
        /// Taps a menu item, then Done on its modifier page after choosing the given modifiers.
        /// </summary>
        private static void AddItem(string item, params string[] modifiers)
        {
            // Taps closer than 500 ms count as a double tap and are ignored, as on the tablet.
            Host.Run("wait 0.6");
            Host.Run("tap " + item);
            // Every item opens the modifier page, even Cola, which is added with no modifiers, so
            // this wait holds for all items.
            AppFixture.WaitForPage<ForceModifier_SOrderView>();
            foreach (string modifier in modifiers)
            {
                Host.Run("tap " + modifier);
            }
            Host.Run("wait 0.6");
            Host.Run("tap btnDone");
            AppFixture.WaitForPage<SelfOrderView>();
        }

        /// <summary>
        /// Reads the top of the main navigation stack on the UI thread. Popups are not on that
        /// stack, so this is the page left behind a sign-in popup.
        /// </summary>
        private static Xamarin.Forms.Page PageUnderPopups => Host.Invoke(() => Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Last());

        /// <summary>
        /// Valid only while the kiosk page is current.
        /// </summary>
        private static SelfOrderViewModel Kiosk => (SelfOrderViewModel)Host.CurrentPage.BindingContext;

        [Fact]
        public async Task AKioskOrderWithAModifierIsSentUnderTheSelfOrderEmployee()
        {
            await using var server = await OpenKioskAsync();

            AddItem("Cheeseburger", "Medium");
            AppFixture.WaitFor(() => Host.Screen(), screen => screen.Contains("Cheeseburger was added to your order."), "the view-order question");
            // Answers the view-order question so that the next item can be added.
            Host.Run("tap Continue Ordering");
            // Selects category index 1, where Cola is listed.
            Host.Run("select listViewCategory 1");
            AddItem("Cola");
            Host.Run("tap View Order");
            // The kiosk shows a modifier indented by three spaces under its item.
            Assert.Equal(new[] { "Cheeseburger", "   Medium", "Cola" }, Kiosk.ListSaleReceiptDetails.Select(o => o.ItemNameModifyView));

            Host.Run("wait 0.6");
            Host.Run("tap btnSend");
            AppFixture.WaitFor(() => Host.Dialog, dialog => dialog != null && dialog.Contains("Your order has been sent."), "the sent message");
            Host.Run("answer Continue");

            var ticket = server.Services.GetRequiredService<PosStore>().Tickets.Single();
            // The stored ticket's CashierID is -2, not the id of the staff member who opened the
            // kiosk.
            Assert.Equal(-2, ticket.CashierID);
            // The stored descriptions carry no indent.
            Assert.Equal(new[] { "Cheeseburger", "Medium", "Cola" }, ticket.Lines.Select(line => Cell.String(line, "Description")));
            // The sent ticket is shown again as ordered already, with nothing left to send.
            Assert.Null(AppSettings.Employee);
            Assert.All(Kiosk.ListSaleReceiptDetails, line => Assert.True(line.IsExistsReceipt));
            Assert.Equal(ticket.Id, Kiosk.findReceiptFromRecall.SaleReceipts[0].SaleReceiptID);
            Assert.False(Kiosk.ButtonSendVisible);

            // Another workstation adds a line: the kiosk's open ticket is read again.
            await SendPrintTests.PostAsync(server, "updateReceipt", (System.Text.Json.Nodes.JsonObject)ticket.Header.DeepClone(), ticket.Lines.Select(l => l.DeepClone()).Append(SendPrintTests.ColaLine()));
            AppFixture.WaitFor(() => Kiosk.ListSaleReceiptDetails.Count, count => count == 4, "the refreshed ticket");
        }

        [Fact]
        public async Task LeavingTheKioskNeedsAStaffId()
        {
            await using var server = await OpenKioskAsync();
            Assert.Null(AppSettings.Employee);

            Host.Run("wait 0.6");
            Host.Run("tap btnBack");
            // Leaving the kiosk asks for a staff id first.
            AppFixture.WaitFor(() => PopupNavigation.Instance.PopupStack.LastOrDefault(), popup => popup is EmployeeLoginView, "the staff sign-in");
            Host.Run("wait 0.6");
            Host.Run("type inputPassword 9001");
            // Staff id 9001 is refused, and the kiosk stays under the popup.
            AppFixture.WaitFor(() => Host.Screen(), screen => screen.Contains("Invalid employee ID"), "the refusal");
            Assert.IsType<SelfOrderView>(PageUnderPopups);

            Host.Run("wait 1");
            Host.Run("type inputPassword 1111");
            // Staff id 1111 is accepted, and the main menu replaces the kiosk.
            AppFixture.WaitFor(() => PageUnderPopups, page => page is MainView, "the main menu");
        }

        [Fact]
        public async Task DeletingALineAsksFirstAndTakesItsModifiersAlong()
        {
            await using var server = await OpenKioskAsync();
            AddItem("Cheeseburger", "Medium");
            Host.Run("tap View Order");

            // Taps the delete icon of row 0, the burger.
            Host.Run("tap listViewSaleReceiptDetail/0/icons_delete_payment");
            AppFixture.WaitFor(() => Host.Dialog, dialog => dialog != null && dialog.Contains("Delete Item?"), "the question");
            Host.Run("answer Cancel");
            // Cancel keeps both the burger and its Medium line.
            Assert.Equal(2, Kiosk.ListSaleReceiptDetails.Count);

            Host.Run("tap listViewSaleReceiptDetail/0/icons_delete_payment");
            AppFixture.WaitFor(() => Host.Dialog, dialog => dialog != null && dialog.Contains("Delete Item?"), "the question");
            Host.Run("answer OK");
            // OK removes the burger together with its modifier line, and the send button hides on
            // the empty order.
            AppFixture.WaitFor(() => Kiosk.ListSaleReceiptDetails.Count, count => count == 0, "the empty order");
            Assert.False(Kiosk.ButtonSendVisible);
        }

        [Fact]
        public async Task ARequiredModifierLevelBlocksDoneAndCancelAddsNothing()
        {
            await using var server = await OpenKioskAsync();
            Host.Run("wait 0.6");
            Host.Run("tap Cheeseburger");
            AppFixture.WaitForPage<ForceModifier_SOrderView>();

            Host.Run("wait 0.6");
            // Done with no Temperature choice shows the warning, and answering it leaves the
            // modifier page open.
            Host.Run("tap btnDone");
            AppFixture.WaitFor(() => Host.Dialog, dialog => dialog != null && dialog.Contains("Please select modifier of \"Temperature\""), "the warning");
            Host.Run("answer OK");
            Assert.IsType<ForceModifier_SOrderView>(Host.CurrentPage);

            Host.Run("tap Rare");
            Host.Run("wait 0.6");
            Host.Run("tap btnCancel");
            AppFixture.WaitForPage<SelfOrderView>();
            Assert.Empty(Kiosk.ListSaleReceiptDetails);
            // Cancel also keeps the "added to your order" question from showing.
            Assert.False(Kiosk.popupShowQuestionViewOrderVisible);
        }

        [Fact]
        public async Task AChangedMenuStopsTheSendAndOpensGetMenu()
        {
            await using var server = await OpenKioskAsync();
            AddItem("Cheeseburger", "Medium");
            Host.Run("tap View Order");
            // The flag is static, so the finally block resets it for the tests that follow.
            AppSettings.IsNotifyGetMenu = true;
            try
            {
                Host.Run("wait 0.6");
                Host.Run("tap btnSend");

                // The send goes to Get Menu instead, and no ticket reaches the store.
                AppFixture.WaitForPage<GetMenuView>();
                Assert.Empty(server.Services.GetRequiredService<PosStore>().Tickets);
            }
            finally
            {
                AppSettings.IsNotifyGetMenu = false;
            }
        }
    }
}
