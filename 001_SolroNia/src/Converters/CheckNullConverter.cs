/*
 * Reports whether a binding has a value, one-way only.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SolroNia.Converters
{
    /// <summary>
    /// True when the value is set.
    /// </summary>
    public class CheckNullConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only null gives false; an empty string or a zero still counts as set.
            return value != null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
