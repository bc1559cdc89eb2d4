/*
 * Checks the Upload tab's model and window. UploadTabModel's saved lists are read back by a second
 * model, and the double-click handlers of the Upload File window are invoked by reflection. Every
 * test runs inside InFilesFolder, which points the static Constants.FILES_FOLDER at a new temp
 * folder and restores it afterwards. The upload test also sets the UploadHost registry value to a
 * StandInDevice's address, answers its login windows through UpdateTabTests.Answering, and puts
 * the previous value back at the end.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Common;
using JniorSupportTool;
using Microsoft.Win32;
using Xunit;
using static JniorTools.Tests.Members;

namespace JniorTools.Tests
{
    // The Upload tab: Upload.json kept through UploadTabModel, and (in the Upload File window) the double-click upload
    // of a file and of a folder to the host the UploadHost setting names (a stand-in), then again from the history.
    [Collection("Windows")]
    public class UploadTabTests
    {
        // Runs test with the tool's data folders in a fresh temp folder, which goes afterwards.
        static void InFilesFolder(Action<string> test)
        {
            // Saved so the static path is restored even when the test throws.
            string saved = Constants.FILES_FOLDER;
            Constants.FILES_FOLDER = Path.Combine(Path.GetTempPath(), "uploadtab-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Constants.FILES_FOLDER);
            try
            {
                test(Constants.FILES_FOLDER);
            }
            finally
            {
                // Deleted before restoring, while FILES_FOLDER still names the temp folder.
                Directory.Delete(Constants.FILES_FOLDER, true);
                Constants.FILES_FOLDER = saved;
            }
        }

        [Fact]
        public void UploadJsonKeepsTheLocalListAndTheLast250Uploads() => InFilesFolder(dir =>
        {
            UploadTabModel model = new UploadTabModel();
            model.AddLocalObject("/data/core.upd");
            model.AddLocalObject("/data/site");
            for (int i = 0; i < 251; i++)
                model.AddHistoryObject("12/18/2026 10:00:" + i, "/data/core.upd", 1000 + i, "1.10.1", "10.0.0." + (i % 200), "/temp/core.upd");

            // A second model reading what the first wrote shows that the lists survive a reload.
            UploadTabModel loaded = new UploadTabModel();
            int views = 0;
            loaded.UpdateView += (s, e) => views++;
            loaded.LoadConfig();

            // LoadConfig raises UpdateView once, not once per entry.
            Assert.Equal(1, views);
            Assert.Equal(new[] { "/data/core.upd", "/data/site" }, loaded.LocalObjects.Select(o => o.FullName));
            Assert.Equal(250, loaded.HistoryObjects.Count);
            // The oldest entry (i = 0) is dropped, so the first one kept is i = 1: size 1001 as a
            // long, host 10.0.0.1.
            HistoryObject first = loaded.HistoryObjects[0];
            Assert.Equal(new object[] { "12/18/2026 10:00:1", "/data/core.upd", 1001L, "1.10.1", "10.0.0.1", "/temp/core.upd" },
                new object[] { first.Date, first.FullName, first.Size, first.Version, first.RemoteHost, first.RemoteFolder });
        });

        [Fact]
        public void TargetPickedWithNoLocalFileSelectedUploadsNothing() => InFilesFolder(dir =>
        {
            using (UploadFrm form = new UploadFrm())
            {
                UploadTab tab = (UploadTab)form.Controls[0];
                form.Show();
                // A host item with a /flash sub-item, passed as the sender as if the user had
                // picked that folder.
                ToolStripMenuItem host = new ToolStripMenuItem("127.0.0.25");
                host.DropDownItems.Add("/flash");
                Call(tab, "tsmiSubItem_Click", host.DropDownItems[0], EventArgs.Empty);
                // With no local file selected, nothing uploads and the tab is not left disabled.
                Assert.True(tab.Enabled);
            }
        });

        [Fact]
        public void DoubleClickOnALocalEntryThatIsGoneLeavesTheTabEnabled() => InFilesFolder(dir =>
        {
            using (UploadFrm form = new UploadFrm())
            {
                UploadTab tab = (UploadTab)form.Controls[0];
                form.Show();
                UploadTabModel model = (UploadTabModel)typeof(UploadTab).GetField("_model", Private).GetValue(tab);
                ListView local = (ListView)typeof(UploadTab).GetField("lvwLocalObjects", Private).GetValue(tab);
                // A path in the temp folder that is never created, so the upload finds no file.
                model.AddLocalObject(Path.Combine(dir, "gone.upd"));
                local.Items[0].Selected = true;
                using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 })
                {
                    // Answers a login, should one be asked for.
                    timer.Tick += (s, e) => { foreach (LoginDialog login in Application.OpenForms.OfType<LoginDialog>().ToList()) login.DialogResult = DialogResult.OK; };
                    timer.Start();
                    Call(tab, "lvwLocalObjects_DoubleClick", local, EventArgs.Empty);
                    // Pumps messages for three seconds so any work the handler posts, and any
                    // login, runs before the check.
                    for (DateTime end = DateTime.Now.AddSeconds(3); DateTime.Now < end; Thread.Sleep(10))
                        Application.DoEvents();
                }
                Assert.True(tab.Enabled);
            }
        });

        [Fact]
        public void DoubleClickUploadsToTheSetHostAndTheHistoryUploadsAgain() => InFilesFolder(dir =>
        {
            // CreateSubKey opens the key if it exists; the old UploadHost is kept to be put back
            // in finally.
            RegistryKey regKey = Registry.CurrentUser.CreateSubKey(Constants.JniorSupportToolKey);
            object savedHost = regKey.GetValue("UploadHost");
            try
            {
                using (StandInDevice device = new StandInDevice("127.0.0.25"))
                using (UploadFrm form = new UploadFrm())
                {
                    UploadTab tab = (UploadTab)form.Controls[0];
                    regKey.SetValue("UploadHost", device.Address);
                    // The remote blockly folder must already exist on the device; the uploads
                    // below are expected to land in it.
                    string blockly = Path.Combine(device.Root, "flash", "www", "blockly");
                    Directory.CreateDirectory(Path.Combine(blockly, "js"));
                    string site = Path.Combine(dir, "site");
                    Directory.CreateDirectory(Path.Combine(site, "js"));
                    File.WriteAllText(Path.Combine(site, "index.html"), "<html>blockly</html>");
                    File.WriteAllText(Path.Combine(site, "js", "app.js"), "var a;");
                    string file = Path.Combine(dir, "core.upd");
                    File.WriteAllText(file, "OSUPD 0x010a0100\n image");

                    form.Show();
                    UploadTabModel model = (UploadTabModel)typeof(UploadTab).GetField("_model", Private).GetValue(tab);
                    model.AddLocalObject(file);
                    model.AddLocalObject(site);
                    ListView local = (ListView)typeof(UploadTab).GetField("lvwLocalObjects", Private).GetValue(tab);
                    ListView history = (ListView)typeof(UploadTab).GetField("lvwHistory", Private).GetValue(tab);
                    // Each double-click must open exactly one login window, which Answering
                    // accepts, and must add one history entry; messages pump for up to 20 seconds
                    // until the history grows.
                    Action<ListView, string> doubleClick = (list, handler) =>
                    {
                        int count = model.HistoryObjects.Count;
                        UpdateTabTests.Answering(() =>
                        {
                            typeof(UploadTab).GetMethod(handler, Private).Invoke(tab, new object[] { list, EventArgs.Empty });
                            for (DateTime end = DateTime.Now.AddSeconds(20); model.HistoryObjects.Count == count && DateTime.Now < end; Thread.Sleep(10))
                                Application.DoEvents();
                        }, 20, f => f is LoginDialog && (f.DialogResult = DialogResult.OK) == DialogResult.OK);
                        Assert.Equal(count + 1, model.HistoryObjects.Count);
                    };
                    // Index 0 is core.upd and index 1 the site folder, in the order they were
                    // added.
                    for (int i = 0; i < 2; i++)
                    {
                        local.Items[i].Selected = true;
                        doubleClick(local, "lvwLocalObjects_DoubleClick");
                    }
                    Assert.Equal("<html>blockly</html>", File.ReadAllText(Path.Combine(blockly, "index.html")));
                    Assert.Equal("var a;", File.ReadAllText(Path.Combine(blockly, "js", "app.js")));
                    // HistoryObjects[0] is the file upload; its remote path is the blockly folder
                    // plus the file name.
                    Assert.Equal("1.10.1", model.HistoryObjects[0].Version);
                    Assert.Equal("/flash/www/blockly/core.upd", model.HistoryObjects[0].RemoteFolder);

                    // The uploaded copy is deleted so that the history upload must write it again.
                    File.Delete(Path.Combine(blockly, "core.upd"));
                    // Picks the history row at list index 1 that names the file.
                    history.Items.Cast<ListViewItem>().Single(i => i.SubItems[1].Text == file && i.Index == 1).Selected = true;
                    doubleClick(history, "lvwHistory_DoubleClick");
                    Assert.Equal("OSUPD 0x010a0100\n image", File.ReadAllText(Path.Combine(blockly, "core.upd")));
                    Assert.Equal(device.Address, model.HistoryObjects.Last().RemoteHost);

                    // a file whose attributes are not just Normal (a hidden one here) is uploaded as a file too
                    string hidden = Path.Combine(dir, ".htaccess");
                    File.WriteAllText(hidden, "Options -Indexes");
                    model.AddLocalObject(hidden);
                    local.Items.Cast<ListViewItem>().Single(i => i.Text == hidden).Selected = true;
                    doubleClick(local, "lvwLocalObjects_DoubleClick");
                    Assert.Equal("Options -Indexes", File.ReadAllText(Path.Combine(blockly, ".htaccess")));
                }
            }
            finally
            {
                // Removes the value if there was none before, without throwing if it is already
                // gone.
                if (savedHost == null)
                    regKey.DeleteValue("UploadHost", false);
                else
                    regKey.SetValue("UploadHost", savedHost);
            }
        });
    }
}
