// Stands in for the Android platform head (no Android here): the main looper (one UI thread with
// a work queue and a SynchronizationContext), and the IPlatformServices, DeviceInfo, Ticker,
// isolated storage and system resources that Forms.Init would set up on Android.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace FormsHost
{
    /// <summary>
    /// The main thread: runs queued work one item at a time, like Android's main looper.
    /// </summary>
    internal sealed class UiThread
    {
        private static readonly TimeSpan InvokeTimeout = TimeSpan.FromSeconds(60);
        private readonly object gate = new object();
        private readonly Queue<Action> queue = new Queue<Action>();
        private readonly Thread thread;
        private readonly Action<Exception> onError;
        private readonly Action afterEach;
        private bool busy;
        private long done;

        public UiThread(Action<Exception> onError, Action afterEach)
        {
            this.onError = onError;
            this.afterEach = afterEach;
            thread = new Thread(Loop) { IsBackground = true, Name = "Forms main thread" };
            thread.Start();
        }

        public bool IsCurrent
        {
            get { return Thread.CurrentThread == thread; }
        }

        public void Post(Action action)
        {
            lock (gate)
            {
                queue.Enqueue(action);
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>
        /// Runs the function on the main thread and returns its result (inline when already
        /// there); an exception is thrown again on the caller's thread.
        /// </summary>
        public T Invoke<T>(Func<T> function)
        {
            if (IsCurrent)
            {
                return function();
            }

            T result = default(T);
            ExceptionDispatchInfo error = null;
            using (var finished = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try
                    {
                        result = function();
                    }
                    catch (Exception ex)
                    {
                        error = ExceptionDispatchInfo.Capture(ex);
                    }
                    finally
                    {
                        finished.Set();
                    }
                });
                if (!finished.Wait(InvokeTimeout))
                {
                    throw new TimeoutException("The main thread has been busy for " + InvokeTimeout.TotalSeconds + " s (blocked?).");
                }
            }

            error?.Throw();
            return result;
        }

        /// <summary>
        /// Waits until the queue has stayed empty for <paramref name="quiet"/>, at most
        /// <paramref name="max"/>. On the main thread itself the queue is run here instead.
        /// </summary>
        public void WaitIdle(TimeSpan quiet, TimeSpan max)
        {
            DateTime deadline = DateTime.UtcNow + max;
            if (IsCurrent)
            {
                Pump(deadline, quiet);
                return;
            }

            lock (gate)
            {
                long seen = -1;
                DateTime idleSince = DateTime.UtcNow;
                while (DateTime.UtcNow < deadline)
                {
                    if (queue.Count > 0 || busy || seen != done)
                    {
                        seen = done;
                        idleSince = DateTime.UtcNow;
                    }
                    else if (DateTime.UtcNow - idleSince >= quiet)
                    {
                        return;
                    }

                    TimeSpan left = deadline - DateTime.UtcNow;
                    Monitor.Wait(gate, left < quiet ? left : quiet);
                }
            }
        }

        /// <summary>
        /// Lets time pass: sleeps, or on the main thread runs queued work until then.
        /// </summary>
        public void Sleep(TimeSpan time)
        {
            if (IsCurrent)
            {
                Pump(DateTime.UtcNow + time, time);
            }
            else
            {
                Thread.Sleep(time);
            }
        }

        private void Pump(DateTime deadline, TimeSpan quiet)
        {
            DateTime idleSince = DateTime.UtcNow;
            while (DateTime.UtcNow < deadline)
            {
                Action action = null;
                lock (gate)
                {
                    if (queue.Count > 0)
                    {
                        action = queue.Dequeue();
                    }
                }

                if (action != null)
                {
                    RunOne(action);
                    idleSince = DateTime.UtcNow;
                }
                else if (DateTime.UtcNow - idleSince >= quiet)
                {
                    return;
                }
                else
                {
                    Thread.Sleep(10);
                }
            }
        }

        private void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new UiSynchronizationContext(this));
            while (true)
            {
                Action action;
                lock (gate)
                {
                    while (queue.Count == 0)
                    {
                        busy = false;
                        Monitor.PulseAll(gate);
                        Monitor.Wait(gate);
                    }

                    action = queue.Dequeue();
                    busy = true;
                }

                RunOne(action);
                lock (gate)
                {
                    done++;
                }
            }
        }

        private void RunOne(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                onError(ex);
            }

            try
            {
                afterEach();
            }
            catch (Exception ex)
            {
                onError(ex);
            }
        }
    }

    /// <summary>
    /// Sends await continuations and posts of code on the main thread back to it.
    /// </summary>
    internal sealed class UiSynchronizationContext : SynchronizationContext
    {
        private readonly UiThread ui;

        public UiSynchronizationContext(UiThread ui)
        {
            this.ui = ui;
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            ui.Post(() => d(state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            ui.Invoke(() =>
            {
                d(state);
                return true;
            });
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }
    }

    /// <summary>
    /// What Forms.Init sets as Device.PlatformServices on Android.
    /// </summary>
    internal sealed class ConsolePlatformServices : IPlatformServices
    {
        private static readonly HttpClient http = new HttpClient();
        private readonly UiThread ui;
        private readonly Assembly appAssembly;

        public ConsolePlatformServices(UiThread ui, Assembly appAssembly)
        {
            this.ui = ui;
            this.appAssembly = appAssembly;
        }

        public bool IsInvokeRequired
        {
            get { return !ui.IsCurrent; }
        }

        /// <summary>
        /// Always Light in this stub; on Android the theme comes from the device's night-mode
        /// setting.
        /// </summary>
        public OSAppTheme RequestedTheme
        {
            get { return OSAppTheme.Light; }
        }

        public string RuntimePlatform
        {
            get { return Device.Android; }
        }

        public void BeginInvokeOnMainThread(Action action)
        {
            ui.Post(action);
        }

        public Ticker CreateTicker()
        {
            return new ConsoleTicker(ui);
        }

        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies().Union(new[] { appAssembly }).ToArray();
        }

        public string GetHash(string input)
        {
            return GetMD5Hash(input);
        }

        public string GetMD5Hash(string input)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input ?? string.Empty));
                return string.Concat(hash.Select(b => b.ToString("x2")));
            }
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            // The sp sizes Xamarin.Forms uses on Android.
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }

        /// <summary>
        /// Every name gives Color.Default here; Android's version returns platform colors for the
        /// names it knows.
        /// </summary>
        public Color GetNamedColor(string name)
        {
            return Color.Default;
        }

        /// <summary>
        /// The cancellation token is ignored here, so a cancelled load still runs to the end;
        /// Android's version passes the token on to its request.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            return http.GetStreamAsync(uri);
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            return new FolderStorage(Path.Combine(Host.DataFolder, "IsolatedStorage"));
        }

        /// <summary>
        /// Only writes a note, which Run prints with the next command's output; Android opens the
        /// URI in another app through a view intent.
        /// </summary>
        public void OpenUriAction(Uri uri)
        {
            Host.Note("open uri " + uri);
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            // Like Android's Handler.PostDelayed: the callback runs on the main thread and is
            // scheduled again while it returns true; it ends with the app that started it.
            int generation = Host.Generation;
            Timer timer = null;
            timer = new Timer(_ => ui.Post(() =>
            {
                if (generation == Host.Generation && callback())
                {
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                }
                else
                {
                    timer.Dispose();
                }
            }), null, interval, Timeout.InfiniteTimeSpan);
        }

        public void QuitApplication()
        {
            Host.Note("the app asked to quit");
        }

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // A rough text measure: about 9 dp a character, 40 dp a line.
            string text = Screen.TextOf(view) ?? string.Empty;
            // Android measures the native view; here only the text length counts. For example, 10
            // characters with an unbounded width give Math.Min(1280, 9 * 10 + 24) = 114 wide by 40
            // high, and the minimum is always 24 by 40.
            double width = Math.Min(double.IsInfinity(widthConstraint) ? 1280 : widthConstraint, 9 * text.Length + 24);
            return new SizeRequest(new Size(width, 40), new Size(24, 40));
        }
    }

    /// <summary>
    /// A landscape restaurant tablet: 1920 x 1200 pixels at density 1.5 (as the
    /// Xamarin.Essentials stand-in's DeviceDisplay says), so 1280 x 800 device units.
    /// </summary>
    internal sealed class ConsoleDeviceInfo : DeviceInfo
    {
        public static readonly Size Scaled = new Size(1280, 800);

        /// <summary>
        /// Fixed sizes in this stub; on Android, DeviceInfo reads them from the display, and they
        /// follow rotation.
        /// </summary>
        public override Size PixelScreenSize
        {
            get { return new Size(1920, 1200); }
        }

        public override Size ScaledScreenSize
        {
            get { return Scaled; }
        }

        public override double ScalingFactor
        {
            get { return 1.5; }
        }
    }

    /// <summary>
    /// Drives Forms animations at about 60 frames a second on the main thread.
    /// </summary>
    internal sealed class ConsoleTicker : Ticker
    {
        private readonly UiThread ui;
        private Timer timer;

        public ConsoleTicker(UiThread ui)
        {
            this.ui = ui;
        }

        protected override void EnableTimer()
        {
            timer?.Dispose();
            timer = new Timer(_ => ui.Post(() => SendSignals()), null, 16, 16);
        }

        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
        }
    }

    /// <summary>
    /// Isolated storage in a folder (UriImageSource's cache needs one).
    /// </summary>
    internal sealed class FolderStorage : IIsolatedStorageFile
    {
        private readonly string root;

        public FolderStorage(string root)
        {
            this.root = root;
            Directory.CreateDirectory(root);
        }

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Full(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path)
        {
            return Task.FromResult(Directory.Exists(Full(path)));
        }

        public Task<bool> GetFileExistsAsync(string path)
        {
            return Task.FromResult(File.Exists(Full(path)));
        }

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path)
        {
            return Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
        }

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access)
        {
            return Task.FromResult<Stream>(File.Open(Full(path), mode, access));
        }

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            return Task.FromResult<Stream>(File.Open(Full(path), mode, access, share));
        }

        private string Full(string path)
        {
            return Path.Combine(root, path);
        }
    }

    /// <summary>
    /// The device styles Application.Resources falls back to (Android's ResourcesProvider).
    /// </summary>
    internal sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var resources = new ResourceDictionary();
            resources[Device.Styles.TitleStyleKey] = LabelStyle(24);
            resources[Device.Styles.SubtitleStyleKey] = LabelStyle(16);
            resources[Device.Styles.BodyStyleKey] = LabelStyle(16);
            resources[Device.Styles.CaptionStyleKey] = LabelStyle(12);
            resources[Device.Styles.ListItemTextStyleKey] = LabelStyle(16);
            resources[Device.Styles.ListItemDetailTextStyleKey] = LabelStyle(14);
            return resources;
        }

        private static Style LabelStyle(double size)
        {
            var style = new Style(typeof(Label));
            style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = size });
            return style;
        }
    }
}
