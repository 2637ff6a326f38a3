namespace SolroNia.Utility.Enum
{
    /// <summary>
    /// Table status codes sent with Table/setTableStatus (same numbers as TableStatus).
    /// </summary>
    public enum eTableStatus
    {
        Occupied = 1,
        PrintedGuestCheck = 2,
        WaitingForServer = 3
    }
}
