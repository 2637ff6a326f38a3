namespace SolroNia.Model.Class
{
    /// <summary>
    /// Waiter parameter of a request: the employee serving the ticket.
    /// </summary>
    public class Waiters
    {
        public string EmployeeID { get; set; }
    }
}
