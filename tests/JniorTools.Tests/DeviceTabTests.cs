/*
 * Drives the Devices tab (DeviceControl) through its private methods inside WithTab, which
 * supplies the control and a working folder. Devices reads the tree model's nodes, Get and Set
 * reach node properties by reflection, and Shown asks a cell control for the value it displays.
 * Dialogs are answered through UpdateTabTests.Answering with predicates that match a window by
 * caption or type and set its DialogResult. OnUnit adds a unit to JniorCollection, picks it in
 * JniorSelection and waits until the tab is enabled again. Saved files are compared line by line,
 * which pins the header, the row order and the count of empty columns.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Aga.Controls.Tree;
using Aga.Controls.Tree.NodeControls;
using Common;
using Evraria;
using Evraria.Telnet;
using JniorSupportTool;
using Xunit;
using static JniorTools.Tests.Members;

namespace JniorTools.Tests
{
    // The Devices tab reads and writes a devices file through its own code: the template, Open, edits, Save.
    [Collection("Windows")]
    public class DeviceTabTests
    {
        static Node[] Devices(DeviceControl control)
        {
            // The model's top-level nodes are the devices, in file order.
            return ((TreeModel)Field(control, "deviceModel")).Nodes.ToArray();
        }

        // A device's property (DeviceNode is internal to the tool).
        static string Get(Node device, string name)
        {
            // Uses reflection on the runtime type. An unknown property name makes GetProperty
            // return null, so the GetValue call throws.
            return (string)device.GetType().GetProperty(name).GetValue(device);
        }

        static void Set(Node device, string name, string value)
        {
            device.GetType().GetProperty(name).SetValue(device, value);
        }

        // The value a cell control shows for a device, as the tree asks it.
        static object Shown(DeviceControl control, string nodeControl, object device)
        {
            // Finds the tree node tagged with the device and calls the cell control's non-public
            // GetValue on it. This can differ from the property itself: an empty termination
            // string is shown as "None".
            TreeNodeAdv node = ((TreeViewAdv)Field(control, "tvaDevices")).FindNodeByTag(device);
            return typeof(BindableControl).GetMethod("GetValue", Private).Invoke(Field(control, nodeControl), new object[] { node });
        }

        [Fact]
        public void TemplateLoadsNoDevicesAndAnAddedDeviceIsSavedUnderItsHeader() => WithTab<DeviceControl>((control, dir) =>
        {
            Assert.Empty(Devices(control));
            // AddDevice names the first new device New_Device_1 and marks the file changed.
            Call(control, "AddDevice");
            Assert.True(control.FileChanged);

            string path = Path.Combine(dir, "devices.csv");
            // SaveFile returns true and clears FileChanged. The row holds the name followed by
            // eight empty fields, matching the nine header columns.
            Assert.True((bool)Call(control, "SaveFile", path));
            Assert.Equal(new[] { "Device Name,Device Type,IP Address,Port,Baud,Data Bits,Parity,Stop Bits,Termination String",
                "New_Device_1,,,,,,,," }, File.ReadAllLines(path));
            Assert.False(control.FileChanged);
        });

        [Fact]
        public void DevicesFileIsOpenedEditedSavedInPlaceAndOpenedAgain() => WithTab<DeviceControl>((control, dir) =>
        {
            string path = Path.Combine(dir, "devices_theatre.csv");
            // The title row above the header must be written back unchanged on save.
            File.WriteAllLines(path, new[] { "Theatre 1,,,,,,,,",
                "Device Name,Device Type,IP Address,Port,Baud,Data Bits,Parity,Stop Bits,Termination String",
                "Sound,DOLBY CP850,,RS232,9600,8,None,1,\\r\\n",
                "Projector,CHRISTIE,10.0.0.5,5000,,,,," });
            Call(control, "LoadFile", path);

            Node[] devices = Devices(control);
            Assert.Equal(new[] { "Sound", "Projector" }, devices.Select(d => d.Text));
            Assert.Equal("RS232", Get(devices[0], "Port"));
            Assert.Equal("10.0.0.5", Get(devices[1], "IPAddress"));
            Assert.Equal("\\r\\n", Shown(control, "ncbTerminationString", devices[0]));
            // Projector has an empty termination string, which the cell shows as "None".
            Assert.Equal("None", Shown(control, "ncbTerminationString", devices[1]));

            Set(devices[1], "Port", "5001");
            Set(devices[0], "TerminationString", "\\r");
            Call(control, "AddDevice");
            // The save keeps the title row and the existing order, writes the edited port and
            // termination string in place, and appends the new device last.
            Assert.True((bool)Call(control, "SaveFile", path));
            Assert.Equal(new[] { "Theatre 1,,,,,,,,",
                "Device Name,Device Type,IP Address,Port,Baud,Data Bits,Parity,Stop Bits,Termination String",
                "Sound,DOLBY CP850,,RS232,9600,8,None,1,\\r",
                "Projector,CHRISTIE,10.0.0.5,5001,,,,,",
                "New_Device_1,,,,,,,," }, File.ReadAllLines(path));

            // Loading the template empties the tree, so the reload below reads only what was
            // saved.
            Call(control, "LoadTemplateFile");
            Assert.Empty(Devices(control));
            Call(control, "LoadFile", path);
            Assert.Equal(new[] { "Sound", "Projector", "New_Device_1" }, Devices(control).Select(d => d.Text));
            Assert.Equal("\\r", Shown(control, "ncbTerminationString", Devices(control)[0]));
        });

        const string Header = "Device Name,Device Type,IP Address,Port,Baud,Data Bits,Parity,Stop Bits,Termination String";

        [Fact]
        public void LongFileWithWideBlankAndUntypedRowsLoadsWholeAndItsLastDeviceIsRemoved() => WithTab<DeviceControl>((control, dir) =>
        {
            string path = Path.Combine(dir, "devices.csv");
            // The header has an extra "Note" column, which makes ten columns. The lines also
            // include a ten-field row, a blank line and a row with an unknown type. With the 60
            // generated rows this gives 63 devices, because the blank line also becomes one.
            string[] lines = new[] { Header + ",Note", "Wide,CHRISTIE,10.0.0.5,5000,,,,,,spare", "", "Odd,UNKNOWN,,,,,,,," }
                .Concat(Enumerable.Range(1, 60).Select(i => "Dev" + i + ",CHRISTIE,10.0.0.6,5000,,,,,,")).ToArray();
            File.WriteAllLines(path, lines);
            Call(control, "LoadFile", path);
            Assert.Equal(63, Devices(control).Length);
            Assert.Equal("Dev60", Devices(control).Last().Text);

            // Detaching the last node removes it from the model, so the save below drops Dev60.
            Devices(control).Last().Parent = null;
            Assert.True((bool)Call(control, "SaveFile", path));
            // The file comes back as the input minus its last line. The only change is the blank
            // line, which is written as nine commas, one field per header column.
            Assert.Equal(lines.Take(lines.Length - 1).Select((l, i) => i == 2 ? ",,,,,,,,," : l), File.ReadAllLines(path));
        });

        [Theory]
        [InlineData("Projector,CHRISTIE,10.0.0.300,5000,,,,,")]
        [InlineData("Projector,CHRISTIE,10.0.0.5,abc,,,,,")]
        public void FileWithAnInvalidDeviceIsReportedAndNotKeptOpen(string device) => WithTab<DeviceControl>((control, dir) =>
        {
            string path = Path.Combine(dir, "devices.csv");
            // The invalid device sits between two valid ones; a 300 octet or a non-numeric port is
            // enough for the whole file to be refused.
            File.WriteAllLines(path, new[] { Header, "Sound,CHRISTIE,10.0.0.6,5000,,,,,", device, "Screen,CHRISTIE,10.0.0.7,5000,,,,," });
            UpdateTabTests.Answering(() => Call(control, "LoadFile", path), 20, Reply("Cannot open file", DialogResult.OK));
            Assert.Empty(Devices(control));
            // No devices are kept and no file name is recorded, so the tab is left with nothing
            // open.
            Assert.Null(Field(control, "m_openFileName"));
            // With no file open, Publish asks for one to be saved first.
            UpdateTabTests.Answering(() => Call(control, "PublishToJnior"), 20, Reply("Save Changes", DialogResult.No));
        });

        [Fact]
        public void CloseKeepsTheChangesWhenTheirSaveIsCancelled() => WithTab<DeviceControl>((control, dir) =>
        {
            Call(control, "AddDevice");
            // Answers Yes to saving and then cancels the save dialog. The close must then stop,
            // keeping the device and the changed flag.
            UpdateTabTests.Answering(() => Call(control, "CloseFile"), 20,
                Reply("Save Changes", DialogResult.Yes), f => f.GetType().Name == "DialogForm" && (f.DialogResult = DialogResult.Cancel) == DialogResult.Cancel);
            Assert.Equal("New_Device_1", Devices(control).Single().Text);
            Assert.True(control.FileChanged);
        });

        static Func<Form, bool> Reply(string caption, DialogResult result)
        {
            // The assignment inside the condition sets the answer and then compares equal, so a
            // matching window is both answered and reported as matched. Setting DialogResult
            // closes a modal form.
            return f => f.Text == caption && (f.DialogResult = result) == result;
        }

        // Runs a job of the tab on the unit at address with the given answers; the tab must be usable again after.
        static void OnUnit(DeviceControl control, string address, string job, params Func<Form, bool>[] answers)
        {
            // The unit has to be in JniorCollection for JniorSelection to list it.
            JniorCollection.Add(new JniorInfo { IPAddress = address });
            Func<Form, bool> select = f =>
            {
                if (!(f is JniorSelection))
                    return false;
                foreach (ListViewItem item in f.Controls.OfType<ListView>().First().Items)
                    item.Selected = ((JniorInfo)item.Tag).IPAddress == address;
                f.DialogResult = DialogResult.OK;
                return true;
            };
            UpdateTabTests.Answering(() => Call(control, job), 90, new[] { select }.Concat(answers).ToArray());
            // The tab can still be disabled after the call returns. Pumping messages for up to 10
            // s gives it time to be re-enabled before the assert.
            for (DateTime end = DateTime.Now.AddSeconds(10); !control.Enabled && DateTime.Now < end; Thread.Sleep(20))
                Application.DoEvents();
            Assert.True(control.Enabled, job + " left the tab disabled");
        }

        [Fact]
        public void OpeningOrPublishingOnAnUnreachableUnitGivesTheTabBack() => WithTab<DeviceControl>((control, dir) =>
        {
            OnUnit(control, "127.0.0.61", "OpenRemoteFile", Reply("Unable to connect", DialogResult.OK));
            // Saving first gives the tab an open file, so Publish goes on to pick a unit instead
            // of asking for a save, as it does in the invalid-file test.
            Assert.True((bool)Call(control, "SaveFile", Path.Combine(dir, "devices.csv")));
            OnUnit(control, "127.0.0.61", "PublishToJnior", Reply("Unable to connect", DialogResult.OK));
        });

        // An older application with no version key is offered a restart at once; from 2.11 on, with an empty cinema.log,
        // once the wait for its log ends (60 s).
        [Theory]
        [InlineData("")]
        [InlineData("2.11")]
        public void PublishingToTheAppOffersItsRestart(string version) => WithTab<DeviceControl>((control, dir) =>
        {
            using (StandInDevice device = new StandInDevice("127.0.0.60", "--tls-port 0 --protocol-port 0"))
            {
                // cinema.jnior is the empty application file started below, and cinema.log is the
                // empty log the publish waits on.
                File.WriteAllText(Path.Combine(device.Root, "flash", "cinema.jnior"), "");
                File.WriteAllText(Path.Combine(device.Root, "cinema.log"), "");
                using (TelnetConnection tc = new TelnetConnection(device.Address, 23))
                {
                    Assert.NotNull(tc.ReadTo(5000, "login:"));
                    Assert.True(tc.Login("jnior", "jnior"));
                    tc.WriteLine("registry AppData/Cinema/Version = " + version);
                    tc.ReadTo(5000, ">");
                    // The trailing "&" starts the application without holding the shell; the reply
                    // must contain "started".
                    tc.WriteLine("java /flash/cinema.jnior &");
                    Assert.Contains("started", tc.ReadTo(5000, ">"));
                }
                Call(control, "AddDevice");
                Assert.True((bool)Call(control, "SaveFile", Path.Combine(dir, "devices.csv")));
                // Answering No declines the restart. The published file must then exist in the
                // device's root folder.
                OnUnit(control, device.Address, "PublishToJnior", Reply("Restart Application?", DialogResult.No));
                Assert.True(File.Exists(Path.Combine(device.Root, "devices.csv")));
            }
        });
    }
}
