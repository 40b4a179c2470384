// Stand-in for the DeviceServiceEx OPC client library: the PC request handshake and the device monitor.
using System.Threading.Tasks;
using DeviceServiceEx.Device;
using DeviceServiceEx.NetWork;

namespace DeviceServiceEx.Handshake
{
    public interface IPCRequestHandshake
    {
        event ReceiveEvent.DeviceActionEventArgs DeviceActionComplete;

        void DeviceAction();
    }

    public interface IMonitorDevice
    {
        event ReceiveEvent.DeviceActionEventArgs DeviceActionComplete;

        bool DeviceValue { set; }
    }

    /// <summary>
    /// Raises the request by writing 1 to the handshake group's items; the PLC answers by writing
    /// them back to 0, which completes the handshake.
    /// </summary>
    internal class PCRequestHandshake : IPCRequestHandshake
    {
        private readonly OPCServer server;
        private readonly Group<Item> group;

        public event ReceiveEvent.DeviceActionEventArgs DeviceActionComplete;

        public PCRequestHandshake(OPCServer server, Group<Item> group)
        {
            this.server = server;
            this.group = group;
        }

        public void DeviceAction()
        {
            server.Store(group.ListItems, 1);
            Task.Run(() =>
            {
                server.Store(group.ListItems, 0);
                DeviceActionComplete?.Invoke(group.Name);
            });
        }
    }

    /// <summary>
    /// Reports each value it is given as 1 (true) or 0 (false).
    /// </summary>
    internal class MonitorDevice : IMonitorDevice
    {
        public event ReceiveEvent.DeviceActionEventArgs DeviceActionComplete;

        public bool DeviceValue
        {
            set { DeviceActionComplete?.Invoke(value ? 1 : 0); }
        }
    }
}
