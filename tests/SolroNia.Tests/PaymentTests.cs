/*
 * Runs card and cash payments end to end. PayTwoBurgersAsync installs on the tablet tied to the
 * card terminal, rings up two hamburgers and opens the payment page, where the card sale starts by
 * itself. The AvailableAmount of the store's first card decides the terminal's answer: the default
 * 500 covers the sale, 10 or 5 gives a partial approval and 0 a decline. Tests then drive tips,
 * signatures, receipts, cash and error answers through Host commands. They read the server's
 * PosStore for ticket status, payments, card transactions, signatures, printed texts and mails,
 * taking store.Sync for the ticket and card changes.
 */
using System.Linq;
using System.Threading.Tasks;
using FormsHost;
using PosServer.Data;
using SolroNia.Utility;
using SolroNia.ViewModels;
using SolroNia.Views;
using Xunit;

namespace SolroNia.Tests
{
    public class PaymentTests
    {
        /// <summary>
        /// A new install on the tablet that has the card terminal (the seed's device
        /// SOLRONIA-TAB-01): address, menu, sign-in as the manager, the Sales tile, two
        /// hamburgers (2 x 10.50 + 6.25 % tax = 22.31), [Send and Recall,] Pay.
        /// </summary>
        private static async Task<(Microsoft.AspNetCore.Builder.WebApplication, PosStore)> PayTwoBurgersAsync(decimal cardFunds = 500m, bool keepSignedIn = false, bool sendFirst = false)
        {
            // Signs in as 1111 on the named device; keepSignedIn decides whether leaving a page
            // signs the user out.
            var server = await AppFixture.InstallAndSignInAsync("1111", keepSignedIn, "SOLRONIA-TAB-01");
            var store = (PosStore)server.Services.GetService(typeof(PosStore));
            // Set before the first item is tapped, so the automatic card sale sees the chosen
            // funds.
            store.Cards[0].AvailableAmount = cardFunds;
            Host.Run("tap Sales");
            AppFixture.WaitForPage<SalesView>();
            Host.Run("tap Hamburger");
            Host.Run("tap Hamburger");
            // 22.31 is 21.00 plus 1.3125 tax rounded to 1.31; waiting on it makes sure both taps
            // landed before Pay.
            AppFixture.WaitFor(() => ((SalesViewModel)Host.CurrentPage.BindingContext).Total, total => total == 22.31m, "the total");
            Host.Run("wait 1");
            // With sendFirst the ticket is stored on the server as #000001 and paid from Recall;
            // without it, the ticket first reaches the store during payment.
            if (sendFirst)
            {
                // Sent, then opened again from Recall.
                Host.Run("tap btnSend");
                AppFixture.WaitFor(() => Host.Dialog, dialog => dialog != null && dialog.Contains("Successfully"), "the sent notice");
                Host.Run("answer OK");
                Host.Run("wait 1");
                Host.Run("tap btnBack");
                AppFixture.WaitForPage<MainView>();
                Host.Run("wait 1");
                Host.Run("tap Recall");
                AppFixture.WaitForPage<RecallView>();
                AppFixture.WaitFor(() => Host.Screen(), screen => screen.Contains("#000001"), "the sent ticket");
                // The second Recall tap, on the recall page, opens the listed ticket on the sale
                // page.
                Host.Run("tap Recall");
                AppFixture.WaitForPage<SalesView>();
                AppFixture.WaitFor(() => ((SalesViewModel)Host.CurrentPage.BindingContext).ListSaleReceiptDetails.Count, count => count == 1, "the recalled line");
                Host.Run("wait 1");
            }
            Host.Run("tap Pay");
            AppFixture.WaitForPage<Payment_SOrderView>();
            return (server, store);
        }

        private static Ticket TheTicket(PosStore store)
        {
            // Tickets is read under store.Sync; Single() fails the test if the store holds no
            // ticket or more than one.
            lock (store.Sync)
            {
                return store.Tickets.Single();
            }
        }

        private static void WaitForScreen(string text)
        {
            // The searched text also serves as the failure description.
            AppFixture.WaitFor(() => Host.Screen(), screen => screen.Contains(text), text);
        }

        [Fact]
        public async Task ACardPaymentOfASentTicketWithATipIsSignedSettledAndPrinted()
        {
            var (server, store) = await PayTwoBurgersAsync(keepSignedIn: true, sendFirst: true);
            await using var _ = server;

            // The card sale starts by itself (22.31 + 3 % SVC fee = 22.98); 15 % of the 21.00 before
            // tax is 3.15, plus its 3 % SVC fee.
            WaitForScreen("\"15%\"");
            Host.Run("tap 15%");
            // The signature is drawn before the receipt choice, and Print Receipt then completes
            // the sale.
            Host.Run("sign signatureView");
            Host.Run("wait 1");
            Host.Run("tap Print Receipt");
            WaitForScreen("\"APPROVED\"");

            AppFixture.WaitFor(() => TheTicket(store).Status, status => status == "FIN", "the paid ticket");
            // 3.24 is the 3.15 tip plus its 3 % fee, 0.0945 rounded to 0.09; the same figure must
            // appear on the card transaction and on the ticket's credit-card payment.
            Assert.Equal(3.24m, (decimal)store.CardTransactions.Single()["Gratuity"]);
            Assert.Contains(TheTicket(store).Payments, p => (string)p["PaymentMethodName"] == "Credit Card" && (decimal)p["Gratuity"] == 3.24m);
            Assert.Single(store.Signatures);
            AppFixture.WaitFor(() => store.PrintedTexts.Count, count => count == 2, "the receipt and the customer copy");
        }

        [Fact]
        public async Task ASaleAboveTheCardsFundsIsPartlyApprovedAndTheRestIsPaidInCash()
        {
            var (server, store) = await PayTwoBurgersAsync(cardFunds: 10m);
            await using var _ = server;

            // Funds of 10 against the 22.98 card sale make the terminal approve only 10; Done
            // leaves the rest unpaid.
            WaitForScreen("APPROVED PARTIAL AMOUNT");
            Host.Run("tap Done");
            WaitForScreen("\"APPROVED\"");

            // OPER marks a ticket still open after a part payment; 12.31 of the 22.31 total is
            // left, which is more than 12.
            AppFixture.WaitFor(() => TheTicket(store).Status, status => status == "OPER", "the partly paid ticket");
            Assert.Equal(10m, TheTicket(store).PaidAmount);
            Assert.True(TheTicket(store).TotalAmount - TheTicket(store).PaidAmount > 12m);

            // A second card's partial approval is added to what the first one paid.
            lock (store.Sync)
            {
                // Lowering the funds under the lock makes the next card sale a 5.00 partial
                // approval, so PaidAmount goes from 10 to 15.
                store.Cards[0].AvailableAmount = 5m;
            }
            Host.Run("wait 1");
            Host.Run("tap Credit Card");
            WaitForScreen("APPROVED PARTIAL AMOUNT");
            Assert.Equal(15m, TheTicket(store).PaidAmount);
            Host.Run("tap Done");

            // The rest in cash closes the ticket.
            Host.Run("wait 1");
            Host.Run("tap Cash");
            // Cash covers what remains, and the ticket turns FIN.
            WaitForScreen("PAID");
            AppFixture.WaitFor(() => TheTicket(store).Status, status => status == "FIN", "the paid ticket");
            Assert.Contains(TheTicket(store).Payments, p => (string)p["PaymentMethodName"] == "Cash");
        }

        [Fact]
        public async Task DoneAfterAPaidToGoTicketReturnsToANewTicket()
        {
            var (server, store) = await PayTwoBurgersAsync(keepSignedIn: true);
            await using var _ = server;
            WaitForScreen("No Tip");
            Host.Run("tap No Tip");
            Host.Run("sign signatureView");
            Host.Run("wait 1");
            Host.Run("tap No Receipt");
            WaitForScreen("\"APPROVED\"");
            Host.Run("wait 1");
            // Done after a fully paid sale opens a new, empty ticket on the sale page, while the
            // paid one stays FIN in the store.
            Host.Run("tap Done");

            AppFixture.WaitForPage<SalesView>();
            var sale = (SalesViewModel)Host.CurrentPage.BindingContext;
            AppFixture.WaitFor(() => sale.ListSaleReceiptDetails.Count, count => count == 0, "an empty ticket");
            Assert.Equal(0m, sale.Total);
            Assert.Equal("FIN", TheTicket(store).Status);
        }

        [Fact]
        public async Task DoneAfterCashForADeclinedCardReturnsToANewTicket()
        {
            // With no funds the terminal declines, and cash then pays the whole sale.
            var (server, store) = await PayTwoBurgersAsync(cardFunds: 0m, keepSignedIn: true);
            await using var _ = server;
            WaitForScreen("DECLINE");
            Host.Run("wait 1");
            Host.Run("tap Cash");
            WaitForScreen("\"PAID\"");
            Assert.Equal("FIN", TheTicket(store).Status);
            Host.Run("wait 1");
            Host.Run("tap Done");

            AppFixture.WaitForPage<SalesView>();
            var sale = (SalesViewModel)Host.CurrentPage.BindingContext;
            AppFixture.WaitFor(() => sale.ListSaleReceiptDetails.Count, count => count == 0, "an empty ticket");
        }

        [Fact]
        public async Task ACloseWithoutTipAfterAFailedAdjustSettlesOnlyWhenTheReceiptUpdateIsTaken()
        {
            var (server, store) = await PayTwoBurgersAsync();
            await using var _ = server;
            WaitForScreen("\"15%\"");
            Ticket ticket = TheTicket(store);
            lock (store.Sync)
            {
                // Voiding the approval on the terminal side makes the later tip adjust fail with
                // ORIGINAL TRANS NOT FOUND.
                store.TerminalApprovals.Single().Voided = true;
            }
            Host.Run("tap 15%");
            Host.Run("sign signatureView");
            Host.Run("wait 1");
            Host.Run("tap Print Receipt");
            WaitForScreen("ORIGINAL TRANS NOT FOUND");

            // The store no longer knows the ticket, so the update is refused and the tip error stays.
            lock (store.Sync)
            {
                // The list is cleared and later the same ticket object is put back, so the refusal
                // and the later success differ only in whether the store knows the ticket.
                store.Tickets.Clear();
            }
            Host.Run("wait 1");
            Host.Run("tap Close");
            AppFixture.WaitFor(() => Host.Dialog, dialog => dialog != null && dialog.Contains("Update Sale Receipt Failed"), "the refusal");
            Host.Run("answer OK");
            // No APPROVED text appears while the update is refused.
            Assert.DoesNotContain("\"APPROVED\"", Host.Screen());

            lock (store.Sync)
            {
                store.Tickets.Add(ticket);
            }
            Host.Run("wait 1");
            Host.Run("tap Close");
            // With the ticket back, Close without the tip goes through and the ticket turns FIN.
            WaitForScreen("\"APPROVED\"");
            Assert.Equal("FIN", TheTicket(store).Status);
        }

        [Fact]
        public async Task ACardSaleAnsweredByAnErrorPageLeavesThePaymentPageReady()
        {
            var (server, store) = await PayTwoBurgersAsync();
            await using var _ = server;
            await using var errorPage = await AppFixture.StartErrorPageServerAsync();
            // Pointing the app at the error-page server after the payment page opens makes the
            // automatic card sale's request get an error page instead of a service reply.
            AppSettings.QOrderServiceAddress = AppFixture.AddressOf(errorPage);
            var payment = (Payment_SOrderViewModel)Host.CurrentPage.BindingContext;

            // The card sale starts by itself 1.5 s after the page opens.
            Host.Run("wait 3");
            // The page is ready again once it is neither busy nor showing the card popup; the real
            // store still has no ticket, since the ticket was never sent to it.
            AppFixture.WaitFor(() => payment.IsBusy || payment.popupShowCreditCardVisible, busy => !busy, "the payment page");
            Assert.Empty(store.Tickets);
        }

        [Fact]
        public async Task StopAfterADeclinedCardReturnsToTheTicketWithItsLines()
        {
            var (server, store) = await PayTwoBurgersAsync(cardFunds: 0m);
            await using var _ = server;
            WaitForScreen("DECLINE");
            // Stop after the decline goes back to the sale page with both hamburgers and the 22.31
            // total, and the store's ticket is no longer marked open.
            Host.Run("tap Stop");

            AppFixture.WaitForPage<SalesView>();
            var sale = (SalesViewModel)Host.CurrentPage.BindingContext;
            Assert.Equal(2, sale.ListSaleReceiptDetails.Sum(line => line.Quantity));
            Assert.Equal(22.31m, sale.Total);
            Assert.False(TheTicket(store).IsOpen);
        }

        [Fact]
        public async Task AnEmailReceiptReachesTheMailServerAndAnEmptyAddressIsRefused()
        {
            var (server, store) = await PayTwoBurgersAsync();
            await using var _ = server;
            WaitForScreen("No Tip");
            Host.Run("tap No Tip");
            Host.Run("sign signatureView");
            Host.Run("wait 1");
            Host.Run("tap No Receipt");
            WaitForScreen("Email Receipt");
            Host.Run("wait 1");
            Host.Run("tap Email Receipt");
            AppFixture.WaitForPage<SendMailReceiptView>();
            AppFixture.WaitFor(() => ((SendMailReceiptViewModel)Host.CurrentPage.BindingContext).IsBusy, busy => !busy, "the customer lookup");
            Host.Run("wait 1");

            Host.Run("tap Send Email");
            // An empty address is stopped on the page with a prompt, and no mail reaches the
            // store.
            WaitForScreen("Enter your email address");
            Assert.Empty(store.Mails);

            Host.Run("type Entry john@example.com");
            Host.Run("wait 1");
            Host.Run("tap Send Email");
            WaitForScreen("Thank you for your order!");
            Mail mail = store.Mails.Single();
            Assert.Equal("john@example.com", mail.To);
            // The subject carries the ticket number after #, and the body shows the card total:
            // the 22.31 sale plus its 3 % fee of 0.67 makes 22.98.
            Assert.Contains("#" + TheTicket(store).Number, mail.Subject);
            Assert.Contains("$22.98", mail.Body);
        }
    }
}
