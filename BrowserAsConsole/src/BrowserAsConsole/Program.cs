using System;
using System.Reflection;
using System.Runtime.CompilerServices;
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
            Run();
        }

        /// <summary>
        /// Kept apart from Main: Mono loads the types a method uses when it compiles it, so Form1 and the libraries
        /// its fields need are reached only once the resolver is in place.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void Run()
        {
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
                // A library asked for again, under any version, is the copy already loaded, not a second one.
                var loaded = Array.Find(AppDomain.CurrentDomain.GetAssemblies(), element => element.GetName().Name == new AssemblyName(args.Name).Name);
                if (loaded != null)
                    return loaded;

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
                        return Assembly.Load(assemblyData);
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
