/*
 * Sale-type codes numbered 0 to 12 in declaration order, with All at -1, outside the range of
 * every real type.
 */
using System;

namespace SolroNia.Utility.Enum
{
    public enum eSaleTypeID
    {
        All = -1,
        QuickService = 0,
        FullService = 1,
        DoorDash = 2,
        GrubHub = 3,
        UberEats = 4,
        Delivery = 5,
        Postmates = 6,
        Bento = 7,
        Bentocart = 8,
        FuanTuan = 9,
        Tock = 10,
        Tuango = 11,
        Walkin = 12
    }
}
