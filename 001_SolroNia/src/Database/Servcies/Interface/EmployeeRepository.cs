using System;
using System.Collections.Generic;
using System.Linq;
using SolroNia.Database.Helpers;
using SolroNia.Model;
using SolroNia.Utility.Logs;
using SQLite;

namespace SolroNia.Database.Servcies.Interface
{
    /// <summary>
    /// The Employee table of the local cache (employees, keyed by EmployeeID), over the connection
    /// DatabaseHelper shares. Errors are logged and passed on, so a caller running inside a transaction
    /// rolls it back.
    /// </summary>
    public class EmployeeRepository : IEmployeeRepository
    {
        /// <summary>
        /// The app-wide connection, read on each call because DatabaseHelper may replace it.
        /// </summary>
        private static SQLiteConnection Connection => DatabaseHelper.sqliteconnection;

        public EmployeeRepository()
        {
            // The first repository or DatabaseHelper opens the connection and creates the tables.
            if (DatabaseHelper.sqliteconnection == null)
            {
                DatabaseHelper.OpenSQLiteConnection();
            }
        }

        public List<Employee> GetAllEmployeesData()
        {
            try
            {
                return Connection.Table<Employee>().ToList();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GetAllEmployeesData on EmployeeRepository", ex);
                throw;
            }
        }

        public Employee GetEmployeeData(int EmployeeID)
        {
            try
            {
                return Connection.Find<Employee>(EmployeeID);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GetEmployeeData on EmployeeRepository", ex);
                throw;
            }
        }

        public void DeleteAllEmployees()
        {
            try
            {
                Connection.DeleteAll<Employee>();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("DeleteAllEmployees on EmployeeRepository", ex);
                throw;
            }
        }

        public void DeleteEmployee(int EmployeeID)
        {
            try
            {
                Connection.Delete<Employee>(EmployeeID);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("DeleteEmployee on EmployeeRepository", ex);
                throw;
            }
        }

        public void InsertEmployee(Employee Employee)
        {
            try
            {
                Connection.Insert(Employee);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("InsertEmployee on EmployeeRepository", ex);
                throw;
            }
        }

        public void UpdateEmployee(Employee Employee)
        {
            try
            {
                Connection.Update(Employee);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("UpdateEmployee on EmployeeRepository", ex);
                throw;
            }
        }

        /// <summary>
        /// Nothing to release: the connection is shared by the whole app and stays open.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
