/*
 * Maps DataTable rows onto objects of a given type by reflection. ConvertDataTable walks each row
 * in order and calls GetItem, which creates a new T and copies every cell whose column name equals
 * a property name.
 */
using SolroNia.Model.Class;
using SolroNia.Utility;
using SolroNia.Utility.Logs;
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;

namespace SolroNia.Services.Data
{
    public class DataTableService
    {
        public static List<T> ConvertDataTable<T>(DataTable dt)
        {
            // An empty table yields an empty list. The output keeps the table's row order.
            List<T> data = new List<T>();
            foreach (DataRow row in dt.Rows)
            {
                T item = GetItem<T>(row);
                data.Add(item);
            }
            return data;
        }

        public static T GetItem<T>(DataRow dr)
        {
            Type temp = typeof(T);
            // T needs a public parameterless constructor; otherwise Activator throws before any
            // mapping.
            T obj = Activator.CreateInstance<T>();

            foreach (DataColumn column in dr.Table.Columns)
            {
                // Matching is exact and case-sensitive. Columns with no same-named property are
                // ignored, and properties with no column keep their default values.
                foreach (PropertyInfo pro in temp.GetProperties())
                {
                    if (pro.Name == column.ColumnName)
                    {
                        // A DBNull cell leaves the property at its default. Any other raw cell value
                        // is assigned without conversion, so a type mismatch throws.
                        if (dr[column.ColumnName] != DBNull.Value)
                            pro.SetValue(obj, dr[column.ColumnName], null);
                    }
                }
            }
            return obj;
        }
    }
}
