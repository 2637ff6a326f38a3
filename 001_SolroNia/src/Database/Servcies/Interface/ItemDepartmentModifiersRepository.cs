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
    /// The ItemDepartmentModifiers table of the local cache (optional modifiers by department),
    /// over the connection DatabaseHelper shares. The model has no [PrimaryKey], so the single-row
    /// calls find the row by ItemDepartmentModifierID in SQL. Errors are logged and passed on, so
    /// a caller running inside a transaction rolls it back.
    /// </summary>
    public class ItemDepartmentModifiersRepository : IItemDepartmentModifiersRepository
    {
        /// <summary>
        /// The app-wide connection, read on each call because DatabaseHelper may replace it.
        /// </summary>
        private static SQLiteConnection Connection => DatabaseHelper.sqliteconnection;

        public ItemDepartmentModifiersRepository()
        {
            // The first repository or DatabaseHelper opens the connection and creates the tables.
            if (DatabaseHelper.sqliteconnection == null)
            {
                DatabaseHelper.OpenSQLiteConnection();
            }
        }

        public List<ItemDepartmentModifiers> GetAllItemDepartmentModifierssData()
        {
            try
            {
                return Connection.Table<ItemDepartmentModifiers>().ToList();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GetAllItemDepartmentModifierssData on ItemDepartmentModifiersRepository", ex);
                throw;
            }
        }

        public ItemDepartmentModifiers GetItemDepartmentModifiersData(string ItemDepartmentModifiersID)
        {
            try
            {
                return Connection.Query<ItemDepartmentModifiers>("SELECT * FROM ItemDepartmentModifiers WHERE ItemDepartmentModifierID = ?", ItemDepartmentModifiersID).FirstOrDefault();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("GetItemDepartmentModifiersData on ItemDepartmentModifiersRepository", ex);
                throw;
            }
        }

        public void DeleteAllItemDepartmentModifierss()
        {
            try
            {
                Connection.DeleteAll<ItemDepartmentModifiers>();
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("DeleteAllItemDepartmentModifierss on ItemDepartmentModifiersRepository", ex);
                throw;
            }
        }

        public void DeleteItemDepartmentModifiers(string ItemDepartmentModifiersID)
        {
            try
            {
                Connection.Execute("DELETE FROM ItemDepartmentModifiers WHERE ItemDepartmentModifierID = ?", ItemDepartmentModifiersID);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("DeleteItemDepartmentModifiers on ItemDepartmentModifiersRepository", ex);
                throw;
            }
        }

        public void InsertItemDepartmentModifiers(ItemDepartmentModifiers ItemDepartmentModifiers)
        {
            try
            {
                Connection.Insert(ItemDepartmentModifiers);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("InsertItemDepartmentModifiers on ItemDepartmentModifiersRepository", ex);
                throw;
            }
        }

        public void UpdateItemDepartmentModifiers(ItemDepartmentModifiers ItemDepartmentModifiers)
        {
            try
            {
                Connection.Execute("UPDATE ItemDepartmentModifiers SET ItemID = ?, DepartmentID = ?, isEnable = ? WHERE ItemDepartmentModifierID = ?",
                    ItemDepartmentModifiers.ItemID, ItemDepartmentModifiers.DepartmentID, ItemDepartmentModifiers.isEnable, ItemDepartmentModifiers.ItemDepartmentModifierID);
            }
            catch (Exception ex)
            {
                MireTraOderLogger.Error("UpdateItemDepartmentModifiers on ItemDepartmentModifiersRepository", ex);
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
