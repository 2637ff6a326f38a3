/*
 * Offsets a bound number by a constant given as the converter parameter.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SolroNia.Converters
{
    /// <summary>
    /// The value shifted by the number in the parameter.
    /// </summary>
    public class CalculatePositionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value parses with the binding culture, the parameter invariantly; null counts as
            // zero, e.g. 3 with "2" gives 5.0.
            return System.Convert.ToDouble(value ?? 0d, culture) + System.Convert.ToDouble(parameter ?? 0d, CultureInfo.InvariantCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
