using System.Threading.Tasks;
using System.Windows.Input;
using SolroNia.Contracts.General;
using SolroNia.ViewModels.Base;
using Xamarin.Forms;

namespace SolroNia.ViewModels
{
    /// <summary>
    /// Get Menu: downloads the menu and the store's data from the POS server into the local cache.
    /// </summary>
    public class GetMenuViewModel : ViewModelBase
    {
        private string _LoginName;
        private bool _IsSuccess;
        private string _Reloading;

        public string LoginName
        {
            get { return _LoginName; }
            set { _LoginName = value; OnPropertyChanged("LoginName"); }
        }

        public bool IsSuccess
        {
            get { return _IsSuccess; }
            set { _IsSuccess = value; OnPropertyChanged("IsSuccess"); }
        }

        public string Reloading
        {
            get { return _Reloading; }
            set { _Reloading = value; OnPropertyChanged("Reloading"); }
        }

        public ICommand BackToHomeCommand => new Command(async () => await _navigationService.NavigateBackAsync());

        public GetMenuViewModel(INavigationService navigationService, IDialogService dialogService) : base(navigationService, dialogService)
        {
        }
    }
}
