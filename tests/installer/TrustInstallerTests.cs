/*
 * Runs the add-in's installer classes through mono and the installutil built under stubs, against
 * a copy of the add-in in a per-test folder, and then reads the results straight from the registry
 * folders. Each test starts with empty CurrentUser and LocalMachine trees unless Seed plants keys
 * first. Cu and Lm turn a key path into its folder, and Value reads one value from it. This lets
 * every test install, assert, uninstall and assert again.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace BrareMex.Tests.Installer
{
    /// <summary>
    /// The add-in's installer classes (oblaVan for Office 15, valviNex for Office 16) as the installutil
    /// stand-in runs them on the built add-in. Each test runs it with a registry of its own: Mono keeps HKLM under
    /// MONO_REGISTRY_PATH and HKCU under $HOME/.mono/registry, a folder per key (lower case) with a values.xml.
    /// </summary>
    public class TrustInstallerTests : IDisposable
    {
        /// <summary>
        /// Each pair holds the installer's key and manifest name, then the Office major version
        /// used in the DoNotDisable path and in the description.
        /// </summary>
        private static readonly string[][] Versions = { new[] { "oblaVan", "15" }, new[] { "valviNex", "16" } };
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own folder, which
        /// Dispose deletes.
        /// </summary>
        private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "installer-" + Guid.NewGuid().ToString("N"))).FullName;

        /// <summary>A project's output beside the tests' own (tests/bin/&lt;config&gt;/net48).</summary>
        private static string Output(string project)
        {
            // Trimming the trailing '/' makes Name the last folder. From
            // .../tests/bin/Debug/net48/ this gives Parent.Name Debug and Name net48, and four
            // Parents up reach the folder above tests, so Output("x") is <root>/x/bin/Debug/net48.
            var tests = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/'));
            return Path.Combine(tests.Parent.Parent.Parent.Parent.FullName, project, "bin", tests.Parent.Name, tests.Name);
        }

        public TrustInstallerTests()
        {
            // the add-in and the assemblies beside it, in a folder of this test
            Directory.CreateDirectory(Path.Combine(dir, "app"));
            foreach (string dll in Directory.GetFiles(Output("BrareMex.Client.OutlookAddin"), "*.dll"))
            {
                File.Copy(dll, Path.Combine(dir, "app", Path.GetFileName(dll)));
            }
        }

        public void Dispose() => Directory.Delete(dir, true);

        private void Installutil(params string[] args)
        {
            string addin = Path.Combine(dir, "app", "BrareMex.Client.OutlookAddin.dll");
            // The arguments go before the add-in path, and both the exe and the add-in path are
            // quoted so that folders with spaces stay whole.
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(Output("stubs/installutil"), "installutil.exe") + "\" " + string.Join(" ", args) + " \"" + addin + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            start.EnvironmentVariables["HOME"] = Path.Combine(dir, "home");
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(dir, "reg");
            // MONO_IOMAP=all has Mono match file paths without regard to case.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process process = Process.Start(start))
            {
                // Reading all output before WaitForExit keeps the child from blocking on a full
                // pipe, and the log becomes the failure message when the exit code is not 0.
                string log = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.True(process.ExitCode == 0, log);
            }
        }

        /// <summary>
        /// For example, Cu(Software\Microsoft) gives
        /// &lt;dir&gt;/home/.mono/registry/CurrentUser/software/microsoft.
        /// </summary>
        private string Cu(string key) => Path.Combine(dir, "home/.mono/registry/CurrentUser", key.ToLowerInvariant().Replace('\\', '/'));

        private string Lm(string key) => Path.Combine(dir, "reg/LocalMachine", key.ToLowerInvariant().Replace('\\', '/'));

        private static string Value(string key, string name)
        {
            string file = Path.Combine(key, "values.xml");
            // Returns null when the key has no values.xml or no value of that name, which the
            // uninstall checks rely on through Assert.Null.
            return File.Exists(file) ? XDocument.Load(file).Root.Elements("value").Where(v => (string)v.Attribute("name") == name).Select(v => v.Value).FirstOrDefault() : null;
        }

        private static void Seed(string key, string values = "")
        {
            Directory.CreateDirectory(key);
            // values holds raw <value> elements; left empty, it still makes the key exist.
            File.WriteAllText(Path.Combine(key, "values.xml"), "<values>" + values + "</values>");
        }

        /// <summary>
        /// DoNotDisable("16") is
        /// Software\Microsoft\Office\16.0\Outlook\Resiliency\DoNotDisableAddinList.
        /// </summary>
        private static string DoNotDisable(string version) => @"Software\Microsoft\Office\" + version + @".0\Outlook\Resiliency\DoNotDisableAddinList";

        /// <summary>The add-in's key: loaded at start-up, the manifest beside the add-in (a path without '\').</summary>
        private void AssertAddinKey(string key, string[] version)
        {
            Assert.Equal("3", Value(key, "LoadBehavior"));
            Assert.Equal(Path.Combine(dir, "app", version[0] + ".vsto") + "|vstolocal", Value(key, "Manifest"));
            Assert.Equal("BrareMex Client", Value(key, "FriendlyName"));
            Assert.Equal("BrareMex Client Addin in Outlook " + version[1], Value(key, "Description"));
        }

        [Fact]
        public void PerUserInstallRegistersBothVersionsAndUninstallRemovesThem()
        {
            Installutil("/allUsers=0", "/silent");
            foreach (string[] version in Versions)
            {
                AssertAddinKey(Cu(@"Software\Microsoft\Office\Outlook\Addins\" + version[0]), version);
                // The add-in also enters that version's DoNotDisable list, with its key name as
                // the value name and 1 as the data.
                Assert.Equal("1", Value(Cu(DoNotDisable(version[1])), version[0]));
            }

            Installutil("/u", "/allUsers=0");
            foreach (string[] version in Versions)
            {
                Assert.False(Directory.Exists(Cu(@"Software\Microsoft\Office\Outlook\Addins\" + version[0])));
                Assert.Null(Value(Cu(DoNotDisable(version[1])), version[0]));
            }
        }

        [Fact]
        public void AllUsersInstallWritesCreateInstructionsUnderOfficeUserSettingsAndUninstallTurnsThemToDelete()
        {
            // Office 15 is 32-bit on this 64-bit machine (its keys under Wow6432Node), Office 16 is 64-bit
            string[] userSettings = { @"Software\Wow6432Node\Microsoft\Office\15.0\User Settings\oblaVan", @"Software\Microsoft\Office\16.0\User Settings\valviNex" };
            // Only the 16.0 Outlook key carries Bitness x64, and the 15.0 User Settings key exists
            // only under Wow6432Node.
            Seed(Lm(@"Software\Wow6432Node\Microsoft\Office\15.0\User Settings"));
            Seed(Lm(@"Software\Microsoft\Office\16.0\Outlook"), "<value name=\"Bitness\" type=\"string\">x64</value>");
            Seed(Lm(@"Software\Microsoft\Office\16.0\User Settings"));

            Installutil("/allUsers=1");
            for (int i = 0; i < Versions.Length; i++)
            {
                string create = userSettings[i] + @"\CREATE\Software\Microsoft\";
                AssertAddinKey(Lm(create + @"Office\Outlook\Addins\" + Versions[i][0]), Versions[i]);
                Assert.Equal("1", Value(Lm(userSettings[i] + @"\CREATE\" + DoNotDisable(Versions[i][1])), Versions[i][0]));
                // Single fails unless exactly one inclusion entry was written for this version.
                string inclusion = Directory.GetDirectories(Lm(create + @"VSTO\Security\Inclusion")).Single();
                Assert.StartsWith("<RSAKeyValue>", Value(inclusion, "PublicKey"));
                // Count goes from 1 after install to 2 after uninstall, as asserted further down.
                Assert.Equal("1", Value(Lm(userSettings[i]), "Count"));
                // With User Settings present, nothing is written to the current user's add-in key.
                Assert.False(Directory.Exists(Cu(@"Software\Microsoft\Office\Outlook\Addins\" + Versions[i][0])));
            }

            Installutil("/u", "/allUsers=1");
            for (int i = 0; i < Versions.Length; i++)
            {
                // Uninstall drops the CREATE tree and writes a DELETE entry for the add-in key in
                // its place.
                Assert.False(Directory.Exists(Lm(userSettings[i] + @"\CREATE")));
                Assert.True(Directory.Exists(Lm(userSettings[i] + @"\DELETE\Software\Microsoft\Office\Outlook\Addins\" + Versions[i][0])));
                Assert.Equal("2", Value(Lm(userSettings[i]), "Count"));
            }
        }

        [Fact]
        public void AllUsersInstallWithoutOfficeUserSettingsWritesTheMachineAddinKeyAndUninstallRemovesIt()
        {
            // Only Wow6432Node is seeded, so no User Settings key exists and the add-in keys must
            // appear directly under Wow6432Node in LocalMachine.
            Seed(Lm(@"Software\Wow6432Node"));
            Installutil("/allUsers=1");
            foreach (string[] version in Versions)
            {
                AssertAddinKey(Lm(@"Software\Wow6432Node\Microsoft\Office\Outlook\Addins\" + version[0]), version);
            }

            Installutil("/u", "/allUsers=1");
            foreach (string[] version in Versions)
            {
                Assert.False(Directory.Exists(Lm(@"Software\Wow6432Node\Microsoft\Office\Outlook\Addins\" + version[0])));
            }
        }

        [Fact]
        public void AllUsersInstallWithoutOfficeUserSettingsTrustsBothManifestsInTheMachineInclusionList()
        {
            Seed(Lm(@"Software\Wow6432Node"));
            Installutil("/allUsers=1");
            // Sorting the Url values makes the check independent of entry order; oblaVan sorts
            // before valviNex, which matches the order of Versions.
            string[] urls = Directory.GetDirectories(Lm(@"Software\Microsoft\VSTO\Security\Inclusion")).Select(entry => Value(entry, "Url")).OrderBy(url => url).ToArray();
            Assert.Equal(Versions.Select(version => "file:///" + Path.Combine(dir, "app", version[0] + ".vsto")), urls);
        }
    }
}
