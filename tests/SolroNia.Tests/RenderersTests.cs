/*
 * Renders each custom entry with its Android renderer inside a real activity layout, then drives
 * focus, the custom keypad and the input method manager to check what the user would see. The
 * constructor builds the activity and layout and initialises Forms. Show turns a Forms element
 * into its native view and adds it to that layout, where the keypad is then found by id.
 */
using Android.App;
using Android.Content;
using Android.InputMethodServices;
using Android.Views.InputMethods;
using Android.Widget;
using FormsHost;
using SolroNia.ControlUI;
using SolroNia.Droid.ControlUI;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace SolroNia.Tests
{
    /// <summary>
    /// The Android renderers of 002, each handed its control as the platform does (an activity
    /// whose content is the Forms layout, Forms.Init, the registered renderer).
    /// </summary>
    public class RenderersTests
    {
        /// <summary>
        /// The layout the renderers' views are added to. xUnit builds a new class instance per
        /// test, so each test gets its own layout.
        /// </summary>
        private readonly Android.Widget.RelativeLayout page;
        /// <summary>
        /// The tests read it to see whether the soft keyboard is showing.
        /// </summary>
        private readonly InputMethodManager ime;

        public RenderersTests()
        {
            // Host.Setup runs before any Android object is created.
            Host.Setup();
            var activity = new Activity(typeof(EntryWithCustomKeyboardRenderer).Assembly);
            page = new Android.Widget.RelativeLayout(activity);
            activity.SetContentView(page);
            // Forms.Init comes after the layout has been set as the activity's content.
            Forms.Init(activity);
            ime = (InputMethodManager)activity.GetSystemService(Context.InputMethodService);
        }

        [Fact]
        public void TheNumericKeypadTypesDigitsADotAndDelIntoItsEntryAndEnterCompletesIt()
        {
            var quantity = new EntryWithCustomNumericKeyboard { Text = "3", TypeKeyboard = "Quantity", Keyboard = Xamarin.Forms.Keyboard.Numeric };
            int completed = 0;
            quantity.Completed += (sender, e) => completed++;
            Show(quantity);
            // The keypad is looked up in the page, which only works once Show has added the
            // entry's view.
            KeyboardView keypad = page.FindViewById<KeyboardView>(Resource.Id.Keyboardview);

            quantity.Focus();
            // Focusing replaces the old "3": 1, 2, the dot and 5 give "12.5", and Del removes the
            // 5, leaving "12.".
            foreach (string key in new[] { "1", "2", ".", "5", "Del" })
            {
                Assert.True(keypad.Tap(key), key);
            }
            Assert.Equal("12.", quantity.Text);

            // Enter hides the keypad, takes focus off the entry and raises Completed exactly once.
            keypad.Tap("Enter");
            Assert.Equal(Android.Views.ViewStates.Gone, keypad.Visibility);
            Assert.False(quantity.IsFocused);
            Assert.Equal(1, completed);
        }

        [Fact]
        public void PriceDigitsShiftInAsCentsAndLeavingWithoutEnterRestoresThePrice()
        {
            var price = new EntryWithCustomNumericKeyboard { Text = "$12.34", TypeKeyboard = "Price", Keyboard = Xamarin.Forms.Keyboard.Numeric };
            EditText text = ((EntryRenderer)Show(price)).Control;
            KeyboardView keypad = page.FindViewById<KeyboardView>(Resource.Id.Keyboardview);

            price.Focus();
            keypad.Tap("5");
            keypad.Tap("7");
            // Digits enter from the right as cents: 5 gives $0.05, then 7 gives $0.57.
            Assert.Equal("$0.57", text.Text);

            // Losing focus without Enter puts back the price the entry had before.
            price.Unfocus();
            Assert.Equal("$12.34", price.Text);
        }

        [Fact]
        public void FocusingTheCustomKeyboardEntrySelectsAllItsTextAndLeavingItHidesTheSoftKeyboard()
        {
            var name = new EntryWithCustomKeyboard { Text = "Burger" };
            EditText text = ((EntryRenderer)Show(name)).Control;

            name.Focus();
            // "Burger" has six characters, so the selection runs from 0 to 6.
            Assert.Equal((0, 6), (text.SelectionStart, text.SelectionEnd));
            Assert.True(ime.SoftInputShown);

            name.Unfocus();
            Assert.False(text.IsFocused);
            Assert.False(ime.SoftInputShown);
        }

        [Fact]
        public void TheSoftKeyboardDisabledEntryNeverShowsTheSoftKeyboard()
        {
            var password = new SoftkeyboardDisabledEntry { IsPassword = true, Keyboard = Xamarin.Forms.Keyboard.Numeric };
            Show(password);

            password.Focus();
            Assert.True(password.IsFocused);
            Assert.False(ime.SoftInputShown);
        }

        private IVisualElementRenderer Show(VisualElement element)
        {
            IVisualElementRenderer renderer = Platform.CreateRenderer(element);
            page.AddView(renderer.View);
            return renderer;
        }
    }
}
