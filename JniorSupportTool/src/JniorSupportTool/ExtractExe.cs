using System.IO;

namespace JniorSupportTool
{
    /// <summary>
    /// Writes a program kept in the resources to the temp folder so that it can be started.
    /// </summary>
    public static class ExtractExe
    {
        /// <summary>
        /// Writes data as fileName in the temp folder and returns its full path.
        /// </summary>
        public static string Extract(byte[] data, string fileName)
        {
            string path = Path.Combine(Path.GetTempPath(), fileName);
            File.WriteAllBytes(path, data);
            return path;
        }
    }
}
