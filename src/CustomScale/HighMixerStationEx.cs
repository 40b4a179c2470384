/*
 * Drives one mixer station, high or low according to the group parameter model, through OPC groups
 * and PC-request handshakes built from the shared server and device channel. Each public call
 * hands its device work to a new Task and returns at once. Results come back through a group's
 * completion callback, a handshake's DeviceActionComplete or a countdown's timeout, and are passed
 * on through public events tagged with the station's process type. Recipe writes, reset writes,
 * completion-parameter reads and discharge-flag writes are guarded by boolean busy flags and
 * retried from their callbacks until they succeed. A reset runs in two stages: a group write, then
 * a handshake whose completion reports which kind of reset it was.
 */
using Common;
using DeviceServiceEx;
using DeviceServiceEx.Device;
using DeviceServiceEx.Handshake;
using OPC.AutoWeighingSystem.Business.CustomModel;
using OPC.AutoWeighingSystem.Business.Common.SystemManage;
using OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass;
using OPC.AutoWeighingSystem.Business.PropertyUI;
using static OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemEnum;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Threading.Tasks;
using System.Collections;
using NetWork = DeviceServiceEx.NetWork;

namespace OPC.AutoWeighingSystem.Business.CustomScale
{
    /// <summary>
    /// The constructor builds every group and handshake, so no setup call is needed before the
    /// public methods. If one creation step throws, it is logged and its field stays null. The
    /// dependent public method then either does nothing or fails inside its task and logs the
    /// error.
    /// </summary>
    public class HighMixerStationEx : IDisposable
    {
        // One list per thread: the calling thread, the tasks and the callbacks each build their
        // own log lines.
        [ThreadStatic]
        private static ArrayList arrLog = null;

        /// <summary>
        /// Shape for events that carry only which process, high or low, the notice concerns.
        /// </summary>
        public delegate void ScaleEventArgs(HighProcessTypeEnum HighProcessTypeEnum);

        /// <summary>
        /// Raised only after every item of a recipe write reports success. A failed write is
        /// retried instead and raises nothing.
        /// </summary>
        public event ScaleEventArgs MixerProcessWriteComplete;

        /// <summary>
        /// Raised when the start handshake reports DeviceActionComplete.
        /// </summary>
        public event ScaleEventArgs MixerProcessStartComplete;

        /// <summary>
        /// The extra flag is the reset kind for MixerResetComplete and the value given to
        /// ProcessInitialize for MixerProcessInitializeComplete.
        /// </summary>
        public delegate void ProcessEventArgs(HighProcessTypeEnum HighProcessTypeEnum, bool b);

        /// <summary>
        /// Carries the boolMixerReset value stored by the most recent MixerReset call, with true
        /// meaning the system reset.
        /// </summary>
        public event ProcessEventArgs MixerResetComplete;

        /// <summary>
        /// Carries the isExecuteProcessEnd value stored by the most recent ProcessInitialize call,
        /// unchanged.
        /// </summary>
        public event ProcessEventArgs MixerProcessInitializeComplete;

        public event ScaleEventArgs MixerProcessCancelComplete;

        public event ScaleEventArgs MixerProcessContinueComplete;

        /// <summary>
        /// Raised by either pause monitor when it reports "1". The process type passed is fixed by
        /// which monitor fired, not taken from this station's type.
        /// </summary>
        public event ScaleEventArgs MixerProcessPauseComplete;

        public delegate void ProcessCompleteParameterEventArgs(HighProcessTypeEnum HighProcessTypeEnum, ProcessConfigModel ProcessConfigModel);

        /// <summary>
        /// Receives a model filled from the completion-parameter read, stamped with the current
        /// work order number, batch and SN.
        /// </summary>
        public event ProcessCompleteParameterEventArgs ProcessCompleteParameter;

        /// <summary>
        /// Set once in the constructor from the process type. Every readme log line of this station
        /// is filed under this name.
        /// </summary>
        private String ProcessLogName = "";

        /// <summary>
        /// These objects are read when each task runs, not when the public method was called. A
        /// change the caller makes in between can therefore show up in that write or log.
        /// </summary>
        private WorkOrderModel CurrentProcessWorkOrder = new WorkOrderModel();

        private ProcessConfigNotify CurrentProcessConfig = null;

        /// <summary>
        /// Written only by the real-value data-change handler. That group exists only for the high
        /// station.
        /// </summary>
        private MixerRealTimeValueNotify CurrentMixerRealTimeValueNotify = null;

        /// <summary>
        /// Supplies every group name used here and the HighProcessTypeEnum that selects the high or
        /// low branch throughout.
        /// </summary>
        private HighLowMixerGroupParamModel MixerGroupParamModel = null;

        private IOPCServer IOPCServer = null;

        private Channel<Group<Item>> IDeviceChannel = null;

        private IOPCGroup IOPCGroupProcessParameter = null;

        /// <summary>
        /// Started just before each recipe write and stopped by its completion handler. If it runs
        /// out first, its handler treats the write as failed and writes again.
        /// </summary>
        private Dountdown DountdownProcessParameter = null;

        /// <summary>
        /// True while no recipe write is in flight.
        /// </summary>
        private bool isProcessWrite = true;

        private IPCRequestHandshake IPCRequestHandshakeProcessRun = null;

        private IOPCGroup IOPCGroupPCControlReset = null;

        private Dountdown DountdownPCControlReset = null;

        private bool isPCControlReset = true;

        private IPCRequestHandshake IPCRequestHandshakeResetRun = null;

        /// <summary>
        /// Records which reset kind the running reset handshake belongs to. MixerReset writes it
        /// and the reset completion handler reads it.
        /// </summary>
        private bool boolMixerReset = false;

        private IPCRequestHandshake IPCRequestHandshakeProcessInitialize = null;

        /// <summary>
        /// Records the value last passed to ProcessInitialize, so that its completion handler can
        /// report it back.
        /// </summary>
        private bool isExecuteProcessEnd = false;

        private IPCRequestHandshake IPCRequestHandshakeProcessContinue = null;

        private IPCRequestHandshake IPCRequestHandshakeProcessCancel = null;

        /// <summary>
        /// Public, and created with the same log name as IMonitorDeviceLowPause. The two differ
        /// only in the process type their handler reports.
        /// </summary>
        public IMonitorDevice IMonitorDevicePause = null;

        public IMonitorDevice IMonitorDeviceLowPause = null;

        private IOPCGroup IOPCGroupProcessCompleteParameter = null;

        /// <summary>
        /// True while no completion-parameter read is in flight.
        /// </summary>
        bool isProcessCompleteParameter = true;

        /// <summary>
        /// Its data-change handler feeds live values into the shared real-time notify. It is only
        /// created for the high station.
        /// </summary>
        private IOPCGroup IOPCGroupChartRealValue = null;

        /// <summary>
        /// Only created for the high station, and HighDischargeReadyFlagWrite writes through it.
        /// </summary>
        private IOPCGroup IOPCGroupDischargeReadyFlag = null;

        /// <summary>
        /// All fields must be assigned before the InitLoad calls, because those read IOPCServer,
        /// IDeviceChannel and MixerGroupParamModel. MixerGroupParamModel is read outside any try
        /// block, so a null value throws out of the constructor.
        /// </summary>
        public HighMixerStationEx(IOPCServer IOPCServer, Channel<Group<Item>> IDeviceChannel, SystemSetting systemSetting, MixerRealTimeValueNotify MixerRealTimeValueNotify, ProcessConfigNotify ProcessConfigNotify, WorkOrderModel ProcessWorkOrder, HighLowMixerGroupParamModel MixerGroupParamModel)
        {
            this.IOPCServer = IOPCServer;
            this.IDeviceChannel = IDeviceChannel;
            CurrentProcessWorkOrder = ProcessWorkOrder;
            CurrentProcessConfig = ProcessConfigNotify;
            CurrentMixerRealTimeValueNotify = MixerRealTimeValueNotify;
            this.MixerGroupParamModel = MixerGroupParamModel;

            if(this.MixerGroupParamModel.HighProcessTypeEnum == HighProcessTypeEnum.HighProcess)
                ProcessLogName = "HighMixerProcess_Station";
            else
                ProcessLogName = "LowMixerProcess_Station";

            // The monitors are created before the InitLoad calls and outside any try block. A
            // failure here therefore aborts construction instead of being logged.
            IMonitorDevicePause = IOPCServer.CreateMonitor(ProcessLogName);
            IMonitorDevicePause.DeviceActionComplete += new NetWork.ReceiveEvent.DeviceActionEventArgs(IMonitorDevicePause_DeviceActionComplete);
            IMonitorDeviceLowPause = IOPCServer.CreateMonitor(ProcessLogName);
            IMonitorDeviceLowPause.DeviceActionComplete += new NetWork.ReceiveEvent.DeviceActionEventArgs(IMonitorDeviceLowPause_DeviceActionComplete);

            // Each InitLoad method has its own catch, so one failing does not stop the rest from
            // being created.
            InitLoadProcessParameter();
            InitLoadProcessRun();
            InitLoadInitialize();
            InitLoadResetRun();
            InitLoadContinue();
            InitLoadCancel();

            InitLoadGetProcessParameter();
            // The low station gets no real-value subscription and no discharge-flag group.
            if (this.MixerGroupParamModel.HighProcessTypeEnum == HighProcessTypeEnum.HighProcess)
            {
                InitLoadGetRealProcessParameter();
                InitLoadDischargeReadyFlag();
            }
        }

        /// <summary>
        /// Creates the recipe group and then its countdown. If CreateGroup throws, neither the
        /// completion handler nor the countdown is set up, and ProcessWrite will later fail inside
        /// its task and free its flag.
        /// </summary>
        private void InitLoadProcessParameter()
        {
            try
            {
                IOPCGroupProcessParameter = IOPCServer.CreateGroup(IDeviceChannel, MixerGroupParamModel.MixerProcessFormulaGroupName);
                IOPCGroupProcessParameter.AsyncWriteComplete += new NetWork.ReceiveEvent.AsyncWriteCompleteEventHandler(IOPCGroupProcessParameter_AsyncWriteComplete);

                // The countdown is built with 90. ProcessWrite starts it and the write-completion
                // handler stops it.
                DountdownProcessParameter = new Dountdown(90);
                DountdownProcessParameter.TimeElapsedComplete += new NetWork.ReceiveEvent.DountdownEventArgs(DountdownProcessParameter_TimeElapsedComplete);
                
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Returns at once, and the outcome arrives through MixerProcessWriteComplete. Retries are
        /// driven by the completion and timeout handlers, so one accepted call keeps rewriting the
        /// current config until a write succeeds.
        /// </summary>
        public void ProcessWrite()
        {
            try
            {
                if (!isProcessWrite)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("工艺步完工参数写入过程中........");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandhakeSlaveMixerProcess, ProcessLogName);
                    return;
                }
                // The busy flag is cleared when the call is taken, so a second call made before
                // this write ends is dropped. The completion handler, the timeout handler or the
                // catches below set it back to true.
                isProcessWrite = false;
                // The new Task is started with t.Start, so building the items, logging and issuing
                // the write all happen off the caller's thread.
                Task t = new Task(() =>
                {
                    try
                    {
                        Item[] itemWrites = new Item[0];
                        // High fills five slots and low fills four. The counts match the names
                        // each branch handles; only the high branch writes Speed.
                        if (MixerGroupParamModel.HighProcessTypeEnum == HighProcessTypeEnum.HighProcess)
                        {
                            itemWrites = new Item[5];
                            // Slots are filled by position from the group's item list. Slots past
                            // the list length stay null, and list items past the array length are
                            // not written.
                            for (int i = 0; i < IOPCGroupProcessParameter.DeviceGroup.ListItems.Count; i++)
                            {
                                if (itemWrites.Count() > i)
                                {
                                    itemWrites[i] = new Item();
                                    itemWrites[i].ClientHandle = IOPCGroupProcessParameter.DeviceGroup.ListItems[i].ClientHandle;
                                    // A name that matches no case leaves its slot with the
                                    // ClientHandle set and Value unset.
                                    switch (IOPCGroupProcessParameter.DeviceGroup.ListItems[i].Name)
                                    {
                                        case "Type":
                                            itemWrites[i].Value = CurrentProcessConfig.Type;
                                            break;
                                        case "MixingTime":
                                            // Scales to an integer in device units. For example,
                                            // MixingTime 12.345 with DecimalDigit 1 gives
                                            // Math.Floor(123.45) = 123, so extra digits are
                                            // dropped rather than rounded. Temperature below is
                                            // scaled the same way.
                                            itemWrites[i].Value = Math.Floor(CurrentProcessConfig.MixingTime * (decimal)Math.Pow(10, IOPCGroupProcessParameter.DeviceGroup.ListItems[i].DecimalDigit));
                                            break;
                                        case "Temperature":
                                            itemWrites[i].Value = Math.Floor(CurrentProcessConfig.Temperature * (decimal)Math.Pow(10, IOPCGroupProcessParameter.DeviceGroup.ListItems[i].DecimalDigit));
                                            break;
                                        case "Speed":
                                            itemWrites[i].Value = CurrentProcessConfig.HighLowSpeed;
                                            break;
                                        case "Condition":
                                            itemWrites[i].Value = CurrentProcessConfig.Condition;
                                            break;
                                    }
                                }
                            }
                            arrLog = new ArrayList();
                            arrLog.Add(string.Format("工艺步序:{0},混炼时间:{1},温度:{2},转速:{3},完成条件:{4},工单号:{5},批次号:{6}", CurrentProcessConfig.Type, CurrentProcessConfig.MixingTime, CurrentProcessConfig.Temperature, CurrentProcessConfig.HighLowSpeed, CurrentProcessConfig.Condition,CurrentProcessWorkOrder.WorkOrderNo,CurrentProcessWorkOrder.CurrentBatch));
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandhakeSlaveMixerProcess, ProcessLogName);
                        }
                        else
                        {
                            // Four slots are used here, because the low group is written without a
                            // Speed value.
                            itemWrites = new Item[4];
                            for (int i = 0; i < IOPCGroupProcessParameter.DeviceGroup.ListItems.Count; i++)
                            {
                                if (itemWrites.Count() > i)
                                {
                                    itemWrites[i] = new Item();
                                    itemWrites[i].ClientHandle = IOPCGroupProcessParameter.DeviceGroup.ListItems[i].ClientHandle;
                                    switch (IOPCGroupProcessParameter.DeviceGroup.ListItems[i].Name)
                                    {
                                        case "Type":
                                            itemWrites[i].Value = CurrentProcessConfig.Type;
                                            break;
                                        case "MixingTime":
                                            itemWrites[i].Value = Math.Floor(CurrentProcessConfig.MixingTime * (decimal)Math.Pow(10, IOPCGroupProcessParameter.DeviceGroup.ListItems[i].DecimalDigit));
                                            break;
                                        case "Temperature":
                                            itemWrites[i].Value = Math.Floor(CurrentProcessConfig.Temperature * (decimal)Math.Pow(10, IOPCGroupProcessParameter.DeviceGroup.ListItems[i].DecimalDigit));
                                            break;
                                        case "Condition":
                                            itemWrites[i].Value = CurrentProcessConfig.Condition;
                                            break;
                                    }
                                }
                            }
                            arrLog = new ArrayList();
                            arrLog.Add(string.Format("工艺步序:{0},混炼时间:{1},温度:{2},完成条件:{3},工单号:{4},批次号:{5}", CurrentProcessConfig.Type, CurrentProcessConfig.MixingTime, CurrentProcessConfig.Temperature, CurrentProcessConfig.Condition, CurrentProcessWorkOrder.WorkOrderNo, CurrentProcessWorkOrder.CurrentBatch));
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandhakeSlaveMixerProcess, ProcessLogName);
                        }
                        
                        arrLog = new ArrayList();
                        arrLog.Add("开始写入工艺配方数据");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandhakeSlaveMixerProcess, ProcessLogName);

                        // The countdown is started before AsyncWrite, so the timeout also covers a
                        // write whose callback never arrives.
                        DountdownProcessParameter.Start();
                        // The group's TransactionID goes out as the request handle. The recipe
                        // completion handler parses it, but its outcome does not depend on it.
                        IOPCGroupProcessParameter.AsyncWrite(itemWrites, IOPCGroupProcessParameter.DeviceGroup.TransactionID);

                        // This line is logged when the request is issued, not when the write
                        // completes.
                        arrLog = new ArrayList();
                        arrLog.Add("写入工艺配方数据结束");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandhakeSlaveMixerProcess, ProcessLogName);
                    }
                    catch (Exception ex)
                    {
                        isProcessWrite = true;
                        Log.GetIns().WriteErrorLog(ex);
                    }
                });
                t.Start();
            }
            catch (Exception ex)
            {
                isProcessWrite = true;
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// The countdown is stopped first, so its timeout cannot also retry this same write.
        /// </summary>
        private void IOPCGroupProcessParameter_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                DountdownProcessParameter.Stop();

                int iTransactionID = 0;
                int.TryParse(requestHandle.ToString(), out iTransactionID);
                // The flag is freed before the branch, so the retry call below passes the busy
                // check.
                isProcessWrite = true;

                // Success needs a non-null array in which no item has ResultID false. An empty
                // array counts as success.
                if (ItemValues != null && ItemValues.Where(v => !v.ResultID).Count() == 0)
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("{0},{1}:工艺写入成功", CurrentProcessConfig.Type, CurrentProcessConfig.ProcessMassage));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandhakeSlaveMixerProcess, ProcessLogName);

                    if (MixerProcessWriteComplete != null)
                    {
                        MixerProcessWriteComplete(MixerGroupParamModel.HighProcessTypeEnum);
                    }
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add(string.Format("{0},{1}:工艺写入失败,重新写入", CurrentProcessConfig.Type, CurrentProcessConfig.ProcessMassage));
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandhakeSlaveMixerProcess, ProcessLogName);
                    // Retries with the config as it stands now, with no limit on attempts.
                    ProcessWrite();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Runs when the countdown expires before the write completes. It frees the flag and then
        /// issues a fresh write of the current config.
        /// </summary>
        private void DountdownProcessParameter_TimeElapsedComplete(object[] ActionEventArgs)
        {
            try
            {
                isProcessWrite = true;

                arrLog = new ArrayList();
                arrLog.Add(string.Format("{0},{1}:工艺写入失败,写入超时,重新写入", CurrentProcessConfig.Type, CurrentProcessConfig.ProcessMassage));
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandhakeSlaveMixerProcess, ProcessLogName);
                ProcessWrite();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }


        private void InitLoadProcessRun()
        {
            try
            {
                IPCRequestHandshakeProcessRun = IOPCServer.CreatePCRequestHandshake(IDeviceChannel, MixerGroupParamModel.MixerProcessStartGroupName);
                IPCRequestHandshakeProcessRun.DeviceActionComplete += new NetWork.ReceiveEvent.DeviceActionEventArgs(IPCRequestHandshakeProcessRun_DeviceActionComplete);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// No busy flag is used, so each call starts another handshake task. If the handshake was
        /// never created, the call does nothing and no event follows.
        /// </summary>
        public void ProcessStart()
        {
            try
            {
                if (IPCRequestHandshakeProcessRun != null)
                {
                    Task t = new Task(() =>
                    {
                        try
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("PC 执行工艺启动交握 Start");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandhakeSlaveMixerProcess, ProcessLogName);

                            arrLog = new ArrayList();
                            arrLog.Add(string.Format("{0},{1}:工艺启动交握启动", CurrentProcessConfig.Type, CurrentProcessConfig.ProcessMassage));
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandhakeSlaveMixerProcess, ProcessLogName);
                            // DeviceAction only begins the handshake. Its completion arrives later
                            // through IPCRequestHandshakeProcessRun_DeviceActionComplete.
                            IPCRequestHandshakeProcessRun.DeviceAction();
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex);
                        }
                    });
                    t.Start();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        private void IPCRequestHandshakeProcessRun_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PC 执行工艺启动交握 Complete");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandhakeSlaveMixerProcess, ProcessLogName);

                arrLog = new ArrayList();
                arrLog.Add(string.Format("{0},{1}:工艺启动交握启动完成", CurrentProcessConfig.Type, CurrentProcessConfig.ProcessMassage));
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandhakeSlaveMixerProcess, ProcessLogName);

                if (MixerProcessStartComplete != null)
                {
                    MixerProcessStartComplete(MixerGroupParamModel.HighProcessTypeEnum);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Sets up both stages of a reset: the group that is written first, and the handshake that
        /// runs once that write succeeds. A throw at any step leaves the later fields null.
        /// </summary>
        private void InitLoadResetRun()
        {
            try
            {
                IOPCGroupPCControlReset = IOPCServer.CreateGroup(IDeviceChannel, MixerGroupParamModel.MixerResetSignalGroupName);
                IOPCGroupPCControlReset.AsyncWriteComplete += new NetWork.ReceiveEvent.AsyncWriteCompleteEventHandler(IOPCGroupPCControlReset_AsyncWriteComplete);

                // Built with the same 90 as the recipe countdown. It is started with the reset
                // kind as its argument.
                DountdownPCControlReset = new Dountdown(90);
                DountdownPCControlReset.TimeElapsedComplete += new NetWork.ReceiveEvent.DountdownEventArgs(DountdownPCControlReset_TimeElapsedComplete);


                IPCRequestHandshakeResetRun = IOPCServer.CreatePCRequestHandshake(IDeviceChannel, MixerGroupParamModel.MixerProcessResetGroupName);
                IPCRequestHandshakeResetRun.DeviceActionComplete += new NetWork.ReceiveEvent.DeviceActionEventArgs(IPCRequestHandshakeResetRun_DeviceActionComplete);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// A value of true asks for the system reset and false for the process reset. The kind
        /// travels in the request handle, TransactionID for true and TransactionID + 1 for false,
        /// and the completion handler reads it back from there.
        /// </summary>
        public void PCControlReset(bool value)
        {
            try
            {
                if (!isPCControlReset)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("复归初始化所有点位过程中........");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandhakeSlaveMixerProcess, ProcessLogName);
                    return;
                }
                // Cleared when the call is taken, so a second request made before this reset ends
                // is dropped. The completion handler, the timeout handler or the catches set it back.
                isPCControlReset = false;
                Task t = new Task(() =>
                {
                    try
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("开始复归初始化所有点位");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandhakeSlaveMixerProcess, ProcessLogName);

                        // Clears the group's item values before all of them are written. What the
                        // cleared values are is defined by the group itself.
                        IOPCGroupPCControlReset.ResetDeviceGroupValue();
                        
                        // The kind is handed to the countdown, and the timeout handler expects it
                        // back as its first argument so it can retry the same kind.
                        DountdownPCControlReset.Start(value);
                        // With TransactionID 7, PCControlReset(true) writes with handle 7 and
                        // PCControlReset(false) writes with handle 8.
                        IOPCGroupPCControlReset.AsyncWrite(IOPCGroupPCControlReset.DeviceGroup.ListItems.ToArray(), value ? IOPCGroupPCControlReset.DeviceGroup.TransactionID : IOPCGroupPCControlReset.DeviceGroup.TransactionID + 1);

                        arrLog = new ArrayList();
                        arrLog.Add("复归初始化所有点位结束");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandhakeSlaveMixerProcess, ProcessLogName);
                    }
                    catch (Exception ex)
                    {
                        isPCControlReset = true;
                        Log.GetIns().WriteErrorLog(ex);
                    }
                });
                t.Start();
            }
            catch (Exception ex)
            {
                isPCControlReset = true;
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        private void IOPCGroupPCControlReset_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                DountdownPCControlReset.Stop();

                int iTransactionID = 0;
                // If the handle does not parse, iTransactionID stays 0. The call is then treated
                // as a process reset unless TransactionID is itself 0.
                int.TryParse(requestHandle.ToString(), out iTransactionID);

                // The flag is freed before either branch, because both branches may call
                // PCControlReset again.
                isPCControlReset = true;

                if (ItemValues != null && ItemValues.Where(v => !v.ResultID).Count() == 0)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("PC复归初始化所有点位 成功");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandhakeSlaveMixerProcess, ProcessLogName);

                    // With TransactionID 7, handle 7 runs the system reset and handle 8 runs the
                    // process reset. The reset handshake only starts after the group write has
                    // succeeded.
                    if (iTransactionID == IOPCGroupPCControlReset.DeviceGroup.TransactionID)
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("启动系统复归");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandhakeSlaveMixerProcess, ProcessLogName);
                        MixerReset(true);
                    }
                    else
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("启动工艺复归");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandhakeSlaveMixerProcess, ProcessLogName);
                        MixerReset(false);
                    }
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("PC复归初始化所有点位 失败");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandhakeSlaveMixerProcess, ProcessLogName);

                    // On failure the same kind, decoded from the handle in the same way, is
                    // written again, with no limit on attempts.
                    if (iTransactionID == IOPCGroupPCControlReset.DeviceGroup.TransactionID)
                    {
                        PCControlReset(true);
                    }
                    else
                    {
                        PCControlReset(false);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// The first argument must be a bool giving the reset kind. If there are no arguments, the
        /// flag is freed but no retry is made.
        /// </summary>
        private void DountdownPCControlReset_TimeElapsedComplete(object[] ActionEventArgs)
        {
            try
            {
                isPCControlReset = true;

                if (ActionEventArgs != null && ActionEventArgs.Count() > 0)
                {
                    bool isSystemReset = (bool)ActionEventArgs[0];
                    arrLog = new ArrayList();
                    arrLog.Add("PC复归初始化所有点位 失败,写入超时");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandhakeSlaveMixerProcess, ProcessLogName);
                    PCControlReset(isSystemReset);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// The kind is kept in a field rather than passed through the handshake. If two resets
        /// overlap, the completion reports whichever kind was stored last.
        /// </summary>
        private void MixerReset(bool boolMixerReset)
        {
            try
            {
                this.boolMixerReset = boolMixerReset;
                // When the handshake was not created, the kind is still stored, but nothing runs
                // and MixerResetComplete never fires.
                if (IPCRequestHandshakeResetRun != null)
                {
                    Task t = new Task(() =>
                    {
                        try
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("PC 执行密炼机复归交握 Start");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandhakeSlaveMixerProcess, ProcessLogName);
                            IPCRequestHandshakeResetRun.DeviceAction();
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex);
                        }
                    });
                    t.Start();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        private void IPCRequestHandshakeResetRun_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PC 执行密炼机复归交握 Complete");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandhakeSlaveMixerProcess, ProcessLogName);

                if (MixerResetComplete != null)
                {
                    MixerResetComplete(MixerGroupParamModel.HighProcessTypeEnum, boolMixerReset);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// The initialize handshake is built on the process-end group name.
        /// </summary>
        private void InitLoadInitialize()
        {
            try
            {
                IPCRequestHandshakeProcessInitialize = IOPCServer.CreatePCRequestHandshake(IDeviceChannel, MixerGroupParamModel.MixerProcessEndGroupName);
                IPCRequestHandshakeProcessInitialize.DeviceActionComplete += new NetWork.ReceiveEvent.DeviceActionEventArgs(IPCRequestHandshakeProcessInitialize_DeviceActionComplete);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// The flag is stored here, not sent to the device, and comes back unchanged in
        /// MixerProcessInitializeComplete. As with MixerReset, overlapping calls share this one
        /// field.
        /// </summary>
        public void ProcessInitialize(bool isExecuteProcessEnd)
        {
            try
            {
                this.isExecuteProcessEnd = isExecuteProcessEnd;
                if (IPCRequestHandshakeProcessInitialize != null)
                {
                    Task t = new Task(() =>
                    {
                        try
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("PC 执行工艺初始化交握 Start");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandhakeSlaveMixerProcess, ProcessLogName);
                            IPCRequestHandshakeProcessInitialize.DeviceAction();
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex);
                        }
                    });
                    t.Start();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        private void IPCRequestHandshakeProcessInitialize_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PC 执行工艺初始化交握 Complete");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandhakeSlaveMixerProcess, ProcessLogName);

                if (MixerProcessInitializeComplete != null)
                {
                    MixerProcessInitializeComplete(MixerGroupParamModel.HighProcessTypeEnum, isExecuteProcessEnd);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Continue and cancel are each wired the same way: one handshake whose completion is
        /// forwarded as an event carrying the station's process type.
        /// </summary>
        private void InitLoadContinue()
        {
            try
            {
                IPCRequestHandshakeProcessContinue = IOPCServer.CreatePCRequestHandshake(IDeviceChannel, MixerGroupParamModel.MixerProcessContinueGroupName);
                IPCRequestHandshakeProcessContinue.DeviceActionComplete += new NetWork.ReceiveEvent.DeviceActionEventArgs(IPCRequestHandshakeProcessContinue_DeviceActionComplete);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// No busy flag is used, so repeated calls start repeated handshakes. A missing handshake
        /// makes the call a no-op.
        /// </summary>
        public void ProcessContinue()
        {
            try
            {
                if (IPCRequestHandshakeProcessContinue != null)
                {
                    Task t = new Task(() =>
                    {
                        try
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("PC 执行工艺继续交握 Start");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandhakeSlaveMixerProcess, ProcessLogName);
                            IPCRequestHandshakeProcessContinue.DeviceAction();
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex);
                        }
                    });
                    t.Start();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        private void IPCRequestHandshakeProcessContinue_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PC 执行工艺继续交握 Complete");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandhakeSlaveMixerProcess, ProcessLogName);

                if (MixerProcessContinueComplete != null)
                {
                    MixerProcessContinueComplete(MixerGroupParamModel.HighProcessTypeEnum);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        private void InitLoadCancel()
        {
            try
            {
                IPCRequestHandshakeProcessCancel = IOPCServer.CreatePCRequestHandshake(IDeviceChannel, MixerGroupParamModel.MixerProcessCancelGroupName);
                IPCRequestHandshakeProcessCancel.DeviceActionComplete += new NetWork.ReceiveEvent.DeviceActionEventArgs(IPCRequestHandshakeProcessCancel_DeviceActionComplete);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Same pattern as ProcessContinue: no busy flag, and nothing happens if the handshake was
        /// not created.
        /// </summary>
        public void ProcessCancel()
        {
            try
            {
                if (IPCRequestHandshakeProcessCancel != null)
                {
                    Task t = new Task(() =>
                    {
                        try
                        {
                            arrLog = new ArrayList();
                            arrLog.Add("PC 执行工艺取消交握 Start");
                            Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandhakeSlaveMixerProcess, ProcessLogName);
                            IPCRequestHandshakeProcessCancel.DeviceAction();
                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex);
                        }
                    });
                    t.Start();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        private void IPCRequestHandshakeProcessCancel_DeviceActionComplete(object ActionEventArgs)
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("PC 执行工艺取消交握 Complete");
                Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandhakeSlaveMixerProcess, ProcessLogName);

                if (MixerProcessCancelComplete != null)
                {
                    MixerProcessCancelComplete(MixerGroupParamModel.HighProcessTypeEnum);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Only a value whose string form is "1" raises the event; any other value is ignored.
        /// Unlike the other handlers, this one has no try block.
        /// </summary>
        private void IMonitorDevicePause_DeviceActionComplete(object ActionEventArgs)
        {
            if (ActionEventArgs.ToString() == "1")
            {
                if (MixerProcessPauseComplete != null)
                {
                    MixerProcessPauseComplete(HighProcessTypeEnum.HighProcess);
                }
            }
        }

        /// <summary>
        /// Uses the same "1" test as the high monitor, but reports LowProcess.
        /// </summary>
        private void IMonitorDeviceLowPause_DeviceActionComplete(object ActionEventArgs)
        {
            if (ActionEventArgs.ToString() == "1")
            {
                if (MixerProcessPauseComplete != null)
                {
                    MixerProcessPauseComplete(HighProcessTypeEnum.LowProcess);
                }
            }
        }

        /// <summary>
        /// Created for both stations. Reads on this group report only through the AsyncReadComplete
        /// handler.
        /// </summary>
        private void InitLoadGetProcessParameter()
        {
            try
            {
                IOPCGroupProcessCompleteParameter =IOPCServer.CreateGroup(IDeviceChannel, MixerGroupParamModel.ProcessCompleteGroupName);
                IOPCGroupProcessCompleteParameter.AsyncReadComplete += new NetWork.ReceiveEvent.AsyncReadCompleteEventHandler(IOPCGroupProcessCompleteParameter_AsyncReadComplete);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Returns at once, and values arrive through ProcessCompleteParameter. No countdown is
        /// started for reads, so the busy flag returns to true only through the completion handler,
        /// a catch or Dispose.
        /// </summary>
        public void GetProcessCompleteParameter()
        {
            try
            {
                if (!isProcessCompleteParameter)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("工艺步完工参数读取过程中........");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandhakeSlaveMixerProcess, ProcessLogName);
                    return;
                }
                // The busy flag is cleared when the call is taken, so a second request made before
                // this read ends is dropped. It comes back to true in the completion handler or in
                // either catch.
                isProcessCompleteParameter = false;
                Task t = new Task(() =>
                {
                    try
                    {
                        arrLog = new ArrayList();
                        arrLog.Add("开始读取工艺步完工参数");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandhakeSlaveMixerProcess, ProcessLogName);


                        // Reads with a null item list and the group's TransactionID as the request
                        // handle.
                        IOPCGroupProcessCompleteParameter.AsyncRead(null,
                            IOPCGroupProcessCompleteParameter.DeviceGroup.TransactionID);
                        arrLog = new ArrayList();
                        arrLog.Add("读取工艺步完工参数结束");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandhakeSlaveMixerProcess, ProcessLogName);
                    }
                    catch (Exception ex)
                    {
                        isProcessCompleteParameter = true;
                        Log.GetIns().WriteErrorLog(ex);
                    }
                });
                t.Start();
            }
            catch (Exception ex)
            {
                isProcessCompleteParameter = true;
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        private void IOPCGroupProcessCompleteParameter_AsyncReadComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                // The flag is freed first, so the retry call in the failure branch is accepted.
                isProcessCompleteParameter = true;

                if (ItemValues != null && ItemValues.Where(b => !b.ResultID).Count() == 0)
                {
                    Dictionary<int, double> dItemValues = new Dictionary<int, double>();
                    foreach (Item value in ItemValues)
                    {
                        // Undoes the device scaling: DecimalValue 1234 with DecimalDigit 2 gives
                        // 12.34. Keys are ClientHandles, so a duplicate handle makes Add throw.
                        // That exception is logged and ends the handler with no event and no
                        // retry.
                        dItemValues.Add(value.ClientHandle, value.DecimalValue / Math.Pow(10, value.DecimalDigit));
                    }
                    UpdateProcessCompleteParameter(dItemValues);
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("获取工艺完工参数失败，重新获取");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandhakeSlaveMixerProcess, ProcessLogName);
                    // Reads again, with no limit, until every item reports success.
                    GetProcessCompleteParameter();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Runs on its own task, so ProcessCompleteParameter is raised off the read-completion
        /// callback. Handles 1 to 6 map to fixed model fields, other handles are ignored, and
        /// fields with no matching handle keep their defaults.
        /// </summary>
        private void UpdateProcessCompleteParameter(Dictionary<int, double> dItemValues)
        {
            try
            {
                Task t = new Task(() =>
                {
                    try
                    {
                        ProcessConfigModel pcm = new ProcessConfigModel();
                        // The work order, batch and SN are taken when this task runs, not when the
                        // read finished.
                        pcm.WorkOrderNo = CurrentProcessWorkOrder.WorkOrderNo;
                        pcm.Batch = CurrentProcessWorkOrder.CurrentBatch;
                        pcm.SN = CurrentProcessConfig.SN;

                        foreach (int clientHandle in dItemValues.Keys)
                        {
                            switch (clientHandle)
                            {
                                // The int casts for handles 1, 5 and 6 truncate toward zero, so
                                // 2.9 becomes 2. The decimal casts for handles 2, 3 and 4 keep the
                                // fraction.
                                case 1:
                                    //工艺类型
                                    pcm.Type = (int)dItemValues[clientHandle];
                                    break;
                                case 2:
                                    //混炼时间
                                    pcm.MixingTime = (decimal)dItemValues[clientHandle];
                                    break;
                                case 3:
                                    //温度
                                    pcm.Temperature = (decimal)dItemValues[clientHandle];
                                    break;
                                case 4:
                                    //电流
                                    pcm.Current = (decimal)dItemValues[clientHandle];
                                    break;
                                case 5:
                                    //高低速
                                    pcm.HighLowSpeed = (int)dItemValues[clientHandle];
                                    break;
                                case 6:
                                    //完成条件
                                    pcm.Condition = (int)dItemValues[clientHandle];
                                    break;
                            }
                        }

                        if (ProcessCompleteParameter != null)
                        {
                            ProcessCompleteParameter(MixerGroupParamModel.HighProcessTypeEnum, pcm);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.GetIns().WriteErrorLog(ex);
                    }
                });
                t.Start();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// The data-change handler is passed to CreateGroup instead of being attached to an event
        /// afterwards.
        /// </summary>
        private void InitLoadGetRealProcessParameter()
        {
            try
            {
                IOPCGroupChartRealValue = IOPCServer.CreateGroup(IDeviceChannel, MixerGroupParamModel.ProcessRealValueGroupName,
                    new NetWork.ReceiveEvent.DataChangeEventHandler(this.ChartRealValueDataChangeEventHandler));
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Odd handles 1, 3 and 5 update the high notify's Temperature, Current and Time, and even
        /// handles 2, 4 and 6 update the low notify's. An item is applied only if ResultID is true
        /// and Quality is "good" in any letter case; otherwise the previous value stays. Because
        /// the try wraps the loop, one exception skips the rest of the batch.
        /// </summary>
        private void ChartRealValueDataChangeEventHandler(object subscriptionHandle, object requestHandle, Item[] values)
        {
            try
            {
                if (values != null)
                {
                    foreach (Item value in values)
                    {
                        switch (value.ClientHandle)
                        {
                            case 1:
                                //温度匹配
                                if (value.ResultID && value.Quality.ToLower() == "good")
                                {
                                    // The value is converted through a string: DecimalValue 853
                                    // with DecimalDigit 1 gives 85.3. It is formatted and parsed
                                    // in the same current culture.
                                    CurrentMixerRealTimeValueNotify.mixerRealTimeParameterNotify.Temperature = decimal.Parse((value.DecimalValue / Math.Pow(10, value.DecimalDigit)).ToString());
                                }
                                break;
                            case 2:
                                if (value.ResultID && value.Quality.ToLower() == "good")
                                {
                                    CurrentMixerRealTimeValueNotify.mixerLowRealTimeParameterNotify.Temperature = decimal.Parse((value.DecimalValue / Math.Pow(10, value.DecimalDigit)).ToString());
                                }
                                break;
                            case 3:
                                //电流匹配
                                if (value.ResultID && value.Quality.ToLower() == "good")
                                {
                                    CurrentMixerRealTimeValueNotify.mixerRealTimeParameterNotify.Current = decimal.Parse((value.DecimalValue / Math.Pow(10, value.DecimalDigit)).ToString());
                                }
                                break;
                            case 4:
                                if (value.ResultID && value.Quality.ToLower() == "good")
                                {
                                    CurrentMixerRealTimeValueNotify.mixerLowRealTimeParameterNotify.Current = decimal.Parse((value.DecimalValue / Math.Pow(10, value.DecimalDigit)).ToString());
                                }
                                break;
                            case 5:
                                //时间匹配
                                if (value.ResultID && value.Quality.ToLower() == "good")
                                {
                                    CurrentMixerRealTimeValueNotify.mixerRealTimeParameterNotify.Time = decimal.Parse((value.DecimalValue / Math.Pow(10, value.DecimalDigit)).ToString());
                                }
                                break;
                            case 6:
                                if (value.ResultID && value.Quality.ToLower() == "good")
                                {
                                    CurrentMixerRealTimeValueNotify.mixerLowRealTimeParameterNotify.Time = decimal.Parse((value.DecimalValue / Math.Pow(10, value.DecimalDigit)).ToString());
                                }
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        private void InitLoadDischargeReadyFlag()
        {
            try
            {
                IOPCGroupDischargeReadyFlag = IOPCServer.CreateGroup(IDeviceChannel, MixerGroupParamModel.HighMixerWaitDischargeGroupName);
                IOPCGroupDischargeReadyFlag.AsyncWriteComplete += new NetWork.ReceiveEvent.AsyncWriteCompleteEventHandler(IOPCGroupDischargeReadyFlag_AsyncWriteComplete);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Unlike the other busy flags, this one is cleared inside the task just before AsyncWrite,
        /// not when the call is accepted.
        /// </summary>
        bool isDischargeReadyFlagWrite = true;
        /// <summary>
        /// A value of true raises the HWaitDischarge item and false lowers it. The value also picks
        /// the request handle, TransactionID or TransactionID + 1, so the completion handler can
        /// retry with the same value. No countdown guards this write.
        /// </summary>
        public void HighDischargeReadyFlagWrite(bool value)
        {
            try
            {
                if (!isDischargeReadyFlagWrite)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("高混排料备妥旗标写入过程中........");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandhakeSlaveMixerProcess, ProcessLogName);
                    return;
                }
                Task t = new Task(() =>
                {
                    try
                    {
                        // Every item is first set to "0", so only HWaitDischarge can carry a "1".
                        // These values stay on the group's item list after the write.
                        this.IOPCGroupDischargeReadyFlag.DeviceGroup.ListItems.ForEach(v => v.Value = "0");
                        foreach (Item item in this.IOPCGroupDischargeReadyFlag.DeviceGroup.ListItems)
                        {
                            switch (item.Name)
                            {
                                case "HWaitDischarge":
                                    item.Value = value ? "1" : "0";
                                    break;
                            }
                        }
                        arrLog = new ArrayList();
                        arrLog.Add("开始写入高混排料备妥旗标");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandhakeSlaveMixerProcess, ProcessLogName);

                        isDischargeReadyFlagWrite = false;
                        IOPCGroupDischargeReadyFlag.AsyncWrite(IOPCGroupDischargeReadyFlag.DeviceGroup.ListItems.ToArray(), value ? IOPCGroupDischargeReadyFlag.DeviceGroup.TransactionID : IOPCGroupDischargeReadyFlag.DeviceGroup.TransactionID + 1);

                        arrLog = new ArrayList();
                        arrLog.Add("写入高混排料备妥旗标结束");
                        Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandhakeSlaveMixerProcess, ProcessLogName);
                    }
                    catch (Exception ex)
                    {
                        isDischargeReadyFlagWrite = true;
                        Log.GetIns().WriteErrorLog(ex);
                    }
                });
                t.Start();
            }
            catch (Exception ex)
            {
                isDischargeReadyFlagWrite = true;
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// On success this handler only logs; no event is raised for the discharge flag.
        /// </summary>
        private void IOPCGroupDischargeReadyFlag_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                isDischargeReadyFlagWrite = true;
                int iTransactionID = 0;
                int.TryParse(requestHandle.ToString(), out iTransactionID);

                if (ItemValues != null && ItemValues.Where(v => !v.ResultID).Count() == 0)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("写入高混排料备妥旗标 成功");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandhakeSlaveMixerProcess, ProcessLogName);
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("写入高混排料备妥旗标 失败,重写写入");
                    Log.GetIns().WriteReadmeLog(arrLog, Log.LogType.HandhakeSlaveMixerProcess, ProcessLogName);

                    // Retries with the value decoded from the handle: with TransactionID 7, handle
                    // 7 rewrites true and any other handle rewrites false.
                    if (iTransactionID == IOPCGroupDischargeReadyFlag.DeviceGroup.TransactionID)
                    {
                        HighDischargeReadyFlagWrite(true);
                    }
                    else
                    {
                        HighDischargeReadyFlagWrite(false);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }
        /// <summary>
        /// Stops the retry countdowns and resets the busy flags.
        /// </summary>
        public void Dispose()
        {
            // A pending timeout would otherwise retry its write after the flags are reset.
            DountdownProcessParameter?.Stop();
            DountdownPCControlReset?.Stop();
            // After these resets, a later ProcessWrite, PCControlReset or
            // GetProcessCompleteParameter call is accepted even if an earlier one never completed.
            isPCControlReset = true;
            isProcessCompleteParameter = true;
            isProcessWrite = true;
        }
    }
}
