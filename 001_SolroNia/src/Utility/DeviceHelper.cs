using Xamarin.Essentials;

namespace SolroNia.Utility
{
    /// <summary>
    /// What kind of tablet the app runs on.
    /// </summary>
    public static class DeviceHelper
    {
        /// <summary>
        /// A tablet whose short side is under 700 device-independent units: the page header gets
        /// no spacing there.
        /// </summary>
        public static bool IsShortTablet()
        {
            var info = DeviceDisplay.MainDisplayInfo;
            double density = info.Density > 0 ? info.Density : 1;
            return System.Math.Min(info.Width, info.Height) / density < 700;
        }
    }
}
