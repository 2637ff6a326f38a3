// Stand-in for Rg.Plugins.Popup (package not served here): the popup navigation contract the
// app reaches through PopupNavigation.Instance.
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;

namespace Rg.Plugins.Popup.Contracts
{
    /// <summary>
    /// A stack of popups shown above the current page; the last item is the top popup.
    /// </summary>
    public interface IPopupNavigation
    {
        /// <summary>
        /// The popups shown now, bottom first (a copy taken at the time of the call).
        /// </summary>
        IReadOnlyList<PopupPage> PopupStack { get; }

        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAllAsync(bool animate = true);

        Task RemovePageAsync(PopupPage page, bool animate = true);
    }
}
