/*
 * Holds nineteen boolean flags for a UI to bind to, each stored in its own field and exposed
 * through a property whose setter calls NotifyPropertyBase.Set. A write that changes a flag raises
 * PropertyChanged with that property's name, and a write of the same value raises nothing, so a
 * source can re-write every flag on each poll without flooding the view. The flags are
 * independent: no property reads or updates another, and all start false.
 */
namespace OPC.AutoWeighingSystem.Business.PropertyUI
{
    /// <summary>
    /// The mixers' alarms from the PLC and the start-check hints the process controls raise.
    /// </summary>
    public class AlarmNotify : NotifyPropertyBase
    {
        private bool hMixerFeedingDoorAbnormal;
        private bool hDischargeDoorAbnormal;
        private bool hMotorAbnormal;
        private bool hMixerCurrentTooHigh;
        private bool hMixerTemperatureTooHigh;
        private bool lDischargeDoorAbnormal;
        private bool lMotorAbnormal;
        private bool lMixerCurrentTooHigh;
        private bool lMixerTemperatureTooHigh;
        private bool scaleCommunicationAbnormal;
        private bool hMixerCommunicationAbnormal;
        private bool hWaitDischarge;
        private bool hMixerHostMotorStop;
        private bool hMixerFeedingDoorNoOpenEnough;
        private bool hMixerDischargeDoorNoOPenEnough;
        private bool hMixerControlMode;
        private bool hostCallLocal;
        private bool lMixerHostMotorStop;
        private bool lMixerDischargeDoorNoOPenEnough;

        /// <summary>
        /// Every property here follows this shape, so a new flag needs its own backing field passed
        /// by ref to Set; passing another property's field would change that field while the event
        /// still names this property.
        /// </summary>
        public bool HMixerFeedingDoorAbnormal { get { return hMixerFeedingDoorAbnormal; } set { Set(ref hMixerFeedingDoorAbnormal, value); } }

        public bool HDischargeDoorAbnormal { get { return hDischargeDoorAbnormal; } set { Set(ref hDischargeDoorAbnormal, value); } }

        public bool HMotorAbnormal { get { return hMotorAbnormal; } set { Set(ref hMotorAbnormal, value); } }

        public bool HMixerCurrentTooHigh { get { return hMixerCurrentTooHigh; } set { Set(ref hMixerCurrentTooHigh, value); } }

        public bool HMixerTemperatureTooHigh { get { return hMixerTemperatureTooHigh; } set { Set(ref hMixerTemperatureTooHigh, value); } }

        public bool LDischargeDoorAbnormal { get { return lDischargeDoorAbnormal; } set { Set(ref lDischargeDoorAbnormal, value); } }

        public bool LMotorAbnormal { get { return lMotorAbnormal; } set { Set(ref lMotorAbnormal, value); } }

        public bool LMixerCurrentTooHigh { get { return lMixerCurrentTooHigh; } set { Set(ref lMixerCurrentTooHigh, value); } }

        public bool LMixerTemperatureTooHigh { get { return lMixerTemperatureTooHigh; } set { Set(ref lMixerTemperatureTooHigh, value); } }

        public bool ScaleCommunicationAbnormal { get { return scaleCommunicationAbnormal; } set { Set(ref scaleCommunicationAbnormal, value); } }

        public bool HMixerCommunicationAbnormal { get { return hMixerCommunicationAbnormal; } set { Set(ref hMixerCommunicationAbnormal, value); } }

        public bool HWaitDischarge { get { return hWaitDischarge; } set { Set(ref hWaitDischarge, value); } }

        public bool HMixerHostMotorStop { get { return hMixerHostMotorStop; } set { Set(ref hMixerHostMotorStop, value); } }

        public bool HMixerFeedingDoorNoOpenEnough { get { return hMixerFeedingDoorNoOpenEnough; } set { Set(ref hMixerFeedingDoorNoOpenEnough, value); } }

        /// <summary>
        /// The capital P is part of the name Set reports through CallerMemberName, so a binding
        /// path must spell it exactly this way; the same holds for LMixerDischargeDoorNoOPenEnough.
        /// </summary>
        public bool HMixerDischargeDoorNoOPenEnough { get { return hMixerDischargeDoorNoOPenEnough; } set { Set(ref hMixerDischargeDoorNoOPenEnough, value); } }

        /// <summary>
        /// Kept apart from MixerStateNotify.HighMixerControlMode; setting one leaves the other
        /// unchanged.
        /// </summary>
        public bool HMixerControlMode { get { return hMixerControlMode; } set { Set(ref hMixerControlMode, value); } }

        public bool HostCallLocal { get { return hostCallLocal; } set { Set(ref hostCallLocal, value); } }

        public bool LMixerHostMotorStop { get { return lMixerHostMotorStop; } set { Set(ref lMixerHostMotorStop, value); } }

        public bool LMixerDischargeDoorNoOPenEnough { get { return lMixerDischargeDoorNoOPenEnough; } set { Set(ref lMixerDischargeDoorNoOPenEnough, value); } }
    }
}
