// Stand-in for the AutoScale process data layer: the WorkOrderProcess (step rows), ProcessTypeRecord and
// ProcessDataCollection tables of AutoScale.xml.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using AutoScale.Model.AWS;

namespace AutoScale.BLL
{
    public class B_Process
    {
        /// <summary>
        /// The step rows of the given orders, in Tables[0].
        /// </summary>
        public DataSet GetWorkOrderMixerProcess(string[] workOrderNos)
        {
            return DataFile.Use(dataSet =>
            {
                DataTable steps = DataFile.Table(dataSet, "WorkOrderProcess", "WorkOrderNo");
                DataTable result = steps.Clone();
                foreach (DataRow row in steps.Rows.Cast<DataRow>().Where(r => workOrderNos.Contains(r["WorkOrderNo"].ToString())))
                {
                    result.ImportRow(row);
                }
                DataSet process = new DataSet();
                process.Tables.Add(result);
                return process;
            });
        }

        /// <summary>
        /// Stores live samples; the flag is passed on by the callers and not needed here.
        /// </summary>
        public void AddProcessDataCollection(List<ProcessDataCollectionModel> models, bool isComplete)
        {
            Add("ProcessDataCollection", models);
        }

        public void AddProcessTypeRecord(List<ProcessTypeRecordModel> models)
        {
            Add("ProcessTypeRecord", models);
        }

        /// <summary>
        /// Removes the records and samples of one batch of an order.
        /// </summary>
        public void DeletePossibleProcessRemains(string workOrderNo, int batch)
        {
            DataFile.Use(dataSet =>
            {
                foreach (string name in new[] { "ProcessTypeRecord", "ProcessDataCollection" })
                {
                    DataTable table = DataFile.Table(dataSet, name, "WorkOrderNo", "Batch");
                    foreach (DataRow row in table.Rows.Cast<DataRow>().Where(r => r["WorkOrderNo"].ToString() == workOrderNo && r["Batch"].ToString() == batch.ToString(CultureInfo.InvariantCulture)).ToList())
                    {
                        table.Rows.Remove(row);
                    }
                }
                return 0;
            }, true);
        }

        /// <summary>
        /// Appends one row per model, its properties as columns, with the time it was stored.
        /// </summary>
        internal static void Add<T>(string tableName, IEnumerable<T> models)
        {
            string[] names = typeof(T).GetProperties().Select(p => p.Name).ToArray();
            DataFile.Use(dataSet =>
            {
                DataTable table = DataFile.Table(dataSet, tableName, names.Concat(new[] { "CreateTime" }).ToArray());
                foreach (T model in models)
                {
                    DataRow row = table.NewRow();
                    foreach (string name in names)
                    {
                        row[name] = Convert.ToString(typeof(T).GetProperty(name).GetValue(model), CultureInfo.InvariantCulture);
                    }
                    row["CreateTime"] = DateTime.Now.ToString("s");
                    table.Rows.Add(row);
                }
                return 0;
            }, true);
        }
    }
}
