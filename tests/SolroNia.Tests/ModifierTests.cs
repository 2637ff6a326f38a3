/*
 * Covers the sale page's modifier, open price and ticket note flows by tapping through the app and
 * checking the sale model's lines and totals. Each test starts at the sale page signed in with
 * 2222 and adds one item through its sub-page. Results are compared through Lines, which renders
 * each sale line as its name plus its amount to two decimals.
 */
using System.Linq;
using System.Threading.Tasks;
using FormsHost;
using Rg.Plugins.Popup.Services;
using SolroNia.ViewModels;
using SolroNia.Views;
using Xunit;

namespace SolroNia.Tests
{
    /// <summary>
    /// The sale page's sub-pages: forced modifiers, open price and the ticket note.
    /// </summary>
    public class ModifierTests
    {
        /// <summary>
        /// Valid only while the sale page is current. On a sub-page the cast throws.
        /// </summary>
        private static SalesViewModel Model => (SalesViewModel)Host.CurrentPage.BindingContext;

        /// <summary>
        /// Gives one string per line in list order, so modifier lines follow their item, for
        /// example "Medium 0.00".
        /// </summary>
        private static string[] Lines => Model.ListSaleReceiptDetails.Select(line => line.ItemNameModify + " " + line.TotalAmount.ToString("0.00")).ToArray();

        [Fact]
        public async Task ABurgerNeedsItsRequiredLevelAndIsAddedWithItsModifiers()
        {
            await using var server = await SalesTests.StartAtSalesAsync("2222");

            Host.Run("tap Cheeseburger");
            AppFixture.WaitForPage<ForceModifierView>();
            Host.Run("wait 1");
            // Done with no Temperature chosen is refused, and the modifier page stays open.
            Host.Run("tap Done");
            AppFixture.WaitFor(() => Host.Dialog, dialog => dialog != null && dialog.Contains("Please select modifier of \"Temperature\""), "the minimum warning");
            Host.Run("answer OK");
            Assert.IsType<ForceModifierView>(Host.CurrentPage);

            // Temperature takes one and moves on to Side.
            Host.Run("tap Medium");
            Host.Run("tap Side Salad");
            Host.Run("wait 1");
            Host.Run("tap Done");
            AppFixture.WaitForPage<SalesView>();

            // 10.50 + 0.00 + 1.50 = 12.00; tax 6.25 %: 0.66 + 0.09.
            AppFixture.WaitFor(() => Model.Total, total => total == 12.75m, "the total\n" + Host.Screen());
            // Each modifier becomes its own line after the burger, priced 0.00 when it is free.
            Assert.Equal(new[] { "Cheeseburger 10.50", "Medium 0.00", "Side Salad 1.50" }, Lines);
        }

        [Fact]
        public async Task CancelOnTheModifierPageAddsNothing()
        {
            await using var server = await SalesTests.StartAtSalesAsync("2222");

            Host.Run("tap Cheeseburger");
            AppFixture.WaitForPage<ForceModifierView>();
            // Cancel drops the chosen modifier, and the burger is not added either.
            Host.Run("tap Rare");
            Host.Run("wait 1");
            Host.Run("tap Cancel");

            AppFixture.WaitForPage<SalesView>();
            Assert.Empty(Model.ListSaleReceiptDetails);
        }

        [Fact]
        public async Task TheEditPencilChangesALinesModifier()
        {
            await using var server = await SalesTests.StartAtSalesAsync("2222");
            Host.Run("tap Cheeseburger");
            AppFixture.WaitForPage<ForceModifierView>();
            Host.Run("tap Rare");
            Host.Run("wait 1");
            Host.Run("tap Done");
            AppFixture.WaitForPage<SalesView>();

            Host.Run("select listViewSaleReceiptDetail 0");
            Host.Run("tap Edit");
            AppFixture.WaitForPage<ForceModifierView>();
            Host.Run("tap Well Done");
            Host.Run("wait 1");
            Host.Run("tap Done");

            AppFixture.WaitForPage<SalesView>();
            // Well Done replaces Rare on the line rather than being added beside it.
            AppFixture.WaitFor(() => Lines, lines => lines.Contains("Well Done 0.00") && !lines.Contains("Rare 0.00"), "the changed modifier\n" + Host.Screen());
        }

        [Fact]
        public async Task AnOpenPriceItemBecomesALineAtTheTypedPrice()
        {
            await using var server = await SalesTests.StartAtSalesAsync("2222");

            Host.Run("wait 1");
            Host.Run("tap Open Price");
            AppFixture.WaitForPage<OpenPriceView>();
            // Open Food asks for a name, then Next, then a price, then Next, which adds the line
            // and returns to the sale page.
            Host.Run("tap Open Food");
            Host.Run("type entryItemName Lobster roll");
            Host.Run("tap Next");
            Host.Run("type entryItemCost 7.50");
            Host.Run("tap Next");

            AppFixture.WaitForPage<SalesView>();
            // 7.50; tax 6.25 %: 0.47.
            AppFixture.WaitFor(() => Model.Total, total => total == 7.97m, "the total\n" + Host.Screen());
            Assert.Equal(new[] { "Lobster roll 7.50" }, Lines);
        }

        [Fact]
        public async Task ATicketNoteNamesATicketWithoutATable()
        {
            await using var server = await SalesTests.StartAtSalesAsync("2222");

            Host.Run("wait 1");
            Host.Run("tap Note");
            // The note is a popup over the sale page, so the wait checks the popup stack, not the
            // current page.
            AppFixture.WaitFor(() => PopupNavigation.Instance.PopupStack.LastOrDefault(), popup => popup is TicketNoteView, "the note popup");
            // A ticket without a table shows TO GO until it is given a note.
            Assert.Contains("TO GO", Host.Screen());
            Host.Run("type entryTicketNote Window seat");

            // Typing the note closes the popup. The note then serves as both the ticket note and
            // the ticket name.
            AppFixture.WaitFor(() => PopupNavigation.Instance.PopupStack.Count, count => count == 0, "the popup to close");
            Assert.Equal("Window seat", Model.TicketNote);
            Assert.Equal("Window seat", Model.TicketName);
        }
    }
}
