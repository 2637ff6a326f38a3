using System;
using System.Globalization;
using SolroNia.Model.Class.Payment;
using SolroNia.Utility.Enum;
using Xamarin.Forms;

namespace SolroNia.Converters
{
    /// <summary>
    /// Text colour of a settlement row (the whole TransactionDetailEntity): returns and voided
    /// payments in red, the others in black.
    /// </summary>
    public class CellStyle_FontColor_BatchSettelment_Converter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is TransactionDetailEntity row && IsDeduction(row) ? Color.Red : Color.Black;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>A return, a void or a voided payment: shown as a deduction.</summary>
        public static bool IsDeduction(TransactionDetailEntity row)
        {
            return row.TranType == eTranType.Return.ToString()
                || row.TranType == eTranType.VoidSale.ToString()
                || row.TranType == eTranType.VoidPreAuth.ToString()
                || row.TranStatus == eTranStatus.VOIDED.ToString();
        }
    }
}
