// Stand-in for the AutoScale data layer's database: one DataSet kept as AutoScale.xml beside the program.
using System;
using System.Data;
using System.IO;

namespace AutoScale
{
    internal static class DataFile
    {
        private static readonly object sync = new object();

        private static string FilePath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AutoScale.xml"); }
        }

        /// <summary>
        /// Runs the action on the file's tables, saving them afterwards when asked to.
        /// </summary>
        public static T Use<T>(Func<DataSet, T> action, bool save = false)
        {
            lock (sync)
            {
                DataSet dataSet = new DataSet("AutoScale");
                if (File.Exists(FilePath)) dataSet.ReadXml(FilePath);
                T result = action(dataSet);
                if (save) dataSet.WriteXml(FilePath);
                return result;
            }
        }

        /// <summary>
        /// The named table with at least the given columns; values are kept as text.
        /// </summary>
        public static DataTable Table(DataSet dataSet, string name, params string[] columns)
        {
            DataTable table = dataSet.Tables[name] ?? dataSet.Tables.Add(name);
            foreach (string column in columns)
            {
                if (!table.Columns.Contains(column)) table.Columns.Add(column);
            }
            return table;
        }
    }
}
