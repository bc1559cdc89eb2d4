/*
 * Shows a list of local files and folders queued for upload and a list of earlier uploads, and
 * sends entries to remote hosts over FTP. UploadTabModel holds both lists and raises UpdateView,
 * on which _model_UpdateView rebuilds the two list views from scratch. Uploads start from three
 * places: double-clicking a history row, double-clicking a local row, or picking a host and folder
 * from a context menu that is rebuilt each time it opens. Each path asks for a login, disables the
 * tab and calls FtpFile on a worker thread. The FTP client's progress and error events use Invoke
 * to reach the UI thread, where they move the progress bar, report failures and re-enable the tab;
 * successful uploads are passed to AddHistoryObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Net;
using Aga.Controls.Tree;
using Aga.Controls.Tree.NodeControls;
using Common;
using JniorUpdateLibrary;
using System.Net.Sockets;
using Evraria;
using Newtonsoft.Json.Linq;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;

namespace JniorSupportTool
{
	public class UploadTab : UserControlWithMainMenu
	{
		/// <summary>
		/// Replaced on every view refresh and set to sort the local list by its first column,
		/// ascending.
		/// </summary>
		ListViewColumnSorter			lvwColumnSorter;
		ContextMenuStrip				contextMenuStrip1;
		private System.Windows.Forms.SplitContainer splitContainer2;
		private System.Windows.Forms.ListView lvwHistory;
		private System.Windows.Forms.ToolStripMenuItem AddFileToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem addFolderToolStripMenuItem;
		private System.Windows.Forms.ProgressBar progressBar1;
		private System.Windows.Forms.ColumnHeader chName;
		private System.Windows.Forms.ColumnHeader chRemotetHost;
		private System.Windows.Forms.ColumnHeader chVersion;
		private System.Windows.Forms.ColumnHeader chRemoteFile;
		private System.Windows.Forms.ColumnHeader chDate;
		private System.Windows.Forms.ColumnHeader chSize;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip2;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem3;
		private System.Windows.Forms.ToolStripMenuItem flashToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem flashwwwToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem tempToolStripMenuItem;
		private System.Windows.Forms.ContextMenuStrip contextMenuSelectTarget;
		private System.Windows.Forms.ListView lvwLocalObjects;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader5;
		/// <summary>
		/// Source of the local and history lists; its UpdateView event drives every repaint of both
		/// list views.
		/// </summary>
		UploadTabModel					_model		= new UploadTabModel();
		/// <summary> 
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public UploadTab()
		{
			InitializeComponent();

			// Subscribing before LoadConfig means any UpdateView raised while loading already
			// reaches the lists.
			_model.UpdateView			+= _model_UpdateView;
			_model.LoadConfig();
		}

		public override ContextMenuStrip GetMenuStrip()
		{
			return contextMenuStrip1;
		}

		/// <summary>
		/// Local rows show a file count for folders (top level only, since GetFiles does not
		/// recurse), size and version for files, and light gray for paths that no longer exist.
		/// Exceptions are only written to the console, so a failure partway leaves the lists partly
		/// filled.
		/// </summary>
		void _model_UpdateView(object sender, EventArgs e)
		{
			try
			{
				lvwLocalObjects.Items.Clear();
				foreach (var o in _model.LocalObjects)
				{
					ListViewItem			item	= new ListViewItem(o.FullName);
					lvwLocalObjects.Items.Add(item);

					FileInfo			fi		= new FileInfo(o.FullName);
					// A FileInfo on a folder path reports Exists as false but has the Directory
					// flag set. A path that is missing altogether reports attributes of -1, with
					// every bit set, so that value is excluded and falls through to the gray file
					// branch.
					if (fi.Exists == false && (fi.Attributes & FileAttributes.Directory) == FileAttributes.Directory && (int)fi.Attributes != -1)
					{
						DirectoryInfo		di		= new DirectoryInfo(o.FullName);
						if (di.Exists)
						{
							item.SubItems.Add(di.GetFiles().Length + " files");
						}
						else
						{
							item.ForeColor			= System.Drawing.Color.LightGray;
						}
					}
					else
					{
						if (fi.Exists)
						{
							// Sizes above 1024 bytes switch to KB with up to two decimals: 1,536
							// bytes gives "1.5 KB", while exactly 1024 stays "1,024 bytes".
							String size = fi.Length.ToString("#,###.##") + " bytes";
							if (fi.Length > 1024)
								size = (fi.Length / 1024.0).ToString("#,###.##") + " KB";
							item.SubItems.Add(size);
							item.SubItems.Add(GetFileVersion(fi.FullName));
						}
						else
						{
							item.ForeColor			= System.Drawing.Color.LightGray;
						}
					}
				}
				lvwColumnSorter					= new ListViewColumnSorter();
				lvwColumnSorter.SortColumn		= 0;
				lvwColumnSorter.Order			= SortOrder.Ascending;
				lvwLocalObjects.ListViewItemSorter = lvwColumnSorter;
				lvwLocalObjects.Sort();
				lvwHistory.Items.Clear();
				foreach (var o in _model.HistoryObjects)
				{
					String size = o.Size.ToString("#,###.##") + " bytes";
					if (o.Size > 1024)
						size = (o.Size / 1024.0).ToString("#,###.##") + " KB";
					// The array order must match the lvwHistory columns: Date, Name, Size,
					// Version, Target Host, Target File.
					ListViewItem item = new ListViewItem(new String[] { o.Date, o.FullName, size, o.Version, o.RemoteHost, o.RemoteFolder });
					if (!File.Exists(o.FullName))
						item.ForeColor = System.Drawing.Color.Gray;
					// Inserting at index 0 reverses the model order, so the last history entry
					// appears on top.
					lvwHistory.Items.Insert(0, item);
				}
			}
			catch (Exception x)
			{
				Console.WriteLine(x.ToString());
			}
		}
		
		private void AddFileToolStripMenuItem_Click(object sender, EventArgs e)
		{
			OpenFileDialog					dlg		= new OpenFileDialog();
			dlg.Multiselect					= false;
			if (dlg.ShowDialog(this) == DialogResult.OK)
			{
				_model.AddLocalObject(dlg.FileName);
			}
		}

		/// <summary>
		/// Tries update-package metadata first. For a ".jar" it reads the zip comment, and if both
		/// give nothing it falls back to readUpdateVersion. The extension match is case-sensitive.
		/// Exceptions are logged, and whatever ret held at that point is returned.
		/// </summary>
		String GetFileVersion(String filename)
		{
			String				ret					= String.Empty;
			try
			{
				FileInfo			fi					= new FileInfo(filename);
				if (JanosUpd.IsJanosUpd(fi))
				{
					JanosUpd.JanosFileInformation info		= JanosUpd.GetInformation(fi);
					ret = info.Version;
				}
				else
				{
					if (fi.Extension.Equals(".jar"))
					{
						using (ZipFile zip = new ZipFile(filename))
						{
							ret = zip.ZipFileComment;
							if (!String.IsNullOrEmpty(ret))
							{
								StringBuilder	sb = new StringBuilder();
								char[]			chars = ret.ToCharArray();
								int				i = 0;
								// Scans the leading run of digits, '.', '/', '*' and '+', keeping
								// only digits and dots: the comment "1.2/3+ build" yields "1.23"
								// and stops at the space.
								while (chars[i] >= '0' && chars[i] <= '9' || chars[i] == '.' || chars[i] == '/' || chars[i] == '*' || chars[i] == '+')
								{
									if (chars[i] != '/' && chars[i] != '*' && chars[i] != '+')
										sb.Append(chars[i]);
									++i;
									if (i >= chars.Length)
										break;
								}
								ret = sb.ToString();
							}
						}
					}
					if (String.IsNullOrEmpty(ret))
					{
						ret					= JniorUpdateLibrary.LoaderTypes.LoadProperty.readUpdateVersion(fi.FullName);
					}
				}
			}
			catch (Exception x)
			{
				Console.WriteLine(x.ToString());
			}
			return				ret;
		}
		
		private void ftp_ProgressChanged(object sender, EventArgs e)
		{
			Evraria.Ftp.Ftp						ftp = (Evraria.Ftp.Ftp)sender;
			// The event arrives on the upload thread, so the bar is updated through Invoke;
			// PercentDone fits the 0–100 range the bar is given.
			this.progressBar1.Invoke(new MethodInvoker(() => 
			{
				this.progressBar1.Value = ftp.TransferInfo.PercentDone;
			}));
		}

		/// <summary>
		/// Re-sends the selected history row's local file to the same host and remote path. Cells
		/// are read by DisplayIndex, which equals the subitem index only while the columns keep
		/// their designer order.
		/// </summary>
		private void lvwHistory_DoubleClick(object sender, EventArgs e)
		{
			ListViewItem				lvi					= lvwHistory.SelectedItems[0];
			String						localFile			= lvi.SubItems[chName.DisplayIndex].Text;
			String						remoteHost			= lvi.SubItems[chRemotetHost.DisplayIndex].Text;
			String						remoteFile			= lvi.SubItems[chRemoteFile.DisplayIndex].Text;
			LoginDialog					dlg					= new LoginDialog(remoteHost);
			if (dlg.ShowDialog(this) == DialogResult.OK)
			{
				this.Enabled				= false;
				String						username			= dlg.UserName;
				// An empty user name or password is replaced by a fixed default.
				if (String.IsNullOrEmpty(username))
					username = "jnior";
				String						password			= dlg.Password;
				if (String.IsNullOrEmpty(password))
					password = "jnior";
				// The upload blocks, so it runs off the UI thread. The tab stays disabled until
				// the success callback or ftp_Error re-enables it.
				Thread						thread				= new Thread(() =>
				{
					if (FtpFile(localFile, remoteHost, remoteFile, new NetworkCredential(username, password)))
					{
						this.Invoke(new MethodInvoker(() =>
						{
							this.Enabled				= true;
							FileInfo					fi					= new FileInfo(localFile);
							_model.AddHistoryObject(DateTime.Now.ToString(), localFile, fi.Length, GetFileVersion(localFile), remoteHost, remoteFile);
							progressBar1.Value			= 0;
						}));
					}
				});
				thread.Start();
			}
		}
		
		/// <summary>
		/// Creates a fresh client per call and wires its progress and error events to this tab. It
		/// returns the upload's result; failure details arrive through ftp_Error, not as
		/// exceptions.
		/// </summary>
		bool FtpFile(String localFile, String host, String remoteFile, NetworkCredential credentials)
		{
			Evraria.Ftp.Ftp			ftp				= new Evraria.Ftp.Ftp(host, credentials);
			ftp.ProgressChanged					+= ftp_ProgressChanged;
			ftp.Error							+= ftp_Error;
			return					ftp.UploadFile(remoteFile, localFile);
		}

		void ftp_Error(object sender, ExceptionEventArgs args)
		{
			AppLog.Error(args.Exception.ToString());
			// A rejected login arrives as a WebException whose FtpWebResponse has the NotLoggedIn
			// status; it is swapped for a plainer message before display.
			if (args.Exception is WebException)
			{
				WebException			x						= (WebException)args.Exception;
				if (x.Response is FtpWebResponse)
				{
					FtpWebResponse			fwr		= (FtpWebResponse)x.Response;
					if (fwr.StatusCode == FtpStatusCode.NotLoggedIn)
						args.Exception		= new Exception("Login incorrect");
				}
			}
			// Runs on the UI thread, and also undoes the disabled state and the progress shown by
			// whichever upload path failed.
			this.Invoke(new MethodInvoker(() =>
			{
				MessageBox.Show(this, args.Exception.Message, "Error during FTP", MessageBoxButtons.OK, MessageBoxIcon.Error);
				this.Enabled				= true;
				this.progressBar1.Value = 0;
			}));
		}

		private void contextMenuSelectTarget_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			contextMenuSelectTarget.Items.Clear();
			List<String>		jniorIPs	 = new List<String>();
			foreach (JniorInfo ji in JniorInfo.GetJniorList())
			{
				jniorIPs.Add(ji.IPAddress);
			}
			jniorIPs.Sort();
			foreach (String jniorIP in jniorIPs)
			{
				ToolStripMenuItem	tsmi			= new ToolStripMenuItem(jniorIP);
				ToolStripMenuItem	tsmiSub			= new ToolStripMenuItem("/");
				tsmiSub.Click						+= tsmiSubItem_Click;
				tsmi.DropDownItems.Add(tsmiSub);
				tsmiSub								= new ToolStripMenuItem("/flash");
				tsmiSub.Click						+= tsmiSubItem_Click;
				tsmi.DropDownItems.Add(tsmiSub);
				tsmiSub								= new ToolStripMenuItem("/flash/www");
				tsmiSub.Click						+= tsmiSubItem_Click;
				tsmi.DropDownItems.Add(tsmiSub);
				tsmiSub								= new ToolStripMenuItem("/temp");
				tsmiSub.Click						+= tsmiSubItem_Click;
				tsmi.DropDownItems.Add(tsmiSub);
				contextMenuSelectTarget.Items.Add(tsmi);
			}
		}

		/// <summary>
		/// Uploads the first selected local entry to the clicked folder on the host named by the
		/// parent menu item.
		/// </summary>
		private void tsmiSubItem_Click(object sender, EventArgs e)
		{
			if (lvwLocalObjects.SelectedItems.Count == 0)
				return;
			ListViewItem						lvi					= lvwLocalObjects.SelectedItems[0];
			String								fileName			= lvi.Text;
			ToolStripMenuItem					tsmi				= (ToolStripMenuItem)sender;
			LoginDialog							dlg					= new LoginDialog(tsmi.OwnerItem.Text);
			if (dlg.ShowDialog(this) == DialogResult.OK)
			{
				FileInfo							fi					= new FileInfo(fileName);
				progressBar1.Value				= 0;
				progressBar1.Maximum			= 100;
				// The folder and file name are joined with one slash: "/flash" plus "a.jar" gives
				// "/flash/a.jar", and "/" plus "a.jar" gives "/a.jar".
				String								remoteFile			= tsmi.Text;
				if (!tsmi.Text.EndsWith("/"))
					remoteFile					+= "/";
				remoteFile						+= fi.Name;
				this.Enabled					= false;
				Thread								t					= new Thread(() =>
				{
					// Credentials are read from the already-closed dialog inside the worker
					// thread; the captured tsmi and fi are used there as well.
					String								username			= dlg.UserName;
					if (String.IsNullOrEmpty(username))
						username = "jnior";
					String								password			= dlg.Password;
					if (String.IsNullOrEmpty(password))
						password = "jnior";
					if (FtpFile(fileName, tsmi.OwnerItem.Text, remoteFile, new NetworkCredential(username, password)))
					{
						// Re-enabling, recording history and clearing the bar are three separate
						// UI-thread calls, run in that order.
						this.Invoke(new MethodInvoker(() =>
						{
							this.Enabled			= true;
						}));
						this.Invoke(new MethodInvoker(() =>
						{
							_model.AddHistoryObject(DateTime.Now.ToString(), fileName, fi.Length, GetFileVersion(fileName), tsmi.OwnerItem.Text, remoteFile);
						}));
						this.progressBar1.Invoke(new MethodInvoker(() =>
						{
							this.progressBar1.Value		= 0;
						}));
					}
				});
				t.Start();
			}
		}

		private void addFolderToolStripMenuItem_Click(object sender, EventArgs e)
		{
			FolderBrowserDialog	dlg					= new FolderBrowserDialog();
			if (dlg.ShowDialog(this) == DialogResult.OK)
			{
				_model.AddLocalObject(dlg.SelectedPath);
			}
		}

		/// <summary>
		/// The host a double-click uploads to: the registry value UploadHost under the tool's key when it is set
		/// (this machine, say), else defaultHost.
		/// </summary>
		static String GetUploadHost(String defaultHost)
		{
			Microsoft.Win32.RegistryKey		regKey		= Microsoft.Win32.Registry.CurrentUser.OpenSubKey(Constants.JniorSupportToolKey);
			object							host		= regKey != null ? regKey.GetValue("UploadHost") : null;
			return							host != null ? host.ToString() : defaultHost;
		}

		/// <summary>
		/// Uploads the selected local file, or every file under the selected folder, to a fixed
		/// remote folder on the host given by GetUploadHost.
		/// </summary>
		private void lvwLocalObjects_DoubleClick(object sender, EventArgs e)
		{
			ListViewItem						lvi					= lvwLocalObjects.SelectedItems[0];
			String								localFile			= lvi.SubItems[columnHeader1.DisplayIndex].Text;
			if (!File.Exists(localFile) && !Directory.Exists(localFile))
				return;
			String								remoteFolder		= "/flash/www/blockly";
			String								remoteHost			= GetUploadHost("10.0.0.63");
			LoginDialog							dlg					= new LoginDialog(remoteHost);
			if (dlg.ShowDialog(this) == DialogResult.OK)
			{
				this.Enabled				= false;
				String						username			= dlg.UserName;
				if (String.IsNullOrEmpty(username))
					username = "jnior";
				String						password			= dlg.Password;
				if (String.IsNullOrEmpty(password))
					password = "jnior";
				Thread						t					= new Thread(() =>
				{
					// Walks the folder tree breadth-first with a list used as a queue, collecting
					// every file at every depth.
					List<FileInfo>				files				= new List<FileInfo>();
					FileAttributes				attributes			= File.GetAttributes(localFile);
					if ((attributes & FileAttributes.Directory) != FileAttributes.Directory)
						files.Add(new FileInfo(localFile));
					else
					{
						List<DirectoryInfo>			dirs				= new List<DirectoryInfo>();
						dirs.Add(new DirectoryInfo(localFile));
						while (dirs.Count > 0)
						{
							DirectoryInfo				di					= dirs[0];
							dirs.RemoveAt(0);
							FileInfo[]					infos				= di.GetFiles();
							foreach (var fi in infos)
							{
								files.Add(fi);
							}
							DirectoryInfo[]				drs					= di.GetDirectories();
							foreach (var dir in drs)
							{
								dirs.Add(dir);
							}
						}
					}
					bool						success				= true;
					foreach (var fi in files)
					{
						// For a single file, only its directory part is cut, leaving "\name". For
						// a folder, the selected root is cut: root C:\w and file C:\w\js\a.js give
						// "\js\a.js", then "/js/a.js", then "/flash/www/blockly/js/a.js".
						String						remoteName			= fi.FullName.Substring((attributes & FileAttributes.Directory) != FileAttributes.Directory ? fi.DirectoryName.Length : localFile.Length);
						remoteName										= remoteName.Replace("\\", "/");
						String						remoteFile			= remoteFolder + remoteName;
						// The first failed transfer stops the loop, and the remaining files are
						// not attempted.
						if (!FtpFile(fi.FullName, remoteHost, remoteFile, new NetworkCredential(username, password)))
						{
							success				= false;
							break;
						}
					}
					// One history entry covers the whole upload. A file is recorded with its size
					// and version; a folder is recorded with its top-level file count as the size
					// and an empty version.
					this.Invoke(new MethodInvoker(() =>
					{
						this.Enabled				= true;
						FileInfo						fi					= new FileInfo(localFile);
						if (success)
						{
							if ((File.GetAttributes(localFile) & FileAttributes.Directory) != FileAttributes.Directory)
							{
								_model.AddHistoryObject(DateTime.Now.ToString(), localFile, fi.Length, GetFileVersion(localFile), remoteHost, remoteFolder + "/" + fi.Name);
							}
							else
							{
								DirectoryInfo				di					= new DirectoryInfo(fi.FullName);
								_model.AddHistoryObject(DateTime.Now.ToString(), localFile, di.GetFiles().Length, "", remoteHost, remoteFolder);
							}
						}
						progressBar1.Value			= 0;
					}));
				});
				t.Start();
			}
		}

		/// <summary>
		/// Releases the designer-created components container before the base disposal.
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
		/// Designer layout: the list view of local entries opens contextMenuSelectTarget, while
		/// contextMenuStrip1, holding Add File and Add Folder, is handed out by GetMenuStrip.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.AddFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.addFolderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.splitContainer2 = new System.Windows.Forms.SplitContainer();
			this.lvwLocalObjects = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
			this.contextMenuSelectTarget = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.lvwHistory = new System.Windows.Forms.ListView();
			this.chDate = new System.Windows.Forms.ColumnHeader();
			this.chName = new System.Windows.Forms.ColumnHeader();
			this.chSize = new System.Windows.Forms.ColumnHeader();
			this.chVersion = new System.Windows.Forms.ColumnHeader();
			this.chRemotetHost = new System.Windows.Forms.ColumnHeader();
			this.chRemoteFile = new System.Windows.Forms.ColumnHeader();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.contextMenuStrip2 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripMenuItem();
			this.flashToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.flashwwwToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.tempToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenuStrip1.SuspendLayout();
			this.splitContainer2.Panel1.SuspendLayout();
			this.splitContainer2.Panel2.SuspendLayout();
			this.splitContainer2.SuspendLayout();
			this.SuspendLayout();
			// 
			// contextMenuStrip1
			// 
			this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.AddFileToolStripMenuItem,
				this.addFolderToolStripMenuItem});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			this.contextMenuStrip1.Size = new System.Drawing.Size(133, 48);
			// 
			// AddFileToolStripMenuItem
			// 
			this.AddFileToolStripMenuItem.Name = "AddFileToolStripMenuItem";
			this.AddFileToolStripMenuItem.Size = new System.Drawing.Size(132, 22);
			this.AddFileToolStripMenuItem.Text = "Add File";
			this.AddFileToolStripMenuItem.Click += new System.EventHandler(this.AddFileToolStripMenuItem_Click);
			// 
			// addFolderToolStripMenuItem
			// 
			this.addFolderToolStripMenuItem.Name = "addFolderToolStripMenuItem";
			this.addFolderToolStripMenuItem.Size = new System.Drawing.Size(132, 22);
			this.addFolderToolStripMenuItem.Text = "Add Folder";
			this.addFolderToolStripMenuItem.Click += new System.EventHandler(this.addFolderToolStripMenuItem_Click);
			// 
			// splitContainer2
			// 
			this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer2.Location = new System.Drawing.Point(0, 0);
			this.splitContainer2.Name = "splitContainer2";
			this.splitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// splitContainer2.Panel1
			// 
			this.splitContainer2.Panel1.Controls.Add(this.lvwLocalObjects);
			// 
			// splitContainer2.Panel2
			// 
			this.splitContainer2.Panel2.Controls.Add(this.lvwHistory);
			this.splitContainer2.Panel2.Controls.Add(this.progressBar1);
			this.splitContainer2.Size = new System.Drawing.Size(738, 503);
			this.splitContainer2.SplitterDistance = 303;
			this.splitContainer2.TabIndex = 3;
			// 
			// lvwLocalObjects
			// 
			this.lvwLocalObjects.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.columnHeader1,
				this.columnHeader2,
				this.columnHeader5});
			this.lvwLocalObjects.ContextMenuStrip = this.contextMenuSelectTarget;
			this.lvwLocalObjects.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvwLocalObjects.Location = new System.Drawing.Point(0, 0);
			this.lvwLocalObjects.Name = "lvwLocalObjects";
			this.lvwLocalObjects.Size = new System.Drawing.Size(738, 303);
			this.lvwLocalObjects.TabIndex = 2;
			this.lvwLocalObjects.UseCompatibleStateImageBehavior = false;
			this.lvwLocalObjects.View = System.Windows.Forms.View.Details;
			this.lvwLocalObjects.DoubleClick += new System.EventHandler(this.lvwLocalObjects_DoubleClick);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Name";
			this.columnHeader1.Width = 800;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Size";
			this.columnHeader2.Width = 100;
			// 
			// columnHeader5
			// 
			this.columnHeader5.Text = "Version";
			this.columnHeader5.Width = 100;
			// 
			// contextMenuSelectTarget
			// 
			this.contextMenuSelectTarget.Name = "contextMenuSelectTarget";
			this.contextMenuSelectTarget.Size = new System.Drawing.Size(61, 4);
			this.contextMenuSelectTarget.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuSelectTarget_Opening);
			// 
			// lvwHistory
			// 
			this.lvwHistory.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.chDate,
				this.chName,
				this.chSize,
				this.chVersion,
				this.chRemotetHost,
				this.chRemoteFile});
			this.lvwHistory.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvwHistory.FullRowSelect = true;
			this.lvwHistory.Location = new System.Drawing.Point(0, 10);
			this.lvwHistory.Name = "lvwHistory";
			this.lvwHistory.Size = new System.Drawing.Size(738, 186);
			this.lvwHistory.TabIndex = 0;
			this.lvwHistory.UseCompatibleStateImageBehavior = false;
			this.lvwHistory.View = System.Windows.Forms.View.Details;
			this.lvwHistory.DoubleClick += new System.EventHandler(this.lvwHistory_DoubleClick);
			// 
			// chDate
			// 
			this.chDate.Text = "Date";
			this.chDate.Width = 150;
			// 
			// chName
			// 
			this.chName.Text = "Name";
			this.chName.Width = 800;
			// 
			// chSize
			// 
			this.chSize.Text = "Size";
			this.chSize.Width = 75;
			// 
			// chVersion
			// 
			this.chVersion.Text = "Version";
			this.chVersion.Width = 100;
			// 
			// chRemotetHost
			// 
			this.chRemotetHost.Text = "Target Host";
			this.chRemotetHost.Width = 100;
			// 
			// chRemoteFile
			// 
			this.chRemoteFile.Text = "Target File";
			this.chRemoteFile.Width = 150;
			// 
			// progressBar1
			// 
			this.progressBar1.Dock = System.Windows.Forms.DockStyle.Top;
			this.progressBar1.Location = new System.Drawing.Point(0, 0);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(738, 10);
			this.progressBar1.TabIndex = 1;
			// 
			// contextMenuStrip2
			// 
			this.contextMenuStrip2.Name = "contextMenuStrip2";
			this.contextMenuStrip2.Size = new System.Drawing.Size(61, 4);
			// 
			// toolStripMenuItem3
			// 
			this.toolStripMenuItem3.Name = "toolStripMenuItem3";
			this.toolStripMenuItem3.Size = new System.Drawing.Size(32, 19);
			// 
			// flashToolStripMenuItem
			// 
			this.flashToolStripMenuItem.Name = "flashToolStripMenuItem";
			this.flashToolStripMenuItem.Size = new System.Drawing.Size(136, 22);
			this.flashToolStripMenuItem.Text = "/flash";
			// 
			// flashwwwToolStripMenuItem
			// 
			this.flashwwwToolStripMenuItem.Name = "flashwwwToolStripMenuItem";
			this.flashwwwToolStripMenuItem.Size = new System.Drawing.Size(136, 22);
			this.flashwwwToolStripMenuItem.Text = "/flash/www";
			// 
			// tempToolStripMenuItem
			// 
			this.tempToolStripMenuItem.Name = "tempToolStripMenuItem";
			this.tempToolStripMenuItem.Size = new System.Drawing.Size(136, 22);
			this.tempToolStripMenuItem.Text = "/temp";
			// 
			// UploadTab
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.splitContainer2);
			this.Name = "UploadTab";
			this.Size = new System.Drawing.Size(738, 503);
			this.contextMenuStrip1.ResumeLayout(false);
			this.splitContainer2.Panel1.ResumeLayout(false);
			this.splitContainer2.Panel2.ResumeLayout(false);
			this.splitContainer2.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
