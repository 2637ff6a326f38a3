/*
 * Every public method funnels its UI work through OnMainThread, which queues it with
 * Device.BeginInvokeOnMainThread and returns a task that completes with the UI call's result or
 * exception. Alerts, confirms and action sheets go to CurrentPage, which is the topmost modal page
 * or else the main page, unwrapped from a NavigationPage. The two ShowDialog overloads instead
 * push the message popup and wait for it to close.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SolroNia.Contracts.General;
using SolroNia.Utility.Enum;
using SolroNia.Views;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace SolroNia.Services.General
{
    /// <summary>
    /// Shows the app's messages (ShowDialog in its message popup, the rest with the page alerts of
    /// Xamarin.Forms), always on the main thread because the view models call it from worker threads.
    /// </summary>
    public class DialogService : IDialogService
    {
        public Task ShowDialog(string message, string title, string buttonLabel, eMessage type = eMessage.None)
        {
            return ShowPopupAsync(() => new PopupShowDialogView(message, title, buttonLabel, type));
        }

        public Task ShowDialog(string message, string title, string buttonLabel, bool backServerAddress, eMessage type = eMessage.None)
        {
            // After OK the popup's view model opens the server address page.
            return ShowPopupAsync(() => new PopupShowDialogView(message, title, buttonLabel, backServerAddress, type));
        }

        public void ShowToast(string message)
        {
            // The explicit 5000 makes the call bind to the two-parameter overload instead of
            // calling this one again.
            ShowToast(message, 5000);
        }

        public void ShowToast(string message, int duration = 5000)
        {
            // The returned task is dropped, so the toast call returns at once while the untitled
            // alert stays up.
            ShowAlertAsync(message, string.Empty, "OK");
        }

        public Task ShowAlertAsync(string message, string title, string buttonLabel)
        {
            // ContinueWith turns the plain Task into Task<bool> so it fits OnMainThread; the value
            // is always true.
            return OnMainThread(() => CurrentPage.DisplayAlert(title, message, buttonLabel).ContinueWith(t => true));
        }

        public Task<string> ShowActionSheet(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons)
        {
            return OnMainThread(() => CurrentPage.DisplayActionSheet(title, cancel, destructive, buttons));
        }

        public Task<bool> ShowConfirmOnlyOKAsync(string message, string title, string okLabel, eMessage info = eMessage.None, bool onlyOK = false)
        {
            // With onlyOK, the single-button alert always yields true; otherwise the result is the
            // user's OK-or-Cancel choice.
            if (onlyOK)
            {
                return OnMainThread(() => CurrentPage.DisplayAlert(title, message, okLabel).ContinueWith(t => true));
            }
            return ShowConfirmAsync(message, title, okLabel, "Cancel", info);
        }

        public Task<bool> ShowConfirmAsync(string message, string title, string okLabel, string cancelLabel, eMessage info = eMessage.None)
        {
            return OnMainThread(() => CurrentPage.DisplayAlert(title, message, okLabel, cancelLabel));
        }

        public Task<string> SelectActionAsync(string message, string title, IEnumerable<string> options)
        {
            return SelectActionAsync(message, title, "Cancel", options);
        }

        public Task<string> SelectActionAsync(string message, string title, string cancelLabel, IEnumerable<string> options)
        {
            // The sheet has no message line, so message shows only when title is null; a null
            // options throws inside the queued lambda and ends the returned task with that
            // exception.
            return OnMainThread(() => CurrentPage.DisplayActionSheet(title ?? message, cancelLabel, null, options.ToArray()));
        }

        /// <summary>
        /// Shows the message popup and completes when it has closed.
        /// </summary>
        private static Task<bool> ShowPopupAsync(System.Func<PopupShowDialogView> create)
        {
            return OnMainThread(async () =>
            {
                PopupShowDialogView popup = create();
                await PopupNavigation.Instance.PushAsync(popup);
                await popup.PopupClosedTask;
                return true;
            });
        }

        private static Page CurrentPage
        {
            get
            {
                Page page = Application.Current.MainPage;
                // The last modal page is the topmost one; with an empty modal stack LastOrDefault
                // gives null and the main page is kept. A null MainPage makes the alert call throw
                // inside the lambda.
                page = page?.Navigation.ModalStack.LastOrDefault() ?? page;
                return (page as NavigationPage)?.CurrentPage ?? page;
            }
        }

        private static Task<T> OnMainThread<T>(System.Func<Task<T>> show)
        {
            var completion = new TaskCompletionSource<T>();
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    // show() runs inside the try, so both a synchronous throw and a failed task
                    // reach SetException instead of being lost in the fire-and-forget callback.
                    completion.SetResult(await show());
                }
                catch (System.Exception ex)
                {
                    completion.SetException(ex);
                }
            });
            return completion.Task;
        }
    }
}
