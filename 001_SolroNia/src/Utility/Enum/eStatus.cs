namespace SolroNia.Utility.Enum
{
    /// <summary>
    /// Status of a sale line, compared with (int) casts; Hold is 1 as the payment code checks.
    /// </summary>
    public enum eStatus
    {
        Hold = 1
    }
}
