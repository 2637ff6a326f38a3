/*
 * Requests every auto-send message for the current store. The session object and StoreCurrent are
 * each turned into a table, packed into one DataSet and serialized. The JSON goes through the
 * shared request service under facade "AutoSendMesssage", and its response text comes back
 * unchanged.
 */
using SolroNia.Contracts.Base;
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
    class AutoSendMesssageService
    {
        /// <summary>
        /// These fields are per-instance scratch values that each call overwrites.
        /// </summary>
        string sTargetFacade = string.Empty;
        string sTargetAction = string.Empty;
        string dsParamsNew = string.Empty;
        public string findAutoSendMesssageAll()
        {
            try
            {
                DataSet ds = new DataSet();
                DataTable dt = new DataTable("Sessions");
                // The session object from AppSettings becomes the first table of the payload.
                dt = ConvertObjectVsDataTable.ObjectToDataTable(AppSettings.GetSession());
                ds.Tables.Add(dt);

                dt = new DataTable();
                dt = ConvertObjectVsDataTable.ObjectToDataTable(AppSettings.StoreCurrent);
                dt.TableName = "Store";
                ds.Tables.Add(dt);

                this.sTargetFacade = "AutoSendMesssage";
                this.sTargetAction = "findAutoSendMesssageAll";
                dsParamsNew = Newtonsoft.Json.JsonConvert.SerializeObject(ds);

                // .Result waits on the request task. Any failure, including a faulted task,
                // reaches the catch.
                return DependencyService.Get<IRequestService>().NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew).Result;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("findAutoSendMesssageAll() : ", ex);
                // On error the exception is logged and an empty string is returned, not null.
                return string.Empty;
            }
        }
    }
}
