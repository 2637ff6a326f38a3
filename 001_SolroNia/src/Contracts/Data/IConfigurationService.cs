/*
 * Declares no members, so implementers owe nothing through it.
 */
namespace SolroNia.Contracts.Data
{
    public interface IConfigurationService
    {
    }
}
