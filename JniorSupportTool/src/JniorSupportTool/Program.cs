using System;
using System.Windows.Forms;

namespace JniorSupportTool
{
    static class Program
    {
        /// <summary>
        /// The main window, for the tabs that call back into it.
        /// </summary>
        public static JniorSupportMain JNIOR_SUPPORT_MAIN;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            JNIOR_SUPPORT_MAIN = new JniorSupportMain();
            Application.Run(JNIOR_SUPPORT_MAIN);
        }
    }
}
