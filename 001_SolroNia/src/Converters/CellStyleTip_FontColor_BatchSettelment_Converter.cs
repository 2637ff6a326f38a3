using System;
using System.Globalization;
using SolroNia.Model.Class.Payment;
using Xamarin.Forms;

namespace SolroNia.Converters
{
    /// <summary>
    /// Text colour of a row's Gratuity button: white on the button colour while the tip can be
    /// adjusted, black otherwise.
    /// </summary>
    public class CellStyleTip_FontColor_BatchSettelment_Converter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return CellStyleTip_BackgroundColor_BatchSettelment_Converter.CanAdjust(value as TransactionDetailEntity) ? Color.White : Color.Black;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
