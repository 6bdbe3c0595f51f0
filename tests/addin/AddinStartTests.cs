using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace BrareMex.Tests.Addin
{
    public class AddinStartTests
    {
        /// <summary>The README's start command loads the add-in through OMClientAddin, prints the ribbon XML
        /// per window type, writes the log and shuts down cleanly.</summary>
        [Fact]
        public void HostStartsAddinPrintsRibbonsWritesLogAndShutsDown()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "addin-start-" + Guid.NewGuid().ToString("N"))).FullName;
            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + typeof(OutlookHost.OutlookHost).Assembly.Location + "\"")
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true
            };
            psi.EnvironmentVariables["XDG_DATA_HOME"] = dir;
            psi.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(dir, "registry");
            psi.EnvironmentVariables["HOME"] = dir;
            using (Process p = Process.Start(psi))
            {
                p.StandardInput.WriteLine("quit");
                string output = p.StandardOutput.ReadToEnd();
                Assert.True(p.WaitForExit(60000));
                Assert.Equal(0, p.ExitCode);
                foreach (string id in new[] { "Explorer", "Mail.Read", "Mail.Compose", "Contact" })
                    Assert.Contains("ribbon Microsoft.Outlook." + id + ":\n<?xml", output.Replace("\r", ""));
                Assert.Contains("onLoad=\"ExplorerRibbon_Load\"", output);
                Assert.EndsWith("started\nshut down\n", output.Replace("\r", ""));
            }
            string log = File.ReadAllText(Path.Combine(dir, "FFUMS", "Clientoutl", "log", "Clientoutl." + DateTime.Now.DayOfWeek + ".log"));
            Assert.Contains("---Start !!!---", log);
            Assert.Contains("---End !!!---", log);
            // a new user without the add-in's key: the settings load completes and asks the server (none set) for the user
            Assert.Contains("GetUserInfo: Can't get Connection to Messaging Server", log);
        }
    }
}
