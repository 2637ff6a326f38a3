using System;
using System.Globalization;
using Xamarin.Forms;

namespace SolroNia.Converters
{
    /// <summary>
    /// The transaction type as the narrow Type column shows it: the void types as "Void", a
    /// pre-auth capture as "Capture", the others as they are.
    /// </summary>
    public class CellStyle_SubStringTranType_BatchSettelment_Converter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var tranType = value as string ?? string.Empty;
            if (tranType.StartsWith("Void", StringComparison.Ordinal))
            {
                return tranType.Substring(0, 4);
            }
            if (tranType.EndsWith("Capture", StringComparison.Ordinal))
            {
                return tranType.Substring(tranType.Length - 7);
            }
            return tranType;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
