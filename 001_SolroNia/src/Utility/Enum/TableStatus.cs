namespace SolroNia.Utility.Enum
{
    /// <summary>
    /// Table status codes as int constants, not an enum, because the code compares
    /// TableModel.Status (int) with them directly as well as through (int) casts. Values from the
    /// floor plan's switch (1 served, 2 printed, 3 waiting, 4 hold) and the set-status calls
    /// (0 vacant, 3 waiting for server).
    /// </summary>
    public static class TableStatus
    {
        public const int Vacant = 0;
        public const int Server = 1;
        public const int Printed = 2;
        public const int Waiting = 3;
        /// <summary>
        /// The state from which a table can be set vacant, i.e. Waiting (guess from the
        /// menu logic).
        /// </summary>
        public const int WaittingPayment = 3;
        public const int Hold = 4;
    }
}
