/*
 * Registers and removes an Outlook add-in in the Windows registry during an InstallUtil-driven
 * setup. It works either for the current user under HKCU or for all users, through Office 16.0
 * User Settings instructions under HKLM. Install checks privileges, reads the allUsers parameter
 * through GetAllUsers and calls RegisterOutlookAddin. Rollback and Uninstall read the same
 * parameter and call UnregisterOutlookAddin, so the mode given at install time has to be given
 * again at removal. The all-users path goes through DoFancyGlobalRegisterAddIn16 and
 * DoFancyGlobalUnRegisterAddIn16, which pick the registry branch through the cached IsOutlook64
 * property. Most registry failures are logged through Context.LogMessage and swallowed, so setup
 * goes on after a failed write.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using System.Diagnostics;
using System.ComponentModel;
using System.Security;
using System.Security.Cryptography;
using System.Collections;
using System.Security.Policy;
using System.Configuration.Install;
using System.Security.Permissions;
using Microsoft.Win32;

namespace BrareMex.Client.OutlookAddin.valviNex
{
    /// <summary>
    /// RunInstaller(true) makes InstallUtil and installer custom actions discover this class and
    /// call its Install, Commit, Rollback and Uninstall overrides.
    /// </summary>
    [RunInstaller(true)]
    public class TrustInstaller : Installer
    {
        /// <summary>
        /// The key is kept in RSAKeyValue XML form and written as the PublicKey value next to the
        /// manifest Url in every VSTO inclusion entry this class creates.
        /// </summary>
        const String RSA_PublicKey = "<RSAKeyValue><Modulus>ve4vSN2mUf0kYOOMu0T11DWXpVDFPxV6K1zEK841yPbl+TOunUJIZmLQCckV3KTQI8/hbnWUTxXK3sm3ZG36GSr0fEKT6qFv7h4uoUR7eK5FbGBTZDTvsfxjdS2DlJwq0IkOGJnyza5dCqxhe3X6//++Eil4VyBpw570W/Kgd1c=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
        /// <summary>
        /// A null value means the bitness has not been worked out yet. After the first read of
        /// IsOutlook64 it holds true or false, so the registry is read at most once per installer
        /// instance.
        /// </summary>
        private bool? m_bIsOutlook64 = null;

        private bool IsOutlook64
        {
            get
            {
                if (!m_bIsOutlook64.HasValue)
                {
                    // The Office key is consulted only when Settings.Is64Bit is true; otherwise
                    // the answer is false without any registry access.
                    if (Settings.Is64Bit)
                    {
                        try
                        {
                            using (RegistryKey savedKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Office\\16.0\\Outlook"))
                            {
                                // A missing Bitness value falls back to "x86", so only an explicit
                                // "x64", compared without regard to case, gives true. If the
                                // Outlook 16.0 key itself is missing, savedKey is null, the call
                                // throws, and the catch below turns that into false.
                                object officeType = savedKey.GetValue("Bitness", "x86");
                                if (officeType != null)
                                    m_bIsOutlook64 = (String.Compare(officeType.ToString(), "x64", true) == 0);
                                else
                                    m_bIsOutlook64 = false;
                            }
                        }
                        catch
                        {
                            m_bIsOutlook64 = false;
                        }
                    }
                    else
                        m_bIsOutlook64 = false;
                }
                // Logged on every read, including cached ones, so the log shows each place that
                // chose a registry branch.
                Context.LogMessage("Outlook64 = " + m_bIsOutlook64);
                // Comparing with true turns the nullable cache into a plain bool.
                return (m_bIsOutlook64 == true);
            }
        }

        // Called by the InstallUtil.
        public override void Install(IDictionary stateSaver)
        {
            try
            {
                // An unrestricted SecurityPermission demand fails when the code lacks full trust.
                // The failure becomes an InstallException, which stops the install before
                // base.Install runs or any registry key is written.
                SecurityPermission p = new SecurityPermission(PermissionState.Unrestricted);
                p.Demand();
            }
            catch (SecurityException)
            {
                throw new InstallException("You have insufficient privileges to register a trust relationship. Start Outlook and confirm the trust dialog to run the addin.");
            }
            // The mode comes only from the allUsers context parameter; nothing is stored in
            // stateSaver, so later phases must get the same parameter again.
            Boolean bAllUsers = GetAllUsers();
            Context.LogMessage("AllUsers = " + bAllUsers);

            // base.Install runs any child installers first. An exception there leaves the add-in
            // unregistered, because RegisterOutlookAddin is never reached.
            base.Install(stateSaver);
            RegisterOutlookAddin(bAllUsers);
        }

        // Called by the InstallUtil.
        public override void Commit(IDictionary savedState)
        {
            // No extra work is needed here because all registration already happened in Install.
            base.Commit(savedState);
        }

        // Called by the InstallUtil.
        public override void Rollback(IDictionary savedState)
        {
            // The mode is read again from the current context instead of saved state. Removal
            // therefore targets HKCU or the HKLM instructions according to the parameters given to
            // this call.
            Boolean bAllUsers = GetAllUsers();
            UnregisterOutlookAddin(bAllUsers);
            // The add-in keys are removed before base.Rollback rolls back any child installers.
            base.Rollback(savedState);
        }

        // Called by the InstallUtil.
        public override void Uninstall(IDictionary savedState)
        {
            // If allUsers differs from the value used at install, the other location is cleaned
            // and the keys written at install stay in place.
            Boolean bAllUsers = GetAllUsers();
            UnregisterOutlookAddin(bAllUsers);
            base.Uninstall(savedState);
        }


        /// <summary>
        /// Writes the new registration (per user or all users), then, in every mode, clears older
        /// add-in and extension keys under HKLM and HKCU. Each step has its own try block, so one
        /// failure is logged and the later steps still run.
        /// </summary>
        private void RegisterOutlookAddin(Boolean arg_bAllUsers)
        {
            Context.LogMessage("RegisterOutlookAddin(" + arg_bAllUsers + "): start ");

            // Location of the assembly containing this installer; the manifest path and the
            // all-users dllPath argument are both derived from it.
            String AssemblyLocation = this.GetType().Assembly.Location;
            // The manifest is expected beside the installer assembly. Path.GetDirectoryName gives
            // its folder; for example, C:\App\x.dll becomes C:\App\valviNex.vsto.
            String ManifestPath = Path.Combine(Path.GetDirectoryName(AssemblyLocation),
                "valviNex.vsto");

            /* OK: Outlook 16 AddIn name */
            String AddinName = "valviNex";
            Context.LogMessage("RegisterOutlookAddin(" + arg_bAllUsers + "): ManifestPath = " + ManifestPath);
            // The settings object is used only for OutlookCaption, the text shown as the add-in's
            // friendly name and description.
            Settings appSettings = new Settings();

            if (arg_bAllUsers)
            {
                try
                {
                    // A failure here is only logged, so Install still reports success even if the
                    // all-users registration failed.
                    DoFancyGlobalRegisterAddIn16(AddinName, ManifestPath, AssemblyLocation);
                }
                catch (Exception e)
                {
                    Context.LogMessage("RegisterOutlookAddin(" + arg_bAllUsers + "): " + e.Message);
                }
            }
            else
            {
                // CreateSubKey opens Software for writing, creating it if absent, and the key is
                // shared by both following try blocks.
                RegistryKey currentRegKey = Registry.CurrentUser.CreateSubKey("Software");

                try
                {
                    // The chained CreateSubKey calls create any missing levels of the Outlook
                    // Addins path before the add-in's own key.
                    RegistryKey addinKey = currentRegKey.CreateSubKey(@"Microsoft\Office\Outlook\Addins").CreateSubKey( AddinName );
                    addinKey.SetValue("Description", appSettings.OutlookCaption + " Addin in Outlook 16", RegistryValueKind.String);
                    addinKey.SetValue("FriendlyName", appSettings.OutlookCaption, RegistryValueKind.String);
                    // LoadBehavior 3 asks Office to load the add-in at startup.
                    addinKey.SetValue("LoadBehavior", 3, RegistryValueKind.DWord);
                    // The |vstolocal suffix tells the VSTO runtime to run the add-in from the
                    // manifest's folder instead of the ClickOnce cache.
                    addinKey.SetValue("Manifest", ManifestPath + "|vstolocal", RegistryValueKind.String);
                    addinKey.Close();
                }
                catch (Exception e)
                {
                    Context.LogMessage("RegisterOutlookAddin(" + arg_bAllUsers + "): " + e.Message);
                }
                /* remove us from the disabled list */
                try
                {
                    // Value 1 under the Office 16.0 Resiliency DoNotDisableAddinList keeps the
                    // named add-in on that list; the path levels are created if missing.
                    currentRegKey.CreateSubKey(@"Microsoft\Office\16.0\Outlook\")
                      .CreateSubKey("Resiliency")
                      .CreateSubKey("DoNotDisableAddinList")
                      .SetValue(AddinName, 1, RegistryValueKind.DWord);
                }
                catch (Exception e)
                {
                    Context.LogMessage("RegisterOutlookAddin(" + arg_bAllUsers + "): " + e.Message);
                }

                Context.LogMessage("RegisterOutlookAddin(" + arg_bAllUsers + "): wrote to HKCU");
                currentRegKey.Close();
            }

            /* Old Keys for 'add in' and for outlook 'extensions' */
            try
            {
                // This cleanup runs for both modes and needs write access to HKLM.
                RegistryKey sysRegKey = Registry.LocalMachine.CreateSubKey(@"SOFTWARE");
                if (Settings.Is64Bit && !IsOutlook64)
                {
                    // When Outlook is 32-bit on a 64-bit system its keys live under Wow6432Node,
                    // so that branch is used instead. If Wow6432Node cannot be opened, sysRegKey
                    // becomes null and the next call throws into the catch below.
                    sysRegKey = sysRegKey.OpenSubKey("Wow6432Node", true);
                }
                /* remove the old UI add-in */
                sysRegKey.CreateSubKey(@"Microsoft\Office\Outlook\Addins").DeleteSubKeyTree("BrareMexCTI.OutlookAddin", false);

                // The extension key is created if missing, so the value writes and deletes below
                // always have a target.
                RegistryKey sysRegKeyExtensions = sysRegKey.CreateSubKey(@"Microsoft\Exchange\Client\Extensions");
                // The setup extension value is written before the old extension values are
                // deleted. A missing value is skipped, so the remaining deletes still run.
                sysRegKeyExtensions.SetValue("Outlook Setup Extension", "4.0;Outxxx.dll;7;000000000000000;0000000000;OutXXX");
                sysRegKeyExtensions.DeleteValue(@"BrareMex™ Voice Client", false);
                sysRegKeyExtensions.DeleteValue(@"BrareMex™ Faxoptionen", false);
                sysRegKeyExtensions.DeleteValue(@"prirozaFAX Extensions", false);
                sysRegKeyExtensions.DeleteValue(@"AdressErweiterung", false);

                // This message is logged only when every step above succeeded; any exception skips
                // straight to the catch.
                Context.LogMessage("RegisterOutlookAddin(" + arg_bAllUsers + "): removed old extension keys");
            }
            catch (Exception e)
            {
                Context.LogMessage("RegisterOutlookAddin(" + arg_bAllUsers + "): " + e.Message);
            }

            /* remove the old Office <16 addin key from HKCU */
            try
            {
                // A fresh HKCU Software key is opened here because the per-user branch above
                // closed its own key, and the all-users branch never opened one.
                RegistryKey currentRegKey = Registry.CurrentUser.CreateSubKey("Software");
                // This overload of DeleteSubKeyTree throws when the old key is missing. On systems
                // without it, the catch below logs an error and nothing else happens.
                currentRegKey.CreateSubKey(@"Microsoft\Office\Outlook\Addins").DeleteSubKeyTree("BrareMexCTI.OutlookAddin");

                Context.LogMessage("RegisterOutlookAddin(" + arg_bAllUsers + "): removed old addin keys");
            }
            catch (Exception e)
            {
                Context.LogMessage("RegisterOutlookAddin(" + arg_bAllUsers + "): " + e.Message);
            }
        }

        /// <summary>
        /// Gives false without running anything for per-user mode, a missing CommonProgramFiles
        /// variable, or a missing VSTOInstaller.exe. Otherwise it runs the installer on the
        /// manifest and returns true only for exit code 0.
        /// </summary>
        private Boolean VSTOInstallOutlookAddin(Boolean arg_bAllUsers)
        {
            Context.LogMessage("VSTOInstallOutlookAddin(" + arg_bAllUsers + "): start");

            if (arg_bAllUsers == false)
                return false;

            String AssemblyLocation = this.GetType().Assembly.Location;
            // The folder is cut at the last backslash, which gives the same result as the
            // Path.Combine form in RegisterOutlookAddin. A location with no backslash makes
            // LastIndexOf return -1 and Substring throw.
            String ManifestPath = AssemblyLocation.Substring(0, AssemblyLocation.LastIndexOf("\\"))
                + @"\valviNex.vsto";
            Context.LogMessage("VSTOInstallOutlookAddin(" + arg_bAllUsers + "): ManifestPath = " + ManifestPath);

            // The CommonProgramFiles environment variable points to the shared Common Files folder
            // under Program Files.
            String VstoInstallerPath = System.Environment.GetEnvironmentVariable("CommonProgramFiles");
            Context.LogMessage("VSTOInstallOutlookAddin(" + arg_bAllUsers + "): VstoInstallerPath = " + VstoInstallerPath);
            if (String.IsNullOrEmpty(VstoInstallerPath))
                return false;

            // The VSTO 9.0 runtime folder is appended to that folder to form the VSTOInstaller.exe
            // path.
            VstoInstallerPath += "\\Microsoft Shared\\VSTO\\9.0\\VSTOInstaller.exe";
            Context.LogMessage("VSTOInstallOutlookAddin(" + arg_bAllUsers + "): VstoInstallerPath = " + VstoInstallerPath);
            if (File.Exists(VstoInstallerPath) == false)
                return false;

            Uri manifestUri = new Uri(ManifestPath);
            // Uri.AbsolutePath is percent-escaped, so a space in the folder name reaches the
            // command line as %20.
            String strArguments = "/Install file:///" + manifestUri.AbsolutePath.Replace("\\", "/");
            // The silent switch is put in front of /Install when a silent parameter is present,
            // whatever its value.
            if (GetSilent())
                strArguments = "/Silent " + strArguments;

            Context.LogMessage("VSTOInstallOutlookAddin(" + arg_bAllUsers + "): run " + VstoInstallerPath + " " + strArguments);
            Process myProcess = new Process();
            myProcess.StartInfo.FileName = VstoInstallerPath;
            myProcess.StartInfo.Arguments = strArguments;
            myProcess.Start();
            // WaitForExit blocks the install until the external installer finishes, so ExitCode is
            // valid on the next line.
            myProcess.WaitForExit();

            return (myProcess.ExitCode == 0);
        }

        /// <summary>
        /// Undoes the registration for the chosen mode. The all-users branch writes DELETE
        /// instructions; the per-user branch deletes the HKCU add-in key and the
        /// DoNotDisableAddinList value, each in its own try block.
        /// </summary>
        private void UnregisterOutlookAddin(Boolean arg_bAllUsers)
        {
            Context.LogMessage("UnregisterOutlookAddin(" + arg_bAllUsers + "): start");

            /* OK: Outlook 16 AddIn name */
            String AddinName = "valviNex";

            // The manifest path is only logged here; unregistration itself works by add-in name.
            String AssemblyLocation = this.GetType().Assembly.Location;
            String ManifestPath = Path.Combine(Path.GetDirectoryName(AssemblyLocation),
                "valviNex.vsto");
            Context.LogMessage("UnregisterOutlookAddin(" + arg_bAllUsers + "): ManifestPath = " + ManifestPath);

            if (arg_bAllUsers)
            {
                try
                {
                    DoFancyGlobalUnRegisterAddIn16(AddinName);
                }
                catch (Exception e)
                {
                    Context.LogMessage("UnregisterOutlookAddin(" + arg_bAllUsers + "): " + e.Message);
                }
            }
            else
            {
                RegistryKey currentRegKey = Registry.CurrentUser.CreateSubKey("Software");

                try
                {
                    // DeleteSubKeyTree throws when the add-in key is absent; the error is logged
                    // and the list cleanup below still runs.
                    currentRegKey.CreateSubKey(@"Microsoft\Office\Outlook\Addins").DeleteSubKeyTree(AddinName);
                }
                catch (Exception e)
                {
                    Context.LogMessage("UnregisterOutlookAddin(" + arg_bAllUsers + "): " + e.Message);
                }
                try
                {
                    // DeleteValue without a second argument throws when the value is missing, so
                    // "removed from HKCU" appears in the log only when the value existed.
                    currentRegKey.CreateSubKey(@"Microsoft\Office\16.0\Outlook\")
                      .CreateSubKey("Resiliency")
                      .CreateSubKey("DoNotDisableAddinList")
                      .DeleteValue(AddinName);

                    Context.LogMessage("UnregisterOutlookAddin(" + arg_bAllUsers + "): removed from HKCU");
                }
                catch (Exception e)
                {
                    Context.LogMessage("UnregisterOutlookAddin(" + arg_bAllUsers + "): " + e.Message);
                }
                currentRegKey.Close();
            }
        }

        /// <summary>
        /// Mirrors VSTOInstallOutlookAddin with /Uninstall and gives false in the same cases.
        /// </summary>
        private Boolean VSTOUninstallOutlookAddin(Boolean arg_bAllUsers)
        {
            Context.LogMessage("VSTOUninstallOutlookAddin(" + arg_bAllUsers + "): start");

            if (arg_bAllUsers == false)
                return false;

            String AssemblyLocation = this.GetType().Assembly.Location;
            String ManifestPath = AssemblyLocation.Substring(0, AssemblyLocation.LastIndexOf("\\"))
                + @"\valviNex.vsto";
            Context.LogMessage("VSTOUninstallOutlookAddin(" + arg_bAllUsers + "): ManifestPath = " + ManifestPath);

            String VstoInstallerPath = System.Environment.GetEnvironmentVariable("CommonProgramFiles");
            Context.LogMessage("VSTOUninstallOutlookAddin(" + arg_bAllUsers + "): VstoInstallerPath = " + VstoInstallerPath);
            if (String.IsNullOrEmpty(VstoInstallerPath))
                return false;

            VstoInstallerPath += "\\Microsoft Shared\\VSTO\\9.0\\VSTOInstaller.exe";
            Context.LogMessage("VSTOUninstallOutlookAddin(" + arg_bAllUsers + "): VstoInstallerPath = " + VstoInstallerPath);
            if (File.Exists(VstoInstallerPath) == false)
                return false;

            Uri manifestUri = new Uri(ManifestPath);
            String strArguments = "/Uninstall file:///" + manifestUri.AbsolutePath.Replace("\\", "/");
            if (GetSilent())
                strArguments = "/Silent " + strArguments;

            Context.LogMessage("VSTOUninstallOutlookAddin(" + arg_bAllUsers + "): run " + VstoInstallerPath + " " + strArguments);
            Process myProcess = new Process();
            myProcess.StartInfo.FileName = VstoInstallerPath;
            myProcess.StartInfo.Arguments = strArguments;
            myProcess.Start();
            myProcess.WaitForExit();

            return (myProcess.ExitCode == 0);
        }

        /// <summary>
        /// A missing, empty or "0" allUsers parameter means per-user mode; any other text means all
        /// users. For example, "1" and "yes" both give true.
        /// </summary>
        private Boolean GetAllUsers()
        {
            String strAllUsers = this.Context.Parameters["allUsers"];
            Boolean bAllUsers = true;

            if (String.IsNullOrEmpty(strAllUsers))
                bAllUsers = false;
            else if (0 == strAllUsers.CompareTo("0"))
                bAllUsers = false;

            return bAllUsers;
        }

        private Boolean GetSilent()
        {
            // Only the presence of the silent key counts; its value is not read.
            return this.Context.Parameters.ContainsKey("silent");
        }

        /// <summary>
        /// Sets Count to its stored value plus one, for example 4 becomes 5. A missing value gives
        /// 1, and int.MaxValue wraps to 1 instead of overflowing. A stored value that is not an int
        /// makes the cast throw.
        /// </summary>
        public void IncrementCounter(RegistryKey instructionKey)
        {
            int counterValue = 1;
            object regValue = instructionKey.GetValue("Count");

            if ((regValue != null) && ((int)regValue != int.MaxValue))
            {
                counterValue = (int)regValue + 1;
            }

            Context.LogMessage("IncrementCounter(" + instructionKey + "): " + counterValue);
            instructionKey.SetValue("Count", counterValue);
        }

        public void DecrementCounter(RegistryKey instructionKey)
        {
            // A missing value or int.MaxValue gives 1; any other value is lowered by one, for
            // example 5 becomes 4.
            int counterValue = 1;
            object regValue = instructionKey.GetValue("Count");

            if ((regValue != null) && ((int)regValue != int.MaxValue))
            {
                counterValue = (int)regValue - 1;
            }

            instructionKey.SetValue("Count", counterValue);
            Context.LogMessage("DecrementCounter(" + instructionKey + "): " + counterValue);
        }

        /// <summary>
        /// Maps a target name, without regard to case, to a registry path; any name not listed
        /// throws InstallException. "usersettings" has no Software prefix because it is opened
        /// relative to an already opened SOFTWARE key; the other paths start at Software, as under
        /// HKCU.
        /// </summary>
        private string GetApplicationPath(string applicationName)
        {
            switch (applicationName.ToLower())
            {
                case "runonce":
                    return @"Software\Microsoft\Windows\CurrentVersion\RunOnce";
                case "usersettings":
                    return @"Microsoft\Office\16.0\User Settings";
                case "excel":
                    return @"Software\Microsoft\Office\Excel\Addins\";
                case "infopath":
                    return @"Software\Microsoft\Office\InfoPath\Addins\";
                case "outlook":
                    return @"Software\Microsoft\Office\Outlook\Addins\";
                case "outlookaddindonotdisable":
                    return @"Software\Microsoft\Office\16.0\Outlook\Resiliency\DoNotDisableAddinList\";
                case "powerpoint":
                    return @"Software\Microsoft\Office\PowerPoint\Addins\";
                case "word":
                    return @"Software\Microsoft\Office\Word\Addins\";
                case "visio":
                    return @"Software\Microsoft\Visio\Addins\";
                case "project":
                    return @"Software\Microsoft\Office\MS Project\Addins\";
                case "vsto":
                    return @"Software\Microsoft\VSTO\Security\Inclusion\";
                default:
                    throw new InstallException(applicationName + " is not a supported application");
            }
        }

        /// <summary>
        /// Writes a CREATE tree under the add-in's key in HKLM Office 16.0 User Settings. The tree
        /// mirrors the per-user paths for the Outlook add-in key, a VSTO inclusion entry and the
        /// DoNotDisableAddinList value, and Count is raised. If User Settings is missing, it writes
        /// the add-in key and an inclusion entry directly under HKLM instead.
        /// </summary>
        public void DoFancyGlobalRegisterAddIn16(String addInName, String vstoPath, String dllPath)
        {
            Context.LogMessage("DoFancyGlobalRegisterAddIn16(" + addInName + "," + vstoPath + "," + dllPath + "): start");

            // These three handles are closed in the finally block whichever way the try ends.
            RegistryKey userSettingsKey = null;
            RegistryKey instructionKey = null;
            RegistryKey addinKey = null;

            try
            {
                // SOFTWARE is opened writable because the User Settings subkeys are created and
                // changed below.
                RegistryKey sysRegKey = Registry.LocalMachine.OpenSubKey("SOFTWARE", true);
                if (Settings.Is64Bit && !IsOutlook64)
                {
                    RegistryKey softwareKey = sysRegKey;
                    sysRegKey = sysRegKey.OpenSubKey("Wow6432Node", true);
                    // The outer SOFTWARE handle is closed once the Wow6432Node handle has replaced
                    // it.
                    softwareKey.Close();
                }
                // OpenSubKey returns null when User Settings is absent, which selects the fallback
                // branch below.
                userSettingsKey = sysRegKey.OpenSubKey(GetApplicationPath("usersettings"), true);
                sysRegKey.Close();
                if (userSettingsKey != null)
                {
                    instructionKey = userSettingsKey.OpenSubKey(addInName, true);
                    if (instructionKey == null)
                    {
                        instructionKey = userSettingsKey.CreateSubKey(addInName);
                    }
                    else
                    {
                        try
                        {
                            // A pending DELETE tree from an earlier unregistration is removed so
                            // it does not sit beside the new CREATE tree. A missing tree throws
                            // ArgumentException, which is absorbed.
                            instructionKey.DeleteSubKeyTree("DELETE");
                        }
                        catch (ArgumentException)
                        {
                            // The delete key does not exist; do nothing.
                        }
                    }

                    // The path under CREATE mirrors the per-user Outlook Addins path ending in the
                    // add-in name.
                    String instruction = @"CREATE\" + GetApplicationPath("outlook") + @"\" + addInName;
                    addinKey = instructionKey.CreateSubKey(instruction);
                    // Count is raised after the first CREATE subkey exists; for example, a stored
                    // 2 becomes 3.
                    IncrementCounter(instructionKey);
                    Settings appSettings = new Settings();

                    addinKey.SetValue("Description", appSettings.OutlookCaption + " Addin in Outlook 16", RegistryValueKind.String);
                    addinKey.SetValue("FriendlyName", appSettings.OutlookCaption, RegistryValueKind.String);
                    addinKey.SetValue("LoadBehavior", 3, RegistryValueKind.DWord);
                    addinKey.SetValue("Manifest", vstoPath + "|vstolocal", RegistryValueKind.String);
                    addinKey.Close();

                    // A new GUID is used on every run, so repeated installs add more inclusion
                    // entries instead of replacing one.
                    instruction = @"CREATE\" + GetApplicationPath("vsto") + @"\" + Guid.NewGuid().ToString();
                    addinKey = instructionKey.CreateSubKey(instruction);
                    addinKey.SetValue("Url", "file:///" + vstoPath.Replace("\\", "/"), RegistryValueKind.String);
                    addinKey.SetValue("PublicKey", RSA_PublicKey, RegistryValueKind.String);
                    addinKey.Close();

                    /* add ourselves to the not disabled keys */
                    instruction = @"CREATE\" + GetApplicationPath("outlookaddindonotdisable");
                    // This handle is left open here and closed by the finally block.
                    addinKey = instructionKey.CreateSubKey(instruction);
                    addinKey.SetValue(addInName, 1, RegistryValueKind.DWord);
                }
                else
                {
                    // Fallback: the add-in is registered directly under HKLM, in the branch chosen
                    // by IsOutlook64, and the VSTO inclusion entry is written separately. The two
                    // parts run in separate try blocks.
                    Context.LogMessage("DoFancyGlobalRegisterAddIn16(" + addInName + "): Internal error: Office 16 User Settings key does not exist. Trying HKLM/Outlook/Addin");
                    try
                    {
                        RegistryKey machineRegKey = null;
                        machineRegKey = Registry.LocalMachine.OpenSubKey("SOFTWARE", true);
                        if (Settings.Is64Bit && !IsOutlook64)
                        {
                            machineRegKey = machineRegKey.OpenSubKey("Wow6432Node", true);
                        }
                        // CreateSubKey creates the machine-wide Outlook Addins path if it is
                        // missing.
                        RegistryKey machineAddinsKey = machineRegKey.CreateSubKey(@"Microsoft\Office\Outlook\Addins");
                        RegistryKey addinKey1 = machineAddinsKey.CreateSubKey(addInName);

                        Settings appSettings = new Settings();
                        addinKey1.SetValue("Description", appSettings.OutlookCaption + " Addin in Outlook 16", RegistryValueKind.String);
                        addinKey1.SetValue("FriendlyName", appSettings.OutlookCaption, RegistryValueKind.String);
                        addinKey1.SetValue("LoadBehavior", 3, RegistryValueKind.DWord);
                        addinKey1.SetValue("Manifest", vstoPath + "|vstolocal", RegistryValueKind.String);
                        addinKey1.Close();
                        machineAddinsKey.Close();
                        machineRegKey.Close();

                        Context.LogMessage("DoFancyGlobalRegisterAddIn16(" + addInName + "): wrote to HKLM/Outlook/Addin");
                    }
                    catch (Exception e)
                    {
                        Context.LogMessage("DoFancyGlobalRegisterAddIn16(" + addInName + "): " + e.Message);
                    }
                    try
                    {
                        // This inclusion key is created under SOFTWARE\Microsoft\VSTO\Security\Inclusion
                        // and is never redirected to Wow6432Node.
                        RegistryKey vstoKey = Registry.LocalMachine.OpenSubKey("SOFTWARE", true)
                          .CreateSubKey(@"Microsoft\VSTO\Security\Inclusion")
                          .CreateSubKey(Guid.NewGuid().ToString());
                        // Same Url and PublicKey pair as the CREATE-tree inclusion entry, written
                        // directly into HKLM.
                        vstoKey.SetValue("Url", "file:///" + vstoPath.Replace("\\", "/"), RegistryValueKind.String);
                        vstoKey.SetValue("PublicKey", RSA_PublicKey, RegistryValueKind.String);
                        Context.LogMessage("DoFancyGlobalRegisterAddIn16(" + addInName + "): wrote to HKLM/Vsto");
                    }
                    catch (Exception e)
                    {
                        Context.LogMessage("DoFancyGlobalRegisterAddIn16(" + addInName + "): " + e.Message);
                    }
                }
            }
            catch (Exception e)
            {
                Context.LogMessage("DoFancyGlobalRegisterAddIn16(" + addInName + "): " + e.Message);
            }
            finally
            {
                // Each handle is closed only if it was assigned, so an early exception leaves no
                // null dereference here.
                if (addinKey != null)
                {
                    addinKey.Close();
                }
                if (instructionKey != null)
                {
                    instructionKey.Close();
                }
                if (userSettingsKey != null)
                {
                    userSettingsKey.Close();
                }
            }
        }

        /// <summary>
        /// Removes any pending CREATE tree, writes a DELETE instruction for the Outlook add-in key
        /// and raises Count. Then, separately, it deletes the HKLM Outlook Addins key written by
        /// the fallback path of DoFancyGlobalRegisterAddIn16.
        /// </summary>
        public void DoFancyGlobalUnRegisterAddIn16(String addInName)
        {
            Context.LogMessage("DoFancyGlobalUnRegisterAddIn16(" + addInName + "): start");

            RegistryKey userSettingsKey = null;
            RegistryKey instructionKey = null;
            RegistryKey addinKey = null;

            try
            {
                RegistryKey sysRegKey = Registry.LocalMachine.OpenSubKey("SOFTWARE", true);
                if (Settings.Is64Bit && !IsOutlook64)
                {
                    RegistryKey softwareKey = sysRegKey;
                    sysRegKey = sysRegKey.OpenSubKey("Wow6432Node", true);
                    softwareKey.Close();
                }
                userSettingsKey = sysRegKey.OpenSubKey(GetApplicationPath("usersettings"), true);
                sysRegKey.Close();
                // When User Settings is missing, userSettingsKey is null and this throws. The
                // outer catch logs it, and the HKLM cleanup below still runs.
                instructionKey = userSettingsKey.OpenSubKey(addInName, true);
                if (instructionKey == null)
                {
                    instructionKey = userSettingsKey.CreateSubKey(addInName);
                }
                else
                {
                    try
                    {
                        // A pending CREATE tree is removed so a later copy of instructions does
                        // not bring the add-in back; a missing tree throws ArgumentException,
                        // which is absorbed.
                        instructionKey.DeleteSubKeyTree("CREATE");
                    }
                    catch (ArgumentException)
                    {
                        // The create key does not exist; do nothing.
                    }
                }

                // The DELETE path names the same per-user Outlook add-in key that the CREATE
                // instruction wrote.
                String instruction = @"DELETE\" + GetApplicationPath("outlook") + @"\" + addInName;
                addinKey = instructionKey.CreateSubKey(instruction);
                // Count is raised for the DELETE instruction in the same way as for registration,
                // for example 3 becomes 4.
                IncrementCounter(instructionKey);
            }
            catch (Exception e)
            {
                Context.LogMessage("DoFancyGlobalUnRegisterAddIn16(" + addInName + "): " + e.Message);
            }
            finally
            {
                if (addinKey != null)
                {
                    addinKey.Close();
                }
                if (instructionKey != null)
                {
                    instructionKey.Close();
                }
                if (userSettingsKey != null)
                {
                    userSettingsKey.Close();
                }
            }

            /* remove addins key from HKLM/Addins */
            try
            {
                // This runs whatever happened in the User Settings step above, in the same
                // registry branch that registration chose.
                RegistryKey machineRegKey = null;
                machineRegKey = Registry.LocalMachine.OpenSubKey("SOFTWARE", true);
                if (Settings.Is64Bit && !IsOutlook64)
                {
                    machineRegKey = machineRegKey.OpenSubKey("Wow6432Node", true);
                }
                RegistryKey machineAddinsKey = machineRegKey.CreateSubKey(@"Microsoft\Office\Outlook\Addins");
                // DeleteSubKey throws if the add-in key is missing or still has subkeys; either
                // case is only logged.
                machineAddinsKey.DeleteSubKey(addInName);
                Context.LogMessage("DoFancyGlobalUnRegisterAddIn16(" + addInName + "): deleted from HKLM/Outlook/Addin");
            }
            catch (Exception e)
            {
                Context.LogMessage("DoFancyGlobalUnRegisterAddIn16(" + addInName + "): " + e.Message);
            }
        }
    }
}
