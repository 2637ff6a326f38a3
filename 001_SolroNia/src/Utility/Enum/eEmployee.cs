namespace SolroNia.Utility.Enum
{
    /// <summary>
    /// Employee IDs that stand for an ordering channel rather than a person, compared with (int)
    /// casts to EmployeeID. Values are guesses (negative so they never match a real employee).
    /// </summary>
    public enum eEmployee
    {
        QOrder = -1,
        PhoneApp = -2
    }
}
