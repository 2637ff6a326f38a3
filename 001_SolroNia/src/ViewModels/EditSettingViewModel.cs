/*
 * Backs a popup that edits one setting value. The constructor sets the label and starting text,
 * then picks whether the view shows a single-line input or an editor. Completing input publishes
 * the text through MessagingCenter under "EditSetting" and then closes the popup. Closing alone
 * pops it without publishing.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using SolroNia.Contracts.General;
using SolroNia.Models;
using SolroNia.Utility;
using SolroNia.ViewModels.Base;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace SolroNia.ViewModels
{
    class EditSettingViewModel : ViewModelBase
    {
        #region Properties

        public ICommand PasswordInputCompletedCommand => new AsyncCommand(PasswordInputCompletedAsync);
        public ICommand ClosePopupCommand => new AsyncCommand(CloseAsync);

        string _InputValue { get; set; }
        public string InputValue { get { return _InputValue; } set { _InputValue = value; OnPropertyChanged("InputValue"); } }

        string _PopupLabel { get; set; }
        public string PopupLabel { get { return _PopupLabel; } set { _PopupLabel = value; OnPropertyChanged("PopupLabel"); } }

        bool _OpenInput { get; set; }
        public bool OpenInput { get { return _OpenInput; } set { _OpenInput = value; OnPropertyChanged("OpenInput"); } }

        bool _OpenEditor { get; set; }
        public bool OpenEditor { get { return _OpenEditor; } set { _OpenEditor = value; OnPropertyChanged("OpenEditor"); } }
        #endregion

        #region Constructor

        public EditSettingViewModel(
            INavigationService navigationService,
            IDialogService dialogService, string label, string value, string inputType) :
            base(navigationService, dialogService)
        {
            PopupLabel = label;
            InputValue = value;

            // The caller's type is upper-cased before it is compared with ElementType.INPUT's
            // text, so its casing does not matter. Any other value, including an empty string,
            // turns on the editor instead. inputType must not be null, since ToUpper is called on
            // it.
            if (inputType.ToUpper() == ElementType.INPUT.ToString())
            {
                OpenInput = true;
            }
            else
            {
                OpenEditor = true;
            }

        }
        #endregion

        #region Method
        /// <summary>
        /// Password input done
        /// </summary>
        private async Task PasswordInputCompletedAsync()
        {
            // The current text is the message sender, so subscribers to "EditSetting" typed on
            // string get the edited value. The popup is closed only after the send.
            MessagingCenter.Send(InputValue, "EditSetting");
            await CloseAsync();
        }

        /// <summary>
        /// Close popup
        /// </summary>
        private async Task CloseAsync()
        {
            await PopupNavigation.PopAsync(true);
        }

        #endregion
    }
}
