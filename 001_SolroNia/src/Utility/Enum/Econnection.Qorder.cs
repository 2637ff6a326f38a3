/*
 * Holds a single member, ERROR, the only connection state defined here.
 */
namespace SolroNia.Utility.Enum
{
    public enum eConnection
    {
        ERROR,
    }
}
