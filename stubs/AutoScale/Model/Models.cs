// Stand-in for the AutoScale models the library hands to the data layer.
using System.Collections.Generic;

namespace AutoScale.Model
{
    public class WorkOrderModel
    {
        public int OrderState { get; set; }

        public string WorkOrderNo { get; set; }

        public int FinishBatchNum { get; set; }
    }
}

namespace AutoScale.Model.AWS
{
    public class WorkOrderCompletionModel
    {
        public string WorkOrderNo { get; set; }

        public int Batch { get; set; }
    }

    public class ProcessTypeRecordModel
    {
        public string WorkOrderNo { get; set; }

        public int Batch { get; set; }

        public int ProcessType { get; set; }

        public int ProcessSN { get; set; }

        public string AttributeGroup { get; set; }

        public string AttributeID { get; set; }

        public string AttributeName { get; set; }

        public string AttributeValue { get; set; }
    }

    public class ProcessDataCollectionModel
    {
        public string WorkOrderNo { get; set; }

        public int Batch { get; set; }

        public int LineID { get; set; }

        public int MachineType { get; set; }

        public int ProcessType { get; set; }

        public string AttributeID { get; set; }

        public string AttributeName { get; set; }

        public string AttributeValue { get; set; }
    }
}

namespace AutoScale.Model.XML
{
    public class WordCodeGroupModel
    {
        public string GroupName { get; set; }

        public List<WordCodeModel> ListWordCodeModels { get; set; } = new List<WordCodeModel>();
    }

    public class WordCodeModel
    {
        public string ControlName { get; set; }

        public string LanguageCode { get; set; }

        public string LanguageText { get; set; }
    }
}
