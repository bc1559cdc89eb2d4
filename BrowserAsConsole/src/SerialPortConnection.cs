using System;
using System.IO.Ports;
using System.Text;
using System.Threading;

/// <summary>
/// A serial link at 115200 baud, 8 data bits, no parity, one stop bit. Connect returns at once; a background
/// thread opens the port, raises Connected or Error (with Exception set), then reads until the port closes
/// and raises Disconnected once. Reading is done on that thread rather than through DataReceived, which Mono
/// never raises.
/// </summary>
public class SerialPortConnection : Connection
{
    private string _portName;
    private string _description;
    private SerialPort _serialPort;
    private bool _connected = false;
    private object _stateLock = new object();

    public SerialPortConnection(string portName, string description)
    {
        _portName = portName;
        _description = description;
    }

    public string PortName
    {
        get { return _portName; }
    }

    public string Description
    {
        get { return _description; }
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
        SerialPort serialPort = new SerialPort(_portName, 115200, Parity.None, 8, StopBits.One);
        try
        {
            // A timeout lets the read loop see a Disconnect() made on another thread.
            serialPort.ReadTimeout = 500;
            serialPort.Open();
        }
        catch (Exception ex)
        {
            _exception = ex;
            RaiseErrorEvent();
            return;
        }

        lock (_stateLock)
        {
            if (_gracefulDisconnect)
            {
                serialPort.Close();
                return;
            }
            _serialPort = serialPort;
            _connected = true;
        }
        RaiseConnectedEvent();

        byte[] buffer = new byte[4096];
        try
        {
            while (_connected)
            {
                int count;
                try
                {
                    count = serialPort.Read(buffer, 0, buffer.Length);
                }
                catch (TimeoutException)
                {
                    continue;
                }
                if (count == 0)
                    break;
                PutInBuffer(buffer, count);
                RaiseReceivedDataEvent(buffer, count);
            }
        }
        catch (Exception ex)
        {
            _exception = ex;
        }

        if (Close())
            RaiseDisconnectedEvent();
    }

    public override void Send(string text)
    {
        Send(Encoding.ASCII.GetBytes(text));
    }

    /// <summary>
    /// Does nothing when the port is not open; a failed write shows up in the read loop.
    /// </summary>
    public override void Send(byte[] bytes)
    {
        try
        {
            if (_connected)
                _serialPort.Write(bytes, 0, bytes.Length);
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
    /// Closes the port and returns whether it was open, so that only the first close raises Disconnected.
    /// </summary>
    private bool Close()
    {
        lock (_stateLock)
        {
            bool wasConnected = _connected;
            _connected = false;
            try
            {
                if (_serialPort != null)
                    _serialPort.Close();
            }
            catch (Exception)
            {
            }
            return wasConnected;
        }
    }
}
