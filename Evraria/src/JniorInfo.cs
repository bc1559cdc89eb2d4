/*
 * The record of one JNIOR as the beacon announces it, and the process-wide collection of the units
 * found so far. Credentials are built from the current UserName and Password, so a login prompt that
 * changes them is seen by the next transfer.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace Evraria
{
    public class AttentionInfo
    {
        public bool Assertion;
        public bool ErrorFileExists;
        public bool MemTestFail;
        public bool SramReformatted;
        public bool FlashNotMounted;
        public bool DumpFileExists;
        public bool ApplicationStartError;
        public bool OtherAttentionIssue;
    }

    public class JniorInfo
    {
        public string IPAddress { get; set; }
        public string SubnetMask { get; set; }
        public string MACAddress { get; set; }
        public string HostName { get; set; }
        public int SerialNumber { get; set; }
        public int Model { get; set; }
        public string OSVersion { get; set; }
        public DateTime BootTime { get; set; }
        public DateTime LastAnnounced { get; set; }
        public TimeSpan TimeOffset { get; set; }
        public bool DefaultProfileInUse { get; set; }
        public AttentionInfo AttentionInfo { get; set; } = new AttentionInfo();
        public int ProtocolPort { get; set; } = 9200;
        public string UserName { get; set; } = "jnior";
        public string Password { get; set; } = "jnior";

        public NetworkCredential Credentials
        {
            get { return new NetworkCredential(UserName, Password); }
        }

        public static IEnumerable<JniorInfo> GetJniorList()
        {
            return JniorCollection.GetAll();
        }

        public override string ToString()
        {
            return String.IsNullOrEmpty(HostName) ? IPAddress : HostName + " (" + IPAddress + ")";
        }
    }

    public static class JniorCollection
    {
        private static readonly Dictionary<string, JniorInfo> _jniors = new Dictionary<string, JniorInfo>();

        /// <summary>
        /// Adds a unit, or replaces the one with the same IP address.
        /// </summary>
        public static void Add(JniorInfo jniorInfo)
        {
            lock (_jniors)
                _jniors[jniorInfo.IPAddress] = jniorInfo;
        }

        public static JniorInfo GetByIpAddress(string ipAddress)
        {
            lock (_jniors)
            {
                JniorInfo jniorInfo;
                return _jniors.TryGetValue(ipAddress, out jniorInfo) ? jniorInfo : null;
            }
        }

        internal static JniorInfo[] GetAll()
        {
            lock (_jniors)
            {
                JniorInfo[] all = new JniorInfo[_jniors.Count];
                _jniors.Values.CopyTo(all, 0);
                return all;
            }
        }
    }
}
