/*
 * An empty contract: it declares no members to implement.
 */
namespace SolroNia.Contracts.Data
{
    public interface IFullService
    {
    }
}
