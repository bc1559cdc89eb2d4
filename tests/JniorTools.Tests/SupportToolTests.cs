/*
 * Drives the support tool's main window through reflection helpers (Call and Field). Each registry
 * test runs inside WithRegistry, which restores both the saved registry values and two static
 * settings that loading the window can change. ServeReleases points the window's ReleasesUrl value
 * at a loopback HTTP listener. That listener answers any path ending in ".json" with a one-product
 * release list and every other path with the released text, whose MD5 the list carries. The update
 * tests call the window's private check and download methods, pump the message loop until a menu
 * item or registry value changes, and then assert on private fields.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using JniorSupportTool;
using Microsoft.Win32;
using Xunit;
using static JniorTools.Tests.Members;

namespace JniorTools.Tests
{
    // The support tool's main window: the update check against a release list served on loopback, and the
    // settings its menus keep under the tool's registry key (restored afterwards).
    [Collection("Windows")]
    public class SupportToolTests
    {
        /// <summary>
        /// Sub-key of HKEY_CURRENT_USER that every registry test reads and writes; CreateSubKey
        /// opens it, or makes it when it is absent.
        /// </summary>
        const string Key = @"Software\EVRARIA\JniorSupportTool";
        /// <summary>
        /// Body served for every path that does not end in .json; its MD5 goes into the release
        /// list, so a download of it passes the checksum.
        /// </summary>
        const string ReleasedText = "released file";

        /// <summary>
        /// Gives upper-case hex with BitConverter's dashes stripped, so any input yields 32
        /// characters; the release list and the DownloadRelasedFile calls both use this form.
        /// </summary>
        static string Md5(string text)
        {
            using (MD5 md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(Encoding.ASCII.GetBytes(text))).Replace("-", "");
        }

        // Runs test with none of the tool's registry values but CheckForUpdate=False, and puts them back afterwards.
        static void WithRegistry(Action<RegistryKey> test)
        {
            RegistryKey regKey = Registry.CurrentUser.CreateSubKey(Key);
            // Snapshot taken before anything is deleted, so the finally block can write back
            // exactly what was there.
            var saved = regKey.GetValueNames().ToDictionary(n => n, n => regKey.GetValue(n));
            // Static fields the window sets from the registry at load (the menu test expects 25
            // and 1 there); saved here so that later tests see their earlier values.
            int asyncCount = LoaderUI.ASYNC_JNIOR_COUNT, offset = JniorSupportTool.BeaconUI.BeaconUI.TimeOffsetAllowance;
            try
            {
                foreach (string name in regKey.GetValueNames())
                    regKey.DeleteValue(name);
                regKey.SetValue("CheckForUpdate", bool.FalseString);
                test(regKey);
            }
            finally
            {
                // Clears first so that values a test added do not survive the restore.
                foreach (string name in regKey.GetValueNames())
                    regKey.DeleteValue(name);
                foreach (var value in saved)
                    regKey.SetValue(value.Key, value.Value);
                LoaderUI.ASYNC_JNIOR_COUNT = asyncCount;
                JniorSupportTool.BeaconUI.BeaconUI.TimeOffsetAllowance = offset;
            }
        }

        // Serves a release list naming the product (the support tool unless given) at version, and the released file,
        // until disposed.
        static HttpListener ServeReleases(RegistryKey regKey, string version, string product = "support-tool")
        {
            // Binding to port 0 lets the system pick a free loopback port; the probe stops at once
            // so that HttpListener can take the port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string url = "http://127.0.0.1:" + port + "/";
            // The window reads the list's location from this value, so it fetches from this
            // listener.
            regKey.SetValue("ReleasesUrl", url);

            // One product under the given name; its URL points back at this listener's tool.txt
            // and its MD5 matches ReleasedText.
            string list = "{\"ProductsByName\":{\"" + product + "\":{\"Name\":\"Support Tool Test\",\"Version\":\"" + version +
                "\",\"ReleaseDate\":\"2026-12-01\",\"FileName\":\"tool.txt\",\"URL\":\"" + url + "tool.txt\",\"MD5\":\"" + Md5(ReleasedText) + "\"}}}";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            // A background thread does not keep the test process alive. GetContext throws once the
            // listener is disposed, and the empty catch ends the loop quietly.
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext context = listener.GetContext();
                        // For example, /list.json gets the list and /tool.txt gets the released
                        // text; the length is set before writing so the whole body is sent at
                        // once.
                        byte[] body = Encoding.ASCII.GetBytes(context.Request.Url.AbsolutePath.EndsWith(".json") ? list : ReleasedText);
                        context.Response.ContentLength64 = body.Length;
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            return listener;
        }

        /// <summary>
        /// Cases: 99.0 with no dismissal shows the update; 1.0 is not newer, so nothing shows; 99.0
        /// dismissed as DontRemindMeVersion hides it from the automatic check, but a manual query
        /// still shows it.
        /// </summary>
        [Theory]
        [InlineData("99.0", null, false, true)]
        [InlineData("1.0", null, false, false)]
        [InlineData("99.0", "99.0", false, false)]
        [InlineData("99.0", "99.0", true, true)]
        public void UpdateAvailableShowsForANewerReleaseUnlessDismissedAndNotAskedFor(string version, string dontRemindMe, bool manual, bool shown) => WithRegistry(regKey =>
        {
            if (dontRemindMe != null)
                regKey.SetValue("DontRemindMeVersion", dontRemindMe);
            using (HttpListener listener = ServeReleases(regKey, version))
            using (JniorSupportMain form = new JniorSupportMain())
            {
                // Reading Handle forces the form's window handle into existence before the check
                // runs.
                IntPtr handle = form.Handle;
                // Sets the private flag that marks the check as asked for; the last case depends
                // on it outweighing the dismissed version.
                typeof(JniorSupportMain).GetField("_manualQuery", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, manual);
                Call(form, "CheckReleasedFilesForUpdate");
                ToolStripMenuItem install = (ToolStripMenuItem)Field(form, "installToolStripMenuItem");
                // Pumps messages until the item reads "Install 99.0" or time runs out: 10 s when
                // it should change and 2 s when it should not, so the negative cases end quickly.
                for (DateTime end = DateTime.Now.AddSeconds(shown ? 10 : 2); DateTime.Now < end && install.Text != "Install " + version; Thread.Sleep(10))
                    Application.DoEvents();
                // Closes any update popup the check opened; ToArray copies the list first, because
                // closing a form changes OpenForms.
                foreach (Form notifier in Application.OpenForms.OfType<TaskbarNotifierDemo.UpdateAvailableNotifier>().ToArray())
                    notifier.Close();

                // The menu text, the menu's visibility and the stored update must all agree with
                // shown.
                Assert.Equal(shown, install.Text == "Install " + version);
                Assert.Equal(shown, ((ToolStripMenuItem)Field(form, "updateAvailableToolStripMenuItem")).Available);
                Assert.Equal(shown, Field(form, "_supportToolUpdate") != null);
            }
        });

        [Fact]
        public void InstallDownloadsTheReleasedFileAndChecksItsMd5() => WithRegistry(regKey =>
        {
            using (HttpListener listener = ServeReleases(regKey, "99.0"))
            using (JniorSupportMain form = new JniorSupportMain())
            {
                // A matching checksum returns the saved file's path; the finally block deletes
                // that file's whole folder.
                string path = (string)Call(form, "DownloadRelasedFile", "Support Tool Test", Md5(ReleasedText), "tool.txt");
                try
                {
                    Assert.Equal(ReleasedText, File.ReadAllText(path));
                    // A wrong checksum makes the call return null, and the next assert shows the
                    // earlier download of the same name is gone too.
                    Assert.Null(Call(form, "DownloadRelasedFile", "Support Tool Test", Md5("other"), "tool.txt"));
                    Assert.False(File.Exists(path));
                }
                finally
                {
                    Directory.Delete(Path.GetDirectoryName(path), true);
                }
            }
        });

        [Fact]
        public void AllInOneDownloadReplacesTheOlderFileOfItsName() => WithRegistry(regKey =>
        {
            // An older file of the same name in the update projects folder, which the download
            // must overwrite.
            string path = Path.Combine(Constants.UPDATE_PROJECTS_FOLDER, "tool.txt");
            File.WriteAllText(path, "older release");
            try
            {
                using (HttpListener listener = ServeReleases(regKey, "99.0", "all-in-one"))
                using (JniorSupportMain form = new JniorSupportMain())
                {
                    // Forces the window handle, as in the update test.
                    IntPtr handle = form.Handle;
                    // Runs the check and meets each dialog it raises in turn: Yes to the
                    // All-In-One prompt, the save dialog's save button, then OK on the message
                    // box.
                    UpdateTabTests.Answering(() => Call(form, "CheckReleasedFilesForUpdate"), 20,
                        f => f.Text == "New All-In-One available" && (f.DialogResult = DialogResult.Yes) == DialogResult.Yes,
                        f =>
                        {
                            // the save dialog, with the file name it was given
                            if (f.GetType().Name != "DialogForm")
                                return false;
                            // Reflection reaches the FileDialog behind the private DialogForm;
                            // BeginInvoke queues the save click, so it runs after this answerer
                            // returns rather than inside it.
                            object dialog = typeof(CommonDialog).GetNestedType("DialogForm", BindingFlags.NonPublic).GetField("owner", Private).GetValue(f);
                            f.BeginInvoke(new MethodInvoker(((Button)typeof(FileDialog).GetField("openSaveButton", Private).GetValue(dialog)).PerformClick));
                            return true;
                        },
                        f => f.GetType().Name == "MessageBoxForm" && (f.DialogResult = DialogResult.OK) == DialogResult.OK);
                    // IgnoreRemoteVersion is written once the download is done; waiting up to 5 s
                    // for it keeps the form alive until then.
                    for (DateTime end = DateTime.Now.AddSeconds(5); regKey.GetValue("IgnoreRemoteVersion") == null && DateTime.Now < end; Thread.Sleep(10))
                        Application.DoEvents();
                }
                // Checked after the form is disposed, so the file and the value must already be
                // written.
                Assert.Equal(ReleasedText, File.ReadAllText(path));
                Assert.Equal("99.0", regKey.GetValue("IgnoreRemoteVersion"));
            }
            finally
            {
                File.Delete(path);
            }
        });

        [Fact]
        public void JanosVersionsSortPreReleasesBeforeTheirRelease()
        {
            // Sorted ascending, v1.3.9 comes first and the a, b and rc pre-releases of v1.4
            // precede v1.4 itself.
            ListViewItem[] items = new[] { "v1.4", "v1.4-rc1", "v1.3.9", "v1.4-b2", "v1.4-a1" }.Select(v => new ListViewItem(v)).ToArray();
            Array.Sort(items, new AlphaNumericListViewComparer(0, SortOrder.Ascending));
            Assert.Equal(new[] { "v1.3.9", "v1.4-a1", "v1.4-b2", "v1.4-rc1", "v1.4" }, items.Select(i => i.Text));
        }

        [Fact]
        public void MenuSettingsAreKeptAndAppliedAtTheNextStart() => WithRegistry(regKey =>
        {
            // 40 and 0 are stored, but the second window yields 25 and 1, so loading does not take
            // these values as stored.
            regKey.SetValue("AsyncJniorUpdate", 40);
            regKey.SetValue("TimeOffsetAllowance", 0);
            regKey.SetValue("CheckForUpdate", bool.TrueString);
            using (JniorSupportMain form = new JniorSupportMain())
            {
                // Handlers are called directly, with each checkbox set first as a click would
                // leave it; the handlers write the choices to the registry.
                Call(form, "standardViewToolStripMenuItem_Click", null, EventArgs.Empty);
                ((ToolStripMenuItem)Field(form, "checkForUpdatesToolStripMenuItem")).Checked = false;
                Call(form, "checkForUpdatesToolStripMenuItem_Click", null, EventArgs.Empty);
                ToolStripMenuItem putty = (ToolStripMenuItem)Field(form, "usePuttyAsDefaultTerminalToolStripMenuItem");
                putty.Checked = true;
                Call(form, "usePuttyAsDefaultTerminalToolStripMenuItem_Click", putty, EventArgs.Empty);
            }
            Assert.Equal("Standard", regKey.GetValue("View"));
            Assert.Equal(bool.TrueString, regKey.GetValue("UsePuttyAsDefault"));
            Assert.Equal(bool.FalseString, regKey.GetValue("CheckForUpdate"));

            using (JniorSupportMain form = new JniorSupportMain())
            {
                // Load is called explicitly on the fresh form; it must rebuild the Standard view's
                // five tabs and restore both menu checks.
                Call(form, "JNIORSupportMain_Load", form, EventArgs.Empty);
                TabControl tabs = form.GetTabControl();
                Assert.Equal(new[] { "Beacon", "Update", "Registry Editor", "Logs", "Snapshot" }, tabs.TabPages.Cast<TabPage>().Select(t => t.Text));
                Assert.True(((ToolStripMenuItem)Field(form, "usePuttyAsDefaultTerminalToolStripMenuItem")).Checked);
                Assert.False(((ToolStripMenuItem)Field(form, "checkForUpdatesToolStripMenuItem")).Checked);
                Assert.Equal(25, LoaderUI.ASYNC_JNIOR_COUNT);
                Assert.Equal(1, JniorSupportTool.BeaconUI.BeaconUI.TimeOffsetAllowance);

                // Switching to Cinema writes the new view at once and adds a Devices tab to the
                // same control.
                Call(form, "cinemaViewToolStripMenuItem_Click", null, EventArgs.Empty);
                Assert.Equal("Cinema", regKey.GetValue("View"));
                Assert.Contains("Devices", tabs.TabPages.Cast<TabPage>().Select(t => t.Text));
            }
        });
    }
}
