namespace SolroNia.Model.Class.TimeClock
{
    /// <summary>
    /// Time-clock report request: the employee, the store and the date range.
    /// </summary>
    public class ClsTimeClockReport
    {
        public string EmployeeID { get; set; }
        public string EmployeeName { get; set; }
        public string StoreID { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string DateTimeType { get; set; }
    }
}
