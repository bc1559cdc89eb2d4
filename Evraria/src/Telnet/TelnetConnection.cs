/*
 * A plain telnet session with a JNIOR: the constructor connects, ReadTo collects the text up to and
 * including a marker (or gives null when the marker does not come in time), WriteLine sends a command
 * line, and Login answers the login prompts once "login:" has been read.
 */
using System;
using System.Net.Sockets;
using System.Text;

namespace Evraria.Telnet
{
    public class TelnetConnection : IDisposable
    {
        private TcpClient _tcpClient;
        private NetworkStream _stream;
        private StringBuilder _received = new StringBuilder();

        public TelnetConnection(string host, int port)
        {
            _tcpClient = new TcpClient(host, port);
            _stream = _tcpClient.GetStream();
        }

        public string ReadTo(int timeout, string marker)
        {
            return ReadToAny(timeout, marker);
        }

        public void WriteLine(string line)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(line + "\r\n");
            _stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Sends the user name, waits for the password prompt, sends the password and then waits for
        /// the command prompt. False when the unit answers "Login incorrect" or does not answer.
        /// </summary>
        public bool Login(string userName, string password)
        {
            WriteLine(userName);
            if (ReadToAny(5000, "assword:") == null)
                return false;
            WriteLine(password);
            string s = ReadToAny(10000, ">", "incorrect");
            return s != null && !s.Contains("incorrect");
        }

        private string ReadToAny(int timeout, params string[] markers)
        {
            DateTime end = DateTime.Now.AddMilliseconds(timeout);
            byte[] buffer = new byte[4096];
            while (true)
            {
                string text = _received.ToString();
                foreach (string marker in markers)
                {
                    int index = text.IndexOf(marker);
                    if (index != -1)
                    {
                        _received.Remove(0, index + marker.Length);
                        return text.Substring(0, index + marker.Length);
                    }
                }
                int remaining = (int)(end - DateTime.Now).TotalMilliseconds;
                if (remaining <= 0 || !_tcpClient.Client.Poll(remaining * 1000, SelectMode.SelectRead))
                    return null;
                int count = _stream.Read(buffer, 0, buffer.Length);
                if (count == 0)
                    return null;
                _received.Append(Encoding.ASCII.GetString(buffer, 0, count));
            }
        }

        public void Dispose()
        {
            _tcpClient.Close();
        }
    }
}
