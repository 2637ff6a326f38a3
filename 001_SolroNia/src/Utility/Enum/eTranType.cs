using System;

namespace SolroNia.Utility.Enum
{
    /// <summary>
    /// Implicit values 0-7 follow declaration order. BATCHCLOSE is a batch-level operation among
    /// the card transaction types.
    /// </summary>
    public enum eTranType
    {
        Sale,
        Return,
        VoidSale,
        BATCHCLOSE,
        PreAuth,
        PreAuthCapture,
        VoidPreAuth,
        ADJUST
    }
}
