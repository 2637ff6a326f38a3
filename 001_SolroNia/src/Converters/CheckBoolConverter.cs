/*
 * Turns a bound value into a bool, one-way only.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SolroNia.Converters
{
    /// <summary>
    /// True for true or for a non-empty text.
    /// </summary>
    public class CheckBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A bool passes through; anything else is true when its text is non-empty, so null and
            // "" give false but 0 gives true.
            return value is bool b ? b : !string.IsNullOrEmpty(value?.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
