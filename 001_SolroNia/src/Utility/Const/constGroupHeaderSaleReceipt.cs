/*
 * Group header labels for sale receipt lists; the current group is unlabeled.
 */
namespace SolroNia.Utility.Const
{
    public class constGroupHeaderSaleReceipt
    {
        public static readonly string Previous_Orser = "Ordered items";
        public static readonly string Current_Orser = string.Empty;
    }
}
