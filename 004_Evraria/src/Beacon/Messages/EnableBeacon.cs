/*
 * Builds a beacon message that switches a controller's beacon on or off: the command name, then
 * one flag byte, then security data for higher model values.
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

            // Lower model values get the message without security data.
            if ((int)jnrInfo.Model >= 600000000)
            {
                SendSecurity(bw, jnrInfo);
            }
        }
    }
}
