using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Evraria;
using Evraria.Jnior;
using Evraria.Telnet;
using Xunit;

namespace JniorTools.Tests
{
    public class EvrariaTests
    {
        // Accepts one protocol connection; Frame reads what the client sent, Reply answers it.
        class ProtocolPeer : IDisposable
        {
            readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
            Socket _socket;
            public JniorConnection Connection;

            public ProtocolPeer()
            {
                _listener.Start();
                Connection = new JniorConnection("127.0.0.1", ((IPEndPoint)_listener.LocalEndpoint).Port);
                Assert.True(Connection.Connect());
                _socket = _listener.AcceptSocket();
                _socket.ReceiveTimeout = 10000;
            }

            public byte[] Frame()
            {
                byte[] head = Read(5);
                Assert.Equal(0x01, head[0]);
                return head.Concat(Read(head[1] << 8 | head[2])).ToArray();
            }

            public void Reply(params byte[] cmdAndData)
            {
                ushort crc = new Crc16().computeCRC(cmdAndData);
                _socket.Send(new byte[] { 0x01, 0, (byte)cmdAndData.Length, (byte)(crc >> 8), (byte)crc }.Concat(cmdAndData).ToArray());
            }

            byte[] Read(int count)
            {
                byte[] b = new byte[count];
                for (int n = 0; n < count; )
                    n += _socket.Receive(b, n, count - n, SocketFlags.None);
                return b;
            }

            public void Dispose()
            {
                Connection.Disconnect();
                _socket.Close();
                _listener.Stop();
            }
        }

        static byte[] Bytes(string s)
        {
            return Encoding.ASCII.GetBytes(s);
        }

        static byte[] Str(string s)
        {
            return new[] { (byte)s.Length }.Concat(Bytes(s)).ToArray();
        }

        static async Task LogIn(ProtocolPeer peer)
        {
            Task<bool> login = Task.Run(() => peer.Connection.Login("jnior", "secret"));
            byte[] expected = new byte[] { 0x01, 0x00, 0x0E, 0xFF, 0xFF, 0x7E }.Concat(Str("jnior")).Concat(Str("secret")).ToArray();
            Assert.Equal(expected, peer.Frame());
            peer.Reply(0x7D, 0x80);
            Assert.True(await login);
            Assert.Equal(JniorConnection.LOGIN_LEVEL.Administrator, peer.Connection.LoginLevel);
        }

        [Fact]
        public async Task LoginSendsTheUserAndPasswordFrameAndTakesTheLevel()
        {
            using (ProtocolPeer peer = new ProtocolPeer())
                await LogIn(peer);
        }

        [Fact]
        public async Task RegistryWriteAndReadSendTheirFrames()
        {
            using (ProtocolPeer peer = new ProtocolPeer())
            {
                await LogIn(peer);

                Task<bool> write = Task.Run(() => peer.Connection.WriteRegistryKey("/IpConfig/NTPServer", "ntp.local"));
                byte[] data = new byte[] { 0x0D, 0x00, 0x01 }.Concat(Str("IpConfig/NTPServer")).Concat(Str("ntp.local")).ToArray();
                Assert.Equal(data, peer.Frame().Skip(5));
                peer.Reply(0x0E, 0x00, 0x01);
                Assert.True(await write);

                Task<JniorRegistryKey[]> read = Task.Run(() => peer.Connection.ReadRegistryKeys(new[] { "/Device/Desc" }));
                byte[] frame = peer.Frame();
                byte[] id = frame.Skip(8).Take(2).ToArray();
                Assert.Equal(new byte[] { 0x0B, 0x00, 0x01 }.Concat(id).Concat(Str("Device/Desc")), frame.Skip(5));
                peer.Reply(new byte[] { 0x0C, 0x00, 0x01 }.Concat(id).Concat(Str("lobby")).ToArray());
                Assert.Same(read, await Task.WhenAny(read, Task.Delay(10000)));
                JniorRegistryKey key = (await read)[0];
                Assert.Equal("/Device/Desc", key.Key);
                Assert.Equal("lobby", key.Value);
            }
        }

        [Fact]
        public void AppLogWritesItsFile()
        {
            string marker = Guid.NewGuid().ToString();
            AppLog.Error("failed " + marker, new InvalidOperationException("inner " + marker));
            FileLogger.Info("10.0.0.5", "step " + marker);
            string log = File.ReadAllText(AppLog.LogFile);
            Assert.Contains("ERROR failed " + marker, log);
            Assert.Contains("System.InvalidOperationException: inner " + marker, log);
            Assert.Contains("INFO [10.0.0.5] step " + marker, log);
        }

        [Theory]
        [InlineData("jnior", true)]
        [InlineData("wrong", false)]
        public async Task TelnetConnectionLogsIn(string password, bool expected)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Task device = Task.Run(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    StreamReader reader = new StreamReader(client.GetStream(), Encoding.ASCII);
                    StreamWriter writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { AutoFlush = true };
                    writer.Write("Welcome\r\nlogin: ");
                    string user = reader.ReadLine();
                    writer.Write("Password: ");
                    string pass = reader.ReadLine();
                    writer.Write(user == "jnior" && pass == "jnior" ? "\r\n/> " : "\r\nLogin incorrect\r\nlogin: ");
                    reader.ReadLine();
                }
            });
            using (TelnetConnection tc = new TelnetConnection("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port))
            {
                Assert.Equal("Welcome\r\nlogin:", tc.ReadTo(2000, "login:"));
                Assert.Equal(expected, tc.Login("jnior", password));
                Assert.Null(tc.ReadTo(300, "never"));
                tc.WriteLine("bye");
            }
            await device;
            listener.Stop();
        }
    }
}
