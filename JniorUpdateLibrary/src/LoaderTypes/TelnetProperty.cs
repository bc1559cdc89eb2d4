/*
 * Sends one user-defined command line over the JNIOR's Telnet session and reports what the device
 * prints back. If the reply contains an "OK to proceed?" question, it answers "y" and reads the
 * output that follows. Errors are logged and turn into a false result.
 */
using System;
using Evraria;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Text;

namespace JniorUpdateLibrary.LoaderTypes
{
    public class TelnetProperty : LoadProperty
    {
        string _command = null;
        #region Constructors
        public TelnetProperty()
        {
        }
        public TelnetProperty(string name)
        {
            Name = name;
        }
        #endregion Constructors
        #region Properties
        [Category("Telnet"), Description("The Telnet command to execute"), ReadOnly(false)]
        public string Command
        {
            get
            {
                return _command;
            }
            set
            {
                _command = value;
            }
        }
        #endregion Properties
        #region JaniorLoadProperty Methods
        public override string GetTypeName()
        {
            return "Telnet Command";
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
            // A missing command fails the step before anything is sent.
            if (_command == null)
            {
                this.JniorUpdate.ReportError("There is not a command defined");
                return false;
            }
            this.JniorUpdate = jniorUpdate;
            try
            {
                StringBuilder resultBuffer = new StringBuilder();
                this.JniorUpdate.ReportInformation("Executing Telnet Command: " + _command);
                // Literal backslash sequences typed as text, such as "\r" and "\n", are turned
                // into real control characters. Because the field itself is overwritten, Command
                // holds the converted text after the first run.
                _command = _command.Replace("\\r", "\r");
                _command = _command.Replace("\\n", "\n");
                this.JniorUpdate.Telnet.Send(_command + "\r");
                // The first scan reads past the echoed command line. The second collects the
                // output up to a ">" prompt or a question mark into resultBuffer.
                this.JniorUpdate.Telnet.ScanToPrompt("\r");
                this.JniorUpdate.Telnet.ScanToPrompt(new string[] { ">", "\\?" }, 60, resultBuffer);
                string result = resultBuffer.ToString();
                this.JniorUpdate.ReportInformation("Telnet Command Received: " + result);
                // The question check ignores case. After sending "y", the echo is skipped again
                // and a fresh buffer collects output up to the next ">" prompt.
                if (result.ToLower().Contains("ok to proceed?"))
                {
                    this.JniorUpdate.Telnet.Send("y");
                    this.JniorUpdate.Telnet.ScanToPrompt("\r");
                    resultBuffer = new StringBuilder();
                    this.JniorUpdate.Telnet.ScanToPrompt(">", 60, resultBuffer);
                    result = resultBuffer.ToString();
                    this.JniorUpdate.ReportInformation("Telnet Command Received: " + result);
                }
            }
            catch (Exception e)
            {
                this.JniorUpdate.ReportError("Error Executing Telnet Command");
                FileLogger.Error(this.JniorUpdate.IPAddress.ToString(), ExceptionDetail.GetInfo(e));
                return false;
            }
            this.JniorUpdate.ReportInformation("Telnet Command Executed Successfully");
            return true;
        }
        #endregion JaniorLoadProperty Methods
    }
}
