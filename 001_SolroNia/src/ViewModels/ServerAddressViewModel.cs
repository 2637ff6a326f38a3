/*
 * Backs a server-picker screen: it lists known service addresses, probes them on a background
 * thread, and saves the tapped one as the active service address before moving on to the menu
 * fetch. InitializeAsync seeds the list from the saved address and fills the device labels. IsBusy
 * is shared by the refresh and selection paths, so only one probe runs at a time. Results are
 * applied on the main thread because they change bound properties.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using SolroNia.Contracts.Data;
using SolroNia.Contracts.General;
using SolroNia.Models;
using SolroNia.Utility;
using SolroNia.Utility.Enum;
using SolroNia.Utility.Logs;
using SolroNia.ViewModels.Base;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SolroNia.ViewModels
{
    /// <summary>
    /// The "POS Server" page: the servers this tablet knows, which one is in use, the device's
    /// network state, and the way to a server typed by hand.
    /// </summary>
    public class ServerAddressViewModel : ViewModelBase
    {
        /// <summary>
        /// Starts non-null so InitializeAsync can add to it directly; a refresh replaces the whole
        /// collection rather than editing this one.
        /// </summary>
        private ObservableCollection<ServerAddress> _ListAddress = new ObservableCollection<ServerAddress>();
        private string _ResultCheckNetwork;
        private Color _ResultCheckNetwork_Color;
        private string _DeviceIPAddress;
        private string _SNTerminal;
        private string _AppVersion;

        public ObservableCollection<ServerAddress> ListAddress
        {
            get { return _ListAddress; }
            set { _ListAddress = value; OnPropertyChanged("ListAddress"); }
        }

        public string ResultCheckNetwork
        {
            get { return _ResultCheckNetwork; }
            set { _ResultCheckNetwork = value; OnPropertyChanged("ResultCheckNetwork"); }
        }

        public Color ResultCheckNetwork_Color
        {
            get { return _ResultCheckNetwork_Color; }
            set { _ResultCheckNetwork_Color = value; OnPropertyChanged("ResultCheckNetwork_Color"); }
        }

        public string DeviceIPAddress
        {
            get { return _DeviceIPAddress; }
            set { _DeviceIPAddress = value; OnPropertyChanged("DeviceIPAddress"); }
        }

        public string SNTerminal
        {
            get { return _SNTerminal; }
            set { _SNTerminal = value; OnPropertyChanged("SNTerminal"); }
        }

        public string AppVersion
        {
            get { return _AppVersion; }
            set { _AppVersion = value; OnPropertyChanged("AppVersion"); }
        }

        /// <summary>
        /// Each command property is expression-bodied, so every read builds a new Command instance.
        /// </summary>
        public ICommand BackCommand => new Command(async () => await _navigationService.NavigateBackAsync());

        public ICommand RefreshPOSServersCommand => new Command(RefreshPOSServers);

        public ICommand ItemSelectedCommand => new Command(ItemSelected);

        public ICommand PingGoogleCommand => new Command(CheckNetwork);

        public ICommand AddPOSServerCommand => new Command(async () => await _navigationService.NavigateToAsync<EnterIpAddressViewModel>());

        public ServerAddressViewModel(INavigationService navigationService, IDialogService dialogService) : base(navigationService, dialogService)
        {
        }

        public override Task InitializeAsync(object data)
        {
            try
            {
                // On a first run with no saved address the list stays empty until a refresh or a
                // manual entry.
                if (!string.IsNullOrEmpty(AppSettings.QOrderServiceAddress))
                {
                    ListAddress.Add(new ServerAddress { Address = AppSettings.QOrderServiceAddress });
                }
                DeviceIPAddress = "IP Address: " + DependencyService.Get<IDeviceService>().GetIpAddress();
                // When TerminalInfo is null, the concatenation treats null as empty and the label
                // reads just "SN Terminal: ".
                SNTerminal = "SN Terminal: " + AppSettings.TerminalInfo?.Serial;
                AppVersion = "Version: " + DependencyService.Get<IAppService>().GetVersionNumber();
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed so the base initialization below still runs.
                MireTraOderLogger.Error("InitializeAsync on ServerAddressViewModel", ex);
            }
            return base.InitializeAsync(data);
        }

        /// <summary>
        /// Probes each address the tablet knows and keeps those whose service answers.
        /// </summary>
        void RefreshPOSServers()
        {
            // IsBusy stays set until the main-thread callback clears it, so taps during a probe
            // are ignored.
            if (IsBusy)
                return;
            IsBusy = true;
            // Merges listed addresses with the saved one and drops null or empty entries; e.g.
            // list ["a"] with saved "a" gives ["a"], and with saved null also gives ["a"].
            var known = ListAddress.Select(o => o.Address).Union(new[] { AppSettings.QOrderServiceAddress })
                .Where(o => !string.IsNullOrEmpty(o)).Distinct().ToList();
            Task.Run(() =>
            {
                // Probes run one after another on the worker thread; each address is inserted into
                // the UrlService format string before checking.
                var found = known.Where(o => AppSettings.ServiceExistsIPAddress(string.Format(AppSettings.UrlService, o))).ToList();
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Addresses that did not answer disappear from the list, but a non-answering
                    // saved address is still kept in AppSettings.
                    ListAddress = new ObservableCollection<ServerAddress>(found.Select(o => new ServerAddress { Address = o }));
                    IsBusy = false;
                    if (found.Count == 0)
                    {
                        _dialogService.ShowDialog("Can not connect to Server", "Warning", "OK", eMessage.Warning);
                    }
                });
            });
        }

        /// <summary>
        /// Connects to the tapped server: saved only when it answers, then the menu is fetched.
        /// </summary>
        void ItemSelected(object address)
        {
            // The parameter is whatever the view binds to the tapped item; string.Format and
            // ToString use its string form.
            if (IsBusy || address == null)
                return;
            IsBusy = true;
            Task.Run(() =>
            {
                bool exists = AppSettings.ServiceExistsIPAddress(string.Format(AppSettings.UrlService, address));
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Busy is cleared before the dialog or navigation, so a failed attempt can be
                    // retried at once.
                    IsBusy = false;
                    if (!exists)
                    {
                        await _dialogService.ShowDialog("Can not connect to Server", "Warning", "OK", eMessage.Warning);
                        return;
                    }
                    // Saved only after the probe succeeds, so an unreachable choice never replaces
                    // the current address.
                    AppSettings.QOrderServiceAddress = address.ToString();
                    await _navigationService.NavigateToAsync<GetMenuViewModel>("ServerAddressToGetMenu");
                });
            });
        }

        /// <summary>
        /// Shows the device's own network state; no outside host is contacted.
        /// </summary>
        void CheckNetwork()
        {
            NetworkAccess access = Connectivity.NetworkAccess;
            // Internet maps to green, None to "No network"; every other access level, such as
            // Local or Unknown, shows "Local network only" in red.
            ResultCheckNetwork = access == NetworkAccess.Internet ? "Connected to the Internet"
                : access == NetworkAccess.None ? "No network" : "Local network only";
            ResultCheckNetwork_Color = access == NetworkAccess.Internet ? Color.Green : Color.Red;
        }
    }
}
