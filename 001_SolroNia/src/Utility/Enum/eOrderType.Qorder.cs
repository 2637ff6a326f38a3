/*
 * Lists order types from QuickSale (0) to GoTo (15). Values follow declaration order, so inserting
 * a member shifts every later value.
 */
namespace SolroNia.Utility.Enum
{
    public enum eOrderType
    {
        QuickSale,
        FullService,
        Recall,
        SelfOrder,
        DoorDash,
        Postmates,
        GrubHub,
        UberEats,
        Delivery,
        Bentocart,
        FuanTuan,
        Bento,
        Tock,
        Tuango,
        Walkin,
        GoTo
    }
}
