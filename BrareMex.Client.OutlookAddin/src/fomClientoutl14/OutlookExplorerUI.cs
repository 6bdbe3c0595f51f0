/*
 * Follows the selection in one Outlook explorer window and, when a contact or mail is picked, runs
 * a background search for phone and fax numbers whose results fill two string lists used by the
 * fax and SMS menus. A selection change leads to FindNumbers, which empties the lists, asks any
 * running search to cancel, waits briefly and restarts the OutlookBackgroundWorker with the first
 * selected item. Each progress report from the worker adds entries to the lists and refreshes the
 * menus. Ribbon refreshes go through RaiseInvalidateControl, which moves onto the UI thread
 * through a global form and prefixes control IDs by folder type. Attach must run before any search
 * because it creates the lists and the worker, so the constructor calls it.
 */
using System;

using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Office = Microsoft.Office.Core;

using NSpring.Logging;
using System.Threading;

using System.Runtime.InteropServices;

using Microsoft.Office.Interop.Outlook;

namespace BrareMex.Client.OutlookAddin.fomClientoutl14 {
    internal class OutlookExplorerUI {

        /// <summary>
        /// Guards Attach so the lists and worker are created once; selection changes are ignored
        /// until it is true.
        /// </summary>
        bool m_bAttached = false;
        /// <summary>
        /// Set by the first selection change; SelectedItem returns null until then.
        /// </summary>
        bool m_bLoadComplete = false;

        /// <summary>
        /// Filled by progress reports and cleared at the start of every search; GetButtonCount sums
        /// both lists.
        /// </summary>
        internal List<String> m_lstFaxItems;
        internal List<String> m_lstSmsItems;

        private Object missing;
        Microsoft.Office.Interop.Outlook.Explorer m_oeOutlookExplorer = null;

        /// <summary>
        /// Created in Attach; FindNumbers returns early while it is null.
        /// </summary>
        OutlookBackgroundWorker m_bwFindNumbers = null;

        /// <summary>
        /// When set, invalidations go straight to this ribbon; while null they go to
        /// InvalidateControl subscribers instead.
        /// </summary>
        internal Office.IRibbonUI m_ribbon;

        #region events
        internal event System.EventHandler Close;

        internal event System.EventHandler<InvalidateEventArgs> InvalidateControl;
        internal delegate void ThreadSafeRaiseInvalidateDelegate(string controlID);

        /// <summary>
        /// Carries the control ID after the folder-type prefix has been added.
        /// </summary>
        internal class InvalidateEventArgs : System.EventArgs {
            string m_ControlID;

            internal InvalidateEventArgs(string controlID) {
                m_ControlID = controlID;
            }

            public string ControlID {
                get { return m_ControlID; }
            }
        }
        #endregion events

        /// <summary>
        /// Wraps the explorer window and follows its selection.
        /// </summary>
        internal OutlookExplorerUI(Microsoft.Office.Interop.Outlook.Explorer explorer) {
            m_oeOutlookExplorer = explorer;
            ((ExplorerEvents_10_Event)m_oeOutlookExplorer).SelectionChange += OutlookExplorerWindow_SelectionChange;
            Attach();
        }

        private void OutlookExplorerWindow_SelectionChange() {

            try {
                // Set before the attached check so SelectedItem starts answering even if this
                // handler returns early.
                m_bLoadComplete = true;

                if (!m_bAttached)
                    return;

                // Selections inside the Outbox are ignored entirely, so the lists and menus keep
                // their previous state.
                MAPIFolder f = OMClientAddin_Globals.g_MapiSession.GetDefaultFolder(OlDefaultFolders.olFolderOutbox);
                if (Explorer.CurrentFolder.EntryID == f.EntryID)
                    return;

                OMClientAddin_Globals.g_log.Log(Level.Debug, "OutlookExplorer CurrentItemChanged");

                // With the setting on, only a contacts folder still searches; elsewhere the lists
                // are emptied and all four controls refreshed so the menus show nothing.
                if (OMClientAddin_Globals.g_Settings.NoAutoFindEmailExplorer && Explorer.CurrentFolder.DefaultItemType != OlItemType.olContactItem) {
                    m_lstFaxItems.Clear();
                    m_lstSmsItems.Clear();

                    RaiseInvalidateControl("mnuFaxClient");
                    RaiseInvalidateControl("mnuSmsClient");

                    RaiseInvalidateControl("btnToMyPhone");
                    RaiseInvalidateControl("btnPlayVoice");

                    OMClientAddin_Globals.g_log.Log(Level.Info, "OutlookExplorer CurrentItemChanged: is not Contact OR NoAutoFindEmailExplorer=yes -> abort Numbersearch");
                } else {
                    // Selection is a one-based COM collection, so index 1 is the first selected
                    // item.
                    if (Explorer.Selection == null ||
                         Explorer.Selection.Count < 1  ||
                         Explorer.Selection[1] == null)
                        return;

                    // Only contacts and mails start a search from here; other item types leave the
                    // menus as they were.
                    if (Explorer.Selection[1] is ContactItem || Explorer.Selection[1] is MailItem) {
                        FindNumbers();
                    }
                }
            } catch (System.Exception ex) {
                OMClientAddin_Globals.g_log.Log(Level.Exception, "OutlookExplorer CurrentItemChanged: " + ex.Message);
            }
        }

        internal void FindNumbers() {
            OMClientAddin_Globals.g_log.Log(Level.Debug, "OutlookExplorer FindNumbers");

            m_lstFaxItems.Clear();
            m_lstSmsItems.Clear();

            if (Explorer.Selection == null  ||
                Explorer.Selection.Count < 1  ||
                Explorer.Selection[1] == null)
                return;

            // Mails already submitted are skipped, and so is any mail whose Submitted flag cannot
            // be read; the lists were just cleared but no menu is refreshed on these returns.
            if (Explorer.Selection[1] is MailItem) {
                try {
                    if ((Explorer.Selection[1] as MailItem).Submitted)
                        return;
                } catch {
                    return;
                }
            }

            if (m_bwFindNumbers == null)
                return;

            // This only requests cancellation; the worker itself checks CancellationPending.
            m_bwFindNumbers.CancelAsync();

            // Refreshes the controls so they reflect the lists emptied above.
            RaiseInvalidateControl("mnuSmsClient");
            RaiseInvalidateControl("mnuFaxClient");
            RaiseInvalidateControl("btnToMyPhone");
            RaiseInvalidateControl("btnPlayVoice");

            // Blocks the calling thread for at most five sleeps of 200 ms, one second in total; if
            // the worker is still busy after that, no new search starts and the lists stay empty
            // for this selection.
            if (Explorer.Selection.Count > 0) {
                // give it a chance to cancel
                // wait a second for the worker to do something meaningful
                for (int i = 0; i < 5 && m_bwFindNumbers.IsBusy; i++)
                    Thread.Sleep(200);

                // make sure it's actually stopped...
                if (!m_bwFindNumbers.IsBusy)
                    m_bwFindNumbers.RunWorkerAsync(Explorer.Selection[1]);
            }
        }

        internal void ToMyPhone() {
            OMClientAddin_Globals.g_log.Log(Level.Debug, "OutlookExplorer ToMyPhone");

            if (Explorer.Selection == null  ||
                Explorer.Selection.Count < 1  ||
                Explorer.Selection[1] == null)
                return;

            // The first selected item is handed to g_vox, which decides what to do with it.
            OMClientAddin_Globals.g_vox.ToMyPhone(Explorer.Selection[1]);
        }

        internal void PlayVoice() {
            OMClientAddin_Globals.g_log.Log(Level.Debug, "OutlookExplorer PlayVoice");

            if (Explorer.Selection == null  ||
                Explorer.Selection.Count < 1  ||
                Explorer.Selection[1] == null)
                return;

            OMClientAddin_Globals.g_vox.Play(Explorer.Selection[1]);
        }


        /// <summary>
        /// Uses g_frmDummy only as a thread-marshalling target; if it is null nothing is refreshed.
        /// Invoke is synchronous, so the caller waits until the refresh has run.
        /// </summary>
        void RaiseInvalidateControl(string controlID) {
            if (OMClientAddin_Globals.g_frmDummy != null) {
                if (OMClientAddin_Globals.g_frmDummy.InvokeRequired) {
                    OMClientAddin_Globals.g_frmDummy.Invoke(new ThreadSafeRaiseInvalidateDelegate(ThreadSafeRaiseInvalidateControl), new object[] { controlID });
                } else {
                    ThreadSafeRaiseInvalidateControl(controlID);
                }
            }
        }

        void ThreadSafeRaiseInvalidateControl(string controlID) {
            if (controlID != null) {
                // Example: "mnuFaxClient" in a mail folder becomes "Mail_mnuFaxClient", in a
                // contacts folder "Contact_mnuFaxClient"; any other folder type keeps the bare ID.
                // A null ID skips the switch.
                switch (Explorer.CurrentFolder.DefaultItemType) {

                    case OlItemType.olMailItem:
                        controlID = "Mail_" + controlID;
                    break;

                    case OlItemType.olContactItem:
                        controlID = "Contact_" + controlID;
                    break;
                }
            }

            if (m_ribbon != null) {
                // An empty or null ID is not passed to the ribbon.
                if (!String.IsNullOrEmpty(controlID))
                    m_ribbon.InvalidateControl(controlID);

            } else if (InvalidateControl != null)  {
                // With no ribbon yet, the global ribbon is picked up for later calls while this
                // call is still delivered through the event.
                m_ribbon = OMClientAddin.g_Ribbon;

                if (InvalidateControl != null)
                    InvalidateControl(this, new InvalidateEventArgs(controlID));
            }
        }

        private void Attach() {

            if (m_bAttached)
                return;

            OMClientAddin_Globals.g_log.Log(Level.Debug, "OutlookInspector Attach()");

            if (m_lstFaxItems == null)
                m_lstFaxItems = new List<string>();

            if (m_lstSmsItems == null)
                m_lstSmsItems = new List<string>();

            // numbersearch
            m_bwFindNumbers = new OutlookBackgroundWorker();
            // Cancellation backs the CancelAsync in FindNumbers, and progress reporting is how
            // found numbers reach the lists.
            m_bwFindNumbers.WorkerSupportsCancellation = true;
            m_bwFindNumbers.WorkerReportsProgress = true;

            m_bwFindNumbers.DoWork += new DoWorkEventHandler(bwFindNumbers_DoWork);
            m_bwFindNumbers.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bwFindNumbers_RunWorkerCompleted);
            m_bwFindNumbers.ProgressChanged += new ProgressChangedEventHandler(bwFindNumbers_ProgressChanged);

            m_bAttached = true;
        }

        internal void Attach(Office.IRibbonUI rib) {

            m_ribbon = rib;

            Attach();
        }

        internal long GetButtonCount() {
            // Depends on Attach having created both lists.
            return m_lstFaxItems.Count + m_lstSmsItems.Count;
        }

        #region BackgroundWorkers

        /// <summary>
        /// Only the two menus are refreshed on completion, not the phone and voice buttons.
        /// </summary>
        private void bwFindNumbers_RunWorkerCompleted(Object sender, RunWorkerCompletedEventArgs e) {

            try {
                RaiseInvalidateControl("mnuFaxClient");
                RaiseInvalidateControl("mnuSmsClient");

            } catch (System.Exception ex) {
                OMClientAddin_Globals.g_log.Log(Level.Exception, "OutlookInspector AddButtons finished\n" + ex.Message + "\n" + ex.Source);
            }
        }

        private void bwFindNumbers_ProgressChanged(Object sender, ProgressChangedEventArgs e) {
            // Reports with no state are ignored; a CallButtonDesc adds nothing but still leads to
            // a menu refresh below.
            if (e.UserState != null) {

                if (e.UserState is CallButtonDesc) {
                } else if (e.UserState is ContactItem) {
                    ContactItem Kontakt = (ContactItem)e.UserState;
                    // Every label is the display name, " - ", then a localized resource string
                    // naming the kind of number.
                    String Left = Kontakt.FullName + " - ";

                    // A contact offers three SMS candidates (mobile, pager, radio) and three fax
                    // candidates (business, home, other); the Insert helpers take the list by ref
                    // and decide what gets added.
                    OMClientAddin.InsertSmsButtonString(ref m_lstSmsItems, Kontakt.MobileTelephoneNumber, Left + OMClientAddin_Resources.ResourceManager.GetString("Mobile"));
                    OMClientAddin.InsertSmsButtonString(ref m_lstSmsItems, Kontakt.PagerNumber, Left + OMClientAddin_Resources.ResourceManager.GetString("Pager"));
                    OMClientAddin.InsertSmsButtonString(ref m_lstSmsItems, Kontakt.RadioTelephoneNumber, Left + OMClientAddin_Resources.ResourceManager.GetString("Radio"));
                    OMClientAddin.InsertFaxButtonString(ref m_lstFaxItems, Kontakt.BusinessFaxNumber, Left + OMClientAddin_Resources.ResourceManager.GetString("Business"));
                    OMClientAddin.InsertFaxButtonString(ref m_lstFaxItems, Kontakt.HomeFaxNumber, Left + OMClientAddin_Resources.ResourceManager.GetString("Home"));
                    OMClientAddin.InsertFaxButtonString(ref m_lstFaxItems, Kontakt.OtherFaxNumber, Left + OMClientAddin_Resources.ResourceManager.GetString("Other"));

                    if (Kontakt != null) {
                        // Released after all six numbers are read, so the reported contact must
                        // not be used after this handler.
                        Marshal.ReleaseComObject(Kontakt);
                        Kontakt = null;
                    }

                } else if (e.UserState is ExchangeUser) {
                    // An Exchange user contributes only its mobile number, to the SMS list.
                    ExchangeUser EUser = (ExchangeUser)e.UserState;
                    String Left = EUser.Name + " - ";

                    OMClientAddin.InsertSmsButtonString(ref m_lstSmsItems, EUser.MobileTelephoneNumber, Left + OMClientAddin_Resources.ResourceManager.GetString("Mobile"));
                }

                // A refresh failure is logged rather than thrown back into the worker's reporting.
                try {
                    RaiseInvalidateControl("mnuFaxClient");
                    RaiseInvalidateControl("mnuSmsClient");

                } catch (System.Exception ex) {
                    OMClientAddin_Globals.g_log.Log(Level.Exception, "OutlookExplorer AddCallButton" + "\n" + ex.Message + "\n" + ex.Source, "OmClientAddin Inspector ProgressChanged Exception");
                }
            }
        }

        private void bwFindNumbers_DoWork(Object sender, DoWorkEventArgs e) {
            OutlookBackgroundWorker worker = sender as OutlookBackgroundWorker;

            // If cancellation is already pending when work starts, waits up to one second; if it
            // is still pending and the worker busy, e.Cancel is set, and InspectThis then sees the
            // same pending flag and skips the search.
            if (worker.CancellationPending) {
                // wait a second for the call to settle down before doing something heavy for that local computer
                for (int i = 0; i < 5 && worker.IsBusy; i++)
                    Thread.Sleep(200);

                // test if it's actually cancelled
                if (worker.CancellationPending && worker.IsBusy) {
                    e.Cancel = true;
                }
            }

            // The result is 1 for a null item and 0 otherwise, whether the search ran, was skipped
            // or failed.
            e.Result = InspectThis(e.Argument, worker, e);
        }

        private long InspectThis(object item, OutlookBackgroundWorker worker, DoWorkEventArgs e) {
            if (item == null) {
                // A null argument means there is nothing to inspect, so no search is made.
                return 1;
            }

            if (worker != null && worker.CancellationPending) {
                e.Cancel = true;

            } else {
                try {
                    // Gets the worker plus the configured minimum and maximum number lengths; any
                    // exception is logged and the result stays 0.
                    OMClientAddin_Globals.FindNumbersInOutlookItem(worker, item, OMClientAddin_Globals.g_Settings.NumbersMinLen, OMClientAddin_Globals.g_Settings.NumbersMaxLen);

                } catch (System.Exception ex) {
                    OMClientAddin_Globals.g_log.Log(Level.Exception, "OutlookExplorer InspectThis \n" + ex.Message + "\n" + ex.InnerException + "\n" + ex.Source);
                }
            }

            return 0;
        }
        #endregion


        #region properties

        internal Microsoft.Office.Interop.Outlook.Explorer Explorer {
            get { return m_oeOutlookExplorer; }
        }

        internal object SelectedItem {
            get {
                try {
                    // Returns null before the first selection change, for an empty selection, and
                    // whenever reading the selection throws.
                    if (m_bLoadComplete) {
                        if (Explorer.Selection == null  ||
                            Explorer.Selection.Count < 1  ||
                            Explorer.Selection[1] == null) {

                            return null;
                        }

                        return Explorer.Selection[1];
                    }

                } catch {
                }

                return null;
            }
        }
        #endregion
    }
}
