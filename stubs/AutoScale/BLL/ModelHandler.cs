// Stand-in for the AutoScale DataTable-to-model converter.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Reflection;

namespace AutoScale.BLL
{
    public class ModelHandler<T> where T : new()
    {
        /// <summary>
        /// One model per row; each property takes the value of the column of its name.
        /// </summary>
        public List<T> ConvertToList(DataTable table)
        {
            List<T> models = new List<T>();
            foreach (DataRow row in table.Rows)
            {
                T model = new T();
                foreach (PropertyInfo property in typeof(T).GetProperties())
                {
                    if (!property.CanWrite || !table.Columns.Contains(property.Name) || row.IsNull(property.Name)) continue;
                    object value = row[property.Name];
                    property.SetValue(model, property.PropertyType.IsEnum
                        ? Enum.Parse(property.PropertyType, value.ToString())
                        : Convert.ChangeType(value, property.PropertyType, CultureInfo.InvariantCulture));
                }
                models.Add(model);
            }
            return models;
        }
    }
}
