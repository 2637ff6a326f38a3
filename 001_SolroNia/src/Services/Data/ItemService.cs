/*
 * Requests items from the backend for a fixed page range. FindItemAllBeginEnd builds a Page with
 * Begin 0 and End 9999 and converts it and the current store to tables. It serializes the DataSet
 * and sends it under facade "Item", returning the response text or "" after logging an exception.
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
    class ItemService
    {
        string sTargetFacade = string.Empty;
        string sTargetAction = string.Empty;
        string dsParamsNew = string.Empty;
        public string FindItemAllBeginEnd()
        {
            try
            {
                // The bounds are fixed here, so every call asks for the same 0 to 9999 range.
                Model.Class.Page _item = new Model.Class.Page
                {
                    Begin = 0,
                    End = 9999
                };
                DataSet ds = new DataSet();
                DataTable dt = new DataTable("Page");
                // Unlike the Store table, this table is not renamed after conversion, so its JSON
                // key is whatever name ObjectToDataTable gives it.
                dt = ConvertObjectVsDataTable.ObjectToDataTable(_item);
                ds.Tables.Add(dt);
                dt = new DataTable();
                dt = ConvertObjectVsDataTable.ObjectToDataTable(AppSettings.StoreCurrent);
                dt.TableName = "Store";
                ds.Tables.Add(dt);

                this.sTargetFacade = "Item";
                this.sTargetAction = "findItemAllBeginEnd";
                dsParamsNew = Newtonsoft.Json.JsonConvert.SerializeObject(ds);

                // .Result blocks the caller until the request completes. A failure is caught and
                // logged below.
                return DependencyService.Get<IRequestService>().NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew).Result;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("findItemAllBeginEnd() : ", ex);
                return string.Empty;
            }
        }
    }
}
