/*
 * The base of a beacon message: a subclass writes its command and fields to bw in its constructor.
 * Strings go as a 16-bit big-endian length and ASCII bytes; the security part is the login of the
 * unit the message is for.
 */
using System.IO;
using System.Net;
using System.Text;

namespace Evraria.Beacon.Messages
{
    public abstract class BeaconMessage
    {
        protected MemoryStream ms = new MemoryStream();
        protected BinaryWriter bw;

        protected BeaconMessage()
        {
            bw = new BinaryWriter(ms);
        }

        protected void WriteString(BinaryWriter writer, string value)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(value ?? "");
            writer.Write(IPAddress.HostToNetworkOrder((short)bytes.Length));
            writer.Write(bytes);
        }

        protected void SendSecurity(BinaryWriter writer, JniorInfo jniorInfo)
        {
            WriteString(writer, jniorInfo.UserName);
            WriteString(writer, jniorInfo.Password);
        }
    }
}
