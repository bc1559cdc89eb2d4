/*
 * Tests the terminal program's TelnetSocket against a TcpListener on a free loopback port, which
 * plays the server side. Open starts the listener and wires each of the link's events into a list
 * that WaitFor polls. Received bytes go to a second list under the same lock. Each test connects,
 * accepts the server end, then sends bytes or disconnects from one side, and checks the order and
 * number of events.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Xunit;

namespace JniorTools.Tests
{
    // The terminal program's telnet link against a listener on a free loopback port.
    public class TelnetSocketTests
    {
        /// <summary>
        /// Port 0 gives each test its own free port; xUnit makes a new instance for every test, so
        /// both lists start empty.
        /// </summary>
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        readonly List<string> events = new List<string>();
        readonly List<byte> received = new List<byte>();
        TelnetSocket link;

        TelnetSocket Open(bool secure)
        {
            listener.Start();
            link = new TelnetSocket("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port, secure);
            link.Connected += (s, e) => Add("Connected");
            link.Error += (s, e) => Add("Error");
            link.Disconnected += (s, e) => Add("Disconnected");
            link.Information += (s, e) => Add(e.Information);
            // Copies only the first count bytes of the buffer; it locks on events, as Add does, so
            // WaitFor sees a whole update.
            link.ReceivedData += (s, data, count) => { lock (events) for (int i = 0; i < count; i++) received.Add(data[i]); };
            return link;
        }

        void Add(string name) { lock (events) events.Add(name); }

        void WaitFor(Func<bool> condition)
        {
            // Polls up to 500 times at 10 ms, about 5 s, then checks once more under the lock with
            // the events in the failure message.
            for (int i = 0; i < 500 && !condition(); i++) Thread.Sleep(10);
            Thread.Sleep(50); // room for a stray second event
            lock (events) Assert.True(condition(), string.Join(",", events));
        }

        static byte[] ReadExactly(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            // Read may return fewer bytes than asked for, so the loop keeps reading until count
            // bytes have arrived.
            for (int n = 0; n < count; ) n += stream.Read(buffer, n, count - n);
            return buffer;
        }

        [Fact]
        public void ConnectsAnswersNegotiationReceivesAndSends()
        {
            Open(false).Connect();
            using (TcpClient server = listener.AcceptTcpClient())
            {
                NetworkStream stream = server.GetStream();
                stream.ReadTimeout = 5000;
                // Telnet bytes: 255 251 1 is IAC WILL ECHO, 255 253 24 is IAC DO TERMINAL-TYPE,
                // then "hi" and 255 255, which is one escaped data byte of 255.
                stream.Write(new byte[] { 255, 251, 1, 255, 253, 24, (byte)'h', (byte)'i', 255, 255 }, 0, 10);
                // The link must answer DO ECHO (255 253 1) and WONT TERMINAL-TYPE (255 252 24),
                // and pass only h, i and a single 255 on as data.
                Assert.Equal(new byte[] { 255, 253, 1, 255, 252, 24 }, ReadExactly(stream, 6));
                WaitFor(() => received.Count == 3);
                Assert.Equal(new byte[] { (byte)'h', (byte)'i', 255 }, received);
                Assert.True(link.IsConnected);

                link.Send(new byte[] { (byte)'a', 255 });
                // A 255 data byte is doubled on the wire, so three bytes arrive for the two sent.
                Assert.Equal(new byte[] { (byte)'a', 255, 255 }, ReadExactly(stream, 3));
            }
            Assert.Equal("Connected", events[0]);
        }

        [Fact]
        public void DisconnectIsGracefulAndReportedOnce()
        {
            Open(false).Connect();
            using (TcpClient server = listener.AcceptTcpClient())
            {
                WaitFor(() => events.Count == 1);
                // The repeated Disconnect and the Send after it must raise no more events; the
                // server then reads 0, the end of the stream.
                link.Disconnect();
                link.Disconnect();
                link.Send(new byte[] { 1 });
                server.GetStream().ReadTimeout = 5000;
                Assert.Equal(0, server.GetStream().Read(new byte[1], 0, 1));
            }
            WaitFor(() => events.Count == 2);
            Assert.Equal(new[] { "Connected", "Disconnected" }, events);
            // A local Disconnect counts as graceful; a drop from the server side leaves this
            // false.
            Assert.True(link.GracefulDisconnect);
            Assert.False(link.IsConnected);
        }

        [Fact]
        public void RemoteDropIsUngracefulAndReportedOnce()
        {
            Open(false).Connect();
            // Disposing the accepted client drops the link from the server side once Connected is
            // seen.
            using (TcpClient server = listener.AcceptTcpClient())
                WaitFor(() => events.Count == 1);
            WaitFor(() => events.Count == 2);
            Assert.Equal(new[] { "Connected", "Disconnected" }, events);
            Assert.False(link.GracefulDisconnect);
        }

        [Fact]
        public void RefusedConnectRaisesErrorWithItsException()
        {
            Open(false);
            // Stopping the listener before Connect leaves nothing on the port, so only Error
            // fires, and the SocketException is kept in link.Exception.
            listener.Stop();
            link.Connect();
            WaitFor(() => events.Count == 1);
            Assert.Equal(new[] { "Error" }, events);
            Assert.IsType<SocketException>(link.Exception);
        }

        [Fact]
        public void SecureLinkAcceptsASelfSignedCertificateAndReportsItsStrength()
        {
            X509Certificate2 certificate = SelfSignedCertificate();
            Open(true).Connect();
            using (TcpClient server = listener.AcceptTcpClient())
            using (SslStream stream = new SslStream(server.GetStream()))
            {
                // The server presents the self-signed certificate; the link must accept it and
                // report its key strength as the second event.
                stream.AuthenticateAsServer(certificate);
                stream.Write(new byte[] { (byte)'o', (byte)'k' });
                WaitFor(() => received.Count == 2);
            }
            Assert.Equal("Connected", events[0]);
            Assert.Matches(@"^\d+-bit Encrypted Connection$", events[1]);
        }

        // A certificate made for the run, signed by itself as a device's is.
        internal static X509Certificate2 SelfSignedCertificate()
        {
            // A fresh temp folder for each call; it is deleted once the certificate has been read.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string key = Path.Combine(dir, "k"), crt = Path.Combine(dir, "c"), pfx = Path.Combine(dir, "p");
            // A one-day RSA 2048 certificate for CN=device, with its key left unencrypted
            // (-nodes).
            Run("req -x509 -newkey rsa:2048 -nodes -days 1 -subj /CN=device -keyout " + key + " -out " + crt);
            // Packs the certificate and key into PKCS#12 with password "x", using PBE-SHA1-3DES
            // and a SHA-1 MAC.
            Run("pkcs12 -export -passout pass:x -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1 -in " + crt + " -inkey " + key + " -out " + pfx);
            X509Certificate2 certificate = new X509Certificate2(pfx, "x");
            Directory.Delete(dir, true);
            return certificate;
        }

        static void Run(string arguments)
        {
            // Standard error is read to the end before waiting, so openssl cannot stall on a full
            // pipe; a non-zero exit fails the test.
            ProcessStartInfo start = new ProcessStartInfo("openssl", arguments) { UseShellExecute = false, RedirectStandardError = true };
            using (Process process = Process.Start(start))
            {
                process.StandardError.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
            }
        }
    }
}
