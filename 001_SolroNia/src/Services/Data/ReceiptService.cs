/*
 * Sends receipt and ticket requests to a remote server and returns each raw response string
 * unchanged. Most methods build a DataSet of named tables. These are usually a one-row parameter
 * table, sometimes a SessionID table carrying AppSettings.OAuth_Token, and usually a "Store" table
 * converted from AppSettings.StoreCurrent. The DataSet is serialized to JSON with Json.NET and
 * handed, with a facade and action name, to the IRequestService resolved through Xamarin.Forms
 * DependencyService, blocking on its task. Any exception along the way is logged and turned into
 * an empty string, which is also what GetConfigurationInfo returns without making a request.
 */
using SolroNia.Contracts.Base;
using SolroNia.Contracts.Data;
using SolroNia.Model.Class;
using SolroNia.Model.Class.Params;
using SolroNia.Models;
using SolroNia.Utility;
using SolroNia.Utility.Logs;
using Newtonsoft.Json;
using System;
using System.Data;
using Xamarin.Forms;

namespace SolroNia.Services.Data
{
    public class ReceiptService : IReceiptService
    {
        /// <summary>
        /// These three fields hold the facade, action and JSON payload of the latest call. Each
        /// instance method overwrites all three just before sending, and no method reads a value
        /// left by an earlier call. Two calls running at once on one instance share these fields,
        /// so one call's values can replace the other's between assignment and use.
        /// </summary>
        private string sTargetFacade = string.Empty;
        private string sTargetAction = string.Empty;
        private string dsParamsNew = string.Empty;
        /// <summary>
        /// Check exist table by id (Open Ticket)
        /// </summary>
        /// <param name="TableID"></param>
        /// <returns></returns>
        public string CheckExistTableByID(string TableID)
        {
            try
            {
                // Sends three tables in the order SessionID, Table, Store. A DataSet keeps tables
                // in the order Tables.Add is called, and the JSON follows that order.
                DataSet _ds = new DataSet();
                DataTable dt = new DataTable("Table");
                dt.Columns.Add("ID", typeof(string));

                DataTable _dtSessionID = new DataTable("SessionID");
                _dtSessionID.Columns.Add("SessionID", typeof(string));

                DataRow _drSession = _dtSessionID.NewRow();
                _drSession["SessionID"] = AppSettings.OAuth_Token;

                DataRow dr = dt.NewRow();
                dr["ID"] = TableID;

                // NewRow only creates a detached row with the table's columns. Without Rows.Add,
                // the table would serialize with no rows and the ID or token would not reach the
                // server.
                _dtSessionID.Rows.Add(_drSession);
                dt.Rows.Add(dr);
                _ds.Tables.Add(_dtSessionID);
                _ds.Tables.Add(dt);

                //store

                dt = new DataTable();
                // The converted object is renamed to "Store" because Json.NET writes each
                // DataTable as a property keyed by its TableName. For example, the payload becomes
                // {"SessionID":[{"SessionID":token}],"Table":[{"ID":TableID}],"Store":[...]}.
                dt = Utility.ConvertObjectVsDataTable.ObjectToDataTable(AppSettings.StoreCurrent);
                dt.TableName = "Store";
                _ds.Tables.Add(dt);

                sTargetFacade = "Receipt";
                sTargetAction = "checkExistTableByID";

                dsParamsNew = JsonConvert.SerializeObject(_ds);
                // .Result blocks the calling thread until the request task finishes. If the task
                // faults, an AggregateException is thrown here and handled by the catch below.
                return DependencyService.Get<IRequestService>().NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew).Result;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error($"CheckExistTableByID() : ", ex);
                // Callers get string.Empty on any failure, including a fault in the request
                // itself, so an empty result must be treated as "no data".
                return string.Empty;
            }
        }

        /// <summary>
        /// Tìm danh sách Open Order
        /// </summary>
        /// <returns></returns>
        public string FindOpenReceiptAll()
        {
            try
            {
                DataSet _ds = new DataSet();

                DataTable _dtSessionID = new DataTable("SessionID");
                _dtSessionID.Columns.Add("SessionID", typeof(string));

                DataRow _drSession = _dtSessionID.NewRow();
                _drSession["SessionID"] = AppSettings.OAuth_Token;

                _dtSessionID.Rows.Add(_drSession);
                _ds.Tables.Add(_dtSessionID);

                //workstation
                Workstation workstation = new Workstation();
                // The null-conditional leaves WorkstationID null when AppSettings.WorkStation is
                // not set. The request is still sent in that case rather than failing here.
                workstation.WorkstationID = AppSettings.WorkStation?.WorkstationID;
                workstation.IsSaleReceiptFromOrder = false;
                workstation.StoreID = AppSettings.StoreCurrent?.StoreID;
                workstation.IsRemoteStore = "2";//lưu kho trung tâm

                DataTable _dt = new DataTable();
                // The Workstation object is flattened into a table named "Workstation". The
                // payload order is SessionID, Workstation, Store.
                _dt = Utility.ConvertObjectVsDataTable.ObjectToDataTable(workstation);
                _dt.TableName = "Workstation";
                _ds.Tables.Add(_dt);

                //store

                _dt = new DataTable();
                _dt = Utility.ConvertObjectVsDataTable.ObjectToDataTable(AppSettings.StoreCurrent);
                _dt.TableName = "Store";
                _ds.Tables.Add(_dt);

                sTargetFacade = "Receipt";
                sTargetAction = "findOpenReceiptAll";

                dsParamsNew = JsonConvert.SerializeObject(_ds);
                return DependencyService.Get<IRequestService>().NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew).Result;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error($"FindOpenReceiptAll() : ", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Tìm 1 Receipt theo ID
        /// </summary>
        /// <param name="ReceiptID"></param>
        /// <returns></returns>
        public string FindReceiptById(string ReceiptID)
        {
            try
            {
                DataSet _ds = new DataSet();
                // The key column here is the lowercase "id", while CheckExistTableByID and
                // GetOnlySaleReceiptByID use "ID". Keep the casing this action receives, since the
                // JSON property name comes straight from the column name.
                DataTable _dt = new DataTable("Receipt");
                _dt.Columns.Add("id", typeof(string));
                _dt.Columns.Add("WorkstationID", typeof(string));
                _dt.Columns.Add("WorkstationName", typeof(string));

                DataRow dr = _dt.NewRow();
                dr["id"] = ReceiptID;
                dr["WorkstationID"] = AppSettings.WorkStation?.WorkstationID;
                dr["WorkstationName"] = AppSettings.WorkStation?.WorkstationName;
                _dt.Rows.Add(dr);

                DataTable _dtSessionID = new DataTable("SessionID");
                _dtSessionID.Columns.Add("SessionID", typeof(string));

                DataRow _drSessionID = _dtSessionID.NewRow();
                _drSessionID["SessionID"] = AppSettings.OAuth_Token;
                _dtSessionID.Rows.Add(_drSessionID);

                // The Receipt table is added before SessionID here, giving the order Receipt,
                // SessionID, Store.
                _ds.Tables.Add(_dt);
                _ds.Tables.Add(_dtSessionID);

                _dt = new DataTable();
                _dt = Utility.ConvertObjectVsDataTable.ObjectToDataTable(AppSettings.StoreCurrent);
                _dt.TableName = "Store";
                _ds.Tables.Add(_dt);

                sTargetFacade = "Receipt";
                sTargetAction = "findReceiptById";

                dsParamsNew = JsonConvert.SerializeObject(_ds);
                return DependencyService.Get<IRequestService>().NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew).Result;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error($"FindReceiptById() : ", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// lấy thông tin hóa đơn theo ID hóa đơn
        /// </summary>
        /// <param name="ReceiptID"></param>
        /// <returns></returns>
        public string GetOnlySaleReceiptByID(string ReceiptID)
        {
            try
            {
                // Unlike FindReceiptById, this payload carries no SessionID or workstation data.
                // It holds only a Receipt table with the ID, followed by Store.
                DataSet _ds = new DataSet();
                DataTable _dt = new DataTable("Receipt");
                _dt.Columns.Add("ID", typeof(string));

                DataRow dr = _dt.NewRow();
                dr["ID"] = ReceiptID;

                _dt.Rows.Add(dr);

                _ds.Tables.Add(_dt);

                _dt = new DataTable();
                _dt = Utility.ConvertObjectVsDataTable.ObjectToDataTable(AppSettings.StoreCurrent);
                _dt.TableName = "Store";
                _ds.Tables.Add(_dt);

                sTargetFacade = "Receipt";
                // The action name sent to the server is "GetSaleReceiptsByID", not the method
                // name.
                sTargetAction = "GetSaleReceiptsByID";

                dsParamsNew = JsonConvert.SerializeObject(_ds);
                return DependencyService.Get<IRequestService>().NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew).Result;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error($"FindReceiptById() : ", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// lấy thông tin detail theo HĐ tham chiếu
        /// <param name="RefSaleReceiptID"></param>
        /// </summary>

        public string GetSalesByRefSaleReceiptID(string RefSaleReceiptID)
        {
            try
            {
                // No SessionID table is sent.
                DataSet dsParam = new DataSet();
                //param Receipt
                DataTable dt = new DataTable("Receipt");
                dt.Columns.Add("RefSaleReceiptID", typeof(string));

                DataRow drSaleReceiptSelect = dt.NewRow();
                drSaleReceiptSelect["RefSaleReceiptID"] = RefSaleReceiptID;

                dt.Rows.Add(drSaleReceiptSelect);

                DataTable _dt = new DataTable();
                _dt = Utility.ConvertObjectVsDataTable.ObjectToDataTable(AppSettings.StoreCurrent);
                _dt.TableName = "Store";
                // Store is added before the Receipt table, so the JSON lists Store first and
                // Receipt second.
                dsParam.Tables.Add(_dt);

                dsParam.Tables.Add(dt);

                sTargetFacade = "Receipt";
                sTargetAction = "GetSalesByRefSaleReceiptID";

                dsParamsNew = JsonConvert.SerializeObject(dsParam);
                return DependencyService.Get<IRequestService>().NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew).Result;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error($"FindReceiptById() : ", ex);
                return string.Empty;
            }
        }

        public string GetConfigurationInfo()
        {
            // No request is made, and the result is the same empty string that the other methods
            // return on failure.
            return string.Empty;
        }
        #region Lock ticket

        /// <summary>
        /// Kiểm tra  Receipt có bị Lock hoặc khoa thanh toan không
        /// </summary>
        /// <param name="ReceiptID"></param>
        /// <returns></returns>
        public string CheckLockTicketPayment(string ReceiptID)
        {
            try
            {
                DataSet _ds = new DataSet();
                DataTable _dt = new DataTable();
                // Store is the first table, and SaleReceipts follows it.
                _dt = Utility.ConvertObjectVsDataTable.ObjectToDataTable(AppSettings.StoreCurrent);
                _dt.TableName = "Store";
                _ds.Tables.Add(_dt);

                DataTable _dtReceipt = new DataTable("SaleReceipts");
                _dtReceipt.Columns.Add("SaleReceiptID", typeof(string));
                _dtReceipt.Columns.Add("WorkstationID", typeof(string));
                _dtReceipt.Columns.Add("WorkstationName", typeof(string));
                _dtReceipt.Columns.Add("StoreID", typeof(string));
                DataRow _dr = _dtReceipt.NewRow();
                _dr["SaleReceiptID"] = ReceiptID;
                _dr["WorkstationID"] = AppSettings.WorkStation?.WorkstationID;
                _dr["WorkstationName"] = AppSettings.WorkStation?.WorkstationName;
                // The StoreID falls back to the workstation's store when the current store is
                // missing or has an empty StoreID. For example, StoreCurrent null and
                // WorkStation.StoreID "S1" gives "S1", while StoreCurrent.StoreID "S2" gives "S2"
                // whatever the workstation holds.
                _dr["StoreID"] = string.IsNullOrEmpty(AppSettings.StoreCurrent?.StoreID) ? AppSettings.WorkStation?.StoreID : AppSettings.StoreCurrent?.StoreID;
                _dtReceipt.Rows.Add(_dr);
                _ds.Tables.Add(_dtReceipt);

                sTargetFacade = "Receipt";
                sTargetAction = "CheckLockTicketPayment";

                dsParamsNew = JsonConvert.SerializeObject(_ds);
                return DependencyService.Get<IRequestService>().NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew).Result;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error($"CheckLockTicketPayment() : ", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Cập nhật Lock cho Ticket
        /// </summary>
        /// <param name="ReceiptID"></param>
        /// <returns></returns>
        public string UpdateLockTicket(string ReceiptID)
        {
            try
            {
                DataSet _ds = new DataSet();
                // The table is named "dtSaleReceipts", unlike "SaleReceipts" in
                // CheckLockTicketPayment. The name becomes the JSON key the action reads.
                DataTable _dt = new DataTable("dtSaleReceipts");
                _dt.Columns.Add("SaleReceiptID", typeof(string));
                _dt.Columns.Add("WorkstationID", typeof(string));
                _dt.Columns.Add("WorkstationName", typeof(string));
                DataRow dr = _dt.NewRow();
                dr["SaleReceiptID"] = ReceiptID;
                dr["WorkstationID"] = AppSettings.WorkStation?.WorkstationID;
                dr["WorkstationName"] = AppSettings.WorkStation?.WorkstationName;

                _dt.Rows.Add(dr);

                // _dt is reused for the Store table before the receipt table has been added to the
                // DataSet. From here on, the receipt table is reachable only through dr.Table.
                _dt = new DataTable();
                _dt = Utility.ConvertObjectVsDataTable.ObjectToDataTable(AppSettings.StoreCurrent);
                _dt.TableName = "Store";
                _ds.Tables.Add(_dt);

                // dr.Table is the "dtSaleReceipts" table that the row was added to. Passing _dt
                // here instead would add a second table named "Store", which DataSet rejects with
                // a DuplicateNameException. The resulting order is Store, dtSaleReceipts.
                _ds.Tables.Add(dr.Table);

                sTargetFacade = "Receipt";
                sTargetAction = "UpdateLockTicket";

                dsParamsNew = JsonConvert.SerializeObject(_ds);
                return DependencyService.Get<IRequestService>().NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew).Result;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error($"UpdateLockTicket() : ", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Cập nhật 
        /// </summary>
        /// <param name="ReceiptID"></param>
        /// <returns></returns>
        public string UpdateIsOpenTicket(string ReceiptID)
        {
            try
            {
                DataSet _ds = new DataSet();
                // This is the same pattern as UpdateLockTicket: the receipt row sits in a table
                // named "ReleaseTable" and is later reached through dr.Table after _dt has been
                // reused.
                DataTable _dt = new DataTable("ReleaseTable");
                _dt.Columns.Add("SaleReceiptID", typeof(string));
                _dt.Columns.Add("WorkstationID", typeof(string));

                DataRow dr = _dt.NewRow();
                dr["SaleReceiptID"] = ReceiptID;
                dr["WorkstationID"] = AppSettings.WorkStation?.WorkstationID;

                _dt.Rows.Add(dr);

                _dt = new DataTable();
                _dt = Utility.ConvertObjectVsDataTable.ObjectToDataTable(AppSettings.StoreCurrent);
                _dt.TableName = "Store";
                _ds.Tables.Add(_dt);

                // This adds the "ReleaseTable" table after Store. Adding _dt again would clash
                // with the Store name already in the DataSet.
                _ds.Tables.Add(dr.Table);

                sTargetFacade = "Receipt";
                sTargetAction = "updateIsOpenTicket";

                dsParamsNew = JsonConvert.SerializeObject(_ds);
                return DependencyService.Get<IRequestService>().NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew).Result;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error($"UpdateIsOpenTicket() : ", ex);
                return string.Empty;
            }
        }
        /// <summary>
        /// Cập nhật gạch pend, sau khi Okê thanh toán
        /// </summary>
        /// <param name="ReceiptID"></param>
        /// <returns></returns>
        public string UpdateSaleReceiptToOPER(string ReceiptID)
        {
            try
            {
                DataSet _ds = new DataSet();
                DataTable _dt = new DataTable("SaleReceipt");
                _dt.Columns.Add("SaleReceiptID", typeof(string));
                _dt.Columns.Add("WorkstationID", typeof(string));

                DataRow dr = _dt.NewRow();
                dr["SaleReceiptID"] = ReceiptID;
                dr["WorkstationID"] = AppSettings.WorkStation?.WorkstationID;

                _dt.Rows.Add(dr);
                // Here the receipt table is added before _dt is reused, so no dr.Table indirection
                // is needed. The order is SaleReceipt, Store.
                _ds.Tables.Add(_dt);

                _dt = new DataTable();
                _dt = Utility.ConvertObjectVsDataTable.ObjectToDataTable(AppSettings.StoreCurrent);
                _dt.TableName = "Store";
                _ds.Tables.Add(_dt);

                sTargetFacade = "Receipt";
                sTargetAction = "UpdateSaleReceiptToOPER";

                dsParamsNew = JsonConvert.SerializeObject(_ds);
                return DependencyService.Get<IRequestService>().NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew).Result;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error($"UpdateSaleReceiptToOPER() : ", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// This sends the receipt ID and RefNo with no workstation or session data, as a
        /// SaleReceipt table followed by Store.
        /// </summary>
        public string UpdateRefNoSaleReceipt(string ReceiptID, string RefNo)
        {
            try
            {
                DataSet _ds = new DataSet();
                DataTable _dt = new DataTable("SaleReceipt");
                _dt.Columns.Add("SaleReceiptID", typeof(string));
                _dt.Columns.Add("RefNo", typeof(string));

                DataRow dr = _dt.NewRow();
                dr["SaleReceiptID"] = ReceiptID;
                dr["RefNo"] = RefNo;

                _dt.Rows.Add(dr);
                _ds.Tables.Add(_dt);

                _dt = new DataTable();
                _dt = Utility.ConvertObjectVsDataTable.ObjectToDataTable(AppSettings.StoreCurrent);
                _dt.TableName = "Store";
                _ds.Tables.Add(_dt);

                sTargetFacade = "Receipt";
                sTargetAction = "UpdateRefNoSaleReceipt";

                dsParamsNew = JsonConvert.SerializeObject(_ds);
                return DependencyService.Get<IRequestService>().NewProcessRequest(sTargetFacade, sTargetAction, dsParamsNew).Result;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error($"UpdateRefNoSaleReceipt() : ", ex);
                return string.Empty;
            }
        }
        #endregion
        #region SendMailSaleReceipt
        /// <summary>
        /// This method is static, does not touch the instance fields and builds no DataSet. Infos
        /// is passed unchanged as the argument string to NewProcessPhoneRequest, keyed by the
        /// method name rather than a facade and action.
        /// </summary>
        public static string SendMailSaleReceipt(string Infos)
        {
            try
            {
                string MethodName = "SendMailSaleReceipt";
                string _args = Infos;
                return DependencyService.Get<IRequestService>().NewProcessPhoneRequest(MethodName, _args).Result;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error($"SendMailSaleReceipt() : ", ex);
                return string.Empty;
            }
        }
        #endregion
        public string RB_SelectSalesOpenByType(ClsParamsSearchTicket _params)
        {
            try
            {
                DataSet _ds = new DataSet();
                DataTable _dt = new DataTable();
                // The search parameters object is converted to a table and renamed "Table1", which
                // becomes its JSON key.
                _dt = Utility.ConvertObjectVsDataTable.ObjectToDataTable(_params);
                _dt.TableName = "Table1";
                _ds.Tables.Add(_dt);

                // Reassigning _dt is harmless here because "Table1" is already in the DataSet,
                // which keeps its own reference to it.
                _dt = new DataTable("SessionID");
                _dt.Columns.Add("SessionID", typeof(string));

                DataRow _drSessionID = _dt.NewRow();
                _drSessionID["SessionID"] = AppSettings.OAuth_Token;
                _dt.Rows.Add(_drSessionID);

                _ds.Tables.Add(_dt);

                //fullsession
                _ds.Tables.Add(new DataTable("SessionFull"));

                // Workstation
                Workstation workstation = new Workstation();
                workstation.WorkstationID = AppSettings.WorkStation?.WorkstationID;
                workstation.IsSaleReceiptFromOrder = false;
                workstation.StoreID = AppSettings.StoreCurrent?.StoreID;
                workstation.IsRemoteStore = "2";//lưu kho trung tâm

                _dt = new DataTable();
                _dt = Utility.ConvertObjectVsDataTable.ObjectToDataTable(workstation);
                _dt.TableName = "Workstation";
                // The payload order is Table1, SessionID, SessionFull, Workstation. Unlike the
                // other instance methods, no Store table is sent.
                _ds.Tables.Add(_dt);
                sTargetFacade = "SaleReceiptFacade";
                sTargetAction = "RB_SelectSalesOpenByType";

                dsParamsNew = JsonConvert.SerializeObject(_ds);
                // This call goes through NewProcessRequestServer under the "SaleReceiptFacade"
                // facade instead of NewProcessRequest with "Receipt".
                return DependencyService.Get<IRequestService>().NewProcessRequestServer(sTargetFacade, sTargetAction, dsParamsNew).Result;
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error($"RB_SelectSalesOpenByType() : ", ex);
                return string.Empty;
            }
        }
    }
}
