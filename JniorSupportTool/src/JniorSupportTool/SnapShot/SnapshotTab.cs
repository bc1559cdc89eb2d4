/*
 * Lists snapshot zip files in a tree and takes new snapshots or backups from a JNIOR, using Telnet
 * for commands and directory listings and FTP for file transfers. A snapshot starts when
 * QueryUserForSnapshot or QueryUserForBackup sets _backup and calls TakeSnapshot(), which picks
 * one device and builds the zip name; TakeSnapshot(JniorInfo, string) then runs everything else on
 * a worker thread. The worker empties the Temp folder, logs in, records diagnostics, walks the
 * device's directories, downloads the matching files into Temp and zips them. A backup is turned
 * into an update project by CreateUpdateProject before it is zipped. The worker reaches the
 * controls only through Invoke and re-enables the buttons when it finishes, and the Cancel buttons
 * set _cancel, which the worker checks.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Aga.Controls.Tree;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using Evraria;
using Evraria.Ftp;
using Evraria.Telnet;
using Common;
using JniorUpdateLibrary;
using JniorUpdateLibrary.LoaderTypes;

namespace JniorSupportTool.SnapShot
{
    public partial class SnapshotTab : UserControlWithMainMenu
    {
        /// <summary>
        /// Set to true only by the Cancel link or button on the UI thread and read by the worker in
        /// the login loop, the directory walk and the download loop; each run resets it to false
        /// before starting the worker.
        /// </summary>
        private bool _cancel = false;
        /// <summary>
        /// Set by QueryUserForSnapshot (false) or QueryUserForBackup (true) just before
        /// TakeSnapshot. It picks the "_backup" file-name suffix, drops logs and device-specific
        /// files from the download list, and sends the finished run down the update-project branch.
        /// </summary>
        private bool _backup = false;
        private ListViewColumnSorter lvwColumnSorter;

        /// <summary>
        /// Holds the unsorted nodes: one group node per device name at the top, each holding a
        /// SnapshotNode per zip file. The tree view shows _sortedModel, which wraps this model, so
        /// column clicks only swap the comparer and never rebuild the nodes.
        /// </summary>
        private TreeModel _model;
        private SortedTreeModel _sortedModel;
        /// <summary>
        /// Replaced by CreateUpdateProject at the start of each backup; GetNextValidName reads its
        /// Steps to keep step names unique, so it must hold the project that is being built at that
        /// moment.
        /// </summary>
        private LoadProperties _loadProps = new LoadProperties();

        /// <summary>
        /// Worker thread of the most recent run; both Cancel handlers interrupt it.
        /// </summary>
        private Thread thdSnapshot;
        /// <summary>
        /// Rectangle the size of SystemInformation.DragSize, centred on the last left-button press
        /// over an existing file. A drag starts only once the pointer leaves it, and
        /// Rectangle.Empty means no drag is armed.
        /// </summary>
        private Rectangle _dragBoxFromMouseDown = Rectangle.Empty;
        private DataObject _dragObject = null;
        public SnapshotTab()
        {
            // Builds the controls declared in the designer file before the icon column and the
            // models below are attached to them.
            InitializeComponent();

            // Inserted at index 0 so the zip state icon is drawn before the name text within the
            // Name column.
            ZipNodeStateIcon nsi = new ZipNodeStateIcon();
            nsi.LeftMargin = 1;
            nsi.ParentColumn = tcName;
            nsi.ScaleMode = Aga.Controls.Tree.ImageScaleMode.Clip;
            tvaSnapshots.NodeControls.Insert(0, nsi);

            // The tree is bound to the sorted wrapper, so every change to _model shows up through
            // _sortedModel.
            _model = new TreeModel();
            _sortedModel = new SortedTreeModel(_model);
            tvaSnapshots.Model = _sortedModel;
        }

        public override ContextMenuStrip GetMenuStrip()
        {
            // Hands out the same context menu that is attached to the tree, so the host's menu and
            // right-click give the same actions.
            return contextMenuStrip1;
        }

        /// <summary>
        /// Turns folder-based snapshots into zip files on a background thread. Each
        /// SNAPSHOTS_FOLDER\&lt;group&gt;\&lt;sub&gt; folder becomes
        /// SNAPSHOTS_FOLDER\&lt;group&gt;_&lt;sub&gt;.zip, and the group folder is deleted once all
        /// its subfolders are done.
        /// </summary>
        private void ConvertOldSnapshots()
        {
            Thread thd = new Thread(new ThreadStart(() =>
                {
                    try
                    {
                        DirectoryInfo snapshotDir = new DirectoryInfo(Constants.SNAPSHOTS_FOLDER);
                        DirectoryInfo[] snapShotDirs = snapshotDir.GetDirectories();

                        foreach (DirectoryInfo di in snapShotDirs)
                        {
                            // Temp is the working folder that TakeSnapshot fills and empties, so
                            // it is never treated as an old snapshot.
                            if (di.Name.Equals("Temp", StringComparison.InvariantCultureIgnoreCase))
                                continue;

                            //there are dirs in this dir.  
                            DirectoryInfo[] jniorDIrs = di.GetDirectories();

                            foreach (DirectoryInfo jiorDir in jniorDIrs)
                            {
                                // For a group folder "snapA" with subfolder "run1" the file
                                // becomes snapA_run1.zip. That name has no "@", so
                                // GetOrCreateParentNode groups it under "snapA" by splitting on
                                // "_".
                                string snapShotFileName = Path.Combine(snapshotDir.FullName, di.Name + "_" + jiorDir.Name + ".zip");
                                using (FileStream fs = File.Create(snapShotFileName))
                                {
                                    using (ZipOutputStream zipStream = new ZipOutputStream(fs))
                                    {
                                        // Skips the folder path and its separator so entry names
                                        // are relative: for C:\S\a\b (8 characters) the offset is
                                        // 9, and C:\S\a\b\x.txt is stored as x.txt.
                                        int folderOffset = jiorDir.FullName.Length + (jiorDir.FullName.EndsWith("\\") ? 0 : 1);

                                        CompressFolder(jiorDir.FullName, zipStream, folderOffset);
                                    }
                                }

                                //they are done zipping.  delete the dir.
                                jiorDir.Delete(true);
                            }
                            // Recursive delete removes the group folder and anything still inside
                            // it, after every subfolder has been zipped and deleted.
                            di.Delete(true);
                        }
                        // The tree model is bound to a control, so the list is rebuilt on the UI
                        // thread.
                        this.Invoke(new MethodInvoker(displaySnapshots));
                    }
                    catch (Exception ex)
                    {
                        // On any failure the thread shows a modal log window on the UI thread
                        // (Invoke waits until it is closed), writes the error to AppLog and ends,
                        // leaving any remaining folders as they are.
                        this.Invoke(new MethodInvoker(() =>
                        {
                            LogOverlayForm lf = new LogOverlayForm();
                            lf.SetParent(this);
                            lf.Text = "error converting snapshots to zip files";
                            lf.AppendLog("Error converting snapshots to zip files");
                            lf.AppendLog(ex.ToString());
                            lf.ShowDialog(this);
                        }));
                        AppLog.Error("error converting old snapshots to zip files", ex);
                    }
                }));
            // A background thread does not keep the process alive if the window closes during a
            // conversion.
            thd.IsBackground = true;
            thd.Start();
        }

        private void Log(string message)
        {
            // Black is the default colour for normal progress lines; gray and red are used for raw
            // device output and errors.
            Log(message, Color.Black);
        }
        /// <summary>
        /// Safe to call from the worker thread because the append is marshalled with Invoke, which
        /// blocks the caller until the line has been written.
        /// </summary>
        private void Log(string message, Color color)
        {
            rtfLog.Invoke(new MethodInvoker(() =>
            {
                // Each line gets a millisecond timestamp and three spaces, for example "MM/dd/yyyy
                // HH:mm:ss.fff   Open Telnet connection".
                string msg = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss.fff") + "   " + message + "\r\n";
                // Puts the caret at the end with nothing selected so the colour applies only to
                // the appended text; the colour is then put back to the default so later text is
                // not tinted.
                rtfLog.SelectionStart = rtfLog.TextLength;
                rtfLog.SelectionLength = 0;
                rtfLog.SelectionColor = color;
                rtfLog.AppendText(msg);
                rtfLog.SelectionColor = rtfLog.ForeColor;
            }));
        }


        /// <summary>
        /// Rebuilds the tree from the *.zip files directly in SNAPSHOTS_FOLDER, without subfolders.
        /// Each SnapshotNode's Tag holds the full path, which expanding, dragging, double-clicking,
        /// removing, renaming and selecting after a run all rely on.
        /// </summary>
        private void displaySnapshots()
        {
            // The model is cleared first, so files deleted or renamed on disk drop out of the
            // list.
            _model.Nodes.Clear();
            DirectoryInfo snapshotDir = new System.IO.DirectoryInfo(Constants.SNAPSHOTS_FOLDER);
            FileInfo[] zipFiles = snapshotDir.GetFiles("*.zip", SearchOption.TopDirectoryOnly);
            foreach (FileInfo zip in zipFiles)
            {
                Node parent = GetOrCreateParentNode(zip.Name);
                SnapshotNode node = new SnapshotNode(zip.Name);
                node.Tag = zip.FullName;
                node.Date = zip.LastWriteTime.ToString();
                // Sizes are shown in kilobytes with one decimal: a 1536-byte file shows as "1.5
                // KB".
                node.Size = (zip.Length / 1024.0).ToString("0.0") + " KB";
                // An empty placeholder child makes the zip node expandable; tvaSnapshots_Expanding
                // replaces it with the real zip entries.
                node.Nodes.Add(new Aga.Controls.Tree.Node());
                parent.Nodes.Add(node);
            }

            tvaSnapshots.Invoke(new MethodInvoker(() =>
            {
                tvaSnapshots.Update();
            }));
        }

        private Node GetOrCreateParentNode(string nodeName)
        {
            string seperator = "@";
            if (nodeName.IndexOf(seperator) == -1)
                seperator = "_";

            string[] names = nodeName.Split(seperator.ToCharArray());
            // FindNode compares Tags, and the group Tag is the bare name while zip Tags are full
            // paths, so a group is reused only by another file with the same prefix.
            Node parent = FindNode(names[0]);
            if (parent == null)
            {
                //doesn't exist.  create it.
                parent = new SnapshotNode(names[0]);
                parent.Tag = names[0];
                _model.Nodes.Add(parent);
            }

            return parent;

        }
        private void SnapshotTab_Load(object sender, EventArgs e)
        {
            // The list is filled once when the control loads and is afterwards rebuilt only after
            // conversions, snapshots, removals and renames.
            displaySnapshots();
        }
        private void linkTakeSnapshot_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            QueryUserForSnapshot();
        }

        /// <summary>
        /// Confirms with the user, then clears _backup so TakeSnapshot runs as a plain snapshot.
        /// </summary>
        private void QueryUserForSnapshot()
        {
            string message = "A 'Snapshot' will transfer ALL the files, logs and configuration items from the JNIOR to your PC and zip them.  If you entered a 'filter', then only the FILTERED information will be retrieved.  This information can be used for historical purposes or for sending to Exemplar Controls for analysis and support questions.\r\n\r\nWould you like to continue?";
            DialogResult dr = MessageBox.Show(this, message, "Snapshot...", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (dr == DialogResult.Yes)
            {
                AppLog.Info("User taking snapshot");
                _backup = false;
                TakeSnapshot();
            }
        }

        private void linkTakeBackup_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            QueryUserForBackup();
        }

        /// <summary>
        /// Same as QueryUserForSnapshot but sets _backup, which turns on the backup exclusions and
        /// the update-project steps.
        /// </summary>
        private void QueryUserForBackup()
        {
            string message = "The 'Backup / Duplicate' feature will ONLY transfer the files and configuration items that are needed to copy (Duplicate) this JNIOR configuration to another JNIOR.  When the 'backup' is completed, an 'update' project will automatically be created for use with the JNIOR Support Tool that will transfer this configuration to a different JNIOR.  This is the 'duplicate' feature.\r\n\r\nNOTE:  The IP configuration is NOT duplicated and the JNIOR operating system will not be updated on the new JNIOR.   A separate JNIOR OS update project may be required.\r\n\r\nWould you like to continue?";
            DialogResult dr = MessageBox.Show(this, message, "Backup / Duplicate", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (dr == DialogResult.Yes)
            {
                AppLog.Info("User taking backup");
                _backup = true;
                TakeSnapshot();
            }
        }

        /// <summary>
        /// Asks for exactly one device; cancelling or choosing anything other than one device does
        /// nothing.
        /// </summary>
        private void TakeSnapshot()
        {
            rtfLog.Clear();

            JniorSelection js = new JniorSelection();
            js.MultiSelect = false;
            if (js.ShowDialog(this) == DialogResult.OK && js.SelectedJniors != null && js.SelectedJniors.Length == 1)
            {
                JniorInfo ji = js.SelectedJniors[0];
                // Name is hostname (or IP when the hostname is empty) + "@" + the day as
                // ddMMMyyyy, so a second run of the same kind on the same device and day gets the
                // same name and replaces the earlier file.
                string snapshotFileName = (!string.IsNullOrEmpty(ji.HostName) ? ji.HostName : ji.IPAddress) + "@" + DateTime.Now.ToString("ddMMMyyyy");
                if (_backup)
                {
                    // Backups always get "_backup". A snapshot gets "_filtered" only when the
                    // filter text is non-empty, not "*" and not the "All (*.*)" menu text; for
                    // example host "j1" with filter "*.log" gives j1@<day>_filtered.zip.
                    snapshotFileName += "_backup";
                }
                else if (!txtFilter.Text.Equals("*") && !txtFilter.Text.Equals(allToolStripMenuItem.Text) && !string.IsNullOrEmpty(txtFilter.Text))
                {
                    snapshotFileName += "_filtered";
                }
                snapshotFileName += ".zip";
                snapshotFileName = Path.Combine(Constants.SNAPSHOTS_FOLDER, snapshotFileName);


                // The overload runs on the UI thread up to the point where it starts the worker,
                // so it can still touch the controls directly.
                TakeSnapshot(ji, snapshotFileName);
            }
        }
        private void TakeSnapshot(JniorInfo jniorInfo, string snapshotFileName)
        {
            // Switches the controls into running mode: start buttons disabled, Cancel enabled,
            // progress at zero. The worker's last Invoke reverses all of this whether the run
            // succeeds, fails or is cancelled.
            rtfLog.Focus();
            linkTakeSnapshot.Enabled = false;
            tsbTakeSnapshot.Enabled = false;
            linkTakeBackup.Enabled = false;
            tsbTakeBackup.Enabled = false;
            progressBar1.Value = 0;
            linkCancel.Enabled = true;
            tsbCancel.Enabled = true;
            _cancel = false;

            tslCurrentJnior.Text = "Current Jnior: " + jniorInfo.HostName + " (" + jniorInfo.IPAddress + ")";
            tslCurrentJnior.Visible = true;

            //get the filter
            string filter = txtFilter.Text;
            // txtFilter sits on a panel that is hidden in the designer, but its text, set from the
            // Filter drop-down, is still what selects the files. An empty filter means "*".
            if (string.IsNullOrEmpty(filter)) filter = "*";
            // Menu texts carry the pattern in parentheses, so "Logs (*.log, *.log.bak)" becomes
            // "*.log, *.log.bak".
            if (filter.Contains("(")) filter = filter.Substring(filter.IndexOf("(") + 1);
            if (filter.Contains(")")) filter = filter.Substring(0, filter.IndexOf(")"));

            //split it up by comma.
            string[] filters = filter.Split(",".ToCharArray());
            for (int i = 0; i < filters.Length; i++)
            {
                // Each pattern is anchored and may begin with "/", so "*.log" becomes "^/?*.log$".
                // At match time "*" turns into ".*", giving "^/?.*.log$". All other characters
                // keep their regex meaning, and "*" alone becomes "^/?.*$", which matches every
                // path.
                filters[i] = "^/?" + filters[i].Trim() + "$";
            }
            // The whole transfer runs on this thread, so the UI stays responsive; it reaches the
            // controls only through Log and Invoke.
            thdSnapshot = new Thread(new ThreadStart(() =>
            {
                try
                {
                    // Temp is wiped and recreated each run so that files from an earlier run never
                    // end up in this zip.
                    string tempSnapshotFolder = Path.Combine(Constants.SNAPSHOTS_FOLDER, "Temp");
                    if (Directory.Exists(tempSnapshotFolder))
                        Directory.Delete(tempSnapshotFolder, true);

                    Directory.CreateDirectory(tempSnapshotFolder);

                    // Start the logging
                    if (!string.IsNullOrEmpty(jniorInfo.HostName))
                    {
                        AppLog.Info("Starting snapshot of " + jniorInfo.HostName + " @ " + jniorInfo.IPAddress);
                    }
                    else
                    {
                        AppLog.Info("Starting snapshot of " + jniorInfo.IPAddress);
                    }

                    // Start writing to the log
                    Log("--- Start Snapshot ---");
                    Log("Filter: " + filter);
                    // The tool's own assembly version goes into the log, which is itself saved
                    // into the zip later.
                    Log("Jnior Support Tool v" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());

                    // Telnet into the device
                    Log("Open Telnet connection");
                    // Telnet on port 23 carries the login, the diagnostic commands and the
                    // directory listings; the files themselves come over FTP.
                    using (TelnetConnection tc = new TelnetConnection(jniorInfo.IPAddress, 23))
                    {
                        // Check to see if we have a valid login
                        string s = tc.ReadTo(2000, "login:");
                        // Retries the login until it works. After each failure PromptForLogin may
                        // replace the stored credentials (passed by ref, so the FTP downloads use
                        // them too); choosing Cancel in the dialog aborts the run through the
                        // outer catch.
                        while (!_cancel)
                        {
                            if (tc.Login(jniorInfo.UserName, jniorInfo.Password))
                                break;

                            DialogResult dr = PromptForLogin(ref jniorInfo);
                            if (DialogResult.Cancel == dr)
                            {
                                throw new Exception("User did not supply valid credentials");
                            }
                        }

                        // The capture command gets up to 180 seconds to return to the ">" prompt,
                        // far longer than the 5-second limit for the commands below.
                        Log("Generating network capture file...\r\n");
                        tc.WriteLine("netstat -c");
                        s = tc.ReadTo(180000, ">");

                        tc.WriteLine("date");
                        s = tc.ReadTo(5000, ">");
                        // Replies begin with the echoed command: the text up to the first newline
                        // is dropped, then everything from the last "\r\n" (the prompt line) is
                        // cut. "stats\r\nA\r\nB\r\n/>" leaves "A\r\nB".
                        if (s.StartsWith("date")) s = s.Substring(s.IndexOf("\n") + 1);
                        s = s.Substring(0, s.LastIndexOf("\r\n"));
                        Log("Date: " + s);

                        tc.WriteLine("stats");
                        s = tc.ReadTo(5000, ">");
                        if (s.StartsWith("stats")) s = s.Substring(s.IndexOf("\n") + 1);
                        s = s.Substring(0, s.LastIndexOf("\r\n"));
                        Log("Stats:\r\n" + s);

                        tc.WriteLine("ps");
                        s = tc.ReadTo(5000, ">");
                        if (s.StartsWith("ps")) s = s.Substring(s.IndexOf("\n") + 1);
                        s = s.Substring(0, s.LastIndexOf("\r\n"));
                        Log("Processes:\r\n" + s);

                        tc.WriteLine("netstat");
                        s = tc.ReadTo(5000, ">");
                        if (s.StartsWith("netstat")) s = s.Substring(s.IndexOf("\n") + 1);
                        s = s.Substring(0, s.LastIndexOf("\r\n"));
                        Log("Netstat:\r\n" + s);

                        tc.WriteLine("extern");
                        s = tc.ReadTo(5000, ">");
                        if (s.StartsWith("extern")) s = s.Substring(s.IndexOf("\n") + 1);
                        s = s.Substring(0, s.LastIndexOf("\r\n"));
                        Log("Extern:\r\n" + s); 
                        
                        Log("Creating iolog file...\r\n");
                        // The iolog and aux iolog replies are read up to the prompt with a
                        // 15-second limit each.
                        tc.WriteLine("iolog");
                        string iologContents = tc.ReadTo(15000, ">");

                        Log("Creating aux iolog file...\r\n");
                        tc.WriteLine("iolog -a");
                        string auxiologContents = tc.ReadTo(15000, ">");

                        // Build a list of directorys and files
                        List<string> pathToList = new List<string>();
                        // Directories are walked breadth-first with pathToList as a queue,
                        // starting at the device root.
                        pathToList.Add("/");

                        List<TelnetFileInfo> tfiToDownload = new List<TelnetFileInfo>();
                        // Sum of the sizes of all selected files; it becomes the progress bar
                        // maximum, so progress tracks bytes rather than file count.
                        int totalBytesToDownload = 0;
                        while (!_cancel && pathToList.Count > 0)
                        {
                            string pathToCheck = pathToList[0];
                            pathToList.RemoveAt(0);

                            try
                            {
                                Log("List Directory: " + pathToCheck);
                                tc.WriteLine("ls -l " + pathToCheck);
                                s = tc.ReadTo(15000, ">");
                                // A listing that returns nothing skips that directory instead of
                                // failing the run.
                                if (s == null)
                                {
                                    continue;
                                }
                                Log(s, Color.Gray);

                                // Drops the echoed "ls -l" line and the trailing prompt so
                                // TelnetFileInfo.GetFileInfo sees only the listing rows.
                                s = s.Substring(s.IndexOf("\n") + 1);
                                s = s.Substring(0, s.LastIndexOf("\r\n"));

                                TelnetFileInfo[] files = TelnetFileInfo.GetFileInfo(s);
                                if (files != null)
                                {
                                    foreach (TelnetFileInfo file in files)
                                    {
                                        // Parent records the listed directory; the download step
                                        // rebuilds the local folder from it.
                                        file.Parent = pathToCheck;
                                        // Subdirectories are queued except ".", ".." and any
                                        // directory named extrn, so the walk neither loops back on
                                        // itself nor enters that folder.
                                        if (file.IsDirectory)
                                        {
                                            //skip the current, parent and extrn folders.
                                            if (!file.FullName.Equals("..") &&
                                                !file.FullName.Equals(".") &&
                                                !file.Name.Equals("extrn"))
                                                pathToList.Add(file.FullName);
                                        }
                                        else
                                        {
                                            //see if it matches the filter
                                            foreach (string f in filters)
                                            {
                                                // A file is added at most once: the first filter
                                                // that matches adds it and the break stops checking
                                                // the others.
                                                Match m = Regex.Match(file.FullName, f.Replace("*", ".*"));
                                                if (m.Success)
                                                {
                                                    // Backups leave out .log and .bak files,
                                                    // /manifest.json and everything under
                                                    // /flash/registry/ and /etc/, keeping only what is
                                                    // copied to another unit.
                                                    bool excludeFromBackup = false;
                                                    if (_backup)
                                                    {
                                                        //see which one isn't needed.
                                                        if (file.FullName.EndsWith(".log") || file.FullName.EndsWith(".bak"))
                                                            excludeFromBackup = true;
                                                        else if (file.FullName.Equals("/manifest.json", StringComparison.CurrentCultureIgnoreCase))
                                                            excludeFromBackup = true;
                                                        else if (file.FullName.StartsWith("/flash/registry/"))
                                                            excludeFromBackup = true;
                                                        else if (file.FullName.StartsWith("/etc/"))
                                                            excludeFromBackup = true;
                                                    }
                                                    if (!excludeFromBackup)
                                                    {
                                                        tfiToDownload.Add(file);
                                                        totalBytesToDownload += file.Size;
                                                    }
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failure while listing any directory ends the whole run, with
                                // that path in the error that the outer catch reports.
                                throw new Exception("Error getting the directory listing for " + pathToCheck + ": " + ex.Message);
                            }
                        }
                        // The maximum must be set before any download updates Value, otherwise
                        // Value could exceed it.
                        progressBar1.Invoke(new MethodInvoker(() =>
                        {
                            progressBar1.Maximum = totalBytesToDownload;
                        }));

                        // Transdfer the files
                        int bytesDownloaded = 0;
                        // Files are fetched one at a time in the order they were listed, and
                        // cancel is checked before each one.
                        for (int i = 0; i < tfiToDownload.Count && !_cancel; i++)
                        {
                            TelnetFileInfo tfi = tfiToDownload[i];
                            try
                            {
                                Log("Download " + (i + 1) + " of " + tfiToDownload.Count + ": " + tfi.FullName + " (" + (tfi.Size / 1024.0).ToString("0.0") + " KB)");
                                // The device path maps into Temp: a file "jnior.ini" with Parent
                                // "/flash" goes to Temp\flash\jnior.ini. Paths that resolve
                                // outside Temp, for example through "..", are rejected before
                                // anything is written.
                                string parentDir = tempSnapshotFolder + tfi.Parent.Replace('/', Path.DirectorySeparatorChar);
                                string fileName = Path.Combine(parentDir, tfi.Name);
                                if (!IsInsideFolder(tempSnapshotFolder, parentDir) || !IsInsideFolder(tempSnapshotFolder, fileName))
                                {
                                    throw new Exception("Invalid file path " + tfi.FullName);
                                }
                                if (!Directory.Exists(parentDir))
                                    Directory.CreateDirectory(parentDir);
                                // A new FTP client is created for each file with the current
                                // credentials, including any replaced during login.
                                Ftp ftp = new Ftp(jniorInfo.IPAddress, new NetworkCredential(jniorInfo.UserName, jniorInfo.Password));
                                ftp.KeepAlive = true;
                                if (!ftp.DownloadFile(tfi.FullName, fileName))
                                {
                                    throw new Exception("Unable to download " + tfi.FullName);
                                }

                                //match the file date.
                                FileInfo toFile = new FileInfo(fileName);
                                try
                                {
                                    // Copies the device's date text onto both timestamps of the
                                    // local file. If the text does not parse, the error goes only
                                    // to AppLog and the file keeps its download time.
                                    DateTime d = DateTime.Parse(tfi.Date);
                                    Log(tfi.Date + " -> " + d);
                                    toFile.LastWriteTime = toFile.CreationTime = d;
                                }
                                catch (Exception ex)
                                {
                                    AppLog.Error("error getting filedate for " + tfi.FullName, ex);
                                }
                                bytesDownloaded += tfi.Size;
                                // Copied into a local so the UI-thread delegate sees this file's
                                // total and not a later value of bytesDownloaded.
                                int downloaded = bytesDownloaded;
                                progressBar1.Invoke(new MethodInvoker(() =>
                                {
                                    progressBar1.Value = downloaded;
                                }));
                            }
                            catch (Exception ex)
                            {
                                // A failed file is logged in red and the loop moves on, so the
                                // snapshot still completes without it.
                                Log("Error downloading " + tfi.FullName + ": " + ex.Message, Color.Red);
                            }
                        }

                        // Once the transfers are done, jniorio.log and auxio.log are removed on
                        // the device, each waiting for the prompt.
                        tc.WriteLine("rm jniorio.log");
                        s = tc.ReadTo(5000, ">");

                        tc.WriteLine("rm auxio.log");
                        s = tc.ReadTo(5000, ">");

                    }
                    Log("Downloads complete", Color.Green);

                    // The log box is saved as _SNAPSHOT.log inside Temp before zipping, so every
                    // snapshot carries its own run log. This runs on the UI thread because it
                    // reads the control.
                    rtfLog.Invoke(new MethodInvoker(() =>
                    {
                        rtfLog.SaveFile(Path.Combine(tempSnapshotFolder, "_SNAPSHOT.log"), RichTextBoxStreamType.PlainText);
                    }));

                    // And zip up all the files into a single file
                    string message = "";

                    // The backup branch runs only when the run was not cancelled; a cancelled run
                    // skips both branches and is reported by the exception below.
                    if (!_cancel && _backup)
                    {
                        //if this is a backup, we are going to create an update JNIOR ldr project and put everything into the update backups folder.
                        string updateProjectFolder = Path.Combine(Constants.SNAPSHOTS_FOLDER, "Backup");

                        //clear out any old files.
                        if (Directory.Exists(updateProjectFolder))
                            Directory.Delete(updateProjectFolder, true);

                        //get a project name
                        string projectName = System.IO.Path.GetFileName(snapshotFileName);
                        // Default project name is the zip name without its extension, for example
                        // "j1@<day>_backup". The dialog runs through Invoke, which waits, so
                        // projectName is settled before the next line; Cancel keeps the default.
                        projectName = projectName.Substring(0, projectName.LastIndexOf('.'));
                        this.Invoke(new MethodInvoker(() =>
                            {
                                InputDialog id = new InputDialog();
                                if (id.ShowDialog(this, "Backup Name", "What would you like to name this backup?\r\n\r\nIf you press cancel a name will automatically be assigned") == DialogResult.OK)
                                {
                                    projectName = id.Value;
                                }
                            }));

                        // Temp is copied into Backup\<projectName>, and CreateUpdateProject then
                        // flattens that copy and writes <projectName>.ldr beside it in Backup.
                        string updateFolder = Path.Combine(updateProjectFolder, projectName);
                        if (Directory.Exists(updateFolder)) Directory.Delete(updateFolder, true);
                        Evraria.Utils.CopyDirectory(tempSnapshotFolder, updateFolder);
                        string file = CreateUpdateProject(updateProjectFolder, projectName);

                        //now put it in the UPDATE PROJECTS folder, too.
                        if (File.Exists(snapshotFileName)) File.Delete(snapshotFileName);
                        // The whole Backup folder, both the project folder and the .ldr file, is
                        // zipped with entry names relative to Backup.
                        using (FileStream fs = File.Create(snapshotFileName))
                        {
                            using (ZipOutputStream zipStream = new ZipOutputStream(fs))
                            {
                                int folderOffset = updateProjectFolder.Length + (updateProjectFolder.EndsWith("\\") ? 0 : 1);

                                CompressFolder(updateProjectFolder, zipStream, folderOffset);
                            }
                        }
                        // The zip is moved into the update projects folder, replacing any file
                        // with the same name, so a backup leaves no zip in the snapshots folder.
                        string updateFileName = Path.Combine(Constants.UPDATE_PROJECTS_FOLDER, Path.GetFileName(snapshotFileName));
                        if (File.Exists(updateFileName)) File.Delete(updateFileName);
                        File.Move(snapshotFileName, updateFileName);

                        message = "Backup Completed Successfully";
                        Log(message, Color.Green);
                        this.Invoke(new MethodInvoker(() =>
                        {
                            string msg = "The Backup has been completed and an 'Update' project (zip file) has been created that can be used with the JNIOR Support Tool to configure another JNIOR the same as this JNIOR. If you would like to open the update project now, please click on Yes below. If you would like to open the update project later, please click on No below. You can open it later by going to the Update tab, click Open Project and select the zip file with the name you gave it.";
                            DialogResult dr = MessageBox.Show(this, msg, "Open Update Project?", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                            if (dr == DialogResult.Yes)
                            {
                                // Opens the new project in the main window's Update tab when the
                                // user answers Yes.
                                Program.JNIOR_SUPPORT_MAIN.OpenUpdateProject(updateFileName);
                            }
                        }));
                    }
                    else
                    {
                        //not a backup

                        if (!_cancel)
                        {
                            // Any earlier snapshot with the same name is deleted first so
                            // File.Create starts an empty zip.
                            if (File.Exists(snapshotFileName)) File.Delete(snapshotFileName);
                            using (FileStream fs = File.Create(snapshotFileName))
                            {
                                using (ZipOutputStream zipStream = new ZipOutputStream(fs))
                                {
                                    int folderOffset = tempSnapshotFolder.Length + (tempSnapshotFolder.EndsWith("\\") ? 0 : 1);

                                    CompressFolder(tempSnapshotFolder, zipStream, folderOffset);
                                }
                            }
                            message = "Snapshot Completed Successfully";
                            Log(message, Color.Green);
                        }
                    }
                    // A cancel lands here after partial work; throwing sends it to the catch,
                    // which reports it as a cancellation and skips the success message.
                    if (_cancel)
                    {
                        throw new Exception("User cancelled");
                    }


                    // Rebuilds the list and selects the new zip by comparing each SnapshotNode's
                    // Tag with its full path, expanding its group. A backup's zip has already been
                    // moved away, so nothing is selected then.
                    this.Invoke(new MethodInvoker(() =>
                    {
                        displaySnapshots();
                        foreach (TreeNodeAdv parentNode in tvaSnapshots.Root.Children)
                        {
                            foreach (TreeNodeAdv child in parentNode.Children)
                            {
                                SnapshotNode node = (SnapshotNode)child.Tag;
                                if (snapshotFileName.Equals((string)node.Tag))
                                {
                                    child.IsSelected = true;
                                    parentNode.Expand();
                                    break;
                                }
                            }
                        }

                        MessageBox.Show(this, message, message, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }));

                }
                catch (Exception ex)
                {
                    {
                        // The same catch handles real errors and cancellations; _cancel decides
                        // which message and caption the user sees, while the stack trace always
                        // goes to the log.
                        string message = "Snapshot Failed because " + ex.Message;
                        string caption = "Snapshot Failed";
                        if (_cancel)
                        {
                            message = "Snapshot was cancelled by the user";
                            caption = "Snapshot Cancelled";
                        }
                        Log(message + "\r\n" + ex.StackTrace.ToString(), Color.Red);
                        this.Invoke(new MethodInvoker(() =>
                        {
                            MessageBox.Show(this, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }));
                    }
                    if (!string.IsNullOrEmpty(jniorInfo.HostName))
                    {
                        AppLog.Error("Error taking snapshot of " + jniorInfo.HostName + " @ " + jniorInfo.IPAddress, ex);
                    }
                    else
                    {
                        AppLog.Error("Error taking snapshot of " + jniorInfo.IPAddress, ex);
                    }
                }

                // Runs after both success and failure and puts the buttons, progress bar and
                // device label back into their idle state.
                this.Invoke(new MethodInvoker(() =>
                {
                    linkTakeSnapshot.Enabled = true;
                    tsbTakeSnapshot.Enabled = true;
                    linkTakeBackup.Enabled = true;
                    tsbTakeBackup.Enabled = true;
                    progressBar1.Value = 0;
                    linkCancel.Enabled = false;
                    tsbCancel.Enabled = false;
                    tslCurrentJnior.Visible = false;
                }));
            }));
            thdSnapshot.Start();
        }
        /// <summary>
        /// Both paths are made absolute, stripped of trailing separators and given exactly one,
        /// then compared without regard to case. The folder itself counts as inside, and a sibling
        /// such as C:\S\Temp2 does not match the base C:\S\Temp\.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string path)
        {
            string basePath = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Shows the login dialog on the UI thread whether it is called from the worker or the UI
        /// thread. On OK, only fields the user filled in replace the stored user name and password;
        /// the dialog result is returned unchanged.
        /// </summary>
        private DialogResult PromptForLogin(ref JniorInfo jniorInfo)
        {

            Common.LoginDialog dlg = new Common.LoginDialog(jniorInfo.IPAddress);
            DialogResult result = DialogResult.Abort;

            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(() =>
                    {

                        result = dlg.ShowDialog(this);
                    }));
            }
            else result = dlg.ShowDialog(this);

            if (result == DialogResult.OK)
            {
                if (!string.IsNullOrEmpty(dlg.UserName)) jniorInfo.UserName = dlg.UserName;
                if (!string.IsNullOrEmpty(dlg.Password)) jniorInfo.Password = dlg.Password;
            }

            return result;
        }

        /// <summary>
        /// Turns the copied backup under path\projectName into a loader project. It walks every
        /// folder breadth-first, adds a typed step per file, moves each file flat into the project
        /// folder, ends with a reboot step and writes path\projectName.ldr as XML.
        /// </summary>
        private string CreateUpdateProject(string path, string projectName)
        {
            _loadProps = new JniorUpdateLibrary.LoaderTypes.LoadProperties();
            _loadProps.Title = projectName;

            // Every project begins by creating flash/www on the target before any file steps run.
            MkDirFtpProperty mdp = new MkDirFtpProperty("Make www Directory", "flash/www");
            _loadProps.Steps.Add(mdp);

            string projectDir = Path.Combine(path, projectName);


            // Breadth-first order matters: the project folder's own files are listed before its
            // subfolders are visited, so files moved up into it are not processed a second time.
            List<DirectoryInfo> dirsToProcess = new List<DirectoryInfo>();
            dirsToProcess.Add(new DirectoryInfo(path));
            //recursively get all the directories.
            while (dirsToProcess.Count > 0)
            {
                DirectoryInfo di = dirsToProcess[0];
                dirsToProcess.RemoveAt(0);

                foreach (DirectoryInfo dir in di.GetDirectories())
                {
                    dirsToProcess.Add(dir);
                }

                foreach (FileInfo file in di.GetFiles())
                {
                    // Any file whose name contains "snapshot" in any case, such as _SNAPSHOT.log,
                    // gets no step and is not moved.
                    if (file.Name.ToLower().Contains("snapshot"))
                        continue;

                    // The name match for jnior.ini is case-sensitive.
                    if (file.Name.Equals("jnior.ini"))
                    {
                        //don't duplicate the IP configuration.
                        List<string> lines = new List<string>();
                        using (FileStream fs = new FileStream(file.FullName, FileMode.Open, FileAccess.Read, FileShare.None))
                        {
                            using (StreamReader sr = new StreamReader(fs))
                            {
                                string line;
                                bool skip = false;
                                while ((line = sr.ReadLine()) != null)
                                {
                                    // A trimmed line starting with "[" opens a section; sections
                                    // whose header contains "ipconfig" in any case are dropped,
                                    // header included, until the next header. The file is then
                                    // rewritten in place with the remaining lines.
                                    if (line.Trim().Length > 0 && line.Trim()[0] == '[')
                                    {
                                        skip = line.ToLower().Contains("ipconfig");
                                    }
                                    if (!skip)
                                    {
                                        lines.Add(line);
                                    }
                                }
                            }
                        }
                        //reoverwrite it
                        using (FileStream fs = new FileStream(file.FullName, FileMode.Create, FileAccess.Write, FileShare.None))
                        {
                            using (StreamWriter sw = new StreamWriter(fs))
                            {
                                foreach (string line in lines)
                                {
                                    sw.WriteLine(line);
                                }
                            }
                        }
                    }
                    //ok, the file.fullname will look like:
                    //c:\foder\flash\www\file.jpg
                    //if we assume that the project folder is 
                    //c:\foder
                    //we want to just get
                    //flash/www/file.jpg
                    //so we can use it.
                    string fullPath = file.FullName.Substring(path.Length);
                    // For path C:\S\Backup and project "P", C:\S\Backup\P\flash\www\a.jpg gives
                    // "\P\flash\www\a.jpg", so dirName is "\P\flash\www".
                    string dirName = "";
                    if (!(fullPath.LastIndexOf(Path.DirectorySeparatorChar) == -1))
                    {
                        dirName = fullPath.Substring(0, fullPath.LastIndexOf(Path.DirectorySeparatorChar));
                    }

                    LoadFtpProperty prop;
                    // The step type is chosen by file name, case-insensitively; any other file
                    // becomes a plain transfer step. GetNextValidName numbers each name, such as
                    // "Transfer a.jpg 1".
                    if (file.Name.ToLower().Equals("cinema.jnior"))
                    {
                        prop = new UpdateCinemaProperty(GetNextValidName("Update Cinema"));
                    }
                    else if (file.Name.ToLower().StartsWith("macro") && file.Name.ToLower().EndsWith(".csv"))
                    {
                        prop = new LoadMacroFile(GetNextValidName("Load Macro File"));
                    }
                    else if (file.Name.ToLower().StartsWith("device") && file.Name.ToLower().EndsWith(".csv"))
                    {
                        prop = new LoadDevicesFile(GetNextValidName("Load Devices File"));
                    }
                    else if (file.Name.ToLower().Equals("task.jnior"))
                    {
                        prop = new UpdateTaskManagerProperty(GetNextValidName("Update Task Manager"));
                    }
                    else if (file.Name.ToLower().Equals("serialcontrol.jnior"))
                    {
                        prop = new UpdateSerialControlProperty(GetNextValidName("Update Serial Control"));
                    }
                    else if (file.Name.ToLower().Equals("serialethernet.jnior"))
                    {
                        prop = new UpdateSerialEthernetProperty(GetNextValidName("Update Serial To Ethernet"));
                    }
                    else
                    {
                        prop = new LoadFtpProperty(GetNextValidName("Transfer " + file.Name));
                    }

                    // The path under the project folder is flattened with "__": flash\www\a.jpg
                    // becomes flash__www__a.jpg. When "__" is present, RemoteFile is set to the
                    // part after the last one, here a.jpg.
                    string localFile = file.FullName.Substring(projectDir.Length).Trim(Path.DirectorySeparatorChar);
                    localFile = localFile.Replace(Path.DirectorySeparatorChar.ToString(), "__");
                    string newLocation = Path.Combine(projectDir, localFile);
                    prop.LocalFile = localFile;
                    if (prop.LocalFile.Contains("__"))
                    {
                        prop.RemoteFile = prop.LocalFile.Substring(prop.LocalFile.LastIndexOf("__") + 2);
                    }
                    // "\P\flash\www" becomes "P/flash/www" and then, by cutting the project name's
                    // length, "/flash/www". A file at the project root gets an empty folder.
                    prop.RemoteFolder = dirName.Replace(Path.DirectorySeparatorChar, '/');
                    prop.RemoteFolder = prop.RemoteFolder.TrimStart("/".ToCharArray()); // for some reason it doesn't want the leading /;
                    prop.RemoteFolder = prop.RemoteFolder.Substring(projectName.Length);
                    prop.RemoveFirst = true;
                    _loadProps.Steps.Add(prop);

                    if (!Directory.Exists(projectDir))
                    {
                        Directory.CreateDirectory(projectDir);
                    }

                    // Files already at the project root keep their path and are not moved; others
                    // replace any file with the same flattened name.
                    if (!file.FullName.Equals(newLocation))
                    {
                        if (File.Exists(newLocation)) File.Delete(newLocation);
                        File.Move(file.FullName, newLocation);
                    }
                }
            }

            // Marked as required, so every generated project ends by rebooting the target.
            RebootProperty reboot = new RebootProperty("Reboot");
            reboot.MustReboot = true;
            _loadProps.Steps.Add(reboot);


            string loaderFile = Path.Combine(path, projectName + ".ldr");

            using (FileStream fs = new FileStream(loaderFile, FileMode.Create))
            {
                // LoadProperty is passed as an extra known type for the XML serializer. A
                // serialization error is shown in a message box, and the method still returns.
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(LoadProperties), new Type[] { typeof(LoadProperty) });
                try
                {
                    serializer.Serialize(fs, _loadProps);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.ToString());
                }
            }
            return "";
        }

        /// <summary>
        /// Returns the name with the smallest number from 1 up that no step uses yet. Each clash
        /// raises i and restarts the scan at 0 (j is set to -1 before j++). With "Transfer a 1" and
        /// "Transfer a 2" present, the result is "Transfer a 3".
        /// </summary>
        private string GetNextValidName(string name)
        {
            int i = 1;
            //see if the name exists.  if it does, add 1 to the end
            if (_loadProps.Steps != null)
            {
                for (int j = 0; j < _loadProps.Steps.Count; j++)
                {
                    if (_loadProps.Steps[j].Name.Equals(name + " " + i))
                    {
                        i++;
                        j = -1;
                    }
                }
            }
            return name + " " + i;
        }
        /// <summary>
        /// Reads up to ":" with 2-second limits, sends the user name after "login:" and the
        /// password after "password:" (both case-sensitive), then waits up to 10 seconds for
        /// "&gt;". Any reply without "Login incorrect" counts as success.
        /// </summary>
        private bool TelnetLogin(TelnetConnection tc, string username, string password)
        {
            // Waiting for username prompt
            string s = tc.ReadTo(2000, ":");
            Log(s, Color.Gray);

            // Check for the "login:"
            if (s.TrimEnd().EndsWith("login:")) tc.WriteLine(username);

            // Waiting for password prompt
            s = tc.ReadTo(2000, ":");
            if (s == null) throw new Exception("Error sending username");
            Log(s, Color.Gray);

            // Check for the Password:
            if (s.TrimEnd().EndsWith("password:")) tc.WriteLine(password);

            // Wait for a prompt
            s = tc.ReadTo(10000, ">");
            if (s == null) throw new Exception("Error sending password");
            Log(s, Color.Gray);
            if (s == null) throw new Exception("Error logging in");

            // And we have a valid login if we didn't get back a login incorrect
            return (!s.Contains("Login incorrect"));
        }
        /// <summary>
        /// Writes the files of path first, then recurses into each subfolder with the same offset,
        /// so every entry name is relative to the folder where the first call started.
        /// </summary>
        private void CompressFolder(string path, ZipOutputStream zipStream, int folderOffset)
        {
            string[] files = Directory.GetFiles(path);
            foreach (string filename in files)
            {
                FileInfo fi = new FileInfo(filename);

                string entryName = filename.Substring(folderOffset); // Makes the name in zip based on the folder

                entryName = ZipEntry.CleanName(entryName); // Removes drive from name and fixes slash direction

                ZipEntry newEntry = new ZipEntry(entryName);

                newEntry.DateTime = fi.LastWriteTime; // Note the zip format stores 2 second granulatity

                newEntry.Size = fi.Length;
                // Size is set from the file before the entry is opened, and the contents are
                // copied in 4 KB chunks; CloseEntry finishes each entry before the next
                // PutNextEntry.
                zipStream.PutNextEntry(newEntry);

                // Zip the file in buffered chunks
                // the "using" will close the stream even if an exception occurs
                byte[] buffer = new byte[4096];

                using (FileStream streamReader = File.OpenRead(filename))
                {
                    StreamUtils.Copy(streamReader, zipStream, buffer);
                }

                zipStream.CloseEntry();
            }

            string[] folders = Directory.GetDirectories(path);
            foreach (string folder in folders)
            {
                CompressFolder(folder, zipStream, folderOffset);
            }
        }

        /// <summary>
        /// Searches the whole model from its root.
        /// </summary>
        private Node FindNode(string tag)
        {
            return FindNode(tag, null);
        }
        /// <summary>
        /// Goes down through the first child at each level first, then compares the Tag string of
        /// node and of each sibling after it. Subtrees under later siblings are not entered.
        /// Returns the first match or null.
        /// </summary>
        private Node FindNode(string tag, Node node)
        {
            if (node == null) node = _model.Root;
            Node nodeReturn;

            //look in the children first because it's probably there
            if (node.Nodes != null && node.Nodes.Count > 0)
            {
                nodeReturn = FindNode(tag, node.Nodes[0]);
                if (nodeReturn != null) return nodeReturn;
            }

            //just start back at the parent which should now have nodes in it
            nodeReturn = node;
            Node next;
            do
            {
                if (nodeReturn.Tag != null && nodeReturn.Tag.ToString().Equals(tag)) return nodeReturn;
                next = nodeReturn.NextNode;
                nodeReturn = next;
            } while (next != null);

            return null;
        }
        /// <summary>
        /// Fills a zip node with its entries each time it is expanded, replacing the placeholder
        /// child added by displaySnapshots. Entries are grouped under one folder node per directory
        /// path, directly below the zip node.
        /// </summary>
        private void tvaSnapshots_Expanding(object sender, TreeViewAdvEventArgs e)
        {
            if (e.Node == null) return;
            Node n = (Node)e.Node.Tag;
            // Only nodes that are SnapshotNodes and whose tree-node Tag text ends in ".zip" are
            // read; group and folder nodes expand normally.
            if (n is SnapshotNode && e.Node.Tag.ToString().EndsWith(".zip"))
            {
                SnapshotNode node = (SnapshotNode)n;
                string zipFile = (string)node.Tag;

                if (File.Exists(zipFile))
                {
                    using (ZipInputStream s = new ZipInputStream(File.Open(zipFile, FileMode.Open, FileAccess.Read, FileShare.Read)))
                    {
                        node.Nodes.Clear();
                        ZipEntry theEntry;
                        while ((theEntry = s.GetNextEntry()) != null)
                        {
                            string directoryName = Path.GetDirectoryName(theEntry.Name);
                            string fileName = Path.GetFileName(theEntry.Name);

                            // create directory
                            string fullPath = (zipFile + "/" + directoryName).Replace("/", "\\").Trim("\\".ToCharArray());
                            Node dir = null;
                            dir = FindNode(fullPath, node);
                            if (dir == null)
                            {
                                dir = node;
                                if (!string.IsNullOrEmpty(directoryName))
                                {
                                    // The folder node's text is the whole directory path, such as
                                    // "flash\www", not one node per level.
                                    Node newNode = new Node(directoryName);
                                    newNode.Tag = fullPath;
                                    dir.Nodes.Add(newNode);
                                    dir = newNode;
                                }
                            }

                            if (fileName != String.Empty)
                            {
                                SnapshotNode newNode = new SnapshotNode(fileName);
                                newNode.Date = theEntry.DateTime.ToString();
                                newNode.Size = (theEntry.Size / 1024.0).ToString("0.0") + " KB";
                                // File nodes get a path inside the zip as their Tag. No such file
                                // exists on disk, so they cannot be dragged, removed or renamed.
                                newNode.Tag = fullPath + @"\" + fileName;
                                dir.Nodes.Add(newNode);
                            }
                        }
                    }
                }
            }
        }

        private void tvaSnapshots_MouseDown(object sender, MouseEventArgs e)
        {
            // A left press over a node whose Tag names an existing file (a snapshot zip) prepares
            // a copy drag of that file. A press over empty space clears any pending drag, and a
            // right press opens the context menu at the cursor.
            if (e.Button == MouseButtons.Left)
            {
                TreeNodeAdv node = tvaSnapshots.GetNodeAt(e.Location);
                if (node != null)
                {

                    Node zipNode = (Node)node.Tag;
                    string filename = zipNode.Tag.ToString();

                    FileInfo fi = new FileInfo(filename);

                    if (fi.Exists)
                    {
                        _dragObject = new DataObject();
                        // A string[] (not SetFileDropList's collection), which Mono also hands to other programs.
                        _dragObject.SetData(DataFormats.FileDrop, new string[] { fi.FullName });

                        Size dragSize = SystemInformation.DragSize;
                        _dragBoxFromMouseDown = new Rectangle(new Point(
                                                                e.X - (dragSize.Width / 2),
                                                                e.Y - (dragSize.Height / 2)), dragSize);
                    }
                }
                else
                {
                    _dragBoxFromMouseDown = Rectangle.Empty;
                    _dragObject = null;
                }
            }
            else if (e.Button == MouseButtons.Right)
            {
                contextMenuStrip1.Show(Cursor.Position);
            }
        }

        private void tvaSnapshots_MouseMove(object sender, MouseEventArgs e)
        {
            // The drag starts only while the left button is held and the pointer has left the
            // DragSize box around the press point, so ordinary clicks do not start a drag.
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                if (_dragBoxFromMouseDown != Rectangle.Empty &&
                    !_dragBoxFromMouseDown.Contains(e.X, e.Y))
                {
                    tvaSnapshots.DoDragDrop(
                        _dragObject, DragDropEffects.Copy);
                }
            }
        }

        private void tvaSnapshots_MouseUp(object sender, MouseEventArgs e)
        {
            // Releasing the button disarms the drag so a later move without a new press starts
            // nothing.
            _dragBoxFromMouseDown = Rectangle.Empty;
            _dragObject = null;
        }
        private void tvaSnapshots_NodeMouseDoubleClick(object sender, TreeNodeAdvMouseEventArgs e)
        {
            if (tvaSnapshots.SelectedNode == null) return;
            Node n = (Node)tvaSnapshots.SelectedNode.Tag;
            // A leaf's Tag path is opened through the shell. A zip node always has children, at
            // least the placeholder, so it takes the other branch, which opens the zip itself.
            if (n.IsLeaf)
            {
                Process.Start((string)n.Tag);
            }
            else
            {
                if (n.Tag.ToString().EndsWith(".zip"))
                {
                    Process.Start((string)n.Tag);
                }
            }
        }

        private void contextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Remove and Rename are enabled only when the selected node's Tag is an existing file,
            // which is true for snapshot zips and not for group, folder or entry nodes.
            if (tvaSnapshots.SelectedNode == null)
            {
                removeSnapshotToolStripMenuItem.Enabled = false;
                renameSnapshotToolStripMenuItem.Enabled = false;
            }
            else
            {
                Node n = (Node)tvaSnapshots.SelectedNode.Tag;
                FileInfo file = new FileInfo((string)n.Tag);
                removeSnapshotToolStripMenuItem.Enabled = file.Exists;
                renameSnapshotToolStripMenuItem.Enabled = file.Exists;
            }
        }

        private void linkCancel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Setting the flag stops the worker at its next check. Interrupt also wakes it with a
            // ThreadInterruptedException if it is blocked in a wait, sleep or join, which the
            // worker's catch reports as a cancellation.
            _cancel = true;
            thdSnapshot.Interrupt();
        }

        private void tvaSnapshots_ColumnClicked(object sender, TreeColumnEventArgs e)
        {
            // Clicks cycle ascending then descending; an unsorted column starts ascending.
            if (e.Column.SortOrder == SortOrder.None || e.Column.SortOrder == SortOrder.Descending)
            {
                e.Column.SortOrder = SortOrder.Ascending;
            }
            else
            {
                e.Column.SortOrder = SortOrder.Descending;
            }

            // Column index picks the comparer: 0 name, 1 date, 2 size. The comparer is given the
            // new sort order so it sorts in that direction.
            switch (e.Column.Index)
            {
                case 0:
                    _sortedModel.Comparer = new StringComparer(e.Column.SortOrder);
                    break;
                case 1:
                    _sortedModel.Comparer = new DateComparer(e.Column.SortOrder);
                    break;
                case 2:
                    _sortedModel.Comparer = new SizeComparer(e.Column.SortOrder);
                    break;
            }
        }
        private void showInFolderToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opens the snapshots folder through the shell.
            Process.Start(Constants.SNAPSHOTS_FOLDER);
        }

        private void removeSnapshotToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (tvaSnapshots.SelectedNode == null) return;
            SnapshotNode n = (SnapshotNode)tvaSnapshots.SelectedNode.Tag;
            DialogResult dr = MessageBox.Show(this, "Are you sure you want to remove the following snapshot?\r\n\r\n" + n.Text, "Confirm", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (dr == DialogResult.Yes)
            {
                // Deletes the zip from disk and rebuilds the whole list.
                File.Delete((string)n.Tag);
                displaySnapshots();
            }
        }

        private void renameSnapshotToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (tvaSnapshots.SelectedNode == null) return;
            SnapshotNode n = (SnapshotNode)tvaSnapshots.SelectedNode.Tag;
            InputDialog id = new InputDialog();
            id.Value = n.Text;
            if (id.ShowDialog(this, "Enter new snapshot name", "Enter new snapshot name") == DialogResult.OK)
            {
                string newName = id.Value;
                // ".zip" is appended when missing so the file is still listed. FileInfo.MoveTo
                // throws if a file with the new name already exists.
                if (!newName.EndsWith(".zip")) newName += ".zip";
                FileInfo fi = new FileInfo((string)n.Tag);
                FileInfo newFile = new FileInfo(Path.Combine(fi.Directory.FullName, newName));
                fi.MoveTo(newFile.FullName);
                displaySnapshots();
            }
        }

        private void tsbTakeSnapshot_Click(object sender, EventArgs e)
        {
            QueryUserForSnapshot();
        }

        private void tsbTakeBackup_Click(object sender, EventArgs e)
        {
            QueryUserForBackup();
        }

        private void tsbCancel_Click(object sender, EventArgs e)
        {
            _cancel = true;
            thdSnapshot.Interrupt();
        }

        private void filterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The preset items copy their menu text, such as "Logs (*.log, *.log.bak)", into
            // txtFilter; TakeSnapshot later strips the parentheses. Custom Filter asks with "*.*"
            // as the default and leaves the filter unchanged if the user cancels.
            ToolStripMenuItem tsmi = (ToolStripMenuItem)sender;
            if (tsmi == otherToolStripMenuItem)
            {
                string customFilter = "*.*";
                DialogResult dr = Utils.InputBox("Enter Custom Filter", "Enter filter", ref customFilter);
                if (dr == DialogResult.OK)
                {
                    tsddbFilter.Text = "Filter - " + customFilter;
                    txtFilter.Text = customFilter;
                }
            }
            else
            {
                tsddbFilter.Text = "Filter - " + tsmi.Text;
                txtFilter.Text = tsmi.Text;
            }
        }

        private void convertOldSnapshotsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ConvertOldSnapshots();
        }
    }
}
