namespace SolroNia.Utility.Enum
{
    /// <summary>
    /// Kind of a sale-line entry; SubItem marks modifiers listed under an item.
    /// </summary>
    public enum TypeItemNormal
    {
        /// <summary>
        /// 1 so that the default 0 means "not marked" (guess; only SubItem is used).
        /// </summary>
        SubItem = 1
    }
}
