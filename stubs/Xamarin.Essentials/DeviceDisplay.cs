// Stand-in for Xamarin.Essentials (its netstandard build throws NotImplementedInReferenceAssembly
// for DeviceDisplay here): the app reads the main display's width to size its layout. The
// console host stands in for a landscape restaurant tablet: 1920 x 1200 pixels, density 1.5.
namespace Xamarin.Essentials
{
    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo
        {
            get { return new DisplayInfo(1920, 1200, 1.5); }
        }
    }

    /// <summary>
    /// Size of a display in pixels and its density (pixels per device-independent unit).
    /// </summary>
    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density)
        {
            Width = width;
            Height = height;
            Density = density;
        }

        public double Width { get; }

        public double Height { get; }

        public double Density { get; }
    }
}
