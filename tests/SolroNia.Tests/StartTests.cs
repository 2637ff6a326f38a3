/*
 * Start-up tests that check which page the app opens and what it loads, depending on the stored
 * server address. With no address it shows the server-address page. With a reachable address it
 * loads store, workstation and configuration. With an address whose server is gone it clears the
 * address and goes back to the server-address page.
 */
using System.Linq;
using System.Threading.Tasks;
using FormsHost;
using SolroNia.ObjectStatic;
using SolroNia.Utility;
using SolroNia.Views;
using Xunit;

namespace SolroNia.Tests
{
    public class StartTests
    {
        [Fact]
        public void WithNoServerAddressTheAppOpensTheServerAddressPage()
        {
            AppFixture.FreshData();
            AppSettings.QOrderServiceAddress = null;

            AppFixture.StartApp();

            AppFixture.WaitForPage<ServerAddressView>();
            // The page offers both ways of setting a server: finding it, or typing its address.
            Assert.Contains("Find POS Server", Host.Screen());
            Assert.Contains("Enter POS Server IP Address Manually", Host.Screen());
        }

        [Fact]
        public async Task WithAStoredAddressTheAppLoadsStoreWorkstationAndConfigurationFromTheServer()
        {
            AppFixture.FreshData();
            await using var server = await AppFixture.StartServerAsync();
            AppSettings.QOrderServiceAddress = AppFixture.AddressOf(server);
            // Clearing WorkStation makes the non-null wait below prove that the workstation came
            // from the server.
            AppSettings.WorkStation = null;

            AppFixture.StartApp();

            AppFixture.WaitFor(() => AppSettings.WorkStation, workstation => workstation != null, "the workstation");
            // The store ID is compared in upper case so that Guid formatting can't affect the
            // match.
            Assert.Equal("5B0A4C1E-0001-4F00-9000-000000000001", AppSettings.StoreCurrent.StoreID.ToString().ToUpperInvariant());
            AppFixture.WaitFor(() => QOrderDBStatic.ListConfiguration, list => list != null && list.Count > 0, "the configurations");
            Assert.Equal(AppFixture.AddressOf(server), AppSettings.QOrderServiceAddress);
        }

        [Fact]
        public async Task WhenTheStoredServerIsDownTheAddressIsClearedAndTheServerPageOpens()
        {
            AppFixture.FreshData();
            // Starting and then disposing a real server gives an address in the right form that
            // nothing listens on any more.
            var server = await AppFixture.StartServerAsync();
            string address = AppFixture.AddressOf(server);
            await server.StopAsync();
            await server.DisposeAsync();
            AppSettings.QOrderServiceAddress = address;

            AppFixture.StartApp();

            AppFixture.WaitForPage<ServerAddressView>();
            // Only the stored address is cleared, which is what sends the app back to
            // ServerAddressView at the next start.
            Assert.True(string.IsNullOrEmpty(AppSettings.QOrderServiceAddress));
        }
    }
}
