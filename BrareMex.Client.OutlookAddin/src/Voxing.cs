/*
 * Decides whether an Outlook mail item is a voice message, then either plays its voice attachment
 * locally or has a messaging server call a phone and play it there. A Voxing instance runs each
 * kind of job on its own background worker. Play and ToMyPhone ask both workers to stop, drop the
 * other kind's waiting item, and either start their own worker or park the item until that worker
 * completes. The completion handlers start any parked item and show a message box only for a
 * VoxException whose Data says "Error". The static PlayMessage and ToMyPhone do the real work:
 * they read and write the shared OMClientAddin_Globals settings and report every failure they
 * raise themselves as a VoxException.
 */
namespace BrareMex.Client.OutlookAddin
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.ComponentModel;
    using System.Text;
    using System.Threading;

    using System.Windows.Forms;

    using Microsoft.Office.Tools;
    using Microsoft.Office.Tools.Outlook;
    using Microsoft.Office.Tools.Ribbon;
    using Microsoft.Office.Interop.Outlook;

    using NSpring.Logging;

    using foam_cswrapper;

    /// <summary>
    /// Holds one worker per job kind plus one parked item per worker, so at most one job of each
    /// kind runs and at most one waits behind it.
    /// </summary>
    internal class Voxing
    {
        /// <summary>
        /// Runs the static PlayMessage with the mail item as its argument; cancellation support
        /// lets Play and ToMyPhone ask it to stop.
        /// </summary>
        OutlookBackgroundWorker m_bwPlayVox;
        /// <summary>
        /// Runs the static ToMyPhone with the mail item as its argument; it is cancelled the same
        /// way as the play worker.
        /// </summary>
        OutlookBackgroundWorker m_bwToMyPhoneVox;
        // The item of a job asked for while its worker was still busy; started when that worker completes.
        object m_oNextPlayItem, m_oNextToMyPhoneItem;

        /// <summary>
        /// Wires both workers once, so every later RunWorkerAsync lands in the matching DoWork and
        /// completion handler.
        /// </summary>
        internal Voxing()
        {

            // Cancellation support is switched on before any CancelAsync call in Play or ToMyPhone
            // reaches this worker.
            m_bwPlayVox = new OutlookBackgroundWorker();
            m_bwPlayVox.WorkerSupportsCancellation = true;
            m_bwPlayVox.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bwPlayVox_RunWorkerCompleted);
            m_bwPlayVox.DoWork += new DoWorkEventHandler(bwPlayVox_DoWork);
            // The phone worker gets the same setup as the play worker, with its own pair of
            // handlers.
            m_bwToMyPhoneVox = new OutlookBackgroundWorker();
            m_bwToMyPhoneVox.WorkerSupportsCancellation = true;
            m_bwToMyPhoneVox.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bwToMyPhoneVox_RunWorkerCompleted);
            m_bwToMyPhoneVox.DoWork += new DoWorkEventHandler(bwToMyPhoneVox_DoWork);
        }

        /// <summary>
        /// Queues a local playback of the item; a null item is ignored before anything is
        /// cancelled, so jobs already running are left alone.
        /// </summary>
        internal void Play(object item)
        {
            if (item == null)
            {
                return;
            }

            // CancelAsync only sets a request, and a running job stops at its next
            // CancellationPending check. Both jobs are asked to stop, and a waiting one is dropped,
            // before the new one starts; while the worker is still busy, the new job waits for its
            // completion.
            m_bwPlayVox.CancelAsync();
            m_bwToMyPhoneVox.CancelAsync();
            // Drops a parked phone job so the phone worker's completion handler does not start it
            // after this newer request.
            m_oNextToMyPhoneItem = null;
            // Only the latest request waits: after Play(A) starts, Play(B) and then Play(C) while
            // A still runs leave C parked, and B is never played.
            if (m_bwPlayVox.IsBusy)
                m_oNextPlayItem = item;
            else
                m_bwPlayVox.RunWorkerAsync(item);
        }

        /// <summary>
        /// Counterpart of Play for the phone job: a null item changes nothing, and otherwise both
        /// workers are asked to stop before this item runs or is parked.
        /// </summary>
        internal void ToMyPhone(object item)
        {
            if (item == null)
            {
                return;
            }

            // Both workers are asked to stop, so a phone request also interrupts a local playback
            // in progress at its next cancellation check.
            m_bwPlayVox.CancelAsync();
            m_bwToMyPhoneVox.CancelAsync();
            // Drops a parked playback so it is not started after this phone request.
            m_oNextPlayItem = null;
            // A request made while the phone worker is busy replaces any phone item already
            // parked.
            if (m_bwToMyPhoneVox.IsBusy)
                m_oNextToMyPhoneItem = item;
            else
                m_bwToMyPhoneVox.RunWorkerAsync(item);
        }

        /// <summary>
        /// Runs on the worker thread; a null argument ends the job with no result and no error.
        /// </summary>
        void bwToMyPhoneVox_DoWork(object sender, DoWorkEventArgs e)
        {
            if (e.Argument == null)
            {
                return;
            }

            try
            {
                // Passes the worker on so the static ToMyPhone can poll CancellationPending; if
                // the sender is not an OutlookBackgroundWorker the cast gives null and those
                // checks are skipped.
                ToMyPhone(sender as OutlookBackgroundWorker, e.Argument);
                e.Result = 0;
            }
            catch (System.Exception ex)
            {
                // The exception leaves DoWork, and the completion handler reads it through
                // e.Error.
                throw ex;
            }
        }

        /// <summary>
        /// Starts the parked phone item before reporting the finished job's error, so the next call
        /// does not wait until the user closes a message box.
        /// </summary>
        void bwToMyPhoneVox_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The parked item is cleared after the start; the same worker's next completion then
            // finds nothing waiting.
            if (m_oNextToMyPhoneItem != null)
            {
                m_bwToMyPhoneVox.RunWorkerAsync(m_oNextToMyPhoneItem);
                m_oNextToMyPhoneItem = null;
            }
            // Runs that were cancelled or ended without an error produce no message.
            if (e.Cancelled == false && e.Error != null)
            {
                // Errors that are not a VoxException are not shown to the user here.
                if (e.Error is VoxException)
                {
                    VoxException ex = e.Error as VoxException;
                    if (ex.Data != null)
                    {
                        // Only level "Error" shows a box, using the exception's Message as text
                        // and Function as caption. "Warning", "Exception", a missing level and any
                        // other value stay silent; a COM failure wrapped by ToMyPhone carries
                        // "Exception" and so shows nothing.
                        string sLevel = ex.Data["ErrorLevel"] as string;
                        switch (sLevel)
                        {
                            case "Warning":
                                break;
                            case "Error":
                                MessageBox.Show(ex.Data["Message"] as string, ex.Data["Function"] as string, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                break;
                            default:
                            case "Exception":
                                break;
                        }
                    }

                }
            }
        }


        /// <summary>
        /// Play worker body; unlike the phone body it has no try block, so a PlayMessage exception
        /// reaches the completion handler directly. The returned path is discarded.
        /// </summary>
        void bwPlayVox_DoWork(object sender, DoWorkEventArgs e)
        {
            if (e.Argument == null)
            {
                return;
            }

            PlayMessage(sender as OutlookBackgroundWorker, e.Argument);
            e.Result = 0;
        }

        /// <summary>
        /// Same order as the phone handler: start the parked playback first, then report the
        /// finished job's error.
        /// </summary>
        void bwPlayVox_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (m_oNextPlayItem != null)
            {
                m_bwPlayVox.RunWorkerAsync(m_oNextPlayItem);
                m_oNextPlayItem = null;
            }
            if (e.Cancelled == false && e.Error != null)
            {
                if (e.Error is VoxException)
                {
                    VoxException ex = e.Error as VoxException;
                    if (ex.Data != null)
                    {
                        // Level handling matches the phone handler, so only "Error" raises a
                        // dialog.
                        string sLevel = ex.Data["ErrorLevel"] as string;
                        switch (sLevel)
                        {
                            case "Warning":
                                break;
                            case "Error":
                                MessageBox.Show(ex.Data["Message"] as string, ex.Data["Function"] as string, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                break;
                            default:
                            case "Exception":
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each read creates any missing directory along the chain and returns MyWorkPath joined
        /// with "\Clientoutl\tempvox". For example, a MyWorkPath of "C:\W" gives
        /// "C:\W\Clientoutl\tempvox". Creating a directory that already exists is not an error.
        /// </summary>
        internal static string TempVoxPath
        {
            get
            {
                string sPath = OMClientAddin_Globals.MyWorkPath;
                System.IO.Directory.CreateDirectory(sPath);
                sPath = sPath + "\\Clientoutl";
                System.IO.Directory.CreateDirectory(sPath);
                sPath = sPath + "\\tempvox";
                System.IO.Directory.CreateDirectory(sPath);
                return sPath;
            }
        }

        /// <summary>
        /// Returns false for every item while no server is configured. Otherwise, for a MailItem it
        /// tries four tests in order and stops at the first that matches: the information header
        /// line, the message class, the sender email type, then the attachment file names. Any
        /// other item type is never a voice message.
        /// </summary>
        internal static bool IsVoiceMessage(object arg_item)
        {
            if (string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.FmsrvServer) == true)
            {
                return false;
            }

            if (arg_item == null)
            {
                return false;
            }

            if (arg_item is MailItem)
            {
                MailItem mailItem = arg_item as MailItem;

                // Only the header parsing is guarded; if reading the property fails, the message
                // class, sender type and attachment tests still run.
                try
                {
                    object infoPropertyvalue = mailItem.PropertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x007D001E");
                    if (infoPropertyvalue is string)
                    {
                        // Splitting on '\r' and '\n' separately leaves empty entries between CRLF
                        // pairs; they never start with the prefix, so they are skipped.
                        string[] allPropLines = (infoPropertyvalue as string).Split(new char[] { '\r', '\n' });
                        foreach (string propLine in allPropLines)
                        {
                            // The prefix test ignores case, so "x-priroza-information: ..." also
                            // matches.
                            if (propLine.ToLower().StartsWith("X-Priroza-Information".ToLower()) == true)
                            {
                                string[] allInfoItems = propLine.Split(new char[] { ',' });
                                foreach (string infoItem in allInfoItems)
                                {
                                    // Items are compared whole and untrimmed. In
                                    // "X-Priroza-Information: a,VOX" the item "VOX" matches, but
                                    // " VOX" with a leading space would not.
                                    if (infoItem.ToUpper().CompareTo("VOX") == 0)
                                    {
                                        if (OMClientAddin_Globals.g_log != null)
                                        {
                                            OMClientAddin_Globals.g_log.Log(Level.Debug, "X-Priroza-Information VOX found");
                                        }
                                        return true;
                                    }
                                }
                                // Only the first X-Priroza-Information line is examined; any later
                                // such line is ignored.
                                break;
                            }
                        }
                    }
                }
                catch (System.Exception)
                {
                }

                string sMessageClass = mailItem.MessageClass;
                if (string.IsNullOrEmpty(sMessageClass) == false)
                {
                    // The whole class must match, ignoring case: "ipm.note.ffvoice" matches, while
                    // "IPM.Note.FFVoice.Extra" does not.
                    if (sMessageClass.ToUpper().CompareTo("IPM.NOTE.FFVOICE") == 0)
                    {
                        if (OMClientAddin_Globals.g_log != null)
                        {
                            OMClientAddin_Globals.g_log.Log(Level.Debug, "IPM.NOTE.FFVOICE found");
                        }
                        return true;
                    }
                }

                // The sender email type must be exactly "VOX" in any case.
                string sSenderType = mailItem.SenderEmailType;
                if (string.IsNullOrEmpty(sSenderType) == false)
                {
                    if (sSenderType.ToUpper().CompareTo("VOX") == 0)
                    {
                        if (OMClientAddin_Globals.g_log != null)
                        {
                            OMClientAddin_Globals.g_log.Log(Level.Debug, "SenderType VOX found");
                        }
                        return true;
                    }
                }

                // Attachment names must match in full, ignoring case: "voicemessage.WAV" matches,
                // but "VoiceMessage1.wav" does not. Exceptions from MessageClass, SenderEmailType
                // or Attachments are not caught here and go to the caller.
                foreach (Attachment att in mailItem.Attachments)
                {
                    if (string.Compare(att.FileName, "VoiceMessage.mp3", true) == 0)
                    {
                        if (OMClientAddin_Globals.g_log != null)
                        {
                            OMClientAddin_Globals.g_log.Log(Level.Debug, "Attachment VoiceMessage.mp3 found");
                        }
                        return true;
                    }
                    if (string.Compare(att.FileName, "VoiceMessage.wav", true) == 0)
                    {
                        if (OMClientAddin_Globals.g_log != null)
                        {
                            OMClientAddin_Globals.g_log.Log(Level.Debug, "Attachment VoiceMessage.wav found");
                        }
                        return true;
                    }
                }
            }

            if (OMClientAddin_Globals.g_log != null)
            {
                OMClientAddin_Globals.g_log.Log(Level.Debug, "Not a VoiceMessage");
            }
            return false;
        }

        /// <summary>
        /// Saves the first voice attachment into the temp directory and opens it, then returns its
        /// path. It returns null when a cancellation is seen or when no attachment matches. The
        /// server check sits outside the try block, so its VoxException reaches the caller without
        /// passing the catch clauses.
        /// </summary>
        internal static string PlayMessage(OutlookBackgroundWorker arg_worker, object arg_item)
        {
            if (string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.FmsrvServer) == true)
            {
                throw new VoxException(
                    OMClientAddin_Resources.ResourceManager.GetString("PlayMessage"),
                    OMClientAddin_Resources.ResourceManager.GetString("Settings.NoServerName.Msg"),
                    "Error", null);
            }
            try
            {
                OMClientAddin_Globals.g_log.Log(Level.Debug, "PlayMessage: Start");

                // A mail not recognised as a voice message raises level "Error", which the
                // completion handler shows in a box.
                if (IsVoiceMessage(arg_item) == false)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Warning, "PlayMessage: Is no voice message\n");
                    throw new VoxException(
                        OMClientAddin_Resources.ResourceManager.GetString("PlayMessage"),
                        OMClientAddin_Resources.ResourceManager.GetString("Is no voice message"),
                        "Error", null);
                }

                // Checked after the voice test and before any attachment is saved; the result is
                // null and there is no error.
                if (arg_worker != null && arg_worker.CancellationPending == true)
                {
                    return null;
                }

                if (arg_item is MailItem)
                {
                    MailItem mailItem = arg_item as MailItem;

                    string sSubject = mailItem.Subject;
                    if (mailItem.Attachments != null)
                    {
                        string voxPath = TempVoxPath;
                        // The "u" format gives "yyyy-MM-dd HH:mm:ssZ". After the replace below,
                        // the prefix reads "yyyy-MM-dd HH_mm_ssZ" and is joined directly to the
                        // attachment name, so the same mail always maps to the same file path.
                        string sMsgPrefix = mailItem.SentOn.ToString("u");
                        sMsgPrefix = sMsgPrefix.Replace(":", "_");  // file cannot contain ':' 

                        foreach (Attachment att in mailItem.Attachments)
                        {
                            // A cancellation stops the search between attachments; the loop ends
                            // and the method returns null.
                            if (arg_worker != null && arg_worker.CancellationPending == true)
                            {
                                break;
                            }
                            // The display name is preferred, and the file name is used when it is
                            // empty. GetFileName drops any directory part, so the saved file stays
                            // inside the temp directory.
                            string sAttName = att.DisplayName;
                            if (string.IsNullOrEmpty(sAttName) == true)
                            {
                                sAttName = att.FileName;
                            }
                            sAttName = Path.GetFileName(sAttName);
                            // The name must contain "voicemessage" in any case and end in .mp3 or
                            // .wav. "Old VoiceMessage.wav" matches, but "VoiceMessage.ogg" does
                            // not. A mail recognised only by its header, class or sender type may
                            // match nothing here and end with null.
                            if (sAttName.ToLower().Contains("voicemessage") == true && IsVoiceAudioFile(sAttName) == true) // VoiceMessage.mp3|.wav
                            {
                                string strFullAttPath = voxPath + "\\" + sMsgPrefix + sAttName;
                                OMClientAddin_Globals.g_log.Log(Level.Debug, string.Format("PlayMessage: save Attachment '{0}' as '{1}'", sAttName, strFullAttPath));
                                // An earlier copy from the same mail is removed first, so playing
                                // it again overwrites the same path.
                                if (File.Exists(strFullAttPath))
                                {
                                    File.Delete(strFullAttPath);
                                }
                                att.SaveAsFile(strFullAttPath);
                                // The existence of the file is the only test that SaveAsFile
                                // succeeded.
                                if (File.Exists(strFullAttPath))
                                {
                                    // Opens the file with the application the shell associates
                                    // with its extension. Only the first matching attachment is
                                    // played, and its path is returned.
                                    // Mono (6.6 and later) answers a file that is not executable with "Access denied"
                                    // instead of handing it to xdg-open, so there xdg-open is started with the file.
                                    if (Type.GetType("Mono.Runtime") != null)
                                        System.Diagnostics.Process.Start("xdg-open", "\"" + Path.GetFullPath(strFullAttPath) + "\"");
                                    else
                                        System.Diagnostics.Process.Start(strFullAttPath);
                                    return strFullAttPath;
                                }
                                else
                                {
                                    // A save that left no file is reported as level "Error".
                                    OMClientAddin_Globals.g_log.Log(Level.Exception, string.Format("PlayMessage: save Attachment '{0}' as '{1}' failed", sAttName, strFullAttPath));
                                    throw new VoxException(
                                        OMClientAddin_Resources.ResourceManager.GetString("PlayMessage"),
                                        OMClientAddin_Resources.ResourceManager.GetString("Save Attachment failed"),
                                        "Error", null);
                                }
                            }
                        }
                    }
                    else
                    {
                        // A null Attachments collection ends with level "Error" after the subject
                        // is logged.
                        OMClientAddin_Globals.g_log.Log(Level.Warning, string.Format("PlayMessage: No Attachments in '{0}'", sSubject));
                        throw new VoxException(
                            OMClientAddin_Resources.ResourceManager.GetString("PlayMessage"),
                            OMClientAddin_Resources.ResourceManager.GetString("No Attachments"),
                            "Error", null);
                    }
                }
            }
            catch (COMException ex)
            {
                // COM failures are logged with their source and wrapped at level "Exception",
                // which the completion handler does not show.
                OMClientAddin_Globals.g_log.Log(Level.Exception, "PlayMessage COM:\n" + ex.Message + "\n" + ex.InnerException + "\n" + ex.Source);
                throw new VoxException(
                    OMClientAddin_Resources.ResourceManager.GetString("PlayMessage"),
                    "COMException", "Exception", ex);
            }
            catch (System.Threading.ThreadAbortException)
            {
                // empty exception
            }
            catch (VoxException ex)
            {
                // A VoxException raised above is rethrown as is; this clause comes before the
                // general one, so that one never rewraps it at level "Exception".
                throw ex;
            }
            catch (System.Exception ex)
            {
                // Any other failure is logged with its stack trace and wrapped at level
                // "Exception", keeping the original as the inner exception.
                OMClientAddin_Globals.g_log.Log(Level.Exception, "PlayMessage:\n" + ex.Message + "\n" + ex.InnerException + "\n" + ex.StackTrace + "\n" + ex.Source);
                throw new VoxException(
                    OMClientAddin_Resources.ResourceManager.GetString("PlayMessage"),
                    "Exception", "Exception", ex);
            }
            // Reached when the item is not a MailItem or the attachment loop ends without opening
            // a file.
            return null;
        }

        /// <summary>
        /// Has the messaging server call a phone and play the mail's voice attachment. The steps
        /// run in order: resolve server components, open the init strings, pick the voicebox and
        /// target numbers, build a data unit, send it, and read the reply. A reply reporting
        /// success marks the mail read and saves it. The server check runs outside the try block,
        /// as in PlayMessage.
        /// </summary>
        internal static void ToMyPhone(OutlookBackgroundWorker arg_worker, object arg_item)
        {
            if (string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.FmsrvServer) == true)
            {
                throw new VoxException(
                    OMClientAddin_Resources.ResourceManager.GetString("ToMyPhone"),
                    OMClientAddin_Resources.ResourceManager.GetString("Settings.NoServerName.Msg"),
                    "Error", null);
            }
            try
            {
                OMClientAddin_Globals.g_log.Log(Level.Debug, "ToMyPhone: Start");

                if (IsVoiceMessage(arg_item) == false)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Warning, "ToMyPhone: Is no voice message\n");
                    throw new VoxException(
                        OMClientAddin_Resources.ResourceManager.GetString("ToMyPhone"),
                        OMClientAddin_Resources.ResourceManager.GetString("Is no voice message"),
                        "Error", null);
                }
                // first open connection to Fmsrv
                //    Fmsrv[FmsrvServer][FmsrvPort]->ConfigurationSet[FmsrvCfgSet]->(restore InfoComp, VoiceComp, VoiceConn)
                if (string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.FmsrvVoiceComp) == true ||
                    string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp) == true)
                {
                    // Components are looked up only when VoiceComp or VoiceGwComp is missing and a
                    // configuration set name is present. The results go into the shared settings,
                    // so later calls can skip the lookup.
                    if (string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.FmsrvCfgSet) == false)
                    {
                        OMClientAddin_Globals.g_log.Log(Level.Verbose, "ToMyPhone: Get ConfigurationSets for Connection to Messaging Server");
                        try
                        {
                            // The result maps set names to key/value pairs. Any exception during
                            // the lookup is logged and replaced by a "No Connection to FMSRV"
                            // error at level "Error", with no inner exception.
                            Dictionary<string, Dictionary<string, string>> dictFmsrvCfgSets =
                                foaming.GetFmsrvCfgSets(OMClientAddin_Globals.g_Settings.FmsrvServer, OMClientAddin_Globals.g_Settings.FmsrvPort);
                            if (dictFmsrvCfgSets != null)
                            {
                                Dictionary<string, string> dictFmsrvCfgSet = null;
                                // If the configured set name is missing from the result, the
                                // settings stay as they were and the init call below receives them
                                // unchanged.
                                if (dictFmsrvCfgSets.TryGetValue(OMClientAddin_Globals.g_Settings.FmsrvCfgSet, out dictFmsrvCfgSet) == true)
                                {
                                    // always set all
                                    string sComp;
                                    // All three components are written: a missing key stores null.
                                    // A set without "VoiceGW" therefore leaves FmsrvVoiceGwComp
                                    // null, and the next call looks the sets up again.
                                    if (dictFmsrvCfgSet.TryGetValue("InfoComp", out sComp) == true)
                                    {
                                        OMClientAddin_Globals.g_Settings.FmsrvInfoComp = sComp;
                                    }
                                    else
                                    {
                                        OMClientAddin_Globals.g_Settings.FmsrvInfoComp = null;
                                    }
                                    if (dictFmsrvCfgSet.TryGetValue("VoiceComp", out sComp) == true)
                                    {
                                        OMClientAddin_Globals.g_Settings.FmsrvVoiceComp = sComp;
                                    }
                                    else
                                    {
                                        OMClientAddin_Globals.g_Settings.FmsrvVoiceComp = null;
                                    }
                                    if (dictFmsrvCfgSet.TryGetValue("VoiceGW", out sComp) == true)
                                    {
                                        OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp = sComp;
                                    }
                                    else
                                    {
                                        OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp = null;
                                    }
                                }
                            }
                        }
                        catch (System.Exception ex)
                        {
                            OMClientAddin_Globals.g_log.Log(Level.Exception, "ToMyPhone: Can't get ConfigurationSets for Connection to Messaging Server\n" + ex.Message + "\n" + ex.InnerException + "\n" + ex.StackTrace + "\n" + ex.Source);
                            throw new VoxException(
                                OMClientAddin_Resources.ResourceManager.GetString("ToMyPhone"),
                                OMClientAddin_Resources.ResourceManager.GetString("No Connection to FMSRV"),
                                "Error", null);
                        }
                    }
                }

                // Uses the server, port and the three components as they now stand; a false result
                // ends the call with a "No Connection to FMSRV" error.
                if (foaming.CreateFoamInitStrings(
                    OMClientAddin_Globals.g_Settings.FmsrvServer,
                    OMClientAddin_Globals.g_Settings.FmsrvPort,
                    OMClientAddin_Globals.g_Settings.FmsrvInfoComp,
                    OMClientAddin_Globals.g_Settings.FmsrvVoiceComp,
                    OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp
                    ) == false)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception, "ToMyPhone: Can't get Connection to Messaging Server\n");
                    throw new VoxException(
                        OMClientAddin_Resources.ResourceManager.GetString("ToMyPhone"),
                        OMClientAddin_Resources.ResourceManager.GetString("No Connection to FMSRV"),
                        "Error", null);
                }

                // The voicebox number falls back to VoxPhoneNumber. With VoxNumber "" and
                // VoxPhoneNumber "100", "100" is used; if both are empty, an error is raised.
                string strVoiceboxNumber = OMClientAddin_Globals.g_Settings.VoxNumber;
                if (string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.VoxNumber) == true)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Warning, "ToMyPhone: No VoxNumber given\n");
                    strVoiceboxNumber = OMClientAddin_Globals.g_Settings.VoxPhoneNumber;
                    if (string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.VoxPhoneNumber) == true)
                    {
                        OMClientAddin_Globals.g_log.Log(Level.Exception, "ToMyPhone: No PhoneNumber given\n");
                        throw new VoxException(
                            OMClientAddin_Resources.ResourceManager.GetString("ToMyPhone"),
                            OMClientAddin_Resources.ResourceManager.GetString("No Voicebox number given"),
                            "Error", null);
                    }
                }

                // The target number uses the same fallback, so with only VoxPhoneNumber set, the
                // voicebox number and the number called are the same.
                string strToMyPhoneNumber = OMClientAddin_Globals.g_Settings.VoxToMyPhone;
                if (string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.VoxToMyPhone) == true)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Warning, "ToMyPhone: No ToMyPhoneNumber given\n");
                    strToMyPhoneNumber = OMClientAddin_Globals.g_Settings.VoxPhoneNumber;
                    if (string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.VoxPhoneNumber) == true)
                    {
                        OMClientAddin_Globals.g_log.Log(Level.Exception, "ToMyPhone: No PhoneNumber given\n");
                        throw new VoxException(
                            OMClientAddin_Resources.ResourceManager.GetString("ToMyPhone"),
                            OMClientAddin_Resources.ResourceManager.GetString("No Phonenumber given"),
                            "Error", null);
                    }
                }

                // Last cancellation check before the request is built and sent; the method returns
                // without an error.
                if (arg_worker != null && arg_worker.CancellationPending == true)
                {
                    return;
                }

                if (arg_item is MailItem)
                {
                    MailItem mailItem = arg_item as MailItem;

                    // CreateHeaderBlockC
                    DateTime dateTimeToSend = mailItem.SentOn;

                    // Stays empty unless the header parsing below finds a number; any exception in
                    // that parsing is ignored.
                    string strCallerNumber = string.Empty;
                    try
                    {
                        object infoPropertyvalue = mailItem.PropertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x007D001E");
                        if (infoPropertyvalue is string)
                        {
                            string[] allPropLines = (infoPropertyvalue as string).Split(new char[] { '\r', '\n' });
                            foreach (string propLine in allPropLines)
                            {
                                if (propLine.ToLower().StartsWith("X-Priroza-Information".ToLower()) == true)
                                {
                                    string[] allInfoItems = propLine.Split(new char[] { ',' });
                                    // Only the fourth comma-separated item is tested here, while
                                    // IsVoiceMessage accepts VOX at any position.
                                    // "X-Priroza-Information: a,b,123,VOX" splits into
                                    // "X-Priroza-Information: a", "b", "123" and "VOX", so the
                                    // caller number becomes "123", untrimmed.
                                    if (allInfoItems.Length >= 4 &&
                                        string.IsNullOrWhiteSpace(allInfoItems[3]) == false &&
                                        allInfoItems[3].ToUpper().CompareTo("VOX") == 0 &&
                                        OMClientAddin_Globals.g_log != null)
                                    {
                                        OMClientAddin_Globals.g_log.Log(Level.Debug, "X-Priroza-Information VOX found");
                                        if (string.IsNullOrWhiteSpace(allInfoItems[2]) == false)
                                        {
                                            OMClientAddin_Globals.g_log.Log(Level.Debug, "X-Priroza-Information CallerNumber found");
                                            strCallerNumber = allInfoItems[2];
                                        }
                                    }
                                    // Only the first X-Priroza-Information line is examined, as in
                                    // IsVoiceMessage.
                                    break;
                                }
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                    }
                    // Fixed request fields come first, then the numbers, the caller number and the
                    // send time.
                    foam_cswrapper.CsFoamDataUnit foamData = new foam_cswrapper.CsFoamDataUnit(true);
                    foamData.setString("MessageType", "MSXVoiceClient", 0);
                    foamData.setLong("MsgType", 2, 0);
                    foamData.setString("Function", "MSXClientCall", 0);
                    foamData.setString("VoiceComp", OMClientAddin_Globals.g_Settings.FmsrvVoiceComp, 0);
                    foamData.setString("VoiceConn", OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp, 0);
                    foamData.setString("ClientFunction", "PlaySingleMessage", 0);

                    foamData.setString("VoiceAddress", strVoiceboxNumber, 0); // Voicebox number
                    foamData.setString("PhoneNumber", strToMyPhoneNumber, 0); // To My Phone number
                    foamData.setString("CallerNumber", strCallerNumber, 0); // caller number from the information header
                    // Reporting is on only for the exact value "Y"; "y" or "Yes" turn it off.
                    foamData.setBool("EnableCallerNumberReporting", (OMClientAddin_Globals.g_Settings.VoxCallerNumberReporting == "Y"), 0); // Voicebox allow outgoing's to see cid
                    // Year down to minute are sent; seconds are not included.
                    foamData.setLong("Year", dateTimeToSend.Year, 0);
                    foamData.setLong("Month", dateTimeToSend.Month, 0);
                    foamData.setLong("Day", dateTimeToSend.Day, 0);
                    foamData.setLong("Hour", dateTimeToSend.Hour, 0);
                    foamData.setLong("Minute", dateTimeToSend.Minute, 0);

                    // only 1 attachment supported as description
                    string sAttPath = TempVoxPath;
                    string sMsgPrefix = mailItem.SentOn.ToString("u");
                    sMsgPrefix = sMsgPrefix.Replace(":", "_");  // file cannot contain ':' 

                    // Unlike PlayMessage, this loop needs only "voicemessage" in the name, with no
                    // extension test. The first match is saved, its bytes are attached, and the
                    // temp file is deleted before the loop ends. If nothing matches, the request
                    // has no FileName or MessageFile fields.
                    foreach (Attachment att in mailItem.Attachments)
                    {
                        if (arg_worker != null && arg_worker.CancellationPending == true)
                        {
                            break;
                        }
                        string sAttName = att.DisplayName;
                        if (string.IsNullOrEmpty(sAttName) == true)
                        {
                            sAttName = att.FileName;
                        }
                        // Drops any directory part, as in PlayMessage, so the temp file stays
                        // inside the temp directory.
                        sAttName = Path.GetFileName(sAttName);
                        if (sAttName.ToLower().Contains("voicemessage") == true) // VoiceMessage.mp3|.wav
                        {
                            string strFullAttPath = sAttPath + "\\" + sMsgPrefix + sAttName;
                            OMClientAddin_Globals.g_log.Log(Level.Debug, string.Format("ToMyPhone: save Attachment '{0}' as '{1}'", sAttName, strFullAttPath));
                            // A leftover file from an earlier run is removed so the existence test
                            // below reflects this save.
                            if (File.Exists(strFullAttPath))
                            {
                                File.Delete(strFullAttPath);
                            }
                            att.SaveAsFile(strFullAttPath);
                            if (File.Exists(strFullAttPath))
                            {
                                foamData.setString("FileName", sAttName, 0);
                                // The whole attachment is read into memory and placed in the
                                // request as binary data.
                                byte[] bufAtt = System.IO.File.ReadAllBytes(strFullAttPath);
                                foamData.setBin("MessageFile", bufAtt, 0);
                                // The temp copy is removed once its bytes are in the request, so
                                // nothing from this path is left behind.
                                File.Delete(strFullAttPath);
                                break;
                            }
                            else
                            {
                                // A save that left no file is raised at level "Error" and nothing
                                // is sent.
                                OMClientAddin_Globals.g_log.Log(Level.Exception, string.Format("ToMyPhone: save Attachment '{0}' as '{1}' failed", sAttName, strFullAttPath));
                                throw new VoxException(
                                    OMClientAddin_Resources.ResourceManager.GetString("ToMyPhone"),
                                    OMClientAddin_Resources.ResourceManager.GetString("Save Attachment failed"),
                                    "Error", null);
                            }
                        }
                    }
                    // The full request is logged at verbose level before the connection is opened.
                    OMClientAddin_Globals.g_log.Log(Level.Verbose, string.Format("ToMyPhone: Data to send is '{0}'", foamData.DumpBuf()));
                    OMClientAddin_Globals.g_log.Log(Level.Info, string.Format("ToMyPhone: Connect to '{0}' ...", foaming.VoiceConn));
                    // The connection target comes from foaming.VoiceConn; a connection that is not
                    // OK raises level "Error" with the library's error string.
                    foam_cswrapper.CsFoamConnection conns = new foam_cswrapper.CsFoamConnection(foaming.VoiceConn);
                    if (conns.isOk() == true)
                    {
                        foam_cswrapper.CsFoamDataUnit foamReceived = new foam_cswrapper.CsFoamDataUnit();
                        // After a failed send the connection is closed before the error is raised.
                        if (conns.sendData(ref foamData) == false)
                        {
                            conns.disconnectFromServer();
                            OMClientAddin_Globals.g_log.Log(Level.Exception, string.Format("ToMyPhone: send data failed {0}", foam_cswrapper.CsFec.GetErrorString()));
                            throw new VoxException(
                                OMClientAddin_Resources.ResourceManager.GetString("ToMyPhone"),
                                string.Format("send data failed {0}", foam_cswrapper.CsFec.GetErrorString()),
                                "Error", null);
                        }
                        OMClientAddin_Globals.g_log.Log(Level.Verbose, "ToMyPhone: sent data");
                        // The reply is read into a fresh unit and the connection is closed before
                        // it is examined. If no data came back, nothing is marked read and no
                        // error is raised.
                        conns.receiveDataTimeout(ref foamReceived, 10);
                        conns.disconnectFromServer();

                        int iError = 0;
                        if (foamReceived.isData() == true)
                        {
                            // struct ClientGatewayHeaderC
                            int iGatewayPlayErrorCode = foamReceived.getLong("PlaySingleMessage", 1, ref iError, 0);
                            bool bSetMailRead = true;
                            if (iGatewayPlayErrorCode != 0)
                            {
                                bSetMailRead = false;
                                OMClientAddin_Globals.g_log.Log(Level.Exception, string.Format("ToMyPhone: Received gateway play error: {0}", iGatewayPlayErrorCode));
                                throw new VoxException(
                                    OMClientAddin_Resources.ResourceManager.GetString("ToMyPhone"),
                                    string.Format("Received gateway play error: {0}", iGatewayPlayErrorCode),
                                    "Error", null);
                            }
                            else
                            {
                                // Read only when the play code is 0; a non-zero status also raises
                                // level "Error".
                                int iStatus = foamReceived.getLong("Status", 1, ref iError, 0); // == 0 : success
                                if (iStatus != 0)
                                {
                                    bSetMailRead = false;
                                    OMClientAddin_Globals.g_log.Log(Level.Exception, string.Format("ToMyPhone: Received gateway status error: {0}", iStatus));
                                    throw new VoxException(
                                        OMClientAddin_Resources.ResourceManager.GetString("ToMyPhone"),
                                        string.Format("Received gateway status error: {0}", iStatus),
                                        "Error", null);
                                }
                            }
                            // True here only when both codes are 0, because each failure branch
                            // throws. The read flag is then cleared and saved back to the mail
                            // item.
                            if (bSetMailRead == true)
                            {
                                mailItem.UnRead = false; // set to read
                                mailItem.Save();
                            }
                        }
                    }
                    else
                    {
                        OMClientAddin_Globals.g_log.Log(Level.Exception, string.Format("ToMyPhone: Connection to '{0}' failed '{1}'", foaming.VoiceConn, foam_cswrapper.CsFec.GetErrorString()));
                        throw new VoxException(
                            OMClientAddin_Resources.ResourceManager.GetString("ToMyPhone"),
                            string.Format("Connection to '{0}' failed '{1}'", foaming.VoiceConn, foam_cswrapper.CsFec.GetErrorString()),
                            "Error", null);
                    }
                }
            }
            catch (COMException ex)
            {
                // COM failures are wrapped at level "Exception", so the user sees no box.
                OMClientAddin_Globals.g_log.Log(Level.Exception, "ToMyPhone COM:\n" + ex.Message + "\n" + ex.InnerException + "\n" + ex.Source);
                throw new VoxException(
                    OMClientAddin_Resources.ResourceManager.GetString("ToMyPhone"),
                    "COMException", "Exception", ex);
            }
            catch (System.Threading.ThreadAbortException)
            {
                // empty exception
            }
            catch (VoxException ex)
            {
                // Rethrown unchanged so the next clause does not wrap it a second time.
                throw ex;
            }
            catch (System.Exception ex)
            {
                // Any other failure is logged with its stack trace and wrapped at level
                // "Exception", keeping the inner exception.
                OMClientAddin_Globals.g_log.Log(Level.Exception, "ToMyPhone:\n" + ex.Message + "\n" + ex.InnerException + "\n" + ex.StackTrace + "\n" + ex.Source);
                throw new VoxException(
                    OMClientAddin_Resources.ResourceManager.GetString("ToMyPhone"),
                    "Exception", "Exception", ex);
            }
        }
        /// <summary>
        /// Compares the extension ignoring case: "a.MP3" gives true, while "a.mp3.txt" and a name
        /// without an extension give false.
        /// </summary>
        private static bool IsVoiceAudioFile(string arg_sFileName)
        {
            string sExt = Path.GetExtension(arg_sFileName);
            return string.Compare(sExt, ".mp3", true) == 0 || string.Compare(sExt, ".wav", true) == 0;
        }

        /// <summary>
        /// Removes the temp directory with all its files and creates it again. The getter has
        /// already recreated the chain, so Delete finds the directory. Any exception is ignored,
        /// and whatever could not be removed stays.
        /// </summary>
        internal static void CleanupTempVox()
        {
            try
            {
                Directory.Delete(TempVoxPath, true);
                Directory.CreateDirectory(TempVoxPath);
            }
            catch 
            {
            }
        }
    } // class


    /// <summary>
    /// Carries the function, message and level in Data under the keys the completion handlers read.
    /// The levels raised in this code are "Error" and "Exception".
    /// </summary>
    internal class VoxException : System.Exception
    {
        /// <summary>
        /// The message goes both to the base exception and to Data["Message"]; the inner exception
        /// is kept as InnerException.
        /// </summary>
        internal VoxException(string arg_sFunction, string arg_sMessage, string arg_sLevel, System.Exception arg_exInnerException)
            : base(arg_sMessage, arg_exInnerException)
        {
            Data.Add("Function", arg_sFunction);
            Data.Add("Message", arg_sMessage);
            Data.Add("ErrorLevel", arg_sLevel);
        }
    } // class VoxException

    /// <summary>
    /// A form whose constructor only writes a debug log line.
    /// </summary>
    public class frmDummy : System.Windows.Forms.Form
    {
        /// <summary>
        /// OMClientAddin_Globals.g_log must be set before construction, because it is used here
        /// without a null check.
        /// </summary>
        internal frmDummy() : base()
        {
            OMClientAddin_Globals.g_log.Log(Level.Debug, "Dummy ctor");
        }
        /// <summary>
        /// Adds no cleanup of its own and passes the flag straight to the base Form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    } // class frmDummy
}
