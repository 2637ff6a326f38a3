namespace SolroNia.Models
{
    /// <summary>
    /// A hold-time choice: the minutes and the text shown for them.
    /// </summary>
    public class HoldMinuteModel
    {
        public int Minutes { get; set; }
        public string NameMinutes { get; set; }
    }
}
