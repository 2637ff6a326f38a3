/*
 * Declares disposable CRUD access to Item records keyed by a string ID. It adds
 * GetItemsForCategogy, which takes an int category ID and returns a list of items.
 */
using System;
using System.Collections.Generic;
using SolroNia.Model;


namespace SolroNia.Database.Servcies.Interface
{
    public interface IItemRepository:IDisposable
    {
        List<Item> GetAllItemsData();
        List<Item> GetItemsForCategogy(int CategoryID);
        Item GetItemData(string ItemID);
        void DeleteAllItems();
        void DeleteItem(string ItemID);
        void InsertItem(Item Item);
        void UpdateItem(Item Item);
    }
}
