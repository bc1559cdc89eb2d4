using System.IO;

namespace JniorSupportTool
{
    /// <summary>
    /// Writes a program kept in the resources to a folder of its own in the temp folder so that it can be started.
    /// </summary>
    public static class ExtractExe
    {
        /// <summary>
        /// Writes data as fileName and returns the full path of the program.
        /// </summary>
        public static string Extract(byte[] data, string fileName)
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(fileName));
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, fileName);
            File.WriteAllBytes(path, data);
            return path;
        }
    }
}
