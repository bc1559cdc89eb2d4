using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using ICSharpCode.SharpZipLib.Zip;
using JniorUpdateLibrary;
using JniorUpdateLibrary.LoaderTypes;
using Xunit;

namespace JniorTools.Tests
{
    // Update steps run one at a time on a stand-in device, as a publish runs each step of a project.
    public class UpdateStepTests
    {
        /// <summary>
        /// One loopback address for every test here; each test's using disposes its device before
        /// the next test starts.
        /// </summary>
        const string Address = "127.0.0.74";

        // Runs test with an update for the device and a folder for the project's files.
        static void WithUpdate(StandInDevice device, Action<JniorUpdate, string> test)
        {
            // Sits beside the device's own tree; the finally block removes it separately.
            string files = device.Root + "-files";
            Directory.CreateDirectory(files);
            try
            {
                JniorUpdate update = new JniorUpdate(IPAddress.Parse(device.Address));
                update.TEMP_FOLDER = files;
                update.TEMP_FILES_FOLDER = files;
                test(update, files);
                // Reached only when test returns normally; the folder is deleted either way.
                update.TelnetClose();
            }
            finally
            {
                Directory.Delete(files, true);
            }
        }

        [Fact]
        public void DeleteStepDeletesOnlyTheNamedFile()
        {
            using (StandInDevice device = new StandInDevice(Address))
                WithUpdate(device, (update, files) =>
                {
                    string temp = Path.Combine(device.Root, "temp");
                    Directory.CreateDirectory(temp);
                    // a.old, data.old and a_old are near matches of one another, so a literal name
                    // must remove a.old alone.
                    foreach (string name in new[] { "a.old", "data.old", "a_old", "b.txt" })
                        File.WriteAllText(Path.Combine(temp, name), name);
                    DeleteFileProperty delete = new DeleteFileProperty("Delete", "/temp");
                    delete.RemoteFile = "a.old";

                    Assert.True(delete.Execute(update));
                    // Ordinal ordering gives a fixed expected list, whatever order the file system
                    // lists them in.
                    Assert.Equal(new[] { "a_old", "b.txt", "data.old" }, Directory.GetFiles(temp).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
                });
        }

        [Fact]
        public void StepsFailWhenTheirUploadFails()
        {
            // The unit's FTP server is off, so every upload fails.
            using (StandInDevice device = new StandInDevice(Address, "--ftp-port", "0"))
                WithUpdate(device, (update, files) =>
                {
                    // A devices file, a registry file and a two-entry zip, so each step has
                    // something to upload.
                    File.WriteAllText(Path.Combine(files, "devices.csv"), "Device Name,Type\r\n");
                    File.WriteAllText(Path.Combine(files, "registry.ini"), "[AppData]\r\nGreeting = hello\r\n");
                    using (ZipOutputStream zip = new ZipOutputStream(File.Create(Path.Combine(files, "site.zip"))))
                        foreach (string name in new[] { "www/index.html", "www/app.js" })
                        {
                            zip.PutNextEntry(new ZipEntry(name));
                            zip.Write(new byte[] { 65, 66 }, 0, 2);
                        }
                    LoadDevicesFile devices = new LoadDevicesFile("Devices");
                    devices.LocalFile = "devices.csv";
                    UpdateRegistry registry = new UpdateRegistry("Registry");
                    registry.LocalFile = "registry.ini";
                    TransferZipProperty site = new TransferZipProperty("Site");
                    site.LocalFile = "site.zip";
                    site.RemoteFolder = "/flash";

                    // JniorUpdate is set on each step before Execute; step.Name in the message
                    // shows which step did not fail.
                    foreach (LoadProperty step in new LoadProperty[] { devices, registry, site })
                    {
                        step.JniorUpdate = update;
                        Assert.False(step.Execute(update), step.Name);
                    }
                    // The zip step's LocalFile must still read as set after the failure.
                    Assert.Equal("site.zip", site.LocalFile);
                });
        }

        [Fact]
        public void PreserveStepKeepsAFileThatTwoPatternsMatchAndRunsAgain()
        {
            using (StandInDevice device = new StandInDevice(Address))
                WithUpdate(device, (update, files) =>
                {
                    Directory.CreateDirectory(Path.Combine(device.Root, "flash"));
                    File.WriteAllText(Path.Combine(device.Root, "flash", "cfg.json"), "{}");
                    PreserveFilesProperty preserve = new PreserveFilesProperty("Preserve");
                    // Both patterns match cfg.json; it must appear once in TempFiles, keyed by its
                    // remote path.
                    preserve.RemoteFiles = new[] { "flash/*.json", "flash/cfg.*" };

                    // A second Execute on the same step must succeed and still hold the single
                    // entry.
                    for (int run = 1; run <= 2; run++)
                    {
                        Assert.True(preserve.Execute(update), "run " + run);
                        Assert.Equal("flash/cfg.json", preserve.TempFiles.Keys.Single());
                        Assert.Equal("{}", File.ReadAllText(preserve.TempFiles.Values.Single()));
                    }
                    // The local copy the step saved is deleted here.
                    File.Delete(preserve.TempFiles.Values.Single());
                });
        }

        [Fact]
        public void StopStepStopsTheRunningApplication()
        {
            using (StandInDevice device = new StandInDevice(Address))
                WithUpdate(device, (update, files) =>
                {
                    Directory.CreateDirectory(Path.Combine(device.Root, "flash"));
                    File.WriteAllText(Path.Combine(device.Root, "flash", "cinema.jnior"), "app");
                    // Starts the app in the background through the device's shell, so the stop
                    // step has a process to end; ps must no longer list it afterwards.
                    update.Telnet.SendCommand("java /flash/cinema.jnior &");
                    StopApplication stop = new StopApplication("Stop");
                    stop.ApplicationName = "cinema.jnior";

                    Assert.True(stop.Execute(update));
                    Assert.DoesNotContain("cinema.jnior", update.Telnet.SendCommand("ps"));
                });
        }

        [Fact]
        public void RegistryStepWithNoValueIsSkipped()
        {
            using (StandInDevice device = new StandInDevice(Address))
                WithUpdate(device, (update, files) =>
                {
                    // A value is set first; the empty step is executed and the null step verified,
                    // and neither may change that value.
                    update.Telnet.SendCommand("registry AppData/Greeting = hello");
                    LoadRegistryProperty empty = new LoadRegistryProperty("Key", "AppData/Greeting", "");
                    LoadRegistryProperty unset = new LoadRegistryProperty("Key", "AppData/Greeting", null);
                    // Only the null step gets JniorUpdate before Verify is called.
                    unset.JniorUpdate = update;

                    Assert.True(empty.Execute(update));
                    Assert.True(unset.Verify(update));
                    Assert.Equal("AppData/Greeting = hello", update.Telnet.SendCommand("registry AppData/Greeting").Trim());
                });
        }

        [Fact]
        public void Series4OsStepRunsWithoutAnUpdateSetBeforehand()
        {
            using (StandInDevice device = new StandInDevice(Address))
                WithUpdate(device, (update, files) =>
                {
                    // The same header the project test uses, which the boot log must report as OS
                    // version 1.10.0, with no earlier step preparing the update.
                    File.WriteAllText(Path.Combine(files, "core.upd"), "OSUPD 0x010a0000\n image");
                    UpdateSeries4OSProperty os = new UpdateSeries4OSProperty("OS");
                    os.LocalFile = "core.upd";

                    Assert.True(os.Execute(update));
                    Assert.Contains("OS version 1.10.0", File.ReadAllText(Path.Combine(device.Root, "jniorboot.log")));
                });
        }

        [Fact]
        public void Series3OsStepChecksTheVersionOnlyWhenTheFileHasOne()
        {
            // The stand-in never runs an uploaded series 3 OS, so its version stays 1.9.0.
            using (StandInDevice device = new StandInDevice(Address, "--model", "310"))
                WithUpdate(device, (update, files) =>
                {
                    List<string> messages = new List<string>();
                    update.Information += (s, e) => { lock (messages) messages.Add(e.Message); };
                    File.WriteAllText(Path.Combine(files, "plain.upd"), "image");
                    // v12.upd holds a version string and plain.upd holds none; both are uploaded
                    // as jr310.upd.
                    File.WriteAllText(Path.Combine(files, "v12.upd"), "image 1.2./*++*/");
                    foreach (string file in new[] { "plain.upd", "v12.upd" })
                    {
                        UpdateJniorOSProperty os = new UpdateJniorOSProperty("OS");
                        os.LocalFile = file;
                        os.RemoteFile = "jr310.upd";
                        os.JniorUpdate = update;

                        // Without a version in the file the upload is not checked; with one, an OS that does not take fails.
                        Assert.Equal(file == "plain.upd", os.Execute(update));
                        // The upload lands either way: after each step, the device's jr310.upd
                        // matches that step's local file.
                        Assert.Equal(File.ReadAllText(Path.Combine(files, file)), File.ReadAllText(Path.Combine(device.Root, "jr310.upd")));
                    }
                    // Counted over both runs together.
                    lock (messages)
                        Assert.Equal(3, messages.Count(m => m == "Reboot Complete"));
                });
        }
    }
}
