/*
 * Extracts a local zip into the update's temp folder and uploads each extracted file through the
 * base FTP transfer. The extracted files keep their zip subfolders on the JNIOR under
 * RemoteFolder. Extraction happens once per instance and records flattened file names in
 * _unpackedFiles. Execute then rebuilds each name's path. For each file in turn it sets LocalFile,
 * RemoteFile and base.RemoteFolder before calling base.Execute. LocalFile is restored afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Net;
using Evraria;
using Evraria.Ftp;
using ICSharpCode.SharpZipLib.Zip;

namespace JniorUpdateLibrary.LoaderTypes
{
	public class TransferZipProperty : LoadFtpProperty
	{
		public TransferZipProperty()
		{
			m_files = new string[1];
		}

		public TransferZipProperty( string name )
		{
			Name = name;
			m_files = new string[1];
		}

		public TransferZipProperty( string name, string localFile, bool removeFirst, bool useFullPath ) : this( name )
		{
			_useFullPath = useFullPath;
			LocalFile = localFile;
			RemoveFirst = removeFirst;
		}

		private int retries = 0;
		private string remoteFolder;
		private List<string> _unpackedFiles = new List<string>();
		private bool _unpacked = false;

		public override string GetTypeName()
		{
			return "Extract Zip";
		}

		public List<string> UnpackedFiles
		{
			get { return _unpackedFiles; }
		}

		[CategoryAttribute( "File Transfer" )]
		[Description( "Name of the Remote Folder on the JNIOR where this file will be placed" )]
		public new string RemoteFolder
		{
			get{ return remoteFolder; }
			set{ remoteFolder = value; }
		}
		private void UnpackZip()
		{
			// The lock and the _unpacked flag make repeated or concurrent Execute calls reuse the
			// first extraction instead of unpacking again.
			lock( this )
			{
				if( _unpacked )
					return;

				var fileInfo = new FileInfo( GetFullLocalFileName() );
				using( ZipInputStream s = new ZipInputStream( File.Open( fileInfo.FullName, FileMode.Open, FileAccess.Read, FileShare.Read ) ) )
				{
					ZipEntry theEntry;
					while( ( theEntry = s.GetNextEntry() ) != null )
					{
						// zipEntry.IsDirectory doesn't work as expected, so try something else.
						if( !theEntry.IsFile )
						{
							// Directory entries are created under the temp folder, but files are
							// written flat beside them, because their '/' separators become "__".
							string extractedDirectory = Path.Combine( this.JniorUpdate.TEMP_FILES_FOLDER, theEntry.Name );
							if( !IsInsideFolder( this.JniorUpdate.TEMP_FILES_FOLDER, extractedDirectory ) )
							{
								JniorUpdate.ReportInformation( "Skipping " + theEntry.Name );
								continue;
							}
							Directory.CreateDirectory( extractedDirectory );
							continue;
						}

						string directoryName = theEntry.Name;
						directoryName = directoryName.Replace( @"\", "__" );

						// "www/js/app.js" is written as "www__js__app.js" directly in the temp
						// folder. The name kept in _unpackedFiles is what Execute later turns back
						// into a path.
						string extractedFile = Path.Combine( this.JniorUpdate.TEMP_FILES_FOLDER, theEntry.Name.Replace( "/", "__" ) );
						if( !IsInsideFolder( this.JniorUpdate.TEMP_FILES_FOLDER, extractedFile ) )
						{
							JniorUpdate.ReportInformation( "Skipping " + theEntry.Name );
							continue;
						}
						JniorUpdate.ReportInformation( "Unpacking " + theEntry.Name );
						using( FileStream streamWriter = File.Create( extractedFile ) )
						{
							int size;
							byte[] data = new byte[2048];
							while( ( size = s.Read( data, 0, data.Length ) ) > 0 )
							{
								streamWriter.Write( data, 0, size );
							}
						}
						_unpackedFiles.Add( theEntry.Name.Replace( "/", "__" ) );
					}
				}
				_unpacked = true;
			}
		}

		/// <summary>
		/// Both paths are made absolute, and the root gets a trailing separator so "C:\tmp2\x"
		/// doesn't pass for root "C:\tmp". With root "C:\tmp", an entry "..\x" resolves to "C:\x"
		/// and is rejected. An empty folder means the current directory.
		/// </summary>
		private static bool IsInsideFolder( string folder, string path )
		{
			string root = Path.GetFullPath( string.IsNullOrEmpty( folder ) ? "." : folder );
			if( !root.EndsWith( Path.DirectorySeparatorChar.ToString() ) )
				root += Path.DirectorySeparatorChar;
			return Path.GetFullPath( path ).StartsWith( root, StringComparison.OrdinalIgnoreCase );
		}

		public override bool Execute( JniorUpdate jniorUpdate )
		{
			JniorUpdate = jniorUpdate;
			bool success = false;
			if( ShouldCancel() )
				return false;

			var origLocalFile = LocalFile;
			try
			{
				UnpackZip();
				var tmpRemoteFolder = ( RemoteFolder == null ? "" : RemoteFolder );

				for( int i = 0; i < _unpackedFiles.Count; i++ )
				{
					if( ShouldCancel() )
						return false;

					var uf = _unpackedFiles[i];
					JniorUpdate.ReportInformation( "Transfering " + uf + " (" + ( i + 1 ) + " / " + _unpackedFiles.Count + ")" );
					LocalFile = uf;
					// With RemoteFolder "flash" and entry "www__js__app.js", uf becomes
					// "www/js/app.js" and RemoteFile becomes "app.js". Path.GetDirectoryName
					// yields "www\js" on Windows, so base.RemoteFolder becomes "flash/www\js" and
					// then "/flash/www/js". The "__" reversal also turns any "__" that was in an
					// original name into '/'.
					uf = uf.Replace( "__", "/" );
					RemoteFile = uf.Substring( uf.LastIndexOf( "/" ) + 1 );

					base.RemoteFolder = tmpRemoteFolder;
					if (!base.RemoteFolder.EndsWith("/")) base.RemoteFolder = base.RemoteFolder + "/";
					base.RemoteFolder = base.RemoteFolder + Path.GetDirectoryName(uf);
					base.RemoteFolder = "/" + base.RemoteFolder.Replace("\\", "/");
					// A failed file transfer stops the loop at once, and the later files are not
					// sent.
					if( !base.Execute( jniorUpdate ) )
						return false;
				}
				
				JniorUpdate.ReportInformation( "Transfer Zip " + origLocalFile + " success" );

				success = true;
			}
			catch( Exception e )
			{
				FileLogger.Error( JniorUpdate.IPAddress.ToString(), ExceptionDetail.GetInfo( e ) );
				JniorUpdate.ReportError( e.Message );
				return false;
			}
			finally
			{
				// Runs on success, cancellation and error alike, so ToString and later runs see
				// the zip path again.
				LocalFile = origLocalFile;
			}
			return success;
		}

		public string GetURI( string ipAddress )
		{
			string fileName = RemoteFolder + @"/" + RemoteFile;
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
			return "Extract Zip: Local File=" + LocalFile + ", URI=" + GetURI( null );
		}

		public override void Validating( CancelEventArgs e )
		{
		}
	}
}
