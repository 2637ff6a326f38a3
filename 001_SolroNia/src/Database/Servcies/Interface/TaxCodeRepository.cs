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
    /// The TaxCode table of the local cache (tax codes, keyed by TaxCodeID), over the connection
    /// DatabaseHelper shares. Errors are logged and passed on, so a caller running inside a transaction
    /// rolls it back.
    /// </summary>
    public class TaxCodeRepository : ITaxCodeRepository
    {
        /// <summary>
        /// The app-wide connection, read on each call because DatabaseHelper may replace it.
        /// </summary>
        private static SQLiteConnection Connection => DatabaseHelper.sqliteconnection;

        public TaxCodeRepository()
        {
            // The first repository or DatabaseHelper opens the connection and creates the tables.
            if (DatabaseHelper.sqliteconnection == null)
            {
                DatabaseHelper.OpenSQLiteConnection();
            }
        }

        public List<TaxCode> GetAllTaxCodesData()
        {
            try
            {
                return Connection.Table<TaxCode>().ToList();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GetAllTaxCodesData on TaxCodeRepository", ex);
                throw;
            }
        }

        public TaxCode GetTaxCodeData(string TaxCodeID)
        {
            try
            {
                return Connection.Find<TaxCode>(TaxCodeID);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GetTaxCodeData on TaxCodeRepository", ex);
                throw;
            }
        }

        public void DeleteAllTaxCodes()
        {
            try
            {
                Connection.DeleteAll<TaxCode>();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("DeleteAllTaxCodes on TaxCodeRepository", ex);
                throw;
            }
        }

        public void DeleteTaxCode(string TaxCodeID)
        {
            try
            {
                Connection.Delete<TaxCode>(TaxCodeID);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("DeleteTaxCode on TaxCodeRepository", ex);
                throw;
            }
        }

        public void InsertTaxCode(TaxCode TaxCode)
        {
            try
            {
                Connection.Insert(TaxCode);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("InsertTaxCode on TaxCodeRepository", ex);
                throw;
            }
        }

        public void UpdateTaxCode(TaxCode TaxCode)
        {
            try
            {
                Connection.Update(TaxCode);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("UpdateTaxCode on TaxCodeRepository", ex);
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
