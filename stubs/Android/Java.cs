// Stands in for Mono.Android's Java.Lang and Android.Runtime types the renderers use: Java objects
// (a handle until disposed), Java exceptions, runnables and the system clock.
using System;
using System.Threading;

namespace Java.Lang
{
    /// <summary>
    /// A Java object: Handle is the peer's handle, non-zero until the object is disposed.
    /// </summary>
    public class Object : Android.Runtime.IJavaObject
    {
        private static long lastHandle;

        public Object()
        {
            Handle = new IntPtr(Interlocked.Increment(ref lastHandle));
        }

        public IntPtr Handle { get; private set; }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            Handle = IntPtr.Zero;
        }
    }

    public class Exception : System.Exception
    {
    }

    public interface ICharSequence : Android.Runtime.IJavaObject
    {
    }

    public interface IRunnable : Android.Runtime.IJavaObject
    {
        void Run();
    }

    public class Runnable : Object, IRunnable
    {
        private readonly Action handler;

        public Runnable(Action handler)
        {
            this.handler = handler;
        }

        public void Run()
        {
            handler();
        }
    }

    public static class JavaSystem
    {
        public static long CurrentTimeMillis()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }
    }

    /// <summary>
    /// A Java string handed to text watchers.
    /// </summary>
    internal sealed class JavaString : Object, ICharSequence, Android.Text.IEditable
    {
        private readonly string text;

        public JavaString(string text)
        {
            this.text = text;
        }

        public override string ToString()
        {
            return text;
        }
    }
}

namespace Android.Runtime
{
    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;
    }
}
