using System.Collections.Generic;
using OPC.AutoWeighingSystem.Business.PropertyUI;

namespace OPC.AutoWeighingSystem.Business.CustomModel
{
    /// <summary>
    /// A queued work order, or the order a scale or mixer is working on. The current orders are
    /// shared by reference, so Dispose resets them in place.
    /// </summary>
    public class WorkOrderModel : NotifyPropertyBase
    {
        private int lowBatch1;
        private int lowBatch2;
        private int lowBatch3;
        private int lowBatch4;
        private int lowBatch5;
        private string lowMixerProcess = string.Empty;

        public string WorkOrderNo { get; set; } = string.Empty;

        public string FormulaNo { get; set; } = string.Empty;

        public string LineNo { get; set; } = string.Empty;

        public int CurrentBatch { get; set; }

        /// <summary>
        /// The batch count taken when the order was loaded.
        /// </summary>
        public int Batch { get; set; }

        public int FinishBatch { get; set; }

        public bool isComplete { get; set; }

        /// <summary>
        /// The last batch the mixer completed.
        /// </summary>
        public int CurrentProcessBatch { get; set; }

        public List<ProcessConfigModel> listProcessConfigModels { get; set; } = new List<ProcessConfigModel>();

        public List<SectionFormulaModel> listRubberSectionFormulas { get; } = new List<SectionFormulaModel>();

        /// <summary>
        /// The high batches the low mixer has taken in.
        /// </summary>
        public List<int> LowBatchList { get; } = new List<int>();

        public int LowBatch1 { get { return lowBatch1; } set { Set(ref lowBatch1, value); } }

        public int LowBatch2 { get { return lowBatch2; } set { Set(ref lowBatch2, value); } }

        public int LowBatch3 { get { return lowBatch3; } set { Set(ref lowBatch3, value); } }

        public int LowBatch4 { get { return lowBatch4; } set { Set(ref lowBatch4, value); } }

        public int LowBatch5 { get { return lowBatch5; } set { Set(ref lowBatch5, value); } }

        /// <summary>
        /// The text of the low mixer's current step.
        /// </summary>
        public string LowMixerProcess { get { return lowMixerProcess; } set { Set(ref lowMixerProcess, value); } }

        /// <summary>
        /// Resets the order in place; its lists are emptied, not replaced.
        /// </summary>
        public void Dispose()
        {
            WorkOrderNo = string.Empty;
            FormulaNo = string.Empty;
            LineNo = string.Empty;
            CurrentBatch = 0;
            Batch = 0;
            FinishBatch = 0;
            isComplete = false;
            CurrentProcessBatch = 0;
            listProcessConfigModels.Clear();
            listRubberSectionFormulas.Clear();
            LowBatchList.Clear();
            LowBatch1 = LowBatch2 = LowBatch3 = LowBatch4 = LowBatch5 = 0;
            LowMixerProcess = string.Empty;
        }
    }
}
