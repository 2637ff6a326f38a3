using SolroNia.Model.CustomObject;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SolroNia.Converters
{
    /// <summary>
    /// The Edit button of a modifier row shows for forced modifiers (the complement of the plus icon).
    /// </summary>
    public class SubItemForceModifierToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is SubItemViewModel subItem && subItem.IsForceModifier;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
