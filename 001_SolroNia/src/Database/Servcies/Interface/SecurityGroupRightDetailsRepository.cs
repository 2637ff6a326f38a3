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
    /// The SecurityGroupRightDetails table of the local cache (rights of each security group, keyed by
    /// RightDetailsID), over the connection DatabaseHelper shares. Errors are logged and passed on, so
    /// a caller running inside a transaction rolls it back.
    /// </summary>
    public class SecurityGroupRightDetailsRepository : ISecurityGroupRightDetailsRepository
    {
        /// <summary>
        /// The app-wide connection, read on each call because DatabaseHelper may replace it.
        /// </summary>
        private static SQLiteConnection Connection => DatabaseHelper.sqliteconnection;

        public SecurityGroupRightDetailsRepository()
        {
            // The first repository or DatabaseHelper opens the connection and creates the tables.
            if (DatabaseHelper.sqliteconnection == null)
            {
                DatabaseHelper.OpenSQLiteConnection();
            }
        }

        public List<SecurityGroupRightDetails> GetAllSecurityGroupRightDetailssData()
        {
            try
            {
                return Connection.Table<SecurityGroupRightDetails>().ToList();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GetAllSecurityGroupRightDetailssData on SecurityGroupRightDetailsRepository", ex);
                throw;
            }
        }

        public SecurityGroupRightDetails GetSecurityGroupRightDetailsData(string SecurityGroupRightDetailsID)
        {
            try
            {
                return Connection.Find<SecurityGroupRightDetails>(SecurityGroupRightDetailsID);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GetSecurityGroupRightDetailsData on SecurityGroupRightDetailsRepository", ex);
                throw;
            }
        }

        public void DeleteAllSecurityGroupRightDetailss()
        {
            try
            {
                Connection.DeleteAll<SecurityGroupRightDetails>();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("DeleteAllSecurityGroupRightDetailss on SecurityGroupRightDetailsRepository", ex);
                throw;
            }
        }

        public void DeleteSecurityGroupRightDetails(string SecurityGroupRightDetailsID)
        {
            try
            {
                Connection.Delete<SecurityGroupRightDetails>(SecurityGroupRightDetailsID);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("DeleteSecurityGroupRightDetails on SecurityGroupRightDetailsRepository", ex);
                throw;
            }
        }

        public void InsertSecurityGroupRightDetails(SecurityGroupRightDetails SecurityGroupRightDetails)
        {
            try
            {
                Connection.Insert(SecurityGroupRightDetails);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("InsertSecurityGroupRightDetails on SecurityGroupRightDetailsRepository", ex);
                throw;
            }
        }

        public void UpdateSecurityGroupRightDetails(SecurityGroupRightDetails SecurityGroupRightDetails)
        {
            try
            {
                Connection.Update(SecurityGroupRightDetails);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("UpdateSecurityGroupRightDetails on SecurityGroupRightDetailsRepository", ex);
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
