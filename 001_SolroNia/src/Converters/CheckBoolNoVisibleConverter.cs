/*
 * Negates a bound flag, one-way only.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SolroNia.Converters
{
    /// <summary>
    /// Turns a bool around (IsBusy → not visible).
    /// </summary>
    public class CheckBoolNoVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything other than the bool true, including null or a non-bool value, yields true.
            return !(value is bool b && b);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
