/*
 * Explicit receipt-type codes; these differ from eSaleTypeID's numbers for matching names, so a
 * plain cast between the two is wrong.
 */
using System;

namespace SolroNia.Utility.Enum
{
    public enum eSaleReceiptType
    {
        QuickSale = 8,
        DoorDash = 10,
        GrubHub = 12,
        UberEats = 14,
        FullService = 16,
        Delivery = 18,
        Postmates = 20,
        All = 3,
        Bento = 21,
        Bentocart = 22,
        FuanTuan = 23,
        Tock = 24,
        Tuango = 25,
        Walkin = 26
    }
}
