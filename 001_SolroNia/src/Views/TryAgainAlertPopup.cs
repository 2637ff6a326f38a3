using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

namespace SolroNia.Views
{
    /// <summary>
    /// The "try again" alert a page may show over itself; DismissAlert closes it.
    /// </summary>
    public class TryAgainAlertPopup : PopupPage
    {
        public void DismissAlert()
        {
            PopupNavigation.Instance.RemovePageAsync(this);
        }
    }
}
