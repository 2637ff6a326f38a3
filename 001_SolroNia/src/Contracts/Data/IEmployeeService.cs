/*
 * Declares no members; implementing it requires nothing at all.
 */
namespace SolroNia.Contracts.Data
{
    public interface IEmployeeService
    {
    }
}
