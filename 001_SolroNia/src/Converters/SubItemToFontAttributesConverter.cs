/*
 * Picks a receipt line's font weight from whether the line is an item group.
 */
using SolroNia.Model;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SolroNia.Converters
{
    /// <summary>
    /// A receipt line's weight: item lines bold, modifier lines plain.
    /// </summary>
    public class SubItemToFontAttributesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only an ItemViewModel whose IsItemGroup is false is plain; item groups and any other
            // value, null included, get Bold.
            return value is ItemViewModel item && !item.IsItemGroup ? FontAttributes.None : FontAttributes.Bold;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
