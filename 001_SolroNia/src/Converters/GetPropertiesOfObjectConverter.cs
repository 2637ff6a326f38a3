/*
 * Reads one public property of the bound object, named by the parameter, via reflection.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SolroNia.Converters
{
    /// <summary>
    /// The value of the property named by the parameter.
    /// </summary>
    public class GetPropertiesOfObjectConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value, null parameter or unknown name yields null rather than throwing; the
            // name match is case-sensitive.
            return value?.GetType().GetProperty(parameter?.ToString() ?? string.Empty)?.GetValue(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
