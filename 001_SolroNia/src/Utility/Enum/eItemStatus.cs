namespace SolroNia.Utility.Enum
{
    /// <summary>
    /// Hold status of a sale line as int constants, not an enum, because the code assigns and
    /// compares them with the int ItemViewModel.Status and int parameters directly. Hold is 1 as
    /// the payment code checks (Status == 1); UnHold is a guess.
    /// </summary>
    public static class eItemStatus
    {
        public const int Normal = 0;
        public const int Hold = 1;
        /// <summary>
        /// Short-lived: set only to pick the colour of a line just released from hold, then
        /// replaced by Normal.
        /// </summary>
        public const int UnHold = 2;
    }
}
