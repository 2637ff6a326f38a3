/*
 * Opens or closes a cash shift for the current workstation through a sequence of "Security"
 * requests and records the outcome in AppSettings.IsOpenShift. Start_EndShift first initializes
 * the workstation through SecurityService, then sends the opening or closing amount, then logs
 * out, blocking on each task in turn. The two InitDataset helpers build the request bodies as
 * DataSets from the session, workstation, employee and store data held in AppSettings, and
 * Newtonsoft serializes them to JSON. Logout runs the logout step on its own.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using SolroNia.Contracts.Base;
using SolroNia.Model.Class;
using SolroNia.Model.Class.Start_EndOfShift;
using SolroNia.Models;
using SolroNia.Utility;
using SolroNia.Utility.Logs;
using Xamarin.Forms;
using Newtonsoft.Json;
using SolroNia.Utility.Const;

namespace SolroNia.Services.Data
{
    public class Start_EndShiftService
    {
        /// <summary>
        /// _Amount is the opening (or, with _close, closing) cash amount sent with the shift.
        /// </summary>
        public bool Start_EndShift(bool _close=false,decimal _Amount=0)
        {
            // Order matters: InitializeWorkstation runs first, then the amount request, then
            // logout.
            try
            {
                SolroNia.Services.Data.SecurityService securityService = new SecurityService();
                string result = securityService.InitializeWorkstation();
                // The initialization reply is cleared, so only the later replies decide the return
                // value.
                result = string.Empty;
                if (_close)
                {
                    // Both branches log out after sending the amount. The logout reply overwrites
                    // the amount reply, so the check below tests logout's reply.
                    result = this.closeAmount(InitDatasetFor_OpenCloseAmount(true, _Amount)).Result;
                    result = this.logout(InitDatasetFor_Logout()).Result;
                   
                }
                else
                {
                    result = this.openAmount(InitDatasetFor_OpenCloseAmount(false, _Amount)).Result;
                    result = this.logout(InitDatasetFor_Logout()).Result;

                }

                // Returns false when that reply is empty or equals constConnection.CheckServer,
                // and leaves IsOpenShift unchanged.
                if (string.IsNullOrEmpty(result) || result == constConnection.CheckServer)
                    return false;

                // Set only after a passing reply: opening (_close false) marks the shift open, and
                // closing marks it closed.
                AppSettings.IsOpenShift = !_close;
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including one from a blocked .Result, returns false without
                // touching IsOpenShift.
                MireTraOderLogger.Error("StartShif On Start_EndShiftService", ex);
                return false;
            }
        }

		/// <summary>
		/// openAmount, closeAmount and logout differ only in the action name they send to the
		/// "Security" facade.
		/// </summary>
        /// <summary>
        /// Signs the current employee out (Security/logout) and returns the raw reply.
        /// </summary>
        public string Logout()
        {
            // Blocks on the logout request and returns its reply without checking it or changing
            // IsOpenShift.
            return this.logout(InitDatasetFor_Logout()).Result;
        }

		private async Task<string> openAmount(DataSet dataSet)
		{
			// Newtonsoft writes each table under its TableName. Exceptions from the request
			// propagate to the caller's .Result.
			string dsParams = JsonConvert.SerializeObject(dataSet);




			string sTargetFacade = "Security";
			string sTargetAction = "openAmount";
			string dsParamsNew = dsParams;





			return await DependencyService.Get<IRequestService>().NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew);
		}


		private async Task<string> closeAmount(DataSet dataSet)
		{

			string dsParams = JsonConvert.SerializeObject(dataSet);



			string sTargetFacade = "Security";
			string sTargetAction = "closeAmount";
			string dsParamsNew = dsParams;




			return await DependencyService.Get<IRequestService>().NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew);
		}

		/// <summary>
		/// Sends the four-table body from InitDatasetFor_Logout. Both Logout and Start_EndShift use
		/// this method.
		/// </summary>
		private async Task<string> logout(DataSet dataSet)
		{
			string dsParams = JsonConvert.SerializeObject(dataSet);



			string sTargetFacade = "Security";
			string sTargetAction = "logout";
			string dsParamsNew = dsParams;
	


			return await DependencyService.Get<IRequestService>().NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew);
		}

        /// <summary>
        /// Builds the amount body: SessionID and Workstation tables from AppSettings, then either a
        /// ClosingAmount or an OpeningAmount table. For example, _close true with _Amount 150 gives
        /// a ClosingAmount table holding 150, the current workstation and store IDs, and
        /// RunningMode "2".
        /// </summary>
        private DataSet InitDatasetFor_OpenCloseAmount(bool _close=false,decimal _Amount=0)
        {
            DataSet dataSet = new DataSet();
            DataTable paramTable = new DataTable();


            paramTable = Utility.ConvertObjectVsDataTable.ObjectToDataTable<SessionModel>(AppSettings.GetSession());
            paramTable.TableName = "SessionID";
            dataSet.Tables.Add(paramTable);

            paramTable = new DataTable();
            // The Workstation table comes from GetWorkstation(), while the WorkstationID inside
            // the amount models is read from the WorkStation property.
            paramTable = Utility.ConvertObjectVsDataTable.ObjectToDataTable<Workstation>(AppSettings.GetWorkstation());
            paramTable.TableName = "Workstation";
            dataSet.Tables.Add(paramTable);

            if (_close)
            {
                Closing_Amount closing_Amount = new Closing_Amount();
                closing_Amount.ClosingAmount = _Amount;
                closing_Amount.WorkstationID = AppSettings.WorkStation?.WorkstationID;
                closing_Amount.StoreID = AppSettings.StoreCurrent?.StoreID;
                closing_Amount.RunningMode = "2";


                paramTable = new DataTable();
                paramTable = Utility.ConvertObjectVsDataTable.ObjectToDataTable<Closing_Amount>(closing_Amount);
                paramTable.TableName = "ClosingAmount";
                dataSet.Tables.Add(paramTable);
            }
            else
            {
                Opening_Amount opening_Amount = new Opening_Amount();
                opening_Amount.OpeningAmount = _Amount;
                opening_Amount.WorkstationID = AppSettings.WorkStation?.WorkstationID;
                opening_Amount.StoreID = AppSettings.StoreCurrent?.StoreID;
                opening_Amount.RunningMode = "2";


                paramTable = new DataTable();
                paramTable = Utility.ConvertObjectVsDataTable.ObjectToDataTable<Opening_Amount>(opening_Amount);
                paramTable.TableName = "OpeningAmount";
                dataSet.Tables.Add(paramTable);
            }
            return dataSet;
        }

        /// <summary>
        /// Builds the logout body with tables in this order: SessionID, WorkstationID, Emplyees and
        /// Store.
        /// </summary>
        private DataSet InitDatasetFor_Logout()
        {
            DataSet dataSet = new DataSet();
            DataTable paramTable = new DataTable();

            paramTable = Utility.ConvertObjectVsDataTable.ObjectToDataTable<SessionModel>(AppSettings.GetSession());
            paramTable.TableName = "SessionID";
            dataSet.Tables.Add(paramTable);

            paramTable = new DataTable();
            // The column is added without a type, so DataTable makes it a string column. The table
            // holds one row with the current workstation ID.
            paramTable.Columns.Add("WorkstationID");
            paramTable.TableName = "WorkstationID";
            paramTable.Rows.Add(AppSettings.WorkStation?.WorkstationID);
            dataSet.Tables.Add(paramTable);

            paramTable = Utility.ConvertObjectVsDataTable.ObjectToDataTable<EmployeeModel>(AppSettings.Employee);
            paramTable.TableName = "Emplyees";
            dataSet.Tables.Add(paramTable);



            paramTable = new DataTable();
            paramTable = Utility.ConvertObjectVsDataTable.ObjectToDataTable<StoreModel>(AppSettings.StoreCurrent);
            paramTable.TableName = "Store";
            dataSet.Tables.Add(paramTable);

            return dataSet;
        }




    }
}
