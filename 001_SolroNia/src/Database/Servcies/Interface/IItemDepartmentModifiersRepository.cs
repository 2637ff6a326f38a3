/*
 * Declares disposable CRUD access to ItemDepartmentModifiers records keyed by a string ID. The
 * plural members add s to the full type name, giving GetAllItemDepartmentModifierssData and
 * DeleteAllItemDepartmentModifierss, so callers must use them as spelled.
 */
using System;
using System.Collections.Generic;
using SolroNia.Model;


namespace SolroNia.Database.Servcies.Interface
{
    public interface IItemDepartmentModifiersRepository:IDisposable
    {
        List<ItemDepartmentModifiers> GetAllItemDepartmentModifierssData();
        ItemDepartmentModifiers GetItemDepartmentModifiersData(string ItemDepartmentModifiersID);
        void DeleteAllItemDepartmentModifierss();
        void DeleteItemDepartmentModifiers(string ItemDepartmentModifiersID);
        void InsertItemDepartmentModifiers(ItemDepartmentModifiers ItemDepartmentModifiers);
        void UpdateItemDepartmentModifiers(ItemDepartmentModifiers ItemDepartmentModifiers);
    }
}
