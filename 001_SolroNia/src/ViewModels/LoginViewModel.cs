/*
 * Declares a view model whose only member, its constructor, passes navigation and dialog services
 * to ViewModelBase.
 */
using SolroNia.Contracts.General;
using SolroNia.ViewModels.Base;

namespace SolroNia.ViewModels
{
    class LoginViewModel : ViewModelBase
    {
        public LoginViewModel(INavigationService navigationService, IDialogService dialogService) : base(navigationService, dialogService)
        {

        }
    }
}
