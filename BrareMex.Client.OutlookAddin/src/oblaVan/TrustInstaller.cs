/*
 * Registers and unregisters the oblaVan Outlook add-in as Windows Installer custom actions.
 * Install checks permissions, reads the allUsers parameter and calls RegisterOutlookAddin;
 * Rollback and Uninstall read the same parameter and call UnregisterOutlookAddin. Per-user mode
 * writes the Outlook add-in keys straight into HKCU. All-users mode writes CREATE or DELETE
 * instructions under the Office 15 User Settings key in HKLM and raises their Count so Office
 * copies them into each user's hive; when that key is missing, it writes add-in keys directly in
 * HKLM instead. The cached IsOutlook64 flag chooses between the native and Wow6432Node registry
 * views for most of the HKLM writes.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Configuration.Install;
using System.Security;
using System.Security.Permissions;
using Microsoft.Win32;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace BrareMex.Client.OutlookAddin.oblaVan
{
  /// <summary>
  /// RunInstaller(true) lets installer tooling find and run this class. Options arrive only through
  /// Context.Parameters, and all progress goes to Context's log.
  /// </summary>
  [RunInstaller(true)]
  public class TrustInstaller: Installer
  {
    /// <summary>
    /// Stored as the PublicKey of each VSTO Security Inclusion entry written below, next to the
    /// manifest URL.
    /// </summary>
    private const string RSA_PublicKey = @"<RSAKeyValue><Modulus>ve4vSN2mUf0kYOOMu0T11DWXpVDFPxV6K1zEK841yPbl+TOunUJIZmLQCckV3KTQI8/hbnWUTxXK3sm3ZG36GSr0fEKT6qFv7h4uoUR7eK5FbGBTZDTvsfxjdS2DlJwq0IkOGJnyza5dCqxhe3X6//++Eil4VyBpw570W/Kgd1c=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

    /// <summary>
    /// Cache for IsOutlook64. Null means not yet computed, so the registry is read at most once per
    /// installer instance.
    /// </summary>
    private Boolean? m_bIsOutlook64;
    bool IsOutlook64
    {
      get
      {
        // Computed only on first access; later calls reuse the cached value but still log it.
        if (m_bIsOutlook64 == null)
        {
          if (Settings.Is64Bit)
          {
            try
            {
              // Only the Office 15.0 key is read. If it is absent, OpenSubKey returns null,
              // k.GetValue throws, and the catch below stores false.
              using (RegistryKey k = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Office\15.0\Outlook"))
              {
                // The "x86" default means a missing Bitness value counts as 32-bit.
                Object val = k.GetValue("Bitness", "x86");
                if (val != null)
                {
                  // The comparison ignores case, so "x64" and "X64" both give true and any other
                  // text gives false.
                  m_bIsOutlook64 = String.Compare(val.ToString(), "x64", true) == 0;
                }
                else
                {
                  m_bIsOutlook64 = false;
                }
              }
            }
            catch
            {
              m_bIsOutlook64 = false;
            }
          }
          else
          {
            m_bIsOutlook64 = false;
          }
        }

        Context.LogMessage("Outlook64 = " + m_bIsOutlook64);
        // Comparing with true turns the nullable into a plain bool.
        return m_bIsOutlook64 == true;
      }
    }

    public override void Install(IDictionary stateSaver)
    {
      try
      {
        // Demanding unrestricted SecurityPermission fails under partial trust. That failure
        // becomes an InstallException whose message points the user to Outlook's trust dialog.
        SecurityPermission permission = new SecurityPermission(PermissionState.Unrestricted);
        permission.Demand();
      }
      catch (System.Security.SecurityException)
      {
        throw new InstallException("You have insufficient privileges to register a trust relationship. Start Outlook and confirm the trust dialog to run the addin.");
      }

      bool bAllUsers = GetAllUsers();
      Context.LogMessage("AllUsers = " + bAllUsers);
      // The base installer runs first, so a failure there stops the install before any registry
      // work.
      base.Install(stateSaver);
      // RegisterOutlookAddin logs and swallows its registry errors, so the install still succeeds
      // when some keys could not be written.
      RegisterOutlookAddin(bAllUsers);
    }

    public override void Commit(IDictionary savedState)
    {
      base.Commit(savedState);
    }

    public override void Rollback(IDictionary savedState)
    {
      // The scope is read again from Context rather than from savedState, so the right keys are
      // removed only when the same allUsers value is passed.
      bool bAllUsers = GetAllUsers();
      UnregisterOutlookAddin(bAllUsers);
      base.Rollback(savedState);
    }

    public override void Uninstall(IDictionary savedState)
    {
      bool bAllUsers = GetAllUsers();
      // Most registry errors are logged inside UnregisterOutlookAddin, so base.Uninstall usually
      // still runs after a partial cleanup.
      UnregisterOutlookAddin(bAllUsers);
      base.Uninstall(savedState);
    }

    /// <summary>
    /// Registers the add-in either through the HKLM instruction mechanism or directly in HKCU.
    /// Afterwards it removes legacy registrations from HKLM and HKCU, whichever scope was chosen.
    /// </summary>
    private void RegisterOutlookAddin(bool arg_bAllUsers)
    {
      Context.LogMessage("RegisterOutlookAddin(" + arg_bAllUsers + "): start ");

      String assemblyLocation = this.GetType().Assembly.Location;
      // The manifest is expected beside this assembly, in the assembly's folder (C:\App\x.dll gives
      // C:\App\oblaVan.vsto).
      String ManifestPath = Path.Combine(Path.GetDirectoryName(assemblyLocation), "oblaVan.vsto");
      String AddInName = "oblaVan";

      Context.LogMessage("RegisterOutlookAddin(" + arg_bAllUsers + "): ManifestPath = " + ManifestPath);

      Settings oSettings = new Settings();

      // Any exception from the all-users path is only logged, and the legacy cleanup below still
      // runs.
      if (arg_bAllUsers)
      {
        try
        {
          DoFancyGlobalRegisterAddIn15(AddInName, ManifestPath, assemblyLocation);
        }
        catch (Exception e)
        {
          Context.LogMessage("RegisterOutlookAddin(" + arg_bAllUsers + "): " + e.Message);
        }
      }
      else
      {
        // CreateSubKey opens HKCU\Software for writing and creates it only if missing. Both blocks
        // below share this handle.
        RegistryKey cuAddinRoot = Registry.CurrentUser.CreateSubKey("Software");

        // Manifest Key for Outlook
        try
        {
          RegistryKey cuAddinkey = cuAddinRoot.CreateSubKey(@"Microsoft\Office\Outlook\Addins").CreateSubKey(AddInName);
          cuAddinkey.SetValue("Description", oSettings.OutlookCaption + " Addin in Outlook 15", RegistryValueKind.String);
          cuAddinkey.SetValue("FriendlyName", oSettings.OutlookCaption, RegistryValueKind.String);
          // LoadBehavior 3 makes Outlook load the add-in at start-up. The |vstolocal suffix on
          // Manifest tells the VSTO runtime to run the add-in from this folder rather than from
          // the ClickOnce cache.
          cuAddinkey.SetValue("LoadBehavior", 3, RegistryValueKind.DWord);
          cuAddinkey.SetValue("Manifest", ManifestPath + "|vstolocal", RegistryValueKind.String);
          cuAddinkey.Close();
        }
        catch (Exception e)
        {
          Context.LogMessage("RegisterOutlookAddin(" + arg_bAllUsers + "): " + e.Message);
        }


        try
        {
          // A value of 1 for the add-in under Office 15.0 Resiliency\DoNotDisableAddinList keeps
          // Outlook's resiliency checks from disabling the add-in.
          cuAddinRoot.CreateSubKey(@"Microsoft\Office\15.0\Outlook\").CreateSubKey("Resiliency").CreateSubKey("DoNotDisableAddinList").SetValue(AddInName, 1, RegistryValueKind.DWord);
        }
        catch (Exception e)
        {
          Context.LogMessage("RegisterOutlookAddin(" + arg_bAllUsers + "): " + e.Message);
        }

        // This is logged even when one of the writes above failed; those failures appear as
        // earlier log lines.
        Context.LogMessage("RegisterOutlookAddin(" + arg_bAllUsers + "): wrote to HKCU");
        cuAddinRoot.Close();
      }

      // remove old extensions
      try
      {
        // The legacy cleanup needs write access to HKLM. Without it, this first call throws and
        // the whole block is only logged.
        RegistryKey clsRoot = Registry.LocalMachine.CreateSubKey("SOFTWARE");
        if (Settings.Is64Bit && !IsOutlook64)
        {
          // On a 64-bit OS with 32-bit Outlook, the legacy entries live in the 32-bit view. If
          // Wow6432Node cannot be opened, clsRoot becomes null and the next call throws into the
          // catch.
          clsRoot = clsRoot.OpenSubKey("Wow6432Node", true);
        }
        // A missing legacy key is skipped, so the extension value cleanup below still runs.
        clsRoot.CreateSubKey(@"Microsoft\Office\Outlook\Addins").DeleteSubKeyTree("BrareMexCTI.OutlookAddin", false);
        RegistryKey extRoot = clsRoot.CreateSubKey(@"Microsoft\Exchange\Client\Extensions");
        // A missing value is skipped, so the values after it are still deleted.
        extRoot.SetValue("Outlook Setup Extension", "4.0;Outxxx.dll;7;000000000000000;0000000000;OutXXX");
        extRoot.DeleteValue("BrareMex™ Voice Client", false);
        extRoot.DeleteValue("BrareMex™ Faxoptionen", false);
        extRoot.DeleteValue("prirozaFAX Extensions", false);
        extRoot.DeleteValue("AdressErweiterung", false);
        Context.LogMessage("RegisterOutlookAddin(" + arg_bAllUsers + "): removed old extension keys");
      }
      catch (Exception e)
      {
        Context.LogMessage("RegisterOutlookAddin(" + arg_bAllUsers + "): " + e.Message);
      }

      try
      {
        RegistryKey cuAddinRoot = Registry.CurrentUser.CreateSubKey("Software");
        // Unlike the HKLM delete above, this overload throws when the key is missing. The catch
        // only logs it, and nothing runs after it.
        cuAddinRoot.CreateSubKey(@"Microsoft\Office\Outlook\Addins").DeleteSubKeyTree("BrareMexCTI.OutlookAddin");
        Context.LogMessage("RegisterOutlookAddin(" + arg_bAllUsers + "): removed old addin keys");
      }
      catch (Exception e)
      {
        Context.LogMessage("RegisterOutlookAddin(" + arg_bAllUsers + "): " + e.Message);
      }
    }

    /// <summary>
    /// Returns true only when VSTOInstaller.exe exists under CommonProgramFiles\Microsoft
    /// Shared\VSTO\9.0, runs, and exits with 0. Per-user mode, an unset variable and a missing
    /// executable all return false without starting anything.
    /// </summary>
    private bool VSTOInstallOutlookAddin(bool arg_bAllUsers)
    {
      Context.LogMessage("VSTOInstallOutlookAddin(" + arg_bAllUsers + "): start");

      if (!arg_bAllUsers)
      {
        return false;
      }

      String assemblyLocation = this.GetType().Assembly.Location;
      String ManifestPath = assemblyLocation.Substring(0, assemblyLocation.LastIndexOf(@"\")) + @"\oblaVan.vsto";
      Context.LogMessage("VSTOInstallOutlookAddin(" + arg_bAllUsers + "): ManifestPath = " + ManifestPath);

      String VstoInstallerPath = Environment.GetEnvironmentVariable("CommonProgramFiles");
      Context.LogMessage("VSTOInstallOutlookAddin(" + arg_bAllUsers + "): VstoInstallerPath = " + VstoInstallerPath);

      if (String.IsNullOrEmpty(VstoInstallerPath))
      {
        return false;
      }

      VstoInstallerPath = VstoInstallerPath + @"\Microsoft Shared\VSTO\9.0\VSTOInstaller.exe";
      Context.LogMessage("VSTOInstallOutlookAddin(" + arg_bAllUsers + "): VstoInstallerPath = " + VstoInstallerPath);

      if (!File.Exists(VstoInstallerPath))
      {
        return false;
      }

      Uri oManifestUri = new Uri(ManifestPath);
      String cmdLine = @"/Install file:///" + oManifestUri.AbsolutePath.Replace(@"\", @"/");
      // When the silent parameter is present, /Silent is placed before /Install.
      if (GetSilent())
      {
        cmdLine = @"/Silent " + cmdLine;
      }
      Context.LogMessage("VSTOInstallOutlookAddin(" + arg_bAllUsers + "): run " + VstoInstallerPath + " " + cmdLine);
      Process vstoInstaller = new Process()
      {
        StartInfo =
        {
          Arguments = cmdLine,
          FileName = VstoInstallerPath
        }
      };

      vstoInstaller.Start();
      // Blocks the installer until VSTOInstaller exits, so ExitCode can be read below.
      vstoInstaller.WaitForExit();

      return vstoInstaller.ExitCode == 0;
    }

    /// <summary>
    /// Mirrors RegisterOutlookAddin for the chosen scope but leaves the legacy keys alone.
    /// ManifestPath is only logged here.
    /// </summary>
    private void UnregisterOutlookAddin(bool arg_bAllUsers)
    {
      Context.LogMessage("UnregisterOutlookAddin(" + arg_bAllUsers + "): start");
      String AddInName = "oblaVan";

      String assemblyLocation = this.GetType().Assembly.Location;
      String ManifestPath = Path.Combine(Path.GetDirectoryName(assemblyLocation), "oblaVan.vsto");
      Context.LogMessage("UnregisterOutlookAddin(" + arg_bAllUsers + "): ManifestPath = " + ManifestPath);

      if (arg_bAllUsers)
      {
        try
        {
          DoFancyGlobalUnRegisterAddIn15(AddInName);
        }
        catch (Exception e)
        {
          Context.LogMessage("UnregisterOutlookAddin(" + arg_bAllUsers + "): " + e.Message);
        }
      }
      else
      {
        // This is outside any try, so a failure opening HKCU\Software reaches the caller.
        RegistryKey cuAddinRoot = Registry.CurrentUser.CreateSubKey("Software");

        // Manifest Key for Outlook
        try
        {
          RegistryKey cuAddinkey = cuAddinRoot.CreateSubKey(@"Microsoft\Office\Outlook\Addins");
          // DeleteSubKeyTree without the false flag throws when the add-in key is missing. The
          // catch logs it, and the resiliency cleanup still runs.
          cuAddinkey.DeleteSubKeyTree(AddInName);
          cuAddinkey.Close();
        }
        catch (Exception e)
        {
          Context.LogMessage("UnregisterOutlookAddin(" + arg_bAllUsers + "): " + e.Message);
        }

        try
        {
          // DeleteValue without the false flag throws if the value is absent; the failure is only
          // logged.
          cuAddinRoot.CreateSubKey(@"Microsoft\Office\15.0\Outlook\").CreateSubKey("Resiliency").CreateSubKey("DoNotDisableAddinList").DeleteValue(AddInName);
          Context.LogMessage("UnregisterOutlookAddin(" + arg_bAllUsers + "): removed from HKCU");
        }
        catch (Exception e)
        {
          Context.LogMessage("UnregisterOutlookAddin(" + arg_bAllUsers + "): " + e.Message);
        }
        cuAddinRoot.Close();
      }
    }

    /// <summary>
    /// Same steps and return rules as VSTOInstallOutlookAddin, but passes /Uninstall for the
    /// manifest.
    /// </summary>
    private bool VSTOUninstallOutlookAddin(bool arg_bAllUsers)
    {
      Context.LogMessage("VSTOUninstallOutlookAddin(" + arg_bAllUsers + "): start");

      if (!arg_bAllUsers)
      {
        return false;
      }

      String assemblyLocation = this.GetType().Assembly.Location;
      String ManifestPath = assemblyLocation.Substring(0, assemblyLocation.LastIndexOf(@"\")) + @"\oblaVan.vsto";
      Context.LogMessage("VSTOUninstallOutlookAddin(" + arg_bAllUsers + "): ManifestPath = " + ManifestPath);

      String VstoInstallerPath = Environment.GetEnvironmentVariable("CommonProgramFiles");
      Context.LogMessage("VSTOUninstallOutlookAddin(" + arg_bAllUsers + "): VstoInstallerPath = " + VstoInstallerPath);

      if (String.IsNullOrEmpty(VstoInstallerPath))
      {
        return false;
      }

      VstoInstallerPath = VstoInstallerPath + @"\Microsoft Shared\VSTO\9.0\VSTOInstaller.exe";
      Context.LogMessage("VSTOUninstallOutlookAddin(" + arg_bAllUsers + "): VstoInstallerPath = " + VstoInstallerPath);

      if (!File.Exists(VstoInstallerPath))
      {
        return false;
      }

      Uri oManifestUri = new Uri(ManifestPath);
      String cmdLine = @"/Uninstall file:///" + oManifestUri.AbsolutePath.Replace(@"\", @"/");
      if (GetSilent())
      {
        cmdLine = @"/Silent " + cmdLine;
      }
      Context.LogMessage("VSTOUninstallOutlookAddin(" + arg_bAllUsers + "): run " + VstoInstallerPath + " " + cmdLine);
      Process vstoInstaller = new Process()
      {
        StartInfo =
        {
          Arguments = cmdLine,
          FileName = VstoInstallerPath
        }
      };

      vstoInstaller.Start();
      vstoInstaller.WaitForExit();

      return vstoInstaller.ExitCode == 0;

    }

    /// <summary>
    /// A missing, empty or "0" allUsers parameter gives false. Any other text gives true, for
    /// example "1" or even "no".
    /// </summary>
    private Boolean GetAllUsers()
    {
      String strAllUsers = Context.Parameters["allUsers"];
      Boolean bAllUsers = true;
      if (String.IsNullOrEmpty(strAllUsers))
      {
        bAllUsers = false;
      }
      else if (strAllUsers.CompareTo("0") == 0)
      {
        bAllUsers = false;
      }
      return bAllUsers;
    }

    /// <summary>
    /// Only the presence of the key matters, so silent=0 still counts as silent.
    /// </summary>
    private Boolean GetSilent()
    {
      return Context.Parameters.ContainsKey("silent");
    }

    #region Registering and UnRegistering for Office 15

    /// <summary>
    /// A missing Count starts at 1. An existing value rises by one, for example 4 becomes 5, but
    /// int.MaxValue goes back to 1 instead of overflowing. A Count that is not a DWORD makes the
    /// cast throw.
    /// </summary>
    public void IncrementCounter(RegistryKey instructionKey)
    {
      int count = 1;
      object countVal = instructionKey.GetValue("Count");
      if (countVal != null)
      {
        if ((int)countVal != int.MaxValue)
        {
          count = (int)countVal + 1;
        }
      }
      Context.LogMessage("IncrementCounter(" + instructionKey + "): " + count);
      instructionKey.SetValue("Count", count);
    }

    /// <summary>
    /// Lowers Count by one, for example 5 to 4; a missing Count is written as 1.
    /// </summary>
    public void DecrementCounter(RegistryKey instructionKey)
    {
      int count = 1;
      object countVal = instructionKey.GetValue("Count");
      if (countVal != null)
      {
        if ((int)countVal != int.MaxValue)
        {
          count = (int)countVal - 1;
        }
      }
      instructionKey.SetValue("Count", count);
      Context.LogMessage("DecrementCounter(" + instructionKey + "): " + count);
    }

    /// <summary>
    /// Maps a name, ignoring case, to a registry path; unknown names throw InstallException.
    /// "usersettings" is relative to SOFTWARE or Wow6432Node because it is opened from that key.
    /// The other paths start with Software\ because they are placed under CREATE or DELETE to
    /// mirror paths in the user hive.
    /// </summary>
    private string GetApplicationPath(string applicationName)
    {
      switch (applicationName.ToLower())
      {
        case "runonce":
          return @"Software\Microsoft\Windows\CurrentVersion\RunOnce";
        case "usersettings":
          return @"Microsoft\Office\15.0\User Settings";
        case "excel":
          return @"Software\Microsoft\Office\Excel\Addins\";
        case "infopath":
          return @"Software\Microsoft\Office\InfoPath\Addins\";
        case "outlook":
          return @"Software\Microsoft\Office\Outlook\Addins\";
        case "outlookaddindonotdisable":
          return @"Software\Microsoft\Office\15.0\Outlook\Resiliency\DoNotDisableAddinList\";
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
          throw new InstallException(applicationName + " is not a supported application", null);
      }
    }

    /// <summary>
    /// Builds an instruction tree under User Settings\&lt;addInName&gt;. Its CREATE subkeys mirror
    /// the HKCU add-in key, a VSTO inclusion entry and the resiliency exemption. Office copies
    /// these into each user's hive at that user's next start. Most failures are logged and
    /// swallowed.
    /// </summary>
    public void DoFancyGlobalRegisterAddIn15(String addInName, String vstoPath, String dllPath)
    {
      Context.LogMessage("DoFancyGlobalRegisterAddIn15(" + addInName + "," + vstoPath + "," + dllPath + "): start");
      RegistryKey localMachineAppKey = null;
      RegistryKey instructionKey = null;
      RegistryKey addInKey = null;

      try
      {
        localMachineAppKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE", true);
        // Uses the same view choice as IsOutlook64. Each parent handle is closed once its child is
        // open, so only one handle per level stays open.
        if (Settings.Is64Bit && !IsOutlook64)
        {
          RegistryKey softwareKey = localMachineAppKey;
          localMachineAppKey = localMachineAppKey.OpenSubKey("Wow6432Node", true);
          softwareKey.Close();
        }
        RegistryKey viewKey = localMachineAppKey;
        // The result is null when Office 15 has no User Settings key, which selects the direct
        // HKLM fallback below.
        localMachineAppKey = localMachineAppKey.OpenSubKey(GetApplicationPath("usersettings"), true);
        viewKey.Close();
        if (localMachineAppKey != null)
        {
          instructionKey = localMachineAppKey.OpenSubKey(addInName, true);
          if (instructionKey == null)
          {
            instructionKey = localMachineAppKey.CreateSubKey(addInName);
          }
          else
          {
            try
            {
              // Removes a pending DELETE instruction left by an earlier uninstall so it cannot
              // undo this registration. ArgumentException means there was none.
              instructionKey.DeleteSubKeyTree("DELETE");
            }
            catch (ArgumentException)
            {
            }
          }
          // For example, the add-in name "oblaVan" gives
          // CREATE\Software\Microsoft\Office\Outlook\Addins\\oblaVan; the doubled backslash comes
          // from the trailing slash in the mapped path.
          string instKeyString = "CREATE" + "\\" + GetApplicationPath("outlook") + "\\" + addInName;
          addInKey = instructionKey.CreateSubKey(instKeyString);
          // Office replays the instructions for a user only when this Count differs from the one
          // recorded for that user, so it is raised on every registration.
          IncrementCounter(instructionKey);

          Settings oSettings = new Settings();
          addInKey.SetValue("Description", oSettings.OutlookCaption + " Addin in Outlook 15", RegistryValueKind.String);
          addInKey.SetValue("FriendlyName", oSettings.OutlookCaption, RegistryValueKind.String);
          addInKey.SetValue("LoadBehavior", 3, RegistryValueKind.DWord);
          addInKey.SetValue("Manifest", vstoPath + "|vstolocal", RegistryValueKind.String);

          addInKey.Close();

          // Each call names the inclusion entry with a new GUID, so repeated calls add separate
          // entries.
          instKeyString = "CREATE" + "\\" + GetApplicationPath("vsto") + "\\" + System.Guid.NewGuid().ToString();
          addInKey = instructionKey.CreateSubKey(instKeyString);
          addInKey.SetValue("Url", "file:///" + vstoPath.Replace("\\", "/"), RegistryValueKind.String);
          addInKey.SetValue("PublicKey", RSA_PublicKey, RegistryValueKind.String);
          addInKey.Close();

          // No name is appended here: the key is DoNotDisableAddinList itself, and the add-in's
          // value is set inside it.
          instKeyString = "CREATE" + "\\" + GetApplicationPath("outlookaddindonotdisable");
          addInKey = instructionKey.CreateSubKey(instKeyString);
          addInKey.SetValue(addInName, 1, RegistryValueKind.DWord);
        }
        else
        {
          // Fallback path: writes the machine-wide add-in key and a VSTO inclusion entry directly,
          // and each block logs its own failure.
          Context.LogMessage("DoFancyGlobalRegisterAddIn15(" + addInName + "): Internal error: Office 15 User Settings key does not exist. Trying HKLM/Outlook/Addin");
          try
          {
            RegistryKey clsRoot = null;
            clsRoot = Registry.LocalMachine.OpenSubKey(@"SOFTWARE", true);
            if (Settings.Is64Bit && !IsOutlook64)
            {
              clsRoot = clsRoot.OpenSubKey("Wow6432Node", true);
            }
            RegistryKey clsAddin = clsRoot.CreateSubKey(@"Microsoft\Office\Outlook\Addins");
            RegistryKey clsKey = clsAddin.CreateSubKey(addInName);

            Settings oSettings = new Settings();
            clsKey.SetValue("Description", oSettings.OutlookCaption + " Addin in Outlook 15", RegistryValueKind.String);
            clsKey.SetValue("FriendlyName", oSettings.OutlookCaption, RegistryValueKind.String);
            clsKey.SetValue("LoadBehavior", 3, RegistryValueKind.DWord);
            clsKey.SetValue("Manifest", vstoPath + "|vstolocal", RegistryValueKind.String);
            clsKey.Close();
            clsAddin.Close();
            clsRoot.Close();
            Context.LogMessage("DoFancyGlobalRegisterAddIn15(" + addInName + "): wrote to HKLM/Outlook/Addin");
          }
          catch (Exception ex)
          {
            Context.LogMessage("DoFancyGlobalRegisterAddIn15(" + addInName + "): " + ex.Message);
          }

          try
          {
            // This writes HKLM\SOFTWARE\Microsoft\VSTO\Security\Inclusion and ignores Wow6432Node.
            RegistryKey vstoKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE", true).CreateSubKey("Microsoft\\VSTO\\Security\\Inclusion").CreateSubKey(System.Guid.NewGuid().ToString());
            vstoKey.SetValue("Url", "file:///" + vstoPath.Replace("\\", "/"), RegistryValueKind.String);
            vstoKey.SetValue("PublicKey", RSA_PublicKey, RegistryValueKind.String);

            Context.LogMessage("DoFancyGlobalRegisterAddIn15(" + addInName + "): wrote to HKLM/Vsto");
          }
          catch (Exception ex)
          {
            Context.LogMessage("DoFancyGlobalRegisterAddIn15(" + addInName + "): " + ex.Message);
          }
        }
      }
      catch (Exception e)
      {
        Context.LogMessage("DoFancyGlobalRegisterAddIn15(" + addInName + "): " + e.Message);
      }
      finally
      {
        // addInKey holds only the last created key; the ones created earlier were already closed.
        if (addInKey != null)
        {
          addInKey.Close();
        }

        if (instructionKey != null)
        {
          instructionKey.Close();
        }

        if (localMachineAppKey != null)
        {
          localMachineAppKey.Close();
        }
      }
    }

    /// <summary>
    /// Replaces any CREATE instructions with a DELETE instruction for the add-in's HKCU key and
    /// raises Count so Office removes it per user. Afterwards it deletes the direct HKLM add-in key
    /// that the fallback path may have written.
    /// </summary>
    public void DoFancyGlobalUnRegisterAddIn15(String addInName)
    {
      Context.LogMessage("DoFancyGlobalUnRegisterAddIn15(" + addInName + "): start");
      RegistryKey localMachineAppKey = null;
      RegistryKey instructionKey = null;
      RegistryKey addInKey = null;

      try
      {
        localMachineAppKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE", true);
        if (Settings.Is64Bit && !IsOutlook64)
        {
          RegistryKey softwareKey = localMachineAppKey;
          localMachineAppKey = localMachineAppKey.OpenSubKey("Wow6432Node", true);
          softwareKey.Close();
        }
        RegistryKey viewKey = localMachineAppKey;
        localMachineAppKey = localMachineAppKey.OpenSubKey(GetApplicationPath("usersettings"), true);
        viewKey.Close();
        // When User Settings is missing, localMachineAppKey is null here and this call throws. The
        // catch logs it, and the HKLM removal after the finally block still runs.
        instructionKey = localMachineAppKey.OpenSubKey(addInName, true);

        if (instructionKey == null)
        {
          instructionKey = localMachineAppKey.CreateSubKey(addInName);
        }
        else
        {
          try
          {
            // Dropping CREATE keeps Office from adding the add-in for users who have not yet
            // received the earlier instruction.
            instructionKey.DeleteSubKeyTree("CREATE");
          }
          catch (ArgumentException)
          {
          }
        }

        string instKeyString = "DELETE" + "\\" + GetApplicationPath("outlook") + "\\" + addInName;
        addInKey = instructionKey.CreateSubKey(instKeyString);
        // Count is increased rather than decreased because Office replays the tree whenever Count
        // changes, and the tree now holds only DELETE.
        IncrementCounter(instructionKey);
      }
      catch (Exception e)
      {
        Context.LogMessage("DoFancyGlobalUnRegisterAddIn15(" + addInName + "): " + e.Message);
      }
      finally
      {
        if (addInKey != null)
        {
          addInKey.Close();
        }

        if (instructionKey != null)
        {
          instructionKey.Close();
        }

        if (localMachineAppKey != null)
        {
          localMachineAppKey.Close();
        }
      }

      try
      {
        RegistryKey clsRoot = null;
        clsRoot = Registry.LocalMachine.OpenSubKey(@"SOFTWARE", true);
        if (Settings.Is64Bit && !IsOutlook64)
        {
          clsRoot = clsRoot.OpenSubKey("Wow6432Node", true);
        }
        RegistryKey clsAddin = clsRoot.CreateSubKey(@"Microsoft\Office\Outlook\Addins");
        // DeleteSubKey throws when the key is missing or has subkeys; either case is only logged.
        clsAddin.DeleteSubKey(addInName);
        Context.LogMessage("DoFancyGlobalUnRegisterAddIn15(" + addInName + "): deleted from HKLM/Outlook/Addin");
      }
      catch (Exception e)
      {
        Context.LogMessage("DoFancyGlobalUnRegisterAddIn15(" + addInName + "): " + e.Message);
      }
    }

    #endregion
  }
}
