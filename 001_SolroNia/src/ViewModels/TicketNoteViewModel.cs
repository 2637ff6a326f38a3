using System.Threading.Tasks;
using System.Windows.Input;
using SolroNia.Contracts.General;
using SolroNia.ViewModels.Base;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace SolroNia.ViewModels
{
    /// <summary>
    /// Popup for the ticket note: Save (or Return) sends the typed note, "TO GO" and "DELIVERY"
    /// send their own text, back closes without sending. The note goes back through
    /// MessagingCenter under "TicketNote".
    /// </summary>
    class TicketNoteViewModel : ViewModelBase
    {
        #region Properties

        public ICommand BackCommand => new AsyncCommand(CloseAsync);
        public ICommand TicketNoteInputCompletedCommand => new AsyncCommand(() => SendNoteAsync(TiketNote));
        public ICommand ToGoCommand => new AsyncCommand(note => SendNoteAsync(note?.ToString()));
        public ICommand DELIVERYCommand => new AsyncCommand(note => SendNoteAsync(note?.ToString()));

        string _TiketNote { get; set; }
        public string TiketNote { get { return _TiketNote; } set { _TiketNote = value; OnPropertyChanged("TiketNote"); } }

        #endregion

        #region Constructor

        public TicketNoteViewModel(INavigationService navigationService, IDialogService dialogService) : base(navigationService, dialogService)
        {
        }

        #endregion

        #region Method

        private async Task SendNoteAsync(string note)
        {
            // The note is the message's sender, which must not be null.
            MessagingCenter.Send(note ?? string.Empty, "TicketNote");
            await CloseAsync();
        }

        private async Task CloseAsync()
        {
            await PopupNavigation.PopAsync(true);
        }

        #endregion
    }
}
