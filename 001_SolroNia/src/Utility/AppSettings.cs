/*
 * Holds the app's global state as static members. Some values persist through the platform
 * settings store: the Settings plugin for most of them, and Xamarin.Essentials Preferences for the
 * store ID. Session, employee, workstation and configuration values live only in memory. Startup
 * runs through InitApplication, which registers dependencies and loads the local database. It then
 * calls GetDataFirst to resolve this device's workstation, parse the server configuration into the
 * fee, tip and label properties, build the feature list and terminal info, and finally starts
 * navigation. AutoLoginAgain and InitAgainWorkstaion later refresh login and workstation state in
 * place, and every caller shares the same static values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Globalization;
using Plugin.Settings.Abstractions;
using Xamarin.Essentials;
using SolroNia.DatasetModels;
using SolroNia.ObjectStatic;
using Newtonsoft.Json;
using Xamarin.Forms;
using SolroNia.Services.Data;
using SolroNia.Contracts.Data;
using SolroNia.Contracts.General;
using SolroNia.Bootstrap;
using SolroNia.Utility.Logs;
using SolroNia.Model;
using SolroNia.Model.RootObject;
using SolroNia.Database.Helpers;
using SolroNia.Utility.Common;
using SolroNia.Models;

namespace SolroNia.Utility
{
    public static class AppSettings
    {
        /// <summary>
        /// Resolved on each access, so every persisted property below reads and writes through the
        /// current settings store. Values written through it survive app restarts, unlike the plain
        /// static properties.
        /// </summary>
        private static ISettings Settings => Plugin.Settings.CrossSettings.Current;

        public static readonly int Version = 3;
        public static readonly string VersionPOS = "11.16.2020";
        public static int BraroLioSOrderVersion { get; set; } = 1;
        public static int BraroLioSOrderVersionLabel { get; set; }

        /// <summary>
        /// Read and written through Xamarin.Essentials Preferences rather than the Settings plugin
        /// used by the other persisted properties. An unset key reads back as an empty string, not
        /// null.
        /// </summary>
        public static string CurrentStoreId
        {
            get
            {
                return Preferences.Get("CurrentStoreId", string.Empty);
            }
            set
            {
                Preferences.Set("CurrentStoreId", value);
            }
        }

        /// <summary>
        /// These paired private properties and public wrappers only pass values through and exist
        /// only in process memory. Session, employee and workstation values are therefore gone
        /// after a restart until login and GetDataFirst set them again.
        /// </summary>
        private static string _OAuth_TokenOverride { get; set; }
        public static string OAuth_TokenOverride
        {
            get { return _OAuth_TokenOverride; }
            set { _OAuth_TokenOverride = value; }
        }

        private static string _OAuth_Token { get; set; }
        public static string OAuth_Token
        {
            get { return _OAuth_Token; }
            set { _OAuth_Token = value; }
        }

        /// <summary>
        /// Dùng để thay ID Máy khi cần
        /// </summary>
        private static WorkstationModel _WorkStation { get; set; }
        /// <summary>
        /// Set from the first workstation row returned by the service in GetDataFirst and
        /// InitAgainWorkstaion. GetWorkstation and InitTerminalInfo read it, and they yield nulls
        /// or skip their work while it is null.
        /// </summary>
        public static WorkstationModel WorkStation
        {
            get { return _WorkStation; }
            set { _WorkStation = value; }
        }

        private static List<WorkstationModel> _ListWorkStations { get; set; }
        public static List<WorkstationModel> ListWorkStations
        {
            get { return _ListWorkStations; }
            set { _ListWorkStations = value; }
        }

        private static EmployeeModel _EmployeeOverride { get; set; }
        public static EmployeeModel EmployeeOverride
        {
            get { return _EmployeeOverride; }
            set { _EmployeeOverride = value; }
        }

        private static EmployeeModel _Employee { get; set; }
        public static EmployeeModel Employee
        {
            get { return _Employee; }
            set { _Employee = value; }
        }

        private static LoginDatasetModel _loginDatasetModel { get; set; }
        public static LoginDatasetModel loginDatasetModel
        {
            get { return _loginDatasetModel; }
            set { _loginDatasetModel = value; }
        }

        private static LoginDatasetModel _loginOverrideDatasetModel { get; set; }
        public static LoginDatasetModel loginOverrideDatasetModel
        {
            get { return _loginOverrideDatasetModel; }
            set { _loginOverrideDatasetModel = value; }
        }

        private static EmployeeModel _SelfOrder { get; set; }
        public static EmployeeModel SelfOrder
        {
            get { return _SelfOrder; }
            set { _SelfOrder = value; }
        }

        /// <summary>
        /// Persisted flag that reads false until a value is stored.
        /// </summary>
        public static bool RememberMe
        {
            get
            {
                return Settings.GetValueOrDefault(nameof(RememberMe), false);
            }
            set
            {
                Settings.AddOrUpdateValue(nameof(RememberMe), value);
            }
        }

        /// <summary>
        /// The setters are internal, so only code in this assembly can change the current user name
        /// and ID.
        /// </summary>
        public static string CurrentUser { get; internal set; }

        public static string CurrentUserId { get; internal set; }

        /// <summary>
        /// Persisted address that reads null when never stored, unlike CurrentStoreId, which reads
        /// empty.
        /// </summary>
        public static string POSServiceAddress
        {
            get
            {
                return Settings.GetValueOrDefault(nameof(POSServiceAddress), (string)null);
            }
            set
            {
                Settings.AddOrUpdateValue(nameof(POSServiceAddress), value);
            }
        }

        public static string Store
        {
            get
            {
                return Settings.GetValueOrDefault(nameof(Store), (string)null);
            }
            set
            {
                Settings.AddOrUpdateValue(nameof(Store), value);
            }
        }

        public static StoreModel StoreCurrent { get; set; }

        private static decimal _SpecialItemPrice { get; set; }
        public static decimal SpecialItemPrice
        {
            get { return _SpecialItemPrice; }
            set { _SpecialItemPrice = value; }
        }

        private static string _SpecialItemName { get; set; }
        public static string SpecialItemName
        {
            get { return _SpecialItemName; }
            set { _SpecialItemName = value; }
        }

        public static string BaseUrl = "http://qorder.example/BraroLioReward";
        /// <summary>
        /// The {0} in these service templates sits in the host slot of the URL, so it must be
        /// filled with a host or host:port through string.Format before the URL can be used.
        /// </summary>
        public static string UrlService = @"http://{0}/QOrderConnectorService/Service.asmx";
        public static string UrlPOSService = @"http://{0}/BraroLioService/Service.asmx";
        public static string UrlPaymentService = @"http://{0}/BraroLioPaymentService/PaymentService.asmx";
        /// <summary>
        /// Persisted root of every derived URL in this class: the image folders, the transfer
        /// message service and the payment address. GetDataFirst clears it to empty when the
        /// workstation check returns ERROR, which makes later GetDataFirst calls return early.
        /// </summary>
        public static string QOrderServiceAddress
        {
            get
            {
                return Settings.GetValueOrDefault(nameof(QOrderServiceAddress), (string)null);
            }
            set
            {
                Settings.AddOrUpdateValue(nameof(QOrderServiceAddress), value);
            }
        }
        public static string QOrderSettings
        {
            get
            {
                return Settings.GetValueOrDefault(nameof(QOrderSettings), (string)null);
            }
            set
            {
                Settings.AddOrUpdateValue(nameof(QOrderSettings), value);
            }
        }
        /// <summary>
        /// Reads true on a fresh install until false is stored.
        /// </summary>
        public static bool ShowPrinterReceipt
        {
            get
            {
                return Settings.GetValueOrDefault(nameof(ShowPrinterReceipt), true);
            }
            set
            {
                Settings.AddOrUpdateValue(nameof(ShowPrinterReceipt), value);
            }
        }

        private static string _RefNo { get; set; }
        public static string RefNo
        {
            get { return _RefNo; }
            set { _RefNo = value; }
        }

        /// <summary>
        /// Returns the fixed value 120000 on every read and cannot be changed at run time.
        /// </summary>
        public static int TimeOutServer
        {
            get
            {
                return 120000;
            }
        }

        /// <summary>
        /// Returns true when url parses as an absolute URI, and sends no request. A URL with a
        /// scheme and host gives true, while a bare name such as Service.asmx parses as relative
        /// and gives false. Any exception raised during the check is logged and yields false.
        /// </summary>
        public static bool ServiceExists(string url, int Timeout = 4000, int ContinueTimeout = 2000, int ReadWriteTimeout = 2000)
        {
            bool rel = false;
            try
            {
                Uri uriResult;

                Uri.TryCreate(url, UriKind.RelativeOrAbsolute, out uriResult);
                if (!uriResult.IsAbsoluteUri)
                {
                    return false;
                }
                rel = true;
            }
            catch (Exception ex)
            {
                rel = false;
                MireTraOderLogger.Error("ServiceExists on AppSettings", ex);
            }
            return rel;
        }

        /// <summary>
        /// Sends a real request with the given limits in milliseconds and returns true only when a
        /// response comes back. HttpWebRequest throws on timeouts, unreachable hosts and error
        /// status codes, and each of these is logged and returns false. The call blocks the calling
        /// thread until a response arrives or a timeout ends it.
        /// </summary>
        public static bool ServiceExistsIPAddress(string url, int Timeout = 4000, int ContinueTimeout = 2000, int ReadWriteTimeout = 2000)
        {
            bool rel = false;
            try
            {
                var httpreq = (System.Net.HttpWebRequest)System.Net.HttpWebRequest.Create(url);
                httpreq.Timeout = Timeout;
                httpreq.ContinueTimeout = ContinueTimeout;
                httpreq.ReadWriteTimeout = ReadWriteTimeout;
                var httpres = (System.Net.HttpWebResponse)httpreq.GetResponse();
                rel = true;
                // Closing the response releases its connection, so repeated checks do not hold
                // connections open.
                httpres.Close();
            }
            catch (Exception ex)
            {
                rel = false;
                MireTraOderLogger.Error("ServiceExists on AppSettings", ex);
            }
            return rel;
        }

        public static bool FunctionServiceExists(string url, string functionName = "NewProcessRequest")
        {
            return true;
        }

        /// <summary>
        /// Get session theo OAuth_Token lấy được khi login
        /// </summary>
        /// <returns></returns>
        public static Models.SessionModel GetSession()
        {
            Models.SessionModel session = new Models.SessionModel();
            // SessionID gets an empty string rather than null when no login token exists, so
            // consumers always receive a string.
            session.SessionID = string.IsNullOrEmpty(OAuth_Token) ? string.Empty : OAuth_Token;
            return session;
        }

        /// <summary>
        /// Chức năng: Dùng để lấy ra đối tượng Workstation
        /// </summary>
        /// <returns></returns>
        public static Model.Class.Workstation GetWorkstation()
        {
            // Built fresh on each call. WorkstationID and StoreID come through null-conditionals,
            // so they are null, rather than throwing, while WorkStation or StoreCurrent is unset.
            Model.Class.Workstation workStation = new Model.Class.Workstation();
            workStation.WorkstationID = WorkStation?.WorkstationID;
            workStation.IsSaleReceiptFromOrder = false;
            workStation.StoreID = StoreCurrent?.StoreID;
            workStation.IsRemoteStore = "2";
            return workStation;
        }

        public static string Path_Folder_ItemImages
        {
            // Rebuilt from the persisted address on every read, so a changed QOrderServiceAddress
            // takes effect at once. A null address leaves the host part empty.
            get { return string.Format($@"http://{QOrderServiceAddress}/BrarolioService/ItemImages/"); }
        }

        public static string Path_Folder_SaleTypeIcon
        {
            get { return string.Format($@"http://{QOrderServiceAddress}/BraroLioService/Theme/Button/"); }
        }

        public static bool IsOpenShift { get; set; } = false;

        #region Get Config Tip

        public static string CCSuggestedTips { get; set; }
        public static bool IsUseSuggestedTipsAmount { get; set; }
        public static decimal SuggestedTipsAmountValue { get; set; }
        public static string CCSuggestedTipsAmount { get; set; }

        public static bool TipSuggestionCalculate { get; set; }
        public static bool HideNoTipButton { get; set; }

        #endregion

        #region Get Config Service Charge

        private static TerminalInfo _TerminalInfo { get; set; }
        public static TerminalInfo TerminalInfo
        {
            get { return _TerminalInfo; }
            set { _TerminalInfo = value; }
        }

        public static string QOrderPaymentServiceAddress
        {
            get
            {
                //Mặc định cùng Ip với QOrder
                return QOrderServiceAddress;
            }
        }

        /// <summary>
        /// Quá lúc này mới BeginInvoke lại
        /// </summary>
        /// <returns></returns>
        public static bool CheckIsOpened_DoubleClick()
        {
            // The first call sets the flag and returns false, so the caller goes ahead; calls
            // during the next 500 ms return true. Example: taps at 0 ms and 200 ms give false and
            // then true. A tap at 700 ms gives false again because Refresh_IsOpened has cleared
            // the flag by then.
            if (_IsOpened_DoubleClick)
            {
                return true;
            }
            _IsOpened_DoubleClick = true;
            // Refresh_IsOpened is not awaited, so this method returns at once while the reset
            // happens later.
            Refresh_IsOpened();
            return false;
        }

        /// <summary>
        /// Public and shared by every caller, so a tap on one page also blocks a tap on another
        /// page within the same window.
        /// </summary>
        public static bool _IsOpened_DoubleClick = false;

        /// <summary>
        /// Clears the guard after a 500 ms delay. Because it is async void, nothing can await it or
        /// observe its completion.
        /// </summary>
        private static async void Refresh_IsOpened()
        {
            await System.Threading.Tasks.Task.Delay(500);
            _IsOpened_DoubleClick = false;
        }

        public static decimal PartyServiceFee { get; set; }
        public static bool CalculateExtraFeeBeforeDiscount { get; set; }
        public static string TaxCodeIDForServiceCharge { get; set; }
        public static string ServiceChargeName { get; set; }

        public static bool GetNumberOfGuests { get; set; }
        public static int MinimumPartySize { get; set; }
        public static string GratuityName { get; set; }

        public static decimal SVCFee { get; set; }
        public static string SVCFeeLable { get; set; }
        public static decimal MerchantFee { get; set; }
        public static string MerchantFeeLable { get; set; }
        public static decimal CashDiscount { get; set; }

        public static bool UsingTipInLine { get; set; }
        public static string DepositAmountLabel { get; set; }
        public static bool IsShowSVCFeeAndMerChantFeeInReport { get; set; }
        public static bool CheckDuplicateTransactions { get; set; }

        public static string AutoGratuityName { get; set; }
        public static decimal AutoGratuityPercent { get; set; }
        #endregion

        /// <summary>
        /// Đọc tất cả configuration từ file Config trích từ Service ra
        /// </summary>
        public static void InitConfigurationForSettings()
        {
            // Reads the configuration JSON synchronously from SecurityService and fills every
            // config-backed property. Call it before InitFeatures, which needs the sale types
            // stored here, and before InitTerminalInfo, which copies the fee and tip values. An
            // exception part-way through is logged; properties already assigned in this pass keep
            // their new values and the rest keep their old ones.
            try
            {
                var securityService = new SecurityService();
                var json = securityService.GetConfiguration();
                // A null or empty response skips the whole update, so every property keeps its
                // previous value.
                if (!string.IsNullOrEmpty(json))
                {
                    RootResultConfiguration result = JsonConvert.DeserializeObject<RootResultConfiguration>(json);
                    if (result != null && result.Configuration != null)
                    {
                        // The raw configuration list and the sale types are both kept in
                        // QOrderDBStatic, so other code can look up entries that are not mapped to
                        // properties here.
                        QOrderDBStatic.ListConfiguration = result.Configuration;
                        QOrderDBStatic.ListSaleTypes = result.SaleTypes;

                        Configuration config = null;

                        #region Config Tips
                        // Names are compared after upper-casing both sides, so "ccsuggestedtips"
                        // matches "CCSuggestedTips". Each lookup rescans the list and takes the
                        // first match, so a duplicated name uses its earliest entry. A missing
                        // entry or an empty value gives the default written in each assignment.
                        config = result.Configuration.FirstOrDefault(o => o.ConfigurationName.ToUpper() == Enum.eConfiguration.CCSuggestedTips.ToUpper());
                        CCSuggestedTips = config == null || string.IsNullOrEmpty(config.ConfigurationValue) ? string.Empty : config.ConfigurationValue;

                        config = result.Configuration.FirstOrDefault(o => o.ConfigurationName.ToUpper() == Enum.eConfiguration.IsUseSuggestedTipsAmount.ToUpper());
                        // Boolean options read true only when the value is exactly "1"; "true",
                        // "yes" and " 1" all read false.
                        IsUseSuggestedTipsAmount = (config == null || string.IsNullOrEmpty(config.ConfigurationValue) ? false : (config.ConfigurationValue == "1" ? true : false));

                        config = result.Configuration.FirstOrDefault(o => o.ConfigurationName.ToUpper() == Enum.eConfiguration.SuggestedTipsAmountValue.ToUpper());
                        // Numbers go through ParseConfigDecimal, so "0.035" becomes 0.035 and text
                        // that cannot be parsed becomes 0 instead of throwing.
                        SuggestedTipsAmountValue = config == null || string.IsNullOrEmpty(config.ConfigurationValue) ? 0 : ParseConfigDecimal(config.ConfigurationValue);

                        config = result.Configuration.FirstOrDefault(o => o.ConfigurationName.ToUpper() == Enum.eConfiguration.CCSuggestedTipsAmount.ToUpper());
                        CCSuggestedTipsAmount = config == null || string.IsNullOrEmpty(config.ConfigurationValue) ? string.Empty : config.ConfigurationValue;

                        config = result.Configuration.FirstOrDefault(o => o.ConfigurationName.ToUpper() == Enum.eConfiguration.TipSuggestionCalculate.ToUpper());
                        TipSuggestionCalculate = (config == null || string.IsNullOrEmpty(config.ConfigurationValue) ? false : (config.ConfigurationValue == "1" ? true : false));

                        config = result.Configuration.FirstOrDefault(o => o.ConfigurationName.ToUpper() == Enum.eConfiguration.HideNoTipButton.ToUpper());
                        HideNoTipButton = (config == null || string.IsNullOrEmpty(config.ConfigurationValue) ? false : (config.ConfigurationValue == "1" ? true : false));
                        #endregion

                        config = result.Configuration.FirstOrDefault(o => o.ConfigurationName.ToUpper() == Enum.eConfiguration.TaxCodeIDForServiceCharge.ToUpper());
                        // Unlike the other options, this one stays null when missing and stays
                        // empty when empty, with no default substituted.
                        TaxCodeIDForServiceCharge = config?.ConfigurationValue;

                        config = result.Configuration.FirstOrDefault(o => o.ConfigurationName.ToUpper() == Enum.eConfiguration.PartyServiceChargeValue.ToUpper());
                        PartyServiceFee = config == null || string.IsNullOrEmpty(config.ConfigurationValue) ? 0 : ParseConfigDecimal(config.ConfigurationValue);

                        config = result.Configuration.FirstOrDefault(o => o.ConfigurationName.ToUpper() == Enum.eConfiguration.GratuityName.ToUpper());
                        // Label options fall back to fixed English names when the entry is missing
                        // or empty.
                        GratuityName = config == null || string.IsNullOrEmpty(config.ConfigurationValue) ? "Party Gratuity" : config.ConfigurationValue;

                        config = result.Configuration.FirstOrDefault(o => o.ConfigurationName.ToUpper() == Enum.eConfiguration.ServiceChargeName.ToUpper());
                        ServiceChargeName = config == null || string.IsNullOrEmpty(config.ConfigurationValue) ? "Service Charge" : config.ConfigurationValue;

                        config = result.Configuration.FirstOrDefault(o => o.ConfigurationName.ToUpper() == Enum.eConfiguration.SVCFee.ToUpper());
                        SVCFee = config == null || string.IsNullOrEmpty(config.ConfigurationValue) ? 0 : ParseConfigDecimal(config.ConfigurationValue);

                        config = result.Configuration.FirstOrDefault(o => o.ConfigurationName.ToUpper() == Enum.eConfiguration.SVCFeeLabel.ToUpper());
                        SVCFeeLable = config == null || string.IsNullOrEmpty(config.ConfigurationValue) ? "SVC Fee" : config.ConfigurationValue;

                        config = result.Configuration.FirstOrDefault(o => o.ConfigurationName.ToUpper() == Enum.eConfiguration.MerchantFee.ToUpper());
                        MerchantFee = config == null || string.IsNullOrEmpty(config.ConfigurationValue) ? 0 : ParseConfigDecimal(config.ConfigurationValue);

                        config = result.Configuration.FirstOrDefault(o => o.ConfigurationName.ToUpper() == Enum.eConfiguration.MerchantFeeLabel.ToUpper());
                        MerchantFeeLable = config == null || string.IsNullOrEmpty(config.ConfigurationValue) ? "Merchant Fee" : config.ConfigurationValue;

                        config = result.Configuration.FirstOrDefault(o => o.ConfigurationName.ToUpper() == Enum.eConfiguration.UsingTipInLine.ToUpper());
                        UsingTipInLine = (config == null || string.IsNullOrEmpty(config.ConfigurationValue) ? false : (config.ConfigurationValue == "1" ? true : false));

                        config = result.Configuration.FirstOrDefault(o => o.ConfigurationName.ToUpper() == Enum.eConfiguration.IsShowSVCFeeAndMerChantFeeInReport.ToUpper());
                        IsShowSVCFeeAndMerChantFeeInReport = (config == null || string.IsNullOrEmpty(config.ConfigurationValue) ? false : (config.ConfigurationValue == "1" ? true : false));

                        config = result.Configuration.FirstOrDefault(o => o.ConfigurationName.ToUpper() == Enum.eConfiguration.CheckDuplicateTransactions.ToUpper());
                        // This default is inverted: a missing or empty entry turns duplicate
                        // checking on, and only an explicit value other than "1" turns it off.
                        CheckDuplicateTransactions = (config == null || string.IsNullOrEmpty(config.ConfigurationValue) ? true : (config.ConfigurationValue == "1" ? true : false));

                        config = result.Configuration.FirstOrDefault(o => o.ConfigurationName.ToUpper() == Enum.eConfiguration.CalculateExtraFeeBeforeDiscount.ToUpper());
                        CalculateExtraFeeBeforeDiscount = (config == null || string.IsNullOrEmpty(config.ConfigurationValue) ? false : (config.ConfigurationValue == "1" ? true : false));

                        config = result.Configuration.FirstOrDefault(o => o.ConfigurationName.ToUpper() == Enum.eConfiguration.CashDiscount.ToUpper());
                        CashDiscount = config == null || string.IsNullOrEmpty(config.ConfigurationValue) ? 0 : ParseConfigDecimal(config.ConfigurationValue);

                        config = result.Configuration.FirstOrDefault(o => o.ConfigurationName.ToUpper() == Enum.eConfiguration.DepositAmountLabel.ToUpper());
                        DepositAmountLabel = config == null || string.IsNullOrEmpty(config.ConfigurationValue) ? "Deposit Amount" : config.ConfigurationValue;

                        config = result.Configuration.FirstOrDefault(o => o.ConfigurationName.ToUpper() == Enum.eConfiguration.GetNumberOfGuests.ToUpper());
                        GetNumberOfGuests = (config == null || string.IsNullOrEmpty(config.ConfigurationValue) ? false : (config.ConfigurationValue == "1" ? true : false));

                        config = result.Configuration.FirstOrDefault(o => o.ConfigurationName.ToUpper() == Enum.eConfiguration.MinimumPartySize.ToUpper());
                        // Integer options use ParseConfigInt, so "4.5" does not parse and yields
                        // 0.
                        MinimumPartySize = config == null || string.IsNullOrEmpty(config.ConfigurationValue) ? 0 : ParseConfigInt(config.ConfigurationValue);

                        config = result.Configuration.FirstOrDefault(o => o.ConfigurationName.ToUpper() == Enum.eConfiguration.CheckBraroLioSOrderVersion.ToUpper());
                        // The server value lands in BraroLioSOrderVersionLabel, while
                        // BraroLioSOrderVersion keeps its initial value of 1.
                        BraroLioSOrderVersionLabel = config == null || string.IsNullOrEmpty(config.ConfigurationValue) ? 0 : ParseConfigInt(config.ConfigurationValue);

                        config = result.Configuration.FirstOrDefault(o => o.ConfigurationName.ToUpper() == Enum.eConfiguration.AutoGratuityName.ToUpper());
                        AutoGratuityName = config == null || string.IsNullOrEmpty(config.ConfigurationValue) ? "Auto Service Charge" : config.ConfigurationValue;

                        config = result.Configuration.FirstOrDefault(o => o.ConfigurationName.ToUpper() == Enum.eConfiguration.AutoGratuityPercent.ToUpper());
                        AutoGratuityPercent = config == null || string.IsNullOrEmpty(config.ConfigurationValue) ? 0 : ParseConfigDecimal(config.ConfigurationValue);

                        // Runs last, after all properties are assigned, and receives the whole
                        // parsed result.
                        Utility_Common.SetSaleTypeFromConfigData(result);
                    }
                }
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("InitConfigurationForSettings on AppSettings", ex);
            }
        }

        /// <summary>
        /// TryParse leaves result at 0 on failure, so bad text quietly becomes 0. With the
        /// invariant culture and NumberStyles.Number, "1,234.5" gives 1234.5 whatever the device
        /// locale.
        /// </summary>
        private static decimal ParseConfigDecimal(string value)
        {
            decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal result);
            return result;
        }

        /// <summary>
        /// Same rule for integers: NumberStyles.Integer allows a sign and surrounding whitespace
        /// but no decimal point or group separator, so "1,000" gives 0.
        /// </summary>
        private static int ParseConfigInt(string value)
        {
            int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int result);
            return result;
        }

        /// <summary>
        /// Init Features OnHome
        /// </summary>
        public static void InitFeatures()
        {
            try
            {
                // A fresh list replaces ListFeatures on each successful call, so sale types
                // removed on the server drop out of the features.
                List<FeatureModel> featureModels = new List<FeatureModel>();
                // ListSaleTypes is filled by InitConfigurationForSettings. If it is null, the
                // Count access throws, the error is logged, and ListFeatures keeps its previous
                // value.
                if (QOrderDBStatic.ListSaleTypes.Count > 0)
                {
                    //Remove these types [ not displayed as features ]
                    foreach (SaleTypesModel item in QOrderDBStatic.ListSaleTypes.Where(o => o.SaleTypeID != "-1" && o.SaleTypeID != "0" && o.SaleTypeID != "1" && o.SaleTypeID != "7" && o.SaleTypeID != "8" && o.SaleTypeID != "9" && o.SaleTypeID != "10" && o.SaleTypeID != "11" && o.SaleTypeID != "12").ToList())
                    {
                        // Only sale types whose IDs are outside the excluded set become features.
                        // Each copies its ID, name, visibility and both icons unchanged and keeps
                        // the sale types' order.
                        FeatureModel featureModel = new FeatureModel();
                        featureModel.ID = item.SaleTypeID;
                        featureModel.Name = item.Name;
                        featureModel.Visible = item.Visible;
                        featureModel.ImageIcon = item.ImageIcon;
                        featureModel.ErrorImageIcon = item.ErrorImageIcon;
                        featureModels.Add(featureModel);
                    }
                }

                QOrderDBStatic.ListFeatures = featureModels;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("InitFeatures() on AppSettings: ", ex);
            }
        }

        /// <summary>
        /// Get thông tin thiết bị
        /// </summary>
        public static void InitTerminalInfo()
        {
            // Does nothing while WorkStation is null, leaving TerminalInfo as it was. Fee, tip and
            // label values are copied as they stand now, so later configuration changes reach
            // TerminalInfo only when this runs again.
            if (WorkStation != null)
            {
                // ListTerminalDetails can be null before the terminal list is fetched. The
                // null-conditional then yields null, and the workstation's own terminal fields are
                // used.
                var termnalDetail = QOrderDBStatic.ListTerminalDetails?.Find(o => o.TerminalDetailID == WorkStation.TerminalDetailID);
                if (termnalDetail == null)
                {
                    // Fallback path: merchant, IP, serial and workstation identity all come from
                    // the workstation record itself.
                    TerminalInfo = new TerminalInfo()
                    {
                        MerchantID = WorkStation.MerchantID,
                        IPAddress = WorkStation.TerminalIPAddress,
                        Serial = WorkStation.SerialNumber,

                        IsUseTipInline = UsingTipInLine,
                        SVCFee = SVCFee,
                        SVCFeeLable = SVCFeeLable,
                        MerchantFee = MerchantFee,
                        MerchantFeeLable = MerchantFeeLable,
                        CashDiscount = CashDiscount,
                        WorkstationID = WorkStation.WorkstationID,
                        WorkstationName = WorkStation.WorkstationName
                    };
                }
                else
                {
                    // A matching terminal detail overrides the workstation's merchant, IP and
                    // serial, and also the workstation ID and name.
                    TerminalInfo = new TerminalInfo()
                    {
                        MerchantID = termnalDetail.MerchantID,
                        IPAddress = termnalDetail.TerminalIPAddress,
                        Serial = termnalDetail.SerialNumber,

                        IsUseTipInline = UsingTipInLine,
                        SVCFee = SVCFee,
                        SVCFeeLable = SVCFeeLable,
                        MerchantFee = MerchantFee,
                        MerchantFeeLable = MerchantFeeLable,
                        CashDiscount = CashDiscount,
                        WorkstationID = termnalDetail.WorkstationID,
                        WorkstationName = termnalDetail.WorkstationName
                    };
                }
            }
        }

        /// <summary>
        /// Repeats the workstation lookup for this device's name and IP, then refreshes the
        /// terminal list and TerminalInfo. Unlike GetDataFirst, it does not reload configuration or
        /// features. An empty or "{}" reply changes nothing.
        /// </summary>
        public static void InitAgainWorkstaion()
        {
            try
            {
                string deviceName = DependencyService.Get<IDeviceService>().GetDeviceName();
                string ipAddress = DependencyService.Get<IDeviceService>().GetIpAddress();

                SecurityService securityService = new SecurityService();
                string json = securityService.CheckAndGetWorkStation(ipAddress, deviceName);

                if (!string.IsNullOrEmpty(json) && !json.Equals("{}"))
                {
                    WorkStationDatasetModel workStationDatasetModel = JsonConvert.DeserializeObject<WorkStationDatasetModel>(json);
                    // Only the first workstation row is used when several come back.
                    if (workStationDatasetModel.Workstations.Count > 0)
                    {
                        WorkStation = workStationDatasetModel.Workstations[0];
                        ConfigurationService configurationService = new ConfigurationService();
                        // A failed terminal-list fetch is not fatal: ListTerminalDetails keeps its
                        // old contents and InitTerminalInfo still runs against them.
                        json = configurationService.GetListTerminal();
                        if (!string.IsNullOrEmpty(json))
                        {
                            // The service reports failure as the ERROR enum name in plain text,
                            // which is not JSON, so it must be filtered out before deserializing.
                            if (json != Utility.Enum.eConnection.ERROR.ToString())
                            {
                                RootResult rootResult = JsonConvert.DeserializeObject<RootResult>(json);
                                if (rootResult != null && rootResult.TerminalDetails != null)
                                {
                                    QOrderDBStatic.ListTerminalDetails = rootResult.TerminalDetails;
                                }
                            }
                        }
                        InitTerminalInfo();
                    }
                }
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("InitAgainWorkstaion On AppSettings", ex);
            }
        }
        #region Custom menu - App preference
        /// <summary>
        /// Persisted display preferences; both read false until stored.
        /// </summary>
        public static bool ShowServerName
        {
            get
            {
                return Settings.GetValueOrDefault(nameof(ShowServerName), false);
            }
            set
            {
                Settings.AddOrUpdateValue(nameof(ShowServerName), value);
            }
        }

        public static bool ShowTotalAmount
        {
            get
            {
                return Settings.GetValueOrDefault(nameof(ShowTotalAmount), false);
            }
            set
            {
                Settings.AddOrUpdateValue(nameof(ShowTotalAmount), value);
            }
        }
        #endregion


        /// <summary>
        /// Derived from QOrderServiceAddress on every read, like the image paths above.
        /// </summary>
        public static string UrlTransferMessage
        {
            get { return string.Format($@"http://{QOrderServiceAddress}/BraroLioTransferMessageService/"); }
        }

        //Check connected to Server transfer message
        public static bool IsConnectedTransferMessage { get; set; } = false;
        /// <summary>
        /// Menu-update state shared across the app. DataFirstVersionGetMenu and
        /// DataFirstWorkstation hold the raw strings returned during GetDataFirst and
        /// CheckWorkstation.
        /// </summary>
        public static bool IsAutoGetMenu { get; set; } = false;
        public static bool IsNotifyGetMenu { get; set; } = false;
        public static string DataFirstVersionGetMenu { get; set; }
        public static string DataFirstWorkstation { get; set; }
        public static double TimerNotifyHighlight = 500;
        public static bool IsExceptRefresh_AutoGetMenu { get; set; } = true;


        /// <summary>
        /// Declared async void, so callers cannot await it and it returns to them at its first
        /// await. The steps run strictly in order because each depends on the one before: the
        /// container and logger, then local data, then server data, and navigation last. An
        /// exception that escapes a step is logged here and skips the remaining steps.
        /// </summary>
        public static async void InitApplication()
        {
            try
            {
                InitializeApp();
                await GetAllDataFromDatabase();
                // GetDataFirst is synchronous and makes several service calls, so it holds the
                // current thread until they answer.
                GetDataFirst();
                await InitializeNavigation();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("Application() On AppSettings", ex);
            }
        }

        /// <summary>
        /// Used to Initialize any Necessary Services, should not to long.
        /// </summary>
        static void InitializeApp()
        {
            // Registration comes first because InitializeNavigation resolves INavigationService
            // from this container.
            AppContainer.RegisterDependencies();
            // InitLogger runs before the log is read or cleared, and before any later step writes
            // to it.
            MireTraOderLogger.InitLogger();
            MireTraOderLogger.GetLogString();
            MireTraOderLogger.ClearLog();
        }

        static async Task GetAllDataFromDatabase()
        {
            try
            {
                DatabaseHelper databaseHelper = new DatabaseHelper();
                // A failure here is logged and startup still goes on to GetDataFirst.
                await databaseHelper.InitAllDataFromDatabase();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GetAllDataFromDatabase() on ShowFullAnimatedLoadingView", ex);
            }
        }

        /// <summary>
        /// Bắt đầu lập và hoàn thành Initialize Navigation điểm bắt đầu
        /// </summary>
        /// <returns></returns>
        static async Task InitializeNavigation()
        {
            try
            {
                // Depends on InitializeApp having registered the container before this runs.
                INavigationService navigationService = AppContainer.Resolve<INavigationService>();
                await navigationService.InitializeAsync();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("Application", ex);
            }
        }

        /// <summary>
        /// Dùng để load ConfigurationInform từ booting beginning
        /// </summary>
        public static void GetDataFirst()
        {
            try
            {
                // With no stored service address there is nothing to contact, so workstation,
                // configuration, features and terminal info stay as they were.
                if (string.IsNullOrEmpty(QOrderServiceAddress))
                {
                    return;
                }
                QOrderDBStatic.GetAgainStores();
                string deviceName = DependencyService.Get<IDeviceService>().GetDeviceName();
                string ipAddress = DependencyService.Get<IDeviceService>().GetIpAddress();

                SecurityService securityService = new SecurityService();
                // The raw reply is kept in DataFirstWorkstation as well as parsed below.
                DataFirstWorkstation = securityService.CheckAndGetWorkStation(ipAddress, deviceName);

                // An ERROR reply clears the persisted service address, so later starts skip server
                // loading until an address is stored again. The check runs before parsing because
                // ERROR is not JSON.
                if (DataFirstWorkstation.Equals("ERROR"))
                {
                    QOrderServiceAddress = string.Empty;
                    return;
                }
                // If no workstation row comes back, WorkStation keeps its previous value, and
                // InitTerminalInfo below skips its work if that value is null.
                WorkStationDatasetModel workStationDatasetModel = JsonConvert.DeserializeObject<WorkStationDatasetModel>(DataFirstWorkstation);
                if (workStationDatasetModel != null && workStationDatasetModel.Workstations != null && workStationDatasetModel.Workstations.Count > 0)
                {
                    WorkStation = workStationDatasetModel.Workstations[0];
                }

                // Order matters here: configuration fills the sale types that InitFeatures reads
                // and the fees that InitTerminalInfo copies.
                InitConfigurationForSettings();
                InitFeatures();
                InitTerminalInfo();
                AutoSendMesssageService autoSendMesssageService = new AutoSendMesssageService();
                DataFirstVersionGetMenu = autoSendMesssageService.findAutoSendMesssageAll();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GetDataFirst() On ShowFullAnimatedLoadingView", ex);
            }
        }

        /// <summary>
        /// Refreshes only DataFirstWorkstation with the raw reply; WorkStation and the other state
        /// are left untouched.
        /// </summary>
        public static void CheckWorkstation()
        {
            try
            {
                string deviceName = DependencyService.Get<IDeviceService>().GetDeviceName();
                string ipAddress = DependencyService.Get<IDeviceService>().GetIpAddress();

                SecurityService securityService = new SecurityService();
                DataFirstWorkstation = securityService.CheckAndGetWorkStation(ipAddress, deviceName);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("CheckWorkstation() On AppSettings", ex);
            }
        }

        public static Utility.Enum.eOrderType OrderType { get; set; }

        public static Utility.Enum.eSaleTypeID SaleTypeID { get; set; }

        /// <summary>
        /// Strips "%", "$", ".", "," and spaces, then treats the remaining digits as hundredths by
        /// dividing by 100. For example, "$1,234.56" becomes "123456" and then 1234.56, and "15%"
        /// becomes 0.15. priceText must not be null, because Replace is called on it before any
        /// check.
        /// </summary>
        public static decimal ConvertStringPriceToDecimal(string priceText)
        {
            if (decimal.TryParse(priceText.Replace("%", "").Replace("$", "").Replace(".", "").Replace(",", "").Replace(" ", ""),
                System.Globalization.NumberStyles.Number,
                System.Globalization.CultureInfo.InvariantCulture, out decimal result))
                return result/new decimal(100);

            // Text that still fails to parse, such as letters, returns 0.
            return 0;
        }

        /// <summary>
        /// Enable check keep me sign in
        /// </summary>
        public static bool CheckKeepMeSignIn
        {
            get
            {
                // Reads true until false is stored.
                return Settings.GetValueOrDefault(nameof(CheckKeepMeSignIn), true);
            }
            set
            {
                Settings.AddOrUpdateValue(nameof(CheckKeepMeSignIn), value);
            }
        }

        /// <summary>
        /// This option will disable combine function in some stores
        /// </summary>
        public static bool AllowCombineSameItem
        {
            get
            {
                // Also reads true until false is stored.
                return Settings.GetValueOrDefault(nameof(AllowCombineSameItem), true);
            }
            set
            {
                Settings.AddOrUpdateValue(nameof(AllowCombineSameItem), value);
            }
        }
        public static bool ShowSendAndPrint
        {
            get
            {
                return Settings.GetValueOrDefault(nameof(ShowSendAndPrint), false);
            }
            set
            {
                Settings.AddOrUpdateValue(nameof(ShowSendAndPrint), value);
            }
        }
        /// <summary>
        /// Load all category sorted alphabetically
        /// </summary>
        public static bool IsSortedAlphabe
        {
            get
            {
                return Settings.GetValueOrDefault(nameof(IsSortedAlphabe), false);
            }
            set
            {
                Settings.AddOrUpdateValue(nameof(IsSortedAlphabe), value);
            }
        }

        /// <summary>
        /// Scroll to next category
        /// </summary>
        public static bool ScrollNextCategory
        {
            get
            {
                return Settings.GetValueOrDefault(nameof(ScrollNextCategory), false);
            }
            set
            {
                Settings.AddOrUpdateValue(nameof(ScrollNextCategory), value);
            }
        }

        /// <summary>
        /// Each of these three post-card options defaults to true and is stored independently of
        /// the others.
        /// </summary>
        public static bool ShowPrintReceiptAfterCC
        {
            get
            {
                return Settings.GetValueOrDefault(nameof(ShowPrintReceiptAfterCC), true);
            }
            set
            {
                Settings.AddOrUpdateValue(nameof(ShowPrintReceiptAfterCC), value);
            }
        }
        public static bool ShowEmailReceiptAfterCC
        {
            get
            {
                return Settings.GetValueOrDefault(nameof(ShowEmailReceiptAfterCC), true);
            }
            set
            {
                Settings.AddOrUpdateValue(nameof(ShowEmailReceiptAfterCC), value);
            }
        }
        public static bool ShowMSMReceiptAfterCC
        {
            get
            {
                return Settings.GetValueOrDefault(nameof(ShowMSMReceiptAfterCC), true);
            }
            set
            {
                Settings.AddOrUpdateValue(nameof(ShowMSMReceiptAfterCC), value);
            }
        }

        /// <summary>
        /// hàm login
        /// </summary>
        public static void AutoLoginAgain(string employeeCode)
        {
            try
            {
                SecurityService securityService = new SecurityService();
                // Sends the employee code synchronously and handles three reply shapes: the ERROR
                // string, an error table, and employee rows.
                string json = securityService.Login(employeeCode);

                // ERROR clears Employee and returns before parsing, leaving OAuth_Token and
                // loginDatasetModel as the last successful login left them.
                if (json == Utility.Enum.eConnection.ERROR.ToString())
                {
                    Employee = null;
                    MireTraOderLogger.Error("AutoLoginAgain on Employee = null", json);
                    return;
                }

                LoginDatasetModel loginDatasetModel = JsonConvert.DeserializeObject<LoginDatasetModel>(json);
                // An error table clears Employee, but the employee-row check below still runs and
                // sets Employee again when rows are present.
                if (loginDatasetModel.ERROR_TABLE != null && loginDatasetModel.ERROR_TABLE.Count > 0)
                {
                    Employee = null;
                }
                if (loginDatasetModel != null && loginDatasetModel.Employees != null)
                {
                    if (loginDatasetModel.Employees.Count > 0)
                    {
                        // The token is taken from the first session row before Employee is set. If
                        // Session has no row, the exception is logged and Employee keeps its prior
                        // value.
                        OAuth_Token = loginDatasetModel.Session[0].SessionID;
                        Employee = loginDatasetModel.Employees[0];
                        AppSettings.loginDatasetModel = loginDatasetModel;
                    }
                    else
                    {
                        // A parsed reply with no employee rows clears Employee but leaves
                        // OAuth_Token and loginDatasetModel as they were.
                        Employee = null;
                    }
                }
                else
                {
                    Employee = null;
                }
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("AutoLoginAgain on AppSttings", ex);
            }
        }

        #region LICENSE
        public static DateTime DelayLicenseDate
        {
            get
            {
                // When nothing is stored, this returns today's date with its Kind set to Utc.
                // SpecifyKind only relabels the value and does not convert it, so the result is
                // midnight of the device's current date.
                return Settings.GetValueOrDefault(nameof(DelayLicenseDate), DateTime.SpecifyKind(DateTime.Today, DateTimeKind.Utc));
            }
            set
            {
                Settings.AddOrUpdateValue(nameof(DelayLicenseDate), value);
            }
        }
        public static readonly string BrarolioLicenseAPI = "http://lic1.example:23001/BraroLioLicenseAPI/api/";
        public static readonly int DelayLicenseCounter = 10;
        #endregion

        /// <summary>
        /// Not assigned anywhere in this class.
        /// </summary>
        public static RootResultTimeClock rootResultTimeClock { get; set; }
    }
}
