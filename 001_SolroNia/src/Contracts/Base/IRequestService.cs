using System.Threading.Tasks;

namespace SolroNia.Contracts.Base
{
    /// <summary>
    /// Sends a request (a serialised DataSet) to a facade and action of the POS server and
    /// returns the server's reply unchanged, or "ERROR" when the server cannot be reached.
    /// </summary>
    public interface IRequestService
    {
        Task<string> NewProcessRequest(string targetFacade, string targetAction, string dsParams);

        Task<string> NewProcessPhoneRequest(string targetAction, string dsParams);

        Task<string> NewProcessRequestServer(string targetFacade, string targetAction, string dsParams);
    }
}
