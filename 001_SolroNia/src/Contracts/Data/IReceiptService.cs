/*
 * Declares receipt, table and configuration lookups, each returning its result as a plain string.
 */
namespace SolroNia.Contracts.Data
{
    public interface IReceiptService
    {
        string FindOpenReceiptAll();
        string GetConfigurationInfo();
        string CheckExistTableByID(string TableID);
        string FindReceiptById(string ReceiptID);
    }
}
