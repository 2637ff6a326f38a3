using SolroNia.Model.CustomObject;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SolroNia.Converters
{
    /// <summary>
    /// The plus icon of a modifier row shows for optional modifiers; a forced one is changed through Edit.
    /// </summary>
    public class SubItemModifierToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is SubItemViewModel subItem && !subItem.IsForceModifier;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
