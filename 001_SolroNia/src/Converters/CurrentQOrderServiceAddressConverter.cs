using System;
using System.Globalization;
using Xamarin.Forms;

namespace SolroNia.Converters
{
    /// <summary>
    /// For a server address: "Connected" is shown when it is the address in use, "TapConnect" otherwise.
    /// </summary>
    public class CurrentQOrderServiceAddressConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool connected = value != null && value.ToString() == Utility.AppSettings.QOrderServiceAddress;
            return "Connected".Equals(parameter) ? connected : !connected;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
