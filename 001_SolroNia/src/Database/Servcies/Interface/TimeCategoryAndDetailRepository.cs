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
    /// The TimeCategoryAndDetail table of the local cache (menu schedule rows, keyed by KeyID), over
    /// the connection DatabaseHelper shares. Errors are logged and passed on, so a caller running
    /// inside a transaction rolls it back.
    /// </summary>
    public class TimeCategoryAndDetailRepository : ITimeCategoryAndDetailRepository
    {
        /// <summary>
        /// The app-wide connection, read on each call because DatabaseHelper may replace it.
        /// </summary>
        private static SQLiteConnection Connection => DatabaseHelper.sqliteconnection;

        public TimeCategoryAndDetailRepository()
        {
            // The first repository or DatabaseHelper opens the connection and creates the tables.
            if (DatabaseHelper.sqliteconnection == null)
            {
                DatabaseHelper.OpenSQLiteConnection();
            }
        }

        public List<TimeCategoryAndDetail> GetAllTimeCategoryAndDetailData()
        {
            try
            {
                return Connection.Table<TimeCategoryAndDetail>().ToList();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GetAllTimeCategoryAndDetailData on TimeCategoryAndDetailRepository", ex);
                throw;
            }
        }

        public TimeCategoryAndDetail GetTimeCategoryAndDetailData(string TimeCategoryAndDetailID)
        {
            try
            {
                return Connection.Find<TimeCategoryAndDetail>(TimeCategoryAndDetailID);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GetTimeCategoryAndDetailData on TimeCategoryAndDetailRepository", ex);
                throw;
            }
        }

        public void DeleteAllTimeCategoryAndDetails()
        {
            try
            {
                Connection.DeleteAll<TimeCategoryAndDetail>();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("DeleteAllTimeCategoryAndDetails on TimeCategoryAndDetailRepository", ex);
                throw;
            }
        }

        public void DeleteTimeCategoryAndDetail(string TimeCategoryAndDetailID)
        {
            try
            {
                Connection.Delete<TimeCategoryAndDetail>(TimeCategoryAndDetailID);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("DeleteTimeCategoryAndDetail on TimeCategoryAndDetailRepository", ex);
                throw;
            }
        }

        public void InsertTimeCategoryAndDetail(TimeCategoryAndDetail TimeCategoryAndDetail)
        {
            try
            {
                Connection.Insert(TimeCategoryAndDetail);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("InsertTimeCategoryAndDetail on TimeCategoryAndDetailRepository", ex);
                throw;
            }
        }

        public void UpdateTimeCategoryAndDetail(TimeCategoryAndDetail TimeCategoryAndDetail)
        {
            try
            {
                Connection.Update(TimeCategoryAndDetail);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("UpdateTimeCategoryAndDetail on TimeCategoryAndDetailRepository", ex);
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
