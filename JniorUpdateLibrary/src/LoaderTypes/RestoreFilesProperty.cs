/*
 * Puts back the files that earlier preserve steps saved as local temporary copies. Execute walks
 * every PreserveFilesProperty step in the current update. For each remote path in that step's
 * TempFiles map, it either replays a devices or macro CSV through the matching loader step or
 * uploads the copy over FTP to its original folder. A temporary copy is deleted only after its
 * restore succeeds, and the first failure or exception ends the step with false. FTP progress is
 * reported through a handler that also passes on cancellation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using JniorUpdateLibrary.FTP;
using System.Threading;

namespace JniorUpdateLibrary.LoaderTypes
{
    public class RestoreFilesProperty : LoadProperty
    {
        public RestoreFilesProperty()
        {
        }

        public RestoreFilesProperty(string name)
        {
            this.Name = name;
        }

        public override string GetTypeName()
        {
            return "restore Files";
        }

        public override bool Verify(JniorUpdate jniorUpdate)
        {
            return true;
        }

        public override void Validating(CancelEventArgs e)
        {
        }

        public override bool Execute(JniorUpdate jniorUpdate)
        {
            // Stored before any upload starts because upload_ProgressChanged reads JniorUpdate
            // from this instance while an upload runs.
            this.JniorUpdate = jniorUpdate;
            try
            {
                List<LoadProperty> list = this.JniorUpdate.GetSteps(typeof(PreserveFilesProperty));

                if (list.Count > 0)
                {
                    foreach (PreserveFilesProperty property in list)
                    {
                        // Each key is a remote path on the device and each value is the local
                        // temporary copy that gets restored to it.
                        Dictionary<string, string> tempFiles = property.TempFiles;
                        foreach (KeyValuePair<string, string> file in tempFiles)
                        {
                            string remoteFile = file.Key;
                            this.JniorUpdate.ReportInformation("Restoring " + remoteFile + "...");

                            // The device test comes first, so a path containing both "device" and
                            // "macro" is handled as a devices file. If a device*.csv already
                            // exists in the root, this entry is skipped, and the continue also
                            // skips the delete, so its temporary copy stays on disk.
                            if (remoteFile.Contains("device"))
                            {
                                List<string> files = this.JniorUpdate.Telnet.FindFiles("/", "device*.csv");
                                if (files.Count > 0)
                                {
                                    this.JniorUpdate.ReportInformation("A Device File already exists, aborting the restore of " + file.Key);
                                    continue;
                                }
                                else
                                {
                                    LoadDevicesFile lf = new LoadDevicesFile("Restore Device File", file.Value, true, true);
                                    lf.RemoteFile = file.Key;
                                    // Returning false here stops the whole restore and leaves this
                                    // and any later temporary copies undeleted.
                                    if (!lf.Execute(this.JniorUpdate))
                                        return false;
                                }
                            }
                            else if (remoteFile.Contains("macro"))
                            {
                                List<string> files = this.JniorUpdate.Telnet.FindFiles("/", "macro*.csv");
                                if (files.Count > 0)
                                {
                                    this.JniorUpdate.ReportInformation("A Macro File already exists, aborting the restore of " + file.Key);
                                    continue;
                                }
                                else
                                {
                                    LoadMacroFile lf = new LoadMacroFile("Restore Macro File", file.Value, true, true);
                                    lf.RemoteFile = file.Key;
                                    if (!lf.Execute(this.JniorUpdate))
                                        return false;
                                }
                            }
                            else
                            {
                                FtpFileInfo fileInfo = new FtpFileInfo();
                                // The path is split at its last slash: "/flash/x.cfg" gives folder
                                // "/flash/" and name "x.cfg". A path with no slash gives an empty
                                // folder and the whole path as the name.
                                fileInfo.ParentDirectory = remoteFile.Substring(0, remoteFile.LastIndexOf('/') + 1);
                                fileInfo.Name = remoteFile.Substring(remoteFile.LastIndexOf('/') + 1);
                                FtpUpload upload = new FtpUpload(this.JniorUpdate.IPAddress.ToString(), fileInfo);
                                upload.Credentials = jniorUpdate.Credentials;
                                upload.ProgressChanged += new ProgressChangedEventHandler(upload_ProgressChanged);
                                upload.UploadFile(file.Value);
                                // The upload runs in the background, so the step polls every half
                                // second until it is no longer busy and then checks Complete for
                                // the outcome.
                                while (upload.IsBusy)
                                    Thread.Sleep(500);
                                if (!upload.Complete)
                                    return false;
                            }

                            // Reached only after this entry was restored without a false result.
                            File.Delete(file.Value);
                        }
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        void upload_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            FtpUpload upload = (FtpUpload)sender;
            // A cancellation requested on the update is passed to the running upload here, and the
            // Complete check that follows the polling loop in Execute decides the result.
            if (this.JniorUpdate.CancellationPending)
                upload.CancelAsync();
            this.JniorUpdate.ReportInformation(e.UserState.ToString() + ": " + upload.FtpFileInfo.Name + " - " + e.ProgressPercentage + "%");
        }

    }
}
