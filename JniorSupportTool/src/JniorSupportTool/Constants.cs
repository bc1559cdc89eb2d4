/*
 * Defines the per-user working folders and creates them on first use of the class. The static
 * constructor builds the folder tree under the roaming application data folder and gives
 * extensionless saved listings a .dat extension. It then reads DefaultDirectory from the current
 * user's registry key and, if a value is set, calls SetPaths to rebuild every path under that
 * folder. SetPaths records the previous root in OLD_APPLICATION_FOLDER, and the two update-project
 * temp properties create their folders each time they are read.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Evraria;

namespace JniorSupportTool
{
    public static class Constants
    {
        public const string JniorSupportToolKey = @"Software\EVRARIA\JniorSupportTool";
        /// <summary>
        /// These start under application data and are static fields rather than constants because
        /// SetPaths replaces them.
        /// </summary>
        public static string OLD_APPLICATION_FOLDER = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"EVRARIA\JNIOR Support Tool");
        public static string APPLICATION_FOLDER = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"EVRARIA\JNIOR Support Tool");
        public static string FILES_FOLDER = Path.Combine(APPLICATION_FOLDER, "Files");
        public static string SNAPSHOTS_FOLDER = Path.Combine(FILES_FOLDER, "Snapshots");
        public static string LOGS_FOLDER = Path.Combine(FILES_FOLDER, "Logs");
        public static string UPDATE_PROJECTS_FOLDER = Path.Combine(FILES_FOLDER, "Update Projects");
        public static string MACRO_FILES_FOLDER = Path.Combine(FILES_FOLDER, "Macro Files");
        public static string DEVICE_FILES_FOLDER = Path.Combine(FILES_FOLDER, "Device Files");
        public static string SAVED_LISTINGS = Path.Combine(FILES_FOLDER, "Saved Listings");
        public static string MEMORY_LOGS = Path.Combine(FILES_FOLDER, "Memory Logs");
        public static string TEMP_PATH = Path.Combine(Path.GetTempPath(), @"Jnior Support Tool\");
        private static string UPDATE_PROJECTS_TEMP_PATH = Path.Combine(UPDATE_PROJECTS_FOLDER, "Temp");
        private static DirectoryInfo di_UPDATE_PROJECTS_TEMP_FOLDER = new DirectoryInfo(UPDATE_PROJECTS_TEMP_PATH);
        public static DirectoryInfo UPDATE_PROJECTS_TEMP_FOLDER { get { EnsureExists(di_UPDATE_PROJECTS_TEMP_FOLDER.FullName); return di_UPDATE_PROJECTS_TEMP_FOLDER; } }
        private static string UPDATE_PROJECTS_TEMP_FILES_PATH = Path.Combine(UPDATE_PROJECTS_TEMP_PATH, "Files");
        public static DirectoryInfo di_UPDATE_PROJECTS_TEMP_FILES_FOLDER = new DirectoryInfo(UPDATE_PROJECTS_TEMP_FILES_PATH);
        public static DirectoryInfo UPDATE_PROJECTS_TEMP_FILES_FOLDER { get { EnsureExists(di_UPDATE_PROJECTS_TEMP_FILES_FOLDER.FullName); return di_UPDATE_PROJECTS_TEMP_FILES_FOLDER; } }

        static Constants()
        {
            // SAVED_LISTINGS must exist before the rename pass lists its files, and because
            // EnsureExists creates missing parents, FILES_FOLDER exists after this call too.
            EnsureExists(SAVED_LISTINGS);
            RenameNonExtensionListingFiles();

            EnsureExists(FILES_FOLDER);
            EnsureExists(SNAPSHOTS_FOLDER);
            EnsureExists(LOGS_FOLDER);
            EnsureExists(UPDATE_PROJECTS_FOLDER);
            EnsureExists(MACRO_FILES_FOLDER);
            EnsureExists(DEVICE_FILES_FOLDER);
            EnsureExists(MEMORY_LOGS);
            EnsureExists(TEMP_PATH);

            // Opens the key, or creates it on first run.
            RegistryKey jnsKey = Registry.CurrentUser.OpenSubKey(JniorSupportToolKey) ?? Registry.CurrentUser.CreateSubKey(JniorSupportToolKey);
            if (jnsKey != null)
            {
                Object DefaultDirectory = jnsKey.GetValue("DefaultDirectory");
                if (DefaultDirectory != null)
                {
                    // A stored path that is not an existing folder is replaced by a fixed fallback
                    // before SetPaths runs; with no stored value, the application data paths stay
                    // in force.
                    if (!Directory.Exists(DefaultDirectory as string))
                        DefaultDirectory = @"C:\Users\jdoe\Documents\EVRARIA\Jnior Support Tool";
                    SetPaths((string)DefaultDirectory);
                }
            }
        }

        private static void RenameNonExtensionListingFiles()
        {
            try
            {
                string[] files = Directory.GetFiles(SAVED_LISTINGS);
                foreach (string f in files)
                {
                    FileInfo fi = new FileInfo(f);
                    AppLog.Info("Checking " + fi.FullName);
                    // Every file without an extension gets .dat appended, e.g. "listing1" becomes
                    // "listing1.dat"; a failure stops the pass and is logged, not thrown.
                    if (string.IsNullOrEmpty(fi.Extension))
                    {
                        string newName = fi.FullName + ".dat";
                        AppLog.Info("Renaming " + fi.FullName + " to " + newName);
                        fi.MoveTo(newName);
                    }
                }
            }
            catch (Exception err){ AppLog.Error(err.ToString());}
        }

        public static void SetPaths(string defaultPath)
        {
            // OLD_APPLICATION_FOLDER keeps the root in force before this call. The fields are then
            // reassigned in dependency order, because each path is combined from the one before
            // it.
            OLD_APPLICATION_FOLDER = APPLICATION_FOLDER;
            APPLICATION_FOLDER = defaultPath;
            FILES_FOLDER = Path.Combine(APPLICATION_FOLDER, "Files");
            SNAPSHOTS_FOLDER = Path.Combine(FILES_FOLDER, "Snapshots");
            LOGS_FOLDER = Path.Combine(FILES_FOLDER, "Logs");
            UPDATE_PROJECTS_FOLDER = Path.Combine(FILES_FOLDER, "Update Projects");
            MACRO_FILES_FOLDER = Path.Combine(FILES_FOLDER, "Macro Files");
            DEVICE_FILES_FOLDER = Path.Combine(FILES_FOLDER, "Device Files");
            SAVED_LISTINGS = Path.Combine(FILES_FOLDER, "Saved Listings");
            EnsureExists(SAVED_LISTINGS);
            RenameNonExtensionListingFiles();
            MEMORY_LOGS = Path.Combine(FILES_FOLDER, "Memory Logs");
            // TEMP_PATH does not depend on defaultPath, so it is recomputed to the same value.
            TEMP_PATH = Path.Combine(Path.GetTempPath(), @"Jnior Support Tool\");
            UPDATE_PROJECTS_TEMP_PATH = Path.Combine(UPDATE_PROJECTS_FOLDER, "Temp");
            // New DirectoryInfo objects are needed because the temp-folder properties read these
            // fields rather than the path strings.
            di_UPDATE_PROJECTS_TEMP_FOLDER = new DirectoryInfo(UPDATE_PROJECTS_TEMP_PATH);
            UPDATE_PROJECTS_TEMP_FILES_PATH = Path.Combine(UPDATE_PROJECTS_TEMP_PATH, "Files");
            di_UPDATE_PROJECTS_TEMP_FILES_FOLDER = new DirectoryInfo(UPDATE_PROJECTS_TEMP_FILES_PATH);

            EnsureExists(FILES_FOLDER);
            EnsureExists(SNAPSHOTS_FOLDER);
            EnsureExists(LOGS_FOLDER);
            EnsureExists(UPDATE_PROJECTS_FOLDER);
            EnsureExists(MACRO_FILES_FOLDER);
            EnsureExists(DEVICE_FILES_FOLDER);
            EnsureExists(MEMORY_LOGS);
            EnsureExists(TEMP_PATH);
        }

        private static void EnsureExists(string path)
        {
            // Each pass climbs to the highest missing ancestor and creates it. A path three levels
            // deep under an existing folder takes three passes, with one logged creation per
            // level.
            while (!Directory.Exists(path))
			{
				DirectoryInfo di = new DirectoryInfo(path);
				
				while (di.Parent.Exists == false)
					di = di.Parent;

				EventViewer.Log("Creating " + di.FullName);
				di.Create();
			}
        }
    }
}
