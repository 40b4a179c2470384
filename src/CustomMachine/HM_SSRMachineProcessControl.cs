using AutoScale.Model.XML;
using OPC.AutoWeighingSystem.Business.Common.SystemManage;
using OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass;
using OPC.AutoWeighingSystem.Business.CustomModel;
using OPC.AutoWeighingSystem.Business.CustomScale;
using OPC.AutoWeighingSystem.Business.PropertyUI;
using OPC.AutoWeighingSystem.Business.WinForm;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace OPC.AutoWeighingSystem.Business.CustomMachine
{
    /// <summary>
    /// HM-SSR机型工艺控制
    /// </summary>
    [TemplatePart(Name = "PART_HMButtonProcess", Type = typeof(Button))]
    public class HM_SSRMachineProcessControl : SP_ML_RMachine
    {
        /// <summary>
        /// Tells WPF to look up the default style keyed to this exact type, so the control template
        /// that supplies PART_HMButtonProcess must be defined for this type and not only for
        /// SP_ML_RMachine.
        /// </summary>
        static HM_SSRMachineProcessControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(HM_SSRMachineProcessControl), new FrameworkPropertyMetadata(typeof(HM_SSRMachineProcessControl)));
        }

        #region 清除资源       

        /// <summary>
        /// Runs after the template is applied: it finds the button part, hooks its click, and binds
        /// its content, colours, enabled flag and font size to HighRunButtonAttribute. The
        /// HighProcessState setter and OnPLCStateChange change the button only by writing
        /// HighRunButtonAttribute. If the template has no such part, btnHMProcess stays null and
        /// both of them skip their UI work.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            try
            {
                // The "as" cast yields null both when the part is absent and when it is not a
                // Button, and the check below handles both cases.
                this.btnHMProcess = this.GetTemplateChild("PART_HMButtonProcess") as Button;
                if (this.btnHMProcess != null)
                {
                    this.btnHMProcess.Click += this.btnHMProcess_Click;
                    // Each binding reads one property of HighRunButtonAttribute: TitleName,
                    // Background, Foreground, Enable and FontSize map to the button's Content,
                    // Background, Foreground, IsEnabled and FontSize.
                    BindingOperations.SetBinding(this.btnHMProcess, Button.ContentProperty, new Binding("TitleName") { Source = this.HighRunButtonAttribute });
                    BindingOperations.SetBinding(this.btnHMProcess, Button.BackgroundProperty, new Binding("Background") { Source = this.HighRunButtonAttribute });
                    BindingOperations.SetBinding(this.btnHMProcess, Button.ForegroundProperty, new Binding("Foreground") { Source = this.HighRunButtonAttribute });
                    BindingOperations.SetBinding(this.btnHMProcess, Button.IsEnabledProperty, new Binding("Enable") { Source = this.HighRunButtonAttribute });
                    BindingOperations.SetBinding(this.btnHMProcess, Button.FontSizeProperty, new Binding("FontSize") { Source = this.HighRunButtonAttribute });
                }
            }
            catch (Exception ex)
            {
                // Errors while wiring the template are logged and swallowed, so the control still
                // loads but may show an unbound button.
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.SoftWareRun);
            }

        }

        /// <summary>
        /// 控件大小改变事件
        /// </summary>
        /// <param name="sizeInfo"></param>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            // Scales the button text with the control height: a height of 50 gives a font size of
            // 50 / 2.5 = 20, and a height of 30 gives 12.
            base.OnRenderSizeChanged(sizeInfo);
            try
            {
                var controlWidth = sizeInfo.NewSize.Width;
                var controlHeight = sizeInfo.NewSize.Height;
                // A collapsed or not-yet-measured control reports zero size. Returning here keeps
                // the font size from being set to zero.
                if (controlWidth <= 0 || controlHeight <= 0) return;
                this.HighRunButtonAttribute.FontSize = controlHeight / 2.5;
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.SoftWareRun);
            }
        }

        #endregion
        #region 属性
        /// <summary>
        /// Starts as IDLE, while HighProcessRunningState starts as Error. The two differ until the
        /// setter below or a PLC connection event syncs them.
        /// </summary>
        private SystemEnum.RunningState _HighProcessState = SystemEnum.RunningState.IDLE;
        /// <summary>
        /// 当前高混机工艺状态
        /// </summary>
        public SystemEnum.RunningState HighProcessState
        {
            // The getter returns the stored value even while the button shows the error look after
            // a PLC disconnect. That is why OnPLCStateChange can restore the last state by
            // assigning this property to itself.
            get
            {
                return this._HighProcessState;
            }
            set
            {
                // The backing field is stored before the null check, so the value is kept even
                // when there is no button. In that case HighProcessRunningState is not updated,
                // because it is only changed inside the dispatched block.
                this._HighProcessState = value;
                if (btnHMProcess != null)
                {
                    // Invoke runs the block synchronously on the button's UI thread, so the setter
                    // can be called from station callbacks or the MixerProcessEnd task and returns
                    // only after the look has changed.
                    btnHMProcess.Dispatcher.Invoke(new Action(() =>
                    {
                        // Each case sets the resource-based title, the state colours, enables the
                        // button and mirrors the state into HighProcessRunningState. Error has no
                        // case here, so assigning Error changes only the backing field and leaves
                        // the button and HighProcessRunningState as they were.
                        switch (value)
                        {
                            case SystemEnum.RunningState.IDLE:
                                HighRunButtonAttribute.TitleName = Application.Current.FindResource("W0510").ToString();
                                HighRunButtonAttribute.Background = IDLEBackgroundColor;
                                HighRunButtonAttribute.Foreground = IDLEForegroundColor;
                                HighRunButtonAttribute.Enable = true;
                                // HighProcessRunningState, not HighProcessState, is what the click
                                // handler, the sampling loop, the language refresh and
                                // HighMixerDischargeRun read.
                                this.HighProcessRunningState = SystemEnum.RunningState.IDLE;
                                break;
                            case SystemEnum.RunningState.Ready:
                                HighRunButtonAttribute.TitleName = Application.Current.FindResource("W0511").ToString();
                                HighRunButtonAttribute.Background = READYBackgroundColor;
                                HighRunButtonAttribute.Foreground = READYForegroundColor;
                                HighRunButtonAttribute.Enable = true;
                                this.HighProcessRunningState = SystemEnum.RunningState.Ready;
                                break;
                            case SystemEnum.RunningState.RUNNING:
                                HighRunButtonAttribute.TitleName = Application.Current.FindResource("W0512").ToString();
                                HighRunButtonAttribute.Background = RUNNINGBackgroundColor;
                                HighRunButtonAttribute.Foreground = RUNNINGForegroundColor;
                                HighRunButtonAttribute.Enable = true;
                                this.HighProcessRunningState = SystemEnum.RunningState.RUNNING;
                                break;
                            case SystemEnum.RunningState.Pause:
                                HighRunButtonAttribute.TitleName = Application.Current.FindResource("W0513").ToString();
                                HighRunButtonAttribute.Background = PAUSEBackgroundColor;
                                HighRunButtonAttribute.Foreground = PAUSEForegroundColor;
                                HighRunButtonAttribute.Enable = true;
                                this.HighProcessRunningState = SystemEnum.RunningState.Pause;
                                break;
                            case SystemEnum.RunningState.MANUAL:
                                HighRunButtonAttribute.TitleName = Application.Current.FindResource("W0515").ToString();
                                HighRunButtonAttribute.Background = MANUALBackgroundColor;
                                HighRunButtonAttribute.Foreground = MANUALForegroundColor;
                                HighRunButtonAttribute.Enable = true;
                                this.HighProcessRunningState = SystemEnum.RunningState.MANUAL;
                                break;
                        }
                    }));
                }

            }
        }

        /// <summary>
        /// Plain storage for the low mixer state, with no UI side effects here. It is virtual so a
        /// derived class can attach behaviour. mixerStation_MixerResetComplete sets it to IDLE and
        /// the pause-complete handler reads it.
        /// </summary>
        private SystemEnum.RunningState _LowProcessState;

        /// <summary>
        /// 当前低混机工艺状态
        /// </summary>
        public virtual SystemEnum.RunningState LowProcessState
        {
            get { return this._LowProcessState; }
            set { this._LowProcessState = value; }
        }
        
        #region 变量

        /// <summary>
        /// Station objects that write steps to the high and low mixer and raise completion events.
        /// Only the high one is created and wired in the constructor. Every call made on either
        /// station in this class is preceded by a null check.
        /// </summary>
        protected HighMixerStationEx mixerStation;
        protected HighMixerStationEx mixerLowStation;

        /// <summary>
        /// Pause dialogs whose Continue, Skip and Cancel callbacks are the mixerPause_* handlers.
        /// The high one is shown by mixerStation_MixerProcessPauseComplete and closed by
        /// OnMixerReset.
        /// </summary>
        protected HighMixerPause mixerPause;
        protected HighMixerPause mixerLowPause;

        /// <summary>
        /// Chart windows fed from the real-time notify objects. The click handler opens the high
        /// chart when the process is already running.
        /// </summary>
        protected HighMixerChart highMixerChart;
        protected HighMixerChart lowMixerChart;

        /// <summary>
        /// Passed as the extra log name to WriteReadmeLog, so high-mixer and low-mixer process
        /// messages go to separate logs.
        /// </summary>
        protected string HighProcessLogName = "HighMixerProcess";

        protected string LowProcessLogName = "LowMixerProcess";

        /// <summary>
        /// Replaced in the constructor by an instance that carries the high mixer's group names
        /// before it is handed to the station.
        /// </summary>
        protected HighLowMixerGroupParamModel HighMixerGroupParamModel = new HighLowMixerGroupParamModel();

        protected HighLowMixerGroupParamModel LowMixerGroupParamModel = new HighLowMixerGroupParamModel();

        /// <summary>
        /// The binding source for the template button. Writing its properties is the only way this
        /// class changes the button.
        /// </summary>
        private RunButtonAttributeNotify HighRunButtonAttribute = new RunButtonAttributeNotify();

        /// <summary>
        /// The low mixer's counterpart. OnSystemLanguageChange retitles it, and a derived class can
        /// bind it to its own button.
        /// </summary>
        protected RunButtonAttributeNotify LowRunButtonAttribute = new RunButtonAttributeNotify();

        /// <summary>
        /// The "ProcessConfigTable" word-code group cached by GetWorkOrderProcess. ShowHighProcess
        /// reads it for the discharge-wait text, so it stays null until GetWorkOrderProcess has
        /// found the group.
        /// </summary>
        private WordCodeGroupModel ProcessWordCodeModel;

        private Button btnHMProcess;

        /// <summary>
        /// Starts as Error. It becomes a real state only through the HighProcessState setter's
        /// dispatched block, and it returns to Error on PLC disconnect. The ten-second sampling
        /// loop reads it from another thread.
        /// </summary>
        public SystemEnum.RunningState HighProcessRunningState = SystemEnum.RunningState.Error;

        /// <summary>
        /// Starts as Error and is not assigned in this class. IsHighDischarge and the sampling loop
        /// compare it with RUNNING, so it must be set elsewhere for the low mixer to take part.
        /// </summary>
        public SystemEnum.RunningState LowProcessRunningState = SystemEnum.RunningState.Error;

        /// <summary>
        /// The language used when looking up word-code texts for the display. The constructor
        /// overwrites it with the thread's UI culture and OnSystemLanguageChange updates it.
        /// </summary>
        private string LanguageCode = "zh-CN";

        /// <summary>
        /// Remembers the last argument to ShowHighProcess, so a language change redraws the top row
        /// with or without the discharge-wait text as before.
        /// </summary>
        private bool isDischargeReady = false;

        /// <summary>
        /// Written by IsHighDischarge on every UpdateCurrentProcessStep. True means the current
        /// step may be written to the mixer now, and false means a discharge step must wait for the
        /// low mixer.
        /// </summary>
        private bool isHighDischarge = false;

        /// <summary>
        /// Set when a high-mixer batch ends on a discharge step with low-mixer control enabled. The
        /// low reset and initialize handlers read it to choose the new-low-batch path, and the low
        /// initialize handler clears it.
        /// </summary>
        protected bool isLowMixerProcessStart = false;
        #endregion
        #endregion

        #region 构造函数及初始化

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="systemSetting"></param>
        public HM_SSRMachineProcessControl(SystemSetting systemSetting)
            : base(systemSetting)
        {
            // Takes the culture name of the constructing thread as the display language.
            // OnSystemLanguageChange later replaces it.
            this.LanguageCode = Thread.CurrentThread.CurrentUICulture.Name;
            #region 控件显示属性值

            //启动按钮
            this.HighRunButtonAttribute.TitleName = Application.Current.FindResource("W0514").ToString();
            // The button starts in the error look and disabled, matching HighProcessRunningState =
            // Error. OnPLCStateChange enables it when the PLC connects by replaying
            // HighProcessState.
            this.HighRunButtonAttribute.Background = ErrorBackgroundColor;
            this.HighRunButtonAttribute.Foreground = ErrorForegroundColor;
            this.HighRunButtonAttribute.Enable = false;

            // Each chart gets its own real-time parameter object and work order object, so the
            // high chart follows the high mixer and the low chart follows the low mixer.
            highMixerChart = new HighMixerChart(systemSetting, this.MixerRealTimeValueNotify.mixerRealTimeParameterNotify, this.CurrentProcessWorkOrder, Application.Current.FindResource("W1031").ToString());
            highMixerChart.Owner = Application.Current.MainWindow;
            lowMixerChart = new HighMixerChart(systemSetting, this.MixerRealTimeValueNotify.mixerLowRealTimeParameterNotify, this.CurrentLowProcessWorkOrder, Application.Current.FindResource("W1032").ToString());
            lowMixerChart.Owner = Application.Current.MainWindow;
            #endregion

            #region 初始化高混托盘操作
            // The group names and the HighProcess type are passed into the station. Every event
            // handler below compares the type argument with HighProcess to choose the high branch,
            // and any other value takes the low branch.
            this.HighMixerGroupParamModel = new HighLowMixerGroupParamModel()
            {
                HighProcessTypeEnum = SystemEnum.HighProcessTypeEnum.HighProcess,
                MixerProcessFormulaGroupName = "HighMixerProcessFormula",
                MixerProcessStartGroupName = "HighMixerProcessStart",
                MixerResetSignalGroupName = "HighPCMixerControlReset",
                MixerProcessResetGroupName = "HighMixerProcessReset",
                MixerProcessEndGroupName = "HighMixerProcessEnd",
                MixerProcessCancelGroupName = "HighMixerProcessCancel",
                MixerProcessContinueGroupName = "HighMixerProcessContinue",
                ProcessCompleteGroupName = "HighMixerProcessComplete",
                ProcessRealValueGroupName = "HighLowMixerChartRealValue",
                HighMixerWaitDischargeGroupName = "HighMixerWaitDischarge"
            };

            // The station receives the same notify object, current step config, current work order
            // and group model that this class updates. The handlers subscribed next form the
            // chain: write complete, start complete, completion parameters, and the reset,
            // initialize, continue, cancel and pause results.
            this.mixerStation = new HighMixerStationEx(IOPCServer, IDeviceChannel, systemSetting, this.MixerRealTimeValueNotify, this.MixerRealTimeValueNotify.CurrentProcessConfig, this.CurrentProcessWorkOrder, this.HighMixerGroupParamModel);
            this.mixerStation.MixerProcessWriteComplete += mixerStation_MixerProcessWriteComplete;
            this.mixerStation.MixerProcessStartComplete += mixerStation_MixerProcessStartComplete;
            this.mixerStation.ProcessCompleteParameter += mixerStation_ProcessCompleteParameter;
            this.mixerStation.MixerResetComplete += mixerStation_MixerResetComplete;
            this.mixerStation.MixerProcessInitializeComplete += mixerStation_MixerProcessInitializeComplete;
            this.mixerStation.MixerProcessContinueComplete += mixerStation_MixerProcessContinueComplete;
            this.mixerStation.MixerProcessCancelComplete += mixerStation_MixerProcessCancelComplete;
            this.mixerStation.MixerProcessPauseComplete += mixerStation_MixerProcessPauseComplete;

            // The pause dialog is tied to the high process type and owned by the main window, so
            // it stays above the main window. Its callbacks return whether the request was sent to
            // the station.
            this.mixerPause = new HighMixerPause(Application.Current.FindResource("W1026").ToString(), SystemEnum.HighProcessTypeEnum.HighProcess, systemSetting);
            this.mixerPause.Continue += mixerPause_Continue;
            this.mixerPause.Skip += mixerPause_Skip;
            this.mixerPause.Cancel += mixerPause_Cancel;
            this.mixerPause.Owner = Application.Current.MainWindow;
            #endregion

            // Starts the endless ten-second sampling task once per control instance, at
            // construction time.
            AddProcessDataCollectionRealTime();
        }
        #endregion

        #region PLC运行事件处理

        /// <summary>
        /// PLC对应系统运行中执行
        /// </summary>
        protected override void OnPLCRunning()
        {
            // In PC control mode, the first work order in listWorkOrders decides the start. The
            // main metering starts if its formula loads, and rubber metering starts if a section
            // is still waiting for download and none is discharging. If neither starts, the PC
            // control signal is reset. In local mode the base class runs its own flow.
            try
            {
                if (this.MixerStateNotify.HighMixerControlMode)
                {
                    this.arrLog = new ArrayList();
                    this.arrLog.Add("PLCRuning 当前为工控端，执行工控计量流程");
                    global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.Debug);
                    // With no work orders there is nothing to meter, so the code falls to the
                    // reset in the outer else.
                    if (this.listWorkOrders.Count > 0)
                    {
                        bool isStart = false;

                        /*高混机工艺取得*/
                        bool _UpdateFormula = this.OnUpdateCurrentBatchFormula(this.listWorkOrders[0].LineNo);
                        // isStart records whether any metering was started, which decides between
                        // marking the order running and resetting the PC control signal.
                        if (_UpdateFormula)
                        {
                            isStart = true;
                            this.BatchStartMetering();
                        }

                        /*判断是否存在计量胶料的工巷叫料更新工位，创建生产用的工位计量结果表*/
                        if (this.SystemSetting.RubberScaleExist)
                        {                 
                            #region 获取工位配方
                            if (listWorkOrders.Count > 0)
                            {
                                // The rubber order object is reused after Dispose, which serves
                                // here to clear it before OnUpdateRubberFormula refills it for the
                                // same line number.
                                CurrentRubberWorkOrder.Dispose();
                                this.OnUpdateRubberFormula(listWorkOrders[0].LineNo, 0, 0);
                            }

                            // Example: sections in states DownloadFormula and Complete start
                            // rubber metering. Sections in states DownloadFormula and Discharge do
                            // not, because a discharge is still in progress.
                            if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.sectionFormulaState == SystemEnum.SectionFormulaEnum.DownloadFormula).Count() > 0)
                            {
                                //1: 如果存在投料段 或者 排料未完成的段, 则重新执行一次新批次的投料
                                //说明: 程序重启后收到最新配方后, 接着判断胶料计量信号状态若为 E 时, 控制按照原来高混机的逻辑执行 第一段 = 第零段+1, 当前段 == 第一段

                                if (CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.sectionFormulaState == SystemEnum.SectionFormulaEnum.Discharge).Count() == 0)
                                {
                                    //defult 空耗一下走流程
                                    isStart = true;
                                    RubberScale.MeasurementStart();
                                }
                            }
                            #endregion
                        }
                        // Reached with isStart true when either the main formula loaded or rubber
                        // metering was started.
                        if (isStart)
                        {
                            try
                            {
                                // MState RUNNING is what enables the button's click logic. Without
                                // it, btnHMProcess_Click ignores every click.
                                this.MState = SystemEnum.RunningState.RUNNING;
                                // Writes state value 2 for the first work order. MixerProcessEnd
                                // later writes 3 or 1 for the same order when its batches finish.
                                this.OnUpdateWorkOrderState(new AutoScale.Model.WorkOrderModel()
                                {
                                    OrderState = 2,
                                    WorkOrderNo = this.listWorkOrders[0].WorkOrderNo,
                                });
                                // Only the identifiers are copied here. Batch counts and steps are
                                // filled in by OnUpdateCurrentProcessDetail when the operator
                                // starts the process.
                                CurrentProcessWorkOrder.WorkOrderNo = this.listWorkOrders[0].WorkOrderNo;
                                CurrentProcessWorkOrder.FormulaNo = this.listWorkOrders[0].FormulaNo;
                                CurrentProcessWorkOrder.LineNo = this.listWorkOrders[0].LineNo;
                            }
                            catch (Exception Ex)
                            {

                                // A failure while storing the order state is logged as a database
                                // error, and metering that already started keeps running.
                                global::Common.Log.GetIns().WriteErrorLog(Ex, global::Common.Log.LogType.DataBaseError);
                            }

                        }
                        else
                        {
                            //向工控机设置复归
                            this.PCControlReset(false);
                        }
                    }
                    else
                    {
                        //向工控机设置复归
                        this.PCControlReset(false);
                    }
                }
                else
                {
                    this.arrLog = new ArrayList();
                    this.arrLog.Add("PLCRuning 当前为本控端，执行本控计量流程");
                    global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.Debug);
                    base.OnPLCRunning();
                }
            }
            catch (Exception Ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(Ex, global::Common.Log.LogType.SoftWareRun);
            }
        }

        /// <summary>
        /// 下料站信号处理
        /// </summary>
        /// <param name="isReset"></param>
        protected override void OnSystemReset(bool isReset)
        {
            // The base handling runs first. When the signal reports a reset, the high process
            // state is then cleared as well through OnMixerReset.
            base.OnSystemReset(isReset);
            if (isReset)
            {
                this.OnMixerReset();
            }
        }
        #endregion

        #region 供加载XML文件工作顺序调用的方法
        /// <summary>
        /// 更新工单批次
        /// </summary>
        /// <param name="strWorkOrderNO"></param>
        /// <param name="isComplete"></param>
        public override bool UpdateWorkOrderBatch(string strWorkOrderNO,  int Batch, out int CurrentBatch, bool isComplete)
        {
            // Records a finished batch for a work order and returns true only when that order is
            // the one the high process is running. The stored batch is the largest of the given
            // batch and the three current orders' batches. On a miss or an error it returns false
            // with CurrentBatch 0.
            bool result = false;
            CurrentBatch = 0;
            try
            {
                // Looks up by work order number. With duplicate numbers only the first match in
                // the list is updated.
                WorkOrderModel workOrderModel = this.listWorkOrders.Where(wo => wo.WorkOrderNo == strWorkOrderNO).FirstOrDefault();
                if (workOrderModel != null)
                {
                    // Example: Batch 5, main order batch 6, rubber batch 4 and process batch 7
                    // give 7, so a lagging source never lowers the stored count.
                    int finishBatch = MaxBatch(Batch, this.CurrentWorkOrder.CurrentBatch, this.CurrentRubberWorkOrder.CurrentBatch, this.CurrentProcessWorkOrder.CurrentBatch);
                    // Updates are refused for any order other than the one the high process is
                    // running, even if the order exists in the list.
                    if (this.CurrentProcessWorkOrder.WorkOrderNo != strWorkOrderNO)
                    {
                        result = false;
                    }
                    else
                    {
                        workOrderModel.FinishBatch = finishBatch;
                        workOrderModel.isComplete = isComplete;
                        // Each current order is updated only if it belongs to the same work order
                        // number, so orders of other numbers keep their own counts.
                        if (this.CurrentWorkOrder.WorkOrderNo == strWorkOrderNO)
                        {
                            this.CurrentWorkOrder.isComplete = isComplete;
                            this.CurrentWorkOrder.FinishBatch = finishBatch;
                        }
                        if (this.CurrentRubberWorkOrder.WorkOrderNo == strWorkOrderNO)
                        {
                            this.CurrentRubberWorkOrder.isComplete = isComplete;
                            this.CurrentRubberWorkOrder.FinishBatch = finishBatch;
                        }
                        // Changing FinishBatch here moves the stop point that MixerProcessEnd
                        // compares with CurrentBatch.
                        if (this.CurrentProcessWorkOrder.WorkOrderNo == strWorkOrderNO)
                        {
                            this.CurrentProcessWorkOrder.FinishBatch = finishBatch;
                            this.CurrentProcessWorkOrder.isComplete = isComplete;
                        }
                        CurrentBatch = finishBatch;
                        result = true;
                    }
                }
                else
                {
                    result = false;
                }
            }
            catch (Exception Ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(Ex, global::Common.Log.LogType.SoftWareRun);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// 比较高混 , 低混 , 开炼 , 胶料 的计量批次和该工单的实际批次  , 存储较大的那个 , 因为是批次对胶片 , 不断的 +1
        /// </summary>
        /// <param name="Batch_01"></param>
        /// <param name="Batch_02"></param>
        /// <param name="Batch_03"></param>
        /// <param name="Batch_04"></param>
        /// <returns></returns>
        private int MaxBatch ( int Batch_01 , int Batch_02 , int Batch_03 , int Batch_04)
        {
            // Returns the largest of four integers by carrying the running maximum. Example: 3, 8,
            // 5, 2 gives 8 after the first comparison and keeps it. Equal values leave the result
            // unchanged.
            int result = Batch_01;
            try
            {
                if (Batch_01 < Batch_02) {
                    result = Batch_02;
                }

                if (result < Batch_03) {
                    result = Batch_03;
                }

                if (result < Batch_04) {
                    result = Batch_04;
                }

            }
            catch (Exception Ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(Ex, global::Common.Log.LogType.SoftWareRun);
                // The error is logged and rethrown, so UpdateWorkOrderBatch's own catch turns it
                // into a false result.
                throw;
            }
            return result;
        }
        #endregion

        #region 虚方法实现
        /// <summary>
        /// 系统语言改变通知
        /// </summary>
        /// <param name="LanguageCode"></param>
        public override void OnSystemLanguageChange(string LanguageCode)
        {
            try
            {
                // The field is updated before the rebuild below, because ShowHighProcess looks up
                // the discharge-wait text by this code.
                this.LanguageCode = LanguageCode;
                base.OnSystemLanguageChange(LanguageCode);
                /*更新工艺叫料列表显示语言*/
                var processLWordCode = LoadDeviceXml.listWordCodeGroupModels.Where(gName => gName.GroupName == "ProcessConfigTable").FirstOrDefault();
                // The high and low work orders' steps are re-translated here. The displays are
                // then rebuilt with the new language.
                foreach (var processConfigModel in this.CurrentProcessWorkOrder.listProcessConfigModels.Concat(this.CurrentLowProcessWorkOrder.listProcessConfigModels))
                {
                    if (processLWordCode != null)
                    {
                        // For each step, the comma-separated WordCode is matched against
                        // ControlName for the new language and the texts are joined with "/". For
                        // example, codes "A,B" whose texts are "x" and "y" give "x/y". The joined
                        // order follows ListWordCodeModels and not WordCode. If no
                        // ProcessConfigTable group exists, the old texts stay unchanged.
                        processConfigModel.ProcessMassage = string.Join("/", processLWordCode.ListWordCodeModels.Where(code => processConfigModel.WordCode.Split(',').Contains(code.ControlName) 
                        && code.LanguageCode == LanguageCode).Select(code => code.LanguageText));
                    }

                }

                // Redraws with the stored discharge flag, so a waiting discharge step keeps its
                // wait text in the new language.
                this.ShowHighProcess(this.isDischargeReady);
                this.ShowLowProcess();

                #region 高混机启动工艺按钮状态
                // Only the titles are changed, and the colours and enabled flags stay as they are.
                // The titles use the same resource keys as the HighProcessState setter, and Error
                // uses the key shown at construction and on disconnect.
                switch (this.HighProcessRunningState)
                {
                    case SystemEnum.RunningState.IDLE:
                        this.HighRunButtonAttribute.TitleName = Application.Current.FindResource("W0510").ToString();
                        break;
                    case SystemEnum.RunningState.Ready:
                        this.HighRunButtonAttribute.TitleName = Application.Current.FindResource("W0511").ToString();
                        break;
                    case SystemEnum.RunningState.RUNNING:
                        this.HighRunButtonAttribute.TitleName = Application.Current.FindResource("W0512").ToString();
                        break;
                    case SystemEnum.RunningState.Pause:
                        this.HighRunButtonAttribute.TitleName = Application.Current.FindResource("W0513").ToString();
                        break;
                    case SystemEnum.RunningState.MANUAL:
                        this.HighRunButtonAttribute.TitleName = Application.Current.FindResource("W0515").ToString();
                        break;
                    case SystemEnum.RunningState.Error:
                        this.HighRunButtonAttribute.TitleName = Application.Current.FindResource("W0514").ToString();
                        break;
                }
                #endregion
                #region 低混机启动工艺按钮状态
                // The low button gets the same key mapping as the high button, read from
                // LowProcessRunningState.
                switch (this.LowProcessRunningState)
                {
                    case SystemEnum.RunningState.IDLE:
                        this.LowRunButtonAttribute.TitleName = Application.Current.FindResource("W0510").ToString();
                        break;
                    case SystemEnum.RunningState.Ready:
                        this.LowRunButtonAttribute.TitleName = Application.Current.FindResource("W0511").ToString();
                        break;
                    case SystemEnum.RunningState.RUNNING:
                        this.LowRunButtonAttribute.TitleName = Application.Current.FindResource("W0512").ToString();
                        break;
                    case SystemEnum.RunningState.Pause:
                        this.LowRunButtonAttribute.TitleName = Application.Current.FindResource("W0513").ToString();
                        break;
                    case SystemEnum.RunningState.MANUAL:
                        this.LowRunButtonAttribute.TitleName = Application.Current.FindResource("W0515").ToString();
                        break;
                    case SystemEnum.RunningState.Error:
                        this.LowRunButtonAttribute.TitleName = Application.Current.FindResource("W0514").ToString();
                        break;
                }
                #endregion
            }
            catch (Exception Ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(Ex, global::Common.Log.LogType.SoftWareRun);
            }
        }

        /// <summary>
        /// 获取工单工艺
        /// </summary>
        protected override void GetWorkOrderProcess()
        {
            try
            {
                // Loads the process steps of every listed work order in one query. Each order that
                // has rows gets a fresh step list sorted by SN, and each step message is built in
                // the thread's current UI culture. Orders without rows keep their previous list.
                if (this.listWorkOrders.Count > 0)
                {
                    // A null result or a result without tables leaves every order's list as it
                    // was.
                    var workOrderProcess = this.b_Process.GetWorkOrderMixerProcess(this.listWorkOrders.Select(wop => wop.WorkOrderNo).ToArray());
                    if (workOrderProcess != null && workOrderProcess.Tables.Count > 0)
                    {
                        var wordCodeFromProcessConfigModel = this.chProcessConfigModel.ConvertToList(workOrderProcess.Tables[0]);
                        // Grouping by work order number lets each order receive only its own rows.
                        // If listWorkOrders holds the same number twice, both entries receive the
                        // same steps.
                        var wordCodeModel = wordCodeFromProcessConfigModel.GroupBy(lw => new
                        {
                            WorkOrderNo = lw.WorkOrderNo,
                        });
                        // Cached for ShowHighProcess as well as used below for message texts.
                        ProcessWordCodeModel = LoadDeviceXml.listWordCodeGroupModels.Where(gName => gName.GroupName == "ProcessConfigTable").FirstOrDefault();

                        foreach (var item in wordCodeModel)
                        {

                            foreach (var itemwo in this.listWorkOrders)
                            {
                                if (item.Key.WorkOrderNo == itemwo.WorkOrderNo)
                                {
                                    itemwo.listProcessConfigModels = new List<ProcessConfigModel>();
                                    // Sorting by SN here means later list order matches SN order.
                                    // ShowHighProcess relies on list order when it fills its three
                                    // rows.
                                    foreach (var itemProcess in item.OrderBy(sn => sn.SN).ToList())
                                    {
                                        ProcessConfigModel _ProcessConfigModel = new ProcessConfigModel();
                                        _ProcessConfigModel.WorkOrderNo = itemwo.WorkOrderNo;
                                        _ProcessConfigModel.SN = itemProcess.SN;
                                        _ProcessConfigModel.StepNo = itemProcess.StepNo;
                                        _ProcessConfigModel.ConfigCode = itemProcess.ConfigCode;
                                        _ProcessConfigModel.Type = itemProcess.Type;
                                        // The numeric Type is cast straight to ProcessTypeEnum, so
                                        // each step's ProcessType is its Type value read as that
                                        // enum.
                                        _ProcessConfigModel.ProcessType = (SystemEnum.ProcessTypeEnum)itemProcess.Type;
                                        _ProcessConfigModel.MixingTime = itemProcess.MixingTime;
                                        _ProcessConfigModel.Temperature = itemProcess.Temperature;
                                        _ProcessConfigModel.HighLowSpeed = itemProcess.HighLowSpeed;
                                        _ProcessConfigModel.IsLowMixer = itemProcess.IsLowMixer;
                                        _ProcessConfigModel.Condition = itemProcess.Condition;
                                        _ProcessConfigModel.WordCode = itemProcess.WordCode;
                                        if (ProcessWordCodeModel != null)
                                        {
                                            // Uses the thread's current UI culture rather than the
                                            // LanguageCode field, so texts loaded here follow the
                                            // thread culture until OnSystemLanguageChange rebuilds
                                            // them.
                                            _ProcessConfigModel.ProcessMassage = string.Join("/", ProcessWordCodeModel.ListWordCodeModels.Where(code => itemProcess.WordCode.Split(',').Contains(code.ControlName)
                                            && code.LanguageCode == Thread.CurrentThread.CurrentUICulture.Name).Select(code => code.LanguageText));
                                        }
                                        itemwo.listProcessConfigModels.Add(_ProcessConfigModel);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(Ex, global::Common.Log.LogType.DataBaseError);
            }

        }

        /// <summary>
        /// 更新当前工艺
        /// </summary>
        /// <param name="LineNo"></param>
        protected override void OnUpdateCurrentProcessDetail(string LineNo)
        {
            try
            {
                // Prepares CurrentProcessWorkOrder for a new run from the order with this line
                // number. The next batch is one past the last finished process batch, and only
                // high-mixer steps are copied, each reset to Continue and Default. If no order has
                // this line number, nothing changes.
                WorkOrderModel wom = this.listWorkOrders.Where(ln => ln.LineNo == LineNo).FirstOrDefault();
                if (wom != null)
                {
                    // The object is reused after Dispose, which clears it here before it is
                    // refilled, so steps of the previous run are not mixed in.
                    this.CurrentProcessWorkOrder.Dispose();
                    this.CurrentProcessWorkOrder.WorkOrderNo = wom.WorkOrderNo;
                    this.CurrentProcessWorkOrder.FormulaNo = wom.FormulaNo;
                    // Example: CurrentProcessBatch 3 gives CurrentBatch 4. MixerProcessEnd writes
                    // CurrentProcessBatch back after each batch, so a restart resumes after the
                    // last finished batch.
                    this.CurrentProcessWorkOrder.CurrentBatch = wom.CurrentProcessBatch + 1;
                    // Batch and FinishBatch start equal. In MixerProcessEnd, FinishBatch is the
                    // stop point and Batch decides which state value the finished order gets.
                    this.CurrentProcessWorkOrder.Batch = wom.FinishBatch;
                    this.CurrentProcessWorkOrder.FinishBatch = wom.FinishBatch;
                    this.CurrentProcessWorkOrder.LineNo = wom.LineNo;
                    /*填充下一批工艺*/
                    foreach (var itemProcess in wom.listProcessConfigModels)
                    {
                        // Steps flagged for the low mixer are left out, so the high step list and
                        // display never show them.
                        if (itemProcess.IsLowMixer)
                        {
                            //低混工艺不填充到高混工艺
                        }
                        else
                        {
                            ProcessConfigModel _ProcessConfigModel = new ProcessConfigModel();
                            _ProcessConfigModel.WorkOrderNo = itemProcess.WorkOrderNo;
                            _ProcessConfigModel.SN = itemProcess.SN;
                            _ProcessConfigModel.StepNo = itemProcess.StepNo;
                            _ProcessConfigModel.ConfigCode = itemProcess.ConfigCode;
                            _ProcessConfigModel.Type = itemProcess.Type;
                            _ProcessConfigModel.ProcessType = itemProcess.ProcessType;
                            _ProcessConfigModel.MixingTime = itemProcess.MixingTime;
                            _ProcessConfigModel.Temperature = itemProcess.Temperature;
                            _ProcessConfigModel.HighLowSpeed = itemProcess.HighLowSpeed;
                            _ProcessConfigModel.Condition = itemProcess.Condition;
                            _ProcessConfigModel.WordCode = itemProcess.WordCode;
                            _ProcessConfigModel.ProcessMassage = itemProcess.ProcessMassage;
                            // New steps start as Continue and Default. UpdateCurrentProcessStep
                            // picks only Default steps, and OnMixerProcessComplete branches on the
                            // execute value.
                            _ProcessConfigModel.ProcessExecute = SystemEnum.ProcessExecute.ProcessContinue;
                            _ProcessConfigModel.ProcessStepState = SystemEnum.ProcessStepStateEnum.Default;
                            this.CurrentProcessWorkOrder.listProcessConfigModels.Add(_ProcessConfigModel);
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(Ex, global::Common.Log.LogType.SoftWareRun);
            }
        }

        /// <summary>
        /// 更新工艺状态
        /// </summary>
        protected override void OnUpdateCurrentProcessState()
        {
            try
            {
                // Resets every step to Continue and Default, so the same step list can run again
                // for the next batch.
                foreach (var item in CurrentProcessWorkOrder.listProcessConfigModels)
                {
                    item.ProcessExecute = SystemEnum.ProcessExecute.ProcessContinue;
                    item.ProcessStepState = SystemEnum.ProcessStepStateEnum.Default;
                }
            }
            catch (Exception Ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(Ex, global::Common.Log.LogType.SoftWareRun);
            }
        }

        /// <summary>
        /// 更新当前工艺步
        /// </summary>
        protected override bool UpdateCurrentProcessStep()
        {
            // Picks the next pending step, the lowest SN still in Default state. It marks that
            // step Running, copies it into the shared CurrentProcessConfig, and returns whether a
            // step was found. It then recomputes isHighDischarge and redraws the display.
            this.arrLog = new ArrayList();
            this.arrLog.Add("更新当前要执行的工艺CurrentProcessConfig");
            global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.HighProcessLogName);
            bool result = false;
            try
            {
                if (this.CurrentProcessWorkOrder.listProcessConfigModels != null && this.CurrentProcessWorkOrder.listProcessConfigModels.Count > 0)
                {
                    // Example: SN 1 Complete, SN 2 Default and SN 3 Default select SN 2. If every
                    // step is Running or Complete, nothing is selected and the result is false.
                    var processConfigModel = this.CurrentProcessWorkOrder.listProcessConfigModels.OrderBy(sn => sn.SN).Where(ps => ps.ProcessStepState == SystemEnum.ProcessStepStateEnum.Default).FirstOrDefault();
                    if (processConfigModel != null)
                    {
                        // The step is marked Running before it is copied, so the copied
                        // ProcessStepState is Running. UpdateCurrentProcessComplete later finds
                        // this step by that state.
                        processConfigModel.ProcessStepState = SystemEnum.ProcessStepStateEnum.Running;
                        // CurrentProcessConfig is the object the station, the handlers and the log
                        // messages read as the current step, so every field the mixer needs is
                        // copied into it here.
                        this.MixerRealTimeValueNotify.CurrentProcessConfig.WorkOrderNo = processConfigModel.WorkOrderNo;
                        this.MixerRealTimeValueNotify.CurrentProcessConfig.SN = processConfigModel.SN;
                        this.MixerRealTimeValueNotify.CurrentProcessConfig.StepNo = processConfigModel.StepNo;
                        this.MixerRealTimeValueNotify.CurrentProcessConfig.ConfigCode = processConfigModel.ConfigCode;
                        this.MixerRealTimeValueNotify.CurrentProcessConfig.Type = processConfigModel.Type;
                        this.MixerRealTimeValueNotify.CurrentProcessConfig.ProcessType = processConfigModel.ProcessType;
                        this.MixerRealTimeValueNotify.CurrentProcessConfig.MixingTime = processConfigModel.MixingTime;
                        this.MixerRealTimeValueNotify.CurrentProcessConfig.Temperature = processConfigModel.Temperature;
                        this.MixerRealTimeValueNotify.CurrentProcessConfig.HighLowSpeed = processConfigModel.HighLowSpeed;
                        this.MixerRealTimeValueNotify.CurrentProcessConfig.Condition = processConfigModel.Condition;
                        this.MixerRealTimeValueNotify.CurrentProcessConfig.ProcessMassage = processConfigModel.ProcessMassage;
                        this.MixerRealTimeValueNotify.CurrentProcessConfig.ProcessExecute = processConfigModel.ProcessExecute;
                        this.MixerRealTimeValueNotify.CurrentProcessConfig.ProcessStepState = processConfigModel.ProcessStepState;
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                }
                else
                {
                    result = false;
                }

                /*判断是否启动工艺写入高混机*/
                this.IsHighDischarge();
                // If the step may be written, the plain list is shown. Otherwise the top row shows
                // the discharge-wait text until HighMixerDischargeRun writes the step.
                if(isHighDischarge)
                   this.ShowHighProcess(false);
                else
                   this.ShowHighProcess(true);
            }
            catch (Exception Ex)
            {
                result = false;
                global::Common.Log.GetIns().WriteErrorLog(Ex, global::Common.Log.LogType.SoftWareRun);
            }
            return result;
        }

        /// <summary>
        /// 执行动作完成（手动动作,校验动作）
        /// </summary>
        protected override void OnMixerProcessComplete()
        {
            // Called after the station reports a step's completion values, and branches on the
            // current step type. Feed-in steps with Continue hand over to the main or rubber call
            // logic, and with Skip they clear their queue and advance. Manual, mixing and
            // discharge steps advance only when their execute value is Default or Skip. Any other
            // combination leaves the step Running.
            try
            {
                this.arrLog = new ArrayList();
                this.arrLog.Add(string.Format("工单号{0},批次号{1}，工艺步{2},高混机动作执行完成", this.CurrentProcessWorkOrder.WorkOrderNo, this.CurrentProcessWorkOrder.CurrentBatch, this.MixerRealTimeValueNotify.CurrentProcessConfig.ProcessType));
                global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.HighProcessLogName);
                switch (this.MixerRealTimeValueNotify.CurrentProcessConfig.ProcessType)
                {
                    case SystemEnum.ProcessTypeEnum.HighRubberFeedin: //工艺2是1号高混机胶料提升机进胶排料
                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("胶料工艺执行中，开始执行胶料排料动作"));
                        global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.Debug, this.HighProcessLogName);
                        // With Continue, a rubber feed-in step does not advance here. It queues a
                        // rubber call, and the step advances later when the rubber discharge
                        // completes.
                        if (this.MixerRealTimeValueNotify.CurrentProcessConfig.ProcessExecute == SystemEnum.ProcessExecute.ProcessContinue)
                        {
                            this.arrLog = new ArrayList();
                            this.arrLog.Add(string.Format("工艺2入胶小料 启动完成，ProcessContinue，胶磅通过工艺叫料"));
                            global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.HighProcessLogName);
                            this.OnMixerRubberProcessComplete();
                        }
                        //跳过工艺 进行时间清零
                        else if (this.MixerRealTimeValueNotify.CurrentProcessConfig.ProcessExecute == SystemEnum.ProcessExecute.ProcessSkip)
                        {
                            this.arrLog = new ArrayList();
                            this.arrLog.Add(string.Format("工艺2入胶小料 启动完成，ProcessSkip，判断下一工艺"));
                            global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.HighProcessLogName);

                            // A skipped rubber step must not leave a queued call, or a later
                            // discharge could be matched to the wrong step.
                            this.RubberFeedingQueue.Clear();
                            this.OnMixerProcessUpdateProcessStateAndNextProcess();
                        }
                        break;
                    case SystemEnum.ProcessTypeEnum.HighMainFeedin://工艺1是1号高混机密炼主副胶条加料
                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("主磅工艺执行中，开始执行主磅排料动作"));
                        global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.Debug, this.HighProcessLogName);
                        //工艺继续打刻排料请求
                        if (this.MixerRealTimeValueNotify.CurrentProcessConfig.ProcessExecute == SystemEnum.ProcessExecute.ProcessContinue)
                        {
                            this.arrLog = new ArrayList();
                            this.arrLog.Add(string.Format("工艺入主副液 启动完成，ProcessContinue，主磅通过工艺叫料"));
                            global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.HighProcessLogName);
                            this.OnMixerMainProcessComplete();
                        }
                        //跳过工艺 进行时间清零
                        else if (this.MixerRealTimeValueNotify.CurrentProcessConfig.ProcessExecute == SystemEnum.ProcessExecute.ProcessSkip)
                        {
                            this.arrLog = new ArrayList();
                            this.arrLog.Add(string.Format("工艺入主副液 启动完成，ProcessSkip，判断下一工艺"));
                            global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.HighProcessLogName);
                            // A skipped main feed step clears its queued line, so the scale call
                            // is dropped before the next step is chosen.
                            this.FeedingSelectQueue.Clear();
                            this.OnMixerProcessUpdateProcessStateAndNextProcess();
                        }
                        break;
                    case SystemEnum.ProcessTypeEnum.HighManualFeedin://工艺3是1号高混机手工入小料
                    case SystemEnum.ProcessTypeEnum.HighMixed://工艺4是1号高混机混炼
                    case SystemEnum.ProcessTypeEnum.HighDischarge://工艺5是1号高混机密炼机排料                 
                        // The pause dialog's Skip sets ProcessSkip, so a skipped manual, mixing or
                        // discharge step advances through this branch.
                        if (this.MixerRealTimeValueNotify.CurrentProcessConfig.ProcessExecute == SystemEnum.ProcessExecute.ProcessDefalt || this.MixerRealTimeValueNotify.CurrentProcessConfig.ProcessExecute == SystemEnum.ProcessExecute.ProcessSkip)
                        {
                            this.arrLog = new ArrayList();
                            this.arrLog.Add(string.Format("工艺{0} 启动完成，判断下一工艺", this.MixerRealTimeValueNotify.CurrentProcessConfig.Type.ToString()));
                            global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.HighProcessLogName);
                            this.OnMixerProcessUpdateProcessStateAndNextProcess();
                        }
                        break;
                }
            }
            catch (Exception Ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(Ex, global::Common.Log.LogType.SoftWareRun);
            }
        }

        /// <summary>
        /// 更新工艺完成
        /// </summary>
        /// <returns></returns>
        protected override bool UpdateCurrentProcessComplete()
        {
            // Marks the step currently Running as Complete and redraws, so the finished step
            // leaves the display. It returns true whenever the step list is non-empty, even if no
            // step was Running.
            bool result = false;
            try
            {
                if (this.CurrentProcessWorkOrder.listProcessConfigModels != null && this.CurrentProcessWorkOrder.listProcessConfigModels.Count > 0)
                {
                    // Only the first Running step is changed. UpdateCurrentProcessStep marks one
                    // step at a time, so at most one is expected.
                    var processConfigModel = this.CurrentProcessWorkOrder.listProcessConfigModels.Where(ps => ps.ProcessStepState == SystemEnum.ProcessStepStateEnum.Running).FirstOrDefault();
                    if (processConfigModel != null)
                    {
                        processConfigModel.ProcessStepState = SystemEnum.ProcessStepStateEnum.Complete;
                    }
                    result = true;
                }
                else
                {
                    result = false;
                }
                // Passing false removes the discharge-wait text, because the step that needed it
                // has just finished.
                this.ShowHighProcess(false);
            }
            catch (Exception Ex)
            {
                result = false;
                global::Common.Log.GetIns().WriteErrorLog(Ex, global::Common.Log.LogType.SoftWareRun);
            }
            return result;
        }
        #endregion

        #region 虚方法实现 -- 工艺循环

        /// <summary>
        /// 工艺手动复归
        /// </summary>
        public override void OnMixerReset()
        {
            // Returns the high process to a clean state. It clears the start-interlock alarms,
            // resets the current order, the current step, the display rows and both call queues,
            // sends a reset to the station and closes the pause dialog. It does not set
            // HighProcessState itself; that happens in mixerStation_MixerResetComplete.
            try
            {
                this.arrLog = new ArrayList();
                this.arrLog.Add("工艺手动复归开始");
                global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.HighProcessLogName);
                // These five alarm flags are the ones IsHighProcessStart sets when a start
                // condition fails, so a reset clears any failed-start warnings.
                this.AlarmNotify.HMixerHostMotorStop = false;
                this.AlarmNotify.HMixerFeedingDoorNoOpenEnough = false;
                this.AlarmNotify.HMixerDischargeDoorNoOPenEnough = false;
                this.AlarmNotify.HMixerControlMode = false;
                this.AlarmNotify.HostCallLocal = false;
                // The order and step objects are cleared and not replaced, because the station and
                // the display keep using the same instances.
                this.CurrentProcessWorkOrder.Dispose();
                this.MixerRealTimeValueNotify.CurrentProcessConfig.Dispose();
                this.TopProcessConfig.Dispose();
                this.CenterProcessConfig.Dispose();
                this.BottomProcessConfig.Dispose();
                this.FeedingSelectQueue.Clear();
                this.RubberFeedingQueue.Clear();
                if (this.mixerStation != null)
                {
                    // Passing true is the reset variant whose completion handler, when the station
                    // reports true, clears the discharge-ready flag and sets IDLE.
                    this.mixerStation.PCControlReset(true);
                }
                // The dialog is a window, so it must be closed on its own UI thread. Invoke blocks
                // until the close has run.
                this.mixerPause.Dispatcher.Invoke(new Action(() =>
                {
                    this.mixerPause.Close();
                }));
            }
            catch (Exception Ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(Ex, global::Common.Log.LogType.SoftWareRun);
            }

        }

        /// <summary>
        /// 显示高混速度
        /// </summary>
        protected override void ShowHighMixerSpeed()
        {
            // Shows the high or low speed text only when the high mixer is under PC control and
            // running. In any other case the text is emptied, so a stale speed is not shown.
            try
            {
                if (this.MixerStateNotify.HighMixerControlMode && this.MixerStateNotify.HighMixerRunning)
                {
                    if (this.MixerStateNotify.HighMixerHighSpeed)
                        this.MixerStateNotify.HighLowSpeed = Application.Current.FindResource("W1016").ToString();
                    else
                        this.MixerStateNotify.HighLowSpeed = Application.Current.FindResource("W1017").ToString();
                }
                else
                    this.MixerStateNotify.HighLowSpeed = "";
            }
            catch (Exception Ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(Ex, global::Common.Log.LogType.SoftWareRun);
            }
        }

        /// <summary>
        /// 主磅投料完成 跳转完成事件 , 按钮叫料完成
        /// </summary>
        protected override void OnMixerMainProcessComplete()
        {
            // In remote mode, queues the first line number of strLineNo as a main-scale call if it
            // is not already queued, then checks whether the feed can go straight on to discharge.
            // An empty strLineNo or a line that is already queued does nothing, so the check is
            // not repeated for the same line.
            try
            {
                if (MachineParametersNotify.Remote)
                {
                    if (strLineNo.Length > 0)
                    {
                        if (!FeedingSelectQueue.Select(ln => ln.LineNo).Contains(strLineNo[0]))
                        {
                            FeedingSelectQueue.Add(new CallSelectModel() { LineNo = strLineNo[0] });
                            /*判断投料后是否可以直接启动下一段“排料”*/
                            MeteringCompleteDischargeJudge();
                        }
                    }

                }
            }
            catch (Exception Ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(Ex, global::Common.Log.LogType.SoftWareRun);
            }
        }

        /// <summary>
        /// 工艺执行时，本地叫料动作
        /// </summary>
        protected override void OnLocalCallA()
        {
            // Button calls from the local panel are passed to the base flow only in local mode.
            // Under PC control they are logged and ignored, because calls then come from the
            // process steps.
            try
            {
                if (!this.MixerStateNotify.HighMixerControlMode)
                {

                    this.arrLog = new ArrayList();
                    this.arrLog.Add(string.Format("当前为本控端，执行叫料流程"));
                    global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.Debug);
                    base.OnLocalCallA();
                }
                else
                {
                    this.arrLog = new ArrayList();
                    this.arrLog.Add(string.Format("当前为工控端，工控不支持按钮叫料"));
                    global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.Debug);
                }
            }
            catch (Exception Ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(Ex, global::Common.Log.LogType.SoftWareRun);
            }
        }

        /// <summary>
        /// 结束投料开始排料 , 自动叫料完成
        /// </summary>
        protected override void OnRemoteCallA()
        {
            // Remote calls are only logged here, and the base behaviour is not run.
            try
            {
                this.arrLog = new ArrayList();
                this.arrLog.Add(string.Format("当前为远端叫料，工控不支持远端叫料"));
                global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.Debug);
            }
            catch (Exception Ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(Ex, global::Common.Log.LogType.SoftWareRun);
            }
        }

        /// <summary>
        /// 主磅投料开始
        /// </summary>
        protected override void OnMainDischargeStart()
        {
            // Under PC control, the discharge start time is recorded for the process record. In
            // local mode nothing is recorded.
            try
            {
                if (this.MixerStateNotify.HighMixerControlMode)
                {
                    this.OnMixerDischargingStartTime();
                }
            }
            catch (Exception Ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(Ex, global::Common.Log.LogType.SoftWareRun);
            }
        }

        /// <summary>
        /// 本地主磅投料排料完成 跳转 到 下一工艺
        /// </summary>
        protected override void OnMainDischargingCompleteNextProcess()
        {
            // Ends a main-scale feed step under PC control by recording the discharge end time and
            // advancing to the next process step. Both other cases, PC control disabled in
            // settings or local mode, run the base behaviour.
            try
            {
                if (this.SystemSetting.UseHighMixerControl)
                {
                    if (this.MixerStateNotify.HighMixerControlMode)
                    {
                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("主磅投料完成 当前为工控端，执行工控工艺下一步"));
                        global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.Debug);
                        /*记录投料结束时间*/
                        this.OnMixerDischargingEndTime();
                        this.OnMixerProcessUpdateProcessStateAndNextProcess();
                    }
                    else
                    {
                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("主磅投料完成 当前为本控端，执行本控工艺下一步"));
                        global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.Debug);
                        base.OnMainDischargingCompleteNextProcess();
                    }
                }
                else
                {
                    this.arrLog = new ArrayList();
                    this.arrLog.Add(string.Format("主磅投料完成 当前为本控端，执行本控工艺下一步"));
                    global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.Debug);
                    base.OnMainDischargingCompleteNextProcess();
                }
            }
            catch (Exception Ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(Ex, global::Common.Log.LogType.SoftWareRun);
            }
        }

        /// <summary>
        /// 按钮叫料胶 --> 主工艺 
        /// </summary>
        protected override void OnMixerRubberProcessComplete()
        {
            // In remote mode, queues the marker "Rubber" once and continues as a remote rubber
            // call. A repeated completion while the marker is queued does nothing.
            try
            {
                if (MachineParametersNotify.Remote)
                {
                    //远程移动光标位置应该是LineNo为Rubber
                    if (!RubberFeedingQueue.Select(ln => ln.LineNo).Contains("Rubber"))
                    {
                        RubberFeedingQueue.Add(new CallSelectModel() { LineNo = "Rubber" });
                        // The marker is already queued at this point, so
                        // OnRubberRemoteCallComplete skips its own add and goes on to the
                        // discharge check.
                        this.OnRubberRemoteCallComplete();
                    }
                }
            }
            catch (Exception Ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(Ex, global::Common.Log.LogType.SoftWareRun);
            }
        }

        /// <summary>
        /// 主磅切手动完成
        /// 执行动作完成（手动动作） , 对应胶工艺2上料斗完成
        /// </summary>
        protected override void OnRubberRemoteManualComplete()
        {
            // Under PC control, a switch of the rubber scale to manual counts as completion of the
            // current step and advances the process. In local mode the base behaviour runs.
            if (this.MixerStateNotify.HighMixerControlMode)
            {
                this.arrLog = new ArrayList();
                this.arrLog.Add(string.Format("胶料秤切手动, 当前为工控端，执行工控工艺下一步"));
                global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.Debug);
                this.OnMixerProcessUpdateProcessStateAndNextProcess();
            }
            else
            {
                base.OnRubberRemoteManualComplete();
            }
        }

        /// <summary>
        /// 按钮叫料 胶投料完成
        /// </summary>
        protected override void OnRubberLocalCallComplete()
        {
            // Starts the rubber discharge at once when the current high step is a rubber feed-in
            // step and a section is waiting in MiddleDischarge. The "Rubber" marker prevents a
            // second start. For any other step type it returns without change.
            try
            {
                /*如果工艺当前是胶工艺，且胶磅投料完成，工艺无需等待，接着执行*/
                if (this.MixerRealTimeValueNotify.CurrentProcessConfig.ProcessType != SystemEnum.ProcessTypeEnum.HighRubberFeedin)
                    return;
                // Example: sections in states Complete and MiddleDischarge qualify. Sections
                // without MiddleDischarge leave the queue and the discharge untouched.
                if (this.CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.sectionFormulaState == SystemEnum.SectionFormulaEnum.MiddleDischarge).Count() > 0)
                {
                    var currentMeterState = this.CurrentRubberWorkOrder.listRubberSectionFormulas.Where(meterState => meterState.sectionFormulaState == SystemEnum.SectionFormulaEnum.MiddleDischarge).FirstOrDefault();
                    if (currentMeterState != null)
                    {
                        if (!RubberFeedingQueue.Select(ln => ln.LineNo).Contains("Rubber"))
                        {
                            RubberFeedingQueue.Add(new CallSelectModel() { LineNo = "Rubber" });
                            this.OnRubberDischargeRun();
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(Ex, global::Common.Log.LogType.SoftWareRun);
            }
        }

        /// <summary>
        /// 远程叫料 胶投料完成
        /// 执行动作完成（自动动作）
        /// </summary>
        protected override void OnRubberRemoteCallComplete()
        {
            // Queues the "Rubber" marker if absent. It then discharges the waiting rubber section
            // only if the current step is a rubber feed-in step and the section's batch and
            // section number match the process batch and the step number.
            try
            {
                if (!RubberFeedingQueue.Select(ln => ln.LineNo).Contains("Rubber"))
                {
                    RubberFeedingQueue.Add(new CallSelectModel() { LineNo = "Rubber" });
                }

                //排料完成之后，工艺正在等待，并且段号和工艺段号相同进行下一工艺
                //工艺中进行自动循环工艺配置方式：工艺需依赖当前段排料完成后工艺等待排料，自动到下一段批次才可以进行下一工艺
                //工艺是胶工艺,工艺1未排料完成,工艺2才可进行

                if (this.MixerRealTimeValueNotify.CurrentProcessConfig.ProcessType == SystemEnum.ProcessTypeEnum.HighRubberFeedin)
                {
                    if (this.CurrentRubberWorkOrder.listRubberSectionFormulas.Where(sms => sms.sectionFormulaState == SystemEnum.SectionFormulaEnum.MiddleDischarge).Count() > 0)
                    {
                        var currentMeterState = this.CurrentRubberWorkOrder.listRubberSectionFormulas.Where(meterState => meterState.sectionFormulaState == SystemEnum.SectionFormulaEnum.MiddleDischarge).FirstOrDefault();
                        if (currentMeterState != null)
                        {
                            this.arrLog = new ArrayList();
                            this.arrLog.Add(string.Format("胶料当前批次:{0},工艺当前批次：{1}", currentMeterState.CurrentBatch, this.CurrentProcessWorkOrder.CurrentBatch));
                            this.arrLog.Add(string.Format("胶料当前段:{0},工艺当前段：{1}", currentMeterState.Section, this.MixerRealTimeValueNotify.CurrentProcessConfig.StepNo));
                            global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.Debug, "process");
                            this.arrLog = new ArrayList();
                            this.arrLog.Add("主磅当前为远端叫料");
                            // This log entry is written under the rubber scale's type name as its
                            // log name, apart from the high process log.
                            global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.Debug, this.RubberScaleParam.ScaleType.ToString());
                            // Example: a section in batch 4 and section 2 is discharged when the
                            // process runs batch 4 and the current step number is 2. If the
                            // process runs batch 3, it waits for a later call.
                            if (this.CurrentProcessWorkOrder.CurrentBatch == currentMeterState.CurrentBatch
                                && this.MixerRealTimeValueNotify.CurrentProcessConfig.StepNo == currentMeterState.Section)
                            {
                                this.OnRubberDischargeRun();
                            }
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(Ex, global::Common.Log.LogType.SoftWareRun);
            }
        }

        /// <summary>
        /// 胶料途中投料出料开始
        /// 本地中途排料
        /// </summary>
        protected override void OnRubberMiddleDischargeStart()
        {
            try
            {
                // Under PC control, the discharge start time of a mid-step rubber feed is
                // recorded. In local mode nothing is recorded.
                if (this.MixerStateNotify.HighMixerControlMode)
                {
                    this.OnMixerDischargingStartTime();
                }
            }
            catch (Exception Ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(Ex, global::Common.Log.LogType.SoftWareRun);
            }
        }

        /// <summary>
        /// 胶料途中投料投料完成
        /// </summary>
        protected override void OnRubberLocalMiddleDischargeComplete()
        {
            // Only the base behaviour runs. A locally triggered mid-step discharge does not
            // advance the high process here, whereas the remote variant below does.
            base.OnRubberLocalMiddleDischargeComplete();
        }

        /// <summary>
        /// 自动中途叫料出料完成 跳转下一工艺 排料完成
        /// </summary>
        protected override void OnRubberRemoteMiddleDischargeComplete()
        {
            // Mirrors OnMainDischargingCompleteNextProcess for rubber. Under PC control with PC
            // control enabled, it records the end time and advances the step. Otherwise the base
            // behaviour runs.
            try
            {
                if (this.SystemSetting.UseHighMixerControl)
                {
                    if (this.MixerStateNotify.HighMixerControlMode)
                    {
                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("胶投料完成 当前为工控端，执行工控工艺下一步"));
                        global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.Debug, this.HighProcessLogName);
                        /*记录投料结束时间*/
                        this.OnMixerDischargingEndTime();
                        this.OnMixerProcessUpdateProcessStateAndNextProcess();
                    }
                    else
                        base.OnRubberRemoteMiddleDischargeComplete();
                }
                else
                    base.OnRubberRemoteMiddleDischargeComplete();
            }
            catch (Exception Ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(Ex, global::Common.Log.LogType.SoftWareRun);
            }
        }

        /// <summary>
        ///  PLC连接状态触发事件
        /// </summary>
        /// <param name="isConnection"></param>
        protected override void OnPLCStateChange(bool isConnection)
        {
            try
            {
                // The base handling runs first. The button is then switched between the error look
                // and the last stored state.
                base.OnPLCStateChange(isConnection);
                if (isConnection)
                {
                    // On reconnect, only a button in the Error state is restored. Assigning the
                    // property to itself replays the setter with the stored value. For example,
                    // after startup the stored IDLE turns the disabled error button into the
                    // enabled IDLE button and sets HighProcessRunningState to IDLE.
                    if (this.HighProcessRunningState == SystemEnum.RunningState.Error)
                    {
                            this.HighProcessState = this.HighProcessState;                   
                    }
                }
                else
                {
                    // On disconnect, the button shows the error look and is disabled, but the
                    // backing field keeps its state, so the reconnect path above can restore it.
                    // If there is no button, neither path changes anything.
                    if (this.HighProcessRunningState != SystemEnum.RunningState.Error)
                    {
                        if (this.btnHMProcess != null)
                        {
                            this.btnHMProcess.Dispatcher.Invoke(new Action(() =>
                            {
                                this.HighRunButtonAttribute.TitleName = Application.Current.FindResource("W0514").ToString();
                                this.HighRunButtonAttribute.Background = ErrorBackgroundColor;
                                this.HighRunButtonAttribute.Foreground = ErrorForegroundColor;
                                this.HighRunButtonAttribute.Enable = false;
                                this.HighProcessRunningState = SystemEnum.RunningState.Error;
                            }));
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(Ex, global::Common.Log.LogType.SoftWareRun);
            }

        }
        #endregion

        #region Plc通信状态处理事件
            /// <summary>
            /// Besides storing the pause flag in the base class, this pushes it to the station's
            /// pause monitor device whenever the station exists.
            /// </summary>
            protected override bool HighMixerPause
            {
                get
                {
                    return base.HighMixerPause;
                }
                set
                {
                    base.HighMixerPause = value;
                    if (this.mixerStation != null)
                    {
                        this.mixerStation.IMonitorDevicePause.DeviceValue = value;
                    }
                }
            }


            /// <summary>
            /// The low-mixer counterpart. The flag reaches the machine only if a derived class has
            /// created mixerLowStation.
            /// </summary>
            protected override bool LowMixerPause
            {
                get
                {
                    return base.LowMixerPause;
                }
                set
                {
                    base.LowMixerPause = value;
                    if (this.mixerLowStation != null)
                    {
                        this.mixerLowStation.IMonitorDeviceLowPause.DeviceValue = value;
                    }
                }
            }
        #endregion
        #region Click事件

        /// <summary>
        /// 工艺启动事件
        /// 工艺启动
        /// 工艺暂停
        /// 工艺取消->复归
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void btnHMProcess_Click(object sender, RoutedEventArgs e)
        {
            // Acts only while MState is RUNNING, which OnPLCRunning sets. In IDLE, it checks
            // interlocks and starts the process. In Ready, which is left behind by a failed check,
            // it clears the warnings and returns to IDLE. In RUNNING, it opens the chart. Other
            // states ignore the click.
            try
            {
                this.arrLog = new ArrayList();
                this.arrLog.Add(string.Format("点击高混机启动按钮"));
                global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.HighProcessLogName);
                if (this.MState == SystemEnum.RunningState.RUNNING)
                {
                    switch (this.HighProcessRunningState)
                    {
                        case SystemEnum.RunningState.IDLE:
                            // Ready is shown before the interlock check. If the check fails, the
                            // button stays in Ready, and the next click clears the warnings.
                            this.HighProcessState = SystemEnum.RunningState.Ready;
                            if (this.IsHighProcessStart())
                            {
                                // Must run before DeletePossibleProcessRemains, because it
                                // computes the CurrentBatch that the deletion uses.
                                this.OnUpdateCurrentProcessDetail(this.listWorkOrders[0].LineNo);
                                //工作前准备
                                this.arrLog = new ArrayList();
                                this.arrLog.Add(string.Format("工单工艺状态初始化"));
                                global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.HighProcessLogName);
                                // Resets the step states of the freshly copied steps, so every
                                // step is Default before the first one is picked.
                                this.OnUpdateCurrentProcessState();
                                // The deletion runs in the background for this order and batch,
                                // and the process start below does not wait for it.
                                this.DeletePossibleProcessRemains(this.CurrentProcessWorkOrder.WorkOrderNo, this.CurrentProcessWorkOrder.CurrentBatch);

                                /*工艺开始*/
                                this.arrLog = new ArrayList();
                                this.arrLog.Add(string.Format("高混工艺启动开始"));
                                global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.HighProcessLogName);
                                // RUNNING is set before the first step is written, so the sampling
                                // loop, the pause handler and HighMixerDischargeRun already see
                                // the running state when the station reports back.
                                this.HighProcessState = SystemEnum.RunningState.RUNNING;
                                this.ProcessRunStart();
                            }

                            break;
                        case SystemEnum.RunningState.Ready:
                            this.AlarmNotify.HMixerHostMotorStop = false;
                            this.AlarmNotify.HMixerFeedingDoorNoOpenEnough = false;
                            this.AlarmNotify.HMixerDischargeDoorNoOPenEnough = false;
                            this.AlarmNotify.HMixerControlMode = false;
                            this.AlarmNotify.HostCallLocal = false;
                            this.HighProcessState = SystemEnum.RunningState.IDLE;
                            break;
                        case SystemEnum.RunningState.RUNNING:
                            try
                            {
                                // The chart is a window, so ChartRun and Show are invoked on its
                                // own UI thread.
                                this.highMixerChart.Dispatcher.Invoke(new Action(() =>
                                {
                                    this.highMixerChart.ChartRun();
                                    this.highMixerChart.Show();
                                }));
                            }
                            catch (Exception Ex)
                            {
                                global::Common.Log.GetIns().WriteErrorLog(Ex, global::Common.Log.LogType.SoftWareRun);
                            }
                            break;
                        case SystemEnum.RunningState.Pause:
                            break;
                        case SystemEnum.RunningState.MANUAL:
                            break;
                        case SystemEnum.RunningState.Error:
                            break;
                    }
                }

            }
            catch (Exception Ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(Ex, global::Common.Log.LogType.SoftWareRun);
            }
        }
        #endregion

        #region 处理高混机通信事件
        /// <summary>
        /// 工艺启动流程
        /// </summary>
        protected void ProcessRunStart()
        {
            try
            {
                this.arrLog = new ArrayList();
                this.arrLog.Add(string.Format("高混机初始化完成"));
                global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.HighProcessLogName);
                // The first step is selected and written to the station. The station then raises
                // MixerProcessWriteComplete, which continues the chain. With no pending step,
                // nothing is written.
                if (this.UpdateCurrentProcessStep())
                {
                    if (this.mixerStation != null)
                    {
                        this.mixerStation.ProcessWrite();
                    }
                }
            }
            catch (Exception Ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(Ex, global::Common.Log.LogType.SoftWareRun);
            }
        }

        #region 处理工艺通信

        /// <summary>
        /// 写入工艺参数完成，读取工艺参数
        /// </summary>
        /// <param name="HighProcessTypeEnum"></param>
        protected void mixerStation_MixerProcessWriteComplete(SystemEnum.HighProcessTypeEnum HighProcessTypeEnum)
        {
            // After the station has written a step, this stores its start parameters and asks the
            // station to start it. For a high discharge step that was waiting, the PLC's
            // discharge-ready flag is cleared first. Any type other than HighProcess uses the low
            // order, the low step and the low station.
            try
            {
                if (HighProcessTypeEnum == SystemEnum.HighProcessTypeEnum.HighProcess)
                {
                    this.arrLog = new ArrayList();
                    this.arrLog.Add(string.Format("{0},{1}:高混机参数及命令写入完成", this.MixerRealTimeValueNotify.CurrentProcessConfig.Type, this.MixerRealTimeValueNotify.CurrentProcessConfig.ProcessMassage));
                    global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.HighProcessLogName);
                    this.arrLog = new ArrayList();
                    this.arrLog.Add(string.Format("保存工艺开始时间"));
                    global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.HighProcessLogName);
                    // The start parameters are recorded before the start command, so they describe
                    // the step as it was sent.
                    this.OnMixerProcessStartParameter(HighProcessTypeEnum, this.CurrentProcessWorkOrder, this.MixerRealTimeValueNotify.CurrentProcessConfig);
                    if (this.mixerStation != null)
                    {
                        // This combination occurs when a discharge step was held back by
                        // HighDischargeReadyFlagWrite(true) and is now written by
                        // HighMixerDischargeRun. Clearing the flag first ends the waiting state on
                        // the PLC side.
                        if (this.MixerRealTimeValueNotify.CurrentProcessConfig.ProcessType == SystemEnum.ProcessTypeEnum.HighDischarge
                            && this.AlarmNotify.HWaitDischarge == true)
                        {
                            //这里等待排料时高混排料可以下发
                            //高混写排料等待开始，并且 PLC 复位高混排料工艺等待排料标志
                            this.mixerStation.HighDischargeReadyFlagWrite(false);

                        }
                        this.mixerStation.ProcessStart();
                    }
                }
                else
                {
                    this.arrLog = new ArrayList();
                    this.arrLog.Add(string.Format("{0},{1}:低混机参数及命令写入完成", this.MixerRealTimeValueNotify.CurrentLowProcessConfig.Type, this.MixerRealTimeValueNotify.CurrentLowProcessConfig.ProcessMassage));
                    global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.LowProcessLogName);
                    this.arrLog = new ArrayList();
                    this.arrLog.Add(string.Format("保存工艺开始时间"));
                    global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.LowProcessLogName);
                    this.OnMixerProcessStartParameter(HighProcessTypeEnum, this.CurrentLowProcessWorkOrder, this.MixerRealTimeValueNotify.CurrentLowProcessConfig);
                    if (this.mixerLowStation != null)
                    {
                        this.mixerLowStation.ProcessStart();
                    }
                }
            }
            catch (Exception Ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(Ex, global::Common.Log.LogType.SoftWareRun);
            }
        }

        /// <summary>
        /// 启动完成
        /// </summary>
        /// <param name="HighProcessTypeEnum"></param>
        protected void mixerStation_MixerProcessStartComplete(SystemEnum.HighProcessTypeEnum HighProcessTypeEnum)
        {
            // Once a step has started, this asks the station for its completion parameters, which
            // arrive through ProcessCompleteParameter.
            try
            {
                if (HighProcessTypeEnum == SystemEnum.HighProcessTypeEnum.HighProcess)
                {
                    if (this.mixerStation != null)
                    {
                        this.mixerStation.GetProcessCompleteParameter();
                    }
                }
                else
                {
                    if (this.mixerLowStation != null)
                    {
                        this.mixerLowStation.GetProcessCompleteParameter();
                    }
                }
            }
            catch (Exception Ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(Ex, global::Common.Log.LogType.SoftWareRun);
            }
        }

        /// <summary>
        /// 获取工艺参数
        /// </summary>
        /// <param name="HighProcessTypeEnum"></param>
        /// <param name="ProcessConfigModel"></param>
        protected void mixerStation_ProcessCompleteParameter(SystemEnum.HighProcessTypeEnum HighProcessTypeEnum, ProcessConfigModel ProcessConfigModel)
        {
            // Receives the values the station reports for a finished step. It records them as
            // actual values, logs them, and advances the high process through
            // OnMixerProcessComplete. On the low side, only LowMixed and LowDischarge steps with
            // Default or Skip advance the low process.
            try
            {
                if (HighProcessTypeEnum == SystemEnum.HighProcessTypeEnum.HighProcess)
                {
                    this.arrLog = new ArrayList();
                    this.arrLog.Add(string.Format("保存工艺结束时间"));
                    global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.HighProcessLogName);
                    // The completion record is written before the step advances, so it carries the
                    // batch and SN of the step that finished.
                    this.OnMixerProcessCompleteParameter(HighProcessTypeEnum, ProcessConfigModel);
                    this.arrLog = new ArrayList();
                    this.arrLog.Add("混合类型：" + (HighProcessTypeEnum == SystemEnum.HighProcessTypeEnum.HighProcess ? "高混" : "低混"));
                    this.arrLog.Add("工单号：" + ProcessConfigModel.WorkOrderNo);
                    this.arrLog.Add("批次：" + ProcessConfigModel.Batch);
                    this.arrLog.Add("顺序：" + ProcessConfigModel.SN);
                    this.arrLog.Add("歩序：" + ProcessConfigModel.Type);
                    this.arrLog.Add("时间：" + ProcessConfigModel.MixingTime);
                    this.arrLog.Add("温度：" + ProcessConfigModel.Temperature);
                    this.arrLog.Add("速度：" + ProcessConfigModel.HighLowSpeed);
                    this.arrLog.Add("电流：" + ProcessConfigModel.Current);
                    this.arrLog.Add("完成条件：" + ProcessConfigModel.Condition);
                    global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.HighProcessLogName);
                    this.OnMixerProcessComplete();
                }
                else
                {
                    this.arrLog = new ArrayList();
                    this.arrLog.Add(string.Format("保存工艺结束时间"));
                    global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.LowProcessLogName);
                    this.OnMixerProcessCompleteParameter(HighProcessTypeEnum, ProcessConfigModel);
                    this.arrLog = new ArrayList();
                    this.arrLog.Add("混合类型：" + (HighProcessTypeEnum == SystemEnum.HighProcessTypeEnum.HighProcess ? "高混" : "低混"));
                    this.arrLog.Add("工单号：" + ProcessConfigModel.WorkOrderNo);
                    this.arrLog.Add("批次：" + ProcessConfigModel.Batch);
                    this.arrLog.Add("顺序：" + ProcessConfigModel.SN);
                    this.arrLog.Add("歩序：" + ProcessConfigModel.Type);
                    this.arrLog.Add("时间：" + ProcessConfigModel.MixingTime);
                    this.arrLog.Add("温度：" + ProcessConfigModel.Temperature);
                    this.arrLog.Add("电流：" + ProcessConfigModel.Current);
                    this.arrLog.Add("完成条件：" + ProcessConfigModel.Condition);
                    global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.LowProcessLogName);
                    // Any other low step type, or any other execute value, leaves the low step in
                    // place here.
                    switch (this.MixerRealTimeValueNotify.CurrentLowProcessConfig.ProcessType)
                    {
                        case SystemEnum.ProcessTypeEnum.LowMixed://工艺21是二号混炼机
                        case SystemEnum.ProcessTypeEnum.LowDischarge://工艺22是二号混炼机排料
                            if (this.MixerRealTimeValueNotify.CurrentLowProcessConfig.ProcessExecute == SystemEnum.ProcessExecute.ProcessDefalt || this.MixerRealTimeValueNotify.CurrentLowProcessConfig.ProcessExecute == SystemEnum.ProcessExecute.ProcessSkip)
                            {
                                this.arrLog = new ArrayList();
                                this.arrLog.Add(string.Format("工艺{0} 启动完成，判断下一工艺", this.MixerRealTimeValueNotify.CurrentLowProcessConfig.ProcessType.ToString()));
                                global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.LowProcessLogName);
                                this.OnLowMixerProcessUpdateProcessStateAndNextProcess();
                            }
                            break;
                        default:
                            break;
                    }

                }
            }
            catch (Exception Ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(Ex, global::Common.Log.LogType.SoftWareRun);
            }
        }

        /// <summary>
        /// 手动复归完成
        /// </summary>
        /// <param name="HighProcessTypeEnum"></param>
        protected void mixerStation_MixerResetComplete(SystemEnum.HighProcessTypeEnum HighProcessTypeEnum, bool boolMixerReset)
        {
            // With true, the reset ends the run: the high side clears the PLC discharge-ready flag
            // and becomes IDLE, and the low side becomes IDLE. With false, which is the cancel
            // path from the pause dialogs, the station is asked to initialize without the end
            // flag. The low side does that in both of its branches, and only the log text differs.
            try
            {
                if (HighProcessTypeEnum == SystemEnum.HighProcessTypeEnum.HighProcess)
                {
                    if (boolMixerReset)
                    {
                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("高混复归完成"));
                        global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.HighProcessLogName);
                        if (this.mixerStation != null)
                        {
                            //高混机复位时，将PLC排料等待标志写为false
                            this.mixerStation.HighDischargeReadyFlagWrite(false);
                        }
                        //工作完成
                        this.HighProcessState = SystemEnum.RunningState.IDLE;
                    }
                    else
                    {
                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("工艺暂停取消，复归执行完成，工艺结束初始化执行开始"));
                        global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.HighProcessLogName);
                        if (this.mixerStation != null)
                        {
                            // Initializing with false leads to MixerProcessInitializeComplete with
                            // false. The high side then still runs MixerProcessEnd for the batch.
                            this.mixerStation.ProcessInitialize(false);
                        }
                    }
                }
                else
                {
                    if (boolMixerReset)
                    {
                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("低混复归完成"));
                        global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.LowProcessLogName);
                        //工作完成
                        this.LowProcessState = SystemEnum.RunningState.IDLE;
                    }
                    else
                    {
                        if (this.isLowMixerProcessStart)//高混新批次排料，低混工艺执行完毕后，复归过后进行开始工艺，结束工艺重新开始
                        {
                            this.arrLog = new ArrayList();
                            this.arrLog.Add(string.Format("高混新批次排料，低混复归执行完成，工艺结束初始化执行开始"));
                            global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.LowProcessLogName);
                            if (this.mixerLowStation != null)
                            {
                                this.mixerLowStation.ProcessInitialize(false);
                            }
                        }
                        else
                        {
                            this.arrLog = new ArrayList();
                            this.arrLog.Add(string.Format("工艺暂停取消，复归执行完成，工艺结束初始化执行开始"));
                            global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.LowProcessLogName);
                            if (this.mixerLowStation != null)
                            {
                                this.mixerLowStation.ProcessInitialize(false);
                            }
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(Ex, global::Common.Log.LogType.SoftWareRun);
            }
        }

        /// <summary>
        /// 工艺初始化执行完成
        /// </summary>
        /// <param name="HighProcessTypeEnum"></param>
        /// <param name="isExecuteProcessEnd">是否为工艺结束正常执行完毕</param>
        protected void mixerStation_MixerProcessInitializeComplete(SystemEnum.HighProcessTypeEnum HighProcessTypeEnum, bool isExecuteProcessEnd)
        {
            try
            {
                // On the high side, a normal end of a batch whose last step was a discharge, with
                // low-mixer control enabled, first prepares the next low batch and cancels the low
                // process. Both a normal end and a cancel then run MixerProcessEnd.
                if (HighProcessTypeEnum == SystemEnum.HighProcessTypeEnum.HighProcess)
                {
                    if (isExecuteProcessEnd)
                    {
                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("高混工艺结束，初始化执行完成"));
                        global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.HighProcessLogName);

                        if (SystemSetting.UseLowMixerControl && MixerRealTimeValueNotify.CurrentProcessConfig.ProcessType == SystemEnum.ProcessTypeEnum.HighDischarge)
                        {
                            // Set before the low cancel, so the low reset and initialize handlers
                            // that follow take the new-low-batch path.
                            isLowMixerProcessStart = true;
                            /*填充下一批低混工艺*/
                            OnUpdateCurrentLowProcessDetail();
                            /*复归低混机之后开始开始低混开始工艺，重新进行低混新批次工艺*/
                            this.arrLog = new ArrayList();
                            this.arrLog.Add(string.Format("高混排料批次:{0}，低混复归执行开始", this.CurrentProcessWorkOrder.CurrentBatch));
                            global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.HighProcessLogName);
                            // The low cancel leads, through the low reset and initialize events,
                            // to the isLowMixerProcessStart branch below, which starts the low
                            // mixer on the new batch.
                            LowMixerProcessCancel();
                        }
                    }
                    else
                    {
                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("高混工艺暂停取消，复归执行完成，工艺初始化执行完成"));
                        global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.HighProcessLogName);
                    }
                    this.MixerProcessEnd();
                }
                else
                {

                    // On the low side, a normal end clears the low order and step and lets a
                    // waiting high discharge proceed. An initialize that follows the new-batch
                    // cancel restarts the low process, from scratch when no low formula is loaded
                    // and as the next batch otherwise.
                    if (isExecuteProcessEnd)
                    {
                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("高混工艺结束，初始化执行完成"));
                        global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.LowProcessLogName);
                        this.CurrentLowProcessWorkOrder.Dispose();
                        this.MixerRealTimeValueNotify.CurrentLowProcessConfig.Dispose();
                        // Passing true tells HighMixerDischargeRun that the low process ended. It
                        // then either writes the waiting high discharge or resets the low mixer
                        // when the high mixer is not running.
                        this.HighMixerDischargeRun(true);
                    }
                    else
                    {
                        if (isLowMixerProcessStart)//高混新批次排料，低混工艺执行完毕后，复归过后进行开始工艺，结束工艺重新开始
                        {
                            this.arrLog = new ArrayList();
                            this.arrLog.Add(string.Format("高混新批次排料，低混复归执行完成"));
                            global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.LowProcessLogName);
                            // Cleared first, so a later cancel from the low pause dialog takes the
                            // plain cancel branch.
                            isLowMixerProcessStart = false;
                            // A blank low formula means the low mixer had no order, so it is
                            // started as a new run rather than as the next batch.
                            if (string.IsNullOrWhiteSpace(this.CurrentLowProcessWorkOrder.FormulaNo))
                            {
                                this.arrLog = new ArrayList();
                                this.arrLog.Add(string.Format("低混为空，低混工艺重新开始"));
                                global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.LowProcessLogName);
                                /*低混为空，工艺重新开始*/
                                this.LowMixerProcessStart(true);
                            }
                            else
                            {
                                this.arrLog = new ArrayList();
                                this.arrLog.Add(string.Format("低混不为空，低混工艺新批次开始"));
                                global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.LowProcessLogName);
                                /*更新当前要执行的低混工艺批次*/
                                OnUpdateCurrentLowProcessState();
                                /*低混不为空，工艺下一批次开始*/
                                this.LowMixerProcessStart(false);
                            }
                        }
                        else
                        {
                            this.arrLog = new ArrayList();
                            this.arrLog.Add(string.Format("工艺暂停取消，复归执行完成，工艺初始化执行完成"));
                            global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.LowProcessLogName);
                            this.CurrentLowProcessWorkOrder.Dispose();
                            this.MixerRealTimeValueNotify.CurrentLowProcessConfig.Dispose();
                            this.HighMixerDischargeRun(true);
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(Ex, global::Common.Log.LogType.SoftWareRun);
            }
        }

        /// <summary>
        /// 工艺继续执行完成
        /// </summary>
        /// <param name="HighProcessTypeEnum"></param>
        protected void mixerStation_MixerProcessContinueComplete(SystemEnum.HighProcessTypeEnum HighProcessTypeEnum)
        {
            // The continue result is only logged. The step keeps running and finishes through the
            // normal completion events.
            try
            {
                if (HighProcessTypeEnum == SystemEnum.HighProcessTypeEnum.HighProcess)
                {
                    this.arrLog = new ArrayList();
                    this.arrLog.Add(string.Format("工艺继续执行完成"));
                    global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.HighProcessLogName);
                }
                else
                {
                    this.arrLog = new ArrayList();
                    this.arrLog.Add(string.Format("工艺继续执行完成"));
                    global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.LowProcessLogName);
                }
            }
            catch (Exception Ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(Ex, global::Common.Log.LogType.SoftWareRun);
            }
        }

        /// <summary>
        /// 工艺跳过(取消)执行完成
        /// </summary>
        /// <param name="HighProcessTypeEnum"></param>
        protected void mixerStation_MixerProcessCancelComplete(SystemEnum.HighProcessTypeEnum HighProcessTypeEnum)
        {
            // The skip or cancel result is only logged here. Any advance happens through the
            // completion events.
            try
            {
                if (HighProcessTypeEnum == SystemEnum.HighProcessTypeEnum.HighProcess)
                {
                    this.arrLog = new ArrayList();
                    this.arrLog.Add(string.Format("工艺跳过(取消)执行完成"));
                    global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.HighProcessLogName);
                }
                else
                {
                    this.arrLog = new ArrayList();
                    this.arrLog.Add(string.Format("工艺跳过(取消)执行完成"));
                    global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.LowProcessLogName);
                }
            }
            catch (Exception Ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(Ex, global::Common.Log.LogType.SoftWareRun);
            }
        }

        /// <summary>
        /// 工艺暂停执行完成
        /// </summary>
        /// <param name="HighProcessTypeEnum"></param>
        protected void mixerStation_MixerProcessPauseComplete(SystemEnum.HighProcessTypeEnum HighProcessTypeEnum)
        {
            try
            {
                // The pause dialog is shown only while the process is RUNNING, so a pause reported
                // during IDLE or Ready shows no dialog.
                if (HighProcessTypeEnum == SystemEnum.HighProcessTypeEnum.HighProcess)
                {
                    this.arrLog = new ArrayList();
                    this.arrLog.Add(string.Format("工艺暂停"));
                    global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.HighProcessLogName);
                    if (this.HighProcessState == SystemEnum.RunningState.RUNNING)
                    {
                        // Show is invoked on the dialog's own UI thread, because this handler may
                        // be called from the station's thread.
                        this.mixerPause.Dispatcher.Invoke(new Action(() =>
                        {
                            this.mixerPause.Show();
                        }));
                    }
                }
                else
                {
                    this.arrLog = new ArrayList();
                    this.arrLog.Add(string.Format("工艺暂停"));
                    global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.LowProcessLogName);
                    if (this.LowProcessState == SystemEnum.RunningState.RUNNING)
                    {
                        this.mixerLowPause.Dispatcher.Invoke(new Action(() =>
                        {
                            this.mixerLowPause.Show();
                        }));
                    }
                }
            }
            catch (Exception Ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(Ex, global::Common.Log.LogType.SoftWareRun);
            }
        }
        #endregion

        #region 处理工艺暂停界面交互
        /// <summary>
        /// 工艺继续执行
        /// </summary>
        /// <param name="EventArgs"></param>
        /// <returns></returns>
        protected bool mixerPause_Continue(object EventArgs)
        {
            // The dialog passes its process type boxed as an object. Any other argument type fails
            // the cast, is logged, and returns false. The request is sent only under PC control.
            // It returns true once the request is issued, or when no station exists.
            try
            {
                SystemEnum.HighProcessTypeEnum processTypeEnum = (SystemEnum.HighProcessTypeEnum)EventArgs;

                if (processTypeEnum == SystemEnum.HighProcessTypeEnum.HighProcess)
                {
                    // The low branch checks the high mixer's control mode as well, so both dialogs
                    // need PC control of the high mixer.
                    if (this.MixerStateNotify.HighMixerControlMode)
                    {
                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("工艺继续执行开始"));
                        global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.HighProcessLogName);
                        // The execute value is set before the station call, so completion handlers
                        // that read it already see Continue.
                        this.MixerRealTimeValueNotify.CurrentProcessConfig.ProcessExecute = SystemEnum.ProcessExecute.ProcessContinue;
                        if (this.mixerStation != null)
                        {
                            this.mixerStation.ProcessContinue();
                        }
                        return true;
                    }
                    else
                    {
                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("继续工艺必须在工控状态下，本空状态下无法继续工艺"));
                        global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.HighProcessLogName);
                        return false;
                    }
                }
                else
                {
                    if (this.MixerStateNotify.HighMixerControlMode)
                    {
                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("工艺继续执行开始"));
                        global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.LowProcessLogName);
                        this.MixerRealTimeValueNotify.CurrentLowProcessConfig.ProcessExecute = SystemEnum.ProcessExecute.ProcessContinue;
                        if (this.mixerLowStation != null)
                        {
                            this.mixerLowStation.ProcessContinue();
                        }
                        return true;
                    }
                    else
                    {
                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("继续工艺必须在工控状态下，本控状态下无法继续工艺"));
                        global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.LowProcessLogName);
                        return false;
                    }
                }
            }
            catch (Exception Ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(Ex, global::Common.Log.LogType.SoftWareRun);
                return false;
            }

        }

        /// <summary>
        /// 工艺跳过
        /// </summary>
        /// <param name="EventArgs"></param>
        protected bool mixerPause_Skip(object EventArgs)
        {
            try
            {

                // Same structure as Continue. Setting ProcessSkip makes OnMixerProcessComplete
                // advance the step when its completion arrives, and the station is told to cancel
                // the running step.
                SystemEnum.HighProcessTypeEnum processTypeEnum = (SystemEnum.HighProcessTypeEnum)EventArgs;

                if (processTypeEnum == SystemEnum.HighProcessTypeEnum.HighProcess)
                {
                    if (this.MixerStateNotify.HighMixerControlMode)
                    {
                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("密炼机工艺跳过"));
                        global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.HighProcessLogName);
                        // The value has to be in place before the completion event, because
                        // OnMixerProcessComplete advances only on Default or Skip and treats
                        // feed-in Skips by clearing their queues.
                        this.MixerRealTimeValueNotify.CurrentProcessConfig.ProcessExecute = SystemEnum.ProcessExecute.ProcessSkip;
                        if (this.mixerStation != null)
                        {
                            this.mixerStation.ProcessCancel();
                        }
                        return true;
                    }
                    else
                    {
                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("跳过工艺必须在工控状态下，本空状态下无法跳过工艺"));
                        global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.HighProcessLogName);
                        return false;
                    }
                }
                else
                {
                    if (this.MixerStateNotify.HighMixerControlMode)
                    {
                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("密炼机工艺跳过"));
                        global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.LowProcessLogName);
                        this.MixerRealTimeValueNotify.CurrentLowProcessConfig.ProcessExecute = SystemEnum.ProcessExecute.ProcessSkip;
                        if (this.mixerLowStation != null)
                        {
                            this.mixerLowStation.ProcessCancel();
                        }
                        return true;
                    }
                    else
                    {
                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("跳过工艺必须在工控状态下，本控状态下无法跳过工艺"));
                        global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.LowProcessLogName);
                        return false;
                    }
                }

            }
            catch (Exception Ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(Ex, global::Common.Log.LogType.SoftWareRun);
                return false;
            }

        }

        /// <summary>
        /// 工艺取消复归
        /// </summary>
        /// <param name="EventArgs"></param>
        protected bool mixerPause_Cancel(object EventArgs)
        {
            try
            {
                // Cancelling marks the step ProcessCancel and sends a reset with false. The reset
                // handler then initializes without the end flag, and the initialize handler closes
                // the batch through MixerProcessEnd.
                SystemEnum.HighProcessTypeEnum processTypeEnum = (SystemEnum.HighProcessTypeEnum)EventArgs;
                if (processTypeEnum == SystemEnum.HighProcessTypeEnum.HighProcess)
                {
                    if (this.MixerStateNotify.HighMixerControlMode)
                    {
                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("工艺取消，准备复归"));
                        global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.HighProcessLogName);
                        this.MixerRealTimeValueNotify.CurrentProcessConfig.ProcessExecute = SystemEnum.ProcessExecute.ProcessCancel;
                        if (this.mixerStation != null)
                        {
                            this.mixerStation.PCControlReset(false);
                        }
                        return true;
                    }
                    else
                    {
                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("取消工艺必须在工控状态下，本空状态下无法取消工艺"));
                        global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.HighProcessLogName);
                        return false;
                    }
                }
                else
                {
                    if (this.MixerStateNotify.HighMixerControlMode)
                    {
                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("工艺取消，准备复归"));
                        global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.LowProcessLogName);
                        this.MixerRealTimeValueNotify.CurrentLowProcessConfig.ProcessExecute = SystemEnum.ProcessExecute.ProcessCancel;
                        if (this.mixerLowStation != null)
                        {
                            this.mixerLowStation.PCControlReset(false);
                        }
                        return true;
                    }
                    else
                    {
                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("取消工艺必须在工控状态下，本控状态下无法取消工艺"));
                        global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.LowProcessLogName);
                        return false;
                    }
                }
            }
            catch (Exception Ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(Ex, global::Common.Log.LogType.SoftWareRun);
                return false;
            }
        }
        #endregion
        #region 处理工艺辅助功能

        /// <summary>
        /// 判断高混工艺是否在开机状态
        /// </summary>
        /// <returns></returns>
        protected bool IsHighProcessStart()
        {
            // Returns true only when none of the seven abnormal alarms is set and all five start
            // conditions hold. If no abnormal alarm is set but a condition fails, each of the five
            // warning flags is set to the negation of its condition. If an abnormal alarm is set,
            // it returns false and leaves the warning flags untouched.
            bool result = false;
            try
            {
                if (!this.AlarmNotify.HMixerFeedingDoorAbnormal && !this.AlarmNotify.HDischargeDoorAbnormal && !this.AlarmNotify.HMotorAbnormal && !this.AlarmNotify.HMixerCurrentTooHigh
                    && !this.AlarmNotify.HMixerTemperatureTooHigh && !this.AlarmNotify.ScaleCommunicationAbnormal && !this.AlarmNotify.HMixerCommunicationAbnormal)
                {
                    if (this.MixerStateNotify.HHostMotorRun && this.MixerStateNotify.HMixerFeedingDoorOpenEnough && this.MixerStateNotify.HDischargeDoorCloseEnough
                        && this.MixerStateNotify.HighMixerControlMode && this.MachineParametersNotify.Remote)
                    {
                        result = true;
                    }
                    else
                    {
                        // Example: motor running and doors ready, but local mode: only
                        // HostCallLocal becomes true, and the other four flags become false.
                        this.AlarmNotify.HMixerHostMotorStop = !this.MixerStateNotify.HHostMotorRun;
                        this.AlarmNotify.HMixerFeedingDoorNoOpenEnough = !this.MixerStateNotify.HMixerFeedingDoorOpenEnough;
                        this.AlarmNotify.HMixerDischargeDoorNoOPenEnough = !this.MixerStateNotify.HDischargeDoorCloseEnough;
                        this.AlarmNotify.HMixerControlMode = !this.MixerStateNotify.HighMixerControlMode;
                        this.AlarmNotify.HostCallLocal = !this.MachineParametersNotify.Remote;
                    }
                }
            }
            catch (Exception Ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(Ex, global::Common.Log.LogType.SoftWareRun);
            }

            return result;
        }

        /// <summary>
        /// 判断工艺类型是排料类型以及排料动作执行方式
        /// </summary>
        private void IsHighDischarge()
        {
            // Reset first, so any exception below leaves the result false and the discharge step
            // waits.
            isHighDischarge = false;
            try
            {
                // Any step that is not a discharge step may be written at once, which is the last
                // else below. Only a discharge step is tested against the low mixer.
                if (this.MixerRealTimeValueNotify.CurrentProcessConfig.ProcessType == SystemEnum.ProcessTypeEnum.HighDischarge)//工艺5是1号高混机密炼机排料
                {
                    this.arrLog = new ArrayList();
                    this.arrLog.Add("当前工艺是排料工艺，排料工艺执行动作判断");
                    global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.HighProcessLogName);
                    //1 "当前工艺是排料工艺，无低混机，高混直接排料
                    if (!SystemSetting.UseLowMixerControl)
                    {
                        this.arrLog = new ArrayList();
                        this.arrLog.Add("当前工艺是排料工艺，无低混机，高混直接排料");
                        global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.HighProcessLogName);
                        isHighDischarge = true;
                    }
                    else//有低混机
                    {
                        //2 "当前工艺是排料工艺，有低混机，低混运行中 && 低混未配置工艺，高混排料
                        if (this.LowProcessRunningState == SystemEnum.RunningState.RUNNING)
                        {
                            // A running low mixer with no formula loaded can take the batch.
                            if (string.IsNullOrWhiteSpace(this.CurrentLowProcessWorkOrder.FormulaNo))
                            {
                                this.arrLog = new ArrayList();
                                this.arrLog.Add("当前工艺是排料工艺，有低混机，低混工艺为空，高混排料准备");
                                global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.HighProcessLogName);
                                isHighDischarge = true;                          
                            }
                            //3 "当前工艺是排料工艺，低混机正在运行中 && 低混工艺工单 和 高混机工艺工单 配方相同, && 低混机未混炼满所要求的批次 ,高混机可以直接排料。
                            else if (this.CurrentProcessWorkOrder.FormulaNo == this.CurrentLowProcessWorkOrder.FormulaNo && this.CurrentLowProcessWorkOrder.LowBatchList.Count() < this.SystemSetting.LowMixerBatch)
                            {                       
                                this.arrLog = new ArrayList();
                                this.arrLog.Add("当前工艺是排料工艺，有低混机，高混排料满足条件(高混和低混配方一致且低混批次未到达)，高混排料准备");
                                global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.HighProcessLogName);
                                
                                isHighDischarge = true;

                            }
                            else//否则写排料备妥信号，等低混机新批次开始的时候，复归完成再执行工艺，工艺排料
                            {
                                this.arrLog = new ArrayList();
                                this.arrLog.Add("当前工艺是排料工艺，有低混机，高混排料不满足条件(高混和低混不配方一致或低混批次未到达)，写排料备妥信号");
                                global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.HighProcessLogName);
                                isHighDischarge = false;
                            }
                        }
                        else//低混机未运行
                        {
                            this.arrLog = new ArrayList();
                            this.arrLog.Add("当前工艺是排料工艺，有低混机，低混机未运行, 准备写排料备妥信号");
                            global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.HighProcessLogName);
                            // With the low mixer not running, the discharge waits.
                            // HighMixerDischargeRun writes it later when the low side ends or
                            // restarts.
                            isHighDischarge = false;
                        }
                    }
                }
                else
                {
                    this.arrLog = new ArrayList();
                    this.arrLog.Add(string.Format("当前工艺不是排料工艺，工艺：{0}，准备写工艺参数", this.MixerRealTimeValueNotify.CurrentProcessConfig.Type));
                    global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.HighProcessLogName);
                    isHighDischarge = true;
                }
            }
            catch (Exception Ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(Ex, global::Common.Log.LogType.SoftWareRun);
            }
        }

        /// <summary>
        /// 显示高混工艺
        /// </summary>
        private void ShowHighProcess(bool isDischargeReady = false)
        {
            // Rebuilds the three display rows from the steps that are still Default or Running, in
            // list order. When the flag is set, the first row shows the discharge-wait text in the
            // current language instead of the step message.
            try
            {
                this.isDischargeReady = isDischargeReady;
                // The rows are cleared first, so rows left without a step after the last few steps
                // appear empty.
                this.TopProcessConfig.Dispose();
                this.CenterProcessConfig.Dispose();
                this.BottomProcessConfig.Dispose();
                if (this.CurrentProcessWorkOrder.listProcessConfigModels != null && this.CurrentProcessWorkOrder.listProcessConfigModels.Count > 0)
                {
                    int i = 1;
                    // Example: steps in states Complete, Running, Default, Default and Default
                    // fill the top, centre and bottom rows with SN 2, 3 and 4. The fifth step is
                    // counted but not shown.
                    foreach (var itemProcess in this.CurrentProcessWorkOrder.listProcessConfigModels.Where(ps => ps.ProcessStepState == SystemEnum.ProcessStepStateEnum.Default || ps.ProcessStepState == SystemEnum.ProcessStepStateEnum.Running))
                    {
                        switch (i)
                        {
                            case 1:
                                this.TopProcessConfig.SN = itemProcess.SN;
                                if (isDischargeReady) //工艺5是1号高混机密炼机排料 , 等待高混库内有空位，再写下发排料工艺
                                {
                                    // Reads the cached word-code group, so when the flag is set
                                    // this needs GetWorkOrderProcess to have loaded the group.
                                    // Otherwise the lookup throws and is logged, and the rows stay
                                    // cleared.
                                    this.TopProcessConfig.ProcessMassage = string.Join("/", ProcessWordCodeModel.ListWordCodeModels.Where(code => code.ControlName == "W1028" && code.LanguageCode == LanguageCode).Select(code => code.LanguageText)); 
                                }
                                else
                                    this.TopProcessConfig.ProcessMassage = itemProcess.ProcessMassage;
                                break;
                            case 2:
                                this.CenterProcessConfig.SN = itemProcess.SN;
                                this.CenterProcessConfig.ProcessMassage = itemProcess.ProcessMassage;
                                break;
                            case 3:
                                this.BottomProcessConfig.SN = itemProcess.SN;
                                this.BottomProcessConfig.ProcessMassage = itemProcess.ProcessMassage;
                                break;
                            default:

                                break;
                        }
                        i++;
                    }
                }
            }
            catch (Exception Ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(Ex, global::Common.Log.LogType.SoftWareRun);
            }
        }

        /// <summary>
        /// 更新工艺状态和下一步工艺
        /// </summary>
        protected override void OnMixerProcessUpdateProcessStateAndNextProcess()
        {
            // Finishes the current high step and either ends the batch or moves on. At the last
            // step the station is asked to initialize with the end flag. Otherwise the next step
            // is written at once, or, if it is a discharge that must wait, the PLC discharge-ready
            // flag is raised instead.
            try
            {
                this.arrLog = new ArrayList();
                this.arrLog.Add(string.Format("工单号{0}，批次号{1}，工艺当前步{2}", this.CurrentProcessWorkOrder.WorkOrderNo, this.CurrentProcessWorkOrder.CurrentBatch, this.MixerRealTimeValueNotify.CurrentProcessConfig.ProcessType));
                global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.HighProcessLogName);
                /*更新当前工艺状态完成*/
                this.UpdateCurrentProcessComplete();               
                // CurrentProcessIsEnd is checked after the step is marked Complete, so the
                // finished step counts as done in that check.
                if (this.CurrentProcessIsEnd())
                {
                    this.arrLog = new ArrayList();
                    this.arrLog.Add(string.Format("当前工艺是最后工艺，工艺结束初始化执行开始"));
                    global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.HighProcessLogName);
                    /*步序结束*/
                    if (this.mixerStation != null)
                    {
                        // Initializing with true leads to MixerProcessInitializeComplete with
                        // isExecuteProcessEnd true, which closes the batch through
                        // MixerProcessEnd.
                        this.mixerStation.ProcessInitialize(true);
                    }
                }
                else
                {
                    this.arrLog = new ArrayList();
                    this.arrLog.Add(string.Format("当前步为不是工艺的最后一步"));
                    global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.HighProcessLogName);
                    /*步序未结束*/
                    if (this.UpdateCurrentProcessStep())
                    {
                        //工艺5是1号高混机密炼机排料
                        if (isHighDischarge)
                        {
                            if (this.mixerStation != null)
                            {
                                /*工艺5 , 高混机直接排料*/
                                this.mixerStation.ProcessWrite();
                            }
                        }
                        else
                        {
                            if (this.mixerStation != null)
                            {
                                /*如果配置了低混机，并且低混机的批次未执行完，高混写排料等待开始，不能排料*/
                                this.mixerStation.HighDischargeReadyFlagWrite(true);
                            }
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(Ex, global::Common.Log.LogType.SoftWareRun);
            }
        }

        /// <summary>
        /// 当前批次所有工艺完成
        /// </summary>
        private void MixerProcessEnd()
        {
            try
            {
                // The batch close runs on a thread-pool task, so the station event that triggered
                // it returns at once. The record saving, the state changes and the next write all
                // happen on that task.
                Task task = new Task(() =>
                {
                    try
                    {
                        this.arrLog = new ArrayList();
                        this.arrLog.Add(string.Format("高混当前批次所有工艺完成"));
                        global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.HighProcessLogName);

                        try
                        {
                            /*保存当前批次工艺执行结束时间*/
                            AutoScale.Model.AWS.WorkOrderCompletionModel workOrderCompletionModel = new AutoScale.Model.AWS.WorkOrderCompletionModel();
                            workOrderCompletionModel.WorkOrderNo = this.CurrentProcessWorkOrder.WorkOrderNo;
                            workOrderCompletionModel.Batch = this.CurrentProcessWorkOrder.CurrentBatch;
                            // Saves a completion record for the order and the batch that just ran.
                            this.AddWorkOrderCompletion(workOrderCompletionModel);
                            WorkOrderModel _workOrderModel = this.listWorkOrders.Where(ln => ln.LineNo == this.CurrentProcessWorkOrder.LineNo).FirstOrDefault();
                            if (_workOrderModel != null)
                            {
                                // Storing the finished batch on the list entry lets
                                // OnUpdateCurrentProcessDetail resume at the following batch after
                                // a restart of the process.
                                _workOrderModel.CurrentProcessBatch = this.CurrentProcessWorkOrder.CurrentBatch;
                            }
                            this.b_WorkOrder.UpdateWorkOrderFinishBatch(new AutoScale.Model.WorkOrderModel() { FinishBatchNum = this.CurrentProcessWorkOrder.CurrentBatch, WorkOrderNo = this.CurrentProcessWorkOrder.WorkOrderNo });
                        }
                        catch (Exception Ex)
                        {

                            global::Common.Log.GetIns().WriteErrorLog(Ex, global::Common.Log.LogType.DataBaseError);
                        }

                        // Example: FinishBatch 5 and CurrentBatch 3 start batch 4. With
                        // CurrentBatch 5, the order is finished.
                        if (this.CurrentProcessWorkOrder.FinishBatch <= this.CurrentProcessWorkOrder.CurrentBatch)//工作完成
                        {
                            try
                            {
                                // State 3 is written when FinishBatch has reached Batch or the
                                // order was marked complete, and 1 otherwise. For example, Batch 5
                                // with FinishBatch lowered to 3 by UpdateWorkOrderBatch and
                                // isComplete false gives 1.
                                this.OnUpdateWorkOrderState(new AutoScale.Model.WorkOrderModel()
                                {
                                    OrderState = this.CurrentProcessWorkOrder.FinishBatch >= this.CurrentProcessWorkOrder.Batch ? 3 : this.CurrentProcessWorkOrder.isComplete ? 3 : 1,
                                    WorkOrderNo = this.CurrentProcessWorkOrder.WorkOrderNo
                                });
                            }
                            catch (Exception Ex)
                            {
                                global::Common.Log.GetIns().WriteErrorLog(Ex, global::Common.Log.LogType.DataBaseError);
                            }
                            this.arrLog = new ArrayList();
                            this.arrLog.Add(string.Format("PC Ready 讯号 OFF 启动"));
                            global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.Debug);
                            //向工控机设置复归
                            this.PCControlReset(false);
                            //其他的业务处理，一次工作流程完成
                            this.OnMixerReset();
                        }
                        else//继续生产
                        {
                            // The same step list is reused for the next batch: the counter is
                            // incremented, all steps are reset to Default, and the first step is
                            // written again.
                            this.CurrentProcessWorkOrder.CurrentBatch += 1;//批次加1
                            this.OnUpdateCurrentProcessState();
                            //更新工艺当前步
                            if (this.UpdateCurrentProcessStep())
                            {
                                if (this.mixerStation != null)
                                {
                                    this.mixerStation.ProcessWrite();
                                }
                            }
                        }
                    }
                    catch (Exception Ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(Ex, global::Common.Log.LogType.SoftWareRun);
                    }
                });
                task.Start();
            }
            catch (Exception Ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(Ex, global::Common.Log.LogType.SoftWareRun);
            }
        }

        /// <summary>
        /// 高混排料 
        /// </summary>
        /// <param name="isLowMixerEnd">低混是否重新开始工艺流程并进行工艺到排料</param>
        protected void HighMixerDischargeRun(bool isLowMixerEnd)
        {
            // Writes a held-back high discharge step once the low side allows it. That requires
            // the high process to be RUNNING and the current step to be a discharge with the wait
            // alarm set. If the high process is not running, the low mixer is reset instead. The
            // argument only chooses the log text.
            try
            {
                if (this.HighProcessRunningState == SystemEnum.RunningState.RUNNING)
                {//高混机当前在运行状态
                    this.arrLog = new ArrayList();
                    this.arrLog.Add(string.Format("低混运行启动或低混工艺结束，高混运行中"));
                    global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.HighProcessLogName);

                    //当前高混正在执行的工艺为工艺5是1号高混机密炼机排料
                    if (this.MixerRealTimeValueNotify.CurrentProcessConfig.ProcessType == SystemEnum.ProcessTypeEnum.HighDischarge && this.AlarmNotify.HWaitDischarge == true)
                    {
                        if (isLowMixerEnd)
                        {
                            this.arrLog = new ArrayList();
                            this.arrLog.Add(string.Format("低混工艺结束，高混排料"));
                            global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.HighProcessLogName);
                        }
                        else
                        {
                            this.arrLog = new ArrayList();
                            this.arrLog.Add(string.Format("低混运行启动，高混排料"));
                            global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.HighProcessLogName);
                        }

                        //更新界面显示
                        this.ShowHighProcess();
                        if (this.mixerStation != null)
                        {
                            /*高混报警，可直接写排料*/
                            this.mixerStation.ProcessWrite();
                        }

                    }
                }
                else//高混机当前在待机或其他状态
                {
                    //低混机启动，高混什么也不做，低混什么也不做。
                    this.arrLog = new ArrayList();
                    this.arrLog.Add(string.Format("低混运行启动或低混工艺结束，高混待机中，低混待机"));
                    global::Common.Log.GetIns().WriteReadmeLog(this.arrLog, global::Common.Log.LogType.FunctionProcess, this.HighProcessLogName);
                    //工艺结束，低混机复归
                    OnLowMixerReset();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 低混工艺刷新界面
        /// </summary>
        protected virtual void ShowLowProcess()
        {

        }

        /// <summary>
        /// 获取低混当前工艺
        /// </summary>
        protected virtual void OnUpdateCurrentLowProcessDetail()
        {

        }

        /// <summary>
        /// 更新低混机当前工艺配方状态
        /// </summary>
        protected virtual void OnUpdateCurrentLowProcessState()
        {

        }

        /// <summary>
        /// 低混机工艺状态更新并开始下一步工艺
        /// </summary>
        protected virtual void OnLowMixerProcessUpdateProcessStateAndNextProcess()
        {

        }

        /// <summary>
        /// 低混机取消
        /// </summary>
        protected virtual void LowMixerProcessCancel()
        {

        }

        /// <summary>
        /// 低混机启动
        /// </summary>
        /// <param name="isNewStart">是否是全新开始低混批次，低混批次为空</param>
        protected virtual void LowMixerProcessStart(bool isNewStart)
        {

        }

        /// <summary>
        /// 更新高混启动时间
        /// </summary>
        protected void OnMixerProcessStartParameter(SystemEnum.HighProcessTypeEnum HighProcessTypeEnum, WorkOrderModel currentProcessWorkOrder, ProcessConfigNotify currentProcessConfig)
        {
            // Saves one set of setting records for a step as it starts: the start time, mixing
            // time, temperature and completion condition, plus speed for the high mixer. All
            // records share the order, the current batch, the step type and the SN, and they are
            // stored together through AddProcessTypeRecord.
            try
            {
                List<AutoScale.Model.AWS.ProcessTypeRecordModel> listProcessTypeRecordModels = new List<AutoScale.Model.AWS.ProcessTypeRecordModel>();
                AutoScale.Model.AWS.ProcessTypeRecordModel processTypeRecordModel = new AutoScale.Model.AWS.ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = currentProcessWorkOrder.WorkOrderNo;
                processTypeRecordModel.Batch = currentProcessWorkOrder.CurrentBatch;
                processTypeRecordModel.ProcessType = currentProcessConfig.Type;
                processTypeRecordModel.ProcessSN = currentProcessConfig.SN;
                processTypeRecordModel.AttributeGroup = "ProcessTime";
                processTypeRecordModel.AttributeID = "Start";
                processTypeRecordModel.AttributeName = "工艺开始时间";
                // The time is formatted with the current culture's default date-time format.
                processTypeRecordModel.AttributeValue = DateTime.Now.ToString();
                listProcessTypeRecordModels.Add(processTypeRecordModel);

                processTypeRecordModel = new AutoScale.Model.AWS.ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = currentProcessWorkOrder.WorkOrderNo;
                processTypeRecordModel.Batch = currentProcessWorkOrder.CurrentBatch;
                processTypeRecordModel.ProcessType = currentProcessConfig.Type;
                processTypeRecordModel.ProcessSN = currentProcessConfig.SN;
                processTypeRecordModel.AttributeGroup = "Time";
                processTypeRecordModel.AttributeID = "Setting";
                processTypeRecordModel.AttributeName = "时间";
                processTypeRecordModel.AttributeValue = currentProcessConfig.MixingTime.ToString();
                listProcessTypeRecordModels.Add(processTypeRecordModel);

                processTypeRecordModel = new AutoScale.Model.AWS.ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = currentProcessWorkOrder.WorkOrderNo;
                processTypeRecordModel.Batch = currentProcessWorkOrder.CurrentBatch;
                processTypeRecordModel.ProcessType = currentProcessConfig.Type;
                processTypeRecordModel.ProcessSN = currentProcessConfig.SN;
                processTypeRecordModel.AttributeGroup = "Temperature";
                processTypeRecordModel.AttributeID = "Setting";
                processTypeRecordModel.AttributeName = "温度";
                processTypeRecordModel.AttributeValue = currentProcessConfig.Temperature.ToString();
                listProcessTypeRecordModels.Add(processTypeRecordModel);

                //低混机工艺段速度排除
                if (HighProcessTypeEnum == SystemEnum.HighProcessTypeEnum.HighProcess)
                {
                    processTypeRecordModel = new AutoScale.Model.AWS.ProcessTypeRecordModel();
                    processTypeRecordModel.WorkOrderNo = currentProcessWorkOrder.WorkOrderNo;
                    processTypeRecordModel.Batch = currentProcessWorkOrder.CurrentBatch;
                    processTypeRecordModel.ProcessType = currentProcessConfig.Type;
                    processTypeRecordModel.ProcessSN = currentProcessConfig.SN;
                    processTypeRecordModel.AttributeGroup = "Speed";
                    processTypeRecordModel.AttributeID = "Setting";
                    processTypeRecordModel.AttributeName = "转速";
                    processTypeRecordModel.AttributeValue = this.MixerRealTimeValueNotify.CurrentProcessConfig.HighLowSpeed.ToString();
                    listProcessTypeRecordModels.Add(processTypeRecordModel);
                }

                processTypeRecordModel = new AutoScale.Model.AWS.ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = currentProcessWorkOrder.WorkOrderNo;
                processTypeRecordModel.Batch = currentProcessWorkOrder.CurrentBatch;
                processTypeRecordModel.ProcessType = currentProcessConfig.Type;
                processTypeRecordModel.ProcessSN = currentProcessConfig.SN;
                processTypeRecordModel.AttributeGroup = "Condition";
                processTypeRecordModel.AttributeID = "Setting";
                processTypeRecordModel.AttributeName = "完成条件";
                processTypeRecordModel.AttributeValue = currentProcessConfig.Condition.ToString();
                listProcessTypeRecordModels.Add(processTypeRecordModel);
                this.AddProcessTypeRecord(listProcessTypeRecordModels);
            }
            catch (Exception Ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(Ex, global::Common.Log.LogType.SoftWareRun);
            }
        }

        /// <summary>
        /// 更新高混机完成参数
        /// </summary>
        protected void OnMixerProcessCompleteParameter(SystemEnum.HighProcessTypeEnum HighProcessTypeEnum, ProcessConfigModel ProcessConfigModel)
        {
            // Saves one set of actual-value records for a finished step, taken from the values the
            // station reported: the end time, time, temperature, current and condition, plus speed
            // for the high mixer. All of them carry the reported order, batch, step type and SN.
            try
            {
                List<AutoScale.Model.AWS.ProcessTypeRecordModel> listProcessTypeRecordModels = new List<AutoScale.Model.AWS.ProcessTypeRecordModel>();
                AutoScale.Model.AWS.ProcessTypeRecordModel processTypeRecordModel = new AutoScale.Model.AWS.ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = ProcessConfigModel.WorkOrderNo;
                processTypeRecordModel.Batch = ProcessConfigModel.Batch;
                processTypeRecordModel.ProcessType = ProcessConfigModel.Type;
                processTypeRecordModel.ProcessSN = ProcessConfigModel.SN;
                //特殊工艺
                switch (ProcessConfigModel.Type)
                {
                    case 22:
                    case 23:
                        processTypeRecordModel.AttributeGroup = "ProcessTime";
                        processTypeRecordModel.AttributeID = "Complete";
                        processTypeRecordModel.AttributeName = "工艺完成时间";
                        break;
                    default:
                        processTypeRecordModel.AttributeGroup = "ProcessTime";
                        processTypeRecordModel.AttributeID = "End";
                        processTypeRecordModel.AttributeName = "工艺结束时间";
                        break;
                }

                processTypeRecordModel.AttributeValue = DateTime.Now.ToString();
                listProcessTypeRecordModels.Add(processTypeRecordModel);

                processTypeRecordModel = new AutoScale.Model.AWS.ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = ProcessConfigModel.WorkOrderNo;
                processTypeRecordModel.Batch = ProcessConfigModel.Batch;
                processTypeRecordModel.ProcessType = ProcessConfigModel.Type;
                processTypeRecordModel.ProcessSN = ProcessConfigModel.SN;
                processTypeRecordModel.AttributeGroup = "Time";
                processTypeRecordModel.AttributeID = "Actual";
                processTypeRecordModel.AttributeName = "时间";
                processTypeRecordModel.AttributeValue = ProcessConfigModel.MixingTime.ToString();
                listProcessTypeRecordModels.Add(processTypeRecordModel);

                processTypeRecordModel = new AutoScale.Model.AWS.ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = ProcessConfigModel.WorkOrderNo;
                processTypeRecordModel.Batch = ProcessConfigModel.Batch;
                processTypeRecordModel.ProcessType = ProcessConfigModel.Type;
                processTypeRecordModel.ProcessSN = ProcessConfigModel.SN;
                processTypeRecordModel.AttributeGroup = "Temperature";
                processTypeRecordModel.AttributeID = "Actual";
                processTypeRecordModel.AttributeName = "温度";
                processTypeRecordModel.AttributeValue = ProcessConfigModel.Temperature.ToString();
                listProcessTypeRecordModels.Add(processTypeRecordModel);

                processTypeRecordModel = new AutoScale.Model.AWS.ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = ProcessConfigModel.WorkOrderNo;
                processTypeRecordModel.Batch = ProcessConfigModel.Batch;
                processTypeRecordModel.ProcessType = ProcessConfigModel.Type;
                processTypeRecordModel.ProcessSN = ProcessConfigModel.SN;
                processTypeRecordModel.AttributeGroup = "Current";
                processTypeRecordModel.AttributeID = "Actual";
                processTypeRecordModel.AttributeName = "电流";
                processTypeRecordModel.AttributeValue = ProcessConfigModel.Current.ToString();
                listProcessTypeRecordModels.Add(processTypeRecordModel);

                //低混机工艺段速度排除
                if (HighProcessTypeEnum == SystemEnum.HighProcessTypeEnum.HighProcess)
                {
                    processTypeRecordModel = new AutoScale.Model.AWS.ProcessTypeRecordModel();
                    processTypeRecordModel.WorkOrderNo = ProcessConfigModel.WorkOrderNo;
                    processTypeRecordModel.Batch = ProcessConfigModel.Batch;
                    processTypeRecordModel.ProcessType = ProcessConfigModel.Type;
                    processTypeRecordModel.ProcessSN = ProcessConfigModel.SN;
                    processTypeRecordModel.AttributeGroup = "Speed";
                    processTypeRecordModel.AttributeID = "Actual";
                    processTypeRecordModel.AttributeName = "转速";
                    processTypeRecordModel.AttributeValue = ProcessConfigModel.HighLowSpeed.ToString();
                    listProcessTypeRecordModels.Add(processTypeRecordModel);
                }

                processTypeRecordModel = new AutoScale.Model.AWS.ProcessTypeRecordModel();
                processTypeRecordModel.WorkOrderNo = ProcessConfigModel.WorkOrderNo;
                processTypeRecordModel.Batch = ProcessConfigModel.Batch;
                processTypeRecordModel.ProcessType = ProcessConfigModel.Type;
                processTypeRecordModel.ProcessSN = ProcessConfigModel.SN;
                processTypeRecordModel.AttributeGroup = "Condition";
                processTypeRecordModel.AttributeID = "Actual";
                processTypeRecordModel.AttributeName = "完成条件";
                processTypeRecordModel.AttributeValue = ProcessConfigModel.Condition.ToString();
                listProcessTypeRecordModels.Add(processTypeRecordModel);
                this.AddProcessTypeRecord(listProcessTypeRecordModels);
            }
            catch (Exception Ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(Ex, global::Common.Log.LogType.SoftWareRun);
            }
        }

        /// <summary>
        /// 添加工艺生产数据收集
        /// </summary>
        protected void AddProcessDataCollectionRealTime()
        {
            try
            {
                // Starts a sampling loop that never ends: every ten seconds it stores temperature
                // and current for each mixer whose running state is RUNNING. An error in one pass
                // is logged and the loop continues. Only an error outside the loop ends the task.
                Task task = new Task(() =>
                {
                    try
                    {
                        while (true)
                        {
                            try
                            {
                                // The states are read from this background thread without
                                // synchronization. A change made on the UI thread is picked up in
                                // the next pass.
                                if (this.HighProcessRunningState == SystemEnum.RunningState.RUNNING)
                                {
                                    this.AddHighProcessDataCollection();
                                }
                                if (this.LowProcessRunningState == SystemEnum.RunningState.RUNNING)
                                {
                                    this.AddLowProcessDataCollection();
                                }
                            }
                            catch (Exception Ex)
                            {
                                global::Common.Log.GetIns().WriteErrorLog(Ex, global::Common.Log.LogType.DataBaseError);
                            }
                            // The ten-second pause follows each pass, so passes are ten seconds
                            // plus the time spent saving.
                            Thread.Sleep(10 * 1000);
                        }
                    }
                    catch (Exception Ex)
                    {
                        global::Common.Log.GetIns().WriteErrorLog(Ex, global::Common.Log.LogType.DataBaseError);
                    }
                });
                task.Start();
            }
            catch (Exception Ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(Ex, global::Common.Log.LogType.SoftWareRun);
            }
        }

        /// <summary>
        /// 添加高混工艺收集
        /// </summary>
        protected void AddHighProcessDataCollection()
        {
            try
            {
                // Stores the current high-mixer temperature and current for the running order and
                // batch. A blank order number or a batch of 0 or less stores nothing, for example
                // after OnMixerReset has cleared the order.
                List<AutoScale.Model.AWS.ProcessDataCollectionModel> listProcessDataCollectionModels = new List<AutoScale.Model.AWS.ProcessDataCollectionModel>();
                if (!string.IsNullOrWhiteSpace(this.CurrentProcessWorkOrder.WorkOrderNo) && this.CurrentProcessWorkOrder.CurrentBatch > 0)
                {
                    if (this.MixerRealTimeValueNotify.CurrentProcessConfig != null)
                    {
                        listProcessDataCollectionModels.Clear();
                        listProcessDataCollectionModels.Add(new AutoScale.Model.AWS.ProcessDataCollectionModel()
                        {
                            WorkOrderNo = this.CurrentProcessWorkOrder.WorkOrderNo,
                            Batch = this.CurrentProcessWorkOrder.CurrentBatch,
                            LineID = 1,
                            MachineType = 1,
                            ProcessType = this.MixerRealTimeValueNotify.CurrentProcessConfig.Type,
                            AttributeID = "Temperature",
                            AttributeName = "温度",
                            AttributeValue = this.MixerRealTimeValueNotify.mixerRealTimeParameterNotify.Temperature.ToString(),
                        });
                        listProcessDataCollectionModels.Add(new AutoScale.Model.AWS.ProcessDataCollectionModel()
                        {
                            WorkOrderNo = this.CurrentProcessWorkOrder.WorkOrderNo,
                            Batch = this.CurrentProcessWorkOrder.CurrentBatch,
                            LineID = 1,
                            MachineType = 1,
                            ProcessType = this.MixerRealTimeValueNotify.CurrentProcessConfig.Type,
                            AttributeID = "Current",
                            AttributeName = "电流",
                            AttributeValue = this.MixerRealTimeValueNotify.mixerRealTimeParameterNotify.Current.ToString(),
                        });
                    }
                    if (listProcessDataCollectionModels.Count > 0)
                        this.b_Process.AddProcessDataCollection(listProcessDataCollectionModels, false);
                }
            }
            catch (Exception Ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(Ex, global::Common.Log.LogType.SoftWareRun);
            }
        }

        /// <summary>
        /// 添加低混工艺收集
        /// </summary>
        protected void AddLowProcessDataCollection()
        {
            try
            {
                // The low-mixer counterpart also requires a low formula. Its records carry the
                // same fixed line and machine identifiers as the high records.
                List<AutoScale.Model.AWS.ProcessDataCollectionModel> listProcessDataCollectionModels = new List<AutoScale.Model.AWS.ProcessDataCollectionModel>();
                if (!string.IsNullOrWhiteSpace(this.CurrentLowProcessWorkOrder.WorkOrderNo) && !string.IsNullOrWhiteSpace(this.CurrentLowProcessWorkOrder.FormulaNo) && this.CurrentLowProcessWorkOrder.CurrentBatch > 0)
                {
                    if (this.MixerRealTimeValueNotify.CurrentLowProcessConfig != null)
                    {
                        listProcessDataCollectionModels.Clear();
                        listProcessDataCollectionModels.Add(new AutoScale.Model.AWS.ProcessDataCollectionModel()
                        {
                            WorkOrderNo = this.CurrentLowProcessWorkOrder.WorkOrderNo,
                            Batch = this.CurrentLowProcessWorkOrder.CurrentBatch,
                            LineID = 1,
                            MachineType = 1,
                            ProcessType = this.MixerRealTimeValueNotify.CurrentLowProcessConfig.Type,
                            AttributeID = "Temperature",
                            AttributeName = "温度",
                            AttributeValue = this.MixerRealTimeValueNotify.mixerLowRealTimeParameterNotify.Temperature.ToString(),
                        });
                        listProcessDataCollectionModels.Add(new AutoScale.Model.AWS.ProcessDataCollectionModel()
                        {
                            WorkOrderNo = this.CurrentLowProcessWorkOrder.WorkOrderNo,
                            Batch = this.CurrentLowProcessWorkOrder.CurrentBatch,
                            LineID = 1,
                            MachineType = 1,
                            ProcessType = this.MixerRealTimeValueNotify.CurrentLowProcessConfig.Type,
                            AttributeID = "Current",
                            AttributeName = "电流",
                            AttributeValue = this.MixerRealTimeValueNotify.mixerLowRealTimeParameterNotify.Current.ToString(),
                        });
                    }
                    if (listProcessDataCollectionModels.Count > 0)
                        this.b_Process.AddProcessDataCollection(listProcessDataCollectionModels, false);
                }
            }
            catch (Exception Ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(Ex, global::Common.Log.LogType.SoftWareRun);
            }
        }


        /// <summary>
        /// Starts the database cleanup for this order and batch on a BackgroundWorker and returns
        /// at once, so the caller continues before the cleanup is done. Database errors are logged
        /// on the worker, and errors while starting it are logged here.
        /// </summary>
        protected void DeletePossibleProcessRemains(string WorkOrderNo, int Batch)
        {
            try
            {

                using (System.ComponentModel.BackgroundWorker b = new System.ComponentModel.BackgroundWorker())
                {
                    b.DoWork += new System.ComponentModel.DoWorkEventHandler((send, args) =>
                    {
                        try
                        {
                            // The order number and batch are captured as parameters, so later
                            // changes to CurrentProcessWorkOrder do not affect which data is
                            // cleaned up.
                            this.b_Process.DeletePossibleProcessRemains(WorkOrderNo, Batch);
                        }
                        catch (Exception Ex)
                        {
                            global::Common.Log.GetIns().WriteErrorLog(Ex, global::Common.Log.LogType.DataBaseError);
                        }
                    });
                    b.RunWorkerCompleted += (send, args) => { b.Dispose(); };
                    b.RunWorkerAsync();
                }
            }
            catch (Exception Ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(Ex, global::Common.Log.LogType.SoftWareRun);
            }
        }

        #endregion

        #endregion
    }
}
