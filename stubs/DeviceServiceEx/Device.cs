// Stand-in for the DeviceServiceEx OPC client library: the device model (channels, groups, items).
using System.Collections.Generic;

namespace DeviceServiceEx.Device
{
    public class Channel<T>
    {
        public string Name { get; set; }

        public string LineNo { get; set; }

        public List<T> ListItems { get; set; } = new List<T>();
    }

    public class Group<T>
    {
        public string Name { get; set; }

        public int TransactionID { get; set; }

        public List<T> ListItems { get; set; } = new List<T>();
    }

    public class Item
    {
        public int ClientHandle { get; set; }

        public int ServerHandle { get; set; }

        public string Name { get; set; }

        public string ItemID { get; set; }

        public string Type { get; set; }

        public int DecimalDigit { get; set; }

        public object Value { get; set; }

        public bool ResultID { get; set; }

        public string Quality { get; set; }

        /// <summary>
        /// The raw value the controller holds.
        /// </summary>
        public double DecimalValue { get; set; }

        internal Item Copy()
        {
            return (Item)MemberwiseClone();
        }
    }
}
