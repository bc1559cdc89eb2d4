/*
 * Builds the tool's folder paths under the user's application data folder and makes sure the Logs
 * folder exists the first time the class is used.
 */
using System;
using System.IO;

namespace LogAggregator
{
    public static class Constants
    {
        public static string APPLICATION_FOLDER;
        public static string FILES_FOLDER;
        public static string LOGS_FOLDER;

        static Constants()
        {
            APPLICATION_FOLDER = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EVRARIA\\JNIOR Support Tool");
            FILES_FOLDER = Path.Combine(APPLICATION_FOLDER, "Files");
            LOGS_FOLDER = Path.Combine(FILES_FOLDER, "Logs");

            EnsureExists(LOGS_FOLDER);
        }

        /// <summary>
        /// Climbs to the highest missing ancestor, creates it, and repeats until path exists, so
        /// folders are created from the top down.
        /// </summary>
        private static void EnsureExists(string path)
        {
            while (!Directory.Exists(path))
            {
                DirectoryInfo info = new DirectoryInfo(path);

                while (!info.Parent.Exists)
                {
                    info = info.Parent;
                }

                info.Create();
            }
        }
    }
}
