/*
 * Tests for the Settings page, run against an in-process server whose PosStore the tests read and
 * change directly. OpenSettingsAsync takes each test from fresh data through sign-in to a loaded
 * Settings list and returns the server and its store. Each caller disposes the server with "await
 * using". The tests tap rows by index in the 15-row list, so a change to the row order breaks
 * them. Waits on the double-tap guard come before taps that follow another command closely.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FormsHost;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using PosServer.Data;
using Rg.Plugins.Popup.Services;
using SolroNia.Bootstrap;
using SolroNia.Contracts.General;
using SolroNia.Utility;
using SolroNia.Utility.Enum;
using SolroNia.ViewModels;
using SolroNia.Views;
using Xunit;

namespace SolroNia.Tests
{
    public class SettingsTests
    {
        private const string Tablet1 = "A1B2C3D4-0000-4000-8000-00000000AB01";
        private const string Terminal1 = "9C1D0001-0000-4000-8000-000000000001";
        private const string Terminal2 = "9C1D0002-0000-4000-8000-000000000002";

        /// <summary>
        /// A new device against a fresh server: signed in, Settings open and loaded.
        /// </summary>
        private static async Task<(WebApplication Server, PosStore Store)> OpenSettingsAsync()
        {
            AppFixture.FreshData();
            var server = await AppFixture.StartServerAsync();
            AppSettings.QOrderServiceAddress = AppFixture.AddressOf(server);
            AppSettings.Employee = null;
            AppSettings.WorkStation = null;
            AppFixture.StartApp();
            // Sign-in is only possible after the popup is shown and the workstation has loaded,
            // which is why both waits come before the password is typed.
            AppFixture.WaitFor(() => PopupNavigation.Instance.PopupStack.LastOrDefault(), popup => popup is EmployeeLoginView, "the sign-in popup");
            AppFixture.WaitFor(() => AppSettings.WorkStation, workstation => workstation != null, "the workstation");
            Host.Run("type inputPassword 2222");
            AppFixture.WaitFor(() => PopupNavigation.Instance.PopupStack.Count, count => count == 0, "the sign-in");
            // The sign-in command has just run, so without this wait the Settings tap could fall
            // inside the 500 ms guard and be ignored.
            WaitForDoubleTapGuard();
            Host.Run("tap Settings");
            var viewModel = (SettingViewModel)AppFixture.WaitForPage<SettingView>().BindingContext;
            // Waiting only for a non-null list could let the test tap rows while the view model is
            // still busy filling them, so it also waits for all 15 rows and for IsBusy to be
            // false.
            AppFixture.WaitFor(() => viewModel.Settings, rows => rows != null && rows.Count == 15 && !viewModel.IsBusy, "the settings rows");
            return (server, server.Services.GetRequiredService<PosStore>());
        }

        /// <summary>
        /// The app ignores a second command within 500 ms of the last (its double-tap guard).
        /// </summary>
        private static void WaitForDoubleTapGuard()
        {
            AppFixture.WaitFor(() => AppSettings._IsOpened_DoubleClick, open => !open, "the double-tap guard");
        }

        private static WorkstationModel ServerWorkstation(PosStore store)
        {
            // The store's lists are read under store.Sync because the server handles the app's
            // requests on other threads, and the tests lock the same object when they change the
            // store (see ATerminalPairedElsewhereSinceTheListWasLoadedIsRefused).
            lock (store.Sync)
            {
                // Single throws if the signed-in workstation is missing from the server or appears
                // more than once.
                return store.Workstations.Single(w => w.WorkstationID == AppSettings.WorkStation.WorkstationID).Copy();
            }
        }

        private static TerminalDetails ServerTerminal(PosStore store, string id)
        {
            lock (store.Sync)
            {
                return store.TerminalDetails.Single(t => t.TerminalDetailID == id).Copy();
            }
        }

        [Fact]
        public async Task RenamingTheWorkstationCutsItTo25CharactersSavesItAndTheMainMenuShowsIt()
        {
            var (server, store) = await OpenSettingsAsync();
            await using var _ = server;

            // Row 2 is the workstation name, and its detail icon opens EditSettingView.
            Host.Run("tap MyListView/2/ic_more_detail");
            AppFixture.WaitFor(() => PopupNavigation.Instance.PopupStack.LastOrDefault(), popup => popup is EditSettingView, "the editor");
            Host.Run("type editor Front Counter Tablet Number Two");
            Host.Run("tap OK");

            // The 31-character input "Front Counter Tablet Number Two" becomes its first 25
            // characters, "Front Counter Tablet Numb", which is the value expected on the server.
            AppFixture.WaitFor(() => ServerWorkstation(store).WorkstationName, name => name == "Front Counter Tablet Numb", "the new name on the server");
            WaitForDoubleTapGuard();
            Host.Run("tap btnBack");
            AppFixture.WaitFor(() => Host.Screen(), screen => screen.Contains("MainView") && screen.Contains("\"Front Counter Tablet Numb\""), "the name in the main menu header");
        }

        [Fact]
        public async Task BackSignsOutOnlyWhenKeepMeSignedInIsOff()
        {
            var (server, _) = await OpenSettingsAsync();
            await using var __ = server;

            // Row 6 is the keep-me-signed-in switch. The flag reads false straight after the tap,
            // with no wait, which shows that it changes at once.
            Host.Run("tap MyListView/6/Switch");

            Assert.False(AppSettings.CheckKeepMeSignIn);
            WaitForDoubleTapGuard();
            Host.Run("tap btnBack");
            AppFixture.WaitFor(() => AppSettings.Employee, employee => employee == null, "the sign-out");
        }

        [Fact]
        public async Task ChoosingAPrinterSavesItAndPrintTestPrintsOnTheServer()
        {
            var (server, store) = await OpenSettingsAsync();
            await using var _ = server;
            // The server's print test writes to the console, so the test captures Console.Out.
            // Synchronized keeps writes from server threads safe on the shared StringWriter.
            var printed = new StringWriter();
            var console = Console.Out;
            Console.SetOut(TextWriter.Synchronized(printed));
            try
            {
                // Row 11 opens the printer list, and tapping the BoxView of printer row 2 selects
                // "Bar Printer".
                Host.Run("tap MyListView/11/ic_more_detail");
                Host.Run("tap listViewPrinters/2/BoxView");
                AppFixture.WaitFor(() => ServerWorkstation(store).Printer1Name, name => name == "Bar Printer", "the printer on the server");
                // "(o)" on row 2 of the screen dump marks the printer that is now selected.
                Assert.Contains("[2] \"Bar Printer | (o) |", Host.Screen());

                Host.Run("tap listViewPrinters/2/PrintTest");
                AppFixture.WaitFor(() => printed.ToString(), text => text.Contains("printer 'Bar Printer' prints:"), "the test page");
            }
            finally
            {
                // Restoring the console in finally keeps the redirect from leaking into later
                // tests when an assertion fails.
                Console.SetOut(console);
            }
        }

        [Fact]
        public async Task PairingATerminalPairedElsewhereNeedsTheForcedConfirmAndMovesThePairing()
        {
            var (server, store) = await OpenSettingsAsync();
            await using var _ = server;
            // Row 14 opens the terminal list. The wait for serial 53000001 makes sure the list has
            // loaded before any row is tapped.
            Host.Run("tap MyListView/14/ic_more_detail");
            AppFixture.WaitFor(() => Host.Screen(), screen => screen.Contains("53000001"), "the terminals");

            Host.Run("tap listViewTerminals/0/53000001");
            AppFixture.WaitFor(() => Host.Dialog, dialog => dialog != null && dialog.Contains("already paired to Tablet 1"), "the forced confirm");
            // Cancelling the forced confirm must leave Terminal1 paired to Tablet1 on the server.
            Host.Run("answer Cancel");
            Assert.Equal(Tablet1, ServerTerminal(store, Terminal1).WorkstationID);

            WaitForDoubleTapGuard();
            // This second tap follows the answered dialog, so the guard wait is needed for it to
            // register.
            Host.Run("tap listViewTerminals/0/53000001");
            AppFixture.WaitFor(() => Host.Dialog, dialog => dialog != null && dialog.Contains("Unable To Pair"), "the forced confirm");
            Host.Run("answer Forced");

            AppFixture.WaitFor(() => AppSettings.WorkStation.TerminalDetailID, id => id == Terminal1, "the pairing");
            AppFixture.WaitFor(() => AppSettings.TerminalInfo?.Serial, serial => serial == "53000001", "the terminal info");
            Assert.Equal(AppSettings.WorkStation.WorkstationID, ServerTerminal(store, Terminal1).WorkstationID);
            // A forced move must leave the old workstation with no terminal, meaning
            // TerminalDetailID is EmptyGuid and the terminal is not left with two owners.
            Assert.Equal(WorkstationModel.EmptyGuid, store.Workstations.Single(w => w.WorkstationID == Tablet1).TerminalDetailID);
        }

        [Fact]
        public async Task ATerminalPairedElsewhereSinceTheListWasLoadedIsRefused()
        {
            var (server, store) = await OpenSettingsAsync();
            await using var _ = server;
            Host.Run("tap MyListView/14/ic_more_detail");
            AppFixture.WaitFor(() => Host.Screen(), screen => screen.Contains("53000002"), "the terminals");
            // The pairing is changed on the server after the list has loaded, so the app's copy of
            // the list is out of date when the user saves.
            lock (store.Sync)
            {
                store.TerminalDetails.Single(t => t.TerminalDetailID == Terminal2).WorkstationID = Tablet1;
            }

            Host.Run("tap listViewTerminals/1/53000002");
            WaitForDoubleTapGuard();
            Host.Run("tap btnSaveTerminal");

            AppFixture.WaitFor(() => Host.Dialog, dialog => dialog != null && dialog.Contains("Unable To Pair"), "the refusal");
            Host.Run("answer OK");
            Assert.Equal(Tablet1, ServerTerminal(store, Terminal2).WorkstationID);
            // Besides keeping the server's pairing, the refusal must leave the local workstation
            // unpaired from Terminal2.
            Assert.NotEqual(Terminal2, AppSettings.WorkStation.TerminalDetailID);
        }

        [Fact]
        public async Task ABlankTerminalIpIsRefusedAndAnotherIsSaved()
        {
            var (server, store) = await OpenSettingsAsync();
            await using var _ = server;
            Host.Run("tap MyListView/14/ic_more_detail");
            AppFixture.WaitFor(() => Host.Screen(), screen => screen.Contains("53000002"), "the terminals");
            Host.Run("tap listViewTerminals/1/icons_edit");

            // The trailing space after the field name leaves the text empty, which is the blank IP
            // case.
            Host.Run("type text_IPAddress_Terminal ");
            Host.Run("tap btnSaveIPAddress");
            AppFixture.WaitFor(() => Host.Dialog, dialog => dialog != null && dialog.Contains("IP Address is not blank."), "the refusal");
            Host.Run("answer OK");
            Assert.Equal("127.0.0.1", ServerTerminal(store, Terminal2).TerminalIPAddress);

            Host.Run("type text_IPAddress_Terminal 127.0.0.2");
            Host.Run("tap btnSaveIPAddress");
            AppFixture.WaitFor(() => ServerTerminal(store, Terminal2).TerminalIPAddress, ip => ip == "127.0.0.2", "the new IP on the server");
        }

        [Fact]
        public async Task ShowDialogShowsThePopupWithItsMessageAndClosesOnOk()
        {
            var (server, _) = await OpenSettingsAsync();
            await using var __ = server;
            var dialogs = AppContainer.Resolve<IDialogService>();

            // The eMessage overload shows a PopupShowDialogView. Its task finishes only once the
            // user answers, so the test answers first and then waits on the task.
            Task shown = dialogs.ShowDialog("Printer is out of paper", "Error", "OK", eMessage.Error);
            AppFixture.WaitFor(() => Host.Dialog, dialog => dialog != null && dialog.Contains("Printer is out of paper"), "the popup");
            Assert.IsType<PopupShowDialogView>(PopupNavigation.Instance.PopupStack.Last());
            Host.Run("answer OK");
            // The wait is bounded by 20 seconds, so a dialog that never closes fails the test
            // instead of hanging it.
            await shown.WaitAsync(TimeSpan.FromSeconds(20));
            Assert.Empty(PopupNavigation.Instance.PopupStack);

            // In this test the overload that takes true sends the app to ServerAddressView after
            // OK.
            Task back = dialogs.ShowDialog("Server changed", "Warning", "OK", true);
            AppFixture.WaitFor(() => Host.Dialog, dialog => dialog != null && dialog.Contains("Server changed"), "the popup");
            Host.Run("answer OK");
            await back.WaitAsync(TimeSpan.FromSeconds(20));
            AppFixture.WaitForPage<ServerAddressView>();
        }
    }
}
