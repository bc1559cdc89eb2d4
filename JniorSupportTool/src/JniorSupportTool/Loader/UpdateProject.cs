/*
 * Loads the update instructions, a serialized LoadProperties, for a JNIOR update project given
 * either as an .ldr file or as an archive. The constructor checks the path and calls LoadProject.
 * LoadProject reads the instructions from one of three places: the .ldr itself, the .ldr entry
 * inside the archive, or a draft made by CreateUpdateProject when the archive has none.
 * CreateUpdateProject walks the project folders, strips [IPConfig] from jnior.ini, turns each file
 * into a load step, moves the files into one folder and writes the .ldr. GetProperties and
 * GetFilesDirectory expose the loaded steps and the folder holding the files to send.
 */
using ICSharpCode.SharpZipLib.Zip;
using JniorUpdateLibrary.LoaderTypes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace JniorSupportTool.Loader
{
    internal class UpdateProject
    {
        private String _path;

        /// <summary>
        /// OpenStream reads _path as a plain file when this is set and looks inside an archive
        /// otherwise; LoadProject also sets it after drafting a project.
        /// </summary>
        private bool _extracted = false; //True if was already an -extracted- archive
        private LoadProperties _loadProps = null;
        private String _filesDirectory;

        public UpdateProject(String path)
        {
            if (path == null || path.Equals("")) throw new Exception("Project must have a valid path");
            _path = path;
            // is this an extracted archive?
            if (path.EndsWith(".ldr"))
                _extracted = true;
            // Loading runs inside the constructor, so a missing file or unreadable instructions
            // make construction throw.
            LoadProject();
        }

        /// <summary>
        /// Scans the working directory and creates a rough first draft of an update project
        /// The draft will try to guess the update steps.
        /// </summary>
        /// <param name="path">The folder holding the extracted archive</param>
        /// <param name="projectName">name to use for saving the project, this is the updatefilename</param>
        /// <returns>Full path to the new ldr file</returns>
        private String CreateUpdateProject(String path, String projectName)
        {
            // The steps open with making flash/www and close with a mandatory reboot; file steps
            // fall between, in the order the walk finds them.
            _loadProps = new LoadProperties();
            _loadProps.Title = projectName;

            MkDirFtpProperty mkdirWww = new MkDirFtpProperty("Make www Directory", "flash/www");
            _loadProps.Steps.Add(mkdirWww);
            String movePath = Path.Combine(path, projectName);

            List<DirectoryInfo> toDo = new List<DirectoryInfo>();
            toDo.Add(new DirectoryInfo(movePath));
            // if we have a LDZ archive we can read directories in it
            ZipFile archive = null;
            // Any failure to open or read the path as a zip is ignored, and the walk then starts
            // from movePath alone.
            try
            {
                FileStream fs = File.OpenRead(path);
                archive = new ZipFile(fs);
                foreach (ZipEntry entry in archive)
                {
                    if (!entry.IsFile)
                    {
                        toDo.Add(new DirectoryInfo(archive.Name));
                    }
                }
            }
            catch (Exception)
            {

            }

            // The walk is breadth-first: subfolders queue at the back, so a folder's files become
            // steps before those of its subfolders.
            while (toDo.Count > 0)
            {
                DirectoryInfo di = toDo[0];
                toDo.RemoveAt(0);

                foreach (DirectoryInfo d in di.GetDirectories())
                {
                    toDo.Add(d);
                }
                foreach (FileInfo fi in di.GetFiles())
                {
                    //Skip snapshot, this is not uploaded for version in archive
                    if (fi.Name.ToLower().Contains("snapshot"))
                        continue;

                    // The match is case-sensitive, so only a file named exactly jnior.ini is
                    // rewritten in place before it becomes a step.
                    if (fi.Name.Equals("jnior.ini"))
                    {
                        // remove the the [IPConfig] section if present in this file
                        List<string> lines = new List<string>();
                        using (FileStream filereader = new FileStream(fi.FullName, FileMode.Open, FileAccess.Read, FileShare.None))
                        {
                            using (StreamReader sr = new StreamReader(filereader))
                            {
                                string line;
                                bool skipLines = false;
                                while ((line = sr.ReadLine()) != null)
                                {
                                    // if first character is '[', then we've reached a new section
                                    if (line.Trim().Length > 0 && line.Trim()[0] == '[')
                                    {
                                        // Each section header decides whether the lines after it
                                        // are kept. A header containing "ipconfig" in any case is
                                        // dropped together with its body, up to the next header.
                                        skipLines = line.ToLower().Contains("ipconfig");
                                    }
                                    if (skipLines == false) lines.Add(line);
                                }
                            }
                        }
                        // now write the file back
                        using (FileStream filereader = new FileStream(fi.FullName, FileMode.Create, FileAccess.Write, FileShare.None))
                        {
                            using (StreamWriter sw = new StreamWriter(filereader))
                            {
                                foreach (String s in lines)
                                {
                                    sw.WriteLine(s);
                                }
                            }
                        }
                    }

                    // This is the file's path below the root; its folder part, with the file name
                    // cut off, becomes the remote folder.
                    String stripped = fi.FullName.Substring(path.Length);
                    String dir = "";
                    // split
                    if (stripped.LastIndexOf(Path.DirectorySeparatorChar) != -1)
                    {
                        dir = stripped.Substring(0, stripped.LastIndexOf(Path.DirectorySeparatorChar));
                    }
                    LoadFtpProperty prop;
                    // The file name picks the step type, ignoring case; e.g. Macros.csv becomes
                    // "Load Macro File 1", and a name matching no rule becomes a plain transfer.
                    if (fi.Name.ToLower().Equals("cinema.jnior"))
                    {
                        prop = new UpdateCinemaProperty(GetNextValidName("Update Cinema"));
                    }
                    else if (fi.Name.ToLower().StartsWith("macro") && fi.Name.ToLower().EndsWith(".csv"))
                    {
                        prop = new LoadMacroFile(GetNextValidName("Load Macro File"));
                    }
                    else if (fi.Name.ToLower().StartsWith("device") && fi.Name.ToLower().EndsWith(".csv"))
                    {
                        prop = new LoadDevicesFile(GetNextValidName("Load Devices File"));
                    }
                    else if (fi.Name.ToLower().Equals("task.jnior"))
                    {
                        prop = new UpdateTaskManagerProperty(GetNextValidName("Update Task Manager"));
                    }
                    else if (fi.Name.ToLower().Equals("serialcontrol.jnior"))
                    {
                        prop = new UpdateSerialControlProperty(GetNextValidName("Update Serial Control"));
                    }
                    else if (fi.Name.ToLower().Equals("serialethernet.jnior"))
                    {
                        prop = new UpdateSerialEthernetProperty(GetNextValidName("Update Serial To Ethernet"));
                    }
                    else
                    {
                        prop = new LoadFtpProperty(GetNextValidName("Transfer " + fi.Name));
                    }
                    // Subfolders are folded into the file name with "__", e.g. www\img\a.png under
                    // movePath becomes www__img__a.png, and RemoteFile keeps only the part after
                    // the last "__", here a.png.
                    String localName = fi.FullName.Substring(movePath.Length).Trim(Path.DirectorySeparatorChar);
                    localName = localName.Replace(Path.DirectorySeparatorChar.ToString(), "__");
                    String destination = Path.Combine(movePath, localName);
                    prop.LocalFile = localName;
                    if (prop.LocalFile.Contains("__"))
                    {
                        prop.RemoteFile = prop.LocalFile.Substring(prop.LocalFile.LastIndexOf("__") + 2);
                    }
                    prop.RemoteFolder = dir.Replace(Path.DirectorySeparatorChar, '/');
                    prop.RemoteFolder = prop.RemoteFolder.TrimStart("/".ToCharArray());
   
                    // This drops the leading project-name folder, so the remote folder is relative
                    // to the project folder.
                    prop.RemoteFolder = prop.RemoteFolder.Substring(projectName.Length);
                    prop.RemoveFirst = true;
                    _loadProps.Steps.Add(prop);
                    if (!Directory.Exists(movePath))
                    {
                        Directory.CreateDirectory(movePath);
                    }
                    //Use this to create ldr archive
                    if (!fi.FullName.Equals(destination))
                    {
                        if (File.Exists(destination))
                            File.Delete(destination);
                        File.Move(fi.FullName, destination);
                    }
                }
            }

            RebootProperty reboot = new RebootProperty("Reboot");
            reboot.MustReboot = true;
            _loadProps.Steps.Add(reboot);

            String ldrFile = Path.Combine(path, projectName + ".ldr");

            // Serialization errors are caught without being reported, and the .ldr path is
            // returned either way.
            using (FileStream os = new FileStream(ldrFile, FileMode.Create))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(LoadProperties),
                    new Type[] { typeof(LoadProperty) });
                try
                {
                    serializer.Serialize(os, _loadProps);
                }
                catch (Exception) { }
            }

            return ldrFile;
        }

        /// <summary>
        /// Returns the name plus the lowest count that no step uses yet. For example, with
        /// "Transfer a 1" and "Transfer a 2" present, the scan restarts after each match and yields
        /// "Transfer a 3".
        /// </summary>
        private String GetNextValidName(String name)
        {
            int count = 1;
            if (_loadProps.Steps != null)
            {
                for (int i = 0; i < _loadProps.Steps.Count; i++)
                {
                    if (_loadProps.Steps[i].Name.Equals(name + " " + count))
                    {
                        count++;
                        // Setting i to -1 makes the loop restart at 0, because a step already
                        // passed could hold the new count.
                        i = -1; // start that applies a name from the begining with the new count
                    }
                }
            }
            return name + " " + count;
        }

        private void LoadProject()
        {
            FileInfo fi = new FileInfo(_path);
            if (!fi.Exists)
                throw new Exception("Update project does not exist");

            try
            {
                String loadInstructions;
                if (_extracted)
                {
                    loadInstructions = _path;
                }
                else
                {
                    loadInstructions = ZipHelper.FindFileWithExtension(_path, ".ldr");
                }

                // When the archive holds no .ldr, a draft is created and the project counts as
                // extracted from then on.
                if (!_extracted && String.IsNullOrEmpty(loadInstructions))
                {
                    loadInstructions = CreateUpdateProject(_path, fi.Name);
                    _extracted = true;
                }

                if (_extracted)
                {
                    String path = Path.GetDirectoryName(_path);
                    String filename = Path.GetFileNameWithoutExtension(_path);
                    _filesDirectory = Path.Combine(path, filename);
                }
                else
                {
                    _filesDirectory = _path;
                }

                // The file opened depends only on _extracted: _path itself, or an in-memory copy
                // of the archive's .ldr entry, which is null when no entry matches.
                Stream inputStream = OpenStream(loadInstructions);
                if (inputStream == null)
                    throw new Exception("File Stream was not initialized");

                using (inputStream)
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(LoadProperties),
                        new Type[] { typeof(LoadProperty) });
                    _loadProps = (LoadProperties)serializer.Deserialize(inputStream);
                }

            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// An extracted project opens _path for reading with sharing allowed; an archive has its
        /// .ldr entry located and copied into a MemoryStream.
        /// </summary>
        public Stream OpenStream(String relativeFilename)
        {
            Stream inputStream = null;
            if (_extracted)
            {
                inputStream = new FileStream(_path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            }
            else
            {
                String zipFilename = ZipHelper.FindFileWithExtension(_path, ".ldr");
                inputStream = ZipHelper.OpenFileStream(_path, zipFilename);
            }
            return inputStream;
        }
        public LoadProperties GetProperties()
        {
            return _loadProps;
        }

        public String GetFilesDirectory()
        {
            return _filesDirectory;
        }
    }
}
