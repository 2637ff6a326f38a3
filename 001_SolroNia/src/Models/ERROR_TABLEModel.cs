namespace SolroNia.Models
{
    /// <summary>
    /// One error row of a server reply: its code, its message and whether the call may be retried.
    /// </summary>
    public class ERROR_TABLEModel
    {
        public string ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
        public bool Retry { get; set; }
    }
}
