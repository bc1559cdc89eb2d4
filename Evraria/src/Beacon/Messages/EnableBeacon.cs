/*
 * Builds a beacon message that switches a controller's beacon on or off: the command name, then
 * one flag byte, then security data for units from series 4 on (serial numbers from 600000000).
 */
namespace Evraria.Beacon.Messages
{
    public class EnableBeacon : BeaconMessage
    {
        public EnableBeacon(JniorInfo jnrInfo,
                            bool enabled)
        {
            WriteString(bw, "BEACON");

            bw.Write((byte)(enabled ? 1 : 0));

            // Earlier units get the message without security data.
            if (jnrInfo.SerialNumber >= 600000000)
            {
                SendSecurity(bw, jnrInfo);
            }
        }
    }
}
