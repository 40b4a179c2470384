namespace OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass
{
    /// <summary>
    /// The machine's settings, set by the host program.
    /// </summary>
    public class SystemSetting
    {
        /// <summary>
        /// As text, the LineNo of the machine's OPC channel.
        /// </summary>
        public int MachineID { get; set; }

        /// <summary>
        /// One character per scale: master, assistant, liquid.
        /// </summary>
        public string ScaleType { get; set; } = string.Empty;

        public bool RubberScaleExist { get; set; }

        public bool UseAutomaticControl { get; set; }

        public bool UseHighMixerControl { get; set; }

        public string MachineType { get; set; }

        public string BlankingWay { get; set; }

        public bool UseLowMixerControl { get; set; }

        public int LowMixerBatch { get; set; }
    }
}
