using System;
using System.Globalization;
using SolroNia.Model;
using Xamarin.Forms;

namespace SolroNia.Converters
{
    /// <summary>
    /// Self-order receipt line → text colour: a main line (item group) is Black, a modifier line
    /// under it Gray.
    /// </summary>
    public class SOrder_SubItemTextColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool isSubItem = value is ItemViewModel item && !item.IsItemGroup;
            return isSubItem ? Color.Gray : Color.Black;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
