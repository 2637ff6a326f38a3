namespace SolroNia.Models
{
    /// <summary>
    /// An entry of the server-address list; the code reads no field of it.
    /// </summary>
    public class ServerAddress
    {
    }
}
