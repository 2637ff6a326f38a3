/*
 * Declares no members, so this contract asks nothing of implementers.
 */
namespace SolroNia.Contracts.Data
{
    public interface IGlobalService
    {
    }
}
