// Stand-in for the DeviceServiceEx OPC client library: its event signatures.
using DeviceServiceEx.Device;

namespace DeviceServiceEx.NetWork
{
    public class ReceiveEvent
    {
        public delegate void AsyncReadCompleteEventHandler(Item[] ItemValues, object requestHandle);

        public delegate void AsyncWriteCompleteEventHandler(Item[] ItemValues, object requestHandle);

        public delegate void DataChangeEventHandler(object subscriptionHandle, object requestHandle, Item[] values);

        public delegate void DeviceActionEventArgs(object ActionEventArgs);

        public delegate void DountdownEventArgs(object[] ActionEventArgs);
    }
}
