/*
 * Drives the Update tab through its real windows. Each test makes a main window with a new tab,
 * then starts an action that opens modal dialogs. Answering replies to those dialogs from a
 * WinForms timer while the dialog's own message loop runs. Private controls and methods are
 * reached by name through the Members helpers, so a renamed member fails at run time, not at
 * compile time. A project is written either through Edit Project Configuration (BuildAndPackage)
 * or straight to XML (WriteLooseProject), and each test works in its own temp folder, which its
 * finally block deletes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using Aga.Controls.Tree;
using Common;
using Evraria;
using ICSharpCode.SharpZipLib.Zip;
using JniorSupportTool;
using JniorUpdateLibrary;
using JniorUpdateLibrary.LoaderTypes;
using Xunit;
using static JniorTools.Tests.Members;

namespace JniorTools.Tests
{
    // The Update tab: a project built in Edit Project Configuration, packaged and opened again; a publish to two
    // stand-in devices; and the open, edit and publish paths the tab mends (answering its dialogs as a user would).
    [Collection("Windows")]
    public class UpdateTabTests
    {
        /// <summary>
        /// The caption the publish test expects once per device for the OS step; it is answered No
        /// for the first device and Yes for the second.
        /// </summary>
        const string Downgrade = "Are you sure you wish to downgrade the operating system?";

        /// <summary>
        /// Reads a public property by name, so the Checked, Status and Property values of tree
        /// nodes can be read without naming their node type; a missing property ends in a
        /// NullReferenceException.
        /// </summary>
        static object Get(object o, string property)
        {
            return o.GetType().GetProperty(property).GetValue(o);
        }

        // Runs start, then answers the modal windows it opens in turn, each with the next answer that takes it;
        // past the time, it cancels whatever window is open.
        internal static void Answering(Action start, int seconds, params Func<Form, bool>[] answers)
        {
            // Index of the next answer. It only advances when an answer accepts the top window, so
            // a window that doesn't match is left for a later tick.
            int next = 0;
            // Keeps a tick from starting an answer while an earlier answer is still inside its
            // call, should that call pump messages.
            bool busy = false;
            // One deadline, shared by the timer and the pumping loop below.
            DateTime end = DateTime.Now.AddSeconds(seconds);
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    // Takes the last visible modal form in OpenForms as the window now waiting; a
                    // nested dialog opens after its owner, so the innermost one is picked.
                    Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal);
                    // Past the deadline, every tick cancels the top window, which unwinds nested
                    // modal loops one at a time so that start can return.
                    if (top != null && DateTime.Now > end)
                        top.DialogResult = DialogResult.Cancel;
                    // Nothing to do while an answer runs, once every answer is used, or while no
                    // modal window is open yet.
                    if (busy || next == answers.Length || top == null)
                        return;
                    busy = true;
                    if (answers[next](top))
                        next++;
                    busy = false;
                };
                timer.Start();
                // start usually blocks in a modal loop; the timer keeps ticking inside that loop,
                // so the answers run from there.
                start();
                // If start returns while windows are still expected (for example one opened by a
                // posted click), this loop keeps pumping messages so the timer can answer them,
                // until the deadline.
                while (next < answers.Length && DateTime.Now < end)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
            }
            // Fails with the count reached, e.g. "answered 2 of 5 windows" when the third expected
            // window never showed up.
            Assert.True(answers.Length == next, "answered " + next + " of " + answers.Length + " windows");
        }

        static Func<Form, bool> Reply(string caption, DialogResult result)
        {
            // The assignment runs only when the caption matches, and its comparison is then always
            // true. A match therefore closes the window with result and counts as answered; any
            // other window is left alone.
            return f => f.Text == caption && (f.DialogResult = result) == result;
        }

        static Func<Form, bool> SaveAs(string path)
        {
            return f =>
            {
                // Matches the file dialog by the type name of its form, since that class is not
                // public.
                if (f.GetType().Name != "DialogForm")
                    return false;
                // The form's private owner field holds the FileDialog; its private file-name box
                // and open/save button are then used as a user would use them.
                object dialog = typeof(CommonDialog).GetNestedType("DialogForm", BindingFlags.NonPublic).GetField("owner", Private).GetValue(f);
                ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", Private).GetValue(dialog)).Text = path;
                // The click is posted rather than run here, so this answer returns true and the
                // counter advances before any window the save opens, such as an error box, needs
                // answering.
                f.BeginInvoke(new MethodInvoker(((Button)typeof(FileDialog).GetField("openSaveButton", Private).GetValue(dialog)).PerformClick));
                return true;
            };
        }

        static Func<Form, bool> Select(params string[] ipAddresses)
        {
            return f =>
            {
                // Selects exactly the listed addresses in the window's first list, deselecting
                // every other row, then accepts the window.
                if (!(f is JniorSelection))
                    return false;
                // Each row's Tag is cast to JniorInfo; the cast throws for anything else.
                foreach (ListViewItem item in f.Controls.OfType<ListView>().First().Items)
                    item.Selected = ipAddresses.Contains(((JniorInfo)item.Tag).IPAddress);
                f.DialogResult = DialogResult.OK;
                return true;
            };
        }

        // Fills Edit Project Configuration and clicks one of its buttons.
        static Func<Form, bool> Builder(Action<LoadBuilderMain> fill, string button)
        {
            return f =>
            {
                LoadBuilderMain lbm = f as LoadBuilderMain;
                if (lbm == null)
                    return false;
                fill(lbm);
                // Posted for the same reason as in SaveAs: the package or close button opens
                // further windows or ends the dialog, and those must come after this answer
                // counts.
                f.BeginInvoke(new MethodInvoker(((Button)Field(lbm, button)).PerformClick));
                return true;
            };
        }

        static void AddStep(LoadBuilderMain lbm, string menuItem)
        {
            ((ToolStripMenuItem)Field(lbm, menuItem)).PerformClick();
        }

        // The dialog's steps: one of each kind the publish checks, and one removed again.
        static void FillProject(LoadBuilderMain lbm, string files)
        {
            ((TextBox)Field(lbm, "txtTitle")).Text = "Test Update";
            // Steps are added through the dialog's menu and then filled through this collection,
            // so each index below must match where the dialog put the step.
            StepCollection<LoadProperties, LoadProperty> steps = lbm.JniorUpdate._loadProps.Steps;
            AddStep(lbm, "fileTransferToolStripMenuItem");
            ((LoadFtpProperty)steps[0]).LocalFile = Path.Combine(files, "index.html");
            ((LoadFtpProperty)steps[0]).RemoteFolder = "/flash/www";
            // Up then moves the new folder step above the transfer, which is the order the first
            // test asserts: Make Remote Folder before File Transfer.
            AddStep(lbm, "makeFTPDirectoryToolStripMenuItem");
            ((MkDirFtpProperty)steps[1]).RemoteFolder = "/temp/logs";
            ((Button)Field(lbm, "btnUp")).PerformClick();
            // The cleanup step is added and removed again, leaving indexes 0 and 1 as they were,
            // so the registry step lands at index 2.
            AddStep(lbm, "cleanupToolStripMenuItem");
            ((Button)Field(lbm, "btnRemove")).PerformClick();
            AddStep(lbm, "registryKeyToolStripMenuItem");
            ((LoadRegistryProperty)steps[2]).RegKey = "AppData/Greeting";
            ((LoadRegistryProperty)steps[2]).RegValue = "hello world";
            AddStep(lbm, "deleteFileToolStripMenuItem");
            ((DeleteFileProperty)steps[3]).RemoteFolder = "/temp";
            ((DeleteFileProperty)steps[3]).RemoteFile = "*.old";
            AddStep(lbm, "telnetCommandToolStripMenuItem");
            ((TelnetProperty)steps[4]).Command = "mkdir /temp/done";
            AddStep(lbm, "updateJNIOROSToolStripMenuItem");
            ((LoadFtpProperty)steps[5]).LocalFile = Path.Combine(files, "os180.upd");
            // Reboot comes last, at index 6, with no properties set.
            AddStep(lbm, "rebootToolStripMenuItem");
        }

        // A main window with a new Update tab (Add New Update Tab), whose temp folder goes on Dispose.
        sealed class UpdateTab : IDisposable
        {
            /// <summary>
            /// Created by the field initializer, so the constructor can register it before
            /// AddUpdateTab runs.
            /// </summary>
            public readonly JniorSupportMain Main = new JniorSupportMain();
            public readonly LoaderUI UI;

            public UpdateTab()
            {
                // Stores this window in Program's static JNIOR_SUPPORT_MAIN; each new UpdateTab
                // replaces the previous value.
                typeof(LoaderUI).Assembly.GetType("JniorSupportTool.Program").GetField("JNIOR_SUPPORT_MAIN").SetValue(null, Main);
                // Reading Handle creates the window handle without showing the form, which
                // BeginInvoke needs; the value itself is unused.
                IntPtr handle = Main.Handle;
                Main.AddUpdateTab();
                // The new tab is taken to be the selected one, with its LoaderUI as the first
                // control; the cast throws otherwise.
                UI = (LoaderUI)Main.GetTabControl().SelectedTab.Controls[0];
                // The same for the tab's control, which is never shown either.
                handle = UI.Handle;
            }

            // The project's node, then one node per device of the last publish.
            public IEnumerable<Node> Nodes { get { return ((TreeModel)Field(UI, "stepModel")).Nodes; } }

            public Node Root { get { return Nodes.First(); } }

            public LoadProperties Project { get { return UI._jniorUpdates["0.0.0.0"]._loadProps; } }

            public void Dispose()
            {
                // Read before Main.Dispose; the folder is deleted only if disposing left it in
                // place.
                DirectoryInfo temp = (DirectoryInfo)Field(UI, "_tempDirectory");
                Main.Dispose();
                if (Directory.Exists(temp.FullName))
                    temp.Delete(true);
            }
        }

        // Builds the project in Edit Project Configuration and packages it to zip, which the tab then opens.
        static void BuildAndPackage(UpdateTab tab, string dir, string zip)
        {
            string files = Path.Combine(dir, "files");
            Directory.CreateDirectory(files);
            File.WriteAllText(Path.Combine(files, "index.html"), "<html>site</html>");
            File.WriteAllText(Path.Combine(files, "os180.upd"), "OSUPD 0x01080000\n image");
            // Two windows are answered: the project dialog, filled and told to package, then the
            // save dialog naming zip. The first test checks that the tab then has zip open.
            Answering(() => Call(tab.UI, "EditProject"), 30, Builder(lbm => FillProject(lbm, files), "btnPackage"), SaveAs(zip));
        }

        // The older form: a loose .ldr with a folder named by its title beside it.
        static string WriteLooseProject(string dir, string title)
        {
            // Serialized with the same XmlSerializer setup (LoadProperty as an extra type) that
            // the draft test uses to read an .ldr back.
            LoadProperties project = new LoadProperties();
            project.Title = title;
            TelnetProperty command = new TelnetProperty("Command");
            command.Command = "mkdir /temp/done";
            project.Steps.Add(command);
            LoadFtpProperty upload = new LoadFtpProperty("Upload page");
            // A bare name; the file itself is written into the title folder below, which
            // conversion packs as title/index.html.
            upload.LocalFile = "index.html";
            upload.RemoteFolder = "/flash/www";
            project.Steps.Add(upload);
            Directory.CreateDirectory(Path.Combine(dir, title));
            File.WriteAllText(Path.Combine(dir, title, "index.html"), "<html>legacy</html>");
            // Only the .ldr name swaps spaces for underscores, while the folder keeps the title as
            // is: "Edited" stays Edited.ldr, and "Loose x" gives Loose_x.ldr beside folder "Loose
            // x".
            string ldr = Path.Combine(dir, title.Replace(' ', '_') + ".ldr");
            using (FileStream fs = new FileStream(ldr, FileMode.Create))
                new XmlSerializer(typeof(LoadProperties), new Type[] { typeof(LoadProperty) }).Serialize(fs, project);
            return ldr;
        }

        static string NewFolder()
        {
            // A new GUID on each call keeps tests from sharing files.
            string dir = Path.Combine(Path.GetTempPath(), "updatetab-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void ProjectBuiltInTheDialogIsPackagedAndOpensInTheTab()
        {
            string dir = NewFolder();
            try
            {
                using (UpdateTab tab = new UpdateTab())
                {
                    // The path BuildAndPackage types into the save dialog; the tab's current-file
                    // label must show it afterwards.
                    string zip = Path.Combine(dir, "Test_Update.zip");
                    BuildAndPackage(tab, dir, zip);

                    // Entries sorted by name: the .ldr named from the title with an underscore,
                    // and both local files under a folder of that name.
                    using (ZipFile zf = new ZipFile(zip))
                        Assert.Equal(new[] { "Test_Update.ldr", "Test_Update/index.html", "Test_Update/os180.upd" },
                            zf.Cast<ZipEntry>().Select(e => e.Name).OrderBy(n => n));
                    Assert.Equal(zip, ((ToolStripLabel)Field(tab.UI, "tslCurrentFile")).Text);
                    Assert.Equal("Test Update", tab.Root.Text);
                    // The cleanup step added and removed in FillProject is absent, and the folder
                    // step comes before the transfer because of Up.
                    Assert.Equal(new[] { "Make Remote Folder 1", "File Transfer 1", "Registry Key 1", "Delete Remote File 1", "Telnet Command 1", "Update Series 3 OS 1", "Reboot 1" },
                        tab.Root.Nodes.Select(n => n.Text));
                    // Every step starts checked with no status, as nothing has been published yet.
                    Assert.All(tab.Root.Nodes, n => Assert.True((bool)Get(n, "Checked") && Get(n, "Status") == null, n.Text + ": " + Get(n, "Status")));
                    Assert.Equal("hello world", tab.Project.Steps.OfType<LoadRegistryProperty>().Single().RegValue);
                    Assert.Equal("1.8.0", tab.Project.Steps.OfType<UpdateJniorOSProperty>().Single().Version);
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        // Two steps sending the same file; Up and Down once no step is selected; a package that cannot be written.
        [Fact]
        public void DialogPackagesStepsSharingAFileAndStaysUsableAfterAFailedPackage()
        {
            string dir = NewFolder();
            try
            {
                using (UpdateTab tab = new UpdateTab())
                {
                    string files = Path.Combine(dir, "files");
                    Directory.CreateDirectory(files);
                    File.WriteAllText(Path.Combine(files, "index.html"), "<html>site</html>");
                    string zip = Path.Combine(dir, "Shared.zip");
                    // Set by the first builder answer; it stays null if the builder never
                    // appeared, which fails the later assert.
                    bool[] upDown = null;
                    bool enabled = false;
                    // The same builder window stays open through a failed save. The first package
                    // points into a folder that doesn't exist and its error box is acknowledged;
                    // then the builder is answered again, to record whether it is enabled with a
                    // normal cursor and to package to a real path.
                    Answering(() => Call(tab.UI, "EditProject"), 30,
                        Builder(lbm =>
                        {
                            ((TextBox)Field(lbm, "txtTitle")).Text = "Shared";
                            StepCollection<LoadProperties, LoadProperty> steps = lbm.JniorUpdate._loadProps.Steps;
                            foreach (string folder in new[] { "/flash/www", "/flash/backup" })
                            {
                                AddStep(lbm, "fileTransferToolStripMenuItem");
                                ((LoadFtpProperty)steps.Last()).LocalFile = Path.Combine(files, "index.html");
                                ((LoadFtpProperty)steps.Last()).RemoteFolder = folder;
                            }
                            ((ListView)Field(lbm, "lvwSteps")).SelectedItems.Clear();
                            // With the selection cleared, neither Up nor Down should be enabled.
                            upDown = new[] { ((Button)Field(lbm, "btnUp")).Enabled, ((Button)Field(lbm, "btnDown")).Enabled };
                        }, "btnPackage"),
                        SaveAs(Path.Combine(dir, "missing", "Shared.zip")),
                        Reply("Unable to package project", DialogResult.OK),
                        Builder(lbm => enabled = lbm.Enabled && lbm.Cursor == Cursors.Default, "btnPackage"),
                        SaveAs(zip));

                    Assert.Equal(new[] { false, false }, upDown);
                    Assert.True(enabled);
                    Assert.Equal(zip, ((ToolStripLabel)Field(tab.UI, "tslCurrentFile")).Text);
                    // Both transfers of the one index.html survive packaging and reopening, in
                    // their order.
                    Assert.Equal(new[] { "/flash/www", "/flash/backup" }, tab.Project.Steps.Cast<LoadFtpProperty>().Select(s => s.RemoteFolder));
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        // A draft project made from a folder holding the project's folder: a jnior.ini with a line of spaces, and an
        // earlier draft's .ldr beside the project's folder.
        [Fact]
        public void DraftProjectTakesTheFilesOfItsFolderWithoutTheIpConfig()
        {
            string dir = NewFolder();
            try
            {
                string flash = Path.Combine(dir, "Backup", "flash");
                Directory.CreateDirectory(Path.Combine(flash, "www"));
                // The ini has an [IpConfig] section and a line of three spaces; the draft's copy
                // must keep only [AppData].
                File.WriteAllText(Path.Combine(flash, "jnior.ini"), "[IpConfig]\r\nIPAddress = 10.0.0.5\r\n   \r\n[AppData]\r\nGreeting = hi\r\n");
                File.WriteAllText(Path.Combine(flash, "www", "index.html"), "<html>site</html>");
                // An .ldr with the project folder's name already sits beside it, holding text that
                // is not a project.
                File.WriteAllText(Path.Combine(dir, "Backup.ldr"), "earlier draft");
                // Created without running any constructor, so CreateUpdateProject runs on a bare
                // instance.
                object project = FormatterServices.GetUninitializedObject(typeof(LoaderUI).Assembly.GetType("JniorSupportTool.Loader.UpdateProject"));

                // Returns the path of the .ldr it wrote, which is read back with the same
                // serializer setup used for loose projects.
                string ldr = (string)Call(project, "CreateUpdateProject", dir, "Backup");
                LoadProperties draft;
                using (FileStream fs = File.OpenRead(ldr))
                    draft = (LoadProperties)new XmlSerializer(typeof(LoadProperties), new Type[] { typeof(LoadProperty) }).Deserialize(fs);
                Assert.Equal(new[] { "flash__jnior.ini -> /flash/jnior.ini", "flash__www__index.html -> /flash/www/index.html" },
                    draft.Steps.OfType<LoadFtpProperty>().Select(s => s.LocalFile + " -> " + s.RemoteFolder + "/" + s.RemoteFile));
                // Carriage returns are stripped, so the line endings used for the copy don't
                // matter.
                Assert.Equal("[AppData]\nGreeting = hi\n", File.ReadAllText(Path.Combine(dir, "Backup", "flash__jnior.ini")).Replace("\r", ""));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void PublishUpdatesTwoDevicesAndSkipsTheOsDowngradeOnlyWhereDeclined()
        {
            string dir = NewFolder();
            try
            {
                // Two devices on separate loopback addresses, whose Root folders hold their files.
                using (StandInDevice first = new StandInDevice("127.0.0.22"))
                using (StandInDevice second = new StandInDevice("127.0.0.23"))
                using (UpdateTab tab = new UpdateTab())
                {
                    foreach (StandInDevice device in new[] { first, second })
                    {
                        // Each is registered as a model 410 on 1.9.0, and the answers below expect
                        // one downgrade prompt per device.
                        JniorCollection.Add(new JniorInfo { IPAddress = device.Address, OSVersion = "1.9.0", Model = 410 });
                        Directory.CreateDirectory(Path.Combine(device.Root, "temp"));
                        // a.old matches the project's delete step (*.old in /temp); keep.txt must
                        // survive it.
                        File.WriteAllText(Path.Combine(device.Root, "temp", "a.old"), "old");
                        File.WriteAllText(Path.Combine(device.Root, "temp", "keep.txt"), "keep");
                    }
                    BuildAndPackage(tab, dir, Path.Combine(dir, "Test_Update.zip"));

                    // Devices are asked in turn: the first declines the downgrade and the second
                    // accepts it. This order of answers assumes the first device is asked first.
                    Answering(() => Call(tab.UI, "PublishUpdate"), 120, Select(first.Address, second.Address), Reply("Are you sure?", DialogResult.Yes),
                        Reply(Downgrade, DialogResult.No), Reply(Downgrade, DialogResult.Yes), Reply("Update(s) Successful", DialogResult.OK));

                    foreach (StandInDevice device in new[] { first, second })
                    {
                        Assert.Equal("<html>site</html>", File.ReadAllText(Path.Combine(device.Root, "flash", "www", "index.html")));
                        Assert.Contains("Greeting = hello world", File.ReadAllText(Path.Combine(device.Root, "flash", "jnior.ini")));
                        Assert.True(Directory.Exists(Path.Combine(device.Root, "temp", "logs")) && Directory.Exists(Path.Combine(device.Root, "temp", "done")));
                        Assert.Equal(new[] { "keep.txt" }, Directory.GetFiles(Path.Combine(device.Root, "temp")).Select(Path.GetFileName));
                    }
                    Dictionary<string, TextBox> logs = (Dictionary<string, TextBox>)Field(tab.UI, "_logWindows");
                    // Only the device that accepted went on to the model check and logged the
                    // wrong-model message; both still end with Update Complete.
                    Assert.DoesNotContain("Wrong Model for OS Update", logs[first.Address].Text);
                    Assert.Contains("Wrong Model for OS Update", logs[second.Address].Text);
                    // Declining for one device must not mark the project's shared OS step as
                    // skipped.
                    Assert.False(tab.Project.Steps.OfType<UpdateJniorOSProperty>().Single().SkipStep);
                    // Skip(1) passes over the project's node to the two device nodes.
                    Assert.Equal(new[] { "Update Complete", "Update Complete" }, tab.Nodes.Skip(1).Select(n => Get(n, "Status")));
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void LooseProjectIsConvertedToAZipAndOpened()
        {
            string dir = NewFolder();
            // A unique title keeps this run's folder under Converted Projects apart, so finally
            // deletes exactly that folder.
            string title = "Loose " + Guid.NewGuid().ToString("N");
            try
            {
                using (UpdateTab tab = new UpdateTab())
                {
                    string ldr = WriteLooseProject(dir, title);
                    // Accepting conversion packs the loose project into a zip beside it, and the
                    // tab opens that zip.
                    Answering(() => tab.UI.OpenProject(ldr), 10, Reply("Convert project?", DialogResult.Yes));

                    string zip = Path.Combine(dir, title + ".zip");
                    using (ZipFile zf = new ZipFile(zip))
                        Assert.Equal(new[] { title + "/index.html", title.Replace(' ', '_') + ".ldr" }, zf.Cast<ZipEntry>().Select(e => e.Name).OrderBy(n => n));
                    // The loose .ldr is gone after conversion.
                    Assert.False(File.Exists(ldr));
                    Assert.Equal(zip, ((ToolStripLabel)Field(tab.UI, "tslCurrentFile")).Text);
                    Assert.Equal(new[] { "Command", "Upload page" }, tab.Root.Nodes.Select(n => n.Text));
                    Assert.Null(Get(tab.Root.Nodes[1], "Status"));
                }
            }
            finally
            {
                Directory.Delete(dir, true);
                // A folder of the title under the update-projects folder lies outside dir; it is
                // removed if present.
                string converted = Path.Combine(Constants.UPDATE_PROJECTS_FOLDER, "Converted Projects", title);
                if (Directory.Exists(converted))
                    Directory.Delete(converted, true);
            }
        }

        [Fact]
        public void CancelledEditsLeaveTheOpenProjectAsItWas()
        {
            string dir = NewFolder();
            try
            {
                using (UpdateTab tab = new UpdateTab())
                {
                    string ldr = WriteLooseProject(dir, "Edited");
                    // Declining conversion opens the loose .ldr as it is.
                    Answering(() => tab.UI.OpenProject(ldr), 10, Reply("Convert project?", DialogResult.No));
                    Answering(() => Call(tab.UI, "EditProject"), 10,
                        Builder(lbm => ((TelnetProperty)lbm.JniorUpdate._loadProps.Steps[0]).Command = "reboot -f", "btnClose"));

                    // Neither the tab's project nor the step node's Property may show the dialog's
                    // edit.
                    Assert.Equal("mkdir /temp/done", ((TelnetProperty)tab.Project.Steps[0]).Command);
                    Assert.Equal("mkdir /temp/done", ((TelnetProperty)Get(tab.Root.Nodes[0], "Property")).Command);
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void AnUpdateThatFailsToStartLeavesTheTabReadyToPublishAgain()
        {
            string dir = NewFolder();
            try
            {
                using (UpdateTab tab = new UpdateTab())
                {
                    string ldr = WriteLooseProject(dir, "Broken");
                    Answering(() => tab.UI.OpenProject(ldr), 10, Reply("Convert project?", DialogResult.No));
                    // Deleting the file the tab loaded makes the update fail once it starts.
                    File.Delete((string)Field(tab.UI, "m_loadedProjectFileName"));
                    // A device entry so the selection window has a row; no StandInDevice serves
                    // this address.
                    JniorCollection.Add(new JniorInfo { IPAddress = "127.0.0.24", OSVersion = "1.9.0" });

                    // After the confirmation, the failing update shows an Error box, which is
                    // acknowledged here.
                    Answering(() => Call(tab.UI, "PublishUpdate"), 10, Select("127.0.0.24"), Reply("Are you sure?", DialogResult.Yes), Reply("Error", DialogResult.OK));
                    Thread update = (Thread)Field(tab.UI, "thdUpdate");
                    // Waits up to 10 seconds for the update thread to end, pumping messages so any
                    // work it sends to the UI thread can run.
                    for (DateTime end = DateTime.Now.AddSeconds(10); update.IsAlive && DateTime.Now < end; Thread.Sleep(10))
                        Application.DoEvents();
                    // One more pump runs whatever the thread posted just before it ended.
                    Application.DoEvents();

                    // The tab must be idle again: publish enabled, cancel disabled and its timer
                    // stopped.
                    Assert.False(tab.UI.InProgress);
                    Assert.True(((ToolStripButton)Field(tab.UI, "tsbPublish")).Enabled);
                    Assert.False(((ToolStripButton)Field(tab.UI, "tsbCancelUpdate")).Enabled);
                    Assert.False(((System.Windows.Forms.Timer)Field(tab.UI, "timer1")).Enabled);
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
