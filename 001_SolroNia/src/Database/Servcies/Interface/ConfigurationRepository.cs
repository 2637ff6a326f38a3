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
    /// The Configuration table of the local cache (store configuration rows, keyed by ConfigurationID),
    /// over the connection DatabaseHelper shares. Errors are logged and passed on, so a caller running
    /// inside a transaction rolls it back.
    /// </summary>
    public class ConfigurationRepository : IConfigurationRepository
    {
        /// <summary>
        /// The app-wide connection, read on each call because DatabaseHelper may replace it.
        /// </summary>
        private static SQLiteConnection Connection => DatabaseHelper.sqliteconnection;

        public ConfigurationRepository()
        {
            // The first repository or DatabaseHelper opens the connection and creates the tables.
            if (DatabaseHelper.sqliteconnection == null)
            {
                DatabaseHelper.OpenSQLiteConnection();
            }
        }

        public List<Configuration> GetAllConfigurationsData()
        {
            try
            {
                return Connection.Table<Configuration>().ToList();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GetAllConfigurationsData on ConfigurationRepository", ex);
                throw;
            }
        }

        public Configuration GetConfigurationData(string ConfigurationID)
        {
            try
            {
                return Connection.Find<Configuration>(ConfigurationID);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GetConfigurationData on ConfigurationRepository", ex);
                throw;
            }
        }

        public void DeleteAllConfigurations()
        {
            try
            {
                Connection.DeleteAll<Configuration>();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("DeleteAllConfigurations on ConfigurationRepository", ex);
                throw;
            }
        }

        public void DeleteConfiguration(string ConfigurationID)
        {
            try
            {
                Connection.Delete<Configuration>(ConfigurationID);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("DeleteConfiguration on ConfigurationRepository", ex);
                throw;
            }
        }

        public void InsertConfiguration(Configuration Configuration)
        {
            try
            {
                Connection.Insert(Configuration);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("InsertConfiguration on ConfigurationRepository", ex);
                throw;
            }
        }

        public void UpdateConfiguration(Configuration Configuration)
        {
            try
            {
                Connection.Update(Configuration);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("UpdateConfiguration on ConfigurationRepository", ex);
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
