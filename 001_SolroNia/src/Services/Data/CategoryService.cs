/*
 * Loads all categories for the current store from the backend. The session and current store are
 * packed as two tables of a DataSet, serialized with Json.NET and sent with facade "Category" and
 * action "findCategoryAll". The caller receives the unparsed response text.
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
    class CategoryService
    {
        /// <summary>
        /// Target and payload fields are rewritten by every call, so they only reflect the latest
        /// request.
        /// </summary>
        string sTargetFacade = string.Empty;
        string sTargetAction = string.Empty;
        string dsParamsNew = string.Empty;
        public string findCategoryAll()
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

                this.sTargetFacade = "Category";
                this.sTargetAction = "findCategoryAll";
                // The serialized DataSet becomes one JSON object whose properties are the table
                // names.
                dsParamsNew = Newtonsoft.Json.JsonConvert.SerializeObject(ds);

                return DependencyService.Get<IRequestService>().NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew).Result;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("findCategoryAll() : ", ex);
                // Failures are logged and reported as an empty string.
                return string.Empty;
            }
        }
    }
}
