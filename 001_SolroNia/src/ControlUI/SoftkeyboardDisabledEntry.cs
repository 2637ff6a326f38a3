using Xamarin.Forms;

namespace SolroNia.ControlUI
{
    /// <summary>
    /// An entry filled from an on-screen pad; its Android renderer keeps the system keyboard shut.
    /// </summary>
    public class SoftkeyboardDisabledEntry : Entry
    {
    }
}
