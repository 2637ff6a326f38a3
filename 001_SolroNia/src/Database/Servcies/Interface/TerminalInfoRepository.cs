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
    /// The TerminalInfo table of the local cache (terminal settings, keyed by MerchantID), over the
    /// connection DatabaseHelper shares. Errors are logged and passed on, so a caller running inside a
    /// transaction rolls it back.
    /// </summary>
    internal class TerminalInfoRepository : ITerminalInfo
    {
        /// <summary>
        /// The app-wide connection, read on each call because DatabaseHelper may replace it.
        /// </summary>
        private static SQLiteConnection Connection => DatabaseHelper.sqliteconnection;

        public TerminalInfoRepository()
        {
            // The first repository or DatabaseHelper opens the connection and creates the tables.
            if (DatabaseHelper.sqliteconnection == null)
            {
                DatabaseHelper.OpenSQLiteConnection();
            }
        }

        public List<TerminalInfo> GetAllTerminalInfosData()
        {
            try
            {
                return Connection.Table<TerminalInfo>().ToList();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GetAllTerminalInfosData on TerminalInfoRepository", ex);
                throw;
            }
        }

        public TerminalInfo GetTerminalInfoData(string TerminalInfoID)
        {
            try
            {
                return Connection.Find<TerminalInfo>(TerminalInfoID);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GetTerminalInfoData on TerminalInfoRepository", ex);
                throw;
            }
        }

        public void DeleteAllTerminalInfos()
        {
            try
            {
                Connection.DeleteAll<TerminalInfo>();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("DeleteAllTerminalInfos on TerminalInfoRepository", ex);
                throw;
            }
        }

        public void DeleteTerminalInfo(string TerminalInfoID)
        {
            try
            {
                Connection.Delete<TerminalInfo>(TerminalInfoID);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("DeleteTerminalInfo on TerminalInfoRepository", ex);
                throw;
            }
        }

        public void InsertTerminalInfo(TerminalInfo TerminalInfo)
        {
            try
            {
                Connection.Insert(TerminalInfo);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("InsertTerminalInfo on TerminalInfoRepository", ex);
                throw;
            }
        }

        public void UpdateTerminalInfo(TerminalInfo TerminalInfo)
        {
            try
            {
                Connection.Update(TerminalInfo);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("UpdateTerminalInfo on TerminalInfoRepository", ex);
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
