/*
 * Gathers log files from a local folder (chosen in a dialog or dropped onto the text box) or
 * downloads them from a remote unit over a telnet listing and FTP, merges their entries into one
 * time-ordered sequence, and shows it as text. Every refresh (search, filter, clear filter, new
 * folder) goes back through ConcatenateLogs, which unpacks any zip archives into the folder, feeds
 * each other file through LoadResult to merge it with what was read before, and passes the merged
 * queue to ShowResult. ShowResult applies the optional date range and the search text, paints
 * out-of-order entries red and records each search hit's character offset and row so a
 * double-click can jump to it. The remote path runs on a BackgroundWorker that marshals dialogs
 * and the final refresh back to the UI thread with Invoke. Printing shares the lines array and the
 * linesPrinted counter between OnBeginPrint and OnPrintPage.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.IO;
using System.Text;
using Evraria;
using Evraria.Telnet;
using JniorUpdateLibrary.FTP;
using JniorUpdateLibrary;
using Common;

using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;

using JniorSupportTool;

using System.Threading;

namespace LogAggregator
{
    public partial class LogAggregatorUI : UserControlWithMainMenu
    {
        /// <summary>
        /// Whether ShowResult keeps only entries between beginTime and endTime; setting it also
        /// enables or disables the Clear Filter link so that link follows the filter state.
        /// </summary>
        public bool ApplyFilter { 
            get { 
                return _applyFilter; 
            } 
            set { 
                _applyFilter = value;
                linkClearFilter.Enabled = value;
            } 
        }

        #region Constructor

        /// <summary>
        /// Progress window shown during a remote download; it is created in AggregateRemoteLogs and
        /// set back to null in CloseOverlay, so it only exists while a download is running.
        /// </summary>
        private LogOverlayForm _overlay;
        private PrintDialog printDialog = new PrintDialog();
        private PrintDocument printDocument = new PrintDocument();
        private string logDirectory;
        /// <summary>
        /// Index of the next line OnPrintPage will draw; it is reset before every print, preview
        /// and BeginPrint so each job starts at the first line.
        /// </summary>
        private int linesPrinted = 0;
        /// <summary>
        /// Text split into lines by OnBeginPrint and read page by page by OnPrintPage.
        /// </summary>
        private string[] lines;
        private bool _applyFilter = false;
        /// <summary>
        /// Device chosen for the remote download; PromptForLogin updates its user name and password
        /// in place, so later FTP downloads use the credentials that succeeded over telnet.
        /// </summary>
        private JniorInfo m_jniorInfo;

        /// <summary>
        /// The default filter start is seven days before the control was created; with ApplyFilter
        /// false it has no effect.
        /// </summary>
        private DateTime beginTime = DateTime.Now.Subtract(new TimeSpan(7, 0, 0, 0));
        /// <summary>
        /// DateTime.MaxValue marks an open-ended range; Filter shows the current time in the dialog
        /// in its place.
        /// </summary>
        private DateTime endTime = DateTime.MaxValue;

        /// <summary>
        /// Folder that the download completion handler writes each file into; AggregateRemoteLogs
        /// must set it before any download starts.
        /// </summary>
        private DirectoryInfo m_destinationFolder = null;

        public LogAggregatorUI()
        {
            InitializeComponent();

            // Drag and drop on the result box is wired here rather than in InitializeComponent;
            // DragEnter decides the cursor effect and DragDrop loads the files.
            this.txtResult.AllowDrop = true;
            this.txtResult.DragEnter += new DragEventHandler(txtResult_DragEnter);
            this.txtResult.DragDrop += new DragEventHandler(txtResult_DragDrop);
        }

        /// <summary>
        /// Handles two drop formats: ordinary file paths, which load the whole folder of the first
        /// file, and a file group descriptor with in-memory contents, which is written out to the
        /// temp folder.
        /// </summary>
        private void txtResult_DragDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop, false))
            {
                string[] arr = (string[])e.Data.GetData(DataFormats.FileDrop);
                // An empty drop list returns early, so arr[0] below always exists.
                if (arr.Length == 0) return;

                FileInfo fi = new FileInfo(arr[0]);

                // Recreate the temporary unpack folder.
                string tempFolderPath = Path.Combine(Path.GetTempPath(), "TempLogUnpackFolder");
                if (Directory.Exists(tempFolderPath)) Directory.Delete(tempFolderPath);
                DirectoryInfo tempFolder = Directory.CreateDirectory(tempFolderPath);

                // The whole directory containing the dropped file is aggregated, not only the
                // dropped file, so sibling logs and archives are merged in too.
                ConcatenateLogs(fi.Directory.ToString());
            }
            else if (e.Data.GetDataPresent("FileGroupDescriptor"))
            {
                // The descriptor stream is read into a fixed 512-byte buffer and the file name is
                // taken from its bytes, starting at a fixed offset and stopping at the first zero
                // byte.
                Stream fileStream = (Stream)e.Data.GetData("FileGroupDescriptor");
                Byte[] fileGroupDescriptor = new Byte[512];
                fileStream.Read(fileGroupDescriptor, 0, 512);
                StringBuilder fileName = new StringBuilder("");

                for (int i = 76; fileGroupDescriptor[i] != 0; i++)
                {
                    fileName.Append(System.Convert.ToChar(fileGroupDescriptor[i]));
                }
                fileStream.Close();

                //use the fileName to make a custom destination:
                string destinationPath = Path.GetTempPath();
                string fullPathWithFileName = destinationPath + fileName.ToString();

                // The dragged file's bytes come from the FileContents format as a memory stream;
                // its position is rewound to 0 before reading so the whole content is copied.
                MemoryStream dragContents = (MemoryStream)e.Data.GetData("FileContents", true);
                byte[] fileBytes = new byte[dragContents.Length];
                dragContents.Position = 0;
                dragContents.Read(fileBytes, 0, (int)dragContents.Length);
                // The contents are saved as a file of the same name directly in the user's temp
                // path, replacing any file already there.
                FileStream fs = new FileStream(fullPathWithFileName, FileMode.Create);
                fs.Write(fileBytes, 0, fileBytes.Length);
                fs.Close();

                FileInfo fi = new FileInfo(fullPathWithFileName);
            }
        }

        /// <summary>
        /// Copy is allowed for both formats DragDrop understands; anything else gets None, which
        /// shows the no-drop cursor.
        /// </summary>
        private void txtResult_DragEnter(object sender, DragEventArgs e)
        {
            // check for our needed data format
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // allow them to continue
                // (without this, the cursor stays a "NO" symbol
                e.Effect = DragDropEffects.Copy;
            }
            else if (e.Data.GetDataPresent("FileGroupDescriptor"))
            {
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        #endregion

        #region MainForm loading
        /// <summary>
        /// Gives the host the same context menu that mirrors the link labels;
        /// contextMenuStrip1_Opening syncs item states each time it opens.
        /// </summary>
        public override ContextMenuStrip GetMenuStrip()
        {
            return contextMenuStrip1;
        }

        /// <summary>
        /// Runs once when the control loads: makes sure the logs folder exists so the folder dialog
        /// and remote download have a place to start, and hooks the print handlers.
        /// </summary>
        private void LogAggregatorUI_Load(object sender, EventArgs e)
        {
            logDirectory = Constants.LOGS_FOLDER;
            DirectoryInfo di = new DirectoryInfo(logDirectory);
            if (!di.Exists)
            {
                di.Create();                
            }

            // Margins are in hundredths of an inch: a quarter inch left and right, half an inch
            // top and bottom, which sets the MarginBounds used by OnPrintPage.
            printDocument.DefaultPageSettings.Margins = new System.Drawing.Printing.Margins(25, 25, 50, 50);
            printDocument.BeginPrint += new System.Drawing.Printing.PrintEventHandler(OnBeginPrint);
            printDocument.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(OnPrintPage);
        }

        #endregion

        #region Load and Show methods
        /// <summary>
        /// This merges logs from 2 files into 1.
        /// Currently works on merging logs based on time stamps but technically
        /// the two should be semi-sorted already by log file.
        /// Pretending the whole log is unordered ensures time stamps are in order.
        /// May be needed in the future though as other log types may not have timestamps.
        /// </summary>
        /// <param name="logFileName">1st Log to be merged</param>
        /// <param name="temp">Result target of merging 2nd log file</param>
        /// <returns>The merged result of the 2 files</returns>
        private Queue<LOG_ENTRY> LoadResult(string logFileName, Queue<LOG_ENTRY> temp)
        {
            // Entries come out in file order, with earlier entries from temp slipped in ahead of
            // each file line; for example temp times 1, 3, 5 and file times 2, 4 give 1, 2, 3, 4,
            // 5.
            Queue<LOG_ENTRY> result = new Queue<LOG_ENTRY>();
            LOG_ENTRY last = null;
            LOG_ENTRY current = null;
            LogFile lf = new LogFile(logFileName);
            while ((current = lf.GetNextLine()) != null)
            {
                // Entries equal to LOG_ENTRY.EMPTY are skipped and neither merged nor compared
                // with last.
                if (current == LOG_ENTRY.EMPTY) continue;

                // Merge in the earlier entries from the previous queue
                if (temp != null)
                {
                    // Only strictly earlier queued entries move ahead, so on equal times the entry
                    // from the current file comes first.
                    while (temp.Count > 0 && temp.Peek().time.CompareTo(current.time) < 0)
                    {
                        result.Enqueue(temp.Dequeue());
                    }
                }

                // A file line earlier than the previous line of the same file is flagged; last
                // starts null on each call, so the first line of a file is never compared with a
                // different file.
                if (last != null && current.time.CompareTo(last.time) < 0)
                {
                    current.error = LOG_ENTRY.ERROR_CODES.TIME_OUT_OF_ORDER;
                }
                last = current;
                result.Enqueue(current);
            }

            // The other remaining from the previous
            if (temp != null)
            {
                // After the file ends, any queued entries later than all its lines are appended in
                // their existing order.
                while (temp.Count > 0)
                {
                    result.Enqueue(temp.Dequeue());
                }
            }
            return result;
        }

        /// <summary>
        /// Moves every entry out of src into a new queue, leaving src empty; entries are moved by
        /// reference, so the error flags set by LoadResult stay on them.
        /// </summary>
        private Queue<LOG_ENTRY> CopyQueue(Queue<LOG_ENTRY> src)
        {
            Queue<LOG_ENTRY> retVal = new Queue<LOG_ENTRY>();
            while(src.Count > 0)
            {
                retVal.Enqueue(src.Dequeue());
            }

            return retVal;
        }

        /// <summary>
        /// Character range of one out-of-order line in txtResult, collected during ShowResult and
        /// colored red once the text has been assigned.
        /// </summary>
        private struct ERROR_ENTRY
        {
            public string text;
            public long start;
            public long length;
        }
       
        private delegate void onConcatenateLogs(string logDirectory);

        /// <summary>
        /// Rebuilds the whole view from a folder: unpack archives, merge every non-zip file in turn
        /// and show the result; search, filter and clear filter all call it again, so each refresh
        /// re-reads the disk.
        /// </summary>
        private void ConcatenateLogs(string logDirectory)
        {
            DirectoryInfo di = new DirectoryInfo(logDirectory);

            // An empty folder shows a message and leaves the previous view and logDirectory
            // unchanged.
            if (di.GetFiles().Length == 0)
            {
                MessageBox.Show(this.Parent, "There are no logs in this directory");
                return;
            }
            else
            {
                // The folder is remembered so later search and filter refreshes reload the same
                // set of files.
                this.logDirectory = logDirectory;
                SetLabelText(lblLogDirectory, "Log Directory : " + logDirectory);
            }

            Queue<LOG_ENTRY> last = null;
            Queue<LOG_ENTRY> result = null;


            try
            {
                // Every zip archive in the folder is extracted into the folder itself, overwriting
                // files of the same name, so its logs are picked up by the loop below.
                FileInfo[] zipFiles = (new DirectoryInfo(logDirectory)).GetFiles("*.zip");
                foreach (FileInfo fi in zipFiles)
                {
                    using (var zipFile = new ZipFile(fi.FullName))
                    {
                        foreach (ZipEntry entry in zipFile)
                        {
                            // Entries whose path would land outside the folder return null and are
                            // skipped.
                            string entryPath = GetEntryPath(logDirectory, entry.Name);
                            if (entryPath == null) continue;

                            // Directory entries create folders; file entries are copied through a
                            // 2048-byte buffer into a new or truncated file.
                            if (entry.IsFile == false) Directory.CreateDirectory(entryPath);
                            else
                            {
                                byte[] buffer = new byte[2048];

                                using (Stream unzippedStream = zipFile.GetInputStream(entry))
                                using (FileStream target = new FileStream(entryPath, FileMode.Create, FileAccess.Write))
                                    StreamUtils.Copy(unzippedStream, target, buffer);
                            }
                        }
                    }
                }

                // Files are listed again after extraction so newly unpacked logs are included;
                // only the top folder is listed, not subfolders.
                FileInfo[] txtFiles = (new DirectoryInfo(logDirectory)).GetFiles();
                foreach (FileInfo file in txtFiles)
                {
                    // The extension test is case-sensitive, so only archives ending exactly in
                    // ".zip" are left out.
                    if (file.Extension.Equals(".zip")) continue;
                    try
                    {
                        // Each file is merged with the accumulated entries of all earlier files;
                        // LoadResult drains last while merging, and CopyQueue then moves result
                        // into a fresh last.
                        result = LoadResult(file.FullName, last);
                        last = CopyQueue(result);
                    }
                    catch (Exception ex)
                    {
                        // A file that fails to load is reported and skipped; last keeps the
                        // entries merged so far, so the loop continues with the next file.
                        MessageBox.Show(file.Name + "\r\n" + ex.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures outside the per-file loop, such as a bad archive, are only written to
                // the console, and whatever was merged before the failure is still shown.
                Console.WriteLine(ex.ToString());

            }
            // If nothing was merged, the view keeps its old content and the filter links stay as
            // they were.
            if (last != null)
            {
                ShowResult(last);
                linkFilter.Enabled = true;
                linkClearFilter.Enabled = true;
            }
        }

        /// <summary>
        /// Resolves an archive entry name against the base folder and returns null when the result
        /// is not inside it.
        /// </summary>
        private static string GetEntryPath(string baseFolder, string entryName)
        {
            // A trailing separator is added so the prefix test compares whole folder names; for
            // example base "C:\logs\" does not match "C:\logs2\a.log".
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                basePath += Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(Path.Combine(basePath, entryName));
            // An entry such as "../x.log" under "C:\logs\" resolves to "C:\x.log", which fails
            // this test and is skipped.
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase)) return null;
            return fullPath;
        }

        /// <summary>
        /// Drains the merged queue, keeping entries that pass the date filter, and builds the text,
        /// the red error ranges and the list of search hits in one pass.
        /// </summary>
        private void ShowResult(Queue<LOG_ENTRY> result)
        {
            // Sized for every entry, then trimmed to the count actually shown, since filtering can
            // drop entries.
            string[] VIWLines = new string[result.Count];
            DateTime dateTime = DateTime.MinValue;
            int idx = 0;

            long length = 0;
            Queue<ERROR_ENTRY> errorColors = new Queue<ERROR_ENTRY>();

            lvwEvents.Items.Clear();

            while (result.Count > 0)
            {
                LOG_ENTRY entry = result.Dequeue();

                bool bShow = true;
                // Both ends of the range are inclusive.
                if (ApplyFilter == true)
                {
                    bShow = (entry.time.CompareTo(beginTime) >= 0) &&
                            (entry.time.CompareTo(endTime) <= 0);
                }
                if (bShow == true)
                {
                    ListViewItem item = null;
                    // A list item is only made when the search box has text and that text occurs,
                    // ignoring case, in the entry's source, line or default time string; the
                    // second column shows the search text rather than a per-entry value.
                    if (!txtSearch.Text.Equals(string.Empty) &&
                        ((entry.source.ToLower().IndexOf(txtSearch.Text.ToLower()) >= 0) ||
                         (entry.line.ToLower().IndexOf(txtSearch.Text.ToLower()) >= 0) ||
                         (entry.time.ToString().ToLower().IndexOf(txtSearch.Text.ToLower()) >= 0)))
                    {
                        // date
                        item = new ListViewItem(entry.time.ToString("MM/dd/yyyy HH:mm:ss.fff"));
                        if (entry.error == LOG_ENTRY.ERROR_CODES.TIME_OUT_OF_ORDER)
                        {
                            item.BackColor = Color.Red;
                        }
                        // event/log type
                        item.SubItems.Add(txtSearch.Text);
                    }

                    // The Location and Row columns have zero width in the designer; they store the
                    // hit's character offset and line index for lvwEvents_DoubleClick.
                    if (item != null)
                    {
                        // location/position of the line in the target file
                        item.SubItems.Add("" + length);
                        // row in the target file
                        item.SubItems.Add("" + idx);

                        lvwEvents.Items.Add(item);
                    }

                    // Out-of-order entries are colored regardless of whether they match the
                    // search; only their offset and length are kept here.
                    if (entry.error == LOG_ENTRY.ERROR_CODES.TIME_OUT_OF_ORDER)
                    {
                        ERROR_ENTRY err = new ERROR_ENTRY();
                        err.text = entry.ToString();
                        err.start = length;
                        err.length = entry.ToString().Length;

                        errorColors.Enqueue(err);
                    }
                    // idx counts only shown entries, so it equals the row in txtResult.Lines that
                    // the list item refers to.
                    VIWLines[idx++] = entry.ToString();
                    // Offsets assume one separator character per line; for lines "abc" and "de"
                    // the second starts at offset 4.
                    length += entry.ToString().Length + 1; /* 1 for the carriage return */
                }
            }

            string[] newResult = new string[idx];
            Array.Copy(VIWLines, 0, newResult, 0, idx);

            // The text must be assigned before coloring, because assigning Lines replaces all text
            // and its formatting.
            txtResult.Lines = newResult;

            // Each error range is selected and colored red; the selection left afterwards is the
            // last error line.
            while (errorColors.Count > 0)
            {
                ERROR_ENTRY err = errorColors.Dequeue();
                txtResult.SelectionStart = (int)err.start;
                txtResult.SelectionLength = (int)err.length;
                txtResult.SelectionColor = Color.Red;
            }

            // Saving, printing and closing become available once a view exists; Close disables
            // them again.
            this.linkSaveCurrentView.Enabled = true;
            this.linkPrintPreview.Enabled = true;
            this.linkPrint.Enabled = true;
            this.linkClose.Enabled = true;
        }
        #endregion

        #region Event Handlers
        private void saveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Create a save file dialog to allow the user to export the results
            SaveFileDialog fileItem = new SaveFileDialog();
            fileItem.InitialDirectory = Constants.FILES_FOLDER;
            
            if (fileItem.ShowDialog(this) == DialogResult.OK)
            {
                StreamWriter sw = new StreamWriter(fileItem.FileName);
                sw.Write(txtResult.Text);
                sw.Close();
            } 
        }

        private void printToolStripMenuItem_Click(object sender, EventArgs e)
        {
            printDialog.Document = printDocument;
            printDialog.AllowSelection = true;
            linesPrinted = 0;

            if (printDialog.ShowDialog() == DialogResult.OK)
            {
                printDialog.Document.Print();
            }
        }

        /// <summary>
        /// Called at the start of every print or preview job; it snapshots the text, or only the
        /// selection when the print dialog's range is Selection, and restarts the line counter.
        /// </summary>
        private void OnBeginPrint(object sender, System.Drawing.Printing.PrintEventArgs e)
        {
            char[] param = { '\n' };

            // printDialog's settings also apply to previews, so a preview after a selection print
            // uses the selection too.
            if ((printDialog != null) && (printDialog.PrinterSettings.PrintRange == System.Drawing.Printing.PrintRange.Selection))
                lines = txtResult.SelectedText.Split(param);
            else
                lines = txtResult.Text.Split(param);

            int i = 0;
            char[] trimParam = { '\r' };

            // Splitting on '\n' leaves a trailing '\r' on Windows line ends; each line is trimmed
            // in place so the carriage return is not drawn.
            foreach (string s in lines)
            {
                lines[i++] = s.TrimEnd(trimParam);
            }

            linesPrinted = 0;
        }

        /// <summary>
        /// Draws lines from linesPrinted onward, 15 units apart starting at the top margin, and
        /// asks for another page when the bottom margin is reached.
        /// </summary>
        private void OnPrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {
            int x = e.MarginBounds.Left;
            int y = e.MarginBounds.Top;

            Brush brush = new SolidBrush(txtResult.ForeColor);
            // linesPrinted persists across calls, so each new page continues where the previous
            // page stopped.
            while (linesPrinted < lines.Length)
            {
                e.Graphics.DrawString(lines[linesPrinted++],
                   txtResult.Font, brush, x, y);
                y += 15;
                // The check is made after drawing, so the line that reaches the bottom margin is
                // already on this page.
                if (y >= e.MarginBounds.Bottom)
                {
                    e.HasMorePages = true;
                    return;
                }
            }
            e.HasMorePages = false;
        }

        private void printPreviewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            printPreviewDialog.Document = printDocument;
            printPreviewDialog.ShowDialog(this);
        }

        private void filterDateRangeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ViewRange vr = new ViewRange();
            vr.BeginTime = beginTime.Subtract(new TimeSpan(0, 0, beginTime.Second));
            if (endTime == DateTime.MaxValue)
            {
                DateTime now = DateTime.Now;
                vr.EndTime = now.Subtract(new TimeSpan(0, 0, now.Second));
            }
            else
            {
                vr.EndTime = endTime.Subtract(new TimeSpan(0, 0, endTime.Second));
            }
            if (vr.ShowDialog(this) == DialogResult.OK)
            {
                beginTime = vr.BeginTime;
                endTime = vr.EndTime;
                ConcatenateLogs(logDirectory);
            }
        }

        #endregion

        /// <summary>
        /// Jumps to a search hit: the hidden Location and Row columns give the start offset and the
        /// line whose length sets the selection.
        /// </summary>
        private void lvwEvents_DoubleClick(object sender, EventArgs e)
        {
            int position = int.Parse(lvwEvents.SelectedItems[0].SubItems[2].Text);
            int row = int.Parse(lvwEvents.SelectedItems[0].SubItems[3].Text);

            this.txtResult.SelectionStart = position;
            this.txtResult.SelectionLength = txtResult.Lines[row].Length;
            this.txtResult.ScrollToCaret();
        }

        private void txtResult_KeyUp(object sender, KeyEventArgs e)
        {
            e.Handled = true;
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        private void linkSaveCurrentView_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            SaveCurrentView();
        }

        /// <summary>
        /// Writes the whole current text, not only the list hits, to a file the user picks,
        /// starting in the files folder.
        /// </summary>
        private void SaveCurrentView()
        {
            // Create a save file dialog to allow the user to export the results
            SaveFileDialog fileItem = new SaveFileDialog();
            fileItem.InitialDirectory = Constants.FILES_FOLDER;
            fileItem.AddExtension = true;
            fileItem.DefaultExt = "txt";
            // The filter offers .txt files or all files; with AddExtension, a name typed without
            // an extension gets ".txt".
            fileItem.Filter = "Text File(*.txt) | *.txt|All Files (*.*) | *.*";

            if (fileItem.ShowDialog(this) == DialogResult.OK)
            {
                StreamWriter sw = new StreamWriter(fileItem.FileName);
                sw.Write(txtResult.Text);
                sw.Close();
            }
        }

        private void linkPrintPreview_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            PrintPreview();
        }

        /// <summary>
        /// Resets the line counter and shows the preview; OnBeginPrint runs during the preview and
        /// rebuilds the lines.
        /// </summary>
        private void PrintPreview()
        {
            linesPrinted = 0;
            printPreviewDialog.Document = printDocument;
            // Mono's preview leaves its own controller on the document, and Print would then only draw a preview.
            PrintController printController = printDocument.PrintController;
            // The controller is saved before the dialog and put back after it closes, so a later
            // Print renders to the printer.
            printPreviewDialog.ShowDialog(this);
            printDocument.PrintController = printController;
        }

        private void linkPrint_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Print();
        }

        /// <summary>
        /// Shows the printer dialog with Selection allowed and prints only when the user confirms;
        /// OnBeginPrint then decides between selection and full text.
        /// </summary>
        private void Print()
        {
            printDialog.Document = printDocument;
            printDialog.AllowSelection = true;
            linesPrinted = 0;

            if (printDialog.ShowDialog() == DialogResult.OK)
            {
                printDialog.Document.Print();
            }
        }

        private void linkAggregateRemoteLogs_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            AggregateRemoteLogs();
        }

        /// <summary>
        /// Starts a remote download: choose one unit, make a timestamped folder for it, show the
        /// progress overlay and hand the work to a background thread.
        /// </summary>
        private void AggregateRemoteLogs()
        {
            // The date filter is turned off so the new logs are first shown unfiltered.
            ApplyFilter = false;
            JniorSelection frm = new JniorSelection();
            frm.MultiSelect = false;
            if (frm.ShowDialog(this) == DialogResult.Cancel) return;
            // A confirmed dialog with no unit selected also stops here.
            if (frm.SelectedJniors == null || frm.SelectedJniors.Length == 0) return;
            m_jniorInfo = frm.SelectedJniors[0];

            m_destinationFolder = Directory.CreateDirectory(Path.Combine(Constants.LOGS_FOLDER, m_jniorInfo.IPAddress + DateTime.Now.ToString("_yyMMdd_HHmm")));

            _overlay = new LogOverlayForm();
            _overlay.SetParent(this);
            _overlay.Text = "Gathering Available Log Files...";
            _overlay.Show(this);

            // The worker has only a DoWork handler; completion, cleanup and error display are all
            // done inside aggregateLogsWorker_DoWork.
            BackgroundWorker bgWorker = new BackgroundWorker();
            bgWorker.DoWork += new DoWorkEventHandler(aggregateLogsWorker_DoWork);
            bgWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on the worker thread: logs in over telnet, lists every file, lets the user pick
        /// logs, downloads them one at a time by FTP and then shows the folder on the UI thread.
        /// </summary>
        private void aggregateLogsWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Get a list of the files on the Jnior.
                _overlay.AppendLog("Gathering Available Log Files...");
                List<TelnetFileInfo> files = new List<TelnetFileInfo>();
                // The telnet connection on port 23 is used for login and the directory walk only
                // and is disposed before any FTP download starts.
                using(Evraria.Telnet.TelnetConnection tc = new TelnetConnection(m_jniorInfo.IPAddress, 23))
                {
                    string welcome = tc.ReadTo(2000, "login:");
                    while (true)
                    {
                        // A failed login prompts for new credentials and loops; cancelling the
                        // prompt throws, which the catch below reports and uses to close the
                        // overlay.
                        if (tc.Login(m_jniorInfo.UserName, m_jniorInfo.Password))
                        {
                            tc.WriteLine("iolog");
                            string result = tc.ReadTo(10000, ">");
                            break;
                        }
                        else
                        {
                            DialogResult dlgRes = PromptForLogin(ref m_jniorInfo);
                            if (DialogResult.Cancel == dlgRes)
                            {
                                throw new Exception("Log aggregation failed.  User did not supply valid credentials");
                            }
                        }
                    }

                    // The directory walk uses the same logged-in connection and returns names
                    // relative to the root, with subfolder paths included.
                    files = GatherAllFiles(tc);

                }
                List<string> items = new List<string>();
                // save only .log, .log.bak and logs
                foreach (TelnetFileInfo fi in files)
                {
                    // Only names ending in ".log", ".log.bak" or ".log.zip" are offered, so other
                    // files never reach the selection list.
                    if (fi.Name.EndsWith(".log") || fi.Name.EndsWith(".log.bak") || fi.Name.EndsWith(".log.zip"))
                    {
                        items.Add(fi.Name);
                    }
                }

                SelectItems selectItemsFrm = new SelectItems();
                selectItemsFrm.SetItems(items.ToArray());
                selectItemsFrm.PreSelected = true;

                // Let the user ok the download list
                DialogResult dr = DialogResult.None;
                // The selection dialog is shown through Invoke so it runs on the UI thread; the
                // worker waits for it and reads dr afterwards.
                this.Invoke((MethodInvoker)(() =>
                {
                    dr = selectItemsFrm.ShowDialog(this);
                }));
                // Cancelling the selection closes the overlay and downloads nothing.
                if (dr == DialogResult.OK)
                {
                    // Iterate the files downloading each
                    string[] selectedFiles = selectItemsFrm.SelectedItems;
                    // Each selected file is downloaded in turn; the completion handler saves it
                    // into m_destinationFolder.
                    foreach (string fileName in selectedFiles)
                    {
                        _overlay.AppendLog("Downloading " + fileName + "...");
                        // Download each passed file from the jnior
                        FtpFileInfo ftpFile = new FtpFileInfo();
                        ftpFile.Name = fileName;
                        ftpFile.ParentDirectory = "/";

                        // We needed the file size from the telnet call.  Because by ftp, the list of files will include symlinks
                        // and only the true file has a size for the file.  We don't know what the size is until after we download it
                        // but this progress bar needs to know.  Hence the telnet file info size.
                        foreach(TelnetFileInfo tfi in files)
                        {
                            if (tfi.Name.Equals(fileName))
                            {
                                ftpFile.Size = tfi.Size;
                                break;
                            }
                        }
                        FtpDownload download = new FtpDownload(m_jniorInfo.IPAddress, ftpFile);
                        download.Credentials = m_jniorInfo.Credentials;
                        download.ProgressChanged += new ProgressChangedEventHandler(download_ProgressChanged);
                        download.RunWorkerCompleted += new RunWorkerCompletedEventHandler(download_RunWorkerCompleted);
                        download.RequestCredentials += new JniorUpdateLibrary.Delegates.RequestCredentialsHandler(RequestCredentials);
                        // KeepAlive is set on every download, so each file transfer runs in turn
                        // through the same download settings.
                        download.KeepAlive = true;
                        download.DownloadFiles();

                        // The worker polls until the current download finishes, so only one
                        // transfer runs at a time and the next starts after the previous file is
                        // saved.
                        while (download.IsBusy)
                        {
                            System.Threading.Thread.Sleep(10);
                            Application.DoEvents();
                        }
                    }
                    // After a one-second pause, the overlay is closed and the download folder is
                    // aggregated on the UI thread.
                    Thread.Sleep(1000);
                    this.Invoke((MethodInvoker)(() =>
                    {
                        CloseOverlay();

                        ConcatenateLogs(m_destinationFolder.FullName);
                    }));
                }
                else
                {
                    // CloseOverlay marshals itself through Invoke, so it can be called here from
                    // the worker thread.
                    CloseOverlay();
                }
            }
            catch (Exception ex)
            {
                // The error message is shown on the UI thread; the overlay is closed after the
                // user dismisses it.
                this.Invoke((MethodInvoker)(() =>
                {
                    string errorMessage = "Log Aggregation Failed because " + ex.Message;
                    string errorTitle = "Log Aggregation Failed";
                    MessageBox.Show(this, errorMessage, errorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }));
                CloseOverlay();
            }
        }

        /// <summary>
        /// Asks for a user name and password on the UI thread and copies only non-empty answers
        /// into jniorInfo; the dialog result is returned so the caller can stop on Cancel.
        /// </summary>
        private DialogResult PromptForLogin(ref JniorInfo jniorInfo)
        {
            FileLogger.Info("log-aggregator", Utils.GetCurrentLocation());
            LoginDialog dlg = new LoginDialog(jniorInfo.IPAddress);
            // Abort is the value returned only if no dialog result is ever assigned.
            DialogResult res = DialogResult.Abort;
            if (this.InvokeRequired)
            {
                this.Invoke((MethodInvoker)(() =>
                {
                    res = dlg.ShowDialog(this);
                }));
            }
            else
                res = dlg.ShowDialog(this);    // Cancelling just causes to the whole thread to abort.
            if (res == DialogResult.OK)                    // Succeeded.
            {
                if(!String.IsNullOrEmpty(dlg.UserName))
                    jniorInfo.UserName = dlg.UserName;
                if(!String.IsNullOrEmpty(dlg.Password))
                    jniorInfo.Password = dlg.Password;
            }

            return res;

        }

        /// <summary>
        /// Walks the remote file system breadth first with "ls -l", starting at the root, and
        /// returns every entry with its path relative to the root.
        /// </summary>
        private List<TelnetFileInfo> GatherAllFiles(TelnetConnection tc)
        {
            List<TelnetFileInfo> retVal = new List<TelnetFileInfo>();
            List<string> directories = new List<string>();
            // The root is the empty string, so top-level names stay unprefixed and subfolders are
            // queued as "name/".
            directories.Add("");
            while (directories.Count > 0)
            {
                string parent = directories[0];
                directories.RemoveAt(0);

                // The parent path is appended to the command, so the root is listed with a bare
                // "ls -l".
                tc.WriteLine("ls -l " + parent);
                // Junior should echo the command typed back,
                // which is to be followed by "\r\n".
                tc.ReadTo(2000, "\r\n");

                // The listing runs up to the next prompt character, which is why the text before
                // the last line break is kept.
                string result = tc.ReadTo(10000, ">");
                // Cutting at the last "\r\n" drops the prompt line; if the reply has no line
                // break, Substring throws and the exception reaches the worker's catch.
                TelnetFileInfo[] newFiles = TelnetFileInfo.GetFileInfo(result.Substring(0, result.LastIndexOf("\r\n")));
                foreach(TelnetFileInfo tfi in newFiles)
                {
                    tfi.Name = parent + tfi.Name;
                    // For example, a root directory "logs" is queued as "logs/", and its files
                    // later become "logs/x.log".
                    if (tfi.Attributes[0] == 'd')
                        directories.Add(tfi.Name + "/");
                }
                retVal.AddRange(newFiles);
            }
            return retVal;
        }

        /// <summary>
        /// Saves a finished download into the destination folder; cancelled or failed downloads are
        /// not saved.
        /// </summary>
        private void download_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            FtpDownload bg = ((FtpDownload)sender);

            if (e.Cancelled == false && e.Error == null)
            {
                // Path separators become underscores, so "logs/x.log" is saved as "logs_x.log" and
                // all files sit flat in one folder.
                String fileName = bg.GetFileInfo().Name.Replace("/", "_");
                bg.SaveAs(Path.Combine(m_destinationFolder.FullName, fileName));
            }
        }

        /// <summary>
        /// Feeds the download's percentage to the overlay, whose size comes from the telnet listing
        /// set before each download.
        /// </summary>
        private void download_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            _overlay.SetPercentage(e.ProgressPercentage);
        }

        private delegate void SetLabelTextHandler(Label lbl, String text);

        /// <summary>
        /// Closes and forgets the overlay on the UI thread, so both the worker and UI code can call
        /// it.
        /// </summary>
        private void CloseOverlay()
        {
            this.Invoke((MethodInvoker)(() =>
            {
                _overlay.Close();
                _overlay = null;
                this.Enabled = true;
            }));
        }

        private System.Net.NetworkCredential RequestCredentials(object sender)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        private bool ShouldShowFile(string text)
        {
            return (text.EndsWith(".log") || text.EndsWith(".log.bak") || text.EndsWith(".log.zip"));
        }

        private void linkFilter_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Filter();
        }

        /// <summary>
        /// Opens the date-range dialog with the current range, seconds removed, and reloads the
        /// folder with the filter applied on OK.
        /// </summary>
        private void Filter()
        {
            ViewRange vr = new ViewRange();
            // Only whole seconds are removed; 10:15:42.300 shows as 10:15:00.300.
            vr.BeginTime = beginTime.Subtract(new TimeSpan(0, 0, beginTime.Second));
            if (endTime == DateTime.MaxValue)
            {
                DateTime now = DateTime.Now;
                vr.EndTime = now.Subtract(new TimeSpan(0, 0, now.Second));
            }
            else
            {
                vr.EndTime = endTime.Subtract(new TimeSpan(0, 0, endTime.Second));
            }
            if (vr.ShowDialog(this) == DialogResult.OK)
            {
                beginTime = vr.BeginTime;
                endTime = vr.EndTime;
                // Setting the property also enables the Clear Filter link before the reload.
                ApplyFilter = true;
                ConcatenateLogs(logDirectory);
            }
        }

        private void linkAggregateSavedLogs_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            AggregateSavedLogs();
        }

        /// <summary>
        /// Turns the filter off and lets the user pick a folder, starting at the last one used, to
        /// aggregate.
        /// </summary>
        private void AggregateSavedLogs()
        {
            ApplyFilter = false;
            FolderBrowserDialog fb = new FolderBrowserDialog();
            fb.SelectedPath = logDirectory;
            if (fb.ShowDialog(this) == DialogResult.OK)
            {
                ConcatenateLogs(fb.SelectedPath);
            }
        }

        /// <summary>
        /// Sets a label's text, re-invoking itself on the UI thread when called from another
        /// thread.
        /// </summary>
        private void SetLabelText(Label lbl, String text)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new SetLabelTextHandler(SetLabelText), new object[] { lbl, text });
            }
            else
            {
                lbl.Text = text;
            }
        }

        /// <summary>
        /// Pressing Enter in the search box rebuilds the view with the new search text, which
        /// re-reads every file in the folder.
        /// </summary>
        private void txtSearch_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyValue == 13) // Enter
            {
                ConcatenateLogs(logDirectory);
            }
        }

        /// <summary>
        /// Same refresh as Enter in the search box.
        /// </summary>
        private void btnSearch_Click(object sender, EventArgs e)
        {
            ConcatenateLogs(logDirectory);
        }

        private void linkClearFilter_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ClearFilter();
        }

        /// <summary>
        /// Turns the date filter off and reloads; the search text still applies.
        /// </summary>
        private void ClearFilter()
        {
            ApplyFilter = false;
            ConcatenateLogs(logDirectory);
        }

        private void linkClose_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Empties the view and disables the links that need a loaded view; logDirectory, the
        /// search text and the filter range are kept.
        /// </summary>
        private void Close()
        {
            SetLabelText(lblLogDirectory, "Log Directory : ");
            txtResult.Clear();
            lvwEvents.Items.Clear();

            linkClose.Enabled = false;
            linkFilter.Enabled = false;
            linkClearFilter.Enabled = false;
            linkSaveCurrentView.Enabled = false;
            linkPrintPreview.Enabled = false;
            linkPrint.Enabled = false;
        }

        /// <summary>
        /// Mirrors each link's enabled state onto the matching menu item so both ways of reaching
        /// an action agree.
        /// </summary>
        private void contextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.aggregateSavedLogsToolStripMenuItem.Enabled = this.linkAggregateSavedLogs.Enabled;
            this.aggregateRemoteLogsToolStripMenuItem.Enabled = this.linkAggregateRemoteLogs.Enabled;
            this.saveCurrentViewToolStripMenuItem.Enabled = this.linkSaveCurrentView.Enabled;
            this.printPreviewToolStripMenuItem.Enabled = this.linkPrintPreview.Enabled;
            this.printToolStripMenuItem.Enabled = this.linkPrint.Enabled;
            this.filterToolStripMenuItem.Enabled = this.linkFilter.Enabled;
            this.clearFilterToolStripMenuItem.Enabled = this.linkClearFilter.Enabled;
            this.closeToolStripMenuItem.Enabled = this.linkClose.Enabled;
        }

        /// <summary>
        /// The menu items below call the same methods as the matching links.
        /// </summary>
        private void aggregateSavedLogsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AggregateSavedLogs();
        }

        private void aggregateRemoteLogsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AggregateRemoteLogs();
        }

        private void saveCurrentViewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveCurrentView();
        }

        private void closeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void printPreviewToolStripMenuItem_Click_1(object sender, EventArgs e)
        {
            PrintPreview();
        }

        private void printToolStripMenuItem_Click_1(object sender, EventArgs e)
        {
            Print();
        }

        private void filterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Filter();
        }

        private void clearFilterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ClearFilter();
        }
    }
}
