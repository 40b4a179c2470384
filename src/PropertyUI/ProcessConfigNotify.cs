/*
 * Holds one recipe step's fields as bindable properties, each setter going through
 * NotifyPropertyBase.Set. Because one instance is shared by reference, the same object is refilled
 * rather than replaced, and every holder and binding sees each change. Dispose puts it back to an
 * empty state the same way, field by field through the setters. The class does not implement
 * IDisposable, so Dispose runs only when it is called by name.
 */
using OPC.AutoWeighingSystem.Business.Common.SystemManage;

namespace OPC.AutoWeighingSystem.Business.PropertyUI
{
    /// <summary>
    /// A recipe step as shown and as handed to a mixer station; the object is shared by reference,
    /// so it is refilled and reset in place.
    /// </summary>
    public class ProcessConfigNotify : NotifyPropertyBase
    {
        private string workOrderNo;
        private int sn;
        private int stepNo;
        private string configCode;
        private int type;
        private SystemEnum.ProcessTypeEnum processType;
        private decimal mixingTime;
        private decimal temperature;
        private int highLowSpeed;
        private int condition;
        private string wordCode;
        private string processMassage;
        private SystemEnum.ProcessExecute processExecute;
        private SystemEnum.ProcessStepStateEnum processStepState;

        public string WorkOrderNo { get { return workOrderNo; } set { Set(ref workOrderNo, value); } }

        public int SN { get { return sn; } set { Set(ref sn, value); } }

        public int StepNo { get { return stepNo; } set { Set(ref stepNo, value); } }

        public string ConfigCode { get { return configCode; } set { Set(ref configCode, value); } }

        public int Type { get { return type; } set { Set(ref type, value); } }

        public SystemEnum.ProcessTypeEnum ProcessType { get { return processType; } set { Set(ref processType, value); } }

        public decimal MixingTime { get { return mixingTime; } set { Set(ref mixingTime, value); } }

        public decimal Temperature { get { return temperature; } set { Set(ref temperature, value); } }

        public int HighLowSpeed { get { return highLowSpeed; } set { Set(ref highLowSpeed, value); } }

        public int Condition { get { return condition; } set { Set(ref condition, value); } }

        public string WordCode { get { return wordCode; } set { Set(ref wordCode, value); } }

        public string ProcessMassage { get { return processMassage; } set { Set(ref processMassage, value); } }

        public SystemEnum.ProcessExecute ProcessExecute { get { return processExecute; } set { Set(ref processExecute, value); } }

        public SystemEnum.ProcessStepStateEnum ProcessStepState { get { return processStepState; } set { Set(ref processStepState, value); } }

        /// <summary>
        /// Resets every field in place.
        /// </summary>
        public void Dispose()
        {
            // Going through the properties rather than the fields raises PropertyChanged for each
            // value that actually changes, so bound views clear too; fields already at their reset
            // value raise nothing.
            WorkOrderNo = null;
            SN = 0;
            StepNo = 0;
            ConfigCode = null;
            Type = 0;
            ProcessType = default(SystemEnum.ProcessTypeEnum);
            MixingTime = 0;
            Temperature = 0;
            HighLowSpeed = 0;
            Condition = 0;
            WordCode = null;
            ProcessMassage = null;
            // These two use named members rather than default, so the reset state is whatever
            // ProcessDefalt and Default are, which need not be the enum's zero value a new
            // instance starts with; ProcessType, by contrast, goes back to zero.
            ProcessExecute = SystemEnum.ProcessExecute.ProcessDefalt;
            ProcessStepState = SystemEnum.ProcessStepStateEnum.Default;
        }
    }
}
