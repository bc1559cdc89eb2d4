using System;
using System.IO;
using System.Reflection;

namespace JniorSupportTool
{
    /// <summary>
    /// Writes a program kept in the resources to a folder of its own in the temp folder so that it can be started.
    /// </summary>
    public static class ExtractExe
    {
        /// <summary>
        /// Writes data as fileName, with the libraries that the program carries in its own resources beside it
        /// (Mono loads them before the program can hand them out itself), and returns the full path of the program.
        /// </summary>
        public static string Extract(byte[] data, string fileName)
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(fileName));
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, fileName);
            File.WriteAllBytes(path, data);

            Assembly program;
            try
            {
                program = Assembly.ReflectionOnlyLoad(data);
            }
            catch (Exception)
            {
                // Not a .NET program: it carries no libraries, and starting it tells what is wrong with it.
                return path;
            }
            foreach (string name in program.GetManifestResourceNames())
            {
                if (!name.EndsWith(".dll"))
                    continue;
                using (Stream stream = program.GetManifestResourceStream(name))
                using (FileStream file = File.Create(Path.Combine(folder, name)))
                    stream.CopyTo(file);
            }
            return path;
        }
    }
}
