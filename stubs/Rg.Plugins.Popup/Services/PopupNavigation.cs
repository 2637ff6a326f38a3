// Stand-in for Rg.Plugins.Popup (package not served here): a real popup stack. Push adds the
// popup and sends it Appearing, pop/remove take it off and send it Disappearing, and every
// change raises PopupNavigation.StackChanged so a host (the console stand-in of the Android
// platform) can show the top popup. The app uses both the older static methods and Instance.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    /// <summary>
    /// Entry point of popup navigation. A host reads <c>PopupNavigation.Instance.PopupStack</c>
    /// (bottom first, top popup last) and listens to <see cref="StackChanged"/>.
    /// </summary>
    public static class PopupNavigation
    {
        private static readonly PopupNavigationImpl instance = new PopupNavigationImpl();

        /// <summary>
        /// Raised after a popup was pushed, popped or removed (after its Appearing or
        /// Disappearing ran). The sender is <see cref="Instance"/>; read its PopupStack.
        /// </summary>
        public static event EventHandler StackChanged;

        public static IPopupNavigation Instance
        {
            get { return instance; }
        }

        public static Task PushAsync(PopupPage page, bool animate = true)
        {
            return instance.PushAsync(page, animate);
        }

        public static Task PopAsync(bool animate = true)
        {
            return instance.PopAsync(animate);
        }

        internal static void RaiseStackChanged()
        {
            StackChanged?.Invoke(instance, EventArgs.Empty);
        }
    }

    /// <summary>
    /// The stack behind <see cref="PopupNavigation.Instance"/>. Changes run on the Forms main
    /// thread when the platform says a call comes from another thread, otherwise at once.
    /// </summary>
    internal sealed class PopupNavigationImpl : IPopupNavigation
    {
        private readonly object gate = new object();
        private readonly List<PopupPage> stack = new List<PopupPage>();
        // Popups whose Parent was set here (to Application.Current) and is reset on removal.
        private readonly HashSet<PopupPage> parentedHere = new HashSet<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack
        {
            get
            {
                lock (gate)
                {
                    return stack.ToArray();
                }
            }
        }

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
            {
                return Task.FromException(new ArgumentNullException(nameof(page)));
            }

            return RunOnMainThread(() => Push(page));
        }

        public Task PopAsync(bool animate = true)
        {
            return RunOnMainThread(() =>
            {
                PopupPage top;
                lock (gate)
                {
                    if (stack.Count == 0)
                    {
                        throw new InvalidOperationException("There is no popup to pop.");
                    }

                    top = stack[stack.Count - 1];
                }

                Remove(top);
            });
        }

        public Task PopAllAsync(bool animate = true)
        {
            return RunOnMainThread(PopAll);
        }

        public Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
            {
                return Task.FromException(new ArgumentNullException(nameof(page)));
            }

            return RunOnMainThread(() => Remove(page));
        }

        private void Push(PopupPage page)
        {
            lock (gate)
            {
                if (stack.Contains(page))
                {
                    throw new InvalidOperationException("The popup is already on the stack.");
                }

                stack.Add(page);

                // Parenting the popup to the application gives it the application's resources
                // (implicit styles, DynamicResource) the way MainPage gets them.
                Application application = Application.Current;
                if (page.Parent == null && application != null)
                {
                    page.Parent = application;
                    parentedHere.Add(page);
                }
            }

            try
            {
                page.SendAppearing();
            }
            finally
            {
                PopupNavigation.RaiseStackChanged();
            }
        }

        private void Remove(PopupPage page)
        {
            lock (gate)
            {
                if (!stack.Remove(page))
                {
                    throw new InvalidOperationException("The popup is not on the stack.");
                }
            }

            try
            {
                page.SendDisappearing();
            }
            finally
            {
                Unparent(page);
                PopupNavigation.RaiseStackChanged();
            }
        }

        private void PopAll()
        {
            PopupPage[] removed;
            lock (gate)
            {
                removed = stack.ToArray();
                stack.Clear();
            }

            if (removed.Length == 0)
            {
                return;
            }

            Exception first = null;
            for (int i = removed.Length - 1; i >= 0; i--)
            {
                try
                {
                    removed[i].SendDisappearing();
                }
                catch (Exception ex)
                {
                    if (first == null)
                    {
                        first = ex;
                    }
                }
                finally
                {
                    Unparent(removed[i]);
                }
            }

            PopupNavigation.RaiseStackChanged();

            if (first != null)
            {
                throw first;
            }
        }

        private void Unparent(PopupPage page)
        {
            lock (gate)
            {
                if (!parentedHere.Remove(page))
                {
                    return;
                }
            }

            if (page.Parent == Application.Current)
            {
                page.Parent = null;
            }
        }

        private static Task RunOnMainThread(Action action)
        {
            if (!IsInvokeRequired())
            {
                try
                {
                    action();
                    return Task.CompletedTask;
                }
                catch (Exception ex)
                {
                    return Task.FromException(ex);
                }
            }

            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    action();
                    done.SetResult(true);
                }
                catch (Exception ex)
                {
                    done.SetException(ex);
                }
            });
            return done.Task;
        }

        private static bool IsInvokeRequired()
        {
            try
            {
                return Device.IsInvokeRequired;
            }
            catch (InvalidOperationException)
            {
                // No platform services set (e.g. a unit test without a host): run in place.
                return false;
            }
        }
    }
}
