using System.Data;

namespace HighriseAPI.Models.Common
{
    public class ListToDataTable
    {
        /// <summary>
        /// One typed column per public property, in declaration order
        /// </summary>
        public DataTable ToDataTable<T>(List<T> items)
        {
            DataTable dataTable = new DataTable(typeof(T).Name);
            var properties = typeof(T).GetProperties().OrderBy(p => p.MetadataToken).ToArray();
            foreach (var prop in properties)
                dataTable.Columns.Add(prop.Name, Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType);
            foreach (T item in items)
                dataTable.Rows.Add(properties.Select(p => p.GetValue(item) ?? DBNull.Value).ToArray());
            return dataTable;
        }
    }
}
