using Xamarin.Forms;

namespace SolroNia.ControlUI
{
    /// <summary>
    /// A price or quantity entry typed on the on-screen keypad of its Android renderer.
    /// TypeKeyboard picks the keypad ("Price", "SpecialItem_Price" or "Quantity"); NumericValue
    /// carries the raw value while Text shows it formatted.
    /// </summary>
    public class EntryWithCustomNumericKeyboard : Entry
    {
        public static readonly BindableProperty NumericValueProperty = BindableProperty.Create(nameof(NumericValue), typeof(decimal), typeof(EntryWithCustomNumericKeyboard), 0m, BindingMode.TwoWay);

        public decimal NumericValue
        {
            get { return (decimal)GetValue(NumericValueProperty); }
            set { SetValue(NumericValueProperty, value); }
        }

        public string TypeKeyboard { get; set; } = "";

        /// <summary>
        /// Set when the keypad's Enter closed it, so the typed price is kept.
        /// </summary>
        public bool Entered { get; set; }

        public void InvokeCompleted()
        {
            SendCompleted();
        }
    }
}
