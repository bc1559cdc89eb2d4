using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Aga.Controls.Tree;
using Aga.Controls.Tree.NodeControls;
using JniorSupportTool;
using Xunit;

namespace JniorTools.Tests
{
    // The Devices tab reads and writes a devices file through its own code: the template, Open, edits, Save.
    [Collection("Windows")]
    public class DeviceTabTests
    {
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        static object Field(object o, string name)
        {
            return o.GetType().GetField(name, Private).GetValue(o);
        }

        static object Call(object o, string name, Type[] types, params object[] args)
        {
            return o.GetType().GetMethod(name, Private, null, types, null).Invoke(o, args);
        }

        static Node[] Devices(DeviceControl control)
        {
            return ((TreeModel)Field(control, "deviceModel")).Nodes.ToArray();
        }

        // A device's property (DeviceNode is internal to the tool).
        static string Get(Node device, string name)
        {
            return (string)device.GetType().GetProperty(name).GetValue(device);
        }

        static void Set(Node device, string name, string value)
        {
            device.GetType().GetProperty(name).SetValue(device, value);
        }

        // The value a cell control shows for a device, as the tree asks it.
        static object Shown(DeviceControl control, string nodeControl, object device)
        {
            TreeNodeAdv node = ((TreeViewAdv)Field(control, "tvaDevices")).FindNodeByTag(device);
            return typeof(BindableControl).GetMethod("GetValue", Private).Invoke(Field(control, nodeControl), new object[] { node });
        }

        // Runs test on a tab shown in a form (its Load reads the template) with a temp folder for files.
        static void WithTab(Action<DeviceControl, string> test)
        {
            string dir = Path.Combine(Path.GetTempPath(), "devicetab-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                using (Form form = new Form())
                using (Timer unexpected = new Timer { Interval = 10000 })
                {
                    // A dialog the test did not expect (e.g. Save acting as Save As) is closed, so the test fails instead of waiting.
                    unexpected.Tick += (s, e) => { foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f != form).ToArray()) f.Close(); };
                    unexpected.Start();
                    DeviceControl control = new DeviceControl { Dock = DockStyle.Fill };
                    form.Controls.Add(control);
                    form.Show();
                    Application.DoEvents();
                    test(control, dir);
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void TemplateLoadsNoDevicesAndAnAddedDeviceIsSavedUnderItsHeader() => WithTab((control, dir) =>
        {
            Assert.Empty(Devices(control));
            Call(control, "AddDevice", Type.EmptyTypes);
            Assert.True(control.FileChanged);

            string path = Path.Combine(dir, "devices.csv");
            Assert.True((bool)Call(control, "SaveFile", new[] { typeof(string) }, path));
            Assert.Equal(new[] { "Device Name,Device Type,IP Address,Port,Baud,Data Bits,Parity,Stop Bits,Termination String",
                "New_Device_1,,,,,,,," }, File.ReadAllLines(path));
            Assert.False(control.FileChanged);
        });

        [Fact]
        public void DevicesFileIsOpenedEditedSavedInPlaceAndOpenedAgain() => WithTab((control, dir) =>
        {
            string path = Path.Combine(dir, "devices_theatre.csv");
            File.WriteAllLines(path, new[] { "Theatre 1,,,,,,,,",
                "Device Name,Device Type,IP Address,Port,Baud,Data Bits,Parity,Stop Bits,Termination String",
                "Sound,DOLBY CP850,,RS232,9600,8,None,1,\\r\\n",
                "Projector,CHRISTIE,10.0.0.5,5000,,,,," });
            Call(control, "LoadFile", new[] { typeof(string) }, path);

            Node[] devices = Devices(control);
            Assert.Equal(new[] { "Sound", "Projector" }, devices.Select(d => d.Text));
            Assert.Equal("RS232", Get(devices[0], "Port"));
            Assert.Equal("10.0.0.5", Get(devices[1], "IPAddress"));
            Assert.Equal("\\r\\n", Shown(control, "ncbTerminationString", devices[0]));
            Assert.Equal("None", Shown(control, "ncbTerminationString", devices[1]));

            Set(devices[1], "Port", "5001");
            Set(devices[0], "TerminationString", "\\r");
            Call(control, "AddDevice", Type.EmptyTypes);
            Assert.True((bool)Call(control, "SaveFile", new[] { typeof(string) }, path));
            Assert.Equal(new[] { "Theatre 1,,,,,,,,",
                "Device Name,Device Type,IP Address,Port,Baud,Data Bits,Parity,Stop Bits,Termination String",
                "Sound,DOLBY CP850,,RS232,9600,8,None,1,\\r",
                "Projector,CHRISTIE,10.0.0.5,5001,,,,,",
                "New_Device_1,,,,,,,," }, File.ReadAllLines(path));

            Call(control, "LoadTemplateFile", Type.EmptyTypes);
            Assert.Empty(Devices(control));
            Call(control, "LoadFile", new[] { typeof(string) }, path);
            Assert.Equal(new[] { "Sound", "Projector", "New_Device_1" }, Devices(control).Select(d => d.Text));
            Assert.Equal("\\r", Shown(control, "ncbTerminationString", Devices(control)[0]));
        });
    }
}
