namespace SolroNia.Utility.Enum
{
    /// <summary>
    /// Pseudo department IDs of special items, compared with (int) casts to DepartmentID.
    /// Special items use the negative IDs -1, -2 and -3.
    /// </summary>
    public enum eDepartment
    {
        /// <summary>
        /// -3: the items whose price is always negative (SalesViewModel treats -3 like a negative
        /// price).
        /// </summary>
        PaidInAndOut_Cash = -3,
        /// <summary>
        /// -2: the open item whose name is typed in (guess).
        /// </summary>
        Note = -2,
        /// <summary>
        /// Guess.
        /// </summary>
        TakeOut = -1,
        /// <summary>
        /// Guess; no special item in the code uses -4.
        /// </summary>
        Voucher = -4
    }
}
