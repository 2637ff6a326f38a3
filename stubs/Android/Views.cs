// Stands in for Mono.Android's Android.Content, Android.App, Android.OS, Android.Graphics,
// Android.Text, Android.Views (+ Animations, InputMethods) types the renderers use: the view tree
// with one focus owner per window, key dispatch, the activity's window and inflater, the main
// looper, bitmaps and the input method (the soft keyboard) as far as showing and hiding goes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Graphics;
using Android.InputMethodServices;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Views.InputMethods;

namespace Android
{
    public sealed class Resource
    {
        public sealed class Id
        {
            /// <summary>android.R.id.content: the activity's content frame.</summary>
            public const int Content = 16908290;
        }
    }
}

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";

        private InputMethodManager inputMethodManager;

        /// <summary>The app package's resources (see Activity).</summary>
        internal ResourceTable Resources { get; set; }

        public Java.Lang.Object GetSystemService(string name)
        {
            if (name != InputMethodService)
            {
                return null;
            }
            return inputMethodManager ?? (inputMethodManager = new InputMethodManager());
        }
    }
}

namespace Android.App
{
    /// <summary>
    /// An activity of the app whose package (resources and exported renderers) is the given
    /// assembly, with a window: decor view, content frame (android.R.id.content).
    /// </summary>
    public class Activity : Android.Content.Context
    {
        public Activity(Assembly package)
        {
            Resources = new Android.Content.ResourceTable(package);
            Window = new Window(this);
            LayoutInflater = new LayoutInflater(this);
        }

        public Window Window { get; }

        public LayoutInflater LayoutInflater { get; }

        public void SetContentView(View view)
        {
            var content = (ViewGroup)Window.DecorView.FindViewById(Android.Resource.Id.Content);
            content.RemoveAllViews();
            content.AddView(view);
        }
    }
}

namespace Android.OS
{
    public interface IBinder : IJavaObject
    {
    }

    public sealed class Looper : Java.Lang.Object
    {
        public static Looper MainLooper { get; } = new Looper();

        /// <summary>
        /// Android's main looper and Forms' main thread are one thread; here it is the one the
        /// head gives Forms, so the main looper posts through Forms.
        /// </summary>
        internal void Post(Action action)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(action);
        }
    }

    public class Handler : Java.Lang.Object
    {
        private readonly Looper looper;

        public Handler(Looper looper)
        {
            this.looper = looper;
        }

        public bool Post(Java.Lang.IRunnable runnable)
        {
            looper.Post(runnable.Run);
            return true;
        }
    }
}

namespace Android.Graphics
{
    /// <summary>
    /// A decoded image. Decoding reads PNG only (its size from the IHDR chunk); other data
    /// decodes to null, as BitmapFactory answers for data it can't read.
    /// </summary>
    public sealed class Bitmap : Java.Lang.Object
    {
        private Bitmap(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }

        public int Height { get; }

        internal static Bitmap Decode(byte[] data)
        {
            byte[] signature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
            if (data == null || data.Length < 24 || !data.Take(8).SequenceEqual(signature))
            {
                return null;
            }
            return new Bitmap(BigEndian(data, 16), BigEndian(data, 20));
        }

        private static int BigEndian(byte[] data, int at)
        {
            return (data[at] << 24) | (data[at + 1] << 16) | (data[at + 2] << 8) | data[at + 3];
        }
    }

    public struct Color
    {
    }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        Null = 0,
        ClassText = 1,
        ClassNumber = 2,
        NumberFlagSigned = 0x1000,
        NumberFlagDecimal = 0x2000,
    }

    public interface IEditable : Java.Lang.ICharSequence
    {
    }

    public interface ITextWatcher : IJavaObject
    {
        void AfterTextChanged(IEditable s);

        void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after);

        void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count);
    }
}

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Gone = 8,
    }

    public enum Keycode
    {
        Num0 = 7,
        Num9 = 16,
        Del = 67,
        NumpadDot = 158,
        NumpadEnter = 160,
    }

    public enum KeyEventActions
    {
        Down = 0,
    }

    [Flags]
    public enum KeyEventFlags
    {
        SoftKeyboard = 2,
        KeepTouchMode = 4,
    }

    [Flags]
    public enum MetaKeyStates
    {
    }

    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(long downTime, long eventTime, KeyEventActions action, Keycode code, int repeat, MetaKeyStates metaState, int deviceId, int scancode, KeyEventFlags flags)
        {
            Action = action;
            KeyCode = code;
        }

        public KeyEventActions Action { get; }

        public Keycode KeyCode { get; }
    }

    /// <summary>
    /// A view in a tree. The window's focus owner is kept at the root: RequestFocus moves it
    /// (the old owner hears first), ClearFocus on the owner or an ancestor clears it.
    /// </summary>
    public class View : Java.Lang.Object
    {
        internal ViewGroup parent;
        internal Window window;
        private View focused;

        public View(Android.Content.Context context)
        {
            Context = context;
        }

        public Android.Content.Context Context { get; }

        /// <summary>The window's token while the view is in a window, else null.</summary>
        public IBinder WindowToken
        {
            get { return Root.window; }
        }

        public int Id { get; set; } = -1;

        public bool Focusable { get; set; }

        public bool FocusableInTouchMode { get; set; }

        public bool Enabled { get; set; } = true;

        public ViewStates Visibility { get; set; }

        public Animation Animation { get; set; }

        public bool DrawingCacheEnabled { get; set; }

        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        public bool IsFocused
        {
            get { return Root.focused == this; }
        }

        public bool HasFocus
        {
            get
            {
                for (View view = Root.focused; view != null; view = view.parent)
                {
                    if (view == this)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        internal event Action<bool> FocusChanged;

        public bool RequestFocus()
        {
            View root = Root;
            View old = root.focused;
            if (old == this)
            {
                return true;
            }
            root.focused = this;
            old?.OnFocusChanged(false);
            // The old owner's handlers may have moved focus on again.
            if (root.focused != this)
            {
                return false;
            }
            OnFocusChanged(true);
            return true;
        }

        public void ClearFocus()
        {
            if (HasFocus)
            {
                View root = Root;
                View old = root.focused;
                root.focused = null;
                old.OnFocusChanged(false);
            }
        }

        public View FindViewById(int id)
        {
            return Find(id);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return Find(id) as T;
        }

        public virtual bool DispatchKeyEvent(KeyEvent e)
        {
            return false;
        }

        internal virtual View Find(int id)
        {
            return Id == id ? this : null;
        }

        internal virtual void OnFocusChanged(bool gainFocus)
        {
            FocusChanged?.Invoke(gainFocus);
        }

        private View Root
        {
            get
            {
                View view = this;
                while (view.parent != null)
                {
                    view = view.parent;
                }
                return view;
            }
        }
    }

    public class ViewGroup : View
    {
        private readonly List<View> children = new List<View>();

        public ViewGroup(Android.Content.Context context) : base(context)
        {
        }

        public View GetChildAt(int index)
        {
            return index >= 0 && index < children.Count ? children[index] : null;
        }

        public void AddView(View child)
        {
            AddView(child, child.LayoutParameters ?? new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent));
        }

        public void AddView(View child, LayoutParams layoutParams)
        {
            child.parent = this;
            child.LayoutParameters = layoutParams;
            children.Add(child);
        }

        internal void RemoveAllViews()
        {
            children.ForEach(child => child.parent = null);
            children.Clear();
        }

        /// <summary>A key goes to the child that holds focus.</summary>
        public override bool DispatchKeyEvent(KeyEvent e)
        {
            View target = children.FirstOrDefault(child => child.HasFocus);
            return target != null && target.DispatchKeyEvent(e);
        }

        internal override View Find(int id)
        {
            if (Id == id)
            {
                return this;
            }
            return children.Select(child => child.Find(id)).FirstOrDefault(found => found != null);
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; }

            public int Height { get; }
        }
    }

    /// <summary>
    /// The activity's window: its decor view holds the content frame. The window is also the
    /// token its views report.
    /// </summary>
    public sealed class Window : Java.Lang.Object, IBinder
    {
        internal Window(Android.Content.Context context)
        {
            var decor = new ViewGroup(context) { window = this };
            decor.AddView(new ViewGroup(context) { Id = Android.Resource.Id.Content });
            DecorView = decor;
        }

        public View DecorView { get; }
    }

    /// <summary>
    /// Builds the view a layout resource describes (its root element; the one view class the
    /// app's layouts use) and gives it the layout's android:id.
    /// </summary>
    public class LayoutInflater : Java.Lang.Object
    {
        private readonly Android.Content.Context context;

        internal LayoutInflater(Android.Content.Context context)
        {
            this.context = context;
        }

        public View Inflate(int resource, ViewGroup root)
        {
            XElement element = context.Resources.Open(resource).Root;
            if (element.Name.LocalName != "android.inputmethodservice.KeyboardView")
            {
                throw new InvalidOperationException("Binary XML file: Error inflating class " + element.Name.LocalName);
            }
            View view = new KeyboardView(context);
            string id = (string)element.Attribute(Android.Content.ResourceTable.AndroidNamespace + "id");
            if (id != null)
            {
                view.Id = context.Resources.IdOf(id);
            }
            return view;
        }
    }
}

namespace Android.Views.Animations
{
    public class Animation : Java.Lang.Object
    {
        private readonly string resource;

        internal Animation(string resource)
        {
            this.resource = resource;
        }

        /// <summary>The animation resource it was loaded from.</summary>
        public override string ToString()
        {
            return resource;
        }
    }

    public static class AnimationUtils
    {
        public static Animation LoadAnimation(Android.Content.Context context, int id)
        {
            context.Resources.Open(id);
            return new Animation(context.Resources.NameOf(id));
        }
    }
}

namespace Android.Views.InputMethods
{
    [Flags]
    public enum HideSoftInputFlags
    {
        None = 0,
        ImplicitOnly = 1,
    }

    [Flags]
    public enum ShowFlags
    {
        Implicit = 1,
        Forced = 2,
    }

    /// <summary>
    /// The input method as far as the soft keyboard's showing and hiding goes.
    /// SoftInputShown tells whether it is up.
    /// </summary>
    public sealed class InputMethodManager : Java.Lang.Object
    {
        public bool SoftInputShown { get; private set; }

        /// <summary>Hides the keyboard shown for a window; a null token is no window.</summary>
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
        {
            bool wasShown = SoftInputShown && windowToken != null;
            SoftInputShown = SoftInputShown && !wasShown;
            return wasShown;
        }

        /// <summary>Shows the keyboard for the view that has focus.</summary>
        public bool ShowSoftInput(View view, ShowFlags flags)
        {
            SoftInputShown = SoftInputShown || view.IsFocused;
            return view.IsFocused;
        }

        public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags)
        {
            SoftInputShown = !SoftInputShown;
        }
    }
}
