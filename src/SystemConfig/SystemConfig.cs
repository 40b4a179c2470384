namespace OPC.AutoWeighingSystem.Business.SystemConfig
{
    /// <summary>
    /// One grid row of the parameter dialog: a controller item and its displayed value.
    /// </summary>
    public class SystemConfig
    {
        public string ItemName { get; set; }

        public int ClientHandle { get; set; }

        public int ServerHandle { get; set; }

        public string ShowMassage { get; set; }

        public int DecimalDigit { get; set; }

        public double Value { get; set; }
    }
}
