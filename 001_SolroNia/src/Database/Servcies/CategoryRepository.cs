using System;
using System.Collections.Generic;
using System.Linq;
using SolroNia.Database.Helpers;
using SolroNia.Model;
using SolroNia.Utility.Logs;
using SQLite;

namespace SolroNia.Database.Servcies
{
    /// <summary>
    /// The Category table of the local cache (menu categories, keyed by id), over the connection
    /// DatabaseHelper shares. Errors are logged and passed on, so a caller running inside a transaction
    /// rolls it back.
    /// </summary>
    public class CategoryRepository : ICategoryRepository
    {
        /// <summary>
        /// The app-wide connection, read on each call because DatabaseHelper may replace it.
        /// </summary>
        private static SQLiteConnection Connection => DatabaseHelper.sqliteconnection;

        public CategoryRepository()
        {
            // The first repository or DatabaseHelper opens the connection and creates the tables.
            if (DatabaseHelper.sqliteconnection == null)
            {
                DatabaseHelper.OpenSQLiteConnection();
            }
        }

        public List<Category> GetAllCategorysData()
        {
            try
            {
                return Connection.Table<Category>().ToList();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GetAllCategorysData on CategoryRepository", ex);
                throw;
            }
        }

        public Category GetCategoryData(int CategoryID)
        {
            try
            {
                return Connection.Find<Category>(CategoryID);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GetCategoryData on CategoryRepository", ex);
                throw;
            }
        }

        public void DeleteAllCategorys()
        {
            try
            {
                Connection.DeleteAll<Category>();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("DeleteAllCategorys on CategoryRepository", ex);
                throw;
            }
        }

        public void DeleteCategory(int CategoryID)
        {
            try
            {
                Connection.Delete<Category>(CategoryID);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("DeleteCategory on CategoryRepository", ex);
                throw;
            }
        }

        public void InsertCategory(Category Category)
        {
            try
            {
                Connection.Insert(Category);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("InsertCategory on CategoryRepository", ex);
                throw;
            }
        }

        public void UpdateCategory(Category Category)
        {
            try
            {
                Connection.Update(Category);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("UpdateCategory on CategoryRepository", ex);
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
