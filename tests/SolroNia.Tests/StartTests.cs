using FormsHost;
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
            Assert.Contains("Find POS Server", Host.Screen());
            Assert.Contains("Enter POS Server IP Address Manually", Host.Screen());
        }
    }
}
