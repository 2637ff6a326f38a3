using Xamarin.Forms;

namespace SolroNia.ControlUI
{
    /// <summary>
    /// A text entry; its Android renderer selects all on focus and hides the soft keyboard when
    /// it loses focus.
    /// </summary>
    public class EntryWithCustomKeyboard : Entry
    {
    }
}
