// Stand-in for Xamarin.Essentials (its netstandard build throws NotImplementedInReferenceAssembly
// for MainThread here): the settings page sets the bound terminal list on the main thread and
// waits for it, from its loading thread or from the main thread itself. The main thread is the
// one that Xamarin.Forms' platform services run, here the console host's.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    public static class MainThread
    {
        public static bool IsMainThread
        {
            get { return !Device.IsInvokeRequired; }
        }

        /// <summary>
        /// Runs the action at once on the main thread; from another thread it is queued there and
        /// the task ends when it has run.
        /// </summary>
        public static Task InvokeOnMainThreadAsync(Action action)
        {
            if (IsMainThread)
            {
                action();
                return Task.CompletedTask;
            }
            var done = new TaskCompletionSource<bool>();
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
    }
}
