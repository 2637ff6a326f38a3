namespace SolroNia.Models
{
    /// <summary>
    /// The session token sent with requests and returned by the login reply.
    /// </summary>
    public class SessionModel
    {
        public string SessionID { get; set; }
    }
}
