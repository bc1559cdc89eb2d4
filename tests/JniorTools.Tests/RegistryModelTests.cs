/*
 * Checks RegistryModel against a StandInDevice reached through a JniorConnection on port 9200,
 * after seeding the device's registry.ini. Model calls report completion through ModelUpdated with
 * a folder path, so Updated subscribes, runs the call, waits up to ten seconds for that folder,
 * and then reads the folder's keys from the model. Changes are confirmed separately by reading the
 * output of the device's registry command over telnet.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Evraria.Jnior;
using Evraria.Telnet;
using JniorSupportTool.RegistryEditor;
using Xunit;

namespace JniorTools.Tests
{
    // The Registry Editor's model lists, reads and writes a stand-in device's registry through JniorConnection; the
    // changes are checked with the device's telnet registry command.
    public class RegistryModelTests
    {
        /// <summary>
        /// IpConfig/Extra is a sub-folder of IpConfig. The model names folders with a trailing
        /// slash and keys without one, as the expected arrays show.
        /// </summary>
        const string Ini = "[IpConfig]\r\nDHCP = false\r\n\r\n[IpConfig/Extra]\r\nNote = hello\r\n\r\n[Device]\r\nDesc = unit\r\n";

        static JniorConnection Connect(StandInDevice device)
        {
            // The file is overwritten before login, so each test starts from this same registry.
            File.WriteAllText(Path.Combine(device.Root, "flash", "registry", "registry.ini"), Ini);
            JniorConnection connection = new JniorConnection(device.Address, 9200);
            Assert.True(connection.Connect());
            Assert.True(connection.Login("jnior", "jnior"));
            return connection;
        }

        // Runs action and waits for the model to report folder; returns the folder's keys.
        static string[] Updated(RegistryModel model, string folder, Action action)
        {
            using (ManualResetEvent updated = new ManualResetEvent(false))
            {
                // Only the event for the given folder sets the signal; events raised meanwhile for
                // other folders are ignored.
                RegistryModel.ModelUpdatedHandler handler = (sender, node) => { if (node == folder) updated.Set(); };
                model.ModelUpdated += handler;
                action();
                Assert.True(updated.WaitOne(10000), folder + " not updated");
                model.ModelUpdated -= handler;
                // The keys are read after the event, so they show the state following the action.
                return model.GetKeys(folder).Select(pair => pair.Key).ToArray();
            }
        }

        static string[] TelnetRegistry(StandInDevice device)
        {
            using (TelnetConnection tc = new TelnetConnection(device.Address, 23))
            {
                Assert.NotNull(tc.ReadTo(5000, "login:"));
                Assert.True(tc.Login("jnior", "jnior"));
                tc.WriteLine("registry");
                // Reads up to the prompt, trims each line and keeps those holding " = ". Names
                // come back without the leading slash, e.g. "Test/Key = first".
                return tc.ReadTo(5000, ">").Split('\n').Select(line => line.Trim()).Where(line => line.Contains(" = ")).ToArray();
            }
        }

        [Fact]
        public void ListsFoldersAndReadsTheirKeys()
        {
            using (StandInDevice device = new StandInDevice("127.0.0.42"))
            {
                JniorConnection connection = Connect(device);
                RegistryModel model = new RegistryModel(connection);

                // The top folders come back as Device then IpConfig, not in the file's order.
                Assert.Equal(new[] { "/Device/", "/IpConfig/" }, Updated(model, "/", () => model.ListFolder("/")));
                // A folder's listing holds both its keys and its sub-folders.
                Assert.Equal(new[] { "/IpConfig/DHCP", "/IpConfig/Extra/" }, Updated(model, "/IpConfig/", () => model.ListFolder("/IpConfig/")));
                Assert.Equal("false", connection.ReadRegistryKeys(new[] { "/IpConfig/DHCP" })[0].Value);
                connection.Disconnect();
            }
        }

        [Fact]
        public void WritesUpdatesAndRemovesKeysOnTheDevice()
        {
            using (StandInDevice device = new StandInDevice("127.0.0.42"))
            {
                JniorConnection connection = Connect(device);
                RegistryModel model = new RegistryModel(connection);

                // Writing a key under an absent folder creates /Test/, and the model reports that
                // folder.
                Assert.Equal(new[] { "/Test/Key" }, Updated(model, "/Test/", () => model.WriteRegistryKey("/Test/Key", "first")));
                Assert.Contains("Test/Key = first", TelnetRegistry(device));

                JniorRegistryKey key = model.GetKeys("/Test/").Single().Value;
                key.Value = "second";
                Updated(model, "/Test/", () => model.UpdateRegistryKey(key));
                Assert.Contains("Test/Key = second", TelnetRegistry(device));

                // An empty value removes the key, so the folder lists nothing and telnet shows no
                // line under Test/.
                key.Value = "";
                Assert.Empty(Updated(model, "/Test/", () => model.UpdateRegistryKey(key)));
                Assert.DoesNotContain(TelnetRegistry(device), line => line.StartsWith("Test/"));

                // a folder goes with the keys of its sub-folders
                Assert.Equal(new[] { "/Device/" }, Updated(model, "/", () => model.RemoveFolder("/IpConfig/")));
                // Note under IpConfig/Extra went with IpConfig, so only the Device key is left.
                Assert.Equal(new[] { "Device/Desc = unit" }, TelnetRegistry(device));
                connection.Disconnect();
            }
        }
    }
}
