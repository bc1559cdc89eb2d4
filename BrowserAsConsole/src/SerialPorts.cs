using System;
using System.Collections.Generic;
using System.IO.Ports;

public static class SerialPorts
{
    /// <summary>
    /// The serial ports by name, each with its menu label. A Windows "COMn" is labelled "Serial Port (COMn)",
    /// the form Form1.SerialPort_Click takes the name back from; other names are their own label.
    /// </summary>
    public static Dictionary<string, string> Enumerate()
    {
        Dictionary<string, string> ports = new Dictionary<string, string>();
        foreach (string name in SerialPort.GetPortNames())
        {
            ports[name] = name.StartsWith("COM") ? "Serial Port (" + name + ")" : name;
        }
        return ports;
    }
}
