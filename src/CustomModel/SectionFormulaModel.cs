using OPC.AutoWeighingSystem.Business.Common.SystemManage;

namespace OPC.AutoWeighingSystem.Business.CustomModel
{
    /// <summary>
    /// One rubber-feeding section of the rubber scale's order.
    /// </summary>
    public class SectionFormulaModel
    {
        public SystemEnum.SectionFormulaEnum sectionFormulaState { get; set; }

        public int CurrentBatch { get; set; }

        /// <summary>
        /// The StepNo of the rubber-feeding step.
        /// </summary>
        public int Section { get; set; }
    }
}
