/*
 * Exercises the sale page after a fresh install and sign-in. It covers per-line tax in totals,
 * sale-type tickets, discounts and service charges, search and quantity edits, the remove and
 * leave prompts, an error answer to Send, and permission checks with a manager override.
 * StartAtSalesAsync leaves the app on the sale page. Model then reads the current page's view
 * model on each access, so it follows page changes. Amount checks come after a WaitFor on
 * Model.Total, so they run only once the totals have settled.
 */
using System.Linq;
using System.Threading.Tasks;
using FormsHost;
using Rg.Plugins.Popup.Services;
using SolroNia.Utility;
using SolroNia.ViewModels;
using SolroNia.Views;
using Xunit;

namespace SolroNia.Tests
{
    public class SalesTests
    {
        /// <summary>
        /// A new install: server address and menu download; then a launch, sign-in and the Sales
        /// tile.
        /// </summary>
        internal static async Task<Microsoft.AspNetCore.Builder.WebApplication> StartAtSalesAsync(string employeeCode, string saleTypeTile = null)
        {
            // Each call installs afresh and signs in as the given employee.
            var server = await AppFixture.InstallAndSignInAsync(employeeCode);
            if (saleTypeTile != null)
            {
                Host.Run("tap btnPager");
            }
            Host.Run("tap " + (saleTypeTile ?? "Sales"));
            AppFixture.WaitForPage<SalesView>();
            return server;
        }

        /// <summary>
        /// Read on every use, so after a page change it casts the new page's binding context and
        /// throws if that is not a SalesViewModel.
        /// </summary>
        private static SalesViewModel Model => (SalesViewModel)Host.CurrentPage.BindingContext;

        [Fact]
        public async Task TwoItemsAndASecondOfOneAreTotalledWithTax()
        {
            await using var server = await StartAtSalesAsync("2222");

            Host.Run("tap Hamburger");
            Host.Run("tap Drinks");
            // Switching category changes the item list; waiting for Cola keeps the next tap from
            // coming before the item is shown.
            AppFixture.WaitFor(() => Host.Screen(), screen => screen.Contains("Cola"), "the drinks");
            Host.Run("tap Cola");
            Host.Run("tap Mains");
            AppFixture.WaitFor(() => Host.Screen(), screen => screen.Contains("Veggie Burger"), "the mains");
            // The second Hamburger tap adds to the first line, giving two lines and a quantity of
            // three.
            Host.Run("tap Hamburger");

            // 2 x 10.50 + 2.50 = 23.50; tax 6.25 %: 1.31 + 0.16.
            AppFixture.WaitFor(() => Model.Total, total => total == 24.97m, "the total\n" + Host.Screen());
            Assert.Equal(23.50m, Model.SubTotal);
            // Tax is rounded per line, then summed: 1.3125 gives 1.31 and 0.15625 gives 0.16, 1.47
            // in all.
            Assert.Equal(1.47m, Model.TotalTax);
            Assert.Equal(2, Model.ListSaleReceiptDetails.Count);
            Assert.Equal(3m, Model.TotalQuantity);
            Assert.Contains("$24.97", Host.Screen());
        }

        [Fact]
        public async Task ASaleTypeTileOpensATicketOfThatType()
        {
            await using var server = await StartAtSalesAsync("2222", "DoorDash");

            Assert.Equal("DoorDash", Model.TicketName);
            // The tile also sets the app-wide order type, and the menu categories still load for
            // this ticket.
            Assert.Equal(SolroNia.Utility.Enum.eOrderType.DoorDash, AppSettings.OrderType);
            Assert.Contains(Model.ListCategory, category => category.name == "Mains");
        }

        [Fact]
        public async Task ADiscountAndAServiceChargeChangeTheTotal()
        {
            await using var server = await StartAtSalesAsync("2222");
            Host.Run("tap Hamburger");
            // 11.16 is 10.50 plus 0.65625 tax rounded to 0.66.
            AppFixture.WaitFor(() => Model.Total, total => total == 11.16m, "the total");

            // 10 % off the line: 9.45, tax 0.59.
            Host.Run("tap btnExpandMenu");
            Host.Run("tap Discount");
            Host.Run("tap 10%");
            Host.Run("tap btnOKDiscount");
            AppFixture.WaitFor(() => Model.Total, total => total == 10.04m, "the discounted total\n" + Host.Screen());

            // 10 % service charge on 9.45: 0.95, taxed 6.25 %: 0.06.
            Host.Run("tap btnExpandMenu");
            Host.Run("tap Service Charge");
            // The keypad fills from the right with two decimals: the keys 1, 0, 0, 0 give 1000,
            // shown as 10.00 %.
            Host.Run("tap keyServiceCharge_1");
            Host.Run("tap keyServiceCharge_0");
            Host.Run("tap keyServiceCharge_0");
            Host.Run("tap keyServiceCharge_0");
            Assert.Equal("10.00%", Model.ServiceChargeString);
            Host.Run("tap btnOKServiceCharge");
            AppFixture.WaitFor(() => Model.Total, total => total == 11.05m, "the total with service charge\n" + Host.Screen());
            Assert.Equal(0.95m, Model.TotalServiceCharge);
            // The tax of 0.65 is 0.59 on the line plus 0.06 on the charge, and the total is 9.45 +
            // 0.95 + 0.65 = 11.05.
            Assert.Equal(0.65m, Model.TotalTax);
        }

        [Fact]
        public async Task SearchChangeAQuantityAndSwipeALineAway()
        {
            await using var server = await StartAtSalesAsync("2222");
            Host.Run("tap Hamburger");

            // The search ignores case: COLA narrows the list to the single item Cola.
            Host.Run("type filterItemText COLA");
            AppFixture.WaitFor(() => Model.ListItem.Count, count => count == 1, "the search result");
            Host.Run("tap Cola");
            // Row 1 is the Cola line, the second one added; typing 3 replaces its quantity of 1.
            Host.Run("select listViewSaleReceiptDetail 1");
            Host.Run("type ItemQuantity 3");
            // 10.50 + 3 x 2.50 = 18.00; tax 0.66 + 0.47.
            AppFixture.WaitFor(() => Model.Total, total => total == 19.13m, "the new quantity");

            // The line editor is closed before the swipe; swiping row 0, the Hamburger, shows
            // Delete.
            Host.Run("tap btnCloseLine");
            Host.Run("swipe listViewSaleReceiptDetail/0 left");
            Host.Run("tap Delete");
            // What is left is 7.50 of cola plus 0.46875 tax rounded to 0.47, which makes 7.97.
            AppFixture.WaitFor(() => Model.Total, total => total == 7.97m, "the line to go\n" + Host.Screen());
            Assert.Equal("Cola", Model.ListSaleReceiptDetails.Single().ItemName);
        }

        [Fact]
        public async Task ClearingOrLeavingATicketWithLinesAsksFirst()
        {
            await using var server = await StartAtSalesAsync("2222");
            Host.Run("tap Hamburger");

            Host.Run("wait 1");
            Host.Run("tap Back");
            AppFixture.WaitFor(() => Host.Dialog, dialog => dialog != null && dialog.Contains("cancel this change"), "the question");
            // Cancel keeps the user on the page and still signed in.
            Host.Run("answer Cancel");
            Assert.NotNull(AppSettings.Employee);
            Host.Run("wait 1");
            Host.Run("tap Remove all");
            AppFixture.WaitFor(() => Host.Dialog, dialog => dialog != null && dialog.Contains("Delete just added Items?"), "the question");
            Host.Run("answer Cancel");
            Assert.Single(Model.ListSaleReceiptDetails);

            Host.Run("wait 1");
            // The second Remove all, answered OK, empties the ticket; with no lines, Back asks
            // nothing.
            Host.Run("tap Remove all");
            Host.Run("answer OK");
            AppFixture.WaitFor(() => Model.ListSaleReceiptDetails.Count, count => count == 0, "the empty ticket");
            Assert.Equal(0m, Model.Total);
            Host.Run("wait 1");
            Host.Run("tap Back");
            // Without "keep me signed in", leaving the page signs the user out.
            AppFixture.WaitFor(() => PopupNavigation.Instance.PopupStack.LastOrDefault(), popup => popup is EmployeeLoginView, "the main menu's sign-in");
            Assert.Null(Host.Dialog);
            Assert.Null(AppSettings.Employee);
        }

        [Fact]
        public async Task ASendAnsweredByAnErrorPageGivesTheSendButtonBack()
        {
            await using var server = await StartAtSalesAsync("2222");
            await using var errorPage = await AppFixture.StartErrorPageServerAsync();
            Host.Run("tap Hamburger");
            Host.Run("wait 1");
            // The address changes only after the item is on the ticket, so only the send meets the
            // error page.
            AppSettings.QOrderServiceAddress = AppFixture.AddressOf(errorPage);

            Host.Run("tap btnSend");
            // Ready means the Send button is shown again and the model is no longer busy; the line
            // stays on the ticket.
            AppFixture.WaitFor(() => Model.ButtonSendVisible && !Model.IsBusy, ready => ready, "the send button");
            Assert.Single(Model.ListSaleReceiptDetails);
        }

        [Fact]
        public async Task ARenameWithoutTheRightAndWithoutAnOverrideKeepsTheName()
        {
            await using var server = await StartAtSalesAsync("2222");
            Host.Run("tap Hamburger");
            Host.Run("select listViewSaleReceiptDetail 0");

            // Employee 2222 may not rename a line, so typing a new name raises the warning.
            Host.Run("type ItemNameModify Big Burger");
            AppFixture.WaitFor(() => Host.Dialog, dialog => dialog != null && dialog.Contains("sufficient permission"), "the permission warning");
            Host.Run("answer OK");

            // Without an override, the line's name goes back to Hamburger.
            AppFixture.WaitFor(() => Model.ListSaleReceiptDetails[0].ItemNameModify, name => name == "Hamburger", "the old name");
        }

        [Fact]
        public async Task AServerWithoutTheGuestsRightIsAskedForAManagerOverride()
        {
            await using var server = await StartAtSalesAsync("5555");

            // The app ignores a second tap within 500 ms of the Sales tile (its double-tap guard).
            Host.Run("wait 1");
            Host.Run("tap btnExpandMenu");
            Host.Run("tap Number of Guests");
            AppFixture.WaitFor(() => Host.Dialog, dialog => dialog != null && dialog.Contains("sufficient permission"), "the permission warning");
            // Overwrite asks for another employee's code in the sign-in popup, and 1111's rights
            // then open the guests keypad.
            Host.Run("answer Overwrite");
            AppFixture.WaitFor(() => PopupNavigation.Instance.PopupStack.LastOrDefault(), popup => popup is EmployeeLoginView, "the override popup");
            Host.Run("wait 1");
            Host.Run("type inputPassword 1111");

            AppFixture.WaitFor(() => Model.popupShowNumberOfGuestVisible, visible => visible, "the guests keypad\n" + Host.Screen());
            Host.Run("tap keyGuests_4");
            Host.Run("tap btnOKNumberOfGuests");
            Assert.Equal(4, Model.NumberOfGuestsValue);
            // The override does not change the signed-in employee, who stays number 5.
            Assert.Equal(5, AppSettings.Employee.EmployeeID);
        }
    }
}
