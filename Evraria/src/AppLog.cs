/*
 * The application log: each line is appended with its time and level to a file in the application's
 * data folder (EVRARIA/<program name>/<program name>.log). FileLogger writes to the same file with
 * the name of the source in front, and EventViewer with the level "EVENT".
 */
using System;
using System.IO;
using System.Reflection;

namespace Evraria
{
    public static class AppLog
    {
        private static readonly object _lock = new object();

        public static string LogFile
        {
            get
            {
                Assembly entry = Assembly.GetEntryAssembly();
                string name = entry != null ? entry.GetName().Name : "Evraria";
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EVRARIA", name, name + ".log");
            }
        }

        public static void Info(string message)
        {
            Write("INFO", message);
        }

        public static void Debug(string message)
        {
            Write("DEBUG", message);
        }

        public static void Error(string message)
        {
            Write("ERROR", message);
        }

        public static void Error(Exception ex)
        {
            Write("ERROR", ExceptionDetail.GetInfo(ex));
        }

        public static void Error(string message, Exception ex)
        {
            Write("ERROR", message + Environment.NewLine + ExceptionDetail.GetInfo(ex));
        }

        internal static void Write(string level, string message)
        {
            string line = String.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2}", DateTime.Now, level, message);
            try
            {
                lock (_lock)
                {
                    string file = LogFile;
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    File.AppendAllText(file, line + Environment.NewLine);
                }
            }
            catch (Exception)
            {
                // A log that cannot be written must not stop the program.
            }
        }
    }

    public static class FileLogger
    {
        public static void Info(string source, string message)
        {
            AppLog.Write("INFO", "[" + source + "] " + message);
        }

        public static void Error(string source, string message)
        {
            AppLog.Write("ERROR", "[" + source + "] " + message);
        }

        public static void Error(string source, Exception ex)
        {
            AppLog.Write("ERROR", "[" + source + "] " + ExceptionDetail.GetInfo(ex));
        }
    }

    public static class EventViewer
    {
        public static void Log(string message)
        {
            AppLog.Write("EVENT", message);
        }
    }
}
