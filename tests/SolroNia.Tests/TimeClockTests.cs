/*
 * Tests the time clock and the shift screen on a signed-in app. StartSignedInAsync starts from
 * fresh data with the shift flag cleared and signs in as 1111 with keep me signed in, so leaving a
 * screen does not sign the user out. The break test sets the store's Now to a local variable and
 * moves it forward, so the clock-in, break and clock-out times are exact. Tap clears the
 * double-tap flag first, so taps in quick succession are all taken. It fails with the screen text
 * when the host's reply starts with !.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using FormsHost;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using PosServer.Data;
using Rg.Plugins.Popup.Services;
using SolroNia.Utility;
using SolroNia.Views;
using Xunit;

namespace SolroNia.Tests
{
    public class TimeClockTests
    {
        private static async Task<WebApplication> StartSignedInAsync()
        {
            AppFixture.FreshData();
            var server = await AppFixture.StartServerAsync();
            AppSettings.QOrderServiceAddress = AppFixture.AddressOf(server);
            AppSettings.Employee = null;
            // Cleared before StartApp, so the shift tile's caption can only come from this run.
            AppSettings.IsOpenShift = false;
            AppFixture.StartApp();
            AppFixture.WaitFor(() => PopupNavigation.Instance.PopupStack.LastOrDefault(), popup => popup is EmployeeLoginView, "the sign-in popup");
            Host.Run("tap checkboxKeepMe");
            Host.Run("type inputPassword 1111");
            AppFixture.WaitFor(() => PopupNavigation.Instance.PopupStack.Count, count => count == 0, "the sign-in");
            AppFixture.WaitFor(() => AppSettings.WorkStation, workstation => workstation != null, "the workstation");
            return server;
        }

        /// <summary>A tap a user makes after a pause (the app ignores a second tap within 500 ms).</summary>
        private static void Tap(string what)
        {
            // Clearing _IsOpened_DoubleClick lets the tap through without a real pause; a reply
            // starting with ! marks a failed command.
            AppSettings._IsOpened_DoubleClick = false;
            string reply = Host.Run("tap " + what);
            Assert.False(reply.StartsWith("!"), reply + "\n" + Host.Screen());
        }

        private static void WaitForText(string text)
        {
            // The quotes make the match whole, so a caption does not match inside a longer text.
            AppFixture.WaitFor(() => Host.Screen(), screen => screen.Contains("\"" + text + "\""), "the button " + text);
        }

        /// <summary>Opens the time clock from the main menu and signs in with the ID.</summary>
        private static void OpenTimeClock(string employeeId, string expected)
        {
            AppFixture.WaitForPage<MainView>();
            Tap("TimeClock");
            AppFixture.WaitForPage<TimeClockView>();
            // The ID is typed before Sign in; expected is what shows afterwards, such as Clock In,
            // Clock Out or the error text.
            Host.Run("type inputEmployeeID " + employeeId);
            Tap("Sign in");
            WaitForText(expected);
        }

        [Fact]
        public async Task ABreakIsLeftOutOfTheClockedTimeAndTheReportIsPrinted()
        {
            await using var server = await StartSignedInAsync();
            var store = server.Services.GetRequiredService<PosStore>();
            var now = new DateTime(2026, 12, 14, 9, 0, 0);
            // The lambda captures the local now, so each later change to it moves the server's
            // clock.
            store.Now = () => now;

            OpenTimeClock("1111", "Clock In");
            Tap("Clock In");
            Tap("OK");
            // Clock In alone writes nothing: the record appears only after the role, Server, is
            // chosen and confirmed.
            Assert.Empty(store.TimeClocks);
            Tap("Server");
            Tap("OK");
            AppFixture.WaitForPage<MainView>();
            var record = Assert.Single(store.TimeClocks);
            Assert.Equal(("Server", now), (record.RolesName, record.In));

            // Three hours worked, a 30-minute meal break, then 4 h 30 more: 8 h pass in all, of
            // which 7 h 30 are worked.
            now = now.AddHours(3);
            OpenTimeClock("1111", "Clock Out");
            Tap("Meal break");
            AppFixture.WaitForPage<MainView>();
            now = now.AddMinutes(30);
            OpenTimeClock("1111", "Back from Meal");
            Tap("Back from Meal");
            AppFixture.WaitForPage<MainView>();

            now = now.AddHours(4).AddMinutes(30);
            OpenTimeClock("1111", "Clock Out");
            Tap("Clock Out");
            WaitForText("Print Time Clock Report");
            Assert.Equal(now, record.Out);
            Assert.Equal(TimeSpan.FromHours(7.5), record.Worked(now));

            var clock = Host.CurrentPage.BindingContext;
            Tap("Print Time Clock Report");
            AppFixture.WaitForPage<MainView>();
            // The single printed report shows the same 7.5 h as 07:30:00.
            Assert.Contains("TOTAL WORKED 07:30:00", Assert.Single(store.PrintedTexts));
            // The left screen's header clock no longer asks the server for the time.
            var timer = (System.Timers.Timer)clock.GetType().GetField("Timer", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(clock);
            Assert.False(timer.Enabled);
        }

        [Fact]
        public async Task AWrongIdIsRefusedOnTheTimeClock()
        {
            await using var server = await StartSignedInAsync();

            OpenTimeClock("9001", "Invalid employee ID");
        }

        [Fact]
        public async Task ClockOutIsRefusedWhileTicketsAreOpenForAnEmployeeWithTheFlag()
        {
            await using var server = await StartSignedInAsync();
            var store = server.Services.GetRequiredService<PosStore>();
            // Employee 2 gets the flag, and the one OPER ticket counts as open, so the refusal
            // names 1 ticket.
            store.Employees.Single(e => e.EmployeeID == 2).DoNotAllowUserToClockOutBeforeCloseAllTickets = true;
            store.Tickets.Add(new Ticket(new JsonObject { ["SaleReceiptID"] = "T-1", ["TransactionStatusID"] = "OPER" }));

            OpenTimeClock("2222", "Clock In");
            Tap("Clock In");
            AppFixture.WaitForPage<MainView>();
            OpenTimeClock("2222", "Clock Out");
            Tap("Clock Out");

            AppFixture.WaitFor(() => Host.Dialog, dialog => dialog != null && dialog.Contains("there is 1 ticket still open"), "the refusal");
            Host.Run("answer Close");
            // The refused clock-out leaves the record without an Out time.
            Assert.Null(Assert.Single(store.TimeClocks).Out);
        }

        [Fact]
        public async Task AShiftStartsWithTheTypedAmountAndEndsWithTheClosingAmount()
        {
            await using var server = await StartSignedInAsync();
            var store = server.Services.GetRequiredService<PosStore>();

            Tap("Shift");
            AppFixture.WaitForPage<Start_EndOfShiftView>();
            // The keypad fills from the right with two decimals: 1, 0, 0, 00 make 10000, shown as
            // 100.00.
            foreach (string key in new[] { "1", "0", "0", "00" })
            {
                Tap(key);
            }
            Tap("START");
            AppFixture.WaitForPage<MainView>();
            var shift = Assert.Single(store.Shifts);
            Assert.Equal((100.00m, (DateTime?)null), (shift.OpeningAmount, shift.CloseTime));
            WaitForText("End of Shift");
            // A new start knows nothing of the shift: the main menu asks the server.
            AppSettings.IsOpenShift = false;
            AppFixture.StartApp();
            WaitForText("End of Shift");

            Tap("Shift");
            AppFixture.WaitForPage<Start_EndOfShiftView>();
            // 2, 5, 0, 00 make 250.00, the closing amount.
            foreach (string key in new[] { "2", "5", "0", "00" })
            {
                Tap(key);
            }
            // The caption is matched in full, padding included.
            Tap("End Of Shift                                     Now");
            AppFixture.WaitForPage<MainView>();
            Assert.Equal(250.00m, shift.ClosingAmount);
            Assert.NotNull(shift.CloseTime);
            WaitForText("Start of Shift");
        }
    }
}
