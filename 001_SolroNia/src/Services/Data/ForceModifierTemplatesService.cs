/*
 * Loads all force-modifier templates for the current store. The session object and StoreCurrent
 * become two tables in one DataSet. The serialized JSON is sent under facade
 * "ForceModifierTemplate" and action "GetAllForceModifierTemplate", and the response text comes
 * back unchanged.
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
    public class ForceModifierTemplatesService
    {
        /// <summary>
        /// Each call overwrites these fields before sending, so they hold only the latest request.
        /// </summary>
        string sTargetFacade = string.Empty;
        string sTargetAction = string.Empty;
        string dsParamsNew = string.Empty;
        public string GetAllForceModifierTemplate()
        {
            try
            {
                DataSet ds = new DataSet();
                DataTable dt = new DataTable("Sessions");
                dt = ConvertObjectVsDataTable.ObjectToDataTable(AppSettings.GetSession());
                ds.Tables.Add(dt);

                dt = new DataTable();
                dt = ConvertObjectVsDataTable.ObjectToDataTable(AppSettings.StoreCurrent);
                dt.TableName = "Store";
                ds.Tables.Add(dt);

                this.sTargetFacade = "ForceModifierTemplate";
                this.sTargetAction = "GetAllForceModifierTemplate";
                // Json.NET turns the DataSet into an object keyed by table name, each table an
                // array of rows.
                dsParamsNew = Newtonsoft.Json.JsonConvert.SerializeObject(ds);

                return DependencyService.Get<IRequestService>().NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew).Result;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GetAllForceModifierTemplate() : ", ex);
                // Any exception, including a faulted request task seen through .Result, is logged
                // and returned as "".
                return string.Empty;
            }
        }
    }
}
