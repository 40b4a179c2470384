// Stand-in for the AutoScale work-order data layer: the WorkOrder table (WorkOrderNo, FormulaNo, LineNo,
// PlanBatch, FinishBatchNum, OrderState) and the WorkOrderCompletion table of AutoScale.xml.
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using AutoScale.Model;
using AutoScale.Model.AWS;

namespace AutoScale.BLL
{
    public class B_WorkOrder
    {
        private static readonly string[] columns = { "WorkOrderNo", "FormulaNo", "LineNo", "PlanBatch", "FinishBatchNum", "OrderState" };

        /// <summary>
        /// The orders not yet done (state 1 waiting, 2 in production), in their order.
        /// </summary>
        public DataTable GetUnfinishedWorkOrders()
        {
            return DataFile.Use(dataSet =>
            {
                DataTable orders = DataFile.Table(dataSet, "WorkOrder", columns);
                DataTable result = orders.Clone();
                foreach (DataRow row in orders.Rows.Cast<DataRow>().Where(r => r["OrderState"].ToString() == "1" || r["OrderState"].ToString() == "2"))
                {
                    result.ImportRow(row);
                }
                return result;
            });
        }

        public int UpdateWorkOrderFinishBatch(WorkOrderModel model)
        {
            return Update(model.WorkOrderNo, "FinishBatchNum", model.FinishBatchNum);
        }

        public int UpdateWorkOrderState(WorkOrderModel model)
        {
            return Update(model.WorkOrderNo, "OrderState", model.OrderState);
        }

        public void AddWorkOrderCompletion(WorkOrderCompletionModel model)
        {
            B_Process.Add("WorkOrderCompletion", new List<WorkOrderCompletionModel> { model });
        }

        /// <summary>
        /// Sets one column of the order's row; returns the rows changed.
        /// </summary>
        private static int Update(string workOrderNo, string column, int value)
        {
            return DataFile.Use(dataSet =>
            {
                DataRow[] rows = DataFile.Table(dataSet, "WorkOrder", columns).Rows.Cast<DataRow>().Where(r => r["WorkOrderNo"].ToString() == workOrderNo).ToArray();
                foreach (DataRow row in rows)
                {
                    row[column] = value.ToString(CultureInfo.InvariantCulture);
                }
                return rows.Length;
            }, true);
        }
    }
}
