/*
 * The beacon: UDP datagrams in the form of Evraria.Beacon.Messages, sent from one socket to port
 * BEACON_PORT of the addresses in the registry value BeaconAddress (several may be listed; without it,
 * the broadcast address). A unit answers the sender with ANNOUNCE: serial number, model, protocol
 * port, host name, subnet mask, MAC address, OS version, boot time and clock (ms since 1970 UTC),
 * attention flags (one bit each, AttentionInfo's order from bit 0), default profile flag, total and
 * free memory in bytes. Each answer updates the unit's JniorInfo in JniorCollection, keyed by the
 * address it came from, and raises JniorAnnounced and JniorMemory on the receiving thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Evraria;
using Evraria.Beacon.Messages;
using Microsoft.Win32;

namespace JniorSupportTool.BeaconService
{
    public class BeaconEventArgs : EventArgs
    {
        public JniorInfo JniorInfo { get; private set; }
        public long TotalMemory { get; private set; }
        public long FreeMemory { get; private set; }

        public BeaconEventArgs(JniorInfo jniorInfo, long totalMemory, long freeMemory)
        {
            JniorInfo = jniorInfo;
            TotalMemory = totalMemory;
            FreeMemory = freeMemory;
        }
    }

    /// <summary>
    /// Finds the devices on the network with the beacon query and passes on what they announce.
    /// </summary>
    public class Beacon
    {
        public const int BEACON_PORT = 9300;

        public delegate void BeaconEventHandler(object sender, BeaconEventArgs e);

        /// <summary>
        /// Raised with a device's record each time it announces itself.
        /// </summary>
        public static event BeaconEventHandler JniorAnnounced;

        /// <summary>
        /// Raised with a device's memory figures.
        /// </summary>
        public static event BeaconEventHandler JniorMemory;

        private static UdpClient _udpClient;
        private static readonly object _lock = new object();

        /// <summary>
        /// Asks every device to announce itself.
        /// </summary>
        public static void SendQueryAllEx()
        {
            SendToAll(new Query(new int[0]));
        }

        /// <summary>
        /// Asks the devices not yet known to announce themselves.
        /// </summary>
        public static void SendQueryNew()
        {
            List<int> known = new List<int>();
            foreach (JniorInfo jniorInfo in JniorInfo.GetJniorList())
                known.Add(jniorInfo.SerialNumber);
            SendToAll(new Query(known));
        }

        /// <summary>
        /// Asks one device to announce itself.
        /// </summary>
        public static void SendQuery(IPAddress address)
        {
            Send(new Query(new int[0]), address);
        }

        public static void Send(BeaconMessage message, IPAddress address)
        {
            byte[] bytes = message.ToArray();
            try
            {
                Start().Send(bytes, bytes.Length, new IPEndPoint(address, BEACON_PORT));
            }
            catch (SocketException ex)
            {
                AppLog.Error("Beacon message to " + address + " not sent", ex);
            }
        }

        private static void SendToAll(BeaconMessage message)
        {
            foreach (IPAddress address in GetAddresses())
                Send(message, address);
        }

        /// <summary>
        /// The addresses queries go to: the registry value BeaconAddress (addresses separated by commas or
        /// spaces) when it is set, else the broadcast address.
        /// </summary>
        public static List<IPAddress> GetAddresses()
        {
            RegistryKey regKey = Registry.CurrentUser.OpenSubKey(Constants.JniorSupportToolKey);
            object value = regKey != null ? regKey.GetValue("BeaconAddress") : null;
            List<IPAddress> addresses = new List<IPAddress>();
            foreach (string address in (value ?? IPAddress.Broadcast).ToString().Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries))
                addresses.Add(IPAddress.Parse(address));
            return addresses;
        }

        /// <summary>
        /// The socket, opened with its receiving thread on first use.
        /// </summary>
        private static UdpClient Start()
        {
            lock (_lock)
            {
                if (_udpClient == null)
                {
                    _udpClient = new UdpClient(0);
                    _udpClient.EnableBroadcast = true;
                    UdpClient udpClient = _udpClient;
                    Thread thread = new Thread(() => Receive(udpClient));
                    thread.IsBackground = true;
                    thread.Name = "Beacon";
                    thread.Start();
                }
                return _udpClient;
            }
        }

        public static void Stop()
        {
            lock (_lock)
            {
                if (_udpClient != null)
                    _udpClient.Close();
                _udpClient = null;
            }
        }

        private static void Receive(UdpClient udpClient)
        {
            while (true)
            {
                IPEndPoint remote = new IPEndPoint(IPAddress.Any, 0);
                byte[] data;
                try
                {
                    data = udpClient.Receive(ref remote);
                }
                catch (Exception)
                {
                    if (udpClient != _udpClient)
                        return;
                    continue;
                }

                try
                {
                    Announced(data, remote.Address);
                }
                catch (Exception ex)
                {
                    AppLog.Error("Beacon answer from " + remote.Address + " not read", ex);
                }
            }
        }

        private static void Announced(byte[] data, IPAddress address)
        {
            BinaryReader br = new BinaryReader(new MemoryStream(data));
            if (BeaconMessage.ReadString(br) != "ANNOUNCE")
                return;

            JniorInfo jniorInfo = JniorCollection.GetByIpAddress(address.ToString()) ?? new JniorInfo { IPAddress = address.ToString() };
            jniorInfo.SerialNumber = IPAddress.NetworkToHostOrder(br.ReadInt32());
            jniorInfo.Model = IPAddress.NetworkToHostOrder(br.ReadInt32());
            jniorInfo.ProtocolPort = (ushort)IPAddress.NetworkToHostOrder(br.ReadInt16());
            jniorInfo.HostName = BeaconMessage.ReadString(br);
            jniorInfo.SubnetMask = BeaconMessage.ReadString(br);
            jniorInfo.MACAddress = BeaconMessage.ReadString(br);
            jniorInfo.OSVersion = BeaconMessage.ReadString(br);
            jniorInfo.BootTime = Evraria.Utils.FromUnixTime(IPAddress.NetworkToHostOrder(br.ReadInt64())).ToLocalTime();
            jniorInfo.TimeOffset = Evraria.Utils.FromUnixTime(IPAddress.NetworkToHostOrder(br.ReadInt64())) - DateTime.UtcNow;

            byte flags = br.ReadByte();
            AttentionInfo attentionInfo = new AttentionInfo();
            attentionInfo.Assertion = (flags & 0x01) != 0;
            attentionInfo.ErrorFileExists = (flags & 0x02) != 0;
            attentionInfo.MemTestFail = (flags & 0x04) != 0;
            attentionInfo.SramReformatted = (flags & 0x08) != 0;
            attentionInfo.FlashNotMounted = (flags & 0x10) != 0;
            attentionInfo.DumpFileExists = (flags & 0x20) != 0;
            attentionInfo.ApplicationStartError = (flags & 0x40) != 0;
            attentionInfo.OtherAttentionIssue = (flags & 0x80) != 0;
            jniorInfo.AttentionInfo = attentionInfo;
            jniorInfo.DefaultProfileInUse = br.ReadByte() != 0;
            long totalMemory = IPAddress.NetworkToHostOrder(br.ReadInt64());
            long freeMemory = IPAddress.NetworkToHostOrder(br.ReadInt64());
            JniorCollection.Add(jniorInfo);

            BeaconEventArgs e = new BeaconEventArgs(jniorInfo, totalMemory, freeMemory);
            BeaconEventHandler announced = JniorAnnounced;
            if (announced != null)
                announced(null, e);
            BeaconEventHandler memory = JniorMemory;
            if (memory != null)
                memory(null, e);
        }
    }
}
