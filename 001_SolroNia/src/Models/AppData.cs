namespace SolroNia.Models
{
    /// <summary>
    /// App-wide state shared through Singleton&lt;AppData&gt;.
    /// </summary>
    public class AppData
    {
        public bool ShowPaymentAmount { get; set; }
    }
}
