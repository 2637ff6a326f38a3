/*
 * Response containers for shift, receipt, batch history, configuration, time clock and version
 * results, each grouping the lists a result carries, plus small row types used inside them.
 * ServerResponse is typed as List<object>, so its entries have no fixed shape and callers must
 * cast or inspect them.
 */
using SolroNia.Models;
using System.Collections.Generic;

namespace SolroNia.Model.RootObject
{
    public class RootResult
    {
        public List<OpenShift> Result { get; set; }
        public List<object> ServerResponse { get; set; }
        public List<ERROR_TABLEModel> ERROR_TABLE { get; set; }
        public List<TerminalDetails> TerminalDetails { get; set; }
    }
    public class OpenShift
    {
        public bool IsOpenShift { get; set; }
    }
    /// <summary>
    /// Declared without an access modifier, so this class is internal and usable only inside its
    /// own assembly, unlike the public classes around it.
    /// </summary>
    class RootResultAutoSendMesssage
    {
        public List<AutoSendMesssage> AutoSendMesssage { get; set; }
    }
    public class RootResultBatchHistory
    {
        public List<Payment.ObResult> ResultMerchant { get; set; }
        public List<Class.BatchSettelment.Batchs> Batchs { get; set; }
        public List<Class.Payment.TransactionDetailEntity> TransactionDetails { get; set; }
    }
    public class RootResultConfiguration
    {
        public List<Configuration> Configuration { get; set; }
        public List<SaleTypesModel> SaleTypes { get; set; }
        public List<ServerResponseModel> ServerResponse { get; set; }
    }
    public class RootResultReceipt
    {
        public List<ID> ID { get; set; }
        public List<object> ServerResponse { get; set; }
        public List<ERROR_TABLEModel> ERROR_TABLE { get; set; }
        public List<TableExist> TableExists { get; set; }
        public List<Shipping> ShippingID { get; set; }
    }
    /// <summary>
    /// ShippingID is a string here, while Shipping below types the property of the same name as
    /// object, so values cannot move from one to the other without conversion.
    /// </summary>
    public class ID
    {
        public string saleID { get; set; }
        public string ShippingID { get; set; }
        public string ReceiptNum { get; set; }
    }
    public class TableExist
    {
        public string Result { get; set; }
    }
    public class Shipping
    {
        /// <summary>
        /// Typed as object, so it holds whatever value is assigned, such as a string or a number,
        /// and reading it as text requires a cast or ToString.
        /// </summary>
        public object ShippingID { get; set; }
        public string saleID { get; set; }
        public string ReceiptNum { get; set; }
        public string ExpandTicketNumber { get; set; }
        public string TableNameRoot { get; set; }
    }
    public class RootResultTimeClock
    {
        public List<EmployeeModel> Employees { get; set; }
        public List<Class.TimeClock.Shift> Shift { get; set; }
        public List<Class.TimeClock.TimeClock> TimeClock { get; set; }
        public List<Class.TimeClock.TimeClockDetail> TimeClockDetail { get; set; }
        public Class.TimeClock.ClsTimeClockReport TimeClockReport { get; set; }
        public List<StoreModel> Stores { get; set; }
        public List<Class.TimeClock.ClsStartEndTime> StartEndTime { get; set; }
        public List<EmployeeRoleModel> EmployeeRoleModels { get; set; }
    }
    public class RootVersion
    {
        public List<Class.Global.Cls_Version> Message { get; set; }
    }
}
