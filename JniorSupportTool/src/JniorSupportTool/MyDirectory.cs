/*
 * Watches one folder with a FileSystemWatcher and re-raises each of its Changed notifications as
 * this class's Changed event, carrying the folder and the local time of the notification.
 */
using System;
using System.IO;

namespace JniorSupportTool
{
    public class MyDirectory
    {
        private DirectoryInfo Directory;
        private FileSystemWatcher watcher = new FileSystemWatcher();
        public event MyDirectoryChanedHandler Changed;
        protected void OnChanged()
        {
            if (Changed != null)
                Changed(this, new MyDirectoryEventArgs(Directory, DateTime.Now));
        }
        public MyDirectory(DirectoryInfo dir)
        {
            // Raising stays off while Path and the handler are set, then is turned on. Any
            // failure, such as a folder that does not exist, is swallowed and leaves the watcher
            // raising nothing.
            try
            {
                Directory = dir;
                watcher.EnableRaisingEvents = false;
                watcher.Path = Directory.FullName;
                watcher.Changed += new FileSystemEventHandler(watcher_Changed);
                watcher.EnableRaisingEvents = true;
            }
            catch { }

        }

        void watcher_Changed(object sender, FileSystemEventArgs e)
        {
            // Runs on a thread-pool thread, so handlers that touch controls must marshal to the UI
            // thread.
            OnChanged();
        }


    }

    public class MyDirectoryEventArgs : EventArgs
    {
        DirectoryInfo _dir;
        DateTime _Date;

        public DirectoryInfo CurrentDirectory
        {
            get { return _dir; }
        }

        public System.DateTime ChangedDate
        {
            get { return _Date; }
        }

        public MyDirectoryEventArgs(DirectoryInfo info, DateTime dt)
        {
            _dir = info;
            _Date = dt;
        }
    }
}
