namespace SolroNia.Model.Class.TimeClock
{
    /// <summary>
    /// A row of RootResultTimeClock.StartEndTime; no field of it is read.
    /// </summary>
    public class ClsStartEndTime
    {
    }
}
