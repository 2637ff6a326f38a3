/*
 * Replaces the Android system soft keyboard of a Xamarin.Forms numeric entry with an in-app
 * KeyboardView that slides up from the bottom of the activity's layout. When an element is
 * attached, the renderer finds or inflates one shared KeyboardView, subscribes to the entry's
 * focus events and stops the system input method from opening. Focusing picks the price or
 * quantity key layout, arms one-shot "first key" flags and routes key presses to OnKey. Unfocusing
 * installs a do-nothing listener, hides the view and raises Completed. OnKey turns each key into a
 * KeyEvent and dispatches it to the control, after which price entries are reformatted as en-US
 * currency.
 */
using System;
using Android.App;
using Android.Graphics;
using Android.InputMethodServices;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Views.Animations;
using Android.Views.InputMethods;
using Android.Widget;
using SolroNia.ControlUI;
using SolroNia.Droid.ControlUI;
using SolroNia.Utility.Logs;
using Java.Lang;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using static Android.InputMethodServices.KeyboardView;
using Exception = Java.Lang.Exception;

[assembly: ExportRenderer(typeof(SolroNia.ControlUI.EntryWithCustomNumericKeyboard), typeof(EntryWithCustomNumericKeyboardRenderer))]
namespace SolroNia.Droid.ControlUI
{
    public class EntryWithCustomNumericKeyboardRenderer : EntryRenderer, IOnKeyboardActionListener
    {
        public Activity activity;
        public EntryWithCustomNumericKeyboard entryCustomNumericKeyboard;
        public KeyboardView mKeyboardView;
        public Android.InputMethodServices.Keyboard mKeyboard;
        public Android.InputMethodServices.Keyboard mQtyKeyboard;
        /// <summary>
        /// Built from the entry's Keyboard plus NumberFlagDecimal. OnKey applies it on every key
        /// press, because showing and hiding the custom keyboard set InputType to Null.
        /// </summary>
        public InputTypes inputTypeToUse;
        /// <summary>
        /// One-shot flags armed in OnFocused. The first key on a price layout resets the text to
        /// "$0.00", and the first key on a quantity layout clears it. Each flag is cleared by that
        /// first key or on unfocus.
        /// </summary>
        bool isFirst;
        bool isQtyFirst;
        /// <summary>
        /// Last text written by TextChanged, so the renderer does not reformat its own output.
        /// OnFocused resets it to null so the first edit after focus is reformatted.
        /// </summary>
        string textField;
        /// <summary>
        /// Text captured when a price entry gains focus and restored on unfocus if Enter was not
        /// pressed. Because it is static, every instance of this renderer shares this one value.
        /// </summary>
        private static string txtFrist;
        EditText editText;
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            try
            {
                if (e.NewElement != null)
                {
                    // editText must be set before CreateCustomKeyboardView, whose final
                    // HideCustomKeyboard call writes to its InputType.
                    editText = Control as EditText;
                    editText.SetSelectAllOnFocus(true);
                    entryCustomNumericKeyboard = (EntryWithCustomNumericKeyboard)e.NewElement;


                    //create the custom keyboard view
                    CreateCustomKeyboardView();
                    inputTypeToUse = entryCustomNumericKeyboard.Keyboard.ToInputType() | InputTypes.NumberFlagDecimal;


                    entryCustomNumericKeyboard.PropertyChanging += OnPropertyChanging;
                    entryCustomNumericKeyboard.Focused += OnFocused;
                    entryCustomNumericKeyboard.Unfocused += OnUnfocused;
                }
                // Handlers are detached from a replaced element so it no longer drives this
                // renderer's keyboard.
                if (e.OldElement != null)
                {
                    var oldEntry = (EntryWithCustomNumericKeyboard)e.OldElement;
                    oldEntry.PropertyChanging -= OnPropertyChanging;
                    oldEntry.Focused -= OnFocused;
                    oldEntry.Unfocused -= OnUnfocused;
                }

                // Keeps the system input method from opening when the control takes focus;
                // OnFocused shows the custom KeyboardView instead.
                Control.ShowSoftInputOnFocus = false;
            }
            catch (Exception exx)
            {

                MireTraOderLogger.Error("OnElementChanged : EntryWithCustomNumericKeyboardRenderer", exx);
            }


        }

        /// <summary>
        /// Searches the first child of the activity's content view for a KeyboardView with the
        /// Keyboardview id, so all entries on a screen share one view. Only if none exists is one
        /// inflated, given that id and attached full width at the bottom. In either case the view
        /// starts hidden, and both key layouts are loaded for this renderer.
        /// </summary>
        public void CreateCustomKeyboardView()
        {

            activity = Control.Context.GetActivity();


            // Find the ViewGroup where we want to place the keyboardView. 
            ViewGroup layout = (ViewGroup)((ViewGroup)(activity.Window.DecorView.FindViewById(Android.Resource.Id.Content))).GetChildAt(0);

            // Try finding if the keyboard has already been attached to that ViewGroup. 
            mKeyboardView = layout.FindViewById<KeyboardView>(Resource.Id.Keyboardview);


            // If the KeyboardView doesn't exist, just create a new one!
            if (mKeyboardView == null)
            {
                // Inflate the XML that describes the structure of the KeyboardView. 
                mKeyboardView = (KeyboardView)activity.LayoutInflater.Inflate(Resource.Layout.KeyboardListItem, null);


                // This id is what the lookup above matches, so later renderers reuse this same
                // view.
                mKeyboardView.Id = Resource.Id.Keyboardview;
                mKeyboardView.Focusable = true;
                mKeyboardView.FocusableInTouchMode = true;

                mKeyboardView.Release += (s, e) =>
                {


                };


                // Use the new KeyboardView's parameters to set attachment location 
                Android.Widget.RelativeLayout.LayoutParams KeybardLayout = new Android.Widget.RelativeLayout.LayoutParams(
                    Android.Widget.RelativeLayout.LayoutParams.MatchParent, Android.Widget.RelativeLayout.LayoutParams.WrapContent);
                // The bottom-alignment rule only takes effect when the layout found above is a
                // RelativeLayout.
                KeybardLayout.AddRule(LayoutRules.AlignParentBottom);



                // Attach the KeyboardView to the parent layout view 
                layout.AddView(mKeyboardView, KeybardLayout);

            }

            HideCustomKeyboard();

            // Create the Keyboard objects and add button functionality
            mKeyboard = new Android.InputMethodServices.Keyboard(Context, Resource.Xml.poskey);
            mQtyKeyboard = new Android.InputMethodServices.Keyboard(Context, Resource.Xml.qtykeys);

        }


        /// <summary>
        /// Acts only while the view is Gone, so focusing a second entry while the keyboard is up
        /// does not replay the slide-in animation. It hides the system input method and sets
        /// InputType to Null before showing the custom view.
        /// </summary>
        public void ShowCustomKeyboard()
        {
            if (mKeyboardView.Visibility == ViewStates.Gone)
            {
                InputMethodManager imm = (InputMethodManager)Context.GetSystemService(Context.InputMethodService);
                imm.HideSoftInputFromWindow(Control.WindowToken, HideSoftInputFlags.None);
                editText.InputType = InputTypes.Null;

                Android.Views.Animations.Animation animShow = AnimationUtils.LoadAnimation(Context, Resource.Animation.slide_in_bottom);
                mKeyboardView.Animation = animShow;
                mKeyboardView.Enabled = true;

                mKeyboardView.Visibility = ViewStates.Visible;

            }
           
        }

        /// <summary>
        /// Clearing the Keyboard property leaves the shared view with no layout until OnFocused
        /// assigns one again. Any exception is logged rather than thrown.
        /// </summary>
        public void HideCustomKeyboard()
        {
            try
            {
                mKeyboardView.Visibility = ViewStates.Gone;
                mKeyboardView.Enabled = false;
                mKeyboardView.Keyboard = null;

                editText.InputType = InputTypes.Null;

            }
            catch (Exception ex)
            {
                SolroNia.Utility.Logs.MireTraOderLogger.Error("HideKeyboardView on EntryWithCustomNumericKeyboardRenderer", ex);
            }

        }



        /// <summary>
        /// Hides the system input method whenever IsFocused, or a property named "CursorPosition",
        /// is about to change.
        /// </summary>
        private void OnPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            try
            {


                if (e.PropertyName == VisualElement.IsFocusedProperty.PropertyName || e.PropertyName == "CursorPosition")
                {
                    InputMethodManager inputManager = (InputMethodManager)Context.GetSystemService(Android.Content.Context.InputMethodService);

                    inputManager.HideSoftInputFromWindow(Control.WindowToken, 0);
                }
            }
            catch (Exception ex)
            {

                SolroNia.Utility.Logs.MireTraOderLogger.Error("OnPropertyChanging : EntryWithCustomNumericKeyboardRenderer", ex);
            }
        }



        /// <summary>
        /// Only "Price", not "SpecialItem_Price", restores the pre-focus text, and the restore is
        /// skipped once Enter has set Entered. The NullListener stops the shared view from sending
        /// keys to this renderer after it loses focus.
        /// </summary>
        void OnUnfocused(object sender, FocusEventArgs e)
        {
            if (entryCustomNumericKeyboard.TypeKeyboard.Equals("Price") && !entryCustomNumericKeyboard.Entered)
            {
                editText.Text = txtFrist;
            }
            isFirst = false;
            isQtyFirst = false;
            mKeyboardView.OnKeyboardActionListener = new NullListener();
            HideCustomKeyboard();
            Control.ClearFocus();
            activity.Window.DecorView.ClearFocus();

            if (entryCustomNumericKeyboard != null)
            {
                entryCustomNumericKeyboard.InvokeCompleted();
            }
        }



        /// <summary>
        /// Price types get the poskey layout and "Quantity" gets qtykeys; any other TypeKeyboard
        /// value leaves the layout unchanged. For price types, Entered is reset and the current
        /// text saved so OnUnfocused can restore it.
        /// </summary>
        void OnFocused(object sender, FocusEventArgs e)
           {
            if (entryCustomNumericKeyboard.TypeKeyboard.Equals("Price") || entryCustomNumericKeyboard.TypeKeyboard.Equals("SpecialItem_Price"))
            {
                entryCustomNumericKeyboard.Entered = false;
                isFirst = true;
                mKeyboardView.Keyboard = mKeyboard;
                txtFrist = editText.Text;
            }
            else if (entryCustomNumericKeyboard.TypeKeyboard.Equals("Quantity"))
            {
                isQtyFirst = true;
                mKeyboardView.Keyboard = mQtyKeyboard;
            }

            textField = null;

            mKeyboardView.OnKeyboardActionListener = this;
            ShowCustomKeyboard();


        }

        /// <summary>
        /// Reformats a price entry as cents. Every "%", "$", ".", "," and space is stripped, the
        /// remaining digits are read as cents, and the result is written back in en-US currency
        /// format with the cursor at the end. For example, "$0.00" plus key 5 gives "$0.005", which
        /// strips to 5 and becomes "$0.05". Deleting from "$1.23" leaves "$1.2", which strips to 12
        /// and becomes "$0.12".
        /// </summary>
        void TextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {

            if ((entryCustomNumericKeyboard.TypeKeyboard.Equals("Price") || entryCustomNumericKeyboard.TypeKeyboard.Equals("SpecialItem_Price")))
            {

                if (!editText.Text.Equals(textField))
                {
                    // The watcher is removed while the text is rewritten so the assignment below
                    // does not re-enter text handling, and it is added back afterwards.
                    editText.RemoveTextChangedListener(this);

                    string txtNumber = editText.Text.Replace("%", "").Replace("$", "").Replace(".", "").Replace(",", "").Replace(" ", "");
                    if (txtNumber.Equals(""))
                    {
                        return;
                    }
                    var myNumber = double.Parse(txtNumber);
                    var nfi = (new System.Globalization.CultureInfo("en-US", false)).NumberFormat;

                    string result = "";
                    // Any parentheses the currency format puts around a negative amount are
                    // removed, and a leading minus is written instead.
                    if (myNumber < 0)
                    {
                        result = "-" + (myNumber / 100).ToString("C", nfi).Replace("(", "").Replace(")", "");
                    }
                    else
                    {
                        result = (myNumber / 100).ToString("C", nfi);
                    }

                    textField = result;

                    editText.Text = result;
                    editText.SetSelection(result.Length);



                    editText.AddTextChangedListener(this);
                }
            }
        }

        // Gets called when a key on the keyboard is pressed. 
        public void OnKey([GeneratedEnum] Keycode primaryCode, [GeneratedEnum] Keycode[] keyCodes)
        {
            // Keys that arrive while this entry lacks focus are ignored.
            if (!editText.IsFocused)
                return;

            long eventTime = JavaSystem.CurrentTimeMillis();
            // The key press is rebuilt as a key-down event flagged as coming from a soft keyboard,
            // so the control handles it like typed input.
            KeyEvent _event = new KeyEvent(eventTime, eventTime, KeyEventActions.Down, primaryCode, 0, 0, 0, 0, KeyEventFlags.SoftKeyboard | KeyEventFlags.KeepTouchMode);

            InputMethodManager imm = (InputMethodManager)Context.GetSystemService(Context.InputMethodService);
            imm.HideSoftInputFromWindow(Control.WindowToken, HideSoftInputFlags.None);
            // InputType is restored from Null to the numeric type before the key is dispatched.
            editText.InputType = inputTypeToUse;


            #region Validation  Value Price
            switch (_event.KeyCode)
            {
                case Keycode.NumpadDot: //.
                    if (isQtyFirst)
                    {

                        editText.Text = "";
                        isQtyFirst = false;
                    }

                    // A dot pressed into an empty field is dropped, so the text never starts with
                    // a dot.
                    if (editText.Text.Equals(""))
                    {
                        return;
                    }


                    break;
                case Keycode.Del: //DELETE 
                    if (isQtyFirst)
                    {

                        editText.Text = "";
                        isQtyFirst = false;
                    }

                    // The first Del on a price entry resets the text to "$0.00". The dispatched
                    // Del then removes the last character, leaving "$0.0", which TextChanged turns
                    // back into "$0.00".
                    if (isFirst)
                    {
                        editText.Text = "$0.00";
                        isFirst = false;
                    }


                    break;
                default:



                    // Setting Entered marks the value as accepted, so OnUnfocused keeps it instead
                    // of restoring the pre-focus text.
                    if (primaryCode == Keycode.NumpadEnter) //Complete
                    {
                        if (editText.HasFocus)
                        {
                            entryCustomNumericKeyboard.Entered = true;
                            HideCustomKeyboard();
                            ClearFocus();
                        }
                    }
                    else
                    {
                        if (isQtyFirst)
                        {

                            editText.Text = "";
                            isQtyFirst = false;
                        }
                        if (isFirst)
                        {
                            editText.Text = "$0.00";
                            isFirst = false;
                        }

                        // Quantity input stops at 8 characters, and further keys are dropped
                        // before dispatch.
                        if (entryCustomNumericKeyboard.TypeKeyboard.Equals("Quantity") && editText.Text.Length == 8)
                        {
                            return;
                        }
                    }

                    break;
            }
            #endregion

          
            // The cursor moves to the end so the dispatched key appends or deletes at the end of
            // the text.
            editText.SetSelection(editText.Text.Length);

            if (editText.HasFocus)
            {
                // Dispatch a keyboard event for a physical keyboard to support additional key listeners
              
                try
                {
                   DispatchKeyEvent(_event);
                    // TextChanged is called directly after each dispatch rather than through an
                    // event, and it acts only for price types.
                    TextChanged(null, null);
                }
                catch (Java.Lang.Exception ex)
                {
                    SolroNia.Utility.Logs.MireTraOderLogger.Error("DispatchKeyEvent with %s on EnryWithCustomNumericKeyboardRenderer", ex);
                }
               
            }

        }

        // Gets called when a key on the keyboard is being held. Not useful for what we're doing here. 
        public void OnPress([GeneratedEnum] Keycode primaryCode)
        {
        }

        // Gets called when a key on the keyboard is released. Not useful for what we're doing here. 
        public void OnRelease([GeneratedEnum] Keycode primaryCode)
        {
        }

        // For when a virtual key that outputs text. 
        public void OnText(Java.Lang.ICharSequence text)
        {
        }

        // Swipe functions (also not useful here) 
        public void SwipeDown()
        {   
        }

        public void SwipeLeft()
        {
            
        }

        public void SwipeRight()
        {
            
        }

        public void SwipeUp()
        {
            
        }

        /// <summary>
        /// Listener whose handlers do nothing. It is installed on unfocus so the shared
        /// KeyboardView still has a listener but no longer reaches this renderer.
        /// </summary>
        private class NullListener : Java.Lang.Object, IOnKeyboardActionListener
        {
            public void OnKey([GeneratedEnum] Keycode primaryCode, [GeneratedEnum] Keycode[] keyCodes)
            {
            }
            public void OnPress([GeneratedEnum] Keycode primaryCode)
            {
            }

            public void OnRelease([GeneratedEnum] Keycode primaryCode)
            {
            }

            public void OnText(Java.Lang.ICharSequence text)
            {
            }

            public void SwipeDown()
            {
            }

            public void SwipeLeft()
            {
            }

            public void SwipeRight()
            {
            }

            public void SwipeUp()
            {
            }
        }
    }
}
