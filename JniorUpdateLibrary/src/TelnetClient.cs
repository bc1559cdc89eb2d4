using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Net;

using System.Diagnostics;
using System.Threading;

using Evraria;
using System.Text.RegularExpressions;
using System.Net.Security;

namespace JniorUpdateLibrary
{
	#region Telnet Client

	public class TelnetClient : Socket
	{
		#region Delegates
		public event Delegates.InformationHandler Information;
		
		protected void ReportInformation(string message)
		{
			ReportInformation(message, SourceLevels.Information);
		}

		protected void ReportInformation(string message,SourceLevels level)
		{
			FileLogger.Info( _host, message );

			if( Information != null )
			{
				Information( this, new InformationEventArgs( message, level ) );
			}
		}

		public event Delegates.RequestCredentialsHandler RequestCredentials;

		protected NetworkCredential _credentials;
		public NetworkCredential Credentials
		{
			get { return _credentials; }
			set { _credentials = value; }
		}

		protected bool GetCredentials()
		{
			if( RequestCredentials != null )
			{
				ReportInformation("Requesting New Credentials");
				var cred = RequestCredentials( this );
				if( cred != null )
				{
					Credentials = cred;
				}
				else
				{
					return false;
				}
			}
			else
			{
				ReportInformation("No Request Credentials event listener attached");
				return false;
			}
			
			return true;
		}
		#endregion

		#region Fields
		private bool m_loggedIn = false;

		private bool m_verbose = true;
		public bool Verbose
		{
			get { return m_verbose; }
			set { m_verbose = value; }
		}

		private string _host = null;

		private StringBuilder _telnetStream = new StringBuilder();

		private string _model;
		public string Model
		{
			get { return _model; }
		}

		#endregion
		#region Constructor
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="addressFamily"></param>
		/// <param name="socketType"></param>
		/// <param name="protocolType"></param>
		public TelnetClient( AddressFamily addressFamily, SocketType socketType, ProtocolType protocolType )
			: base( addressFamily, socketType, protocolType )
		{
		}
		#endregion
		public Evraria.JniorInfo JniorInfo { get; private set; }
		public bool Connect( Evraria.JniorInfo jniorInfo, int port )
		{
			JniorInfo = jniorInfo;

			return Connect( jniorInfo.IPAddress, port, jniorInfo.Credentials );
		}

		/// <summary>
		/// Connect to the specified host and port to a socket.
		/// Wait for the boot complete msg.
		/// </summary>
		/// <param name="host"></param>
		/// <param name="port"></param>
		/// <returns>True if Connect succeeded</returns>
		public bool Connect( string host, int port, NetworkCredential credentials )
		{
			Credentials = credentials;

			bool bootComplete = false;

			_host = host;
			try
			{
				this.SendTimeout = 10000;
				base.Connect( host, port );
				if( Connected )
				{
					_host = ( (IPEndPoint)RemoteEndPoint ).Address.ToString();
					StringBuilder sb = new StringBuilder();
					ScanToPrompt( "\r", sb );

					ReportInformation("Telnet Connected to " + host + ":" + port);
					FileLogger.Info( _host, "Telnet Connected to " + host + ":" + port );

					// Login
					if( !Login() )
					{
						FileLogger.Info( _host, "Telnet Login Failed" );
						Close();
						return false;
					}
					else
					{
						ReportInformation("Checking for Boot Completion");
						DateTime endTime = DateTime.Now.AddMinutes( 4 );
						string lastProgress = "";
						do
						{
							string stats = SendCommand( "cat jniorboot.log" );
							if( String.IsNullOrEmpty( stats ) )
							{
								return false;
							}
							if( stats.Contains( "does not exist" ) )
							{
								ReportInformation("'jniorboot.log' does not exist.  Assuming boot complete.");
								System.Threading.Thread.Sleep( 5000 );
								var testFile = SendCommand( "ls -l" );
								ReportInformation( testFile );
								if( testFile.Contains( "jniorboot.log" ) )
								{
									ReportInformation("'jniorboot.log' no exists.  Try again");
									System.Threading.Thread.Sleep( 5000 );
									continue;
								}
								string result = SendCommand( "stats" );
								int modelIndex = result.IndexOf( "Model " );
								if( modelIndex != -1 )
								{
									modelIndex += 6;
									int modelEndIndex = result.IndexOf( "\r\n", modelIndex );
									_model = result.Substring( modelIndex, modelEndIndex - modelIndex ).Trim();
								}
								return true;
							}
							else
							{
								int modelIndex = stats.IndexOf( "Model " );
								if( modelIndex != -1 )
								{
									modelIndex += 6;
									int modelEndIndex = stats.IndexOf( " ", modelIndex );
									_model = stats.Substring( modelIndex, modelEndIndex - modelIndex ).Trim();
								}

								string[] lines = stats.Split( new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries );
								if( lines.Length > 1 )
								{
									var progress = lines[lines.Length - 1];
									progress = progress.Substring( progress.IndexOf( ", " ) + 2 );
									progress = progress.Replace( "\r", string.Empty );
									progress = progress.Replace( "\n", string.Empty );
									ReportInformation( "Checking for Boot Completion (" + progress + ")" );
									lastProgress = progress;
								}
								if( stats.ToLower().Contains( "boot complete" ) )
								{
									FileLogger.Info( _host, "Boot Complete" );
									bootComplete = true;
									break;
								}
							}
							Thread.Sleep( 5000 );
						} while( DateTime.Now < endTime );
					}
				}
			}
			catch( Exception e )
			{
				AppLog.Error( e.ToString() );
				return false;
			}

			return bootComplete;
		}
		public bool Login()
		{
			bool success;
			if( !m_loggedIn )
			{
				do
				{
					ReportInformation("Logging In");
					// Scan for login: prompt
					success = ( ScanToPrompt( new string[] { "login:", "username:" } ) != -1 );
					if( success == false )
						return false;

					ReportInformation("Sending username");
					// Send username
					Send( Encoding.ASCII.GetBytes( Credentials.UserName + "\r\n" ) );

					// Scan for Password prompt
					success = ScanToPrompt( "password:" );
					if( success == false )
						return false;

					ReportInformation("Sending password");
					// Send password
					Send( Encoding.ASCII.GetBytes( Credentials.Password + "\r\n" ) );

					// Scan for Login success
					StringBuilder result = new StringBuilder();
					var index = ScanToPrompt( new string[] { "/>", "login incorrect" }, 10, result );
					if( index == -1 )
						return false;

					switch( index )
					{
						case 0:
							m_loggedIn = true;
							break;
						case 1:
						default:
							if( RequestCredentials != null )
							{
								if( !GetCredentials() )
									return false;
							}
							else
								return false;

							break;
					}
				} while( !m_loggedIn );
			}
			else
			{
				// Reset the socket
				Send( Encoding.ASCII.GetBytes( "\r\n" ) );
				success = ScanToPrompt( @"/>" );
			}

			return m_loggedIn;
		}

		/// <summary>
		/// Scan until either the bytes passed to Scantoprompt are found or the reply socket blocks.
		/// </summary>
		/// <param name="command"></param>
		/// <returns></returns>
		public string SendCommand( string command )
		{
			return SendCommand( command, 60 );
		}
		/// <summary>
		/// Scan until either the bytes passed to Scantoprompt are found or the reply socket blocks.
		/// </summary>
		/// <param name="command"></param>
		/// <returns></returns>
		public string SendCommand( string command, int timeout )
		{
			_telnetStream.Length = 0;

			StringBuilder result = new StringBuilder();
			var remainingRetries = 1;
			while( remainingRetries >= 0 )
			{
				
				try
				{
					Send( command + "\r\n" );
					ScanToPrompt( "\r\n" );
					ScanToPrompt( " [/(/\\w+)]*> $", timeout, result );

				}
				catch( Exception e )
				{
					remainingRetries--;
					if( remainingRetries == 0 ) throw e;
					else
					{
						System.Threading.Thread.Sleep( 100 );
						continue;
					}
				}

				break;
			}
			var tmpResult = result.ToString();
			var idx = Math.Max( 0, tmpResult.LastIndexOf( "\r\n" ) );
			tmpResult = tmpResult.Substring( 0, idx );
			return tmpResult;
		}

		/// <summary>
		/// Send a string.
		/// </summary>
		/// <param name="s"></param>
		public void Send( string s )
		{
			Send( Encoding.ASCII.GetBytes( s ) );
		}

		public void Send( byte[] b )
		{
			try
			{
				base.Send( b );
			}
			catch( Exception e )
			{
				FileLogger.Error( _host, "EXCEPTION: " + ExceptionDetail.GetInfo( e ) );
				Close();
			}
		}

		public void Reset()
		{
			_telnetStream.Length = 0;
		}
		/// <summary>
		/// Scan for 'prompt' but return false if socket blocks
		/// </summary>
		/// <param name="prompt"></param>
		/// <returns>True if match found</returns>
		public bool ScanToPrompt( string prompt )
		{
			return ScanToPrompt( prompt, 60, null );
		}
		/// <summary>
		/// Scan for 'prompt' but return false if socket blocks
		/// </summary>
		/// <param name="prompt"></param>
		/// <param name="result">Contents of the input stream prior to the prompt match</param>
		/// <returns>True if match found</returns>
		public bool ScanToPrompt( string prompt, StringBuilder result )
		{
			return ScanToPrompt( prompt, 60, result );
		}

		/// <summary>
		/// Scan for 'prompt' but return false if socket blocks
		/// </summary>
		/// <param name="prompt"></param>
		/// <param name="timeout">(seconds)</param>
		/// <returns>True if match found</returns>
		public bool ScanToPrompt( string prompt, int timeout )
		{
			return ScanToPrompt( prompt, timeout, null );
		}

		/// <summary>
		/// Scan for 'prompt' but return false if socket blocks
		/// </summary>
		/// <param name="prompt"></param>
		/// <param name="timeout">(seconds)</param>
		/// <param name="result"></param>
		/// <returns>True if match found</returns>
		public bool ScanToPrompt( string prompt, int timeout, System.Text.StringBuilder result )
		{
			return ScanToPrompt( new string[] { prompt }, timeout, result ) == 0;
		}

		public int ScanToPrompt(string[] prompts)
		{
			return ScanToPrompt( prompts, 60, null );
		}
		/// <summary>
		/// Scan for match with any one of the prompts
		/// </summary>
		/// <param name="prompts"></param>
		/// <param name="timeout"></param>
		/// <param name="result"></param>
		/// <returns>-1 on read failure or timeout. 
		/// Otherwise, the index of the prompt matched.</returns>
		public int ScanToPrompt( string[] prompts, int timeout, StringBuilder result )
		{
			if( result == null )
			{
				result = new StringBuilder();
			}

			var recvTimeout = timeout * 1000;
			this.SetSocketOption( SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, recvTimeout );

			DateTime timeoutTime = DateTime.Now.AddSeconds( timeout );

			byte[] rcvBuffer = new byte[2048];
			int rcvLength = 0;

			DateTime lastLineTime = DateTime.Now;

			try
			{
				if( !m_loggedIn )
				{
					FileLogger.Info( _host, "Telnet not logged in" );
				}

				// Read content from the telnet stream.  Initially, the _telnetStream
				// will be empty, so we go to the socket stream and start collecting
				// data.  After we've collected the string contained in the first
				// telnet packet, we start optomistically checking for a match-- this
				// helps in scenarios where the shell didn't do us the favor of putting
				// the expected prompt on the begining of a new line.
				do
				{
					if( rcvLength > 0 )
					{
						string s = Encoding.ASCII.GetString( rcvBuffer, 0, rcvLength );
						_telnetStream.Append( s );

						// This is an optimization to say the time that we're no longer
						// receiving telnet data.  Checking the test for "as soon as we
						// see a newline" gives dramatic performance improvement in
						// some circumstnaces.
						for( int i = 0; i < rcvLength; i++ )
						{
							if( rcvBuffer[i] == 13 )
							{
								lastLineTime = DateTime.Now;
								break;
							}
						}
					}

					string searchFor = _telnetStream.ToString();

					// Now, see if we can match the telnet stream to any of the
					// regular expressions passed in
					for( int i = 0; i < prompts.Length; i++ )
					{
						Match match = Regex.Match( searchFor, prompts[i], RegexOptions.IgnoreCase | RegexOptions.Compiled );
						int location = match.Index;
						if( match.Success && location >= 0 )
						{
							result.Append( _telnetStream.ToString().Substring( 0, location + match.Length ) );
							_telnetStream.Remove( 0, ( location + match.Length ) );
							Console.WriteLine( _telnetStream.ToString() + "  " + prompts[i] + " return " + i );
							return i;
						}
					}

					if( DateTime.Now.Subtract( lastLineTime ).TotalSeconds > timeout )
					{
						ReportInformation("Timeout reached:" + result.ToString(), SourceLevels.Error);
						Console.WriteLine( _telnetStream.ToString() + " return -1" );
						return -1;
					}

					System.Threading.Thread.Sleep( 100 );

					if( DateTime.Now < timeoutTime ) rcvLength = Receive( rcvBuffer );
					else rcvLength = 0;

				} while( rcvLength > 0 );
			}

			catch( Exception e )
			{
				ReportInformation( "EXCEPTION: " + ExceptionDetail.GetInfo( e ), SourceLevels.Error );
				FileLogger.Error( _host, "EXCEPTION: " + ExceptionDetail.GetInfo( e ) );
				return -1;
			}

			ReportInformation(result.ToString(), SourceLevels.Verbose);
			Console.WriteLine( _telnetStream.ToString() + " return -1" );
			return -1;
		}

		public List<string> FindFiles( string directory, string file )
		{
			List<string> foundFiles = new List<string>();
			SendCommand( "cd /" );

			// Find file(s)
			var result = SendCommand( "cd " + directory );
			if( result.ToLower().Contains( "does not exist" ) )
				return foundFiles;

			var listing = SendCommand( "ls -l" ).Trim( new char[] { '\r', '\n' } );
			var files = TelnetFileInfo.GetFileInfo( listing );
			if( files != null )
			{
				foreach( var tf in files )
				{
					if( tf.IsDirectory )
						continue;

					var relFile = directory + @"/" + tf.Name;
					if( !file.StartsWith( @"/" ) )
						relFile = relFile.Trim( new char[] { '/' } );
					var pattern = @"^" + file.Replace( @"*", @".*" ) + "$";
					Regex regex = new Regex( pattern );
					if( regex.IsMatch( relFile ) )
					{
						foundFiles.Add( relFile );
					}
				}
			}
			return foundFiles;
		}


	} // Done with TelnetClient class


	public class TelnetFileInfo
	{
		public string FullName
		{
			get
			{
				return ( Parent + @"/" + Name ).Replace( @"//", @"/" );
			}
		}

		public string Parent;
		public string Attributes;
		public bool IsDirectory
		{
			get
			{
				return ( Attributes != null && Attributes[0] == 'd' );
			}
		}
		public string Owner;
		public string Level;
		public int Size;
		public string Date;
		public string Name;

		/// <summary>
		/// Get the file info for a given directory listing.  Sorry, there is no standard for this.
		/// </summary>
		/// <param name="listing"></param>
		/// <returns></returns>
		public static TelnetFileInfo[] GetFileInfo( string listing )
		{
			if( listing == null || listing.Equals( string.Empty ) || listing.ToLower().Contains( @"no such" ) )
				return null;

			bool hasDir = ( listing.IndexOf( "total" ) > 0 );

			List<TelnetFileInfo> ret = new List<TelnetFileInfo>();
			var lines = listing.Split( new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries );
			for( int i = 0; i < lines.Length; i++ )
			{
				// ignore the total
				if( lines[i].ToLower().StartsWith( "total" ) || lines[i].ToLower().Contains( "available" ) )
					continue;

				TelnetFileInfo tf = new TelnetFileInfo();
				// Process the dir/ls output
				if( lines[i].Length > 50 )
				{
					var fields = lines[i].Split( new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries );
					tf.Attributes = fields[0];
					tf.Owner = fields[2];
					tf.Level = fields[3];
					Int32.TryParse( fields[4], out tf.Size );
					tf.Date = fields[5] + " " + fields[6] + " " + fields[7];
					tf.Name = "";
					for( int j = 8; j < fields.Length; j++ )
					{
						if( !string.IsNullOrEmpty( tf.Name ) )
							tf.Name += " ";
						tf.Name += fields[j];
					}

					if( tf.Name.Equals( "." ) || tf.Name.Equals( ".." ) )
						continue;
				}
				else // Process file line
				{
					tf.Name = lines[i];
				}

				ret.Add( tf );
			}
			return ret.ToArray();
		}
	}

	public class Utils
	{
		/// <summary>
		/// Given an object, return a string including object type and fields.
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public static string PrintObject( object obj )
		{
			StringBuilder result = new StringBuilder();
			result.AppendLine( "Type=" + obj.GetType().ToString() );

			foreach( PropertyDescriptor descriptor in TypeDescriptor.GetProperties( obj ) )
			{
				string name = descriptor.Name;
				object value = descriptor.GetValue( obj );
				result.AppendLine( String.Format( "   {0}={1}", name, value ) );
			}
			return result.ToString();
		}

		/// <summary>
		/// Display binary data in the 16-byte-columns format where each
		/// printed output line holds letters and numbers empressing
		/// the current byte stream
		/// </summary>
		/// <param name="bytes"></param>
		/// <returns></returns>
		public static string hexDump( byte[] bytes )
		{
			return hexDump( bytes, 0, bytes.Length );
		}
		/// <summary>
		/// Display binary data in the 16-byte-columns format where each
		/// printed output line holds letters and numbers empressing
		/// the current byte stream
		/// </summary>
		/// <param name="bytes"></param>
		/// <param name="off"></param>
		/// <param name="len"></param>
		/// <returns></returns>
		public static string hexDump( byte[] bytes, int off, int len )
		{
			StringBuilder hexStr = new StringBuilder();
			StringBuilder chars = new StringBuilder();
			int i = off;

			for( ; i < len; i++ )
			{
				if( i % 16 == 0 )
				{
					hexStr.Append( "  " );
					hexStr.Append( chars.ToString() );
					chars = new StringBuilder();
					hexStr.Append( "\r\n" );
				}
				else if( i % 16 == 8 )
				{
					chars.Append( " " );
					hexStr.Append( "  " );
				}

				if( ( bytes[i] >= 0x20 ) )
				{

					chars.Append( (char)bytes[i] );
				}
				else
				{
					chars.Append( '.' );
				}

				int oldlen = hexStr.Length;
				hexStr.Append( string.Format( "{0:x1}", ( ( bytes[i] & 0xff ) / 16 ) ) );
				hexStr.Append( string.Format( "{0:x1}", ( ( bytes[i] & 0xff ) % 16 ) ) );
				hexStr.Append( " " );
			}
			int l = ( i % 16 );
			if( l != 0 )
			{
				if( l <= 8 )
				{
					hexStr.Append( "  " );
				}
				i = 16 - l;
				for( ; i > 0; i-- )
				{
					hexStr.Append( "   " );
				}
				hexStr.Append( "  " );
				hexStr.Append( chars.ToString() );
			}
			return hexStr.ToString();
		}
	}

	#endregion

}
