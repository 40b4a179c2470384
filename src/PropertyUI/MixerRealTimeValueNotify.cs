namespace OPC.AutoWeighingSystem.Business.PropertyUI
{
    /// <summary>
    /// The running step and the live values of the high and low mixer.
    /// </summary>
    public class MixerRealTimeValueNotify
    {
        public ProcessConfigNotify CurrentProcessConfig { get; } = new ProcessConfigNotify();

        public ProcessConfigNotify CurrentLowProcessConfig { get; } = new ProcessConfigNotify();

        public MixerRealTimeParameterNotify mixerRealTimeParameterNotify { get; } = new MixerRealTimeParameterNotify();

        public MixerRealTimeParameterNotify mixerLowRealTimeParameterNotify { get; } = new MixerRealTimeParameterNotify();
    }

    /// <summary>
    /// One mixer's live temperature, current and time.
    /// </summary>
    public class MixerRealTimeParameterNotify : NotifyPropertyBase
    {
        private decimal temperature;
        private decimal current;
        private decimal time;

        public decimal Temperature { get { return temperature; } set { Set(ref temperature, value); } }

        public decimal Current { get { return current; } set { Set(ref current, value); } }

        public decimal Time { get { return time; } set { Set(ref time, value); } }
    }
}
