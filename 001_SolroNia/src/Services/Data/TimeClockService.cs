/*
 * Sends employee time-clock requests, such as clock in, clock out, authentication, detail edits
 * and a report, to a remote request service. Each method adds tables to the DataSet the caller
 * passes in. Each adds a Store table built from AppSettings.StoreCurrent, so GetAgainStores or
 * other code must have set that first. The whole DataSet is serialized with Json.NET and sent as
 * facade "Employee" with the method's action name. The call blocks on .Result and returns the
 * service's reply string. Any exception is logged and becomes an empty string, so callers cannot
 * tell a failure from an empty reply.
 */
using SolroNia.Contracts.Base;
using SolroNia.Contracts.Data;
using SolroNia.Models;
using SolroNia.Utility;
using SolroNia.Utility.Logs;
using Newtonsoft.Json;
using System;
using System.Data;
using Xamarin.Forms;

namespace SolroNia.Services.Data
{
    public class TimeClockService : ITimeClockService
    {
        /// <summary>
        /// These three fields are overwritten on every call. They only carry the current request's
        /// values, and concurrent calls on one instance share them.
        /// </summary>
        string sTargetFacade = string.Empty;
        string sTargetAction = string.Empty;
        string dsParamsNew = string.Empty;

        public TimeClockService()
        {
        }

        public string ClockIn(DataSet dataSet)
        {
            try
            {
                DataTable dataTable = new DataTable();
                dataTable = ConvertObjectVsDataTable.ObjectToDataTable(AppSettings.StoreCurrent);
                dataTable.TableName = "Store";
                // Adding the table changes the caller's DataSet. If the same DataSet is passed
                // again, a second table named "Store" makes Tables.Add throw
                // DuplicateNameException, which the catch turns into an empty string.
                dataSet.Tables.Add(dataTable);

                sTargetFacade = "Employee";
                sTargetAction = "ClockIn";
                dsParamsNew = JsonConvert.SerializeObject(dataSet);
                // .Result blocks the calling thread until the request finishes. A failure inside
                // the task arrives as an AggregateException, which the catch below handles.
                string msgError = DependencyService.Get<IRequestService>().NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew).Result;
                return msgError;

            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("ClockIn() : TimeClockService", ex);
                return string.Empty;
            }
        }

        public string ClockOut(DataSet dataSet)
        {
            try
            {
                DataTable dataTableSessionID = new DataTable();
                // The session is added as a table named "SessionID" before the Store table, so the
                // clock-out request carries both.
                dataTableSessionID = ConvertObjectVsDataTable.ObjectToDataTable(AppSettings.GetSession());
                dataTableSessionID.TableName = "SessionID";
                dataSet.Tables.Add(dataTableSessionID);

                DataTable dataTableStore = new DataTable();
                dataTableStore = ConvertObjectVsDataTable.ObjectToDataTable(AppSettings.StoreCurrent);
                dataTableStore.TableName = "Store";
                dataSet.Tables.Add(dataTableStore);

                sTargetFacade = "Employee";
                sTargetAction = "ClockOut";
                dsParamsNew = JsonConvert.SerializeObject(dataSet);
                string msgError = DependencyService.Get<IRequestService>().NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew).Result;
                return msgError;

            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("ClockOut() : TimeClockService", ex);
                return string.Empty;
            }
        }

        public string LoginForTimeClock(DataSet dataSet)
        {
            try
            {
                // Fingerprint login is always turned off here. The single row sends
                // IsUsingFingerprint as the string "False" and an empty SampleBytes, both typed as
                // strings.
                DataTable dataTableFinger = new DataTable("Fingerprint");
                dataTableFinger.Columns.Add("IsUsingFingerprint", typeof(string));
                dataTableFinger.Columns.Add("SampleBytes", typeof(string));

                DataRow rowTableFinger = dataTableFinger.NewRow();
                rowTableFinger["IsUsingFingerprint"] = "False";
                rowTableFinger["SampleBytes"] = string.Empty;

                dataTableFinger.Rows.Add(rowTableFinger);
                dataSet.Tables.Add(dataTableFinger);


                DataTable dataTableStore = new DataTable();
                dataTableStore = ConvertObjectVsDataTable.ObjectToDataTable(AppSettings.StoreCurrent);
                dataTableStore.TableName = "Store";
                dataSet.Tables.Add(dataTableStore);

                sTargetFacade = "Employee";
                // The action is "Authentication", so this call checks the employee's login rather
                // than recording a clock event.
                sTargetAction = "Authentication";
                dsParamsNew = JsonConvert.SerializeObject(dataSet);
                string msgError = DependencyService.Get<IRequestService>().NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew).Result;
                return msgError;

            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("ClockIn() : TimeClockService", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Only the Store table is added here. Everything else the service needs must already be in
        /// the caller's DataSet.
        /// </summary>
        public string ClockOutForTimeClockDetail(DataSet dataSet)
        {
            try
            {
                DataTable dataTableStore = new DataTable();
                dataTableStore = ConvertObjectVsDataTable.ObjectToDataTable(AppSettings.StoreCurrent);
                dataTableStore.TableName = "Store";
                dataSet.Tables.Add(dataTableStore);

                sTargetFacade = "Employee";
                sTargetAction = "ClockOutForTimeClockDetail";
                dsParamsNew = JsonConvert.SerializeObject(dataSet);
                string msgError = DependencyService.Get<IRequestService>().NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew).Result;
                return msgError;

            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("ClockOutForTimeClockDetail() : TimeClockService", ex);
                return string.Empty;
            }
        }

        public string ClockInForTimeClockDetail(DataSet dataSet)
        {
            try
            {
                DataTable dataTableStore = new DataTable();
                dataTableStore = ConvertObjectVsDataTable.ObjectToDataTable(AppSettings.StoreCurrent);
                dataTableStore.TableName = "Store";
                dataSet.Tables.Add(dataTableStore);

                sTargetFacade = "Employee";
                sTargetAction = "ClockInForTimeClockDetail";
                dsParamsNew = JsonConvert.SerializeObject(dataSet);
                string msgError = DependencyService.Get<IRequestService>().NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew).Result;
                return msgError;

            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("ClockInForTimeClockDetail() : TimeClockService", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// The report request follows the same Store, serialize and send pattern. The report comes
        /// back as the service's reply string.
        /// </summary>
        public string GenerateEmployeeTimeClockReport(DataSet dataSet)
        {
            try
            {
                DataTable dataTableStore = new DataTable();
                dataTableStore = ConvertObjectVsDataTable.ObjectToDataTable(AppSettings.StoreCurrent);
                dataTableStore.TableName = "Store";
                dataSet.Tables.Add(dataTableStore);

                sTargetFacade = "Employee";
                sTargetAction = "GenerateEmployeeTimeClockReport";
                dsParamsNew = JsonConvert.SerializeObject(dataSet);
                string msgError = DependencyService.Get<IRequestService>().NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew).Result;
                return msgError;

            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GenerateEmployeeTimeClockReport() : TimeClockService", ex);
                return string.Empty;
            }
        }
    }
}
