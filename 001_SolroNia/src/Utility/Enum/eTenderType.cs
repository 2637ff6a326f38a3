using System;

namespace SolroNia.Utility.Enum
{
    /// <summary>
    /// CreditCard is 0. CREDIT is sent by name as the terminal's tender type.
    /// </summary>
    public enum eTenderType
    {
        CreditCard,
        CREDIT
    }
}
