/*
 * Pairs the card terminal shown on the page with this workstation and saves a new IP address for
 * it. Both actions look the terminal up by TerminalInfo.Serial in
 * QOrderDBStatic.ListTerminalDetails and stop with an error dialog when it is not found. They then
 * send one request through ConfigurationService on a pool thread and check the reply. On success,
 * pairing writes the terminal's fields into AppSettings.WorkStation and saves them through
 * SecurityService. Saving the IP updates the cached terminal and goes back. Both refresh
 * AppSettings.TerminalInfo, and any exception clears IsBusy and is logged without a dialog.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Newtonsoft.Json;
using SolroNia.Contracts.General;
using SolroNia.Model;
using SolroNia.Model.RootObject;
using SolroNia.ObjectStatic;
using SolroNia.Services.Data;
using SolroNia.Utility;
using SolroNia.Utility.Enum;
using SolroNia.Utility.Logs;
using SolroNia.ViewModels.Base;

namespace SolroNia.ViewModels
{
    /// <summary>
    /// Payment processor settings: the card terminal of AppSettings.TerminalInfo, paired with this
    /// workstation and its IP address saved through the calls the Settings page uses.
    /// </summary>
    public class SettingsTerminalViewModel : ViewModelBase
    {
        /// <summary>
        /// Every call into these two services below is wrapped in Task.Run, so the request runs on
        /// a pool thread rather than the UI thread.
        /// </summary>
        private readonly ConfigurationService configurationService = new ConfigurationService();
        private readonly SecurityService securityService = new SecurityService();

        TerminalInfo _TerminalInfo;
        /// <summary>
        /// The page binds to this object: Serial selects the terminal to pair or update, and
        /// IPAddress holds the edited address that SaveAsync sends.
        /// </summary>
        public TerminalInfo TerminalInfo { get { return _TerminalInfo; } set { _TerminalInfo = value; OnPropertyChanged("TerminalInfo"); } }

        /// <summary>
        /// Each read of one of these properties builds a new AsyncCommand.
        /// </summary>
        public ICommand CancelCommand => new AsyncCommand(CancelAsync);
        public ICommand PairCreditCardTerminalCommand => new AsyncCommand(PairCreditCardTerminalAsync);
        public ICommand SaveCommand => new AsyncCommand(SaveAsync);

        public SettingsTerminalViewModel(INavigationService navigationService, IDialogService dialogService) : base(navigationService, dialogService)
        {
            TerminalInfo = AppSettings.TerminalInfo;
        }

        private async Task CancelAsync()
        {
            await _navigationService.NavigateBackAsync();
        }

        /// <summary>
        /// Pairs the shown terminal (found by its serial number) with this workstation.
        /// </summary>
        private async Task PairCreditCardTerminalAsync()
        {
            try
            {
                // Both null-conditionals end in a null terminal when the list or TerminalInfo is
                // missing, so those cases reach the same "Cannot get terminal" dialog.
                var terminal = QOrderDBStatic.ListTerminalDetails?.Find(o => o.SerialNumber == TerminalInfo?.Serial);
                if (terminal == null)
                {
                    await _dialogService.ShowDialog("Cannot get terminal", "Error", "OK", eMessage.Error);
                    return;
                }

                // IsBusy is raised only after the lookup, so the early return above has nothing to
                // reset.
                IsBusy = true;
                var workstation = AppSettings.WorkStation;
                // The request names the terminal by its TerminalDetailID and the workstation by ID
                // and name, and the workstation object is passed along as well.
                string reply = await Task.Run(() => configurationService.SaveSelectedTerminalAsync(new TerminalDetails
                {
                    TerminalDetailID = terminal.TerminalDetailID,
                    WorkstationID = workstation.WorkstationID,
                    WorkstationName = workstation.WorkstationName,
                }, workstation));
                var result = JsonConvert.DeserializeObject<RootResult>(reply);
                // IsBusy is cleared before any dialog below is shown.
                IsBusy = false;
                // Only a first error entry with code "TerminalIsPaired" shows the server's own
                // message. Any other error falls through to the check below, which treats a reply
                // with no TerminalDetails as failure.
                if (result?.ERROR_TABLE != null && result.ERROR_TABLE.Count > 0 && result.ERROR_TABLE[0].ErrorCode == "TerminalIsPaired")
                {
                    await _dialogService.ShowDialog(result.ERROR_TABLE[0].ErrorMessage, "Unable To Pair", "OK", eMessage.Warning);
                    return;
                }
                if (result?.TerminalDetails == null || result.TerminalDetails.Count == 0)
                {
                    await _dialogService.ShowDialog("An error occurred while processing your request. \n Please refresh page and try again later", "Error", "OK", eMessage.Error);
                    return;
                }

                // The terminal's ID, merchant, serial and IP are copied into the shared
                // AppSettings.WorkStation object and only then persisted. InitTerminalInfo runs
                // afterwards, and the page is rebound to the new AppSettings.TerminalInfo.
                workstation.TerminalDetailID = terminal.TerminalDetailID;
                workstation.MerchantID = terminal.MerchantID;
                workstation.SerialNumber = terminal.SerialNumber;
                workstation.TerminalIPAddress = terminal.TerminalIPAddress;
                await Task.Run(() => securityService.UpdateWorkStationForQOrder(workstation));
                AppSettings.InitTerminalInfo();
                TerminalInfo = AppSettings.TerminalInfo;
                // The toast is not awaited; the method ends right after it.
                _dialogService.ShowToast("Success!!!");
            }
            catch (Exception ex)
            {
                IsBusy = false;
                MireTraOderLogger.Error("PairCreditCardTerminalAsync on SettingsTerminalViewModel", ex);
            }
        }

        /// <summary>
        /// Saves the edited IP address of the terminal (ConfigurationFacade/UpdateTerminalDetails).
        /// </summary>
        private async Task SaveAsync()
        {
            try
            {
                // A null TerminalInfo also stops here, so the lines below can use TerminalInfo
                // without a null check.
                if (string.IsNullOrEmpty(TerminalInfo?.IPAddress))
                {
                    await _dialogService.ShowDialog("IP Address is not blank.", "Warning", "OK", eMessage.Warning);
                    return;
                }

                var terminal = QOrderDBStatic.ListTerminalDetails?.Find(o => o.SerialNumber == TerminalInfo.Serial);
                if (terminal == null)
                {
                    await _dialogService.ShowDialog("Cannot get terminal", "Error", "OK", eMessage.Error);
                    return;
                }

                IsBusy = true;
                // Only the terminal's ID and the new address are sent; no workstation data goes
                // with this request.
                string reply = await Task.Run(() => configurationService.UpdateTerminalDetails(new TerminalDetails
                {
                    TerminalDetailID = terminal.TerminalDetailID,
                    TerminalIPAddress = TerminalInfo.IPAddress,
                }));
                IsBusy = false;
                // Failure is an empty reply or one equal to the text of eConnection.ERROR; any
                // other reply counts as saved.
                if (string.IsNullOrEmpty(reply) || reply == eConnection.ERROR.ToString())
                {
                    await _dialogService.ShowDialog("Unable to save terminal IP address", "Error", "OK", eMessage.Error);
                    return;
                }

                // The cached terminal in ListTerminalDetails takes the new address, so later
                // lookups by serial see it before InitTerminalInfo refreshes the settings.
                terminal.TerminalIPAddress = TerminalInfo.IPAddress;
                AppSettings.InitTerminalInfo();
                await _navigationService.NavigateBackAsync();
            }
            catch (Exception ex)
            {
                IsBusy = false;
                MireTraOderLogger.Error("SaveAsync on SettingsTerminalViewModel", ex);
            }
        }
    }
}
