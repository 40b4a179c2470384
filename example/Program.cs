using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using DeviceServiceEx;
using OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass;
using OPC.AutoWeighingSystem.Business.SystemConfig;

namespace Example
{
    /// <summary>
    /// The host program's part: connects the OPC server to the device file, sets up machine 1
    /// with every tab in use and shows the parameter dialog.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
            DeviceService deviceService = DeviceService.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Device.xml"));
            OPCSystemSetting.IDeviceService = deviceService;
            OPCSystemSetting.IOPCServer = new OPCServer(deviceService);
            SystemSetting systemSetting = new SystemSetting
            {
                MachineID = 1,
                ScaleType = "MAL",
                MachineType = "2",
                BlankingWay = "YY",
                RubberScaleExist = true,
                UseAutomaticControl = true,
                UseHighMixerControl = true,
            };
            Application.Run(new frm_SystemConfig(systemSetting));
        }
    }
}
