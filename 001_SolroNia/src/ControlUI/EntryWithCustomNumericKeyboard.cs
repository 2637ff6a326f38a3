using Xamarin.Forms;

namespace SolroNia.ControlUI
{
    /// <summary>
    /// A price or quantity entry driven by the app's own keypad (TypeKeyboard: "Price",
    /// "SpecialItem_Price", "Quantity"). NumericValue carries the raw number the text shows.
    /// </summary>
    public class EntryWithCustomNumericKeyboard : Entry
    {
        public static readonly BindableProperty NumericValueProperty =
            BindableProperty.Create(nameof(NumericValue), typeof(decimal), typeof(EntryWithCustomNumericKeyboard), decimal.Zero, BindingMode.TwoWay);

        public decimal NumericValue
        {
            get { return (decimal)GetValue(NumericValueProperty); }
            set { SetValue(NumericValueProperty, value); }
        }

        public string TypeKeyboard { get; set; }

        public bool Entered { get; set; }

        /// <summary>
        /// The keypad's Enter: raises Completed as the system keyboard would.
        /// </summary>
        public void InvokeCompleted()
        {
            ((IEntryController)this).SendCompleted();
        }
    }
}
