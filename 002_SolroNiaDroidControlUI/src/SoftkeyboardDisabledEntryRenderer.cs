/*
 * Renders a Xamarin.Forms entry on Android that hides the system soft keyboard whenever its focus
 * changes, and offers methods to open or close that keyboard on demand.
 */
using Android.InputMethodServices;
using Android.Views.InputMethods;
using Android.Widget;
using SolroNia.Droid.ControlUI;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(SolroNia.ControlUI.SoftkeyboardDisabledEntry), typeof(SoftkeyboardDisabledEntryRenderer))]
namespace SolroNia.Droid.ControlUI
{
    public class SoftkeyboardDisabledEntryRenderer : EntryRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            if (e.OldElement != null)
            {
                // Handlers move from the old element to the new one, so only the attached entry
                // triggers hiding.
                e.OldElement.PropertyChanging -= OnPropertyChanging;
            }
            if (e.NewElement != null)
            {
                e.NewElement.PropertyChanging += OnPropertyChanging;
            }
        }

        /// <summary>
        /// Runs just before IsFocused changes and hides any open soft keyboard for this control.
        /// Exceptions are swallowed.
        /// </summary>
        private void OnPropertyChanging(object sender, PropertyChangingEventArgs propertyChangingEventArgs)
        {
            try
            {
                if (propertyChangingEventArgs.PropertyName == VisualElement.IsFocusedProperty.PropertyName)
                {
                    InputMethodManager inputManager = (InputMethodManager)Context.GetSystemService(Android.Content.Context.InputMethodService);

                    inputManager.HideSoftInputFromWindow(Control.WindowToken, 0);
                }
            }
            catch (System.Exception )
            {
              
            }
        }

        /// <summary>
        /// Requests focus first, then forces the soft keyboard open with both ShowSoftInput and a
        /// toggle.
        /// </summary>
        public void ShowKeyboard()
        {
            Control.RequestFocus();
            var iinm = Control.Context.GetSystemService(Android.Content.Context.InputMethodService) as InputMethodManager;
            iinm.ShowSoftInput(Control, ShowFlags.Forced);
            iinm.ToggleSoftInput(ShowFlags.Forced, HideSoftInputFlags.ImplicitOnly);
        }

        /// <summary>
        /// InputType is set to Null before the keyboard is hidden, so the control keeps that input
        /// type afterwards.
        /// </summary>
        public void HideKeyboard()
        {
            var iinm = Control.Context.GetSystemService(Android.Content.Context.InputMethodService) as InputMethodManager;
            (Control as TextView).InputType = Android.Text.InputTypes.Null;
            iinm.HideSoftInputFromWindow(Control.WindowToken, HideSoftInputFlags.None);

        }
    }
}
