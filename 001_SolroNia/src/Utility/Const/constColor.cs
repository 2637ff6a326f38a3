/*
 * Hex color strings for the UI; the transparent color is null.
 */
using Xamarin.Forms;

namespace SolroNia.Utility.Const
{
    public class constColor
    {
        public static readonly string ColorBlack = "#000000";
        public static readonly string ColorTransparent= null;
    }
}
