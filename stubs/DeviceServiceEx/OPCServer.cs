// Stand-in for the DeviceServiceEx OPC client library over an in-memory PLC: the server keeps one
// value per ItemID (the PLC's memory) and serves the groups, handshakes and monitors of a device
// service loaded from an XML file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using DeviceServiceEx.Device;
using DeviceServiceEx.Handshake;
using DeviceServiceEx.NetWork;

namespace DeviceServiceEx
{
    public interface IOPCServer
    {
        bool ExistGroup(string groupName);

        bool RemoveGroup(string groupName);

        IOPCGroup CreateGroup(Channel<Group<Item>> channel, string groupName, ReceiveEvent.DataChangeEventHandler dataChange = null);

        IMonitorDevice CreateMonitor(string logName);

        IPCRequestHandshake CreatePCRequestHandshake(Channel<Group<Item>> channel, string groupName);
    }

    public interface IOPCGroup
    {
        event ReceiveEvent.AsyncReadCompleteEventHandler AsyncReadComplete;

        event ReceiveEvent.AsyncWriteCompleteEventHandler AsyncWriteComplete;

        Group<Item> DeviceGroup { get; }

        void AsyncRead(Item[] items, int transactionId);

        void AsyncWrite(Item[] items, int transactionId);

        void ResetDeviceGroupValue();
    }

    /// <summary>
    /// The channels of a device, read from an XML file:
    /// Device/Channel(Name, LineNo)/Group(Name, TransactionID)/Item(Name, ItemID, ClientHandle,
    /// ServerHandle, DecimalDigit, Type, Value).
    /// </summary>
    public class DeviceService
    {
        public List<Channel<Group<Item>>> ListItems { get; } = new List<Channel<Group<Item>>>();

        public static DeviceService Load(string path)
        {
            DeviceService service = new DeviceService();
            foreach (XElement channel in XDocument.Load(path).Root.Elements("Channel"))
            {
                service.ListItems.Add(new Channel<Group<Item>>
                {
                    Name = (string)channel.Attribute("Name"),
                    LineNo = (string)channel.Attribute("LineNo"),
                    ListItems = channel.Elements("Group").Select(group => new Group<Item>
                    {
                        Name = (string)group.Attribute("Name"),
                        TransactionID = (int?)group.Attribute("TransactionID") ?? 0,
                        ListItems = group.Elements("Item").Select(item => new Item
                        {
                            Name = (string)item.Attribute("Name"),
                            ItemID = (string)item.Attribute("ItemID"),
                            ClientHandle = (int)item.Attribute("ClientHandle"),
                            ServerHandle = (int?)item.Attribute("ServerHandle") ?? 0,
                            DecimalDigit = (int?)item.Attribute("DecimalDigit") ?? 0,
                            Type = (string)item.Attribute("Type") ?? string.Empty,
                            Value = (string)item.Attribute("Value") ?? "0",
                        }).ToList(),
                    }).ToList(),
                });
            }
            return service;
        }
    }

    public class OPCServer : IOPCServer
    {
        private readonly object sync = new object();
        private readonly Dictionary<string, double> memory = new Dictionary<string, double>();
        private readonly Dictionary<string, OPCGroup> groups = new Dictionary<string, OPCGroup>();
        private readonly List<OPCGroup> subscribed = new List<OPCGroup>();

        public OPCServer(DeviceService deviceService)
        {
            foreach (Item item in deviceService.ListItems.SelectMany(c => c.ListItems).SelectMany(g => g.ListItems))
            {
                memory[item.ItemID] = ToDouble(item.Value);
            }
        }

        public bool ExistGroup(string groupName)
        {
            lock (sync) return groups.ContainsKey(groupName);
        }

        public bool RemoveGroup(string groupName)
        {
            lock (sync)
            {
                if (!groups.TryGetValue(groupName, out OPCGroup group)) return false;
                subscribed.Remove(group);
                return groups.Remove(groupName);
            }
        }

        public IOPCGroup CreateGroup(Channel<Group<Item>> channel, string groupName, ReceiveEvent.DataChangeEventHandler dataChange = null)
        {
            OPCGroup group = new OPCGroup(this, CopyDefinition(channel, groupName), dataChange);
            lock (sync)
            {
                groups[channel.Name + "_" + groupName] = group;
                if (dataChange != null) subscribed.Add(group);
            }
            return group;
        }

        public IMonitorDevice CreateMonitor(string logName)
        {
            return new MonitorDevice();
        }

        public IPCRequestHandshake CreatePCRequestHandshake(Channel<Group<Item>> channel, string groupName)
        {
            return new PCRequestHandshake(this, CopyDefinition(channel, groupName));
        }

        private static Group<Item> CopyDefinition(Channel<Group<Item>> channel, string groupName)
        {
            Group<Item> definition = channel.ListItems.FirstOrDefault(g => g.Name == groupName);
            if (definition == null) throw new ArgumentException("No group " + groupName + " in channel " + channel.Name);
            return new Group<Item> { Name = definition.Name, TransactionID = definition.TransactionID, ListItems = definition.ListItems.Select(i => i.Copy()).ToList() };
        }

        internal Item[] Read(Group<Item> group)
        {
            lock (sync) return group.ListItems.Select(i => Result(i, memory[i.ItemID], true)).ToArray();
        }

        /// <summary>
        /// Stores each item's Value under the ItemID of the group's item with the same ClientHandle.
        /// </summary>
        internal Item[] Write(Group<Item> group, Item[] items)
        {
            List<Item> results = new List<Item>();
            Dictionary<string, double> values = new Dictionary<string, double>();
            foreach (Item item in items.Where(i => i != null))
            {
                Item target = group.ListItems.FirstOrDefault(i => i.ClientHandle == item.ClientHandle);
                if (target == null)
                {
                    results.Add(Result(item, ToDouble(item.Value), false));
                    continue;
                }
                values[target.ItemID] = ToDouble(item.Value);
                results.Add(Result(target, values[target.ItemID], true));
            }
            Store(values);
            return results.ToArray();
        }

        internal void Store(IEnumerable<Item> items, double value)
        {
            Store(items.ToDictionary(i => i.ItemID, i => value));
        }

        /// <summary>
        /// Writes the PLC memory, then hands each changed item to the data-change handlers of the
        /// groups that hold it.
        /// </summary>
        private void Store(Dictionary<string, double> values)
        {
            List<Action> notifications = new List<Action>();
            lock (sync)
            {
                List<string> changed = values.Where(v => !memory.ContainsKey(v.Key) || memory[v.Key] != v.Value).Select(v => v.Key).ToList();
                foreach (KeyValuePair<string, double> value in values) memory[value.Key] = value.Value;
                foreach (OPCGroup group in subscribed)
                {
                    Item[] items = group.DeviceGroup.ListItems.Where(i => changed.Contains(i.ItemID)).Select(i => Result(i, memory[i.ItemID], true)).ToArray();
                    if (items.Length > 0) notifications.Add(() => group.DataChange(group.DeviceGroup.Name, group.DeviceGroup.TransactionID, items));
                }
            }
            notifications.ForEach(n => n());
        }

        private static Item Result(Item item, double value, bool resultId)
        {
            Item result = item.Copy();
            result.Value = value;
            result.DecimalValue = value;
            result.ResultID = resultId;
            result.Quality = resultId ? "good" : "bad";
            return result;
        }

        private static double ToDouble(object value)
        {
            return value is bool b ? (b ? 1 : 0) : Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }
    }

    internal class OPCGroup : IOPCGroup
    {
        private readonly OPCServer server;

        public event ReceiveEvent.AsyncReadCompleteEventHandler AsyncReadComplete;

        public event ReceiveEvent.AsyncWriteCompleteEventHandler AsyncWriteComplete;

        public OPCGroup(OPCServer server, Group<Item> deviceGroup, ReceiveEvent.DataChangeEventHandler dataChange)
        {
            this.server = server;
            DeviceGroup = deviceGroup;
            DataChange = dataChange;
        }

        public Group<Item> DeviceGroup { get; }

        internal ReceiveEvent.DataChangeEventHandler DataChange { get; }

        public void AsyncRead(Item[] items, int transactionId)
        {
            Task.Run(() => AsyncReadComplete?.Invoke(server.Read(DeviceGroup), transactionId));
        }

        public void AsyncWrite(Item[] items, int transactionId)
        {
            Task.Run(() =>
            {
                Item[] results = server.Write(DeviceGroup, items);
                AsyncWriteComplete?.Invoke(results, transactionId);
            });
        }

        public void ResetDeviceGroupValue()
        {
            DeviceGroup.ListItems.ForEach(i => i.Value = 0);
        }
    }

    /// <summary>
    /// Raises TimeElapsedComplete with Start's arguments once the given seconds have passed,
    /// unless Stop or another Start came first.
    /// </summary>
    public class Dountdown
    {
        private readonly int seconds;
        private readonly object sync = new object();
        private Timer timer;

        public event ReceiveEvent.DountdownEventArgs TimeElapsedComplete;

        public Dountdown(int seconds)
        {
            this.seconds = seconds;
        }

        public void Start(params object[] args)
        {
            lock (sync)
            {
                timer?.Dispose();
                Timer started = null;
                started = new Timer(_ =>
                {
                    lock (sync)
                    {
                        if (timer != started) return;
                        timer = null;
                    }
                    started.Dispose();
                    TimeElapsedComplete?.Invoke(args);
                });
                timer = started;
                started.Change(seconds * 1000, Timeout.Infinite);
            }
        }

        public void Stop()
        {
            lock (sync)
            {
                timer?.Dispose();
                timer = null;
            }
        }
    }
}
