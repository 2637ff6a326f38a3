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
    /// The ForceModifierTemplates table of the local cache (forced-modifier templates, keyed by
    /// ForceModifierTemplateID), over the connection DatabaseHelper shares. Errors are logged and
    /// passed on, so a caller running inside a transaction rolls it back.
    /// </summary>
    public class ForceModifierTemplatesRepository : IForceModifierTemplatesRepository
    {
        /// <summary>
        /// The app-wide connection, read on each call because DatabaseHelper may replace it.
        /// </summary>
        private static SQLiteConnection Connection => DatabaseHelper.sqliteconnection;

        public ForceModifierTemplatesRepository()
        {
            // The first repository or DatabaseHelper opens the connection and creates the tables.
            if (DatabaseHelper.sqliteconnection == null)
            {
                DatabaseHelper.OpenSQLiteConnection();
            }
        }

        public List<ForceModifierTemplates> GetAllForceModifierTemplatessData()
        {
            try
            {
                return Connection.Table<ForceModifierTemplates>().ToList();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GetAllForceModifierTemplatessData on ForceModifierTemplatesRepository", ex);
                throw;
            }
        }

        public ForceModifierTemplates GetForceModifierTemplatesData(string ForceModifierTemplatesID)
        {
            try
            {
                return Connection.Find<ForceModifierTemplates>(ForceModifierTemplatesID);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GetForceModifierTemplatesData on ForceModifierTemplatesRepository", ex);
                throw;
            }
        }

        public void DeleteAllForceModifierTemplatess()
        {
            try
            {
                Connection.DeleteAll<ForceModifierTemplates>();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("DeleteAllForceModifierTemplatess on ForceModifierTemplatesRepository", ex);
                throw;
            }
        }

        public void DeleteForceModifierTemplates(string ForceModifierTemplatesID)
        {
            try
            {
                Connection.Delete<ForceModifierTemplates>(ForceModifierTemplatesID);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("DeleteForceModifierTemplates on ForceModifierTemplatesRepository", ex);
                throw;
            }
        }

        public void InsertForceModifierTemplates(ForceModifierTemplates ForceModifierTemplates)
        {
            try
            {
                Connection.Insert(ForceModifierTemplates);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("InsertForceModifierTemplates on ForceModifierTemplatesRepository", ex);
                throw;
            }
        }

        public void UpdateForceModifierTemplates(ForceModifierTemplates ForceModifierTemplates)
        {
            try
            {
                Connection.Update(ForceModifierTemplates);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("UpdateForceModifierTemplates on ForceModifierTemplatesRepository", ex);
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
