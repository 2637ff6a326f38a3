using System;
using System.Reflection;

namespace SolroNia.Utility
{
    /// <summary>
    /// Fills an object from another one of a different type: every public property the two share
    /// by name and type (a nullable value counts as its value type) is copied; a null value is
    /// not copied.
    /// </summary>
    public static class CopyInitObject
    {
        public static void CopyObject<T>(object source, ref T target)
        {
            if (source == null || target == null)
            {
                return;
            }
            foreach (PropertyInfo from in source.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                PropertyInfo to = target.GetType().GetProperty(from.Name, BindingFlags.Public | BindingFlags.Instance);
                if (to == null || !from.CanRead || !to.CanWrite || from.GetIndexParameters().Length > 0)
                {
                    continue;
                }
                Type fromType = Nullable.GetUnderlyingType(from.PropertyType) ?? from.PropertyType;
                Type toType = Nullable.GetUnderlyingType(to.PropertyType) ?? to.PropertyType;
                object value = from.GetValue(source);
                if (value != null && toType.IsAssignableFrom(fromType))
                {
                    to.SetValue(target, value);
                }
            }
        }
    }
}
