/*
 * Runs the Snapshot tab's private snapshot path against a StandInDevice seeded with a web page,
 * jnior.ini and a .bak log, then checks the zip it writes and, for a backup, the update project
 * built from it. Snapshot chooses a filter through its menu handler, sets the _backup flag, starts
 * TakeSnapshot, and pumps the message loop until the thdSnapshot thread ends or sixty seconds
 * pass. Meanwhile a timer answers each dialog the tab opens and records its title. The last test
 * builds a zip by hand and checks the context menu for a folder inside it.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using Aga.Controls.Tree;
using Evraria;
using ICSharpCode.SharpZipLib.Zip;
using JniorSupportTool.SnapShot;
using JniorUpdateLibrary.LoaderTypes;
using Xunit;
using static JniorTools.Tests.Members;

namespace JniorTools.Tests
{
    // The Snapshot tab against a stand-in device: a snapshot through each filter choice, and a backup's update project.
    [Collection("Windows")]
    public class SnapshotTabTests
    {
        const string Address = "127.0.0.51";

        static string[] Entries(string zip)
        {
            // Entry names use '/' separators, as the expected lists do.
            using (ZipFile zipFile = new ZipFile(zip))
                return zipFile.Cast<ZipEntry>().Select(e => e.Name).ToArray();
        }

        // Runs a snapshot (or a backup, named backupName) of a stand-in device with a few files, answering the tab's
        // dialogs, and gives the tab, the device's folder and the messages shown.
        static void Snapshot(string filterItem, string backupName, Action<SnapshotTab, string, string> check)
        {
            using (StandInDevice device = new StandInDevice(Address))
            using (Form form = new Form())
            using (System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer())
            {
                Directory.CreateDirectory(Path.Combine(device.Root, "flash", "www"));
                File.WriteAllText(Path.Combine(device.Root, "flash", "www", "index.html"), "<html>page</html>");
                // The jnior.ini has an IpConfig section, a line of only a space and a tab, and an
                // AppData section; the backup test expects only the AppData part in its copy.
                File.WriteAllText(Path.Combine(device.Root, "flash", "jnior.ini"), "[IpConfig]\r\nIPAddress = 10.0.0.5\r\n \t\r\n[AppData]\r\nName = unit\r\n");
                // app.log.bak is taken by the logs filter but left out of the backup project.
                File.WriteAllText(Path.Combine(device.Root, "flash", "app.log.bak"), "01/15/25 10:00:00.000 GMT, old\r\n");

                SnapshotTab tab = new SnapshotTab();
                form.Controls.Add(tab);
                form.Show();
                ToolStripMenuItem item = (ToolStripMenuItem)Field(tab, filterItem);
                // The filter is chosen through the menu's own Click handler, invoked by reflection
                // with the item as sender.
                typeof(SnapshotTab).GetMethod("filterToolStripMenuItem_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tab, new object[] { item, EventArgs.Empty });
                // _backup is true only when a backup name is given, and the timer types that name
                // into the dialog that has a text box.
                typeof(SnapshotTab).GetField("_backup", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(tab, backupName != null);

                // Names the backup and answers every message (No to opening the project), keeping their texts.
                string shown = "";
                answer.Interval = 100;
                answer.Tick += (s, e) =>
                {
                    // ToArray copies the open forms first, because closing one changes
                    // Application.OpenForms while the loop runs.
                    foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f != form).ToArray())
                    {
                        shown += open.Text + "\n";
                        TextBox name = open.Controls.OfType<TextBox>().FirstOrDefault();
                        if (name != null)
                        {
                            name.Text = backupName;
                            // Setting DialogResult on a modal form closes it with that result.
                            open.DialogResult = DialogResult.OK;
                        }
                        else
                            open.Close();
                    }
                };
                answer.Start();

                JniorInfo jniorInfo = new JniorInfo { IPAddress = Address, HostName = "jnior" };
                // A GUID makes the name unique in the tool's snapshots folder, and the finally
                // block deletes it and the project of the same file name.
                string zip = Path.Combine(JniorSupportTool.Constants.SNAPSHOTS_FOLDER, "jnior@test-" + Guid.NewGuid().ToString("N") + ".zip");
                // TakeSnapshot is private, so the overload taking a JniorInfo and a path is picked
                // by its parameter types.
                typeof(SnapshotTab).GetMethod("TakeSnapshot", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(JniorInfo), typeof(string) }, null)
                    .Invoke(tab, new object[] { jniorInfo, zip });
                Thread worker = (Thread)Field(tab, "thdSnapshot");
                // The snapshot runs on thdSnapshot; DoEvents keeps the UI thread free to show
                // dialogs and run the timer. After sixty seconds the check runs on whatever was
                // written.
                for (DateTime end = DateTime.Now.AddSeconds(60); worker.IsAlive && DateTime.Now < end; Thread.Sleep(20))
                    Application.DoEvents();
                // The timer stops before the checks, so no further dialogs are answered or
                // recorded.
                answer.Stop();
                try
                {
                    check(tab, zip, shown);
                }
                finally
                {
                    File.Delete(zip);
                    // A plain snapshot has no project, and File.Delete does nothing when the file
                    // does not exist.
                    File.Delete(Path.Combine(JniorSupportTool.Constants.UPDATE_PROJECTS_FOLDER, Path.GetFileName(zip)));
                }
            }
        }

        /// <summary>
        /// Each case gives a filter item and the entries it must yield, sorted. The All filter
        /// takes every file, including the device's own logs and network.pcap; the logs filter
        /// takes the .log and .log.bak files; the jnior.ini filter takes only that file.
        /// </summary>
        [Theory]
        [InlineData("allToolStripMenuItem", "flash/app.log.bak flash/jnior.ini flash/registry/registry.ini flash/www/index.html jniorboot.log jniorsys.log temp/auxio.log temp/jniorio.log temp/network.pcap")]
        [InlineData("logsloglogbakToolStripMenuItem", "flash/app.log.bak jniorboot.log jniorsys.log temp/auxio.log temp/jniorio.log")]
        [InlineData("jniorINIflashjnioriniToolStripMenuItem", "flash/jnior.ini")]
        public void SnapshotZipsTheFilesThroughTheFilterAndItsLog(string filterItem, string files) => Snapshot(filterItem, null, (tab, zip, shown) =>
        {
            // On failure the tab's log text is the assertion message, so it shows what went wrong.
            Assert.True(shown.Contains("Snapshot Completed Successfully"), ((RichTextBox)Field(tab, "rtfLog")).Text);
            string[] entries = Entries(zip);
            // _SNAPSHOT.log is checked apart from the others, and the rest are sorted ordinally to
            // match the case's list.
            Assert.Equal(files.Split(' '), entries.Where(e => e != "_SNAPSHOT.log").OrderBy(e => e, StringComparer.Ordinal));
            using (ZipFile zipFile = new ZipFile(zip))
            using (StreamReader log = new StreamReader(zipFile.GetInputStream(zipFile.GetEntry("_SNAPSHOT.log"))))
                Assert.Contains("Stats:", log.ReadToEnd());
        });

        [Fact]
        public void BackupWritesAnUpdateProjectOfTheDeviceFiles() => Snapshot("allToolStripMenuItem", "unit copy", (tab, zip, shown) =>
        {
            Assert.True(shown.Contains("Backup Completed Successfully"), ((RichTextBox)Field(tab, "rtfLog")).Text);
            string project = Path.Combine(JniorSupportTool.Constants.UPDATE_PROJECTS_FOLDER, Path.GetFileName(zip));
            using (ZipFile zipFile = new ZipFile(project))
            {
                // Files sit under a folder named after the backup, next to its .ldr. Their paths
                // are flattened, with "__" in place of "/". The logs, app.log.bak and registry.ini
                // are not included.
                Assert.Equal(new[] { "unit copy.ldr", "unit copy/_SNAPSHOT.log", "unit copy/flash__jnior.ini", "unit copy/flash__www__index.html", "unit copy/temp__network.pcap" },
                    zipFile.Cast<ZipEntry>().Select(e => e.Name).OrderBy(e => e, StringComparer.Ordinal));
                using (StreamReader ini = new StreamReader(zipFile.GetInputStream(zipFile.GetEntry("unit copy/flash__jnior.ini"))))
                    Assert.Equal("[AppData]\nName = unit\n", ini.ReadToEnd().Replace("\r", "").TrimStart('\n').Replace("\n\n", "\n"));
                LoadProperties props;
                using (Stream ldr = zipFile.GetInputStream(zipFile.GetEntry("unit copy.ldr")))
                    props = (LoadProperties)new XmlSerializer(typeof(LoadProperties), new Type[] { typeof(LoadProperty) }).Deserialize(ldr);
                // The loader's steps start by making a folder and end with a reboot.
                Assert.IsType<MkDirFtpProperty>(props.Steps[0]);
                Assert.IsType<RebootProperty>(props.Steps[props.Steps.Count - 1]);
                LoadFtpProperty page = props.Steps.OfType<LoadFtpProperty>().Single(p => p.LocalFile == "flash__www__index.html");
                // The flattened name flash__www__index.html maps back to the device folder
                // /flash/www and the file index.html.
                Assert.Equal(new[] { "/flash/www", "index.html" }, new[] { page.RemoteFolder, page.RemoteFile });
            }
        });

        [Fact]
        public void FolderInASnapshotIsNoSnapshotToRemoveOrRename()
        {
            string zip = Path.Combine(JniorSupportTool.Constants.SNAPSHOTS_FOLDER, "jnior@test-" + Guid.NewGuid().ToString("N") + ".zip");
            // A single entry under flash gives the snapshot a "flash" folder node once it is
            // expanded.
            using (ZipOutputStream zipStream = new ZipOutputStream(File.Create(zip)))
                zipStream.PutNextEntry(new ZipEntry("flash/jnior.ini"));
            try
            {
                using (Form form = new Form())
                {
                    SnapshotTab tab = new SnapshotTab();
                    form.Controls.Add(tab);
                    form.Show();
                    TreeViewAdv view = (TreeViewAdv)Field(tab, "tvaSnapshots");
                    // FindNode looks up the node the tab shows for this zip path in the snapshots
                    // folder.
                    Node snapshot = (Node)Call(tab, "FindNode", zip);
                    view.FindNodeByTag(snapshot).Expand();
                    view.FindNodeByTag(snapshot.Nodes.Single(n => n.Text == "flash")).IsSelected = true;
                    // The Opening handler is called directly with the selection in place, and it
                    // sets which menu items are enabled.
                    Call(tab, "contextMenuStrip1_Opening", Field(tab, "contextMenuStrip1"), new CancelEventArgs());
                    Assert.False(((ToolStripMenuItem)Field(tab, "removeSnapshotToolStripMenuItem")).Enabled);
                    Assert.False(((ToolStripMenuItem)Field(tab, "renameSnapshotToolStripMenuItem")).Enabled);
                }
            }
            finally
            {
                File.Delete(zip);
            }
        }
    }
}
