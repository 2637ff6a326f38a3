// Stand-in for Syncfusion's SfNumericTextBox (package not served here): an entry of a number.
// Value follows the typed text (and the text follows a Value set in code or by a binding);
// ValueChanged is raised after a new Value is set and its bindings have taken it. Written from
// how the app uses it (the self-order modifier page's item quantity).
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Syncfusion.SfNumericTextBox.XForms
{
    public class SfNumericTextBox : Entry
    {
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(object), typeof(SfNumericTextBox), null, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((SfNumericTextBox)b).ShowValue(n));

        public SfNumericTextBox()
        {
            Keyboard = Keyboard.Numeric;
            TextChanged += (sender, e) =>
            {
                if (decimal.TryParse(e.NewTextValue, NumberStyles.Number, CultureInfo.CurrentCulture, out decimal typed)
                    && !(Value is IConvertible current && Convert.ToDecimal(current, CultureInfo.CurrentCulture) == typed))
                {
                    Value = typed;
                }
            };
        }

        public event EventHandler<ValueEventArgs> ValueChanged;

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private void ShowValue(object value)
        {
            string text = Convert.ToString(value, CultureInfo.CurrentCulture);
            if (!(decimal.TryParse(Text, NumberStyles.Number, CultureInfo.CurrentCulture, out decimal shown)
                && value is IConvertible convertible && Convert.ToDecimal(convertible, CultureInfo.CurrentCulture) == shown))
            {
                Text = text;
            }
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == ValueProperty.PropertyName)
            {
                ValueChanged?.Invoke(this, new ValueEventArgs());
            }
        }
    }
}
