using Xamarin.Forms;

namespace SolroNia.ControlUI
{
    /// <summary>
    /// An image drawn on Android by its own renderer (the bitmap loaded from Source, scaled by
    /// Aspect).
    /// </summary>
    public class SfImage : Image
    {
    }
}
