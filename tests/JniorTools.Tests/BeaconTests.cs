/*
 * Tests the beacon service and the Beacon tab. One test points the registry value BeaconAddress at
 * two StandInDevice units on loopback addresses, queries them, checks what JniorCollection
 * reports, then resets an attention flag and turns one unit's beacon off and on again, restoring
 * the registry value at the end. The other tests reach the tab's private members by name through
 * Field and Call, add rows with ShowJnior, and check the Status text, column-click sorting and how
 * a saved listing reopens as its own group. WaitFor polls so that replies arriving later can be
 * awaited.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using Evraria;
using Evraria.Beacon.Messages;
using JniorSupportTool.BeaconService;
using Microsoft.Win32;
using Xunit;
using static JniorTools.Tests.Members;
using BeaconTab = JniorSupportTool.BeaconUI.BeaconUI;

namespace JniorTools.Tests
{
    // The beacon against stand-in devices, and the Beacon tab's rows: message column, sorting, listings and groups.
    [Collection("Windows")]
    public class BeaconTests
    {
        /// <summary>
        /// Finds the list view by its field name, so renaming lvwJniors breaks every test that
        /// calls this.
        /// </summary>
        static ListView Rows(BeaconTab tab)
        {
            return (ListView)Field(tab, "lvwJniors");
        }

        static string[] Column(BeaconTab tab, string name)
        {
            ListView rows = Rows(tab);
            // The column index comes from the column's key, and the values come out in the rows'
            // current order, which is what the sorting test compares.
            return rows.Items.Cast<ListViewItem>().Select(row => row.SubItems[rows.Columns[name].Index].Text).ToArray();
        }

        static void WaitFor(Func<bool> condition)
        {
            // Polls every 50 ms and fails once 10 seconds pass with the condition still false; a
            // condition already true returns without sleeping.
            for (DateTime end = DateTime.Now.AddSeconds(10); !condition(); Thread.Sleep(50))
                Assert.True(DateTime.Now < end, "no answer from the beacon");
        }

        [Fact]
        public void QueryResetAndEnableBeaconReachTwoStandIns()
        {
            // CreateSubKey opens or makes the key; the old BeaconAddress value is kept so the
            // finally block can put it back, or delete it if there was none.
            RegistryKey regKey = Registry.CurrentUser.CreateSubKey(JniorSupportTool.Constants.JniorSupportToolKey);
            object saved = regKey.GetValue("BeaconAddress");
            var memory = new ConcurrentDictionary<string, BeaconEventArgs>();
            // Keyed by IP address, so a later reply from a unit overwrites its earlier one; the
            // handler fills the dictionary while the test thread reads it in WaitFor.
            Beacon.BeaconEventHandler onMemory = (sender, e) => memory[e.JniorInfo.IPAddress] = e;
            using (StandInDevice a = new StandInDevice("127.0.0.11", "--tls-port 0 --ftp-port 0 --serial 614000011 --host unit-a"))
            using (StandInDevice b = new StandInDevice("127.0.0.12", "--tls-port 0 --ftp-port 0 --serial 614000012 --host unit-b --os-version 2.1.0 --clock-offset 300"))
            {
                // This file is what makes infoB's DumpFileExists true while infoA's stays false.
                File.WriteAllText(Path.Combine(b.Root, "crash.dmp"), "dump");
                regKey.SetValue("BeaconAddress", "127.0.0.11, 127.0.0.12");
                Beacon.JniorMemory += onMemory;
                try
                {
                    DateTime start = DateTime.Now;
                    Beacon.SendQueryAllEx();
                    // Waits on the JniorMemory replies, because the test then reads memory figures
                    // from them.
                    WaitFor(() => memory.ContainsKey("127.0.0.11") && memory.ContainsKey("127.0.0.12"));

                    JniorInfo infoA = JniorCollection.GetByIpAddress("127.0.0.11"), infoB = JniorCollection.GetByIpAddress("127.0.0.12");
                    Assert.Equal(new[] { 614000011, 614000012 }, new[] { infoA.SerialNumber, infoB.SerialNumber });
                    Assert.Equal(new[] { "unit-a", "unit-b" }, new[] { infoA.HostName, infoB.HostName });
                    Assert.Equal(new[] { "1.9.0", "2.1.0" }, new[] { infoA.OSVersion, infoB.OSVersion });
                    Assert.Equal(410, infoA.Model);
                    Assert.Equal(9200, infoA.ProtocolPort);
                    Assert.InRange(infoA.BootTime, start.AddSeconds(-30), DateTime.Now);
                    // a has no clock offset, so its TimeOffset must be within 5 seconds of zero.
                    Assert.InRange(infoA.TimeOffset.TotalSeconds, -5, 5);
                    Assert.InRange(infoB.TimeOffset.TotalSeconds, 295, 305);
                    Assert.False(infoA.AttentionInfo.DumpFileExists);
                    Assert.True(infoB.AttentionInfo.DumpFileExists);
                    Assert.InRange(memory["127.0.0.11"].FreeMemory, 1, memory["127.0.0.11"].TotalMemory);
                    Assert.Contains(infoA, JniorInfo.GetJniorList());

                    Beacon.Send(new ResetAttention(infoB), IPAddress.Parse(infoB.IPAddress));
                    // The flag clears only once a later reply updates infoB, so this waits rather
                    // than asserting at once.
                    WaitFor(() => !infoB.AttentionInfo.DumpFileExists);

                    Beacon.Send(new EnableBeacon(infoA, false), IPAddress.Parse(infoA.IPAddress));
                    // The pause lets a's beacon turn off before memory is cleared, so a late reply
                    // from a cannot refill it.
                    Thread.Sleep(500);
                    memory.Clear();
                    Beacon.SendQueryAllEx();
                    WaitFor(() => memory.ContainsKey("127.0.0.12"));
                    // b has answered, and a gets another 500 ms to answer; finding it absent shows
                    // its beacon is off.
                    Thread.Sleep(500);
                    Assert.False(memory.ContainsKey("127.0.0.11"));
                    // No further query is sent, so the reply that ends the wait follows the
                    // re-enable itself.
                    Beacon.Send(new EnableBeacon(infoA, true), IPAddress.Parse(infoA.IPAddress));
                    WaitFor(() => memory.ContainsKey("127.0.0.11"));
                }
                finally
                {
                    Beacon.JniorMemory -= onMemory;
                    if (saved == null)
                        regKey.DeleteValue("BeaconAddress", false);
                    else
                        regKey.SetValue("BeaconAddress", saved);
                }
            }
        }

        [Fact]
        public void MessageColumnNamesTheAttentionFlagsAndAClockOffPastTheAllowance()
        {
            // The allowance is static, so it is saved here and restored in finally.
            int allowance = BeaconTab.TimeOffsetAllowance;
            JniorInfo info = new JniorInfo { IPAddress = "127.0.0.13", SerialNumber = 614000013, TimeOffset = TimeSpan.FromSeconds(-30) };
            info.AttentionInfo.ErrorFileExists = info.AttentionInfo.DumpFileExists = true;
            using (BeaconTab tab = new BeaconTab())
            {
                try
                {
                    // With 31 the 30-second offset stays inside the allowance and only the two
                    // flags show; with 30 the clock note appears, so a magnitude equal to the
                    // allowance already counts as off.
                    BeaconTab.TimeOffsetAllowance = 31;
                    Call(tab, "ShowJnior", info);
                    Assert.Equal("Errors file exists, Dump file exists", Column(tab, "Status").Single());

                    BeaconTab.TimeOffsetAllowance = 30;
                    // Showing the same info again updates its row; Single would throw if a second
                    // row were added.
                    Call(tab, "ShowJnior", info);
                    Assert.Equal("Errors file exists, Dump file exists, Clock off by -30 seconds", Column(tab, "Status").Single());
                    Assert.Same(info, Rows(tab).Items[0].Tag);
                }
                finally
                {
                    BeaconTab.TimeOffsetAllowance = allowance;
                }
            }
        }

        [Fact]
        public void ColumnsSortByTheirKindAndAListingIsAGroupBeforeAllJniors()
        {
            // The name is unique per run, and its name without the extension becomes the group
            // header.
            string listing = Path.Combine(Path.GetTempPath(), "Theatre " + Guid.NewGuid().ToString("N") + ".dat");
            JniorInfo[] units =
            {
                new JniorInfo { IPAddress = "127.0.0.9", SerialNumber = 614000019, HostName = "b" },
                new JniorInfo { IPAddress = "127.0.0.10", SerialNumber = 614000018, HostName = "c" },
                new JniorInfo { IPAddress = "127.0.0.2", SerialNumber = 614000017, HostName = "a" },
            };
            try
            {
                using (BeaconTab tab = new BeaconTab())
                {
                    Assert.NotEqual(IntPtr.Zero, tab.Handle); // a list view sorts once it has its window
                    foreach (JniorInfo unit in units)
                        Call(tab, "ShowJnior", unit);
                    ListView rows = Rows(tab);
                    Call(tab, "lvwJniors_ColumnClick", rows, new ColumnClickEventArgs(rows.Columns["IPAddress"].Index));
                    Assert.Equal(new[] { "127.0.0.2", "127.0.0.9", "127.0.0.10" }, Column(tab, "IPAddress"));
                    Call(tab, "lvwJniors_ColumnClick", rows, new ColumnClickEventArgs(rows.Columns["IPAddress"].Index));
                    Assert.Equal(new[] { "127.0.0.10", "127.0.0.9", "127.0.0.2" }, Column(tab, "IPAddress"));
                    Call(tab, "lvwJniors_ColumnClick", rows, new ColumnClickEventArgs(rows.Columns["Hostname"].Index));
                    Assert.Equal(new[] { "a", "b", "c" }, Column(tab, "Hostname"));
                    Call(tab, "SaveListing", listing);
                }

                using (BeaconTab tab = new BeaconTab())
                {
                    // This unit is not in the listing, so it stays in All Jniors.
                    Call(tab, "ShowJnior", new JniorInfo { IPAddress = "127.0.0.14", SerialNumber = 614000014 });
                    Call(tab, "OpenListing", listing);
                    ListView rows = Rows(tab);
                    Assert.Equal(new[] { Path.GetFileNameWithoutExtension(listing), "All Jniors" }, rows.Groups.Cast<ListViewGroup>().Select(g => g.Header));
                    Assert.Equal(3, rows.Groups[0].Items.Count);
                    // Rows read from a listing carry no JniorInfo until that unit answers.
                    Assert.All(rows.Groups[0].Items.Cast<ListViewItem>(), row => Assert.Null(row.Tag));

                    Call(tab, "ShowJnior", units[0]);
                    // Showing a listed unit tags its existing listing row: the group keeps 3 rows
                    // and the total is 4, three listed plus 127.0.0.14.
                    ListViewItem answered = rows.Items.Cast<ListViewItem>().Single(row => row.Tag == units[0]);
                    Assert.Same(rows.Groups[0], answered.Group);
                    Assert.Equal(3, rows.Groups[0].Items.Count);
                    Assert.Equal(4, rows.Items.Count);
                }
            }
            finally
            {
                File.Delete(listing);
            }
        }
    }
}
