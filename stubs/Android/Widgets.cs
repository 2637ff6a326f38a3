// Stands in for Mono.Android's Android.Widget and Android.InputMethodServices types the renderers
// use: text views with text watchers, selection and key editing, the image view, the relative
// layout's parameters, and the on-screen keyboard view with the keyboards it loads.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
    /// <summary>
    /// Text with its selection and text watchers: every change is told to the watchers
    /// (before, on, after); setting Text puts the caret at the start.
    /// </summary>
    public class TextView : View
    {
        private readonly List<ITextWatcher> watchers = new List<ITextWatcher>();
        private string text = "";
        private bool selectAllOnFocus;

        public TextView(Context context) : base(context)
        {
        }

        public string Text
        {
            get { return text; }
            set { Replace(0, text.Length, value ?? "", 0); }
        }

        public InputTypes InputType { get; set; } = InputTypes.ClassText;

        public bool ShowSoftInputOnFocus { get; set; } = true;

        public int SelectionStart { get; private set; }

        public int SelectionEnd { get; private set; }

        public void SetSelectAllOnFocus(bool selectAllOnFocus)
        {
            this.selectAllOnFocus = selectAllOnFocus;
        }

        public void AddTextChangedListener(ITextWatcher watcher)
        {
            watchers.Add(watcher);
        }

        public void RemoveTextChangedListener(ITextWatcher watcher)
        {
            watchers.Remove(watcher);
        }

        internal void Select(int start, int end)
        {
            SelectionStart = start;
            SelectionEnd = end;
        }

        internal void Replace(int start, int end, string insert, int caret)
        {
            string old = text;
            ITextWatcher[] told = watchers.ToArray();
            foreach (ITextWatcher watcher in told)
            {
                watcher.BeforeTextChanged(new Java.Lang.JavaString(old), start, end - start, insert.Length);
            }
            text = old.Substring(0, start) + insert + old.Substring(end);
            Select(caret, caret);
            var changed = new Java.Lang.JavaString(text);
            foreach (ITextWatcher watcher in told)
            {
                watcher.OnTextChanged(changed, start, end - start, insert.Length);
            }
            foreach (ITextWatcher watcher in told)
            {
                watcher.AfterTextChanged(changed);
            }
        }

        internal override void OnFocusChanged(bool gainFocus)
        {
            if (gainFocus && selectAllOnFocus)
            {
                Select(0, text.Length);
            }
            base.OnFocusChanged(gainFocus);
        }
    }

    /// <summary>
    /// Editable text: taking focus brings up the soft keyboard (unless ShowSoftInputOnFocus is
    /// off or InputType is Null); a key-down edits at the selection (digits, ".", Del) unless
    /// InputType is Null, which takes no key input.
    /// </summary>
    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
            Focusable = true;
            FocusableInTouchMode = true;
        }

        public void SetSelection(int index)
        {
            Select(index, index);
        }

        public override bool DispatchKeyEvent(KeyEvent e)
        {
            if (e.Action != KeyEventActions.Down || InputType == InputTypes.Null)
            {
                return false;
            }
            int start = Math.Min(SelectionStart, SelectionEnd);
            int end = Math.Max(SelectionStart, SelectionEnd);
            if (e.KeyCode >= Keycode.Num0 && e.KeyCode <= Keycode.Num9)
            {
                Replace(start, end, ((int)(e.KeyCode - Keycode.Num0)).ToString(), start + 1);
            }
            else if (e.KeyCode == Keycode.NumpadDot)
            {
                Replace(start, end, ".", start + 1);
            }
            else if (e.KeyCode == Keycode.Del)
            {
                start = start == end ? Math.Max(0, start - 1) : start;
                Replace(start, end, "", start);
            }
            else
            {
                return false;
            }
            return true;
        }

        internal override void OnFocusChanged(bool gainFocus)
        {
            if (gainFocus && ShowSoftInputOnFocus && InputType != InputTypes.Null)
            {
                ((InputMethodManager)Context.GetSystemService(Context.InputMethodService)).ShowSoftInput(this, ShowFlags.Implicit);
            }
            base.OnFocusChanged(gainFocus);
        }
    }

    public class ImageView : View
    {
        private ScaleType scaleType = ScaleType.FitCenter;

        public ImageView(Context context) : base(context)
        {
        }

        /// <summary>The bitmap the view draws (null: none).</summary>
        public Bitmap Bitmap { get; private set; }

        public void SetImageBitmap(Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public void SetScaleType(ScaleType scaleType)
        {
            this.scaleType = scaleType;
        }

        public ScaleType GetScaleType()
        {
            return scaleType;
        }

        public sealed class ScaleType : Java.Lang.Object
        {
            private readonly string name;

            private ScaleType(string name)
            {
                this.name = name;
            }

            public static ScaleType FitXy { get; } = new ScaleType("FIT_XY");

            public static ScaleType CenterCrop { get; } = new ScaleType("CENTER_CROP");

            public static ScaleType FitCenter { get; } = new ScaleType("FIT_CENTER");

            public override string ToString()
            {
                return name;
            }
        }
    }

    public enum LayoutRules
    {
        AlignParentBottom = 12,
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context)
        {
        }

        public new class LayoutParams : ViewGroup.LayoutParams
        {
            private readonly int[] rules = new int[22];

            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            /// <summary>Sets a rule that takes no anchor (its value becomes TRUE, -1).</summary>
            public void AddRule(LayoutRules verb)
            {
                rules[(int)verb] = -1;
            }

            public int[] GetRules()
            {
                return rules;
            }
        }
    }
}

namespace Android.InputMethodServices
{
    /// <summary>
    /// A keyboard layout read from an xml resource: its keys, each with its key codes and label.
    /// </summary>
    public class Keyboard : Java.Lang.Object
    {
        public Keyboard(Context context, int xmlLayoutResId)
        {
            XNamespace android = ResourceTable.AndroidNamespace;
            foreach (XElement key in context.Resources.Open(xmlLayoutResId).Descendants("Key"))
            {
                Keycode[] codes = ((string)key.Attribute(android + "codes")).Split(',').Select(code => (Keycode)int.Parse(code.Trim())).ToArray();
                Keys.Add(new Key(codes, (string)key.Attribute(android + "keyLabel")));
            }
        }

        public IList<Key> Keys { get; } = new List<Key>();

        public class Key : Java.Lang.Object
        {
            public Key(Keycode[] codes, string label)
            {
                Codes = codes;
                Label = label;
            }

            public Keycode[] Codes { get; }

            public string Label { get; }
        }
    }

    /// <summary>
    /// The on-screen keyboard: shows the keys of its Keyboard and tells its listener of taps.
    /// </summary>
    public class KeyboardView : View
    {
        public KeyboardView(Context context) : base(context)
        {
        }

        public Keyboard Keyboard { get; set; }

        public IOnKeyboardActionListener OnKeyboardActionListener { get; set; }

        public event EventHandler<ReleaseEventArgs> Release;

        /// <summary>
        /// A finger on the key with this label. Nothing happens unless the view is visible and
        /// enabled and its keyboard has the key; then the listener hears OnPress, OnKey (the
        /// key's first code and all its codes) and OnRelease. Returns whether a key was hit.
        /// </summary>
        public bool Tap(string label)
        {
            Keyboard.Key key = Visibility == ViewStates.Visible && Enabled ? Keyboard?.Keys.FirstOrDefault(k => k.Label == label) : null;
            if (key == null)
            {
                return false;
            }
            Keycode code = key.Codes[0];
            OnKeyboardActionListener?.OnPress(code);
            OnKeyboardActionListener?.OnKey(code, key.Codes);
            OnKeyboardActionListener?.OnRelease(code);
            Release?.Invoke(this, new ReleaseEventArgs());
            return true;
        }

        public interface IOnKeyboardActionListener : IJavaObject
        {
            void OnKey([GeneratedEnum] Keycode primaryCode, [GeneratedEnum] Keycode[] keyCodes);

            void OnPress([GeneratedEnum] Keycode primaryCode);

            void OnRelease([GeneratedEnum] Keycode primaryCode);
        }

        // The renderer's Release handler reads nothing from its arguments.
        public class ReleaseEventArgs : EventArgs
        {
        }
    }
}
