/*
 * Lets the user enter the POS server address, checks it, then moves on to the menu screen.
 * InitializeAsync pre-fills the field from the saved address. Confirming runs the empty check and
 * the reachability probe on a background thread and sends every dialog and state change back to
 * the main thread. Only after a successful probe is the address stored in AppSettings and
 * GetMenuViewModel opened with "ServerAddressToGetMenu". IsBusy is set before the thread starts
 * and cleared on each exit path, which blocks a second confirmation mid-check.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using SolroNia.Contracts.General;
using SolroNia.Utility;
using SolroNia.Utility.Enum;
using SolroNia.ViewModels.Base;
using Xamarin.Forms;

namespace SolroNia.ViewModels
{
    class EnterIpAddressViewModel : ViewModelBase
    {
        bool _IsEnterPOSServer;
        bool _IsGetPOSServer;
        string _SelectedAddress { get; set; }
        public string SelectedAddress
        {
            get => _SelectedAddress;
            set { _SelectedAddress = value; OnPropertyChanged("SelectedAddress"); }
        }

        public bool IsEnterPOSServer
        {
            get => _IsEnterPOSServer;
            set
            {
                _IsEnterPOSServer = value;
                OnPropertyChanged("IsEnterPOSServer");
            }
        }
        public bool IsGetPOSServer
        {
            get => _IsGetPOSServer;
            set
            {
                _IsGetPOSServer = value;
                OnPropertyChanged("IsGetPOSServer");
            }
        }

        public ICommand AddressInputCompletedCommand => new Command(AddressInputCompleted);

        public ICommand BackToHomeCommand => new Command(BackToHome);

        public ICommand ClearTextCommand => new Command(ClearText);

        public EnterIpAddressViewModel(INavigationService navigationService, IDialogService dialogService) : base(navigationService, dialogService)
        {
            // The flags start with IsGetPOSServer on and IsEnterPOSServer off, and nothing else in
            // this class changes them.
            IsEnterPOSServer = false;
            IsGetPOSServer = true;
        }

        /// <summary>
        /// Call back view but inner server not call back
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public override Task InitializeAsync(object data)
        {
            // Runs each time the view is initialized, so the box shows whatever address is
            // currently saved. That address is empty after the login popup has cleared it on a
            // connection failure.
            SelectedAddress = AppSettings.QOrderServiceAddress;
            return base.InitializeAsync(data);
        }

        void AddressInputCompleted()
        {
            try
            {
                // Both guards return before IsBusy is set, so an ignored tap leaves the state
                // untouched.
                if (IsBusy)
                    return;
                if (AppSettings.CheckIsOpened_DoubleClick())
                    return;

                IsBusy = true;

                // There is a potential deadlock condition when using NET mobile connection detection API.
                // The actions are done in a new Thread for not to lock the Main UI Thread.
                new System.Threading.Thread(() =>
                {
                    // This runs on the worker thread, so even the blank-address warning is posted
                    // to the main thread. IsBusy is reset there as well.
                    if (string.IsNullOrEmpty(SelectedAddress))
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            _dialogService.ShowDialog("POS Server IP address is not blank", "Warning", "OK", eMessage.Warning);
                            IsBusy = false;
                        });
                        return;
                    }

                    // The probe blocks only this worker thread. A failure shows a warning and
                    // keeps the previously saved address.
                    if (!AppSettings.ServiceExistsIPAddress(string.Format(AppSettings.UrlService, SelectedAddress), 4000, 2000, 2000))
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            _dialogService.ShowDialog("Can not connect to Server", "Warning", "OK", eMessage.Warning);
                            IsBusy = false;
                        });
                        return;
                    }

                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        // The address is saved only after the probe succeeded, on the main thread
                        // and before navigation starts. IsBusy is cleared once navigation has
                        // completed.
                        AppSettings.QOrderServiceAddress = SelectedAddress;

                        await _navigationService.NavigateToAsync<GetMenuViewModel>("ServerAddressToGetMenu");

                        IsBusy = false;
                    });

                })
                {
                    // A background thread does not keep the process alive if the app exits during
                    // the probe.
                    IsBackground = true
                }.Start();

            }

            catch
            {
                // Covers only failures up to Start; the thread body runs on its own after this
                // method returns.
                IsBusy = false;
            }
        }

        async Task NavigateGetMenu()
        {
            try
            {
                // Empty and unreachable addresses get the same "Can not connect" message here,
                // whereas AddressInputCompleted warns separately about a blank address.
                if (string.IsNullOrEmpty(SelectedAddress) || !AppSettings.ServiceExistsIPAddress(string.Format(AppSettings.UrlService, SelectedAddress), 4000, 2000, 2000))
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        _dialogService.ShowDialog("Can not connect to Server", "Warning", "OK", eMessage.Warning);
                        IsBusy = false;
                    });
                    return;
                }
                else
                {
                    AppSettings.QOrderServiceAddress = SelectedAddress;
                    await _navigationService.NavigateToAsync<GetMenuViewModel>("ServerAddressToGetMenu");
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        IsBusy = false;
                    });
                }
            }
            catch (Exception ex)
            {
                IsBusy = false;
            }

        }

        async void BackToHome(object obj)
        {
            // IsBusy is reset before leaving, whether or not a check is still running.
            IsBusy = false;
            await _navigationService.NavigateBackAsync();
        }

        void ClearText(object obj)
        {
            SelectedAddress = string.Empty;
        }
    }
}
