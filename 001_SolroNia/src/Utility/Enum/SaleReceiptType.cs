namespace SolroNia.Utility.Enum
{
    /// <summary>
    /// Receipt type codes of a new ticket, cast to int for SaleReceipts.SaleReceiptType. Values
    /// from the caller's comment "12 - On-Counter Tab, 16 - Dining Room Tab" (same numbers as
    /// eSaleReceiptType.GrubHub and FullService).
    /// </summary>
    public enum SaleReceiptType
    {
        ToGoTab = 12,
        DiningRoomTab = 16
    }
}
