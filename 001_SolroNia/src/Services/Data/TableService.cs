/*
 * Requests the full table list from the server's "Table" facade. findTableAll builds a DataSet
 * from the session and Store data in AppSettings, serializes it with Newtonsoft, sends it through
 * IRequestService and blocks for the reply. Any exception is logged and returned as an empty
 * string.
 */
using System;
using System.Data;
using SolroNia.Utility;
using Xamarin.Forms;
using Newtonsoft.Json;
using SolroNia.Contracts.Base;
using SolroNia.Contracts.Data;
using SolroNia.Models;
using SolroNia.Model.Class;
using SolroNia.Utility.Logs;
     

namespace SolroNia.Services.Data
{
    class TableService
    {
		public string findTableAll()
		{
			try
			{
				DataSet dataSet = new DataSet();
				//parameter 1
				DataTable paramTable = new DataTable("Sessions");
				paramTable = Utility.ConvertObjectVsDataTable.ObjectToDataTable<SessionModel>(AppSettings.GetSession());
				dataSet.Tables.Add(paramTable);

				paramTable = new DataTable();
				paramTable = Utility.ConvertObjectVsDataTable.ObjectToDataTable<StoreModel>(AppSettings.StoreCurrent);
				paramTable.TableName = "Store";
				dataSet.Tables.Add(paramTable);

				sTargetFacade = "Table";
				sTargetAction = "findTableAll";
				dsParamsNew = JsonConvert.SerializeObject(dataSet);

				return DependencyService.Get<IRequestService>().NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew).Result;
			}
			catch (Exception ex)
			{
				MireTraOderLogger.Error("findTableAll() : ", ex);
				return string.Empty;
			}
		}

		/// <summary>
		/// Request state, assigned inside findTableAll just before sending.
		/// </summary>
		string sTargetFacade = string.Empty;
		string sTargetAction = string.Empty;
		string dsParamsNew = string.Empty;

	}
}
