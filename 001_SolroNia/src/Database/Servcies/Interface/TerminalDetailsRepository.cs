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
    /// The TerminalDetails table of the local cache (card terminals, keyed by TerminalDetailID), over
    /// the connection DatabaseHelper shares. Errors are logged and passed on, so a caller running
    /// inside a transaction rolls it back.
    /// </summary>
    public class TerminalDetailsRepository : ITerminalDetailsRepository
    {
        /// <summary>
        /// The app-wide connection, read on each call because DatabaseHelper may replace it.
        /// </summary>
        private static SQLiteConnection Connection => DatabaseHelper.sqliteconnection;

        public TerminalDetailsRepository()
        {
            // The first repository or DatabaseHelper opens the connection and creates the tables.
            if (DatabaseHelper.sqliteconnection == null)
            {
                DatabaseHelper.OpenSQLiteConnection();
            }
        }

        public List<TerminalDetails> GetAllTerminalDetailssData()
        {
            try
            {
                return Connection.Table<TerminalDetails>().ToList();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GetAllTerminalDetailssData on TerminalDetailsRepository", ex);
                throw;
            }
        }

        public TerminalDetails GetTerminalDetailsData(string TerminalDetailsID)
        {
            try
            {
                return Connection.Find<TerminalDetails>(TerminalDetailsID);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GetTerminalDetailsData on TerminalDetailsRepository", ex);
                throw;
            }
        }

        public void DeleteAllTerminalDetailss()
        {
            try
            {
                Connection.DeleteAll<TerminalDetails>();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("DeleteAllTerminalDetailss on TerminalDetailsRepository", ex);
                throw;
            }
        }

        public void DeleteTerminalDetails(string TerminalDetailsID)
        {
            try
            {
                Connection.Delete<TerminalDetails>(TerminalDetailsID);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("DeleteTerminalDetails on TerminalDetailsRepository", ex);
                throw;
            }
        }

        public void InsertTerminalDetails(TerminalDetails TerminalDetails)
        {
            try
            {
                Connection.Insert(TerminalDetails);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("InsertTerminalDetails on TerminalDetailsRepository", ex);
                throw;
            }
        }

        public void UpdateTerminalDetails(TerminalDetails TerminalDetails)
        {
            try
            {
                Connection.Update(TerminalDetails);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("UpdateTerminalDetails on TerminalDetailsRepository", ex);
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
