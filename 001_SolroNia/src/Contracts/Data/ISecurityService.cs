/*
 * Declares login, license, workstation and printer calls. Every member takes string arguments and
 * returns a string, apart from the bool IsUsed flag on UpdateWorkStationForQOrder.
 */
namespace SolroNia.Contracts.Data
{
    public interface ISecurityService
    {
        string Login (string employeeId);
        string CheckLicense(string Param);
        string CheckAndGetWorkStation(string ipAddress, string workstationName);
        string GetListPrinter(string workstationID);
        string UpdateWorkStationForQOrder(string workstationID, string workstationCode, string WorkstationName,
            string Description, string Printer1Name, bool IsUsed, string StoreID);
    }
}
