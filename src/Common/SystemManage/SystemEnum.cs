namespace OPC.AutoWeighingSystem.Business.Common.SystemManage
{
    public static class SystemEnum
    {
        public enum RunningState { IDLE, Ready, RUNNING, Pause, MANUAL, Error }

        public enum HighProcessTypeEnum { HighProcess = 0, LowProcess }

        /// <summary>
        /// Step codes, the numeric Type of a recipe step.
        /// </summary>
        public enum ProcessTypeEnum
        {
            HighMainFeedin = 1,
            HighRubberFeedin = 2,
            HighManualFeedin = 3,
            HighMixed = 4,
            HighDischarge = 5,
            LowMixed = 21,
            LowDischarge = 22,
        }

        /// <summary>
        /// Every step starts as ProcessContinue, which is also the default.
        /// </summary>
        public enum ProcessExecute { ProcessDefalt, ProcessContinue = ProcessDefalt, ProcessSkip, ProcessCancel }

        public enum ProcessStepStateEnum { Default, Running, Complete }

        public enum SectionFormulaEnum { DownloadFormula, MiddleDischarge, Discharge }
    }
}
