/*
 * Lists license states numbered 0 to 3 in declared order, from Unactivated to Locked.
 */
namespace SolroNia.Utility.Enum
{
    #region [Check License]
    public enum eLicenseStatus
    {
        Unactivated,
        Activated,
        LockPending,
        Locked
    }
    #endregion
}
