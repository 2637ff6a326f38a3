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
    /// The Item table of the local cache (menu items, keyed by ItemID), over the connection
    /// DatabaseHelper shares. Errors are logged and passed on, so a caller running inside a transaction
    /// rolls it back.
    /// </summary>
    public class ItemRepository : IItemRepository
    {
        /// <summary>
        /// The app-wide connection, read on each call because DatabaseHelper may replace it.
        /// </summary>
        private static SQLiteConnection Connection => DatabaseHelper.sqliteconnection;

        public ItemRepository()
        {
            // The first repository or DatabaseHelper opens the connection and creates the tables.
            if (DatabaseHelper.sqliteconnection == null)
            {
                DatabaseHelper.OpenSQLiteConnection();
            }
        }

        public List<Item> GetAllItemsData()
        {
            try
            {
                return Connection.Table<Item>().ToList();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GetAllItemsData on ItemRepository", ex);
                throw;
            }
        }

        public List<Item> GetItemsForCategogy(int CategoryID)
        {
            try
            {
                return Connection.Table<Item>().Where(o => o.DepartmentID == CategoryID).OrderBy(o => o.ItemOrder).ToList();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GetItemsForCategogy on ItemRepository", ex);
                throw;
            }
        }

        public Item GetItemData(string ItemID)
        {
            try
            {
                return Connection.Find<Item>(ItemID);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GetItemData on ItemRepository", ex);
                throw;
            }
        }

        public void DeleteAllItems()
        {
            try
            {
                Connection.DeleteAll<Item>();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("DeleteAllItems on ItemRepository", ex);
                throw;
            }
        }

        public void DeleteItem(string ItemID)
        {
            try
            {
                Connection.Delete<Item>(ItemID);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("DeleteItem on ItemRepository", ex);
                throw;
            }
        }

        public void InsertItem(Item Item)
        {
            try
            {
                Connection.Insert(Item);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("InsertItem on ItemRepository", ex);
                throw;
            }
        }

        public void UpdateItem(Item Item)
        {
            try
            {
                Connection.Update(Item);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("UpdateItem on ItemRepository", ex);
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
