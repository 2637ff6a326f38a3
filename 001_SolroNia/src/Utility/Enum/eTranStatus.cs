/*
 * Implicit values 0–3; ACTIVE is 0, the default of an unset field.
 */
using System;

namespace SolroNia.Utility.Enum
{
    public enum eTranStatus
    {
        ACTIVE ,
        VOIDED ,
        ERROR ,
        CAPTURED 
    }
}
