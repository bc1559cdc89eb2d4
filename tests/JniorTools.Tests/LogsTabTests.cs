/*
 * Tests LogAggregatorUI hosted on a shown form. WithSavedLogs writes logs to a temp folder, moves
 * one of them into jniorsys.log.zip, passes the control and folder to the test, and deletes the
 * folder afterwards. Shown strips each line up to its first comma, so the tests compare message
 * texts only. The device test serves logs from a StandInDevice. A timer answers the selection
 * windows while the test pumps messages until three lines appear.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Common;
using Evraria;
using ICSharpCode.SharpZipLib.Zip;
using LogAggregator;
using Xunit;
using static JniorTools.Tests.Members;

namespace JniorTools.Tests
{
    // The Logs tab: saved logs (files and a zip) merged by time, the date filter, search, and a stand-in device's logs.
    [Collection("Windows")]
    public class LogsTabTests
    {
        static void SetField(LogAggregatorUI ui, string name, object value)
        {
            // Sets private fields by reflection, such as the filter bounds that the Filter dialog
            // would otherwise set.
            typeof(LogAggregatorUI).GetField(name, Private).SetValue(ui, value);
        }

        static void WriteLog(string path, params string[] lines)
        {
            // For example, "10:00:00.100|sys A" becomes "01/15/25 10:00:00.100 GMT, sys A"
            // followed by CRLF.
            File.WriteAllText(path, string.Concat(lines.Select(l => "01/15/25 " + l.Replace("|", " GMT, ") + "\r\n")));
        }

        // The texts after the time of the shown lines.
        static string[] Shown(LogAggregatorUI ui)
        {
            // Blank lines are dropped, and the text after the first comma is trimmed.
            return ((RichTextBox)Field(ui, "txtResult")).Lines.Where(l => l != "").Select(l => l.Substring(l.IndexOf(",") + 1).Trim()).ToArray();
        }

        // A folder of saved logs in the device's format: two files and a zip holding a third.
        static void WithSavedLogs(Action<LogAggregatorUI, string> test)
        {
            string dir = Path.Combine(Path.GetTempPath(), "saved-logs-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // "sys late" (10:01:30.500) follows a 10:02:00.100 line in its own file, so it is out
            // of order.
            WriteLog(Path.Combine(dir, "jniorsys.log"), "10:00:00.100|sys A", "10:02:00.100|sys C", "10:01:30.500|sys late", "10:04:00.100|sys E");
            WriteLog(Path.Combine(dir, "jniorboot.log"), "10:00:30.500|boot B", "10:03:00.000|boot D");
            WriteLog(Path.Combine(dir, "archive.log"), "09:59:59.000|zip Z", "10:05:00.000|zip F");
            // The filter "archive.log", with no recursion, puts only that file in the zip.
            // Deleting the plain copy afterwards leaves the zip as the only source of its lines.
            new FastZip().CreateZip(Path.Combine(dir, "jniorsys.log.zip"), dir, false, "archive.log");
            File.Delete(Path.Combine(dir, "archive.log"));
            using (Form form = new Form())
            {
                LogAggregatorUI ui = new LogAggregatorUI();
                form.Controls.Add(ui);
                form.Show();
                try
                {
                    test(ui, dir);
                }
                finally
                {
                    Directory.Delete(dir, true);
                }
            }
        }

        [Fact]
        public void SavedLogsMergeByTimeWithTheOutOfOrderLineMarked() => WithSavedLogs((ui, dir) =>
        {
            Call(ui, "ConcatenateLogs", dir);

            // The zip's lines land first and last, so they are merged with the others. "sys late"
            // keeps its place after "sys C" instead of being sorted earlier.
            Assert.Equal(new[] { "zip Z", "sys A", "boot B", "sys C", "sys late", "boot D", "sys E", "zip F" }, Shown(ui));
            RichTextBox txtResult = (RichTextBox)Field(ui, "txtResult");
            txtResult.Select(txtResult.GetFirstCharIndexFromLine(4), 5);
            Assert.Equal(System.Drawing.Color.Red.ToArgb(), txtResult.SelectionColor.ToArgb());
            txtResult.Select(txtResult.GetFirstCharIndexFromLine(3), 5);
            Assert.NotEqual(System.Drawing.Color.Red.ToArgb(), txtResult.SelectionColor.ToArgb());
        });

        [Fact]
        public void FilterShowsTheDateRangeAndClearFilterShowsAllAgain() => WithSavedLogs((ui, dir) =>
        {
            Call(ui, "ConcatenateLogs", dir);
            // As Filter does once ViewRange is answered; aggregating the folder again re-extracts its zip.
            SetField(ui, "beginTime", new DateTime(2025, 1, 15, 10, 1, 0));
            SetField(ui, "endTime", new DateTime(2025, 1, 15, 10, 3, 0));
            ui.ApplyFilter = true;
            // With bounds of 10:01 and 10:03, the result is sys C (10:02), sys late (10:01:30.5)
            // and boot D, which at exactly 10:03:00.000 shows the end bound is included.
            Call(ui, "ConcatenateLogs", dir);
            Assert.Equal(new[] { "sys C", "sys late", "boot D" }, Shown(ui));

            Call(ui, "ClearFilter");
            // Clearing the filter brings back all 8 lines.
            Assert.Equal(8, Shown(ui).Length);
        });

        [Fact]
        public void SearchListsTheHitsAndDoubleClickSelectsTheLine() => WithSavedLogs((ui, dir) =>
        {
            Call(ui, "ConcatenateLogs", dir);
            ((TextBox)Field(ui, "txtSearch")).Text = "Boot";
            Call(ui, "btnSearch_Click", null, EventArgs.Empty);

            ListView lvwEvents = (ListView)Field(ui, "lvwEvents");
            // Hits are listed by their time, written with a four-digit year.
            Assert.Equal(new[] { "01/15/2025 10:00:30.500", "01/15/2025 10:03:00.000" }, lvwEvents.Items.Cast<ListViewItem>().Select(i => i.Text));
            lvwEvents.Items[1].Selected = true;
            Call(ui, "lvwEvents_DoubleClick", lvwEvents, EventArgs.Empty);
            // In the shown line, " GMT" is gone and the comma is followed by two spaces.
            Assert.EndsWith("10:03:00.000,  boot D", ((RichTextBox)Field(ui, "txtResult")).SelectedText);
        });

        [Fact]
        public void LogsOfADeviceAreListedDownloadedAndAggregated()
        {
            using (StandInDevice device = new StandInDevice("127.0.0.50"))
            using (Form form = new Form())
            using (System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer())
            {
                Directory.CreateDirectory(Path.Combine(device.Root, "flash", "logs"));
                WriteLog(Path.Combine(device.Root, "flash", "logs", "app.log"), "10:00:00.000|app started", "10:00:02.000|app ready");
                WriteLog(Path.Combine(device.Root, "flash", "logs", "other.log"), "10:00:01.000|other line");
                // notes.txt contains a log-style line but sits outside flash/logs, and it must not
                // be offered.
                File.WriteAllText(Path.Combine(device.Root, "flash", "notes.txt"), "01/15/25 10:00:03.000 GMT, not a log\r\n");
                // The device has to be in JniorCollection for JniorSelection to list it.
                JniorCollection.Add(new JniorInfo { IPAddress = device.Address, HostName = "jnior" });

                LogAggregatorUI ui = new LogAggregatorUI();
                form.Controls.Add(ui);
                form.Show();
                // Answers the device choice and the file list; any other window (an error) is closed and kept.
                string[] offered = null;
                string unexpected = null;
                answer.Interval = 100;
                answer.Tick += (s, e) =>
                {
                    // Iterates over a copy, since Close changes OpenForms during the loop.
                    foreach (Form open in Application.OpenForms.Cast<Form>().ToArray())
                    {
                        if (open is JniorSelection)
                        {
                            // Picks the device by its tagged address in the private list, then
                            // confirms with OK.
                            ListView list = (ListView)typeof(JniorSelection).GetField("lvwJniors", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(open);
                            list.Items.Cast<ListViewItem>().First(i => ((JniorInfo)i.Tag).IPAddress == device.Address).Selected = true;
                            open.DialogResult = DialogResult.OK;
                        }
                        else if (open is SelectItems && open.Visible)
                        {
                            offered = ((CheckedListBox)open.Controls[0]).Items.Cast<string>().ToArray();
                            open.DialogResult = DialogResult.OK;
                        }
                        else if (open != form && !(open is LogOverlayForm) && !(open is SelectItems))
                        {
                            unexpected = string.Join(" ", open.Controls.Cast<Control>().Select(c => c.Text));
                            open.Close();
                        }
                    }
                };
                answer.Start();

                Call(ui, "AggregateRemoteLogs");
                // Waits up to 60 s, stopping early once three lines show or an unexpected window
                // has appeared.
                for (DateTime end = DateTime.Now.AddSeconds(60); DateTime.Now < end && unexpected == null && Shown(ui).Length < 3; Thread.Sleep(20))
                    Application.DoEvents();
                answer.Stop();

                // The downloads go to this folder, which is deleted in the finally block whatever
                // the asserts find.
                DirectoryInfo destination = (DirectoryInfo)Field(ui, "m_destinationFolder");
                try
                {
                    Assert.Null(unexpected);
                    Assert.Contains("flash/logs/app.log", offered);
                    Assert.DoesNotContain("flash/notes.txt", offered);
                    // The device's own logs (of its boot) come after these older lines.
                    Assert.Equal(new[] { "app started", "other line", "app ready" }, Shown(ui).Take(3));
                    // The downloaded file is named after its device path with "/" replaced by "_",
                    // so "flash/logs/app.log" becomes "flash_logs_app.log".
                    Assert.True(File.Exists(Path.Combine(destination.FullName, "flash_logs_app.log")));
                }
                finally
                {
                    destination.Delete(true);
                }
            }
        }
    }
}
