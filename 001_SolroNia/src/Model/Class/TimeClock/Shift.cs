namespace SolroNia.Model.Class.TimeClock
{
    /// <summary>
    /// The store's current shift.
    /// </summary>
    public class Shift
    {
        public string ShiftID { get; set; }
    }
}
