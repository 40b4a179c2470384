namespace OPC.AutoWeighingSystem.Business.PropertyUI
{
    /// <summary>
    /// The machine's parameters from the PLC; Remote is true when calling is remote.
    /// </summary>
    public class MachineParametersNotify : NotifyPropertyBase
    {
        private bool remote;

        public bool Remote { get { return remote; } set { Set(ref remote, value); } }
    }
}
