using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace JniorTools.Tests
{
	/// <summary>
	/// Runs the stand-in device (stubs/device/jnior_device.py) on a fresh temp folder at the given loopback address with
	/// its default ports (telnet 23, TLS telnet 992, FTP 21, HTTP 80), and stops it and removes the folder on Dispose.
	/// </summary>
	public sealed class StandInDevice : IDisposable
	{
		public string Root { get; private set; }
		public string Address { get; private set; }

		private readonly Process _process;
		private readonly StringBuilder _output = new StringBuilder();

		/// <param name="args">More arguments for the stand-in, e.g. "--model", "310".</param>
		public StandInDevice( string address = "127.0.0.1", params string[] args )
		{
			Address = address;
			Root = Path.Combine( Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString( "N" ) );
			Directory.CreateDirectory( Root );

			string dir = Path.GetDirectoryName( typeof( StandInDevice ).Assembly.Location );
			while( !File.Exists( Path.Combine( dir, "JniorTools.sln" ) ) )
				dir = Path.GetDirectoryName( dir ) ?? throw new FileNotFoundException( "JniorTools.sln not found above the tests" );

			string script = Path.Combine( dir, "stubs", "device", "jnior_device.py" );
			var info = new ProcessStartInfo( "/usr/bin/python3",
				"\"" + script + "\" \"" + Root + "\" --address " + address + " " + string.Join( " ", args ) );
			info.UseShellExecute = false;
			info.RedirectStandardOutput = info.RedirectStandardError = true;
			_process = Process.Start( info );
			_process.OutputDataReceived += ( s, e ) => { lock( _output ) _output.AppendLine( e.Data ); };
			_process.ErrorDataReceived += ( s, e ) => { lock( _output ) _output.AppendLine( e.Data ); };
			_process.BeginOutputReadLine();
			_process.BeginErrorReadLine();

			// Ready once the telnet port accepts.
			for( DateTime end = DateTime.Now.AddSeconds( 20 ); ; Thread.Sleep( 100 ) )
			{
				try
				{
					using( var client = new TcpClient( address, 23 ) )
						return;
				}
				catch( SocketException )
				{
					if( _process.HasExited || DateTime.Now > end )
					{
						Dispose();
						lock( _output ) throw new InvalidOperationException( "The stand-in device did not start:\n" + _output );
					}
				}
			}
		}

		public void Dispose()
		{
			if( !_process.HasExited )
			{
				_process.Kill();
				_process.WaitForExit( 5000 );
			}
			try { Directory.Delete( Root, true ); } catch( IOException ) { }
		}
	}
}
