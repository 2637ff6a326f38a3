/*
 * Runs a time clock screen. An employee enters a code on a keypad, and AuthenticateEmployee logs
 * in through TimeClockService and caches the reply in rootResultTimeClock, which every later
 * action reads. SetInforEmployee turns that cached state into the visibility flags and the
 * FirstButton and SecondButton captions. The button handlers then branch on those same caption
 * strings, and so does InitDataTimeClock, to pick the service call and the DataSet they send. Each
 * service reply is a JSON string that is checked for the ERROR marker and for empty text before it
 * is deserialized, and UI updates are posted to the main thread. A System.Timers.Timer started in
 * the constructor refreshes the header date and time every minute.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
using SolroNia.Utility;
using SolroNia.Utility.Const;
using SolroNia.Utility.Enum;
using SolroNia.ViewModels.Base;
using Xamarin.Forms;
using SolroNia.Utility.Logs;
using SolroNia.Model.RootObject;
using SolroNia.DatasetModels;
using SolroNia.Model.Class.TimeClock;
using SolroNia.Services.Data;
using SolroNia.Utility.Common;
using SolroNia.Models;
using Rg.Plugins.Popup.Services;
using Syncfusion.SfPullToRefresh.XForms;
using Newtonsoft.Json;

namespace SolroNia.ViewModels
{
    /// <summary>
    /// The view model for one time clock page. Private fields hold the state, and properties that
    /// raise change notifications expose it. The captions in FirstButton and SecondButton also act
    /// as the page's state: the screen is in the state its second caption names ("Clock In", "Clock
    /// Out", "Back from Break", "Back from Meal" or "Print Time Clock Report").
    /// </summary>
    public class TimeClockViewModel : ViewModelBase
    {
        /// <summary>
        /// Written only by GetDateTimeServer, on the main thread, with the "t" pattern.
        /// </summary>
        private string _TimeFromServer;
        /// <summary>
        /// Written only by GetDateTimeServer, on the main thread, with the "D" pattern.
        /// </summary>
        private string _DateFromServer;
        /// <summary>
        /// Upper-cased display name from the first employee row. InitDataTimeClock also sends it as
        /// EmployeeName in the report request.
        /// </summary>
        private string _EmployeeFullName;
        /// <summary>
        /// Clock-in time formatted "MM/dd/yyyy hh:mm tt" and shown only while a shift is open.
        /// </summary>
        private string _DateTimeIn;
        /// <summary>
        /// Set only after a clock-out that succeeds, in the same format as the clock-in time.
        /// </summary>
        private string _DateTimeOut;
        /// <summary>
        /// Total worked time, built by Utility_Common.TotalTimeClockForEmployee after a clock-out
        /// that succeeds.
        /// </summary>
        private string _DateTimeTotal;
        /// <summary>
        /// True only while a shift is open with no returned break row and the employee's
        /// IsRestBreak flag is false. A clock-out that succeeds clears it.
        /// </summary>
        private bool _GoRestBreaskVisible;
        /// <summary>
        /// The meal counterpart of the rest flag, driven by the employee's IsMealBreak flag.
        /// </summary>
        private bool _GoMealBreakVisible;
        private bool _DateTimeInVisible;
        private bool _DateTimeOutVisible;
        private bool _DateTimeTotalVisible;

        /// <summary>
        /// "Close" before clock-out and "Done" after it. FirstBtnExecute navigates back on either
        /// caption.
        /// </summary>
        private string _FirstButton;
        /// <summary>
        /// The caption that selects the action. InitDataTimeClock reads this field and not the
        /// command parameter, so the two must agree when a request is built.
        /// </summary>
        private string _SecondButton;

        /// <summary>
        /// Request-only model built in AuthenticateEmployee to carry the typed code, workstation
        /// and store. The server's own employee record goes to employeeModel instead.
        /// </summary>
        private EmployeeModel employee;
        /// <summary>
        /// True until a login succeeds. It then switches to false so the clock view replaces the
        /// keypad.
        /// </summary>
        private bool _VisibleTimeClock_LoginView;
        /// <summary>
        /// Shows the role picker. It opens when a clock-in finds more than one role, and
        /// CloseSelectRoleView hides it.
        /// </summary>
        private bool _SelectRoleView_Visible;
        /// <summary>
        /// Filled from the login reply's EmployeeRoleModels when that list is not empty. Otherwise
        /// it keeps its previous value, which starts as an empty list.
        /// </summary>
        private List<EmployeeRoleModel> _ListEmployeeRoles;
        /// <summary>
        /// Null until a clock-in needs a role. It then holds either a blank model or the role
        /// tapped in the picker, and InitDataTimeClock uses it to choose the TimeClock constructor.
        /// </summary>
        private EmployeeRoleModel _SelectedEmployeeRole;

        //Properties
        public string TimeFromServer
        {
            get => _TimeFromServer;
            set
            {
                // Every setter in this class raises PropertyChanged even when the value is
                // unchanged, so each assignment refreshes the bound view.
                _TimeFromServer = value;
                OnPropertyChanged(nameof(TimeFromServer));
            }
        }
        public string DateFromServer
        {
            get => _DateFromServer;
            set
            {
                _DateFromServer = value;
                OnPropertyChanged(nameof(DateFromServer));
            }
        }
        public string EmployeeFullName
        {
            get => _EmployeeFullName;
            set
            {
                _EmployeeFullName = value;
                OnPropertyChanged(nameof(EmployeeFullName));
            }
        }
        public string DateTimeIn
        {
            get => _DateTimeIn;
            set
            {
                _DateTimeIn = value;
                OnPropertyChanged(nameof(DateTimeIn));
            }
        }
        public string DateTimeOut
        {
            get => _DateTimeOut;
            set
            {
                _DateTimeOut = value;
                OnPropertyChanged(nameof(DateTimeOut));
            }
        }
        public string DateTimeTotal
        {
            get => _DateTimeTotal;
            set
            {
                _DateTimeTotal = value;
                OnPropertyChanged(nameof(DateTimeTotal));
            }
        }

        public bool GoRestBreaskVisible
        {
            get => _GoRestBreaskVisible;
            set
            {
                _GoRestBreaskVisible = value;
                OnPropertyChanged(nameof(GoRestBreaskVisible));
            }
        }
        public bool GoMealBreakVisible
        {
            get => _GoMealBreakVisible;
            set
            {
                _GoMealBreakVisible = value;
                OnPropertyChanged(nameof(GoMealBreakVisible));
            }
        }
        public bool DateTimeInVisible
        {
            get => _DateTimeInVisible;
            set
            {
                _DateTimeInVisible = value;
                OnPropertyChanged(nameof(DateTimeInVisible));
            }
        }
        public bool DateTimeOutVisible
        {
            get => _DateTimeOutVisible;
            set
            {
                _DateTimeOutVisible = value;
                OnPropertyChanged(nameof(DateTimeOutVisible));
            }
        }
        public bool DateTimeTotalVisible
        {
            get => _DateTimeTotalVisible;
            set
            {
                _DateTimeTotalVisible = value;
                OnPropertyChanged(nameof(DateTimeTotalVisible));
            }
        }

        public string FirstButton
        {
            get => _FirstButton;
            set
            {
                _FirstButton = value;
                OnPropertyChanged(nameof(FirstButton));
            }
        }
        public string SecondButton
        {
            get => _SecondButton;
            set
            {
                _SecondButton = value;
                OnPropertyChanged(nameof(SecondButton));
            }
        }
        public bool VisibleTimeClock_LoginView
        {
            get => _VisibleTimeClock_LoginView;
            set
            {
                _VisibleTimeClock_LoginView = value;
                OnPropertyChanged(nameof(VisibleTimeClock_LoginView));
            }
        }
        /// <summary>
        /// Auto-property used as the backing store for EmployeeID.
        /// </summary>
        private string _EmployeeID { get; set; }
        public string EmployeeID
        {
            get
            {
                return _EmployeeID;
            }
            set
            {
                _EmployeeID = value;
                // Any change to the code clears the invalid flag. That is why, on a rejected
                // login, the code is emptied first and the flag is set afterwards; in the other
                // order the clearing would undo the flag.
                InvalidEmployeeID = false;
                OnPropertyChanged(nameof(EmployeeID));
            }
        }
        private bool _InvalidEmployeeID { get; set; }
        public bool InvalidEmployeeID
        {
            get
            {
                // Set when the code is empty on submit or the server rejects it. Any assignment to
                // EmployeeID clears it.
                return _InvalidEmployeeID;
            }

            set
            {
                _InvalidEmployeeID = value;
                OnPropertyChanged(nameof(InvalidEmployeeID));
            }
        }
        private string _ERROR { get; set; }
        public string ERROR
        {
            get
            {
                // Message shown on the login view. Set on connection failures and on the server
                // error rows AuthenticateEmployee chooses to show.
                return _ERROR;
            }
            set
            {
                _ERROR = value;
                OnPropertyChanged(nameof(ERROR));
            }
        }
        private bool _ERRORVisible { get; set; }
        public bool ERRORVisible
        {
            get
            {
                // Hidden at the start of each login attempt and shown again only when a failure
                // sets ERROR.
                return _ERRORVisible;
            }
            set
            {
                _ERRORVisible = value;
                OnPropertyChanged(nameof(ERRORVisible));
            }
        }

        public bool SelectRoleView_Visible
        {
            get => _SelectRoleView_Visible;
            set
            {
                // Opened by SecondBtnAsyncExecute when the employee has several roles. It is
                // closed by CloseSelectRoleView.
                _SelectRoleView_Visible = value;
                OnPropertyChanged(nameof(SelectRoleView_Visible));
            }
        }

        public List<EmployeeRoleModel> ListEmployeeRoles
        {
            // The list the role picker shows. SelectEmployeeRole flips the Selected flags on its
            // items so that at most one stays selected.
            get => _ListEmployeeRoles;
            set
            {
                _ListEmployeeRoles = value;
                OnPropertyChanged(nameof(ListEmployeeRoles));
            }
        }
        public EmployeeRoleModel SelectedEmployeeRole
        {
            // When the picker opens, this is set to a new blank EmployeeRoleModel whose Selected
            // flag is false. ConfirmSelectRole refuses to send until it is replaced by a tapped
            // role.
            get => _SelectedEmployeeRole;
            set
            {
                _SelectedEmployeeRole = value;
                OnPropertyChanged(nameof(SelectedEmployeeRole));
            }
        }

        //Commands
        public ICommand FirstBtnExecuteCommand => new Command(FirstBtnExecute);
        /// <summary>
        /// Each command getter builds a new command object every time it is read. Any two instances
        /// still call the same methods on this view model.
        /// </summary>
        public ICommand SecondBtnExecuteCommand => new AsyncCommand((object param) => SecondBtnAsyncExecute(param));
        /// <summary>
        /// The parameter is parsed as an integer break type. SetInforEmployee maps 1 to a rest
        /// break and 2 to a meal break.
        /// </summary>
        public ICommand ClockOutForTimeClockDetailCommand => new AsyncCommand((object param) => ClockOutForTimeClockDetailByType(param));
        public ICommand ClosePopupCommand => new AsyncCommand(CloseAsync);
        /// <summary>
        /// Submits the typed code. The handler checks IsBusy and the double-click guard before
        /// doing anything.
        /// </summary>
        public ICommand AuthenticateEmployeeCommand => new AsyncCommand(AuthenticateEmployee);
        /// <summary>
        /// Keypad keys pass their text, which is appended to EmployeeID.
        /// </summary>
        public ICommand InputEmployeeIDCommand => new Command(InputEmployeeID);
        public ICommand CloseSelectRoleViewCommand => new Command(CloseSelectRoleView);
        public ICommand ConfirmSelectRoleCommand => new Command(ConfirmSelectRole);
        /// <summary>
        /// Picker taps pass the tapped EmployeeRoleModel as the parameter.
        /// </summary>
        public ICommand SelectEmployeeRoleCommnand => new Command(SelectEmployeeRole);
        public ICommand ClearEmployeeIDCommand => new Command(ClearEmployeeID);

        //Variable
        ReceiptService receiptService;
        /// <summary>
        /// Every clock, break, login and report call goes through this service. Each call returns a
        /// JSON string, an ERROR marker or empty text.
        /// </summary>
        TimeClockService timeClockService;
        /// <summary>
        /// The server's employee record, taken from the first Employees row in SetInforEmployee.
        /// InitDataTimeClock reads its EmployeeID and StoreID for every request.
        /// </summary>
        EmployeeModel employeeModel = new EmployeeModel();
        /// <summary>
        /// Created and started in the constructor. EnableDateTimeFromServer toggles it.
        /// </summary>
        private System.Timers.Timer Timer;
        /// <summary>
        /// Cached login reply. Each login that succeeds replaces it with a new object, and clock-in
        /// replaces its TimeClock and TimeClockDetail lists. Most methods read the first element of
        /// its lists without checking their length.
        /// </summary>
        RootResultTimeClock rootResultTimeClock = new RootResultTimeClock();
        /// <summary>
        /// Working shift row. InitDataTimeClock and InitDataTimeClockDetail overwrite it, and after
        /// a clock-out it supplies the out time and total shown on screen.
        /// </summary>
        TimeClock timeClock = new TimeClock();
        /// <summary>
        /// Working break row. It is rebuilt from scratch whenever a return from a break is sent.
        /// </summary>
        TimeClockDetail timeClockDetail = new TimeClockDetail();
        /// <summary>
        /// Report request row. It is rebuilt each time a clock-out or the print method needs one.
        /// </summary>
        ClsTimeClockReport clsTimeClockReport = new ClsTimeClockReport();
        /// <summary>
        /// Fetches the header time once on a background task and then starts the minute timer, so
        /// the header is filled without waiting for the first tick. The task's result is not
        /// awaited.
        /// </summary>
        public TimeClockViewModel(Contracts.General.INavigationService navigationService, Contracts.General.IDialogService dialogService) : base(navigationService, dialogService)
        {
            receiptService = new ReceiptService();
            timeClockService = new TimeClockService();
            // Starts with an empty list so the picker's binding has a list before any login.
            ListEmployeeRoles = new List<EmployeeRoleModel>();
            SelectedEmployeeRole = null;
            SelectRoleView_Visible = false;
            // The keypad login view is shown first. Nothing else is usable until
            // AuthenticateEmployee succeeds.
            VisibleTimeClock_LoginView = true;
            Task.Run(() => { GetDateTimeServer(); });
            CallbackDateTimeFromServer();
        }
        public override Task InitializeAsync(object data)
        {
            // Passes through to the base class; the data argument is not used here.
            return base.InitializeAsync(data);
        }
        /// <summary>
        /// Maps the cached login reply to one of three screen states. With no TimeClock rows, the
        /// employee is clocked out and only "Clock In" is offered. With a TimeClock row but no
        /// detail row, the shift is open, so it shows the clock-in time, the break buttons and
        /// "Clock Out". With a detail row whose OutType is 1 or 2, the employee is on a rest or
        /// meal break and only the matching return caption is offered. For example, one open shift
        /// plus a detail row with OutType 2 gives captions "Close" and "Back from Meal" with every
        /// time field hidden.
        /// </summary>
        private void SetInforEmployee()
        {
            // A null or empty Employees list fails the check, so the method changes nothing.
            if (rootResultTimeClock.Employees?.Count > 0)
            {
                employeeModel = rootResultTimeClock.Employees[0];
                // Falls back to the first name followed directly by the last name when FullName is
                // null or empty.
                string fullname = string.IsNullOrEmpty(employeeModel.FullName) ? employeeModel.EmployeeFirstName + employeeModel.EmployeeLastName : employeeModel.FullName;
                EmployeeFullName = fullname.ToUpper();
                if (rootResultTimeClock.TimeClock?.Count > 0)
                {
                    // A detail row means the server returned a break entry for the open shift. Its
                    // OutType decides whether the screen offers a return or a clock-out.
                    if (rootResultTimeClock.TimeClockDetail?.Count > 0)
                    {
                        timeClock = rootResultTimeClock.TimeClock?[0];
                        timeClockDetail = rootResultTimeClock.TimeClockDetail?[0];
                        //Visible
                        DateTimeInVisible = false;
                        DateTimeOutVisible = false;
                        DateTimeTotalVisible = false;
                        GoMealBreakVisible = false;
                        GoRestBreaskVisible = false;

                        FirstButton = "Close";
                        // OutType 1 marks a rest break and 2 a meal break. The same numbers reach
                        // the server through InitDataTimeClockDetail when a break starts.
                        if (timeClockDetail.OutType == 1)
                        {
                            SecondButton = "Back from Break";
                        }                            
                        else if (timeClockDetail.OutType == 2)
                        {
                            SecondButton = "Back from Meal";
                        }                            
                        else
                        {
                            DateTimeIn = Utility_Common.StringFormatDate(timeClock.DateTimeIn, "MM/dd/yyyy hh:mm tt");
                            DateTimeInVisible = true;
                            DateTimeOutVisible = false;
                            DateTimeTotalVisible = false;

                            // A break button shows only when the employee's matching flag is
                            // false.
                            GoMealBreakVisible = !(bool)rootResultTimeClock.Employees[0]?.IsMealBreak;
                            GoRestBreaskVisible = !(bool)rootResultTimeClock.Employees[0]?.IsRestBreak;
                            SecondButton = "Clock Out";
                        }                            
                        
                    }
                    else
                    {
                        // Open shift with no break rows: show when the shift started and offer
                        // breaks and clock-out.
                        timeClock = rootResultTimeClock.TimeClock[0];
                        DateTimeIn = Utility_Common.StringFormatDate(timeClock.DateTimeIn, "MM/dd/yyyy hh:mm tt");
                        DateTimeInVisible = true;
                        DateTimeOutVisible = false;
                        DateTimeTotalVisible = false;

                        GoMealBreakVisible = !(bool)rootResultTimeClock.Employees[0]?.IsMealBreak;
                        GoRestBreaskVisible = !(bool)rootResultTimeClock.Employees[0]?.IsRestBreak;
                        FirstButton = "Close";
                        SecondButton = "Clock Out";
                    }
                }
                else
                {
                    // No shift row means the employee is not clocked in, so every time field and
                    // break button is hidden.
                    DateTimeInVisible = false;
                    DateTimeOutVisible = false;
                    DateTimeTotalVisible = false;
                    GoMealBreakVisible = false;
                    GoRestBreaskVisible = false;
                    FirstButton = "Close";
                    SecondButton = "Clock In";
                }
            }
        }
        /// <summary>
        /// Contains no await, so it runs start to finish on the thread that calls it. Callers run
        /// it through Task.Run to keep the server request off the UI and timer threads.
        /// </summary>
        private async Task GetDateTimeServer()
        {
            try
            {
                DateTime dateTime = DateTime.Now;
                // The server time is requested with an empty format argument and parsed into a
                // DateTime.
                DateTime.TryParse(Utility_CommonService.GetDateTimeServerForSOrder(string.Empty), out dateTime);
                // The properties are set through the main thread because this method runs on a
                // pool thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    TimeFromServer = Utility_Common.DateFormatString(dateTime, "t");
                    DateFromServer = Utility_Common.DateFormatString(dateTime, "D");
                });
            }
            catch (Exception)
            {
                // If the server request throws, the device's local time is shown instead, so the
                // header is never left blank by an exception.
                DateTime dateTime = DateTime.Now;
                Device.BeginInvokeOnMainThread(() =>
                {
                    TimeFromServer = Utility_Common.DateFormatString(dateTime, "t");
                    DateFromServer = Utility_Common.DateFormatString(dateTime, "D");
                });
            }
            
        }
        /// <summary>
        /// Refreshes the header clock every 60000 ms, that is once a minute, so the shown minute
        /// can lag the server by up to a minute. AutoReset keeps the timer firing until it is
        /// disabled; the page disables it while hidden.
        /// </summary>
        private void CallbackDateTimeFromServer()
        {
            this.Timer = new System.Timers.Timer();
            this.Timer.Interval = 60000;
            this.Timer.Elapsed += OnTimedEvent;
            this.Timer.AutoReset = true;
            this.Timer.Enabled = true;
        }
        /// <summary>
        /// Elapsed is raised on a pool thread. The fetch is started as a separate task and not
        /// awaited, so a slow server does not hold up the handler.
        /// </summary>
        private void OnTimedEvent(Object sender, ElapsedEventArgs e)
        {
            Task.Run(() => { GetDateTimeServer(); });
        }
        /// <summary>
        /// The page stops the header clock while it is hidden and starts it again when it shows.
        /// </summary>
        public void EnableDateTimeFromServer(bool enabled)
        {
            // Only starts or stops the existing timer. The interval and handler set in
            // CallbackDateTimeFromServer are kept.
            this.Timer.Enabled = enabled;
        }
        /// <summary>
        /// Receives the first button's caption. Only "Close" and "Done" act, by navigating back
        /// without awaiting; a null or any other caption does nothing.
        /// </summary>
        private void FirstBtnExecute(object obj)
        {
            if (obj == null) return;
            string text = obj.ToString();
            if (text.Equals("Close") || text.Equals("Done"))
            {
                _navigationService.NavigateBackAsync();
            }
        }
        /// <summary>
        /// Builds the DataSet sent to the server, chosen by the current SecondButton caption.
        /// "Clock In" sends a new "TimeClock" row. "Clock Out" sends the closed "TimeClock" row
        /// plus a "dtEmployeeReport" row. Either return from a break sends a "TimeClockDetail" row.
        /// Any other caption, such as "Print Time Clock Report", sends only a "dtEmployeeReport"
        /// row. The table names are what the service receives, so renaming one changes the request.
        /// </summary>
        private DataSet InitDataTimeClock()
        {
            DataSet ds = new DataSet();
            DataTable dt = new DataTable();            
            if (SecondButton.Equals("Clock In"))
            {
                // When a role was chosen in the picker or taken as the only role, it goes into the
                // TimeClock constructor along with the employee; otherwise only the employee is
                // used.
                if(SelectedEmployeeRole != null)
                {
                    timeClock = new TimeClock(SelectedEmployeeRole, employeeModel);
                }
                else
                {
                    timeClock = new TimeClock(employeeModel);
                }
                timeClock.StoreID = employeeModel.StoreID;
                // An empty Shift list sends an empty ShiftID; otherwise the first shift's ID is
                // used.
                timeClock.ShiftID = rootResultTimeClock.Shift.Count == 0 ? string.Empty : rootResultTimeClock.Shift[0].ShiftID;
                // Clock-in uses the server's time, not the device's, and sets DateTimeOut to the
                // same value so the new row starts with no elapsed time.
                timeClock.DateTimeIn = Utility_CommonService.GetDateTimeServerForSOrder("MM/dd/yyyy hh:mm tt");
                timeClock.DateTimeOut = timeClock.DateTimeIn;
                dt = ConvertObjectVsDataTable.ObjectToDataTable(timeClock);
                dt.TableName = "TimeClock";
                ds.Tables.Add(dt);
            }
            else if (SecondButton.Equals("Clock Out"))
            {
                timeClock = new TimeClock();
                // The element is a reference taken from the cached list, so stamping DateTimeOut
                // below also changes the cached shift row.
                timeClock = rootResultTimeClock.TimeClock?[0];
                // The start is reformatted so it matches the "MM/dd/yyyy hh:mm tt" end time passed
                // to the elapsed-time helper.
                string startdate = Utility_Common.StringFormatDate(timeClock.DateTimeIn, "MM/dd/yyyy hh:mm tt");
                timeClock.DateTimeOut = Utility_CommonService.GetDateTimeServerForSOrder("MM/dd/yyyy hh:mm tt");
                timeClock.TimeElapsed = Utility_Common.TotalTimeClockForEmployee(startdate, timeClock.DateTimeOut, true);
                dt = ConvertObjectVsDataTable.ObjectToDataTable(timeClock);
                dt.TableName = "TimeClock";
                ds.Tables.Add(dt);

                // Report row for the interval just closed: from the shift's stored clock-in string
                // to the new clock-out time, for this employee and store.
                clsTimeClockReport = new ClsTimeClockReport();
                clsTimeClockReport.EmployeeID = employeeModel.EmployeeID.ToString();
                clsTimeClockReport.StartDate = rootResultTimeClock.TimeClock[0]?.DateTimeIn;
                clsTimeClockReport.EndDate = timeClock.DateTimeOut;
                clsTimeClockReport.StoreID = employeeModel.StoreID;
                dt = ConvertObjectVsDataTable.ObjectToDataTable(clsTimeClockReport);
                dt.TableName = "dtEmployeeReport";
                ds.Tables.Add(dt);
            }
            else if (SecondButton.Equals("Back from Break"))
            {
                timeClock = rootResultTimeClock.TimeClock?[0];
                // A new break row is created rather than editing the one returned at login, and it
                // is linked to the open shift by TimeClockID.
                timeClockDetail = new TimeClockDetail();
                // Each return gets a new upper-case GUID string as its detail ID.
                timeClockDetail.TimeCLockDetailID = Guid.NewGuid().ToString().ToUpper();
                timeClockDetail.TimeClockID = timeClock.TimeClockID;
                timeClockDetail.DateTimeIn = Utility_CommonService.GetDateTimeServerForSOrder("MM/dd/yyyy hh:mm tt");
                timeClockDetail.DateTimeOut = timeClockDetail.DateTimeIn;
                timeClockDetail.ClockStatus = true;
                timeClockDetail.Notes = string.Empty;
                // The returned row starts with OutType 0, DateTimeOut equal to DateTimeIn and
                // TimeElapsed "00:00:00". SetInforEmployee treats OutType 0 like a shift with no
                // break open.
                timeClockDetail.OutType = 0;
                timeClockDetail.FullDateTimeIn = timeClockDetail.DateTimeIn;
                timeClockDetail.TimeElapsed = "00:00:00";
                dt = ConvertObjectVsDataTable.ObjectToDataTable(timeClockDetail);
                dt.TableName = "TimeClockDetail";
                ds.Tables.Add(dt);
            }
            else if (SecondButton.Equals("Back from Meal"))
            {
                timeClock = rootResultTimeClock.TimeClock?[0];
                // The meal return builds exactly the same row as the break return; nothing in the
                // row itself records which kind of break ended.
                timeClockDetail = new TimeClockDetail();
                timeClockDetail.TimeCLockDetailID = Guid.NewGuid().ToString().ToUpper();
                timeClockDetail.TimeClockID = timeClock.TimeClockID;
                timeClockDetail.DateTimeIn = Utility_CommonService.GetDateTimeServerForSOrder("MM/dd/yyyy hh:mm tt");
                timeClockDetail.DateTimeOut = timeClockDetail.DateTimeIn;
                timeClockDetail.ClockStatus = true;
                timeClockDetail.Notes = string.Empty;
                timeClockDetail.OutType = 0;
                timeClockDetail.FullDateTimeIn = timeClockDetail.DateTimeIn;
                timeClockDetail.TimeElapsed = "00:00:00";
                dt = ConvertObjectVsDataTable.ObjectToDataTable(timeClockDetail);
                dt.TableName = "TimeClockDetail";
                ds.Tables.Add(dt);
            }
            else
            {
                // Report request for the current working shift row. After a clock-out, its
                // DateTimeIn and DateTimeOut are the stored start and the new stamped end, and
                // DateTimeType is "0".
                dt = ConvertObjectVsDataTable.ObjectToDataTable(new ClsTimeClockReport
                {
                    EmployeeID = employeeModel.EmployeeID.ToString(),
                    DateTimeType = "0",
                    StartDate = timeClock.DateTimeIn,
                    EndDate = timeClock.DateTimeOut,
                    StoreID = employeeModel.StoreID,
                    EmployeeName = EmployeeFullName
                });
                dt.TableName = "dtEmployeeReport";
                ds.Tables.Add(dt);
            }
            return ds;
        }
        /// <summary>
        /// Starts a rest or meal break by closing the open shift row. It stamps the server time as
        /// DateTimeOut and records the break type. For example, a parameter of 2 sends OutType 2,
        /// and the next login shows "Back from Meal" once the server returns a matching detail row.
        /// The change is made on the cached row itself.
        /// </summary>
        private DataSet InitDataTimeClockDetail(int Type)
        {
            DataSet ds = new DataSet();
            DataTable dt = new DataTable();
            
            timeClock = rootResultTimeClock.TimeClock?[0];
            timeClock.DateTimeOut = Utility_CommonService.GetDateTimeServerForSOrder("MM/dd/yyyy hh:mm tt");
            timeClock.OutType = Type;
            dt = ConvertObjectVsDataTable.ObjectToDataTable(timeClock);
            dt.TableName = "TimeClock";
            ds.Tables.Add(dt);
            return ds;
        }        
        /// <summary>
        /// Handles the second button using the caption passed as the parameter. InitDataTimeClock
        /// reads SecondButton, so both must hold the same caption. The method has no await, so the
        /// service calls run synchronously on the calling thread. Every path that finishes posts
        /// IsBusy = false, except the role-picker path and a clock-in reply with an empty TimeClock
        /// list.
        /// </summary>
        private async Task SecondBtnAsyncExecute(object obj)
        {
            if (obj == null) return;
            // Drops the tap when the app's double-click guard reports that an action is already
            // open.
            if (AppSettings.CheckIsOpened_DoubleClick()) return;
            Device.BeginInvokeOnMainThread(async () =>
            {
                IsBusy = true;
            });
            string text = obj.ToString();
            string result = string.Empty;
            TimeClockDatasetModel timeClockDatasetModel = null;            
            if (text.Equals("Clock In"))
            {
                // With more than one role, the role picker opens and the clock-in waits for
                // ConfirmSelectRole. IsBusy stays true until that call, a dialog or closing the
                // picker clears it.
                if (rootResultTimeClock.EmployeeRoleModels.Count > 1)
                {
                    // The blank model keeps ConfirmSelectRole from sending anything until a role
                    // is actually tapped.
                    SelectedEmployeeRole = new EmployeeRoleModel();
                    SelectRoleView_Visible = true;
                }
                else
                {
                    // With exactly one role, it is used without asking. With no roles,
                    // SelectedEmployeeRole is left as it is.
                    if(rootResultTimeClock.EmployeeRoleModels.Count == 1)
                    {
                        // ListEmployeeRoles was filled from this same list at login, so its first
                        // item is the only role.
                        SelectedEmployeeRole = ListEmployeeRoles[0];
                    }
                    result = timeClockService.ClockIn(InitDataTimeClock());
                    // The error dialogs are posted and the method returns, so DeserializeObject
                    // below sees only a non-error result.
                    if (result == eConnection.ERROR.ToString())
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await _dialogService.ShowDialog(constMessage.UnknowErrorProcessing, "Technical Problem", "Diagnose and fix problems", eMessage.Error);
                            IsBusy = false;
                        });
                        return;
                    }
                    else if (string.IsNullOrEmpty(result))
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await _dialogService.ShowDialog(constMessage.CheckServer, "Error", "OK", eMessage.Error);
                            IsBusy = false;
                        });
                        return;
                    }
                    // The reply is examined in this order: error rows first, then returned
                    // TimeClock rows, with a generic connection message last.
                    timeClockDatasetModel = JsonConvert.DeserializeObject<TimeClockDatasetModel>(result);
                    if (timeClockDatasetModel.Error_Tables != null && timeClockDatasetModel.Error_Tables.Count > 0)
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await _dialogService.ShowDialog(constMessage.UnknowErrorProcessing, "Technical Problem", "Diagnose and fix problems", eMessage.Error);
                            IsBusy = false;
                        });
                        return;
                    }
                    else if (timeClockDatasetModel != null && timeClockDatasetModel.TimeClock != null)
                    {
                        // A TimeClock list that is present but empty takes neither path, so no
                        // navigation and no dialog follow.
                        if (timeClockDatasetModel.TimeClock.Count > 0)
                        {
                            // The cache is updated with the new shift and break rows before the
                            // page navigates back.
                            rootResultTimeClock.TimeClock = timeClockDatasetModel.TimeClock;
                            rootResultTimeClock.TimeClockDetail = timeClockDatasetModel.TimeClockDetail;
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                _navigationService.NavigateBackAsync();
                                IsBusy = false;
                            });
                        }
                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            string mesg = "Unable to connect to BraroLio Server.\nPlease check or do it again.";
                            await _dialogService.ShowDialog(mesg, "Error", "OK", eMessage.Error);
                            IsBusy = false;
                        });
                    }
                }              
            }                        
            else if (text.Equals("Clock Out"))
            {
                // isContinue starts true. Each branch that allows the clock-out flips it to false,
                // and the clock-out runs only when it is false.
                bool isContinue = true;
                // The open-ticket check runs only when the employee record forbids clocking out
                // with open tickets.
                if ((bool)rootResultTimeClock.Employees[0]?.DoNotAllowUserToClockOutBeforeCloseAllTickets)
                {
                    var res = receiptService.FindOpenReceiptAll();
                    if (res == eConnection.ERROR.ToString())
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await _dialogService.ShowDialog(constMessage.UnknowErrorProcessing, "Technical Problem", "Diagnose and fix problems", eMessage.Error);
                            IsBusy = false;
                        });
                        return;
                    }
                    // An empty SaleReceipts list lets the clock-out proceed. Any open receipt
                    // blocks it with a warning.
                    SaleReceiptDatasetModel receiptModelSale = JsonConvert.DeserializeObject<SaleReceiptDatasetModel>(res);
                    List<SaleReceiptModel> receipts = receiptModelSale.SaleReceipts;
                    if (receipts.Count > 0)
                    {
                        string mesg = string.Empty;
                        // The count picks the wording. One receipt gives "is 1 ticket still
                        // open.", and 3 receipts give "are 3 tickets still open.".
                        mesg = "Do not allow to clock out \n You are not allowed to clock out because there " +
                               (receipts.Count == 1 ? "is 1 ticket still open." : "are " + receipts.Count.ToString() + " tickets still open.");
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            IsBusy = false;
                            // IsBusy is cleared before the confirm dialog is awaited, so the page
                            // is usable while the dialog is up.
                            var userReply = await _dialogService.ShowConfirmAsync(mesg, "Warning", "Go to Recall", "Close", eMessage.Warning);
                            if (userReply)
                            {
                                // "Go to Recall" pops this page and then broadcasts
                                // "NavigateRecall", with the caption parameter as the sender.
                                await  _navigationService.PopAsync();
                                MessagingCenter.Send<object>(obj, "NavigateRecall");

                            }
                            else
                            {
                                isContinue = !isContinue;
                            }
                        });
                    }
                    else
                    {
                        isContinue = !isContinue;
                    }
                }
                else
                {
                    isContinue = !isContinue;
                }
                if (!isContinue)
                {
                    // InitDataTimeClock is still on the "Clock Out" caption here, so it sends both
                    // the closed shift row and the report row.
                    result = timeClockService.ClockOut(InitDataTimeClock());
                    if (result == eConnection.ERROR.ToString())
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await _dialogService.ShowDialog(constMessage.UnknowErrorProcessing, "Technical Problem", "Diagnose and fix problems", eMessage.Error);
                            IsBusy = false;
                        });
                        return;
                    }
                    else if (string.IsNullOrEmpty(result))
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await _dialogService.ShowDialog(constMessage.CheckServer, "Error", "OK", eMessage.Error);
                            IsBusy = false;
                        });
                        return;
                    }
                    timeClockDatasetModel = JsonConvert.DeserializeObject<TimeClockDatasetModel>(result);
                    if (timeClockDatasetModel.Error_Tables != null && timeClockDatasetModel.Error_Tables.Count > 0)
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await _dialogService.ShowDialog(constMessage.UnknowErrorProcessing, "Technical Problem", "Diagnose and fix problems", eMessage.Error);
                            IsBusy = false;
                        });
                        return;
                    }
                    else if (timeClockDatasetModel != null && timeClockDatasetModel.Rights != null)
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            GoMealBreakVisible = false;
                            GoRestBreaskVisible = false;
                            // Shows the stamped out time and the total worked time only when the
                            // working row has an out time.
                            if (!string.IsNullOrEmpty(timeClock?.DateTimeOut))
                            {
                                DateTimeOut = Utility_Common.StringFormatDate(timeClock.DateTimeOut, "MM/dd/yyyy hh:mm tt");
                                DateTimeOutVisible = true;
                                string startDate = Utility_Common.StringFormatDate(timeClock.DateTimeIn, "MM/dd/yyyy hh:mm tt");
                                // The total is computed from the same start and end as the
                                // request, with the helper's flag set to false here and true when
                                // the request was built.
                                DateTimeTotal = Utility_Common.TotalTimeClockForEmployee(startDate, timeClock.DateTimeOut, false);
                                DateTimeTotalVisible = true;
                            }
                            // These captions are the post-clock-out state. The next second-button
                            // tap goes to the report branch, and the first button's "Done"
                            // navigates back.
                            FirstButton = "Done";
                            SecondButton = "Print Time Clock Report";
                            IsBusy = false;
                        });
                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await _dialogService.ShowDialog(constMessage.CheckServer, "Error", "OK", eMessage.Error);
                            IsBusy = false;
                        });
                    }
                }                
            }
            else if (text.Equals("Back from Break"))
            {
                // Sends the new detail row for a return from a rest break. On success the page
                // navigates back.
                result = timeClockService.ClockInForTimeClockDetail(InitDataTimeClock());
                if (result == eConnection.ERROR.ToString())
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await _dialogService.ShowDialog(constMessage.UnknowErrorProcessing, "Technical Problem", "Diagnose and fix problems", eMessage.Error);
                        IsBusy = false;
                    });
                }
                else if (string.IsNullOrEmpty(result))
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await _dialogService.ShowDialog(constMessage.CheckServer, "Error", "OK", eMessage.Error);
                        IsBusy = false;
                    });
                }
                // The reply is deserialized after the ERROR and empty checks even when one of them
                // matched, since neither branch returns.
                timeClockDatasetModel = JsonConvert.DeserializeObject<TimeClockDatasetModel>(result);
                if (timeClockDatasetModel.Error_Tables != null && timeClockDatasetModel.Error_Tables.Count > 0)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await _dialogService.ShowDialog(constMessage.UnknowErrorProcessing, "Technical Problem", "Diagnose and fix problems", eMessage.Error);
                        IsBusy = false;
                    });
                }
                else
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        _navigationService.NavigateBackAsync();
                        IsBusy = false;
                    });
                }
            }
            else if (text.Equals("Back from Meal"))
            {
                // Same request and handling as the rest-break return. The server receives an
                // identical row.
                result = timeClockService.ClockInForTimeClockDetail(InitDataTimeClock());
                if (result == eConnection.ERROR.ToString())
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await _dialogService.ShowDialog(constMessage.UnknowErrorProcessing, "Technical Problem", "Diagnose and fix problems", eMessage.Error);
                        IsBusy = false;
                    });
                }
                else if (string.IsNullOrEmpty(result))
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await _dialogService.ShowDialog(constMessage.CheckServer, "Error", "OK", eMessage.Error);
                        IsBusy = false;
                    });
                }
                timeClockDatasetModel = JsonConvert.DeserializeObject<TimeClockDatasetModel>(result);
                if (timeClockDatasetModel.Error_Tables != null && timeClockDatasetModel.Error_Tables.Count > 0)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await _dialogService.ShowDialog(constMessage.UnknowErrorProcessing, "Technical Problem", "Diagnose and fix problems", eMessage.Error);
                        IsBusy = false;
                    });
                }
                else
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        _navigationService.NavigateBackAsync();
                        IsBusy = false;
                    });
                }
            }
            else
            {
                // Every caption not matched above ends here, which after a clock-out is "Print
                // Time Clock Report". InitDataTimeClock then builds a report-only DataSet.
                result = timeClockService.GenerateEmployeeTimeClockReport(InitDataTimeClock());
                if (result == eConnection.ERROR.ToString())
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await _dialogService.ShowDialog(constMessage.UnknowErrorProcessing, "Technical Problem", "Diagnose and fix problems", eMessage.Error);
                        IsBusy = false;
                    });
                }
                else if (string.IsNullOrEmpty(result))
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await _dialogService.ShowDialog(constMessage.CheckServer, "Error", "OK", eMessage.Error);
                        IsBusy = false;
                    });
                }
                timeClockDatasetModel = JsonConvert.DeserializeObject<TimeClockDatasetModel>(result);
                if (timeClockDatasetModel.Error_Tables != null && timeClockDatasetModel.Error_Tables.Count > 0)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await _dialogService.ShowDialog(constMessage.UnknowErrorProcessing, "Technical Problem", "Diagnose and fix problems", eMessage.Error);
                        IsBusy = false;
                    });
                }
                else
                {
                    // A null deserialization result, for example from a "null" JSON reply, gets
                    // the connection dialog instead of navigation.
                    if (timeClockDatasetModel != null)
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            _navigationService.NavigateBackAsync();
                            IsBusy = false;
                        });
                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await _dialogService.ShowDialog(constMessage.CheckServer, "Error", "OK", eMessage.Error);
                            IsBusy = false;
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Builds a DataSet of the cached Stores, TimeClock, TimeClockDetail, Employees and
        /// StartEndTime lists, plus one TimeClockReport row for the current employee and shift. It
        /// then serializes the set with Json.NET. Any exception, such as from an empty TimeClock
        /// list, is logged and clears IsBusy.
        /// </summary>
        private void PrintTimeClockReport()
        {
            try
            {
                DataSet ds = new DataSet();
                DataTable dt = new DataTable();
                var timeClockItemsTest = string.Empty;
                dt = new DataTable();
                dt = ConvertObjectVsDataTable.ListObjectToDataTable(rootResultTimeClock.Stores);
                dt.TableName = "Stores";
                ds.Tables.Add(dt);
                dt = new DataTable();
                dt = ConvertObjectVsDataTable.ListObjectToDataTable(rootResultTimeClock.TimeClock);
                dt.TableName = "TimeClock";
                ds.Tables.Add(dt);
                dt = new DataTable();
                dt = ConvertObjectVsDataTable.ListObjectToDataTable(rootResultTimeClock.TimeClockDetail);
                dt.TableName = "TimeClockDetail";
                ds.Tables.Add(dt);
                dt = new DataTable();
                dt = ConvertObjectVsDataTable.ListObjectToDataTable(rootResultTimeClock.Employees);
                dt.TableName = "Employees";
                var type = dt.Columns["EmployeeID"].DataType;
                ds.Tables.Add(dt);
                dt = new DataTable();
                dt = ConvertObjectVsDataTable.ListObjectToDataTable(rootResultTimeClock.StartEndTime);
                dt.TableName = "StartEndTime";
                ds.Tables.Add(dt);
                // The report row spans from the first cached clock-in to the working row's out
                // time, with DateTimeType "0", as in the report branch of InitDataTimeClock.
                clsTimeClockReport = new ClsTimeClockReport();
                clsTimeClockReport.EmployeeID = employeeModel?.EmployeeID.ToString();
                clsTimeClockReport.EmployeeName = employeeModel?.FullName;
                clsTimeClockReport.StartDate = rootResultTimeClock.TimeClock[0]?.DateTimeIn;
                clsTimeClockReport.EndDate = timeClock?.DateTimeOut;
                clsTimeClockReport.StoreID = employeeModel?.StoreID;
                clsTimeClockReport.DateTimeType = "0";
                dt = new DataTable();
                dt = ConvertObjectVsDataTable.ObjectToDataTable(clsTimeClockReport);
                dt.TableName = "TimeClockReport";
                ds.Tables.Add(dt);
                timeClockItemsTest = JsonConvert.SerializeObject(ds);
            }
            catch (Exception ex)
            {
                IsBusy = false;
                MireTraOderLogger.Error("PrintTimeClockReport() On TimeClockViewModel", ex);
            }
        }

        /// <summary>
        /// Starts a rest or meal break from the break buttons. Unlike the second button, it also
        /// refuses to run while IsBusy is set. No dialog appears on any failure: error replies only
        /// clear IsBusy, and exceptions are logged.
        /// </summary>
        private async Task ClockOutForTimeClockDetailByType(object param)
        {
            if (param == null) return;
            if (IsBusy) return;
            if (AppSettings.CheckIsOpened_DoubleClick()) return;
            Device.BeginInvokeOnMainThread(() => { IsBusy = true; });
            try
            {
                // A parameter that is not an integer makes int.Parse throw, and the catch below
                // logs it.
                int outType = int.Parse(param.ToString());
                string result = timeClockService.ClockOutForTimeClockDetail(InitDataTimeClockDetail(outType));
                if (result == eConnection.ERROR.ToString())
                {
                    Device.BeginInvokeOnMainThread(() => { IsBusy = false; });
                }
                else if (string.IsNullOrEmpty(result))
                {
                    Device.BeginInvokeOnMainThread(() => { IsBusy = false; });
                }
                // A reply that is not JSON, such as the ERROR marker, makes this call throw into
                // the catch.
                TimeClockDatasetModel timeClockDatasetModel = JsonConvert.DeserializeObject<TimeClockDatasetModel>(result);
                if (timeClockDatasetModel.Error_Tables != null && timeClockDatasetModel.Error_Tables.Count > 0)
                {
                    Device.BeginInvokeOnMainThread(() => { IsBusy = false; });
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // On success the page navigates back. The break state appears the next
                        // time the employee logs in.
                        _navigationService.NavigateBackAsync();
                        IsBusy = false;
                    });
                }
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("ClockOutForTimeClockDetailByType() : TimeClockViewModel", ex);
                IsBusy = false;
            }
        }

        /// <summary>
        /// Loads open receipts on a background thread. IsBusy and the dialog are updated on the
        /// main thread, and the parsed receipts are not kept.
        /// </summary>
        public void GetReceiptTicket()
        {
            IsBusy = true;
            // A background thread does not keep the process alive, so the app can exit while the
            // request is still running.
            new Thread(() =>
            {
                string result = receiptService.FindOpenReceiptAll();
                // An ERROR marker and an empty reply are treated alike: clear IsBusy and warn that
                // the server needs checking.
                if (result == eConnection.ERROR.ToString() || string.IsNullOrEmpty(result))
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        IsBusy = false;
                        // The warning dialog is not awaited; the lambda ends as soon as the dialog
                        // is started.
                        _dialogService.ShowDialog(constMessage.CheckServer, "Warning", "OK", eMessage.Warning);
                    });
                    return;
                }
                SaleReceiptDatasetModel receiptModelSale = JsonConvert.DeserializeObject<SaleReceiptDatasetModel>(result);
                List<SaleReceiptModel> receipts = receiptModelSale.SaleReceipts;
                Device.BeginInvokeOnMainThread(() => { IsBusy = false; });
            })
            { IsBackground = true }.Start();
        }
        /// <summary>
        /// The value argument is not used. The try covers only posting the lambda; navigation runs
        /// later on the main thread, outside this try.
        /// </summary>
        public async Task CloseAsync(object value)
        {
            try
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    _navigationService.NavigateBackAsync();
                    IsBusy = false;
                });
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("CloseAsync On TimeClockViewModel", ex);
            }                      
        }
        /// <summary>
        /// Wraps the request-only employee model as a single-row "Employees" table.
        /// AuthenticateEmployee must set that field first.
        /// </summary>
        private DataSet InitDataRootResultTimeClock()
        {
            DataSet ds = new DataSet();
            DataTable dt = new DataTable();
            dt = ConvertObjectVsDataTable.ObjectToDataTable(employee);
            dt.TableName = "Employees";
            ds.Tables.Add(dt);
            return ds;
        }
        /// <summary>
        /// Logs the employee in by code and moves the page from the keypad to the clock view. An
        /// empty code only flags the field. Connection failures show a message, clear the stored
        /// service address and close the page after a second. Server error rows pick a message, and
        /// a reply with employees replaces the cache and builds the screen state. Any exception is
        /// logged and clears IsBusy.
        /// </summary>
        private async Task AuthenticateEmployee()
        {
            if (IsBusy) return;
            if (AppSettings.CheckIsOpened_DoubleClick()) return;
            if (string.IsNullOrEmpty(EmployeeID))
            {
                InvalidEmployeeID = true;
                return;
            }
            // The previous error is hidden before each attempt so a stale message does not stay
            // during the new request.
            ERRORVisible = false;
            IsBusy = true;
            try
            {
                employee = new EmployeeModel();
                employee.EmployeeCode = EmployeeID;
                // With no workstation or store in AppSettings, the ?. operators make these fields
                // null.
                employee.WorkstationID = AppSettings.WorkStation?.WorkstationID;
                employee.StoreID = AppSettings.StoreCurrent?.StoreID;
                string session = timeClockService.LoginForTimeClock(InitDataRootResultTimeClock());
                if (session == eConnection.ERROR.ToString())
                {
                    IsBusy = false;
                    ERROR = constConnection.CheckServer;
                    ERRORVisible = true;
                    // The stored service address is cleared before the page closes.
                    AppSettings.QOrderServiceAddress = string.Empty;
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        // The one-second delay leaves the error visible before CloseAsync
                        // navigates back.
                        await Task.Delay(1000);
                        await CloseAsync(true);
                        IsBusy = false;
                    });
                    return;
                }
                else if (string.IsNullOrEmpty(session))
                {
                    IsBusy = false;
                    ERROR = "An error occurred when request to POS Server. Please get menu or check the network again.";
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
                TimeClockDatasetModel timeClockDatasetModel = JsonConvert.DeserializeObject<TimeClockDatasetModel>(session);
                if (timeClockDatasetModel.Error_Tables != null && timeClockDatasetModel.Error_Tables.Count > 0)
                {
                    IsBusy = false;
                    // Only the first error row is examined. A known client-limit message and an
                    // "is already signed in" message are shown as sent. Code EMP0006 resets the
                    // keypad instead of showing text. Anything else gets the generic connection
                    // message.
                    if (timeClockDatasetModel.Error_Tables[0].ErrorMessage == "Cannot login. Registered Maximum Client Allow is 0".ToString())
                    {
                        ERROR = timeClockDatasetModel.Error_Tables[0].ErrorMessage;
                    }
                    else
                    {
                        if (timeClockDatasetModel.Error_Tables[0].ErrorCode == "EMP0006")
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                // Clearing the code also clears the invalid flag through the
                                // EmployeeID setter, so the flag is set again after the pause.
                                EmployeeID = string.Empty;
                                await Task.Delay(1000);
                                InvalidEmployeeID = true;
                                IsBusy = false;
                            });
                            return;
                        }
                        else if (timeClockDatasetModel.Error_Tables[0].ErrorMessage.Contains(@"is already signed in"))
                        {
                            ERROR = timeClockDatasetModel.Error_Tables[0].ErrorMessage;
                        }
                        else
                        {
                            ERROR = "Unable to connect to BraroLio Server.\nPlease check or do it again.";
                        }
                    }
                    ERRORVisible = true;
                    return;
                }
                if (timeClockDatasetModel != null && timeClockDatasetModel.Employees != null)
                {
                    // A reply whose Employees list is present but empty is treated as an unknown
                    // code, the same as EMP0006 but without the main-thread post.
                    if (timeClockDatasetModel.Employees.Count > 0)
                    {
                        // Each successful login starts a fresh cache, so rows from an earlier
                        // employee never mix with the new ones.
                        rootResultTimeClock = new RootResultTimeClock();
                        rootResultTimeClock.Employees = timeClockDatasetModel.Employees;
                        rootResultTimeClock.Shift = timeClockDatasetModel.Shift;
                        rootResultTimeClock.TimeClock = timeClockDatasetModel.TimeClock;
                        rootResultTimeClock.TimeClockDetail = timeClockDatasetModel.TimeClockDetail;
                        rootResultTimeClock.EmployeeRoleModels = timeClockDatasetModel.EmployeeRoleModels;
                        
                        // EmployeeRoleModels is read here without a null check, and a null list
                        // would throw into the catch below.
                        if(rootResultTimeClock.EmployeeRoleModels.Count > 0)
                        {
                            ListEmployeeRoles = rootResultTimeClock.EmployeeRoleModels;
                        }

                        // The cache is also published through AppSettings.
                        AppSettings.rootResultTimeClock = rootResultTimeClock;
                        // The screen state is built before the login view hides, so captions and
                        // visibility flags are set when the clock view appears.
                        SetInforEmployee();
                        await Task.Delay(1000);
                        IsBusy = false;
                        VisibleTimeClock_LoginView = false;
                    }
                    else
                    {
                        EmployeeID = string.Empty;
                        await Task.Delay(1000);
                        InvalidEmployeeID = true;
                        IsBusy = false;
                        return;
                    }
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        IsBusy = false;
                        ERROR = "Unable to connect to BraroLio Server.\nPlease check or do it again.";
                        ERRORVisible = true;
                    });
                }

            }
            catch (Exception ex) { MireTraOderLogger.Error("AuthenticateEmployee On TimeClockViewModel", ex); IsBusy = false; }
        }

        /// <summary>
        /// Appends one key's text to the code. For example, "12" followed by key "3" gives "123".
        /// Concatenating onto a null EmployeeID yields the key alone, and a null key throws into
        /// the catch, which logs it.
        /// </summary>
        public void InputEmployeeID(object obj)
        {
           try
            {
                string value = obj.ToString();
                string endValueDisplay = EmployeeID;
                endValueDisplay += value;
                EmployeeID = endValueDisplay;
            }
            catch(Exception ex)
            {
                MireTraOderLogger.Error("InputEmployeeID(object obj) On EmployeeLoginViewModel", ex);
            }
        }

        private void ClearEmployeeID()
        {
            // Assigns only when there is something to clear. An empty code therefore keeps any
            // invalid flag, because the setter that would reset it is not called.
            if(!string.IsNullOrEmpty(EmployeeID))
            {
                EmployeeID = string.Empty;
            }
        }

        /// <summary>
        /// Dismisses the role picker and clears the Selected flag on every role, but only when a
        /// role is selected. It also clears IsBusy, which SecondBtnAsyncExecute left set when it
        /// opened the picker.
        /// </summary>
        public void CloseSelectRoleView()
        {
            if (SelectedEmployeeRole != null)
            {
                SelectedEmployeeRole.Selected = false;
                foreach (EmployeeRoleModel item in ListEmployeeRoles)
                {
                    item.Selected = false;
                }
            }
            SelectRoleView_Visible = false;
            IsBusy = false;
        }

        /// <summary>
        /// Clocks in with the role chosen in the picker. This is the same flow as the single-role
        /// clock-in, and exceptions are logged and reported.
        /// </summary>
        public void ConfirmSelectRole()
        {
            try
            {
                string result = string.Empty;
                TimeClockDatasetModel timeClockDatasetModel = null;
                // SelectedEmployeeRole may still be the blank EmployeeRoleModel set when the
                // picker opened, if no role was tapped. Nothing is sent until a role is picked.
                if (SelectedEmployeeRole == null || !SelectedEmployeeRole.Selected) return;
                // InitDataTimeClock reads SecondButton, which must still be "Clock In" here for a
                // clock-in row to be built with the chosen role.
                result = timeClockService.ClockIn(InitDataTimeClock());
                if (result == eConnection.ERROR.ToString())
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await _dialogService.ShowDialog(constMessage.UnknowErrorProcessing, "Technical Problem", "Diagnose and fix problems", eMessage.Error);
                        IsBusy = false;
                    });
                    return;
                }
                else if (string.IsNullOrEmpty(result))
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await _dialogService.ShowDialog(constMessage.CheckServer, "Error", "OK", eMessage.Error);
                        IsBusy = false;
                    });
                    return;
                }
                timeClockDatasetModel = JsonConvert.DeserializeObject<TimeClockDatasetModel>(result);
                if (timeClockDatasetModel.Error_Tables != null && timeClockDatasetModel.Error_Tables.Count > 0)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await _dialogService.ShowDialog(constMessage.UnknowErrorProcessing, "Technical Problem", "Diagnose and fix problems", eMessage.Error);
                        IsBusy = false;
                    });
                    return;
                }
                else if (timeClockDatasetModel != null && timeClockDatasetModel.TimeClock != null)
                {
                    // As in the single-role clock-in, an empty TimeClock list leaves IsBusy set
                    // and shows nothing. The picker is not hidden here, and a success leaves the
                    // page by navigating back.
                    if (timeClockDatasetModel.TimeClock.Count > 0)
                    {
                        rootResultTimeClock.TimeClock = timeClockDatasetModel.TimeClock;
                        rootResultTimeClock.TimeClockDetail = timeClockDatasetModel.TimeClockDetail;
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            _navigationService.NavigateBackAsync();
                            IsBusy = false;
                        });
                    }
                }
                else
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        string mesg = "Unable to connect to BraroLio Server.\nPlease check or do it again.";
                        await _dialogService.ShowDialog(mesg, "Error", "OK", eMessage.Error);
                        IsBusy = false;
                    });
                }
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("ConfirmSelectRole() On TimeClockViewModel", ex);
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await _dialogService.ShowDialog(constMessage.UnknowErrorProcessing, "Technical Problem", "Diagnose and fix problems", eMessage.Error);
                    IsBusy = false;
                });
            }
        }

        /// <summary>
        /// Keeps the picker single-select. A tap on an unselected role clears every flag, selects
        /// that role and makes it SelectedEmployeeRole. A tap on the role already selected changes
        /// nothing, so a role cannot be deselected by tapping it.
        /// </summary>
        public void SelectEmployeeRole(object obj)
        {
            try
            {
                if (obj == null) return;
                if (AppSettings.CheckIsOpened_DoubleClick()) return;
                // A parameter that is not an EmployeeRoleModel becomes null here, and reading
                // Selected then throws into the catch, which logs it.
                EmployeeRoleModel data = obj as EmployeeRoleModel;

                if (!data.Selected)
                {
                    foreach (EmployeeRoleModel item in ListEmployeeRoles)
                    {
                        item.Selected = false;
                    }
                    data.Selected = true;
                    SelectedEmployeeRole = data;
                }                
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("SelectEmployeeRole(object obj) On TimeClockViewModel", ex);
            }
        }
    }
}
