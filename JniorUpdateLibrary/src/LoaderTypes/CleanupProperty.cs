/*
 * Deletes remote JNIOR files over the telnet session by wildcard pattern. It first collects the
 * distinct directory part of each pattern. For each directory it cds from the root and parses an
 * "ls -l" listing with TelnetFileInfo.GetFileInfo. It removes every plain file whose path matches
 * any pattern. Cancellation is checked before each directory and before each file test, returning
 * false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Drawing.Design;
using System.Text.RegularExpressions;
using System.IO;

namespace JniorUpdateLibrary.LoaderTypes
{
	public class CleanupProperty : LoadProperty
	{
		[CategoryAttribute( "File Transfer" )]
		[Description( "Location of the Remote File to Delete." )]
		[Editor( typeof( MultiLineEditor ), typeof( System.Drawing.Design.UITypeEditor ) )]
		[TypeConverter( typeof( StringArrayConverter ) )]
		private string[] m_remotefiles;

		public CleanupProperty() { }
		public CleanupProperty( string name )
		{
			Name = name;
		}

		public override string GetTypeName()
		{
			return "Delete Remote File";
		}

		public string[] RemoteFiles
		{
			get { return m_remotefiles; }
			set { this.m_remotefiles = value; }
		}

		public override bool Execute( JniorUpdate jniorUpdate )
		{
			JniorUpdate = jniorUpdate;
			List<string> directories = new List<string>();

			foreach( var remoteFile in RemoteFiles )
			{
				int idx = Math.Max( 0, remoteFile.LastIndexOf( '/' ) );
				string dir = remoteFile.Substring( 0, idx );
				if( !directories.Contains( dir ) )
				{
					directories.Add( dir );
				}
			}

			foreach( var directory in directories )
			{
				bool foundFile = false;

				if( JniorUpdate.CancellationPending )
				{
					return false;
				}

				// Returning to the root first makes each "cd" resolve the same way, whatever
				// directory the previous iteration left the shell in.
				JniorUpdate.Telnet.SendCommand( "cd /" );

				// Find file(s)
				var result = JniorUpdate.Telnet.SendCommand( "cd " + directory );
				if( result.ToLower().Contains( "does not exist" ) )
					continue;

				var listing = JniorUpdate.Telnet.SendCommand( "ls -l" ).Trim( new char[] { '\r', '\n' } );
				var files = TelnetFileInfo.GetFileInfo( listing );
				// GetFileInfo returns null for an empty listing or one containing "no such", so
				// such a directory is skipped.
				if( files != null )
				{
					foreach( var rf in RemoteFiles )
					{
						foreach( var tf in files )
						{
							if( tf.IsDirectory )
								continue;

							if( JniorUpdate.CancellationPending )
							{
								return false;
							}

							// For directory "/flash/www" and file "index.html" this builds
							// "/flash/www/index.html". A pattern without a leading slash compares
							// against "flash/www/index.html". Only '*' is rewritten, to ".*";
							// every other character goes to Regex unchanged.
							var relFile = directory + @"/" + tf.Name;
							if( !rf.StartsWith( @"/" ) )
								relFile = relFile.Trim( new char[] { '/' } );
							var pattern = @"^" + rf.Replace( @"*", @".*" ) + "$";
							Regex regex = new Regex( pattern );
							if( regex.IsMatch( relFile ) )
							{
								// The shell is already inside the directory, so the bare file name
								// is enough for rm.
								JniorUpdate.Telnet.SendCommand( "rm " + tf.Name );
								JniorUpdate.ReportInformation( "Deleted " + relFile );
								foundFile = true;
							}
						}
						if( !foundFile )
						{
							JniorUpdate.ReportInformation( "No matches found for " + rf );
						}
					}
				}
			}
			return true;
		}

		public string GetURI( string ipAddress )
		{
			string fileName = null;
			if( fileName == null ) fileName = string.Empty;
			fileName = fileName.Replace( "//", "/" );
			if( ipAddress != null )
			{
				fileName = ipAddress + "/" + fileName;
				fileName = fileName.Replace( "//", "/" );
				fileName = "ftp://" + fileName;
			}
			return fileName;
		}

		public override string ToString()
		{
			String items = string.Empty;
			if( RemoteFiles != null )
			{
				foreach( String item in RemoteFiles )
				{
					if( !items.Equals( string.Empty ) )
					{
						items += ", ";
					}
					items += item;
				}
			}

			return @"Cleanup Files : " + items;
		}

		public override void Validating( CancelEventArgs e )
		{
		}

		public override bool Verify(JniorUpdate jniorUpdate)
		{
		  return true;
		}
	}
}
