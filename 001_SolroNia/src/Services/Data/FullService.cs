/*
 * Backend lookups keyed by a caller-supplied id. FindTableByAreaId sends a one-row Areas table
 * plus the current store under facade "Table". GetAreaListDataPDA sends a one-row Store table
 * built only from the given id under facade "Area". Both use NewProcessRequest, block on .Result
 * and return the raw response, or "" after logging an error.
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
    public class FullService : IFullService
    {
        string sTargetFacade = string.Empty;
        string sTargetAction = string.Empty;
        string dsParamsNew = string.Empty;

        public string FindTableByAreaId(string AreaId)
        {
            try
            {
                DataSet ds = new DataSet();
                // The table has one AreaID column and exactly one row set from the argument. It is
                // followed by the full current store under "Store".
                DataTable dt = new DataTable("Areas");
                dt.Columns.Add("AreaID", typeof(string));
                DataRow newRow = dt.NewRow();
                newRow["AreaID"] = AreaId;
                dt.Rows.Add(newRow);
                ds.Tables.Add(dt);

                dt = new DataTable();
                dt = ConvertObjectVsDataTable.ObjectToDataTable(AppSettings.StoreCurrent);
                dt.TableName = "Store";
                ds.Tables.Add(dt);

                this.sTargetFacade = "Table";
                this.sTargetAction = "findTableByAreaId";
                dsParamsNew = Newtonsoft.Json.JsonConvert.SerializeObject(ds);

                return DependencyService.Get<IRequestService>().NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew).Result;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("FindTableByAreaId() : ", ex);
                return string.Empty;
            }
        }

        public string GetAreaListDataPDA(string StoreId)
        {
            try
            {
                DataSet ds = new DataSet();
                // The store comes from the argument, not AppSettings. The payload is only
                // {"Store":[{"StoreID":...}]}, with no session table.
                DataTable dt = new DataTable("Store");
                dt.Columns.Add("StoreID", typeof(string));
                DataRow newRow = dt.NewRow();
                newRow["StoreID"] = StoreId;
                dt.Rows.Add(newRow);
                ds.Tables.Add(dt);

                this.sTargetFacade = "Area";
                // This uses the same facade and action as AreaService.findAreaAll, but with the
                // lighter payload built above.
                this.sTargetAction = "findAreaAll";
                dsParamsNew = Newtonsoft.Json.JsonConvert.SerializeObject(ds);

                return DependencyService.Get<IRequestService>().NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew).Result;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GetAreaListDataPDA() : ", ex);
                return string.Empty;
            }
        }
    }
}
