/*
 * Holds a device address, the current FTP request and the credentials for that device. Callers
 * obtain credentials by raising RequestCredentials and can abort a request that is in progress.
 * The request is stored through the Request property, and Abort works only on what was stored
 * there.
 */
using System;
using System.Net;
using Evraria;

namespace JniorUpdateLibrary.FTP
{
    public class FtpClient
    {
        /// <summary>
        /// The handler gets the address and the current Credentials object and returns false to
        /// decline.
        /// </summary>
        public delegate bool RequestCredentialsHandler(string ipAddress, NetworkCredential credentials);
        public event RequestCredentialsHandler RequestCredentials;

        public FtpWebRequest Request
        {
            get
            {
                return m_request;
            }
            set
            {
                m_request = value;
            }
        }

        public NetworkCredential Credentials
        {
            get;

            set;
        }

        protected string m_ipAddress = null;
        protected FtpWebRequest m_request = null;

        public FtpClient(string ipAddress)
        {
            m_ipAddress = ipAddress;
        }

        public string IpAddress
        {
            get { return m_ipAddress; }
        }

        /// <summary>
        /// Request Credentials
        /// </summary>
        public virtual NetworkCredential RequestCredentialsEx()
        {
            // With no subscriber this throws. If the handler declines, the result is null.
            // Otherwise the Credentials property is returned after the handler has seen it, so any
            // changes the handler made to that object are what the caller gets.
            if (RequestCredentials != null)
            {
                if (!RequestCredentials(m_ipAddress, Credentials))
                {
                    return null;
                }
            }
            else
            {
                throw new Exception("Credentials Required");
            }

            return Credentials;
        }

        /// <summary>
        /// Abort the Client
        /// </summary>
        public void Abort()
        {
            // Failures while aborting are logged and swallowed, so Abort never throws.
            if (m_request != null)
            {
                try
                {
                    m_request.Abort();
                }
                catch (Exception ex)
                {
                    FileLogger.Error(GetType().Name, ex);
                }
            }
        }
    }
}
