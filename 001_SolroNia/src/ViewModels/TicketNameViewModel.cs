/*
 * Opens the sale page for a named ticket. Double taps are filtered, and the command parameter is
 * passed on unchanged as the navigation argument.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using SolroNia.Contracts.General;
using SolroNia.Utility;
using SolroNia.Utility.Logs;
using SolroNia.ViewModels.Base;

namespace SolroNia.ViewModels
{
    /// <summary>
    /// The ticket-name page: Go opens the sale page for a take-away ticket named by the typed
    /// text; back returns.
    /// </summary>
    class TicketNameViewModel : ViewModelBase
    {
        #region Properties

        public ICommand BackToHomeCommand => new AsyncCommand(() => _navigationService.NavigateBackAsync());
        public ICommand GoToSaleCommand => new AsyncCommand(GoToSaleAsync);

        string _LoginName;
        public string LoginName { get { return _LoginName; } set { _LoginName = value; OnPropertyChanged("LoginName"); } }

        #endregion

        #region Constructor

        public TicketNameViewModel(INavigationService navigationService, IDialogService dialogService) : base(navigationService, dialogService)
        {
            // Shows the signed-in employee's first name; this stays null when no employee is set.
            LoginName = AppSettings.Employee?.EmployeeFirstName;
        }

        #endregion

        #region Method

        /// <summary>
        /// The parameter arrives as the command parameter, typically the typed text bound in the
        /// view.
        /// </summary>
        private async Task GoToSaleAsync(object ticketName)
        {
            try
            {
                // A second tap that arrives while the first navigation is still opening returns
                // here.
                if (AppSettings.CheckIsOpened_DoubleClick())
                    return;

                // The ticket name becomes SalesViewModel's navigation parameter as given, with no
                // trimming or empty check.
                await _navigationService.NavigateToAsync<SalesViewModel>(ticketName);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GoToSaleAsync on TicketNameViewModel", ex);
            }
        }

        #endregion
    }
}
