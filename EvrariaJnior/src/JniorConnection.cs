/*
 * Maintains a client session with a network I/O device over TCP. It opens the socket, asking the
 * device's web server for the protocol port when needed. It turns command objects into framed
 * packets, and a background loop reads framed replies, parses them into the shared input, output,
 * registry and clock state, and raises events. Request methods reset a wait handle or clear a
 * pending value, send a command, then block until the receive loop signals or fills in the reply,
 * or a timeout passes. A TextualResponse reply switches the reader and writer to TLS mid-session,
 * and sends wait while that happens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

namespace Evraria.Jnior
{
    /// <summary>
    /// Holds one device's socket, streams and last reported state. The receive loop can replace the
    /// public input and output arrays, not only update them, so callers should read them again
    /// after each monitor event instead of keeping references.
    /// </summary>
    public class JniorConnection
    {
        #region Private Members
        /// <summary>
        /// Shared socket, and also the lock object for writes to _bw, so packet sends and
        /// keep-alive bytes do not interleave.
        /// </summary>
        private TcpClient _tcpClient;
        /// <summary>
        /// Reader and writer over the socket stream. After a TLS upgrade the receive loop swaps
        /// both for ones over an SslStream, so code must read these fields each time rather than
        /// caching them.
        /// </summary>
        private BinaryReader _br;
        private BinaryWriter _bw;
        /// <summary>
        /// True while the receive loop runs the TLS handshake. SendPacket polls it every 100 ms and
        /// holds its write, and an exception while it is set ends the receive loop.
        /// </summary>
        private bool _securing;
        private string _host;
        /// <summary>
        /// Connect treats 0 as "ask the device over HTTP" and -1 as invalid.
        /// </summary>
        private int _port = 9200;
        private JniorRegistry _registry = new JniorRegistry();
        /// <summary>
        /// Sized 8 for the default model. ParseMonitor replaces both arrays with 4 inputs and 12
        /// outputs for jr312, and with 12 inputs and 4 outputs for jr314.
        /// </summary>
        public JniorInputs[] InternalInputs = new JniorInputs[8];
        public JniorOutputs[] InternalOutputs = new JniorOutputs[8];
        /// <summary>
        /// Empty until an external monitor packet supplies counts. ParseExternalMonitor reallocates
        /// an array only when its count changes.
        /// </summary>
        public ExternalJniorInputs[] ExternalInputs = new ExternalJniorInputs[0];
        public ExternalJniorOutputs[] ExternalOutputs = new ExternalJniorOutputs[0];
        /// <summary>
        /// Raw 64-bit clock value from the last monitor or clock reply, already converted to host
        /// byte order.
        /// </summary>
        private long _time;
        private MODEL _model;
        private string _osVersion = String.Empty;
        /// <summary>
        /// Written by ParseNonce on the receive thread and read by the digest login after
        /// _nonceRequestEvent is set.
        /// </summary>
        private string _nonce;
        /// <summary>
        /// Each handle is reset by a request method before it sends and set by the matching Parse
        /// method. A reply that arrives between the send and the wait therefore still releases the
        /// wait.
        /// </summary>
        private ManualResetEvent _nonceRequestEvent = new ManualResetEvent(false);
        private ManualResetEvent _loginEvent = new ManualResetEvent(false);
        private ManualResetEvent _writeEvent = new ManualResetEvent(false);
        private ManualResetEvent _monitorEvent = new ManualResetEvent(false);
        private ManualResetEvent _externalMonitorEvent = new ManualResetEvent(false);
        private System.DateTime _jniorTime = DateTime.MinValue;
        private LOGIN_LEVEL _loginLevel;
        /// <summary>
        /// Device ids from the last enumeration reply. The array is replaced whole, sized to the
        /// reported total.
        /// </summary>
        private long[] _externalDevices = new long[0];
        /// <summary>
        /// Keys that a ReadRegistryKeys call is waiting on, indexed by UniqueId. ParseReadRegistry
        /// writes values into these same objects, and the caller polls them for a non-null Value.
        /// </summary>
        private Dictionary<int, JniorRegistryKey> _pendingRegistryKeyValues = new Dictionary<int, JniorRegistryKey>();
        /// <summary>
        /// Number of keys the device reported as written. It is zeroed before each write request.
        /// </summary>
        private int _writeKeyCount;
        /// <summary>
        /// Deadline after which the receive loop sends a keep-alive byte. It stays at MaxValue
        /// until the loop or a successful send sets a real time.
        /// </summary>
        private System.DateTime _keepAliveTimeout = DateTime.MaxValue;
        /// <summary>
        /// Node names of list requests, in send order. ParseListRegistry dequeues one per reply, so
        /// replies are matched to requests by order alone.
        /// </summary>
        private Queue<string> _registryListings = new Queue<string>();
        #endregion
        #region Events
        public event EventHandler ConnectionSuccess;
        public event EventHandler ConnectionFailed;
        public event EventHandler ConnectionLost;
        public delegate void PacketHandler(object sender, PacketEventArgs args);
        public event PacketHandler PacketSent;
        public event PacketHandler PacketReceived;
        public event PacketHandler LoginReceived;
        public event PacketHandler MonitorReceived;
        public event PacketHandler DateTimeReceived;
        public event PacketHandler ExternalMonitorReceived;
        public event PacketHandler CustomCommandResponseReceived;
        public event PacketHandler ReadRegistryResponseReceived;
        public event PacketHandler WriteRegistryResponseReceived;
        public event PacketHandler ListRegistryResponseReceived;
        public event PacketHandler ExternalDeviceEnumerationReceived;

        /// <summary>
        /// Invokes each subscriber separately through BeginInvoke, so handlers run on thread-pool
        /// threads, possibly concurrently, without blocking the receive loop. Each subscriber must
        /// be an EventHandler or the cast in the loop throws.
        /// </summary>
        public void FireConnectionEventAsync(Delegate handler, EventArgs args)
        {
            if (handler == null)
                return;
            Delegate[] invocationList = handler.GetInvocationList();
            foreach (EventHandler del in invocationList)
                del.BeginInvoke(this, args, null, null);
        }

        /// <summary>
        /// Works the same way for PacketHandler subscribers. All handlers receive the same
        /// PacketEventArgs instance, so a change one handler makes is visible to the others.
        /// </summary>
        public void FirePacketEventAsync(Delegate handler, PacketEventArgs args)
        {
            if (handler == null)
                return;
            Delegate[] invocationList = handler.GetInvocationList();
            foreach (PacketHandler del in invocationList)
                del.BeginInvoke(this, args, null, null);
        }
        #endregion
        #region Properties
        public string Host
        {
            get { return _host; }
            set { _host = value; }
        }
        public int Port
        {
            get { return _port; }
            set { _port = value; }
        }
        public JniorRegistry Registry
        {
            get { return _registry; }
        }
        public MODEL Model
        {
            get { return _model; }
        }
        public string OSVersion
        {
            get { return _osVersion; }
        }
        public LOGIN_LEVEL LoginLevel
        {
            get { return _loginLevel; }
            set { _loginLevel = value; }
        }
        /// <summary>
        /// Depends on Model, which stays at its default Model310 until the first monitor packet, so
        /// this reads 8 before then.
        /// </summary>
        public int InternalInputCount
        {
            get
            {
                switch (Model)
                {
                    case MODEL.Model312:
                        return 4;
                    case MODEL.Model314:
                        return 12;
                    default:
                        return 8;
                }
            }
        }
        /// <summary>
        /// Packs input states into an int with input 1 in bit 0: the loop starts at the highest
        /// index and shifts left before each add. With 8 inputs where only inputs 1 and 3 have
        /// State 1, the passes give 0,…,0,1,2,5, so the result is 0b101 = 5. Each State is assumed
        /// to be 0 or 1.
        /// </summary>
        public int Inputs
        {
            get
            {
                int result = 0;
                for (int i = InternalInputCount - 1; i >= 0; i--)
                {
                    result <<= 1;
                    result += InternalInputs[i].State;
                }
                return result;
            }
        }
        public JniorInputs[] Input
        {
            get { return InternalInputs; }
        }
        public int InternalOutputCount
        {
            get
            {
                switch (Model)
                {
                    case MODEL.Model312:
                        return 12;
                    case MODEL.Model314:
                        return 4;
                    default:
                        return 8;
                }
            }
        }
        /// <summary>
        /// Uses the same packing as Inputs, but the external outputs are shifted in first, so they
        /// end up above the internal ones. Internal output 1 is bit 0, and external output 1 is bit
        /// InternalOutputCount, which is bit 8 on the default model.
        /// </summary>
        public int Outputs
        {
            get
            {
                int result = 0;
                for (int i = (ExternalOutputs.Length) - 1; i >= 0; i--)
                {
                    result <<= 1;
                    result += ExternalOutputs[i].State;
                }
                for (int i = InternalOutputCount - 1; i >= 0; i--)
                {
                    result <<= 1;
                    result += InternalOutputs[i].State;
                }
                return result;
            }
        }
        public JniorOutputs[] Output
        {
            get { return InternalOutputs; }
        }
        public System.DateTime JniorTime
        {
            get { return _jniorTime; }
        }
        public long[] ExternalDevices
        {
            get
            {
                lock (_externalDevices)
                {
                    return _externalDevices;
                }
            }
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Fills the slots for the default model so the packed properties and the output commands
        /// have objects to read before any monitor packet arrives.
        /// </summary>
        public JniorConnection()
        {
            for (int i = 0; i < InternalInputCount; i++)
                InternalInputs[i] = new JniorInputs();
            for (int i = 0; i < InternalOutputCount; i++)
                InternalOutputs[i] = new JniorOutputs();
        }
        public JniorConnection(string host, int port) : this()
        {
            _host = host;
            _port = port;
        }
        public bool SendCommand(object cmd)
        {
            // The node name is queued before sending so that ParseListRegistry can prefix the
            // children in the matching reply.
            if (cmd is JniorListRegistry)
                _registryListings.Enqueue(((JniorListRegistry)cmd).RegistryNode);
            using (MemoryStream ms = new MemoryStream())
            {
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    // Serializes the command's public fields. The first byte written must be the
                    // packet command code, which SendPacket splits off.
                    LoadStruct(cmd, bw);
                    // A successful send also pushes the keep-alive deadline out; SendPacket
                    // already does this on success.
                    bool success = SendPacket(ms.ToArray());
                    if (success)
                        UpdateKeepAliveTimeout();
                    return success;
                }
            }
        }
        #endregion
        #region Private Methods

        /// <summary>
        /// Writes one boxed primitive. Integers and doubles are converted to network (big-endian)
        /// order, and strings get BinaryWriter's 7-bit length prefix. Byte arrays are written raw
        /// with no length, and any other type writes nothing.
        /// </summary>
        private void LoadType(object value, BinaryWriter bw)
        {
            string typeName = value.GetType().FullName;
            if (typeName == null) return;
            if (typeName.Equals("System.Byte"))
                bw.Write((byte)value);
            else if (typeName.Equals("System.Int16"))
                bw.Write(IPAddress.HostToNetworkOrder((Int16)value));
            else if (typeName.Equals("System.Int32"))
                bw.Write(IPAddress.HostToNetworkOrder((Int32)value));
            else if (typeName.Equals("System.Int64"))
                bw.Write(IPAddress.HostToNetworkOrder((Int64)value));
            else if (typeName.Equals("System.Double"))
                bw.Write(IPAddress.HostToNetworkOrder(BitConverter.DoubleToInt64Bits((Double)value)));
            else if (typeName.Equals("System.String"))
                bw.Write((string)value);
            else if (typeName.Equals("System.Byte[]"))
                bw.Write((byte[])value);
        }
        /// <summary>
        /// Serializes an object field by field through reflection, in the order GetFields returns
        /// them, which must match the device's layout. Array fields recurse into each element. An
        /// object with no public fields, such as a boxed Int16 inside an array, is written directly
        /// by LoadType.
        /// </summary>
        private void LoadStruct(object cmd, BinaryWriter bw)
        {
            System.Reflection.FieldInfo[] fields = cmd.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
            if (fields.Length == 0)
                LoadType(cmd, bw);
            else foreach (System.Reflection.FieldInfo field in fields)
            {
                string typeName = field.FieldType.FullName;
                if (typeName == null) return;
                if (typeName.Equals("System.Byte"))
                    bw.Write((byte)field.GetValue(cmd));
                else if (typeName.Equals("System.Int16"))
                    bw.Write(IPAddress.HostToNetworkOrder((Int16)field.GetValue(cmd)));
                else if (typeName.Equals("System.Int32"))
                    bw.Write(IPAddress.HostToNetworkOrder((Int32)field.GetValue(cmd)));
                else if (typeName.Equals("System.Int64"))
                    bw.Write(IPAddress.HostToNetworkOrder((Int64)field.GetValue(cmd)));
                else if (typeName.Equals("System.String"))
                    bw.Write((string)field.GetValue(cmd));
                else if (typeName.Equals("System.Double"))
                    bw.Write(IPAddress.HostToNetworkOrder(BitConverter.DoubleToInt64Bits((Double)field.GetValue(cmd))));
                else if (typeName.Equals("System.Byte[]"))
                    bw.Write((byte[])field.GetValue(cmd));
                else if (field.FieldType.BaseType != null &&
                         field.FieldType.BaseType.FullName != null &&
                         field.FieldType.BaseType.FullName.Equals("System.Array"))
                {
                    foreach (object childObj in (Array)field.GetValue(cmd))
                        LoadStruct(childObj, bw);
                }
            }
        }
        /// <summary>
        /// Frames a serialized command: the first byte becomes Command, the rest becomes Data, and
        /// Size counts every byte including the command. A 5-byte command gives Size 5 and 4 data
        /// bytes. Returns false when not connected, or when the write throws an I/O, disposal or
        /// socket exception.
        /// </summary>
        private bool SendPacket(byte[] bytes)
        {
            if (_tcpClient == null || _tcpClient.Client == null || !_tcpClient.Connected) return false;
            lock (_tcpClient)
            {
                JniorPacket p = new JniorPacket();
                p.Size = (ushort)(bytes.Length);
                p.Crc = 0xFFFF;
                p.Command = (JniorPacketsTypes)bytes[0];
                byte[] dataArray = new byte[p.Size - 1];
                Array.Copy(bytes, 1, dataArray, 0, p.Size - 1);
                p.Data = dataArray;
                try
                {
                    byte[] packet = p.ToArray();
                    // Holds the write until the receive loop finishes a TLS handshake, so no
                    // plain-text bytes go to a stream that is being secured.
                    while (_securing)
                        Thread.Sleep(100);
                    _bw.Write(packet, 0, packet.Length);
                    _bw.Flush();
                    // PacketSent is raised only after the bytes have been flushed.
                    this.FirePacketEventAsync(PacketSent, new PacketEventArgs(p));
                    UpdateKeepAliveTimeout();
                    return true;
                }
                catch (IOException)
                {
                    return false;
                }
                catch (System.ObjectDisposedException)
                {
                    return false;
                }
                catch (System.Net.Sockets.SocketException)
                {
                    return false;
                }
            }
}
        public static bool RemoteCertificateValidationCallback(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            return true;
        }
        /// <summary>
        /// Asks the device's web server for its protocol port. The whole reply is read as ASCII and
        /// split into lines, and the first line containing &lt;JniorServer&gt; gives its first run
        /// of digits. For the line &lt;JniorServer&gt;9200&lt;/JniorServer&gt;, splitting on
        /// non-digits gives "", "9200", "", so it returns 9200. Returns -1 if no line matches; any
        /// failure, including the 15 s timeout, is rethrown wrapped.
        /// </summary>
        private int GetProtocolPort(string host)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri("http://" +host + "/query.cgi?access"));
                request.Method = "GET";
                request.KeepAlive = true;
                request.Timeout = 15000;
                // An empty proxy sends the request straight to the device even when a system proxy
                // is configured.
                request.Proxy = GlobalProxySelection.GetEmptyWebProxy();
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    using (Stream stream = response.GetResponseStream())
                    {
                        StringBuilder sb = new StringBuilder();
                        Byte[] buf = new Byte[1024];
                        int count = 0;
                        do
                        {
                            count = stream.Read(buf, 0, 1024);
                            sb.Append(Encoding.ASCII.GetString(buf, 0, count));
                        } while (count != 0);
                        stream.Close();
                        response.Close();

                        string[] lines = sb.ToString().Split(new string[] { "\r\n" }, StringSplitOptions.None);
                        foreach (string line in lines)
                        {
                            if (line.Contains("<JniorServer>"))
                            {
                                // The empty strings at the ends fail TryParse, so the first
                                // numeric run on the line is returned.
                                string[] values = Regex.Split(line, @"\D+");
                                foreach (string value in values)
                                {
                                    int number = -1;
                                    if (Int32.TryParse(value, out number))
                                        return number;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to Query JNIOR Protocol Port", ex);
            }
            return -1;
        }
        /// <summary>
        /// Runs Connect on a new thread so the caller is not blocked during the connect, which can
        /// take up to 15 s. Exceptions are shown only in a message box. The outcome otherwise
        /// arrives through ConnectionSuccess or ConnectionFailed.
        /// </summary>
        public void BeginConnect()
        {
            Thread connectionThread = new Thread(() =>
            {
                try
                {
                    this.Connect();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, ex.Message, MessageBoxButtons.OK, MessageBoxIcon.Error);
                };
            });
            connectionThread.Start();
        }
        /// <summary>
        /// Returns true at once if already connected. Otherwise it waits up to 15 s for the TCP
        /// connect. On success it creates the reader and writer, raises ConnectionSuccess and
        /// starts the receive loop on a BackgroundWorker.
        /// </summary>
        public bool Connect()
        {
            if (this._host.Equals("0.0.0.0"))
                throw new Exception("Invalid Address");
            if (this._port == -1)
                throw new Exception("Invalid Port");
            // Port 0 means the port is taken from the device's HTTP reply before connecting.
            if (this._port == 0)
                this._port = GetProtocolPort(this._host);
 
            if (_tcpClient != null && _tcpClient.Client != null && _tcpClient.Connected)
                return true;

            _tcpClient = new System.Net.Sockets.TcpClient();
            IAsyncResult asyncResult = _tcpClient.BeginConnect(this.Host, this.Port, null, null);
            // A connect that has not finished within 15 s counts as failed: ConnectionFailed is
            // raised and the socket is closed.
            if (!asyncResult.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(15), false))
            {
                FireConnectionEventAsync(ConnectionFailed, new EventArgs());
                _tcpClient.Close();
                return false;
            }
            // The wait handle only says the attempt ended, so Connected tells success from a
            // refused or failed connect.
            if (_tcpClient.Connected)
            {
                _br = new BinaryReader(_tcpClient.GetStream());
                _bw = new BinaryWriter(_tcpClient.GetStream());
                FireConnectionEventAsync(ConnectionSuccess, new EventArgs());
                _tcpClient.EndConnect(asyncResult);
                // The receive loop is started only after the reader and writer exist, because it
                // uses both from its first pass.
                System.ComponentModel.BackgroundWorker incomingDataHandler = new System.ComponentModel.BackgroundWorker();
                incomingDataHandler.DoWork +=new System.ComponentModel.DoWorkEventHandler(IncomingDataHandler_DoWork);
                incomingDataHandler.RunWorkerAsync();
                return true;
            }
            // The connect ended without a connection, so the device is asked for its protocol
            // port. If that port differs, the connect is retried on it. In the retry a second
            // failure gets the same port back and stops, and a query result of -1 makes the retry
            // throw "Invalid Port".
            int protocolPort = GetProtocolPort(this._host);
            if (this._port != protocolPort)
            {
                this._port = protocolPort;
                _tcpClient.Close();
                return this.Connect();
            }
            FireConnectionEventAsync(ConnectionFailed, new EventArgs());
            _tcpClient.Close();
            return false;
        }
        /// <summary>
        /// Resets the cached input and output objects for the current model and empties the
        /// external arrays, then closes the socket. The receive loop watches the socket, so it ends
        /// once the connection is no longer reported as connected.
        /// </summary>
        public void Disconnect()
        {
            for (int i = 0; i < InternalInputCount; i++)
                InternalInputs[i] = new JniorInputs();
            for (int i = 0; i < InternalOutputCount; i++)
                InternalOutputs[i] = new JniorOutputs();
            ExternalInputs = new ExternalJniorInputs[0];
            ExternalOutputs = new ExternalJniorOutputs[0];
            for (int i = 0; i < InternalInputCount; i++)
                InternalInputs[i] = new JniorInputs();
            for (int i = 0; i < InternalOutputCount; i++)
                InternalOutputs[i] = new JniorOutputs();
            if(_tcpClient != null)
                _tcpClient.Close();
        }
        public bool IsConnected
        {
            get { return (_tcpClient != null && _tcpClient.Client != null && _tcpClient.Connected); }
        }
        /// <summary>
        /// Throws unless the socket is connected and LoginLevel is at least level. The comparison
        /// follows the enum order None &lt; Guest &lt; User &lt; Administrator.
        /// </summary>
        public void ValidateConnection(LOGIN_LEVEL level)
        {
            if (!this.IsConnected)
                throw new Exception("Connection Not Established");
            if (this.LoginLevel < level)
            {
                throw new Exception("User Not Logged In");
            }
        }
        /// <summary>
        /// Only sends the request. The switch to TLS happens later on the receive thread, when the
        /// device answers with a TextualResponse packet.
        /// </summary>
        public bool UpgradeTLS()
        {
            return SendCommand(new UpgradeTLS());
        }
        /// <summary>
        /// Sends the credentials unchanged. Returns true only when a login reply arrives within 30
        /// s and grants a level above None.
        /// </summary>
        public bool Login(string userName, string password)
        {
            _loginEvent.Reset();
            if (!SendCommand(new JniorLogin(userName, password)))
                return false;
            return _loginEvent.WaitOne(30000) && LoginLevel != LOGIN_LEVEL.None;
        }
        /// <summary>
        /// Encodes the credentials according to loginType, then sends them and waits the same way
        /// as the two-argument overload. ClearText falls through with userName and password
        /// untouched.
        /// </summary>
        public bool Login(string userName, string password, LoginType loginType)
        {
            if (loginType == LoginType.BasicAuth)
            {
                // Basic: the user and password are joined as user:password, Base64-encoded from
                // ASCII, and sent as the password with an empty user name.
                password = userName + ":" + password;
                userName = "";
                password = Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(password));
            }
            else if (loginType == LoginType.DigestAuth)
            {
                // Digest: a nonce is requested first. After at most 5 s, the MD5 of
                // user:nonce:password is taken as uppercase hex (BitConverter output with the
                // dashes removed) and sent as user:hash, with an empty user name.
                _nonceRequestEvent.Reset();
                SendCommand(new NonceRequest());
                _nonceRequestEvent.WaitOne(5000);
                password = userName + ":" + _nonce + ":" + password;
                MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
                password = BitConverter.ToString(md5.ComputeHash(System.Text.Encoding.ASCII.GetBytes(password))).Replace("-", "");
                password = userName + ":" + password;
                userName = "";
            }
            _loginEvent.Reset();
            if (!SendCommand(new JniorLogin(userName, password)))
                return false;
            return _loginEvent.WaitOne(30000) && LoginLevel != LOGIN_LEVEL.None;
        }
        /// <summary>
        /// Maps the first data byte to a level by threshold. 0xFF gives None, 0x80 and up give
        /// Administrator, 0x40–0x7F give User, 0x20–0x3F give Guest, and anything lower gives None.
        /// For example, 0x41 gives User. The level is set before _loginEvent so that a waiting
        /// Login reads it.
        /// </summary>
        private void ParseLogin(JniorPacket packet)
        {
            if (packet.Data[0] == 0xFF)
                LoginLevel = LOGIN_LEVEL.None;
            else if (packet.Data[0] >= 0x80)
                LoginLevel = LOGIN_LEVEL.Administrator;
            else if (packet.Data[0] >= 0x40)
                LoginLevel = LOGIN_LEVEL.User;
            else if (packet.Data[0] >= 0x20)
                LoginLevel = LOGIN_LEVEL.Guest;
            else
                LoginLevel = LOGIN_LEVEL.None;
            _loginEvent.Set();
            this.FirePacketEventAsync(LoginReceived, new PacketEventArgs(packet));
        }
        /// <summary>
        /// Reads the nonce as a BinaryReader length-prefixed string, then wakes the digest login.
        /// Subscribers learn of it through LoginReceived, as there is no separate nonce event.
        /// </summary>
        private void ParseNonce(JniorPacket packet)
        {
            using (MemoryStream ms = new MemoryStream(packet.Data))
            {
                using (BinaryReader br = new BinaryReader(ms))
                {
                    _nonce = br.ReadString();
                }
            }
            _nonceRequestEvent.Set();
            this.FirePacketEventAsync(LoginReceived, new PacketEventArgs(packet));
        }
        /// <summary>
        /// Outputs are numbered from 1. Numbers up to InternalOutputCount are on the device itself
        /// and are confirmed by the next monitor packet. Higher numbers map to
        /// ExternalOutputs[output - 1 - InternalOutputCount] and are confirmed by the next external
        /// monitor packet; on the default 8-output model, output 10 is ExternalOutputs[1]. Needs an
        /// Administrator login, waits up to 10 s, and returns true when the confirmed state is 1.
        /// </summary>
        public bool CloseOutput(int output)
        {
            this.ValidateConnection(LOGIN_LEVEL.Administrator);
            // The handle is reset before sending, so only a monitor packet handled after this
            // point can release the wait.
            if (output <= InternalOutputCount)
                _monitorEvent.Reset();
            else
                _externalMonitorEvent.Reset();
            if (!SendCommand(new JniorCommand(1, output)))
                return false;
            if (output <= InternalOutputCount)
            {
                if (!_monitorEvent.WaitOne(10000))
                    return false;
            }
            else
            {
                if (!_externalMonitorEvent.WaitOne(10000))
                    return false;
            }
            if (output <= InternalOutputCount)
                return (this.Output[output - 1].State == 1);
            else
                return (this.ExternalOutputs[output - 1 - InternalOutputCount].State == 1);
        }
        /// <summary>
        /// Same flow as CloseOutput, using command code 2. Success means the confirmed state is 0.
        /// </summary>
        public bool OpenOutput(int output)
        {
            this.ValidateConnection(LOGIN_LEVEL.Administrator);
            if (output <= InternalOutputCount)
                _monitorEvent.Reset();
            else
                _externalMonitorEvent.Reset();
            if (!SendCommand(new JniorCommand(2, output)))
                return false;
            if (output <= InternalOutputCount)
            {
                if (!_monitorEvent.WaitOne(10000))
                    return false;
            }
            else
            {
                if (!_externalMonitorEvent.WaitOne(10000))
                    return false;
            }
            if (output <= InternalOutputCount)
                return (this.Output[output - 1].State == 0);
            else
                return (this.ExternalOutputs[output - 1 - InternalOutputCount].State == 0);
        }
        /// <summary>
        /// Same flow, using command code 3. The state is read before sending, and success means the
        /// confirmed state differs from it, for example 1 before and 0 after.
        /// </summary>
        public bool ToggleOutput(int output)
        {
            this.ValidateConnection(LOGIN_LEVEL.Administrator);
            if (output <= InternalOutputCount)
                _monitorEvent.Reset();
            else
                _externalMonitorEvent.Reset();
            int state = 0;
            if (output <= InternalOutputCount)
                state = this.Output[output - 1].State;
            else
                state = this.ExternalOutputs[output - 1 - InternalOutputCount].State;
            if (!SendCommand(new JniorCommand(3, output)))
                return false;
            if (output <= InternalOutputCount)
            {
                if (!_monitorEvent.WaitOne(10000))
                    return false;
            }
            else
            {
                if (!_externalMonitorEvent.WaitOne(10000))
                    return false;
            }
            if (output <= InternalOutputCount)
                return (this.Output[output - 1].State != state);
            else
                return (this.ExternalOutputs[output - 1 - InternalOutputCount].State != state);
        }
        /// <summary>
        /// Takes the key object from the local registry, sets its value and sends it. An empty or
        /// null value also removes the key from the local registry, and the key is still sent with
        /// that value. Succeeds only if the write reply arrives within 10 s and reports exactly one
        /// key written.
        /// </summary>
        public bool WriteRegistryKey(string key, string value)
        {
            this.ValidateConnection(LOGIN_LEVEL.Administrator);
            _writeEvent.Reset();
            // Zeroed so that a count left over from an earlier write cannot be read as success.
            _writeKeyCount = 0;
            JniorRegistryKey registryKey = _registry.GetRegistryKeyByName(key);
            registryKey.Value = value;
            if (string.IsNullOrEmpty(value))
                _registry.RemoveKey(registryKey);
            if (!SendCommand(new JniorWriteRegistryKeys(new JniorRegistryKey[] { registryKey })))
                return false;
            if (!_writeEvent.WaitOne(10000))
                return false;
            return (_writeKeyCount == 1);
        }
        /// <summary>
        /// The reply holds only a big-endian 16-bit count of written keys, which WriteRegistryKey
        /// compares with 1.
        /// </summary>
        private void ParseWriteRegistry(JniorPacket packet)
        {
            using (MemoryStream ms = new MemoryStream(packet.Data))
            {
                using (BinaryReader br = new BinaryReader(ms))
                {
                    _writeKeyCount = IPAddress.NetworkToHostOrder(br.ReadInt16());
                    _writeEvent.Set();
                }
            }
        }
        /// <summary>
        /// Sends one read request for all the names, then polls every 10 ms until every requested
        /// key has a value, the send has failed, or 10 s pass. Values are cleared to null first, so
        /// a null afterwards means no reply came for that key. Leading slashes are stripped from
        /// the names in the request, and replies are matched back by UniqueId.
        /// </summary>
        public JniorRegistryKey[] ReadRegistryKeys(string[] keys)
        {
            JniorReadRegistryKey[] registryKeys = new JniorReadRegistryKey[keys.Length];
            // A new dictionary for each call; ParseReadRegistry reads this field when the reply
            // arrives.
            _pendingRegistryKeyValues=new Dictionary<int,JniorRegistryKey>();
            for (int i = 0; i < keys.Length; i++)
            {
                JniorRegistryKey registryKey = Registry.GetRegistryKeyByName(keys[i]);
                registryKey.Value = null;
                registryKeys[i] = new JniorReadRegistryKey(registryKey.UniqueId, registryKey.Key.TrimStart(new char[] { '/' }));
                _pendingRegistryKeyValues[registryKey.UniqueId]=registryKey;
            }
            bool sent = SendCommand(new JniorReadRegistryKeys(registryKeys));
            System.DateTime timeout = DateTime.Now.AddSeconds(10);
            bool valuesFilled;
            do
            {
                valuesFilled=true;
                foreach (KeyValuePair<int, JniorRegistryKey> registryKeyPair in _pendingRegistryKeyValues)
                {
                    if (registryKeyPair.Value.Value == null)
                    {
                        valuesFilled = false;
                        break; 
                    }
                }
                if (!valuesFilled)
                    Thread.Sleep(10);
            } while (!valuesFilled && sent && DateTime.Now < timeout);
            // The result holds the dictionary's values in the order the dictionary enumerates
            // them. If two names share a UniqueId, they form one entry, and the last array slot
            // stays null.
            JniorRegistryKey[] resultKeys = new JniorRegistryKey[keys.Length];
            _pendingRegistryKeyValues.Values.CopyTo(resultKeys,0);
            return resultKeys;
        }
        /// <summary>
        /// Reply layout: a big-endian 16-bit count, then for each key a big-endian 16-bit id, a
        /// one-byte length and that many ASCII bytes. An id missing from the local registry leaves
        /// a null slot in the keys array attached to the packet.
        /// </summary>
        private void ParseReadRegistry(JniorPacket packet)
        {
            using (MemoryStream ms = new MemoryStream(packet.Data))
            {
                using (BinaryReader br = new BinaryReader(ms))
                {
                    int count = IPAddress.NetworkToHostOrder(br.ReadInt16());
                    JniorRegistryKey[] keys = new JniorRegistryKey[count];
                    for (int i = 0; i < count; i++)
                    {
                        Int16 uniqueId = IPAddress.NetworkToHostOrder(br.ReadInt16());
                        byte len = br.ReadByte();
                        byte[] b = br.ReadBytes(len);
                        string val = Encoding.ASCII.GetString(b);
                        keys[i] = Registry.GetRegistryKeyById(uniqueId);
                        if (keys[i] != null)
                        {
                            keys[i].Value = val;
                            // Writing into the pending entry is what ends a ReadRegistryKeys poll
                            // on the caller's thread.
                            if (_pendingRegistryKeyValues != null && _pendingRegistryKeyValues.ContainsKey(uniqueId))
                                _pendingRegistryKeyValues[uniqueId].Value = val;
                            // A serial-number key selects one set of default values when its first
                            // character is below '6' and another set otherwise. Only defaults that
                            // are still null are filled, so existing defaults are kept.
                            if (keys[i].Key.ToLower().Contains("serialnumber"))
                            {
                                if (keys[i].Value[0] < '6')
                                {
                                    JniorRegistryKey tmpKey = Registry.GetRegistryKeyByName("/Device/Compression");
                                    if (tmpKey.DefaultValue == null) tmpKey.DefaultValue = "disabled";
                                    tmpKey = Registry.GetRegistryKeyByName("/ModbusServer/Enabled");
                                    if (tmpKey.DefaultValue == null) tmpKey.DefaultValue = "true";
                                    tmpKey = Registry.GetRegistryKeyByName("/IpConfig/NTPServer");
                                    if (tmpKey.DefaultValue == null) tmpKey.DefaultValue = "clock.isc.org";
                                }
                                else
                                {
                                    JniorRegistryKey tmpKey = Registry.GetRegistryKeyByName("/IpConfig/NTPServer");
                                    if (tmpKey.DefaultValue == null) tmpKey.DefaultValue = "pool.ntp.org";
                                    tmpKey = Registry.GetRegistryKeyByName("/IpConfig/SyslogServer");
                                    if (tmpKey.DefaultValue == null) tmpKey.DefaultValue = "Not Set";
                                }
                            }
                        }
                    }
                    // The parsed keys ride on the packet, so ReadRegistryResponseReceived handlers
                    // can read them from the event arguments.
                    packet.Packet = keys;
                }
            }
        }
        /// <summary>
        /// Reply layout: a big-endian 16-bit child count, then each child name as a length-prefixed
        /// string. The node queued by SendCommand is prefixed with a slash, so node Device with
        /// child Compression gives Device/Compression. An empty node leaves the names as received.
        /// </summary>
        private void ParseListRegistry(JniorPacket packet)
        {
            using (MemoryStream ms = new MemoryStream(packet.Data))
            {
                using (BinaryReader br = new BinaryReader(ms))
                {
                    int count = IPAddress.NetworkToHostOrder(br.ReadInt16());
                    JniorListRegistryResponse response = new JniorListRegistryResponse();
                    packet.Packet = response;
                    string partialListing = _registryListings.Dequeue();
                    response.RegistryNodeChildren = new string[count];
                    for (int i = 0; i < count; i++)
                    {
                        if (!String.IsNullOrEmpty(partialListing))
                            response.RegistryNodeChildren[i] = partialListing + "/";
                        response.RegistryNodeChildren[i] += br.ReadString();
                    }
                }
            }
        }
        /// <summary>
        /// Fills an object's public fields in the order GetFields returns them, mirroring
        /// LoadStruct for bytes, big-endian integers and length-prefixed strings. Array fields must
        /// already hold element objects, which are filled in place by recursion.
        /// </summary>
        private void ParseStream(object cmd, BinaryReader br)
        {
            System.Reflection.FieldInfo[] fields = cmd.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
            foreach (System.Reflection.FieldInfo field in fields)
            {
                if (field.FieldType.FullName.Equals("System.Byte"))
                    field.SetValue(cmd, br.ReadByte());
                else if (field.FieldType.FullName.Equals("System.Int16"))
                    field.SetValue(cmd, IPAddress.NetworkToHostOrder(br.ReadInt16()));
                else if (field.FieldType.FullName.Equals("System.Int32"))
                    field.SetValue(cmd, IPAddress.NetworkToHostOrder(br.ReadInt32()));
                else if (field.FieldType.FullName.Equals("System.Int64"))
                    field.SetValue(cmd, IPAddress.NetworkToHostOrder(br.ReadInt64()));
                else if (field.FieldType.FullName.Equals("System.String"))
                    field.SetValue(cmd, br.ReadString());
                else if (field.FieldType.BaseType.FullName.Equals("System.Array"))
                {
                    foreach (object obj in (Array)field.GetValue(cmd))
                    {
                        ParseStream(obj, br);
                    }

                }
            }
        }
        /// <summary>
        /// Monitor layout: an OS string whose text before the first space names the model, then
        /// eight input records, eight output records and a big-endian 64-bit clock.
        /// </summary>
        private void ParseMonitor(JniorPacket packet)
        {
            using (MemoryStream ms = new MemoryStream(packet.Data))
            {
                using (BinaryReader br = new BinaryReader(ms))
                {
                    _osVersion = br.ReadString();
                    // For a string starting "jr312 ", the model becomes Model312 and the arrays
                    // are resized. A model name not listed keeps the previous model. The string
                    // must contain a space or Substring throws.
                    string model = _osVersion.Substring(0, _osVersion.IndexOf(' '));
                    switch (model)
                    {
                        case "jr310":
                            _model = MODEL.Model310;
                            break;
                        case "jr312":
                            _model = MODEL.Model312;
                            // New arrays are allocated on every such packet, so the objects from
                            // the previous packet are dropped and created again below.
                            InternalInputs = new JniorInputs[InternalInputCount];
                            InternalOutputs = new JniorOutputs[InternalOutputCount];
                            break;
                        case "jr314":
                            _model = MODEL.Model314;
                            InternalInputs = new JniorInputs[InternalInputCount];
                            InternalOutputs = new JniorOutputs[InternalOutputCount];
                            break;
                    }
                    // OSVersion keeps only the text after the model name.
                    _osVersion = _osVersion.Substring(_osVersion.IndexOf(' ') + 1);
                    // The packet always carries eight input records. Records the model lacks, such
                    // as slots 4 to 7 on jr312, are skipped as 8 bytes each.
                    for (int i = 0; i < 8; i++)
                    {
                        if (i < InternalInputs.Length)
                        {
                            if (InternalInputs[i] == null)
                                InternalInputs[i] = new JniorInputs();
                            ParseStream(InternalInputs[i], br);
                        }
                        else
                            br.ReadBytes(8);
                    }
                    // Eight output records follow. Records the model lacks, such as slots 4 to 7
                    // on jr314, are skipped one byte each.
                    for (int i = 0; i < 8; i++)
                    {
                        if (i < InternalOutputs.Length)
                        {
                            if (InternalOutputs[i] == null)
                                InternalOutputs[i] = new JniorOutputs();
                            ParseStream(InternalOutputs[i], br);
                        }
                        else
                            br.ReadByte();
                    }
                    // Slots past 8, that is jr314 inputs and jr312 outputs, are not in the packet
                    // and get fresh default objects.
                    for (int i = 8; i < InternalInputs.Length; i++)
                        InternalInputs[i] = new JniorInputs();
                    for (int i = 8; i < InternalOutputs.Length; i++)
                        InternalOutputs[i] = new JniorOutputs();
                    _time = IPAddress.NetworkToHostOrder((Int64)br.ReadUInt64());
                    // Stored without the ToLocalTime conversion that the clock and external
                    // monitor parsers apply.
                    _jniorTime = Utils.FromUnixTime(_time);
                }
            }
            // Set only after all state is written, so a waiting output command reads the new
            // states.
            _monitorEvent.Set();
            this.FirePacketEventAsync(MonitorReceived, new PacketEventArgs(packet));
        }
        private void ParseClockResponse(JniorPacket packet)
        {
            using (MemoryStream ms = new MemoryStream(packet.Data))
            {
                using (BinaryReader br = new BinaryReader(ms))
                {
                    _time = IPAddress.NetworkToHostOrder((Int64)br.ReadUInt64());
                    _jniorTime = Utils.FromUnixTime(_time).ToLocalTime();
                }
            }
            this.FirePacketEventAsync(DateTimeReceived, new PacketEventArgs(packet));
        }
        /// <summary>
        /// Layout: a count byte and that many input records, a count byte and that many output
        /// records, then a big-endian 64-bit clock. An array is replaced only when its count
        /// changes; otherwise the same objects are updated in place.
        /// </summary>
        private void ParseExternalMonitor(JniorPacket packet)
        {
            using (MemoryStream ms = new MemoryStream(packet.Data))
            {
                using (BinaryReader br = new BinaryReader(ms))
                {
                    byte inCount = br.ReadByte();
                    if (inCount != ExternalInputs.Length)
                        ExternalInputs = new ExternalJniorInputs[inCount];
                    for (int i = 0; i < inCount; i++)
                    {
                        if (ExternalInputs[i] == null)
                            ExternalInputs[i] = new ExternalJniorInputs();
                        ParseStream(ExternalInputs[i], br);
                    }
                    byte outCount = br.ReadByte();
                    if (outCount != ExternalOutputs.Length)
                        ExternalOutputs = new ExternalJniorOutputs[outCount];
                    for (int i = 0; i < outCount; i++)
                    {
                        if (ExternalOutputs[i] == null)
                            ExternalOutputs[i] = new ExternalJniorOutputs();
                        ParseStream(ExternalOutputs[i], br);
                    }
                    Int64 time = IPAddress.NetworkToHostOrder(br.ReadInt64());
                    _jniorTime = Utils.FromUnixTime(time).ToLocalTime();
                }
            }
            // Released after the arrays are filled, so an external output command reads the
            // confirmed state.
            _externalMonitorEvent.Set();
            this.FirePacketEventAsync(ExternalMonitorReceived, new PacketEventArgs(packet));
        }
        /// <summary>
        /// Layout: a leading byte, a big-endian 16-bit total, and that many big-endian 64-bit
        /// device ids. The array is replaced with exactly that many ids, and each id is also
        /// written to the console as 16 hex digits.
        /// </summary>
        private void ParseDeviceEnumeration(JniorPacket packet)
        {
            using (MemoryStream ms = new MemoryStream(packet.Data))
            {
                using (BinaryReader br = new BinaryReader(ms))
                {
                    byte offset = br.ReadByte();
                    Int16 totalCount = IPAddress.NetworkToHostOrder(br.ReadInt16());
                    lock (_externalDevices)
                    {
                        this._externalDevices = new long[totalCount];
                        for (int i = 0; i < totalCount; i++)
                        {
                            this._externalDevices[i] = IPAddress.NetworkToHostOrder(br.ReadInt64());
                            Console.WriteLine(String.Format("{0:X16}", this._externalDevices[i]));
                        }
                        this.FirePacketEventAsync(ExternalDeviceEnumerationReceived, new PacketEventArgs(packet));
                    }
                }
            }
        }
        /// <summary>
        /// Every successful send moves the deadline 15 s ahead, so keep-alives are sent only on a
        /// link that has been idle for 15 s.
        /// </summary>
        private void UpdateKeepAliveTimeout()
        {
            _keepAliveTimeout = DateTime.Now.AddSeconds(15);
        }
        /// <summary>
        /// Receive loop on a BackgroundWorker thread, running while the socket reports connected.
        /// Each pass first sends the single keep-alive byte 0x06 if the deadline has passed, and
        /// ends the loop if that write throws. It then reads one packet, or sleeps 10 ms if no
        /// bytes are waiting.
        /// </summary>
        private void IncomingDataHandler_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            UpdateKeepAliveTimeout();
            while (_tcpClient.Connected)
            {
                if (System.DateTime.Now > _keepAliveTimeout)
                {
                    try
                    {
                        // The keep-alive write takes the same lock as SendPacket so it cannot land
                        // inside a packet.
                        lock (_tcpClient)
                        {
                            _bw.Write((byte)0x06);
                        }
                        UpdateKeepAliveTimeout();
                    }
                    catch (Exception)
                    {
                        break;
                    }
                }
                if (_tcpClient != null && _tcpClient.Available > 0)
                {
                    try
                    {
                        // Packets begin with 0x01. Any other byte is logged and dropped, and the
                        // next pass reads the following byte, so reading continues from the next
                        // byte until a 0x01 is found.
                        if (_br.ReadByte() == 0x01)
                        {
                            JniorPacket packet = new JniorPacket();
                            packet.Parse(_br);
                            // Each case parses its packet and raises its own event, then jumps to
                            // the TextualResponse case so that PacketReceived fires for every
                            // known type. Parsing comes first so handlers see the updated state.
                            switch (packet.Command)
                            {
                                case JniorPacketsTypes.MonitorReceived:
                                    ParseMonitor(packet);
                                    goto case JniorPacketsTypes.TextualResponse;
                                case JniorPacketsTypes.ExternalMonitorReceived:
                                    ParseExternalMonitor(packet);
                                    goto case JniorPacketsTypes.TextualResponse;
                                case JniorPacketsTypes.DateTimeResponse:
                                    ParseClockResponse(packet);
                                    goto case JniorPacketsTypes.TextualResponse;
                                case JniorPacketsTypes.ReadRegistryResponse:
                                    ParseReadRegistry(packet);
                                    this.FirePacketEventAsync(ReadRegistryResponseReceived, new PacketEventArgs(packet));
                                    goto case JniorPacketsTypes.TextualResponse;
                                case JniorPacketsTypes.WriteRegistryResponse:
                                    ParseWriteRegistry(packet);
                                    this.FirePacketEventAsync(WriteRegistryResponseReceived, new PacketEventArgs(packet));
                                    goto case JniorPacketsTypes.TextualResponse;
                                case JniorPacketsTypes.EnumerateDevicesReponse:
                                    ParseDeviceEnumeration(packet);
                                    goto case JniorPacketsTypes.TextualResponse;
                                case JniorPacketsTypes.LoginResponse:
                                    ParseLogin(packet);
                                    goto case JniorPacketsTypes.TextualResponse;
                                case JniorPacketsTypes.NonceResponse:
                                    ParseNonce(packet);
                                    goto case JniorPacketsTypes.TextualResponse;
                                case JniorPacketsTypes.CustomCommandResponse:
                                    this.FirePacketEventAsync(CustomCommandResponseReceived, new PacketEventArgs(packet));
                                    goto case JniorPacketsTypes.TextualResponse;
                                case JniorPacketsTypes.ListRegistryResponse:
                                    ParseListRegistry(packet);
                                    FirePacketEventAsync(ListRegistryResponseReceived, new PacketEventArgs(packet));
                                    goto case JniorPacketsTypes.TextualResponse;
                                case JniorPacketsTypes.TextualResponse:
                                case JniorPacketsTypes.ReadDeviceResponse:
                                    this.FirePacketEventAsync(PacketReceived, new PacketEventArgs(packet));
                                    // A TextualResponse packet starts the TLS handshake on the
                                    // same socket. _securing pauses sends, the network stream is
                                    // wrapped in an SslStream that leaves it open, and the reader
                                    // and writer are swapped for ones over the SslStream.
                                    if (packet.Command == JniorPacketsTypes.TextualResponse)
                                    {
                                        _securing = true;
                                        SslStream securedStream = new SslStream(_tcpClient.GetStream(), true, RemoteCertificateValidationCallback);
                                        // The handshake blocks this thread, so no replies are read
                                        // until it completes or throws.
                                        securedStream.AuthenticateAsClient(this.Host, null, SslProtocols.Tls, false);
                                        _br = new BinaryReader(securedStream);
                                        _bw = new BinaryWriter(securedStream);
                                        _securing = false;
                                    }
                                    break;
                                // An unknown command throws, and the catch below logs it; outside
                                // a handshake the loop goes on with the next byte.
                                default:
                                    throw new Exception("Unknown Message Type");
                            }
                        }
                        else
                            System.Diagnostics.Trace.WriteLine("Incorrect Header Byte");
                    }
                    catch (Exception ex)
                    {
                        // An exception while _securing is set leaves the streams in an unknown
                        // state, so the loop ends. Other exceptions are only logged.
                        Console.WriteLine(Utils.PrintObject(ex));
                        if (_securing)
                            break;
                    }
                }
                else
                    Thread.Sleep(10);
            }
            // Reached when the connection drops, a keep-alive write fails or a handshake fails.
            // The socket is closed, and _securing is cleared so that sends waiting on it stop
            // polling. ConnectionLost is then raised.
            _tcpClient.Close();
            _securing = false;
            FireConnectionEventAsync(ConnectionLost, new EventArgs());
        }
        #endregion

        /// <summary>
        /// Model310 is the default value and is assumed until a monitor packet names the model.
        /// </summary>
        public enum MODEL
        {
            Model310,
            Model312,
            Model314
        };
        /// <summary>
        /// The order matters, because ValidateConnection compares levels numerically.
        /// </summary>
        public enum LOGIN_LEVEL
        {
            None,
            Guest,
            User,
            Administrator
        };
        /// <summary>
        /// Selects how the three-argument Login encodes the credentials before sending them.
        /// </summary>
        public enum LoginType
        {
            ClearText,
            BasicAuth,
            DigestAuth
        };
    }
}
