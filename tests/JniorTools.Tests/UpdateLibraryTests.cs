/*
 * Runs the update library against a StandInDevice at a loopback address, with files under its
 * Root; disposing the device shuts it down. One test writes a seven-step project file, runs
 * JniorUpdate.Update on it, and checks each step's effect in the device's files and logs. Another
 * drives an FtpDownload of a large file to a cancel and to a dropped link. A third checks that a
 * refused telnet login is sent only once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using JniorUpdateLibrary;
using JniorUpdateLibrary.FTP;
using JniorUpdateLibrary.LoaderTypes;
using Xunit;

namespace JniorTools.Tests
{
    public class UpdateLibraryTests
    {
        [Fact]
        public async Task UpdateProjectRunsItsStepsOnTheDevice()
        {
            using (StandInDevice device = new StandInDevice("127.0.0.5"))
            {
                // Project folder beside the device's tree; the step files go in Site_Update,
                // matching the name of the .ldr file written below.
                string temp = device.Root + "-project";
                string files = Path.Combine(temp, "Site_Update");
                Directory.CreateDirectory(files);
                File.WriteAllText(Path.Combine(files, "index.html"), "<html>updated</html>");
                // Newer than the OS the stand-in runs (1.9.0): the OS step updates and reboots it.
                File.WriteAllText(Path.Combine(files, "core.upd"), "OSUPD 0x010a0000\n image");
                // Two files in /temp: the *.old pattern must remove a.old and leave keep.txt.
                Directory.CreateDirectory(Path.Combine(device.Root, "temp"));
                File.WriteAllText(Path.Combine(device.Root, "temp", "a.old"), "old");
                File.WriteAllText(Path.Combine(device.Root, "temp", "keep.txt"), "keep");

                LoadProperties project = new LoadProperties();
                project.Title = "Site Update";
                // Seven steps in order: folder, upload, registry key needing a reboot, telnet
                // command, pattern delete, OS update and reboot.
                project.Steps.Add(new MkDirFtpProperty("Make folder", "/flash/www"));
                LoadFtpProperty upload = new LoadFtpProperty("Upload page");
                upload.LocalFile = "index.html";
                upload.RemoteFolder = "/flash/www";
                project.Steps.Add(upload);
                LoadRegistryProperty key = new LoadRegistryProperty("Set key", "AppData/Greeting", "hello world");
                key.RebootRequired = true;
                project.Steps.Add(key);
                TelnetProperty command = new TelnetProperty("Command");
                command.Command = "mkdir /temp/done";
                project.Steps.Add(command);
                DeleteFileProperty delete = new DeleteFileProperty("Delete old", "/temp");
                delete.RemoteFile = "*.old";
                project.Steps.Add(delete);
                UpdateSeries4OSProperty os = new UpdateSeries4OSProperty("Update OS");
                os.LocalFile = "core.upd";
                project.Steps.Add(os);
                project.Steps.Add(new RebootProperty("Reboot"));
                string ldr = Path.Combine(temp, "Site_Update.ldr");
                // LoadProperty is passed as an extra type so that the serializer accepts the
                // entries in Steps.
                using (FileStream fs = new FileStream(ldr, FileMode.Create))
                    new XmlSerializer(typeof(LoadProperties), new Type[] { typeof(LoadProperty) }).Serialize(fs, project);

                JniorUpdate update = new JniorUpdate(IPAddress.Parse(device.Address));
                // Both temp folders point into the project, so the steps find index.html and
                // core.upd there.
                update.TEMP_FOLDER = temp;
                update.TEMP_FILES_FOLDER = files;
                update.FileComparison = true;
                List<string> messages = new List<string>();
                update.Information += (s, e) => { lock (messages) messages.Add(e.Message); };
                // Every step is confirmed to run.
                update.GetShouldPerformStep += (s, step) => true;
                ManualResetEvent done = new ManualResetEvent(false);
                Exception error = null;
                // The worker reports its end through RunWorkerCompleted; keeping e.Error and
                // setting done lets the test wait on the event rather than on the task.
                update.RunWorkerCompleted += (s, e) => { error = e.Error; done.Set(); };
                await Task.Run(() => update.Update(ldr));

                Assert.True(done.WaitOne(TimeSpan.FromMinutes(3)), "the update did not finish");
                Assert.True(error == null, error + "\n" + string.Join("\n", messages));
                // All seven steps must come back from the .ldr file.
                Assert.Equal(7, update._loadProps.Steps.Count);
                Assert.Contains("OS version 1.10.0", File.ReadAllText(Path.Combine(device.Root, "jniorboot.log")));
                Assert.Equal("<html>updated</html>", File.ReadAllText(Path.Combine(device.Root, "flash", "www", "index.html")));
                Assert.Contains("Greeting = hello world", File.ReadAllText(Path.Combine(device.Root, "flash", "jnior.ini")));
                Assert.True(Directory.Exists(Path.Combine(device.Root, "temp", "done")));
                Assert.False(File.Exists(Path.Combine(device.Root, "temp", "a.old")));
                Assert.True(File.Exists(Path.Combine(device.Root, "temp", "keep.txt")));
                // Counts boots over the whole run; exactly two must be logged.
                Assert.Equal(2, Regex.Matches(File.ReadAllText(Path.Combine(device.Root, "jniorsys.log")), "System booted").Count);
                Directory.Delete(temp, true);
            }
        }

        // A cancelled download stops where it is, and one whose link drops partway is not taken as complete.
        [Fact]
        public void DownloadStopsWhenCancelledAndFailsWhenTheLinkDrops()
        {
            StandInDevice device = new StandInDevice("127.0.0.5");
            try
            {
                // 300 MiB in length, with SetLength writing no data; this keeps the transfer
                // running when the test acts at 1,000,000 bytes.
                const int size = 300 * 1024 * 1024;
                using (FileStream fs = File.Create(Path.Combine(device.Root, "big.bin")))
                    fs.SetLength(size);
                // The first pass cancels; the second disposes the device mid-transfer, and the
                // finally block disposes it again.
                foreach (bool cancel in new[] { true, false })
                {
                    FtpDownload download = new FtpDownload(device.Address, new FtpFileInfo { ParentDirectory = "/", Name = "big.bin", Size = size });
                    download.Credentials = new NetworkCredential("jnior", "jnior");
                    download.DownloadFiles();
                    // Waits until about 1 MB has arrived or the download stops early.
                    while (download.IsBusy && download.CurrentFilePos < 1000000)
                        Thread.Sleep(1);
                    if (cancel)
                        download.CancelAsync();
                    else
                        device.Dispose();
                    // Waits for the worker to end in either case before checking its result.
                    while (download.IsBusy)
                        Thread.Sleep(50);

                    if (cancel)
                        Assert.True(new FileInfo(download.TempFileName).Length < size);
                    else
                        Assert.False(download.Complete);
                    // The partial temp file is removed after each pass.
                    File.Delete(download.TempFileName);
                }
            }
            finally
            {
                device.Dispose();
            }
        }

        // A refused login is not sent again when no one can be asked for another.
        [Fact]
        public void RefusedTelnetLoginIsNotRepeatedWithoutCredentialsHandler()
        {
            using (StandInDevice device = new StandInDevice("127.0.0.5"))
            using (TelnetClient telnet = new TelnetClient(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
            {
                int sent = 0;
                telnet.Information += (s, e) => { if (e.Message == "Sending password") sent++; };
                // With a wrong password and no credentials handler subscribed, Connect returns
                // false after a single "Sending password" message.
                Assert.False(telnet.Connect(device.Address, 23, new NetworkCredential("jnior", "wrong")));
                Assert.Equal(1, sent);
            }
        }
    }
}
