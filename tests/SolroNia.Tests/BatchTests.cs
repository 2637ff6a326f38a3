/*
 * End-to-end tests of card batch settlement. Each test starts the in-process POS server and signs
 * the app in on a tablet paired with a card terminal. It then records card payments through the
 * app's payment service directly, not through the payment page. After that it opens the settlement
 * page and drives it with Host.Run taps and dialog answers. It checks the results in the server's
 * PosStore and in the page view models. The helpers are called in a fixed order:
 * StartSignedInAsync, then PayByCardAsync, then OpenSettlement, with Answer for each dialog.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FormsHost;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using PosServer.Data;
using Cell = PosServer.Wire.Cell;
using Rg.Plugins.Popup.Services;
using SolroNia.Contracts.Base;
using SolroNia.Model.Class.Payment;
using SolroNia.Model.RootObject.Payment;
using SolroNia.Utility;
using SolroNia.ViewModels;
using SolroNia.Views;
using Xamarin.Forms;
using Xunit;

namespace SolroNia.Tests
{
    public class BatchTests
    {
        /// <summary>
        /// The app on the seed's tablet (paired with the card terminal), signed in with the ID
        /// ("Keep me signed in", so the main menu does not sign out on return).
        /// </summary>
        private static async Task<WebApplication> StartSignedInAsync(string employeeId)
        {
            AppFixture.FreshData();
            var server = await AppFixture.StartServerAsync();
            // The device ID is written before the app starts, so the app identifies itself as the
            // seed's tablet and the server pairs it with the card terminal.
            File.WriteAllText(Path.Combine(Host.DataFolder, "DeviceId.txt"), "SOLRONIA-TAB-01");
            // Setting the saved address directly skips the address and menu-download pages that
            // InstallAndSignInAsync walks through.
            AppSettings.QOrderServiceAddress = AppFixture.AddressOf(server);
            AppSettings.Employee = null;
            // Cleared so that the wait below only passes once this launch has loaded the terminal;
            // a value left by an earlier test would end it at once.
            AppSettings.TerminalInfo = null;
            AppFixture.StartApp();
            AppFixture.WaitFor(() => PopupNavigation.Instance.PopupStack.LastOrDefault(), popup => popup is EmployeeLoginView, "the sign-in popup");
            // PayByCardAsync reads AppSettings.TerminalInfo, so no payment can be made before this
            // wait ends.
            AppFixture.WaitFor(() => AppSettings.TerminalInfo, terminal => terminal != null, "the card terminal");
            Host.Run("tap checkboxKeepMe");
            Host.Run("type inputPassword " + employeeId);
            // An empty popup stack means the sign-in popup has closed, so AppSettings.Employee is
            // set for PayByCardAsync.
            AppFixture.WaitFor(() => PopupNavigation.Instance.PopupStack.Count, count => count == 0, "the sign-in");
            return server;
        }

        /// <summary>
        /// A card payment as the payment page makes it: PAX/SALE on the terminal, then the approval
        /// recorded with Merchant/AddTransactionDetail, both through the app's payment service.
        /// </summary>
        private static async Task<TransactionDetail> PayByCardAsync(decimal amount, decimal tip, string refNo)
        {
            var payment = DependencyService.Get<IRequestPaymentService>();
            var sale = new DataSet();
            // The request is a DataSet holding one table named "Params", built from the parameter
            // object and sent as JSON, the same shape as the recording call below.
            var parameters = ConvertObjectVsDataTable.ObjectToDataTable(new ParamCreditCard { IPAddress = AppSettings.TerminalInfo.IPAddress, TenderType = "CREDIT", TransType = "SALE", RefNo = refNo, InvNum = refNo, AmountPurchase = amount, TipAmount = tip });
            parameters.TableName = "Params";
            sale.Tables.Add(parameters);
            // Only the first returned TransactionDetail is used; the assert below treats
            // ReturnCode "000000" as the approval.
            var approval = JsonConvert.DeserializeObject<RootResultPaymentCreditCard>(await payment.ProcessRequestForQOrder("PAX", "SALE", JsonConvert.SerializeObject(sale))).TransactionDetail[0];
            Assert.Equal("000000", approval.ReturnCode);

            // The JSON round trip copies the approval's matching properties into the entity that
            // the server stores.
            var transaction = JsonConvert.DeserializeObject<TransactionDetailEntity>(JsonConvert.SerializeObject(approval));
            // A fresh GUID per payment lets tests find this exact row later, both in the grid and
            // in PosStore.
            transaction.ID = Guid.NewGuid().ToString();
            transaction.Date = DateTime.Now;
            transaction.TranType = "Sale";
            transaction.TenderType = "CreditCard";
            transaction.MerchantID = AppSettings.TerminalInfo.Serial;
            transaction.TerminalIpAddress = AppSettings.TerminalInfo.IPAddress;
            transaction.TicketNumber = refNo;
            transaction.UserID = AppSettings.Employee.EmployeeID.ToString();
            var record = new DataSet();
            var table = ConvertObjectVsDataTable.ObjectToDataTable(transaction);
            table.TableName = "TransactionDetail";
            record.Tables.Add(table);
            // Single throws unless the server echoes back exactly one stored transaction.
            return JsonConvert.DeserializeObject<RootResultMerchant>(await payment.ProcessRequestForQOrder("Merchant", "AddTransactionDetail", JsonConvert.SerializeObject(record))).TransactionDetails.Single();
        }

        private static BatchSettelmentViewModel OpenSettlement(int rows)
        {
            // The app ignores a second tap within 500 ms (its double-tap guard), as a user's pause would.
            Host.Run("wait 1");
            Host.Run("tap BatchSettelment");
            var viewModel = (BatchSettelmentViewModel)AppFixture.WaitForPage<BatchSettelmentView>().BindingContext;
            // Both conditions are needed: the count can reach the expected number while a load is
            // still marked busy. For example, OpenSettlement(2) waits for two rows and an idle
            // view model.
            AppFixture.WaitFor(() => viewModel.TransactionDetails.Count, count => count == rows && !viewModel.IsBusy, rows + " transactions");
            // This pause makes sure the caller's next tap lands outside the double-tap window.
            Host.Run("wait 1");
            return viewModel;
        }

        /// <summary>
        /// Waits for a dialog whose text contains the expected words, taps the named button, and
        /// returns the full dialog text for further checks.
        /// </summary>
        private static string Answer(string expected, string button)
        {
            string dialog = AppFixture.WaitFor(() => Host.Dialog, text => text != null && text.Contains(expected), expected);
            Host.Run("answer " + button);
            return dialog;
        }

        [Fact]
        public async Task ATipAdjustedOnTheSettlementPageChangesThatTransactionOnTheServer()
        {
            await using var server = await StartSignedInAsync("1111");
            var tipped = await PayByCardAsync(20.00m, 0m, "100001");
            await PayByCardAsync(30.00m, 0m, "100002");
            var viewModel = OpenSettlement(2);

            // The row is looked up by ID because the grid order of the two payments is not
            // assumed.
            int row = viewModel.TransactionDetails.FindIndex(t => t.ID == tipped.ID);
            // This taps the cell showing $0.00 in that row, the tip of the untipped payment, which
            // opens the tip keypad.
            Host.Run($"tap dataGridTransactions/{row}/$0.00");
            AppFixture.WaitFor(() => viewModel.popupShowTipVisible, visible => visible, "the tip keypad");
            // The keypad fills from the cents up: the keys 5, 0, 0 give 500 cents, shown as $5.00.
            Host.Run("tap btnTip5");
            Host.Run("tap btnTip0");
            Host.Run("tap btnTip0");
            Assert.Equal("$5.00", viewModel.TipString);
            // Without this pause the OK tap could fall inside the double-tap window and be
            // ignored.
            Host.Run("wait 1");
            Host.Run("tap btnTipOK");

            var store = server.Services.GetRequiredService<PosStore>();
            var record = store.CardTransactions.Single(t => Cell.String(t, "ID") == tipped.ID);
            // The update reaches the server asynchronously, so the gratuity is polled. The total
            // then becomes 20.00 + 5.00 = 25.00.
            AppFixture.WaitFor(() => Cell.Decimal(record, "Gratuity"), gratuity => gratuity == 5.00m, "the tip on the server");
            Assert.Equal(25.00m, Cell.Decimal(record, "Total"));
            // The other payment's gratuity must stay 0, showing that only the chosen row changed.
            Assert.Equal(0m, Cell.Decimal(store.CardTransactions.Single(t => Cell.String(t, "ID") != tipped.ID), "Gratuity"));
            // The terminal's own approval record carries the tip too, not only the stored
            // transaction.
            Assert.Equal(5.00m, store.TerminalApprovals.Single(a => a.RefNo == "100001").Gratuity);
            // Host.Screen() becomes the failure message, so a failure shows which error popup was
            // visible.
            Assert.False(viewModel.popupShowInforErrorVisible || viewModel.popupShowInforTIPErrorVisible, Host.Screen());
        }

        [Fact]
        public async Task SettleClosesTheBatchWhichTheHistoryListsForTodayWithBothTransactions()
        {
            await using var server = await StartSignedInAsync("1111");
            await PayByCardAsync(20.00m, 4.00m, "100001");
            await PayByCardAsync(30.00m, 0m, "100002");
            OpenSettlement(2);

            Host.Run("tap btnSettle");
            // One payment (100002) has no tip, so the app asks before settling and the test
            // answers YES.
            Answer("untip transactions", "YES");
            Answer("SUCCESS", "CLOSE");
            AppFixture.WaitForPage<MainView>();
            var store = server.Services.GetRequiredService<PosStore>();
            var batch = AppFixture.WaitFor(() => store.Batches.SingleOrDefault(), b => b != null, "the stored batch");
            // The batch sums are 20 + 30 = 50 in sales and 4 in tips, giving a total and deposit
            // of 54.
            Assert.Equal(2, Cell.Int(batch, "Quantity"));
            Assert.Equal(50.00m, Cell.Decimal(batch, "TotalSales"));
            Assert.Equal(4.00m, Cell.Decimal(batch, "TotalTips"));
            Assert.Equal(54.00m, Cell.Decimal(batch, "Total"));
            Assert.Equal(54.00m, Cell.Decimal(batch, "DepositAmount"));
            Assert.Equal("000001", Cell.String(batch, "ID"));
            // Every card transaction is stamped with the closed batch's BatchUnique.
            Assert.All(store.CardTransactions, t => Assert.Equal(Cell.String(batch, "BatchUnique"), Cell.String(t, "BatchUnique")));

            // Nothing is left to settle: the terminal's batch is closed.
            var viewModel = OpenSettlement(0);
            Assert.False(viewModel.BatchSettelmentVisible);
            // The settle section is hidden (checked above), so the command is run directly to test
            // the refusal.
            viewModel.SettelBatchCommand.Execute(null);
            Answer("Batch Already Settled", "CLOSE");
            // The refused second settle must not add another batch.
            Assert.Single(store.Batches);

            Host.Run("tap btnBack");
            AppFixture.WaitForPage<MainView>();
            Host.Run("wait 1");
            Host.Run("tap BatchHistory");
            var history = (BatchHistoryViewModel)AppFixture.WaitForPage<BatchHistoryView>().BindingContext;
            AppFixture.WaitFor(() => history.ListBatchs, list => list != null && list.Count == 1 && !history.IsBusy, "today's batch");
            Assert.Equal(54.00m, history.F_Total);
            Host.Run("wait 1");
            Host.Run("tap BatchLog/0/btnViewDetail");
            AppFixture.WaitFor(() => history.TransactionDetails, list => list != null && list.Count == 2, "the batch's transactions");
            Assert.True(history.IsVisibleTransactionDetail);
            // The ticket numbers are sorted first because the detail list order is not assumed.
            Assert.Equal(new[] { "100001", "100002" }, history.TransactionDetails.Select(t => t.TicketNumber).OrderBy(n => n));
        }

        [Fact]
        public async Task AUserWithoutTheSettlementRightIsRefused()
        {
            await using var server = await StartSignedInAsync("2222");
            await PayByCardAsync(20.00m, 0m, "100001");
            var viewModel = OpenSettlement(1);

            // Both the all-transactions button and settle are refused for employee 2222, each with
            // its own dialog text.
            Host.Run("tap btnAllTransactionsThisTerminal");
            Answer("You don't have permission", "CLOSE");
            Host.Run("wait 1");
            Host.Run("tap btnSettle");
            Answer("No Permission", "CLOSE");

            var store = server.Services.GetRequiredService<PosStore>();
            Assert.Empty(store.Batches);
            // A null BatchNum on the terminal approval shows the terminal batch was never closed.
            Assert.Null(store.TerminalApprovals.Single().BatchNum);
            Assert.Single(viewModel.TransactionDetails);
        }
    }
}
