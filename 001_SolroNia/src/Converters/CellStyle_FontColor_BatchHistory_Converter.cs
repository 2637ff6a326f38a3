using System;
using System.Globalization;
using SolroNia.Model.Class.Payment;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolroNia.Converters
{
    /// <summary>
    /// Text colour of a batch history row: a transaction of a batch that is a return or a void in
    /// red, every other row (batches included) in black. The XAML also uses it as a markup
    /// extension, which gives this converter.
    /// </summary>
    public class CellStyle_FontColor_BatchHistory_Converter : IValueConverter, IMarkupExtension
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is TransactionDetailEntity row && CellStyle_FontColor_BatchSettelment_Converter.IsDeduction(row) ? Color.Red : Color.Black;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
