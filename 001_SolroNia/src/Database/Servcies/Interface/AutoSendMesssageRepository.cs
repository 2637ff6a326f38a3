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
    /// The AutoSendMesssage table of the local cache (server version of each master-data table, keyed
    /// by TableName), over the connection DatabaseHelper shares. Errors are logged and passed on, so a
    /// caller running inside a transaction rolls it back.
    /// </summary>
    public class AutoSendMesssageRepository : IAutoSendMesssageRepository
    {
        /// <summary>
        /// The app-wide connection, read on each call because DatabaseHelper may replace it.
        /// </summary>
        private static SQLiteConnection Connection => DatabaseHelper.sqliteconnection;

        public AutoSendMesssageRepository()
        {
            // The first repository or DatabaseHelper opens the connection and creates the tables.
            if (DatabaseHelper.sqliteconnection == null)
            {
                DatabaseHelper.OpenSQLiteConnection();
            }
        }

        public List<AutoSendMesssage> GetAllAutoSendMesssagesData()
        {
            try
            {
                return Connection.Table<AutoSendMesssage>().ToList();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GetAllAutoSendMesssagesData on AutoSendMesssageRepository", ex);
                throw;
            }
        }

        public AutoSendMesssage GetAutoSendMesssageData(string AutoSendMesssageID)
        {
            try
            {
                return Connection.Find<AutoSendMesssage>(AutoSendMesssageID);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GetAutoSendMesssageData on AutoSendMesssageRepository", ex);
                throw;
            }
        }

        public void DeleteAllAutoSendMesssages()
        {
            try
            {
                Connection.DeleteAll<AutoSendMesssage>();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("DeleteAllAutoSendMesssages on AutoSendMesssageRepository", ex);
                throw;
            }
        }

        public void DeleteAutoSendMesssage(string AutoSendMesssageID)
        {
            try
            {
                Connection.Delete<AutoSendMesssage>(AutoSendMesssageID);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("DeleteAutoSendMesssage on AutoSendMesssageRepository", ex);
                throw;
            }
        }

        public void InsertAutoSendMesssage(AutoSendMesssage AutoSendMesssage)
        {
            try
            {
                Connection.Insert(AutoSendMesssage);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("InsertAutoSendMesssage on AutoSendMesssageRepository", ex);
                throw;
            }
        }

        public void UpdateAutoSendMesssage(AutoSendMesssage AutoSendMesssage)
        {
            try
            {
                Connection.Update(AutoSendMesssage);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("UpdateAutoSendMesssage on AutoSendMesssageRepository", ex);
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
