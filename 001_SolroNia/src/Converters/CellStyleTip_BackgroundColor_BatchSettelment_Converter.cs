using System;
using System.Globalization;
using SolroNia.Model.Class.Payment;
using SolroNia.Utility.Enum;
using Xamarin.Forms;

namespace SolroNia.Converters
{
    /// <summary>
    /// Background of a row's Gratuity button: a button colour while the tip can be adjusted
    /// (the rows BatchSettelmentViewModel opens the tip popup for), none otherwise.
    /// </summary>
    public class CellStyleTip_BackgroundColor_BatchSettelment_Converter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return CanAdjust(value as TransactionDetailEntity) ? Color.FromHex("#6495ED") : Color.Transparent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>Not a void, voided payment, return, pre-auth or voided pre-auth.</summary>
        public static bool CanAdjust(TransactionDetailEntity row)
        {
            return row != null
                && row.TranType != eTranType.PreAuth.ToString()
                && !CellStyle_FontColor_BatchSettelment_Converter.IsDeduction(row);
        }
    }
}
