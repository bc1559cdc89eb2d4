/*
 * Edits an update project as an ordered list of steps and packages it as a zip. The steps live in
 * JniorUpdate._loadProps.Steps and are mirrored row for row in lvwSteps, and the selected step is
 * edited through propGrid. On load the form points JniorUpdate.TEMP_FOLDER at the working
 * directory and TEMP_FILES_FOLDER at a title-named subfolder, then flags steps whose source file
 * no longer matches the project copy by MD5. Packaging renames the project subfolder to the title
 * and calls Save, which checks referenced files, deletes unreferenced ones and writes the steps as
 * XML to a .ldr file; the .ldr is reopened as a check and the whole working directory is zipped.
 * List index and step index must stay equal, and step names must stay unique, because selection
 * finds steps by name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Evraria;
using JniorUpdateLibrary;
using JniorUpdateLibrary.LoaderTypes;
using Microsoft.Win32;
using System.Xml.Serialization;
using System.Security.Cryptography;

namespace JniorSupportTool
{
    public class LoadBuilderMain : Form
    {
        /// <summary>
        /// Shared with every step added through AddStep. Its _loadProps holds the title and the
        /// ordered steps that Save serializes, and its TEMP_FOLDER and TEMP_FILES_FOLDER are set by
        /// the Load handler and by Save.
        /// </summary>
        public JniorUpdate JniorUpdate { get; private set; }
        /// <summary>
        /// Working directory for the project: it holds the .ldr written by Save and the title-named
        /// subfolder of step files, and btnPackage_Click zips all of it.
        /// </summary>
        private DirectoryInfo _tempDirectory;

        /// <summary>
        /// Initial folder for the package save dialog; when null the dialog opens in
        /// Constants.UPDATE_PROJECTS_FOLDER.
        /// </summary>
        public String ProjectPath;
        /// <summary>
        /// Result path for the caller: the .ldr path after Save, then the chosen .zip path after a
        /// successful package.
        /// </summary>
        public String FileName = null;

        private Label label1;
        private TextBox txtTitle;
        private Button btnSave;
        private IContainer components = null;
        private PropertyGrid propGrid;
        private Button btnRemove;
        private Button btnDown;
        private Button btnUp;
        private Button btnPackage;
        private SplitButtonDemo.SplitButton splitButton1;
        private ContextMenuStrip menuStripAdd;
        private ToolStripMenuItem registryKeyToolStripMenuItem;
        private ToolStripMenuItem rebootToolStripMenuItem;
        private ToolStripMenuItem setIPToolStripMenuItem;
        private ToolStripMenuItem setAuditoriumNumberToolStripMenuItem;
        private ToolStripMenuItem updateJNIOROSToolStripMenuItem;
        private ListView lvwSteps;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private Button btnClose;
        private ToolStripMenuItem makeFTPDirectoryToolStripMenuItem;
        private ToolStripMenuItem transferToolStripMenuItem;
        private ToolStripMenuItem macroFileToolStripMenuItem;
        private ToolStripMenuItem deviceFileToolStripMenuItem;
        private ToolStripMenuItem fileTransferToolStripMenuItem;
        private ToolStripMenuItem deleteFileToolStripMenuItem;
        private ToolStripMenuItem cleanupToolStripMenuItem;
        private ToolStripMenuItem preserveToolStripMenuItem;
        private ToolStripMenuItem restoreToolStripMenuItem;
        private ToolStripMenuItem updateSeries4OSToolStripMenuItem;
        private ToolStripMenuItem telnetCommandToolStripMenuItem;
        private ToolStripMenuItem extractZipToolStripMenuItem;
        private ToolStripMenuItem transferZipToolStripMenuItem;
        private Button btnUpdateReference;
        private ToolStripMenuItem updateRegistryToolStripMenuItem;
        private ToolStripMenuItem loadApplicationToolStripMenuItem;

        /// <summary>
        /// Starts with an empty LoadProperties so the Load handler and AddStep have a step list to
        /// work on.
        /// </summary>
        public LoadBuilderMain(DirectoryInfo tempDirectory)
        {
            InitializeComponent();
            _tempDirectory = tempDirectory;
            JniorUpdate = new JniorUpdate(System.Net.IPAddress.Parse("0.0.0.0"));
            JniorUpdate._loadProps = new LoadProperties();
        }

        /// <summary>
        /// Runs the first constructor, then copies the title and each step of the given update into
        /// a fresh LoadProperties, keeping the step order.
        /// </summary>
        public LoadBuilderMain(DirectoryInfo tempDirectory,JniorUpdate jniorUpdate)
            : this(tempDirectory)
        {
            JniorUpdate._loadProps = new LoadProperties();
            if (JniorUpdate != null)
            {
                JniorUpdate._loadProps.Title = jniorUpdate._loadProps.Title;
                foreach (LoadProperty step in jniorUpdate._loadProps.Steps)
                    JniorUpdate._loadProps.Steps.Add(step);
            }
        }

        /// <summary>
        /// Linear, case-sensitive search that returns the first step with the name, or null.
        /// Selection in lvwSteps relies on it, so a row's text must equal its step's Name.
        /// </summary>
        private LoadProperty GetProp(string name)
        {
            foreach (LoadProperty prop in JniorUpdate._loadProps.Steps)
                if (prop.Name.Equals(name))
                    return prop;
            return null;
        }

        /// <summary>
        /// An empty title is refused with a message and nothing is written.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            if (txtTitle.Text.Equals(String.Empty))
                MessageBox.Show(this, "Please define a title for this project", "Missing Title");
            else
                Save();
        }

        /// <summary>
        /// Recursive copy of a directory tree. FileInfo.CopyTo without overwrite throws IOException
        /// when a destination file already exists, so the destination should be new or empty.
        /// </summary>
        private void CopyDirectory(string source, string destination)
        {
            DirectoryInfo dir = new DirectoryInfo(destination);
            if (!dir.Exists)
                dir.Create();

            DirectoryInfo sourceDir = new DirectoryInfo(source);
            FileInfo[] files = sourceDir.GetFiles("*");
            foreach (FileInfo file in files)
                file.CopyTo(Path.Combine(destination, file.Name));

            DirectoryInfo[] childDirectories = sourceDir.GetDirectories();
            foreach (DirectoryInfo childDir in childDirectories)
                CopyDirectory(Path.Combine(source, childDir.Name), Path.Combine(destination, childDir.Name));
        }

        /// <summary>
        /// Returns false when a referenced file is missing or any exception occurs, after showing a
        /// message. Returns true after writing the .ldr and closing the form.
        /// </summary>
        private bool Save()
        {

            try
            {
                // txtTitle_TextChanged sets Title on every keystroke, so the text box is used here
                // only while Title is null.
                string filename = JniorUpdate._loadProps.Title != null ? JniorUpdate._loadProps.Title : txtTitle.Text.Replace(' ', '_');
                FileInfo updateFile = new FileInfo(Path.Combine(_tempDirectory.FullName, filename + ".ldr"));
                AppLog.Info("Saving " + updateFile);

                // Fills TEMP_FILES_FOLDER only when the Load handler has not already set it.
                if (JniorUpdate.TEMP_FILES_FOLDER == null)
                    JniorUpdate.TEMP_FILES_FOLDER = Path.Combine(JniorUpdate.TEMP_FOLDER, filename);

                List<string> fileList = new List<string>();
                string directoryName = Path.Combine(JniorUpdate.TEMP_FOLDER, filename.Replace(" ", "_"));
                // Build list of all existing update files
                if (Directory.Exists(directoryName))
                {

                    foreach (FileInfo tfile in new DirectoryInfo(directoryName).GetFiles())
                        fileList.Add(tfile.Name.ToLower());
                    fileList.Remove(updateFile.Name);
                    // Snapshot of the names on disk. fileList then shrinks to the files that no
                    // step references. Matching ignores case because both sides are lowercased.
                    List<string> existingFiles = new List<string>(fileList);
                    foreach (LoadProperty prop in JniorUpdate._loadProps.Steps)
                        if (prop.Files != null)
                            foreach (string file in prop.Files)
                                if (file != null)
                                    if (existingFiles.Contains(file.ToLower()))
                                        fileList.Remove(file.ToLower());
                                    else
                                    {
                                        // A step that names a file not in the folder stops the
                                        // whole save before anything is deleted or written.
                                        string err = file + " is missing from the update project directory for the " + prop.Name + " step.  Please reselect the file for that step and save again";
                                        MessageBox.Show(this, err, "Missing File", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                        return false;
                                    }
                    AppLog.Info("All project files have been verified that they exist in " + directoryName);

                    foreach (string file in fileList)
                        AppLog.Info("   " + file);
                    // Example: the folder holds a.bin and b.bin and the only step lists A.BIN.
                    // a.bin is kept and b.bin is deleted.
                    if (fileList.Count > 0)
                        foreach (string file in fileList)
                        {
                            File.Delete(Path.Combine(directoryName, file));
                        }
                }
                
                if (updateFile == null || updateFile.Equals(""))
                {
                    RegistryKey key = null;
                    OpenFileDialog dialog = new OpenFileDialog();
                    dialog.InitialDirectory = Constants.UPDATE_PROJECTS_FOLDER;
                    key = Registry.CurrentUser.OpenSubKey("Software\\EVRARIA\\JNIORLoadBuilder", true);
                    if (key != null)
                        dialog.InitialDirectory = key.GetValue("Initial Directory").ToString();
                    dialog.Multiselect = false;
                    dialog.CheckFileExists = false;
                    if (dialog.ShowDialog(this) == DialogResult.Cancel)
                        return false;

                    key = Registry.CurrentUser.OpenSubKey("Software\\EVRARIA\\JNIORLoadBuilder", true);
                    if (key == null)
                        key = Registry.CurrentUser.CreateSubKey("Software\\EVRARIA\\JNIORLoadBuilder", RegistryKeyPermissionCheck.ReadWriteSubTree);

                    FileInfo initialDirectory = new FileInfo(dialog.FileName);
                    key.SetValue("Initial Directory", initialDirectory.DirectoryName);

                    FileName = dialog.FileName;
                }
                // Runs when the title is empty or differs from the text box. The project folder is
                // then moved to the name built from the new title, with spaces turned into
                // underscores. If the move fails, the outer catch reports the error and returns
                // false.
                if (String.IsNullOrEmpty(JniorUpdate._loadProps.Title) || !JniorUpdate._loadProps.Title.Equals(txtTitle.Text))
                {
                    JniorUpdate._loadProps.Title = txtTitle.Text;
                    string oldProjectName = Path.Combine(JniorUpdate.TEMP_FOLDER, JniorUpdate._loadProps.Title.Replace(' ', '_'));
                    Directory.Move(directoryName, oldProjectName);
                }
                // The .ldr name is rebuilt from the final title. For example, the title "Main
                // Load" gives Main_Load.ldr in the working directory.
                updateFile = new FileInfo(Path.Combine(_tempDirectory.FullName, JniorUpdate._loadProps.Title.Replace(" ","_") + ".ldr"));
                // FileMode.Create overwrites any earlier .ldr of the same name.
                FileStream fs = new FileStream(updateFile.FullName, FileMode.Create);
                // LoadProperty is passed as an extra type so the serializer accepts the step
                // objects held in Steps.
                XmlSerializer xs = new XmlSerializer(typeof(LoadProperties), new Type[] { typeof(LoadProperty) });
                try
                {
                   xs.Serialize(fs, JniorUpdate._loadProps);
                }
                catch (Exception ex)
                {
                    AppLog.Error("Error saving update project", ex);
                    // The stream is closed before rethrowing so the outer catch can report the
                    // error without leaving the file open.
                    fs.Close();
                    throw;
                }
                fs.Close();

                FileName = updateFile.FullName;
                // Closing the form is part of a successful save.
                Close();
            }catch(Exception e)
            {
                AppLog.Error("Error saving update project", e);
                MessageBox.Show(this, "Error saving update project\r\n"+e.Message,"Error",MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Every edit marks the project as changed and writes the title straight into _loadProps.
        /// Steps can only be added while the title is non-empty.
        /// </summary>
        private void txtTitle_TextChanged(object sender, EventArgs e)
        {
            btnPackage.Enabled = true;
            JniorUpdate._loadProps.Title = txtTitle.Text;
            splitButton1.Enabled = !txtTitle.Text.Equals(String.Empty);
        }

        /// <summary>
        /// Renames the project subfolder of the working directory to match the title. Errors are
        /// only logged, so packaging goes on.
        /// </summary>
        private void RenameProjectDirectory()
        {
            try
            {
                if (!_tempDirectory.Exists)
                    _tempDirectory.Create();
                DirectoryInfo projectDirectory = _tempDirectory;
                // Uses the first subdirectory returned when any exist, otherwise the working
                // directory itself.
                if (projectDirectory.GetDirectories().Length > 0)
                    projectDirectory = projectDirectory.GetDirectories()[0];
                // Example: the title " Main Load " becomes "Main_Load". A blank title trims to
                // empty and gives "Files".
                string newName = JniorUpdate._loadProps.Title.Trim();
                if (String.IsNullOrEmpty(newName))
                    newName = "Files";
                newName = newName.Replace(" ", "_");
                if (!projectDirectory.Name.Equals(newName))
                    DirectoryExtensions.RenameTo(projectDirectory, newName);
            }
            catch (Exception e)
            {
                AppLog.Error(e);
            }
        }
        /// <summary>
        /// Treats a file as locked when it cannot be opened for exclusive read and write. Any
        /// IOException, including the one for a missing file, gives true.
        /// </summary>
        protected virtual bool IsFileLocked(FileInfo file)
        {
            FileStream stream = null;

            try
            {
                stream = file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            }
            catch (IOException)
            {
                //the file is unavailable because it is:
                //still being written to
                //or being processed by another thread
                //or does not exist(has already been processed)
                return true;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }

            //file is not locked
            return false;
        }

        /// <summary>
        /// Uses reflection on the grid's child controls: the one whose type name is DocComment gets
        /// its Lines property set to nNumLines and its base-class userSized field set to true. Any
        /// exception along the way is logged and turns into false.
        /// </summary>
        private bool ResizeDescriptionArea(PropertyGrid grid, int nNumLines)
        {
            try
            {
                PropertyInfo property = grid.GetType().GetProperty("Controls");

                Control.ControlCollection cc = (Control.ControlCollection)property.GetValue(grid, null);
                foreach (Control control in cc)
                {
                    Type controlType = control.GetType();
                    String typeName = controlType.Name;
                    Console.WriteLine(typeName);
                    if (typeName == "DocComment")
                    {
                        property = controlType.GetProperty("Lines");
                        property.SetValue(control, nNumLines, null);
                        FieldInfo fisUserSet = controlType.BaseType.GetField("userSized", BindingFlags.Instance | BindingFlags.NonPublic);
                        fisUserSet.SetValue(control, true);
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                AppLog.Error("Error resizing description area", e);
                return false;
            }
        }

        /// <summary>
        /// Prepares the working folders and fills the step list from _loadProps. Any exception is
        /// only logged, so the form still opens.
        /// </summary>
        private void LoadBuilderMain_Load(object sender, EventArgs e)
        {
            try
            {
                ResizeDescriptionArea(propGrid, 6);
                SetPropertyGridColumnWidth(100);

                JniorUpdate.TEMP_FOLDER = this._tempDirectory.FullName;
                if (JniorUpdate != null)
                {
                    // TEMP_FILES_FOLDER is the title-named subfolder; for example, the title "Main
                    // Load" gives TEMP_FOLDER\Main_Load. It is created if absent so later copies
                    // into it succeed.
                    JniorUpdate.TEMP_FILES_FOLDER = Path.Combine(JniorUpdate.TEMP_FOLDER, JniorUpdate._loadProps.Title.Replace(' ', '_'));
                    if (!Directory.Exists(JniorUpdate.TEMP_FILES_FOLDER))
                        Directory.CreateDirectory(JniorUpdate.TEMP_FILES_FOLDER);
                    // Setting the text fires txtTitle_TextChanged, which enables btnPackage. The
                    // button is disabled again after the loop, so a freshly opened project starts
                    // with nothing to package.
                    txtTitle.Text = JniorUpdate._loadProps.Title;
                    foreach (LoadProperty prop in JniorUpdate._loadProps.Steps)
                    {
                        ListViewItem item = lvwSteps.Items.Add(prop.Name);
                        item.SubItems.Add(prop.GetTypeName());
                        // check if the absolutePath has changed since saving
                        if (!String.IsNullOrEmpty(prop.AbsoluteFile))
                        {
                            if (File.Exists(prop.AbsoluteFile))
                            {
                                if (HasAbsoluteFileChanged(prop))
                                {
                                    item.ForeColor = Color.Orange;
                                }
                                else
                                {
                                    item.ForeColor = Color.Black;
                                }
                            }
                        }
                    }
                }
                else
                    Constants.UPDATE_PROJECTS_TEMP_FILES_FOLDER.Create();
                btnPackage.Enabled = false;
            }
            catch (Exception t)
            {
                AppLog.Error(t);
            }
        }

        /// <summary>
        /// Compares the MD5 of the step's AbsoluteFile with the MD5 of the first file it lists
        /// inside TEMP_FILES_FOLDER. Any failure, such as a missing copy or an empty Files list, is
        /// logged and reported as changed.
        /// </summary>
        private bool HasAbsoluteFileChanged(LoadProperty prop)
        {
            try
            {
                string fileHash = null;
                using (var md5 = MD5.Create())
                {
                    using (var stream = File.OpenRead(prop.AbsoluteFile))
                    {
                        var hash = md5.ComputeHash(stream);
                        // BitConverter gives dash-separated hex pairs; removing the dashes leaves
                        // a plain 32-character hex string, so both hashes compare as strings.
                        fileHash = BitConverter.ToString(hash).Replace("-", "");
                    }
                }

                string tempHash = null;
                using (var md5 = MD5.Create())
                {
                    using (var stream = File.OpenRead(Path.Combine(JniorUpdate.TEMP_FILES_FOLDER, prop.Files[0])))
                    {
                        var hash = md5.ComputeHash(stream);
                        tempHash = BitConverter.ToString(hash).Replace("-", "");
                    }
                }

                return !tempHash.Equals(fileHash);
            } catch (Exception e2)
            {
                AppLog.Error(e2.ToString());
            }
            return true;
        }

        /// <summary>
        /// Works like CopyDirectory, but it overwrites existing files and creates each target
        /// subdirectory through CreateSubdirectory.
        /// </summary>
        public static void CopyAll(DirectoryInfo source, DirectoryInfo target)
        {
            if (!Directory.Exists(target.FullName))
            {
                Directory.CreateDirectory(target.FullName);
            }

            // Copy each file into it's new directory.
            foreach (FileInfo fi in source.GetFiles())
            {
                Console.WriteLine(@"Copying {0}\{1}", target.FullName, fi.Name);
                fi.CopyTo(Path.Combine(target.FullName, fi.Name), true);
            }

            // Copy each subdirectory using recursion.
            foreach (DirectoryInfo diSourceSubDir in source.GetDirectories())
            {
                DirectoryInfo nextTargetSubDir =
                    target.CreateSubdirectory(diSourceSubDir.Name);
                CopyAll(diSourceSubDir, nextTargetSubDir);
            }
        }

        /// <summary>
        ///     Calls a private instance method on an object using reflection.
        /// </summary>
        /// <param name="t"></param>
        /// <param name="strMethod">method name</param>
        /// <param name="objInstance">class instance</param>
        /// <param name="aobjParams">parameter array</param>
        /// <returns>return type object</returns>
        public static object RunInstanceMethod(System.Type t, string strMethod, object objInstance, object[] aobjParams)
        {
            // Non-public members are included so private and internal methods can be found.
            BindingFlags eFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            return RunMethod(t, strMethod, objInstance, aobjParams, eFlags);
        }
        /// <summary>
        ///     Calls a method on an object via reflection.
        /// </summary>
        /// <param name="t"></param>
        /// <param name="strMethod">method name</param>
        /// <param name="objInstance">class instance</param>
        /// <param name="aobjParams">parameter array</param>
        /// <param name="eFlags">Type.BindingFlags</param>
        /// <returns>return type object</returns>
        private static object RunMethod(System.Type t, string strMethod,
           object objInstance, object[] aobjParams, BindingFlags eFlags)
        {
            try
            {
                MethodInfo m;
                // A missing method throws here and lands in the catch below, so callers get null
                // rather than an exception. Reflection wraps a failure inside the invoked method
                // in TargetInvocationException, which is handled the same way.
                m = t.GetMethod(strMethod, eFlags);
                if (m == null)
                {
                    throw new ArgumentException("There is no method '"
                       + strMethod + "' for type '" + t.ToString() + "'");
                }

                return m.Invoke(objInstance, aobjParams);
            }
            catch (Exception e)
            {
                AppLog.Error("Error running method: " + strMethod, e);
                return null;
            }
        }


        /// <summary>
        /// Uses the same reflection as ResizeDescriptionArea, but stops at the first DocComment
        /// control and lets exceptions reach the caller.
        /// </summary>
        private void SetDescriptionWindowSize(int size)
        {
            PropertyInfo controls = propGrid.GetType().GetProperty("Controls");

            Control.ControlCollection cc = (Control.ControlCollection)controls.GetValue(propGrid, null);
            foreach (Control c in cc)
            {
                Type t = c.GetType();
                if (t.Name.Equals("DocComment"))
                {

                    PropertyInfo prop = t.GetProperty("Lines");
                    prop.SetValue(c, size, null);
                    FieldInfo fisUserSet = t.BaseType.GetField("userSized", BindingFlags.Instance | BindingFlags.NonPublic);
                    fisUserSet.SetValue(c, true);

                    break;
                }

            }
        }

        /// <summary>
        /// Moves the grid's splitter by invoking MoveSplitterTo with the width on the grid's child
        /// control at index 2. RunMethod logs a failed call, but a missing child throws to the
        /// caller.
        /// </summary>
        private void SetPropertyGridColumnWidth(int width)
        {
            Control c = propGrid;
            Control gridView = c.Controls[2];
            Type pgType = gridView.GetType();
            RunInstanceMethod(pgType, "MoveSplitterTo", gridView, new Object[] { width });
        }

        /// <summary>
        /// A rename that duplicates another step's name leaves the list row unchanged, and
        /// propGrid_Validating then keeps focus in the grid. Any edit enables packaging.
        /// </summary>
        private void propGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {

            if (e.ChangedItem.Label.Equals("Name"))
            {
                LoadProperty lp = (LoadProperty)propGrid.SelectedObject;
                foreach (LoadProperty prop in JniorUpdate._loadProps.Steps)
                {
                    if (lp != prop && prop.Name.Equals(lp.Name))
                    {
                        return;
                    }
                }
                // The row text must follow the new name, since GetProp finds the selected step by
                // row text.
                lvwSteps.Items[lvwSteps.SelectedItems[0].Index].Text = e.ChangedItem.Value.ToString();
            }
            btnPackage.Enabled = true;
        }

        /// <summary>
        /// Cancelling keeps focus in the grid. btnClose has CausesValidation false, so Cancel still
        /// works while a duplicate name is pending.
        /// </summary>
        private void propGrid_Validating(object sender, CancelEventArgs e)
        {
            if (propGrid.SelectedObject != null)
            {
                LoadProperty lp = (LoadProperty)propGrid.SelectedObject;
                foreach (LoadProperty prop in JniorUpdate._loadProps.Steps)
                {
                    if (lp != prop && prop.Name.Equals(lp.Name))
                    {
                        MessageBox.Show(this, "There is another property with this name", "Error, duplicate name", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        e.Cancel = true;
                        return;
                    }
                }
                // Once the name is unique, the step applies its own checks to the same event args.
                lp.Validating(e);
            }
        }

        /// <summary>
        /// Enabled only when the selected row is not the first. The row and its step move together
        /// so list index and step index stay equal; for example, selecting index 2 moves both to
        /// index 1.
        /// </summary>
        private void btnUp_Click(object sender, EventArgs e)
        {
            int i = lvwSteps.SelectedItems[0].Index;
            ListViewItem item = lvwSteps.SelectedItems[0];
            lvwSteps.Items.Remove(item);
            lvwSteps.Items.Insert(i - 1, item);

            LoadProperty prop = JniorUpdate._loadProps.Steps[i];
            JniorUpdate._loadProps.Steps.Remove(prop);
            JniorUpdate._loadProps.Steps.Insert(i - 1, prop);
            btnPackage.Enabled = true;
        }

        /// <summary>
        /// Mirror of btnUp_Click; enabled only when the selected row is not the last.
        /// </summary>
        private void btnDown_Click(object sender, EventArgs e)
        {
            int i = lvwSteps.SelectedItems[0].Index;
            ListViewItem item = lvwSteps.SelectedItems[0];
            lvwSteps.Items.Remove(item);
            lvwSteps.Items.Insert(i + 1, item);

            LoadProperty prop = JniorUpdate._loadProps.Steps[i];
            JniorUpdate._loadProps.Steps.Remove(prop);
            JniorUpdate._loadProps.Steps.Insert(i + 1, prop);
            btnPackage.Enabled = true;
        }

        /// <summary>
        /// Removes the row and the step at the same index, then selects the row that took its place
        /// or, when the last row was removed, the new last row. Example: with three steps, removing
        /// index 2 leaves two and selects index 1.
        /// </summary>
        private void btnRemove_Click(object sender, EventArgs e)
        {
            int i = lvwSteps.SelectedItems[0].Index;
            lvwSteps.Items.RemoveAt(i);
            LoadProperty prop = JniorUpdate._loadProps.Steps[i];
            JniorUpdate._loadProps.Steps.Remove(prop);
            if (lvwSteps.Items.Count>i)
                lvwSteps.Items[i].Selected = true;
            else if (lvwSteps.Items.Count > 0)
                lvwSteps.Items[i - 1].Selected = true;

            btnPackage.Enabled = true;
        }

        /// <summary>
        /// Order of work: check the title, rename the project subfolder, choose the zip path, clear
        /// the top-level files, save, reopen the .ldr as a check, then zip the working directory.
        /// Any exception re-enables the form and shows the full error.
        /// </summary>
        private void btnPackage_Click(object sender, EventArgs e)
        {
            try
            {

                if (txtTitle.Text.Equals(String.Empty))
                {
                    MessageBox.Show(this, "Please define a title for this project", "Missing Title");
                    return;
                }
                RenameProjectDirectory();
                SaveFileDialog sfd = new SaveFileDialog();
                sfd.InitialDirectory = ProjectPath != null ? ProjectPath : Constants.UPDATE_PROJECTS_FOLDER;
                sfd.FileName = txtTitle.Text.Replace(" ", "_") + ".zip";
                sfd.Filter = "EVRARIA Update Package (*.zip) | *.zip";
                sfd.AddExtension = true;
                sfd.DefaultExt = ".zip";
                if (sfd.ShowDialog(this) != DialogResult.OK)
                    return;


                Enabled = false;
                Cursor = Cursors.WaitCursor;
                // Only files directly in the working directory are deleted, so only the .ldr
                // written by Save sits there. The project subfolder with the step files is kept.
                foreach (FileInfo file in _tempDirectory.GetFiles())
                    file.Delete();

                // When Save returns false, the form is re-enabled and no zip is written.
                if (Save())
                {
                    try
                    {
                        string file = Path.Combine(_tempDirectory.FullName, txtTitle.Text.Replace(" ", "_") + ".ldr");

                        // Opening the new .ldr with a separate JniorUpdate tests that it loads. A
                        // failure is reported, but packaging still goes on.
                        JniorUpdate check = new JniorUpdate(System.Net.IPAddress.Parse("0.0.0.0"));
                        check.OpenUpdate(file);
                    }
                    catch (Exception t)
                    {
                        AppLog.Error("Unable to open file", t);
                        MessageBox.Show("Unable to open file");
                    }

                    using (FileStream fsOut = File.Create(sfd.FileName))
                    {
                        using (ICSharpCode.SharpZipLib.Zip.ZipOutputStream zipStream = new ICSharpCode.SharpZipLib.Zip.ZipOutputStream(fsOut))
                        {

                            AppLog.Info("Compressing " + _tempDirectory.FullName + " into update project " + sfd.FileName);
                            // Length of the prefix to strip so zip entries are relative. Example:
                            // C:\Work has length 7 and no trailing backslash, giving 8, so
                            // C:\Work\Main_Load\a.bin becomes Main_Load\a.bin.
                            int folderOffset = _tempDirectory.FullName.Length + (_tempDirectory.FullName.EndsWith("\\") ? 0 : 1);

                            CompressFolder(_tempDirectory.FullName, zipStream, folderOffset);
                        }
                    }

                    Cursor = Cursors.Default;
                    FileName = sfd.FileName;
                    // For a form shown with ShowDialog, setting DialogResult closes it and tells
                    // the caller that FileName holds the zip path.
                    this.DialogResult = DialogResult.OK;
                }
                else
                {
                    Enabled = true;
                    Cursor = Cursors.Default;
                }
            }
            catch (Exception t)
            {
                Enabled = true;
                Cursor = Cursors.Default;
                MessageBox.Show(this, t.ToString(), "Unable to package project", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Writes each file under path as a zip entry, then recurses into the subfolders with the
        /// same offset, so every entry name stays relative to the top folder.
        /// </summary>
        private void CompressFolder(string path, ICSharpCode.SharpZipLib.Zip.ZipOutputStream zipStream, int folderOffset)
        {

            string[] files = Directory.GetFiles(path);
            foreach (string filename in files)
            {

                FileInfo fi = new FileInfo(filename);

                string entryName = filename.Substring(folderOffset); // Makes the name in zip based on the folder
                entryName = ICSharpCode.SharpZipLib.Zip.ZipEntry.CleanName(entryName); // Removes drive from name and fixes slash direction
                ICSharpCode.SharpZipLib.Zip.ZipEntry newEntry = new ICSharpCode.SharpZipLib.Zip.ZipEntry(entryName);
                newEntry.DateTime = fi.LastWriteTime; // Note the zip format stores 2 second granularity

                // Records the file length in the entry before its data is written.
                newEntry.Size = fi.Length;

                zipStream.PutNextEntry(newEntry);

                // Zip the file in buffered chunks
                // the "using" will close the stream even if an exception occurs
                byte[] buffer = new byte[4096];
                using (FileStream streamReader = File.OpenRead(filename))
                {
                    ICSharpCode.SharpZipLib.Core.StreamUtils.Copy(streamReader, zipStream, buffer);
                }
                zipStream.CloseEntry();
                AppLog.Info(filename + " has been compressed");

            }
            string[] folders = Directory.GetDirectories(path);
            foreach (string folder in folders)
            {
                CompressFolder(folder, zipStream, folderOffset);
            }

        } // end of CompressFolder method

        /// <summary>
        /// Finds the lowest n from 1 for which "name n" is not taken. After a hit, j = -1 restarts
        /// the scan at the first step, since an earlier step may hold the new candidate. Example:
        /// with "Reboot 2" listed before "Reboot 1", the hit on "Reboot 1" makes i 2, the restart
        /// finds "Reboot 2", i becomes 3, and the result is "Reboot 3".
        /// </summary>
        private string GetNextValidName(string name)
        {
            int i = 1;
            if (JniorUpdate._loadProps.Steps != null)
                for (int j = 0; j < JniorUpdate._loadProps.Steps.Count; j++)
                    if (JniorUpdate._loadProps.Steps[j].Name.Equals(name + " " + i))
                    {
                        i++;
                        j = -1;
                    }
            return name + " " + i;
        }

        /// <summary>
        /// Links the step to the shared JniorUpdate and appends it to Steps and a matching row at
        /// the same index. Selecting the row loads the step into propGrid through
        /// lvwSteps_SelectedIndexChanged.
        /// </summary>
        private void AddStep(LoadProperty loadProp)
        {
            loadProp.JniorUpdate = JniorUpdate;
            JniorUpdate._loadProps.Steps.Add(loadProp);
            ListViewItem item = lvwSteps.Items.Add(loadProp.Name);
            item.SubItems.Add(loadProp.GetTypeName());
            item.Selected = true;
            btnPackage.Enabled = true;
        }

        /// <summary>
        /// Each add-step menu handler creates one step type with a unique default name and hands it
        /// to AddStep.
        /// </summary>
        private void registryKeyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddStep(new LoadRegistryProperty(GetNextValidName("Registry Key")));
        }

        private void loadApplicationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddStep(new LoadApplicationProperty(GetNextValidName("Load Application")));
        }

        private void fileTransferToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddStep(new LoadFtpProperty(GetNextValidName("File Transfer")));
        }

        private void rebootToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddStep(new RebootProperty(GetNextValidName("Reboot")));
        }

        private void updateJNIOROSToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddStep(new UpdateJniorOSProperty(GetNextValidName("Update Series 3 OS")));
        }

        /// <summary>
        /// Keeps the buttons in step with the selection: Remove for a single row, Up and Down only
        /// where a move stays inside the list, and the update-reference button only for orange
        /// rows.
        /// </summary>
        private void lvwSteps_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lvwSteps.SelectedItems.Count == 0)
            {
                btnRemove.Enabled = false;
                btnUp.Enabled = btnDown.Enabled = false;
                btnUpdateReference.Visible = false;
                propGrid.SelectedObject = null;
                return;
            }
            ListViewItem item = lvwSteps.SelectedItems[0];
            btnRemove.Enabled = lvwSteps.SelectedItems.Count == 1;
            btnUp.Enabled = item != null && item.Index > 0;
            btnDown.Enabled = item != null && item.Index < (lvwSteps.Items.Count - 1);
            if (item != null)
                propGrid.SelectedObject = GetProp(item.Text);
            else
                propGrid.SelectedObject = null;

            btnUpdateReference.Visible = (item.ForeColor == Color.Orange);
        }

        private void makeFTPDirectoryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddStep(new MkDirFtpProperty(GetNextValidName("Make Remote Folder")));
        }
        private void loadCinemaJNIORToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddStep(new UpdateCinemaProperty(GetNextValidName("Load Cinema.JNIOR")));
        }

        private void loadBufferJNIORToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddStep(new UpdateBufferProperty(GetNextValidName("Update Buffer")));
        }

        private void loadSerialControlToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddStep(new UpdateSerialControlProperty(GetNextValidName("Update Serial Control")));
        }

        private void updateSerialEthernetToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddStep(new UpdateSerialEthernetProperty(GetNextValidName("Update Serial to Ethernet")));
        }

        private void updateTaskManagerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddStep(new UpdateTaskManagerProperty(GetNextValidName("Update Task Manager")));
        }

        private void LoadBuilderMain_FormClosed(object sender, FormClosedEventArgs e)
        {
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
        }

        private void macroFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddStep(new LoadMacroFile(GetNextValidName("Transfer Macro File")));
        }

        private void deviceFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddStep(new LoadDevicesFile(GetNextValidName("Transfer Devices File")));
        }

        private void deleteFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddStep(new DeleteFileProperty(GetNextValidName("Delete Remote File")));
        }

        private void cleanupToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddStep(new CleanupProperty(GetNextValidName("Cleanup")));
        }

        private void loadBufferToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddStep(new UpdateBufferProperty(GetNextValidName("Load Buffer")));
        }
        private void loadUtilityToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddStep(new UpdateUtilityProperty(GetNextValidName("Load Utility Usage Monitor")));
        }

        private void preserveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddStep(new PreserveFilesProperty(GetNextValidName("Preserve Files")));
        }

        private void restoreToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddStep(new RestoreFilesProperty(GetNextValidName("Restore Files")));
        }

        private void updateSeries4OSToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddStep(new UpdateSeries4OSProperty(GetNextValidName("Update Series 4 OS")));
        }

        private void telnetCommandToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddStep(new TelnetProperty(GetNextValidName("Telnet Command")));
        }

        private void extractZipToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddStep(new ExtractZipProperty(GetNextValidName("Extract Zip Command")));
        }

        private void transferZipToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddStep(new TransferZipProperty(GetNextValidName("Transfer Zip Command")));
        }

        /// <summary>
        /// After confirmation, replaces the project's copy of the step file with the current
        /// AbsoluteFile. File transfer steps take the path through LocalFile; other steps get the
        /// file copied, with overwrite, into TEMP_FILES_FOLDER under its own name. The MD5 check
        /// then runs again to recolour the row.
        /// </summary>
        private void btnUpdateReference_Click(object sender, EventArgs e)
        {
            LoadProperty lp = (LoadProperty)propGrid.SelectedObject;
            FileInfo file = new FileInfo(lp.AbsoluteFile);
            if (file.Exists)
            {
                DialogResult result = MessageBox.Show(this, "Are you sure you want to update the file in this step with " + lp.AbsoluteFile + "?", "Are you sure?", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result == DialogResult.Yes)
                {
                    if (lp is LoadFtpProperty)
                    {
                        ((LoadFtpProperty)lp).LocalFile = file.FullName;
                    } else { 
                        file.CopyTo(Path.Combine(JniorUpdate.TEMP_FILES_FOLDER, file.Name), true);
                    }
                    bool changed = HasAbsoluteFileChanged(lp);
                    lvwSteps.SelectedItems[0].ForeColor = changed ? Color.Orange : Color.Black;
                    btnPackage.Enabled = true;
                    btnUpdateReference.Visible = false;
                }
            }
            else
                AppLog.Error("Abosolute reference to " + lp.AbsoluteFile + " cannot be found");
        }

        private void updateRegistryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddStep(new UpdateRegistry(GetNextValidName("Update Registry")));
        }

        /// <summary>
        /// Disposing the designer container also disposes menuStripAdd, which was created with it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls. btnSave starts hidden, so saving normally happens through Package.
        /// btnClose is the form's CancelButton, returns DialogResult Cancel and skips validation.
        /// The Set Auditorium Number, Set IP and Extract Zip menu items are hidden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.label1 = new Label();
            this.txtTitle = new TextBox();
            this.btnSave = new Button();
            this.propGrid = new PropertyGrid();
            this.btnUp = new Button();
            this.btnDown = new Button();
            this.btnRemove = new Button();
            this.btnPackage = new Button();
            this.menuStripAdd = new ContextMenuStrip(this.components);
            this.updateJNIOROSToolStripMenuItem = new ToolStripMenuItem();
            this.updateSeries4OSToolStripMenuItem = new ToolStripMenuItem();
            this.registryKeyToolStripMenuItem = new ToolStripMenuItem();
            this.updateRegistryToolStripMenuItem = new ToolStripMenuItem();
            this.deleteFileToolStripMenuItem = new ToolStripMenuItem();
            this.makeFTPDirectoryToolStripMenuItem = new ToolStripMenuItem();
            this.setAuditoriumNumberToolStripMenuItem = new ToolStripMenuItem();
            this.setIPToolStripMenuItem = new ToolStripMenuItem();
            this.rebootToolStripMenuItem = new ToolStripMenuItem();
            this.loadApplicationToolStripMenuItem = new ToolStripMenuItem();
            this.transferToolStripMenuItem = new ToolStripMenuItem();
            this.fileTransferToolStripMenuItem = new ToolStripMenuItem();
            this.macroFileToolStripMenuItem = new ToolStripMenuItem();
            this.deviceFileToolStripMenuItem = new ToolStripMenuItem();
            this.cleanupToolStripMenuItem = new ToolStripMenuItem();
            this.preserveToolStripMenuItem = new ToolStripMenuItem();
            this.restoreToolStripMenuItem = new ToolStripMenuItem();
            this.telnetCommandToolStripMenuItem = new ToolStripMenuItem();
            this.extractZipToolStripMenuItem = new ToolStripMenuItem();
            this.transferZipToolStripMenuItem = new ToolStripMenuItem();
            this.lvwSteps = new ListView();
            this.columnHeader1 = new ColumnHeader();
            this.columnHeader2 = new ColumnHeader();
            this.splitButton1 = new SplitButtonDemo.SplitButton();
            this.btnClose = new Button();
            this.btnUpdateReference = new Button();
            this.menuStripAdd.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(9, 9);
            this.label1.Name = "label1";
            this.label1.Size = new Size(27, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Title";
            // 
            // txtTitle
            // 
            this.txtTitle.Location = new Point(12, 25);
            this.txtTitle.Name = "txtTitle";
            this.txtTitle.Size = new Size(368, 20);
            this.txtTitle.TabIndex = 1;
            this.txtTitle.TextChanged += new EventHandler(this.txtTitle_TextChanged);
            // 
            // btnSave
            // 
            this.btnSave.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnSave.Location = new Point(456, 378);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new Size(83, 23);
            this.btnSave.TabIndex = 2;
            this.btnSave.Text = "Save && Close";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Visible = false;
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            // 
            // propGrid
            // 
            this.propGrid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.propGrid.Location = new Point(444, 51);
            this.propGrid.Name = "propGrid";
            this.propGrid.PropertySort = PropertySort.Categorized;
            this.propGrid.Size = new Size(441, 321);
            this.propGrid.TabIndex = 22;
            this.propGrid.TabStop = false;
            this.propGrid.PropertyValueChanged += new PropertyValueChangedEventHandler(this.propGrid_PropertyValueChanged);
            this.propGrid.Validating += new CancelEventHandler(this.propGrid_Validating);
            // 
            // btnUp
            // 
            this.btnUp.Enabled = false;
            this.btnUp.Location = new Point(388, 83);
            this.btnUp.Name = "btnUp";
            this.btnUp.Size = new Size(50, 25);
            this.btnUp.TabIndex = 26;
            this.btnUp.Text = "UP";
            this.btnUp.UseVisualStyleBackColor = true;
            this.btnUp.Click += new EventHandler(this.btnUp_Click);
            // 
            // btnDown
            // 
            this.btnDown.Enabled = false;
            this.btnDown.Location = new Point(388, 114);
            this.btnDown.Name = "btnDown";
            this.btnDown.Size = new Size(50, 25);
            this.btnDown.TabIndex = 27;
            this.btnDown.Text = "DN";
            this.btnDown.UseVisualStyleBackColor = true;
            this.btnDown.Click += new EventHandler(this.btnDown_Click);
            // 
            // btnRemove
            // 
            this.btnRemove.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.btnRemove.Enabled = false;
            this.btnRemove.Location = new Point(98, 378);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new Size(75, 23);
            this.btnRemove.TabIndex = 28;
            this.btnRemove.Text = "Remove";
            this.btnRemove.UseVisualStyleBackColor = true;
            this.btnRemove.Click += new EventHandler(this.btnRemove_Click);
            // 
            // btnPackage
            // 
            this.btnPackage.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnPackage.Enabled = false;
            this.btnPackage.Location = new Point(729, 378);
            this.btnPackage.Name = "btnPackage";
            this.btnPackage.Size = new Size(75, 23);
            this.btnPackage.TabIndex = 29;
            this.btnPackage.Text = "Package";
            this.btnPackage.UseVisualStyleBackColor = true;
            this.btnPackage.Click += new EventHandler(this.btnPackage_Click);
            // 
            // menuStripAdd
            // 
            this.menuStripAdd.Items.AddRange(new ToolStripItem[] {
                this.updateJNIOROSToolStripMenuItem,
                this.updateSeries4OSToolStripMenuItem,
                this.registryKeyToolStripMenuItem,
                this.updateRegistryToolStripMenuItem,
                this.deleteFileToolStripMenuItem,
                this.makeFTPDirectoryToolStripMenuItem,
                this.setAuditoriumNumberToolStripMenuItem,
                this.setIPToolStripMenuItem,
                this.rebootToolStripMenuItem,
                this.loadApplicationToolStripMenuItem,
                this.transferToolStripMenuItem,
                this.cleanupToolStripMenuItem,
                this.preserveToolStripMenuItem,
                this.restoreToolStripMenuItem,
                this.telnetCommandToolStripMenuItem,
                this.extractZipToolStripMenuItem,
                this.transferZipToolStripMenuItem});
            this.menuStripAdd.Name = "menuStripAdd";
            this.menuStripAdd.Size = new Size(202, 400);
            // 
            // updateJNIOROSToolStripMenuItem
            // 
            this.updateJNIOROSToolStripMenuItem.Name = "updateJNIOROSToolStripMenuItem";
            this.updateJNIOROSToolStripMenuItem.Size = new Size(201, 22);
            this.updateJNIOROSToolStripMenuItem.Text = "Update Series 3 OS";
            this.updateJNIOROSToolStripMenuItem.Click += new EventHandler(this.updateJNIOROSToolStripMenuItem_Click);
            // 
            // updateSeries4OSToolStripMenuItem
            // 
            this.updateSeries4OSToolStripMenuItem.Name = "updateSeries4OSToolStripMenuItem";
            this.updateSeries4OSToolStripMenuItem.Size = new Size(201, 22);
            this.updateSeries4OSToolStripMenuItem.Text = "Update Series 4 OS";
            this.updateSeries4OSToolStripMenuItem.Click += new EventHandler(this.updateSeries4OSToolStripMenuItem_Click);
            // 
            // registryKeyToolStripMenuItem
            // 
            this.registryKeyToolStripMenuItem.Name = "registryKeyToolStripMenuItem";
            this.registryKeyToolStripMenuItem.Size = new Size(201, 22);
            this.registryKeyToolStripMenuItem.Text = "Registry Key";
            this.registryKeyToolStripMenuItem.Click += new EventHandler(this.registryKeyToolStripMenuItem_Click);
            // 
            // updateRegistryToolStripMenuItem
            // 
            this.updateRegistryToolStripMenuItem.Name = "updateRegistryToolStripMenuItem";
            this.updateRegistryToolStripMenuItem.Size = new Size(201, 22);
            this.updateRegistryToolStripMenuItem.Text = "Update Registry";
            this.updateRegistryToolStripMenuItem.Click += new EventHandler(this.updateRegistryToolStripMenuItem_Click);
            // 
            // deleteFileToolStripMenuItem
            // 
            this.deleteFileToolStripMenuItem.Name = "deleteFileToolStripMenuItem";
            this.deleteFileToolStripMenuItem.Size = new Size(201, 22);
            this.deleteFileToolStripMenuItem.Text = "Delete File";
            this.deleteFileToolStripMenuItem.Click += new EventHandler(this.deleteFileToolStripMenuItem_Click);
            // 
            // makeFTPDirectoryToolStripMenuItem
            // 
            this.makeFTPDirectoryToolStripMenuItem.Name = "makeFTPDirectoryToolStripMenuItem";
            this.makeFTPDirectoryToolStripMenuItem.Size = new Size(201, 22);
            this.makeFTPDirectoryToolStripMenuItem.Text = "Make Remote Directory";
            this.makeFTPDirectoryToolStripMenuItem.Click += new EventHandler(this.makeFTPDirectoryToolStripMenuItem_Click);
            // 
            // setAuditoriumNumberToolStripMenuItem
            // 
            this.setAuditoriumNumberToolStripMenuItem.Name = "setAuditoriumNumberToolStripMenuItem";
            this.setAuditoriumNumberToolStripMenuItem.Size = new Size(201, 22);
            this.setAuditoriumNumberToolStripMenuItem.Text = "Set Auditorium Number";
            this.setAuditoriumNumberToolStripMenuItem.Visible = false;
            // 
            // setIPToolStripMenuItem
            // 
            this.setIPToolStripMenuItem.Name = "setIPToolStripMenuItem";
            this.setIPToolStripMenuItem.Size = new Size(201, 22);
            this.setIPToolStripMenuItem.Text = "Set IP";
            this.setIPToolStripMenuItem.Visible = false;
            // 
            // rebootToolStripMenuItem
            // 
            this.rebootToolStripMenuItem.Name = "rebootToolStripMenuItem";
            this.rebootToolStripMenuItem.Size = new Size(201, 22);
            this.rebootToolStripMenuItem.Text = "Reboot";
            this.rebootToolStripMenuItem.Click += new EventHandler(this.rebootToolStripMenuItem_Click);
            // 
            // loadApplicationToolStripMenuItem
            // 
            this.loadApplicationToolStripMenuItem.Name = "loadApplicationToolStripMenuItem";
            this.loadApplicationToolStripMenuItem.Size = new Size(201, 22);
            this.loadApplicationToolStripMenuItem.Text = "Load Application";
            this.loadApplicationToolStripMenuItem.Click += new EventHandler(this.loadApplicationToolStripMenuItem_Click);
            // 
            // transferToolStripMenuItem
            // 
            this.transferToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                this.fileTransferToolStripMenuItem,
                this.macroFileToolStripMenuItem,
                this.deviceFileToolStripMenuItem});
            this.transferToolStripMenuItem.Name = "transferToolStripMenuItem";
            this.transferToolStripMenuItem.Size = new Size(201, 22);
            this.transferToolStripMenuItem.Text = "Transfer";
            // 
            // fileTransferToolStripMenuItem
            // 
            this.fileTransferToolStripMenuItem.Name = "fileTransferToolStripMenuItem";
            this.fileTransferToolStripMenuItem.Size = new Size(180, 22);
            this.fileTransferToolStripMenuItem.Text = "File Transfer";
            this.fileTransferToolStripMenuItem.Click += new EventHandler(this.fileTransferToolStripMenuItem_Click);
            // 
            // macroFileToolStripMenuItem
            // 
            this.macroFileToolStripMenuItem.Name = "macroFileToolStripMenuItem";
            this.macroFileToolStripMenuItem.Size = new Size(180, 22);
            this.macroFileToolStripMenuItem.Text = "Cinema Macro File";
            this.macroFileToolStripMenuItem.Click += new EventHandler(this.macroFileToolStripMenuItem_Click);
            // 
            // deviceFileToolStripMenuItem
            // 
            this.deviceFileToolStripMenuItem.Name = "deviceFileToolStripMenuItem";
            this.deviceFileToolStripMenuItem.Size = new Size(180, 22);
            this.deviceFileToolStripMenuItem.Text = "Cinema Device File";
            this.deviceFileToolStripMenuItem.Click += new EventHandler(this.deviceFileToolStripMenuItem_Click);
            // 
            // cleanupToolStripMenuItem
            // 
            this.cleanupToolStripMenuItem.Name = "cleanupToolStripMenuItem";
            this.cleanupToolStripMenuItem.Size = new Size(201, 22);
            this.cleanupToolStripMenuItem.Text = "Cleanup";
            this.cleanupToolStripMenuItem.Click += new EventHandler(this.cleanupToolStripMenuItem_Click);
            // 
            // preserveToolStripMenuItem
            // 
            this.preserveToolStripMenuItem.Name = "preserveToolStripMenuItem";
            this.preserveToolStripMenuItem.Size = new Size(201, 22);
            this.preserveToolStripMenuItem.Text = "Preserve Files";
            this.preserveToolStripMenuItem.Click += new EventHandler(this.preserveToolStripMenuItem_Click);
            // 
            // restoreToolStripMenuItem
            // 
            this.restoreToolStripMenuItem.Name = "restoreToolStripMenuItem";
            this.restoreToolStripMenuItem.Size = new Size(201, 22);
            this.restoreToolStripMenuItem.Text = "Restore Files";
            this.restoreToolStripMenuItem.Click += new EventHandler(this.restoreToolStripMenuItem_Click);
            // 
            // telnetCommandToolStripMenuItem
            // 
            this.telnetCommandToolStripMenuItem.Name = "telnetCommandToolStripMenuItem";
            this.telnetCommandToolStripMenuItem.Size = new Size(201, 22);
            this.telnetCommandToolStripMenuItem.Text = "Telnet Command";
            this.telnetCommandToolStripMenuItem.Click += new EventHandler(this.telnetCommandToolStripMenuItem_Click);
            // 
            // extractZipToolStripMenuItem
            // 
            this.extractZipToolStripMenuItem.Name = "extractZipToolStripMenuItem";
            this.extractZipToolStripMenuItem.Size = new Size(201, 22);
            this.extractZipToolStripMenuItem.Text = "Extract Zip";
            this.extractZipToolStripMenuItem.Visible = false;
            this.extractZipToolStripMenuItem.Click += new EventHandler(this.extractZipToolStripMenuItem_Click);
            // 
            // transferZipToolStripMenuItem
            // 
            this.transferZipToolStripMenuItem.Name = "transferZipToolStripMenuItem";
            this.transferZipToolStripMenuItem.Size = new Size(201, 22);
            this.transferZipToolStripMenuItem.Text = "Transfer Zip";
            this.transferZipToolStripMenuItem.Click += new EventHandler(this.transferZipToolStripMenuItem_Click);
            // 
            // lvwSteps
            // 
            this.lvwSteps.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            this.lvwSteps.Columns.AddRange(new ColumnHeader[] {
                this.columnHeader1,
                this.columnHeader2});
            this.lvwSteps.FullRowSelect = true;
            this.lvwSteps.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            this.lvwSteps.HideSelection = false;
            this.lvwSteps.Location = new Point(12, 51);
            this.lvwSteps.MultiSelect = false;
            this.lvwSteps.Name = "lvwSteps";
            this.lvwSteps.Size = new Size(368, 321);
            this.lvwSteps.TabIndex = 33;
            this.lvwSteps.UseCompatibleStateImageBehavior = false;
            this.lvwSteps.View = View.Details;
            this.lvwSteps.SelectedIndexChanged += new EventHandler(this.lvwSteps_SelectedIndexChanged);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Step";
            this.columnHeader1.Width = 200;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Type";
            this.columnHeader2.Width = 150;
            // 
            // splitButton1
            // 
            this.splitButton1.AlwaysDropDown = true;
            this.splitButton1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.splitButton1.ClickedImage = "Clicked";
            this.splitButton1.ContextMenuStrip = this.menuStripAdd;
            this.splitButton1.DisabledImage = "Disabled";
            this.splitButton1.Enabled = false;
            this.splitButton1.FocusedImage = "Focused";
            this.splitButton1.HoverImage = "Hover";
            this.splitButton1.ImageAlign = ContentAlignment.BottomRight;
            this.splitButton1.ImageKey = "Normal";
            this.splitButton1.Location = new Point(12, 378);
            this.splitButton1.Name = "splitButton1";
            this.splitButton1.NormalImage = "Normal";
            this.splitButton1.Size = new Size(80, 23);
            this.splitButton1.TabIndex = 30;
            this.splitButton1.Text = "Add Step";
            this.splitButton1.TextImageRelation = TextImageRelation.TextBeforeImage;
            this.splitButton1.UseVisualStyleBackColor = true;
            // 
            // btnClose
            // 
            this.btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnClose.CausesValidation = false;
            this.btnClose.DialogResult = DialogResult.Cancel;
            this.btnClose.Location = new Point(810, 378);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(75, 23);
            this.btnClose.TabIndex = 34;
            this.btnClose.Text = "Cancel";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new EventHandler(this.btnClose_Click);
            // 
            // btnUpdateReference
            // 
            this.btnUpdateReference.Location = new Point(370, 378);
            this.btnUpdateReference.Name = "btnUpdateReference";
            this.btnUpdateReference.Size = new Size(122, 23);
            this.btnUpdateReference.TabIndex = 35;
            this.btnUpdateReference.Text = "Update Reference";
            this.btnUpdateReference.UseVisualStyleBackColor = true;
            this.btnUpdateReference.Visible = false;
            this.btnUpdateReference.Click += new EventHandler(this.btnUpdateReference_Click);
            // 
            // LoadBuilderMain
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnClose;
            this.ClientSize = new Size(901, 409);
            this.Controls.Add(this.btnUpdateReference);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.lvwSteps);
            this.Controls.Add(this.splitButton1);
            this.Controls.Add(this.btnPackage);
            this.Controls.Add(this.btnDown);
            this.Controls.Add(this.btnUp);
            this.Controls.Add(this.btnRemove);
            this.Controls.Add(this.propGrid);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.txtTitle);
            this.Controls.Add(this.label1);
            this.Name = "LoadBuilderMain";
            this.Text = "Edit Project Configuration";
            this.FormClosed += new FormClosedEventHandler(this.LoadBuilderMain_FormClosed);
            this.Load += new EventHandler(this.LoadBuilderMain_Load);
            this.menuStripAdd.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Helper that renames a directory within its parent.
        /// </summary>
        public static class DirectoryExtensions
        {

            public static void RenameTo(DirectoryInfo di, string name)
            {
                if (di == null) throw new ArgumentNullException("di", "Directory info to rename cannot be null");
                if (string.IsNullOrEmpty(name)) throw new ArgumentException("New name cannot be null or blank", "name");
                // The new path is a sibling; for example, C:\Work\Files renamed to Main_Load
                // becomes C:\Work\Main_Load.
                string newName = Path.Combine(di.Parent.FullName, name);
                if (Directory.Exists(newName))
                {
                    // An existing folder with the target name is deleted with its contents so that
                    // MoveTo does not fail. Whatever it held is gone afterwards.
                    Directory.Delete(newName, true);
                }
                di.MoveTo(newName);
            }
        }
    }
}
