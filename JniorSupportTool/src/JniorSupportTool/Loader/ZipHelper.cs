using System;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using System.IO;
using ICSharpCode.SharpZipLib.Core;

namespace JniorSupportTool.Loader
{
    class ZipHelper
    {

        /// <summary>
        /// Scans the archive and tries to find a file with the given extension.
        /// </summary>
        /// <param name="zipFilename">Path to an archive file</param>
        /// <param name="extensionToFind">extension to include e.g. ".ldr"</param>
        /// <returns>name of file that contains extension. Returns empty string if nothing found</returns>
        public static String FindFileWithExtension(String zipFilename, String extensionToFind)
        {
            ZipFile zipFile = null;
            try
            {
                FileStream fs = File.OpenRead(zipFilename);
                zipFile = new ZipFile(fs);
                foreach (ZipEntry zipEntry in zipFile)
                {
                    if (!zipEntry.IsFile)
                        continue;

                    String checkName = zipEntry.Name;
                    if (checkName.EndsWith(extensionToFind))
                        return checkName;
                }
            }
            finally
            {
                if (zipFile != null)
                {
                    zipFile.IsStreamOwner = true;
                    zipFile.Close();
                }
            }

            return String.Empty;
        }

        internal static MemoryStream OpenFileStream(String zipFilename, String filenameToOpen)
        {
            ZipFile zipFile = new ZipFile(zipFilename);
            try
            {
                foreach (ZipEntry zipEntry in zipFile)
                {
                    if (filenameToOpen.Equals(zipEntry.Name))
                    {
                        using (Stream stream = zipFile.GetInputStream(zipEntry))
                        {

                            MemoryStream ms = new MemoryStream();//Need to return a copy rather than the thing from the ziphelper.
                            byte[] tempData = new byte[4096];
                            StreamUtils.Copy(stream, ms, tempData);
                            ms.Seek(0, SeekOrigin.Begin);
                            return ms;
                        }
                    }
                }
            }
            finally
            {

                if (zipFile != null)
                {
                    zipFile.IsStreamOwner = true;
                    zipFile.Close();
                }

            }
            return null;
        }

    }
}
