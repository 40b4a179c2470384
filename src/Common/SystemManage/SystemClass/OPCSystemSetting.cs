using DeviceServiceEx;

namespace OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass
{
    /// <summary>
    /// The OPC server and device service the host program connects to.
    /// </summary>
    public static class OPCSystemSetting
    {
        public static IOPCServer IOPCServer { get; set; }

        public static DeviceService IDeviceService { get; set; }
    }
}
