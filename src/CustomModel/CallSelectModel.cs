namespace OPC.AutoWeighingSystem.Business.CustomModel
{
    /// <summary>
    /// A queued feeding call: the line (or "Rubber") waiting for its discharge.
    /// </summary>
    public class CallSelectModel
    {
        public string LineNo { get; set; }
    }
}
