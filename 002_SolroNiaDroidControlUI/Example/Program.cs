/*
 * Drives the custom Android renderers end to end and prints what each one did. One Invoke builds
 * an activity whose package supplies the ExportRenderer registrations. It then runs Forms.Init and
 * adds each control's renderer to one RelativeLayout. Next it focuses the controls, taps the
 * custom keypad and prints the native and Forms state. After the host goes idle, a second Invoke
 * inspects the loaded image and a later Aspect change.
 */
using System;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.InputMethodServices;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using FormsHost;
using SolroNia.ControlUI;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace SolroNia.Droid.ControlUI.Example
{
    /// <summary>
    /// The platform's part for the four renderers: an activity whose content is the Forms
    /// layout, Forms.Init, each control handed to the renderer registered for it; then a user's
    /// focus, taps and keys, and what each renderer did.
    /// </summary>
    public static class Program
    {
        // A 1 x 1 PNG.
        private static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

        public static void Main()
        {
            Host.Setup();
            // These are declared outside the first Invoke so the second one can inspect the image
            // created there.
            ImageView imageView = null;
            SfImage image = null;
            Host.Invoke(() =>
            {
                // Forms.Init reads ExportRenderer attributes from this activity's package, so the
                // renderer assembly decides which renderers CreateRenderer finds.
                var activity = new Activity(typeof(EntryWithCustomKeyboardRenderer).Assembly);
                var page = new Android.Widget.RelativeLayout(activity);
                activity.SetContentView(page);
                // Must come after SetContentView and before any Show: renderers take Forms.Context
                // in their constructors, and CreateRenderer needs the registrations.
                Forms.Init(activity);
                var ime = (InputMethodManager)activity.GetSystemService(Context.InputMethodService);

                var price = new EntryWithCustomNumericKeyboard { Text = "$12.34", TypeKeyboard = "Price", Keyboard = Xamarin.Forms.Keyboard.Numeric };
                price.Completed += (sender, e) => Console.WriteLine("  Completed raised");
                // Reading the renderer as an EntryRenderer exposes its native EditText, so the
                // output can compare native text with Entry.Text.
                EditText priceText = Show<EntryRenderer>(page, price).Control;
                // The keypad is searched for in the whole page, not inside the renderer.
                KeyboardView keypad = page.FindViewById<KeyboardView>(Resource.Id.Keyboardview);
                // In RelativeLayout's rule array, -1 marks a rule set to true; this checks that
                // the keypad is pinned to the bottom of the page.
                bool docked = ((Android.Widget.RelativeLayout.LayoutParams)keypad.LayoutParameters).GetRules()[(int)LayoutRules.AlignParentBottom] == -1;
                Console.WriteLine("EntryWithCustomNumericKeyboardRenderer, Price \"" + price.Text + "\":");
                Console.WriteLine("  keypad in the page, docked at the bottom: " + docked + ", full width: " + (keypad.LayoutParameters.Width == ViewGroup.LayoutParams.MatchParent) + ", " + keypad.Visibility);
                price.Focus();
                Console.WriteLine("  focus: keypad " + keypad.Visibility + " (slides in: " + keypad.Animation + "), keys " + string.Join(" ", keypad.Keyboard.Keys.Select(key => key.Label)) + ", soft keyboard up: " + ime.SoftInputShown);
                // Three digits followed by Del, each tap printing both sides of EntryRenderer's
                // native/Forms text path.
                foreach (string key in new[] { "5", "7", "9", "Del" })
                {
                    keypad.Tap(key);
                    Console.WriteLine("  tap " + key + ": the field shows " + priceText.Text + " (Entry.Text \"" + price.Text + "\")");
                }
                // Enter is tapped last, and the output shows whether it hides the keypad and drops
                // focus.
                keypad.Tap("Enter");
                Console.WriteLine("  tap Enter: keypad " + keypad.Visibility + ", focused " + price.IsFocused + ", the field shows " + priceText.Text);

                var name = new EntryWithCustomKeyboard { Text = "Burger" };
                EditText nameText = Show<EntryRenderer>(page, name).Control;
                Console.WriteLine("EntryWithCustomKeyboardRenderer, \"" + name.Text + "\":");
                name.Focus();
                Console.WriteLine("  focus: selected " + nameText.SelectionStart + ".." + nameText.SelectionEnd + " (all), soft keyboard up: " + ime.SoftInputShown);
                name.Unfocus();
                Console.WriteLine("  unfocus: native focus " + nameText.IsFocused + ", soft keyboard up: " + ime.SoftInputShown);

                // A numeric password field: focusing it shows whether the soft keyboard stays
                // down.
                var password = new SoftkeyboardDisabledEntry { IsPassword = true, Keyboard = Xamarin.Forms.Keyboard.Numeric };
                Show<EntryRenderer>(page, password);
                Console.WriteLine("SoftkeyboardDisabledEntryRenderer, the login field:");
                password.Focus();
                Console.WriteLine("  focus: focused " + password.IsFocused + ", soft keyboard up: " + ime.SoftInputShown);

                image = new SfImage { Source = ImageSource.FromStream(() => new MemoryStream(Png)) };
                // The SfImage renderer's view is a ViewGroup, and its first child is read as the
                // ImageView.
                imageView = (ImageView)((ViewGroup)Show<IVisualElementRenderer>(page, image).View).GetChildAt(0);
            });
            // The bitmap is loaded, then posted to the main looper.
            Host.WaitIdle();
            Host.Invoke(() =>
            {
                Console.WriteLine("SfImageRenderer, a stream source (1 x 1 PNG):");
                Console.WriteLine("  ImageView shows a " + imageView.Bitmap?.Width + " x " + imageView.Bitmap?.Height + " bitmap, scale " + imageView.GetScaleType());
                // Changing Aspect after the image is shown checks that the renderer follows
                // property changes.
                image.Aspect = Aspect.Fill;
                Console.WriteLine("  Aspect Fill: scale " + imageView.GetScaleType());
            });
        }

        private static T Show<T>(ViewGroup page, VisualElement element) where T : class
        {
            // When no renderer is registered this is null, and renderer.View on the next line
            // throws.
            IVisualElementRenderer renderer = Platform.CreateRenderer(element);
            page.AddView(renderer.View);
            // The cast through as gives null when the renderer is not a T.
            return renderer as T;
        }
    }
}
