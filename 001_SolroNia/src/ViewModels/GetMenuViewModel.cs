/*
 * Refreshes the local menu cache in three stages, started by GetMenuCommand. GetMenu asks for
 * confirmation, then runs DownloadAndSaveMenu on a worker thread. That method fetches eleven
 * replies through ReadReply, each checked and counted as progress steps 1 to 11, then replaces
 * sixteen tables in one SQLite transaction (step 12). Only after that save are the in-memory
 * caches reloaded (step 13). _ErrorMessage is written on the worker thread and read by GetMenu
 * after the await to explain a failure. A page opened from the server-address flow then loads the
 * start-up settings and moves on to the main page.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SolroNia.Contracts.General;
using SolroNia.Database.Helpers;
using SolroNia.Database.Servcies;
using SolroNia.Database.Servcies.Interface;
using SolroNia.Model;
using SolroNia.Model.RootObject;
using SolroNia.Services.Data;
using SolroNia.Utility;
using SolroNia.Utility.Const;
using SolroNia.Utility.Enum;
using SolroNia.Utility.Logs;
using SolroNia.ViewModels.Base;
using Xamarin.Forms;

namespace SolroNia.ViewModels
{
    /// <summary>
    /// Get Menu: downloads the menu and the store's data from the POS server into the local cache.
    /// </summary>
    public class GetMenuViewModel : ViewModelBase
    {
        /// <summary>
        /// The parameter the server-address pages open this page with; after a successful
        /// download the app goes on to the main menu.
        /// </summary>
        private const string ServerAddressToGetMenu = "ServerAddressToGetMenu";

        /// <summary>
        /// Eleven downloads, the save and the reload of the caches.
        /// </summary>
        private const int CountSteps = 13;

        private string _LoginName;
        private bool _IsSuccess;
        private string _Reloading;
        /// <summary>
        /// This is set once per opening in InitializeAsync. A successful download moves on to the
        /// main page only when it is true.
        /// </summary>
        private bool _IsFromServerAddress;
        /// <summary>
        /// This is reset at the start of each download and set by the first failing step. It stays
        /// null when a reply parses but lacks a list, and GetMenu then shows the generic message.
        /// </summary>
        private string _ErrorMessage;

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

        /// <summary>
        /// A new Command is built on each read of the property.
        /// </summary>
        public ICommand BackToHomeCommand => new Command(async () => await _navigationService.NavigateBackAsync());

        public ICommand GetMenuCommand { get; }

        public GetMenuViewModel(INavigationService navigationService, IDialogService dialogService) : base(navigationService, dialogService)
        {
            // AsyncCommand ignores taps while GetMenu runs; the IsBusy check in GetMenu covers any
            // other caller.
            GetMenuCommand = new AsyncCommand(GetMenu);
        }

        public override Task InitializeAsync(object data)
        {
            // Only the exact ServerAddressToGetMenu text turns this on. Null or any other
            // parameter leaves the user on this page after a successful download.
            _IsFromServerAddress = data != null && data.ToString() == ServerAddressToGetMenu;
            LoginName = AppSettings.Employee?.EmployeeFirstName;
            IsSuccess = false;
            return base.InitializeAsync(data);
        }

        /// <summary>
        /// Asks first, then downloads everything on a worker thread (the services block until the
        /// server answers), replaces the local tables and reloads the caches. A failed call leaves
        /// the cache as it was and says why.
        /// </summary>
        async Task GetMenu()
        {
            try
            {
                if (IsBusy)
                    return;

                // Cancel returns false here, and nothing is changed.
                if (!await _dialogService.ShowConfirmAsync(constMessage.GetMenu_Message_Confirm_Notify, "Confirm", "OK", "Cancel", eMessage.Information))
                    return;

                IsSuccess = false;
                IsBusy = true;
                ShowProgress(0);

                // Task.Run keeps the blocking service calls off the UI thread. The worker reports
                // progress back through ShowProgress.
                bool isSaved = await Task.Run(() => DownloadAndSaveMenu());
                if (isSaved)
                {
                    // The caches are reloaded only after the save succeeded, so the in-memory data
                    // matches the new tables.
                    await Task.Run(() => new DatabaseHelper().InitAllDataFromDatabase());
                    ShowProgress(CountSteps);
                    // The menu is current again, so the "menu changed" notice stops.
                    AppSettings.IsNotifyGetMenu = false;
                }

                // The busy overlay is hidden before any message is shown.
                IsBusy = false;
                if (!isSaved)
                {
                    // Example: if the tables reply parses but has no Tables list, ReadReply sets
                    // no message and _ErrorMessage is still null, so the generic
                    // UnknowErrorProcessing text is shown.
                    await _dialogService.ShowDialog(_ErrorMessage ?? constMessage.UnknowErrorProcessing, "Warning", "OK", eMessage.Warning);
                    return;
                }

                IsSuccess = true;
                if (_IsFromServerAddress)
                {
                    // A new address: the workstation, its settings and sale types load as at start.
                    await Task.Run(() => AppSettings.GetDataFirst());
                    // Navigation happens only after GetDataFirst has finished on the worker
                    // thread.
                    await _navigationService.NavigateToAsync<MainViewModel>();
                }
            }
            catch (Exception ex)
            {
                // An unexpected error only clears the overlay and is logged. No dialog appears,
                // and IsSuccess stays false.
                IsBusy = false;
                MireTraOderLogger.Error("GetMenu on GetMenuViewModel", ex);
            }
        }

        /// <summary>
        /// Downloads every list first and only then replaces the tables, all in one transaction.
        /// Returns false (with _ErrorMessage set) when a call fails or its reply lacks a list.
        /// </summary>
        bool DownloadAndSaveMenu()
        {
            try
            {
                // This clears a message left by an earlier run, so a new failure is never
                // explained by an old one.
                _ErrorMessage = null;

                // The second argument is the progress step. The steps run 1 to 11 in the order of
                // the calls.
                RootModel categories = ReadReply<RootModel>(new CategoryService().findCategoryAll(), 1);
                if (categories?.Category == null)
                    return false;

                // One page of items 0-9999, with the department modifiers and the tax tables.
                RootModel items = ReadReply<RootModel>(new ItemService().FindItemAllBeginEnd(), 2);
                // All five lists come from the same reply, and the save needs every one of them.
                if (items?.Items == null || items.ItemDepartmentModifiers == null || items.TaxCodes == null || items.TaxCodeDetails == null || items.TaxAuthorities == null)
                    return false;

                RootModel areas = ReadReply<RootModel>(new AreaService().findAreaAll(), 3);
                if (areas?.Areas == null)
                    return false;

                RootModel tables = ReadReply<RootModel>(new TableService().findTableAll(), 4);
                if (tables?.Tables == null)
                    return false;

                RootModel templates = ReadReply<RootModel>(new ForceModifierTemplatesService().GetAllForceModifierTemplate(), 5);
                if (templates?.ForceModifierTemplateTable == null)
                    return false;

                RootModel employees = ReadReply<RootModel>(new EmployeeService().GetEmployeeAndStore(), 6);
                if (employees?.Employees == null)
                    return false;

                RootModel securityGroups = ReadReply<RootModel>(new EmployeeSecurityGroupService().GetAllEmployeeSecurityGroupAndRightDetails(), 7);
                if (securityGroups?.EmployeeSecurityGroups == null || securityGroups.SecurityGroupRightDetails == null)
                    return false;

                RootResult terminals = ReadReply<RootResult>(new ConfigurationService().GetListTerminal(), 8);
                if (terminals?.TerminalDetails == null)
                    return false;

                RootResultConfiguration configurations = ReadReply<RootResultConfiguration>(new SecurityService().GetConfiguration(), 9);
                if (configurations?.Configuration == null)
                    return false;

                // No reply class carries this list, so it is read by its key.
                JObject timeCategories = ReadReply<JObject>(new TimeCategoryService().GetTimeCategoryAndDetail(), 10);
                // This gives null when the reply is null or has no TimeCategoryAndDetail key,
                // which fails the step like a missing list.
                List<TimeCategoryAndDetail> listTimeCategoryAndDetail = timeCategories?["TimeCategoryAndDetail"]?.ToObject<List<TimeCategoryAndDetail>>();
                if (listTimeCategoryAndDetail == null)
                    return false;

                RootResultAutoSendMesssage autoSendMesssages = ReadReply<RootResultAutoSendMesssage>(new AutoSendMesssageService().findAutoSendMesssageAll(), 11);
                if (autoSendMesssages?.AutoSendMesssage == null)
                    return false;

                // The instance is constructed before the static DatabaseHelper.sqliteconnection is
                // read, and is not kept.
                new DatabaseHelper();
                // The SQLite RunInTransaction rolls back and rethrows when any delete or insert
                // throws, so the old rows survive; the catch below then returns false.
                DatabaseHelper.sqliteconnection.RunInTransaction(() =>
                {
                    using (ICategoryRepository repository = new CategoryRepository())
                    {
                        // Each repository is disposed right after its own table is replaced, still
                        // inside the transaction.
                        ReplaceRows(repository.DeleteAllCategorys, repository.InsertCategory, categories.Category);
                    }
                    using (IItemRepository repository = new ItemRepository())
                    {
                        ReplaceRows(repository.DeleteAllItems, repository.InsertItem, items.Items);
                    }
                    using (IItemDepartmentModifiersRepository repository = new ItemDepartmentModifiersRepository())
                    {
                        ReplaceRows(repository.DeleteAllItemDepartmentModifierss, repository.InsertItemDepartmentModifiers, items.ItemDepartmentModifiers);
                    }
                    using (ITaxCodeRepository repository = new TaxCodeRepository())
                    {
                        ReplaceRows(repository.DeleteAllTaxCodes, repository.InsertTaxCode, items.TaxCodes);
                    }
                    using (ITaxCodeDetailRepository repository = new TaxCodeDetailRepository())
                    {
                        ReplaceRows(repository.DeleteAllTaxCodeDetails, repository.InsertTaxCodeDetail, items.TaxCodeDetails);
                    }
                    using (ITaxAuthorityRepository repository = new TaxAuthorityRepository())
                    {
                        ReplaceRows(repository.DeleteAllTaxAuthoritys, repository.InsertTaxAuthority, items.TaxAuthorities);
                    }
                    using (IAreaRepository repository = new AreaRepository())
                    {
                        ReplaceRows(repository.DeleteAllAreas, repository.InsertArea, areas.Areas);
                    }
                    using (ITableRepository repository = new TableRepository())
                    {
                        ReplaceRows(repository.DeleteAllTables, repository.InsertTable, tables.Tables);
                    }
                    using (IForceModifierTemplatesRepository repository = new ForceModifierTemplatesRepository())
                    {
                        ReplaceRows(repository.DeleteAllForceModifierTemplatess, repository.InsertForceModifierTemplates, templates.ForceModifierTemplateTable);
                    }
                    using (IEmployeeRepository repository = new EmployeeRepository())
                    {
                        ReplaceRows(repository.DeleteAllEmployees, repository.InsertEmployee, employees.Employees);
                    }
                    using (IEmployeeSecurityGroupRepository repository = new EmployeeSecurityGroupRepository())
                    {
                        ReplaceRows(repository.DeleteAllEmployeeSecurityGroups, repository.InsertEmployeeSecurityGroup, securityGroups.EmployeeSecurityGroups);
                    }
                    using (ISecurityGroupRightDetailsRepository repository = new SecurityGroupRightDetailsRepository())
                    {
                        ReplaceRows(repository.DeleteAllSecurityGroupRightDetailss, repository.InsertSecurityGroupRightDetails, securityGroups.SecurityGroupRightDetails);
                    }
                    using (ITerminalDetailsRepository repository = new TerminalDetailsRepository())
                    {
                        ReplaceRows(repository.DeleteAllTerminalDetailss, repository.InsertTerminalDetails, terminals.TerminalDetails);
                    }
                    using (IConfigurationRepository repository = new ConfigurationRepository())
                    {
                        ReplaceRows(repository.DeleteAllConfigurations, repository.InsertConfiguration, configurations.Configuration);
                    }
                    using (ITimeCategoryAndDetailRepository repository = new TimeCategoryAndDetailRepository())
                    {
                        ReplaceRows(repository.DeleteAllTimeCategoryAndDetails, repository.InsertTimeCategoryAndDetail, listTimeCategoryAndDetail);
                    }
                    // The versions are saved with the data they describe, so the auto get-menu
                    // check compares the server's counters with what is now in the cache.
                    using (IAutoSendMesssageRepository repository = new AutoSendMesssageRepository())
                    {
                        ReplaceRows(repository.DeleteAllAutoSendMesssages, repository.InsertAutoSendMesssage, autoSendMesssages.AutoSendMesssage);
                    }
                });
                // 12 * 100 / 13 shows 92%.
                ShowProgress(12);
                return true;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("DownloadAndSaveMenu on GetMenuViewModel", ex);
                // A message already set by ReadReply is kept. Otherwise, for example when JSON
                // parsing throws, the generic text is used.
                _ErrorMessage = _ErrorMessage ?? constMessage.UnknowErrorProcessing;
                return false;
            }
        }

        /// <summary>
        /// Reads one reply. "ERROR" (no connection), an empty reply or an ERROR_TABLE row gives
        /// null with _ErrorMessage set; otherwise the step counts as done.
        /// </summary>
        T ReadReply<T>(string json, int step) where T : class
        {
            // The services give back the text of eConnection.ERROR when they cannot reach the
            // server, so this is a plain string comparison.
            if (json == eConnection.ERROR.ToString())
            {
                _ErrorMessage = constMessage.CheckServer;
                return null;
            }
            if (string.IsNullOrEmpty(json))
            {
                _ErrorMessage = constMessage.UnknowErrorProcessing;
                return null;
            }

            // The reply is parsed twice: first as RootResult, only to look for a server error,
            // then as the wanted type. An error row with an empty ErrorMessage still yields the
            // generic text.
            RootResult result = JsonConvert.DeserializeObject<RootResult>(json);
            if (result?.ERROR_TABLE != null && result.ERROR_TABLE.Count > 0)
            {
                _ErrorMessage = string.IsNullOrEmpty(result.ERROR_TABLE[0].ErrorMessage) ? constMessage.UnknowErrorProcessing : result.ERROR_TABLE[0].ErrorMessage;
                return null;
            }

            // T can be JObject, as for the time categories, and then the raw reply is kept for
            // reading by key.
            T reply = JsonConvert.DeserializeObject<T>(json);
            if (reply == null)
            {
                _ErrorMessage = constMessage.UnknowErrorProcessing;
                return null;
            }
            // Progress moves only for a good reply, so a failed step leaves the last percentage on
            // screen.
            ShowProgress(step);
            return reply;
        }

        /// <summary>
        /// Empties a table and fills it with the downloaded rows.
        /// </summary>
        static void ReplaceRows<T>(Action deleteAll, Action<T> insert, List<T> rows)
        {
            // Every caller checks its list for null before the transaction, so rows is never null
            // here; an empty list leaves an empty table.
            deleteAll();
            foreach (T row in rows)
            {
                insert(row);
            }
        }

        /// <summary>
        /// Shows how far the job is, as a percentage, in the busy overlay.
        /// </summary>
        void ShowProgress(int step)
        {
            // Integer division: step 1 shows 7%, step 6 shows 46%, and step 13 shows 100%.
            string text = string.Format("{0}%", step * 100 / CountSteps);
            // The text is computed on the calling thread, which may be the worker, and only the
            // property change is posted to the main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                Reloading = text;
            });
        }
    }
}
