namespace SolroNia.Model.Class.Start_EndOfShift
{
    /// <summary>
    /// Cash in the drawer at the end of a shift, for a workstation of a store.
    /// </summary>
    public class Closing_Amount
    {
        public decimal ClosingAmount { get; set; }
        public string WorkstationID { get; set; }
        public string StoreID { get; set; }
        public string RunningMode { get; set; }
    }
}
