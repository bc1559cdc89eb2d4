/*
 * Reads the version information of an OS update file. Such a file starts with one ASCII line,
 * "OSUPD 0x<build tag>", before the image. The build tag holds the version as 0xMMmmbbrr (major,
 * minor and build bytes, then a revision byte the version leaves out), the form in which the unit
 * reports its $BuildTag.
 */
using System;
using System.IO;
using System.Text;

namespace JniorSupportTool
{
    public static class JanosUpd
    {
        private const string HEADER = "OSUPD ";

        public class JanosFileInformation
        {
            public string BuildTag;
            public string Version;
        }

        public static bool IsJanosUpd(FileInfo fi)
        {
            return ReadBuildTag(fi) != null;
        }

        public static JanosFileInformation GetInformation(FileInfo fi)
        {
            JanosFileInformation info = new JanosFileInformation();
            info.BuildTag = ReadBuildTag(fi);
            info.Version = GetVersionFromBuildTag(info.BuildTag);
            return info;
        }

        /// <summary>
        /// "0x01020300" gives "1.2.3".
        /// </summary>
        public static string GetVersionFromBuildTag(string buildTag)
        {
            uint tag = Convert.ToUInt32(buildTag.Trim(), 16);
            return String.Format("{0}.{1}.{2}", tag >> 24, (tag >> 16) & 0xFF, (tag >> 8) & 0xFF);
        }

        private static string ReadBuildTag(FileInfo fi)
        {
            if (!fi.Exists) return null;
            byte[] buffer = new byte[64];
            int count;
            using (FileStream fs = fi.OpenRead())
                count = fs.Read(buffer, 0, buffer.Length);
            string header = Encoding.ASCII.GetString(buffer, 0, count);
            int end = header.IndexOf('\n');
            if (!header.StartsWith(HEADER) || end == -1) return null;
            return header.Substring(HEADER.Length, end - HEADER.Length).Trim();
        }
    }
}
