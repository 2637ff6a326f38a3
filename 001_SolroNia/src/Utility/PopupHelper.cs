using System.Linq;
using Xamarin.Forms;

namespace SolroNia.Utility
{
    /// <summary>
    /// Overlays (such as the on-screen keyboard) shown inside a page's AbsoluteLayout, tagged by
    /// StyleId.
    /// </summary>
    public static class PopupHelper
    {
        /// <summary>
        /// Removes the overlays with this tag from the layout.
        /// </summary>
        public static void ClosePopupUIInAbsoluteLayout(AbsoluteLayout container, string tag)
        {
            if (container == null)
            {
                return;
            }
            foreach (var view in container.Children.Where(o => o.StyleId == tag).ToList())
            {
                container.Children.Remove(view);
            }
        }
    }
}
