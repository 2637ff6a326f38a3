namespace SolroNia.Utility.Enum
{
    /// <summary>
    /// Ticket type code of a new ticket, cast to int for SaleReceipts.TicketType.
    /// </summary>
    public enum TicketType
    {
        /// <summary>
        /// Value is a guess; the code only sends it.
        /// </summary>
        Dining = 1
    }
}
