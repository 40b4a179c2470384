/*
 * Adds a second, low-mixer process to the high-mixer control: a templated start button, its own
 * state machine, and a sequencer that hands the low-mixer station one process step at a time. The
 * constructor builds the low station and pause dialog and resets them, and OnApplyTemplate binds
 * the button to LowRunButtonAttribute, so every visual change is a write to that attribute, mostly
 * made by the LowProcessState setter. Clicks move the low state from IDLE to Ready to RUNNING
 * after alarm and interlock checks, and a low start is accepted only while the machine and the
 * high process are RUNNING. Low steps are copied per work order into CurrentLowProcessWorkOrder.
 * On each completion the Running step is marked Complete, the next Default step by SN is copied
 * into MixerRealTimeValueNotify.CurrentLowProcessConfig, and that step is written to the station,
 * with discharge steps held back until LowBatchList reaches SystemSetting.LowMixerBatch entries.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using OPC.AutoWeighingSystem.Business.Common.SystemManage;
using OPC.AutoWeighingSystem.Business.CustomModel;
using OPC.AutoWeighingSystem.Business.CustomScale;
using OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass;
using OPC.AutoWeighingSystem.Business.WinForm;

namespace OPC.AutoWeighingSystem.Business.CustomMachine
{
    /// <summary>
    /// 自定义控件读取low混机设备数据
    /// </summary>
    [TemplatePart(Name = "PART_LMButtonProcess", Type = typeof(Button))]
    public class LM_SSRMachineProcessControl : HM_SSRMachineProcessControl
    {
        #region 低混

        #region Variable
        /// <summary>
        /// Resolved from the template in OnApplyTemplate and null until then, or when the template
        /// has no such part. While it is null, the LowProcessState setter and the disconnect branch
        /// of OnPLCStateChange change neither LowRunButtonAttribute nor LowProcessRunningState.
        /// </summary>
        private Button btnLMProcess = null;
        #endregion

        /// <summary>
        /// The getter returns the stored logical state, while the click handler switches on
        /// LowProcessRunningState. The setter keeps the two in step only for IDLE, Ready, RUNNING,
        /// Pause and MANUAL. Assigning any other value, such as Error, updates only the stored
        /// field and leaves both the button look and LowProcessRunningState as they were.
        /// </summary>
        public override SystemEnum.RunningState LowProcessState
        {
            get
            {
                return _LowProcessState;
            }
            set
            {
                // Stored before the null check so the logical state is kept even before the button
                // is templated. OnPLCStateChange replays this value after a reconnect.
                _LowProcessState = value;
                if (btnLMProcess != null)
                {
                    // Dispatcher.Invoke runs the update synchronously on the button's UI thread,
                    // so the setter can be called from other threads and the caller waits until
                    // the attribute has changed. An exception thrown inside, for example by
                    // FindResource on a missing key, is rethrown to the setter's caller.
                    btnLMProcess.Dispatcher.Invoke(new Action(() =>
                    {
                        // Every handled case follows the same pattern: a title from a string
                        // resource, the matching background and foreground pair, the button left
                        // enabled, and the value mirrored into LowProcessRunningState.
                        switch (value)
                        {
                            case SystemEnum.RunningState.IDLE:
                                {
                                    LowRunButtonAttribute.TitleName = Application.Current.FindResource("W0510").ToString();
                                    LowRunButtonAttribute.Background = IDLEBackgroundColor;
                                    LowRunButtonAttribute.Foreground = IDLEForegroundColor;
                                    LowRunButtonAttribute.Enable = true;
                                    LowProcessRunningState = SystemEnum.RunningState.IDLE;
                                    break;
                                }
                            case SystemEnum.RunningState.Ready:
                                {
                                    LowRunButtonAttribute.TitleName = Application.Current.FindResource("W0511").ToString();
                                    LowRunButtonAttribute.Background = READYBackgroundColor;
                                    LowRunButtonAttribute.Foreground = READYForegroundColor;
                                    LowRunButtonAttribute.Enable = true;
                                    LowProcessRunningState = SystemEnum.RunningState.Ready;
                                    break;
                                }
                            case SystemEnum.RunningState.RUNNING:
                                {
                                    LowRunButtonAttribute.TitleName = Application.Current.FindResource("W0512").ToString();
                                    LowRunButtonAttribute.Background = RUNNINGBackgroundColor;
                                    LowRunButtonAttribute.Foreground = RUNNINGForegroundColor;
                                    LowRunButtonAttribute.Enable = true;
                                    LowProcessRunningState = SystemEnum.RunningState.RUNNING;
                                    break;
                                }
                            case SystemEnum.RunningState.Pause:
                                {
                                    LowRunButtonAttribute.TitleName = Application.Current.FindResource("W0513").ToString();
                                    LowRunButtonAttribute.Background = PAUSEBackgroundColor;
                                    LowRunButtonAttribute.Foreground = PAUSEForegroundColor;
                                    LowRunButtonAttribute.Enable = true;
                                    LowProcessRunningState = SystemEnum.RunningState.Pause;
                                    break;
                                }
                            case SystemEnum.RunningState.MANUAL:
                                {
                                    LowRunButtonAttribute.TitleName = Application.Current.FindResource("W0515").ToString();
                                    LowRunButtonAttribute.Background = MANUALBackgroundColor;
                                    LowRunButtonAttribute.Foreground = MANUALForegroundColor;
                                    LowRunButtonAttribute.Enable = true;
                                    LowProcessRunningState = SystemEnum.RunningState.MANUAL;
                                    break;
                                }
                            // Error and any other value end here, so the button keeps whatever
                            // look it had.
                            default:
                                break;
                        }
                    }));
                }
            }
        }

        /// <summary>
        /// Backing field for LowProcessState. It starts at IDLE, and a PLC reconnect replays
        /// whatever value it holds.
        /// </summary>
        private SystemEnum.RunningState _LowProcessState = SystemEnum.RunningState.IDLE;
        /// <summary>
        /// Points DefaultStyleKey at this type so WPF looks up a style and template keyed to
        /// LM_SSRMachineProcessControl instead of the base control's. That template is where
        /// PART_LMButtonProcess has to be found.
        /// </summary>
        static LM_SSRMachineProcessControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LM_SSRMachineProcessControl), new FrameworkPropertyMetadata(typeof(LM_SSRMachineProcessControl)));
        }

        public LM_SSRMachineProcessControl(SystemSetting systemSetting)
            : base(systemSetting)
        {
            // Each group name is a plain string handed to the station for one signal group:
            // formula, start, PC reset, reset, end, cancel, continue and complete. Renaming one
            // changes which group the station is given.
            LowMixerGroupParamModel = new HighLowMixerGroupParamModel()
            {
                HighProcessTypeEnum = SystemEnum.HighProcessTypeEnum.LowProcess,
                MixerProcessFormulaGroupName = "LowMixerProcessFormula",
                MixerProcessStartGroupName = "LowMixerProcessStart",
                MixerResetSignalGroupName = "LowPCMixerControlReset",
                MixerProcessResetGroupName = "LowMixerProcessReset",
                MixerProcessEndGroupName = "LowMixerProcessEnd",
                MixerProcessCancelGroupName = "LowMixerProcessCancel",
                MixerProcessContinueGroupName = "LowMixerProcessContinue",
                ProcessCompleteGroupName = "LowMixerProcessComplete",
            };

            // The station receives the shared OPC server, device channel and settings, plus the
            // real-time notifier, the low process config, the low work order and the group model.
            // The step methods below write into that same config and work order.
            mixerLowStation = new HighMixerStationEx(IOPCServer, IDeviceChannel, systemSetting, MixerRealTimeValueNotify, MixerRealTimeValueNotify.CurrentLowProcessConfig, CurrentLowProcessWorkOrder, LowMixerGroupParamModel);
            // All eight station events are subscribed before OnLowMixerReset runs at the end of
            // the constructor, so an event raised during that reset already has a handler
            // attached.
            mixerLowStation.MixerProcessWriteComplete += new HighMixerStationEx.ScaleEventArgs(mixerStation_MixerProcessWriteComplete);
            mixerLowStation.MixerProcessStartComplete += new HighMixerStationEx.ScaleEventArgs(mixerStation_MixerProcessStartComplete);
            mixerLowStation.ProcessCompleteParameter += new HighMixerStationEx.ProcessCompleteParameterEventArgs(mixerStation_ProcessCompleteParameter);
            mixerLowStation.MixerResetComplete += new HighMixerStationEx.ProcessEventArgs(mixerStation_MixerResetComplete);
            mixerLowStation.MixerProcessInitializeComplete += new HighMixerStationEx.ProcessEventArgs(mixerStation_MixerProcessInitializeComplete);
            mixerLowStation.MixerProcessContinueComplete += new HighMixerStationEx.ScaleEventArgs(mixerStation_MixerProcessContinueComplete);
            mixerLowStation.MixerProcessCancelComplete += new HighMixerStationEx.ScaleEventArgs(mixerStation_MixerProcessCancelComplete);
            mixerLowStation.MixerProcessPauseComplete += new HighMixerStationEx.ScaleEventArgs(mixerStation_MixerProcessPauseComplete);

            // The pause dialog takes its title from resource W1027 and is tagged as the low
            // process. Its Continue, Skip and Cancel events are wired to the mixerPause_ handlers.
            mixerLowPause = new HighMixerPause(Application.Current.FindResource("W1027").ToString(), SystemEnum.HighProcessTypeEnum.LowProcess, systemSetting);
            mixerLowPause.Continue += new HighMixerPause.WindowEventArgs(mixerPause_Continue);
            mixerLowPause.Skip += new HighMixerPause.WindowEventArgs(mixerPause_Skip);
            mixerLowPause.Cancel += new HighMixerPause.WindowEventArgs(mixerPause_Cancel);

            // With an owner set, WPF keeps the dialog above the main window and closes it together
            // with that window.
            mixerLowPause.Owner = Application.Current.MainWindow;
            // The low button starts in the W0514 error look and disabled. Nothing in the
            // constructor sets LowProcessRunningState, so the button becomes usable only after a
            // LowProcessState assignment with a handled value repaints it.
            LowRunButtonAttribute.TitleName = Application.Current.FindResource("W0514").ToString();
            LowRunButtonAttribute.Background = ErrorBackgroundColor;
            LowRunButtonAttribute.Foreground = ErrorForegroundColor;
            LowRunButtonAttribute.Enable = false;
            // This must stay last. The reset uses mixerLowStation and mixerLowPause, and
            // mixerLowPause is not null-checked there.
            OnLowMixerReset();
        }

        /// <summary>
        /// Finds the low button part, attaches btnLMProcess_Click, and binds five button properties
        /// to LowRunButtonAttribute. After that, writing to the attribute is what changes the
        /// button. Any exception is logged instead of breaking template application.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            try
            {
                // If the part exists but is not a Button, the cast throws, the exception is
                // logged, and btnLMProcess keeps its previous value.
                btnLMProcess = (Button)this.GetTemplateChild("PART_LMButtonProcess");
                if (btnLMProcess != null)
                {
                    btnLMProcess.Click += new RoutedEventHandler(btnLMProcess_Click);

                    // Each binding names LowRunButtonAttribute as its Source, so it does not
                    // depend on the DataContext the control inherits.
                    BindingOperations.SetBinding(btnLMProcess, Button.ContentProperty, new Binding("TitleName") { Source = LowRunButtonAttribute });
                    BindingOperations.SetBinding(btnLMProcess, Button.BackgroundProperty, new Binding("Background") { Source = LowRunButtonAttribute });
                    BindingOperations.SetBinding(btnLMProcess, Button.ForegroundProperty, new Binding("Foreground") { Source = LowRunButtonAttribute });
                    BindingOperations.SetBinding(btnLMProcess, Button.IsEnabledProperty, new Binding("Enable") { Source = LowRunButtonAttribute });
                    BindingOperations.SetBinding(btnLMProcess, Button.FontSizeProperty, new Binding("FontSize") { Source = LowRunButtonAttribute });
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.WriteFile);
            }
        }

        /// <summary>
        /// 尺寸变化事件
        /// </summary>
        /// <param name="sizeInfo"></param>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            try
            {
                var width = sizeInfo.NewSize.Width;
                var height = sizeInfo.NewSize.Height;
                // Non-positive sizes are skipped, which keeps FontSize above zero; WPF rejects a
                // FontSize of zero.
                if (width <= 0 || height <= 0) return;
                // The font scales with the control's height. For example, a control 50 units high
                // gets a font size of 50 / 2.5 = 20.
                this.LowRunButtonAttribute.FontSize = height / 2.5;
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.WriteFile);
            }
        }

        /// <summary>
        /// 启动按钮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void btnHMProcess_Click(object sender, RoutedEventArgs e)
        {
            // Override of the high-mixer start button. The click is logged to the high process log
            // and changes nothing unless MState is RUNNING; within that, HighProcessRunningState
            // selects the action.
            try
            {
                GetWorkOrderProcess();

                arrLog = new ArrayList();
                arrLog.Add("点击高混机启动按钮");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.WriteReadmeFile, HighProcessLogName);

                if (MState == SystemEnum.RunningState.RUNNING)
                {
                    switch (HighProcessRunningState)
                    {
                        case SystemEnum.RunningState.IDLE:
                            {
                                // Ready is set before the checks. If they fail, the state stays
                                // Ready, so the next click takes the Ready branch, clears the
                                // alarm flags and returns to IDLE.
                                HighProcessState = SystemEnum.RunningState.Ready;

                                // Because && short-circuits, IsLowProcessStart and its alarm-flag
                                // side effects run only after the high checks pass, and both must
                                // pass to start. The detail update indexes listWorkOrders[0]; an
                                // empty list throws there, the outer catch logs it, and the state
                                // stays Ready.
                                if (IsHighProcessStart() && IsLowProcessStart())
                                {
                                    #region 高混启动
                                    //选择当前工单
                                    OnUpdateCurrentProcessDetail(listWorkOrders[0].LineNo);

                                    //当前工单工艺明细状态进行初始化
                                    arrLog = new ArrayList();
                                    arrLog.Add("工单工艺状态初始化");
                                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.WriteReadmeFile, HighProcessLogName);
                                    // Runs after the work-order detail has been selected, because
                                    // it resets the step states of that selection before old
                                    // records for the order and batch are deleted.
                                    OnUpdateCurrentProcessState();

                                    //清除托数记录
                                    DeletePossibleProcessRemains(CurrentProcessWorkOrder.WorkOrderNo, CurrentProcessWorkOrder.CurrentBatch);

                                    arrLog = new ArrayList();
                                    arrLog.Add("高混工艺启动开始");
                                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.WriteReadmeFile, HighProcessLogName);

                                    // Set just before ProcessRunStart. From this point, the low
                                    // button's IDLE branch accepts a low start, because that
                                    // branch requires HighProcessState to be RUNNING.
                                    HighProcessState = SystemEnum.RunningState.RUNNING;
                                    ProcessRunStart();
                                    #endregion
                                }
                            }
                            break;
                        case SystemEnum.RunningState.Ready:
                            {
                                // A second click while Ready withdraws the pending start: the high
                                // and low start-check flags listed here are cleared and the state
                                // returns to IDLE.
                                AlarmNotify.HMixerHostMotorStop = false;
                                AlarmNotify.HMixerFeedingDoorNoOpenEnough = false;
                                AlarmNotify.HMixerDischargeDoorNoOPenEnough = false;
                                AlarmNotify.HMixerControlMode = false;
                                AlarmNotify.HostCallLocal = false;

                                AlarmNotify.LMixerHostMotorStop = false;
                                AlarmNotify.LMixerDischargeDoorNoOPenEnough = false;

                                HighProcessState = SystemEnum.RunningState.IDLE;
                                break;
                            }
                        case SystemEnum.RunningState.RUNNING:
                            {
                                #region 显示Chart图表
                                try
                                {
                                    // The chart is run and shown synchronously on its own
                                    // dispatcher. Failures are logged here and do not reach the
                                    // outer handler.
                                    highMixerChart.Dispatcher.Invoke(new Action(() =>
                                    {
                                        highMixerChart.ChartRun();
                                        highMixerChart.Show();
                                    }));
                                }
                                catch (Exception ex)
                                {
                                    global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.WriteFile);
                                }
                                #endregion
                                break;
                            }
                        // Clicks in the Pause, MANUAL and Error states are ignored.
                        case SystemEnum.RunningState.Pause:
                            {
                                break;
                            }
                        case SystemEnum.RunningState.MANUAL:
                            {
                                break;
                            }
                        case SystemEnum.RunningState.Error:
                            {
                                break;
                            }
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.WriteFile);
            }
        }

        /// <summary>
        /// PLC端连接状态改变
        /// </summary>
        /// <param name="isConnection">True：连接 False：连接断开</param>
        protected override void OnPLCStateChange(bool isConnection)
        {
            try
            {
                // Base handling runs first, then the low button is brought in line with the
                // connection state.
                base.OnPLCStateChange(isConnection);
                if (isConnection)
                {
                    if (LowProcessRunningState == SystemEnum.RunningState.Error)
                    {
                        // Assigning the property to itself reruns the setter, which repaints the
                        // button from the stored logical state. This works because the disconnect
                        // branch changes only LowProcessRunningState, never _LowProcessState.
                        LowProcessState = LowProcessState;
                    }
                }
                else
                {
                    // The Error check means repeated disconnect notices repaint only once. If
                    // btnLMProcess is still null, LowProcessRunningState is not set to Error, so a
                    // later reconnect does not repaint either.
                    if (LowProcessRunningState != SystemEnum.RunningState.Error)
                    {
                        if (btnLMProcess != null)
                        {
                            btnLMProcess.Dispatcher.Invoke(new Action(() =>
                            {
                                // The same disabled W0514 error look that the constructor starts
                                // with.
                                LowRunButtonAttribute.TitleName = Application.Current.FindResource("W0514").ToString();
                                LowRunButtonAttribute.Background = ErrorBackgroundColor;
                                LowRunButtonAttribute.Foreground = ErrorForegroundColor;
                                LowRunButtonAttribute.Enable = false;
                                LowProcessRunningState = SystemEnum.RunningState.Error;
                            }));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.WriteFile);
            }
        }

        /// <summary>
        /// 低混机手动复归
        /// </summary>
        public override void OnLowMixerReset()
        {
            try
            {
                arrLog = new ArrayList();
                arrLog.Add("工艺手动复归开始");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.WriteReadmeFile, LowProcessLogName);

                // Clears the two low start-check flags, then disposes the low work order and the
                // low process config. Both objects stay in use afterwards, because the step
                // methods keep reading and writing them.
                AlarmNotify.LMixerHostMotorStop = false;
                AlarmNotify.LMixerDischargeDoorNoOPenEnough = false;

                CurrentLowProcessWorkOrder.Dispose();
                MixerRealTimeValueNotify.CurrentLowProcessConfig.Dispose();

                if (mixerLowStation != null)
                {
                    // The manual reset calls PCControlReset with true; LowMixerProcessCancel uses
                    // false.
                    mixerLowStation.PCControlReset(true);
                }

                //低混暂停弹框关闭
                mixerLowPause.Dispatcher.Invoke(new Action(() =>
                {
                    // The pause dialog is closed through its own dispatcher, so a reset called
                    // from another thread does not touch the window directly.
                    mixerLowPause.Close();
                }));
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.WriteFile);
            }
        }

        /// <summary>
        /// 启动按钮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnLMProcess_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Logged to the low process log. The action then depends on
                // LowProcessRunningState, which only the setter and OnPLCStateChange update.
                arrLog = new ArrayList();
                arrLog.Add("点击低混机启动按钮");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.WriteReadmeFile, LowProcessLogName);

                switch (LowProcessRunningState)
                {
                    case SystemEnum.RunningState.IDLE:
                        {
                            //高混必须是启动的情况下，低混才能启动
                            if (MState == SystemEnum.RunningState.RUNNING && HighProcessState == SystemEnum.RunningState.RUNNING)
                            {
                                // Reached only while both the machine and the high process are
                                // RUNNING; otherwise the click changes nothing. Ready is set
                                // first, so if the checks below fail the state stays Ready and the
                                // next click clears the flags and returns to IDLE.
                                LowProcessState = SystemEnum.RunningState.Ready;
                                // These are the same conditions as IsLowProcessStart, written
                                // inline. Any of the six alarms leaves the state at Ready without
                                // touching the flags.
                                if (!AlarmNotify.LDischargeDoorAbnormal
                                && !AlarmNotify.LMotorAbnormal
                                && !AlarmNotify.LMixerCurrentTooHigh
                                && !AlarmNotify.LMixerTemperatureTooHigh
                                && !AlarmNotify.ScaleCommunicationAbnormal
                                && !AlarmNotify.HMixerCommunicationAbnormal)
                                {
                                    if (MixerStateNotify.LHostMotorRun
                                        && MixerStateNotify.LDischargeDoorCloseEnough
                                        && MixerStateNotify.HighMixerControlMode
                                        && MachineParametersNotify.Remote)
                                    {
                                        // RUNNING is assigned before HighMixerDischargeRun(false)
                                        // is called, so the low button already shows running
                                        // during that call.
                                        LowProcessState = SystemEnum.RunningState.RUNNING;
                                        HighMixerDischargeRun(false);
                                    }
                                    else
                                    {
                                        // Both flags are written from the motor and door inputs,
                                        // so only the failing input shows true. A failing
                                        // HighMixerControlMode or Remote leaves both flags false.
                                        AlarmNotify.LMixerHostMotorStop = !MixerStateNotify.LHostMotorRun;
                                        AlarmNotify.LMixerDischargeDoorNoOPenEnough = !MixerStateNotify.LDischargeDoorCloseEnough;
                                    }
                                }
                            }
                        }
                        break;
                    case SystemEnum.RunningState.Ready:
                        {
                            // A second click while Ready withdraws the request: the two low flags
                            // are cleared and the state returns to IDLE.
                            AlarmNotify.LMixerHostMotorStop = false;
                            AlarmNotify.LMixerDischargeDoorNoOPenEnough = false;

                            LowProcessState = SystemEnum.RunningState.IDLE;
                            break;
                        }
                    case SystemEnum.RunningState.RUNNING:
                        {
                            #region 显示Chart图表
                            try
                            {
                                // The low chart is run and shown synchronously on its own
                                // dispatcher. Failures are logged here.
                                lowMixerChart.Dispatcher.Invoke(new Action(() =>
                                {
                                    lowMixerChart.ChartRun();
                                    lowMixerChart.Show();
                                }));
                            }
                            catch (Exception ex)
                            {
                                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.WriteFile);
                            }
                            #endregion
                            break;
                        }
                    case SystemEnum.RunningState.Pause:
                        {
                            break;
                        }
                    case SystemEnum.RunningState.MANUAL:
                        {
                            break;
                        }
                    case SystemEnum.RunningState.Error:
                        {
                            break;
                        }
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.WriteFile);
            }
        }

        /// <summary>
        /// 低混工艺是否启动
        /// </summary>
        /// <returns>True:启动，False:没启动</returns>
        protected bool IsLowProcessStart()
        {
            // Returns true only when none of the six alarms is set, the low motor runs, the
            // discharge door is closed enough, HighMixerControlMode is on and Remote is true. If
            // only the inputs fail, it also writes the two low flags; if an alarm is set, the
            // flags are left as they were. An exception yields false.
            bool _isProcessStart = false;
            try
            {
                if (!AlarmNotify.LDischargeDoorAbnormal
                   && !AlarmNotify.LMotorAbnormal
                   && !AlarmNotify.LMixerCurrentTooHigh
                   && !AlarmNotify.LMixerTemperatureTooHigh
                   && !AlarmNotify.ScaleCommunicationAbnormal
                   && !AlarmNotify.HMixerCommunicationAbnormal)
                {
                    if (MixerStateNotify.LHostMotorRun
                        && MixerStateNotify.LDischargeDoorCloseEnough
                        && MixerStateNotify.HighMixerControlMode
                        && MachineParametersNotify.Remote)
                    {
                        _isProcessStart = true;
                    }
                    else
                    {
                        AlarmNotify.LMixerHostMotorStop = !MixerStateNotify.LHostMotorRun;
                        AlarmNotify.LMixerDischargeDoorNoOPenEnough = !MixerStateNotify.LDischargeDoorCloseEnough;
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.WriteFile);
            }
            return _isProcessStart;
        }

        /// <summary>
        /// 选择当前工单
        /// </summary>
        protected override void OnUpdateCurrentLowProcessDetail()
        {
            try
            {
                // The order is found by the high process's current LineNo. If none matches, the
                // low work order is left entirely unchanged, including its old step list.
                WorkOrderModel workOrderModel = listWorkOrders.Where(ln => ln.LineNo == CurrentProcessWorkOrder.LineNo).FirstOrDefault();
                if (workOrderModel != null)
                {
                    // The low work order takes its order number, formula and batch from the high
                    // one.
                    CurrentLowProcessWorkOrder.WorkOrderNo = CurrentProcessWorkOrder.WorkOrderNo;
                    CurrentLowProcessWorkOrder.FormulaNo = CurrentProcessWorkOrder.FormulaNo;
                    CurrentLowProcessWorkOrder.CurrentBatch = CurrentProcessWorkOrder.CurrentBatch;

                    // The list is cleared and refilled with new ProcessConfigModel instances
                    // instead of the order's own items. This keeps state changes made while
                    // stepping the low process out of the entries in listWorkOrders.
                    CurrentLowProcessWorkOrder.listProcessConfigModels.Clear();
                    foreach (ProcessConfigModel item in workOrderModel.listProcessConfigModels)
                    {
                        //排除高混机工艺
                        if (!item.IsLowMixer)
                        {
                            continue;
                        }

                        ProcessConfigModel processConfigModel = new ProcessConfigModel();
                        processConfigModel.WorkOrderNo = item.WorkOrderNo;
                        processConfigModel.SN = item.SN;
                        processConfigModel.StepNo = item.StepNo;
                        processConfigModel.ConfigCode = item.ConfigCode;
                        processConfigModel.Type = item.Type;
                        processConfigModel.ProcessType = item.ProcessType;
                        processConfigModel.MixingTime = item.MixingTime;
                        processConfigModel.Temperature = item.Temperature;
                        processConfigModel.HighLowSpeed = item.HighLowSpeed;
                        processConfigModel.Condition = item.Condition;
                        processConfigModel.WordCode = item.WordCode;
                        processConfigModel.ProcessMassage = item.ProcessMassage;

                        // Every copied step starts as ProcessContinue with state Default, the
                        // state UpdateCurrentLowProcessStep looks for.
                        processConfigModel.ProcessExecute = SystemEnum.ProcessExecute.ProcessContinue;
                        processConfigModel.ProcessStepState = SystemEnum.ProcessStepStateEnum.Default;
                        CurrentLowProcessWorkOrder.listProcessConfigModels.Add(processConfigModel);
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.WriteFile);
            }
        }

        /// <summary>
        /// 当前工艺明细初始状态
        /// </summary>
        protected override void OnUpdateCurrentLowProcessState()
        {
            try
            {
                // Re-arms every low step so the sequence can run again from the lowest SN. A null
                // list throws and is logged.
                foreach (ProcessConfigModel item in CurrentLowProcessWorkOrder.listProcessConfigModels)
                {
                    item.ProcessExecute = SystemEnum.ProcessExecute.ProcessContinue;
                    item.ProcessStepState = SystemEnum.ProcessStepStateEnum.Default;
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.WriteFile);
            }
        }

        /// <summary>
        /// 更新当前要执行的工艺
        /// </summary>
        private bool UpdateCurrentLowProcessStep()
        {
            // Returns true only when a Default step was found and made current. False covers a
            // null or empty list, no Default step left, or an exception. ShowLowProcess refreshes
            // the display on every path that does not throw.
            bool result = false;
            try
            {
                if (CurrentLowProcessWorkOrder.listProcessConfigModels != null && CurrentLowProcessWorkOrder.listProcessConfigModels.Count > 0)
                {
                    // Sorting by SN comes before filtering, so the Default step with the smallest
                    // SN is chosen whatever its list position. For example, with SN 1 Complete and
                    // SN 2 and SN 3 Default, SN 2 is chosen.
                    ProcessConfigModel processConfigModel = CurrentLowProcessWorkOrder.listProcessConfigModels.OrderBy(sn => sn.SN).Where(ps => ps.ProcessStepState == SystemEnum.ProcessStepStateEnum.Default).FirstOrDefault();
                    if (processConfigModel != null)
                    {
                        // The step is marked Running before the copy, so the ProcessStepState
                        // copied into the config below is Running as well.
                        processConfigModel.ProcessStepState = SystemEnum.ProcessStepStateEnum.Running;

                        MixerRealTimeValueNotify.CurrentLowProcessConfig.WorkOrderNo = processConfigModel.WorkOrderNo;
                        MixerRealTimeValueNotify.CurrentLowProcessConfig.SN = processConfigModel.SN;
                        MixerRealTimeValueNotify.CurrentLowProcessConfig.StepNo = processConfigModel.StepNo;
                        MixerRealTimeValueNotify.CurrentLowProcessConfig.ConfigCode = processConfigModel.ConfigCode;
                        MixerRealTimeValueNotify.CurrentLowProcessConfig.Type = processConfigModel.Type;
                        MixerRealTimeValueNotify.CurrentLowProcessConfig.ProcessType = processConfigModel.ProcessType;
                        MixerRealTimeValueNotify.CurrentLowProcessConfig.MixingTime = processConfigModel.MixingTime;
                        MixerRealTimeValueNotify.CurrentLowProcessConfig.Temperature = processConfigModel.Temperature;
                        MixerRealTimeValueNotify.CurrentLowProcessConfig.HighLowSpeed = processConfigModel.HighLowSpeed;
                        MixerRealTimeValueNotify.CurrentLowProcessConfig.Condition = processConfigModel.Condition;
                        MixerRealTimeValueNotify.CurrentLowProcessConfig.ProcessMassage = processConfigModel.ProcessMassage;
                        MixerRealTimeValueNotify.CurrentLowProcessConfig.ProcessExecute = processConfigModel.ProcessExecute;
                        MixerRealTimeValueNotify.CurrentLowProcessConfig.ProcessStepState = processConfigModel.ProcessStepState;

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

                //显示当前工艺
                ShowLowProcess();
            }
            catch (Exception ex)
            {
                result = false;
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.WriteFile);
            }
            return result;
        }

        /// <summary>
        /// 显示当前工艺
        /// </summary>
        protected override void ShowLowProcess()
        {
            try
            {
                // The text is cleared first, so it stays empty when no step qualifies or when a
                // discharge step is still waiting for batches.
                CurrentLowProcessWorkOrder.LowMixerProcess = string.Empty;

                // Takes the first Default or Running step in list order, not by SN.
                ProcessConfigModel processConfigModel = CurrentLowProcessWorkOrder.listProcessConfigModels.Where(ps => ps.ProcessStepState == SystemEnum.ProcessStepStateEnum.Default || ps.ProcessStepState == SystemEnum.ProcessStepStateEnum.Running).FirstOrDefault();
                if (processConfigModel != null)
                {
                    // The discharge test reads the current config's type, not the chosen step's. A
                    // discharge message appears only when LowBatchList holds exactly
                    // SystemSetting.LowMixerBatch entries, for example 3 of 3 but not 2 of 3.
                    if (MixerRealTimeValueNotify.CurrentLowProcessConfig.ProcessType == SystemEnum.ProcessTypeEnum.LowDischarge)
                    {
                        if (CurrentLowProcessWorkOrder.LowBatchList.Count() == SystemSetting.LowMixerBatch)
                        {
                            CurrentLowProcessWorkOrder.LowMixerProcess = processConfigModel.ProcessMassage;
                        }
                    }
                    else
                    {
                        CurrentLowProcessWorkOrder.LowMixerProcess = processConfigModel.ProcessMassage;
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.WriteFile);
            }
        }

        /// <summary>
        /// 低混机工艺完成，更新工艺状态和下一步工艺
        /// </summary>
        protected override void OnLowMixerProcessUpdateProcessStateAndNextProcess()
        {
            try
            {
                // The Running step is marked Complete before the end check, so the step just
                // finished counts as done.
                UpdateCurrentLowProcessComplete();

                // True only when the list has steps and every one of them is Complete.
                if (CurrentLowProcessIsEnd())
                {
                    //所有工艺执行完成

                    //工艺执行完成初始化
                    arrLog = new ArrayList();
                    arrLog.Add("当前工艺是最后工艺，工艺结束初始化执行开始");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.WriteReadmeFile, LowProcessLogName);
                    if (mixerLowStation != null)
                    {
                        // When every step is done, the station is asked to initialize instead of
                        // receiving another step.
                        mixerLowStation.ProcessInitialize(true);
                    }
                }
                else
                {
                    //执行下一个工艺
                    if (UpdateCurrentLowProcessStep())
                    {
                        // Reached only when a next Default step was found and made current. If
                        // none is left but not all steps are Complete, nothing is written or
                        // logged.
                        arrLog = new ArrayList();
                        arrLog.Add("更新当前要执行的工艺CurrentProcess");
                        global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.WriteReadmeFile, LowProcessLogName);

                        //如果当前工艺不是排料工艺，或是排料工艺并且批次完成，写入工艺
                        if (MixerRealTimeValueNotify.CurrentLowProcessConfig.ProcessType != SystemEnum.ProcessTypeEnum.LowDischarge
                            || CurrentLowProcessWorkOrder.LowBatchList.Count() == SystemSetting.LowMixerBatch)
                        {
                            // Non-discharge steps are always written. A discharge step is written
                            // only when the batch count equals SystemSetting.LowMixerBatch.
                            arrLog = new ArrayList();
                            arrLog.Add("当前工艺不是排料工艺，或批次全部完成，写入低混工艺");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.WriteReadmeFile, LowProcessLogName);

                            if (mixerLowStation != null)
                            {
                                mixerLowStation.ProcessWrite();
                            }
                        }
                        else
                        {
                            // The discharge step stays Running in the config without being
                            // written. For example, with LowMixerBatch 3 and two entries in
                            // LowBatchList, 2 is not 3 and this branch is taken.
                            arrLog = new ArrayList();
                            arrLog.Add("当前工艺是排料工艺，批次未完成，低混不排料");
                            global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.WriteReadmeFile, LowProcessLogName);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.WriteFile);
            }
        }

        /// <summary>
        /// 更新当前工艺为完成状态
        /// </summary>
        private bool UpdateCurrentLowProcessComplete()
        {
            // Returns true whenever the list has entries, even if no step was Running and nothing
            // changed. A null or empty list, or an exception, gives false.
            bool result = false;
            try
            {
                if (CurrentLowProcessWorkOrder.listProcessConfigModels != null && CurrentLowProcessWorkOrder.listProcessConfigModels.Count > 0)
                {
                    // Only the first Running step in list order is marked Complete.
                    ProcessConfigModel processConfigModel = CurrentLowProcessWorkOrder.listProcessConfigModels.Where(ps => ps.ProcessStepState == SystemEnum.ProcessStepStateEnum.Running).FirstOrDefault();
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
            }
            catch (Exception ex)
            {
                result = false;
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.WriteFile);
            }
            return result;
        }

        /// <summary>
        /// 工艺是否完成
        /// </summary>
        /// <returns></returns>
        private bool CurrentLowProcessIsEnd()
        {
            // A null or empty list gives false. A work order with no low steps therefore never
            // takes the end branch; the search for a next step finds nothing and nothing is
            // written.
            bool result = false;
            try
            {
                if (CurrentLowProcessWorkOrder.listProcessConfigModels != null && CurrentLowProcessWorkOrder.listProcessConfigModels.Count > 0)
                {
                    if (CurrentLowProcessWorkOrder.listProcessConfigModels.Where(ps => ps.ProcessStepState != SystemEnum.ProcessStepStateEnum.Complete) != null)
                    {
                        // Counts the steps not yet Complete; zero means the whole sequence is
                        // done.
                        if (CurrentLowProcessWorkOrder.listProcessConfigModels.Where(ps => ps.ProcessStepState != SystemEnum.ProcessStepStateEnum.Complete).Count() == 0)
                        {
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
                }
                else
                {
                    result = false;
                }
            }
            catch (Exception ex)
            {
                result = false;
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.WriteFile);
            }
            return result;
        }

        /// <summary>
        /// 低混机工艺取消
        /// </summary>
        protected override void LowMixerProcessCancel()
        {
            try
            {
                if (MixerStateNotify.HighMixerControlMode) //Remote
                {
                    arrLog = new ArrayList();
                    arrLog.Add("高混新批次排料，工艺复归PC交握讯号执行开始");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.WriteReadmeFile, LowProcessLogName);

                    if (mixerLowStation != null)
                    {
                        // ProcessCancel is written into the real-time config the station was built
                        // with, before the reset call and only if the station exists.
                        MixerRealTimeValueNotify.CurrentLowProcessConfig.ProcessExecute = SystemEnum.ProcessExecute.ProcessCancel;

                        // This calls PCControlReset with false and, unlike the manual reset, does
                        // not clear alarms, dispose the work order or close the pause dialog.
                        mixerLowStation.PCControlReset(false);
                    }
                }
                else
                {
                    // In local control the cancel is only logged. The state, the config and the
                    // station are untouched.
                    arrLog = new ArrayList();
                    arrLog.Add("本控端，工艺复归PC交握讯号无法执行");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.WriteReadmeFile, LowProcessLogName);
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.WriteFile);
            }
        }

        /// <summary>
        /// 低混机工艺启动
        /// </summary>
        /// <param name="isNewStart">True:当前工单重新启动，False：相同工单批次重新启动</param>
        protected override void LowMixerProcessStart(bool isNewStart)
        {
            try
            {
                // isNewStart only changes the log text; both paths record the batch and start the
                // same way.
                if (isNewStart)
                {
                    arrLog = new ArrayList();
                    arrLog.Add("低混工艺重新开始，更新工艺明细");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.WriteReadmeFile, LowProcessLogName);
                }
                else
                {
                    arrLog = new ArrayList();
                    arrLog.Add("低混工艺新批次开始，不更新工艺明细");
                    global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.WriteReadmeFile, LowProcessLogName);
                }

                #region 每批次设置
                // A batch of 0 or less is not recorded. Each call appends CurrentBatch even if the
                // list already holds it, and the list count is what gets compared with
                // SystemSetting.LowMixerBatch for discharge steps.
                if (CurrentLowProcessWorkOrder.CurrentBatch > 0)
                {
                    CurrentLowProcessWorkOrder.LowBatchList.Add(CurrentLowProcessWorkOrder.CurrentBatch);
                    // The first five list entries are mirrored into LowBatch1 to LowBatch5; a
                    // sixth or later entry stays only in the list. For example, with LowBatchList
                    // [4, 5], LowBatch1 is 4 and LowBatch2 is 5, while LowBatch3 to LowBatch5 keep
                    // their earlier values.
                    for (int i = 0; i < CurrentLowProcessWorkOrder.LowBatchList.Count; i++)
                    {
                        switch (i)
                        {
                            case 0:
                                CurrentLowProcessWorkOrder.LowBatch1 = CurrentLowProcessWorkOrder.LowBatchList[0];
                                break;
                            case 1:
                                CurrentLowProcessWorkOrder.LowBatch2 = CurrentLowProcessWorkOrder.LowBatchList[1];
                                break;
                            case 2:
                                CurrentLowProcessWorkOrder.LowBatch3 = CurrentLowProcessWorkOrder.LowBatchList[2];
                                break;
                            case 3:
                                CurrentLowProcessWorkOrder.LowBatch4 = CurrentLowProcessWorkOrder.LowBatchList[3];
                                break;
                            case 4:
                                CurrentLowProcessWorkOrder.LowBatch5 = CurrentLowProcessWorkOrder.LowBatchList[4];
                                break;
                        }
                    }
                }
                #endregion

                // The batch is recorded first, so ShowLowProcess, which runs while the next step
                // is picked, already counts it.
                LowProcessRunStart();
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.WriteFile);
            }
        }

        /// <summary>
        /// 低混机工艺运行
        /// </summary>
        private void LowProcessRunStart()
        {
            try
            {
                // When no Default step remains, UpdateCurrentLowProcessStep returns false and the
                // station receives nothing.
                arrLog = new ArrayList();
                arrLog.Add("低混工艺运行开始");
                global::Common.Log.GetIns().WriteReadmeLog(arrLog, global::Common.Log.LogType.WriteReadmeFile, LowProcessLogName);

                //更新当前要执行的工艺
                if (UpdateCurrentLowProcessStep())
                {
                    // Unlike the step-completion path, this write has no discharge batch check, so
                    // the chosen step is written whatever its type.
                    if (mixerLowStation != null)
                    {
                        //发送共享信息
                        mixerLowStation.ProcessWrite();
                    }
                }
            }
            catch (Exception ex)
            {
                global::Common.Log.GetIns().WriteErrorLog(ex, global::Common.Log.LogType.WriteFile);
            }
        }
        #endregion
    }
}
