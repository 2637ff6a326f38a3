using Xamarin.Forms;

namespace SolroNia.ControlUI
{
    /// <summary>
    /// A text entry whose Android renderer selects all its text on focus and hides the system
    /// keyboard when it loses focus.
    /// </summary>
    public class EntryWithCustomKeyboard : Entry
    {
    }
}
