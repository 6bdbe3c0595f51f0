// Stand-in for installutil: Mono's installutil sets no Installer.Context and takes no /name=value switches.
// Usage: installutil [/u] [/name=value ...] assembly. Loads the assembly, and runs each of its [RunInstaller(true)]
// installers with a context holding the switches and assemblypath: Install, then Commit (Rollback if an Install
// throws), or with /u Uninstall. The state dictionaries are kept in <assembly>.InstallState from install to uninstall.
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;

namespace InstallUtilStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: installutil [/u] [/name=value ...] assembly");
                return 2;
            }
            string assemblyPath = Path.GetFullPath(args[args.Length - 1]);
            string[] switches = args.Take(args.Length - 1).Select(a => a.TrimStart('/', '-')).ToArray();
            bool uninstall = switches.Any(s => s.Equals("u", StringComparison.OrdinalIgnoreCase) || s.Equals("uninstall", StringComparison.OrdinalIgnoreCase));
            // Installers log to the console unless /logtoconsole=false is given, as installutil does.
            InstallContext context = new InstallContext(null, new[] { "logtoconsole=true" }.Concat(switches).Concat(new[] { "assemblypath=" + assemblyPath }).ToArray());
            try
            {
                Run(assemblyPath, context, uninstall);
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                return 1;
            }
        }

        static void Run(string assemblyPath, InstallContext context, bool uninstall)
        {
            Installer[] installers = Assembly.LoadFrom(assemblyPath).GetTypes()
                .Where(t => typeof(Installer).IsAssignableFrom(t) && !t.IsAbstract
                    && t.GetCustomAttributes(typeof(RunInstallerAttribute), false).Cast<RunInstallerAttribute>().Any(a => a.RunInstaller))
                .Select(t => (Installer)Activator.CreateInstance(t, true)).ToArray();
            foreach (Installer installer in installers)
            {
                installer.Context = context;
            }
            string statePath = Path.ChangeExtension(assemblyPath, ".InstallState");
            IDictionary[] states = installers.Select(i => uninstall ? null : (IDictionary)new Hashtable()).ToArray();
            BinaryFormatter formatter = new BinaryFormatter();
            if (uninstall)
            {
                if (File.Exists(statePath))
                {
                    using (FileStream file = File.OpenRead(statePath))
                    {
                        states = (IDictionary[])formatter.Deserialize(file);
                    }
                }
                for (int i = 0; i < installers.Length; i++)
                {
                    installers[i].Uninstall(states[i]);
                }
                File.Delete(statePath);
                return;
            }
            int done = 0;
            try
            {
                for (; done < installers.Length; done++)
                {
                    installers[done].Install(states[done]);
                }
            }
            catch
            {
                for (int i = Math.Min(done, installers.Length - 1); i >= 0; i--)
                {
                    try
                    {
                        installers[i].Rollback(states[i]);
                    }
                    catch (Exception e)
                    {
                        context.LogMessage("Rollback: " + e.Message);
                    }
                }
                throw;
            }
            for (int i = 0; i < installers.Length; i++)
            {
                installers[i].Commit(states[i]);
            }
            // Unlike installutil, which by default also writes its progress to
            // <assembly>.InstallLog, this stub writes no log file and keeps only this state file.
            using (FileStream file = File.Create(statePath))
            {
                formatter.Serialize(file, states);
            }
        }
    }
}
