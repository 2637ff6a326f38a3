/*
 * Dialog message kinds numbered 0 to 4. None comes last, with value 4, and the dialog service's
 * optional eMessage parameters default to it.
 */
namespace SolroNia.Utility.Enum
{   
    public enum eMessage
    {
        Information,
        Warning,
        Error,
        Success,
        None
    }
}
