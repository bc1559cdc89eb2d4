/*
 * Tests Evraria's client classes against local peers: JniorConnection's framing for login,
 * registry writes and reads, monitor packets, the TLS upgrade and keep-alive, plus JniorPacket
 * parsing, MyBackgroundWorker errors, AppLog output and TelnetConnection login. ProtocolPeer
 * listens on a free loopback port, has a JniorConnection connect to it, and keeps the accepted
 * socket so a test can read client frames and send replies. A frame is a 0x01 byte, a two-byte
 * big-endian length covering the command and its data, two CRC bytes, then the command and data;
 * the client frames expected here carry 0xFF 0xFF in the CRC place. Calls that wait for a reply
 * run on Task.Run so the test thread stays free to answer them.
 */
using System;
using System.IO;
using System.Linq;
using System.ComponentModel;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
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
            /// <summary>
            /// Port 0 lets the system choose a free port, which is read back from LocalEndpoint.
            /// </summary>
            readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
            Socket _socket;
            public JniorConnection Connection;
            public Socket Socket { get { return _socket; } }

            public ProtocolPeer()
            {
                _listener.Start();
                Connection = new JniorConnection("127.0.0.1", ((IPEndPoint)_listener.LocalEndpoint).Port);
                // Connect can finish before AcceptSocket is called, because the listener completes
                // the TCP handshake and queues the connection.
                Assert.True(Connection.Connect());
                _socket = _listener.AcceptSocket();
                // The 10 s timeout makes a missing frame throw instead of hanging the test.
                _socket.ReceiveTimeout = 10000;
            }

            public byte[] Frame()
            {
                byte[] head = Read(5);
                Assert.Equal(0x01, head[0]);
                // Reads the five head bytes, then exactly as many bytes as the length in bytes 1
                // and 2. For the login frame this is 0x000E, or 14.
                return head.Concat(Read(head[1] << 8 | head[2])).ToArray();
            }

            public void Reply(params byte[] cmdAndData)
            {
                // The CRC covers only the command and data, and is sent high byte first. The
                // length's high byte is always 0, so replies are at most 255 bytes.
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
            // Prefixes the text with its length in one byte, for example "jnior" becomes 5
            // followed by its five bytes.
            return new[] { (byte)s.Length }.Concat(Bytes(s)).ToArray();
        }

        static async Task<bool> LogIn(ProtocolPeer peer, byte level = 0x80)
        {
            Task<bool> login = Task.Run(() => peer.Connection.Login("jnior", "secret"));
            // The length 0x0E is 14: 1 command byte, plus 6 bytes for "jnior" with its length,
            // plus 7 bytes for "secret" with its length.
            byte[] expected = new byte[] { 0x01, 0x00, 0x0E, 0xFF, 0xFF, 0x7E }.Concat(Str("jnior")).Concat(Str("secret")).ToArray();
            Assert.Equal(expected, peer.Frame());
            // The second byte of the reply is the level. The test cases map 0x80 to Administrator
            // and 0xFF to None, with Login returning false.
            peer.Reply(0x7D, level);
            return await login;
        }

        [Theory]
        [InlineData(0x80, true, JniorConnection.LOGIN_LEVEL.Administrator)]
        [InlineData(0xFF, false, JniorConnection.LOGIN_LEVEL.None)]
        public async Task LoginSendsTheUserAndPasswordFrameAndTakesTheLevel(byte reply, bool loggedIn, JniorConnection.LOGIN_LEVEL level)
        {
            using (ProtocolPeer peer = new ProtocolPeer())
            {
                Assert.Equal(loggedIn, await LogIn(peer, reply));
                Assert.Equal(level, peer.Connection.LoginLevel);
            }
        }

        [Fact]
        public async Task RegistryWriteAndReadSendTheirFrames()
        {
            using (ProtocolPeer peer = new ProtocolPeer())
            {
                Assert.True(await LogIn(peer));

                Task<bool> write = Task.Run(() => peer.Connection.WriteRegistryKey("/IpConfig/NTPServer", "ntp.local"));
                // The leading slash of the key is not sent; the frame carries
                // "IpConfig/NTPServer".
                byte[] data = new byte[] { 0x0D, 0x00, 0x01 }.Concat(Str("IpConfig/NTPServer")).Concat(Str("ntp.local")).ToArray();
                // Skip(5) drops the head, so the CRC bytes are not compared.
                Assert.Equal(data, peer.Frame().Skip(5));
                peer.Reply(0x0E, 0x00, 0x01);
                Assert.True(await write);

                // the key written just before is read from the device, not from what was written
                Task<JniorRegistryKey[]> read = Task.Run(() => peer.Connection.ReadRegistryKeys(new[] { "/IpConfig/NTPServer" }));
                byte[] frame = peer.Frame();
                // The client sets the two bytes at offsets 8 and 9 itself. The reply below copies
                // them back so that it matches this request.
                byte[] id = frame.Skip(8).Take(2).ToArray();
                Assert.Equal(new byte[] { 0x0B, 0x00, 0x01 }.Concat(id).Concat(Str("IpConfig/NTPServer")), frame.Skip(5));
                // The read must still be pending after 300 ms, which shows it waits for the device
                // instead of answering at once.
                Assert.NotSame(read, await Task.WhenAny(read, Task.Delay(300)));
                peer.Reply(new byte[] { 0x0C, 0x00, 0x01 }.Concat(id).Concat(Str("pool.ntp.org")).ToArray());
                Assert.Same(read, await Task.WhenAny(read, Task.Delay(10000)));
                JniorRegistryKey key = (await read)[0];
                Assert.Equal("/IpConfig/NTPServer", key.Key);
                Assert.Equal("pool.ntp.org", key.Value);

                // once the connection is gone the read returns, with no value
                peer.Connection.Disconnect();
                read = Task.Run(() => peer.Connection.ReadRegistryKeys(new[] { "/Device/Desc" }));
                // After Disconnect the read must return within 5 s rather than wait for a reply
                // that cannot come.
                Assert.Same(read, await Task.WhenAny(read, Task.Delay(5000)));
                Assert.Null((await read)[0].Value);
            }
        }

        [Fact]
        public void ParsedPacketKeepsTheDataAfterTheCommand()
        {
            // The frame is the 0x01 byte, length 3, two zero CRC bytes, command 0x0E, then the
            // data 00 01.
            byte[] frame = { 0x01, 0x00, 0x03, 0x00, 0x00, 0x0E, 0x00, 0x01 };
            JniorPacket packet = new JniorPacket();
            BinaryReader reader = new BinaryReader(new MemoryStream(frame));
            // The start byte is consumed here, so Parse begins reading at the length.
            reader.ReadByte();
            packet.Parse(reader);
            Assert.Equal(JniorPacketsTypes.WriteRegistryResponse, packet.Command);
            Assert.Equal(new byte[] { 0x00, 0x01 }, packet.Data);
            // ToArray rebuilds all eight bytes, including the start byte and the zero CRC.
            Assert.Equal(frame, packet.ToArray());
        }

        [Theory]
        [InlineData("jr312", 0x0F, 0x0FF)]
        [InlineData("jr314", 0x0FF, 0x0F)]
        public async Task MonitorOfA312Or314GivesItsInputsAndOutputs(string model, int inputs, int outputs)
        {
            using (ProtocolPeer peer = new ProtocolPeer())
            {
                TaskCompletionSource<bool> monitor = new TaskCompletionSource<bool>();
                // TrySetResult lets later monitor events pass without throwing.
                peer.Connection.MonitorReceived += (s, e) => monitor.TrySetResult(true);
                // all 8 inputs (8 bytes each) and all 8 outputs on
                byte[] slots = Enumerable.Range(0, 8).SelectMany(i => new byte[] { 1, 0, 0, 0, 0, 0, 0, 0 }).Concat(Enumerable.Repeat((byte)1, 8)).ToArray();
                // An unrequested 0x01 packet carries the model string. All slots are on, yet jr312
                // reports 0x0F (4 inputs) and 0xFF (8 outputs) while jr314 reports the reverse, so
                // the model decides how many slots count.
                peer.Reply(new byte[] { 0x01 }.Concat(Str(model + " 1.9.0")).Concat(slots).Concat(new byte[8]).ToArray());
                Assert.Same(monitor.Task, await Task.WhenAny(monitor.Task, Task.Delay(10000)));
                Assert.Equal(inputs, peer.Connection.Inputs);
                Assert.Equal(outputs, peer.Connection.Outputs);
            }
        }

        // The device answers the upgrade request; the client then starts TLS on the connection.
        static void Upgrade(ProtocolPeer peer)
        {
            // UpgradeTLS returns before any reply arrives, so the request frame is read after it
            // returns. The 0x03 reply then makes the client start its handshake.
            Assert.True(peer.Connection.UpgradeTLS());
            Assert.Equal(new byte[] { 0x01, 0x00, 0x01, 0xFF, 0xFF, 0x03 }, peer.Frame());
            peer.Reply(0x03);
        }

        [Fact]
        public void KeepAliveGoesThroughTheSecuredConnection()
        {
            using (ProtocolPeer peer = new ProtocolPeer())
            {
                Upgrade(peer);
                using (SslStream stream = new SslStream(new NetworkStream(peer.Socket)))
                {
                    // The server side uses a self-signed certificate from TelnetSocketTests. It
                    // asks for no client certificate, uses TLS 1.0, and skips revocation checks.
                    stream.AuthenticateAsServer(TelnetSocketTests.SelfSignedCertificate(), false, SslProtocols.Tls, false);
                    // Setting the private keep-alive deadline to now makes the keep-alive due at
                    // once, so the byte read next arrives without waiting a full interval.
                    typeof(JniorConnection).GetField("_keepAliveTimeout", Members.Private).SetValue(peer.Connection, DateTime.Now);
                    Assert.Equal(0x06, stream.ReadByte());
                    Assert.True(peer.Connection.SendCommand(new NonceRequest()));
                    byte[] frame = new byte[6];
                    // A read from SslStream may return part of the frame, so the loop continues
                    // until all six bytes are in.
                    for (int n = 0; n < 6; )
                        n += stream.Read(frame, n, 6 - n);
                    Assert.Equal(new byte[] { 0x01, 0x00, 0x01, 0xFF, 0xFF, 0x80 }, frame);
                }
            }
        }

        [Fact]
        public async Task RejectedTlsHandshakeEndsTheConnection()
        {
            using (ProtocolPeer peer = new ProtocolPeer())
            {
                TaskCompletionSource<bool> lost = new TaskCompletionSource<bool>();
                peer.Connection.ConnectionLost += (s, e) => lost.TrySetResult(true);
                Upgrade(peer);
                byte[] head = new byte[5];
                peer.Socket.Receive(head);
                // The client's first TLS record has a five-byte header, and bytes 3 and 4 hold the
                // length of the rest, which is read and discarded.
                byte[] hello = new byte[head[3] << 8 | head[4]];
                for (int n = 0; n < hello.Length; )
                    n += peer.Socket.Receive(hello, n, hello.Length - n, SocketFlags.None);
                peer.Socket.Send(new byte[] { 0x15, 0x03, 0x01, 0x00, 0x02, 0x02, 0x28 }); // alert: handshake failure
                // After the rejected handshake, a send must end within 5 s and return false, and
                // ConnectionLost must fire.
                Task<bool> send = Task.Run(() => peer.Connection.SendCommand(new NonceRequest()));
                Assert.Same(send, await Task.WhenAny(send, Task.Delay(5000)));
                Assert.False(await send);
                Assert.Same(lost.Task, await Task.WhenAny(lost.Task, Task.Delay(5000)));
            }
        }

        class FailingWork : MyBackgroundWorker
        {
            protected override void OnDoWork(DoWorkEventArgs obj)
            {
                throw new InvalidOperationException("work failed");
            }
        }

        [Fact]
        public void WorkerThatThrowsTellsEachHandlerAndIsNoLongerBusy()
        {
            FailingWork worker = new FailingWork();
            // The same handler is added twice, so the count of 2 is reached only if both calls
            // run.
            CountdownEvent handlers = new CountdownEvent(2);
            // Starting at true means the assert proves a handler read IsBusy as false after the
            // failure.
            bool busy = true;
            RunWorkerCompletedEventHandler completed = (s, e) =>
            {
                Assert.IsType<InvalidOperationException>(e.Error);
                busy = worker.IsBusy;
                handlers.Signal();
            };
            worker.RunWorkerCompleted += completed;
            worker.RunWorkerCompleted += completed;
            worker.RunWorkerAsync();
            Assert.True(handlers.Wait(5000));
            Assert.False(busy);
        }

        [Fact]
        public void AppLogWritesItsFile()
        {
            // The GUID identifies this run's lines in a log file that may already hold earlier
            // output.
            string marker = Guid.NewGuid().ToString();
            AppLog.Error("failed " + marker, new InvalidOperationException("inner " + marker));
            // FileLogger is expected in the same file as AppLog, as "INFO [address] message".
            FileLogger.Info("10.0.0.5", "step " + marker);
            string log = File.ReadAllText(AppLog.LogFile);
            Assert.Contains("ERROR failed " + marker, log);
            Assert.Contains("System.InvalidOperationException: inner " + marker, log);
            Assert.Contains("INFO [10.0.0.5] step " + marker, log);
        }

        [Theory]
        [InlineData("jnior", true)]
        [InlineData("wrong", false)]
        public void TelnetConnectionLogsIn(string password, bool expected)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // This thread plays the device. It sends a greeting and "login: ", reads the user and
            // password, answers with a prompt or with "Login incorrect" and a new login prompt,
            // then reads one more line, the "bye", before closing.
            Thread device = new Thread(() =>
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
            device.Start();
            using (TelnetConnection tc = new TelnetConnection("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port))
            {
                // ReadTo returns the text up to and including the marker; the space after "login:"
                // is not included.
                Assert.Equal("Welcome\r\nlogin:", tc.ReadTo(2000, "login:"));
                Assert.Equal(expected, tc.Login("jnior", password));
                // ReadTo returns null when the marker does not arrive within the timeout.
                Assert.Null(tc.ReadTo(300, "never"));
                tc.WriteLine("bye");
            }
            // The wait is bounded so that a device thread stuck in ReadLine cannot hang the test.
            device.Join(5000);
            listener.Stop();
        }
    }
}
