namespace SolroNia.Models
{
    /// <summary>
    /// An entry of the server-address list: a POS server's address (IP[:port]).
    /// </summary>
    public class ServerAddress
    {
        public string Address { get; set; }
    }
}
