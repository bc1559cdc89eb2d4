/*
 * Clears a unit's attention flags: the command name, then security data as EnableBeacon sends it.
 */
namespace Evraria.Beacon.Messages
{
    public class ResetAttention : BeaconMessage
    {
        public ResetAttention(JniorInfo jnrInfo)
        {
            WriteString(bw, "ATTENTION");

            if (jnrInfo.SerialNumber >= 600000000)
            {
                SendSecurity(bw, jnrInfo);
            }
        }
    }
}
