/*
 * Reads back what the in-memory server holds for one group: it creates a plain group, starts an
 * asynchronous read and waits up to five seconds for the read to complete.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DeviceServiceEx;
using DeviceServiceEx.Device;
using Xunit;

namespace Business.Tests
{
    internal static class DeviceMemory
    {
        /// <summary>
        /// What the PLC memory holds for a group's items, by item name.
        /// </summary>
        public static Dictionary<string, double> Read(OPCServer server, Channel<Group<Item>> channel, string groupName)
        {
            Item[] values = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            // Made without a data-change handler, so the server does not notify this group of
            // later stores.
            IOPCGroup group = server.CreateGroup(channel, groupName);
            group.AsyncReadComplete += (items, handle) => { values = items; done.Set(); };
            // The server's AsyncRead reads every item of the group whatever items are passed, so
            // null and 0 suffice.
            group.AsyncRead(null, 0);
            Assert.True(done.Wait(5000));
            return values.ToDictionary(i => i.Name, i => i.DecimalValue);
        }
    }
}
