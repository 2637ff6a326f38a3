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
    /// The TaxAuthority table of the local cache (tax authorities, keyed by TaxAuthorityID), over the
    /// connection DatabaseHelper shares. Errors are logged and passed on, so a caller running inside a
    /// transaction rolls it back.
    /// </summary>
    public class TaxAuthorityRepository : ITaxAuthorityRepository
    {
        /// <summary>
        /// The app-wide connection, read on each call because DatabaseHelper may replace it.
        /// </summary>
        private static SQLiteConnection Connection => DatabaseHelper.sqliteconnection;

        public TaxAuthorityRepository()
        {
            // The first repository or DatabaseHelper opens the connection and creates the tables.
            if (DatabaseHelper.sqliteconnection == null)
            {
                DatabaseHelper.OpenSQLiteConnection();
            }
        }

        public List<TaxAuthority> GetAllTaxAuthoritysData()
        {
            try
            {
                return Connection.Table<TaxAuthority>().ToList();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GetAllTaxAuthoritysData on TaxAuthorityRepository", ex);
                throw;
            }
        }

        public TaxAuthority GetTaxAuthorityData(string TaxAuthorityID)
        {
            try
            {
                return Connection.Find<TaxAuthority>(TaxAuthorityID);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GetTaxAuthorityData on TaxAuthorityRepository", ex);
                throw;
            }
        }

        public void DeleteAllTaxAuthoritys()
        {
            try
            {
                Connection.DeleteAll<TaxAuthority>();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("DeleteAllTaxAuthoritys on TaxAuthorityRepository", ex);
                throw;
            }
        }

        public void DeleteTaxAuthority(string TaxAuthorityID)
        {
            try
            {
                Connection.Delete<TaxAuthority>(TaxAuthorityID);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("DeleteTaxAuthority on TaxAuthorityRepository", ex);
                throw;
            }
        }

        public void InsertTaxAuthority(TaxAuthority TaxAuthority)
        {
            try
            {
                Connection.Insert(TaxAuthority);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("InsertTaxAuthority on TaxAuthorityRepository", ex);
                throw;
            }
        }

        public void UpdateTaxAuthority(TaxAuthority TaxAuthority)
        {
            try
            {
                Connection.Update(TaxAuthority);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("UpdateTaxAuthority on TaxAuthorityRepository", ex);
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
