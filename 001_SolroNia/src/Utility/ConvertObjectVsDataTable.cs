using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace SolroNia.Utility
{
    /// <summary>
    /// Turns objects into DataTables for the request DataSets: one column per public property,
    /// typed as the property (nullable types by their underlying type), one row per object, the
    /// table named after the type. A null object gives a table with columns and no row.
    /// </summary>
    public static class ConvertObjectVsDataTable
    {
        public static DataTable ObjectToDataTable<T>(this T obj)
        {
            DataTable table = CreateTable(obj?.GetType() ?? typeof(T));
            if (obj != null)
            {
                AddRow(table, obj);
            }
            return table;
        }

        public static DataTable ListObjectToDataTable<T>(this List<T> list)
        {
            DataTable table = CreateTable(typeof(T));
            if (list != null)
            {
                foreach (T item in list)
                {
                    AddRow(table, item);
                }
            }
            return table;
        }

        private static DataTable CreateTable(Type type)
        {
            DataTable table = new DataTable(type.Name);
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.GetIndexParameters().Length == 0)
                {
                    table.Columns.Add(property.Name, Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType);
                }
            }
            return table;
        }

        private static void AddRow(DataTable table, object obj)
        {
            DataRow row = table.NewRow();
            foreach (DataColumn column in table.Columns)
            {
                row[column] = obj.GetType().GetProperty(column.ColumnName)?.GetValue(obj) ?? DBNull.Value;
            }
            table.Rows.Add(row);
        }
    }
}
