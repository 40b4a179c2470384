/*
 * Opens the parameter form over Device.xml and the in-memory server. It checks the tabs, grid rows
 * and labels, what saving writes to the server, what an out-of-range or edited value does, and
 * which groups are left after closing. The constructor fixes the UI culture to en-US, so texts are
 * expected in English, and it sets the static OPCSystemSetting service and server before any form
 * is made. Private fields and handlers are reached by reflection by name, so renaming them breaks
 * these tests at run time. Values reach the form asynchronously, so tests run the message loop
 * through Pump until a condition holds and assert afterwards.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DeviceServiceEx;
using DeviceServiceEx.Device;
using OPC.AutoWeighingSystem.Business.Common.SystemManage.SystemClass;
using OPC.AutoWeighingSystem.Business.SystemConfig;
using Xunit;

namespace Business.Tests
{
    /// <summary>
    /// The parameter dialog over the example's device and word table, joined as the example joins it.
    /// </summary>
    [Collection("WinForms")]
    public class SystemConfigDialogTests : IDisposable
    {
        private readonly OPCServer server;
        private readonly DeviceService deviceService;
        private frm_SystemConfig form;

        /// <summary>
        /// xunit runs the tests of one collection one after another and builds a new instance,
        /// server and device model for each test.
        /// </summary>
        public SystemConfigDialogTests()
        {
            // Fixes the culture on the thread that creates the form, so its texts come out in
            // English, as TextsComeFromTheWordTable asserts.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
            deviceService = DeviceService.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Device.xml"));
            server = new OPCServer(deviceService);
            OPCSystemSetting.IDeviceService = deviceService;
            OPCSystemSetting.IOPCServer = server;
        }

        public void Dispose()
        {
            // Closing a shown form disposes it, so a test that already closed the form is skipped
            // here.
            if (form != null && !form.IsDisposed) form.Close();
        }

        private static SystemSetting AllTabs()
        {
            // Under these settings, OpeningShowsEveryTabWithScaledControllerValues expects all six
            // tabs and four main rows.
            return new SystemSetting { MachineID = 1, ScaleType = "MAL", MachineType = "2", BlankingWay = "YY", RubberScaleExist = true, UseAutomaticControl = true, UseHighMixerControl = true };
        }

        private void Open(SystemSetting setting)
        {
            form = new frm_SystemConfig(setting);
            form.Show();
            // Waits up to five seconds for the main grid to have rows and at least one nonzero
            // value, so that the controller values are in place and not only the rows.
            Pump(() => Grid("dgvM").Rows.Count > 0 && Rows("dgvM").Any(r => r.Value != 0));
        }

        private T Field<T>(string name)
        {
            // A field name that is not found makes GetValue run on null and throw
            // NullReferenceException.
            return (T)typeof(frm_SystemConfig).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        private DataGridView Grid(string name)
        {
            return Field<DataGridView>(name);
        }

        private SystemConfig[] Rows(string grid)
        {
            // Each row's DataBoundItem is the SystemConfig it shows.
            return Grid(grid).Rows.Cast<DataGridViewRow>().Select(r => (SystemConfig)r.DataBoundItem).ToArray();
        }

        private void Call(string method, params object[] args)
        {
            // Invokes a private handler by name; any exception it throws comes back wrapped in
            // TargetInvocationException.
            typeof(frm_SystemConfig).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
        }

        private static void Pump(Func<bool> done, int milliseconds = 5000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done() && watch.ElapsedMilliseconds < milliseconds)
            {
                // DoEvents runs pending messages, letting queued control updates happen between
                // polls every 20 ms.
                Application.DoEvents();
                Thread.Sleep(20);
            }
            // A last DoEvents after success or timeout; Pump never fails by itself, so callers
            // assert afterwards.
            Application.DoEvents();
        }

        /// <summary>
        /// Runs the action and closes the message box it shows, returning the box's text.
        /// </summary>
        private string MessageShownBy(Action action)
        {
            string message = null;
            // A WinForms timer ticks on this thread's message loop, which keeps running inside the
            // modal box that action waits on, so a tick can close the box and let action return.
            System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 100 };
            closer.Tick += (s, e) =>
            {
                // The box is taken to be the first open form other than the dialog; ticks before
                // it appears do nothing.
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != form);
                if (box == null) return;
                // The text comes from a private msgbox_text field when the box's type has one, and
                // otherwise from the box's title.
                message = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(box) ?? box.Text;
                box.Close();
            };
            closer.Start();
            action();
            closer.Stop();
            // Null when no box was shown while action ran.
            return message;
        }

        [Fact]
        public void OpeningShowsEveryTabWithScaledControllerValues()
        {
            Open(AllTabs());

            TabControl tabs = Field<TabControl>("tabControl1");
            Assert.Equal(new[] { "tabPage1", "tabPage2", "tabPage3", "tabPage4", "tabPage5", "tabHLMixer" }, tabs.TabPages.Cast<TabPage>().Select(t => t.Name));
            // The mixer grid's values may arrive after the main grid's, so they get their own
            // wait.
            Pump(() => Rows("dgvHighMixer").Any(r => r.Value != 0));
            // The liquid item is left out; rubber items stay for machine type 2, blanking items for 'Y'.
            Assert.Equal(new[] { "Discharge delay (s)", "Tolerance (kg)", "Rubber delay (s)", "Blanking time (s)" }, Rows("dgvM").Select(r => r.ShowMassage));
            // Values as shown after scaling; other tests expect the shown tolerance of 12.34 to be
            // held as 1234 in memory.
            Assert.Equal(new[] { 12.5, 12.34, 3, 4.5 }, Rows("dgvM").Select(r => r.Value));
            Assert.Equal(new[] { 120.5, 60 }, Rows("dgvHighMixer").Select(r => r.Value));
        }

        [Theory]
        [InlineData("L", "2", "YY", false, "tabPage1,tabPage5,tabHLMixer", "MainLiquidValve")]
        [InlineData("MA", "1", "NY", true, "tabPage1,tabPage2,tabPage4,tabPage5,tabHLMixer", "Discharge delay (s),Tolerance (kg)")]
        public void OpeningFollowsScaleTypeMachineTypeAndBlankingWay(string scaleType, string machineType, string blankingWay, bool rubber, string tabs, string mainRows)
        {
            // The "L" case shows only three tabs and a main row labelled by its item name. The
            // "MA" case, with machine type 1 and blanking way "NY", drops the rubber and blanking
            // rows that AllTabs shows.
            Open(new SystemSetting { MachineID = 1, ScaleType = scaleType, MachineType = machineType, BlankingWay = blankingWay, RubberScaleExist = rubber, UseAutomaticControl = true, UseHighMixerControl = true });

            Assert.Equal(tabs, string.Join(",", Field<TabControl>("tabControl1").TabPages.Cast<TabPage>().Select(t => t.Name)));
            // A label missing from the word table falls back to the item name.
            Assert.Equal(mainRows, string.Join(",", Rows("dgvM").Select(r => r.ShowMassage)));
        }

        [Theory]
        [InlineData(20.559, 20.55, 2055)]
        // 10.2 * 100 is just below 1020 in double arithmetic.
        [InlineData(10.2, 10.2, 1020)]
        public void SavingWritesTheScaledValueAndReadsItBack(double entered, double shown, double written)
        {
            Open(AllTabs());
            DataGridView grid = Grid("dgvM");
            // Row 1 is the tolerance row, stored under MainTolerance. Entering 20.559 is expected
            // to write 2055, a hundred times the value with the rest dropped, and to read back as
            // 20.55; entering 10.2 must write 1020.
            grid.Rows[1].Cells["IOValueM"].Value = entered;

            // Invokes the save handler directly, with the form as sender.
            Call("tsmiSave_Click", form, EventArgs.Empty);

            Func<double> tolerance = () => DeviceMemory.Read(server, deviceService.ListItems[0], "IOConfig_Main")["MainTolerance"];
            // The grid is read back once the write is done.
            Pump(() => tolerance() == written && Rows("dgvM")[1].Value == shown);
            Assert.Equal(shown, Rows("dgvM")[1].Value);
            Assert.Equal(written, tolerance());
            // The unedited discharge delay, shown as 12.5, must read 125 in memory after the save.
            Assert.Equal(125, DeviceMemory.Read(server, deviceService.ListItems[0], "IOConfig_Main")["MainDischargeDelay"]);
        }

        [Fact]
        public void SavingAnOutOfRangeValueShowsTheMessageAndWritesNothing()
        {
            Open(AllTabs());
            // Row 0, the discharge delay, gets 3.9, below the 4 s the message names; row 1 gets
            // 50.
            Grid("dgvM").Rows[0].Cells["IOValueM"].Value = 3.9;
            Grid("dgvM").Rows[1].Cells["IOValueM"].Value = 50;
            string message = MessageShownBy(() => Call("tsmiSave_Click", form, EventArgs.Empty));
            // Gives any write 300 ms to reach the server before memory is checked.
            Pump(() => false, 300);
            Assert.Equal("Discharge delay (s): the value must lie in 4s-999s", message);
            // 1234 is the tolerance's starting value, shown as 12.34, so the in-range 50 in row 1
            // was not written either.
            Assert.Equal(1234, DeviceMemory.Read(server, deviceService.ListItems[0], "IOConfig_Main")["MainTolerance"]);
        }

        [Fact]
        public void AnEditedValueIsRoundedToItsRowsDecimals()
        {
            // .NET Framework's grid converts a cell value to the bound property's type; Mono's does
            // not, so the test gives the row type a descriptor that converts as .NET does.
            TypeDescriptionProvider provider = new ConvertingProvider(TypeDescriptor.GetProvider(typeof(SystemConfig)));
            // The provider applies to every SystemConfig in the process until it is removed, which
            // is why it is removed right after the handler runs.
            TypeDescriptor.AddProvider(provider, typeof(SystemConfig));
            Open(AllTabs());
            Grid("dgvM").Rows[1].Cells["IOValueM"].Value = 12.345;

            // Raises the grid's validated handler for column 4, row 1; the value is in range, so
            // no message box is expected.
            string message = MessageShownBy(() => Call("dgvM_CellValidated", Grid("dgvM"), new DataGridViewCellEventArgs(4, 1)));
            TypeDescriptor.RemoveProvider(provider, typeof(SystemConfig));

            Assert.Null(message);

            // 12.345 is expected back in the cell as 12.34, the row's two decimals.
            Assert.Equal(12.34, Grid("dgvM").Rows[1].Cells["IOValueM"].Value);
        }

        /// <summary>
        /// Wraps the type's own description and changes only how property values are set.
        /// </summary>
        private class ConvertingProvider : TypeDescriptionProvider
        {
            public ConvertingProvider(TypeDescriptionProvider parent) : base(parent)
            {
            }

            public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
            {
                return new Descriptor(base.GetTypeDescriptor(objectType, instance));
            }

            private class Descriptor : CustomTypeDescriptor
            {
                public Descriptor(ICustomTypeDescriptor parent) : base(parent)
                {
                }

                public override PropertyDescriptorCollection GetProperties()
                {
                    // Replaces each property descriptor with a converting wrapper.
                    return new PropertyDescriptorCollection(base.GetProperties().Cast<PropertyDescriptor>().Select(p => new ConvertingProperty(p)).ToArray());
                }

                public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
                {
                    // The attribute filter is ignored, so every property is returned.
                    return GetProperties();
                }
            }

            private class ConvertingProperty : PropertyDescriptor
            {
                private readonly PropertyDescriptor inner;

                public ConvertingProperty(PropertyDescriptor inner) : base(inner)
                {
                    this.inner = inner;
                }

                public override Type ComponentType => inner.ComponentType;
                public override bool IsReadOnly => inner.IsReadOnly;
                public override Type PropertyType => inner.PropertyType;
                /// <summary>
                /// Reset and serialization are reported as unavailable for every wrapped property.
                /// </summary>
                public override bool CanResetValue(object component) => false;
                public override object GetValue(object component) => inner.GetValue(component);
                public override void ResetValue(object component) => inner.ResetValue(component);
                /// <summary>
                /// Convert.ChangeType throws for a value with no conversion to the property type,
                /// and for a null given to a value-type property.
                /// </summary>
                public override void SetValue(object component, object value) => inner.SetValue(component, Convert.ChangeType(value, PropertyType));
                public override bool ShouldSerializeValue(object component) => false;
            }
        }

        [Fact]
        public void TextsComeFromTheWordTable()
        {
            Open(AllTabs());

            // Expected under the en-US culture set in the constructor.
            Assert.Equal("Device parameters", form.Text);
            Assert.Equal("Liquid scale", Field<TabPage>("tabPage3").Text);
            Assert.Equal("Parameter", Grid("dgvB").Columns["IONameB"].HeaderText);
            Assert.Equal("&Save", Field<ToolStripMenuItem>("tsmiSave").Text);
        }

        [Fact]
        public void ClosingRemovesTheFormsGroups()
        {
            Open(AllTabs());
            // The server keys groups by channel name, underscore and group name, so this checks
            // that the first channel, Line1, holds the form's rubber group.
            Assert.True(server.ExistGroup("Line1_IOConfig_Rubber"));

            form.Close();

            // Each of the six IOConfig groups must be gone after Close.
            Assert.DoesNotContain(new[] { "Main", "Assistant", "Liquid", "Rubber", "Banbury", "HighLowMixer" }, g => server.ExistGroup("Line1_IOConfig_" + g));
        }
    }
}
