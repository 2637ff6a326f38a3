/*
 * Builds request payloads for the server's "Security" facade and sends them synchronously. The
 * requests cover workstation lookup and registration, printer lists, employee login, workstation
 * updates, initialization, open-shift checks, configuration and license keys. Most methods put
 * their inputs in a DataSet, usually a one-row parameter table followed by a "Store" table
 * converted from AppSettings.StoreCurrent. The DataSet is serialized to JSON with Newtonsoft, and
 * the facade, action and JSON go into the three shared fields before being passed to the
 * IRequestService resolved through DependencyService. The reply string is returned unparsed, and
 * any exception is logged and returned as an empty string, so callers must treat an empty result
 * as failure.
 */
using System;
using System.Data;
using SolroNia.Utility;
using Xamarin.Forms;
using Newtonsoft.Json;
using SolroNia.Contracts.Base;
using SolroNia.Contracts.Data;
using SolroNia.Models;
using SolroNia.Model.Class;
using SolroNia.Utility.Logs;
     

namespace SolroNia.Services.Data
{
    /// <summary>
    /// No instance method reads a field value left by another method, because each one rebuilds its
    /// payload from its arguments and AppSettings just before sending.
    /// </summary>
    class SecurityService : ISecurityService
    {
		/// <summary>
		/// Facade, action and JSON body of the request being sent. Every request method assigns all
		/// three right before its request, so a value left by an earlier call is never the one
		/// sent.
		/// </summary>
		string sTargetFacade = string.Empty;
		string sTargetAction = string.Empty;
		string dsParamsNew = string.Empty;


        /// <summary>
        /// Needs no setup, because services are resolved through DependencyService on each call.
        /// </summary>
        public SecurityService()
        { }
        /// <summary>
        /// Sends only the current store, as a one-table DataSet, to getListWorkstationData and
        /// returns the server's raw reply.
        /// </summary>
        public string GetListWorkstationData()
        {
            try
            {
                DataSet dataSet = new DataSet();
                DataTable paramTable = new DataTable();
                // ObjectToDataTable turns the StoreModel into a table. Setting TableName
                // afterwards matters because Newtonsoft writes a DataSet as a JSON object keyed by
                // table name, so the server finds this table under "Store".
                paramTable =  Utility.ConvertObjectVsDataTable.ObjectToDataTable<StoreModel>(AppSettings.StoreCurrent);
                paramTable.TableName = "Store";

                dataSet.Tables.Add(paramTable);
					

				sTargetFacade = "Security";
				sTargetAction = "getListWorkstationData";
				dsParamsNew = JsonConvert.SerializeObject(dataSet);

				// .Result blocks until the request task finishes. A faulted task throws here as an
				// AggregateException, which the catch below logs and maps to an empty string.
				return DependencyService.Get<IRequestService>().NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew).Result;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GetListWorkstationData() : ", ex);
                return string.Empty;
            }
        }
        /// <summary>
        /// Sends a one-row WorkstationInfo table describing this device, followed by the Store
        /// table, to checkAndGetWorkstation and returns the raw reply.
        /// </summary>
        public string CheckAndGetWorkStation(string ipAddress, string workstationName)
        {
            try
            {
                DataSet dataSet = new DataSet();
                DataTable paramTable = new DataTable("WorkstationInfo");
                // All seven columns are typed string, so the DataRow converts the non-string
                // values assigned below. For example, 1 is stored as "1" and true as "True" in the
                // JSON.
                paramTable.Columns.Add("WorkstationType", typeof(string));
                paramTable.Columns.Add("DeviceType", typeof(string));
                paramTable.Columns.Add("IPAddress", typeof(string));
                paramTable.Columns.Add("WorkstationName", typeof(string));
                paramTable.Columns.Add("StoreId", typeof(string));
                paramTable.Columns.Add("DeviceID", typeof(string));
                paramTable.Columns.Add("IsSOrder", typeof(string));

                // Resolved before the row is filled. If the device service throws, the catch
                // returns an empty string and no request is sent.
                var device = DependencyService.Get<IDeviceService>().GetDeviceID();                
                var newRow = paramTable.NewRow();
                newRow["IPAddress"] = ipAddress;
                newRow["WorkstationType"] = 1;
                // Device.RuntimePlatform is the Xamarin.Forms platform name, such as "Android" or
                // "iOS".
                newRow["DeviceType"] = Device.RuntimePlatform;
                newRow["WorkstationName"] = workstationName;
                // The ?. operator avoids a NullReferenceException when no store is selected.
                newRow["StoreId"] = AppSettings.StoreCurrent?.StoreID;
                newRow["DeviceID"] = device;
                newRow["IsSOrder"] = true;
                paramTable.Rows.Add(newRow);


                  // Tables are written to the JSON in the order they are added: WorkstationInfo
                  // first, then Store.
                  dataSet.Tables.Add(paramTable);
                
                


                DataTable paramTable1 = new DataTable();
                paramTable1 = Utility.ConvertObjectVsDataTable.ObjectToDataTable<StoreModel>(AppSettings.StoreCurrent);
                paramTable1.TableName = "Store";

                dataSet.Tables.Add(paramTable1);

				sTargetFacade = "Security";
				sTargetAction = "checkAndGetWorkstation";
				dsParamsNew = JsonConvert.SerializeObject(dataSet);

				return DependencyService.Get<IRequestService>().NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew).Result;

            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("CheckAndGetWorkStation() : ", ex);
                return string.Empty;
            }
        }
        /// <summary>
        /// Asks loadPrinterList for the printers of workstationID. It sends a one-row Workstation
        /// table and the Store table, and returns the reply JSON as an unparsed string.
        /// </summary>
        public string GetListPrinter(string workstationID)
        {
            try
            {
                DataSet dataSet = new DataSet();

                DataTable paramTable = new DataTable("Workstation");
                paramTable.Columns.Add("WorkstationID", typeof(string));
                // Unlike the WorkstationInfo table above, these columns are typed.
                // IsSaleReceiptFromOrder is therefore serialized as a JSON boolean and
                // IsRemoteStore as a number.
                paramTable.Columns.Add("IsSaleReceiptFromOrder", typeof(bool));
                paramTable.Columns.Add("IsRemoteStore", typeof(int));
                paramTable.Columns.Add("StoreId", typeof(string));

                DataRow newRow = paramTable.NewRow();
                newRow["WorkstationID"] = workstationID;
                newRow["IsSaleReceiptFromOrder"] = false;
                newRow["IsRemoteStore"] = 2;
                newRow["StoreId"] = AppSettings.StoreCurrent?.StoreID;
                paramTable.Rows.Add(newRow);

                dataSet.Tables.Add(paramTable);




                DataTable paramTable1 = new DataTable();
                paramTable1 = Utility.ConvertObjectVsDataTable.ObjectToDataTable<StoreModel>(AppSettings.StoreCurrent);
                paramTable1.TableName = "Store";

                dataSet.Tables.Add(paramTable1);

				sTargetFacade = "Security";
				sTargetAction = "loadPrinterList";
				dsParamsNew = JsonConvert.SerializeObject(dataSet);

				return DependencyService.Get<IRequestService>().NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew).Result;

            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GetListPrinter() : ", ex);
                return string.Empty;
            }
        }
        /// <summary>
        /// Sends employeeCode as both EmployeeCode and LoginName in an Employees row, together with
        /// the Store table, to loginWorkstaion, and returns the raw reply.
        /// </summary>
        public string Login( string employeeCode)
        {
            try
            {
                DataSet dataSet = new DataSet();
                
                DataTable paramTable = new DataTable("Employees");
                paramTable.Columns.Add("EmployeeCode", typeof(string));
                paramTable.Columns.Add("LoginName", typeof(string));
                // WorkstationID and LoginPassword are declared but not assigned in this method, so
                // they go out empty (DBNull) in the row.
                paramTable.Columns.Add("WorkstationID", typeof(string));
                paramTable.Columns.Add("LoginPassword", typeof(string));
                paramTable.Columns.Add("StoreId", typeof(string));

                DataRow newRow = paramTable.NewRow();
                newRow["EmployeeCode"] = employeeCode;
                newRow["LoginName"] = employeeCode;
                newRow["StoreId"] = AppSettings.StoreCurrent?.StoreID;
                paramTable.Rows.Add(newRow);


                dataSet.Tables.Add(paramTable);





                DataTable paramTable1 = new DataTable();
                paramTable1 = Utility.ConvertObjectVsDataTable.ObjectToDataTable<StoreModel>(AppSettings.StoreCurrent);
                paramTable1.TableName = "Store";

                dataSet.Tables.Add(paramTable1);

				sTargetFacade = "Security";
				sTargetAction = "loginWorkstaion";
				dsParamsNew = JsonConvert.SerializeObject(dataSet);

				return DependencyService.Get<IRequestService>().NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew).Result;

            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("Login() : ", ex);
                return string.Empty;
            }
        }
        /// <summary>
        /// Updates a workstation from loose values. Unlike the WorkstationModel overload, StoreID
        /// comes from the caller rather than AppSettings, and no IP or terminal columns are sent.
        /// Both overloads send a Workstations row plus the Store table to
        /// updateWorkStationForQOrder.
        /// </summary>
        public string UpdateWorkStationForQOrder(String workstationID, string workstationCode, string WorkstationName, string Description, string Printer1Name, bool IsUsed, string StoreID)
        {
            try
            {
                DataSet dataSet = new DataSet();

                DataTable paramTable = new DataTable("Workstations");
                paramTable.Columns.Add("WorkstationID", typeof(string));
                paramTable.Columns.Add("WorkstationCode", typeof(string));
                paramTable.Columns.Add("WorkstationName", typeof(string));
                paramTable.Columns.Add("Description", typeof(string));
                paramTable.Columns.Add("Printer1Name", typeof(string));
                // Typed bool, so IsUsed is serialized as a JSON boolean rather than text.
                paramTable.Columns.Add("IsUsed", typeof(bool));
                paramTable.Columns.Add("StoreID", typeof(string));

                DataRow newRow = paramTable.NewRow();
                newRow["WorkstationID"] = workstationID;
                newRow["WorkstationCode"] = workstationCode;
                newRow["WorkstationName"] = WorkstationName;
                newRow["Description"] = Description;
                newRow["Printer1Name"] = Printer1Name;
                newRow["IsUsed"] = IsUsed;
                newRow["StoreID"] = StoreID;

                paramTable.Rows.Add(newRow);


                dataSet.Tables.Add(paramTable);




                DataTable paramTable1 = new DataTable();
                paramTable1 = Utility.ConvertObjectVsDataTable.ObjectToDataTable<StoreModel>(AppSettings.StoreCurrent);
                paramTable1.TableName = "Store";

                dataSet.Tables.Add(paramTable1);

				sTargetFacade = "Security";
				sTargetAction = "updateWorkStationForQOrder";
				dsParamsNew = JsonConvert.SerializeObject(dataSet);

				return DependencyService.Get<IRequestService>().NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew).Result;

            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("UpdateWorkStationForQOrder() : ", ex);
                return string.Empty;
            }
        }
        /// <summary>
        /// Sends every column of the first overload, plus IPAddress and the table and terminal
        /// fields read from workstation. A null workstation throws at the first property read and
        /// yields an empty string through the catch.
        /// </summary>
        public string UpdateWorkStationForQOrder(WorkstationModel workstation)
        {
            try
            {
                DataSet dataSet = new DataSet();

                DataTable paramTable = new DataTable("Workstations");
                paramTable.Columns.Add("WorkstationID", typeof(string));
                paramTable.Columns.Add("WorkstationCode", typeof(string));
                paramTable.Columns.Add("WorkstationName", typeof(string));
                paramTable.Columns.Add("Description", typeof(string));
                paramTable.Columns.Add("IPAddress", typeof(string));
                paramTable.Columns.Add("Printer1Name", typeof(string));
                paramTable.Columns.Add("IsUsed", typeof(bool));
                paramTable.Columns.Add("StoreID", typeof(string));

                paramTable.Columns.Add("UsingTable", typeof(bool));
                paramTable.Columns.Add("TableID", typeof(string));
                paramTable.Columns.Add("TerminalDetailID", typeof(string));
                paramTable.Columns.Add("IsCredit", typeof(bool));
                paramTable.Columns.Add("MerchantID", typeof(string));
                paramTable.Columns.Add("SerialNumber", typeof(string));
                paramTable.Columns.Add("TerminalIPAddress", typeof(string));


                DataRow newRow = paramTable.NewRow();
                newRow["WorkstationID"] = workstation.WorkstationID;
                newRow["WorkstationCode"] = workstation.WorkstationCode;
                newRow["WorkstationName"] = workstation.WorkstationName;
                newRow["Description"] = workstation.Description;
                newRow["IPAddress"] = workstation.IPAddress;
                newRow["Printer1Name"] = workstation.Printer1Name;
                newRow["IsUsed"] = workstation.IsUsed;
                // StoreID comes from the current store, not from workstation. A model loaded for
                // another store is still sent with the current store's ID.
                newRow["StoreID"] = AppSettings.StoreCurrent?.StoreID;

                newRow["UsingTable"] = workstation.UsingTable;
                newRow["TableID"] = workstation.TableID;
                newRow["TerminalDetailID"] = workstation.TerminalDetailID;
                newRow["IsCredit"] = workstation.IsCredit;
                newRow["MerchantID"] = workstation.MerchantID;
                newRow["SerialNumber"] = workstation.SerialNumber;
                newRow["TerminalIPAddress"] = workstation.TerminalIPAddress;
                paramTable.Rows.Add(newRow);


                dataSet.Tables.Add(paramTable);




                DataTable paramTable1 = new DataTable();
                paramTable1 = Utility.ConvertObjectVsDataTable.ObjectToDataTable<StoreModel>(AppSettings.StoreCurrent);
                paramTable1.TableName = "Store";

                dataSet.Tables.Add(paramTable1);

				sTargetFacade = "Security";
				sTargetAction = "updateWorkStationForQOrder";
				dsParamsNew = JsonConvert.SerializeObject(dataSet);

				return DependencyService.Get<IRequestService>().NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew).Result;

            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("UpdateWorkStationForQOrder() : ", ex);
                return string.Empty;
            }
        }
        /// <summary>
        /// Sends the saved workstation's ID with a fixed RunningMode of 2 to InitializeWorkstation.
        /// Start_EndShiftService calls this at the start of every shift open or close.
        /// </summary>
        public string InitializeWorkstation()
        {
            try
            {
                DataSet dataSet = new DataSet();

                DataTable paramTable = new DataTable("Workstation");

                paramTable.Columns.Add("WorkstationID", typeof(string));
                // The column is typed string, so the 2 assigned below is stored as "2".
                paramTable.Columns.Add("RunningMode", typeof(string));
                paramTable.TableName = "Workstation";


                DataRow newRow = paramTable.NewRow();
                newRow["WorkstationID"] = AppSettings.WorkStation?.WorkstationID;
                newRow["RunningMode"] = 2;
                paramTable.Rows.Add(newRow);

                dataSet.Tables.Add(paramTable);



                DataTable paramTable1 = new DataTable();
                paramTable1 = Utility.ConvertObjectVsDataTable.ObjectToDataTable<StoreModel>(AppSettings.StoreCurrent);
                paramTable1.TableName = "Store";

                dataSet.Tables.Add(paramTable1);

				sTargetFacade = "Security";
				sTargetAction = "InitializeWorkstation";
				dsParamsNew = JsonConvert.SerializeObject(dataSet);

				return DependencyService.Get<IRequestService>().NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew).Result;

            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("InitializeWorkstation() : ", ex);
                return string.Empty;
            }
        }
        /// <summary>
        /// Asks CheckOpenShift about the current workstation and store, sent in a one-row table
        /// named Params, and returns the raw reply. It leaves AppSettings.IsOpenShift unchanged.
        /// </summary>
        public string CheckOpenShift()
        {
            try
            {
                DataSet dataSet = new DataSet();

                DataTable paramTable = new DataTable();
                paramTable.Columns.Add("WorkstationID", typeof(string));
                paramTable.Columns.Add("StoreID", typeof(string));
                // The table is built unnamed, so this rename is what gives it the "Params" key in
                // the JSON.
                paramTable.TableName = "Params";

                DataRow newRow = paramTable.NewRow();
                newRow["WorkstationID"] = AppSettings.WorkStation?.WorkstationID;
                newRow["StoreID"] = AppSettings.StoreCurrent?.StoreID;
                paramTable.Rows.Add(newRow);

                dataSet.Tables.Add(paramTable);



                DataTable paramTable1 = new DataTable();
                paramTable1 = Utility.ConvertObjectVsDataTable.ObjectToDataTable<StoreModel>(AppSettings.StoreCurrent);
                paramTable1.TableName = "Store";

                dataSet.Tables.Add(paramTable1);

				sTargetFacade = "Security";
				sTargetAction = "CheckOpenShift";
				dsParamsNew = JsonConvert.SerializeObject(dataSet);

				return DependencyService.Get<IRequestService>().NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew).Result;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("CheckOpenShift() : ", ex);
                return string.Empty;
            }
        }
        /// <summary>
        /// Requests getConfigurations for the saved workstation, sending a one-column Workstation
        /// row and the Store table, and returns the reply unparsed.
        /// </summary>
        public string GetConfiguration( )
        {
            try
            {
                DataSet dataSet = new DataSet();

                DataTable paramTable = new DataTable("Workstation");
                paramTable.Columns.Add("WorkstationID", typeof(string));
                paramTable.TableName = "Workstation";


                DataRow newRow = paramTable.NewRow();
                // If no workstation is saved, the ?. operator yields null here instead of
                // throwing.
                newRow["WorkstationID"] = AppSettings.WorkStation?.WorkstationID;
                paramTable.Rows.Add(newRow);

                dataSet.Tables.Add(paramTable);

                


                DataTable paramTable1 = new DataTable();
                paramTable1 = Utility.ConvertObjectVsDataTable.ObjectToDataTable<StoreModel>(AppSettings.StoreCurrent);
                paramTable1.TableName = "Store";

                dataSet.Tables.Add(paramTable1);

				sTargetFacade = "Security";
				sTargetAction = "getConfigurations";
				dsParamsNew = JsonConvert.SerializeObject(dataSet);

				return DependencyService.Get<IRequestService>().NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew).Result;

            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GetTicketNotes() : ", ex);
                return string.Empty;
            }
        }
        public string CheckLicense(string Param)
        {
            return "";
        }
        /// <summary>
        /// Static and field-free. Instead of a DataSet, it serializes a LicenseModel built from 2
        /// and this device's ID, then calls NewProcessPhoneRequest, which takes an action name and
        /// JSON but no facade.
        /// </summary>
        public static string GenerateLicenseKey()
        {
            try
            {
                // publicKey carries the action name sent as NewProcessPhoneRequest's first
                // argument.
                string publicKey = "GenerateLicenseKey";
                string dsParams = JsonConvert.SerializeObject(new LicenseModel(2, DependencyService.Get<IDeviceService>().GetDeviceID()));
                // Blocks on the request. A failure there, or in resolving the device ID above, is
                // logged and returns an empty string.
                return DependencyService.Get<IRequestService>().NewProcessPhoneRequest(publicKey, dsParams).Result;
			}
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GenarateLicenseKey On SercurityService", ex);
                return string.Empty;
            }
        }
    }
}
