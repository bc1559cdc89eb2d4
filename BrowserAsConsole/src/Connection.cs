/*
 * Buffers received bytes in a 1 MB circular buffer, which subclasses fill through PutInBuffer and
 * callers drain through ReadFromBuffer. Both sides share _bufferLock, which the writer pulses and
 * an empty reader waits on. Subclasses supply the transport (Connect, Send, Disconnect,
 * IsConnected), set the exception and graceful-disconnect fields, and report activity through the
 * protected Raise helpers.
 */
using System;
using System.Threading;

public abstract class Connection
{
    public delegate void ReceivedDataHandler(object sender, Byte[] data, int receivedBytes);

    protected Object _bufferLock = new Object();
    protected Byte[] _buffer = new Byte[1024 * 1024]; // 1MB
    /// <summary>
    /// Write position: the next byte from PutInBuffer goes here; equal to outPtr means the buffer
    /// is empty.
    /// </summary>
    protected Int32 inPtr = 0;
    /// <summary>
    /// Read position of the oldest unread byte.
    /// </summary>
    protected Int32 outPtr = 0;
    protected Exception _exception = null;
    protected Boolean _gracefulDisconnect = false;

    public abstract Boolean IsConnected { get; }

    public abstract void Connect();
    public abstract void Send(String text);
    public abstract void Send(Byte[] bytes);
    public abstract void Disconnect();

    public event EventHandler Connected;
    public event EventHandler Disconnected;
    public event EventHandler Error;
    public event ReceivedDataHandler ReceivedData;
    public event Console.InformationHandler Information;

    /// <summary>
    /// Returns 0 after blocking when the buffer is empty, so callers must loop. A read stops at the
    /// buffer's end: with outPtr 1048000 and inPtr 100, it returns 576 bytes, wraps outPtr to 0,
    /// and the next call returns the remaining 100.
    /// </summary>
    public int ReadFromBuffer(ref byte[] arr)
    {
        Int32 readenBytes = 0;
        if (this.inPtr == this.outPtr)
        {
           lock (this._bufferLock)
           {
              // Checked again under the lock because a writer may have added data after the first
              // check.
              if (this.inPtr == this.outPtr)
                 Monitor.Wait(this._bufferLock);
           }
        }
        else
        {
            readenBytes = this.inPtr - this.outPtr;
            if (readenBytes < 0)
                readenBytes = this._buffer.Length - this.outPtr;
            if (readenBytes > arr.Length)
                readenBytes = arr.Length;
            Array.Copy(this._buffer, this.outPtr, arr, 0, readenBytes);
            this.outPtr += readenBytes;

            if (this.outPtr == this._buffer.Length)
                this.outPtr = 0;
        }

        return readenBytes;
    }

    protected void PutInBuffer(byte[] arr, int length)
    {
        lock (_bufferLock)
        {
            // Bytes beyond the room left are dropped, so unread bytes are never overwritten.
            length = Math.Min(length, this._buffer.Length - 1 - GetBufferSize());
            if (this.inPtr + length < this._buffer.Length)
            {
                Array.Copy(arr, 0, this._buffer, this.inPtr, length);
                this.inPtr += length;
            }
            else
            {
                Array.Copy(arr, 0, this._buffer, this.inPtr, this._buffer.Length - this.inPtr);
                length -= (this._buffer.Length - this.inPtr);
                Array.Copy(arr, this._buffer.Length - this.inPtr, this._buffer, 0, length);
                this.inPtr = length;
            }
            // Wakes any reader blocked in ReadFromBuffer.
            Monitor.PulseAll(_bufferLock);
        }
    }

    public int GetBufferCapacity()
    {
        return this._buffer.Length;
    }

    public int GetBufferSize()
    {
        if (this.inPtr >= this.outPtr)
        {
            return this.inPtr - this.outPtr;
        }
        else
        {
            // Data wraps around: with outPtr 1048570 and inPtr 10, the size is 6 + 10 = 16.
            return this._buffer.Length - this.outPtr + this.inPtr;
        }
    }

    public Exception Exception
    {
        get { return this._exception; }
    }

    public Boolean GracefulDisconnect
    {
        get { return this._gracefulDisconnect; }
    }

    /// <summary>
    /// Each Raise helper skips the call when no handler is subscribed.
    /// </summary>
    protected void RaiseConnectedEvent()
    {
        if (this.Connected != null)
            this.Connected(this, new EventArgs());
    }

    protected void RaiseDisconnectedEvent()
    {
        if (this.Disconnected != null)
            this.Disconnected(this, new EventArgs());
    }

    protected void RaiseErrorEvent()
    {
        if (this.Error != null)
            this.Error(this, new EventArgs());
    }

    protected void RaiseReceivedDataEvent(Byte[] b, Int32 receivedBytes)
    {
        if (this.ReceivedData != null)
            this.ReceivedData(this, b, receivedBytes);
    }

    protected void RaiseInformationEvent(String information)
    {
        if (this.Information != null)
            this.Information(this, new Console.InformationArgs(information));
    }
}
