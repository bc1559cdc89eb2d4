using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Drawing;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

using Evraria;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;

using Common;
using JniorSupportTool.Loader;
using JniorUpdateLibrary;
using JniorUpdateLibrary.LoaderTypes;


namespace JniorSupportTool
{
	public partial class LoaderUI : UserControlWithMainMenu
	{
      /// <summary>
      /// Created by OpenProject from the chosen file, after any conversion. LoadActions opens the
      /// first file of each FTP step through it.
      /// </summary>
      private UpdateProject UpdateProject;
      /// <summary>
      /// Static, so shared by every update tab. DoUpdate waits while this many units are running;
      /// with 20 and 50 targets, the 21st waits until one of the first 20 completes.
      /// </summary>
      public static int ASYNC_JNIOR_COUNT = 20;   // number of async jniors to update at once
      public string m_ipAddress;
      /// <summary>
      /// Parallel to the root's step nodes: a checked step's node, or null where the step is
      /// unchecked. Built by PublishUpdate and read by index against _loadProps.Steps.
      /// </summary>
      private StepNode[] _actionNodes;
      private Thread thdUpdate = null;
      /// <summary>
      /// Set just before timer1 starts; timer1_Tick shows time since then on the project root.
      /// </summary>
      private DateTime updateStart;
      /// <summary>
      /// Nodes[0] is the project root, named after the title, with one child per step. Every later
      /// top-level node is one target unit: its Text is the IP address and, once started, its Tag
      /// is that unit's JniorUpdate.
      /// </summary>
      private Aga.Controls.Tree.TreeModel stepModel = new Aga.Controls.Tree.TreeModel();

      private string m_loadedProjectFileName = null;
      /// <summary>
      /// These delegates let the worker thread call SetLabelText, OnShowPrompt and OnAppendLog,
      /// which re-invoke themselves on the UI thread.
      /// </summary>
      public delegate void UpdateLabelTextHandler(Label lbl, string text);
      public delegate void ShowPrompt(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon);
      public delegate void AppendLog(String ipAddress, String text);

      /// <summary>
      /// Maps an IP address to the log TextBox on that address's tab. OnAppendLog locks it;
      /// CloseProject and PublishUpdate clear it along with the tabs.
      /// </summary>
      private Dictionary<string, TextBox> _logWindows = new Dictionary<string, TextBox>();

      /// <summary>
      /// Set by CancelUpdates and by closing, and reset to false at the start of DoUpdate. While
      /// true, SetLabelText and OnShowPrompt do nothing and DoUpdate stops waiting for a free slot.
      /// </summary>
      public bool quit = false;
      public bool m_couldNotConnect = false;
      public Dictionary<string, JniorUpdate> _jniorUpdates = new Dictionary<string, JniorUpdate>();
      private bool updating = false;
      /// <summary>
      /// A GUID-named folder under the update projects temp folder, so several update tabs never
      /// extract into the same place. The constructor only builds the path; each open deletes and
      /// recreates the folder.
      /// </summary>
      private DirectoryInfo _tempDirectory = null;

      string m_view = "standard";

      /// <summary>
      /// I added this member so we meet the prototyping of performAction in the LoadSteps classes.
      /// </summary>
      public _FtpProg ftpProg = null;
      /// <summary>
      /// Set when the user confirms a publish; DoUpdate returns at once while it is null.
      /// </summary>
      private JniorInfo[] m_selectedJniors = null;
		public LoaderUI()
		{
			InitializeComponent();

         Guid uuid = Guid.NewGuid();
         string uuidStr = uuid.ToString();
         // Only the path is prepared here; nothing is created on disk until a project is opened.
         string tempDir = Path.Combine(Constants.UPDATE_PROJECTS_TEMP_FOLDER.FullName, uuidStr);
         this._tempDirectory = new DirectoryInfo(tempDir);

         this.tvaSteps.Model = this.stepModel;
         this.ncbChecked.ValueNeeded += new EventHandler<Aga.Controls.Tree.NodeControls.NodeControlValueEventArgs>(ncbChecked_ValueNeeded);
         this.ncbChecked.ValuePushed += new EventHandler<Aga.Controls.Tree.NodeControls.NodeControlValueEventArgs>(ncbChecked_ValuePushed);
         this.ncbChecked.IsVisibleValueNeeded += new EventHandler<Aga.Controls.Tree.NodeControls.NodeControlValueEventArgs>(ncbChecked_IsVisibleValueNeeded);
         this.ncbChecked.CheckStateChanged += new EventHandler<Aga.Controls.Tree.TreePathEventArgs>(ncbChecked_CheckStateChanged);

         // All four text columns share one handler, so a step's ForeColor colours its whole row.
         this.ntbText.DrawText += new EventHandler<Aga.Controls.Tree.NodeControls.DrawEventArgs>(StepNode_DrawText);
         this.ntbStatus.DrawText += new EventHandler<Aga.Controls.Tree.NodeControls.DrawEventArgs>(StepNode_DrawText);
         this.ntbElapsed.DrawText += new EventHandler<Aga.Controls.Tree.NodeControls.DrawEventArgs>(StepNode_DrawText);
         this.ntbProgress.DrawText += new EventHandler<Aga.Controls.Tree.NodeControls.DrawEventArgs>(StepNode_DrawText);
         this.ntbText.ToolTipProvider = new ToolTipProvider();

			// Make sure the updates folder exists
         DirectoryInfo di = new DirectoryInfo(Constants.UPDATE_PROJECTS_FOLDER);
			if (!di.Exists)
				di.Create();

         this.ftpProg = new _FtpProg(this);
		}

      /****************************************************************************
       *		GetMenuStrip
       *  This function returns a context menu for the main form to use
       * ==========================================================================
       *  Parameters:
       *		None
       * 
       *  Returns:
       *		Context menu, may be null
       ***************************************************************************/
      public override ContextMenuStrip GetMenuStrip()
      {
         return this.contextMenuStrip1;
      }

      /****************************************************************************
       *		StepNode_DrawText
       *  This function sets the text color based on the step node data
       * ==========================================================================
       *  Parameters:
       *		sender - The node control drawing the text
       *		e - Draw arguments holding the node whose Tag is the StepNode
       * 
       *  Returns:
       *		None
       ***************************************************************************/
      void StepNode_DrawText(object sender, Aga.Controls.Tree.NodeControls.DrawEventArgs e)
      {
         // The Tag of a tree node is the StepNode model node; nodes without one keep the default
         // colour.
         if (e.Node.Tag != null)
         {
            StepNode node = (StepNode)e.Node.Tag;
            e.TextColor = node.ForeColor;
         }
      }

      /****************************************************************************
       *		InProgress
       *  This function returns whether or not the jniors involved in the progress
       *    are complete
       * ==========================================================================
       *  Parameters:
       *		None
       * 
       *  Returns:
       *		Whether or not an operation is still in progress
       ***************************************************************************/
      public bool InProgress
      {
         get
         {
            // True while any unit is still queued or running. CancelUpdates empties both lists,
            // which makes this false at once.
            return this._jniorsInProgress.Count > 0 || this._ipAddressesInProgress.Count > 0;
         }
      }

      /// <summary>
      /// Top-level nodes of units whose update has started and not yet completed. This list is also
      /// the lock object for itself and _ipAddressesInProgress.
      /// </summary>
      private List<StepNode> _jniorsInProgress = new List<StepNode>();
      private List<string> _ipAddressesInProgress = new List<string>();
      /// <summary>
      /// Counted in ju_RunWorkerCompleted and reset at the start of DoUpdate; cancelled units count
      /// in neither.
      /// </summary>
      private int _successful = 0;
      private int _failed = 0;
      /// <summary>
      /// One entry per failed unit, in the form "address - error message", listed in the final
      /// prompt.
      /// </summary>
      private List<string> _failedIpAddresses = new List<string>();

      private enum ViewStates
      {
         NO_PROJECT,
         OPEN_PROJECT,
         UPDATE_IN_PROGRESS
      }

      /****************************************************************************
       *		UpdateViewState
       *  This function updates the view state
       * ==========================================================================
       *  Parameters:
       *		newState - new state
       * 
       *  Returns:
       *		None
       ***************************************************************************/
      private ViewStates _viewState = ViewStates.NO_PROJECT;
      private void UpdateViewState(ViewStates newState)
      {
         // Invoke runs synchronously on the UI thread because DoUpdate calls this from its worker
         // thread. It needs the control's handle to exist.
         this.Invoke(new MethodInvoker(() =>
            {
               switch (newState)
               {
                  case ViewStates.NO_PROJECT:
                     this.tsbOpenProject.Enabled = true;
                     this.tsbCloseProject.Enabled = false;
                     this.tsbEditProject.Enabled = true;
                     this.tsbPublish.Enabled = false;
                     this.tsbCancelUpdate.Enabled = false;
                     // Expects the control to sit directly in a TabPage; the tab title is reset
                     // along with the current file label.
                     TabPage t = (TabPage)this.Parent;
                     t.Text = "Update";
                     this.tslCurrentFile.Text = "";
                     break;
                  case ViewStates.OPEN_PROJECT:
                     this.tsbOpenProject.Enabled = true;
                     this.tsbCloseProject.Enabled = true;
                     this.tsbEditProject.Enabled = true;
                     this.tsbPublish.Enabled = true;
                     this.tsbCancelUpdate.Enabled = false;
                     break;
                  case ViewStates.UPDATE_IN_PROGRESS:
                     this.tsbOpenProject.Enabled = false;
                     this.tsbCloseProject.Enabled = false;
                     this.tsbEditProject.Enabled = false;
                     this.tsbPublish.Enabled = false;
                     this.tsbCancelUpdate.Enabled = true;
                     break;
               }
            }));
      }


      /****************************************************************************
       *		CancelUpdates
       *  This function calls for cancellation on all updates
       * ==========================================================================
       *  Parameters:
       *		None
       * 
       *  Returns:
       *		None
       ***************************************************************************/
      public void CancelUpdates()
      {
         // quit is set before the lock so a DoUpdate wait loop stops waiting. CancelAsync is
         // requested on every entry, the template included. Both lists are then emptied under the
         // lock, which ends DoUpdate's queue loop and its final wait. Units finishing later still
         // report through ju_RunWorkerCompleted, where removing a node that is no longer listed
         // does nothing.
         this.cancelToolStripMenuItem.Enabled = false;
         this.quit = true;
         lock (this._jniorsInProgress)
         {
            foreach (KeyValuePair<string, JniorUpdate> kvp in this._jniorUpdates)
            {
               JniorUpdate ju = kvp.Value;
               ju.CancelAsync();
            }
            while (this._jniorsInProgress.Count > 0)
            {
               this._jniorsInProgress.RemoveAt(0);
            }
            while (this._ipAddressesInProgress.Count > 0)
            {
               this._ipAddressesInProgress.RemoveAt(0);
            }
         }
      }

      /****************************************************************************
       *		setView
       *  This function sets the view variable of the LoaderUI object.
       * ==========================================================================
       *  Parameters:
       *		view	- string that specifies what kind of view
       *				  is being used. "standard" or "wipp".
       * 
       *  Returns:
       *		None
       ***************************************************************************/
      public void setView(string view)
      {
         m_view = view;
      }

      /****************************************************************************
       *		LoadActions
       *  This function sets the zip file to be extracted and calls functions that
       *    parse them
       * ==========================================================================
       *  Parameters:
       *		Path to the zip file location
       * 
       *  Returns:
       *		None
       ***************************************************************************/
      private void LoadActions(string fileName)
      {
         // A null or empty name returns without touching the current tree. This happens when a
         // .zip held no .ldr, because ExtractUpdateProjectFiles then returns null.
         if (fileName == null || fileName.Equals(""))
            return;

			// Set path for update zip file
         this.m_loadedProjectFileName = fileName;
         FileInfo fi = new FileInfo(this.m_loadedProjectFileName);
         if (fi.Exists)
         {
            JniorUpdate ju = new JniorUpdate(IPAddress.Parse("0.0.0.0"));
            if (this._jniorUpdates.ContainsKey("0.0.0.0"))
               this._jniorUpdates["0.0.0.0"] = ju;
            else
               this._jniorUpdates.Add("0.0.0.0", ju);

				// Extract the update project file
            ju.OpenUpdate(fi.FullName);
            // Spaces in the title become underscores, matching how extraction and the .ldr copy
            // name the steps folder. For example, "My Update" gives a TEMP_FILES_FOLDER of
            // <temp>\My_Update.
            string p = ju._loadProps.Title.Replace(' ', '_');
            TabPage t = (TabPage)this.Parent;
            t.Text = "Update";
            Program.JNIOR_SUPPORT_MAIN.RenameControlMenu(t.Text);
            ju.TEMP_FOLDER = this._tempDirectory.FullName;
            ju.TEMP_FILES_FOLDER = Path.Combine(ju.TEMP_FOLDER, p);
            if (!Directory.Exists(ju.TEMP_FILES_FOLDER))
               Directory.CreateDirectory(ju.TEMP_FILES_FOLDER);

            this.Text = "JNIOR Loader - " + ju._loadProps.Title;
            // The tree is rebuilt from scratch. The root's Text is the title, which is how
            // timer1_Tick later finds it with GetStepNode.
            this.stepModel.Nodes.Clear();
            StepNode root = new StepNode(ju._loadProps.Title);
            this.stepModel.Nodes.Add(root);
            this.tvaSteps.ExpandAll();
            bool isRegistry = false;
            foreach (LoadProperty prop in ju._loadProps.Steps)
            {
               // load the steps in the tree view so we can then check them off if desired
               StepNode s = new StepNode(prop.Name);
               s.Property = prop;
               // Each step starts checked or unchecked as the project file says.
               s.Checked = prop.CheckedOnLoad;
               s.ForeColor = Color.FromArgb(0x66, 0x66, 0x66);
               root.Nodes.Add(s);
               // Check to see if they are doing registry changes and JNIOR distribution with a jnior.ini distribution step.
               if (prop is LoadRegistryProperty)
               {	// This is a complicated series of checks to see if they are doing registry changes and then overwriting the 0 bank with a jnior.ini from their zipped package.
                  // Once a registry step has been seen, the flag stays true for every later step.
                  isRegistry = true;
               }
               else if (prop is TransferZipProperty)
               {	// We want to ignore them so we can keep the isRegistry variable intact
               }
               else if (prop is LoadFtpProperty)
               {
                  LoadFtpProperty transferProp = (LoadFtpProperty)prop;

                  // Opens and closes the first file of the step through the project. A failure
                  // here, such as an empty Files list, escapes to OpenProject's catch, which
                  // reports it and closes the project.
                  Stream stream = UpdateProject.OpenStream(transferProp.Files[0]);
                  stream.Close();

                  if (transferProp.LocalFile != null)
                  {
                     string localFile = Path.Combine(ju.TEMP_FILES_FOLDER, transferProp.LocalFile);
                     // A missing local file does not stop the load; the step is marked red with a
                     // message, and the user can still uncheck it.
                     if (!File.Exists(localFile))
                     {
                        // do not delete control when a file does not exist. Rather inform the user of this fact on the FTP node
                        s.Status = transferProp.LocalFile + " is missing";
                        s.ForeColor = Color.Red;
                     }
                     // Look for recopy of jnior.ini file into the flash folder.
                     if ((transferProp.RemoteFolder != null && transferProp.RemoteFolder.Contains("flash") && transferProp.RemoteFile != null && transferProp.RemoteFile.Equals("jnior.ini")) && isRegistry)
                     {
                        MessageBox.Show(this, "There is a Transfer jnior.ini step after one or many Set Registry Key steps.  This will cause the Set Registry Steps to be overwritten.  Please contact the creator of the update project or change the order using the Edit Project Configuration link above.", "Registry Overwrite Detected", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                     }
                  }

               }
            }
         }
      }

      private void ncbChecked_ValueNeeded(object sender, Aga.Controls.Tree.NodeControls.NodeControlValueEventArgs e)
      {
         StepNode item = (StepNode)e.Node.Tag;
         e.Value = item.Checked;
      }

      private void ncbChecked_ValuePushed(object sender, Aga.Controls.Tree.NodeControls.NodeControlValueEventArgs e)
      {
         StepNode item = (StepNode)e.Node.Tag;
         // The root is the first model node, so its Index is 0; checking or clearing it pushes the
         // same state to every child step.
         item.Checked = e.Value.Equals(CheckState.Checked);
         if (item.Index == 0)
         {
            // have to switch everything else
            foreach (Aga.Controls.Tree.TreeNodeAdv subNode in e.Node.Children)
            {
               ((StepNode)subNode.Tag).Checked = e.Value.Equals(CheckState.Checked);
            }
         }
      }

      private void ncbChecked_CheckStateChanged(object sender, Aga.Controls.Tree.TreePathEventArgs e)
      {
         Aga.Controls.Tree.TreeNodeAdv node = this.tvaSteps.FindNode(e.Path);
         StepNode item = (StepNode)node.Tag;
         // Changing the root copies its state to all steps. Changing a step sets the root checked
         // if any step is checked. When every step is cleared, the root is left as it was.
         if (item == this.stepModel.Nodes[0])
         {
            // have to switch everything else
            foreach (StepNode subItem in item.Nodes)
            {
               subItem.Checked = item.Checked;
            }
         }
         else
         {
            foreach (StepNode subItem in this.stepModel.Nodes[0].Nodes)
            {
               if (subItem.Checked)
               {
                  ((StepNode)this.stepModel.Nodes[0]).Checked = true;
                  break;
               }
            }
         }
      }

      private void ncbChecked_IsVisibleValueNeeded(object sender, Aga.Controls.Tree.NodeControls.NodeControlValueEventArgs e)
      {
         if (this._jniorUpdates.ContainsKey("0.0.0.0"))
         {
            JniorUpdate ju = this._jniorUpdates["0.0.0.0"];
            // With a template loaded, a node keeps its checkbox only if it is the project root or
            // its parent is. The step nodes under each target unit lose theirs.
            if (e.Node.Tag == this.stepModel.Nodes[0])
            {
            }
            else if (e.Node.Parent != null && e.Node.Parent.Tag != this.stepModel.Nodes[0])
               e.Value = false;
            else
            {
            }
         }
      }


      /****************************************************************************
       *		GetProjectTitle
       *  This function parses the given xml file to find the project title
       * ==========================================================================
       *  Parameters:
       *		Path to the project file (xml)
       * 
       *  Returns:
       *		Title of the project
       ***************************************************************************/
      public string GetProjectTitle(string projectFile)
      {
         string title = null;
         try
         {
            XmlDocument doc = new XmlDocument();
            // With no resolver, external resources referenced by the XML are not fetched while
            // loading.
            doc.XmlResolver = null;
            doc.Load(projectFile);
            XmlElement root = doc.DocumentElement;
            XmlNodeList list = root.ChildNodes;
            // Only direct children of the document element are searched, and the first Title wins.
            // The title is its first child node's value, and null is returned when there is no
            // Title. Any error is wrapped with a message of its own.
            foreach (XmlNode node in list)
            {
               if (node.Name.Equals("Title"))
               {
                  title = node.FirstChild.Value;
                  break;
               }
            }
         }
         catch (Exception ex)
         {
            throw new Exception("Error getting project title", ex);
         }
         return title;
      }

      /****************************************************************************
       *		OpenProject
       *  This function allows the user to select a zip file with distributables
       *    and complete the loading process.
       * ==========================================================================
       *  Parameters:
       *		zipFileName - name of the zip(or ldr) file to auto-load(start) 
       *                   null if to act as if has never run
       * 
       *  Returns:
       *		None
       ***************************************************************************/
      public void OpenProject(string zipFileName)
      {
         try
         {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.InitialDirectory = Constants.UPDATE_PROJECTS_FOLDER;
            ofd.Multiselect = false;
            ofd.Filter = "JNIOR Update Package (*.zip,*.ldr) | *.zip;*.ldr";
            ofd.FileName = zipFileName;

            // Passing a file name skips the dialog; with no name, Cancel returns before anything
            // is touched.
            if (string.IsNullOrEmpty(ofd.FileName) && ofd.ShowDialog(this) == DialogResult.Cancel)
            {
               return;
            }
            if (new DirectoryInfo(this._tempDirectory.FullName).Exists)
            {
               this._tempDirectory.Delete(true);
            }
            // Refresh updates the cached Exists state after the delete, since later branches test
            // it.
            this._tempDirectory.Refresh();
            AppLog.Info("Opening Update project: " + ofd.FileName);
            // The previous project is closed before anything new loads, so a failure below leaves
            // no project open.
            this.CloseProject();
            string extractFileName = ofd.FileName;
            if (ofd.FileName.ToLower().EndsWith(".ldr"))
            {
               FileInfo file = new FileInfo(ofd.FileName);
               string projTitle = this.GetProjectTitle(file.FullName);
               // Conversion is offered only when a folder named after the project title sits
               // beside the .ldr. Answering No keeps loading the .ldr.
               if (Directory.Exists(Path.Combine(file.Directory.FullName, projTitle)))
               {
                  string msg = "Would you like to convert the old update project to a zipped update project?\r\n\r\nSelecting YES will combine your .ldr file and the associated folder and make one zip containing all the nessesary files and steps for the update.  The next time you will need to select the zip file to open the project.\r\n\r\nIf you say no, you will continue to select the LDR file to open the project.";
                  DialogResult dr = MessageBox.Show(this, msg, "Convert project?", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                  if (dr == DialogResult.Yes)
                  {
                     // create zip
                     string zipFile = Path.Combine(file.Directory.FullName, projTitle + ".zip");
                     if (File.Exists(zipFile))
                     {
                        dr = MessageBox.Show(this, "The " + zipFile + " already exists.  Would you like to overwrite it?", "Overwrite?", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        // Declining to overwrite ends the whole open; the previous project has
                        // already been closed.
                        if (dr == DialogResult.No)
                           return;
                     }
                     // The .ldr and its folder are moved into "Converted Projects\<title>". That
                     // folder is then zipped into <title>.zip beside where the .ldr was, with the
                     // .ldr at the zip's top level and the steps folder under its own name.
                     DirectoryInfo converted = new DirectoryInfo(Path.Combine(Constants.UPDATE_PROJECTS_FOLDER, "Converted Projects"));
                     converted = new DirectoryInfo(Path.Combine(converted.FullName, projTitle));
                     if (!converted.Exists)
                        converted.Create();
                     // Move old ldr and folder
                     File.Move(file.FullName, Path.Combine(converted.FullName, file.Name));
                     Directory.Move(Path.Combine(file.Directory.FullName, projTitle), Path.Combine(converted.FullName, projTitle));

                     using (FileStream fsOut = File.Create(zipFile))
                     {
                        using (ZipOutputStream zipStream = new ZipOutputStream(fsOut))
                        {
                           // The offset strips the converted folder's path and its trailing
                           // separator from each entry name.
                           int folderOffset = converted.FullName.Length + (converted.FullName.EndsWith("\\") ? 0 : 1);
                           CompressFolder(converted.FullName, zipStream, folderOffset);
                           // change fileName
                           ofd.FileName = zipFile;
                        }
                     }
                  }
               }
            }


            // Load the Update project
            this.UpdateProject = new JniorSupportTool.Loader.UpdateProject(ofd.FileName);

            if (ofd.FileName.ToLower().EndsWith(".zip"))
            {
               // Extraction returns the path of the .ldr taken out of the zip, and LoadActions
               // reads the steps from that copy.
               extractFileName = ExtractUpdateProjectFiles(ofd.FileName);
               FileInfo file = new FileInfo(ofd.FileName);
               TabPage t = (TabPage)this.Parent;
               t.Text = "Update";
               Program.JNIOR_SUPPORT_MAIN.RenameControlMenu(t.Text);
               this.tslCurrentFile.Text = file.FullName;
            }
            else if (ofd.FileName.ToLower().EndsWith(".ldr"))
            {
               // For a plain .ldr, the file and its steps folder are copied into a fresh temp
               // folder. The folder's spaces become underscores to match TEMP_FILES_FOLDER; the
               // original .ldr path is what LoadActions reads.
               if (this._tempDirectory.Exists)
               {
                  this._tempDirectory.Delete(true);
               }
               Directory.CreateDirectory(this._tempDirectory.FullName);
               FileInfo fiLdr = new FileInfo(ofd.FileName);
               fiLdr.CopyTo(Path.Combine(this._tempDirectory.FullName, fiLdr.Name));
               string projectTitle = GetProjectTitle(fiLdr.FullName);
               string projectStepsFolder = Path.Combine(fiLdr.DirectoryName, projectTitle);
               string projectTempFolder = Path.Combine(this._tempDirectory.FullName, projectTitle.Replace(" ", "_"));
               DirectoryCopy(projectStepsFolder, projectTempFolder, true);
               TabPage t = (TabPage)this.Parent;
               t.Text = "Update";
               Program.JNIOR_SUPPORT_MAIN.RenameControlMenu(t.Text);
               this.tslCurrentFile.Text = fiLdr.FullName;
            }

            LoadActions(extractFileName);
            this.UpdateViewState(ViewStates.OPEN_PROJECT);
            this.editProjectToolStripMenuItem.Enabled = true;
            this.closeProjectToolStripMenuItem.Enabled = true;
            this.publishUpdateToolStripMenuItem.Enabled = true;
            this.cancelToolStripMenuItem.Enabled = true;
         }
         catch (Exception ex)
         {
            AppLog.Error("Unable to open the selected project", ex);
            MessageBox.Show(this, "Unable to open the selected project: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            this.CloseProject();
         }
      }

      /// <summary>
      /// Recurses through subfolders, writing the files of each folder before its subfolders; empty
      /// folders produce no entries. For example, with base "C:\P\Conv" the offset is 10, so
      /// "C:\P\Conv\a\b.txt" becomes "a\b.txt" and CleanName turns it into "a/b.txt".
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
            newEntry.DateTime = fi.LastWriteTime; // Note the zip format stores 2 second granularity
            // The size is set on the entry before its data is written.
            newEntry.Size = fi.Length;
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

      private static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
      {
         try
         {
            // Get the subdirectories for the specified directory.
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);
            // When the source is missing, the last path segment is retried with spaces turned into
            // underscores, and the destination is renamed the same way. For example, "C:\U\My
            // Project" is retried as "C:\U\My_Project". Only if that is missing too is
            // DirectoryNotFoundException thrown.
            if (!dir.Exists)
            {
               dir = new DirectoryInfo(Path.Combine(dir.Parent.FullName, dir.Name.Replace(' ', '_')));
               DirectoryInfo dest = new DirectoryInfo(destDirName);
               dest = new DirectoryInfo(Path.Combine(dest.Parent.FullName, dest.Name.Replace(' ', '_')));
               destDirName = dest.FullName;
               // Throw an exception whether source doesn't exist.  
               if (!dir.Exists)
                  throw new DirectoryNotFoundException(
                      "Source directory does not exist or could not be found: " + sourceDirName);
            }

            DirectoryInfo[] dirs = dir.GetDirectories();
            // If the destination directory doesn't exist, create it. 
            if (!Directory.Exists(destDirName))
            {
               Directory.CreateDirectory(destDirName);
            }

            // Get the files in the directory and copy them to the new location.
            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
               string temppath = Path.Combine(destDirName, file.Name);
               // Existing files are not overwritten; an existing target throws, and the error is
               // wrapped like every error here.
               file.CopyTo(temppath, false);
            }

            // If copying subdirectories, copy them and their contents to new location. 
            if (copySubDirs)
            {
               foreach (DirectoryInfo subdir in dirs)
               {
                  string temppath = Path.Combine(destDirName, subdir.Name);
                  // Each nested call wraps its own errors, so a failure deep in the tree comes out
                  // wrapped once per level.
                  DirectoryCopy(subdir.FullName, temppath, copySubDirs);
               }
            }
         }
         catch (Exception ex)
         {
            throw new Exception("Unable to copy the directory: " + sourceDirName, ex);
         }
      }

      private string ExtractUpdateProjectFiles(string updateProjectFile)
      {
         string ldr = null;
         FileInfo fi = new FileInfo(updateProjectFile);

			// Make sure the temp extraction directory doesn't already exist
         if (this._tempDirectory.Exists)
         {
            // If the first delete fails with an IOException, it is retried once after one second;
            // a second failure escapes.
            try
            {
               this._tempDirectory.Delete(true);
            }
            catch (System.IO.IOException)
            {
               Thread.Sleep(1000);
               this._tempDirectory.Delete(true);
            }
         }
         this._tempDirectory.Create();

         using (ZipFile zip = new ZipFile(fi.FullName))
         {
				// iterate through the files in the update project zip
				foreach (ZipEntry ze in zip)
            {
					if( !ze.IsFile )
					{	// This is for OSX where it will not create a Directory if the content doesn't come before it.
						// Directory entries are created with spaces in their path turned into
						// underscores, resolved through GetExtractionPath.
						Directory.CreateDirectory(GetExtractionPath(ze.Name.Replace(" ", "_")));
					}
					else
					{
						byte[] buffer = new byte[2048];
						// Every .ldr entry is written flat into the temp root under its file name
						// alone, and its path is returned. If the zip holds several, the last one
						// wins; if it holds none, null is returned.
						string entryPath = Path.Combine(this._tempDirectory.FullName, Path.GetFileName(ze.Name));
						if (ze.Name.EndsWith(".ldr"))
						{
							ldr = entryPath;
						}
						else
						{
							// Other files keep their file name, but spaces in the folder part
							// become underscores. For example, "My Project/data file.bin" lands at
							// <temp>\My_Project\data file.bin, which is the TEMP_FILES_FOLDER that
							// LoadActions sets.
							entryPath = GetExtractionPath(Path.GetDirectoryName(ze.Name).Replace(" ", "_"));
							if (!Directory.Exists(entryPath))
								Directory.CreateDirectory(entryPath);
							entryPath = Path.Combine(entryPath, Path.GetFileName(ze.Name));

						}

						// Do the actual extraction here
						try
						{
							using (Stream sIn = zip.GetInputStream(ze))
							{
								using (FileStream fsOut = new FileStream(entryPath, FileMode.Create, FileAccess.Write))
								{
									StreamUtils.Copy(sIn, fsOut, buffer);
								}
							}
						}
						catch (Exception ex)
						{
							// The failing path is logged before the exception goes back to
							// OpenProject's catch.
							AppLog.Error("Error extracting " + entryPath + " from " + fi.FullName);
							throw ex;
						}
					}
            }
         }

         return ldr;
      }

      private string GetExtractionPath(string relativePath)
      {
         // Resolves the relative path against the temp folder and rejects any result outside it,
         // comparing without case. The trailing separator is needed so that "C:\T\abc2" does not
         // pass as inside "C:\T\abc". For example, "../x" throws IOException, while a path that
         // resolves to the folder itself is allowed by the second test.
         string basePath = Path.GetFullPath(this._tempDirectory.FullName);
         if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            basePath += Path.DirectorySeparatorChar;
         string fullPath = Path.GetFullPath(Path.Combine(basePath, relativePath));
         if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase)
            && !fullPath.Equals(basePath.TrimEnd(Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase))
         {
            throw new IOException("Zip entry is outside of the extraction folder: " + relativePath);
         }
         return fullPath;
      }


      /****************************************************************************
       *		CloseProject
       *  This function is the counterpart to the open project function. It will
       *    clear the loaded project, reset the step tree view and hide the panels
       * ==========================================================================
       *  Parameters:
       *		None
       * 
       *  Returns:
       *		None
       ***************************************************************************/
      private void CloseProject()
      {
         // The temp folder is not deleted here; the next open deletes it.
         this.m_loadedProjectFileName = null;
         this._jniorUpdates.Clear();
         this.stepModel.Nodes.Clear();
         this.cancelToolStripMenuItem.Enabled = false;
         // remove tab pages
         this.tabControl1.TabPages.Clear();

         this._logWindows.Clear();

         FormUtils.SetControlText(this, this.lblCurrentProject, "NONE");
         UpdateViewState(ViewStates.NO_PROJECT);
      }

      
      /****************************************************************************
       *		EditProject
       *  This function brings up the loader builder so that the user may modify
       *    the project
       * ==========================================================================
       *  Parameters:
       *		None
       * 
       *  Returns:
       *		None
       ***************************************************************************/
      private void EditProject()
      {
         Boolean testload = true;
         Evraria.AppLog.Info("Edit project: " + this.tslCurrentFile.Text);
         if (testload)
         {
            Evraria.AppLog.Info("_jniorUpdates.ContainsKey(\"0.0.0.0\"): " + _jniorUpdates.ContainsKey("0.0.0.0").ToString());
            LoadBuilderMain lbm;
            // With a project open, the builder works on the extracted temp folder and the
            // template. ProjectPath is the folder of the file shown in the status bar.
            if (_jniorUpdates.ContainsKey("0.0.0.0"))
            {
               lbm = new LoadBuilderMain(this._tempDirectory, _jniorUpdates["0.0.0.0"]);
               FileInfo f = new FileInfo(tslCurrentFile.Text);
               lbm.ProjectPath = f.Directory.FullName;
            }
            else
            {
               lbm = new LoadBuilderMain(this._tempDirectory);
               lbm.JniorUpdate.Information += new Delegates.InformationHandler(JniorUpdate_Information);
               // With no project, the builder starts from an empty temp folder.
               if (Directory.Exists(this._tempDirectory.FullName))
                  Directory.Delete(this._tempDirectory.FullName, true);
            }

            DialogResult d = lbm.ShowDialog(this);
            if (d == DialogResult.OK)
            {
               // On OK the builder's saved file is reopened in full. On any other result,
               // LoadActions rebuilds the tree from the extracted .ldr, which does nothing when no
               // project is loaded.
               OpenProject(lbm.FileName);
            }
            else
               LoadActions(this.m_loadedProjectFileName);
         }
      }
      void JniorUpdate_Information(object sender, JniorUpdateLibrary.InformationEventArgs args)
      {
         MessageBox.Show(args._message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }

      /****************************************************************************
       *		PublishUpdate
       *  This function shows a list of jniors that the user may choose from to
       *		start an update on.
       * ==========================================================================
       *  Parameters:
       *		None
       * 
       *  Returns:
       *		None
       ***************************************************************************/
      private void PublishUpdate()
      {
         this.tabControl1.TabPages.Clear();
         this._logWindows.Clear();
         if (this._jniorUpdates["0.0.0.0"]._loadProps == null)
            return;

         JniorSelection js = new JniorSelection();
         js.MultiSelect = true;

         if (DialogResult.Cancel == js.ShowDialog(this))
            return;

         StringBuilder sb = new StringBuilder();
         foreach (JniorInfo ji in js.SelectedJniors)
         {
            if (sb.Length != 0)
               sb.AppendLine(",");
            sb.Append("   " + ji);
         }

         DialogResult confirm = MessageBox.Show(this, "Are you sure you want to update the following JNIORs:\r\n\r\n" + sb.ToString() + "?", "Are you sure?", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

         if (confirm == DialogResult.No)
         {
            AppLog.Info("User said NO to the publish confirmation");
         }
         else
         {
            AppLog.Info("User publishing update to " + sb.ToString());
            m_selectedJniors = js.SelectedJniors;
            // Removes the target nodes of the previous publish, keeping only the project root.
            while (this.stepModel.Nodes.Count > 1)
            {
               Aga.Controls.Tree.Node rem = this.stepModel.Nodes[1];
               this.stepModel.Nodes.Remove(rem);
            }
            Aga.Controls.Tree.Node actionRoot = this.stepModel.Nodes[0];
            // One slot per step node, relying on LoadActions having made exactly one node per step
            // in _loadProps.Steps.
            this._actionNodes = new StepNode[actionRoot.Nodes.Count];

            int stepIndex = 0;
            foreach (StepNode item in actionRoot.Nodes)
            {
               if (item.Checked)
                  this._actionNodes[stepIndex] = item;
               else
                  this._actionNodes[stepIndex] = null;
               stepIndex++;
            }

            Version requestedOsVersion = null;
            bool catchAllOsDowngrade = false;

            // Every target's node is added before any steps, so GetStepNode below can find it by
            // address.
            foreach (JniorInfo ji in this.m_selectedJniors)
            {
               StepNode rot = new StepNode(ji.IPAddress);
               rot.Status = "Not Started";
               this.stepModel.Nodes.Add(rot);
            }
            try
            {
               foreach (JniorInfo ji in this.m_selectedJniors)
               {
                  // Each target gets a copy of only the checked steps. A step left out here is
                  // also refused later by jniorUpdate_GetShouldPerformStep.
                  for (int i = 0; i < this._jniorUpdates["0.0.0.0"]._loadProps.Steps.Count; i++)
                  {
                     if (this._actionNodes[i] != null)
                     {
                        LoadProperty prop = this._jniorUpdates["0.0.0.0"]._loadProps.Steps[i];

                        if (ji.IPAddress != null)
                        {
                           if(prop is UpdateJniorOSProperty)
                           {
                              try
                              {
                                 Version foundOsVersion = new Version(ji.OSVersion);
                                 string requestedOsVersionText = ((UpdateJniorOSProperty)prop).Version;
                                 if (!String.IsNullOrEmpty(requestedOsVersionText))
                                 {
                                    requestedOsVersion = new Version(requestedOsVersionText);
                                    // Prompts when the unit's OS is newer than the requested one,
                                    // for example 1.8 against 1.6. No leaves out the OS step for
                                    // this unit only. Cancel returns before the worker starts,
                                    // leaving the target nodes already added. An unparsable
                                    // version is swallowed, and the step is added without a
                                    // prompt.
                                    if (foundOsVersion.CompareTo(requestedOsVersion) > 0 && !catchAllOsDowngrade)
                                    {
                                       // This dialog messes up the controls on some platforms.
                                       this.tvaSteps.Invalidate();
                                       Application.DoEvents();

                                       DialogResult dr = MessageBox.Show(this, "WARNING: You are going to change the JNIOR OS to an older version.  This may affect the operation of your JNIOR.  Please make sure you want to do this.\r\n\r\nPress No to skip the Operating System Step\r\nPress Cancel to abort the entire Update", "Are you sure you wish to downgrade the operating system?", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);
                                       if (dr == DialogResult.No)
                                          continue;
                                       else if (dr == DialogResult.Cancel)
                                          return;
                                    }
                                 }
                              }
                              catch(Exception){}
                           }
                        }
                        StepNode step = new StepNode(prop.Name);
                        StepNode rot = GetStepNode(ji.IPAddress);
                        rot.Status = "Not Started";
                        step.Property = prop;
                        rot.Nodes.Add(step);
                        step.ForeColor = Color.FromArgb(0x66, 0x66, 0x66);
                     }
                  }
               }
            }
            catch (Exception e)
            {
               // A failure while building the per-unit steps aborts the publish before anything
               // runs.
               MessageBox.Show(this, ExceptionDetail.GetInfo(e), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
               return;
            }

            // Targets are queued in the order they were selected; DoUpdate takes them from the
            // front.
            this._ipAddressesInProgress.Clear();
            foreach (JniorInfo ji in this.m_selectedJniors)
            {
               this._ipAddressesInProgress.Add(ji.IPAddress);
            }
            this.updateStart = DateTime.Now;
            this.timer1.Start();

            this.updating = true;
            // The update runs on its own thread so the UI stays responsive.
            this.thdUpdate = new Thread(DoUpdate);
            this.thdUpdate.Name = "UpdateJNIOR";
            this.thdUpdate.Start();
         }
      }

      public void SetLabelText(Label lbl, string text)
      {
         // After a cancel or close, label updates are dropped. Otherwise the call is marshalled
         // synchronously onto the UI thread.
         if (quit)
            return;
         if (this.InvokeRequired)
            this.Invoke(new UpdateLabelTextHandler(SetLabelText), new object[] { lbl, text });
         else
            lbl.Text = text;
      }

      public delegate bool OnPromptLoginHandler();
      private delegate bool PromptLoginHandler(string ipAddress);

      public void OnShowPrompt(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
      {
         // Suppressed once quit is set, and skipped if the control is disposed. Invoke makes the
         // calling thread wait until the box is dismissed.
         if (quit)
            return;
         if (this.InvokeRequired)
            this.Invoke(new ShowPrompt(OnShowPrompt), new object[] { text, caption, buttons, icon });
         else
         {
            if (!this.IsDisposed)
            {
               MessageBox.Show(this, text, caption, buttons, icon);
            }
         }
      }
      /// <summary>
      /// Not gated by quit, so log lines still arrive after a cancel. Each address gets its own tab
      /// on its first line; the tab is inserted first in the tab control, and its first line is the
      /// tool's version.
      /// </summary>
      public void OnAppendLog(string ipAddress, string text)
      {
         //see if a tab exists for the ip address
         if (this.InvokeRequired)
         {
            this.Invoke(new AppendLog(OnAppendLog), new object[] { ipAddress, text });
         }
         else
         {
            TextBox t = null;
            lock (this._logWindows)
            {
               if (this._logWindows.ContainsKey(ipAddress))
                  t = this._logWindows[ipAddress];
               if (t == null)
               {
                  t = new TextBox();
                  t.Dock = DockStyle.Fill;
                  t.Multiline = true;
                  t.ScrollBars = ScrollBars.Both;
                  t.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                  TabPage p = new TabPage(ipAddress);
                  p.Controls.Add(t);
                  this.tabControl1.TabPages.Insert(0, p);
                  this._logWindows.Add(ipAddress, t);
                  Version assemblyVersion = new Version(System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());
                  t.AppendText("Support Tool Version: " + assemblyVersion.ToString() + "\r\n");
               }
            }
            // odd text-chars jailbreak the console control. Prevent that now.
            if (t != null && !t.IsDisposed)
            {
               // Characters below space other than CR, LF and tab become '?'. For example, a bell
               // character "\x07" in a message is logged as "?".
               char[] tb = text.ToCharArray();
               for (int i = 0; i < tb.Length; i++)
               {
                  char c = tb[i];
                  if (' ' > c && '\r' != c && '\n' != c && '\t' != c)
                  {
                     tb[i] = '?';
                  }
               }
               text = new string(tb);

               t.AppendText(text + "\r\n");
            }
         }
      }

      /****************************************************************************
       *		GetPropByToString
       *  This function returns the LoadProperty that holds the toString method
       *    equal to the given string
       * ==========================================================================
       *  Parameters:
       *		text - the toString to find
       * 
       *  Returns:
       *		LoadProperty object
       ***************************************************************************/
      private LoadProperty GetPropByToString(string text)
      {
         // Matches on Name exactly, case-sensitive; the first match wins, and null is returned
         // when nothing matches.
         foreach (LoadProperty property in this._jniorUpdates["0.0.0.0"]._loadProps.Steps)
         {
            if (property.Name.Equals(text))
            {
               return property;
            }
         }
         return null;
      }
      #region NOT USED
      public void onDebugUpdate(string text)
      {
         System.Console.Write(text);
      }

      #endregion


      /****************************************************************************
       *		DoUpdate
       *  This function starts the update process for the steps
       * ==========================================================================
       *  Parameters:
       *		None
       * 
       *  Returns:
       *		None
       ***************************************************************************/
      private void DoUpdate()
      {
         // Reset the counters
         this._successful = this._failed = 0;
         // quit is reset here, so a cancel from a previous run does not stop this one.
         this.quit = false;
         this._failedIpAddresses.Clear();

         Console.WriteLine(m_selectedJniors);
         if (m_selectedJniors == null)
            return;

         UpdateViewState(ViewStates.UPDATE_IN_PROGRESS);
         
         string currentFirmware = null;
         string requestedFirmware = null;
         while (this._ipAddressesInProgress.Count > 0)
         {
            // Async upload to multiple jniors. ASYNC_JNIOR_COUNT controls how many run at once.
            while ((!this.quit) && this._jniorsInProgress.Count >= ASYNC_JNIOR_COUNT)
            {
               System.Threading.Thread.Sleep(100);
            }
            string ipAddress;
            JniorUpdate ju;
            lock (this._jniorsInProgress)
            {
               // The queue is checked again under the lock because CancelUpdates may have emptied
               // it during the wait.
               if (this._ipAddressesInProgress.Count == 0)
               {
                  break;
               }
               ipAddress = this._ipAddressesInProgress[0];
               this._ipAddressesInProgress.RemoveAt(0);
               ju = new JniorUpdate(IPAddress.Parse(ipAddress));
               // Every unit shares the template's temp folders, so the project is extracted only
               // once for all targets.
               ju.TEMP_FOLDER = this._jniorUpdates["0.0.0.0"].TEMP_FOLDER;
               ju.TEMP_FILES_FOLDER = this._jniorUpdates["0.0.0.0"].TEMP_FILES_FOLDER;
               if (this._jniorUpdates.ContainsKey(ipAddress))
                  this._jniorUpdates[ipAddress] = ju;
               else
                  this._jniorUpdates.Add(ipAddress, ju);
               ju.FileComparison = true;
               // Stored credentials for a known unit are used up front; otherwise
               // RequestCredentials prompts when the update asks for them.
               JniorInfo jniorInfo = JniorCollection.GetByIpAddress(ipAddress);
               if (jniorInfo != null)
               {
                  ju.Credentials = new NetworkCredential(jniorInfo.UserName, jniorInfo.Password);
               }
               ju.ProgressChanged += new ProgressChangedEventHandler(ju_ProgressChanged);
               ju.RunWorkerCompleted += new RunWorkerCompletedEventHandler(ju_RunWorkerCompleted);
               ju.RequestCredentials += new JniorUpdateLibrary.JniorUpdate.RequestCredentialsHandler(ju_RequestCredentials);
               ju.Information += new JniorUpdateLibrary.Delegates.InformationHandler(ju_Info);
               foreach (Aga.Controls.Tree.Node n in this.stepModel.Nodes)
               {
                  if (n.Text.Equals(ipAddress))
                  {
                     // The unit's node gets its JniorUpdate as Tag and counts as in progress. If
                     // no node's text matches the address, nothing is added, and this unit does
                     // not count toward the limit.
                     n.Tag = ju;
                     this._jniorsInProgress.Add((StepNode)n);
                     break;
                  }
               }
            }
            // Start the update for this JNIOR.
            try
            {
               FormUtils.SetControlText(this, lblCurrentJnior, "Current JNIOR: " + ipAddress);
               ju.GetShouldPerformStep += new JniorUpdate.GetShouldPerformStepHandler(jniorUpdate_GetShouldPerformStep);
               // Runs against the .ldr path that LoadActions recorded. The slot is freed only when
               // ju_RunWorkerCompleted removes the node.
               ju.Update(this.m_loadedProjectFileName);
            }
            catch (Exception e)
            {
               this.Invoke(new MethodInvoker(() =>
               {
                  MessageBox.Show(this, ExceptionDetail.GetInfo(e), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
               }));
               // An exception starting one unit shows an error, empties both lists and starts no
               // further units; units already running still report through their completion
               // events.
               lock (this._jniorsInProgress)
               {
                  this._jniorsInProgress.Clear();
                  this._ipAddressesInProgress.Clear();
               }
               break;
            }
         }
         // Waits in 10 ms steps until every running unit has completed or CancelUpdates has
         // cleared the list.
         while (this._jniorsInProgress.Count > 0)
         {
            System.Threading.Thread.Sleep(10);
         }
         this.timer1.Stop();

         // One last tick writes the final counts onto the project root after the timer stops.
         this.timer1_Tick(this, new EventArgs());
         UpdateViewState(ViewStates.OPEN_PROJECT);
         FormUtils.SetControlText(this, lblCurrentJnior, "Current JNIOR : ");
      }

      /// <summary>
      /// Determines whether the given step should be performed for the JNIOR.
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="prop"></param>
      /// <returns></returns>
      bool jniorUpdate_GetShouldPerformStep(object sender, LoadProperty prop)
      {
         // Answers per step for one unit: true only if a step with the same name sits under that
         // unit's node and is not marked SkipStep. Unchecked steps and declined OS steps were
         // never added there, so they get false. With duplicate step names, the first match
         // decides.
         JniorUpdate ju = (JniorUpdate)sender;
         StepNode rot = GetStepNode(ju.IPAddress.ToString());
         if (rot == null)
             return false;
            // Search through all steps for this step.
         foreach(StepNode step in rot.Nodes)
         {
            if (step.Property.Name == prop.Name)
               return !step.Property.SkipStep;
         }
         return false;
      }

      void ju_Info(object sender, JniorUpdateLibrary.InformationEventArgs e)
      {
         JniorUpdate ju = (JniorUpdate)sender;
         if (!this.IsDisposed)
         {
            StepNode properJucNode = GetStepNode(ju.IPAddress.ToString());
            StepNode shouldBeProperJucNode = null;
            foreach (Aga.Controls.Tree.Node n in this.stepModel.Nodes)
            {
               if (n.Text.Equals(ju.IPAddress.ToString()))
               {
                  shouldBeProperJucNode = (StepNode)n;
                  break;
               }
            }
            if (shouldBeProperJucNode != null)
            {
               // Verbose messages are neither shown in the tree nor logged. Other messages set the
               // unit's status to "step - message", set the current step's status, and go to the
               // unit's log tab.
               if (e.Level != SourceLevels.Verbose)
               {
                  StepNode gonnaBe = GetLoadPropertyNode(ju.IPAddress.ToString(), ju.CurrentProperty);
                  if (gonnaBe != null)
                  {
                     shouldBeProperJucNode.Status = gonnaBe.Text + " - " + e.Message;
                     gonnaBe.Status = e.Message;

                     StepNode detailInfo = new StepNode("...");
                     detailInfo.Text = "";
                     detailInfo.Status = e.Message;
                     detailInfo.Tag = properJucNode.Tag;
                     TimeSpan ts = DateTime.Now.Subtract(ju.UpdateStartTime);

                     detailInfo.Elapsed = String.Format("{0:D2}:{1:D2}", ts.Minutes, ts.Seconds);
                  }
               }
            }
            if (e.Level != SourceLevels.Verbose)
            {
               OnAppendLog(ju.IPAddress.ToString(), DateTime.Now.ToString() + "   " + ju.IPAddress.ToString() + "   " + e.Message);
            }
         }
      }

      private bool ju_RequestCredentials(object sender)
      {
         JniorUpdate ju = (JniorUpdate)sender;
         // On OK the new credentials are set for both the update and its Telnet session and true
         // is returned; on cancel, false.
         LoginDialog ld = new LoginDialog(ju.IPAddress.ToString());
         if (ld.ShowDialog() == DialogResult.OK)
         {
            ju.Credentials = new NetworkCredential(ld.UserName, ld.Password);
            ju.Telnet.Credentials = ju.Credentials;
            return true;
         }
         else
            return false;
      }

      private void ju_ProgressChanged(object sender, ProgressChangedEventArgs e)
      {
         // Invoke onto the UI thread when needed.
         if (!this.IsDisposed)
         {
            // Marshals onto the UI thread, then shows the percentage as the unit's status. This
            // happens only while the unit is still in progress, so a late report cannot overwrite
            // a finished or cancelled status.
            if (this.InvokeRequired)
            {
               this.Invoke(new ProgressChangedEventHandler(ju_ProgressChanged), new object[] { sender, e });
            }
            else
            {
               JniorUpdate ju = (JniorUpdate)sender;
               StepNode n = GetStepNode(ju.IPAddress.ToString());
               AppLog.Debug("ProgressChanged StepNode for " + ju.IPAddress.ToString() + " is " + n);
               if (n != null && this._jniorsInProgress.Contains(n))
                  n.Status = e.ProgressPercentage.ToString();
            }
         }
      }

      private StepNode GetLoadPropertyNode(LoadProperty prop)
      {
         foreach (StepNode n in this.stepModel.Nodes[0].Nodes)
         {
            if (n.Property.Name.Equals(prop.Name))
               return n;
         }
         return null;
      }

      /// <summary>
      /// Finds a step under one unit's node by step name; a null property gives null.
      /// </summary>
      private StepNode GetLoadPropertyNode(string ipAddress, LoadProperty prop)
      {
         StepNode ipNode = GetStepNode(ipAddress);
         if (prop != null)
         {
            foreach (StepNode n in ipNode.Nodes)
            {
               if (n.Property.Name.Equals(prop.Name))
                  return n;
            }
         }
         return null;
      }

      /// <summary>
      /// Returns the first top-level node whose Text equals the string. It is used with IP
      /// addresses for units and with the project title for the root.
      /// </summary>
      private StepNode GetStepNode(string ipaddress)
      {
         StepNode no = null;
         foreach (Aga.Controls.Tree.Node n in this.stepModel.Nodes)
         {
            if (n.Text.Equals(ipaddress.ToString()))
            {
               no = (StepNode)n;
               break;
            }
         }
         return no;
      }

      

      private void ju_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
      {
         bool isCompleted = false;
         //The BackgroundWork class calls this event when it is completed (start-up or stop asynchronously), when exceptions or errors are thrown in the background, and when the thread progresses.
         // Lets only do this stuff if the parent is still alive.
         if (!this.IsDisposed)
         {
            // Marshals onto the UI thread, so the counters and lists below are changed only there.
            if (this.InvokeRequired)
            {
               this.Invoke(new RunWorkerCompletedEventHandler(ju_RunWorkerCompleted), new object[] { sender, e });
            }
            else
            {
               try
               {
                  //If an error is thrown we need to catch the exception so that the user is decently formed about what happens.
                  JniorUpdate ju = (JniorUpdate)sender;
                  StepNode n = GetStepNode(ju.IPAddress.ToString());
                  AppLog.Debug("RunWorkerCompleted StepNode for " + ju.IPAddress.ToString() + " is " + n);
                  // No error and not cancelled means success: green and counted. Cancelled means
                  // grey and counted nowhere. Any error means red, counted as failed and recorded
                  // with its message.
                  if (e.Error == null)
                  {

                     if (!e.Cancelled)
                     {
                        isCompleted = true;
                        OnAppendLog(ju.IPAddress.ToString(), DateTime.Now.ToString() + "   Update Complete" + Environment.NewLine);
                        if (n != null)
                        {
                           n.Status = "Update Complete";
                           n.ForeColor = Color.Green;
                        }
                        this._successful++;
                     }
                     else
                     {
                        OnAppendLog(ju.IPAddress.ToString(), DateTime.Now.ToString() + "   Update Cancelled" + Environment.NewLine);
                        if (n != null)
                        {
                           n.Status = "Update Cancelled";
                           n.ForeColor = Color.DarkGray;
                        }
                     }
                  }
                  else
                  {
                     this._failedIpAddresses.Add(ju.IPAddress.ToString() + " - " + e.Error.Message);
                     OnAppendLog(ju.IPAddress.ToString(), DateTime.Now.ToString() + "   " + e.Error.Message + Environment.NewLine);
                     if (n != null)
                        n.ForeColor = Color.Red;
                     this._failed++;
                  }
                  if (n != null)
                  {
                     // Removing the node frees a slot for DoUpdate's wait loop and lets its final
                     // wait end.
                     lock (this._jniorsInProgress)
                     {
                        this._jniorsInProgress.Remove(n);
                     }
                  }
                  Evraria.AppLog.Info("_ipAddressesInProgress.Count: " + this._ipAddressesInProgress.Count + ", _jniorsInProgress.Count: " + this._jniorsInProgress.Count);
                  // When nothing is queued or running, the summary is shown. Success, with a
                  // sound, needs no failures and the last unit to have completed rather than been
                  // cancelled; otherwise the failure prompt lists _failedIpAddresses. After a
                  // cancel, OnShowPrompt shows nothing.
                  if (this._ipAddressesInProgress.Count == 0 && this._jniorsInProgress.Count == 0)
                  {
                     if (this._failedIpAddresses.Count == 0 & isCompleted)
                     {
                        System.Media.SoundPlayer sp = new System.Media.SoundPlayer(global::JniorSupportTool.Properties.Resources.update_complete);
                        try
                        {
                           sp.Play();
                        }
                        catch (Exception)
                        {
                           AppLog.Error("Error playing update complete");
                        }

                        OnShowPrompt("All Update(s) Successful!", "Update(s) Successful", MessageBoxButtons.OK, MessageBoxIcon.Information);
                     }
                     else
                     {
                        string failedIPs = string.Empty;
                        foreach (string str in this._failedIpAddresses)
                        {
                           if (!failedIPs.Equals(string.Empty))
                           {
                              failedIPs += ",\r\n";
                           }
                           failedIPs += str;
                        }
                        OnShowPrompt("The Following Update(s) Failed!\r\n\r\n" + failedIPs, "Updates Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                     }
                  }
               }
               catch (Exception ex)
               {
                  AppLog.Error(ex);
               }
            }
         }
      }

      private void Form1_FormClosing(object sender, FormClosingEventArgs e)
      {
         // Setting quit silences prompts and label updates and ends DoUpdate's slot wait.
         this.quit = true;
      }

		/// <summary>
		/// Updaets the Elapsed time and calculates the Progress per Jnior (for threaded more than one update)
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void timer1_Tick( object sender, EventArgs e )
		{
			lock (this._jniorsInProgress)
			{
				DateTime dtNow = DateTime.Now;
				// The root is found by the project title, matching the node LoadActions created.
				StepNode n = GetStepNode( this._jniorUpdates[ "0.0.0.0" ]._loadProps.Title );
				TimeSpan ts = dtNow.Subtract( this.updateStart );
				n.Status = "Updating: " + (this._ipAddressesInProgress.Count + this._jniorsInProgress.Count) + "     Successful: " + this._successful + "     Failed: " + this._failed;
				// Minutes and Seconds are TimeSpan components, so the display wraps each hour; 65
				// minutes shows as "05:00".
				n.Elapsed = String.Format( "{0:D2}:{1:D2}", ts.Minutes, ts.Seconds );
				foreach (StepNode node in this._jniorsInProgress)
				{
					if (node.Tag != null)
					{
						JniorUpdate ju = (JniorUpdate)node.Tag;
						ts = dtNow.Subtract(ju.UpdateStartTime);
						node.Elapsed = String.Format("{0:D2}:{1:D2}", ts.Minutes, ts.Seconds);
						StepNode gonnaBe = GetLoadPropertyNode(ju.IPAddress.ToString(), ju.CurrentProperty);
						if (gonnaBe != null)
						{
							// Progress is the current step's position over the unit's step count;
							// a unit on its third of four steps shows "3/4".
							node.Progress = ((gonnaBe.Index + 1) + "/" + node.Nodes.Count);
							gonnaBe.Elapsed = String.Format("{0:D2}:{1:D2}", ts.Minutes, ts.Seconds);
						}
					}
				}
			}
		}

		#region Menu Items and ToolStrip EventHandlers

      private void openProjectToolStripMenuItem_Click(object sender, EventArgs e)
      {
         OpenProject(null);
      }

      private void closeProjectToolStripMenuItem_Click(object sender, EventArgs e)
      {
         CloseProject();
      }

      private void editProjectToolStripMenuItem_Click(object sender, EventArgs e)
      {
         this.EditProject();
      }

      private void publishUpdateToolStripMenuItem_Click(object sender, EventArgs e)
      {
         this.PublishUpdate();
      }

      private void cancelToolStripMenuItem_Click(object sender, EventArgs e)
      {
         this.CancelUpdates();
      }

      private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
      {
         // Each time the menu opens, its items copy the enabled state of the matching toolbar
         // buttons, which UpdateViewState maintains.
         this.openProjectToolStripMenuItem.Enabled = this.tsbOpenProject.Enabled;
         this.closeProjectToolStripMenuItem.Enabled = this.tsbCloseProject.Enabled;
         this.editProjectToolStripMenuItem.Enabled = this.tsbEditProject.Enabled;
         this.publishUpdateToolStripMenuItem.Enabled = this.tsbPublish.Enabled;
         this.cancelToolStripMenuItem.Enabled = this.tsbCancelUpdate.Enabled;
      }

      private void tsbOpenProject_Click(object sender, EventArgs e)
      {
         this.OpenProject(null);
      }

      private void tsbCloseProject_Click(object sender, EventArgs e)
      {
         this.CloseProject();
      }

      private void tsbEditProject_Click(object sender, EventArgs e)
      {
         this.EditProject();
      }

      private void tsbPublish_Click(object sender, EventArgs e)
      {
         AppLog.Info("Publish update selected");
         this.PublishUpdate();
      }
      private void addNewUpdateTabToolStripMenuItem_Click(object sender, EventArgs e)
      {
         // Asks the main form for another update tab; each tab has its own LoaderUI and temp
         // folder.
         Program.JNIOR_SUPPORT_MAIN.AddUpdateTab();
      }

      private void tsbCancelUpdate_Click(object sender, EventArgs e)
      {
         this.CancelUpdates();
      }

		#endregion
	}
}
