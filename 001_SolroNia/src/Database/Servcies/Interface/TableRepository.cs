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
    /// The Table table of the local cache (dining tables, keyed by TableID; positions are kept as the
    /// server sends them), over the connection DatabaseHelper shares. Errors are logged and passed on,
    /// so a caller running inside a transaction rolls it back.
    /// </summary>
    public class TableRepository : ITableRepository
    {
        /// <summary>
        /// The app-wide connection, read on each call because DatabaseHelper may replace it.
        /// </summary>
        private static SQLiteConnection Connection => DatabaseHelper.sqliteconnection;

        public TableRepository()
        {
            // The first repository or DatabaseHelper opens the connection and creates the tables.
            if (DatabaseHelper.sqliteconnection == null)
            {
                DatabaseHelper.OpenSQLiteConnection();
            }
        }

        public List<Table> GetAllTablesData()
        {
            try
            {
                return Connection.Table<Table>().ToList();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GetAllTablesData on TableRepository", ex);
                throw;
            }
        }

        public Table GetTableData(string TableID)
        {
            try
            {
                return Connection.Find<Table>(TableID);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GetTableData on TableRepository", ex);
                throw;
            }
        }

        public void DeleteAllTables()
        {
            try
            {
                Connection.DeleteAll<Table>();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("DeleteAllTables on TableRepository", ex);
                throw;
            }
        }

        public void DeleteTable(string TableID)
        {
            try
            {
                Connection.Delete<Table>(TableID);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("DeleteTable on TableRepository", ex);
                throw;
            }
        }

        public void InsertTable(Table Table)
        {
            try
            {
                Connection.Insert(Table);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("InsertTable on TableRepository", ex);
                throw;
            }
        }

        public void UpdateTable(Table Table)
        {
            try
            {
                Connection.Update(Table);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("UpdateTable on TableRepository", ex);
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
