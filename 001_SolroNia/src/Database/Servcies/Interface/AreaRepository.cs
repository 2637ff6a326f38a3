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
    /// The Area table of the local cache (dining areas, keyed by AreaID), over the connection
    /// DatabaseHelper shares. Errors are logged and passed on, so a caller running inside a transaction
    /// rolls it back.
    /// </summary>
    public class AreaRepository : IAreaRepository
    {
        /// <summary>
        /// The app-wide connection, read on each call because DatabaseHelper may replace it.
        /// </summary>
        private static SQLiteConnection Connection => DatabaseHelper.sqliteconnection;

        public AreaRepository()
        {
            // The first repository or DatabaseHelper opens the connection and creates the tables.
            if (DatabaseHelper.sqliteconnection == null)
            {
                DatabaseHelper.OpenSQLiteConnection();
            }
        }

        public List<Area> GetAllAreasData()
        {
            try
            {
                return Connection.Table<Area>().ToList();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GetAllAreasData on AreaRepository", ex);
                throw;
            }
        }

        public Area GetAreaData(string AreaID)
        {
            try
            {
                return Connection.Find<Area>(AreaID);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GetAreaData on AreaRepository", ex);
                throw;
            }
        }

        public void DeleteAllAreas()
        {
            try
            {
                Connection.DeleteAll<Area>();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("DeleteAllAreas on AreaRepository", ex);
                throw;
            }
        }

        public void DeleteArea(string AreaID)
        {
            try
            {
                Connection.Delete<Area>(AreaID);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("DeleteArea on AreaRepository", ex);
                throw;
            }
        }

        public void InsertArea(Area Area)
        {
            try
            {
                Connection.Insert(Area);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("InsertArea on AreaRepository", ex);
                throw;
            }
        }

        public void UpdateArea(Area Area)
        {
            try
            {
                Connection.Update(Area);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("UpdateArea on AreaRepository", ex);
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
