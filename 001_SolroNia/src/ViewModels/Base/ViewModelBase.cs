/*
 * Base view model that keeps the navigation and dialog services for derived view models and raises
 * PropertyChanged so bound views refresh IsBusy and BackIcon. Its virtual lifecycle hooks return
 * already-completed tasks, so a derived model overrides only the hooks it needs and callers can
 * await any of them.
 */
using SolroNia.Contracts.General;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SolroNia.ViewModels.Base
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        protected readonly INavigationService _navigationService;
        internal readonly IDialogService _dialogService;
        private bool _isBusy;
        private string _BackIcon;
        private Xamarin.Forms.Application CurrentApplication => Application.Current;


        public ViewModelBase(INavigationService navigationService, IDialogService dialogService)
        {
            _navigationService = navigationService;
            this._dialogService = dialogService;
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                // The event is raised on every set, even when the value is unchanged.
                OnPropertyChanged("IsBusy");
            }
        }

        public string BackIcon
        {
            get { return _BackIcon; }
            set
            {
                _BackIcon = value;
                OnPropertyChanged("BackIcon");
            }
        }

        #region INotifyPropertyChanged Implementation
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// When no name is passed, CallerMemberName supplies the calling member's name.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            // The null-conditional call skips raising when nothing is subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        /// <summary>
        /// Called when Page is navigated to and after navigation to this model
        /// </summary>
        /// <param name="data">data provided</param>
        public virtual Task InitializeAsync(object data)
        {
            // Completed task, so awaiting it continues synchronously unless overridden.
            return Task.FromResult(false);
        }

        public virtual Task OnViewDestroy(object data)
        {
            return Task.FromResult(false);
        }

        public virtual Task OnViewIsBacked()
        {
            return Task.FromResult(0);
        }

        /// <summary>
        /// Default does nothing and returns an already-completed task.
        /// </summary>
        public virtual Task ClearViewModel(object data)
        {
            return Task.FromResult(true);
        }
    }
}
