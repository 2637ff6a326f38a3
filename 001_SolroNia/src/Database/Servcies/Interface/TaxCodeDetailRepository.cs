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
    /// The TaxCodeDetail table of the local cache (tax code details, keyed by TaxDetailID), over the
    /// connection DatabaseHelper shares. Errors are logged and passed on, so a caller running inside a
    /// transaction rolls it back.
    /// </summary>
    public class TaxCodeDetailRepository : ITaxCodeDetailRepository
    {
        /// <summary>
        /// The app-wide connection, read on each call because DatabaseHelper may replace it.
        /// </summary>
        private static SQLiteConnection Connection => DatabaseHelper.sqliteconnection;

        public TaxCodeDetailRepository()
        {
            // The first repository or DatabaseHelper opens the connection and creates the tables.
            if (DatabaseHelper.sqliteconnection == null)
            {
                DatabaseHelper.OpenSQLiteConnection();
            }
        }

        public List<TaxCodeDetail> GetAllTaxCodeDetailsData()
        {
            try
            {
                return Connection.Table<TaxCodeDetail>().ToList();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GetAllTaxCodeDetailsData on TaxCodeDetailRepository", ex);
                throw;
            }
        }

        public TaxCodeDetail GetTaxCodeDetailData(int TaxCodeDetailID)
        {
            try
            {
                return Connection.Find<TaxCodeDetail>(TaxCodeDetailID);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GetTaxCodeDetailData on TaxCodeDetailRepository", ex);
                throw;
            }
        }

        public void DeleteAllTaxCodeDetails()
        {
            try
            {
                Connection.DeleteAll<TaxCodeDetail>();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("DeleteAllTaxCodeDetails on TaxCodeDetailRepository", ex);
                throw;
            }
        }

        public void DeleteTaxCodeDetail(int TaxCodeDetailID)
        {
            try
            {
                Connection.Delete<TaxCodeDetail>(TaxCodeDetailID);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("DeleteTaxCodeDetail on TaxCodeDetailRepository", ex);
                throw;
            }
        }

        public void InsertTaxCodeDetail(TaxCodeDetail TaxCodeDetail)
        {
            try
            {
                Connection.Insert(TaxCodeDetail);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("InsertTaxCodeDetail on TaxCodeDetailRepository", ex);
                throw;
            }
        }

        public void UpdateTaxCodeDetail(TaxCodeDetail TaxCodeDetail)
        {
            try
            {
                Connection.Update(TaxCodeDetail);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("UpdateTaxCodeDetail on TaxCodeDetailRepository", ex);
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
