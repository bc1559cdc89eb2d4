/*
 * Shows the main window's Registry Editor parent tab in a form, adds a page for a StandInDevice,
 * and checks the page's tree against the device's registry.ini. The tab works asynchronously, so
 * WaitFor polls a condition with Application.DoEvents until it holds or ten seconds pass, and Pump
 * only runs the message loop for a set time. Program.JNIOR_SUPPORT_MAIN is set to this main window
 * for the test and cleared in the finally block, along with every page added.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Aga.Controls.Tree;
using Evraria;
using JniorSupportTool;
using JniorSupportTool.RegistryEditor;
using Xunit;
using static JniorTools.Tests.Members;

namespace JniorTools.Tests
{
    // The Registry Editor tab, on a page of the main window's Registry Editor tab, against a stand-in device.
    [Collection("Windows")]
    public class RegistryEditorTabTests
    {
        static void WaitFor(Func<bool> done, string what)
        {
            // The condition is checked before each pass; if it is still false after ten seconds,
            // the assertion fails with what as its message, and DoEvents runs queued UI work
            // between the 10 ms sleeps.
            for (DateTime end = DateTime.Now.AddSeconds(10); !done(); Thread.Sleep(10))
            {
                Assert.True(DateTime.Now < end, what);
                Application.DoEvents();
            }
        }

        static void Pump(int seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            // seconds must be under ten, or WaitFor's own ten-second limit fails the empty-message
            // assertion first.
            WaitFor(() => DateTime.Now > end, "");
        }

        [Fact]
        public void TabListsTheRegistryAndKeepsItsPageOverDisconnectAndConnect()
        {
            // Program is looked up by name in the tool's assembly and its public static field is
            // fetched, so the test can point it at the main window it creates.
            FieldInfo mainField = typeof(JniorSupportMain).Assembly.GetType("JniorSupportTool.Program").GetField("JNIOR_SUPPORT_MAIN");
            using (StandInDevice device = new StandInDevice("127.0.0.43"))
            using (JniorSupportMain main = new JniorSupportMain())
            using (Form form = new Form())
            {
                string ini = Path.Combine(device.Root, "flash", "registry", "registry.ini");
                // The file is written before the page is added, so the first listing can hold only
                // IpConfig.
                File.WriteAllText(ini, "[IpConfig]\r\nDHCP = false\r\n");
                mainField.SetValue(null, main);
                RegistryEditorParentTab parent = main.GetRegistryEditorParentTab();
                form.Controls.Add(parent);
                form.Show();
                TabControl tabControl = (TabControl)Field(parent, "tabControl");
                // AddJnior is private and takes a JniorInfo, and the Single call below requires
                // that it added exactly one page.
                Call(parent, "AddJnior", new JniorInfo { IPAddress = device.Address });
                try
                {
                    TabPage page = tabControl.TabPages.Cast<TabPage>().Single();
                    RegistryEditorTab tab = (RegistryEditorTab)page.Controls[0];
                    Node jniorNode = ((TreeModel)Field(tab, "_treeModel")).Nodes[0];
                    Func<string> listed = () => string.Join(",", jniorNode.Nodes.Select(n => n.Text));
                    Assert.Equal("Registry - " + device.Address, page.Text);
                    // The listing arrives asynchronously, so the test waits for the device node's
                    // children instead of reading them once.
                    WaitFor(() => listed() == "IpConfig", "root not listed: " + listed());

                    // Delete Registry Folder leaves the device's own node alone
                    ((TreeViewAdv)Field(tab, "tvaRegistry")).FindNodeByTag(jniorNode).IsSelected = true;
                    Call(tab, "DeleteRegistryFolder");
                    // Pump gives any delete a second to reach the device before the file is read.
                    Pump(1);
                    Assert.Contains("DHCP", File.ReadAllText(ini));

                    Call(tab, "Disconnect");
                    Pump(1);
                    // Disconnect leaves the same page object in place, not a replacement or none.
                    Assert.Same(page, tabControl.TabPages.Cast<TabPage>().Single());

                    // The file changes while the tab is disconnected, so Device can only appear
                    // after Connect reads the registry again.
                    File.WriteAllText(ini, "[Device]\r\nDesc = unit\r\n\r\n[IpConfig]\r\nDHCP = false\r\n");

                    Call(tab, "Connect");
                    WaitFor(() => listed() == "Device,IpConfig", "root not listed again: " + listed());
                }
                finally
                {
                    // The cleanup runs even when an assertion fails, before the form, the main
                    // window and the device are disposed.
                    mainField.SetValue(null, null);
                    foreach (TabPage page in tabControl.TabPages.Cast<TabPage>().ToArray())
                        ((RegistryEditorTab)page.Controls[0]).RemoveTab();
                }
            }
        }
    }
}
