/*
 * Drives a two-step popup for editing an item. The first Next press switches the prompt from the
 * description step to the price step. The second press publishes the item through MessagingCenter
 * under "EditOpenPrice" and closes the popup. Cancel closes the popup without publishing anything.
 */
using SolroNia.ViewModels.Base;

namespace SolroNia.ViewModels
{
    class EditOpenPriceViewModel : ViewModelBase
    {
        #region Properties
        public Model.Item Item { get { return _Item; } set { _Item = value; OnPropertyChanged("Item"); } }
        Model.Item _Item { get; set; }

        public string PopupLabel { get { return _PopupLabel; } set { _PopupLabel = value; OnPropertyChanged("PopupLabel"); } } 
        string _PopupLabel { get; set; }
        #endregion
        #region "Command"
        /// <summary>
        /// Each read of these properties builds a new Command that wraps the handler.
        /// </summary>
        public System.Windows.Input.ICommand CancelCommand { get { return new Xamarin.Forms.Command(CancelAsync); } }
        public System.Windows.Input.ICommand NextCommand { get { return new Xamarin.Forms.Command(NextAsync); } }
        #endregion
        #region "Contructor"
        public EditOpenPriceViewModel(Contracts.General.INavigationService navigationService, Contracts.General.IDialogService dialogService, Model.Item item) : base(navigationService, dialogService)
        {
            Item = item;
            PopupLabel = "Item's description";
        }
        #endregion
        #region "Method"
        /// <summary>
        /// Nextcommand
        /// </summary>
        private async void NextAsync(object obj)
        {
            // PopupLabel also serves as the step marker. Any label other than the price prompt,
            // such as the constructor's description prompt, advances to the price step instead of
            // finishing.
            if (PopupLabel != "Item's price")
            {
                PopupLabel = "Item's price";
            }
            else
            {
                // The Item instance is the message sender, so subscribers to "EditOpenPrice" typed
                // on the item's type receive the edited object. The popup is closed only after the
                // send.
                Xamarin.Forms.MessagingCenter.Send(Item, "EditOpenPrice");
                await Rg.Plugins.Popup.Services.PopupNavigation.PopAsync(true);
            }
        }

        /// <summary>
        /// Close popup
        /// </summary>
        /// <param name="obj"></param>
        private async void CancelAsync(object obj)
        {

            await Rg.Plugins.Popup.Services.PopupNavigation.PopAsync(true);
        }
        #endregion
    }
}
