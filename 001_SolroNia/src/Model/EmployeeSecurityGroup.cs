using SQLite;

namespace SolroNia.Model
{
    /// <summary>
    /// Cached link of an employee to a security group (RootModel.EmployeeSecurityGroups), keyed by
    /// its string ID as the repository expects.
    /// </summary>
    public class EmployeeSecurityGroup
    {
        [PrimaryKey]
        public string EmployeeSecurityGroupID { get; set; }

        public int EmployeeID { get; set; }

        /// <summary>
        /// Nullable like SecurityGroupRightDetails.SecurityGroupID, the group's rights.
        /// </summary>
        public int? SecurityGroupID { get; set; }
    }
}
