using System;
using System.Threading.Tasks;
using System.Windows.Input;
using SolroNia.Bootstrap;
using SolroNia.Contracts.General;
using SolroNia.Utility.Logs;
using SolroNia.ViewModels.Base;
using Rg.Plugins.Popup.Services;

namespace SolroNia.ViewModels
{
    /// <summary>
    /// The app's message popup (PopupShowDialogView): title, message and OK / Cancel buttons that
    /// close it. With backServerAddress, OK then opens the server address page.
    /// </summary>
    public class PopupShowDialogViewModel : ViewModelBase
    {
        private readonly bool _BackServerAddress;

        public string TitleName { get; }

        public string Message { get; }

        public string TitleOkName { get; }

        public string TitleCancelName { get; }

        public ICommand OKCommand => new AsyncCommand(OKAsync);

        public ICommand CancelCommand => new AsyncCommand(CloseAsync);

        public PopupShowDialogViewModel(INavigationService navigationService, IDialogService dialogService, string message, string title, string okName, string cancelName, bool backServerAddress) : base(navigationService, dialogService)
        {
            Message = message;
            TitleName = title;
            TitleOkName = okName;
            TitleCancelName = cancelName;
            _BackServerAddress = backServerAddress;
        }

        private async Task OKAsync()
        {
            await CloseAsync();
            if (_BackServerAddress)
            {
                // The view builds this model without services, so navigation comes from the container.
                await AppContainer.Resolve<INavigationService>().NavigateToAsync<ServerAddressViewModel>();
            }
        }

        private async Task CloseAsync()
        {
            try
            {
                await PopupNavigation.PopAsync(true);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("CloseAsync on PopupShowDialogViewModel", ex);
            }
        }
    }
}
