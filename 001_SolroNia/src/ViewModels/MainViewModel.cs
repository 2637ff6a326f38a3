using SolroNia.Contracts.General;
using SolroNia.ViewModels.Base;

namespace SolroNia.ViewModels
{
    /// <summary>
    /// The main menu: the tiles of the app's jobs, the sale-type features and the signed-in user.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        public MainViewModel(INavigationService navigationService, IDialogService dialogService) : base(navigationService, dialogService)
        {
        }
    }
}
