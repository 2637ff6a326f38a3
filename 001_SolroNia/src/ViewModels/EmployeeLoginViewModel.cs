/*
 * Runs the employee sign-in popup in two modes. The password path probes the service once per
 * instance and logs in through SecurityService. It then records either a main login, finding the
 * workstation if none is known, or an override login checked against ePermission. The time-clock
 * path sends the entered code with workstation and store through TimeClockService and stores the
 * returned data. Both paths guard with IsBusy, write into AppSettings and finish through
 * CloseAsync, which closes the popup, stops the minute timer refreshing the server clock and sends
 * the message matching the mode.
 */
using SolroNia.Bootstrap;
using System;
using System.Data;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
using SolroNia.Contracts.Data;
using SolroNia.Contracts.General;
using SolroNia.DatasetModels;
using SolroNia.Models;
using SolroNia.Model.RootObject;
using SolroNia.Services.Data;
using SolroNia.Utility;
using SolroNia.Utility.Const;
using SolroNia.Utility.Enum;
using SolroNia.Utility.Logs;
using SolroNia.ViewModels.Base;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace SolroNia.ViewModels
{
    public class EmployeeLoginViewModel : ViewModelBase
    {
        #region Variables

        SecurityService securityService;
        private TimeClockService timeClockService;

        /// <summary>
        /// Set by the opener before login. When true, a successful password login is stored as an
        /// override session and checked against ePermission instead of replacing the main session.
        /// </summary>
        public bool IsOverridePermission;
        public ePermission ePermission;
        /// <summary>
        /// Created in the constructor and disposed in CloseAsync. It fires every minute to refresh
        /// the displayed server time.
        /// </summary>
        private Timer Timer;
        /// <summary>
        /// Stays true until the service and its NewProcessRequest function have both been found
        /// once; later attempts on this instance skip both probes. A failed probe leaves it true,
        /// so the next attempt checks again.
        /// </summary>
        private bool _IsCheckService = true;

        /// <summary>
        /// Rebuilt on each time-clock attempt and read by InitDataRootResultTimeClock, so it must
        /// be set before that call.
        /// </summary>
        EmployeeModel employee;

        #endregion
        #region "Command"
        public ICommand AuthenticateEmployeeCommand => new AsyncCommand(AuthenticateEmployee);
        public ICommand PasswordInputCompletedCommand => new Command(PasswordInputCompletedAsync);
        public ICommand ClosePopupCommand => new AsyncCommand(CloseAsync);
        public ICommand InputEmployeeIDCommand => new Command(InputEmployeeID);
        #endregion

        #region Properties

        string _EmployeeID { get; set; }
        /// <summary>
        /// Any change to the code clears the invalid flag. The failure paths therefore empty
        /// EmployeeID first and set InvalidEmployeeID afterwards; otherwise the warning would be
        /// wiped at once.
        /// </summary>
        public string EmployeeID { get { return _EmployeeID; } set { _EmployeeID = value; InvalidEmployeeID = false; OnPropertyChanged("EmployeeID"); } }

        bool _RememberMe { get; set; }
        public bool RememberMe { get { return _RememberMe; } set { _RememberMe = value; OnPropertyChanged("RememberMe"); } }

        bool _InvalidEmployeeID { get; set; }
        public bool InvalidEmployeeID { get { return _InvalidEmployeeID; } set { _InvalidEmployeeID = value; OnPropertyChanged("InvalidEmployeeID"); } }

        string _ERROR { get; set; }
        public string ERROR { get { return _ERROR; } set { _ERROR = value; OnPropertyChanged("ERROR"); } }

        bool _ERRORVisible { get; set; }
        public bool ERRORVisible { get { return _ERRORVisible; } set { _ERRORVisible = value; OnPropertyChanged("ERRORVisible"); } }

        bool _VisibleLoginView;
        public bool VisibleLoginView { get { return _VisibleLoginView; } set { _VisibleLoginView = value; OnPropertyChanged("VisibleLoginView"); } }

        bool _VisibleTimeClock_LoginView;
        public bool VisibleTimeClock_LoginView { get { return _VisibleTimeClock_LoginView; } set { _VisibleTimeClock_LoginView = value; OnPropertyChanged("VisibleTimeClock_LoginView"); } }

        string _TimeFromServer;
        public string TimeFromServer { get { return _TimeFromServer; } set { _TimeFromServer = value; OnPropertyChanged("TimeFromServer"); } }

        string _DateFromServer;
        public string DateFromServer { get { return _DateFromServer; } set { _DateFromServer = value; OnPropertyChanged("DateFromServer"); } }
        #endregion

        #region Constructor
        /// <summary>
        /// The login popup builds its own view model, with the app's services.
        /// </summary>
        public EmployeeLoginViewModel() : this(AppContainer.Resolve<INavigationService>(), AppContainer.Resolve<IDialogService>())
        {
        }

        public EmployeeLoginViewModel(INavigationService navigationService,IDialogService dialogService)
            : base(navigationService, dialogService)
        {
            securityService = new SecurityService();
            timeClockService = new TimeClockService();
            // Starts from the saved choice. It is written back to AppSettings only on a successful
            // non-override password login.
            RememberMe = AppSettings.RememberMe;

            // The first fetch of server time runs off the UI thread right away, and the timer
            // started next repeats it every minute.
            Task.Run(() => { GetDateTimeServer(); });
            CallbackDateTimeFromServer();
        }
        #endregion

        #region Method

        async Task GetDateTimeServer()
        {
            DateTime dateTimeServer = DateTime.Now;
            DateTime.TryParse(Utility_CommonService.GetDateTimeServer(), out dateTimeServer);

            // Called from Task.Run and from the timer thread, so the bound properties are set on
            // the main thread. The standard short-time "t" and long-date "D" format strings are
            // passed through.
            Device.BeginInvokeOnMainThread(() =>
            {
                TimeFromServer = Utility.Common.Utility_Common.DateFormatString(dateTimeServer, "t");
                DateFromServer = Utility.Common.Utility_Common.DateFormatString(dateTimeServer, "D");
            });
        }

        #region callback Timer
        //get server time using timer everytime
        void CallbackDateTimeFromServer()
        {
            Timer = new Timer();
            // 60000 ms is one minute. AutoReset keeps the timer repeating until CloseAsync unhooks
            // and disposes it.
            Timer.Interval = 60000;
            Timer.Elapsed += OnTimedEvent;
            Timer.AutoReset = true;
            Timer.Enabled = true;
        }

        private void OnTimedEvent(object sender, ElapsedEventArgs e)
        {
            // Runs on a timer thread and is not awaited. GetDateTimeServer itself moves the
            // property updates to the main thread.
            GetDateTimeServer();
        }

        #endregion

        /// <summary>
        /// Wraps the current employee in a one-table DataSet for the time-clock request. The
        /// converted table is renamed "Employees" before it is added.
        /// </summary>
        DataSet InitDataRootResultTimeClock()
        {
            DataSet dataset = new DataSet();

            DataTable dt = new DataTable();
            dt = Utility.ConvertObjectVsDataTable.ObjectToDataTable(employee);
            dt.TableName = "Employees";
            dataset.Tables.Add(dt);

            return dataset;
        }

        /// <summary>
        /// Handles the time-clock sign-in and posts the entered code, this workstation and the
        /// current store. A reply with error tables only re-enables input, without any message. A
        /// non-empty Employees list is copied into AppSettings.rootResultTimeClock and the popup
        /// closes with true. An empty list marks the code invalid, and a missing list shows the
        /// connection error.
        /// </summary>
        private async Task AuthenticateEmployee()
        {
            if (IsBusy)
                return;
            // A second guard against rapid repeat taps. Like the IsBusy check, it returns before
            // any state is touched.
            if (AppSettings.CheckIsOpened_DoubleClick())
                return;

            if (string.IsNullOrEmpty(EmployeeID))
            {
                InvalidEmployeeID = true;
                return;
            }

            ERRORVisible = false;
            IsBusy = true;
            try
            {
                employee = new EmployeeModel();
                employee.EmployeeCode = EmployeeID;
                // The null-conditional reads leave these null when no workstation or store has
                // been loaded yet, instead of throwing.
                employee.WorkstationID = AppSettings.WorkStation?.WorkstationID;
                employee.StoreID = AppSettings.StoreCurrent?.StoreID;
                var output = timeClockService.LoginForTimeClock(InitDataRootResultTimeClock());

                var objJSONTimeClock = JsonConvert.DeserializeObject<TimeClockDatasetModel>(output);
                if (objJSONTimeClock.Error_Tables != null && objJSONTimeClock.Error_Tables.Count > 0)
                {
                    IsBusy = false;
                }
                else
                {
                    if (objJSONTimeClock != null && objJSONTimeClock.Employees != null)
                    {
                        if (objJSONTimeClock.Employees.Count > 0)
                        {
                            AppSettings.rootResultTimeClock = new RootResultTimeClock
                            {
                                Employees = objJSONTimeClock.Employees,
                                Shift = objJSONTimeClock.Shift,
                                TimeClock = objJSONTimeClock.TimeClock,
                                TimeClockDetail = objJSONTimeClock.TimeClockDetail
                            };

                            // Which message CloseAsync sends depends on VisibleTimeClock_LoginView
                            // and IsOverridePermission as left by the opener. IsBusy is cleared
                            // only after the popup is gone.
                            await CloseAsync(true);
                            IsBusy = false;
                        }
                        else
                        {
                            // The field is cleared, then after one second the flag is set. Because
                            // the EmployeeID setter resets InvalidEmployeeID, it must come last to
                            // stay visible.
                            EmployeeID = string.Empty;
                            await Task.Delay(1000);
                            InvalidEmployeeID = true;
                            IsBusy = false;
                        }


                    }
                    else
                    {
                        // Marshalled to the main thread so the error text and its visibility
                        // change together.
                        Device.BeginInvokeOnMainThread(
                 () =>
                 {
                     IsBusy = false;
                     ERROR = "Unable to connect to BraroLio Server.\nPlease check or do it again.";
                     ERRORVisible = true;
                 });
                    }
                }
            }
            catch (Exception ex)
            {
                // IsBusy is cleared so the user can retry. The exception is only logged and no
                // message is shown.
                IsBusy = false;
                MireTraOderLogger.Error("AuthenticateEmployee On EmployeeLoginViewModel", ex);
            }
        }

        /// <summary>
        /// Password input done
        /// </summary>
        private void PasswordInputCompletedAsync()
        {
            // Handles the password sign-in. The order is: guards, the one-time service probe,
            // SecurityService.Login, then the reply is classified. The ERROR marker and an empty
            // reply both clear the saved service address and close the popup after two seconds.
            // Error tables show a message or mark the code invalid. A non-empty Employees list
            // completes a normal or override login, and anything else shows the connection error.
            if (IsBusy)
                return;
            if (AppSettings.CheckIsOpened_DoubleClick())
                return;

            if (string.IsNullOrEmpty(EmployeeID))
            {
                InvalidEmployeeID = true;
                return;
            }

            ERRORVisible = false;
            IsBusy = true;

            try
            {
                if (_IsCheckService)
                {
                    // An empty saved address and a failed probe both count as unreachable. The
                    // address is cleared, the error shows, and after one second the popup closes
                    // with true.
                    if (string.IsNullOrEmpty(AppSettings.QOrderServiceAddress) || !AppSettings.ServiceExists(string.Format(AppSettings.UrlService, AppSettings.QOrderServiceAddress), 4000, 2000, 2000))
                    {
                        IsBusy = false;
                        ERROR = constConnection.CheckServer;
                        ERRORVisible = true;
                        AppSettings.QOrderServiceAddress = string.Empty;
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await Task.Delay(1000);
                            await CloseAsync(true);
                            IsBusy = false;
                        });
                        return;
                    }


                    // Reaching the host is not enough: the service must also expose
                    // NewProcessRequest. This failure keeps the popup open and leaves the saved
                    // address in place.
                    if (!AppSettings.FunctionServiceExists(string.Format(AppSettings.UrlService, AppSettings.QOrderServiceAddress), "NewProcessRequest"))
                    {
                        ERROR = $"Service no exists Function NewProcessRequest";
                        ERRORVisible = true;
                        IsBusy = false;

                        return;
                    }
                    // Cleared only after both probes pass, so later attempts on this instance go
                    // straight to Login.
                    _IsCheckService = false;
                }


                var returnValue = securityService.Login(EmployeeID);

                // Login's reply is compared with the name of eConnection.ERROR. This branch shows
                // constConnection.CheckServer, while the empty-reply branch that follows shows its
                // own text.
                if (returnValue == eConnection.ERROR.ToString())
                {
                    IsBusy = false;
                    ERROR = constConnection.CheckServer;
                    ERRORVisible = true;
                    AppSettings.QOrderServiceAddress = string.Empty;
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await Task.Delay(2000);
                        await CloseAsync(true);
                        IsBusy = false;
                    });

                    return;
                }
                else if (string.IsNullOrEmpty(returnValue))
                {
                    IsBusy = false;
                    ERROR = "An error occurred when request to POS Server. Please get menu or check the network again.";
                    ERRORVisible = true;
                    AppSettings.QOrderServiceAddress = string.Empty;
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await Task.Delay(2000);
                        await CloseAsync(true);
                        IsBusy = false;
                    });

                    return;

                }
                // The JSON reply is read into LoginDatasetModel. Error tables are checked before
                // Employees.
                var data = JsonConvert.DeserializeObject<LoginDatasetModel>(returnValue);
                {
                    try
                    {
                        if (data.ERROR_TABLE != null && data.ERROR_TABLE.Count > 0)
                        {
                            IsBusy = false;
                            // This is an exact-text match, and that server message is shown as it
                            // is.
                            if (data.ERROR_TABLE[0].ErrorMessage == "Cannot login. Registered Maximum Client Allow is 0")
                            {
                                ERROR = data.ERROR_TABLE[0].ErrorMessage;
                            }
                            else
                            {
                                // For this code the input is cleared and marked invalid instead.
                                // The method returns before ERRORVisible and the logging, so the
                                // error text is neither shown nor logged.
                                if(data.ERROR_TABLE[0].ErrorCode == "EMP0006")
                                {
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {
                                        EmployeeID = string.Empty;
                                        await Task.Delay(1000);
                                        InvalidEmployeeID = true;
                                        IsBusy = false;
                                    });
                                    return;
                                }
                                else if(data.ERROR_TABLE[0].ErrorMessage.Contains("is already signed in"))
                                {
                                    ERROR = data.ERROR_TABLE[0].ErrorMessage;
                                }
                                else
                                {
                                    ERROR = "Unable to connect to BraroLio Server.\nPlease check or do it again.";
                                }
                               
                            }
                            ERRORVisible = true;
                            // Only the first error row is shown and logged.
                            MireTraOderLogger.Error("PasswordInputCompletedAsync on EmployeeLoginViewModel", data.ERROR_TABLE[0].ErrorMessage);
                            return;

                        }
                        else if (data != null && data.Employees != null)
                        {
                            if (data.Employees.Count > 0)
                            {
                                if (IsOverridePermission)
                                {
                                    // The reply is stored before the permission check, so
                                    // loginOverrideDatasetModel holds it even when the check
                                    // fails.
                                    AppSettings.loginOverrideDatasetModel = data;
                                    // The first employee's EmployeeID is converted to int for the
                                    // check. A value that does not convert throws and lands in the
                                    // inner catch.
                                    if (!Utility.Utils.CheckPermission(Convert.ToInt32(data.Employees[0].EmployeeID), ePermission, true))
                                    {
                                        Device.BeginInvokeOnMainThread(async () =>
                                        {
                                            EmployeeID = string.Empty;
                                            await Task.Delay(1000);
                                            InvalidEmployeeID = true;
                                            IsBusy = false;
                                        });
                                        return;
                                    }

                                    // Only the first session and employee are used. The main
                                    // OAuth_Token and Employee are left untouched, so the
                                    // signed-in user stays in place.
                                    AppSettings.OAuth_TokenOverride = data.Session[0].SessionID;
                                    AppSettings.EmployeeOverride = data.Employees[0];

                                    // Marks in Utils that an override login is active; the normal
                                    // branch resets this flag.
                                    Utility.Utils.IsOverwirtePermission = true;
                                }
                                else
                                {
                                    // A normal login clears any earlier override before it
                                    // replaces the main token, employee and dataset.
                                    AppSettings.OAuth_TokenOverride = string.Empty;
                                    AppSettings.EmployeeOverride = null;

                                    Utility.Utils.IsOverwirtePermission = false;

                                    AppSettings.OAuth_Token = data.Session[0].SessionID;
                                    AppSettings.Employee = data.Employees[0];
                                    AppSettings.loginDatasetModel = data;
                                    AppSettings.RememberMe = RememberMe;
                                    

                                    // The lookup runs only while no workstation is known. The
                                    // device name and IP are sent, and the first returned
                                    // workstation is kept. An empty reply, "{}" or an empty list
                                    // leaves WorkStation null.
                                    if (AppSettings.WorkStation == null)
                                    {
                                        var device = DependencyService.Get<IDeviceService>().GetDeviceName();
                                        var ip = DependencyService.Get<IDeviceService>().GetIpAddress();

                                        returnValue = securityService.CheckAndGetWorkStation(ip, device);
                                        if (!string.IsNullOrEmpty(returnValue) && !returnValue.Equals("{}"))
                                        {
                                            var objRetreiveWorkstation =
                                                JsonConvert.DeserializeObject<WorkStationDatasetModel>(returnValue);

                                            if (objRetreiveWorkstation.Workstations.Count > 0)
                                            {
                                                AppSettings.WorkStation = objRetreiveWorkstation.Workstations[0];
                                            }
                                        }

                                    }

                                }


                                // Normal and override success both close the popup on the main
                                // thread. CloseAsync then sends "OverridePermission" or
                                // "PopupLogin" based on IsOverridePermission, unless
                                // VisibleTimeClock_LoginView is set.
                                Device.BeginInvokeOnMainThread(
                                  async () =>
                                  {
                                      await CloseAsync(true);

                                      IsBusy = false;
                                  });
                            }
                            else
                            {
                                // An empty Employees list is treated as a wrong code, with the
                                // same clear, wait and flag sequence.
                                Device.BeginInvokeOnMainThread(
                                   async () =>
                                   {
                                       EmployeeID = string.Empty;
                                       await Task.Delay(1000);
                                       InvalidEmployeeID = true;
                                       IsBusy = false;
                                   });
                            }


                        }
                        else
                        {
                            Device.BeginInvokeOnMainThread(
                      () =>
                      {
                          IsBusy = false;
                          ERROR = "Unable to connect to BraroLio Server.\nPlease check or do it again.";
                          ERRORVisible = true;
                      });
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions while reading the reply are logged here and do not reach the
                        // outer catch.
                        MireTraOderLogger.Error("PasswordInputCompletedAsync on EmployeeLoginViewModel", ex);
                    }
                }

            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("PasswordInputCompletedAsync On EmployeeLoginViewModel", ex);
            }
        }


        /// <summary>
        /// Close popup
        /// </summary>
        /// <param name="value"></param>
        public async Task CloseAsync(object value)
        {
            // The popup is popped first, then the timer is unhooked and disposed so no more
            // refreshes fire, and only then is exactly one message sent.
            // VisibleTimeClock_LoginView takes precedence over IsOverridePermission, and
            // "PopupLogin" is the fallback. value travels as the message sender, and every call in
            // this class passes true.
            try
            {
                await PopupNavigation.PopAsync(true);

                Timer.Elapsed -= OnTimedEvent;
                Timer.Dispose();

                if (VisibleTimeClock_LoginView)
                {
                    MessagingCenter.Send(value, "LoginForTimeClock");
                    return;
                }

                if (IsOverridePermission)
                {
                    MessagingCenter.Send(value, "OverridePermission");
                    return;
                }

                MessagingCenter.Send(value, "PopupLogin");

            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("CloseAsync On EmployeeLoginViewModel", ex);
            }



        }

        /// <summary>
        /// method input employee ID
        /// </summary>
        /// <param name="obj"></param>
        public void InputEmployeeID(object obj)
        {
            // Appends the keypad value to the code: for example, "12" plus "3" gives "123". A null
            // EmployeeID becomes just "3", because string concatenation treats null as empty. A
            // null obj throws inside the try and is only logged.
            try
            {
                var code = obj.ToString();
                EmployeeID += code;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("InputEmployeeID(object obj) On EmployeeLoginViewModel", ex);
            }
        }
        #endregion
    }
}
