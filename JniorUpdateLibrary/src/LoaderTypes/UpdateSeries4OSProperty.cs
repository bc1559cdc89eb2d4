/*
 * Updates the operating system of a JNIOR that is not a model whose name starts with '3'. It
 * compares the version read from the device registry with the configured Version, and with the
 * local file's build tag when those strings are equal. If they differ, it uploads the update file
 * through the inherited FTP transfer and runs "jrupdate -u" over Telnet. It can then reboot
 * through a RebootProperty and read the version again to confirm. The upload goes to "flash" or
 * "temp" depending on the free RAM that "stats" reports. RemoteFolder here is separate from the
 * base's folder, so Execute copies it over before uploading.
 */
using System;
using Evraria;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.ComponentModel;
using System.Xml.Serialization;
using ICSharpCode.SharpZipLib.Zip;
using System.Linq;
using System.Text.RegularExpressions;
using System.Text;

namespace JniorUpdateLibrary.LoaderTypes
{
    public class UpdateSeries4OSProperty : LoadFtpProperty
    {
        /// <summary>
        /// Reboot defaults to true and the remote folder starts as "temp". Execute replaces that
        /// folder once it has read the free RAM.
        /// </summary>
        private bool _reboot = true;
        private bool _connected = true;
        private string _remoteFolder = "temp";
        #region Constructors
        public UpdateSeries4OSProperty()
        {
        }
        public UpdateSeries4OSProperty(string name)
        {
            Name = name;
        }
        #endregion Constructors
        #region JaniorLoadProperty Methods
        public override string GetTypeName()
        {
            return "Update JNIOR OS";
        }
        /// <summary>
        /// The step reports that it needs no JNIOR connection.
        /// </summary>
        public override bool RequiresJniorConnection()
        {
            return false;
        }
        [Category("File Transfer"), Description("Name of the Remote Folder where the selected file will be placed"), ReadOnly(true)]
        public string RemoteFolder
        {
            get
            {
                return _remoteFolder;
            }
            set
            {
                _remoteFolder = value;
            }
        }
        /// <summary>
        /// The registry key is fixed to "$Version", and assignments are ignored.
        /// </summary>
        [Category("Version"), Description("Registry Key where the Application Version is located"), ReadOnly(true)]
        public override string VersionLocation
        {
            get
            {
                return "$Version";
            }
            set
            {
            }
        }
        [Category("Options"), Description("With this set to true the JNIOR will reboot after the OS has been updated.")]
        public bool Reboot
        {
            get
            {
                return _reboot;
            }
            set
            {
                _reboot = value;
            }
        }
        /// <summary>
        /// The first scan skips the echoed command, and the second collects the output up to the
        /// "&gt;" prompt. The value is the text after " = ", up to the next CRLF, trimmed. For
        /// example, "$Version = 1.2.3\r\n" yields "1.2.3". Any failure returns an empty string, and
        /// a value with no CRLF after it does too.
        /// </summary>
        string GetOSVersion()
        {
            this.JniorUpdate.Telnet.Send("registry $Version\r\n");
            if (!this.JniorUpdate.Telnet.ScanToPrompt("\r\n"))
            {
                this.JniorUpdate.ReportError("Could not find echo after sending registry command");
                return "";
            }
            StringBuilder resultBuffer = new StringBuilder();
            if (!this.JniorUpdate.Telnet.ScanToPrompt(">", resultBuffer))
            {
                this.JniorUpdate.ReportError("Could not find prompt after sending registry command");
                return "";
            }
            int index = resultBuffer.ToString().IndexOf(" = ");
            if (index == -1)
            {
                this.JniorUpdate.ReportError("Error Getting Version");
                return "";
            }
            string currentOSVersion = resultBuffer.ToString().Substring(index + 3);
            if (currentOSVersion.IndexOf("\r\n") >= 0)
            {
                currentOSVersion = currentOSVersion.Substring(0, currentOSVersion.IndexOf("\r\n")).Trim();
                return currentOSVersion;
            }
            else
                return "";
        }
        public override bool Execute(JniorUpdate jniorUpdate)
        {
            this.JniorUpdate = jniorUpdate;
            if (ShouldCancel())
                return false;
            // Models whose name starts with '3' skip the step with success, so a mixed batch of
            // devices can continue.
            if (this.JniorUpdate.Telnet.Model[0] == '3')
            {
                this.JniorUpdate.ReportInformation("Wrong Model for OS Update. Skipping Step");
                return true;
            }
            String desiredOSVersion = Version;
            string currentOSVersion = GetOSVersion();
            try
            {
                // Removes any earlier copy of the update file and answers "y" to each "(y/n)"
                // question until the ">" prompt, which is index 1, is seen.
                this.JniorUpdate.Telnet.Send("rm " + RemoteFolder + "/" + RemoteFile + "\r");
                while (this.JniorUpdate.Telnet.ScanToPrompt(new string[] { "(y/n)", ">" }) == 0)
                {
                    this.JniorUpdate.Telnet.Send("y");
                }
                if (Version != null && !Version.Equals(String.Empty))
                {
                    this.JniorUpdate.ReportInformation("Checking Version");
                    if (!currentOSVersion.Equals(String.Empty))
                    {
                        this.JniorUpdate.ReportInformation("Current OS Version: " + currentOSVersion);
                    }
                }
                // Equal registry strings are checked more finely. The device's build tag is taken
                // from "0x" up to the first carriage return and converted to a version, and the
                // desired version is taken from the local file's build tag.
                if (currentOSVersion.Equals(desiredOSVersion))
                {
                    string result = this.JniorUpdate.Telnet.SendCommand("reg $BuildTag");
                    if (!"".Equals(result))
                    {
                        result = result.Substring(result.IndexOf("0x"));
                        result = result.Split(new char[] { '\r' })[0];
                        currentOSVersion = JniorSupportTool.JanosUpd.GetVersionFromBuildTag(result);
                        var file = new FileInfo(GetFullLocalFileName());
                        var info = JniorSupportTool.JanosUpd.GetInformation(file);
                        desiredOSVersion = JniorSupportTool.JanosUpd.GetVersionFromBuildTag(info.BuildTag);
                    }
                }
                // A null result from the build-tag conversion counts as different and leads to an
                // update. With Version empty and a non-empty version read back, the strings
                // differ, so the file is uploaded.
                if (currentOSVersion == null || !currentOSVersion.Equals(desiredOSVersion))
                {
                    string stats = this.JniorUpdate.Telnet.SendCommand("stats\r");
                    int freeRamKb = 0;
                    foreach (string line in stats.Split("\r\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries))
                    {
                        if (line.StartsWith("Free RAM:"))
                        {
                            // For example, "Free RAM: 850 KB" gives " 850 KB" after the
                            // 9-character label, and "850" once "KB" is removed and the text is
                            // trimmed. Since 850 < 1000, the file goes to "flash". A failed parse
                            // leaves 0, which also selects "flash".
                            int.TryParse(line.Substring(9).Replace("KB", "").Trim(), out freeRamKb);
                            break;
                        }
                    }
                    RemoteFolder = freeRamKb < 1000 ? "flash" : "temp";
                    // The base transfer uses its own RemoteFolder, so the chosen folder has to be
                    // copied there before base.Execute. A false upload result ends the step.
                    RemoveFirst = true;
                    base.RemoteFolder = RemoteFolder;
                    if (!base.Execute(this.JniorUpdate))
                    {
                        return false;
                    }
                    if (ShouldCancel())
                        return false;
                    this.JniorUpdate.ReportInformation("Issue Update Command");
                    // Sends the update command, waits for the "Update to" question, confirms with
                    // "y" and waits for the prompt. None of these replies are checked.
                    this.JniorUpdate.Telnet.Send("jrupdate -u " + RemoteFolder + "/" + RemoteFile + "\r");
                    this.JniorUpdate.Telnet.ScanToPrompt("Update to");
                    this.JniorUpdate.Telnet.Send("y");
                    this.JniorUpdate.Telnet.ScanToPrompt(">");
                    if (Reboot)
                    {
                        // MustReboot is set to true before the reboot step runs. That step's
                        // return value is not used.
                        RebootProperty rebootStep = new RebootProperty("OS Update Reboot");
                        rebootStep.MustReboot = true;
                        rebootStep.Execute(this.JniorUpdate);
                    }
                    // The check is skipped when no desired version is known. Otherwise the version
                    // is read again, with the build-tag form preferred when the device returns
                    // one.
                    if (desiredOSVersion != null && !desiredOSVersion.Equals(String.Empty))
                    {
                        this.JniorUpdate.ReportInformation("Checking Version");
                        currentOSVersion = GetOSVersion();
                        string result = this.JniorUpdate.Telnet.SendCommand("reg $BuildTag");
                        if (!"".Equals(result))
                        {
                            result = result.Substring(result.IndexOf("0x"));
                            result = result.Split(new char[] { '\r' })[0];
                            currentOSVersion = JniorSupportTool.JanosUpd.GetVersionFromBuildTag(result);
                        }
                        if (!currentOSVersion.Equals(String.Empty))
                        {
                            this.JniorUpdate.ReportInformation("Current OS Version: " + currentOSVersion);
                        }
                        // Only on a match is the uploaded file deleted, answering "y" to each
                        // "(y/n)" question as before. A mismatch reports an error and returns
                        // false.
                        if (currentOSVersion.Equals(desiredOSVersion))
                        {
                            this.JniorUpdate.Telnet.Send("rm " + RemoteFolder + "/" + RemoteFile + "\r");
                            while (this.JniorUpdate.Telnet.ScanToPrompt(new string[] { "(y/n)", ">" }) == 0)
                            {
                                this.JniorUpdate.Telnet.Send("y");
                            }
                            this.JniorUpdate.ReportInformation("Update Successful!");
                        }
                        else
                        {
                            this.JniorUpdate.ReportInformation("OS Update didnt take. Trying again.");
                            this.JniorUpdate.ReportError("OS Would not update");
                            return false;
                        }
                    }
                }
                else
                {
                    this.JniorUpdate.ReportInformation("Update Not Needed");
                }
            }
            catch (Exception e)
            {
                AppLog.Error(ExceptionDetail.GetInfo(e), e);
                this.JniorUpdate._couldNotConnect = true;
                return false;
            }
            return true;
        }
        void telnet_Info(string info)
        {
            this.JniorUpdate.ReportInformation(info);
        }
        public override string ToString()
        {
            return base.ToString();
        }
        #endregion JaniorLoadProperty Methods
    }
}
