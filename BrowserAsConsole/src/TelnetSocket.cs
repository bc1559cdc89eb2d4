using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;
using System.Threading;

/// <summary>
/// A telnet link over TCP, inside TLS when secure. Connect returns at once; a background thread connects,
/// raises Connected or Error (with Exception set), then reads until the link closes and raises Disconnected
/// once. Telnet negotiation is answered on that thread and never reaches ReceivedData: the server is asked
/// to echo and to suppress go-ahead, and every option it asks of this side is refused.
/// </summary>
public class TelnetSocket : Connection
{
    const byte IAC = 255, DONT = 254, DO = 253, WONT = 252, WILL = 251, SB = 250, SE = 240;
    const byte ECHO = 1, SGA = 3;

    private string _host;
    private IPEndPoint _ipEndPoint;
    private bool _secure;
    private TcpClient _client;
    private Stream _stream;
    private bool _connected = false;
    private object _stateLock = new object();
    private object _sendLock = new object();

    // Negotiation state, kept across reads: 0 data, 1 after IAC, 2 after IAC and a verb, 3 in a
    // subnegotiation, 4 after IAC in a subnegotiation.
    private int _telnetState = 0;
    private byte _verb;
    private bool[] _accepted = new bool[256];

    /// <summary>
    /// ip is normally an address literal; a name that could not be resolved is kept to connect with, and the
    /// end point then holds IPAddress.None.
    /// </summary>
    public TelnetSocket(string ip, int port, bool secure)
    {
        IPAddress address;
        if (!IPAddress.TryParse(ip, out address))
            address = IPAddress.None;
        _host = ip;
        _ipEndPoint = new IPEndPoint(address, port);
        _secure = secure;
    }

    public IPEndPoint IPEndPoint
    {
        get { return _ipEndPoint; }
    }

    public bool IsSecure
    {
        get { return _secure; }
    }

    public override bool IsConnected
    {
        get { return _connected; }
    }

    public override void Connect()
    {
        Thread thread = new Thread(Run);
        thread.IsBackground = true;
        thread.Start();
    }

    private void Run()
    {
        Stream stream;
        try
        {
            lock (_stateLock)
                _client = new TcpClient(_ipEndPoint.AddressFamily);
            IAsyncResult result = _client.BeginConnect(_host, _ipEndPoint.Port, null, null);
            if (!result.AsyncWaitHandle.WaitOne(15000))
                throw new SocketException((int)SocketError.TimedOut);
            _client.EndConnect(result);

            stream = _client.GetStream();
            if (_secure)
            {
                // Devices present self-signed certificates, so any certificate is accepted.
                SslStream sslStream = new SslStream(stream, false, delegate { return true; });
                sslStream.AuthenticateAsClient(_host);
                stream = sslStream;
            }
        }
        catch (Exception ex)
        {
            // A Disconnect() while connecting ends the attempt without an event.
            if (_gracefulDisconnect)
                return;
            _exception = ex;
            Close();
            RaiseErrorEvent();
            return;
        }

        lock (_stateLock)
        {
            if (_gracefulDisconnect)
            {
                stream.Close();
                return;
            }
            _stream = stream;
            _connected = true;
        }
        RaiseConnectedEvent();
        if (_secure)
            RaiseInformationEvent(((SslStream)stream).CipherStrength + "-bit Encrypted Connection");

        try
        {
            byte[] buffer = new byte[4096];
            int count;
            while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                count = Negotiate(buffer, count);
                if (count > 0)
                {
                    PutInBuffer(buffer, count);
                    RaiseReceivedDataEvent(buffer, count);
                }
            }
        }
        catch (Exception ex)
        {
            _exception = ex;
        }

        // The remote end closed the link or it failed; after Disconnect() the event has already been raised.
        if (Close())
            RaiseDisconnectedEvent();
    }

    /// <summary>
    /// Takes the telnet commands out of the received bytes, answering option requests, and returns how many
    /// data bytes are left at the start of the buffer.
    /// </summary>
    private int Negotiate(byte[] buffer, int length)
    {
        int count = 0;
        for (int i = 0; i < length; i++)
        {
            byte b = buffer[i];
            switch (_telnetState)
            {
                case 0:
                    if (b == IAC)
                        _telnetState = 1;
                    else
                        buffer[count++] = b;
                    break;
                case 1:
                    if (b == IAC)
                        buffer[count++] = b;
                    _verb = b;
                    _telnetState = b >= WILL && b <= DONT ? 2 : b == SB ? 3 : 0;
                    break;
                case 2:
                    if (_verb == WILL && (b == ECHO || b == SGA))
                    {
                        if (!_accepted[b])
                            Write(new byte[] { IAC, DO, b });
                        _accepted[b] = true;
                    }
                    else if (_verb == WILL)
                        Write(new byte[] { IAC, DONT, b });
                    else if (_verb == DO)
                        Write(new byte[] { IAC, WONT, b });
                    else if (_verb == WONT)
                        _accepted[b] = false;
                    _telnetState = 0;
                    break;
                case 3:
                    if (b == IAC)
                        _telnetState = 4;
                    break;
                case 4:
                    _telnetState = b == SE ? 0 : 3;
                    break;
            }
        }
        return count;
    }

    public override void Send(string text)
    {
        Send(Encoding.ASCII.GetBytes(text));
    }

    /// <summary>
    /// Sends the bytes, doubling any 255 so it is not read as a telnet command. Does nothing when the link is
    /// not up; a failed write shows up as a drop in the read loop.
    /// </summary>
    public override void Send(byte[] bytes)
    {
        MemoryStream data = new MemoryStream();
        foreach (byte b in bytes)
        {
            data.WriteByte(b);
            if (b == IAC)
                data.WriteByte(b);
        }
        Write(data.ToArray());
    }

    private void Write(byte[] bytes)
    {
        try
        {
            lock (_sendLock)
            {
                if (_connected)
                    _stream.Write(bytes, 0, bytes.Length);
            }
        }
        catch (Exception)
        {
        }
    }

    public override void Disconnect()
    {
        _gracefulDisconnect = true;
        if (Close())
            RaiseDisconnectedEvent();
    }

    /// <summary>
    /// Closes the link and returns whether it was up, so that only the first close of a live link raises
    /// Disconnected.
    /// </summary>
    private bool Close()
    {
        lock (_stateLock)
        {
            bool wasConnected = _connected;
            _connected = false;
            try
            {
                if (_stream != null)
                    _stream.Close();
                if (_client != null)
                    _client.Close();
            }
            catch (Exception)
            {
            }
            return wasConnected;
        }
    }
}
