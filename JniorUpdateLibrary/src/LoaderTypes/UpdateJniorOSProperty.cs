/*
 * Updates the device operating system by uploading jr310.upd through the base FTP transfer. It
 * then optionally reboots and reads the $Version registry value back to confirm the change.
 * Execute skips models whose number starts with 4, and on models 312 and 314 it throws when the
 * target version's first character is below 4. It does nothing when the running version already
 * equals the target; otherwise it makes up to two upload attempts. GetOSVersion and the model
 * check both parse the "name = value" reply that the shell's registry command prints.
 */
using System;
using System.Text;
using JniorUpdateLibrary.FTP;
using System.ComponentModel;
using System.IO.Ports;
using Evraria;

namespace JniorUpdateLibrary.LoaderTypes
{
    public class UpdateJniorOSProperty : LoadFtpProperty
    {
        bool _reboot = true;
        bool _connected = true;

        public UpdateJniorOSProperty()
        {
        }

        public UpdateJniorOSProperty(string name)
        {
            this.Name = name;
        }

        public override string GetTypeName()
        {
            return "Update JNIOR OS";
        }

        public override bool RequiresJniorConnection()
        {
            return false;
        }

        [Category("File Transfer")]
        [ReadOnly(true)]
        [Description("Name of the Remote Folder where the selected file will be placed")]
        public string RemoteFolder
        {
            get
            {
                return "";
            }
            set {}
        }

        [Category("File Transfer")]
        [ReadOnly(true)]
        [Description("Name of the File on the JNIOR")]
        public string RemoteFile
        {
            get
            {
                return "jr310.upd";
            }
            set
            {
                // The setter discards the given value and stores the fixed file name in the base
                // property instead.
                base.RemoteFile = "jr310.upd";
            }
        }

        [Category("File Transfer")]
        [ReadOnly(true)]
        [Description("Whether the file will be deleted before the new one is transfered.  This is important when moving files to the /flash directory.")]
        public bool RemoveFirst
        {
            get { return true; }
            // Unlike the folder and name setters, this one passes its value through; Execute sets
            // it to true before each upload.
            set { base.RemoveFirst = value; }
        }

        [Category("Version")]
        [ReadOnly(true)]
        [Description("Registry Key where the Application Version is located")]
        public override string VersionLocation
        {
            get { return "$Version"; }
            set { }
        }

        [Category("Options")]
        [Description("With this set to true the JNIOR will reboot after the OS has been updated.")]
        public bool Reboot
        {
            get { return _reboot; }
            set { _reboot = value; }
        }

        /// <summary>
        /// Sends "registry $Version", waits for the echoed command line, captures the reply up to
        /// the "&gt;" prompt, and returns the text between " = " and the next CRLF, trimmed. For a
        /// reply "$Version = 1.2 \r\n" it returns "1.2". Any failure returns an empty string, and a
        /// missing echo, prompt or separator is also reported as an error.
        /// </summary>
        private string GetOSVersion()
        {
            this.JniorUpdate.Telnet.Send("registry $Version\r\n");
            if (!this.JniorUpdate.Telnet.ScanToPrompt("\r\n"))
            {
                this.JniorUpdate.ReportError("Could not find echo after sending registry command");
                return "";
            }
            StringBuilder output = new StringBuilder();
            if (!this.JniorUpdate.Telnet.ScanToPrompt(">", output))
            {
                this.JniorUpdate.ReportError("Could not find prompt after sending registry command");
                return "";
            }
            
            int index = output.ToString().IndexOf(" = ");
            if (index == -1)
            {
                this.JniorUpdate.ReportError("Error Getting Version");
                return "";
            }
            string version = output.ToString().Substring(index + 3);
            if (version.IndexOf("\r\n") < 0)
            {
                return "";
            }
            version = version.Substring(0, version.IndexOf("\r\n")).Trim();
            return version;
        }

        public override bool Execute(JniorUpdate jniorUpdate)
        {
            this.JniorUpdate = jniorUpdate;

            // Lets a pending cancellation stop the step before any command is sent.
            if (ShouldCancel())
                return false;

            // A model whose number starts with '4' counts as success, so the rest of the update
            // can continue.
            if (this.JniorUpdate.Telnet.Model[0] == '4')
            {
                this.JniorUpdate.ReportInformation("Wrong Model for OS Update. Skipping Step");
                return true;
            }

            StringBuilder output = null;

            string version = this.Version;

            string currentVersion = GetOSVersion();
            // A target such as "3.x" has a first character below '4' and so triggers the model
            // check. The UpdateFailedException is raised outside the try below, so it reaches the
            // caller instead of becoming a false result.
            if (!string.IsNullOrEmpty(version) && version[0] < '4')
            {
                this.JniorUpdate.Telnet.Send("registry $Model\r\n");
                if (!this.JniorUpdate.Telnet.ScanToPrompt("\r\n"))
                {
                    this.JniorUpdate.ReportError("Could not find echo after sending registry command");
                    return false;
                }
                output = new StringBuilder();
                if (!this.JniorUpdate.Telnet.ScanToPrompt(">", output))
                {
                    this.JniorUpdate.ReportError("Could not find prompt after sending registry command");
                    return false;
                }
                int index = output.ToString().IndexOf(" = ");
                if (index == -1)
                {
                    this.JniorUpdate.ReportError("Error Getting Model");
                    return false;
                }
                string model = output.ToString().Substring(index + 3);
                // Without a CRLF, the rest of the reply is kept as it is, untrimmed.
                if (model.IndexOf("\r\n") >= 0)
                {
                    model = model.Substring(0, model.IndexOf("\r\n")).Trim();
                }
                if (model.Equals("312") || model.Equals("314"))
                {
                    this.JniorUpdate.ReportInformation("Cannot run OS version " + version + " on the Model " + model);
                    throw new UpdateFailedException("Cannot run OS version " + version + " on the Model " + model);
                }
            }

            try
            {
                // count allows two attempts. A failed check decrements it to 1 and loops again,
                // and a second failure leaves it at 0 and ends the loop. Any break leaves count at
                // 1 or 2, so 0 means neither attempt produced the target version.
                int count = 2;
                do
                {
                    if (version != null && !version.Equals(String.Empty))
                    {
                        this.JniorUpdate.ReportInformation("Checking Version");
                        if (!currentVersion.Equals(String.Empty))
                        {
                            this.JniorUpdate.ReportInformation("Current OS Version: " + currentVersion);
                        }
                    }
                    // An empty target and an empty current version compare equal, so no upload
                    // happens. With a null target the upload runs once, and the loop ends at the
                    // later else break because there is no version to check.
                    if (currentVersion == null || !currentVersion.Equals(version))
                    {
                        this.RemoveFirst = true;
                        if (!base.Execute(this.JniorUpdate))
                        {
                            return false;
                        }
                        if (ShouldCancel())
                            return false;

                        if (_reboot)
                        {
                            // restart jnior
                            RebootProperty reboot = new RebootProperty("OS Update Reboot");
                            reboot.MustReboot = true;
                            // The reboot's result is not checked; the version read that follows
                            // shows whether the update took effect.
                            reboot.Execute(JniorUpdate);
                        }
                    }
                    else
                    {
                        this.JniorUpdate.ReportInformation("Update Not Needed");
                        break;
                    }
                    
                    if (version != null && !version.Equals(String.Empty))
                    {
                        this.JniorUpdate.ReportInformation("Checking Version");
                        currentVersion = GetOSVersion();
                        if (!currentVersion.Equals(String.Empty))
                        {
                            this.JniorUpdate.ReportInformation("Current OS Version: " + currentVersion);
                        }
                        if (currentVersion.Equals(version))
                        {
                            this.JniorUpdate.ReportInformation("Update Successful!");
                            break;
                        }
                        else
                        {
                            this.JniorUpdate.ReportInformation("OS Update didnt take. Trying again.");
                        }
                    }
                    else
                        break;

                } while (--count > 0);
                if (count == 0)
                {
                    this.JniorUpdate.ReportError("OS Would not update");
                    return false;
                }

            }
            catch (Exception e)
            {
                FileLogger.Error(this.JniorUpdate.IPAddress.ToString(), ExceptionDetail.GetInfo(e));
                // Any exception during upload, reboot or version checks is logged and recorded by
                // setting _couldNotConnect before the step fails.
                this.JniorUpdate._couldNotConnect = true;
                return false;
            }
            return true;
        }

        private void telnet_Info(string info)
        {
            this.JniorUpdate.ReportInformation(info);
        }

        public override string ToString()
        {
            return base.ToString();
        }
    }
}
