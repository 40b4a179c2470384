using OPC.AutoWeighingSystem.Business.Common.SystemManage;

namespace OPC.AutoWeighingSystem.Business.CustomModel
{
    /// <summary>
    /// One recipe step of a work order, or the values a station read back when a step completed.
    /// </summary>
    public class ProcessConfigModel
    {
        public string WorkOrderNo { get; set; }

        public int Batch { get; set; }

        public int SN { get; set; }

        public int StepNo { get; set; }

        public string ConfigCode { get; set; }

        public int Type { get; set; }

        public SystemEnum.ProcessTypeEnum ProcessType { get; set; }

        public decimal MixingTime { get; set; }

        public decimal Temperature { get; set; }

        public decimal Current { get; set; }

        public int HighLowSpeed { get; set; }

        public int Condition { get; set; }

        public bool IsLowMixer { get; set; }

        /// <summary>
        /// Comma list of word codes that make up the step's text.
        /// </summary>
        public string WordCode { get; set; }

        public string ProcessMassage { get; set; }

        public SystemEnum.ProcessExecute ProcessExecute { get; set; }

        public SystemEnum.ProcessStepStateEnum ProcessStepState { get; set; }
    }
}
