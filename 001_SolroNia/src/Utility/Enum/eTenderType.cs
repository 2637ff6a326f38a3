using System;

namespace SolroNia.Utility.Enum
{
    /// <summary>
    /// CreditCard is the only member, so its value is 0.
    /// </summary>
    public enum eTenderType
    {
        CreditCard
    }
}
