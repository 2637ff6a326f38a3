namespace SolroNia.Models
{
    /// <summary>
    /// A row of the ServerResponse list of the configuration reply; no field of it is read.
    /// </summary>
    public class ServerResponseModel
    {
    }
}
