namespace OPC.AutoWeighingSystem.Business.CustomModel
{
    /// <summary>
    /// A scale's parameters; its type also names the scale's log.
    /// </summary>
    public class ScaleParamModel
    {
        public string ScaleType { get; set; }
    }
}
