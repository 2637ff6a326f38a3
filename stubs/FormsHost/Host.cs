// Stands in for the Android platform head (no Android here): what MainActivity and Forms.Init
// do (platform services, DependencyService registrations, LoadApplication, start), and what the
// platform's renderers do for pages: show MainPage, the navigation and modal stacks and the
// popups, sending Appearing/Disappearing when the shown page changes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using SolroNia.Contracts.Data;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace FormsHost
{
    /// <summary>
    /// The console platform. Tests call <see cref="Setup"/> and <see cref="Start"/>, then drive
    /// the app with <see cref="Run"/> and read <see cref="CurrentPage"/> and <see cref="Screen"/>.
    /// </summary>
    public static class Host
    {
        private static readonly object gate = new object();
        private static readonly StringBuilder notes = new StringBuilder();
        private static UiThread ui;
        private static SolroNia.Application application;
        private static HostNavigation navigation;
        // The pages that have been sent Appearing and not yet Disappearing, outermost first.
        private static List<Page> shown = new List<Page>();
        private static bool refreshPosted;

        /// <summary>
        /// $SOLRONIA_DATA when set, otherwise &lt;LocalApplicationData&gt;/SolroNia (the folder of
        /// the Plugin.Settings and Xamarin.Essentials stand-ins).
        /// </summary>
        public static string DataFolder
        {
            get { return Stubs.Shared.JsonFileStore.DataFolder; }
        }

        /// <summary>
        /// The application started by <see cref="Start"/>.
        /// </summary>
        public static SolroNia.Application App
        {
            get { return application; }
        }

        /// <summary>
        /// The page the user sees: the top popup (other than the app's message popup), else the top
        /// of the navigation stack of the top modal or of MainPage.
        /// </summary>
        public static Page CurrentPage
        {
            get
            {
                Setup();
                return ui.Invoke(() =>
                {
                    // The app's message popup counts as a dialog (Dialog), not as a page.
                    PopupPage popup = PopupNavigation.Instance.PopupStack.LastOrDefault(p => !Dialogs.IsMessagePopup(p));
                    return popup ?? ShownPages(false).LastOrDefault();
                });
            }
        }

        /// <summary>
        /// The open alert, action sheet, prompt or message popup as printed, or null when none is open.
        /// </summary>
        public static string Dialog
        {
            get { return Dialogs.Top?.ToString(); }
        }

        /// <summary>
        /// Sets up the platform: main thread, Device.PlatformServices, Device.Info, the tablet
        /// idiom, the DependencyService services and the dialog and popup hooks. Idempotent.
        /// </summary>
        public static void Setup()
        {
            lock (gate)
            {
                if (ui != null)
                {
                    return;
                }

                // Android gives every app its files folders; .NET reports a folder that does not
                // exist yet as "" (e.g. ~/.local/share on a fresh machine), so make them.
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create);
                ui = new UiThread(ReportError, Refresh);
                Device.PlatformServices = new ConsolePlatformServices(ui, typeof(SolroNia.Application).Assembly);
                Device.Info = new ConsoleDeviceInfo();
                Device.SetIdiom(TargetIdiom.Tablet);
                DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
                DependencyService.Register<IDeviceService, DeviceService>();
                DependencyService.Register<IAppService, AppService>();
                DependencyService.Register<IKeyboardHelper, KeyboardHelper>();
                Dialogs.Subscribe();
                PopupNavigation.StackChanged += (sender, e) => RequestRefresh();
            }
        }

        /// <summary>
        /// Creates the app on the main thread (LoadApplication), sends it Start and shows its
        /// MainPage. A second call replaces the app, closing what the first one had open.
        /// </summary>
        public static SolroNia.Application Start()
        {
            Setup();
            SolroNia.Application started = ui.Invoke(() =>
            {
                Stop();
                application = new SolroNia.Application();
                navigation = new HostNavigation(application, RequestRefresh);
                application.NavigationProxy.Inner = navigation;
                application.PropertyChanged += OnApplicationPropertyChanged;
                application.ModalPushed += OnModalChanged;
                application.ModalPopped += OnModalChanged;
                application.DescendantAdded += OnDescendantChanged;
                application.DescendantRemoved += OnDescendantChanged;
                application.SendStart();
                Refresh();
                return application;
            });
            WaitIdle();
            return started;
        }

        /// <summary>
        /// The screen as printed after each command: the shown page's tree, then the top
        /// popup's tree and the open dialog, if any.
        /// </summary>
        public static string Screen()
        {
            Setup();
            return ui.Invoke(() =>
            {
                var text = new StringBuilder();
                Page root = navigation?.CurrentRoot;
                if (root == null)
                {
                    return "(no page)" + Environment.NewLine;
                }

                text.Append(FormsHost.Screen.Print(VisibleNodes(false)));
                PopupPage popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
                if (popup != null)
                {
                    text.AppendLine("-- popup --");
                    text.Append(FormsHost.Screen.Print(FormsHost.Screen.Walk(popup)));
                }

                Dialog dialog = Dialogs.Top;
                if (dialog != null)
                {
                    text.AppendLine("-- dialog --").AppendLine(dialog.ToString());
                }

                return text.ToString();
            });
        }

        /// <summary>
        /// Runs one command as the user would (show, tap, type, select, answer, back, swipe,
        /// sign, wait, quit), lets the main thread settle, and returns what happened and the
        /// screen.
        /// </summary>
        public static string Run(string command)
        {
            Setup();
            string line = (command ?? string.Empty).Trim();
            int space = line.IndexOf(' ');
            string verb = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
            string rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
            string result;
            try
            {
                result = Commands.Run(verb, rest, ui);
            }
            catch (Exception ex)
            {
                // Thrown by the app while it handled the input: a crash on Android.
                ReportError(ex);
                result = "! " + verb + " failed: " + ex.Message;
            }

            if (verb != "quit")
            {
                WaitIdle();
            }

            var output = new StringBuilder();
            if (!string.IsNullOrEmpty(result))
            {
                output.AppendLine(result);
            }

            output.Append(TakeNotes());
            if (verb != "quit")
            {
                output.Append(Screen());
            }

            return output.ToString();
        }

        /// <summary>
        /// Runs code on the main thread and waits for it (inline when already there).
        /// </summary>
        public static T Invoke<T>(Func<T> function)
        {
            Setup();
            return ui.Invoke(function);
        }

        /// <summary>
        /// Runs code on the main thread and waits for it (inline when already there).
        /// </summary>
        public static void Invoke(Action action)
        {
            Setup();
            ui.Invoke(() =>
            {
                action();
                return true;
            });
        }

        /// <summary>
        /// Waits until the main thread has had nothing to do for a moment (at most 3 s).
        /// </summary>
        public static void WaitIdle()
        {
            Setup();
            ui.WaitIdle(TimeSpan.FromMilliseconds(150), TimeSpan.FromSeconds(3));
        }

        internal static HostNavigation Navigation
        {
            get { return navigation; }
        }

        /// <summary>
        /// The visible elements of the shown page (navigation bar items included), or of the
        /// top popup when <paramref name="topOnly"/> and a popup is open.
        /// </summary>
        internal static List<Node> VisibleNodes(bool topOnly)
        {
            PopupPage popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
            if (topOnly && popup != null)
            {
                return FormsHost.Screen.Walk(popup);
            }

            Page root = navigation?.CurrentRoot;
            if (root == null)
            {
                return new List<Node>();
            }

            return FormsHost.Screen.Walk(navigation.PushedOver(root).LastOrDefault() ?? root);
        }

        internal static void Note(string text)
        {
            lock (gate)
            {
                notes.AppendLine(text);
            }
        }

        internal static void ReportError(Exception ex)
        {
            // The exception and the first frames of its stack.
            Note("! unhandled on the main thread: " + string.Join(Environment.NewLine, ex.ToString().Split('\n').Take(12).Select(l => l.TrimEnd())));
        }

        /// <summary>
        /// Compares the pages shown now with those shown before and sends Disappearing to the
        /// pages no longer shown (innermost first), then Appearing to the new ones. Runs after
        /// every piece of main-thread work.
        /// </summary>
        internal static void Refresh()
        {
            refreshPosted = false;
            if (application == null)
            {
                return;
            }

            List<Page> now = ShownPages(true);
            List<Page> gone = shown.Where(p => !now.Contains(p)).Reverse().ToList();
            List<Page> added = now.Where(p => !shown.Contains(p)).ToList();
            shown = now;
            foreach (Page page in gone)
            {
                Guard(page.SendDisappearing);
            }

            foreach (Page page in added)
            {
                // A page with a renderer is platform-enabled; only then does it send its alerts.
                Guard(() => page.IsPlatformEnabled = true);
                Guard(page.SendAppearing);
                if (!(page.Parent is Page) || navigation.PushedOver(navigation.CurrentRoot).Contains(page))
                {
                    // A root page gets the screen's size, as its renderer would give it.
                    Guard(() => page.Layout(new Rectangle(Point.Zero, ConsoleDeviceInfo.Scaled)));
                }
            }
        }

        private static void RequestRefresh()
        {
            if (ui.IsCurrent)
            {
                return;
            }

            lock (gate)
            {
                if (refreshPosted)
                {
                    return;
                }

                refreshPosted = true;
            }

            ui.Post(() => { });
        }

        /// <summary>
        /// The shown pages: the top modal or MainPage, the pages pushed over it, and down each
        /// page container to its current page; with the popups when asked.
        /// </summary>
        private static List<Page> ShownPages(bool withPopups)
        {
            var pages = new List<Page>();
            Page root = navigation?.CurrentRoot;
            if (root != null)
            {
                AddChain(root, pages);
                Page over = navigation.PushedOver(root).LastOrDefault();
                if (over != null)
                {
                    // The pushed page covers the root.
                    pages.Clear();
                    AddChain(over, pages);
                }
            }

            if (withPopups)
            {
                pages.AddRange(PopupNavigation.Instance.PopupStack);
            }

            return pages;
        }

        private static void AddChain(Page page, List<Page> pages)
        {
            while (page != null && !pages.Contains(page))
            {
                pages.Add(page);
                page = (page as IPageContainer<Page>)?.CurrentPage;
            }
        }

        private static void OnApplicationPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Application.MainPage) && sender == application)
            {
                // As Platform.SetPage on Android: a new MainPage starts without modals.
                navigation.Reset();
                RequestRefresh();
            }
        }

        private static void OnModalChanged(object sender, EventArgs e)
        {
            RequestRefresh();
        }

        private static void OnDescendantChanged(object sender, ElementEventArgs e)
        {
            if (e.Element is Page)
            {
                RequestRefresh();
            }
        }

        /// <summary>Counts app starts; a timer of an earlier start no longer fires (as in a new process).</summary>
        internal static int Generation { get; private set; }

        /// <summary>
        /// Detaches the previous app: its dialogs are cancelled, popups closed, pages hidden.
        /// </summary>
        private static void Stop()
        {
            Generation++;
            Dialogs.CancelAll();
            Commands.Reset();
            if (application == null)
            {
                return;
            }

            application.PropertyChanged -= OnApplicationPropertyChanged;
            application.ModalPushed -= OnModalChanged;
            application.ModalPopped -= OnModalChanged;
            application.DescendantAdded -= OnDescendantChanged;
            application.DescendantRemoved -= OnDescendantChanged;
            Guard(() => PopupNavigation.Instance.PopAllAsync(false).Wait());
            foreach (Page page in shown.AsEnumerable().Reverse())
            {
                Guard(page.SendDisappearing);
            }

            shown = new List<Page>();
            application = null;
        }

        private static string TakeNotes()
        {
            lock (gate)
            {
                string text = notes.ToString();
                notes.Clear();
                return text;
            }
        }

        private static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                ReportError(ex);
            }
        }
    }
}
