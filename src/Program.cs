using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Reflection;

namespace JalvaDex
{
    class Program
    {
        /// <summary>
        /// Runs before Main is entered, so the handler is registered before any type from the
        /// embedded assemblies is needed.
        /// </summary>
        static Program()
        {
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
        }
        /// <summary>
        /// Called only when normal probing fails; returning null lets the load fail with the usual
        /// exception.
        /// </summary>
        static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            AssemblyName assemblyName = new AssemblyName(args.Name);
            // Only these two names are served from embedded resources; any other request shows a
            // message box and returns null.
            if (assemblyName.Name == "KonfiguratorControls" ||
                assemblyName.Name == "JalvaDex.Primitives")
            {
                // Scans the manifest resource names first, so GetManifestResourceStream is called
                // only for a name that exists.
                bool haveChar = false;
                foreach (string s in Assembly.GetExecutingAssembly().GetManifestResourceNames())
                {
                    // The resource name is "JalvaDex." plus the simple assembly name plus ".dll",
                    // e.g. "JalvaDex.KonfiguratorControls.dll"; version and culture are ignored.
                    if (s == "JalvaDex." + assemblyName.Name + ".dll")
                    {
                        haveChar = true;
                    }
                }
                if (haveChar)
                {
                    using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("JalvaDex." + assemblyName.Name + ".dll"))
                    {
                        byte[] assemblyData = new byte[stream.Length];
                        stream.Read(assemblyData, 0, assemblyData.Length);
                        return Assembly.Load(assemblyData);
                    }
                }
                else
                {
                   MessageBox.Show("Nie moge znaleźć" + assemblyName.FullName + Environment.NewLine + assemblyName.Name);
                }
            }
            else
            {
                MessageBox.Show("Szukam " + assemblyName.FullName + Environment.NewLine + assemblyName.Name);
            }
            return null;
        }
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Defaults used when flags are absent; fileName stays empty if no argument names an
            // existing file.
            string fileName = "";
            bool logFileGenerating = false;
            bool startUpdate = false;
            string cs = "";
            // Arguments can come in any order; a later existing file path replaces an earlier one.
            foreach (string arg in args)
            {
                switch (arg)
                {
                    case "-l":
                        logFileGenerating = true;
                        break;
                    case "-s":
                        startUpdate = true;
                        break;
                    default:
                        if (arg.StartsWith("-cs:"))
                        {
                            // Drops the four-character "-cs:" prefix, so "-cs:abc" yields "abc".
                            cs = arg.Remove(0, 4);
                        }
                        else if (File.Exists(arg))
                        {
                            fileName = arg;
                        }
                        else
                        {
                            // Unrecognized arguments are reported and skipped rather than stopping
                            // startup.
                            Console.WriteLine("Niepoprawne parametry linii poleceń");
                        }
                        break;
                }
            }
            // All parsed settings go to the form's constructor, and the message loop runs until
            // that form closes.
            Application.Run(new frm_update(fileName, logFileGenerating, startUpdate, cs));
        }
    }
}
