using System.Threading.Tasks;

namespace SolroNia.Contracts.Base
{
    /// <summary>
    /// Sends a request to the payment service of the POS server; same contract as IRequestService.
    /// </summary>
    public interface IRequestPaymentService
    {
        Task<string> ProcessRequestForQOrder(string targetFacade, string targetAction, string dsParams);
    }
}
