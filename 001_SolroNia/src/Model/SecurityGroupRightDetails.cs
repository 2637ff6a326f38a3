/*
 * Maps one security group to one right, and sqlite-net keys the rows by RightDetailsID.
 */
using SQLite;

namespace SolroNia.Model
{
    public class SecurityGroupRightDetails
    {
        [PrimaryKey]
        public string RightDetailsID { get; set; }

        public int? RightID { get; set; }

        public int? SecurityGroupID { get; set; }

    }
}
