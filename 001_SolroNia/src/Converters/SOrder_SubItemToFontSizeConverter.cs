using System;
using System.Globalization;
using SolroNia.Model;
using Xamarin.Forms;

namespace SolroNia.Converters
{
    /// <summary>
    /// Self-order receipt line → font size: a main line (item group) is Medium, a modifier line
    /// under it Small.
    /// </summary>
    public class SOrder_SubItemToFontSizeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool isSubItem = value is ItemViewModel item && !item.IsItemGroup;
            return Device.GetNamedSize(isSubItem ? NamedSize.Small : NamedSize.Medium, typeof(Label));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
