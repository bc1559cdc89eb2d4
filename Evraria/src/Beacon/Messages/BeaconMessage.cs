/*
 * The base of a beacon message: a subclass writes its command and fields to bw in its constructor,
 * and ToArray gives the datagram. Strings go as a 16-bit big-endian length and ASCII bytes, numbers
 * big-endian; a unit answers in the same form (ReadString). The security part is the login of the
 * unit the message is for, which a unit from series 4 on checks before it acts.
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

        public byte[] ToArray()
        {
            bw.Flush();
            return ms.ToArray();
        }

        protected void WriteString(BinaryWriter writer, string value)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(value ?? "");
            writer.Write(IPAddress.HostToNetworkOrder((short)bytes.Length));
            writer.Write(bytes);
        }

        public static string ReadString(BinaryReader reader)
        {
            int length = (ushort)IPAddress.NetworkToHostOrder(reader.ReadInt16());
            return Encoding.ASCII.GetString(reader.ReadBytes(length));
        }

        protected void SendSecurity(BinaryWriter writer, JniorInfo jniorInfo)
        {
            WriteString(writer, jniorInfo.UserName);
            WriteString(writer, jniorInfo.Password);
        }
    }
}
