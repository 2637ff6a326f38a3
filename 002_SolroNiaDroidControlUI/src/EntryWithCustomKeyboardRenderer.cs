/*
 * Android renderer for the custom-keyboard Entry. When an element attaches, it keeps the native
 * EditText, sets it to select all text on focus, and subscribes to the element's Unfocused event.
 * When an element detaches, it unsubscribes. On unfocus, it clears native focus and hides the soft
 * keyboard.
 */
using System;
using Android.Content;
using Android.Text;
using Android.Views.InputMethods;
using SolroNia.ControlUI;
using SolroNia.Droid.ControlUI;
using SolroNia.Utility.Logs;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Xamarin.Forms.Color;

[assembly: ExportRenderer(typeof(SolroNia.ControlUI.EntryWithCustomKeyboard), typeof(EntryWithCustomKeyboardRenderer))]
namespace SolroNia.Droid.ControlUI
{
    public class EntryWithCustomKeyboardRenderer : EntryRenderer
    {
        public Android.App.Activity activity;
        private Android.Widget.EditText editText;
        public EntryWithCustomKeyboard entryCustomKeyboard;

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            try
            {
                if (e.NewElement != null)
                {
                    // Control is the native EditText that base.OnElementChanged creates, so the
                    // base call has to run before this line.
                    editText = this.Control;
                    editText.SetSelectAllOnFocus(true);
                    entryCustomKeyboard = (EntryWithCustomKeyboard)e.NewElement;
                    ((EntryWithCustomKeyboard)e.NewElement).Unfocused += OnUnfocused;

                }
                // Unsubscribing from a replaced element stops an old Entry from still triggering
                // keyboard hiding through this renderer.
                if (e.OldElement != null)
                {
                    ((EntryWithCustomKeyboard)e.OldElement).Unfocused -= OnUnfocused;
                }
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("OnElementChanged : EntryWithCustomKeyboardRenderer", ex);
            }
        }

        private void OnUnfocused(object sender, FocusEventArgs e)
        {
            // Focus is cleared before the keyboard is hidden through this control's window token,
            // so the input method closes along with the Forms focus change.
            Control.ClearFocus();
            ((InputMethodManager)Context.GetSystemService(Context.InputMethodService))
                .HideSoftInputFromWindow(Control.WindowToken, HideSoftInputFlags.None);
        }
    }
}
