using System;
using System.Globalization;
using SolroNia.Model;
using Xamarin.Forms;

namespace SolroNia.Converters
{
    /// <summary>
    /// Self-order receipt line → font attributes: a main line (item group) is Bold, a modifier
    /// line under it Italic.
    /// </summary>
    public class SOrder_SubItemToFontAttributeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool isSubItem = value is ItemViewModel item && !item.IsItemGroup;
            return isSubItem ? FontAttributes.Italic : FontAttributes.Bold;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
