/*
 * A project step that loads a registry file into the unit. Setting LocalFile to an existing path
 * records its absolute path and MD5, copies it into the project folder and keeps only the file
 * name, which Execute later looks for under JniorUpdate.TEMP_FILES_FOLDER. Execute skips units
 * whose model starts with '3' and sends "registry -s" over telnet. It then uploads the file by FTP
 * to flash/registry_upload.ini, imports it with "reg -i" and deletes it. With the Replace option
 * it first sends an empty assignment for every registry line that does not start with IpConfig.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Net;
using Evraria.Ftp;
using Evraria;
using System.Security.Cryptography;
using System.Net.NetworkInformation;

namespace JniorUpdateLibrary.LoaderTypes
{
	public class UpdateRegistry : LoadProperty
	{
		public UpdateRegistry()
		{
			m_files = new string[1];
		}

		public UpdateRegistry( string name )
			: this()
		{
			Name = name;
		}

		public UpdateRegistry( string name, string localFile )
			: this( name )
		{
			LocalFile = localFile;
		}

		private int retries = 0;

		[DefaultValue( "Replace" )]
		private string _registryOption = "Replace";

		public override string GetTypeName()
		{
			return "Update Registry";
		}

		public override bool RequiresJniorConnection()
		{
			return false;
		}

		[CategoryAttribute( "File Transfer" )]
		[Description( "Name of the Local File to be uploaded.  When selecting a file a browse dialog will appear and a copy of the selected file will be made to the project directory." )]
		[Editor( typeof( AddFileEditor2 ), typeof( UITypeEditor ) )]
		public string LocalFile
		{
			get
			{
				return m_files[0];
			}
			set
			{
				// A null or empty value is ignored, so the earlier file stays.
				if( string.IsNullOrEmpty( value ) )
					return;

				var fileInfo = new FileInfo( value );
				if( fileInfo.Exists )
				{
					AbsoluteFile = value;
					using( var md5 = MD5.Create() )
					{
						using( var stream = File.OpenRead( value ) )
						{
							var hash = md5.ComputeHash( stream );
							Md5 = BitConverter.ToString( hash )
								.Replace( "-", "" );
						}
					}

					// Without a JniorUpdate the copy goes to a relative "Files" folder. Otherwise
					// it goes to a folder under TEMP_FOLDER named after the project title with
					// spaces made underscores, so "My Project" gives "My_Project".
					var projectFolder = this.JniorUpdate != null ? System.IO.Path.Combine( JniorUpdate.TEMP_FOLDER, this.JniorUpdate._loadProps.Title.Replace( ' ', '_' ) ) : "Files";
					try
					{
						// Uses an exact string comparison, so a file chosen from the project
						// folder itself is not copied onto itself. A failed copy is only logged,
						// and its name is still kept.
						if( !projectFolder.Equals( fileInfo.DirectoryName ) )
						{
							fileInfo.CopyTo( Path.Combine( projectFolder, fileInfo.Name ), true );
						}
					}
					catch( Exception ea )
					{
						Evraria.AppLog.Error( "Error copying selected local file to the temp files directory", ea );
					}

					value = Path.Combine( projectFolder, fileInfo.Name );
				}

				fileInfo = new FileInfo( value );
				if( m_files == null || m_files.Length == 0 )
					m_files = new string[1];

				// Only the file name is kept. A path that does not exist skips the hash and the
				// copy, but its name is still stored.
				m_files[0] = fileInfo.Name;
			}
		}

		[CategoryAttribute( "General" )]
		[Description( "Whether we are merging or replacing the registry content.  If Replace is selected, the IpConfig will not be touched." )]
		[TypeConverter( typeof( RegistryOptionConverter ) )]
		public string RegistryOption
		{
			get { return _registryOption; }
			set { _registryOption = value; }
		}

		public override bool Execute(JniorUpdate jniorUpdate)
		{
			JniorUpdate = jniorUpdate;
			if( JniorUpdate.Telnet.Model[0] == '3' )
			{
				JniorUpdate.ReportInformation( "Registry Update Step not supported on JNIOR 3. Skipping Step" );
				return true;
			}

			try
			{
				var file = new FileInfo( Path.Combine( JniorUpdate.TEMP_FILES_FOLDER, LocalFile ) );
				if( !File.Exists( file.FullName ) ) throw new Exception( "Cannot find " + file.FullName );

				JniorUpdate.Telnet.SendCommand( "registry -s" );

				var ftp = new Evraria.Ftp.Ftp( JniorUpdate.IPAddress.ToString(), jniorUpdate.Credentials );
				ftp.Error += new Evraria.ExceptionHandler( ftp_Error );
				ftp.ProgressChanged += new EventHandler( ftp_ProgressChanged );
				// A failed upload returns false before any registry command is sent.
				if( ftp.UploadFile( "flash/registry_upload.ini", file.FullName ) )
				{
					if( RegistryOption.Equals( RegistryOptionConverter.REPLACE ) )
					{
						string sysregistry = JniorUpdate.Telnet.SendCommand( "reg /" );
						// Each non-empty piece of the "reg /" output, split at CR, LF and tab, is
						// taken as one key line, and its text before the first '=' is the key.
						// Example: "A = 1" sends "reg A  = ", leaving key "A " empty.
						string[] lines = sysregistry.Split( "\r\n\t".ToCharArray(), StringSplitOptions.RemoveEmptyEntries );
						foreach( string line in lines )
						{
							if( !line.StartsWith( "IpConfig" ) )
							{
								Console.WriteLine( line );
								JniorUpdate.Telnet.SendCommand( "reg " + line.Substring( 0, line.IndexOf( "=" ) ) + " = " );
							}
						}
					}
					JniorUpdate.Telnet.SendCommand( "reg -i flash/registry_upload.ini" );
					JniorUpdate.Telnet.SendCommand( "rm flash/registry_upload.ini" );
				}
				else
					return false;
			}
			catch( Exception e )
			{
				AppLog.Error( "Error during Registry Update", e );
				return false;
			}

			return true;
		}

		void ftp_ProgressChanged(object sender, EventArgs e)
		{
			var ftp = (Evraria.Ftp.Ftp)sender;
			Console.WriteLine( "Update Registry FTP Progress: " + ftp.TransferInfo.PercentDone );
		}

		void ftp_Error(object sender, ExceptionEventArgs args)
		{
			AppLog.Error( "FTP Error", args.Exception );
		}

		public override string ToString()
		{
			return "Update Registry: ";
		}

		public override bool Verify(JniorUpdate jniorUpdate)
		{
		  return true;
		}

		public override void Validating( CancelEventArgs e )
		{
		}
	}

}
