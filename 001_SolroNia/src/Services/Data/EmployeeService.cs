/*
 * Requests employees together with store data for the current store. GetEmployeeAndStore builds a
 * DataSet with two tables from StoreCurrent and serializes it with Json.NET. It sends that under
 * facade "Employee" and returns the unparsed response, or "" after logging any exception.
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
    public class EmployeeService : IEmployeeService
    {
        string sTargetFacade = string.Empty;
        string sTargetAction = string.Empty;
        string dsParamsNew = string.Empty;
        public string GetEmployeeAndStore()
        {
            try
            {
                DataSet ds = new DataSet();

                // This new Store carries only the current StoreID. The ?. yields a null id when no
                // current store is set.
                Store _items = new Store
                {
                    StoreID = AppSettings.StoreCurrent?.StoreID
                };

                DataTable dt = new DataTable();
                dt = ConvertObjectVsDataTable.ObjectToDataTable(_items);
                // The store id-only table is named "Stores". The next table, holding the full
                // current store, is named "Store", so the id goes out twice.
                dt.TableName = "Stores";
                ds.Tables.Add(dt);

                dt = new DataTable();
                dt = ConvertObjectVsDataTable.ObjectToDataTable(AppSettings.StoreCurrent);
                dt.TableName = "Store";
                ds.Tables.Add(dt);

                this.sTargetFacade = "Employee";
                this.sTargetAction = "GetEmployeeAndStore";
                dsParamsNew = Newtonsoft.Json.JsonConvert.SerializeObject(ds);

                // .Result blocks until the request task completes. Failures land in the catch.
                return DependencyService.Get<IRequestService>().NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew).Result;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GetEmployeeAndStore() : ", ex);
                return string.Empty;
            }
        }
    }
}
