/*
 * Declares disposable CRUD access to Table records keyed by a string ID: single and full reads,
 * insert, update, single delete and delete-all.
 */
using System;
using System.Collections.Generic;
using SolroNia.Model;


namespace SolroNia.Database.Servcies.Interface
{
    public interface ITableRepository:IDisposable
    {
        List<Table> GetAllTablesData();
        Table GetTableData(string TableID);
        void DeleteAllTables();
        void DeleteTable(string TableID);
        void InsertTable(Table Table);
        void UpdateTable(Table Table);
    }
}
