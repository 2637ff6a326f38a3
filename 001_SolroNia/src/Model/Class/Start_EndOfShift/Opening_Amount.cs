namespace SolroNia.Model.Class.Start_EndOfShift
{
    /// <summary>
    /// Cash in the drawer at the start of a shift, for a workstation of a store.
    /// </summary>
    public class Opening_Amount
    {
        public decimal OpeningAmount { get; set; }
        public string WorkstationID { get; set; }
        public string StoreID { get; set; }
        public string RunningMode { get; set; }
    }
}
