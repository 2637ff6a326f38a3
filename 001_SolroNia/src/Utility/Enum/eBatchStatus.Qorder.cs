namespace SolroNia.Utility.Enum
{
    /// <summary>
    /// Closed is the only member and has value 0, so an uninitialised eBatchStatus already reads as
    /// Closed.
    /// </summary>
    public enum eBatchStatus
    {
        Closed
    }
}
