/*
 * Wraps one Outlook inspector window and the item it shows, and feeds the fax and SMS ribbon menus
 * for it. The constructor reads the item, classifies it as new mail, read mail or voice message,
 * and hooks item and window events. Open or PageChange call Attach, which starts a background
 * search; each result reported through ProgressChanged adds labels to m_lstFaxItems or
 * m_lstSmsItems, and every stage asks the ribbon to redraw its two menus. While a new mail is
 * written, BeforeCheckNames and a growing To list run Mail_BeforeCheckNames, which rebuilds To, CC
 * and BCC with the configured fax and SMS prefix and postfix, and Send runs Mail_CheckSend to
 * compare the SMS length with the part limit. FaxOptions_Click loads and stores per-mail fax
 * options, and the window's Close unhooks everything and raises Close.
 */
using System;
using System.Windows.Forms;
using System.Text;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;

using Microsoft.Office;
using Microsoft.Office.Interop;
using Microsoft.Office.Tools.Ribbon;
using Microsoft.Office.Interop.Outlook;
using System.Collections.Generic;
using NSpring.Logging;
using System.ComponentModel;

namespace BrareMex.Client.OutlookAddin.fomClientoutl14
{
    partial class OutlookInspectorUI
    {

        /// <summary>
        /// The inspector passed to the constructor. Inspector returns it, and HookEvents casts it
        /// to InspectorEvents_10_Event to hook PageChange and Close.
        /// </summary>
        private Microsoft.Office.Interop.Outlook.Inspector m_oiOutlookInspector;
        /// <summary>
        /// The inspector's item, read once in the constructor and never replaced in this class. It
        /// is the source of the item events, the argument of the number search, and, cast to
        /// MailItem, the mail that all rewrite and option code works on.
        /// </summary>
        private object m_objCurrentItem;
        /// <summary>
        /// Set by Attach and cleared by Detach. While it is true, further Attach calls return at
        /// once, so Open and PageChange together start at most one search per attachment.
        /// </summary>
        private bool m_bAttached;

        /// <summary>
        /// Set once in the constructor by Voxing.IsVoiceMessage, for any item type. IsVoxMessage
        /// combines it with the VoxNumber setting and the new-mail flag.
        /// </summary>
        private bool m_bIsVoxMessage;
        /// <summary>
        /// Written only at the end of a full Mail_BeforeCheckNames pass, with true when any FAX or
        /// SMS recipient was found. IsFaxMessage and FaxOptions_Click read it.
        /// </summary>
        private bool m_bIsFaxMessage;
        /// <summary>
        /// Menu labels for fax and SMS numbers. FindNumbers empties both lists and ProgressChanged
        /// fills them, and GetButtonCount adds up their sizes.
        /// </summary>
        internal List<string> m_lstFaxItems;
        internal List<string> m_lstSmsItems;

        /// <summary>
        /// Raised by OutlookWindow_Close after all event handlers have been removed, with
        /// EventArgs.Empty.
        /// </summary>
        public event EventHandler Close;


        /// <summary>
        /// Type.Missing, passed as the optional display-format argument to UserProperties.Add.
        /// </summary>
        private object missing = Type.Missing;
        /// <summary>
        /// Used for menu refreshes only when no IRibbonUI was handed over through Attach(rib).
        /// Listeners receive the control id in InvalidateEventArgs.
        /// </summary>
        public event EventHandler<InvalidateEventArgs> InvalidateControl;



        #region valvinex Event-Handling

        /// <summary>
        /// Sending is only cancelled when the part limit is exceeded and the user answers No. The
        /// default button is No. Any exception lets the send go ahead.
        /// </summary>
        private void itemEvents_Send(ref bool Cancel)
        {
            try
            {
                // Mail_CheckSend returns false only when the first recipient detected as SMS has
                // subject and body longer than SmsMaxParts parts of 160 characters. Every other
                // case, including a mail with no SMS recipient, returns true and the send goes
                // ahead without a question.
                if (!Mail_CheckSend())
                {
                    // The question and caption come from the resource strings MaxSmsPartsMsg and
                    // MaxSmsPartsCpt. Answering Yes leaves Cancel as it is, so the long message is
                    // sent anyway.
                    if (MessageBox.Show(OMClientAddin_Resources.ResourceManager.GetString("MaxSmsPartsMsg"),
                                        OMClientAddin_Resources.ResourceManager.GetString("MaxSmsPartsCpt"),
                                        MessageBoxButtons.YesNo,
                                        MessageBoxIcon.Question,
                                        MessageBoxDefaultButton.Button2) == DialogResult.No)
                    {
                        // The ref parameter is how this handler stops Outlook from sending the
                        // item.
                        Cancel = true;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Runs the rewrite before Outlook checks the names itself. Cancel is never set here, so
        /// Outlook's own check still follows the rewrite.
        /// </summary>
        private void itemEvents_BeforeCheckNames(ref bool Cancel)
        {
            Mail_BeforeCheckNames();
        }

        /// <summary>
        /// Switching pages in the inspector also attaches the wrapper, in case Open did not. Attach
        /// ignores repeat calls, and any exception is dropped so the page change itself is not
        /// affected.
        /// </summary>
        private void OutlookWindow_PageChange(ref string ActivePageName)
        {
            try
            {
                this.Attach();
            }
            catch { }
        }

        /// <summary>
        /// The current item as a MailItem, or null for any other item type. Every mail-specific
        /// step checks m_bIsMail before using it.
        /// </summary>
        MailItem m_oMail;
        bool m_bIsMail = false;
        /// <summary>
        /// True only for a mail that has not been sent yet. It chooses between compose behaviour
        /// (recipient rewrite, fax options, IsFaxMessage) and read behaviour (menu refresh on each
        /// property change, IsVoxMessage).
        /// </summary>
        bool m_bIsNewMail = false;
        /// <summary>
        /// The recipient count seen at the last "To" change, set first in the constructor.
        /// Comparing against it tells an added recipient from a removed one.
        /// </summary>
        int m_iRcpCount = 0;
        /// <summary>
        /// The last To, CC and BCC texts written by Mail_BeforeCheckNames. They stay null until the
        /// first write, so the first rebuilt set never compares equal and is always written.
        /// </summary>
        string m_sPrevNewTo = null;
        string m_sPrevNewCC = null;
        string m_sPrevNewBCC = null;
        /// <summary>
        /// Re-entry guard for Mail_BeforeCheckNames, set just before the recipient loop and cleared
        /// at the end of a complete pass.
        /// </summary>
        private bool m_bCheckingNamesAllready = false;
        /// <summary>
        /// Created on first use in FaxOptions_Click and reused for every later click on this
        /// inspector.
        /// </summary>
        frmFaxOptions m_dlgFaxOptions;

        /// <summary>
        /// Outlook passes the name of the changed property. The first try block only does work for
        /// "To", since the CC and BCC cases are empty. The second block has its own try and runs
        /// for every property, so an error in the first block does not stop the menu refresh for
        /// mails being read.
        /// </summary>
        private void itemEvents_PropertyChange(string arg_sName)
        {
            try
            {
                // Recipient edits arrive here as "To". Changes to CC or BCC alone neither trigger
                // the rewrite nor update m_iRcpCount.
                switch (arg_sName)
                {
                    case "To":
                        // Unused read of the subject. A COM failure here skips the rest of the
                        // "To" case.
                        string sSub = m_oMail.Subject;
                        // For mails being read the rewrite is skipped, but the count is still
                        // brought up to date below.
                        if (m_bIsNewMail)
                        {
                            // Only a growing recipient count on a new mail triggers the rewrite,
                            // and only once subject, body or an attachment exists. Removing
                            // recipients never triggers it.
                            if (m_oMail.Recipients.Count > m_iRcpCount)
                            {
                                // Nachricht als Fax bzw SMS erkennen
                                if (m_oMail.Attachments.Count > 0 || !string.IsNullOrWhiteSpace(m_oMail.Subject) || !string.IsNullOrWhiteSpace(m_oMail.Body))
                                    Mail_BeforeCheckNames();
                            }
                        }
                        // Updated after a possible rewrite. The rewrite re-raises this event,
                        // which then stores the final count.
                        m_iRcpCount = m_oMail.Recipients.Count;
                        break;
                    case "CC":
                        break;
                    case "BCC":
                        break;
                }
            }
            catch (System.Runtime.InteropServices.COMException exC) 
            {
                // Concatenating exC.InnerException adds its ToString text, or nothing when it is
                // null, so the log line holds message, inner exception and source in that order.
                OMClientAddin_Globals.g_log.Log(Level.Exception, "OutlookInspector PropertyChange COM\n" + exC.Message + "\n" + exC.InnerException + "\n" + exC.Source);
            }
            catch (System.Exception ex) 
            {
                OMClientAddin_Globals.g_log.Log(Level.Exception, "OutlookInspector PropertyChange\n" + ex.Message + "\n" + ex.Source);
            }


            try
            {
                #region normal
                // For mails being read, the ribbon menus are refreshed after any property change.
                if (m_bIsNewMail == false)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Verbose, string.Format("Outlook Inspector PropertyChanged({0}) -> reload Ribbon", arg_sName));
                    // Only the fax and SMS menus are refreshed. Each call waits for the dummy
                    // form's thread when it comes from another thread.
                    this.RaiseInvalidateControl("mnuFaxClient");
                    this.RaiseInvalidateControl("mnuSmsClient");
                }
                #endregion
            }
            catch (System.Runtime.InteropServices.COMException exC) 
            {
                OMClientAddin_Globals.g_log.Log(Level.Exception, "OutlookInspector PropertyChange COM\n" + exC.Message + "\n" + exC.InnerException + "\n" + exC.Source);
            }
            catch (System.Exception ex) 
            {
                OMClientAddin_Globals.g_log.Log(Level.Exception, "OutlookInspector PropertyChange\n" + ex.Message + "\n" + ex.Source);
            }
        }

        /// <summary>
        /// Opening the item attaches the wrapper and may start the number search. Cancel is never
        /// set, and exceptions are dropped so the open always goes ahead.
        /// </summary>
        private void itemEvents_Open(ref bool Cancel)
        {
            try
            {
                this.Attach();
            }
            catch { }
        }

        /// <summary>
        /// Used by the PropertyChange handler, by the search callbacks and by FindNumbers, always
        /// with the ids "mnuFaxClient" or "mnuSmsClient".
        /// </summary>
        private void RaiseInvalidateControl(string controlID)
        {
            // Ribbon invalidation is routed through the hidden dummy form so it runs on that
            // form's UI thread. Without the form, nothing is invalidated.
            if (OMClientAddin_Globals.g_frmDummy != null)
            {
                // InvokeRequired is true when the caller is not on the thread that created the
                // dummy form. Invoke then runs ThreadSafeRaiseInvalidateControl on that thread and
                // blocks until it returns.
                if (OMClientAddin_Globals.g_frmDummy.InvokeRequired)
                {
                    // invoke delegate to have synchronized calls
                    OMClientAddin_Globals.g_frmDummy.Invoke(new ThreadSafeRaiseInvalidateDelegate(ThreadSafeRaiseInvalidateControl), controlID);
                }
                else
                {
                    // this should not happen, but call InvalidateControl directly to avoid side effects
                    this.ThreadSafeRaiseInvalidateControl(controlID);
                }
            }

        }
        /// <summary>
        /// Does the refresh itself and is meant to run on the dummy form's thread. Of m_ribbon and
        /// the event, only one is used, with m_ribbon first.
        /// </summary>
        private void ThreadSafeRaiseInvalidateControl(string controlID)
        {
            var r = Globals.Ribbons;
            // A ribbon handed over through Attach(rib) is invalidated directly. Otherwise
            // listeners of InvalidateControl must do it. An empty id reaches only the event path.
            if (m_ribbon != null)
            {
                if (!string.IsNullOrEmpty(controlID))
                    m_ribbon.InvalidateControl(controlID);
            }

            else if (this.InvalidateControl != null)
            {
                this.InvalidateControl(this, new InvalidateEventArgs(controlID));
            }
        }

        /// <summary>
        /// The ribbon handed over by Attach(rib). Once it is set, refreshes go straight to it and
        /// the InvalidateControl event is no longer raised.
        /// </summary>
        internal Microsoft.Office.Core.IRibbonUI m_ribbon;

        #endregion

        #region BackgroundWorker DKs

        /// <summary>
        /// Built in the constructor with cancellation and progress reporting on. It runs
        /// InspectThis on the current item, and its events come back through the three
        /// bwFindNumbers_ handlers.
        /// </summary>
        private OutlookBackgroundWorker m_bwFindNumbers = null;
        // A search asked for while the worker was still busy; it starts when the worker completes.
        private bool m_bFindNumbersAgain = false;

        /// <summary>
        /// Runs on the thread that started the worker and adds the found contact numbers to the
        /// menus. Contact UserState objects are released here after use. ExchangeUser objects are
        /// not.
        /// </summary>
        private void bwFindNumbers_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // A failure while reading a contact ends in the outer catch, which drops it without
            // logging. That contact's remaining labels are not added, and the menu refresh for
            // this report is skipped too.
            try
            {
                if (e.UserState != null)
                {
                    #region -- CallButtonDesc --
                    // A report carrying a CallButtonDesc adds nothing to the lists but still leads
                    // to the menu refresh below.
                    if (e.UserState is CallButtonDesc)
                    {
                    }
                    #endregion

                    #region -- ContactItem --
                    else if (e.UserState is ContactItem)
                    {
                        
                        // The contact is a COM object passed as UserState. All its fields are read
                        // here, on the thread that started the worker.
                        ContactItem ciCurrentContact = (ContactItem)e.UserState;
                        // Every label starts with the full name and " - ", then the resource text
                        // for the field. SMS labels come from the mobile, pager and radio fields,
                        // fax labels from the business, home and other fax fields, in that order.
                        string prefix = ciCurrentContact.FullName + " - ";
                        // Each contact field is offered with the label "FullName - kind". Empty
                        // fields are left to InsertSmsButtonString / InsertFaxButtonString.
                        OMClientAddin.InsertSmsButtonString(ref this.m_lstSmsItems,
                                                ciCurrentContact.MobileTelephoneNumber,
                                                prefix + OMClientAddin_Resources.ResourceManager.GetString("Mobile"));
                        OMClientAddin.InsertSmsButtonString(ref this.m_lstSmsItems,
                                                ciCurrentContact.PagerNumber,
                                                prefix + OMClientAddin_Resources.ResourceManager.GetString("Pager"));
                        OMClientAddin.InsertSmsButtonString(ref this.m_lstSmsItems,
                                                ciCurrentContact.RadioTelephoneNumber,
                                                prefix + OMClientAddin_Resources.ResourceManager.GetString("Radio"));

                        OMClientAddin.InsertFaxButtonString(ref this.m_lstFaxItems,
                                                ciCurrentContact.BusinessFaxNumber,
                                                prefix + OMClientAddin_Resources.ResourceManager.GetString("Business"));
                        OMClientAddin.InsertFaxButtonString(ref this.m_lstFaxItems,
                                                ciCurrentContact.HomeFaxNumber,
                                                prefix + OMClientAddin_Resources.ResourceManager.GetString("Home"));
                        OMClientAddin.InsertFaxButtonString(ref this.m_lstFaxItems,
                                                ciCurrentContact.OtherFaxNumber,
                                                prefix + OMClientAddin_Resources.ResourceManager.GetString("Other"));
                        // ReleaseComObject lowers the wrapper's reference count, so Outlook can
                        // free the contact once nothing else holds it. The local is then set to
                        // null.
                        if (ciCurrentContact != null)
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(ciCurrentContact);

                        ciCurrentContact = null; // für GarbageCollector
                    }
                    #endregion
                    #region -- ExchangeuUser --
                    else if (e.UserState is ExchangeUser)
                    {
                        // An Exchange user only supplies a mobile number, so it adds to the SMS
                        // list alone. Unlike a contact, the object is not released here.
                        ExchangeUser euecurrentuser = (ExchangeUser)e.UserState;
                        string prefix = euecurrentuser.Name + " - ";
                        OMClientAddin.InsertSmsButtonString(ref this.m_lstSmsItems,
                                                euecurrentuser.MobileTelephoneNumber,
                                                prefix + OMClientAddin_Resources.ResourceManager.GetString("Mobile"));
                    }
                    #endregion
                }

                // The menus are refreshed after every report, so they grow while the search is
                // still running.
                try
                {
                    this.RaiseInvalidateControl("mnuFaxClient");
                    this.RaiseInvalidateControl("mnuSmsClient");
                }
                catch (System.Runtime.InteropServices.COMException exC) 
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception, "OutlookInspector AddCallButtons COM\n" + exC.Message + "\n" + exC.InnerException + "\n" + exC.Source);
                }
                catch (System.Exception ex)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception, "OutlookInspector AddCallButton\n" + ex.Message + "\n" + ex.Source, "fomclientoutl Inspector ProgressChanged Exception");
                }
            }
            catch (System.Exception ex) 
            {
            }
        }

        /// <summary>
        /// Runs when DoWork has ended, whether it finished, was cancelled or failed. e.Error and
        /// e.Cancelled are not read. A rerun asked for by FindNumbers while the worker was busy
        /// starts here.
        /// </summary>
        private void bwFindNumbers_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                this.RaiseInvalidateControl("mnuFaxClient");
                this.RaiseInvalidateControl("mnuSmsClient");
                if (m_bFindNumbersAgain)
                {
                    // Cleared before the restart, so FindNumbers can set it again if the worker
                    // turns out to be busy.
                    m_bFindNumbersAgain = false;
                    FindNumbers();
                }
            }
            catch (System.Runtime.InteropServices.COMException exC) 
            {
                OMClientAddin_Globals.g_log.Log(Level.Exception, "OutlookInspector AddButtons finished COM\n" + exC.Message + "\n" + exC.InnerException + "\n" + exC.Source);
            }
            catch (System.Exception ex)
            {
                OMClientAddin_Globals.g_log.Log(Level.Exception, "OutlookInspector AddButtons finished\n" + ex.Message + "\n" + ex.Source);
            }
        }

        /// <summary>
        /// Runs on the worker's background thread, with the item from RunWorkerAsync as e.Argument.
        /// </summary>
        private void bwFindNumbers_DoWork(object sender, DoWorkEventArgs e)
        {
            // Get the BackgroundWorker that raised this event.
            OutlookBackgroundWorker worker = sender as OutlookBackgroundWorker;

            // Assign the result of the computation
            // to the Result property of the DoWorkEventArgs
            // object. This is will be available to the 
            // RunWorkerCompleted eventhandler.
            e.Result = InspectThis(e.Argument, worker, e);
        }

        /// <summary>
        /// Returns 1 for a null item and 0 otherwise. Results arrive through ProgressChanged, not
        /// through this value.
        /// </summary>
        private long InspectThis(Object item, OutlookBackgroundWorker worker, DoWorkEventArgs e)
        {
            // A null item returns 1 at once, without logging or checking for cancellation.
            if (item == null)
                return 1;
            OMClientAddin_Globals.g_log.Log(Level.Verbose, "OutlookInspector InspectThis()");

            // Check for cancel
            if (worker.CancellationPending == true)
            {
                e.Cancel = true;
                return 0;
            }

            #region scan for addresses and phone numbers
            try
            {
                // Only COM errors are caught here. Any other exception ends the worker with an
                // error in RunWorkerCompleted.
                OMClientAddin_Globals.FindNumbersInOutlookItem(worker, item, OMClientAddin_Globals.g_Settings.NumbersMinLen, OMClientAddin_Globals.g_Settings.NumbersMaxLen);
            }
            catch (System.Runtime.InteropServices.COMException exC) 
            {
                OMClientAddin_Globals.g_log.Log(Level.Exception, "OutlookInspector InspectThis COM\n" + exC.Message + "\n" + exC.InnerException + "\n" + exC.Source);
            }
            #endregion scan for addresses and phone numbers

            return 0;
        }

        #endregion
        #region Public Properties

        /// <summary>
        /// Read-only access to the wrapped inspector. The field is set once in the constructor.
        /// </summary>
        internal Microsoft.Office.Interop.Outlook.Inspector Inspector
        {
            get
            {
                return m_oiOutlookInspector;
            }
        }
        internal object CurrentItem
        {
            get
            {
                return m_objCurrentItem;
            }
        }

        internal bool Attached
        {
            get
            {
                return m_bAttached;
            }
        }
        internal bool IsVoxMessage
        {
            get
            {
                // The try covers a failing settings lookup. Any exception is read as "not a vox
                // message".
                try
                {
                    // Vox only applies to received or read mails, and only with a configured
                    // VoxNumber.
                    return (m_bIsVoxMessage == true &&
                            string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.VoxNumber) == false &&
                            m_bIsNewMail == false);
                }
                catch
                {
                    return false;
                }
            }
        }

        internal bool IsFaxMessage
        {
            get
            {
                // Any exception is read as "not a fax message".
                try
                {
                    // Fax options only apply while writing a new mail.
                    return (m_bIsFaxMessage == true && m_bIsNewMail == true);
                }
                catch
                {
                    return false;
                }
            }
        }

        #endregion

        #region Call List Content Methods
        /// <summary>
        /// Restarts the contact number search for the current item. Attach calls it, and so does
        /// the completion handler when a rerun was asked for while the worker was busy.
        /// </summary>
        internal void FindNumbers()
        {
            OMClientAddin_Globals.g_log.Log(Level.Debug, "OutlookInspector CurrentItemChanged");

            // The lists are cleared before the null check, so an inspector without an item shows
            // empty menus.
            this.m_lstFaxItems.Clear();
            this.m_lstSmsItems.Clear();
            if (this.m_objCurrentItem == null)
                return;

            // CancelAsync only sets a request flag. While the previous run is still busy, the new
            // search starts when it completes.
            m_bwFindNumbers.CancelAsync();
            // The menus are refreshed at once, so they show the emptied lists before any new
            // results arrive.
            this.RaiseInvalidateControl("mnuFaxClient");
            this.RaiseInvalidateControl("mnuSmsClient");

            if (m_bwFindNumbers.IsBusy)
                m_bFindNumbersAgain = true;
            else
                m_bwFindNumbers.RunWorkerAsync(this.m_objCurrentItem);
        }
        #endregion

        /// <summary>
        /// Wraps the inspector's window and item: hooks their events and prepares the number
        /// search. The search starts when the item opens (Attach).
        /// </summary>
        internal OutlookInspectorUI(Microsoft.Office.Interop.Outlook.Inspector inspector)
        {
            m_oiOutlookInspector = inspector;
            // The item is read once, and the wrapper stays bound to it for its whole life.
            m_objCurrentItem = inspector.CurrentItem;
            m_oMail = m_objCurrentItem as MailItem;
            m_bIsMail = m_oMail != null;
            // Sent is false for a mail still being written, so only unsent mails count as new.
            m_bIsNewMail = m_bIsMail && !m_oMail.Sent;
            // The voice-message check runs for every item type, not only for mails.
            m_bIsVoxMessage = Voxing.IsVoiceMessage(m_objCurrentItem);
            if (m_bIsMail)
                m_iRcpCount = m_oMail.Recipients.Count;
            // Both lists are created before the events are hooked, because Open and PageChange
            // reach FindNumbers, which clears them.
            m_lstFaxItems = new List<string>();
            m_lstSmsItems = new List<string>();

            // Cancellation support must be on for the CancelAsync calls in FindNumbers and Detach.
            // Progress reporting carries each found contact to ProgressChanged.
            m_bwFindNumbers = new OutlookBackgroundWorker();
            m_bwFindNumbers.WorkerSupportsCancellation = true;
            m_bwFindNumbers.WorkerReportsProgress = true;
            m_bwFindNumbers.DoWork += new DoWorkEventHandler(bwFindNumbers_DoWork);
            m_bwFindNumbers.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bwFindNumbers_RunWorkerCompleted);
            m_bwFindNumbers.ProgressChanged += new ProgressChangedEventHandler(bwFindNumbers_ProgressChanged);

            // Hooking comes last, so no event handler sees a half-built wrapper.
            HookEvents(true);
        }

        /// <summary>
        /// Adds or removes the same set of handlers, so a call with false undoes a call with true.
        /// Item events are skipped when the item does not expose ItemEvents_10_Event. The window
        /// events are always handled.
        /// </summary>
        private void HookEvents(bool bHook)
        {
            ItemEvents_10_Event itemEvents = m_objCurrentItem as ItemEvents_10_Event;
            // A direct cast, so an inspector that does not implement the events interface throws
            // InvalidCastException here instead of being skipped.
            InspectorEvents_10_Event windowEvents = (InspectorEvents_10_Event)m_oiOutlookInspector;
            if (bHook)
            {
                if (itemEvents != null)
                {
                    itemEvents.Send += itemEvents_Send;
                    itemEvents.BeforeCheckNames += itemEvents_BeforeCheckNames;
                    itemEvents.PropertyChange += itemEvents_PropertyChange;
                    itemEvents.Open += itemEvents_Open;
                    // Forward goes to a shared static handler in OMClientAddin_Globals, not to a
                    // method of this wrapper.
                    itemEvents.Forward += OMClientAddin_Globals.VoiceMessage_Forward;
                }
                windowEvents.PageChange += OutlookWindow_PageChange;
                windowEvents.Close += OutlookWindow_Close;
            }
            else
            {
                if (itemEvents != null)
                {
                    itemEvents.Send -= itemEvents_Send;
                    itemEvents.BeforeCheckNames -= itemEvents_BeforeCheckNames;
                    itemEvents.PropertyChange -= itemEvents_PropertyChange;
                    itemEvents.Open -= itemEvents_Open;
                    itemEvents.Forward -= OMClientAddin_Globals.VoiceMessage_Forward;
                }
                windowEvents.PageChange -= OutlookWindow_PageChange;
                windowEvents.Close -= OutlookWindow_Close;
            }
        }

        /// <summary>
        /// The window closes: its events are unhooked, so that the item, if opened again, is
        /// served by the new window's wrapper only.
        /// </summary>
        private void OutlookWindow_Close()
        {
            // Handlers are removed before Close is raised, so no item event reaches this wrapper
            // after its listeners have let go of it.
            HookEvents(false);
            if (Close != null)
                Close(this, EventArgs.Empty);
        }

        /// <summary>
        /// Runs once per window; starts the number search unless it is left to the find button.
        /// </summary>
        internal void Attach()
        {
            if (m_bAttached)
                return;
            OMClientAddin_Globals.g_log.Log(Level.Debug, "OutlookInspector Attach()");
            m_bAttached = true;
            // With NoAutoFindEmailInspector set, m_bAttached is still set to true, so later Attach
            // calls do not start the search either. The lists stay empty until FindNumbers is
            // called from elsewhere.
            if (!OMClientAddin_Globals.g_Settings.NoAutoFindEmailInspector)
                FindNumbers();
        }

        /// <summary>
        /// The ribbon is stored before attaching, so refreshes from the first search already go
        /// straight to it. When the wrapper is already attached, only the ribbon is replaced.
        /// </summary>
        internal void Attach(Microsoft.Office.Core.IRibbonUI rib)
        {
            this.m_ribbon = rib;
            this.Attach();
        }

        /// <summary>
        /// Total entries in both menus. It is 0 before the search has run, while
        /// NoAutoFindEmailInspector keeps it from starting, or when nothing was found.
        /// </summary>
        internal long GetButtonCount()
        {
            return m_lstFaxItems.Count + m_lstSmsItems.Count;
        }

        /// <summary>
        /// Test if sms does not exceed MaxParts before sending
        /// </summary>
        private bool Mail_CheckSend()
        {
            // Returns true, meaning "allow sending", whenever the item is not a mail, has no
            // recipients, has address extension switched off, or has no usable part limit.
            if (!m_bIsMail)
                return true;

            OMClientAddin_Globals.g_log.Log(Level.Debug, "OutlookInspector Mail_CheckSend start");
            // The recipients collection is read once and then indexed from 1 in the loop below.
            Recipients oRecipients = this.m_oMail.Recipients;
            if (oRecipients == null)
            {
                OMClientAddin_Globals.g_log.Log(Level.Warning, "OutlookInspector Mail_CheckSend: there are no recipients");
                return true;
            }
            if (oRecipients.Count < 1)
            {
                OMClientAddin_Globals.g_log.Log(Level.Warning, "OutlookInspector Mail_CheckSend: there are no recipients");
                return true;
            }
            if (!OMClientAddin_Globals.g_Settings.AddrExtSmsEnabled &&
                !OMClientAddin_Globals.g_Settings.AddrExtFaxEnabled)
            {
                OMClientAddin_Globals.g_log.Log(Level.Verbose, "OutlookInspector Mail_CheckSend: AddressExtension not enabled in settings");
                return true;
            }
            // SmsMaxParts below 1 means no limit is set, and the length check is skipped.
            if (OMClientAddin_Globals.g_Settings.SmsMaxParts < 1)
            {
                OMClientAddin_Globals.g_log.Log(Level.Verbose, "OutlookInspector Mail_CheckSend: MaxSmsParts unknown");
                return true;
            }

            // Set by a resolved SMS entry, by a configured SMS prefix with postfix or postfix
            // alone, or by a number start. Once true it stays true for every later recipient in
            // the loop.
            bool bSms = false; // any SMS messages

            // The loop ends at the first recipient whose number counts as SMS. Recipients before
            // it that are not SMS have no effect.
            for (int i = 1; i <= oRecipients.Count; i++)
            {
                // The indexer is outside the try, so a failure here leaves Mail_CheckSend, and the
                // Send handler then lets the send go ahead.
                Recipient oRecipient = oRecipients[i];
                try
                {
                    // Empty starting strings keep the string tests below from failing on null when
                    // the recipient has no address.
                    AddressEntry oaae = null;
                    string sRcpName = "";
                    string sRcpAddr = "";
                    // Address is null for text that Outlook has not matched to an entry. Name and
                    // address then stay empty, and no number can be found later in the loop.
                    if (oRecipient.Address != null)
                    {
                        oaae = oRecipient.AddressEntry;
                        sRcpName = oaae.Name;
                        sRcpAddr = oaae.Address;

                        if (oRecipient.Resolved)
                        {
                            // Only the SMS type has any effect here. The other cases do nothing.
                            switch (oaae.Type)
                            {
                                case "EX":
                                    break;
                                case "FAX":
                                    break;
                                case "GAL":
                                    break;
                                case "GROUP":
                                    break;
                                case "MAPIPDL":
                                    break;
                                case "ONEOFF":
                                    break;
                                case "SMS":
                                    bSms = true;
                                    break;
                                case "SMTP":
                                    break;
                            }
                            // For a resolved recipient this test uses the raw postfix and is
                            // case-sensitive. The name tests below lower-case both sides.
                            if (!String.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix) &&
                                oaae.Address.EndsWith(OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix))
                            {
                                bSms = true;
                            }
                        }
                    }
                    // Prefix and postfix are only stripped from the display name. The configured
                    // prefixes or postfixes mark the number as SMS before any number-start rule is
                    // checked.
                    if (!String.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.AddrExtSmsPrefix) &&
                        sRcpName.ToLower().StartsWith(OMClientAddin_Globals.g_Settings.AddrExtSmsPrefix.ToLower()))
                    {
                        // Example with prefix "sms:" and postfix ".sms": the name "SMS:0171
                        // 55.sms" loses "sms:" because the test lower-cases both sides, giving
                        // "0171 55.sms", and then loses ".sms", giving "0171 55" in both strings.
                        sRcpAddr = sRcpName.Substring(OMClientAddin_Globals.g_Settings.AddrExtSmsPrefix.Length);
                        sRcpName = sRcpAddr;
                        if (sRcpName.ToLower().EndsWith(OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix.ToLower()))
                        {
                            sRcpAddr = sRcpName.Substring(0, sRcpName.Length - OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix.Length);
                            sRcpName = sRcpAddr;
                            bSms = true;
                        }
                    }
                    else if (!String.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix) &&
                             sRcpName.ToLower().EndsWith(OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix.ToLower()))
                    {
                        // Postfix-only form: with postfix ".sms", the name "0171 55.sms" becomes
                        // "0171 55" and counts as SMS.
                        sRcpAddr = sRcpName.Substring(0, sRcpName.Length - OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix.Length);
                        sRcpName = sRcpAddr;
                        bSms = true;
                    }
                    else if (sRcpName.Contains(":") || sRcpName.Contains("|"))
                    {
                        string[] words = sRcpName.Split(new string[] { ":", "|" }, StringSplitOptions.RemoveEmptyEntries);
                        if (words.Length > 1)
                        {
                            sRcpName = words[0];
                            sRcpAddr = words[1];
                        }
                    }


                    // any phone number at all?
                    if (!sRcpAddr.Contains("@"))
                    {
                        if (OMClientAddin_Globals.g_Settings.AddrExtSmsEnabled ||
                            OMClientAddin_Globals.g_Settings.AddrExtFaxEnabled)
                        {
                            List<string> lstOrgNumbers = null;
                            // NumberGrab is called with 1 as the lower bound here rather than
                            // NumbersMinLen, so short digit runs count as numbers too. Only the
                            // first number found is used.
                            if (OMClient_Globals.NumberGrab(sRcpAddr,
                                                            1,
                                                            OMClientAddin_Globals.g_Settings.NumbersMaxLen,
                                                            true,
                                                            out lstOrgNumbers) > 0)
                            {
                                if (lstOrgNumbers.Count > 1)
                                    OMClientAddin_Globals.g_log.Log(Level.Warning,
                                                                    String.Format("OutlookInspector Mail_CheckSend: {0} are more than 1 phone number", sRcpAddr));
                                string s = lstOrgNumbers[0];
                                s = ReplaceNonNumeric(s);
                                // A number whose digits start with one of AddrExtSmsStarts is
                                // counted as SMS even without a prefix or postfix.
                                if (!bSms)
                                    foreach (string sPrefix in OMClientAddin_Globals.g_Settings.AddrExtSmsStarts)
                                    {
                                        if (s.StartsWith(sPrefix))
                                        {
                                            bSms = true;
                                            break;
                                        }
                                    }
                                if (bSms)
                                {
                                    // The 2 added for a non-empty subject
                                    // counts the separator between subject and body in the
                                    // estimate.
                                    string sMsgSubj = m_oMail.Subject ?? "";
                                    string sMsgBody = m_oMail.Body ?? "";
                                    // For example, the subject "Hi" and a 150-character body give
                                    // 2 + 2 + 150 = 154 characters, which is one part.
                                    long iLen = 0;
                                    if (!string.IsNullOrEmpty(sMsgSubj))
                                        iLen += 2;
                                    iLen += sMsgSubj.Length;
                                    iLen += sMsgBody.Length;
                                    OMClientAddin_Globals.g_log.Log(Level.Info,
                                                                    String.Format("OutlookInspector Mail_CheckSend: sms length is approximately {0} characters",
                                                                                  iLen));

                                    long iRem = 0;
                                    // 160 characters per part, with full parts in iDiv and
                                    // leftover characters in iRem. For example, 330 characters
                                    // with SmsMaxParts 2 gives iDiv 2 and iRem 10, so the method
                                    // returns false. 320 characters gives 2 and 0, so it returns
                                    // true.
                                    long iDiv = Math.DivRem(iLen, 160, out iRem);
                                    if (iDiv < OMClientAddin_Globals.g_Settings.SmsMaxParts)
                                        return true;
                                    if (iDiv == OMClientAddin_Globals.g_Settings.SmsMaxParts &&
                                        iRem == 0)
                                        return true;
                                    // The first SMS recipient found decides the result for the
                                    // whole mail. Any of the three returns, or the break below,
                                    // ends the scan. Later recipients are never looked at.
                                    if (iDiv >= OMClientAddin_Globals.g_Settings.SmsMaxParts)
                                        return false;
                                    break;
                                }
                            }
                        }
                    }
                }
                catch
                {
                    
                }
            }
            // Reached when no recipient counts as SMS, when every recipient failed inside the try,
            // or when every address contained '@'.
            return true;
        }
        /// <summary>
        /// Rebuilds the To, CC and BCC texts from the current recipients, so that fax and SMS
        /// numbers carry the configured prefix and postfix. The texts are then written back and
        /// resolved. It is called from BeforeCheckNames, from a growing To list and from
        /// FaxOptions_Click. Errors outside the per-recipient try end in the outer catch, which
        /// drops them silently.
        /// </summary>
        private void Mail_BeforeCheckNames()
        {
            try
            {
                if (!this.m_bIsMail)
                    return;

                // Guards against re-entry. Setting To/CC/BCC below raises PropertyChange("To"),
                // which calls this method again. The flag is only reset on the normal path, so an
                // exception outside the per-recipient catch leaves it true for the rest of this
                // inspector's life.
                if (m_bCheckingNamesAllready)
                    return;

                // A missing FaxNumber setting is only logged. The rewrite still goes ahead.
                if (string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.FaxNumber))
                {
                    OMClientAddin_Globals.g_log.Log(Level.Warning,
                                                    "OutlookInspector Mail_BeforeCheckNames: User has no Faxaddress ");
                }

                OMClientAddin_Globals.g_log.Log(Level.Debug, "OutlookInspector Mail_BeforeCheckNames start");
                Recipients oRecipients = this.m_oMail.Recipients;
                if (oRecipients == null)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Warning,
                                                    "OutlookInspector Mail_BeforeCheckNames: there are no recipients");
                    return;
                }
                if (oRecipients.Count < 1)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Warning,
                                                    "OutlookInspector Mail_BeforeCheckNames: there are no recipients");
                    return;
                }
                if (!OMClientAddin_Globals.g_Settings.AddrExtSmsEnabled &&
                    !OMClientAddin_Globals.g_Settings.AddrExtFaxEnabled)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Verbose, "OutlookInspector Mail_BeforeCheckNames: AddressExtension not enabled in settings");
                    return;
                }

                bool bIsFax = false; // any fax messages

                // Set only after all early returns, so those returns never leave the flag stuck.
                m_bCheckingNamesAllready = true;
                string sOldTo = m_oMail.To;
                string sOldCC = m_oMail.CC;
                string sOldBCC = m_oMail.BCC;
                // Each list starts with a single space and every entry ends in ';'. m_sPrevNew* is
                // compared against these exact strings.
                string sNewTo = " ";
                string sNewCC = " ";
                string sNewBCC = " ";

                {
                    // Recipients is a 1-based COM collection. Each iteration appends exactly one
                    // entry for the recipient to the matching To/CC/BCC string, or none if an
                    // exception is caught. A 'continue' marks the entry as already written.
                    for (int i = 1; i <= oRecipients.Count; i++)
                    {
                        // Indexing happens outside the per-recipient try, so a failure here leaves
                        // the loop through the outer catch and none of the rebuilt texts are
                        // written.
                        Recipient oRecipient = oRecipients[i];
                        {
                            #region normalize name, number and type from recipient
                            try
                            {
                                AddressEntry oaee = null;
                                string sRcpName = null;
                                string sRcpAddr = null;
                                if (oRecipient.Address != null)
                                {
                                    oaee = oRecipient.AddressEntry;
                                    sRcpName = oaee.Name;
                                    sRcpAddr = oaee.Address;

                                    if (oRecipient.Resolved)
                                    {
                                        // Format is "Name[Type:Address]". It is passed back as the
                                        // recipient text so that Outlook resolves the same entry
                                        // again.
                                        string sNewAddr = String.Format("{0}[{1}:{2}]", oRecipient.Name, oaee.Type, oRecipient.Address);
                                        OMClientAddin_Globals.g_log.Log(Level.Info,
                                                                        String.Format("OutlookInspector Mail_BeforeCheckNames: check resolved recipient '{0}'", 
                                                                                      sNewAddr));
                                        switch (oaee.Type)
                                        {
                                            case "FAX":
                                            case "SMS":
                                                // Both FAX and SMS set the same flag. bIsFax means
                                                // "any gateway recipient". It is never reset inside
                                                // the loop, so one gateway recipient also affects
                                                // the cloud handling of every later recipient.
                                                bIsFax = true;
                                                break;
                                            case "EX":
                                                // With AddrExtEXAddr2Name, Exchange recipients are
                                                // written back by display name instead of the typed
                                                // form.
                                                if (OMClientAddin_Globals.g_Settings.AddrExtEXAddr2Name)
                                                    sNewAddr = oRecipient.Name;
                                                break;
                                            case "SMTP":
                                                // do nothing
                                                break;
                                            default:
                                                break;
                                        }

                                        // This EndsWith is case-sensitive, unlike the name checks
                                        // further down.
                                        if ((!String.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.AddrExtFaxPostfix) && oaee.Address.EndsWith(OMClientAddin_Globals.g_Settings.AddrExtFaxPostfix)) ||
                                            (!String.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix) && oaee.Address.EndsWith(OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix)))
                                            bIsFax = true;

                                        // In cloud mode, FAX/SMS entries drop their typed form.
                                        // Only the part after the last '@' is kept as the address,
                                        // and sNewAddr is cleared so that the name/number parsing
                                        // below runs for them.
                                        if (bIsFax && OMClientAddin_Globals.g_Settings.AddrExtInTheCloud)
                                        {
                                            switch (oaee.Type)
                                            {
                                                case "EX":
                                                    // do nothing
                                                    break;
                                                case "FAX":
                                                case "SMS":
                                                    {
                                                        // DisplayName - >hide SMTP part
                                                        sRcpName = oRecipient.Name;
                                                        // hide SMTP part
                                                        if (oRecipient.Address.Contains("@"))
                                                        {
                                                            // Only the text after the last '@' is kept. For
                                                            // example, the address "gw@0301234" keeps "0301234".
                                                            sRcpAddr = oRecipient.Address.Substring(oRecipient.Address.LastIndexOf('@') + 1);
                                                        }
                                                        else
                                                        {
                                                            sRcpAddr = oRecipient.Address;
                                                        }
                                                        sNewAddr = null;
                                                    }
                                                    break;
                                                default:
                                                    // do nothing
                                                    break;
                                            }
                                        }

                                        // An already resolved recipient that is not rewritten
                                        // keeps its typed form and skips the parsing below.
                                        if (!String.IsNullOrEmpty(sNewAddr))
                                        {
                                            // Outlook recipient Type 2 is CC and 3 is BCC. Type 1
                                            // and any other value go to To. The same mapping is
                                            // used by every list append in this method and in the
                                            // two helpers.
                                            switch (oRecipient.Type)
                                            {
                                                case 2:
                                                    sNewCC = sNewCC + sNewAddr + ";";
                                                    break;
                                                case 3:
                                                    sNewBCC = sNewBCC + sNewAddr + ";";
                                                    break;
                                                case 1:
                                                default:
                                                    sNewTo = sNewTo + sNewAddr + ";";
                                                    break;
                                            }

                                            OMClientAddin_Globals.g_log.Log(Level.Info,
                                                                            String.Format("OutlookInspector Mail_BeforeCheckNames: added {0} ", 
                                                                                          sNewAddr));
                                            // continue skips all parsing below, because the entry
                                            // has already been appended.
                                            continue;
                                        }

                                        // A resolved recipient only falls through to the parsing
                                        // when cloud mode is on and a gateway recipient has been
                                        // seen. Otherwise it is dropped from the rebuilt lists.
                                        if (!OMClientAddin_Globals.g_Settings.AddrExtInTheCloud || !bIsFax)
                                            continue;
                                    }
                                    else
                                    {
                                        // Built only for the log line. The unresolved recipient
                                        // then goes through the parsing below with its entry name
                                        // and address.
                                        string sNewAddr = String.Format("<{0}>{1}", sRcpName, sRcpAddr);
                                        OMClientAddin_Globals.g_log.Log(Level.Info,
                                                                        String.Format("OutlookInspector Mail_BeforeCheckNames: check unresolved recipient '{0}'",
                                                                                      sNewAddr));
                                    }
                                }
                                else
                                {
                                    // An entry without an address is just typed text, so the name
                                    // doubles as the address to be parsed.
                                    sRcpName = oRecipient.Name;
                                    sRcpAddr = oRecipient.Name;
                                    string sNewAddr = String.Format("<{0}>{1}", sRcpName, sRcpAddr);
                                    OMClientAddin_Globals.g_log.Log(Level.Info,
                                                                    String.Format("OutlookInspector Mail_BeforeCheckNames: check unresolved recipient '{0}'",
                                                                                  sNewAddr));
                                }

                                //
                                // test address like "name:SMS[prefixname:SMS@host]"
                                //
                                System.Text.RegularExpressions.Regex regex =
                                    new System.Text.RegularExpressions.Regex(@".*\[.+\:.+\]");
                                // Text that already holds a "[type:address]" part is copied
                                // unchanged, so a second pass does not wrap it again.
                                if (regex.IsMatch(sRcpAddr))
                                {
                                    switch (oRecipient.Type)
                                    {
                                        case 2:
                                            sNewCC = sNewCC + sRcpAddr + ";";
                                            break;
                                        case 3:
                                            sNewBCC = sNewBCC + sRcpAddr + ";";
                                            break;
                                        case 1:
                                        default:
                                            sNewTo = sNewTo + sRcpAddr + ";";
                                            break;
                                    }

                                    OMClientAddin_Globals.g_log.Log(Level.Info, 
                                                                    String.Format("OutlookInspector Mail_BeforeCheckNames: added {0} ", sRcpAddr));
                                    continue;
                                }

                                // test name: SMS-name, name-fax
                                // eventually set sRcpName and sRcpAddr
                                bool bIsSms = false;
                                bool bIsFaxNumber = false;
                                #region normalize fax name
                                // The fax prefix is checked before the SMS prefix, then the fax
                                // postfix before the SMS postfix. If the settings overlap, the
                                // first match wins. A prefix match only counts as fax/SMS when the
                                // postfix is also present. Otherwise only the prefix is removed.
                                if ( !string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.AddrExtFaxPrefix) &&
                                    sRcpName.ToLower().StartsWith(OMClientAddin_Globals.g_Settings.AddrExtFaxPrefix.ToLower()))
                                {
                                    // Example with prefix "fax:" and postfix ".fax": the name
                                    // "FAX:0301234.fax" first becomes "0301234.fax" and then
                                    // "0301234", and it counts as fax.
                                    sRcpAddr = sRcpName.Substring(OMClientAddin_Globals.g_Settings.AddrExtFaxPrefix.Length);
                                    sRcpName = sRcpAddr;
                                    // A null AddrExtFaxPostfix throws here. The per-recipient
                                    // catch swallows it, so this recipient is then missing from
                                    // the rebuilt lists.
                                    if (sRcpName.ToLower().EndsWith(OMClientAddin_Globals.g_Settings.AddrExtFaxPostfix.ToLower()))
                                    {
                                        sRcpAddr = sRcpName.Substring(0, sRcpName.Length - OMClientAddin_Globals.g_Settings.AddrExtFaxPostfix.Length);
                                        sRcpName = sRcpAddr;
                                        bIsFaxNumber = true;
                                    }
                                }
                                #endregion normalize fax name
                                #region normalize sms name
                                else if (!String.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.AddrExtSmsPrefix) &&
                                         sRcpName.ToLower().StartsWith(OMClientAddin_Globals.g_Settings.AddrExtSmsPrefix.ToLower()))
                                {
                                    sRcpAddr = sRcpName.Substring(OMClientAddin_Globals.g_Settings.AddrExtSmsPrefix.Length);
                                    sRcpName = sRcpAddr;
                                    if (sRcpName.ToLower().EndsWith(OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix.ToLower()))
                                    {
                                        sRcpAddr = sRcpName.Substring(0, sRcpName.Length - OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix.Length);
                                        sRcpName = sRcpAddr;
                                        bIsSms = true;
                                    }
                                }
                                #endregion normalize sms name
                                else if (!string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.AddrExtFaxPostfix) &&
                                         sRcpName.ToLower().EndsWith(OMClientAddin_Globals.g_Settings.AddrExtFaxPostfix.ToLower()))
                                {
                                    sRcpAddr = sRcpName.Substring(0, sRcpName.Length - OMClientAddin_Globals.g_Settings.AddrExtFaxPostfix.Length);
                                    sRcpName = sRcpAddr;
                                    bIsFaxNumber = true;
                                }
                                else if (!string.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix) &&
                                         sRcpName.ToLower().EndsWith(OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix.ToLower()))
                                {
                                    sRcpAddr = sRcpName.Substring(0, sRcpName.Length - OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix.Length);
                                    sRcpName = sRcpAddr;
                                    bIsSms = true;
                                }
                                else if (sRcpName.Contains(":") || sRcpName.Contains("|"))
                                {
                                    // For example, "Desk:0301234" gives the name "Desk" and the
                                    // address "0301234". With a single piece, such as ":0301234",
                                    // both strings stay as they were.
                                    string[] words = sRcpName.Split(new string[] { ":", "|" }, StringSplitOptions.RemoveEmptyEntries);
                                    if (words.Length > 1)
                                    {
                                        sRcpName = words[0];
                                        sRcpAddr = words[1];
                                    }
                                }
                                else
                                {
                                    // The text is kept unchanged. A number inside it can still be
                                    // found below, and it can then be marked by the number-start
                                    // rule.
                                    OMClientAddin_Globals.g_log.Log(Level.Info,
                                                                    String.Format("OutlookInspector Mail_BeforeCheckNames: {0} doesn't contain configured prefix or postfix", 
                                                                                  sRcpName));
                                }

                                // suche rufnummer
                                if (!sRcpAddr.Contains("@"))
                                {
                                    // The method has already returned when both extensions are
                                    // off, so this test holds whenever this point is reached.
                                    if (OMClientAddin_Globals.g_Settings.AddrExtSmsEnabled || OMClientAddin_Globals.g_Settings.AddrExtFaxEnabled)
                                    {
                                        List<string> lstOrgNumbers = null;
                                        // A lower bound of 1 lets short digit runs count as
                                        // numbers. When none is found, the recipient is written
                                        // back by its name at the bottom of the loop body.
                                        if (OMClient_Globals.NumberGrab(sRcpAddr,
                                                                        1,
                                                                        OMClientAddin_Globals.g_Settings.NumbersMaxLen, 
                                                                        true, 
                                                                        out lstOrgNumbers) > 0)
                                        {
                                            if (lstOrgNumbers.Count > 1)
                                                OMClientAddin_Globals.g_log.Log(Level.Warning, 
                                                                                String.Format("OutlookInspector Mail_BeforeCheckNames: {0} are more than 1 phone number", sRcpAddr));
                                            // Only the first number found is used, reduced to
                                            // digits, '+', 'i' and 'I'. For example, "+49 (30)
                                            // 123-45" becomes "+493012345".
                                            sRcpAddr = lstOrgNumbers[0];
                                            sRcpAddr = ReplaceNonNumeric(sRcpAddr);
                                            // The number-start rule only applies when neither a
                                            // fax nor an SMS marker was found in the name. An
                                            // explicit fax marker is never overruled.
                                            if (!bIsSms && !bIsFaxNumber)
                                                foreach (string sPrefix in OMClientAddin_Globals.g_Settings.AddrExtSmsStarts)
                                                {
                                                    if (sRcpAddr.StartsWith(sPrefix))
                                                    {
                                                        bIsSms = true;
                                                        break;
                                                    }
                                                }
                                            // A number that matches no SMS rule is treated as fax
                                            // by default. With fax extension off, both parts then
                                            // stay empty and AddNonPhoneNumber writes the name
                                            // alone.
                                            string sAddrExtPrefix, sAddrExtPostfix;
                                            sAddrExtPostfix = string.Empty;
                                            sAddrExtPrefix = string.Empty;
                                            // When SMS is detected but SMS extension is off,
                                            // neither branch applies and both parts stay empty.
                                            // The number is then written back as a plain name.
                                            if (bIsSms && OMClientAddin_Globals.g_Settings.AddrExtSmsEnabled)
                                            {
                                                sAddrExtPostfix = OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix;
                                                sAddrExtPrefix = OMClientAddin_Globals.g_Settings.AddrExtSmsPrefix;
                                            }
                                            else if (!bIsSms && OMClientAddin_Globals.g_Settings.AddrExtFaxEnabled)
                                            {
                                                sAddrExtPostfix = OMClientAddin_Globals.g_Settings.AddrExtFaxPostfix;
                                                sAddrExtPrefix = OMClientAddin_Globals.g_Settings.AddrExtFaxPrefix;
                                            }

                                            if (!string.IsNullOrEmpty(sAddrExtPostfix) || !string.IsNullOrEmpty(sAddrExtPrefix))
                                            {
                                                // If the name holds "<...>" in that order, the whole
                                                // name is wrapped instead of the number.
                                                if (sRcpName.Contains("<") && sRcpName.Contains(">") && sRcpName.IndexOf("<") < sRcpName.IndexOf(">"))
                                                    sRcpAddr = string.Format("{0}{1}{2}", sAddrExtPrefix, sRcpName, sAddrExtPostfix);
                                                else
                                                    sRcpAddr = string.Format("{0}{1}{2}", sAddrExtPrefix, sRcpAddr, sAddrExtPostfix);
                                                // A postfix containing '@' makes a full gateway mail
                                                // address. In cloud mode with no prefix, it is
                                                // written as an explicit "[SMTP:...]" entry.
                                                if (sRcpAddr.Contains("@"))
                                                {
                                                    switch (oRecipient.Type)
                                                    {
                                                        case 2:
                                                            if (OMClientAddin_Globals.g_Settings.AddrExtInTheCloud && 
                                                                string.IsNullOrEmpty(sAddrExtPrefix))
                                                                sNewCC = sNewCC + sRcpName.Trim() + " [SMTP:" + sRcpAddr + "];";
                                                            else
                                                                sNewCC = sNewCC + sRcpName.Trim() + " " + sRcpAddr + ";";
                                                            break;
                                                        case 3:
                                                            if (OMClientAddin_Globals.g_Settings.AddrExtInTheCloud && 
                                                                string.IsNullOrEmpty(sAddrExtPrefix))
                                                                sNewBCC = sNewBCC + sRcpName.Trim() + " [SMTP:" + sRcpAddr + "];";
                                                            else
                                                                sNewBCC = sNewBCC + sRcpName.Trim() + " " + sRcpAddr + ";";
                                                            break;
                                                        case 1:
                                                        default:
                                                            if (OMClientAddin_Globals.g_Settings.AddrExtInTheCloud && 
                                                                string.IsNullOrEmpty(sAddrExtPrefix))
                                                                sNewTo = sNewTo + sRcpName.Trim() + " [SMTP:" + sRcpAddr + "];";
                                                            else
                                                                sNewTo = sNewTo + sRcpName.Trim() + " " + sRcpAddr + ";";
                                                            break;
                                                    }
                                                }
                                                else
                                                {
                                                    // Without '@' in the wrapped text, AddPhoneNumber
                                                    // appends the same "Name Number;" form. The number
                                                    // passed already carries the prefix and postfix.
                                                    AddPhoneNumber(ref sNewTo, ref sNewCC, ref sNewBCC, oRecipient, sRcpName, sRcpAddr, sAddrExtPrefix);
                                                }
                                                // Marks the mail as a gateway mail even if the
                                                // recipient was typed as a plain number.
                                                bIsFax = true;
                                                continue;
                                            }

                                            // Reached when neither prefix nor postfix applies, for
                                            // example an SMS number while SMS extension is off.
                                            // The number is dropped and only the name is written.
                                            AddNonPhoneNumber(ref sNewTo, ref sNewCC, ref sNewBCC, oRecipient.Type, sRcpName, sRcpAddr);
                                            continue;
                                        }
                                    }
                                }
                                // Fallback for mail addresses, text without a number, and text
                                // where no number was found. Only sRcpName is written, after any
                                // prefix or postfix was stripped from it.
                                AddNonPhoneNumber(ref sNewTo, ref sNewCC, ref sNewBCC, oRecipient.Type, sRcpName, sRcpAddr);
                            }
                            #endregion normalize name, number and type from recipient
                            #region loop over recipients

                            catch (System.Runtime.InteropServices.COMException exC) 
                            {
                                // A failing recipient is logged and left out of the rebuilt texts,
                                // and the loop goes on with the next one.
                                OMClientAddin_Globals.g_log.Log(Level.Exception, "OutlookInspector Mail_BeforeCheckNames: COM:\n" + exC.Message + "\n" + exC.InnerException + "\n" + exC.Source);
                            }
                            catch (System.Exception ex)
                            {
                                OMClientAddin_Globals.g_log.Log(Level.Exception, "OutlookInspector Mail_BeforeCheckNames:\n" + ex.Message + "\n" + ex.Source);
                            }
                        }
                    }
                    #endregion loop over recipients

                    #region Fix BCC, CC and To values in MailItems
                    // '&' here is a non-short-circuit AND on bools, so both sides are always
                    // evaluated. The version test compares only the leading major number of the
                    // Outlook version string.
                    if ((OMClientAddin_Globals.g_MapiSession.Application.Version.StartsWith("14") ||
                         OMClientAddin_Globals.g_MapiSession.Application.Version.StartsWith("15") ||
                         OMClientAddin_Globals.g_MapiSession.Application.Version.StartsWith("16") ||
                         OMClientAddin_Globals.g_Settings.AddrExtInTheCloud) &
                        bIsFax)
                    {
                        // Writing To/CC/BCC raises PropertyChange. Skipping identical values stops
                        // the same rewrite from being repeated.
                        if (m_sPrevNewBCC != sNewBCC ||
                            m_sPrevNewCC != sNewCC ||
                            m_sPrevNewTo != sNewTo)
                        {
                            // BCC and CC are set before To. Setting To is what raises the "To"
                            // PropertyChange, so by then the other lists are already in place.
                            m_oMail.BCC = m_sPrevNewBCC = sNewBCC;
                            m_oMail.CC = m_sPrevNewCC = sNewCC;
                            m_oMail.To = m_sPrevNewTo = sNewTo;
                            // ResolveAll turns the rewritten texts into resolved entries. Its
                            // result is not checked.
                            m_oMail.Recipients.ResolveAll();
                        }
                        else
                        {
                            // The rebuilt texts match the last ones written, so the mail is left
                            // untouched.
                            OMClientAddin_Globals.g_log.Log(Level.Info,
                                                            "OutlookInspector Mail_BeforeCheckNames: no RecipientChange -> ignore checked names\n");
                        }
                    }
                    #endregion

                    // Only set after a complete pass, so IsFaxMessage reflects the latest
                    // recipient list.
                    this.m_bIsFaxMessage = bIsFax;

                    this.m_bCheckingNamesAllready = false;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Appends "Name Number;" to the list for the recipient type: 2 = CC, 3 = BCC, anything
        /// else = To. In cloud mode without a prefix, the number is written as "[SMTP:number]".
        /// </summary>
        private static void AddPhoneNumber(ref string sNewTo, 
                                           ref string sNewCC, 
                                           ref string sNewBCC, 
                                           Recipient rcp, 
                                           string sName, 
                                           string sNumber, 
                                           string sAddrExtPrefix)
        {
            // Same layout as the '@' branch in Mail_BeforeCheckNames. For example, the name " Desk
            // " and the number "fax:0301234" with prefix "fax:" give "Desk fax:0301234;", because
            // the name is trimmed and the prefix is not empty.
            switch (rcp.Type)
            {
                case 2:
                    if (OMClientAddin_Globals.g_Settings.AddrExtInTheCloud && string.IsNullOrEmpty(sAddrExtPrefix))
                        sNewCC = sNewCC + string.Format("{0} [SMTP:{1}];", sName.Trim(), sNumber);
                    else
                        sNewCC = sNewCC + string.Format("{0} {1};", sName.Trim(), sNumber);
                    break;
                case 3:
                    if (OMClientAddin_Globals.g_Settings.AddrExtInTheCloud && string.IsNullOrEmpty(sAddrExtPrefix))
                        sNewBCC = sNewBCC + string.Format("{0} [SMTP:{1}];", sName.Trim(), sNumber);
                    else
                        sNewBCC = sNewBCC + string.Format("{0} {1};", sName.Trim(), sNumber);
                    break;
                case 1:
                default:
                    if (OMClientAddin_Globals.g_Settings.AddrExtInTheCloud && string.IsNullOrEmpty(sAddrExtPrefix))
                        sNewTo = sNewTo + string.Format("{0} [SMTP:{1}];", sName.Trim(), sNumber);
                    else
                        sNewTo = sNewTo + string.Format("{0} {1};", sName.Trim(), sNumber);
                    break;
            }

            OMClientAddin_Globals.g_log.Log(Level.Info,
                                            String.Format("OutlookInspector Mail_BeforeCheckNames: added {0} ", sNumber));
        }

        /// <summary>
        /// Keeps digits, '+', 'i' and 'I' and drops everything else. Null or empty input gives "".
        /// </summary>
        private string ReplaceNonNumeric(string sNumber)
        {
            if (string.IsNullOrEmpty(sNumber))
                return "";
            System.Text.StringBuilder sb = new StringBuilder();
            // The regex is matched against one character at a time. Letters other than 'i' and 'I'
            // are dropped, so "0800-CALLME" becomes "0800".
            System.Text.RegularExpressions.Regex regex =
                new System.Text.RegularExpressions.Regex(@"[\d\+iI]"); // cleanup numbers
            char[] charArray = sNumber.ToCharArray();
            foreach (char c in charArray)
            {
                if (regex.IsMatch(c.ToString()))
                    sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// The recipient is written back by name alone. sNumber is only logged.
        /// </summary>
        private void AddNonPhoneNumber(ref string sNewTo, 
                                       ref string sNewCC, 
                                       ref string sNewBCC, 
                                       int rcpType, 
                                       string sName, 
                                       string sNumber)
        {
            // The name is appended untrimmed, unlike in AddPhoneNumber. For example, " Desk" on a
            // CC recipient adds " Desk;" to the CC text.
            switch (rcpType)
            {
                case 2:
                    sNewCC = sNewCC + sName  + ";";
                    break;
                case 3:
                    sNewBCC = sNewBCC + sName + ";";
                    break;
                case 1:
                default:
                    sNewTo = sNewTo + sName + ";";
                    break;
            }

            OMClientAddin_Globals.g_log.Log(Level.Info,
                                            String.Format("OutlookInspector Mail_BeforeCheckNames: {0} is not a phone number", sNumber));
        }

        /// <summary>
        /// Recipients are checked first, so the fax flag is current. The dialog is created once and
        /// reused, so values from a previous mail stay in fields this mail does not set.
        /// </summary>
        internal void FaxOptions_Click()
        {
            OMClientAddin_Globals.g_log.Log(Level.Info,
                                            "OutlookInspector FaxOptions_Click()");
            // The check runs only while no gateway recipient has been recorded. The dialog opens
            // afterwards whatever the result.
            if (!this.m_bIsFaxMessage)
                Mail_BeforeCheckNames();

            if (m_dlgFaxOptions == null)
                m_dlgFaxOptions = new frmFaxOptions();

            // All seventeen properties are declared outside the try, so the save step after the
            // dialog can tell which ones already existed on the mail.
            UserProperty upAdd_FCoverpageName = null,
                        upAdd_FCoverpageOff = null,
                        upAdd_FECMOff = null,
                        upAdd_FElectronicSignatureOff = null,
                        upAdd_FFaxPolling = null,
                        upAdd_FFileTransfer = null,
                        upAdd_FFullFeedback = null,
                        upAdd_FG3C = null,
                        upAdd_FLetterAttach = null,
                        upAdd_FLetterAttachOff = null,
                        upAdd_FLetterCoverpage = null,
                        upAdd_FLetterCoverpageOff = null,
                        upAdd_FIgnoreBodyText = null,
                        upAdd_FPrinterCopyOff = null,
                        upAdd_FResolution = null,
                        upAdd_FSendTime = null,
                        upAdd_FSignatureOff = null;
            try
            {
                // Find with custom=true only looks at custom properties. Missing options leave the
                // dialog field as it was.
                upAdd_FCoverpageName = m_oMail.UserProperties.Find("FCoverpageName", true); // upAdd_FCoverpageName
                if (upAdd_FCoverpageName != null)
                    m_dlgFaxOptions.cboCover.Text = upAdd_FCoverpageName.Value.ToString();

                upAdd_FCoverpageOff = m_oMail.UserProperties.Find("FCoverpageOff", true);
                if (upAdd_FCoverpageOff != null)
                    m_dlgFaxOptions.chkNoCover.Checked = Convert.ToBoolean(upAdd_FCoverpageOff.Value);

                upAdd_FECMOff = m_oMail.UserProperties.Find("FECMOff", true); // upAdd_FECMOff
                if (upAdd_FECMOff != null)
                    m_dlgFaxOptions.chkNoECM.Checked = Convert.ToBoolean(upAdd_FECMOff.Value);

                upAdd_FElectronicSignatureOff = m_oMail.UserProperties.Find("FElectronicSignatureOff", true); // upAdd_FElectronicSignatureOff
                if (upAdd_FElectronicSignatureOff != null)
                    m_dlgFaxOptions.chkNoDigiSeal.Checked = Convert.ToBoolean(upAdd_FElectronicSignatureOff.Value);

                upAdd_FFaxPolling = m_oMail.UserProperties.Find("FFaxPolling", true); // upAdd_FFaxPolling
                if (upAdd_FFaxPolling != null)
                    m_dlgFaxOptions.chkFaxPoll.Checked = Convert.ToBoolean(upAdd_FFaxPolling.Value);

                upAdd_FFileTransfer = m_oMail.UserProperties.Find("FFileTransfer", true); // upAdd_FFileTransfer
                if (upAdd_FFileTransfer != null)
                    m_dlgFaxOptions.chkFileTransfer.Checked = Convert.ToBoolean(upAdd_FFileTransfer.Value);

                upAdd_FFullFeedback = m_oMail.UserProperties.Find("FFullFeedback", true); // upAdd_FFullFeedback
                if (upAdd_FFullFeedback != null)
                    m_dlgFaxOptions.chkFeedback.Checked = Convert.ToBoolean(upAdd_FFullFeedback.Value);

                upAdd_FG3C = m_oMail.UserProperties.Find("FG3C", true); // upAdd_FG3C
                if (upAdd_FG3C != null)
                    m_dlgFaxOptions.chk64kbs.Checked = Convert.ToBoolean(upAdd_FG3C.Value);

                upAdd_FLetterAttach = m_oMail.UserProperties.Find("FLetterAttach", true); // upAdd_FLetterAttach
                if (upAdd_FLetterAttach != null)
                    m_dlgFaxOptions.cboLetterAtt.Text = upAdd_FLetterAttach.Value.ToString();

                upAdd_FLetterAttachOff = m_oMail.UserProperties.Find("FLetterAttachOff", true);
                if (upAdd_FLetterAttachOff != null)
                    m_dlgFaxOptions.chkNoLetterAtt.Checked = Convert.ToBoolean(upAdd_FLetterAttachOff.Value);

                upAdd_FLetterCoverpage = m_oMail.UserProperties.Find("FLetterCoverpage", true);
                if (upAdd_FLetterCoverpage != null)
                    m_dlgFaxOptions.cboLetterBody.Text = upAdd_FLetterCoverpage.Value.ToString();

                upAdd_FLetterCoverpageOff = m_oMail.UserProperties.Find("FLetterCoverpageOff", true);
                if (upAdd_FLetterCoverpageOff != null)
                    m_dlgFaxOptions.chkNoLetterBody.Checked = Convert.ToBoolean(upAdd_FLetterCoverpageOff.Value);

                upAdd_FIgnoreBodyText = m_oMail.UserProperties.Find("FIgnoreBodyText", true); // upAdd_FIgnoreBodyText
                if (upAdd_FIgnoreBodyText != null)
                    m_dlgFaxOptions.chkNoBody.Checked = Convert.ToBoolean(upAdd_FIgnoreBodyText.Value);

                upAdd_FPrinterCopyOff = m_oMail.UserProperties.Find("FPrinterCopyOff", true); // upAdd_FPrinterCopyOff
                if (upAdd_FPrinterCopyOff != null)
                    m_dlgFaxOptions.chkNoPrintout.Checked = Convert.ToBoolean(upAdd_FPrinterCopyOff.Value);

                upAdd_FResolution = m_oMail.UserProperties.Find("FResolution", true); // upAdd_FResolution
                if (upAdd_FResolution != null)
                {
                    // A stored true selects fine resolution and false selects default. Without the
                    // property, neither option is set here, and the dialog keeps its current
                    // choice.
                    if (Convert.ToBoolean(upAdd_FResolution.Value) == true)
                        m_dlgFaxOptions.optResFine.Checked = true;
                    else
                        m_dlgFaxOptions.optResDefault.Checked = true;
                }

                upAdd_FSendTime = m_oMail.UserProperties.Find("FSendTime", true); // upAdd_FSendTime
                if (upAdd_FSendTime != null)
                {
                    m_dlgFaxOptions.optSendTimeLater.Checked = true;
                    // The stored send time must be exactly "HH:mm dd.MM.yyyy". Any other text
                    // throws FormatException, and the fields after it are then not loaded.
                    m_dlgFaxOptions.dtSendTimeLater.Value = System.DateTime.ParseExact(upAdd_FSendTime.Value.ToString(),
                                                                                          "HH:mm dd.MM.yyyy",
                                                                                          new System.Globalization.DateTimeFormatInfo());
                }

                upAdd_FSignatureOff = m_oMail.UserProperties.Find("FSignatureOff", true); // upAdd_FSignatureOff
                if (upAdd_FSignatureOff != null)
                    m_dlgFaxOptions.chkNoSignature.Checked = Convert.ToBoolean(upAdd_FSignatureOff.Value);
            }
            catch (System.Runtime.InteropServices.COMException exC) 
            {
                OMClientAddin_Globals.g_log.Log(Level.Exception, "Inspector Faxoptions clicked - fill dialog COM:\n" + exC.Message + "\n" + exC.InnerException + "\n" + exC.Source);
            }
            catch (System.Exception ex)
            {
                OMClientAddin_Globals.g_log.Log(Level.Exception, "Inspector Faxoptions clicked - fill dialog:\n" + ex.Message + "\n" + ex.Source);
            }

            //
            // lets' invoke the dialog 'dialog_Fax_Options'
            //
            if (m_dlgFaxOptions.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    // A user property is only created when the option is set. Existing ones are
                    // always overwritten. The MAPI named property is written in every case,
                    // booleans as "True"/"False".
                    if (upAdd_FCoverpageName != null)
                        upAdd_FCoverpageName.Value = m_dlgFaxOptions.cboCover.Text;
                    else if (string.IsNullOrEmpty(m_dlgFaxOptions.cboCover.Text) == false)
                    {
                        upAdd_FCoverpageName = m_oMail.UserProperties.Add("FCoverpageName", OlUserPropertyType.olText, false, missing);
                        upAdd_FCoverpageName.Value = m_dlgFaxOptions.cboCover.Text;
                    }
                    // Each option is also written to a named MAPI string property, keyed by the
                    // option name under the same namespace. Text options are stored as the raw
                    // text, so an empty box writes an empty string.
                    m_oMail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FCoverpageName", m_dlgFaxOptions.cboCover.Text);

                    // An unchecked box creates no user property, but an existing one is updated to
                    // false.
                    if (upAdd_FCoverpageOff != null)
                        upAdd_FCoverpageOff.Value = m_dlgFaxOptions.chkNoCover.Checked;
                    else if (m_dlgFaxOptions.chkNoCover.Checked == true)
                    {
                        upAdd_FCoverpageOff = m_oMail.UserProperties.Add("FCoverpageOff", OlUserPropertyType.olYesNo, false, missing);
                        upAdd_FCoverpageOff.Value = m_dlgFaxOptions.chkNoCover.Checked;
                    }
                    m_oMail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FCoverpageOff", m_dlgFaxOptions.chkNoCover.Checked.ToString());

                    if (upAdd_FECMOff != null)
                        upAdd_FECMOff.Value = m_dlgFaxOptions.chkNoECM.Checked;
                    else if (m_dlgFaxOptions.chkNoECM.Checked == true)
                    {
                        upAdd_FECMOff = m_oMail.UserProperties.Add("FECMOff", OlUserPropertyType.olYesNo, false, missing);
                        upAdd_FECMOff.Value = m_dlgFaxOptions.chkNoECM.Checked;
                    }
                    m_oMail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FECMOff", m_dlgFaxOptions.chkNoECM.Checked.ToString());

                    if (upAdd_FElectronicSignatureOff != null)
                        upAdd_FElectronicSignatureOff.Value = m_dlgFaxOptions.chkNoDigiSeal.Checked;
                    else if (m_dlgFaxOptions.chkNoDigiSeal.Checked == true)
                    {
                        upAdd_FElectronicSignatureOff = m_oMail.UserProperties.Add("FElectronicSignatureOff", OlUserPropertyType.olYesNo, false, missing);
                        upAdd_FElectronicSignatureOff.Value = m_dlgFaxOptions.chkNoDigiSeal.Checked;
                    }
                    m_oMail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FElectronicSignatureOff", m_dlgFaxOptions.chkNoDigiSeal.Checked.ToString());

                    if (upAdd_FFaxPolling != null)
                        upAdd_FFaxPolling.Value = m_dlgFaxOptions.chkFaxPoll.Checked;
                    else if (m_dlgFaxOptions.chkFaxPoll.Checked == true)
                    {
                        upAdd_FFaxPolling = m_oMail.UserProperties.Add("FFaxPolling", OlUserPropertyType.olYesNo, false, missing);
                        upAdd_FFaxPolling.Value = m_dlgFaxOptions.chkFaxPoll.Checked;
                    }
                    m_oMail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FFaxPolling", m_dlgFaxOptions.chkFaxPoll.Checked.ToString());

                    if (upAdd_FFileTransfer != null)
                        upAdd_FFileTransfer.Value = m_dlgFaxOptions.chkFileTransfer.Checked;
                    else if (m_dlgFaxOptions.chkFileTransfer.Checked == true)
                    {
                        upAdd_FFileTransfer = m_oMail.UserProperties.Add("FFileTransfer", OlUserPropertyType.olYesNo, false, missing);
                        upAdd_FFileTransfer.Value = m_dlgFaxOptions.chkFileTransfer.Checked;
                    }
                    m_oMail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FFileTransfer", m_dlgFaxOptions.chkFileTransfer.Checked.ToString());

                    if (upAdd_FFullFeedback != null)
                        upAdd_FFullFeedback.Value = m_dlgFaxOptions.chkFeedback.Checked;
                    else if (m_dlgFaxOptions.chkFeedback.Checked == true)
                    {
                        upAdd_FFullFeedback = m_oMail.UserProperties.Add("FFullFeedback", OlUserPropertyType.olYesNo, false, missing);
                        upAdd_FFullFeedback.Value = m_dlgFaxOptions.chkFeedback.Checked;
                    }
                    m_oMail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FFullFeedback", m_dlgFaxOptions.chkFeedback.Checked.ToString());

                    if (upAdd_FG3C != null)
                        upAdd_FG3C.Value = m_dlgFaxOptions.chk64kbs.Checked;
                    else if (m_dlgFaxOptions.chk64kbs.Checked == true)
                    {
                        upAdd_FG3C = m_oMail.UserProperties.Add("FG3C", OlUserPropertyType.olYesNo, false, missing);
                        upAdd_FG3C.Value = m_dlgFaxOptions.chk64kbs.Checked;
                    }
                    m_oMail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FG3C", m_dlgFaxOptions.chk64kbs.Checked.ToString());

                    if (upAdd_FLetterAttach != null)
                        upAdd_FLetterAttach.Value = m_dlgFaxOptions.cboLetterAtt.Text;
                    else if (string.IsNullOrEmpty(m_dlgFaxOptions.cboLetterAtt.Text) == false)
                    {
                        upAdd_FLetterAttach = m_oMail.UserProperties.Add("FLetterAttach", OlUserPropertyType.olText, false, missing);
                        upAdd_FLetterAttach.Value = m_dlgFaxOptions.cboLetterAtt.Text;
                    }
                    m_oMail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FLetterAttach", m_dlgFaxOptions.cboLetterAtt.Text);

                    if (upAdd_FLetterAttachOff != null)
                        upAdd_FLetterAttachOff.Value = m_dlgFaxOptions.chkNoLetterAtt.Checked;
                    else if (m_dlgFaxOptions.chkNoLetterAtt.Checked == true)
                    {
                        upAdd_FLetterAttachOff = m_oMail.UserProperties.Add("FLetterAttachOff", OlUserPropertyType.olYesNo, false, missing);
                        upAdd_FLetterAttachOff.Value = m_dlgFaxOptions.chkNoLetterAtt.Checked;
                    }
                    m_oMail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FLetterAttachOff", m_dlgFaxOptions.chkNoLetterAtt.Checked.ToString());

                    if (upAdd_FLetterCoverpage != null)
                        upAdd_FLetterCoverpage.Value = m_dlgFaxOptions.cboLetterBody.Text;
                    else if (string.IsNullOrEmpty(m_dlgFaxOptions.cboLetterBody.Text) == false)
                    {
                        upAdd_FLetterCoverpage = m_oMail.UserProperties.Add("FLetterCoverpage", OlUserPropertyType.olText, false, missing);
                        upAdd_FLetterCoverpage.Value = m_dlgFaxOptions.cboLetterBody.Text;
                    }
                    m_oMail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FLetterCoverpage", m_dlgFaxOptions.cboLetterBody.Text);

                    if (upAdd_FLetterCoverpageOff != null)
                        upAdd_FLetterCoverpageOff.Value = m_dlgFaxOptions.chkNoLetterBody.Checked;
                    else if (m_dlgFaxOptions.chkNoLetterBody.Checked == true)
                    {
                        upAdd_FLetterCoverpageOff = m_oMail.UserProperties.Add("FLetterCoverpageOff", OlUserPropertyType.olYesNo, false, missing);
                        upAdd_FLetterCoverpageOff.Value = m_dlgFaxOptions.chkNoLetterBody.Checked;
                    }
                    m_oMail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FLetterCoverpageOff", m_dlgFaxOptions.chkNoLetterBody.Checked.ToString());

                    if (upAdd_FIgnoreBodyText != null)
                        upAdd_FIgnoreBodyText.Value = m_dlgFaxOptions.chkNoBody.Checked;
                    else if (m_dlgFaxOptions.chkNoBody.Checked == true)
                    {
                        upAdd_FIgnoreBodyText = m_oMail.UserProperties.Add("FIgnoreBodyText", OlUserPropertyType.olYesNo, false, missing);
                        upAdd_FIgnoreBodyText.Value = m_dlgFaxOptions.chkNoBody.Checked;
                    }
                    m_oMail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FIgnoreBodyText", m_dlgFaxOptions.chkNoBody.Checked.ToString());

                    if (upAdd_FPrinterCopyOff != null)
                        upAdd_FPrinterCopyOff.Value = m_dlgFaxOptions.chkNoPrintout.Checked;
                    else if (m_dlgFaxOptions.chkNoPrintout.Checked == true)
                    {
                        upAdd_FPrinterCopyOff = m_oMail.UserProperties.Add("FPrinterCopyOff", OlUserPropertyType.olYesNo, false, missing);
                        upAdd_FPrinterCopyOff.Value = m_dlgFaxOptions.chkNoPrintout.Checked;
                    }
                    m_oMail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FPrinterCopyOff", m_dlgFaxOptions.chkNoPrintout.Checked.ToString());

                    // FResolution holds whether fine resolution is chosen. The default option is
                    // stored as false.
                    if (upAdd_FResolution != null)
                        upAdd_FResolution.Value = m_dlgFaxOptions.optResFine.Checked;
                    else if (m_dlgFaxOptions.optResFine.Checked == true)
                    {
                        upAdd_FResolution = m_oMail.UserProperties.Add("FResolution", OlUserPropertyType.olYesNo, false, missing);
                        upAdd_FResolution.Value = m_dlgFaxOptions.optResFine.Checked;
                    }
                    m_oMail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FResolution", m_dlgFaxOptions.optResFine.Checked.ToString());

                    // If no later send time is chosen but one was stored, it is removed.
                    if (upAdd_FSendTime != null)
                    {
                        if (m_dlgFaxOptions.optSendTimeLater.Checked == true)
                        {
                            // Written in the same "HH:mm dd.MM.yyyy" pattern that the loading step
                            // parses.
                            upAdd_FSendTime.Value = m_dlgFaxOptions.dtSendTimeLater.Value.ToString(@"HH:mm dd.MM.yyyy");
                            m_oMail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FSendTime", m_dlgFaxOptions.dtSendTimeLater.Value.ToString(@"HH:mm dd.MM.yyyy"));
                        }
                        else
                        {
                            // Delete removes the user property from the item, and DeleteProperty
                            // removes the matching MAPI copy.
                            upAdd_FSendTime.Delete();
                            m_oMail.PropertyAccessor.DeleteProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FSendTime");
                        }
                    }
                    else if (m_dlgFaxOptions.optSendTimeLater.Checked == true)
                    {
                        // Type.Missing has the same role here as the missing field used in the
                        // other Add calls.
                        upAdd_FSendTime = m_oMail.UserProperties.Add("FSendTime", OlUserPropertyType.olText, false, Type.Missing);
                        upAdd_FSendTime.Value = m_dlgFaxOptions.dtSendTimeLater.Value.ToString(@"HH:mm dd.MM.yyyy");
                        m_oMail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FSendTime", m_dlgFaxOptions.dtSendTimeLater.Value.ToString(@"HH:mm dd.MM.yyyy"));
                    }

                    if (upAdd_FSignatureOff != null)
                        upAdd_FSignatureOff.Value = m_dlgFaxOptions.chkNoSignature.Checked;
                    else if (m_dlgFaxOptions.chkNoSignature.Checked == true)
                    {
                        upAdd_FSignatureOff = m_oMail.UserProperties.Add("FSignatureOff", OlUserPropertyType.olYesNo, false, missing);
                        upAdd_FSignatureOff.Value = m_dlgFaxOptions.chkNoSignature.Checked;
                    }
                    m_oMail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-FSignatureOff", m_dlgFaxOptions.chkNoSignature.Checked.ToString());

                    // Save persists the options on the draft. A failure in any earlier SetProperty
                    // skips the save.
                    m_oMail.Save();
                }
                catch (System.Runtime.InteropServices.COMException exC) 
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception, "Inspector Faxoptions clicked - fill mail COM:\n" + exC.Message + "\n" + exC.InnerException + "\n" + exC.Source);
                }
                catch (System.Exception ex)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception, "Inspector Faxoptions clicked - fill mail:\n" + ex.Message + "\n" + ex.Source);
                }
            }
        }

        /// <summary>
        /// Only asks the worker to stop. Item and ribbon references are kept.
        /// </summary>
        internal void Detach()
        {
            // Does nothing unless attached. After Detach, a later Attach may start a new search.
            if (!this.m_bAttached)
                return;
            OMClientAddin_Globals.g_log.Log(Level.Debug, "OutlookInspector Detach()");
            if (m_bwFindNumbers != null)
                m_bwFindNumbers.CancelAsync();
            m_bAttached = false;
        }

        /// <summary>
        /// Carries the ribbon control id to InvalidateControl listeners. The id is passed on as
        /// given, including an empty one.
        /// </summary>
        public class InvalidateEventArgs : EventArgs
        {
            private string m_ControlID;

            public InvalidateEventArgs(string controlID)
            {
                m_ControlID = controlID;
            }

            public string ControlID
            {
                get
                {
                    return m_ControlID;
                }
            }
        }

        /// <summary>
        /// Signature used with Control.Invoke to run ThreadSafeRaiseInvalidateControl on the dummy
        /// form's thread.
        /// </summary>
        internal delegate void ThreadSafeRaiseInvalidateDelegate(string controlID);
    }

}
