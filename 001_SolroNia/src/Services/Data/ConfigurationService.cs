/*
 * Sends configuration requests through IRequestService using three routes. GetTicketNotes uses
 * NewProcessRequest with a session and store payload. Terminal, workstation and store-list calls
 * use NewProcessRequestServer with facade "ConfigurationFacade". Terminal selection and the
 * printer test use NewProcessPhoneRequest, which takes only an action and a payload. Every method
 * blocks on .Result and returns the raw response string. Every method except
 * SaveSelectedTerminalAsync logs exceptions and returns "".
 */
using SolroNia.Contracts.Base;
using SolroNia.Contracts.Data;
using SolroNia.Model.Class;
using SolroNia.Utility;
using SolroNia.Utility.Logs;
using System;
using System.Data;
using System.Dynamic;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using Xamarin.Forms;

namespace SolroNia.Services.Data
{
    class ConfigurationService : IConfigurationService
    {
        /// <summary>
        /// Shared by all methods and overwritten on each call, so they describe only the most
        /// recent request.
        /// </summary>
        string sTargetFacade = string.Empty;
        string sTargetAction = string.Empty;
        string dsParamsNew = string.Empty;
        /// <summary>
        /// Unlike the other services, this one builds the session part by hand from the OAuth token
        /// rather than from AppSettings.GetSession().
        /// </summary>
        public string GetTicketNotes()
        {
            try
            {
                DataSet ds = new DataSet();
                // The table and its single column are both named SessionID and hold exactly one
                // row. In JSON this becomes an array with one object whose SessionID field is the
                // token.
                DataTable dt = new DataTable("SessionID");
                dt.Columns.Add("SessionID", typeof(string));
                DataRow newRow = dt.NewRow();
                newRow["SessionID"] = AppSettings.OAuth_Token;
                dt.Rows.Add(newRow);
                ds.Tables.Add(dt);

                dt = new DataTable();
                dt = ConvertObjectVsDataTable.ObjectToDataTable(AppSettings.StoreCurrent);
                dt.TableName = "Store";
                ds.Tables.Add(dt);
                // Facade "Configuration" differs from the "ConfigurationFacade" name the
                // server-route methods below use.
                sTargetFacade = "Configuration";
                sTargetAction = "getTicketNotes";
                dsParamsNew = Newtonsoft.Json.JsonConvert.SerializeObject(ds);

                return DependencyService.Get<IRequestService>().NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew).Result;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GetTicketNotes() : ", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// No payload is sent: dsParamsNew is set to "" before the server call.
        /// </summary>
        public string GetListTerminal()
        {
            try
            {
                this.sTargetFacade = "ConfigurationFacade";
                this.sTargetAction = "GetListTerminal";
                dsParamsNew = string.Empty;

                return DependencyService.Get<IRequestService>().NewProcessRequestServer(sTargetFacade, sTargetAction, dsParamsNew).Result;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GetListTerminal() : ", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Routes to the server request with action GetTerminalDetailById and an empty payload.
        /// </summary>
        public string GetTerminalDetailById(string TermianlId)
        {
            try
            {
                this.sTargetFacade = "ConfigurationFacade";
                this.sTargetAction = "GetTerminalDetailById";
                dsParamsNew = string.Empty;

                return DependencyService.Get<IRequestService>().NewProcessRequestServer(sTargetFacade, sTargetAction, dsParamsNew).Result;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GetTerminalDetailById() : ", ex);
                return string.Empty;
            }
        }

        //Terminals

        public string UpdateTerminalDetails(Model.TerminalDetails terminal)
        {
            // The whole terminal object becomes one table named TerminalDetails. No session or
            // store table is added.
            try
            {
                DataSet ds = new DataSet();
                DataTable dt = new DataTable();
                dt = ConvertObjectVsDataTable.ObjectToDataTable(terminal);
                dt.TableName = "TerminalDetails";
                ds.Tables.Add(dt);

                this.sTargetFacade = "ConfigurationFacade";
                this.sTargetAction = "UpdateTerminalDetails";
                dsParamsNew = Newtonsoft.Json.JsonConvert.SerializeObject(ds);

                return DependencyService.Get<IRequestService>().NewProcessRequestServer(sTargetFacade, sTargetAction, dsParamsNew).Result;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("UpdateTerminalDetails() : ", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Builds a three-table payload in order: TerminalDetails, then Configuration, then Store.
        /// It sends that payload through the phone route with action "AwaitSaveSelectedTerminal".
        /// </summary>
        public string SaveSelectedTerminalAsync(Model.TerminalDetails terminal, Models.WorkstationModel workstation, bool isForced = false, bool isSelected = true)
        {
            DataSet ds = new DataSet();
            //first dataset
            using (DataTable terminalTable = ConvertObjectVsDataTable.ObjectToDataTable(terminal))
            {
                terminalTable.TableName = "TerminalDetails";
                ds.Tables.Add(terminalTable);
            }

            // This is a one-row table of flags plus the workstation id. With the defaults
            // (isForced false, isSelected true), the row serializes as
            // {"IsForced":false,"IsSelected":true,"WorkstationID":...}. A null workstation throws
            // NullReferenceException here.
            DataTable dt = new DataTable("Configuration");
            dt.Columns.Add("IsForced", typeof(bool));
            dt.Columns.Add("IsSelected", typeof(bool));
            dt.Columns.Add("WorkstationID", typeof(string));
            DataRow newRow = dt.NewRow();
            newRow["IsForced"] = isForced;
            newRow["IsSelected"] = isSelected;
            newRow["WorkstationID"] = workstation.WorkstationID;

            dt.Rows.Add(newRow);
            ds.Tables.Add(dt);

            // The current store is appended last under the name "Store".
            dt = new DataTable();
            dt = ConvertObjectVsDataTable.ObjectToDataTable(AppSettings.StoreCurrent);
            dt.TableName = "Store";
            ds.Tables.Add(dt);

            //convert to json data
            dsParamsNew = Newtonsoft.Json.JsonConvert.SerializeObject(ds);
            // sTargetFacade is not set here because NewProcessPhoneRequest takes no facade.
            this.sTargetAction = "AwaitSaveSelectedTerminal";
            // There is no try/catch in this method. Any exception, including a faulted task
            // surfaced by .Result, reaches the caller.
            return DependencyService.Get<IRequestService>().NewProcessPhoneRequest(sTargetAction, dsParamsNew).Result;
        }

        public string UpdateTerminalDetailsWorkstation(Model.TerminalDetails terminal)
        {
            // Builds the same TerminalDetails payload as UpdateTerminalDetails. Only the action
            // name differs.
            try
            {
                DataSet ds = new DataSet();
                DataTable dt = new DataTable();
                dt = ConvertObjectVsDataTable.ObjectToDataTable(terminal);
                dt.TableName = "TerminalDetails";
                ds.Tables.Add(dt);

                this.sTargetFacade = "ConfigurationFacade";
                this.sTargetAction = "UpdateTerminalDetailsWorkstation";
                dsParamsNew = Newtonsoft.Json.JsonConvert.SerializeObject(ds);

                return DependencyService.Get<IRequestService>().NewProcessRequestServer(sTargetFacade, sTargetAction, dsParamsNew).Result;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("UpdateTerminalDetails() : ", ex);
                return string.Empty;
            }
        }

        public string UpdateWorkstationUnPairForSOrder(string WorkstationId)
        {
            try
            {
                // Sends only an id: a one-row table "Workstation" with a single WorkstationID
                // column set from the argument.
                DataSet ds = new DataSet();
                DataTable dt = new DataTable();
                dt.TableName = "Workstation";
                dt.Columns.Add("WorkstationID", typeof(string));
                DataRow newRow = dt.NewRow();
                newRow["WorkstationID"] = WorkstationId;
                dt.Rows.Add(newRow);
                ds.Tables.Add(dt);

                this.sTargetFacade = "ConfigurationFacade";
                this.sTargetAction = "UpdateWorkstationUnPairForSOrder";
                dsParamsNew = Newtonsoft.Json.JsonConvert.SerializeObject(ds);

                return DependencyService.Get<IRequestService>().NewProcessRequestServer(sTargetFacade, sTargetAction, dsParamsNew).Result;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("UpdateWorkstationUnPairForSOrder() : ", ex);
                return string.Empty;
            }
        }
        //wokbench

        public string UpdateWorkstationById(Models.WorkstationModel workstation)
        {
            try
            {
                // The full workstation model is serialized as table "Workstation". The server
                // action is "UpdateWorkstation", not the method's name.
                DataSet ds = new DataSet();
                DataTable dt = new DataTable();
                dt = ConvertObjectVsDataTable.ObjectToDataTable(workstation);
                dt.TableName = "Workstation";
                ds.Tables.Add(dt);

                this.sTargetFacade = "ConfigurationFacade";
                this.sTargetAction = "UpdateWorkstation";
                dsParamsNew = Newtonsoft.Json.JsonConvert.SerializeObject(ds);

                return DependencyService.Get<IRequestService>().NewProcessRequestServer(sTargetFacade, sTargetAction, dsParamsNew).Result;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("UpdateWorkstationById() : ", ex);
                return string.Empty;
            }
        }

        public string PrinterTest(string PrinterName)
        {
            try
            {
                // The anonymous object serializes to one flat JSON object with these six
                // properties, and Status is always true. TerminalIp becomes "N/A" when the stored
                // IP is null or empty. A null AppSettings.TerminalInfo throws and ends in the
                // catch.
                var queryParams = new
                {
                    Status = true,
                    AppVersion = DependencyService.Get<IAppService>().GetVersionNumber(),
                    DeviceIp = DependencyService.Get<IDeviceService>().GetIpAddress(),
                    DeviceName = DependencyService.Get<IDeviceService>().GetDeviceName(),
                    PrinterName = PrinterName,
                    TerminalIp = string.IsNullOrEmpty(AppSettings.TerminalInfo.IPAddress) ? "N/A" : AppSettings.TerminalInfo.IPAddress,
                };

                string targetAction = "PrinterTest";
                string payload = Newtonsoft.Json.JsonConvert.SerializeObject(queryParams);
                return DependencyService.Get<IRequestService>().NewProcessPhoneRequest(targetAction, payload).Result;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("PrinterTest() : ", ex);
                return string.Empty;
            }
        }

        public string GetAllStores()
        {
            try
            {
                // The store list is requested with action LoadStoreListForTransferSlip and an
                // empty payload.
                this.sTargetFacade = "ConfigurationFacade";
                this.sTargetAction = "LoadStoreListForTransferSlip";
                dsParamsNew = string.Empty;

                return DependencyService.Get<IRequestService>().NewProcessRequestServer(sTargetFacade, sTargetAction, dsParamsNew).Result;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GetAllStores() : ", ex);
                return string.Empty;
            }
        }
    }
}
