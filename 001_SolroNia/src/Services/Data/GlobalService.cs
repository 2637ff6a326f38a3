/*
 * Sends the app version to the backend as a check. CheckVersion wraps AppSettings.Version in a
 * Cls_Version object and packs it with the current store into a DataSet. It serializes that to
 * JSON and calls facade "Global" with action "sayHello", returning the raw response, or "" if
 * anything throws.
 */
using SolroNia.Contracts.Base;
using SolroNia.Contracts.Data;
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
    public class GlobalService : IGlobalService
    {
        string sTargetFacade = string.Empty;
        string sTargetAction = string.Empty;
        string dsParamsNew = string.Empty;
        public string CheckVersion()
        {
            try
            {
                DataSet ds = new DataSet();

                // Only Version is set on this object, so any other properties it has are sent with
                // their defaults.
                Model.Class.Global.Cls_Version _items = new Model.Class.Global.Cls_Version
                {
                    Version = AppSettings.Version
                };
                DataTable dt = new DataTable("Version");
                dt = ConvertObjectVsDataTable.ObjectToDataTable(_items);
                // The table is renamed after conversion, so its JSON key is always "Version".
                dt.TableName = "Version";
                ds.Tables.Add(dt);

                dt = new DataTable();
                dt = ConvertObjectVsDataTable.ObjectToDataTable(AppSettings.StoreCurrent);
                dt.TableName = "Store";
                ds.Tables.Add(dt);

                this.sTargetFacade = "Global";
                // The server action is "sayHello", not the method's name. The log below uses that
                // action name.
                this.sTargetAction = "sayHello";
                dsParamsNew = Newtonsoft.Json.JsonConvert.SerializeObject(ds);

                return DependencyService.Get<IRequestService>().NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew).Result;
            }
            catch (Exception ex)
            {
                // Errors are logged and an empty string is returned, not null.
                MireTraOderLogger.Error("sayHello() : ", ex);
                return string.Empty;
            }
        }
    }
}
