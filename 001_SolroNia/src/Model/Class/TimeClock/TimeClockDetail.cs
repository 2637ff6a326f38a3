namespace SolroNia.Model.Class.TimeClock
{
    /// <summary>
    /// A segment of a time clock (break or return), with its times and how it ended.
    /// </summary>
    public class TimeClockDetail
    {
        public string TimeCLockDetailID { get; set; }
        public string TimeClockID { get; set; }
        public string DateTimeIn { get; set; }
        public string DateTimeOut { get; set; }
        public string FullDateTimeIn { get; set; }
        public string TimeElapsed { get; set; }
        public bool ClockStatus { get; set; }
        public string Notes { get; set; }
        public int OutType { get; set; }
    }
}
