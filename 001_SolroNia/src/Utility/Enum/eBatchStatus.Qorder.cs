namespace SolroNia.Utility.Enum
{
    /// <summary>
    /// Closed has value 0, so an uninitialised eBatchStatus already reads as Closed. Approved is
    /// compared by name with the terminal's Result text.
    /// </summary>
    public enum eBatchStatus
    {
        Closed,
        Approved
    }
}
