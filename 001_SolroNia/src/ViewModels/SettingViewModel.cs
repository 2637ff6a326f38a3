/*
 * Runs the settings screen. It builds a list of setting rows, and lets the user change switches,
 * the workstation name, the receipt printer, the table and the paired credit card terminal. Each
 * change is written to local app settings and, for workstation fields, sent to the server. The
 * constructor copies the tables and calls InitSettings. InitSettings loads terminals on a
 * background thread, builds the rows with IDs 0 to 14, round-trips them through JSON into
 * AppSettings.QOrderSettings and Settings, and then puts the server's printer list into row 11.
 * ItemTap stores the tapped row in SelectedSetting, and the dropdown, printer and terminal
 * handlers later write into that row. Server writes run on background threads, and the terminal
 * commands share ListTerminal, SelectedTerminal, CurrentTerminal and isForced.
 */
using SolroNia.Contracts.General;
using SolroNia.DatasetModels;
using SolroNia.Model;
using SolroNia.Models;
using SolroNia.Services.Data;
using SolroNia.ViewModels.Base;
using SolroNia.Views;
using Newtonsoft.Json;

using Syncfusion.ListView.XForms;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using SolroNia.Contracts.Data;
using Xamarin.Essentials;


using Xamarin.Forms;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using SolroNia.Model.RootObject;
using SolroNia.Utility.Const;
using SolroNia.Utility.Logs;
using SolroNia.ObjectStatic;
using SolroNia.Utility.Common;
using SolroNia.Utility.Enum;
using SolroNia.Utility;
using SolroNia.Model.Class;
using SolroNia.Model.Class.Setting;

namespace SolroNia.ViewModels
{
   public class SettingViewModel : ViewModelBase
   {
        /// <summary>
        /// Used for the printer list lookup in InitSettings and for every workstation update sent
        /// by UpdateWorkstation.
        /// </summary>
        SecurityService securityService;
        /// <summary>
        /// The row found by ItemTap from the tapped ID. SelectItemDropdown, SelectPrinter, the
        /// table handlers and the terminal save all write into it, so they need ItemTap to have run
        /// first; while it is null they throw and only log.
        /// </summary>
        SettingModel SelectedSetting;
        /// <summary>
        /// A second set of row objects, deserialized from the same JSON as Settings in
        /// InitSettings. SwitchControlToggled looks up the row with the same ID here and updates
        /// its Value next to the live row.
        /// </summary>
        List<SettingModel> SettingsCopy;
        /// <summary>
        /// Set true only by the Forced path of ShowAlertTerminalIsPaired, then passed to the server
        /// by SaveSelectedTerminal. Every outcome of that save (pairing refused, empty response,
        /// success) sets it back to false.
        /// </summary>
        bool isForced;
        /// <summary>
        /// Handles the server calls for terminals (list, pair or unpair, IP update), the forced
        /// unpair of another workstation and the printer test.
        /// </summary>
        ConfigurationService configurationService;
        // Colours of the selected table.
        Color _BackgroundColor;
        /// <summary>
        /// SelectedTable tells whether a table is already highlighted by comparing its
        /// BackGroundColor with _BackgroundColor. These colours therefore also mark the selected
        /// table, and the code resets unselected tables to Transparent and Black.
        /// </summary>
        Color _TextColor;

        /// <summary>
        /// The constructor fills this from the signed-in employee's first name by writing the field
        /// directly, so no change notification is raised at that point.
        /// </summary>
        string _LoginName;		
		public string LoginName
		{
			get { return _LoginName; }
			set
			{

				_LoginName = value;
				OnPropertyChanged("LoginName");
			}
		}		
		private EmployeeModel _Employee { get; set; }		
		public EmployeeModel Employee
		{
			get { return _Employee; }
			set
			{				
				_Employee = value;
				OnPropertyChanged("Employee");
			}
		}
		/// <summary>
		/// Items shown by the dropdown or popup. For a DROPDOWN row it is the row's own list. For a
		/// POPUP row it is a new list that holds the same DropdownModel items.
		/// </summary>
		private List<DropdownModel> _Dropdown { get; set; }		
		public List<DropdownModel> Dropdown
		{
			get { return _Dropdown; }
			set
			{				
				_Dropdown = value;
				OnPropertyChanged("Dropdown");
			}
		}
		/// <summary>
		/// Rows read by ID through Find, but InitSettings also reads Settings[11] by position. That
		/// lookup works only while rows stay in ID order 0 to 14.
		/// </summary>
		private List<SettingModel> _Settings { get; set; }		
		public List<SettingModel> Settings
		{
			get { return _Settings; }
			set
			{				
				_Settings = value;
				OnPropertyChanged("Settings");
			}
		}
		private string _DropdownTitle { get; set; }		
		public string DropdownTitle
		{
			get { return _DropdownTitle; }
			set
			{				
				_DropdownTitle = value;
				OnPropertyChanged("DropdownTitle");
			}
		}
		private bool _OpenDropdown { get; set; }		
		public bool OpenDropdown
		{
			get { return _OpenDropdown; }
			set
			{				
				_OpenDropdown = value;
				OnPropertyChanged("OpenDropdown");
			}
		}
		private bool _OpenPopup { get; set; }		
		public bool OpenPopup
		{
			get { return _OpenPopup; }
			set
			{				
				_OpenPopup = value;
				OnPropertyChanged("OpenPopup");
			}
		}
		private bool _OpenInput { get; set; }		
		public bool OpenInput
		{
			get { return _OpenInput; }
			set
			{				
				_OpenInput = value;
				OnPropertyChanged("OpenInput");
			}
		}		
		/// <summary>
		/// Set in the constructor from AppSettings.WorkStation. Handlers change its TableID,
		/// printer, name and terminal fields, then send the whole object through UpdateWorkstation.
		/// </summary>
		private WorkstationModel _Workstation { get; set; }		
		public WorkstationModel Workstation
		{
			get { return _Workstation; }
			set
			{				
				_Workstation = value;
				OnPropertyChanged("Workstation");
			}
		}
        /// <summary>
        /// Writes AppSettings.ShowPrinterReceipt only when the value really changes, but raises the
        /// change notification on every set, including a repeat of the same value.
        /// </summary>
        bool _ShowPrinterReceipt { get; set; }
        public bool ShowPrinterReceipt
        {
            get { return _ShowPrinterReceipt; }
            set
            {
                if (_ShowPrinterReceipt != value)
                {
                    _ShowPrinterReceipt = value;
                    AppSettings.ShowPrinterReceipt = _ShowPrinterReceipt;
                }
                OnPropertyChanged("ShowPrinterReceipt");
            }
        }
        /// <summary>
        /// Built in the constructor from QOrderDBStatic.ListAllTable as new TableModel objects, so
        /// the highlight colours set here stay on these copies.
        /// </summary>
        List<TableModel> _Tables { get; set; }		
		public List<TableModel> Tables
		{
			get { return _Tables; }
			set
			{				
				_Tables = value;
				OnPropertyChanged("Tables");
			}
		}
		private bool _OpenTable { get; set; }		
		public bool OpenTable
		{
			get { return _OpenTable; }
			set
			{				
				_OpenTable = value;
				OnPropertyChanged("OpenTable");
			}
		} 
		/// <summary>
		/// Cleared by ClearTable after the table link has been removed.
		/// </summary>
		private TableModel _TableSelectedItem;		
		public TableModel TableSelectedItem 
        {
			get { return _TableSelectedItem; }
			set
			{				
				_TableSelectedItem = value;
				OnPropertyChanged("TableSelectedItem");
			}
		}

          /// <summary>
          /// Replaced as a whole by LoadingListTerminal on the main thread each time the terminal
          /// list loads. Selection flags and edits on its items are lost on the next load.
          /// </summary>
          ObservableCollection<CCTerminalModel> _ListTerminal { get; set; }
        public ObservableCollection<CCTerminalModel> ListTerminal
        {
            get { return _ListTerminal; }
            set
            {
                _ListTerminal = value;
                OnPropertyChanged("ListTerminal");
            }
        }

        /// <summary>
        /// Setting this true reloads ListTerminal from the server in the setter, on the thread that
        /// set it. Every opening of the list therefore shows fresh server state and drops local,
        /// unsaved selection changes. Setting it false only hides the list.
        /// </summary>
        private bool _OpenListTerminal { get; set; }
        public bool OpenListTerminal
        {
            get
            {
                return _OpenListTerminal;
            }
            set
            {
                _OpenListTerminal = value;
                OnPropertyChanged("OpenListTerminal");

                if (OpenListTerminal)
                {
                    LoadingListTerminal();
                }
            }
        }

        /// <summary>
        /// The terminal whose pairing was changed by SelectTerminal and not yet saved.
        /// CloseTerminal asks for confirmation while it is non-null, and SaveSelectedTerminal does
        /// nothing but close the list while it is null.
        /// </summary>
        private CCTerminalModel _SelectedTerminal;
        public CCTerminalModel SelectedTerminal
        {
            get { return _SelectedTerminal; }
            set
            {
                _SelectedTerminal = value;
                OnPropertyChanged("SelectedTerminal");
            }
        }
        /// <summary>
        /// The IP address a terminal had when ModifyIPAddressTerminal opened the edit panel.
        /// CancelModifyTerminal copies it back onto the ListTerminal entry.
        /// </summary>
        private string BeforceIPAddress { get; set; }
        /// <summary>
        /// The terminal shown in the IP edit panel or in the detail view. SaveModifyTerminal reads
        /// its TerminalIPAddress as the new value.
        /// </summary>
        private CCTerminalModel _CurrentTerminal;
        public CCTerminalModel CurrentTerminal
        {
            get { return _CurrentTerminal; }
            set
            {
                _CurrentTerminal = value;
                OnPropertyChanged("CurrentTerminal");
            }
        }

        private bool _Modify_IPAddress_Terminal_Visible;
        public bool Modify_IPAddress_Terminal_Visible
        {
            get
            {
                return _Modify_IPAddress_Terminal_Visible;
            }
            set
            {
                _Modify_IPAddress_Terminal_Visible = value;
                OnPropertyChanged("Modify_IPAddress_Terminal_Visible");
            }
        }

        private bool _ShowDetail_Terminal_Visible;
        public bool ShowDetail_Terminal_Visible
        {
            get
            {
                return _ShowDetail_Terminal_Visible;
            }
            set
            {
                _ShowDetail_Terminal_Visible = value;
                OnPropertyChanged("ShowDetail_Terminal_Visible");
            }
        }

        /// <summary>
        /// Name and value pairs built by ShowDetailTerminal for the terminal detail view.
        /// </summary>
        private List<ClsInfo> _ListDetailInfo;
        public List<ClsInfo> ListDetailInfo
        {
            get { 
                return    _ListDetailInfo; 
            }
            set
            {
                _ListDetailInfo = value;
                OnPropertyChanged("ListDetailInfo");
            }
        }

        #region Init

        #region Variables Declaration

        /// <summary>
        /// Each getter creates a new Command around the handler on every access, so the commands
        /// hold no state and have no CanExecute check. Handlers guard against double taps with
        /// IsBusy or AppSettings.CheckIsOpened_DoubleClick instead.
        /// </summary>
        public ICommand ItemTapCommand
        {
            get
            {
                return new Command(ItemTap);
            }
        }
        public ICommand SelectPrinterCommand
        {
            get
            {
                return new Command(SelectPrinter);
            }
        }
        public ICommand SelectItemDropdownCommand
        {
            get
            {
                return new Command(SelectItemDropdown);
            }
        }  
        public ICommand SwitchControlToggledCommand
        {
            get
            {
                return new Command(SwitchControlToggled);
            }
        }     
        public ICommand BackCommand
        {
            get
            {
                return new Command(BackAsync);
            }
        }
        public ICommand CloseDropdownCommand
        {
            get
            {
                return new Command(CloseDropdown);
            }
        }
        public ICommand ClosePopupCommand
        {
            get
            {
                return new Command(ClosePopup);
            }
        }
        public ICommand CloseOpenTableCommand
        {
            get
            {
                return new Command(CloseOpenTable);
            }
        }
        public ICommand SelectedTableCommand
        {
            get
            {
                return new Command(SelectedTable);
            }
        }
        public ICommand ClearTableCommand
        {
            get
            {
                return new Command(ClearTable);
            }
        }

        public ICommand SelectTerminalCommand
        {
            get
            {
                return new Command(SelectTerminal);
            }
        }

        public ICommand CloseTerminalCommand
        {
            get
            {
                return new Command(CloseTerminal);
            }
        }
        public ICommand SaveSelectedTerminalCommand
        {
            get
            {
                return new Command(SaveSelectedTerminal);
            }
        }
        public ICommand RefreshListTerminalsCommand
        {
            get
            {
                return new Command(RefreshListTerminals);
            }
        }

        public ICommand ModifyIPAddressTerminalCommand
        {
            get
            {
                return new Command(ModifyIPAddressTerminal);
            }
        }
        public ICommand CancelModifyTerminalCommand
        {
            get
            {
                return new Command(CancelModifyTerminal);
            }
        }
        public ICommand SaveModifyTerminalCommand
        {
            get
            {
                return new Command(SaveModifyTerminal);
            }
        }
        public ICommand BackShowDetailTerminalCommand
        {
            get
            {
                return new Command(BackShowDetailTerminal);
            }
        }
        public ICommand ShowDetailTerminalCommand
        {
            get
            {
                return new Command(ShowDetailTerminal);
            }
        }
        public ICommand PrintTestCommand
        {
            get
            {
                return new Command(PrintTest);
            }
        }
        #endregion

        /// <summary>
        /// Sets the selection colours, takes the login name and workstation from AppSettings,
        /// copies and sorts the tables, and starts InitSettings. Any exception is only logged, so
        /// the screen can open with some of this state missing.
        /// </summary>
        public SettingViewModel(INavigationService navigationService, IDialogService dialogService) : base(navigationService, dialogService)
        {
            _BackgroundColor = Color.FromHex("22b573");
            _TextColor = Color.White;

            try
            {
                configurationService = new ConfigurationService();
                _LoginName = AppSettings.Employee?.EmployeeFirstName;
                Workstation =AppSettings.WorkStation;

                securityService = new SecurityService();
                // Copies only the ID, name, area and unprefixed name of each stored table into a
                // new TableModel, so the colour changes made on this screen stay on these objects.
                Tables = QOrderDBStatic.ListAllTable.Select(o => new TableModel
                {
                    TableID = o.TableID,
                    TableName = o.TableName,
                    AreaID = o.AreaID,
                    TableNameNoPrefix = o.TableNameNoPrefix,
                }).ToList();
                Tables = Utility_Common.SortTableViewModel(Tables);
             
                // InitSettings starts a background thread and returns at once. The table highlight
                // below runs while the rows are still loading.
                InitSettings();

                // Highlights the table whose TableID matches the workstation's. With no match, for
                // example after ClearTable stored Guid.Empty.ToString(), no table is highlighted.
                if (Workstation != null)
                {
                    var table = Tables.FirstOrDefault(o => o.TableID == Workstation.TableID);
                    if (table != null)
                    {
                        table.BackGroundColor = _BackgroundColor;
                        table.TextColor = _TextColor;
                    }
                }


            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("SettingViewModel on SettingViewModel", ex);
            }
        }
        /// <summary>
        /// Adds nothing to the base initialization. All loading is started by the constructor.
        /// </summary>
        public override Task InitializeAsync(object data)
        {
            return base.InitializeAsync(data);
        }
        /// <summary>
        /// Does nothing while IsBusy is true, so a load already in progress is not started twice.
        /// The rows read Workstation fields directly, so Workstation must be set; otherwise the
        /// exception is caught in the thread and logged, and no rows are shown.
        /// </summary>
        void InitSettings()
        {
            try
            {
                if (IsBusy)
                {
                    return;
                }
                // The app name and version are read on the calling thread before the worker
                // starts, and the worker captures them.
                var appName = DependencyService.Get<IAppService>().GetNameOfApp();
                var Version = DependencyService.Get<IAppService>().GetVersionNumber();
                // Loading runs on a background thread because LoadingListTerminal and
                // GetListPrinter are synchronous server calls. Properties that the screen binds to
                // are set through the main thread.
                new System.Threading.Thread(() =>
                {
                    try
                    {
                        // Sets IsBusy before any server call. Setting OpenListTerminal false here
                        // does not reload terminals, because only a true value makes the setter
                        // call LoadingListTerminal.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            IsBusy = true;
                            Modify_IPAddress_Terminal_Visible = false;
                            OpenListTerminal = false;
                        });
                        // Terminals load first because the label of row 14 depends on
                        // ListTerminal. LoadingListTerminal waits for its main-thread assignment,
                        // so the lookup below sees the new list unless that load failed.
                        LoadingListTerminal();
                        // Each row takes its ID, display name, value, element type and section
                        // heading. IDs match list positions 0 to 14, and ItemTap and
                        // SwitchControlToggled find rows by these IDs. Switch rows take their
                        // values from the matching AppSettings flags.
                        var qOrderSettings = new List<SettingModel>
                        {
                            new SettingModel( 0, "Name",appName, ElementType.LABEL, "Device Information"),
                            new SettingModel( 1, "Version",Version , ElementType.LABEL, "Device Information"),
                            new SettingModel( 2, "Workstation Name",Workstation.WorkstationName , ElementType.INPUTEDITOR, "Device Information"),
                            new SettingModel( 3, "Workstation ID", Workstation.WorkstationID, ElementType.LABEL, "Device Information"),
                            new SettingModel( 4, "IP Address",DependencyService.Get<IDeviceService>().GetIpAddress(), ElementType.LABEL, "Device Information"),
                            new SettingModel( 5, "Product ID",string.Format("{0} ({1})",SolroNia.Utility.Utils.ProductID,SolroNia.Utility.Utils.ProductStatus.ToString()), ElementType.LABEL, "Product License"),
                            new SettingModel( 6, "Show “Keep me signed in” (Default:ON)",AppSettings.CheckKeepMeSignIn, ElementType.SWITCHBUTTON, "Configurations"),
                            new SettingModel( 7, "Automatically Scroll To The Next Category (Default:OFF)", AppSettings.ScrollNextCategory, ElementType.SWITCHBUTTON, "Configurations"),
                            new SettingModel( 8, "Send Ticket: Combine Quantity For The Same Items (Default:ON)", AppSettings.AllowCombineSameItem, ElementType.SWITCHBUTTON, "Configurations"),
                            new SettingModel( 9, "Show “Send & Print” button (Default:OFF)", AppSettings.ShowSendAndPrint, ElementType.SWITCHBUTTON, "Configurations"),
                            new SettingModel( 10, "Sort Tables By Alphabetical (Default:OFF)", AppSettings.IsSortedAlphabe, ElementType.SWITCHBUTTON, "Configurations"),
                        };
                        // Row 11 starts with a fixed list of printer names whose values are the
                        // strings "true" or "false". The printer block below replaces this list
                        // with the server's list, unless the printer call fails.
                        qOrderSettings.Add(new SettingModel(11, "Receipt Printer", "", ElementType.POPUP, "Printer"
                           , new List<DropdownModel>
                           {
                           new DropdownModel("Send To OneNote 16","false"),
                           new DropdownModel("Microsoft XPS Document Writer","false"),
                           new DropdownModel("Microsoft Print to PDF","true"),
                           new DropdownModel("Foxit Reader PDF Printer","false"),
                           new DropdownModel("Fax","false"),
                        }));

                        qOrderSettings.Add(new SettingModel(12, "Show Print Receipt (Default:ON)", AppSettings.ShowPrintReceiptAfterCC, ElementType.SWITCHBUTTON, "Payment Configuration"));
                        qOrderSettings.Add(new SettingModel(13, "Show Email Receipt (Default:ON)", AppSettings.ShowEmailReceiptAfterCC, ElementType.SWITCHBUTTON, "Payment Configuration"));

                        // Uses an exact TerminalDetailID comparison. With no list or no match,
                        // terminalInfo is null and row 14 gets the "Pair Terminal" label.
                        var terminalInfo = ListTerminal?.FirstOrDefault(o => o.TerminalDetailID == Workstation.TerminalDetailID);
                        qOrderSettings.Add(new SettingModel(14, UpdateResultNameOfTerminal(terminalInfo), "Pair", ElementType.LISTVIEW, "Credit Card Terminal"));

                        // Stores the freshly built rows in AppSettings and deserializes them
                        // again, which gives a separate set of row objects for the screen. Because
                        // InitSettings rebuilds every row from AppSettings fields, earlier row
                        // values saved in QOrderSettings are overwritten here.
                        AppSettings.QOrderSettings = JsonConvert.SerializeObject(qOrderSettings);
                        var settings = JsonConvert.DeserializeObject<List<SettingModel>>(AppSettings.QOrderSettings);
                        settings.ForEach(el =>
                        {
                            if (el.Type == ElementType.DROPDOWN || el.Type == ElementType.POPUP)
                            {
                                // After the JSON round trip TypeValue is re-parsed from its string
                                // form into List<DropdownModel>. This lets later casts with `as
                                // List<DropdownModel>` in ItemTap and SelectPrinter return the
                                // list instead of null.
                                if(el.TypeValue!=null)
                                    el.TypeValue = JsonConvert.DeserializeObject<List<DropdownModel>>(el.TypeValue.ToString());
                            }
                            try
                            {
                                // Only rows whose Value is the text of a bool parse. For example,
                                // "True" gives IsToggled true, while a label value such as "Pair"
                                // throws and falls to false. Each non-switch row is logged as an
                                // error here on every load.
                                el.IsToggled = bool.Parse(el.Value.ToString());
                            }
                            catch (Exception ex)
                            {
                                el.IsToggled = false;
                                MireTraOderLogger.Error("InitSettings on SettingViewModel", ex);
                            }
                        });

                        // Settings is replaced on the main thread. Bound properties are set there
                        // while the worker thread goes on to the printer call.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            Settings = settings;
                            ShowPrinterReceipt = AppSettings.ShowPrinterReceipt;
                        });

                        #region get printer

                        // Makes SettingsCopy from the same stored JSON, so its rows are separate
                        // objects from those in Settings.
                        SettingsCopy = JsonConvert.DeserializeObject<List<SettingModel>>(AppSettings.QOrderSettings);

                        // Returns the printer list as JSON, or the text of eConnection.ERROR when
                        // the server cannot be reached.
                        var result = securityService.GetListPrinter(Workstation?.WorkstationID);
                        // On a connection error the method returns before the real printer list is
                        // put in, so row 11 keeps the fixed entries added above. IsBusy is set
                        // false through the main thread here.
                        if (result == eConnection.ERROR.ToString())
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                IsBusy = false;
                                _dialogService.ShowDialog(constConnection.CheckServer, "Warning", "OK", eMessage.Warning);
                            });
                            return;
                        }
                        var datasetList =JsonConvert.DeserializeObject<PrinterDatasetModel>(result);
                        List<DropdownModel> dropdownPriter = new List<DropdownModel>();
                        // The "N/A" entry comes first and is marked "True" when the workstation
                        // has no printer name. That matches SelectPrinter, which stores an empty
                        // name when N/A is picked.
                        dropdownPriter.Add(new DropdownModel("N/A", string.IsNullOrEmpty(Workstation?.Printer1Name) ? "True" : "False"));

                        // A null dataset leaves only the N/A entry in the list.
                        if (datasetList != null
                        )
                        {
                            datasetList.Printer.
                            ForEach(el =>
                            {
                                // The printer names are compared without regard to case.
                                // bool.ToString() gives "True" or "False", and the check below lowercases
                                // that before comparing.
                                var dp = new DropdownModel(el.printerName, el.printerName.ToUpper().Equals(Workstation?.Printer1Name?.ToUpper()).ToString());
                                dropdownPriter.Add(dp);
                            });
                        }

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            Settings[11].TypeValue = dropdownPriter;
                            // The row value becomes the label of the first entry marked true. For
                            // example, with Printer1Name "p2" and server printers "P1" and "P2",
                            // the entries are N/A False, P1 False, P2 True, and the value is "P2".
                            // A stored name missing from the server list matches nothing and
                            // leaves the value null.
                            Settings[11].Value = dropdownPriter.FirstOrDefault(o => o.Value.ToLower() == "true")?.Label;
                        });

                        #endregion
                        // Reached only when the printer list was applied. The connection-error
                        // path has already cleared IsBusy and returned.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            IsBusy = false;
                        });
                    }
                    catch (Exception ex)
                    {
                        // Any failure in the worker also clears IsBusy, so the IsBusy guards in
                        // other handlers do not stay closed.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            IsBusy = false;
                        });
                        MireTraOderLogger.Error("InitSettings on SettingViewModel", ex);
                    }
                }) { IsBackground = true }.Start();
            }
            catch (Exception ex)
            {
                // Catches only failures that happen before the worker starts, such as the app
                // service lookups.
                IsBusy = false;
                MireTraOderLogger.Error("InitSettings on SettingViewModel", ex);
            }
        }
        /// <summary>
        /// Fills ListTerminal from the server and marks this workstation's terminal as selected. An
        /// empty response or the ERROR text leaves the current list untouched. Callers run it on
        /// background threads, except when the OpenListTerminal setter runs it.
        /// </summary>
        void LoadingListTerminal()
        {
            try
            {
                var rs = configurationService.GetListTerminal(); 
                if (!string.IsNullOrEmpty(rs))

                {
                    if (rs != eConnection.ERROR.ToString())
                    {
                        RootResult result = JsonConvert.DeserializeObject<RootResult>(rs);
                        if (result != null)
                        {
                            if (result.TerminalDetails != null)
                            {
                                var terminals = new ObservableCollection<CCTerminalModel>(result.TerminalDetails
                                                                                          .Select(
                                                                                          o => new CCTerminalModel
                                                                                          {
                                                                                          MerchantID = o.MerchantID,
                                                                                          TerminalDetailID = o.TerminalDetailID,
                                                                                          SerialNumber = o.SerialNumber,
                                                                                          TerminalIPAddress = o.TerminalIPAddress,
                                                                                          CreatedDate = o.DateCreated,
                                                                                          ModifiedDate = o.LastDateModify,
                                                                                          WorkstationID = o.WorkstationID,
                                                                                          WorkstationName = o.WorkstationName,
                                                                                          }
                                                                                          ).ToList()); ;
                                // The collection is assigned on the main thread, and Wait blocks
                                // this thread until the assignment is done. Code after the call
                                // can then rely on the new list.
                                MainThread.InvokeOnMainThreadAsync(() => { this.ListTerminal = terminals; }).Wait();
                                // Also keeps the raw terminal details in the shared static cache.
                                // SaveModifyTerminal later updates IP addresses in this cache.
                                SolroNia.ObjectStatic.QOrderDBStatic.ListTerminalDetails = result.TerminalDetails;
                            }


                        }
                    }

                }
                // A terminal is marked selected only when both its TerminalDetailID and its
                // WorkstationID match this workstation, ignoring case. After an unpair,
                // TerminalDetailID holds Guid.Empty.ToString() and normally matches nothing.
                if (!string.IsNullOrEmpty(Workstation.TerminalDetailID))
                {
                    var terminalInfo = ListTerminal?.FirstOrDefault(o => o.TerminalDetailID?.ToUpper() == Workstation.TerminalDetailID?.ToUpper()
                    && o.WorkstationID?.ToUpper() == Workstation.WorkstationID?.ToUpper());
                    if (terminalInfo != null)
                        MainThread.InvokeOnMainThreadAsync(() => { terminalInfo.IsSelected = true; }).Wait();
                }
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("LoadingListTerminal() ", ex);
             

            }
        }
        #region Command Event Function

   
        /// <summary>
        /// The argument is the tapped row's ID. Because Find uses Equals on the boxed value, it
        /// must be an int; any other type finds no row. A null row then throws and is only logged.
        /// IsBusy stops a second tap while this one is being handled.
        /// </summary>
        void ItemTap(object obj)
        {
            try
            {
                if (!IsBusy)
                {
                    IsBusy = true;
                    SelectedSetting = Settings.Find(el => el.ID.Equals(obj));

                    switch (SelectedSetting.Type)
                    {
                        case ElementType.DROPDOWN:
                            Dropdown = SelectedSetting.TypeValue as List<DropdownModel>;
                            OpenDropdown = true;
                            break;
                        // The popup gets its own list object, but the DropdownModel items are
                        // shared with the row. The True and False marks that SelectPrinter sets on
                        // the row's list therefore show in both.
                        case ElementType.POPUP:
                            Dropdown = new List<DropdownModel>(SelectedSetting.TypeValue as List<DropdownModel>);
                            OpenPopup = true;
                            break;
                        // Of the rows built in InitSettings, only row 2 has an input type. For
                        // that reason the edited text below is written into
                        // Workstation.WorkstationName.
                        case ElementType.INPUT:
                        case ElementType.INPUTEDITOR:
                            // Pushes the edit popup with the row's name, current value and element
                            // type on a separate thread. This handler returns at once and the edit
                            // result arrives later as a message.
                            new System.Threading.Thread(async () =>
                            {
                                try
                                {
                                    IsBusy = true;
                                    await PopupNavigation.PushAsync(new EditSettingView(SelectedSetting.Name, SelectedSetting.Value.ToString(), SelectedSetting.Type.ToString()), true);
                                    IsBusy = false;
                                }
                                catch (Exception ex)
                                {
                                    MireTraOderLogger.Error("TableTappedAsync on FullServiceViewModel", ex);
                                }
                            }) { IsBackground = true }.Start();
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                try
                                {
                                    // Listens for the "EditSetting" message that carries the
                                    // edited text. The handler unsubscribes after the first
                                    // message, so each tap handles a single edit. If no message
                                    // arrives, the subscription stays in place until one does.
                                    MessagingCenter.Subscribe<string>(this, "EditSetting", (value) =>
                                    {
                                        string stringValue = value;
                                        if (!string.IsNullOrEmpty(stringValue))
                                        {
                                            // Keeps at most 25 characters. For example, a
                                            // 30-character name keeps its first 25, while null or
                                            // empty text is stored unchanged.
                                            if (stringValue.Length > 25)
                                            {
                                                stringValue = stringValue.Substring(0, 25);
                                            }
                                        }

                                        SelectedSetting.Value = stringValue;
                                        Workstation.WorkstationName = Convert.ToString(SelectedSetting.Value);

                                        // The new name is sent to the server with the whole
                                        // workstation and saved in the local settings JSON. Both
                                        // writes run on their own background threads.
                                        UpdateWorkstation();
                                        UpdateSettingToApp();

                                        MessagingCenter.Unsubscribe<string>(this, "EditSetting");
                                    });
                                }
                                catch (Exception ex)
                                {
                                    MireTraOderLogger.Error("TableTappedAsync on FullServiceViewModel", ex);
                                }
                            });
                            break;
                        case ElementType.LISTVIEW:
                            // Only row 14, the terminal row, opens the terminal list. Setting
                            // OpenListTerminal true makes its setter reload terminals from the
                            // server first.
                            if (SelectedSetting.ID.Equals(14))
                            {
                                this.OpenListTerminal = true;

                            }
                            break;
                    }

                  
                       
                       
                    // IsBusy is cleared as soon as the popup or list has been opened, because the
                    // rest of the work is done by other handlers or threads.
                    IsBusy = false;
                }

            }
            catch (Exception ex)
            {
                IsBusy = false;
                MireTraOderLogger.Error("ItemTap on SettingViewModel", ex);
            }
        }
        /// <summary>
        /// Takes the first item added in the selection event and stores its Value, not its Label,
        /// into the row. The settings JSON is then saved. InitSettings builds no DROPDOWN row, so
        /// this applies only to rows of that type added elsewhere.
        /// </summary>
        public void SelectItemDropdown(object obj)
        {
            try
            {
                SelectedSetting.Value = (((obj as ItemSelectionChangedEventArgs).AddedItems)[0] as DropdownModel).Value;
                OpenDropdown = false;

                UpdateSettingToApp();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("SelectItemDropdown on SettingViewModel", ex);
            }
        }
        /// <summary>
        /// Accepts either a DropdownModel or the list's selection event and stores the printer
        /// label as the row value. "N/A" clears Printer1Name, which InitSettings later shows again
        /// as the N/A entry.
        /// </summary>
        public void SelectPrinter(object obj)
        {
            try
            {
                if (obj is DropdownModel)
                {
                    SelectedSetting.Value = (obj as DropdownModel).Label;
                }
                else
                {
                    SelectedSetting.Value = (((obj as ItemSelectionChangedEventArgs).AddedItems)[0] as DropdownModel).Label;
                }

                if (SelectedSetting.Value.ToString() == "N/A")
                {
                    Workstation.Printer1Name = "";
                }
                else
                {
                    Workstation.Printer1Name = SelectedSetting.Value.ToString();
                }

                (SelectedSetting.TypeValue as List<DropdownModel>).ForEach(el =>
                {
                    if (el.Label.Equals(SelectedSetting.Value))
                        el.Value = "True";
                    else
                        el.Value = "False";
                });
                // Only the workstation is sent to the server here. The settings JSON is not saved
                // by this handler.
                UpdateWorkstation();

            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("SelectPrinter on SettingViewModel", ex);
            }
        }

        /// <summary>
        /// Asks the server to unpair the terminal from the given workstation on a background
        /// thread. The caller gets no result, and any failure is only logged.
        /// </summary>
        void UpdateWorkstationUnPair(string workstationId)
        {
            new System.Threading.Thread(() =>
            {
                try
                {
                    configurationService.UpdateWorkstationUnPairForSOrder(workstationId);

                }
                catch (Exception ex)
                {

                    MireTraOderLogger.Error("UpdateWorkstationUnPair on SettingViewModel", ex);
                }
            }) { IsBackground = true }.Start();
        }
        /// <summary>
        /// Sends the whole Workstation object to the server on a background thread. The thread
        /// reads Workstation when it runs, so changes made after this call but before the thread
        /// starts can be included. Failures are only logged.
        /// </summary>
        void UpdateWorkstation()
        {
            new System.Threading.Thread(() =>
            {
                try
                {
                    securityService.UpdateWorkStationForQOrder(Workstation);

                }
                catch (Exception ex)
                {
                    
                    MireTraOderLogger.Error("UpdateWorkstation on SettingViewModel", ex);
                }
            }) { IsBackground = true }.Start();
        }
        /// <summary>
        /// The argument is a Label whose Text holds the row ID. For example, Text "8" finds row 8
        /// and sets AppSettings.AllowCombineSameItem. Non-numeric text throws FormatException,
        /// which is logged, and nothing changes.
        /// </summary>
        void SwitchControlToggled(object obj)
        {
            try
            {
                var currentElement = Settings?.Find(o => o.ID == int.Parse((obj as Label).Text));
                if (currentElement == null) return;

                // Copies the switch state into Value, so the JSON saved by UpdateSettingToApp
                // keeps the new on or off value.
                currentElement.Value = currentElement.IsToggled;

                var currentElementCopy = SettingsCopy?.Find(o => o.ID == int.Parse((obj as Label).Text));
                if (currentElementCopy != null)
                    currentElementCopy.Value = currentElementCopy.IsToggled;

                // The settings JSON is saved on another thread before the AppSettings flag below
                // changes. The saved rows and the flags can therefore be written in either order.
                UpdateSettingToApp();
                // IDs 6 to 10, 12 and 13 match the AppSettings flags that InitSettings reads into
                // these switch rows. Any other ID only updates the row and the saved JSON.
                switch (int.Parse((obj as Label).Text))
                {
                    case 6:
                        AppSettings.CheckKeepMeSignIn = currentElement.IsToggled;
                        break;
                    case 7:
                        AppSettings.ScrollNextCategory = currentElement.IsToggled;
                        break;
                    case 8:
                        AppSettings.AllowCombineSameItem = currentElement.IsToggled;
                        break;
                    case 9:
                        AppSettings.ShowSendAndPrint = currentElement.IsToggled;
                        break;
                    case 10:
                        AppSettings.IsSortedAlphabe= currentElement.IsToggled;
                        break;
                    case 12:
                        AppSettings.ShowPrintReceiptAfterCC = currentElement.IsToggled;
                        break;
                    case 13:
                        AppSettings.ShowEmailReceiptAfterCC = currentElement.IsToggled;
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("SwitchControlToggled on SettingViewModel", ex);
            }
        }

        /// <summary>
        /// Serializes the whole Settings list into AppSettings.QOrderSettings on a background
        /// thread. The next InitSettings overwrites this string with rows rebuilt from AppSettings
        /// fields.
        /// </summary>
        void UpdateSettingToApp()
        {
            new System.Threading.Thread(() =>
            {
                try
                {
                    AppSettings.QOrderSettings = JsonConvert.SerializeObject(this.Settings);

                }
                catch (Exception ex)
                {
                    MireTraOderLogger.Error("UpdateSettingToApp on SettingViewModel", ex);
                }
            }) { IsBackground = true }.Start();
        }
        /// <summary>
        /// Ignores the tap while busy or on a double click. Unless "Keep me signed in" is on, it
        /// clears the token, employee and remember-me flag before navigating back, so the user has
        /// to sign in again.
        /// </summary>
        async void BackAsync(object obj)
        {
            if (IsBusy)
            {
                return;
            }
            if (AppSettings.CheckIsOpened_DoubleClick())
            {
                return;
            }

            if (!AppSettings.CheckKeepMeSignIn)
            {
                AppSettings.OAuth_Token = null;
                AppSettings.Employee = null;
                AppSettings.RememberMe = false;
            }
            await _navigationService.NavigateBackAsync();
        }
        void CloseDropdown(object obj)
        {
            OpenDropdown = false;
        }
        void ClosePopup(object obj)
        {
            OpenPopup = false;
        }
        /// <summary>
        /// Handles three cases. A null or non-table argument clears the link. Tapping the
        /// highlighted table also clears it, so the tap works as a toggle. Any other table becomes
        /// the only highlighted one and its ID is stored. Each case ends by closing the table view
        /// and saving the workstation and settings.
        /// </summary>
        void SelectedTable(object obj)
        {
            try
            {
                if (obj != null)
                {
                    var table = obj as TableModel;
                    if (table == null)
                    {
                        SelectedSetting.Value = "Select the table";
                        Workstation.TableID = Guid.Empty.ToString();
                        // All is used only to visit every table. Its lambda always returns true,
                        // because All stops at the first false and would otherwise skip the rest.
                        Tables.All(o =>
                        {
                            o.BackGroundColor = Color.Transparent;
                            o.TextColor = Color.Black;
                            return true;
                        });
                    }
                    else if (table.BackGroundColor == _BackgroundColor)
                    {
                        table.BackGroundColor = Color.Transparent;
                        table.TextColor = Color.Black;
                        SelectedSetting.Value = "Select the table";
                        Workstation.TableID = Guid.Empty.ToString();
                        Tables.All(o =>
                        {
                            o.BackGroundColor = Color.Transparent;
                            o.TextColor = Color.Black;
                            return true;
                        });
                    }
                    else
                    {
                        Tables.All(o =>
                        {
                            o.BackGroundColor = Color.Transparent;
                            o.TextColor = Color.Black;
                            return true;
                        });
                        table.BackGroundColor = _BackgroundColor;
                        table.TextColor = _TextColor;
                        SelectedSetting.Value = table.TableName;
                        Workstation.TableID = table.TableID;
                    }
                }
                else
                {
                    SelectedSetting.Value = "Select the table";
                    Workstation.TableID = Guid.Empty.ToString();
                    Tables.All(o =>
                    {
                        o.BackGroundColor = Color.Transparent;
                        o.TextColor = Color.Black;
                        return true;
                    });
                }

                OpenTable = false;
            
                UpdateWorkstation();
                UpdateSettingToApp();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("SelectedTable on SettingViewModel", ex);
            }
        }
        void CloseOpenTable(object obj)
        {
            OpenTable = false;
        }
        /// <summary>
        /// Clears the table link the same way as the clearing cases of SelectedTable. It also
        /// resets TableSelectedItem, so the list shows no selected item.
        /// </summary>
        void ClearTable(object obj)
        {
            try
            {
                SelectedSetting.Value = "Select the table";
                Workstation.TableID = Guid.Empty.ToString();
                Tables.All(o =>
                {
                    o.BackGroundColor = Color.Transparent;
                    o.TextColor = Color.Black;
                    return true;
                });

                OpenTable = false;

              
                UpdateWorkstation();
                UpdateSettingToApp();
                TableSelectedItem = null;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("ClearTable on SettingViewModel", ex);
            }
        }
        /// <summary>
        /// Changes pairing only locally; nothing is saved until SaveSelectedTerminal. Tapping the
        /// selected terminal unpairs it. A terminal paired to another workstation triggers the
        /// force-pair prompt instead. Any free terminal is paired after this workstation's current
        /// pairing is cleared.
        /// </summary>
        void SelectTerminal(object obj)
        {
            try
            {

                if (obj != null)
                {
                    var terminalModel = obj as CCTerminalModel;

                    if (terminalModel.IsSelected)
                    {
                        terminalModel.IsSelected = false;
                        terminalModel.WorkstationID = string.Empty;
                        terminalModel.WorkstationName = string.Empty;
                    }
                    else
                    {

                        if (!string.IsNullOrEmpty(terminalModel.WorkstationName))
                        {
                            string terminalNotPaired = $"Terminal S/N:{terminalModel.SerialNumber} is already paired to {terminalModel.WorkstationName}. \n Please go to {terminalModel.WorkstationName} to unpair it or tap Forced to force pairing your Workstation";
                            // The prompt is not awaited, so this method returns at once. If the
                            // user picks Forced, the prompt pairs and saves on its own.
                            ShowAlertTerminalIsPaired(terminalModel, terminalNotPaired);
                            return;
                        }

                        // Clears every list entry paired to this workstation, ignoring case. For
                        // example, if terminal A is paired here and the user taps a free terminal
                        // B, A loses its pairing and B becomes SelectedTerminal.
                        foreach (var item in ListTerminal)
                        {
                            if (item.WorkstationID?.ToUpper() == Workstation.WorkstationID?.ToUpper())
                            {
                                item.IsSelected = false;
                                item.WorkstationID = string.Empty;
                                item.WorkstationName = string.Empty;
                            }
                        }

                        terminalModel.IsSelected = true;
                        terminalModel.WorkstationID = Workstation?.WorkstationID;
                        terminalModel.WorkstationName = Workstation?.WorkstationName;
                    }
                    SelectedTerminal = terminalModel;
                }


            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("SelectTerminal on SettingViewModel", ex);
            }
        }
        /// <summary>
        /// On Forced, asks the server to unpair the terminal from its current workstation, repeats
        /// the local pairing steps of SelectTerminal and saves at once with isForced set. On
        /// Cancel, nothing changes.
        /// </summary>
        async Task ShowAlertTerminalIsPaired(CCTerminalModel terminalModel, string message)
        {
            try
            {
                var confirm = await _dialogService.ShowConfirmAsync(message, "Unable To Pair", "Forced", "Cancel", eMessage.Warning);

                if (confirm)
                {
                    string workstationId = terminalModel.WorkstationID;
                    if (!string.IsNullOrEmpty(workstationId))
                    {
                        UpdateWorkstationUnPair(workstationId);
                    }
                    foreach (var item in ListTerminal)
                    {
                        if (item.WorkstationID?.ToUpper() == Workstation.WorkstationID?.ToUpper())
                        {
                            item.IsSelected = false;
                            item.WorkstationID = string.Empty;
                            item.WorkstationName = string.Empty;
                        }
                    }

                    terminalModel.IsSelected = true;
                    terminalModel.WorkstationID = Workstation?.WorkstationID;
                    terminalModel.WorkstationName = Workstation?.WorkstationName;
                    SelectedTerminal = terminalModel;

                    isForced = true;
                    SaveSelectedTerminal();
                }
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("ShowAlertTerminalIsPaired() on SettingViewModel", ex);
            }
        }
        /// <summary>
        /// While a pairing change is pending, the confirmation is started without being awaited.
        /// Without a pending change the list simply closes.
        /// </summary>
        void CloseTerminal(object obj)
        {
            try
            {
                if (IsBusy)
                {
                    return;
                }
                if (AppSettings.CheckIsOpened_DoubleClick())
                {
                    return;
                }

                if (SelectedTerminal != null)
                    ConfirmTerminalAsync();
                else
                    OpenListTerminal = false;
            }
            catch (Exception ex)
            {

                MireTraOderLogger.Error("CloseTerminal on SettingViewModel", ex);
            }
        }
        /// <summary>
        /// On OK, the pending terminal is dropped and the list closes. The local pairing flags
        /// changed in SelectTerminal stay on the list items until the next opening reloads
        /// ListTerminal.
        /// </summary>
        async Task ConfirmTerminalAsync()
        {

            var confirm = await _dialogService.ShowConfirmAsync("Do you want to cancel this change?", "Warning", "OK", "Cancel", eMessage.Information);

            if (confirm)
            {
                SelectedTerminal = null;
                OpenListTerminal = false;
            }

        }

        /// <summary>
        /// Reloads terminals on a background thread and drops any pending SelectedTerminal.
        /// SaveSelectedTerminal clears IsBusy right before calling this, so the IsBusy guard lets
        /// that call through.
        /// </summary>
        void RefreshListTerminals(object obj)
        {
            try
            {
                if (IsBusy)
                {
                    return;
                }
                if (AppSettings.CheckIsOpened_DoubleClick())
                {
                    return;
                }

                IsBusy = true;
                new System.Threading.Thread(() =>
                {

                    try
                    {
                        LoadingListTerminal();




                        SelectedTerminal = null;



                    }
                    catch (Exception ex)
                    {
                        MireTraOderLogger.Error("UpdateWorkstation on SettingViewModel", ex);
                    }

                    // IsBusy is cleared on the main thread after the reload, including after a
                    // failed one.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                      IsBusy = false;
                    });
                }) { IsBackground = true }.Start();



            }
            catch (Exception ex)
            {

                MireTraOderLogger.Error("RefreshListTerminals() on SettingViewModel", ex);

            }
        }

        /// <summary>
        /// Saves the pending pairing or unpairing of SelectedTerminal on a background thread. Its
        /// IsSelected flag tells the server which action to take, and isForced allows taking a
        /// terminal from another workstation. With no pending terminal the list just closes.
        /// </summary>
        void SaveSelectedTerminal()
        {
            try
            {
                if (IsBusy)
                {
                    return;
                }
                if (AppSettings.CheckIsOpened_DoubleClick())
                {
                    return;
                }

                if (SelectedTerminal != null)
                {
                    this.IsBusy = true;

                    new System.Threading.Thread(() =>
                    {

                        try
                        {
                            // The call's return value is used directly as the JSON response, which
                            // is read into RootResult below.
                            var dataUpdatedTerminal = configurationService.SaveSelectedTerminalAsync(new TerminalDetails { TerminalDetailID = SelectedTerminal.TerminalDetailID
                                                                                                        , WorkstationName = SelectedTerminal.WorkstationName
                                                                                                        , WorkstationID = SelectedTerminal.WorkstationID
                                }, Workstation, isForced, SelectedTerminal.IsSelected);
                           var result = JsonConvert.DeserializeObject<RootResult>(dataUpdatedTerminal);

                            if(result?.ERROR_TABLE != null)
                            {
                                // A "TerminalIsPaired" error shows the server's message and
                                // reloads the list, so the screen shows the terminal's real
                                // pairing.
                                if(result?.ERROR_TABLE[0]?.ErrorCode == "TerminalIsPaired")
                                {
                                    IsBusy = false;
                                    _dialogService.ShowDialog(result.ERROR_TABLE[0].ErrorMessage, "Unable To Pair", "OK", eMessage.Warning);
                                    isForced = false;
                                    // load to get new state of terminal
                                    RefreshListTerminals(null);
                                    return;
                                }
                            }


                            // A missing result, or a result without terminal details or without a
                            // TerminalDetailID, counts as a failure. In that case the workstation
                            // is left unchanged.
                            if (result == null || result.TerminalDetails == null 
                                                || result.TerminalDetails.Count == 0 || string.IsNullOrEmpty(result.TerminalDetails[0].TerminalDetailID))
                            {

                                IsBusy = false;
                                _dialogService.ShowDialog("An error occurred while processing your request. \n Please refresh page and try again later", "Error", "OK", eMessage.Error);
                                isForced = false;

                                return;
                            }

                            if (SelectedTerminal.IsSelected)
                            {
                                Workstation.TerminalDetailID = SelectedTerminal?.TerminalDetailID;
                                Workstation.MerchantID = SelectedTerminal?.MerchantID;
                                Workstation.SerialNumber = SelectedTerminal?.SerialNumber;
                            }
                            else
                            {
                                // An unpair stores Guid.Empty.ToString() as TerminalDetailID and
                                // clears merchant and serial. SelectedTerminal is set to null so
                                // that the row label below becomes "Pair Terminal".
                                Workstation.TerminalDetailID = Guid.Empty.ToString();
                                Workstation.MerchantID = string.Empty;
                                Workstation.SerialNumber = string.Empty;
                                SelectedTerminal = null;
                            }
                            // SelectedSetting is row 14 here, because ItemTap set it when the
                            // terminal list was opened. The label shows the new serial number and
                            // IP address, or "Pair Terminal".
                            SelectedSetting.Name = UpdateResultNameOfTerminal(SelectedTerminal);
                            Workstation.IsCredit = false;
                            Workstation.TerminalIPAddress = SelectedTerminal?.TerminalIPAddress;

                            // The updated workstation is sent to the server, and InitTerminalInfo
                            // is then called on AppSettings.
                            UpdateWorkstation();
                            AppSettings.InitTerminalInfo();
                            IsBusy = false;
                            _dialogService.ShowToast("Success!!!");
                            OpenListTerminal = false;
                            SelectedTerminal = null;
                            // unforced
                            isForced = false;


                        }
                        catch (Exception ex)
                        {
                            IsBusy = false;
                            _dialogService.ShowDialog("An error occurred while processing your request. \n Please refresh page and try again later", "Error", "OK", eMessage.Error);
                            MireTraOderLogger.Error("updateTerminalThread on SettingViewModel", ex);
                        }

                        // The early returns leave the thread's lambda before this point. It
                        // therefore runs only after a success or an exception, and closes the list
                        // on the main thread.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            IsBusy = false;
                            OpenListTerminal = false;
                        });
                    }) { IsBackground = true }.Start();
                }
                else
                    OpenListTerminal = false;
            }
            catch (Exception ex)
            {

                MireTraOderLogger.Error("SaveSelectedTerminal() on SettingViewModel", ex);
            }
        }

        /// <summary>
        /// Hides the terminal list, shows the IP edit panel for the given terminal and remembers
        /// its current address so that Cancel can restore it. A null argument does nothing, and a
        /// non-terminal argument shows an error.
        /// </summary>
        void ModifyIPAddressTerminal(object obj)
        {
            try
            {
                if (obj != null)
                {
                    var terminalModel = obj as CCTerminalModel;
                    if (terminalModel == null)
                    {
                        _dialogService.ShowDialog("Cannot get terminal", "Error", "OK", eMessage.Error);
                        return;
                    }


                    OpenListTerminal = false;
                    Modify_IPAddress_Terminal_Visible = true;
                    CurrentTerminal = terminalModel;
                    BeforceIPAddress = terminalModel?.TerminalIPAddress;

                }
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("ModifyIPAddressTerminal on SettingViewModel", ex);
            }
        }
        /// <summary>
        /// Runs on the calling thread and rejects a blank IP address. After a successful server
        /// update it returns to the terminal list. Because the OpenListTerminal setter reloads that
        /// list, it then shows the server's stored addresses.
        /// </summary>
        void SaveModifyTerminal(object obj)
        {

            try
            {
                if (string.IsNullOrEmpty(CurrentTerminal.TerminalIPAddress))
                {

                    _dialogService.ShowDialog("IP Address is not blank.", "Warning", "OK", eMessage.Warning);

                    return;
                }

                var updatedTerminal = configurationService.UpdateTerminalDetails(new TerminalDetails { TerminalDetailID = CurrentTerminal.TerminalDetailID
                    , TerminalIPAddress = CurrentTerminal.TerminalIPAddress
                });


                // An empty response or the ERROR text counts as a failure: the edit panel stays
                // open and an error is shown.
                if (!string.IsNullOrEmpty(updatedTerminal) && updatedTerminal != eConnection.ERROR.ToString())
                {

                    // Updates the stored transaction details for the new address in the
                    // background, and the result is not used. The terminal's SerialNumber is
                    // passed as the first argument.
                    Task.Run(async () => {
                        var updatedHistory = await Task_UpdateIPAddressTransactionDetail(CurrentTerminal.SerialNumber, CurrentTerminal.TerminalIPAddress);
                    });

                    Modify_IPAddress_Terminal_Visible = false;
                    OpenListTerminal = true;

                    // Only the row 14 label of this workstation's own terminal changes. Editing
                    // another terminal's address leaves the label as it is.
                    if (CurrentTerminal.TerminalDetailID?.ToUpper() == Workstation.TerminalDetailID?.ToUpper())
                    {
                        SelectedSetting.Name = UpdateResultNameOfTerminal(CurrentTerminal);
                    }

                    // Updates the address in the static terminal cache, ignoring case in the ID
                    // match, and then calls AppSettings.InitTerminalInfo.
                    var selectedTerminal = QOrderDBStatic.ListTerminalDetails?.Find(o => o.TerminalDetailID?.ToUpper() == CurrentTerminal.TerminalDetailID?.ToUpper());
                    if (selectedTerminal != null)
                    {
                        selectedTerminal.TerminalIPAddress = CurrentTerminal.TerminalIPAddress;
                        AppSettings.InitTerminalInfo();
                    }

                }

                else
                {
                    _dialogService.ShowDialog("Unable to save terminal IP address", "Error", "OK", eMessage.Error);
                }

            }
            catch (Exception ex)
            {

                MireTraOderLogger.Error("SaveModifyTerminal on SettingViewModel", ex);
            }
        }
        /// <summary>
        /// Restores the remembered IP onto the ListTerminal entry with the same TerminalDetailID,
        /// then closes the edit panel and reopens the list. Reopening reloads the list from the
        /// server.
        /// </summary>
        void CancelModifyTerminal(object obj)
        {
            try
            {
                if (CurrentTerminal != null)
                {
                    var terminal = ListTerminal.FirstOrDefault(o => o.TerminalDetailID?.ToUpper() == CurrentTerminal.TerminalDetailID?.ToUpper());
                    if (terminal != null)
                    {
                        terminal.TerminalIPAddress = this.BeforceIPAddress;
                        this.BeforceIPAddress = string.Empty;
                    }
                }

                CurrentTerminal = null;
                Modify_IPAddress_Terminal_Visible = false;
                OpenListTerminal = true;
            }
            catch (Exception ex)
            {

                MireTraOderLogger.Error("CancelModifyTerminal on SettingViewModel", ex);
              
            }
        }
        /// <summary>
        /// Builds name and value rows from the terminal and the fee settings, then shows the detail
        /// view. Fees use the "n2" format plus a percent sign, so 3.5 shows as "3.50%" with the
        /// current culture's separators. The two flags show as Yes or No.
        /// </summary>
        void ShowDetailTerminal(object obj)
        {
            try
            {
                var terminalModel = obj as CCTerminalModel;
                if (terminalModel == null)
                {
                    _dialogService.ShowDialog("Cannot get terminal", "Error", "OK", eMessage.Error);
                    return;

                }
               
                CurrentTerminal = terminalModel;

     
                var listDetailInfo = new List<ClsInfo>
                        {
                            new ClsInfo { 
                                Name="IP Address", Value=    CurrentTerminal.TerminalIPAddress
                            },
                            new ClsInfo {
                                Name="Serial #", Value= CurrentTerminal.SerialNumber
                            },
                            new ClsInfo {
                                Name="Merchant ID", Value=  CurrentTerminal.MerchantID
                            },
                            new ClsInfo {
                                Name="Custom Fee Label", Value=  AppSettings.SVCFeeLable
                            },
                            new ClsInfo {
                                Name="Custom Fee", Value= ( AppSettings.SVCFee.ToString("n2")+ "%")
                            },
                            new ClsInfo {
                                Name="Cash Discount", Value= ( AppSettings.CashDiscount.ToString("n2")+ "%")
                            },
                            new ClsInfo {
                                Name="Merchant Fee Label", Value= AppSettings.MerchantFeeLable
                            },
                            new ClsInfo {
                                Name="Merchant Fee", Value= AppSettings.MerchantFee.ToString("n2")+ "%"
                            },
                            new ClsInfo {
                                Name="Deposit Amount Label", Value= AppSettings.DepositAmountLabel
                            },
                            new ClsInfo {
                                Name="Use Deposit Amount For All Credit Card Report (Apply For Surcharge Only)", Value= ( AppSettings.IsShowSVCFeeAndMerChantFeeInReport?"Yes":"No")
                            },
                            new ClsInfo {
                                Name="Apply Custom Fee For Tip Suggestions", Value= ( AppSettings.UsingTipInLine?"Yes":"No")
                            },
                        
                        };

                ListDetailInfo = listDetailInfo;
                ShowDetail_Terminal_Visible = true;
            }
            catch (Exception ex)
            {
                ShowDetail_Terminal_Visible = false;
                MireTraOderLogger.Error("ShowDetailTerminal on SettingViewModel", ex);
            }
        }

        void BackShowDetailTerminal(object obj)
        {
            ShowDetail_Terminal_Visible = false;
        }
        /// <summary>
        /// Sends the chosen printer's label to the printer test. A null argument does nothing, and
        /// a non-printer argument shows an error.
        /// </summary>
        async void PrintTest(object obj)
        {
            try
            {
                if (obj != null)
                {
                    var printer = obj as DropdownModel;
                    if (printer == null)
                    {
                        _dialogService.ShowDialog("Cannot get Printer", "Error", "OK", eMessage.Error);
                        return;

                    }

                    configurationService.PrinterTest(printer.Label);
                }
            }
            catch (Exception ex)
            {

                MireTraOderLogger.Error("PrintTest(object obj) on SettingViewModel", ex);
            }


        }

        /// <summary>
        /// Wraps the two values in a DataSet with one table of two string columns and one row, and
        /// serializes it to JSON. It then sends that JSON under the "Merchant" package and the
        /// named store to the payment service. On an exception it logs and returns an empty string.
        /// </summary>
        private async Task<string> Task_UpdateIPAddressTransactionDetail(string MerchantID,string IPAddress)
        {
            try
            {
                var dataSet = new System.Data.DataSet();

                var ipTable = new System.Data.DataTable();
                ipTable.Columns.Add("MerchantID", typeof(string));
                ipTable.Columns.Add("IpAddress", typeof(string));
                ipTable.Rows.Add(MerchantID, IPAddress);
                dataSet.Tables.Add(ipTable);

                var package = "Merchant";
                var storeName = "UpdateIPAddressForTransactionDetail";
                var data = JsonConvert.SerializeObject(dataSet);

                return await DependencyService.Get<SolroNia.Contracts.Base.IRequestPaymentService>().ProcessRequestForQOrder(package,
                                                                storeName,
                                                                data);


            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("Task_UpdateIPAddressTransactionDetail", ex);
                return string.Empty;
            }
        }
        /// <summary>
        /// Builds the terminal row's label. Null gives "Pair Terminal"; otherwise the label shows
        /// "Paired Terminal" with "S/N:" and the serial number and "IP:" and the address, separated
        /// by fixed runs of spaces.
        /// </summary>
        public string UpdateResultNameOfTerminal(CCTerminalModel model)
        {
            try
            {
                string nameTerminal = "Pair Terminal";
                if (model != null)
                {
                    nameTerminal = $"Paired Terminal               S/N:{model.SerialNumber}     IP:{model.TerminalIPAddress}";
                }


                return nameTerminal;
            }
            catch (Exception ex)
            {

                MireTraOderLogger.Error("UpdateResultNameOfTerminal(CCTerminalModel model) ", ex);
                return string.Empty;
            }


        }
        #endregion
        #endregion
    }
}
