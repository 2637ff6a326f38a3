using System.Collections.Generic;
using SolroNia.Model;
using SolroNia.Models;

namespace SolroNia.DatasetModels
{
    /// <summary>
    /// Reply of the login call: errors, the signed-in employee, the session and the employee's
    /// rights.
    /// </summary>
    public class LoginDatasetModel
    {
        public List<ERROR_TABLEModel> ERROR_TABLE { get; set; }
        public List<EmployeeModel> Employees { get; set; }
        public List<SessionModel> Session { get; set; }
        /// <summary>
        /// One row per right the employee's security group grants (RightID = ePermission value).
        /// </summary>
        public List<SecurityGroupRightDetails> Rights { get; set; }
    }
}
