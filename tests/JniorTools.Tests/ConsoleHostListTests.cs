/*
 * Tests Form1's list of recent hosts by calling its own handlers. Each test runs inside WithForm,
 * which builds a fresh Form1, removes config.json before and after the test, and closes any link
 * the test opened. Call invokes handlers by name and Field reads the form's private members. The
 * tests then check config.json's IPList, the menu texts, the endpoint of the connection that was
 * made, the text offered in the connection prompt, or the terminal text. Entries have the form
 * "host:port", and a trailing " *" marks TLS.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using BrowserAsConsole;
using FastColoredTextBoxNS;
using Newtonsoft.Json.Linq;
using Xunit;
using static JniorTools.Tests.Members;

namespace JniorTools.Tests
{
    // The terminal window's recent-host rules, run through Form1's own handlers. Connections go to loopback
    // ports that refuse them; config.json is written in the working directory and removed afterwards.
    [Collection("Windows")]
    public class ConsoleHostListTests
    {
        /// <summary>
        /// WithForm replaces this form for each test, so Items and the test bodies always read the
        /// form that the running test created.
        /// </summary>
        Form1 form;

        // Runs the test on a new window, handling the link events that arrive meanwhile.
        void WithForm(Action test)
        {
            // Deleting the file first means every test starts with no saved hosts, so entries from
            // an earlier run cannot change the counts asserted below.
            File.Delete("config.json");
            form = new Form1();
            // Reading Handle creates the window handle without showing the form, so handlers that
            // need a created control can run.
            IntPtr handle = form.Handle;
            try
            {
                test();
            }
            finally
            {
                // This stays null when the test never connected. A connection the test did open is
                // closed here so its socket does not outlive the form.
                Connection link = (Connection)Field(form, "_connection");
                if (link != null)
                    link.Disconnect();
                // Pumps messages for 500 ms in 5 ms steps, so events from the refused connections
                // or from the disconnect are handled while the form still exists.
                for (DateTime end = DateTime.Now.AddMilliseconds(500); DateTime.Now < end; Thread.Sleep(5))
                    Application.DoEvents();
                form.Dispose();
                File.Delete("config.json");
            }
        }

        /// <summary>
        /// Returns the texts of a menu's drop-down items after the first skip items. The tests skip
        /// 3 leading items in the TCP/IP menu and 2 in the Telnet menu, leaving only the hosts.
        /// </summary>
        string[] Items(string menu, int skip)
        {
            return ((ToolStripMenuItem)Field(form, menu)).DropDownItems.Cast<ToolStripItem>().Skip(skip).Select(i => i.Text).ToArray();
        }

        [Fact]
        public void ConnectKeepsTheThirtyMostRecentHostsLastWithTlsMarked() => WithForm(() =>
        {
            for (int i = 1; i <= 32; i++)
                Call(form, "Connect", "127.0.0." + i, 1, false);
            Call(form, "Connect", "127.0.0.5", 1, true);
            Call(form, "Connect", "127.0.0.10", 1, false);

            // The list is read back from config.json, so these checks cover what Connect wrote to
            // disk, not only what it holds in memory.
            string[] list = JObject.Parse(File.ReadAllText("config.json"))["IPList"].Select(t => (string)t).ToArray();
            Assert.Equal(30, list.Length);
            Assert.Equal("127.0.0.4:1", list[0]);
            Assert.Equal(new[] { "127.0.0.5:1 *", "127.0.0.10:1" }, list.Skip(28));
            Assert.Single(list, "127.0.0.10:1");
        });

        [Fact]
        public void StartWithAHostKeepsTheSavedHosts() => WithForm(() =>
        {
            // 30 saved hosts fill the list, so adding the start-up host must drop the oldest
            // entry, 10.0.0.1.
            File.WriteAllText("config.json", new JObject { ["IPList"] = new JArray(Enumerable.Range(1, 30).Select(i => "10.0.0." + i + ":23")) }.ToString());
            // The host is set before Form1_Load runs. The load has to read the saved list before
            // adding the host; otherwise the file would hold only one entry. The host is given
            // without a port, so it is saved as port 23.
            Call(form, "SetTelnetIpAddress", "127.0.0.1");
            Call(form, "Form1_Load", null, EventArgs.Empty);

            string[] list = JObject.Parse(File.ReadAllText("config.json"))["IPList"].Select(t => (string)t).ToArray();
            Assert.Equal(30, list.Length);
            Assert.Equal("10.0.0.2:23", list[0]);
            Assert.Equal("127.0.0.1:23", list[29]);
        });

        [Fact]
        public void MenusListRecentHostsReversedInTheirOrders() => WithForm(() =>
        {
            // Four hosts in saved order, oldest first; one of them uses port 2323 with TLS.
            File.WriteAllText("config.json", "{\"IPList\":[\"10.0.0.10:23\",\"9.1.1.1:23\",\"10.0.0.9:2323 *\",\"192.168.1.2:23\"]}");
            // Opening the menu twice checks that it is rebuilt rather than appended to, because
            // duplicate items would break the exact array below.
            Call(form, "tCPIPToolStripMenuItem_DropDownOpening", null, EventArgs.Empty);
            Call(form, "tCPIPToolStripMenuItem_DropDownOpening", null, EventArgs.Empty);
            Assert.Equal(new[] { "192.168.1.2:23", "10.0.0.10:23", "10.0.0.9:2323 *", "9.1.1.1:23" }, Items("tCPIPToolStripMenuItem", 3));

            Call(form, "contextMenuStrip1_Opening", null, new CancelEventArgs());
            Assert.Equal(new[] { "9.1.1.1:23", "192.168.1.2:23", "10.0.0.9:2323 *", "10.0.0.10:23" }, Items("telnetToolStripMenuItem", 2));
        });

        [Theory]
        [InlineData("127.0.0.1:2 *", 2, true)]
        [InlineData("127.0.0.1:2323", 2323, false)]
        [InlineData("127.0.0.1", 23, false)]
        public void RecentHostClickConnectsWithItsPortAndTls(string entry, int port, bool secure) => WithForm(() =>
        {
            // The handler reads the entry from the sender's Text, so a bare menu item is enough.
            // An entry with no port connects on 23, and " *" selects TLS.
            Call(form, "TelnetClient_Click", new ToolStripMenuItem(entry), EventArgs.Empty);
            // The loopback port refuses the connection, but the TelnetSocket still records the
            // endpoint and IsSecure that were parsed from the entry.
            TelnetSocket link = (TelnetSocket)Field(form, "_connection");
            Assert.Equal("127.0.0.1", link.IPEndPoint.Address.ToString());
            Assert.Equal(port, link.IPEndPoint.Port);
            Assert.Equal(secure, link.IsSecure);
        });

        /// <summary>
        /// Every case drops the " *" mark. The first handler keeps ":23", while the other two leave
        /// out port 23 but keep 2323.
        /// </summary>
        [Theory]
        [InlineData("newToolStripMenuItem_Click", "10.0.0.5:23 *", "10.0.0.5:23")]
        [InlineData("newToolStripMenuItem2_Click", "10.0.0.5:2323 *", "10.0.0.5:2323")]
        [InlineData("newToolStripMenuItem2_Click", "10.0.0.5:23", "10.0.0.5")]
        [InlineData("newSecureToolStripMenuItem_Click", "10.0.0.5:23 *", "10.0.0.5")]
        [InlineData("newSecureToolStripMenuItem_Click", "10.0.0.5:2323 *", "10.0.0.5:2323")]
        public void NewPromptsOfferTheLastHost(string handler, string last, string prefill) => WithForm(() =>
        {
            ((JObject)Field(form, "JsonSettings")).Add("IPList", new JArray("10.0.0.1:23", last));
            // The prompt is modal, so the handler call below blocks. A WinForms timer still ticks
            // inside that dialog's message loop, reads the first text box and sets DialogResult,
            // which closes the prompt.
            string offered = null;
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += delegate
            {
                Form prompt = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Enter Connection Information");
                // The prompt may not be open yet, so the timer keeps polling every 50 ms.
                if (prompt == null)
                    return;
                // The timer is stopped before cancelling, so no later tick looks for another
                // prompt.
                timer.Stop();
                offered = prompt.Controls.OfType<TextBox>().First().Text;
                prompt.DialogResult = DialogResult.Cancel;
            };
            timer.Start();
            Call(form, handler, null, EventArgs.Empty);
            Assert.Equal(prefill, offered);
        });

        [Fact]
        public void AppendLfShowsEachReceivedCarriageReturnAsANewLine() => WithForm(() =>
        {
            FastColoredTextBox box = (FastColoredTextBox)Field(form, "fastColoredTextBox1");
            // The third argument is the byte count. Before the toggle, the carriage return adds no
            // line break, so "a\rb" shows as "ab". After the toggle, the one in "c\rd" starts a
            // new line, giving "abc\nd".
            Call(form, "_connection_ReceivedData", null, Encoding.ASCII.GetBytes("a\rb"), 3);
            Call(form, "toolStripStatusAppendLf_Click", null, EventArgs.Empty);
            Call(form, "_connection_ReceivedData", null, Encoding.ASCII.GetBytes("c\rd"), 3);
            Assert.Equal("abc\nd", box.Text);
        });
    }
}
