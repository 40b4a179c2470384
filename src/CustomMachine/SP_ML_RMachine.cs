using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DeviceServiceEx;
using DeviceServiceEx.Device;
using DeviceServiceEx.Handshake;
using OPC.AutoWeighingSystem.Business.Common.SystemManage;
using OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass;
using OPC.AutoWeighingSystem.Business.CustomModel;
using OPC.AutoWeighingSystem.Business.CustomScale;
using OPC.AutoWeighingSystem.Business.PropertyUI;

namespace OPC.AutoWeighingSystem.Business.CustomMachine
{
    /// <summary>
    /// A mixing machine on the OPC channel of its MachineID: the work-order queue, the scales'
    /// requests and the PLC's signals (group MachineState), which it hands to the virtual hooks
    /// that the machine types override. The objects below are shared by reference and never replaced.
    /// </summary>
    public class SP_ML_RMachine : Control
    {
        protected ArrayList arrLog = new ArrayList();

        protected SystemSetting SystemSetting;

        protected IOPCServer IOPCServer;

        protected Channel<Group<Item>> IDeviceChannel;

        /// <summary>
        /// RUNNING once the PLC runs in PC control with a started order.
        /// </summary>
        protected SystemEnum.RunningState MState = SystemEnum.RunningState.IDLE;

        protected MixerRealTimeValueNotify MixerRealTimeValueNotify = new MixerRealTimeValueNotify();

        /// <summary>
        /// The order of the main scale, of the rubber scale, of the high mixer and of the low mixer.
        /// </summary>
        protected WorkOrderModel CurrentWorkOrder = new WorkOrderModel();

        protected WorkOrderModel CurrentRubberWorkOrder = new WorkOrderModel();

        protected WorkOrderModel CurrentProcessWorkOrder = new WorkOrderModel();

        public WorkOrderModel CurrentLowProcessWorkOrder { get; } = new WorkOrderModel();

        /// <summary>
        /// The orders not yet done, in production order.
        /// </summary>
        protected List<WorkOrderModel> listWorkOrders = new List<WorkOrderModel>();

        /// <summary>
        /// The three step rows the control shows.
        /// </summary>
        public ProcessConfigNotify TopProcessConfig { get; } = new ProcessConfigNotify();

        public ProcessConfigNotify CenterProcessConfig { get; } = new ProcessConfigNotify();

        public ProcessConfigNotify BottomProcessConfig { get; } = new ProcessConfigNotify();

        /// <summary>
        /// Lines whose main-scale discharge is called, and "Rubber" for the rubber scale's.
        /// </summary>
        protected List<CallSelectModel> FeedingSelectQueue = new List<CallSelectModel>();

        protected List<CallSelectModel> RubberFeedingQueue = new List<CallSelectModel>();

        /// <summary>
        /// The line of the main scale's order.
        /// </summary>
        protected string[] strLineNo = new string[0];

        /// <summary>
        /// The PLC's alarms and states and the start hints, for the host's alarm display.
        /// </summary>
        public AlarmNotify AlarmNotify { get; } = new AlarmNotify();

        public MixerStateNotify MixerStateNotify { get; } = new MixerStateNotify();

        public MachineParametersNotify MachineParametersNotify { get; } = new MachineParametersNotify();

        protected RubberScaleEx RubberScale;

        protected ScaleParamModel RubberScaleParam = new ScaleParamModel { ScaleType = "Rubber" };

        protected AutoScale.BLL.B_Process b_Process = new AutoScale.BLL.B_Process();

        protected AutoScale.BLL.B_WorkOrder b_WorkOrder = new AutoScale.BLL.B_WorkOrder();

        protected AutoScale.BLL.ModelHandler<ProcessConfigModel> chProcessConfigModel = new AutoScale.BLL.ModelHandler<ProcessConfigModel>();

        protected Brush ErrorBackgroundColor = Brushes.Red;
        protected Brush ErrorForegroundColor = Brushes.White;
        protected Brush IDLEBackgroundColor = Brushes.LightGray;
        protected Brush IDLEForegroundColor = Brushes.Black;
        protected Brush READYBackgroundColor = Brushes.Yellow;
        protected Brush READYForegroundColor = Brushes.Black;
        protected Brush RUNNINGBackgroundColor = Brushes.Green;
        protected Brush RUNNINGForegroundColor = Brushes.White;
        protected Brush PAUSEBackgroundColor = Brushes.Orange;
        protected Brush PAUSEForegroundColor = Brushes.Black;
        protected Brush MANUALBackgroundColor = Brushes.SteelBlue;
        protected Brush MANUALForegroundColor = Brushes.White;

        private readonly IPCRequestHandshake mainScaleBatchStart;
        private readonly IPCRequestHandshake mainScaleDischarge;
        private readonly IPCRequestHandshake rubberScaleDischarge;
        private IOPCGroup IOPCGroupPCControlReset;
        private IOPCGroup IOPCGroupMachineState;

        public SP_ML_RMachine(SystemSetting systemSetting)
        {
            SystemSetting = systemSetting;
            IOPCServer = OPCSystemSetting.IOPCServer;
            IDeviceChannel = OPCSystemSetting.IDeviceService.ListItems.Where(line => line.LineNo == systemSetting.MachineID.ToString()).FirstOrDefault();
            mainScaleBatchStart = CreateHandshake("MainScaleBatchStart");
            mainScaleDischarge = CreateHandshake("MainScaleDischarge");
            rubberScaleDischarge = CreateHandshake("RubberScaleDischarge");
            RubberScale = new RubberScaleEx(CreateHandshake("RubberScaleMeasurementStart"));
            try
            {
                IOPCGroupPCControlReset = IOPCServer.CreateGroup(IDeviceChannel, "PCControlReset");
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.OPCSystemSetting);
            }
            Loaded += SP_ML_RMachine_Loaded;
        }

        private IPCRequestHandshake CreateHandshake(string groupName)
        {
            try
            {
                return IOPCServer.CreatePCRequestHandshake(IDeviceChannel, groupName);
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.OPCSystemSetting);
                return null;
            }
        }

        #region 工单队列与PLC讯号
        /// <summary>
        /// Once loaded: the queue of orders with their steps, then the PLC's signals, starting
        /// from their present values.
        /// </summary>
        private void SP_ML_RMachine_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= SP_ML_RMachine_Loaded;
            try
            {
                listWorkOrders.Clear();
                foreach (DataRow row in b_WorkOrder.GetUnfinishedWorkOrders().Rows)
                {
                    listWorkOrders.Add(new WorkOrderModel
                    {
                        WorkOrderNo = row["WorkOrderNo"].ToString(),
                        FormulaNo = row["FormulaNo"].ToString(),
                        LineNo = row["LineNo"].ToString(),
                        FinishBatch = Convert.ToInt32(row["PlanBatch"]),
                        CurrentProcessBatch = Convert.ToInt32(row["FinishBatchNum"]),
                    });
                }
                GetWorkOrderProcess();

                IOPCGroupMachineState = IOPCServer.CreateGroup(IDeviceChannel, "MachineState", MachineState_DataChange);
                IOPCGroupMachineState.AsyncReadComplete += (values, requestHandle) => MachineState_DataChange(null, requestHandle, values);
                IOPCGroupMachineState.AsyncRead(null, IOPCGroupMachineState.DeviceGroup.TransactionID);
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.SoftWareRun);
            }
        }

        /// <summary>
        /// Each changed signal, by item name: a state or alarm is copied to its notify object, an
        /// event is handed to its hook when it rises.
        /// </summary>
        private void MachineState_DataChange(object subscriptionHandle, object requestHandle, Item[] values)
        {
            foreach (Item item in values.Where(v => v.ResultID))
            {
                try
                {
                    bool value = item.DecimalValue != 0;
                    if (SetSignal(MixerStateNotify, item.Name, value))
                    {
                        ShowHighMixerSpeed();
                        continue;
                    }
                    if (SetSignal(MachineParametersNotify, item.Name, value) || SetSignal(AlarmNotify, item.Name, value)) continue;
                    switch (item.Name)
                    {
                        case "PLCConnection":
                            OnPLCStateChange(value);
                            break;
                        case "SystemReset":
                            OnSystemReset(value);
                            break;
                        case "HighMixerPause":
                            HighMixerPause = value;
                            break;
                        case "LowMixerPause":
                            LowMixerPause = value;
                            break;
                    }
                    if (value) OnSignalRising(item.Name);
                }
                catch (Exception ex)
                {
                    global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.SoftWareRun);
                }
            }
        }

        private static bool SetSignal(object notify, string name, bool value)
        {
            PropertyInfo property = notify.GetType().GetProperty(name);
            if (property == null || property.PropertyType != typeof(bool)) return false;
            property.SetValue(notify, value);
            return true;
        }

        private void OnSignalRising(string name)
        {
            switch (name)
            {
                case "PLCRunning":
                    OnPLCRunning();
                    break;
                case "MainDischargeStart":
                    OnMainDischargeStart();
                    break;
                case "MainDischargeComplete":
                    FeedingSelectQueue.RemoveAll(q => strLineNo.Contains(q.LineNo));
                    OnMainDischargingCompleteNextProcess();
                    break;
                case "RubberCallComplete":
                    SectionFormulaModel section = CurrentRubberWorkOrder.listRubberSectionFormulas.FirstOrDefault(s => s.sectionFormulaState == SystemEnum.SectionFormulaEnum.DownloadFormula);
                    if (section != null) section.sectionFormulaState = SystemEnum.SectionFormulaEnum.MiddleDischarge;
                    // A section weighed before the mixer's rubber step waits there for that step.
                    if (MixerRealTimeValueNotify.CurrentProcessConfig.ProcessType != SystemEnum.ProcessTypeEnum.HighRubberFeedin) break;
                    if (MachineParametersNotify.Remote) OnRubberRemoteCallComplete();
                    else OnRubberLocalCallComplete();
                    break;
                case "RubberDischargeStart":
                    OnRubberMiddleDischargeStart();
                    break;
                case "RubberDischargeComplete":
                    RubberFeedingQueue.RemoveAll(q => q.LineNo == "Rubber");
                    CurrentRubberWorkOrder.listRubberSectionFormulas.RemoveAll(s => s.sectionFormulaState == SystemEnum.SectionFormulaEnum.Discharge);
                    // The batch's last section is fed: the next batch's sections are weighed.
                    if (CurrentRubberWorkOrder.listRubberSectionFormulas.Count == 0 && CurrentRubberWorkOrder.CurrentBatch < CurrentRubberWorkOrder.FinishBatch)
                    {
                        OnUpdateRubberFormula(CurrentRubberWorkOrder.LineNo, CurrentRubberWorkOrder.CurrentBatch + 1, 0);
                        RubberScale.MeasurementStart();
                    }
                    if (MachineParametersNotify.Remote) OnRubberRemoteMiddleDischargeComplete();
                    else OnRubberLocalMiddleDischargeComplete();
                    break;
                case "RubberManual":
                    OnRubberRemoteManualComplete();
                    break;
                case "CallA":
                    if (MachineParametersNotify.Remote) OnRemoteCallA();
                    else OnLocalCallA();
                    break;
            }
        }
        #endregion

        #region 计量与工单
        /// <summary>
        /// The queued order of the line becomes the main scale's order; false when none has that line.
        /// </summary>
        protected bool OnUpdateCurrentBatchFormula(string lineNo)
        {
            WorkOrderModel workOrder = listWorkOrders.FirstOrDefault(w => w.LineNo == lineNo);
            if (workOrder == null) return false;
            CopyOrder(workOrder, CurrentWorkOrder);
            strLineNo = new[] { lineNo };
            return true;
        }

        /// <summary>
        /// The queued order of the line becomes the rubber scale's order, with one section per
        /// rubber-feeding step. Batch and section 0 mean its next batch and every section.
        /// </summary>
        protected void OnUpdateRubberFormula(string lineNo, int batch, int section)
        {
            WorkOrderModel workOrder = listWorkOrders.FirstOrDefault(w => w.LineNo == lineNo);
            if (workOrder == null) return;
            CopyOrder(workOrder, CurrentRubberWorkOrder);
            if (batch > 0) CurrentRubberWorkOrder.CurrentBatch = batch;
            foreach (ProcessConfigModel step in workOrder.listProcessConfigModels.Where(s => s.ProcessType == SystemEnum.ProcessTypeEnum.HighRubberFeedin && (section == 0 || s.StepNo == section)))
            {
                CurrentRubberWorkOrder.listRubberSectionFormulas.Add(new SectionFormulaModel { Section = step.StepNo, CurrentBatch = CurrentRubberWorkOrder.CurrentBatch, sectionFormulaState = SystemEnum.SectionFormulaEnum.DownloadFormula });
            }
        }

        /// <summary>
        /// Resets the target order in place to the queued order at its next batch.
        /// </summary>
        private static void CopyOrder(WorkOrderModel workOrder, WorkOrderModel target)
        {
            target.Dispose();
            target.WorkOrderNo = workOrder.WorkOrderNo;
            target.FormulaNo = workOrder.FormulaNo;
            target.LineNo = workOrder.LineNo;
            target.CurrentBatch = workOrder.CurrentProcessBatch + 1;
            target.Batch = workOrder.FinishBatch;
            target.FinishBatch = workOrder.FinishBatch;
            target.isComplete = workOrder.isComplete;
        }

        protected void BatchStartMetering()
        {
            mainScaleBatchStart?.DeviceAction();
        }

        /// <summary>
        /// Discharges the main scale once its line is called.
        /// </summary>
        protected void MeteringCompleteDischargeJudge()
        {
            if (FeedingSelectQueue.Any(q => strLineNo.Contains(q.LineNo)))
            {
                mainScaleDischarge?.DeviceAction();
            }
        }

        /// <summary>
        /// Discharges the rubber section waiting in the mixer's feed.
        /// </summary>
        protected void OnRubberDischargeRun()
        {
            SectionFormulaModel section = CurrentRubberWorkOrder.listRubberSectionFormulas.FirstOrDefault(s => s.sectionFormulaState == SystemEnum.SectionFormulaEnum.MiddleDischarge);
            if (section != null) section.sectionFormulaState = SystemEnum.SectionFormulaEnum.Discharge;
            rubberScaleDischarge?.DeviceAction();
        }

        /// <summary>
        /// Writes the value to the machine's PC-control reset signal.
        /// </summary>
        protected void PCControlReset(bool value)
        {
            IOPCGroupPCControlReset.DeviceGroup.ListItems.ForEach(i => i.Value = value ? 1 : 0);
            IOPCGroupPCControlReset.AsyncWrite(IOPCGroupPCControlReset.DeviceGroup.ListItems.ToArray(), IOPCGroupPCControlReset.DeviceGroup.TransactionID);
        }

        protected void OnMixerDischargingStartTime()
        {
            AddFeedingTime("Start", "投料开始时间");
        }

        protected void OnMixerDischargingEndTime()
        {
            AddFeedingTime("End", "投料结束时间");
        }

        /// <summary>
        /// Records the feeding time of the running high step.
        /// </summary>
        private void AddFeedingTime(string attributeId, string attributeName)
        {
            AddProcessTypeRecord(new List<AutoScale.Model.AWS.ProcessTypeRecordModel>
            {
                new AutoScale.Model.AWS.ProcessTypeRecordModel
                {
                    WorkOrderNo = CurrentProcessWorkOrder.WorkOrderNo,
                    Batch = CurrentProcessWorkOrder.CurrentBatch,
                    ProcessType = MixerRealTimeValueNotify.CurrentProcessConfig.Type,
                    ProcessSN = MixerRealTimeValueNotify.CurrentProcessConfig.SN,
                    AttributeGroup = "FeedingTime",
                    AttributeID = attributeId,
                    AttributeName = attributeName,
                    AttributeValue = DateTime.Now.ToString(),
                },
            });
        }

        /// <summary>
        /// True when the high order has steps and all are Complete.
        /// </summary>
        protected bool CurrentProcessIsEnd()
        {
            return CurrentProcessWorkOrder.listProcessConfigModels.Count > 0
                && CurrentProcessWorkOrder.listProcessConfigModels.All(s => s.ProcessStepState == SystemEnum.ProcessStepStateEnum.Complete);
        }

        /// <summary>
        /// Stores the order's state; a closed order (3) leaves the queue.
        /// </summary>
        protected void OnUpdateWorkOrderState(AutoScale.Model.WorkOrderModel workOrderModel)
        {
            b_WorkOrder.UpdateWorkOrderState(workOrderModel);
            if (workOrderModel.OrderState == 3) listWorkOrders.RemoveAll(w => w.WorkOrderNo == workOrderModel.WorkOrderNo);
        }

        protected void AddWorkOrderCompletion(AutoScale.Model.AWS.WorkOrderCompletionModel workOrderCompletionModel)
        {
            b_WorkOrder.AddWorkOrderCompletion(workOrderCompletionModel);
        }

        protected void AddProcessTypeRecord(List<AutoScale.Model.AWS.ProcessTypeRecordModel> processTypeRecordModels)
        {
            b_Process.AddProcessTypeRecord(processTypeRecordModels);
        }
        #endregion

        #region 虚方法
        /// <summary>
        /// The PLC runs; the local-mode weighing flow: the first queued order's batch and rubber
        /// sections are weighed. When neither scale starts, the PC control is reset.
        /// </summary>
        protected virtual void OnPLCRunning()
        {
            bool isStart = false;
            if (listWorkOrders.Count > 0)
            {
                if (OnUpdateCurrentBatchFormula(listWorkOrders[0].LineNo))
                {
                    isStart = true;
                    BatchStartMetering();
                }
                if (SystemSetting.RubberScaleExist)
                {
                    // The reload resets the rubber order, so every section it loads waits to be weighed.
                    OnUpdateRubberFormula(listWorkOrders[0].LineNo, 0, 0);
                    if (CurrentRubberWorkOrder.listRubberSectionFormulas.Count > 0)
                    {
                        isStart = true;
                        RubberScale.MeasurementStart();
                    }
                }
            }
            if (isStart)
            {
                MState = SystemEnum.RunningState.RUNNING;
                OnUpdateWorkOrderState(new AutoScale.Model.WorkOrderModel { OrderState = 2, WorkOrderNo = listWorkOrders[0].WorkOrderNo });
            }
            else
            {
                PCControlReset(false);
            }
        }

        protected virtual void OnSystemReset(bool isReset)
        {
        }

        /// <summary>
        /// Nothing here; a machine type gives the queued orders their steps.
        /// </summary>
        protected virtual void GetWorkOrderProcess()
        {
        }

        protected virtual void OnUpdateCurrentProcessDetail(string LineNo)
        {
        }

        protected virtual void OnUpdateCurrentProcessState()
        {
        }

        protected virtual bool UpdateCurrentProcessStep()
        {
            return false;
        }

        protected virtual void OnMixerProcessComplete()
        {
        }

        protected virtual bool UpdateCurrentProcessComplete()
        {
            return false;
        }

        protected virtual void ShowHighMixerSpeed()
        {
        }

        protected virtual void OnMixerMainProcessComplete()
        {
        }

        /// <summary>
        /// A local call: the main scale's line is queued once and its discharge judged.
        /// </summary>
        protected virtual void OnLocalCallA()
        {
            if (strLineNo.Length > 0 && !FeedingSelectQueue.Any(q => q.LineNo == strLineNo[0]))
            {
                FeedingSelectQueue.Add(new CallSelectModel { LineNo = strLineNo[0] });
                MeteringCompleteDischargeJudge();
            }
        }

        protected virtual void OnRemoteCallA()
        {
        }

        protected virtual void OnMainDischargeStart()
        {
        }

        protected virtual void OnMainDischargingCompleteNextProcess()
        {
        }

        protected virtual void OnMixerRubberProcessComplete()
        {
        }

        protected virtual void OnRubberRemoteManualComplete()
        {
        }

        protected virtual void OnRubberLocalCallComplete()
        {
        }

        protected virtual void OnRubberRemoteCallComplete()
        {
        }

        protected virtual void OnRubberMiddleDischargeStart()
        {
        }

        protected virtual void OnRubberLocalMiddleDischargeComplete()
        {
        }

        protected virtual void OnRubberRemoteMiddleDischargeComplete()
        {
        }

        protected virtual void OnMixerProcessUpdateProcessStateAndNextProcess()
        {
        }

        /// <summary>
        /// The PLC connection came or went.
        /// </summary>
        protected virtual void OnPLCStateChange(bool isConnection)
        {
            AlarmNotify.HMixerCommunicationAbnormal = !isConnection;
        }

        protected virtual bool HighMixerPause { get; set; }

        protected virtual bool LowMixerPause { get; set; }

        public virtual bool UpdateWorkOrderBatch(string strWorkOrderNO, int Batch, out int CurrentBatch, bool isComplete)
        {
            CurrentBatch = 0;
            return false;
        }

        /// <summary>
        /// The host's language changed: the speed text is shown anew.
        /// </summary>
        public virtual void OnSystemLanguageChange(string LanguageCode)
        {
            ShowHighMixerSpeed();
        }

        public virtual void OnMixerReset()
        {
        }

        public virtual void OnLowMixerReset()
        {
        }
        #endregion
    }
}
