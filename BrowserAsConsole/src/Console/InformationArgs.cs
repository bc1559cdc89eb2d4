using System;

namespace Console
{
    /// <summary>
    /// Carries a status message from a link to its Information handlers.
    /// </summary>
    public class InformationArgs : EventArgs
    {
        private string _information;

        public InformationArgs(string information)
        {
            _information = information;
        }

        public string Information
        {
            get { return _information; }
        }
    }
}
