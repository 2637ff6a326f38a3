/*
 * Builds each sale type's icon by joining the bound file name onto the AppSettings icon folder
 * path; the conversion is one-way.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SolroNia.Converters
{
    /// <summary>
    /// The server's icon for a sale type's icon file name.
    /// </summary>
    public class SaleTypeIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null name gives no image. Otherwise plain joining: a folder ending in "/" plus
            // "a.png" gives its URL, and the result must be an absolute URI or new Uri throws.
            return value == null ? null : ImageSource.FromUri(new Uri(Utility.AppSettings.Path_Folder_SaleTypeIcon + value));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
