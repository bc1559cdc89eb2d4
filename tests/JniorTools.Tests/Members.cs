using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace JniorTools.Tests
{
    // The tools' private members, reached as their own handlers reach them, and a tab shown in a form for a test.
    static class Members
    {
        internal const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        internal static object Field(object o, string name)
        {
            return o.GetType().GetField(name, Private).GetValue(o);
        }

        // The method of that name whose parameters take args (null takes any reference type).
        internal static object Call(object o, string name, params object[] args)
        {
            return o.GetType().GetMethods(Private).Single(m => m.Name == name && m.GetParameters().Length == args.Length
                && m.GetParameters().Zip(args, (p, a) => a == null || p.ParameterType.IsInstanceOfType(a)).All(fits => fits)).Invoke(o, args);
        }

        // Runs test on a tab shown in a form (its Load reads the template) with a temp folder for files.
        internal static void WithTab<T>(Action<T, string> test) where T : Control, new()
        {
            string dir = Path.Combine(Path.GetTempPath(), typeof(T).Name + "-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                using (Form form = new Form())
                using (Timer unexpected = new Timer { Interval = 10000 })
                {
                    // A dialog the test did not expect (e.g. Save acting as Save As) is closed, so the test fails instead of waiting.
                    unexpected.Tick += (s, e) => { foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f != form).ToArray()) f.Close(); };
                    unexpected.Start();
                    T control = new T { Dock = DockStyle.Fill };
                    form.Controls.Add(control);
                    form.Show();
                    Application.DoEvents();
                    test(control, dir);
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
