/*
 * Holds the add-in's process-wide state in static fields, together with the routines that build,
 * use and release it. InitGlobalStuff opens the log under MyWorkPath, repairs and loads the
 * settings, stores the Outlook session and starts a per-user named pipe server. DeInitGlobalStuff
 * undoes this and closes the log last. Text read from the pipe goes to a new thread, which parses
 * a semicolon protocol into recipients, attachments, subject and send time, then builds a mail
 * item and either sends or displays it. The other helpers run under an OutlookBackgroundWorker and
 * report numbers, contacts and address matches through ReportProgress. Most methods write to
 * g_log, so InitGlobalStuff has to run before them.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Pipes;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;
using NSpring.Logging;

namespace BrareMex.Client.OutlookAddin
{
    /// <summary>
    /// Static-only holder, so every field and method is shared by the Outlook UI thread, the pipe
    /// worker threads and the background workers that call in.
    /// </summary>
    class OMClientAddin_Globals
    {
        /// <summary>
        /// Outlook session stored by InitGlobalStuff. The pipe worker thread reads it to create
        /// mail items, FindNumbersInOutlookItem uses it as the root of the contact search, and
        /// DeInitGlobalStuff sets it to null. While it is null, pipe requests are logged and
        /// dropped.
        /// </summary>
        internal static NameSpace g_MapiSession = null;
        /// <summary>
        /// Settings window reference; in this class it is only closed and cleared, in
        /// DeInitGlobalStuff.
        /// </summary>
        internal static frmAddinSettings g_frmAddinSettings = null;
        /// <summary>
        /// Set to true for the whole run of FindNumbersInOutlookItem and reset in its finally
        /// block, so other code can read it to see whether a number scan is in progress.
        /// </summary>
        internal static bool g_bNoInspectorAttach = false;

        /// <summary>
        /// Created once by InitGlobalStuff and closed by DeInitGlobalStuff. Most methods here log
        /// through it without a null check, so it must exist before they run.
        /// </summary>
        internal static Logger g_log = null;
        /// <summary>
        /// Starts as a fresh Settings object. CheckValidUserSettings loads it on each
        /// InitGlobalStuff call and recreates it if it was set to null.
        /// </summary>
        internal static Settings g_Settings = new Settings();
        /// <summary>
        /// Created once in InitGlobalStuff and not cleared at shutdown.
        /// </summary>
        internal static Voxing g_vox = null;
        /// <summary>
        /// Form created once in InitGlobalStuff and closed in DeInitGlobalStuff; if creation fails
        /// it stays null.
        /// </summary>
        internal static frmDummy g_frmDummy = null;
        /// <summary>
        /// Named pipe server created once per process by InitGlobalStuff; its OnPipeRead event
        /// drives mail creation.
        /// </summary>
        internal static FaxPipeServer g_pipeFaxSender = null;

        /// <summary>
        /// Derives bitness from the pointer size of the running process: 4 bytes gives false, 8
        /// gives true, and any other size also gives false.
        /// </summary>
        internal static bool Is64Bit
        {
            get
            {
                if (Marshal.SizeOf(typeof(IntPtr)) == 4)
                {
                    return false;
                }
                else if (Marshal.SizeOf(typeof(IntPtr)) == 8)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Cache for MyWorkPath; once it is non-empty, the getter returns it without reading the
        /// environment or registry again.
        /// </summary>
        private static String g_sMyWorkPath = null;

        /// <summary>
        /// Work folder for logs and data. By default it is FFUMS below the local application data
        /// folder. A registry WorkPath value, read from the current user hive and then the machine
        /// hive, overrides that default.
        /// </summary>
        internal static String MyWorkPath
        {
            get
            {
                if (!String.IsNullOrEmpty(g_sMyWorkPath))
                    return g_sMyWorkPath;

                // LOCALAPPDATA is used only if it contains a drive colon. Otherwise the path is
                // rebuilt from HOMEDRIVE plus HOMEPATH, and sUserProfilePath is left holding only
                // HOMEDRIVE, which later serves as the base for a relative registry value.
                String sUserProfilePath = System.Environment.GetEnvironmentVariable("LOCALAPPDATA");
                if (!String.IsNullOrEmpty(sUserProfilePath))
                {
                    String userpath = null;
                    if (!sUserProfilePath.Contains(":"))
                    {
                        sUserProfilePath = System.Environment.GetEnvironmentVariable("HOMEDRIVE");
                        userpath = sUserProfilePath;
                        userpath += System.Environment.GetEnvironmentVariable("HOMEPATH");
                    }
                    else
                    {
                        userpath = sUserProfilePath;
                    }

                    userpath = Path.Combine(userpath, "FFUMS");

                    g_sMyWorkPath = userpath;
                }
                else
                {
                    // Without LOCALAPPDATA, the .NET special folder is used, and it also becomes
                    // the base for a relative registry value.
                    sUserProfilePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    g_sMyWorkPath = Path.Combine(sUserProfilePath, "FFUMS");
                }

                // The user hive wins; the machine hive is read only when the user value is
                // missing.
                Object oUserWorkPath = Microsoft.Win32.Registry.GetValue(@"HKEY_CURRENT_USER\Software\Priroza\fomclient", "WorkPath", null);
                if (oUserWorkPath == null)
                    oUserWorkPath = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\Priroza\fomclient", "WorkPath", null);

                if (oUserWorkPath != null)
                {
                    String sWorkPath = oUserWorkPath.ToString();
                    if (!String.IsNullOrEmpty(sWorkPath))
                    {
                        if (sWorkPath.Contains(":"))
                        {
                            g_sMyWorkPath = sWorkPath;
                        }
                        else if (sWorkPath.StartsWith("/") || sWorkPath.StartsWith("\\"))
                        {
                            g_sMyWorkPath = sUserProfilePath + sWorkPath;
                        }
                        else
                        {
                            g_sMyWorkPath = sUserProfilePath + "\\" + sWorkPath;
                        }
                    }
                }
                return g_sMyWorkPath;
            }
        }


        /// <summary>
        /// Loads the settings and reads LogLevel, so a corrupt user config throws here instead of
        /// later. On a ConfigurationException it deletes the file named by the inner exception,
        /// copies the assembly's own .config in its place when one exists, reloads and reads again.
        /// If that second read also fails with a ConfigurationException carrying an inner
        /// exception, the file is deleted again and the whole process is killed. g_log must be set
        /// before this runs, since both catch paths log through it.
        /// </summary>
        internal static void CheckValidUserSettings()
        {
            try
            {
                if (g_Settings == null)
                    g_Settings = new Settings();
                g_Settings.Load();
                // The value is discarded; the read alone forces the parse and raises any
                // exception.
                g_Settings.LogLevel.ToString();
            }
            catch (ConfigurationException ex)
            {
                g_log.Log(Level.Exception, "OmClientAddin CheckValidUserSettings:\n" + ex.Message + "\n" + ex.InnerException + "\n" + ex.StackTrace + "\n" + ex.Source);

                try
                {
                    if (ex.InnerException != null)
                    {
                        // The inner exception's Filename names the user config file that failed to
                        // parse. That file is deleted and then overwritten from the assembly
                        // config.
                        String sUserConfigPath = ((ConfigurationException)ex.InnerException).Filename;
                        File.Delete(sUserConfigPath);

                        String sExePath = Assembly.GetExecutingAssembly().CodeBase;
                        if (sExePath.Contains(@"/"))
                        {
                            if (sExePath.StartsWith("file:///"))
                                sExePath = sExePath.Substring(8);

                            String sExeConfigPath = sExePath + ".config";                     //EXE-config-Datei
                            FileInfo fiExeConfigPath = new FileInfo(sExeConfigPath);
                            if (fiExeConfigPath.Exists)
                            {
                                File.Copy(sExeConfigPath, sUserConfigPath, true);
                            }
                        }
                        else if (sExePath.Contains(@"\"))
                        {
                            String sExeConfigPath = sExePath + ".config";                     //EXE-config-Datei
                            if (File.Exists(sExeConfigPath))
                            {
                                File.Copy(sExeConfigPath, sUserConfigPath, true);
                            }
                        }
                    }

                    // After the file swap, the settings are reloaded and LogLevel is read again to
                    // check that the replacement parses.
                    Settings.Default.Reload();
                    g_Settings.LogLevel.ToString();
                }
                catch (ConfigurationException ex2)
                {
                    // A repeated parse failure deletes the file again and ends the running
                    // process, so the next start begins without that file.
                    if (ex2.InnerException != null)
                    {
                        String sConfigPath = ((ConfigurationException)ex2.InnerException).Filename;
                        File.Delete(sConfigPath);

                        //... einmal korrumpiert => komplette FETs-Insel ist unbrauchbar => alten KomplettProzess töten ...
                        Process.GetCurrentProcess().Kill();
                    }
                }
                catch (System.Exception ex2)
                {
                    g_log.Log(Level.Exception, "OmClientAddin CheckValidUserSettings:\n" + ex2.Message + "\n" + ex2.InnerException + "\n" + ex2.StackTrace + "\n" + ex2.Source);
                }
            }
        }

        /// <summary>
        /// May be called more than once. The logger, pipe server, dummy window and Voxing object
        /// are created only while their fields are null. Settings are reloaded, the log level is
        /// reapplied and the session is replaced on every call. A null application leaves
        /// g_MapiSession as it was.
        /// </summary>
        internal static void InitGlobalStuff(Microsoft.Office.Interop.Outlook.Application arg_application)
        {
            // The logger comes first because CheckValidUserSettings and every later step write to
            // it.
            if (g_log == null)
            {
                g_log = Logger.CreateFileLogger(MyWorkPath + @"\Clientoutl\log\Clientoutl.{weekday}.log", @"{timestamp}: ({threadid}) {levelname}: {message}" + "\r");
                g_log.IsExceptionAutoFlushEnabled = true;
                g_log.AutoFlushInterval = 1;
                g_log.IsContextEnabled = true;
                g_log.Open();

                g_log.Log(Level.Info, "\n---Start !!!---");
                System.Reflection.Assembly myAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                String sPath = myAssembly.CodeBase;
                g_log.Log(Level.Info, String.Format("Path:'{0}'", sPath));

                g_log.Log(Level.Info, String.Format("Version:'{0}'", myAssembly.GetName().Version.ToString()));

                try
                {
                    // CodeBase is a URI, so LocalPath turns it into a file path for
                    // FileVersionInfo. Any failure here only loses the file version line in the
                    // log.
                    FileVersionInfo version = FileVersionInfo.GetVersionInfo(new Uri(sPath).LocalPath);
                    g_log.Log(Level.Info, String.Format("FileVersion: '{0}'", version.FileVersion));
                }
                catch
                {
                }
            }
            g_log.Log(Level.Info, "Read Settings");
            // Settings are loaded before the level is applied, so the configured LogLevel replaces
            // whatever level the logger opened with.
            CheckValidUserSettings();
            g_log.Level = Level.GetLevel(g_Settings.LogLevel);

            if (arg_application != null)
                OMClientAddin_Globals.g_MapiSession = arg_application.Session; // das selbe Session-Objekt für alle

            if (g_pipeFaxSender == null)
            {
                // The pipe name carries the Windows user name, e.g. FaxOutlAddinPipeServer_u1 for
                // user u1, so each user session gets its own pipe.
                String sPipeName = String.Format("{0}_{1}", "FaxOutlAddinPipeServer", Environment.UserName);

                g_log.Log(Level.Info, String.Format("Create FaxPipeServer({0})", sPipeName));
                g_pipeFaxSender = new FaxPipeServer(sPipeName);
                // DeInitGlobalStuff removes both handlers again; only OnPipeRead does any work.
                g_pipeFaxSender.OnConnect += new FaxPipeServer.OnConnectDelegate(pipeFaxSender_OnConnect);
                g_pipeFaxSender.OnPipeRead += new FaxPipeServer.OnPipeReadDelegate(pipeFaxSender_OnPipeRead);
            }

            try
            {
                if (g_frmDummy == null)
                {
                    g_log.Log(Level.Info, "Create Dummy window");
                    // If building the dummy window fails, the error is logged and start-up
                    // continues without it.
                    g_frmDummy = new frmDummy();
                }
            }
            catch (System.Exception e)
            {
                g_log.Log(Level.Exception, String.Format("Create Dummy window failed: {0}", e.Message));
            }

            if (g_vox == null)
            {
                g_log.Log(Level.Info, "Init Voxing");
                g_vox = new Voxing();

                g_log.Log(Level.Info, "Cleanup TempVox Directory");
                // The TempVox cleanup runs here only when the Voxing object is first created, and
                // again at shutdown.
                Voxing.CleanupTempVox();
            }

        }

        /// <summary>
        /// Called by the pipe server after a read. The parsing and mail work move to a new thread,
        /// and the client gets an immediate ThreadOK reply. The reply only confirms that the thread
        /// was started, not that a mail was created or sent.
        /// </summary>
        private static void pipeFaxSender_OnPipeRead(object sender, NamedPipeServerStream arg_connectedpipe, String arg_readtext)
        {
            try
            {
                //Neuer Thread mit Logging-Datei und Socket abschließen
                Thread workerThread = new Thread(ThreadSafe_PipeFaxSender_OnPipeRead);
                // The raw text is passed as the thread's object parameter. The thread stays a
                // foreground thread, the default, so a running mail job keeps the process alive
                // until it ends.
                workerThread.Start(arg_readtext);

                //Senden eines kurzen Rückgabewertes, da der Thread asynchron abgeschlossen wird (Return-Rückgabe-Werte nicht möglich, da Thread!)
                if (arg_connectedpipe != null)
                {
                    String sretVal = "ThreadOK";
                    // The reply is encoded as UTF-16 when the server's m_bUnicodeEncoding flag is
                    // set, otherwise in the system default code page. The byte count uses the same
                    // encoding, so the written length matches the buffer.
                    if (arg_connectedpipe.CanWrite)
                        arg_connectedpipe.Write((sender as FaxPipeServer).m_bUnicodeEncoding ? Encoding.Unicode.GetBytes(sretVal) : Encoding.Default.GetBytes(sretVal), 0, (sender as FaxPipeServer).m_bUnicodeEncoding ? Encoding.Unicode.GetByteCount(sretVal) : Encoding.Default.GetByteCount(sretVal));
                }
            }
            catch (System.Exception e)
            {
                g_log.Log(Level.Exception, "pipeClientSender_OnPipeRead - error while answering pipe:\n" + e.Message + "\n" + e.Source);
            }
        }

        internal delegate void ThreadSafePipeReadDelegate(String readtext);
        private static void ThreadSafe_PipeFaxSender_OnPipeRead(object arg_readtext)
        {
            try
            {
                g_log.Log(Level.Info, String.Format("pipeClientSender_OnPipeRead({0})", arg_readtext != null ? arg_readtext.ToString() : ""));

                // Empty text ends the job without creating a mail.
                if (String.IsNullOrEmpty(arg_readtext.ToString()))
                {
                    return;
                }

                // Because of the split on ';', no field, including the subject or a path, can
                // contain a semicolon of its own.
                String[] sParams = arg_readtext.ToString().Split(';');

                StringCollection scAttachments = new StringCollection();
                StringCollection scRecipients = new StringCollection();
                StringCollection scRecipientNames = new StringCollection();

                String sSender = null;
                String sSubject = String.Empty;
                // DateTime.MinValue means no scheduled send time; it also stays at that value when
                // the @@DATETIME@@ field fails to parse.
                DateTime dtSendTime = DateTime.MinValue;
                Boolean bPreview = false;

                try
                {
                    for (Int32 i = 0; i < sParams.Length; i++)
                    {
                        String sVar = sParams[i];
                        if (!String.IsNullOrEmpty(sVar))
                        {
                            // Only the first field may be a count. For 2;a.pdf;b.pdf;... the inner
                            // loop adds fields 1 and 2 as attachments and leaves i at 3; i-- makes
                            // it 2, so the outer i++ resumes at field 3. Attachment fields are
                            // taken as they are, without marker checks, and a count of 0 adds
                            // nothing. A non-numeric first field goes through the marker checks
                            // like any other field.
                            if (i == 0)
                            {
                                Int32 iLines;
                                if (Int32.TryParse(sVar, out iLines))
                                {
                                    i = 1;
                                    for (; i < iLines + 1; i++)
                                    {
                                        scAttachments.Add(sParams[i]);
                                    }
                                    i--;
                                }
                            }

                            // A @@MAILNAME@@ field directly after an address is consumed as that
                            // address's name. Otherwise an empty name is stored, so scRecipients
                            // and scRecipientNames keep the same length and share indexes.
                            if (sVar.StartsWith("@@MAILADDRESS@@"))
                            {
                                scRecipients.Add(sVar.Substring("@@MAILADDRESS@@".Length));
                                if (i + 1 < sParams.Length && sParams[i + 1].StartsWith("@@MAILNAME@@"))
                                {
                                    scRecipientNames.Add(sParams[i + 1].Substring("@@MAILNAME@@".Length));
                                    i++;
                                }
                                else
                                {
                                    scRecipientNames.Add("");
                                }
                            }
                            else if (sVar.StartsWith("@@MAILSENT@@"))
                                sSender = sVar.Substring("@@MAILSENT@@".Length);
                            else if (sVar.StartsWith("@@SUBJECT@@"))
                                sSubject += sVar.Substring("@@SUBJECT@@".Length);
                            else if (sVar.StartsWith("@@PREVIEW@@"))
                            {
                                // Boolean.TryParse accepts true or false in any letter case; any
                                // other text leaves preview off.
                                if (!Boolean.TryParse(sVar.Substring("@@PREVIEW@@".Length), out bPreview))
                                    bPreview = sVar.Substring("@@PREVIEW@@".Length).Equals("TRUE");
                            }
                            else if (sVar.StartsWith("@@DATETIME@@"))
                            {
                                // Only the exact form yyyy-MM-dd HH:mm, parsed with the invariant
                                // culture, is accepted. A failed parse resets dtSendTime to
                                // DateTime.MinValue.
                                DateTime.TryParseExact(sVar.Substring("@@DATETIME@@".Length), "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out dtSendTime);
                            }
                        }
                    }
                }
                catch (System.Exception e)
                {
                    g_log.Log(Level.Exception, "pipeClientSender_OnPipeRead - error while parsing params\n" + e.Message + "\n" + e.Source);
                    return;
                }

                if (g_MapiSession != null)
                {
                    g_log.Log(Level.Info, String.Format("pipeClientSender_OnPipeRead - prepare eMail: AttachmentCount={0} ReceiverCount={1} ReceiverNameCount={2} SenderName={3} Subject={4}", scAttachments.Count, scRecipients.Count, scRecipientNames.Count, sSender, sSubject));

                    MailItem eMail = null;
                    try
                    {
                        // A null result from the cast ends the job, as does any exception in this
                        // block.
                        eMail = g_MapiSession.Application.CreateItem(OlItemType.olMailItem) as MailItem;
                        if (eMail == null)
                        {
                            g_log.Log(Level.Exception, String.Format("pipeClientSender_OnPipeRead - can't create mail item"));
                            return;
                        }

                        // set subject
                        eMail.Subject = sSubject;

                        // A scheduled time is stored only when it lies in the future, as text in
                        // the form HH:mm dd.MM.yyyy. It goes into the FSendTime user property,
                        // reused if it already exists, and also into a named MAPI string property
                        // through PropertyAccessor.
                        if (dtSendTime > DateTime.Now)
                        {
                            // set sendtime in future
                            UserProperty scheduledate = eMail.UserProperties.Find("FSendTime", true);
                            if (scheduledate != null)
                            {
                                scheduledate.Value = dtSendTime.ToString("HH:mm dd.MM.yyyy");
                                eMail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FSendTime", dtSendTime.ToString("HH:mm dd.MM.yyyy"));
                            }
                            else
                            {
                                // The user property is added with AddToFolderFields false, so the
                                // folder gets no matching field.
                                scheduledate = eMail.UserProperties.Add("FSendTime", OlUserPropertyType.olText, false, Type.Missing);
                                scheduledate.Value = dtSendTime.ToString("HH:mm dd.MM.yyyy");
                                eMail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FSendTime", dtSendTime.ToString("HH:mm dd.MM.yyyy"));
                            }
                        }
                    }
                    catch (System.Exception e)
                    {
                        g_log.Log(Level.Exception, "pipeClientSender_OnPipeRead - error while creating mailitem\n" + e.Message + "\n" + e.Source);
                        return;
                    }

                    try
                    {
                        // Adding Recipients
                        StringBuilder sbTempRecipients = new StringBuilder();
                        // Named path: recipients and names are walked together by index, and each
                        // entry is written as a display name followed by its address or number.
                        // The parser pairs every address with a name, possibly empty, so both
                        // lists have the same count here.
                        if (scRecipients.Count > 0 && scRecipientNames.Count > 0)
                        {
                            for (Int32 i = 0; i < scRecipients.Count; i++)
                            {
                                if (sbTempRecipients.Length > 0)
                                    sbTempRecipients.Append(";");

                                // The number is the text after the first colon, or the whole entry
                                // when there is no colon; FAX:H0123 gives H0123.
                                String sRecipientNumber = scRecipients[i].Substring(scRecipients[i].IndexOf(":") + 1);
                                // For entries that do not start with @, a first character of H, M
                                // or L in either case is a priority flag and is cut off. H sets
                                // high importance, L sets low, and M leaves importance as it is.
                                // Importance belongs to the whole mail, so the last flagged
                                // recipient decides it; H0123 becomes 0123 with high importance.
                                if (!scRecipients[i].StartsWith("@") && !String.IsNullOrWhiteSpace(sRecipientNumber))
                                {
                                    switch (sRecipientNumber.Substring(0, 1))
                                    {
                                        case "H":
                                        case "h":
                                            sRecipientNumber = sRecipientNumber.Substring(1);
                                            eMail.Importance = OlImportance.olImportanceHigh;
                                            break;

                                        case "M":
                                        case "m":
                                            sRecipientNumber = sRecipientNumber.Substring(1);
                                            /* Normal => kein Flag bzw Importance == mittel */
                                            break;

                                        case "L":
                                        case "l":
                                            eMail.Importance = OlImportance.olImportanceLow;
                                            sRecipientNumber = sRecipientNumber.Substring(1);
                                            break;

                                    }
                                }

                                // A non-empty name selects forms that combine name and address;
                                // with an empty name, only the address or bracketed number is
                                // written.
                                if (!String.IsNullOrEmpty(scRecipientNames[i]))
                                {
                                    Regex regexNotDigitOrPlus = new Regex(@"[^\d\+]");
                                    // Fax entries with a configured prefix or postfix become an
                                    // address. A name containing <...> is wrapped whole; otherwise
                                    // the number, stripped to digits and plus signs, is wrapped.
                                    // With prefix fax= and no postfix, Bob and 0123-45 give
                                    // fax=012345, written as Bob<number> without a space. A result
                                    // containing @ is written as Bob <result> instead.
                                    if (scRecipients[i].StartsWith("FAX:"))
                                    {
                                        if (!String.IsNullOrEmpty(g_Settings.AddrExtFaxPrefix) || !String.IsNullOrEmpty(g_Settings.AddrExtFaxPostfix))
                                        {
                                            if (scRecipientNames[i].Contains("<") && scRecipientNames[i].Contains(">") && scRecipientNames[i].IndexOf("<") < scRecipientNames[i].IndexOf(">"))
                                            {
                                                sRecipientNumber = g_Settings.AddrExtFaxPrefix + scRecipientNames[i] + g_Settings.AddrExtFaxPostfix;
                                            }
                                            else if (!String.IsNullOrWhiteSpace(sRecipientNumber))
                                            {
                                                sRecipientNumber = g_Settings.AddrExtFaxPrefix + regexNotDigitOrPlus.Replace(sRecipientNumber, "") + g_Settings.AddrExtFaxPostfix;
                                            }

                                            if (sRecipientNumber.Contains("@"))
                                            {
                                                sbTempRecipients.AppendFormat("{0} <{1}>", scRecipientNames[i], sRecipientNumber);
                                            }
                                            else if (!String.IsNullOrWhiteSpace(sRecipientNumber))
                                            {
                                                sbTempRecipients.AppendFormat("{0}{1}", scRecipientNames[i], sRecipientNumber);
                                            }
                                        }
                                        else
                                        {
                                            if (!String.IsNullOrWhiteSpace(sRecipientNumber))
                                            {
                                                sbTempRecipients.AppendFormat("{0}[{1}]", scRecipientNames[i], sRecipientNumber);
                                            }
                                        }
                                    }
                                    else if (scRecipients[i].StartsWith("SMS:"))
                                    {
                                        if (!String.IsNullOrEmpty(g_Settings.AddrExtSmsPrefix) || !String.IsNullOrEmpty(g_Settings.AddrExtSmsPostfix))
                                        {
                                            if (scRecipientNames[i].Contains("<") && scRecipientNames[i].Contains(">") && scRecipientNames[i].IndexOf("<") < scRecipientNames[i].IndexOf(">"))
                                            {
                                                sRecipientNumber = g_Settings.AddrExtSmsPrefix + scRecipientNames[i] + g_Settings.AddrExtSmsPostfix;
                                            }
                                            else if (!String.IsNullOrWhiteSpace(sRecipientNumber))
                                            {
                                                sRecipientNumber = g_Settings.AddrExtSmsPrefix + regexNotDigitOrPlus.Replace(sRecipientNumber, "") + g_Settings.AddrExtSmsPostfix;
                                            }

                                            if (sRecipientNumber.Contains("@"))
                                            {
                                                sbTempRecipients.AppendFormat("{0} <{1}>", scRecipientNames[i], sRecipientNumber);
                                            }
                                            else if (!String.IsNullOrWhiteSpace(sRecipientNumber))
                                            {
                                                sbTempRecipients.AppendFormat("{0}{1}", scRecipientNames[i], sRecipientNumber);
                                            }
                                        }
                                        else
                                        {
                                            if (!String.IsNullOrWhiteSpace(sRecipientNumber))
                                            {
                                                sbTempRecipients.AppendFormat("{0}[{1}]", scRecipientNames[i], sRecipientNumber);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Other typed entries such as TEL:0123 lose any leading @
                                        // from the number, are wrapped in square brackets and
                                        // written as Bob <[0123]>. An entry without a colon is
                                        // written unchanged as Bob <entry>.
                                        if (scRecipients[i].Contains(":") && !String.IsNullOrWhiteSpace(sRecipientNumber))
                                        {
                                            while (sRecipientNumber.StartsWith("@"))
                                                sRecipientNumber = sRecipientNumber.Substring(1);
                                            if (!sRecipientNumber.StartsWith("["))
                                                sRecipientNumber = "[" + sRecipientNumber;
                                            if (!sRecipientNumber.EndsWith("]"))
                                                sRecipientNumber += "]";
                                            if (!String.IsNullOrWhiteSpace(sRecipientNumber))
                                            {
                                                sbTempRecipients.AppendFormat("{0} <{1}>", scRecipientNames[i], sRecipientNumber);
                                            }
                                        }
                                        else if (!String.IsNullOrWhiteSpace(sRecipientNumber))
                                        {
                                            sbTempRecipients.AppendFormat("{0} <{1}>", scRecipientNames[i], sRecipientNumber);
                                        }
                                    }
                                }
                                else
                                {
                                    // Without a name, fax and SMS numbers are either wrapped in
                                    // the configured prefix and postfix, here without digit
                                    // stripping, or put in square brackets; FAX:0123-45 with no
                                    // settings gives [0123-45].
                                    if (scRecipients[i].StartsWith("FAX:"))
                                    {
                                        if ((!String.IsNullOrEmpty(g_Settings.AddrExtFaxPrefix) || !String.IsNullOrEmpty(g_Settings.AddrExtFaxPostfix)) && !String.IsNullOrWhiteSpace(sRecipientNumber))
                                        {
                                            sRecipientNumber = g_Settings.AddrExtFaxPrefix + sRecipientNumber + g_Settings.AddrExtFaxPostfix;
                                            sbTempRecipients.AppendFormat("{0}", sRecipientNumber);
                                        }
                                        else if (!String.IsNullOrWhiteSpace(sRecipientNumber))
                                        {
                                            sbTempRecipients.AppendFormat("[{0}]", sRecipientNumber);
                                        }
                                    }
                                    else if (scRecipients[i].StartsWith("SMS:"))
                                    {
                                        if ((!String.IsNullOrEmpty(g_Settings.AddrExtSmsPrefix) || !String.IsNullOrEmpty(g_Settings.AddrExtSmsPostfix)) && !String.IsNullOrWhiteSpace(sRecipientNumber))
                                        {
                                            sRecipientNumber = g_Settings.AddrExtSmsPrefix + sRecipientNumber + g_Settings.AddrExtSmsPostfix;
                                            sbTempRecipients.AppendFormat("{0}", sRecipientNumber);
                                        }
                                        else if (!String.IsNullOrWhiteSpace(sRecipientNumber))
                                        {
                                            sbTempRecipients.AppendFormat("[{0}]", sRecipientNumber);
                                        }
                                    }
                                    else if (scRecipients[i].Contains(":") && !String.IsNullOrWhiteSpace(sRecipientNumber))
                                    {
                                        while (sRecipientNumber.StartsWith("@"))
                                            sRecipientNumber = sRecipientNumber.Substring(1);
                                        if (!sRecipientNumber.StartsWith("["))
                                            sRecipientNumber = "[" + sRecipientNumber;
                                        if (!sRecipientNumber.EndsWith("]"))
                                            sRecipientNumber += "]";
                                        if (!String.IsNullOrWhiteSpace(sRecipientNumber))
                                        {
                                            sbTempRecipients.AppendFormat("{0}", sRecipientNumber);
                                        }
                                    }
                                    else if (!String.IsNullOrWhiteSpace(sRecipientNumber))
                                    {
                                        sbTempRecipients.Append(sRecipientNumber);
                                    }
                                }
                            }
                        }
                        else if (scRecipients.Count > 0)
                        {
                            foreach (String sVar in scRecipients)
                            {
                                String sRecipientNumber = sVar.Substring(sVar.IndexOf(":") + 1);
                                if (!sVar.StartsWith("@") && !String.IsNullOrWhiteSpace(sRecipientNumber))
                                {
                                    switch (sRecipientNumber.Substring(0, 1))
                                    {
                                        case "H":
                                        case "h":
                                            sRecipientNumber = sRecipientNumber.Substring(1);
                                            eMail.Importance = OlImportance.olImportanceHigh;
                                            break;

                                        case "M":
                                        case "m":
                                            sRecipientNumber = sRecipientNumber.Substring(1);
                                            /* Normal => kein Flag bzw Importance == mittel */
                                            break;

                                        case "L":
                                        case "l":
                                            sRecipientNumber = sRecipientNumber.Substring(1);
                                            eMail.Importance = OlImportance.olImportanceLow;
                                            break;
                                    }
                                }

                                // The separator is written whenever the builder already holds
                                // text, before this entry adds its own part.
                                if (sbTempRecipients.Length > 0)
                                    sbTempRecipients.Append(";");
                                if (sVar.StartsWith("FAX:") && !String.IsNullOrWhiteSpace(sRecipientNumber))
                                {
                                    if (!String.IsNullOrEmpty(g_Settings.AddrExtFaxPrefix) || !String.IsNullOrEmpty(g_Settings.AddrExtFaxPostfix))
                                    {
                                        sRecipientNumber = g_Settings.AddrExtFaxPrefix + sRecipientNumber + g_Settings.AddrExtFaxPostfix;
                                        sbTempRecipients.AppendFormat("{0}", sRecipientNumber);
                                    }
                                    else
                                    {
                                        sbTempRecipients.AppendFormat("[{0}]", sRecipientNumber);
                                    }
                                }
                                else if (sVar.StartsWith("SMS:") && !String.IsNullOrWhiteSpace(sRecipientNumber))
                                {
                                    if (!String.IsNullOrEmpty(g_Settings.AddrExtSmsPrefix) || !String.IsNullOrEmpty(g_Settings.AddrExtSmsPostfix))
                                    {
                                        sRecipientNumber = g_Settings.AddrExtSmsPrefix + sRecipientNumber + g_Settings.AddrExtSmsPostfix;
                                        sbTempRecipients.AppendFormat("{0}", sRecipientNumber);
                                    }
                                    else
                                    {
                                        sbTempRecipients.AppendFormat("[{0}]", sRecipientNumber);
                                    }
                                }
                                else if (sVar.Contains(":") && !String.IsNullOrWhiteSpace(sRecipientNumber))
                                {
                                    while (sRecipientNumber.StartsWith("@"))
                                        sRecipientNumber = sRecipientNumber.Substring(1);
                                    if (!sRecipientNumber.StartsWith("["))
                                        sRecipientNumber = "[" + sRecipientNumber;
                                    if (!sRecipientNumber.EndsWith("]"))
                                        sRecipientNumber += "]";
                                    if (!String.IsNullOrWhiteSpace(sRecipientNumber))
                                    {
                                        sbTempRecipients.AppendFormat("{0}", sRecipientNumber);
                                    }
                                }
                                else if (!String.IsNullOrWhiteSpace(sRecipientNumber))
                                {
                                    sbTempRecipients.Append(sRecipientNumber);
                                }
                            }
                        }
                        // The whole semicolon-joined list goes into To as one string; the names
                        // are resolved later, in ResolveAll before a send.
                        eMail.To = sbTempRecipients.ToString();
                    }
                    catch (System.Exception e)
                    {
                        g_log.Log(Level.Exception, "pipeClientSender_OnPipeRead - error while adding recipients to mailitem\n" + e.Message + "\n" + e.Source);
                        return;
                    }

                    try
                    {
                        // Attaching Files
                        for (Int32 i = 0; i < scAttachments.Count; i++)
                        {
                            // A sibling file with the .mailsync suffix takes precedence over the
                            // named path: it is copied into FaxPipeServer.TempFaxPath under the
                            // attachment's name and then deleted. Without it, the named file
                            // itself must exist and is copied the same way.
                            FileInfo fiOrigFile = new FileInfo(scAttachments[i] + ".mailsync");
                            FileInfo fiAttachment = new FileInfo(scAttachments[i]);
                            if (fiOrigFile.Exists)
                            {
                                try
                                {
                                    fiAttachment = fiOrigFile.CopyTo(Path.Combine(FaxPipeServer.TempFaxPath, fiAttachment.Name), true);
                                }
                                catch (IOException e)
                                {
                                    g_log.Log(Level.Exception, "pipeClientSender_OnPipeRead - attachment file " + fiOrigFile.FullName + " could not be copied to " + Path.Combine(FaxPipeServer.TempFaxPath, fiAttachment.Name), " because: " + e.Message);
                                    fiAttachment = fiOrigFile.CopyTo(Path.Combine(FaxPipeServer.TempFaxPath, Guid.NewGuid().ToString("N").Substring(18, 8) + fiAttachment.Extension), true);
                                }
                                catch (UnauthorizedAccessException e)
                                {
                                    g_log.Log(Level.Exception, "pipeClientSender_OnPipeRead - attachment file " + fiOrigFile.FullName + " could not be copied to " + Path.Combine(FaxPipeServer.TempFaxPath, fiAttachment.Name), " because: " + e.Message);
                                    fiAttachment = fiOrigFile.CopyTo(Path.Combine(FaxPipeServer.TempFaxPath, Guid.NewGuid().ToString("N").Substring(18, 8) + fiAttachment.Extension), true);
                                }
                                // The .mailsync file is deleted whether the copy went under the
                                // original or a random name; the original path is deleted later,
                                // after attaching.
                                File.Delete(scAttachments[i] + ".mailsync");
                            }
                            else
                            {
                                // With no .mailsync file, a missing source is logged and only that
                                // attachment is skipped; the loop goes on.
                                if (!fiAttachment.Exists)
                                {
                                    g_log.Log(Level.Exception, "pipeClientSender_OnPipeRead - attachment file " + fiAttachment.FullName + " does not exist. can't create attachment item");
                                    continue;
                                }

                                try
                                {
                                    fiAttachment = fiAttachment.CopyTo(Path.Combine(FaxPipeServer.TempFaxPath, fiAttachment.Name), true);
                                }
                                catch (IOException e)
                                {
                                    g_log.Log(Level.Exception, "pipeClientSender_OnPipeRead - attachment file " + fiAttachment.FullName + " could not be copied to " + Path.Combine(FaxPipeServer.TempFaxPath, fiAttachment.Name), " because: " + e.Message);
                                    fiAttachment = fiAttachment.CopyTo(Path.Combine(FaxPipeServer.TempFaxPath, Guid.NewGuid().ToString("N").Substring(4, 8) + fiAttachment.Extension), true);
                                }
                                catch (UnauthorizedAccessException e)
                                {
                                    g_log.Log(Level.Exception, "pipeClientSender_OnPipeRead - attachment file " + fiAttachment.FullName + " could not be copied to " + Path.Combine(FaxPipeServer.TempFaxPath, fiAttachment.Name), " because: " + e.Message);
                                    fiAttachment = fiAttachment.CopyTo(Path.Combine(FaxPipeServer.TempFaxPath, Guid.NewGuid().ToString("N").Substring(4, 8) + fiAttachment.Extension), true);
                                }
                            }

                            // The copy in the temp folder, not the source path, is what gets
                            // attached, so it must exist here.
                            if (!fiAttachment.Exists)
                            {
                                g_log.Log(Level.Exception, "pipeClientSender_OnPipeRead - attachment file " + fiAttachment.FullName + " does not exist. can't create attachment item");
                                continue;
                            }

                            // The copy is attached by value at position 1, with its file name as
                            // display name. The source path is deleted only after Add returns an
                            // attachment, so a failed add leaves the input file in place.
                            if (eMail.Attachments.Add(fiAttachment.FullName, OlAttachmentType.olByValue, 1, fiAttachment.Name) == null)
                            {
                                g_log.Log(Level.Exception, "pipeClientSender_OnPipeRead - can't create attachment item");
                                continue;
                            }
                            File.Delete(scAttachments[i]);
                        }
                    }
                    catch (System.Exception e)
                    {
                        g_log.Log(Level.Exception, "pipeClientSender_OnPipeRead - error while attaching files to mail:\n" + e.Message + "\n" + e.Source);
                    }

                    try
                    {
                        // open mailitem
                        if (!String.IsNullOrEmpty(eMail.To) && eMail.Attachments.Count > 0)
                        {
                            // The cast to _MailItem selects the Send method, since MailItem also
                            // exposes a Send event with the same name.
                            if (eMail.Recipients.ResolveAll() && !bPreview)
                                ((_MailItem)eMail).Send();
                            else
                                eMail.Display(false);
                        }
                        else
                            eMail.Display(false);
                    }
                    catch (System.Exception e)
                    {
                        g_log.Log(Level.Exception, "pipeClientSender_OnPipeRead - error while sending or displaying mail:\n" + e.Message + "\n" + e.Source);
                    }
                }
                else
                    g_log.Log(Level.Exception, "pipeClientSender_OnPipeRead - mapi session handle null -> abort");
            }
            catch (System.Exception e)
            {
                g_log.Log(Level.Exception, "pipeClientSender_OnPipeRead - " + e.Message + "\n" + e.Source + "\n" + e.StackTrace);
            }
        }

        /// <summary>
        /// Connection events need no action; all work starts when text is read.
        /// </summary>
        private static void pipeFaxSender_OnConnect(object sender, NamedPipeServerStream arg_connectedpipe)
        {
        }

        /// <summary>
        /// Reverses InitGlobalStuff and must run after it, because g_log and g_pipeFaxSender are
        /// used without null checks. Temp folders are cleared, the pipe is unsubscribed and
        /// disposed, windows are closed and the session is released. The log closes last because
        /// each earlier step writes to it. g_log, g_pipeFaxSender and g_vox keep their references,
        /// so a later InitGlobalStuff sees them as non-null and does not recreate them.
        /// </summary>
        internal static void DeInitGlobalStuff()
        {
            g_log.Log(Level.Info, "Cleanup TempFax Directory");
            FaxPipeServer.CleanupTempFax();

            // A new delegate instance removes the earlier subscription because delegates compare
            // equal by target and method.
            g_pipeFaxSender.OnConnect -= new FaxPipeServer.OnConnectDelegate(pipeFaxSender_OnConnect);
            g_pipeFaxSender.OnPipeRead -= new FaxPipeServer.OnPipeReadDelegate(pipeFaxSender_OnPipeRead);
            g_pipeFaxSender.Dispose();

            g_log.Log(Level.Info, "Cleanup TempVox Directory");
            Voxing.CleanupTempVox();

            g_log.Log(Level.Info, "Release call handling Dummy window");
            if (g_frmDummy != null)
                g_frmDummy.Close();
            g_frmDummy = null;

            g_log.Log(Level.Info, "Release settings window");
            if (g_frmAddinSettings != null)
                g_frmAddinSettings.Close();
            g_frmAddinSettings = null;

            g_log.Log(Level.Info, "Release MAPI Session");
            g_MapiSession = null;
            g_log.Log(Level.Info, "---End !!!---\n");

            g_log.Close();
        }

        /// <summary>
        /// Walks the folder tree recursively, from the session's top folders or from arg_fldParent
        /// when given. Each contact matching any search value in any listed field is reported
        /// through worker.ReportProgress(0, item). It returns at once when there is no start point,
        /// no fields or values, or the worker is not running or is cancelling. Subfolders of every
        /// folder are searched, whether or not the folder holds contacts.
        /// </summary>
        internal static void FindPrivateAddressEmailEntries(OutlookBackgroundWorker worker, NameSpace arg_session, MAPIFolder arg_fldParent, StringCollection arg_lstFieldsToLookIn, StringCollection arg_lstFieldValuesToLookFor, StringCollection arg_lstFoldersToLookIn)
        {
            if (arg_session == null && arg_fldParent == null)
                return;
            if (arg_lstFieldsToLookIn == null || arg_lstFieldValuesToLookFor == null)
                return;
            if (arg_lstFieldsToLookIn.Count == 0 || arg_lstFieldValuesToLookFor.Count == 0)
                return;
            if (worker == null || !worker.IsBusy || worker.CancellationPending)
                return;

            Folders fldChildren = null;
            if (arg_fldParent != null)
                fldChildren = arg_fldParent.Folders;
            else if (arg_session != null)
                fldChildren = arg_session.Folders;
            else
                return;

            try
            {
                foreach (MAPIFolder fldChild in fldChildren)
                {
                    try
                    {
                        if (fldChild != null
                            && !worker.CancellationPending
                            && fldChild.DefaultItemType == OlItemType.olContactItem
                            )
                        {
                            String curFolder = fldChild.FullFolderPath;
                            // When a folder filter is given, a contact folder whose FullFolderPath
                            // is not listed is not searched, but its subfolders still are. The
                            // continue skips the later recursion, so they are visited once.
                            if (arg_lstFoldersToLookIn != null && arg_lstFoldersToLookIn.Count > 0 && !arg_lstFoldersToLookIn.Contains(curFolder))
                            {
                                g_log.Log(Level.Verbose, String.Format("FindEmailEntries: Folder {0} is excluded by filter", curFolder));
                                FindPrivateAddressEmailEntries(worker, null, fldChild, arg_lstFieldsToLookIn, arg_lstFieldValuesToLookFor, arg_lstFoldersToLookIn);
                                continue;
                            }

                            Items itmsAddress = fldChild.Items;

                            String sFieldValueQuery = String.Empty;
                            // Builds one query per search value, ORing all listed fields. Fields
                            // Email1Address and Email2Address with value O'Neil give
                            // [Email1Address] = 'O''Neil' OR [Email2Address] = 'O''Neil'; the
                            // doubled quote keeps the value inside the string.
                            foreach (String sFieldValueLookFor in arg_lstFieldValuesToLookFor)
                            {
                                if (!String.IsNullOrEmpty(sFieldValueLookFor))
                                {
                                    sFieldValueQuery = String.Empty;

                                    foreach (String sFieldLookIn in arg_lstFieldsToLookIn)
                                    {
                                        if (!String.IsNullOrEmpty(sFieldLookIn))
                                        {
                                            if (sFieldValueQuery.Length > 0)
                                                sFieldValueQuery += " OR ";

                                            sFieldValueQuery = sFieldValueQuery + "[" + sFieldLookIn + "] = '" + sFieldValueLookFor.Replace("'", "''") + "'";
                                        }
                                    }

                                    if (!String.IsNullOrEmpty(sFieldValueQuery))
                                    {
                                        g_log.Log(Level.Debug, String.Format("FindEmailEntries: Query={0} in Folder {1}", sFieldValueQuery, curFolder));

                                        // Find and FindNext step through every match in this
                                        // folder, so a contact matching several search values is
                                        // reported once per value. Cancellation is not checked
                                        // inside this loop.
                                        Object item = itmsAddress.Find(sFieldValueQuery);
                                        while (item != null)
                                        {
                                            worker.ReportProgress(0, item);
                                            item = itmsAddress.FindNext();    // Zum nächsten Kontakt wechseln    
                                        }
                                    }
                                }
                            }
                        }

                        // Descends into the child after its own items are done, so results arrive
                        // depth-first.
                        FindPrivateAddressEmailEntries(worker, null, fldChild, arg_lstFieldsToLookIn, arg_lstFieldValuesToLookFor, arg_lstFoldersToLookIn);

                    }
                    catch (COMException e)
                    {
                        // A COM error in one folder is logged, and the walk goes on with its
                        // siblings.
                        g_log.Log(Level.Exception, "FindAddressEntries MAPIFolder COM:\n" + e.Message + "\n" + e.InnerException + "\n" + e.Source + "\nMapifolder: " + fldChild.FullFolderPath);
                    }
                }
            }
            catch (COMException e)
            {
                g_log.Log(Level.Exception, "FindAddressEntries COM:\n" + e.Message + "\n" + e.InnerException + "\n" + e.Source);
            }
        }

        /// <summary>
        /// Scans one Outlook item for phone numbers and reports them; for mail items it then
        /// searches contacts for the sender. A mail contributes its subject, body, sender name and
        /// sender address. A contact item is handed to the worker as it is and yields no numbers.
        /// arg_iMin and arg_iMax are passed unchanged to NumberGrab. Errors are logged,
        /// ThreadAbortException is swallowed, and g_bNoInspectorAttach is reset on every exit.
        /// </summary>
        internal static void FindNumbersInOutlookItem(OutlookBackgroundWorker worker, Object arg_item, Int32 arg_iMin, Int32 arg_iMax)
        {
            try
            {
                if (arg_item == null)
                    return;

                g_log.Log(Level.Debug, "FindNumbersInOutlookItem: Start");

                g_bNoInspectorAttach = true;

                String sText_Subject = String.Empty;
                String sText_Body = String.Empty;
                String sSenderName = String.Empty;
                String sSenderEmail = String.Empty;

                Boolean bVoiceMessage = false;

                Boolean bIsMailItem = false;
                Boolean bHasSenderEmailAddress = false;

                StringCollection scNumbers = new StringCollection();
                StringCollection scFieldValuesToLookFor = new StringCollection();

                if (arg_item is MailItem && !worker.CancellationPending)
                {
                    g_log.Log(Level.Debug, "FindNumbersInOutlookItem: OutlookObject is MailItem");

                    MailItem curMail = arg_item as MailItem;

                    sSenderName = curMail.SenderName;
                    sSenderEmail = curMail.SenderEmailAddress;
                    sText_Subject = curMail.Subject;
                    try
                    {
                        // The switch on BodyFormat takes no action in any case; the property read
                        // and the 200 ms pause come before Body is read.
                        switch (curMail.BodyFormat)
                        {
                            case OlBodyFormat.olFormatUnspecified:
                            case OlBodyFormat.olFormatPlain:
                                break;
                            case OlBodyFormat.olFormatHTML:
                                break;
                            case OlBodyFormat.olFormatRichText:
                                break;
                        }
                        Thread.Sleep(200);
                        sText_Body = curMail.Body;
                    }
                    catch (AccessViolationException accessVioE)
                    {
                        g_log.Log(Level.Exception, "Find Numbers AccessViolation:\n" + accessVioE.Message + "\n" + accessVioE.InnerException + "\n" + accessVioE.Source);
                    }

                    bVoiceMessage = Voxing.IsVoiceMessage(curMail);

                    // The sender name and address become the values the contact search looks for;
                    // empty ones are left out.
                    if (!String.IsNullOrEmpty(sSenderName))
                        scFieldValuesToLookFor.Add(sSenderName);
                    if (!String.IsNullOrEmpty(sSenderEmail))
                        scFieldValuesToLookFor.Add(sSenderEmail);

                    bIsMailItem = true;
                    bHasSenderEmailAddress = curMail.SenderEmailType == "EX";
                }
                else if (arg_item is ContactItem && !worker.CancellationPending)
                {
                    g_log.Log(Level.Debug, "FindNumbersInOutlookItem: OutlookObject is ContactItem");

                    ContactItem curContact = arg_item as ContactItem;
                    // A contact is handed to the worker itself; with no subject or body set, no
                    // numbers follow for it.
                    worker.ReportProgress(0, curContact);
                }

                if (!String.IsNullOrEmpty(sText_Subject))
                {
                    g_log.Log(Level.Debug, String.Format("FindNumbersInOutlookItem: OutlookObject's Subject={0}", sText_Subject));

                    List<String> scResult;
                    // Every number NumberGrab finds in the subject is kept.
                    if (OMClient_Globals.NumberGrab(sText_Subject, arg_iMin, arg_iMax, out scResult) > 0)
                    {
                        scNumbers.AddRange(scResult.ToArray());
                    }
                }
                else
                {
                    g_log.Log(Level.Debug, String.Format("FindNumbersInOutlookItem: OutlookObject's Suject=<empty>"));
                }

                if (!String.IsNullOrEmpty(sText_Body))
                {
                    g_log.Log(Level.All, String.Format("FindNumbersInOutlookItem: OutlookObject's Body={0}", sText_Body));

                    List<String> scResult;
                    if (OMClient_Globals.NumberGrab(sText_Body, arg_iMin, arg_iMax, out scResult) > 0)
                    {
                        // Max 10 Zeilen bei Nummerncheck im Body checken
                        if (scResult.Count < 10)
                        {
                            scNumbers.AddRange(scResult.ToArray());
                        }
                        else
                        {
                            for (Int32 iLine = 0; iLine < 10; iLine++)
                            {
                                scNumbers.Add(scResult[iLine]);
                            }
                        }
                    }
                }
                else
                {
                    g_log.Log(Level.Debug, String.Format("FindNumbersInOutlookItem: OutlookObject's Body=<empty>"));
                }

                g_log.Log(Level.Verbose, String.Format("FindNumbersInOutlookItem: Found {0} Numbers with NumberGrab", scNumbers.Count));

                if (scNumbers.Count > 0)
                {
                    foreach (String sTelNo in scNumbers)
                    {
                        if (worker.CancellationPending)
                            break;

                        // For voice messages with a VoicePrefix set, VoicePrefixCut 1 prepends the
                        // prefix: prefix 99 and number 123 give 99123. Any other value keeps only
                        // numbers that start with the prefix and removes it, so 99123 gives 123
                        // while 4567 is not reported. Non-voice items report their numbers
                        // unchanged.
                        if (bVoiceMessage)
                        {
                            if (g_Settings.VoicePrefix != null && g_Settings.VoicePrefix != String.Empty)
                            {
                                switch (g_Settings.VoicePrefixCut)
                                {
                                    case 1:
                                        worker.ReportProgress(0, new CallButtonDesc(g_Settings.VoicePrefix + sTelNo));
                                        break;
                                    default:
                                        if (sTelNo.StartsWith(g_Settings.VoicePrefix))
                                            worker.ReportProgress(0, new CallButtonDesc(sTelNo.Substring(g_Settings.VoicePrefix.Length)));
                                        break;
                                }
                            }
                            else
                            {
                                worker.ReportProgress(0, new CallButtonDesc(sTelNo));
                            }
                        }
                        else
                        {
                            worker.ReportProgress(0, new CallButtonDesc(sTelNo));
                        }
                    }
                }

                g_log.Log(Level.Verbose, String.Format("FindNumbersInOutlookItem: Found {0} Numbers to look for in AddressBooks", scFieldValuesToLookFor.Count));

                // The contact search runs only for mail items, only when FindEmailInContactEnabled
                // is set and the worker is not cancelling. It uses the configured columns and
                // folder filter.
                if (bIsMailItem)
                {
                    if (!worker.CancellationPending && g_Settings.FindEmailInContactEnabled)
                    {
                        FindPrivateAddressEmailEntries(worker, g_MapiSession, null, g_Settings.FindEmailInContactColumns, scFieldValuesToLookFor, g_Settings.FindEmailContactFolders);
                    }
                }

            }
            catch (COMException e)
            {
                g_log.Log(Level.Exception, "Find Numbers COM:\n" + e.Message + "\n" + e.InnerException + "\n" + e.Source);
            }
            catch (ThreadAbortException)
            {
                // fail silently
            }
            catch (System.Exception e)
            {
                g_log.Log(Level.Exception, "Find Numbers:\n" + e.Message + "\n" + e.InnerException + "\n" + e.StackTrace + "\n" + e.Source);
            }
            finally
            {
                g_bNoInspectorAttach = false;
            }
        }

        /// <summary>
        /// Has the parameter shape of an Outlook item Forward event. When the item passed as
        /// Forward is a voice message, it gets a custom message class. Cancel is left unchanged, so
        /// the forward goes ahead.
        /// </summary>
        internal static void VoiceMessage_Forward(Object Forward, ref Boolean Cancel)
        {
            if (Forward != null)
            {
                if (Voxing.IsVoiceMessage(Forward))
                {
                    MailItem curValue = Forward as MailItem;

                    g_log.Log(Level.Verbose, String.Format("VoiceMessage_Forward"));

                    curValue.MessageClass = "IPM.NOTE.FFVOICE";
                }
            }
        }

        /// <summary>
        /// Values 0 to 5 of ReturnNameFormat select the matching ContactItem name property in
        /// switch order. Any other value falls back to FullName, and a null contact gives an empty
        /// string rather than an exception.
        /// </summary>
        internal static string GetNameFromContact(ContactItem contactItem)
        {
            if (contactItem == null)
            {
                return "";
            }
            switch( g_Settings.ReturnNameFormat)
            {
                case 0:
                    return contactItem.FullName;
                case 1:
                    return contactItem.FullNameAndCompany;
                case 2:
                    return contactItem.LastNameAndFirstName;
                case 3:
                    return contactItem.LastFirstSpaceOnly;
                case 4:
                    return contactItem.LastFirstAndSuffix;
                case 5:
                    return contactItem.LastFirstSpaceOnlyCompany;
                default:
                    return contactItem.FullName;
            }
        }
    }
}
