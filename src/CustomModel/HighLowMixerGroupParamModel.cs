/*
 * Holds a high-process type value and ten string group names as plain settable properties with no
 * logic or checks, so they can travel together as one object.
 */
using OPC.AutoWeighingSystem.Business.Common.SystemManage;

namespace OPC.AutoWeighingSystem.Business.CustomModel
{
    public class HighLowMixerGroupParamModel
    {
        public SystemEnum.HighProcessTypeEnum HighProcessTypeEnum { get; set; }

        /// <summary>
        /// None of the string properties has an initializer, so each stays null until it is set.
        /// </summary>
        public string MixerProcessFormulaGroupName { get; set; }

        public string MixerProcessStartGroupName { get; set; }

        public string MixerProcessResetGroupName { get; set; }

        public string MixerProcessEndGroupName { get; set; }

        public string MixerProcessCancelGroupName { get; set; }

        public string MixerProcessContinueGroupName { get; set; }

        public string ProcessCompleteGroupName { get; set; }

        public string ProcessRealValueGroupName { get; set; }

        public string MixerResetSignalGroupName { get; set; }

        public string HighMixerWaitDischargeGroupName { get; set; }
    }
}
