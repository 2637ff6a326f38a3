/*
 * UI tests that drive the app through the host's text commands to enter a POS server address by
 * hand. One test runs a live test server and checks that a typed address is saved and that
 * fetching the menu fills the static caches. A theory checks that a blank or unreachable address
 * brings up an error dialog, leaves the stored address empty and keeps the entry page open. Both
 * start from OpenManualEntry.
 */
using System.Linq;
using System.Threading.Tasks;
using FormsHost;
using SolroNia.ObjectStatic;
using SolroNia.Utility;
using SolroNia.ViewModels;
using SolroNia.Views;
using Xunit;

namespace SolroNia.Tests
{
    public class ServerAddressTests
    {
        /// <summary>
        /// Clears the stored address before StartApp, so the app opens ServerAddressView, and then
        /// walks to the manual entry page.
        /// </summary>
        private static void OpenManualEntry()
        {
            AppFixture.FreshData();
            AppSettings.QOrderServiceAddress = null;
            AppFixture.StartApp();
            AppFixture.WaitForPage<ServerAddressView>();
            Host.Run("tap Enter POS Server IP Address Manually");
            AppFixture.WaitForPage<EnterIpAddressView>();
            Host.Run("tap Skip");
        }

        [Fact]
        public async Task EnteringTheServerAddressSavesItAndGetMenuFillsTheCache()
        {
            await using var server = await AppFixture.StartServerAsync();
            OpenManualEntry();

            // Typing the address alone moves the app on to GetMenuView, with no tap needed.
            Host.Run("type AddressInput " + AppFixture.AddressOf(server));
            AppFixture.WaitForPage<GetMenuView>();
            Assert.Equal(AppFixture.AddressOf(server), AppSettings.QOrderServiceAddress);

            Host.Run("tap btnGetMenu_Get");
            // The app asks for confirmation before reloading data, and the cache stays empty until
            // the test answers OK.
            AppFixture.WaitFor(() => Host.Dialog, dialog => dialog != null && dialog.Contains("reload data"), "the confirmation");
            Host.Run("answer OK");

            AppFixture.WaitFor(() => QOrderDBStatic.ListAllItem, items => items != null && items.Count > 0, "the cached items");
            // Categories are checked without a wait of their own, on the basis that they are in
            // place once items have arrived.
            Assert.Contains(QOrderDBStatic.ListAllCategory, category => category.name == "Mains");
            Assert.Contains(QOrderDBStatic.ListAllItem, item => item.ItemName == "Cheeseburger");
            // The new address's workstation and sale types load as they do at start.
            AppFixture.WaitFor(() => QOrderDBStatic.ListFeatures, features => features != null && features.Count > 0, "the sale types");
            Assert.NotNull(AppSettings.WorkStation);
        }

        [Theory]
        [InlineData("", "POS Server IP address is not blank")]
        [InlineData("127.0.0.1:9", "Can not connect to Server")]
        public void AnEmptyOrUnreachableAddressIsRefusedAndNothingIsSaved(string address, string message)
        {
            OpenManualEntry();

            // An empty string can't go through "type", so the blank case taps Go with the field
            // left empty.
            Host.Run(address.Length == 0 ? "tap Go" : "type AddressInput " + address);

            AppFixture.WaitFor(() => Host.Dialog, dialog => dialog != null && dialog.Contains(message), message);
            // The address checked here was set to null in OpenManualEntry, so either null or empty
            // shows that nothing was saved.
            Assert.True(string.IsNullOrEmpty(AppSettings.QOrderServiceAddress));
            Assert.IsType<EnterIpAddressView>(Host.CurrentPage);
        }
    }
}
