using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Xunit;

namespace BrareMex.Tests.Voice
{
    /// <summary>
    /// A new user as README says: a store folder (Inbox/*.mail with their attachments), the messaging-server stand-in
    /// on a free port with the user's voicebox, the add-in's settings in a registry of their own, a PATH whose xdg-open
    /// only records the file it is asked to open, and the Outlook stand-in started in a process of its own (the
    /// add-in's globals allow one per process), driven through its typed commands.
    /// </summary>
    sealed class VoiceUser : IDisposable
    {
        public const string Voicebox = "4930100", MyPhone = "01701234567";
        public readonly string Dir;
        readonly fmsrv.Fmsrv m_server;
        readonly Process m_host;

        /// <param name="mails">file name to the item's text (README, "Outlook stand-in"), attachments made from their names</param>
        public VoiceUser(IDictionary<string, string> mails, bool voicebox = true)
        {
            Dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "voice-" + Guid.NewGuid().ToString("N"))).FullName;
            string inbox = Directory.CreateDirectory(Path.Combine(Dir, "store", "Inbox")).FullName;
            foreach (var m in mails)
            {
                File.WriteAllText(Path.Combine(inbox, m.Key), m.Value);
                foreach (string att in m.Value.Split('\n').Where(l => l.StartsWith("Attachment: ")).Select(l => l.Substring(12).Trim()))
                    File.WriteAllText(Path.Combine(inbox, att), "audio of " + att);
            }
            string srv = Path.Combine(Dir, "srv");
            Directory.CreateDirectory(Path.Combine(srv, "users"));
            Directory.CreateDirectory(Path.Combine(srv, "config"));
            File.WriteAllText(Path.Combine(srv, "config", "voiceclient.ini"), "[Standard]\nInfoComp=INFO1\nVoiceComp=VOICE1\nVoiceGW=VOICEGW1\n");
            File.WriteAllText(Path.Combine(srv, "users", "user.ini"), "Voicebox=" + Voicebox + "\nUser_ToMyPhoneNumber=" + MyPhone + "\n");
            m_server = fmsrv.Fmsrv.Start(srv, 0);

            string bin = Directory.CreateDirectory(Path.Combine(Dir, "bin")).FullName;
            File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$1\" >> \"" + Path.Combine(Dir, "opened.txt") + "\"\n");
            Process.Start("chmod", "+x \"" + Path.Combine(bin, "xdg-open") + "\"").WaitForExit();

            var settings = new List<string> { "FmsrvServer=127.0.0.1", "FmsrvPort=" + m_server.CtrlPort, "FmsrvCfgSet=Standard", "VoxCallerNumberReporting=Y" };
            if (voicebox)
                settings.AddRange(new[] { "VoxNumber=" + Voicebox, "VoxToMyPhone=" + MyPhone });
            // written as README says, with Mono's csharp under the user's home
            File.WriteAllLines(Path.Combine(Dir, "settings.cs"), settings.Select(s => "Microsoft.Win32.Registry.SetValue(@\"HKEY_CURRENT_USER\\Software\\Priroza\\fomclient\\outlook\\addin\", \""
                + s.Replace("=", "\", \"") + "\");"));
            Start("csharp", "\"" + Path.Combine(Dir, "settings.cs") + "\"").WaitForExit();
            m_host = Start("mono", "\"" + typeof(OutlookHost.OutlookHost).Assembly.Location + "\" \"" + Path.Combine(Dir, "store") + "\"", true);
            Run();
        }

        Process Start(string program, string args, bool commands = false)
        {
            var psi = new ProcessStartInfo(program, args) { UseShellExecute = false, RedirectStandardInput = commands, RedirectStandardOutput = commands };
            psi.EnvironmentVariables["HOME"] = Path.Combine(Dir, "home");
            psi.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(Dir, "registry");
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            psi.EnvironmentVariables["XDG_DATA_HOME"] = Dir;
            psi.EnvironmentVariables["PATH"] = Path.Combine(Dir, "bin") + ":" + Environment.GetEnvironmentVariable("PATH");
            // a user name of its own: the add-in's fax pipe is named after it, so other tests' pipe clients miss this host
            psi.EnvironmentVariables["USER"] = Path.GetFileName(Dir);
            return Process.Start(psi);
        }

        /// <summary>Runs the host's commands; returns what they printed (read up to the help line of a last unknown command).</summary>
        public string Run(params string[] commands)
        {
            foreach (string c in commands.Concat(new[] { "?" }))
                m_host.StandardInput.WriteLine(c);
            var text = new StringBuilder();
            string line;
            while ((line = m_host.StandardOutput.ReadLine()) != null && !line.StartsWith("commands: "))
                text.AppendLine(line);
            return text.ToString();
        }

        /// <summary>Clicks a voice button; a click while the last job is still finishing is taken too (no "currently busy").</summary>
        public void Click(string button) => Assert.DoesNotContain("error", Run("click " + button));

        public string[] Opened => File.Exists(Path.Combine(Dir, "opened.txt")) ? File.ReadAllLines(Path.Combine(Dir, "opened.txt")) : new string[0];
        public string[] Calls => Directory.Exists(Path.Combine(Dir, "srv", "outbox")) ? Directory.GetFiles(Path.Combine(Dir, "srv", "outbox"), "*.call").OrderBy(f => f).ToArray() : new string[0];
        public string Log => File.ReadAllText(Directory.GetFiles(Path.Combine(Dir, "FFUMS", "Clientoutl", "log"))[0]);

        /// <summary>Waits up to 20 s for the add-in's background work.</summary>
        public static void WaitFor(Func<bool> done, string what)
        {
            for (int i = 0; i < 200 && !done(); i++)
                Thread.Sleep(100);
            Assert.True(done(), "waited in vain for " + what);
        }

        public void Dispose()
        {
            m_host.StandardInput.WriteLine("quit");
            if (!m_host.WaitForExit(20000))
                m_host.Kill();
            m_server.Dispose();
        }

        [DllImport("libX11.so.6")] static extern IntPtr XOpenDisplay(string name);
        [DllImport("libX11.so.6")] static extern IntPtr XDefaultRootWindow(IntPtr display);
        [DllImport("libX11.so.6")] static extern int XQueryTree(IntPtr display, IntPtr w, out IntPtr root, out IntPtr parent, out IntPtr children, out int count);
        [DllImport("libX11.so.6")] static extern int XFetchName(IntPtr display, IntPtr w, out IntPtr name);
        [DllImport("libX11.so.6")] static extern int XFree(IntPtr data);
        [DllImport("libX11.so.6")] static extern int XCloseDisplay(IntPtr display);

        /// <summary>The titles of the windows on the display (a message box shows its caption there).</summary>
        public static List<string> WindowTitles()
        {
            var titles = new List<string>();
            IntPtr d = XOpenDisplay(null);
            if (d == IntPtr.Zero)
                return titles;
            var todo = new Stack<IntPtr>(new[] { XDefaultRootWindow(d) });
            while (todo.Count > 0)
            {
                IntPtr w = todo.Pop(), name, root, parent, children;
                if (XFetchName(d, w, out name) != 0 && name != IntPtr.Zero)
                {
                    titles.Add(Marshal.PtrToStringAnsi(name));
                    XFree(name);
                }
                if (XQueryTree(d, w, out root, out parent, out children, out int count) != 0 && children != IntPtr.Zero)
                {
                    for (int i = 0; i < count; i++)
                        todo.Push(Marshal.ReadIntPtr(children, i * IntPtr.Size));
                    XFree(children);
                }
            }
            XCloseDisplay(d);
            return titles;
        }
    }
}
