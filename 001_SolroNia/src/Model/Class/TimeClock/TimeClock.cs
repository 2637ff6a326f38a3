using SolroNia.Models;

namespace SolroNia.Model.Class.TimeClock
{
    /// <summary>
    /// A clock-in record of an employee: store, shift, role, times in and out, elapsed time and
    /// how it ended.
    /// </summary>
    public class TimeClock
    {
        public string TimeClockID { get; set; }
        public int EmployeeID { get; set; }
        /// <summary>
        /// The role clocked in under (EmployeeRoleModel.RolesID); 0 when none was picked.
        /// </summary>
        public int RolesID { get; set; }
        public string StoreID { get; set; }
        public string ShiftID { get; set; }
        /// <summary>
        /// Times as text in the "MM/dd/yyyy hh:mm tt" format.
        /// </summary>
        public string DateTimeIn { get; set; }
        public string DateTimeOut { get; set; }
        public string TimeElapsed { get; set; }
        public int OutType { get; set; }

        public TimeClock()
        {
        }

        public TimeClock(EmployeeModel employee)
        {
            EmployeeID = employee.EmployeeID;
        }

        public TimeClock(EmployeeRoleModel role, EmployeeModel employee) : this(employee)
        {
            RolesID = role.RolesID;
        }
    }
}
