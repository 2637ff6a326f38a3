using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using SolroNia.Contracts.Base;
using SolroNia.Contracts.Data;
using SolroNia.Contracts.General;
using SolroNia.DatasetModels;
using SolroNia.Model.Class;
using SolroNia.Model.RootObject;
using SolroNia.Models;
using SolroNia.ObjectStatic;
using SolroNia.Services.Data;
using SolroNia.Utility;
using SolroNia.Utility.Const;
using SolroNia.Utility.Enum;
using SolroNia.Utility.Logs;
using SolroNia.ViewModels.Base;
using SolroNia.Views;
using Xamarin.Forms;

namespace SolroNia.ViewModels
{
    /// <summary>
    /// The main menu: the tiles of the app's jobs, the sale-type features and the signed-in user.
    /// Nobody may use a tile while signed out: the tile opens the sign-in popup instead.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        #region Variables

        private readonly SecurityService securityService;

        #endregion

        #region Command

        public ICommand SalesCommand => new Command(async () => await NavigateSaleAsync(null));
        public ICommand FullServiceCommand => new Command(async () => await OpenTileAsync<FullServiceViewModel>());
        public ICommand RecallCommand => new Command(async () => await OpenTileAsync<RecallViewModel>());
        public ICommand SelfOrderCommand => new Command(async () => await OpenTileAsync<SelfOrderViewModel>(new Model.RootObject.RootFindReceipt { CallFromSelfOrder = true }));
        public ICommand TimeClockCommand => new Command(async () => await OpenTileAsync<TimeClockViewModel>());
        public ICommand ShiftCommand => new Command(async () => await OpenTileAsync<Start_EndOfShiftViewModel>());
        public ICommand BatchSettelmentCommand => new Command(async () => await OpenTileAsync<BatchSettelmentViewModel>());
        public ICommand BatchHistoryCommand => new Command(async () => await OpenTileAsync<BatchHistoryViewModel>());
        public ICommand SettingsCommand => new Command(async () => await OpenTileAsync<SettingViewModel>());
        public ICommand GetMenuCommand => new Command(async () => await NavigateGetMenuAsync());
        public ICommand NavigateSaleCommand => new Command(async (id) => await NavigateSaleAsync(id));
        public ICommand LogoutCommand => new Command(async (obj) => await Logout(obj));
        public ICommand NextPageCommand => new Command(NextPage);

        #endregion

        #region Properties

        string _LoginName;
        public string LoginName { get { return _LoginName; } set { _LoginName = value; OnPropertyChanged("LoginName"); } }

        string _WorkstationName;
        public string WorkstationName { get { return _WorkstationName; } set { _WorkstationName = value; OnPropertyChanged("WorkstationName"); } }

        bool _VisibleLogout;
        public bool VisibleLogout { get { return _VisibleLogout; } set { _VisibleLogout = value; OnPropertyChanged("VisibleLogout"); } }

        bool _VisibleNotify;
        public bool VisibleNotify { get { return _VisibleNotify; } set { _VisibleNotify = value; OnPropertyChanged("VisibleNotify"); } }

        List<FeatureModel> _listFeatures = new List<FeatureModel>();
        public List<FeatureModel> listFeatures { get { return _listFeatures; } set { _listFeatures = value; OnPropertyChanged("listFeatures"); } }

        bool _IsShowMainPage = true;
        public bool IsShowMainPage { get { return _IsShowMainPage; } set { _IsShowMainPage = value; OnPropertyChanged("IsShowMainPage"); } }

        bool _IsShowCurrentSaleTypesPage;
        public bool IsShowCurrentSaleTypesPage { get { return _IsShowCurrentSaleTypesPage; } set { _IsShowCurrentSaleTypesPage = value; OnPropertyChanged("IsShowCurrentSaleTypesPage"); } }

        bool _IsShowNewSaleTypesPage;
        public bool IsShowNewSaleTypesPage { get { return _IsShowNewSaleTypesPage; } set { _IsShowNewSaleTypesPage = value; OnPropertyChanged("IsShowNewSaleTypesPage"); } }

        bool _IsShowPager;
        public bool IsShowPager { get { return _IsShowPager; } set { _IsShowPager = value; OnPropertyChanged("IsShowPager"); } }

        string _PagerText;
        public string PagerText { get { return _PagerText; } set { _PagerText = value; OnPropertyChanged("PagerText"); } }

        string _ShiftTitle = "Start of Shift";
        public string ShiftTitle { get { return _ShiftTitle; } set { _ShiftTitle = value; OnPropertyChanged("ShiftTitle"); } }

        string _ShiftIcon = constMain.StartShiftIcon;
        public string ShiftIcon { get { return _ShiftIcon; } set { _ShiftIcon = value; OnPropertyChanged("ShiftIcon"); } }

        #endregion

        #region Constructor

        public MainViewModel(INavigationService navigationService, IDialogService dialogService) : base(navigationService, dialogService)
        {
            securityService = new SecurityService();
            SetPageButton();
            // The time clock's "Go to Recall" (clock-out refused while tickets are open).
            MessagingCenter.Subscribe<object>(this, "NavigateRecall", obj => RecallCommand.Execute(null));
        }

        #endregion

        #region Navigation

        /// <summary>
        /// Get Menu tile: opens the Get Menu page.
        /// </summary>
        private async Task NavigateGetMenuAsync()
        {
            try
            {
                if (AppSettings.CheckIsOpened_DoubleClick())
                    return;
                if (!await EnsureSignedInAsync())
                    return;

                await _navigationService.NavigateToAsync<GetMenuViewModel>();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("NavigateGetMenuAsync On MainViewModel", ex);
            }
        }

        /// <summary>
        /// The Sales tile (id null: a quick-service ticket) and a feature tile (DoorDash, GrubHub, …;
        /// id = its sale type) open Sales.
        /// </summary>
        private async Task NavigateSaleAsync(object id)
        {
            try
            {
                var feature = listFeatures?.FirstOrDefault(f => f.ID == id?.ToString());
                await OpenTileAsync<SalesViewModel>(feature);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("NavigateSaleAsync On MainViewModel", ex);
            }
        }

        /// <summary>
        /// A tile opens its page: not on a double tap, and only with someone signed in (otherwise
        /// the sign-in popup opens).
        /// </summary>
        private async Task OpenTileAsync<TViewModel>(object parameter = null) where TViewModel : ViewModelBase
        {
            if (AppSettings.CheckIsOpened_DoubleClick())
                return;
            if (!await EnsureSignedInAsync())
                return;

            await _navigationService.NavigateToAsync<TViewModel>(parameter);
        }

        /// <summary>
        /// True when someone is signed in; otherwise opens the sign-in popup and returns false.
        /// </summary>
        private async Task<bool> EnsureSignedInAsync()
        {
            if (AppSettings.Employee != null)
                return true;

            await ShowLoginAsync();
            return false;
        }

        #endregion

        #region Sign in / sign out

        /// <summary>
        /// Signs the current employee out (Security/logout) and opens the sign-in popup. With
        /// nobody signed in it only opens the popup.
        /// </summary>
        public async Task Logout(object obj)
        {
            try
            {
                if (IsLoginShown())
                    return;

                if (AppSettings.Employee != null)
                {
                    IsBusy = true;
                    // The request blocks on its reply, so it runs off the main thread.
                    string result = await Task.Run(() => SendLogout());
                    if (string.IsNullOrEmpty(result) || result == eConnection.ERROR.ToString())
                    {
                        MireTraOderLogger.Error("Logout On MainViewModel", "Security/logout got no reply: " + result);
                    }
                    IsBusy = false;
                }

                AppSettings.OAuth_Token = string.Empty;
                AppSettings.Employee = null;
                AppSettings.loginDatasetModel = null;
                AppSettings.OAuth_TokenOverride = string.Empty;
                AppSettings.EmployeeOverride = null;
                AppSettings.loginOverrideDatasetModel = null;
                Utils.IsOverwirtePermission = false;
                SetLoginName();

                await ShowLoginAsync();
            }
            catch (Exception ex)
            {
                IsBusy = false;
                MireTraOderLogger.Error("Logout On MainViewModel", ex);
            }
        }

        /// <summary>
        /// Security/logout through the shift service, which builds its request. Returns the raw reply.
        /// </summary>
        private string SendLogout()
        {
            try
            {
                return new Start_EndShiftService().Logout();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("SendLogout On MainViewModel", ex);
                return string.Empty;
            }
        }

        private static bool IsLoginShown()
        {
            return PopupNavigation.Instance.PopupStack.OfType<EmployeeLoginView>().Any();
        }

        /// <summary>
        /// Opens the sign-in popup; its answer comes back as the message PopupLogin.
        /// </summary>
        private async Task ShowLoginAsync()
        {
            try
            {
                if (IsLoginShown())
                    return;

                MessagingCenter.Unsubscribe<object>(this, "PopupLogin");
                MessagingCenter.Subscribe<object>(this, "PopupLogin", OnPopupLogin);
                await PopupNavigation.PushAsync(new EmployeeLoginView(), true);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("ShowLoginAsync On MainViewModel", ex);
            }
        }

        /// <summary>
        /// The sign-in popup closed: signed in, or left signed out (back arrow), or the server
        /// could not be reached (the popup has cleared the address, so the server page opens).
        /// </summary>
        private void OnPopupLogin(object value)
        {
            try
            {
                MessagingCenter.Unsubscribe<object>(this, "PopupLogin");
                SetLoginName();
                if (AppSettings.Employee != null)
                {
                    SetAgainWorkStation();
                    return;
                }

                if (string.IsNullOrEmpty(AppSettings.QOrderServiceAddress))
                {
                    _navigationService.NavigateToAsync<ServerAddressViewModel>();
                }
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("OnPopupLogin On MainViewModel", ex);
            }
        }

        private void SetLoginName()
        {
            EmployeeModel employee = AppSettings.Employee;
            LoginName = employee == null ? string.Empty : (string.IsNullOrEmpty(employee.FullName) ? employee.EmployeeFirstName : employee.FullName);
            VisibleLogout = employee != null;
        }

        #endregion

        #region Workstation, shift, sale types

        /// <summary>
        /// Shows the workstation's name; when none is known yet it is looked up by this device's
        /// name and IP (Security/checkAndGetWorkstation).
        /// </summary>
        public void SetAgainWorkStation()
        {
            try
            {
                SetLoginName();
                WorkstationName = AppSettings.WorkStation?.WorkstationName;
                if (AppSettings.WorkStation != null || string.IsNullOrEmpty(AppSettings.QOrderServiceAddress))
                    return;

                Task.Run(() =>
                {
                    try
                    {
                        var device = DependencyService.Get<IDeviceService>();
                        string returnValue = securityService.CheckAndGetWorkStation(device.GetIpAddress(), device.GetDeviceName());
                        if (string.IsNullOrEmpty(returnValue) || returnValue.Equals("{}") || returnValue == eConnection.ERROR.ToString())
                            return;

                        var workstations = JsonConvert.DeserializeObject<WorkStationDatasetModel>(returnValue);
                        if (workstations?.Workstations != null && workstations.Workstations.Count > 0)
                        {
                            AppSettings.WorkStation = workstations.Workstations[0];
                            Device.BeginInvokeOnMainThread(() => WorkstationName = AppSettings.WorkStation.WorkstationName);
                        }
                    }
                    catch (Exception ex)
                    {
                        MireTraOderLogger.Error("SetAgainWorkStation On MainViewModel", ex);
                    }
                });
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("SetAgainWorkStation On MainViewModel", ex);
            }
        }

        /// <summary>
        /// The Start/End of Shift tile follows AppSettings.IsOpenShift, which the server is asked for
        /// on every call (Security/CheckOpenShift), off the main thread; without a reply it stays as
        /// it is. The flag that MainView passes has no role.
        /// </summary>
        public void SetOpenShift(bool unused)
        {
            try
            {
                ShowShift();
                Task.Run(() =>
                {
                    try
                    {
                        string reply = securityService.CheckOpenShift();
                        if (string.IsNullOrEmpty(reply) || reply == eConnection.ERROR.ToString())
                            return;

                        var result = JsonConvert.DeserializeObject<RootResult>(reply);
                        if (result?.Result != null && result.Result.Count > 0)
                        {
                            AppSettings.IsOpenShift = result.Result[0].IsOpenShift;
                            Device.BeginInvokeOnMainThread(ShowShift);
                        }
                    }
                    catch (Exception ex)
                    {
                        MireTraOderLogger.Error("SetOpenShift On MainViewModel", ex);
                    }
                });
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("SetOpenShift On MainViewModel", ex);
            }
        }

        private void ShowShift()
        {
            ShiftTitle = AppSettings.IsOpenShift ? "End of Shift" : "Start of Shift";
            ShiftIcon = AppSettings.IsOpenShift ? constMain.EndShiftIcon : constMain.StartShiftIcon;
        }

        /// <summary>
        /// The visible sale-type features become the feature tiles; the pager shows only when
        /// there is at least one.
        /// </summary>
        public void LoadSaleTyes()
        {
            try
            {
                listFeatures = (QOrderDBStatic.ListFeatures ?? new List<FeatureModel>()).Where(f => f.Visible).ToList();
                IsShowMainPage = true;
                IsShowCurrentSaleTypesPage = false;
                IsShowNewSaleTypesPage = false;
                SetPageButton();
                IsShowPager = listFeatures.Count > 0;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("LoadSaleTyes On MainViewModel", ex);
            }
        }

        /// <summary>
        /// The pager's label names the page it leads to.
        /// </summary>
        public void SetPageButton()
        {
            PagerText = IsShowMainPage ? "Sale types >" : "< Main menu";
        }

        private void NextPage()
        {
            bool toMain = !IsShowMainPage;
            IsShowMainPage = toMain;
            IsShowCurrentSaleTypesPage = !toMain;
            IsShowNewSaleTypesPage = false;
            SetPageButton();
        }

        #endregion

        #region License

        /// <summary>
        /// Asks the licence facade (LicenseFacade/CheckLicense) once a day, off the main thread,
        /// and keeps its answer in Utils.ProductStatus, IsCheckLicense and CheckLicenseToDay. No
        /// reply (no connection) leaves them as they were, so the next appearance asks again.
        /// </summary>
        public void CheckLicenseAgain()
        {
            try
            {
                if (string.IsNullOrEmpty(AppSettings.QOrderServiceAddress))
                    return;
                if (Utils.IsCheckLicense && Utils.CheckLicenseToDay.Date == DateTime.Today)
                    return;

                Task.Run(() =>
                {
                    try
                    {
                        string reply = SendCheckLicense();
                        if (string.IsNullOrEmpty(reply) || reply == eConnection.ERROR.ToString())
                            return;

                        Utils.ProductStatus = ReadLicenseStatus(reply);
                        Utils.IsCheckLicense = true;
                        Utils.CheckLicenseToDay = DateTime.Today;
                    }
                    catch (Exception ex)
                    {
                        MireTraOderLogger.Error("CheckLicenseAgain On MainViewModel", ex);
                    }
                });
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("CheckLicenseAgain On MainViewModel", ex);
            }
        }

        /// <summary>
        /// Session, Workstation and LicenseDataTable, as Sales sends them before Send and Print.
        /// </summary>
        private string SendCheckLicense()
        {
            DataSet dataSet = new DataSet();
            IDeviceService device = DependencyService.Get<IDeviceService>();

            LicenseDataTable license = new LicenseDataTable
            {
                DeviceID = device == null ? string.Empty : device.GetDeviceID(),
                DeviceName = device == null ? string.Empty : device.GetDeviceName(),
                StoreID = AppSettings.StoreCurrent?.StoreID,
                ProductID = 0
            };

            DataTable table = AppSettings.GetSession().ObjectToDataTable<SessionModel>();
            table.TableName = "Session";
            dataSet.Tables.Add(table);

            table = AppSettings.GetWorkstation().ObjectToDataTable<Workstation>();
            table.TableName = "Workstation";
            dataSet.Tables.Add(table);

            table = license.ObjectToDataTable<LicenseDataTable>();
            table.TableName = "LicenseDataTable";
            dataSet.Tables.Add(table);

            return DependencyService.Get<IRequestService>().NewProcessRequest("LicenseFacade", "CheckLicense", JsonConvert.SerializeObject(dataSet)).Result;
        }

        /// <summary>
        /// The status the reply states (License[0].ProductStatus); a refusal without one, or a
        /// reply that can't be read, counts as Locked.
        /// </summary>
        private static eLicenseStatus ReadLicenseStatus(string reply)
        {
            try
            {
                JObject json = JObject.Parse(reply);
                JToken status = (json["License"] as JArray)?.FirstOrDefault()?["ProductStatus"];
                if (status != null && status.Type == JTokenType.Integer && System.Enum.IsDefined(typeof(eLicenseStatus), status.Value<int>()))
                {
                    return (eLicenseStatus)status.Value<int>();
                }

                JArray errors = json["ERROR_TABLE"] as JArray;
                return errors != null && errors.Count > 0 ? eLicenseStatus.Locked : Utils.ProductStatus;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("ReadLicenseStatus On MainViewModel", ex);
                return eLicenseStatus.Locked;
            }
        }

        #endregion
    }
}
