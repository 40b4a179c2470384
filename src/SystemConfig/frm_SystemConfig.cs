/*
 * Shows and edits the device parameters of up to six sections (main, assistant, liquid, rubber,
 * banbury and high/low mixer), each kept in its own OPC group and shown in its own tab and grid.
 * The constructor finds the device channel for the machine, and InitLoad loads translations, then
 * recreates the group of each enabled section. ShowConfig builds a SystemConfig list from each
 * group's item definitions, binds it, and starts an asynchronous read. Read-complete handlers
 * scale the raw values into those lists and rebind the grids through SetDgvDataSource, which moves
 * the work onto the UI thread. Saving from the context menu scales the grid values back into the
 * group items and writes them asynchronously; each write completion triggers a new read, and
 * closing the form removes the groups from the server.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Common;
using DeviceServiceEx.Device;
using DeviceServiceEx.NetWork;
using OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass;

namespace OPC.AutoWeighingSystem.Business.SystemConfig
{
    public partial class frm_SystemConfig : Form
    {
        /// <summary>
        /// Settings from the constructor. ScaleType's length and the RubberScaleExist,
        /// UseAutomaticControl and UseHighMixerControl flags decide which tabs and groups exist.
        /// MachineType and BlankingWay filter the items of the main and assistant sections.
        /// </summary>
        private SystemSetting systemSetting;
        /// <summary>
        /// Server taken from OPCSystemSetting. Groups are checked, removed and created on it by
        /// name, where the name is the channel's Name followed by "_IOConfig_" and the section.
        /// </summary>
        private DeviceServiceEx.IOPCServer IOPCServer;
        /// <summary>
        /// Channel whose LineNo equals the machine ID. Its Name prefixes every group name, and its
        /// ListItems holds the group definitions that ShowConfig reads. When no channel matches it
        /// is null, so the first Name access in InitLoad throws, the catch logs it, and no group is
        /// created.
        /// </summary>
        private Channel<Group<Item>> IDeviceChannel;
        /// <summary>
        /// One group handle per section. A handle stays null when its section is disabled or when
        /// an existing group of the same name could not be removed. GetSystemParameter,
        /// SaveSystemParameter and the handlers below dereference these handles without checking.
        /// </summary>
        private DeviceServiceEx.IOPCGroup IOPCGroupIOConfigMain;
        private DeviceServiceEx.IOPCGroup IOPCGroupIOConfigAssistant;
        private DeviceServiceEx.IOPCGroup IOPCGroupIOConfigLiquid;
        private DeviceServiceEx.IOPCGroup IOPCGroupIOConfigRubber;
        private DeviceServiceEx.IOPCGroup IOPCGroupIOConfigBanbury;
        private DeviceServiceEx.IOPCGroup IOPCGroupIOConfigHighLowMixer;
        /// <summary>
        /// Rows bound to the main grid. The read handler updates each entry's Value in place,
        /// matching on ClientHandle, and then rebinds the grid.
        /// </summary>
        private List<SystemConfig> listIOConfigMain = new List<SystemConfig>();
        /// <summary>
        /// ClientHandles, as strings, of main items whose Type contains "_C" after its first
        /// character. On save, values for these handles must lie between 4 and 999. ShowConfig adds
        /// to this list without clearing it, which does not change the result of Contains.
        /// </summary>
        private List<string> ltMC = new List<string>();
        private List<SystemConfig> listIOConfigAssistant = new List<SystemConfig>();
        /// <summary>
        /// Same as ltMC, for the assistant section's items, checked when the assistant tab is
        /// saved.
        /// </summary>
        private List<string> ltAC = new List<string>();
        private List<SystemConfig> listIOConfigLiquid = new List<SystemConfig>();
        private List<SystemConfig> listIOConfigRubber = new List<SystemConfig>();
        private List<SystemConfig> listIOConfigBanbury = new List<SystemConfig>();
        private List<SystemConfig> listIOConfigHighLowMixer = new List<SystemConfig>();
        /// <summary>
        /// Translation rows with ControlName and ControlText columns, filled by SetLanguage. They
        /// supply control texts, parameter display names and the W1081 range message. ShowConfig
        /// and SaveSystemParameter filter the table by ControlName, so they rely on that column
        /// being present.
        /// </summary>
        private DataTable dtLang = new DataTable();
        /// <summary>
        /// First character of ScaleType. "L" switches the main item filter so that it keeps only
        /// items whose Type ends in "L".
        /// </summary>
        private string MasterScaleType = string.Empty;
        /// <summary>
        /// Second character of ScaleType, used the same way for the assistant filter; it stays
        /// empty when ScaleType has fewer than two characters.
        /// </summary>
        private string AssistantScaleType = string.Empty;

        /// <summary>
        /// Builds the designer layout only. No server, channel or groups are set, so saving or
        /// closing reaches null references, which the handlers' catch blocks log.
        /// </summary>
        public frm_SystemConfig()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets the server, channel, settings and scale types before InitLoad, because InitLoad
        /// reads all of them. InitializeComponent must run first because InitLoad detaches tab
        /// pages and binds the grids.
        /// </summary>
        public frm_SystemConfig(SystemSetting systemSetting)
        {
            InitializeComponent();
            this.IOPCServer = OPCSystemSetting.IOPCServer;
            // LineNo is compared as a string, so MachineID is converted with ToString before
            // matching; the first match wins.
            this.IDeviceChannel = OPCSystemSetting.IDeviceService.ListItems.Where(line => line.LineNo == systemSetting.MachineID.ToString()).FirstOrDefault();
            this.systemSetting = systemSetting;
            // The length checks avoid an index error. For example, ScaleType "WL" gives Master "W"
            // and Assistant "L", and an empty ScaleType leaves both empty.
            MasterScaleType = systemSetting.ScaleType.Length > 0 ? systemSetting.ScaleType[0].ToString() : string.Empty;
            AssistantScaleType = systemSetting.ScaleType.Length > 1 ? systemSetting.ScaleType[1].ToString() : string.Empty;
            InitLoad();
        }

        /// <summary>
        /// Runs once from the constructor. SetLanguage runs first, because ShowConfig looks up
        /// display names in dtLang. Each section then follows the same pattern: remove any group
        /// with the same name, recreate it, subscribe the read and write handlers, and call
        /// ShowConfig. Disabled sections have their tab detached instead. Any exception stops the
        /// remaining sections and is logged, so later tabs stay empty.
        /// </summary>
        private void InitLoad()
        {
            try
            {
                SetLanguage();
                // An existing group of this name is removed before CreateGroup. If RemoveGroup
                // returns false, no group is created, the handle stays null and the tab shows no
                // rows.
                if (IOPCServer.ExistGroup(IDeviceChannel.Name + "_IOConfig_Main"))
                {
                    if (IOPCServer.RemoveGroup(IDeviceChannel.Name + "_IOConfig_Main"))
                    {
                        IOPCGroupIOConfigMain = IOPCServer.CreateGroup(IDeviceChannel, "IOConfig_Main", null);
                        // The handlers are subscribed before ShowConfig, because ShowConfig ends
                        // with GetSystemParameter, whose read result arrives through
                        // AsyncReadComplete.
                        IOPCGroupIOConfigMain.AsyncReadComplete += new ReceiveEvent.AsyncReadCompleteEventHandler(IOPCGroupIOConfigMain_AsyncReadComplete);
                        IOPCGroupIOConfigMain.AsyncWriteComplete += new ReceiveEvent.AsyncWriteCompleteEventHandler(IOPCGroupIOConfigMain_AsyncWriteComplete);
                        ShowConfig(IDeviceChannel, "IOConfig_Main");
                    }
                }
                else
                {
                    IOPCGroupIOConfigMain = IOPCServer.CreateGroup(IDeviceChannel, "IOConfig_Main", null);
                    IOPCGroupIOConfigMain.AsyncReadComplete += new ReceiveEvent.AsyncReadCompleteEventHandler(IOPCGroupIOConfigMain_AsyncReadComplete);
                    IOPCGroupIOConfigMain.AsyncWriteComplete += new ReceiveEvent.AsyncWriteCompleteEventHandler(IOPCGroupIOConfigMain_AsyncWriteComplete);
                    ShowConfig(IDeviceChannel, "IOConfig_Main");
                }

                // ScaleType's length counts the scales. The main group is created for any length,
                // the assistant group when the length exceeds 1, and the liquid group when it
                // exceeds 2; for example, "WWL" creates all three.
                if (systemSetting.ScaleType.Length > 1)
                {
                    if (IOPCServer.ExistGroup(IDeviceChannel.Name + "_IOConfig_Assistant"))
                    {
                        if (IOPCServer.RemoveGroup(IDeviceChannel.Name + "_IOConfig_Assistant"))
                        {
                            IOPCGroupIOConfigAssistant = IOPCServer.CreateGroup(IDeviceChannel, "IOConfig_Assistant", null);
                            IOPCGroupIOConfigAssistant.AsyncReadComplete += new ReceiveEvent.AsyncReadCompleteEventHandler(IOPCGroupIOConfigAssistant_AsyncReadComplete);
                            IOPCGroupIOConfigAssistant.AsyncWriteComplete += new ReceiveEvent.AsyncWriteCompleteEventHandler(IOPCGroupIOConfigAssistant_AsyncWriteComplete);
                            ShowConfig(IDeviceChannel, "IOConfig_Assistant");
                        }
                    }
                    else
                    {
                        IOPCGroupIOConfigAssistant = IOPCServer.CreateGroup(IDeviceChannel, "IOConfig_Assistant", null);
                        IOPCGroupIOConfigAssistant.AsyncReadComplete += new ReceiveEvent.AsyncReadCompleteEventHandler(IOPCGroupIOConfigAssistant_AsyncReadComplete);
                        IOPCGroupIOConfigAssistant.AsyncWriteComplete += new ReceiveEvent.AsyncWriteCompleteEventHandler(IOPCGroupIOConfigAssistant_AsyncWriteComplete);
                        ShowConfig(IDeviceChannel, "IOConfig_Assistant");
                    }
                }
                if (systemSetting.ScaleType.Length > 2)
                {
                    if (IOPCServer.ExistGroup(IDeviceChannel.Name + "_IOConfig_Liquid"))
                    {
                        if (IOPCServer.RemoveGroup(IDeviceChannel.Name + "_IOConfig_Liquid"))
                        {
                            IOPCGroupIOConfigLiquid = IOPCServer.CreateGroup(IDeviceChannel, "IOConfig_Liquid", null);
                            IOPCGroupIOConfigLiquid.AsyncReadComplete += new ReceiveEvent.AsyncReadCompleteEventHandler(IOPCGroupIOConfigLiquid_AsyncReadComplete);
                            IOPCGroupIOConfigLiquid.AsyncWriteComplete += new ReceiveEvent.AsyncWriteCompleteEventHandler(IOPCGroupIOConfigLiquid_AsyncWriteComplete);
                            ShowConfig(IDeviceChannel, "IOConfig_Liquid");
                        }
                    }
                    else
                    {
                        IOPCGroupIOConfigLiquid = IOPCServer.CreateGroup(IDeviceChannel, "IOConfig_Liquid", null);
                        IOPCGroupIOConfigLiquid.AsyncReadComplete += new ReceiveEvent.AsyncReadCompleteEventHandler(IOPCGroupIOConfigLiquid_AsyncReadComplete);
                        IOPCGroupIOConfigLiquid.AsyncWriteComplete += new ReceiveEvent.AsyncWriteCompleteEventHandler(IOPCGroupIOConfigLiquid_AsyncWriteComplete);
                        ShowConfig(IDeviceChannel, "IOConfig_Liquid");
                    }
                }
                // Without a rubber scale the tab is detached from the tab control, so it cannot be
                // selected and no rubber group is created.
                if (!systemSetting.RubberScaleExist)
                {
                    tabPage4.Parent = null;
                }
                else
                {
                    if (IOPCServer.ExistGroup(IDeviceChannel.Name + "_IOConfig_Rubber"))
                    {
                        if (IOPCServer.RemoveGroup(IDeviceChannel.Name + "_IOConfig_Rubber"))
                        {
                            IOPCGroupIOConfigRubber = IOPCServer.CreateGroup(IDeviceChannel, "IOConfig_Rubber", null);
                            IOPCGroupIOConfigRubber.AsyncReadComplete += new ReceiveEvent.AsyncReadCompleteEventHandler(IOPCGroupIOConfigRubber_AsyncReadComplete);
                            IOPCGroupIOConfigRubber.AsyncWriteComplete += new ReceiveEvent.AsyncWriteCompleteEventHandler(IOPCGroupIOConfigRubber_AsyncWriteComplete);
                            ShowConfig(IDeviceChannel, "IOConfig_Rubber");
                        }
                    }
                    else
                    {
                        IOPCGroupIOConfigRubber = IOPCServer.CreateGroup(IDeviceChannel, "IOConfig_Rubber", null);
                        IOPCGroupIOConfigRubber.AsyncReadComplete += new ReceiveEvent.AsyncReadCompleteEventHandler(IOPCGroupIOConfigRubber_AsyncReadComplete);
                        IOPCGroupIOConfigRubber.AsyncWriteComplete += new ReceiveEvent.AsyncWriteCompleteEventHandler(IOPCGroupIOConfigRubber_AsyncWriteComplete);
                        ShowConfig(IDeviceChannel, "IOConfig_Rubber");
                    }
                }
                // The banbury tab and group depend on UseAutomaticControl in the same way.
                if (!systemSetting.UseAutomaticControl)
                {
                    tabPage5.Parent = null;
                }
                else
                {
                    if (IOPCServer.ExistGroup(IDeviceChannel.Name + "_IOConfig_Banbury"))
                    {
                        if (IOPCServer.RemoveGroup(IDeviceChannel.Name + "_IOConfig_Banbury"))
                        {
                            IOPCGroupIOConfigBanbury = IOPCServer.CreateGroup(IDeviceChannel, "IOConfig_Banbury", null);
                            IOPCGroupIOConfigBanbury.AsyncReadComplete += new ReceiveEvent.AsyncReadCompleteEventHandler(IOPCGroupIOConfigBanbury_AsyncReadComplete);
                            IOPCGroupIOConfigBanbury.AsyncWriteComplete += new ReceiveEvent.AsyncWriteCompleteEventHandler(IOPCGroupIOConfigBanbury_AsyncWriteComplete);
                            ShowConfig(IDeviceChannel, "IOConfig_Banbury");
                        }
                    }
                    else
                    {
                        IOPCGroupIOConfigBanbury = IOPCServer.CreateGroup(IDeviceChannel, "IOConfig_Banbury", null);
                        IOPCGroupIOConfigBanbury.AsyncReadComplete += new ReceiveEvent.AsyncReadCompleteEventHandler(IOPCGroupIOConfigBanbury_AsyncReadComplete);
                        IOPCGroupIOConfigBanbury.AsyncWriteComplete += new ReceiveEvent.AsyncWriteCompleteEventHandler(IOPCGroupIOConfigBanbury_AsyncWriteComplete);
                        ShowConfig(IDeviceChannel, "IOConfig_Banbury");
                    }
                }

                // The mixer tab and group depend on UseHighMixerControl in the same way.
                if (!systemSetting.UseHighMixerControl)
                {
                    tabHLMixer.Parent = null;
                }
                else
                {
                    if (IOPCServer.ExistGroup(IDeviceChannel.Name + "_IOConfig_HighLowMixer"))
                    {
                        if (IOPCServer.RemoveGroup(IDeviceChannel.Name + "_IOConfig_HighLowMixer"))
                        {
                            IOPCGroupIOConfigHighLowMixer = IOPCServer.CreateGroup(IDeviceChannel, "IOConfig_HighLowMixer", null);
                            IOPCGroupIOConfigHighLowMixer.AsyncReadComplete += new ReceiveEvent.AsyncReadCompleteEventHandler(IOPCGroupIOConfigHighLowMixer_AsyncReadComplete);
                            IOPCGroupIOConfigHighLowMixer.AsyncWriteComplete += new ReceiveEvent.AsyncWriteCompleteEventHandler(IOPCGroupIOConfigHighLowMixer_AsyncWriteComplete);
                            ShowConfig(IDeviceChannel, "IOConfig_HighLowMixer");
                        }
                    }
                    else
                    {
                        IOPCGroupIOConfigHighLowMixer = IOPCServer.CreateGroup(IDeviceChannel, "IOConfig_HighLowMixer", null);
                        IOPCGroupIOConfigHighLowMixer.AsyncReadComplete += new ReceiveEvent.AsyncReadCompleteEventHandler(IOPCGroupIOConfigHighLowMixer_AsyncReadComplete);
                        IOPCGroupIOConfigHighLowMixer.AsyncWriteComplete += new ReceiveEvent.AsyncWriteCompleteEventHandler(IOPCGroupIOConfigHighLowMixer_AsyncWriteComplete);
                        ShowConfig(IDeviceChannel, "IOConfig_HighLowMixer");
                    }
                }

                // Assistant and liquid tabs are detached by count at the end. Length 1 removes
                // both, length 2 removes only the liquid tab, and length 3 or more, or 0, leaves
                // both in place.
                switch (systemSetting.ScaleType.Length)
                {
                    case 1:
                        {
                            tabPage2.Parent = null;
                            tabPage3.Parent = null;
                        }
                        break;
                    case 2:
                        tabPage3.Parent = null;
                        break;
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not shown, so a failed load leaves the form open with
                // empty or partly filled tabs.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.OPCSystemSetting);
            }
        }

        #region 密炼机参数
        /// <summary>
        /// After a write finishes, the group is read again, so the grid shows the values the device
        /// reports rather than what was typed.
        /// </summary>
        void IOPCGroupIOConfigBanbury_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            GetSystemParameter("IOConfig_Banbury");
        }

        /// <summary>
        /// Applies a read result to the banbury list. Values are used only when no item has a false
        /// ResultID or a quality of "bad", compared without regard to case; otherwise the grid
        /// keeps its previous values. Each list entry takes the first item with the same
        /// ClientHandle, and entries without a match keep their value.
        /// </summary>
        void IOPCGroupIOConfigBanbury_AsyncReadComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                // A null result array ends the handler with no change to the grid.
                if (ItemValues == null) return;
                // One failed or bad-quality item rejects the whole batch, so the grid never shows
                // a mix of new and old values.
                if (ItemValues.Where(v => !v.ResultID || v.Quality.ToLower() == "bad").Count() == 0)
                {
                    foreach (SystemConfig systemConfig in listIOConfigBanbury)
                    {
                        foreach (Item item in ItemValues)
                        {
                            if (systemConfig.ClientHandle == item.ClientHandle)
                            {
                                // Raw values are integers scaled by 10^DecimalDigit. For example,
                                // raw 1234 with DecimalDigit 2 gives 12.34, and with DecimalDigit
                                // 0 it stays 1234.
                                systemConfig.Value = item.DecimalValue / Math.Pow(10, systemConfig.DecimalDigit);
                                break;
                            }
                        }
                    }
                    // The handler can run on a non-UI thread; SetDgvDataSource checks
                    // InvokeRequired before touching the grid.
                    SetDgvDataSource(listIOConfigBanbury, "IOConfig_Banbury");
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.OPCSystemSetting);
            }
        }
        #endregion

        #region 混合机参数
        /// <summary>
        /// Re-reads the mixer group after a write, so the grid reflects the device's stored values.
        /// </summary>
        void IOPCGroupIOConfigHighLowMixer_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            GetSystemParameter("IOConfig_HighLowMixer");
        }

        /// <summary>
        /// Applies a mixer read result with the same rules as the banbury handler: the whole batch
        /// is skipped on any failed or bad item, matching is by ClientHandle, and values are
        /// divided by 10^DecimalDigit.
        /// </summary>
        void IOPCGroupIOConfigHighLowMixer_AsyncReadComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                if (ItemValues == null) return;
                if (ItemValues.Where(v => !v.ResultID || v.Quality.ToLower() == "bad").Count() == 0)
                {
                    foreach (SystemConfig systemConfig in listIOConfigHighLowMixer)
                    {
                        foreach (Item item in ItemValues)
                        {
                            if (systemConfig.ClientHandle == item.ClientHandle)
                            {
                                systemConfig.Value = item.DecimalValue / Math.Pow(10, systemConfig.DecimalDigit);
                                break;
                            }

                        }
                    }
                    SetDgvDataSource(listIOConfigHighLowMixer, "IOConfig_HighLowMixer");
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.OPCSystemSetting);
            }
        }
        #endregion

        #region 胶料秤系统参数
        /// <summary>
        /// Re-reads the rubber group after a write completes.
        /// </summary>
        void IOPCGroupIOConfigRubber_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            GetSystemParameter("IOConfig_Rubber");
        }

        /// <summary>
        /// Applies a rubber read result, dividing raw values by 10^DecimalDigit; any failed or
        /// bad-quality item makes it skip the batch.
        /// </summary>
        void IOPCGroupIOConfigRubber_AsyncReadComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                if (ItemValues == null) return;
                if (ItemValues.Where(v => !v.ResultID || v.Quality.ToLower() == "bad").Count() == 0)
                {
                    foreach (SystemConfig systemConfig in listIOConfigRubber)
                    {
                        foreach (Item item in ItemValues)
                        {
                            if (systemConfig.ClientHandle == item.ClientHandle)
                            {
                                systemConfig.Value = item.DecimalValue / Math.Pow(10, systemConfig.DecimalDigit);
                                break;
                            }

                        }
                    }
                    SetDgvDataSource(listIOConfigRubber, "IOConfig_Rubber");
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.OPCSystemSetting);
            }
        }
        #endregion

        #region 液料秤系统参数
        /// <summary>
        /// Re-reads the liquid group after a write completes.
        /// </summary>
        void IOPCGroupIOConfigLiquid_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            GetSystemParameter("IOConfig_Liquid");
        }

        /// <summary>
        /// Applies a liquid read result to listIOConfigLiquid with the same batch-quality check and
        /// scaling as the other sections.
        /// </summary>
        void IOPCGroupIOConfigLiquid_AsyncReadComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                if (ItemValues == null) return;
                if (ItemValues.Where(v => !v.ResultID || v.Quality.ToLower() == "bad").Count() == 0)
                {
                    foreach (SystemConfig systemConfig in listIOConfigLiquid)
                    {
                        foreach (Item item in ItemValues)
                        {
                            if (systemConfig.ClientHandle == item.ClientHandle)
                            {
                                systemConfig.Value = item.DecimalValue / Math.Pow(10, systemConfig.DecimalDigit);
                                break;
                            }

                        }
                    }
                    SetDgvDataSource(listIOConfigLiquid, "IOConfig_Liquid");
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.OPCSystemSetting);
            }
        }
        #endregion

        #region 副料秤系统参数
        /// <summary>
        /// Re-reads the assistant group after a write completes.
        /// </summary>
        void IOPCGroupIOConfigAssistant_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            GetSystemParameter("IOConfig_Assistant");
        }

        /// <summary>
        /// Applies an assistant read result to listIOConfigAssistant, rejecting the batch when any
        /// item failed or has bad quality.
        /// </summary>
        void IOPCGroupIOConfigAssistant_AsyncReadComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                if (ItemValues == null) return;
                if (ItemValues.Where(v => !v.ResultID || v.Quality.ToLower() == "bad").Count() == 0)
                {
                    foreach (SystemConfig systemConfig in listIOConfigAssistant)
                    {
                        foreach (Item item in ItemValues)
                        {
                            if (systemConfig.ClientHandle == item.ClientHandle)
                            {
                                systemConfig.Value = item.DecimalValue / Math.Pow(10, systemConfig.DecimalDigit);
                                break;
                            }

                        }
                    }
                    SetDgvDataSource(listIOConfigAssistant, "IOConfig_Assistant");
                }
            }
            catch (Exception ex)
            {

                Log.GetIns().WriteErrorLog(ex, Log.LogType.OPCSystemSetting);
            }
        }
        #endregion

        #region 主料秤系统参数

        /// <summary>
        /// Re-reads the main group after a write, so values rounded or clamped by the device show
        /// up in the grid.
        /// </summary>
        void IOPCGroupIOConfigMain_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {

            GetSystemParameter("IOConfig_Main");
        }

        /// <summary>
        /// Applies a main read result. The list entries are updated in place, so the rows built by
        /// ShowConfig keep their names and handles and only Value changes.
        /// </summary>
        void IOPCGroupIOConfigMain_AsyncReadComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                if (ItemValues == null) return;
                if (ItemValues.Where(v => !v.ResultID || v.Quality.ToLower() == "bad").Count() == 0)
                {
                    foreach (SystemConfig systemConfig in listIOConfigMain)
                    {
                        foreach (Item item in ItemValues)
                        {
                            if (systemConfig.ClientHandle == item.ClientHandle)
                            {
                                // For example, raw 50 with DecimalDigit 1 shows as 5.
                                systemConfig.Value = item.DecimalValue / Math.Pow(10, systemConfig.DecimalDigit);
                                break;
                            }

                        }
                    }
                    SetDgvDataSource(listIOConfigMain, "IOConfig_Main");
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.OPCSystemSetting);
            }
        }
        #endregion

        /// <summary>
        /// Starts an asynchronous read of one section's group on a BackgroundWorker, so the UI
        /// thread does not wait on the server call. The result does not return here; it arrives in
        /// that group's AsyncReadComplete handler. An unknown group name does nothing, and a null
        /// group handle throws inside DoWork, where the exception is logged.
        /// </summary>
        private void GetSystemParameter(string groupName)
        {
            try
            {
                using (BackgroundWorker b = new BackgroundWorker())
                {
                    b.DoWork += (send, args) =>
                    {
                        try
                        {
                            switch (groupName)
                            {
                                case "IOConfig_Main":
                                    // null is passed as the item argument together with the
                                    // group's own TransactionID; the read-complete handler
                                    // receives whatever items the server returns.
                                    IOPCGroupIOConfigMain.AsyncRead(null, IOPCGroupIOConfigMain.DeviceGroup.TransactionID);
                                    break;
                                case "IOConfig_Assistant":
                                    IOPCGroupIOConfigAssistant.AsyncRead(null, IOPCGroupIOConfigAssistant.DeviceGroup.TransactionID);
                                    break;
                                case "IOConfig_Liquid":
                                    IOPCGroupIOConfigLiquid.AsyncRead(null, IOPCGroupIOConfigLiquid.DeviceGroup.TransactionID);
                                    break;
                                case "IOConfig_Rubber":
                                    IOPCGroupIOConfigRubber.AsyncRead(null, IOPCGroupIOConfigRubber.DeviceGroup.TransactionID);
                                    break;
                                case "IOConfig_Banbury":
                                    IOPCGroupIOConfigBanbury.AsyncRead(null, IOPCGroupIOConfigBanbury.DeviceGroup.TransactionID);
                                    break;
                                case "IOConfig_HighLowMixer":
                                    IOPCGroupIOConfigHighLowMixer.AsyncRead(null, IOPCGroupIOConfigHighLowMixer.DeviceGroup.TransactionID);
                                    break;
                            }

                        }
                        catch (Exception ex)
                        {
                            Log.GetIns().WriteErrorLog(ex, Log.LogType.OPCSystemSetting);
                        }
                    };
                    // The completion handler disposes the worker once its work has ended.
                    b.RunWorkerCompleted += (send, args) =>
                    {
                        b.Dispose();
                    };
                    b.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.OPCSystemSetting);
            }
        }

        /// <summary>
        /// Matches SetDgvDataSource's signature, so the method can call itself through
        /// Control.Invoke.
        /// </summary>
        private delegate void dgvDelegate(List<SystemConfig> listConfig, string groupName);
        /// <summary>
        /// Binds a section's list to its grid. Called off the UI thread, it calls itself through
        /// Invoke and waits, and the nested call, now on the UI thread, takes the else branch. An
        /// empty list returns before binding, so the grid keeps its previous rows.
        /// </summary>
        private void SetDgvDataSource(List<SystemConfig> listConfig, string groupName)
        {
            try
            {
                if (listConfig.Count <= 0) return;
                switch (groupName)
                {
                    case "IOConfig_Main":
                        if (dgvM.InvokeRequired)
                        {
                            dgvM.Invoke(new dgvDelegate(SetDgvDataSource), listConfig, groupName);
                        }
                        else
                        {
                            // AutoGenerateColumns is turned off so the designer's columns are
                            // kept; they bind by DataPropertyName to ItemName, ClientHandle,
                            // ShowMassage, DecimalDigit and Value.
                            dgvM.AutoGenerateColumns = false;
                            // ToArray gives a new array object each call, so assigning it makes
                            // the grid rebind and show values that changed inside the same
                            // SystemConfig objects.
                            dgvM.DataSource = listConfig.ToArray();
                        }
                        break;
                    case "IOConfig_Assistant":
                        if (dgvA.InvokeRequired)
                        {
                            dgvA.Invoke(new dgvDelegate(SetDgvDataSource), listConfig, groupName);
                        }
                        else
                        {
                            dgvA.AutoGenerateColumns = false;
                            dgvA.DataSource = listConfig.ToArray();
                        }
                        break;
                    case "IOConfig_Liquid":
                        if (dgvL.InvokeRequired)
                        {
                            dgvL.Invoke(new dgvDelegate(SetDgvDataSource), listConfig, groupName);
                        }
                        else
                        {
                            dgvL.AutoGenerateColumns = false;
                            dgvL.DataSource = listConfig.ToArray();
                        }
                        break;
                    case "IOConfig_Rubber":
                        if (dgvR.InvokeRequired)
                        {
                            dgvR.Invoke(new dgvDelegate(SetDgvDataSource), listConfig, groupName);
                        }
                        else
                        {
                            dgvR.AutoGenerateColumns = false;
                            dgvR.DataSource = listConfig.ToArray();
                        }
                        break;
                    case "IOConfig_Banbury":
                        if (dgvB.InvokeRequired)
                        {
                            dgvB.Invoke(new dgvDelegate(SetDgvDataSource), listConfig, groupName);
                        }
                        else
                        {
                            dgvB.AutoGenerateColumns = false;
                            dgvB.DataSource = listConfig.ToArray();
                        }
                        break;
                    case "IOConfig_HighLowMixer":
                        if (dgvHighMixer.InvokeRequired)
                        {
                            dgvHighMixer.Invoke(new dgvDelegate(SetDgvDataSource), listConfig, groupName);
                        }
                        else
                        {
                            dgvHighMixer.AutoGenerateColumns = false;
                            dgvHighMixer.DataSource = listConfig.ToArray();
                        }
                        break;
                }

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.OPCSystemSetting);
            }
        }

        /// <summary>
        /// Builds a section's list from the item definitions of the group with this name in the
        /// channel. When no such group exists it returns without reading. Each kept item becomes a
        /// SystemConfig with Value 0 and a display name from dtLang, or the item Name when there is
        /// no translation. The list is bound at once, showing zeros, and then GetSystemParameter
        /// fetches the real values. Only the main and assistant sections filter items.
        /// </summary>
        private void ShowConfig(Channel<Group<Item>> channel, string groupName)
        {
            try
            {
                Group<Item> group = channel.ListItems.Where(n => n.Name == groupName).FirstOrDefault();
                if (group == null) return;
                switch (groupName)
                {
                    case "IOConfig_Main":
                        // Clearing first keeps repeated calls from duplicating rows.
                        listIOConfigMain.Clear();
                        foreach (Item item in group.ListItems)
                        {
                            // Filter rules. When the scale type is not "L" and MachineType is "2"
                            // or "3", only Type "L" is skipped; for other machine types, types
                            // starting with "R" are skipped as well. When the scale type is "L",
                            // only types ending in "L" are kept. For example, Type "R1" is skipped
                            // for MachineType "1" but kept for "2".
                            if (MasterScaleType != "L")
                            {
                                if (systemSetting.MachineType == "2" || systemSetting.MachineType == "3")
                                {
                                    if (item.Type == "L") continue;
                                }
                                else
                                {
                                    if (item.Type.IndexOf("R") == 0 || item.Type == "L") continue;
                                }
                            }
                            else
                            {
                                // Takes the last character of Type. An empty Type makes Substring
                                // throw, which the catch logs, leaving the list partly built and
                                // no read started.
                                if (item.Type.Substring(item.Type.Length - 1) != "L") continue;
                            }

                            // Items of Type "W" are kept only when BlankingWay's first character
                            // is 'Y'; a null or empty BlankingWay drops them.
                            if (item.Type == "W")
                            {
                                if (systemSetting.BlankingWay == null || systemSetting.BlankingWay.Count() <= 0 || systemSetting.BlankingWay[0] != 'Y') continue;
                            }
                            SystemConfig systemConfig = new SystemConfig();
                            // The first translation row whose ControlName equals the item Name
                            // supplies the display text.
                            DataRow[] drs = dtLang.Select("ControlName='" + item.Name + "'");
                            // Here ItemName holds the item's ItemID, while the other sections
                            // store the display text in it. The ItemName column is hidden, and
                            // saving matches rows by ClientHandle, not ItemName.
                            systemConfig.ItemName = item.ItemID;
                            systemConfig.ClientHandle = item.ClientHandle;
                            systemConfig.ServerHandle = item.ServerHandle;
                            systemConfig.ShowMassage = drs.Length > 0 ? drs[0]["ControlText"].ToString() : item.Name;
                            systemConfig.DecimalDigit = item.DecimalDigit;
                            // Zero is shown until the asynchronous read fills in the real value.
                            systemConfig.Value = 0;
                            listIOConfigMain.Add(systemConfig);
                            // IndexOf > 0 requires "_C" after the first character: "T_C" is
                            // recorded, a Type starting with "_C" is not. Recorded handles get the
                            // 4 to 999 check on save.
                            if (item.Type.IndexOf("_C") > 0)
                            {
                                ltMC.Add(item.ClientHandle.ToString());
                            }
                        }
                        SetDgvDataSource(listIOConfigMain, groupName);
                        break;
                    case "IOConfig_Assistant":
                        listIOConfigAssistant.Clear();
                        foreach (Item item in group.ListItems)
                        {
                            if (AssistantScaleType != "L")
                            {
                                if ((systemSetting.MachineType == "2" || systemSetting.MachineType == "3"))
                                {
                                    if (item.Type == "L") continue;
                                }
                                else
                                {
                                    if (item.Type.IndexOf("R") == 0 || item.Type == "L") continue;
                                }
                            }
                            else
                            {
                                if (item.Type.Substring(item.Type.Length - 1) != "L") continue;
                            }
                            if (item.Type == "W")
                            {
                                // The assistant section checks BlankingWay's second character, so
                                // it needs at least two characters and a 'Y' at index 1 to keep
                                // "W" items.
                                if (systemSetting.BlankingWay == null || systemSetting.BlankingWay.Count() <= 1 || systemSetting.BlankingWay[1] != 'Y') continue;
                            }

                            SystemConfig systemConfig = new SystemConfig();
                            DataRow[] drs = dtLang.Select("ControlName='" + item.Name + "'");
                            systemConfig.ItemName = drs.Length > 0 ? drs[0]["ControlText"].ToString() : item.Name;
                            systemConfig.ClientHandle = item.ClientHandle;
                            systemConfig.ServerHandle = item.ServerHandle;
                            systemConfig.ShowMassage = drs.Length > 0 ? drs[0]["ControlText"].ToString() : item.Name;
                            systemConfig.DecimalDigit = item.DecimalDigit;
                            systemConfig.Value = 0;
                            listIOConfigAssistant.Add(systemConfig);
                            if (item.Type.IndexOf("_C") > 0)
                            {
                                ltAC.Add(item.ClientHandle.ToString());
                            }
                        }
                        SetDgvDataSource(listIOConfigAssistant, groupName);
                        break;
                    case "IOConfig_Liquid":
                        listIOConfigLiquid.Clear();
                        foreach (Item item in group.ListItems)
                        {
                            // Liquid, rubber, banbury and mixer items are taken without filtering;
                            // each one in the group becomes a row.
                            SystemConfig systemConfig = new SystemConfig();
                            DataRow[] drs = dtLang.Select("ControlName='" + item.Name + "'");
                            systemConfig.ItemName = drs.Length > 0 ? drs[0]["ControlText"].ToString() : item.Name;
                            systemConfig.ClientHandle = item.ClientHandle;
                            systemConfig.ServerHandle = item.ServerHandle;
                            systemConfig.ShowMassage = drs.Length > 0 ? drs[0]["ControlText"].ToString() : item.Name;
                            systemConfig.DecimalDigit = item.DecimalDigit;
                            systemConfig.Value = 0;
                            listIOConfigLiquid.Add(systemConfig);
                        }
                        SetDgvDataSource(listIOConfigLiquid, groupName);
                        break;
                    case "IOConfig_Rubber":
                        listIOConfigRubber.Clear();
                        foreach (Item item in group.ListItems)
                        {
                            SystemConfig systemConfig = new SystemConfig();
                            DataRow[] drs = dtLang.Select("ControlName='" + item.Name + "'");
                            systemConfig.ItemName = drs.Length > 0 ? drs[0]["ControlText"].ToString() : item.Name;
                            systemConfig.ClientHandle = item.ClientHandle;
                            systemConfig.ServerHandle = item.ServerHandle;
                            systemConfig.ShowMassage = drs.Length > 0 ? drs[0]["ControlText"].ToString() : item.Name;
                            systemConfig.DecimalDigit = item.DecimalDigit;
                            systemConfig.Value = 0;
                            listIOConfigRubber.Add(systemConfig);
                        }
                        SetDgvDataSource(listIOConfigRubber, groupName);
                        break;
                    case "IOConfig_Banbury":
                        listIOConfigBanbury.Clear();
                        foreach (Item item in group.ListItems)
                        {
                            SystemConfig systemConfig = new SystemConfig();
                            DataRow[] drs = dtLang.Select("ControlName='" + item.Name + "'");
                            systemConfig.ItemName = drs.Length > 0 ? drs[0]["ControlText"].ToString() : item.Name;
                            systemConfig.ClientHandle = item.ClientHandle;
                            systemConfig.ServerHandle = item.ServerHandle;
                            systemConfig.ShowMassage = drs.Length > 0 ? drs[0]["ControlText"].ToString() : item.Name;
                            systemConfig.DecimalDigit = item.DecimalDigit;
                            systemConfig.Value = 0;
                            listIOConfigBanbury.Add(systemConfig);
                        }
                        SetDgvDataSource(listIOConfigBanbury, groupName);
                        break;
                    case "IOConfig_HighLowMixer":
                        listIOConfigHighLowMixer.Clear();
                        foreach (Item item in group.ListItems)
                        {
                            DataRow[] drs = dtLang.Select("ControlName='" + item.Name + "'");
                            SystemConfig systemConfig = new SystemConfig();
                            systemConfig.ItemName = drs.Length > 0 ? drs[0]["ControlText"].ToString() : item.Name;
                            systemConfig.ClientHandle = item.ClientHandle;
                            systemConfig.ServerHandle = item.ServerHandle;
                            systemConfig.ShowMassage = drs.Length > 0 ? drs[0]["ControlText"].ToString() : item.Name;
                            systemConfig.DecimalDigit = item.DecimalDigit;
                            systemConfig.Value = 0;
                            listIOConfigHighLowMixer.Add(systemConfig);
                        }
                        SetDgvDataSource(listIOConfigHighLowMixer, groupName);
                        break;

                }
                // Starts the read after binding; the read handler then replaces the zeros in
                // place.
                GetSystemParameter(groupName);
            }
            catch (Exception ex)
            {
                // Errors are logged only, so the tab stays empty or partly filled without a
                // message.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.OPCSystemSetting);
            }
        }

        /// <summary>
        /// The context menu is shared by all grids, so the selected tab decides which section is
        /// saved. Validate first commits the focused control's pending edit, which fires
        /// CellValidated rounding, and EndEdit commits the grid's current cell before its values
        /// are read. Tabs are matched by Name, so a save for a renamed tab page does nothing.
        /// </summary>
        private void tsmiSave_Click(object sender, EventArgs e)
        {
            try
            {
                this.Validate();
                switch (tabControl1.SelectedTab.Name)
                {
                    case "tabPage1":
                        {
                            dgvM.EndEdit();
                            SaveSystemParameter("IOConfig_Main");
                        }
                        break;
                    case "tabPage2":
                        {
                            dgvA.EndEdit();
                            SaveSystemParameter("IOConfig_Assistant");
                        }
                        break;
                    case "tabPage3":
                        {
                            dgvL.EndEdit();
                            SaveSystemParameter("IOConfig_Liquid");
                        }
                        break;
                    case "tabPage4":
                        {
                            dgvR.EndEdit();
                            SaveSystemParameter("IOConfig_Rubber");
                        }
                        break;
                    case "tabPage5":
                        {
                            dgvB.EndEdit();
                            SaveSystemParameter("IOConfig_Banbury");
                        }
                        break;
                    case "tabHLMixer":
                        {
                            dgvHighMixer.EndEdit();
                            SaveSystemParameter("IOConfig_HighLowMixer");
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.OPCSystemSetting);
            }
        }

        /// <summary>
        /// Writes the grid values of one section to the device. After ResetDeviceGroupValue, each
        /// group item takes the value from the grid row with the same ClientHandle, scaled as
        /// floor(value × 10^DecimalDigit). Items without a row, such as those filtered out by
        /// ShowConfig, are not set from the grid. The whole item array is then written, and the
        /// write-complete handler re-reads the group.
        /// </summary>
        private void SaveSystemParameter(string groupName)
        {
            try
            {
                string str_Message = string.Empty;
                Dictionary<int, object> Items = new Dictionary<int, object>();
                switch (groupName)
                {
                    case "IOConfig_Main":
                        {
                            Items.Clear();
                            IOPCGroupIOConfigMain.ResetDeviceGroupValue();
                            foreach (Item item in IOPCGroupIOConfigMain.DeviceGroup.ListItems)
                            {
                                foreach (DataGridViewRow dgvr in dgvM.Rows)
                                {
                                    // The hidden ClientHandle cell holds the bound int, so it is
                                    // unboxed for the comparison.
                                    if (item.ClientHandle == (int)dgvr.Cells["ClientHandleM"].Value)
                                    {
                                        // Handles recorded in ltMC must hold a value from 4 to
                                        // 999. For example, 3 and 999.5 are rejected and 4 is
                                        // accepted. On rejection the message is built and the
                                        // inner break leaves the row loop; the check below then
                                        // leaves the item loop, so the write does not happen.
                                        if (ltMC.Contains(item.ClientHandle.ToString()))
                                        {
                                            // An empty cell counts as "0", which fails the range
                                            // check.
                                            string inum = dgvr.Cells["IOValueM"].Value == null ? "0" : dgvr.Cells["IOValueM"].Value.ToString();
                                            if (Convert.ToDecimal(inum) < 4 || Convert.ToDecimal(inum) > 999)
                                            {
                                                DataRow[] drs = dtLang.Select("ControlName='W1081'");
                                                // The W1081 translation, or the default text, is a
                                                // format string with two placeholders: the row's
                                                // display name and the allowed range.
                                                str_Message = drs.Length > 0 ? drs[0]["ControlText"].ToString() : "{0}，范围必须为：{1}";
                                                str_Message = string.Format(str_Message, dgvr.Cells["IONameM"].Value.ToString(), "4s-999s");
                                                break;
                                            }
                                        }
                                        // double.Parse uses the current culture. Math.Floor rounds
                                        // toward negative infinity: 12.345 with DecimalDigit 2
                                        // becomes 1234, and -0.55 with DecimalDigit 1 becomes -6.
                                        item.Value = Math.Floor((decimal)double.Parse(dgvr.Cells["IOValueM"].Value == null ? "0" : dgvr.Cells["IOValueM"].Value.ToString()) * (decimal)Math.Pow(10, item.DecimalDigit));
                                        break;
                                    }
                                }
                                if (!string.IsNullOrWhiteSpace(str_Message))
                                {
                                    break;
                                }
                            }
                            if (!string.IsNullOrWhiteSpace(str_Message))
                            {
                                // The message is shown and nothing is written, so the device keeps
                                // its previous values.
                                MessageBox.Show(str_Message);
                                return;
                            }
                            // All items of the group are written, including those whose values did
                            // not change.
                            IOPCGroupIOConfigMain.AsyncWrite(IOPCGroupIOConfigMain.DeviceGroup.ListItems.ToArray(), IOPCGroupIOConfigMain.DeviceGroup.TransactionID);
                        }
                        break;
                    case "IOConfig_Assistant":
                        {
                            Items.Clear();
                            IOPCGroupIOConfigAssistant.ResetDeviceGroupValue();
                            foreach (Item item in IOPCGroupIOConfigAssistant.DeviceGroup.ListItems)
                            {
                                foreach (DataGridViewRow dgvr in dgvA.Rows)
                                {
                                    if (item.ClientHandle == (int)dgvr.Cells["ClientHandleA"].Value)
                                    {
                                        if (ltAC.Contains(item.ClientHandle.ToString()))
                                        {
                                            string inum = dgvr.Cells["IOValueA"].Value == null ? "0" : dgvr.Cells["IOValueA"].Value.ToString();
                                            if (Convert.ToDecimal(inum) < 4 || Convert.ToDecimal(inum) > 999)
                                            {
                                                DataRow[] drs = dtLang.Select("ControlName='W1081'");
                                                str_Message = drs.Length > 0 ? drs[0]["ControlText"].ToString() : "{0}，范围必须为：{1}";
                                                str_Message = string.Format(str_Message, dgvr.Cells["IONameA"].Value.ToString(), "4s-999s");
                                                break;
                                            }
                                        }
                                        item.Value = Math.Floor((decimal)double.Parse(dgvr.Cells["IOValueA"].Value == null ? "0" : dgvr.Cells["IOValueA"].Value.ToString()) * (decimal)Math.Pow(10, item.DecimalDigit));
                                        break;
                                    }
                                }
                                if (!string.IsNullOrWhiteSpace(str_Message))
                                {
                                    break;
                                }
                            }
                            if (!string.IsNullOrWhiteSpace(str_Message))
                            {
                                MessageBox.Show(str_Message);
                                return;
                            }
                            IOPCGroupIOConfigAssistant.AsyncWrite(IOPCGroupIOConfigAssistant.DeviceGroup.ListItems.ToArray(), IOPCGroupIOConfigAssistant.DeviceGroup.TransactionID);
                        }
                        break;
                    case "IOConfig_Liquid":
                        {
                            Items.Clear();
                            // The liquid, rubber, banbury and mixer sections have no range check;
                            // every matched row is scaled and written the same way.
                            IOPCGroupIOConfigLiquid.ResetDeviceGroupValue();
                            foreach (Item item in IOPCGroupIOConfigLiquid.DeviceGroup.ListItems)
                            {
                                foreach (DataGridViewRow dgvr in dgvL.Rows)
                                {
                                    if (item.ClientHandle == (int)dgvr.Cells["ClientHandleL"].Value)
                                    {
                                        // For example, 2.5 with DecimalDigit 1 is written as 25.
                                        item.Value = Math.Floor((decimal)double.Parse(dgvr.Cells["IOValueL"].Value == null ? "0" : dgvr.Cells["IOValueL"].Value.ToString()) * (decimal)Math.Pow(10, item.DecimalDigit));
                                        break;
                                    }
                                }
                            }
                            IOPCGroupIOConfigLiquid.AsyncWrite(IOPCGroupIOConfigLiquid.DeviceGroup.ListItems.ToArray(), IOPCGroupIOConfigLiquid.DeviceGroup.TransactionID);
                        }
                        break;
                    case "IOConfig_Rubber":
                        {
                            Items.Clear();
                            IOPCGroupIOConfigRubber.ResetDeviceGroupValue();
                            foreach (Item item in IOPCGroupIOConfigRubber.DeviceGroup.ListItems)
                            {
                                foreach (DataGridViewRow dgvr in dgvR.Rows)
                                {
                                    if (item.ClientHandle == (int)dgvr.Cells["ClientHandleR"].Value)
                                    {
                                        item.Value = Math.Floor((decimal)double.Parse(dgvr.Cells["IOValueR"].Value == null ? "0" : dgvr.Cells["IOValueR"].Value.ToString()) * (decimal)Math.Pow(10, item.DecimalDigit));
                                        break;
                                    }
                                }
                            }
                            IOPCGroupIOConfigRubber.AsyncWrite(IOPCGroupIOConfigRubber.DeviceGroup.ListItems.ToArray(), IOPCGroupIOConfigRubber.DeviceGroup.TransactionID);
                        }
                        break;
                    case "IOConfig_Banbury":
                        {
                            Items.Clear();
                            IOPCGroupIOConfigBanbury.ResetDeviceGroupValue();
                            foreach (Item item in IOPCGroupIOConfigBanbury.DeviceGroup.ListItems)
                            {
                                foreach (DataGridViewRow dgvr in dgvB.Rows)
                                {
                                    if (item.ClientHandle == (int)dgvr.Cells["ClientHandleB"].Value)
                                    {
                                        item.Value = Math.Floor((decimal)double.Parse(dgvr.Cells["IOValueB"].Value == null ? "0" : dgvr.Cells["IOValueB"].Value.ToString()) * (decimal)Math.Pow(10, item.DecimalDigit));
                                        break;
                                    }
                                }
                            }
                            IOPCGroupIOConfigBanbury.AsyncWrite(IOPCGroupIOConfigBanbury.DeviceGroup.ListItems.ToArray(), IOPCGroupIOConfigBanbury.DeviceGroup.TransactionID);
                        }
                        break;
                    case "IOConfig_HighLowMixer":
                        {
                            Items.Clear();
                            IOPCGroupIOConfigHighLowMixer.ResetDeviceGroupValue();
                            foreach (Item item in IOPCGroupIOConfigHighLowMixer.DeviceGroup.ListItems)
                            {
                                foreach (DataGridViewRow dgvr in dgvHighMixer.Rows)
                                {
                                    if (item.ClientHandle == (int)dgvr.Cells["ClientHandleH"].Value)
                                    {
                                        item.Value = Math.Floor((decimal)double.Parse(dgvr.Cells["IOValueH"].Value == null ? "0" : dgvr.Cells["IOValueH"].Value.ToString()) * (decimal)Math.Pow(10, item.DecimalDigit));
                                        break;
                                    }
                                }
                            }
                            IOPCGroupIOConfigHighLowMixer.AsyncWrite(IOPCGroupIOConfigHighLowMixer.DeviceGroup.ListItems.ToArray(), IOPCGroupIOConfigHighLowMixer.DeviceGroup.TransactionID);
                        }
                        break;

                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.OPCSystemSetting);
            }
        }

        #region DataError
        /// <summary>
        /// With a handler attached, the grid does not show its own error dialog. Instead, text that
        /// cannot be converted to the bound Value type is reported with the exception's message,
        /// and the cell stays in edit.
        /// </summary>
        private void dgvM_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            MessageBox.Show(e.Exception.Message);
        }

        private void dgvA_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            MessageBox.Show(e.Exception.Message);
        }

        private void dgvL_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            MessageBox.Show(e.Exception.Message);
        }

        private void dgvR_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            MessageBox.Show(e.Exception.Message);
        }

        private void dgvB_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            MessageBox.Show(e.Exception.Message);
        }

        private void dgvHighMixer_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            MessageBox.Show(e.Exception.Message);
        }
        #endregion

        #region CellValidated
        /// <summary>
        /// After any cell in a row is validated, the row's Value is rounded to its DecimalDigit
        /// places. Math.Round on decimal rounds half to even, so 2.345 with 2 digits becomes 2.34
        /// and 2.355 becomes 2.36. In the main grid, a null Value becomes 0.
        /// </summary>
        private void dgvM_CellValidated(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // Rows without a DecimalDigit are left as they are.
                if (dgvM.Rows[e.RowIndex].Cells["DecimalDigitsM"].Value == null) return;
                int digit = int.Parse(dgvM.Rows[e.RowIndex].Cells["DecimalDigitsM"].Value.ToString());
                dgvM.Rows[e.RowIndex].Cells["IOValueM"].Value = dgvM.Rows[e.RowIndex].Cells["IOValueM"].Value == null ? 0 : Math.Round(decimal.Parse(dgvM.Rows[e.RowIndex].Cells["IOValueM"].Value.ToString()), digit);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex, Log.LogType.OPCSystemSetting);
            }
        }

        private void dgvA_CellValidated(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                if (dgvA.Rows[e.RowIndex].Cells["DecimalDigitsA"].Value == null) return;
                int digit = int.Parse(dgvA.Rows[e.RowIndex].Cells["DecimalDigitsA"].Value.ToString());
                // Unlike the main grid, a null Value throws at ToString before the blank check;
                // the catch shows and logs it. A blank string becomes 0.
                dgvA.Rows[e.RowIndex].Cells["IOValueA"].Value = string.IsNullOrWhiteSpace(dgvA.Rows[e.RowIndex].Cells["IOValueA"].Value.ToString()) ? 0 : Math.Round(decimal.Parse(dgvA.Rows[e.RowIndex].Cells["IOValueA"].Value.ToString()), digit);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex, Log.LogType.OPCSystemSetting);
            }
        }

        private void dgvL_CellValidated(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                if (dgvL.Rows[e.RowIndex].Cells["DecimalDigitsL"].Value == null) return;
                int digit = int.Parse(dgvL.Rows[e.RowIndex].Cells["DecimalDigitsL"].Value.ToString());
                // Liquid values are rounded in the same way, to the row's DecimalDigit places.
                dgvL.Rows[e.RowIndex].Cells["IOValueL"].Value = string.IsNullOrWhiteSpace(dgvL.Rows[e.RowIndex].Cells["IOValueL"].Value.ToString()) ? 0 : Math.Round(decimal.Parse(dgvL.Rows[e.RowIndex].Cells["IOValueL"].Value.ToString()), digit);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex, Log.LogType.OPCSystemSetting);
            }
        }

        private void dgvR_CellValidated(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                if (dgvR.Rows[e.RowIndex].Cells["DecimalDigitsR"].Value == null) return;
                int digit = int.Parse(dgvR.Rows[e.RowIndex].Cells["DecimalDigitsR"].Value.ToString());
                // Rubber values are rounded to the row's DecimalDigit places; a blank cell becomes
                // 0.
                dgvR.Rows[e.RowIndex].Cells["IOValueR"].Value = string.IsNullOrWhiteSpace(dgvR.Rows[e.RowIndex].Cells["IOValueR"].Value.ToString()) ? 0 : Math.Round(decimal.Parse(dgvR.Rows[e.RowIndex].Cells["IOValueR"].Value.ToString()), digit);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex, Log.LogType.OPCSystemSetting);
            }
        }

        private void dgvB_CellValidated(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                if (dgvB.Rows[e.RowIndex].Cells["DecimalDigitsB"].Value == null) return;
                int digit = int.Parse(dgvB.Rows[e.RowIndex].Cells["DecimalDigitsB"].Value.ToString());
                // Banbury values follow the same rounding rule.
                dgvB.Rows[e.RowIndex].Cells["IOValueB"].Value = string.IsNullOrWhiteSpace(dgvB.Rows[e.RowIndex].Cells["IOValueB"].Value.ToString()) ? 0 : Math.Round(decimal.Parse(dgvB.Rows[e.RowIndex].Cells["IOValueB"].Value.ToString()), digit);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex, Log.LogType.OPCSystemSetting);
            }
        }

        private void dgvHighMixer_CellValidated(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                if (dgvHighMixer.Rows[e.RowIndex].Cells["DecimalDigitsH"].Value == null) return;
                int digit = int.Parse(dgvHighMixer.Rows[e.RowIndex].Cells["DecimalDigitsH"].Value.ToString());
                // Mixer values follow the same rounding rule.
                dgvHighMixer.Rows[e.RowIndex].Cells["IOValueH"].Value = string.IsNullOrWhiteSpace(dgvHighMixer.Rows[e.RowIndex].Cells["IOValueH"].Value.ToString()) ? 0 : Math.Round(decimal.Parse(dgvHighMixer.Rows[e.RowIndex].Cells["IOValueH"].Value.ToString()), digit);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex, Log.LogType.OPCSystemSetting);
            }
        }
        #endregion

        #region 多语言
        /// <summary>
        /// Loads this form's translation rows by its Name. When any exist, it translates the
        /// control tree and then the menu items. Failures are shown and logged, and dtLang then
        /// keeps whatever it held before the failed call.
        /// </summary>
        private void SetLanguage()
        {
            try
            {
                AutoScale.BLL.B_WordBank b = new AutoScale.BLL.B_WordBank();
                dtLang = b.GetMultiLanguageWords(this.Name);

                if (dtLang != null && dtLang.Rows.Count > 0)
                {
                    ChgLang(this, dtLang);
                    ChgLang2(dtLang);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex, Log.LogType.OPCSystemSetting);
            }
        }
        /// <summary>
        /// Sets a control's Text from the row whose ControlName equals its Name, then walks its
        /// direct children. Exact Label and Button types, not subclasses, get their Text.
        /// DataGridView children get their column headers. Every child is then passed to ChgLang
        /// again, so tab pages and grids nested in the tab control are reached.
        /// </summary>
        private void ChgLang(Control ctl, DataTable dt)
        {
            string sname = ctl.Name;
            DataRow[] drs = dt.Select("ControlName='" + sname + "'");
            if (drs.Length > 0) ctl.Text = drs[0]["ControlText"].ToString();
            #region 在这里做所有属性处理
            foreach (Control acl in ctl.Controls)
            {
                if (acl.GetType() == typeof(Label))
                {
                    sname = acl.Name;
                    drs = dt.Select("ControlName='" + sname + "'");
                    if (drs.Length > 0)
                    {
                        StringBuilder sb = new StringBuilder(drs[0]["ControlText"].ToString());
                        // Translations store line breaks as the literal two-character escapes,
                        // which are turned into real line breaks here.
                        sb.Replace("\\r\\n", "\r\n");
                        acl.Text = sb.ToString();
                    }
                }
                else if (acl.GetType() == typeof(Button))
                {
                    sname = acl.Name;
                    drs = dt.Select("ControlName='" + sname + "'");
                    if (drs.Length > 0)
                    {
                        StringBuilder sb = new StringBuilder(drs[0]["ControlText"].ToString());
                        sb.Replace("\\r\\n", "\r\n");
                        acl.Text = sb.ToString();
                    }
                }
                else if (acl.GetType() == typeof(DataGridView))
                {
                    // Headers are matched by column Name, such as IOValueM or IOValueA, so each
                    // grid's columns need their own translation rows.
                    foreach (DataGridViewColumn column in ((DataGridView)acl).Columns)
                    {
                        sname = column.Name;
                        drs = dt.Select("ControlName='" + sname + "'");
                        if (drs.Length > 0)
                        {
                            StringBuilder sb = new StringBuilder(drs[0]["ControlText"].ToString());
                            sb.Replace("\\r\\n", "\r\n");
                            column.HeaderText = sb.ToString();
                        }
                    }
                }
                ChgLang(acl, dt);
            }
            #endregion
        }

        /// <summary>
        /// Menu strips and status strips are not in the Controls tree, so they are found through
        /// reflection over the form's private instance fields, chosen by the field type's name.
        /// Every item in a context menu must be a ToolStripMenuItem; otherwise the foreach cast
        /// throws and SetLanguage's catch reports it.
        /// </summary>
        private void ChgLang2(DataTable dt)
        {
            DataRow[] drs;
            FieldInfo[] f = this.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance);
            for (int i = 0; i < f.Length; i++)
            {
                switch (f[i].FieldType.Name)
                {
                    case "ContextMenuStrip":
                        // A null field value makes the loop throw, which SetLanguage catches.
                        ContextMenuStrip contextMenuStrip = (ContextMenuStrip)f[i].GetValue(this);
                        foreach (ToolStripMenuItem tsmi in contextMenuStrip.Items)
                        {
                            drs = dt.Select("ControlName='" + tsmi.Name + "'");
                            if (drs.Length > 0)
                            {
                                StringBuilder sb = new StringBuilder(drs[0]["ControlText"].ToString());
                                sb.Replace("\\r\\n", "\r\n");
                                tsmi.Text = sb.ToString();
                            }

                        }
                        break;
                    case "StatusStrip":
                        StatusStrip status = (StatusStrip)f[i].GetValue(this);
                        foreach (var item in status.Items)
                        {
                            // Only ToolStripStatusLabel items are translated, and their text is
                            // used without the line-break replacement.
                            if (item.GetType() == typeof(ToolStripStatusLabel))
                            {
                                ToolStripStatusLabel tssl = (ToolStripStatusLabel)item;
                                drs = dt.Select("ControlName='" + tssl.Name + "'");
                                if (drs.Length > 0) tssl.Text = drs[0]["ControlText"].ToString();
                            }
                        }
                        break;
                }
            }
        }
        #endregion

        /// <summary>
        /// Removes every section group whose name exists on the server, whether or not this form
        /// created it, so the server holds none of these groups after the form closes. An exception
        /// stops the remaining removals and is logged.
        /// </summary>
        private void frm_SystemConfig_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                if (IOPCServer.ExistGroup(IDeviceChannel.Name + "_IOConfig_Main"))
                {
                    IOPCServer.RemoveGroup(IDeviceChannel.Name + "_IOConfig_Main");
                }
                if (IOPCServer.ExistGroup(IDeviceChannel.Name + "_IOConfig_Assistant"))
                {
                    IOPCServer.RemoveGroup(IDeviceChannel.Name + "_IOConfig_Assistant");
                }
                if (IOPCServer.ExistGroup(IDeviceChannel.Name + "_IOConfig_Liquid"))
                {
                    IOPCServer.RemoveGroup(IDeviceChannel.Name + "_IOConfig_Liquid");
                }
                if (IOPCServer.ExistGroup(IDeviceChannel.Name + "_IOConfig_Rubber"))
                {
                    IOPCServer.RemoveGroup(IDeviceChannel.Name + "_IOConfig_Rubber");
                }
                if (IOPCServer.ExistGroup(IDeviceChannel.Name + "_IOConfig_Banbury"))
                {
                    IOPCServer.RemoveGroup(IDeviceChannel.Name + "_IOConfig_Banbury");
                }
                if (IOPCServer.ExistGroup(IDeviceChannel.Name + "_IOConfig_HighLowMixer"))
                {
                    IOPCServer.RemoveGroup(IDeviceChannel.Name + "_IOConfig_HighLowMixer");
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.OPCSystemSetting);
            }
        }
    }
}
