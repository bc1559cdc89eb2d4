/*
 * Sets one device registry key over telnet and confirms the result by reading the key back.
 * Execute adapts the value to the device model, writes it, reads the key, and compares the reply
 * with the configured value, or with "not defined" when the value is only spaces; a step with
 * no value is skipped. Verify repeats only the read-back check. A successful write adds this
 * step's reboot flag into the update's shared reboot flag, and Validating rejects keys at the
 * root of the registry.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Diagnostics;
using System.Text;

namespace JniorUpdateLibrary.LoaderTypes
{
    public class LoadRegistryProperty : LoadProperty
    {
        private string m_regKey;
        private string m_regValue;
        private bool m_reboot;

        public LoadRegistryProperty()
        {
        }

        public LoadRegistryProperty(string name)
        {
            Name = name;
        }

        public LoadRegistryProperty(string name, string regKey, string regValue)
            : this(name)
        {
            RegKey = regKey;
            RegValue = regValue;
        }

        public override string GetTypeName()
        {
            return "Registry Key";
        }

        public override bool RequiresJniorConnection()
        {
            return false;
        }

        [Category("Registry"),
        Description("Name of the Registry Key")]
        public string RegKey
        {
            get { return m_regKey; }
            set { m_regKey = value; }
        }

        [Category("Registry"),
        Description("Value of the Registry Key")]
        public string RegValue
        {
            get { return m_regValue; }
            set { m_regValue = value; }
        }

        /// <summary>
        /// Saved as an XML attribute. When it is true, a successful Execute marks the whole update
        /// as needing a reboot.
        /// </summary>
        [XmlAttribute(AttributeName = "RebootRequired", DataType = "boolean"),
        Category("General"),
        Description("Whether this property requires a reboot")]
        public bool RebootRequired
        {
            get { return m_reboot; }
            set { m_reboot = value; }
        }

        public override bool Execute(JniorUpdate jniorUpdate)
        {
            // Stored first because every report and telnet call below goes through the JniorUpdate
            // property.
            this.JniorUpdate = jniorUpdate;
            if (RegValue == null || RegValue.Equals(String.Empty))
            {
                JniorUpdate.ReportInformation("Registry Key not defined.  Skipping step");
                return true;
            }

            try
            {
                string tmpRegValue = RegValue;
                // Only models whose name starts with '3' get the value exactly as typed. On other
                // models each backslash is doubled, so a\b is sent as a\\b.
                if (JniorUpdate.Telnet.Model[0] != '3') // use double backslashes for older models of jniors
                {
                    tmpRegValue = RegValue.Replace("\\", "\\\\");
                }

                
                JniorUpdate.ReportInformation("In Progress");
                string telnetCommand;
                if (RegValue.Trim().Contains(" "))
                {
                    telnetCommand = "registry " + RegKey + " = \"" + tmpRegValue + "\"\r\n";
                }
                else
                {
                    telnetCommand = "registry " + RegKey + " = " + tmpRegValue + "\r\n";
                }
                JniorUpdate.ReportInformation("Setting registry key: " + telnetCommand);
                JniorUpdate.Telnet.Send(telnetCommand);
                // Failing to reach the prompt is only reported; the step still goes on to the
                // read-back, which decides the result.
                if (!JniorUpdate.Telnet.ScanToPrompt(">"))
                {
                    JniorUpdate.ReportError("Could not set registry key");
                }

                // The key is read back so the result shows what the device stored, not just that
                // the command was accepted.
                telnetCommand = "registry " + RegKey + "\r\n";
                Evraria.FileLogger.Info(
                    this.JniorUpdate.IPAddress.ToString(),
                    "Reading registry key: " + telnetCommand
                    );
                JniorUpdate.Telnet.Send(telnetCommand);

                // This appears to read back the command for us.  Just eat it.
                StringBuilder capture = new StringBuilder();
                if (!JniorUpdate.Telnet.ScanToPrompt("\r\n"))
                {
                }

                // Now read the response back.
                if (!JniorUpdate.Telnet.ScanToPrompt(">", capture))
                {
                    JniorUpdate.ReportError("Could not read registry key");
                }

                JniorUpdate.ReportInformation(
                    capture.ToString(),
                    SourceLevels.Verbose);

                // If we are trying to delete the key, lets make sure it says "not defined".
                if (String.IsNullOrEmpty(tmpRegValue.Trim()))
                {
                    // A blank value asks the device to remove the key, so success means the reply
                    // calls the key not defined, checked without regard to case.
                    if ( !capture.ToString().ToLower().Contains("not defined") )
                    {
                        JniorUpdate.ReportError("Error Setting Registry Key");
                        return false;
                    }
                }
                else
                {
                    // Get the new key value
                    int index = capture.ToString().IndexOf(" = ");
                    // For a non-blank value, a reply with no " = " means the key was not stored.
                    if (index == -1 && !String.IsNullOrEmpty(tmpRegValue.Trim()))
                    {
                        JniorUpdate.ReportError("Error Setting Registry Key");
                        return false;
                    }

                    string readValue = capture.ToString().Substring(index + 3);
                    if (readValue.IndexOf("\r\n") >= 0)
                    {
                        readValue = readValue.Substring(0, readValue.IndexOf("\r\n")).Trim();
                    }

                    // Now see if the value we wrote is correct.  Telnet does a really good
                    // job of keeping the password obfuscated so we just have to let it
                    // slide.  ;p
                    if (!RegValue.Equals(readValue)
                        && !"*****".Equals(readValue)
                        )
                    {
                        // Reached when the read-back differs from the configured value before
                        // backslash doubling, and is also not the masked reply of five asterisks.
                        JniorUpdate.ReportError("Error Setting Registry Key");
                        return false;
                    }
                }
                // Uses OR-assignment so a reboot requested by an earlier step is never cleared by
                // this one.
                JniorUpdate._rebootNeeded |= m_reboot;
            }
            catch (Exception ex)
            {
				JniorUpdate.ReportInformation(ExceptionDetail.GetInfo(ex));
                return false;
            }
            return true;
        }

        public override string ToString()
        {
            return "Registry Key: Reg Key=" + m_regKey + ", Reg Value=" + m_regValue;
        }

        public override void Validating(CancelEventArgs e)
        {
            // A null key is accepted. Otherwise the key needs a '/' that is not its last
            // character, so "Sys" and "Sys/" are rejected while "Sys/Name" passes.
            if (RegKey == null) return;
            int index = RegKey.IndexOf("/");
            if (index < 0 || index == RegKey.Length - 1)
            {
                JniorUpdate.ReportError("Can not write a registry key to the root of the registry");
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Reads the same key without writing it, using the same echo handling and parsing as
        /// Execute. Here the reply must equal RegValue exactly, with no allowance for a masked
        /// value.
        /// </summary>
        public override bool Verify(JniorUpdate jniorUpdate)
        {
            // Check to see if they input a valid object.

            string regValue = m_regValue;
            if (regValue == null || regValue.Equals(String.Empty))
            {
                JniorUpdate.ReportInformation("Registry Key not defined.  Skipping step");
                return true;
            }

            string telnetCommand = "registry " + RegKey + "\r\n";
            Evraria.FileLogger.Info(
                this.JniorUpdate.IPAddress.ToString(),
                "Reading registry key: " + telnetCommand
                );
            JniorUpdate.Telnet.Send(telnetCommand);

            // This appears to read back the command for us.  Just eat it.
            StringBuilder capture = new StringBuilder();
            if (!JniorUpdate.Telnet.ScanToPrompt("\r\n"))
            {
            }

            // Now read the response back.
            if (!JniorUpdate.Telnet.ScanToPrompt(">", capture))
            {
                JniorUpdate.ReportError("Could not read registry key");
            }

            JniorUpdate.ReportInformation(
                capture.ToString(),
                SourceLevels.Verbose);

            // If we are trying to delete the key, lets make sure it says "not defined".
            if (String.IsNullOrEmpty(regValue.Trim()))
            {
                if (!capture.ToString().ToLower().Contains("not defined"))
                {
                    JniorUpdate.ReportError("Error Setting Registry Key");
                    return false;
                }
            }
            else
            {
                // Get the new key value
                int index = capture.ToString().IndexOf(" = ");
                if (index == -1 && !String.IsNullOrEmpty(regValue.Trim()))
                {
                    JniorUpdate.ReportError("Error Setting Registry Key");
                    return false;
                }

                string readValue = capture.ToString().Substring(index + 3);
                if (readValue.IndexOf("\r\n") >= 0)
                {
                    readValue = readValue.Substring(0, readValue.IndexOf("\r\n")).Trim();
                }

                if (!RegValue.Equals(readValue))
                {
                    JniorUpdate.ReportError("Error Setting Registry Key");
                    return false;
                }
            }
            return true;
        }
    }
}
