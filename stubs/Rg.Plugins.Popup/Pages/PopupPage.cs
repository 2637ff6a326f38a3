// Stand-in for Rg.Plugins.Popup (package not served here): the page type of the app's popups.
// A ContentPage, so XAML roots with direct content, OnAppearing/OnDisappearing and
// OnBackButtonPressed work as on any page; PopupNavigation keeps the stack of shown popups.
using System.Threading.Tasks;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    /// <summary>
    /// A page shown above the current page through <see cref="PopupNavigation"/>.
    /// </summary>
    public class PopupPage : ContentPage
    {
        /// <summary>
        /// How the popup would be animated in and out (data only).
        /// </summary>
        public ScaleAnimation Animation { get; set; } = new ScaleAnimation();

        /// <summary>
        /// Whether a tap on the area around the popup closes it.
        /// </summary>
        public bool CloseWhenBackgroundIsClicked { get; set; } = true;

        /// <summary>
        /// Called by the platform (here: the host) when the area around the popup is tapped.
        /// Closes the popup when <see cref="OnBackgroundClicked"/> returns true.
        /// </summary>
        public Task SendBackgroundClick()
        {
            if (OnBackgroundClicked())
            {
                return PopupNavigation.Instance.RemovePageAsync(this);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Decides whether a tap on the background closes the popup; by default that is
        /// <see cref="CloseWhenBackgroundIsClicked"/>.
        /// </summary>
        protected virtual bool OnBackgroundClicked()
        {
            return CloseWhenBackgroundIsClicked;
        }
    }
}
