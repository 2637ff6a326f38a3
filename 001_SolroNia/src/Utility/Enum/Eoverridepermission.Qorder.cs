/*
 * Defines PermissionLogin, explicitly set to 0, as the only override permission.
 */
namespace SolroNia.Utility.Enum
{
    public enum eOverridePermission
    {
        PermissionLogin = 0,
       
    }
}
