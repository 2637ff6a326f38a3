using SQLite;

namespace SolroNia.Model
{
    /// <summary>
    /// Cached employee row (RootModel.Employees), keyed by EmployeeID; the fields carry the same
    /// names and types as in Models.EmployeeModel.
    /// </summary>
    public class Employee
    {
        [PrimaryKey]
        public int EmployeeID { get; set; }

        public string EmployeeCode { get; set; }

        public string EmployeeFirstName { get; set; }

        public string EmployeeLastName { get; set; }

        public string StoreID { get; set; }

        public string SecurityGroupID { get; set; }
    }
}
