/*
 * The delegates the update, telnet and FTP classes raise: a status message for the host, and a
 * request for new credentials (null when the user declines).
 */
using System;
using System.Diagnostics;
using System.Net;

namespace JniorUpdateLibrary
{
    public class Delegates
    {
        public delegate void InformationHandler(object sender, InformationEventArgs args);
        public delegate NetworkCredential RequestCredentialsHandler(object sender);
    }

    public class InformationEventArgs : EventArgs
    {
        public string _message;

        public InformationEventArgs(string message, SourceLevels level)
        {
            _message = message;
            Level = level;
        }

        public string Message
        {
            get { return _message; }
        }

        public SourceLevels Level { get; private set; }
    }
}
