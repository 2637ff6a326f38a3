/*
 * Asks the backend for all areas of the current store. findAreaAll puts the session and the
 * current store into one DataSet, serializes it to JSON and sends it under facade "Area" and
 * action "findAreaAll". The raw response string is returned as is.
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
    class AreaService
    {
        /// <summary>
        /// These three fields hold the target and payload of the latest call. findAreaAll
        /// overwrites all three before each request.
        /// </summary>
        string sTargetFacade = string.Empty;
        string sTargetAction = string.Empty;
        string dsParamsNew = string.Empty;
        public string findAreaAll()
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

                this.sTargetFacade = "Area";
                this.sTargetAction = "findAreaAll";
                // Json.NET writes a DataSet as an object with one property per table name, each
                // holding an array of row objects, so the store appears under "Store".
                dsParamsNew = Newtonsoft.Json.JsonConvert.SerializeObject(ds);

                // .Result blocks the calling thread until the request task ends. A faulted task
                // throws here and is handled by the catch below.
                return DependencyService.Get<IRequestService>().NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew).Result;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("findAreaAll() : ", ex);
                // Any exception is logged and turned into an empty string, so callers must treat
                // "" as failure.
                return string.Empty;
            }
        }
    }
}
