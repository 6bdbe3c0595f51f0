using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using Microsoft.Win32;
using Xunit;

namespace BrareMex.Tests.Addin
{
    /// <summary>
    /// The add-in, started once per test process in the Outlook stand-in (stubs/outlookhost) as its Main does, on the
    /// store tests/addin/store, with the add-in's registry key holding Settings and the work path (log, temp files)
    /// under WorkPath. Globals allow one add-in per process: every test using it is in the collection "addin".
    /// </summary>
    public static class AddinHost
    {
        public const string AddinKey = @"HKEY_CURRENT_USER\Software\Priroza\fomclient\outlook\addin";
        /// <summary>Values written to AddinKey before the start.</summary>
        static readonly (string Name, object Value)[] Settings = { ("FmsrvServer", "") };

        public static readonly string DataHome = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "addin-" + Guid.NewGuid().ToString("N"))).FullName;
        public static string WorkPath => Path.Combine(DataHome, "FFUMS");
        public static string StartText { get; private set; }

        static readonly Lazy<OutlookHost.OutlookHost> s_host = new Lazy<OutlookHost.OutlookHost>(() =>
        {
            foreach (var s in Settings)
                Registry.SetValue(AddinKey, s.Name, s.Value);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataHome);
            // the fax pipe is named after the user: a user of its own keeps other runs' pipe clients out
            Environment.SetEnvironmentVariable("USER", Path.GetFileName(DataHome));
            OutlookHost.OutlookHost host = new OutlookHost.OutlookHost(StoreDir(), TextWriter.Null);
            StartText = host.Start();
            return host;
        });

        public static OutlookHost.OutlookHost Host => s_host.Value;

        static string StoreDir([CallerFilePath] string source = "") => Path.Combine(Path.GetDirectoryName(source), "store");

        /// <summary>Runs f on the host's UI thread, where the add-in's windows live (Control.Invoke on Mono runs on the
        /// calling thread when the control's handle is not yet made there).</summary>
        public static T OnUi<T>(Func<T> f)
        {
            T result = default(T);
            UiContext.Send(_ => result = f(), null);
            return result;
        }

        public static void OnUi(Action a) => UiContext.Send(_ => a(), null);

        public static void PostUi(Action a) => UiContext.Post(_ => a(), null);

        static SynchronizationContext UiContext =>
            (SynchronizationContext)typeof(OutlookHost.OutlookHost).GetField("m_ui", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Host);

        /// <summary>Runs the host's commands (README, "Outlook stand-in") in turn; returns what they printed.</summary>
        public static string Run(params string[] commands) => string.Concat(commands.Select(c => Host.Execute(c)));

        /// <summary>Repeats command until its output holds expected (work done by the add-in's background workers).</summary>
        public static string RunUntil(string command, string expected, int timeoutMs = 20000)
        {
            string text = Run(command);
            for (int waited = 0; !text.Contains(expected) && waited < timeoutMs; waited += 100)
            {
                Thread.Sleep(100);
                text = Run(command);
            }
            Assert.Contains(expected, text);
            return text;
        }
    }

    [CollectionDefinition("addin", DisableParallelization = true)]
    public class AddinCollection { }
}
