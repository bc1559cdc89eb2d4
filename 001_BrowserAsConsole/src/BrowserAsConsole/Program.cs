using System;
using System.Reflection;
using System.Windows.Forms;

namespace BrowserAsConsole
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            var frmMain = new Form1();

            var args = Environment.GetCommandLineArgs();
            if (args.Length > 1)
            {
                frmMain.SetTelnetIpAddress(args[1]);
            }

            Application.Run(frmMain);
        }


        /// <summary>
        /// Main method to resolve the DLL's
        /// </summary>
        static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            try
            {
                var assembly = Assembly.GetExecutingAssembly();

                var resourceName = new AssemblyName(args.Name).Name + ".dll";
                string[] manifestNames = assembly.GetManifestResourceNames();
                var resource = Array.Find(manifestNames, element => element.EndsWith(resourceName));
                if (resource != null)
                {
                    using (var stream = assembly.GetManifestResourceStream(resource))
                    {
                        var assemblyData = new Byte[stream.Length];
                        stream.Read(assemblyData, 0, assemblyData.Length);
                        var asm = Assembly.Load(assemblyData);
                        return asm;
                    }
                }
                else
                {
                    return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
