/*
 * Carries mixer state flags and one speed text for binding, each property setting its own field
 * through NotifyPropertyBase.Set, so PropertyChanged fires only on a real change. No property is
 * computed from another, so whatever writes them must keep related values consistent itself.
 */
namespace OPC.AutoWeighingSystem.Business.PropertyUI
{
    /// <summary>
    /// The mixers' state from the PLC; HighMixerControlMode is true in PC control.
    /// </summary>
    public class MixerStateNotify : NotifyPropertyBase
    {
        private bool highMixerControlMode;
        private bool highMixerRunning;
        private bool highMixerHighSpeed;
        private string highLowSpeed;
        private bool hHostMotorRun;
        private bool hMixerFeedingDoorOpenEnough;
        private bool hDischargeDoorCloseEnough;
        private bool lHostMotorRun;
        private bool lDischargeDoorCloseEnough;

        public bool HighMixerControlMode { get { return highMixerControlMode; } set { Set(ref highMixerControlMode, value); } }

        public bool HighMixerRunning { get { return highMixerRunning; } set { Set(ref highMixerRunning, value); } }

        public bool HighMixerHighSpeed { get { return highMixerHighSpeed; } set { Set(ref highMixerHighSpeed, value); } }

        /// <summary>
        /// Text, held apart from the boolean HighMixerHighSpeed and from the integer
        /// ProcessConfigNotify.HighLowSpeed; nothing here converts between them, and it starts as
        /// null.
        /// </summary>
        public string HighLowSpeed { get { return highLowSpeed; } set { Set(ref highLowSpeed, value); } }

        public bool HHostMotorRun { get { return hHostMotorRun; } set { Set(ref hHostMotorRun, value); } }

        public bool HMixerFeedingDoorOpenEnough { get { return hMixerFeedingDoorOpenEnough; } set { Set(ref hMixerFeedingDoorOpenEnough, value); } }

        public bool HDischargeDoorCloseEnough { get { return hDischargeDoorCloseEnough; } set { Set(ref hDischargeDoorCloseEnough, value); } }

        public bool LHostMotorRun { get { return lHostMotorRun; } set { Set(ref lHostMotorRun, value); } }

        public bool LDischargeDoorCloseEnough { get { return lDischargeDoorCloseEnough; } set { Set(ref lDischargeDoorCloseEnough, value); } }
    }
}
