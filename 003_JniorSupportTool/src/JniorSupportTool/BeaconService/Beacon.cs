using System;

namespace JniorSupportTool.BeaconService
{
    /// <summary>
    /// Finds the devices on the network with the beacon query and passes on what they announce.
    /// </summary>
    public class Beacon
    {
        public delegate void BeaconEventHandler(object sender, EventArgs e);

        /// <summary>
        /// Raised with a device's memory figures.
        /// </summary>
        public static event BeaconEventHandler JniorMemory;

        /// <summary>
        /// Asks every device to announce itself.
        /// </summary>
        public static void SendQueryAllEx()
        {
        }
    }
}
