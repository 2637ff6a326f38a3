/*
 * Sign-in and permission tests against an in-process server. StartAtMainMenuAsync starts the app
 * with a stored server address and no employee, and returns once the sign-in popup is on top. The
 * caller owns and disposes the returned server. The permission tests sign in as employee 2, then
 * call Utils.CheckPermissionEmployeeAsync off the test thread and answer its dialogs through the
 * host.
 */
using System.Linq;
using System.Threading.Tasks;
using FormsHost;
using Rg.Plugins.Popup.Services;
using SolroNia.Bootstrap;
using SolroNia.Utility;
using SolroNia.Utility.Enum;
using SolroNia.ViewModels;
using SolroNia.Views;
using Xunit;

namespace SolroNia.Tests
{
    public class SignInTests
    {
        private static async Task<Microsoft.AspNetCore.Builder.WebApplication> StartAtMainMenuAsync()
        {
            AppFixture.FreshData();
            var server = await AppFixture.StartServerAsync();
            AppSettings.QOrderServiceAddress = AppFixture.AddressOf(server);
            // Clearing Employee makes the app ask for sign-in at start, which is the popup this
            // method waits for.
            AppSettings.Employee = null;
            AppFixture.StartApp();
            AppFixture.WaitFor(() => PopupNavigation.Instance.PopupStack.LastOrDefault(), popup => popup is EmployeeLoginView, "the sign-in popup");
            return server;
        }

        [Fact]
        public async Task ARightIdSignsInAndLogoutSignsOut()
        {
            await using var server = await StartAtMainMenuAsync();

            // Password 2222 signs in as employee 2, as the assertion below confirms.
            Host.Run("type inputPassword 2222");

            AppFixture.WaitFor(() => AppSettings.Employee, employee => employee != null, "the signed-in employee");
            AppFixture.WaitFor(() => PopupNavigation.Instance.PopupStack.Count, count => count == 0, "the popup to close");
            Assert.IsType<MainView>(Host.CurrentPage);
            Assert.Equal(2, AppSettings.Employee.EmployeeID);

            // Logout both clears Employee and shows the sign-in popup again, so the test waits for
            // each in turn.
            Host.Run("tap Logout");

            AppFixture.WaitFor(() => AppSettings.Employee, employee => employee == null, "the sign-out");
            AppFixture.WaitFor(() => PopupNavigation.Instance.PopupStack.LastOrDefault(), popup => popup is EmployeeLoginView, "the sign-in popup again");
        }

        [Fact]
        public async Task AWrongIdIsRefused()
        {
            await using var server = await StartAtMainMenuAsync();

            Host.Run("type inputPassword 9001");

            // A wrong ID leaves the popup open with an error message on screen instead of a
            // separate dialog.
            AppFixture.WaitFor(() => Host.Screen(), screen => screen.Contains("Invalid employee ID"), "the refusal");
            Assert.Null(AppSettings.Employee);
            Assert.IsType<EmployeeLoginView>(PopupNavigation.Instance.PopupStack.Last());
        }
    
        [Fact]
        public async Task AManagerOverrideGrantsTheRightAndKeepsTheSignedInUser()
        {
            await using var server = await StartAtMainMenuAsync();
            Host.Run("type inputPassword 2222");
            AppFixture.WaitFor(() => PopupNavigation.Instance.PopupStack.Count, count => count == 0, "the sign-in");
            var viewModel = AppContainer.Resolve<MainViewModel>();

            // The check waits on dialogs that only the test can answer, so it runs on Task.Run
            // while the test thread keeps sending commands. Employee 2 lacks PAYMENT_BILL, which
            // brings up the warning.
            Task<bool> granted = Task.Run(() => Utils.CheckPermissionEmployeeAsync(viewModel, 2, ePermission.PAYMENT_BILL));
            AppFixture.WaitFor(() => Host.Dialog, dialog => dialog != null && dialog.Contains("sufficient permission"), "the permission warning");
            // Overwrite opens a second EmployeeLoginView for a manager to sign in over the current
            // user.
            Host.Run("answer Overwrite");
            AppFixture.WaitFor(() => PopupNavigation.Instance.PopupStack.LastOrDefault(), popup => popup is EmployeeLoginView, "the override popup");
            // Sign-in ignores a second entry within 500 ms (the app's double-tap guard), as a user's pause would.
            Host.Run("wait 1");
            Host.Run("type inputPassword 1111");

            // The override is granted (true), yet AppSettings.Employee stays employee 2. The
            // manager's sign-in only approves this one action.
            Assert.True(granted.Wait(System.TimeSpan.FromSeconds(20)), "the override did not finish\n" + Host.Screen());
            Assert.True(granted.Result);
            Assert.Equal(2, AppSettings.Employee.EmployeeID);
        }

        [Fact]
        public async Task AUserWithoutTheRightIsRefusedWhenNoManagerOverrides()
        {
            await using var server = await StartAtMainMenuAsync();
            Host.Run("type inputPassword 2222");
            AppFixture.WaitFor(() => PopupNavigation.Instance.PopupStack.Count, count => count == 0, "the sign-in");
            var viewModel = AppContainer.Resolve<MainViewModel>();

            Task<bool> granted = Task.Run(() => Utils.CheckPermissionEmployeeAsync(viewModel, 2, ePermission.PAYMENT_BILL));
            AppFixture.WaitFor(() => Host.Dialog, dialog => dialog != null && dialog.Contains("sufficient permission"), "the permission warning");
            // With no override chosen, answering OK ends the check with false.
            Host.Run("answer OK");

            Assert.False(await granted.WaitAsync(System.TimeSpan.FromSeconds(20)));
        }
    }
}
