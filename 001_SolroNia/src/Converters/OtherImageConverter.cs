/*
 * Builds an image source from a bound file name, one-way only.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SolroNia.Converters
{
    /// <summary>
    /// An image source from a file name or address.
    /// </summary>
    public class OtherImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value's text goes to ImageSource.FromFile unchanged; a null value yields null,
            // so no source is set.
            return value == null ? null : ImageSource.FromFile(value.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
