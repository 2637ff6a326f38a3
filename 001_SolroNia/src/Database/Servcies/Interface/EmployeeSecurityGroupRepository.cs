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
    /// The EmployeeSecurityGroup table of the local cache (employee-to-security-group links, keyed by
    /// EmployeeSecurityGroupID), over the connection DatabaseHelper shares. Errors are logged and
    /// passed on, so a caller running inside a transaction rolls it back.
    /// </summary>
    public class EmployeeSecurityGroupRepository : IEmployeeSecurityGroupRepository
    {
        /// <summary>
        /// The app-wide connection, read on each call because DatabaseHelper may replace it.
        /// </summary>
        private static SQLiteConnection Connection => DatabaseHelper.sqliteconnection;

        public EmployeeSecurityGroupRepository()
        {
            // The first repository or DatabaseHelper opens the connection and creates the tables.
            if (DatabaseHelper.sqliteconnection == null)
            {
                DatabaseHelper.OpenSQLiteConnection();
            }
        }

        public List<EmployeeSecurityGroup> GetAllEmployeeSecurityGroupsData()
        {
            try
            {
                return Connection.Table<EmployeeSecurityGroup>().ToList();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GetAllEmployeeSecurityGroupsData on EmployeeSecurityGroupRepository", ex);
                throw;
            }
        }

        public EmployeeSecurityGroup GetEmployeeSecurityGroupData(string EmployeeSecurityGroupID)
        {
            try
            {
                return Connection.Find<EmployeeSecurityGroup>(EmployeeSecurityGroupID);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GetEmployeeSecurityGroupData on EmployeeSecurityGroupRepository", ex);
                throw;
            }
        }

        public void DeleteAllEmployeeSecurityGroups()
        {
            try
            {
                Connection.DeleteAll<EmployeeSecurityGroup>();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("DeleteAllEmployeeSecurityGroups on EmployeeSecurityGroupRepository", ex);
                throw;
            }
        }

        public void DeleteEmployeeSecurityGroup(string EmployeeSecurityGroupID)
        {
            try
            {
                Connection.Delete<EmployeeSecurityGroup>(EmployeeSecurityGroupID);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("DeleteEmployeeSecurityGroup on EmployeeSecurityGroupRepository", ex);
                throw;
            }
        }

        public void InsertEmployeeSecurityGroup(EmployeeSecurityGroup EmployeeSecurityGroup)
        {
            try
            {
                Connection.Insert(EmployeeSecurityGroup);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("InsertEmployeeSecurityGroup on EmployeeSecurityGroupRepository", ex);
                throw;
            }
        }

        public void UpdateEmployeeSecurityGroup(EmployeeSecurityGroup EmployeeSecurityGroup)
        {
            try
            {
                Connection.Update(EmployeeSecurityGroup);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("UpdateEmployeeSecurityGroup on EmployeeSecurityGroupRepository", ex);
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
