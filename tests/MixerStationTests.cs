/*
 * Drives the high and low mixer stations against the in-memory OPC server loaded from Device.xml.
 * The tests check what the stations write and read through the events they raise and the values
 * left in server memory. xunit builds a fresh instance per test, so each test gets its own server,
 * live-value model, order and event queue. Station hooks every station event as a text such as
 * "Write HighProcess" into a blocking queue, which Next takes from in arrival order, and Memory
 * reads a group's values back by item name. BeforeTheirTasksRun makes two calls back to back,
 * which the tests use to show that a duplicate request is dropped.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using DeviceServiceEx;
using DeviceServiceEx.Device;
using OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass;
using OPC.AutoWeighingSystem.Business.CustomModel;
using OPC.AutoWeighingSystem.Business.CustomScale;
using OPC.AutoWeighingSystem.Business.PropertyUI;
using Xunit;
using static OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemEnum;

namespace Business.Tests
{
    /// <summary>
    /// The mixer stations over the example's device file, built as the process controls build theirs.
    /// The mixer kind is no test parameter: under Mono, xunit cannot read the enum from an assembly
    /// that refers to WPF, and drops the test.
    /// </summary>
    public class MixerStationTests
    {
        /// <summary>
        /// Every station and memory read uses the first channel of this file, and CreateGroup
        /// throws ArgumentException for a group name missing from that channel.
        /// </summary>
        private readonly DeviceService deviceService = DeviceService.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Device.xml"));
        private readonly OPCServer server;
        /// <summary>
        /// Tests set step values on this model before a write and read the live chart values from
        /// it afterwards.
        /// </summary>
        private readonly MixerRealTimeValueNotify live = new MixerRealTimeValueNotify();
        /// <summary>
        /// The order number and batch reappear unchanged in the completion assertion.
        /// </summary>
        private readonly WorkOrderModel order = new WorkOrderModel { WorkOrderNo = "WO-7", CurrentBatch = 3 };
        /// <summary>
        /// Handlers can fire on pool threads, so events go through a thread-safe blocking queue.
        /// </summary>
        private readonly BlockingCollection<string> events = new BlockingCollection<string>();
        /// <summary>
        /// The completion handler sets this before it queues its event, so the field is ready once
        /// Next returns "Complete ...".
        /// </summary>
        private ProcessConfigModel completion;

        public MixerStationTests()
        {
            server = new OPCServer(deviceService);
        }

        private HighMixerStationEx Station(HighProcessTypeEnum kind)
        {
            // Group names are the side prefix plus a fixed suffix; for example, LowProcess gives
            // "LowMixerProcessFormula" and "LowPCMixerControlReset".
            string side = kind == HighProcessTypeEnum.HighProcess ? "High" : "Low";
            HighLowMixerGroupParamModel groups = new HighLowMixerGroupParamModel
            {
                HighProcessTypeEnum = kind,
                MixerProcessFormulaGroupName = side + "MixerProcessFormula",
                MixerProcessStartGroupName = side + "MixerProcessStart",
                MixerResetSignalGroupName = side + "PCMixerControlReset",
                MixerProcessResetGroupName = side + "MixerProcessReset",
                MixerProcessEndGroupName = side + "MixerProcessEnd",
                MixerProcessCancelGroupName = side + "MixerProcessCancel",
                MixerProcessContinueGroupName = side + "MixerProcessContinue",
                ProcessCompleteGroupName = side + "MixerProcessComplete",
            };
            // Only the high station gets the chart and wait-discharge groups, yet
            // LiveValuesFromTheDeviceReachBothMixers expects it to fill the low mixer's live
            // values as well.
            if (kind == HighProcessTypeEnum.HighProcess)
            {
                groups.ProcessRealValueGroupName = "HighLowMixerChartRealValue";
                groups.HighMixerWaitDischargeGroupName = "HighMixerWaitDischarge";
            }
            // The high station takes the live model's high step and the low station takes its low
            // step; these are the same objects the tests fill through Step.
            ProcessConfigNotify step = kind == HighProcessTypeEnum.HighProcess ? live.CurrentProcessConfig : live.CurrentLowProcessConfig;
            HighMixerStationEx station = new HighMixerStationEx(server, deviceService.ListItems[0], new SystemSetting(), live, step, order, groups);
            // Each event text carries the kind and any flag, for example "Reset LowProcess False",
            // since a bool formats as True or False.
            station.MixerProcessWriteComplete += k => events.Add("Write " + k);
            station.MixerProcessStartComplete += k => events.Add("Start " + k);
            station.MixerResetComplete += (k, b) => events.Add("Reset " + k + " " + b);
            station.MixerProcessInitializeComplete += (k, b) => events.Add("Initialize " + k + " " + b);
            station.MixerProcessContinueComplete += k => events.Add("Continue " + k);
            station.MixerProcessCancelComplete += k => events.Add("Cancel " + k);
            station.MixerProcessPauseComplete += k => events.Add("Pause " + k);
            station.ProcessCompleteParameter += (k, p) => { completion = p; events.Add("Complete " + k); };
            return station;
        }

        private string Next()
        {
            // Waits up to five seconds for the next event and fails the test with "no event came"
            // if none arrives.
            Assert.True(events.TryTake(out string e, 5000), "no event came");
            return e;
        }

        private Dictionary<string, double> Memory(string groupName)
        {
            // Each call creates another group in the server just for this read.
            return DeviceMemory.Read(server, deviceService.ListItems[0], groupName);
        }

        /// <summary>
        /// Makes the calls on an exclusive scheduler, so the tasks they start run only after the last call.
        /// </summary>
        private static void BeforeTheirTasksRun(Action calls)
        {
            // Inside calls, the current scheduler is the pair's exclusive scheduler, which runs
            // one task at a time, so work queued to the current scheduler waits until calls
            // returns. Wait returns once calls itself has finished, not its queued work.
            Task.Factory.StartNew(calls, CancellationToken.None, TaskCreationOptions.None, new ConcurrentExclusiveSchedulerPair().ExclusiveScheduler).Wait();
        }

        /// <summary>
        /// These values show scaling and rounding: MixingTime 12.345 is expected as 123, and
        /// Temperature -1.25 as -13, because -12.5 floored is -13 where truncation would give -12.
        /// SN is set but is not among the formula values checked.
        /// </summary>
        private void Step(ProcessConfigNotify step)
        {
            step.SN = 2;
            step.Type = 4;
            step.MixingTime = 12.345m;
            step.Temperature = -1.25m;
            step.HighLowSpeed = 2;
            step.Condition = 1;
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ProcessWriteWritesTheStepScaledAndFloored(bool high)
        {
            HighProcessTypeEnum kind = high ? HighProcessTypeEnum.HighProcess : HighProcessTypeEnum.LowProcess;
            HighMixerStationEx station = Station(kind);
            Step(high ? live.CurrentProcessConfig : live.CurrentLowProcessConfig);

            // A second call while the first write is pending is dropped.
            BeforeTheirTasksRun(() => { station.ProcessWrite(); station.ProcessWrite(); });

            // The first event must be the one write completion; the next line then waits 500 ms to
            // prove that no second one follows, showing any extra event as the failure message.
            Assert.Equal("Write " + kind, Next());
            Assert.False(events.TryTake(out string extra, 500), extra);
            // Assert.Equal compares these dictionaries entry by entry, whatever their order, and
            // Memory returns every item of the group, so this also fixes which items each side's
            // formula group holds in Device.xml.
            Dictionary<string, double> expected = new Dictionary<string, double> { { "Type", 4 }, { "MixingTime", 123 }, { "Temperature", -13 }, { "Condition", 1 } };
            // Only the high station writes the speed.
            if (high) expected.Add("Speed", 2);
            Assert.Equal(expected, Memory((high ? "High" : "Low") + "MixerProcessFormula"));
        }

        [Fact]
        public void AFailedWriteIsWrittenAgain()
        {
            HighMixerStationEx station = Station(HighProcessTypeEnum.HighProcess);
            Step(live.CurrentProcessConfig);
            station.ProcessWrite();
            Assert.Equal("Write HighProcess", Next());
            // Changed after the first write, so a retry that writes 5 shows the retry takes the
            // step's current values rather than the first write's.
            live.CurrentProcessConfig.Type = 5;

            // Calls the private write-completion handler by name with one item whose ResultID is
            // false and handle 100, standing for a failed write reported by the server. Renaming
            // the handler makes GetMethod return null and the test fail with a
            // NullReferenceException.
            typeof(HighMixerStationEx).GetMethod("IOPCGroupProcessParameter_AsyncWriteComplete", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(station, new object[] { new[] { new Item { ClientHandle = 1, ResultID = false } }, 100 });

            Assert.Equal("Write HighProcess", Next());
            Assert.Equal(5, Memory("HighMixerProcessFormula")["Type"]);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void HandshakesRaiseTheirCompletions(bool high)
        {
            HighProcessTypeEnum kind = high ? HighProcessTypeEnum.HighProcess : HighProcessTypeEnum.LowProcess;
            HighMixerStationEx station = Station(kind);

            // Each request waits for its completion before the next starts; with the stub
            // handshake, the completion comes after the group's items are stored as 1 and then as
            // 0 on a pool task.
            station.ProcessStart();
            Assert.Equal("Start " + kind, Next());
            station.ProcessInitialize(true);
            Assert.Equal("Initialize " + kind + " True", Next());
            station.ProcessContinue();
            Assert.Equal("Continue " + kind, Next());
            station.ProcessCancel();
            Assert.Equal("Cancel " + kind, Next());
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void PCControlResetClearsTheRequestsAndReportsItsMode(bool system)
        {
            HighMixerStationEx station = Station(HighProcessTypeEnum.HighProcess);
            ManualResetEventSlim raised = new ManualResetEventSlim();
            // A separate group on the same items, used to set every reset request to 1 before the
            // station acts.
            IOPCGroup device = server.CreateGroup(deviceService.ListItems[0], "HighPCMixerControlReset");
            device.AsyncWriteComplete += (items, handle) => raised.Set();
            // The server matches written items to group items by ClientHandle, so copying each
            // handle with Value 1 sets every item of the group.
            device.AsyncWrite(device.DeviceGroup.ListItems.Select(i => new Item { ClientHandle = i.ClientHandle, Value = 1 }).ToArray(), 0);
            // Waiting for the write to complete puts the 1s in memory before the reset runs.
            Assert.True(raised.Wait(5000));

            // Two resets are made back to back; the assertions below expect one Reset event with
            // the given mode and every reset item back at 0.
            BeforeTheirTasksRun(() => { station.PCControlReset(system); station.PCControlReset(system); });

            Assert.Equal("Reset HighProcess " + system, Next());
            Assert.False(events.TryTake(out string extra, 500), extra);
            Assert.All(Memory("HighPCMixerControlReset").Values, v => Assert.Equal(0, v));
        }

        [Fact]
        public void CompletionValuesAreReadScaledWithTheCurrentOrderAndStep()
        {
            HighMixerStationEx station = Station(HighProcessTypeEnum.HighProcess);
            // Only SN comes from the live step; the order number and batch come from the order
            // field, and the other values are expected as read from the device and scaled.
            live.CurrentProcessConfig.SN = 2;

            station.GetProcessCompleteParameter();

            Assert.Equal("Complete HighProcess", Next());
            // Object arrays compare element by element with each value's own Equals, so a property
            // of another numeric type fails even at the same number: 3 here is an int and 60.5m is
            // a decimal.
            Assert.Equal(new object[] { "WO-7", 3, 2, 4, 60.5m, 110.2m, 35.5m, 1, 2 },
                new object[] { completion.WorkOrderNo, completion.Batch, completion.SN, completion.Type, completion.MixingTime, completion.Temperature, completion.Current, completion.HighLowSpeed, completion.Condition });
        }

        [Fact]
        public void LiveValuesFromTheDeviceReachBothMixers()
        {
            // The station is made only so that it receives the chart group's changes; it is not
            // used afterwards.
            Station(HighProcessTypeEnum.HighProcess);
            IOPCGroup device = server.CreateGroup(deviceService.ListItems[0], "HighLowMixerChartRealValue");

            // Writes 1055, 602, 314, 120, 75 and 30 to client handles 1 to 6 in one store, so each
            // subscribed group holding changed items gets them in one data-change call.
            device.AsyncWrite(new[] { 1055, 602, 314, 120, 75, 30 }.Select((v, i) => new Item { ClientHandle = i + 1, Value = v }).ToArray(), 0);

            Stopwatch watch = Stopwatch.StartNew();
            while (live.mixerLowRealTimeParameterNotify.Time != 30 && watch.ElapsedMilliseconds < 5000) Thread.Sleep(20);
            // The loop above polls for up to five seconds until the low mixer's time reads 30;
            // then all six values are checked.
            MixerRealTimeParameterNotify high = live.mixerRealTimeParameterNotify, low = live.mixerLowRealTimeParameterNotify;
            // Temperatures and currents are expected at a tenth of the raw value (1055 as 105.5,
            // 602 as 60.2, 314 as 31.4 and 120 as 12), and times unscaled (75 and 30).
            Assert.Equal(new[] { 105.5m, 31.4m, 75m, 60.2m, 12m, 30m }, new[] { high.Temperature, high.Current, high.Time, low.Temperature, low.Current, low.Time });
        }

        [Fact]
        public void DischargeReadyFlagIsWrittenAsOneOrZero()
        {
            HighMixerStationEx station = Station(HighProcessTypeEnum.HighProcess);

            station.HighDischargeReadyFlagWrite(true);
            // The next request is made once the station has taken the first write's completion.
            FieldInfo idle = typeof(HighMixerStationEx).GetField("isDischargeReadyFlagWrite", BindingFlags.NonPublic | BindingFlags.Instance);
            // The loop waits until memory holds 1 and the private flag, found by name, reads true.
            // The watch is not restarted, so this loop and the next share one five-second budget.
            Stopwatch watch = Stopwatch.StartNew();
            while ((Memory("HighMixerWaitDischarge")["HWaitDischarge"] != 1 || !(bool)idle.GetValue(station)) && watch.ElapsedMilliseconds < 5000) Thread.Sleep(20);
            Assert.Equal(1, Memory("HighMixerWaitDischarge")["HWaitDischarge"]);

            station.HighDischargeReadyFlagWrite(false);
            while (Memory("HighMixerWaitDischarge")["HWaitDischarge"] != 0 && watch.ElapsedMilliseconds < 5000) Thread.Sleep(20);
            Assert.Equal(0, Memory("HighMixerWaitDischarge")["HWaitDischarge"]);
        }

        [Fact]
        public void APauseOnEitherMonitorReportsItsMixer()
        {
            HighMixerStationEx station = Station(HighProcessTypeEnum.HighProcess);

            // The stub monitor raises its event inside the setter, with 1 for true and 0 for
            // false; the false value on the high monitor is expected to raise no pause.
            station.IMonitorDevicePause.DeviceValue = false;
            station.IMonitorDeviceLowPause.DeviceValue = true;
            station.IMonitorDevicePause.DeviceValue = true;

            // Events arrive in the order the true values were set, low first.
            Assert.Equal("Pause LowProcess", Next());
            Assert.Equal("Pause HighProcess", Next());
            // Nothing else is queued, so the false value raised no event.
            Assert.Empty(events);
        }
    }
}
