using System;
using System.Globalization;
using Xamarin.Forms;

namespace SolroNia.Converters
{
    /// <summary>
    /// How a menu tile shows its price (PriceInMenu): an image file name shows as an image, anything else as the price text. The parameter says which element asks ("Label" or "Image").
    /// </summary>
    public class PriceInMenuConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool isImage = value is string text && (text.EndsWith(".png", StringComparison.OrdinalIgnoreCase) || text.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase));
            return Equals(parameter, "Image") ? isImage : !isImage;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
