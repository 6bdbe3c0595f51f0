/*
 * Sets up shared state through OMClientAddin_Globals when Outlook starts, then gives each explorer
 * and inspector window its own wrapper object. Every wrapper is stored in a static list, and
 * ribbon callbacks find the wrapper for a window by searching that list. Inspector wrappers report
 * their own closing, which takes them off the list, and pass control IDs on to the stored ribbon
 * so it redraws those controls. Static helpers build the XML for dynamic fax and SMS menu buttons,
 * and open a new mail whose recipient is a number wrapped in the configured prefix and postfix.
 */
using System;
using System.Collections.Generic;
using System.Security;
using BrareMex.Client.OutlookAddin.fomClientoutl14;
using NSpring.Logging;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace BrareMex.Client.OutlookAddin
{
    /// <summary>
    /// The add-in Outlook loads. At start-up it sets up the globals and wraps every explorer and
    /// inspector window, so that the ribbon callbacks find the window's wrapper.
    /// </summary>
    public sealed partial class OMClientAddin
    {
        /// <summary>
        /// These lists are static, so all windows share them and the static ribbon callbacks can
        /// reach them; while g_Ribbon is null, requests to invalidate a control are dropped.
        /// </summary>
        internal static List<OutlookInspectorUI> g_lstOutlInspectors = new List<OutlookInspectorUI>();
        static List<OutlookExplorerUI> g_lstOutlExplorers = new List<OutlookExplorerUI>();
        internal static Microsoft.Office.Core.IRibbonUI g_Ribbon = null;

        // kept, so that their event hooks stay alive
        Outlook.Inspectors m_olInspectors;
        Outlook.Explorers m_olExplorers;

        /// <summary>
        /// The designer half's constructor calls this, so both handlers are attached before the
        /// host raises Startup or Shutdown.
        /// </summary>
        private void InternalStartup()
        {
            this.Startup += new EventHandler(OMClientAddin_Startup);
            this.Shutdown += new EventHandler(OMClientAddin_Shutdown);
        }

        protected override object CreateRibbonExtensibilityObject()
        {
            return new Outlook14Ribbon(Application);
        }

        private void OMClientAddin_Startup(object sender, EventArgs e)
        {
            OMClientAddin_Globals.InitGlobalStuff(Application);

            m_olInspectors = Application.Inspectors;
            m_olInspectors.NewInspector += new Outlook.InspectorsEvents_NewInspectorEventHandler(Inspectors_NewInspector);
            m_olExplorers = Application.Explorers;
            m_olExplorers.NewExplorer += new Outlook.ExplorersEvents_NewExplorerEventHandler(Explorers_NewExplorer);
            // The explorer that is already open at start-up is wrapped here directly, because the
            // handler above only catches explorers created after it was attached.
            if (Application.ActiveExplorer() != null)
                Explorers_NewExplorer(Application.ActiveExplorer());
        }

        private void OMClientAddin_Shutdown(object sender, EventArgs e)
        {
            OMClientAddin_Globals.DeInitGlobalStuff();
        }

        private void Explorers_NewExplorer(Outlook.Explorer explorer)
        {
            g_lstOutlExplorers.Add(new OutlookExplorerUI(explorer));
        }

        /// <summary>
        /// The inspector is wrapped when it opens and again at its activation when no wrapper
        /// exists then (a wrapper can be missing when the open fell into a number search).
        /// </summary>
        private void Inspectors_NewInspector(Outlook.Inspector inspector)
        {
            ((Outlook.InspectorEvents_10_Event)inspector).Activate += delegate { WrapInspector(inspector); };
            WrapInspector(inspector);
        }

        /// <summary>
        /// Activate fires every time the window gains focus, and the lookup turns every call after
        /// the first into a no-op, so each inspector keeps one wrapper. While g_bNoInspectorAttach
        /// is set, nothing is wrapped, and a later Activate wraps the inspector once the flag is
        /// clear.
        /// </summary>
        private static void WrapInspector(Outlook.Inspector inspector)
        {
            if (OMClientAddin_Globals.g_bNoInspectorAttach || FindOutlookInspector(inspector) != null)
                return;
            OutlookInspectorUI OutlookUi = new OutlookInspectorUI(inspector);
            OutlookUi.Close += WrappedInspectorWindow_Close;
            OutlookUi.InvalidateControl += WrappedInspectorWindow_InvalidateControl;
            g_lstOutlInspectors.Add(OutlookUi);
        }

        internal static OutlookInspectorUI FindOutlookInspector(Outlook.Inspector inspector)
        {
            // Returns the first wrapper whose window matches, or null when none does.
            return g_lstOutlInspectors.Find(ui => ui.Inspector == inspector);
        }

        internal static OutlookExplorerUI FindOutlookExplorer(Outlook.Explorer explorer)
        {
            return g_lstOutlExplorers.Find(ui => ui.Explorer == explorer);
        }

        /// <summary>
        /// Once this handler runs, the inspector has no wrapper, so if the same inspector is
        /// activated again, WrapInspector builds a new one.
        /// </summary>
        internal static void WrappedInspectorWindow_Close(object sender, EventArgs e)
        {
            OutlookInspectorUI OutlookUi = (OutlookInspectorUI)sender;
            OutlookUi.Detach();
            OutlookUi.Close -= WrappedInspectorWindow_Close;
            OutlookUi.InvalidateControl -= WrappedInspectorWindow_InvalidateControl;
            g_lstOutlInspectors.Remove(OutlookUi);
        }

        internal static void WrappedInspectorWindow_InvalidateControl(object sender, OutlookInspectorUI.InvalidateEventArgs e)
        {
            // An empty or missing control ID is ignored, so the ribbon is not asked to redraw a
            // control it cannot name.
            if (g_Ribbon != null && !string.IsNullOrEmpty(e.ControlID))
                g_Ribbon.InvalidateControl(e.ControlID);
        }

        internal static void NewFax(string number)
        {
            // For example, with prefix "FAX=", postfix "@fax" and number 123, the recipient is
            // "FAX=123@fax"; an unset prefix or postfix adds nothing.
            NewMessage(OMClientAddin_Globals.g_Settings.AddrExtFaxPrefix + number + OMClientAddin_Globals.g_Settings.AddrExtFaxPostfix);
        }

        internal static void NewSms(string number)
        {
            NewMessage(OMClientAddin_Globals.g_Settings.AddrExtSmsPrefix + number + OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix);
        }

        private static void NewMessage(string to)
        {
            OMClientAddin_Globals.g_log.Log(Level.Info, String.Format("OMClientAddin NewMessage({0})", to));
            Outlook.MailItem mail = (Outlook.MailItem)Globals.OMClientAddin.Application.CreateItem(Outlook.OlItemType.olMailItem);
            mail.To = to;
            // Passing false opens the mail without blocking Outlook until the window closes.
            mail.Display(false);
        }

        internal static void InsertFaxButtonString(ref List<string> items, string number, string label)
        {
            InsertButtonString(items, number, label, "Fax");
        }

        internal static void InsertSmsButtonString(ref List<string> items, string number, string label)
        {
            InsertButtonString(items, number, label, "Sms");
        }

        /// <summary>
        /// Adds one dynamic menu button for a number not yet in the list; its tag is the number,
        /// which FaxButtonClicked / SmsButtonClicked hand on.
        /// </summary>
        private static void InsertButtonString(List<string> items, string number, string label, string kind)
        {
            // A null or blank number adds no button.
            if (string.IsNullOrWhiteSpace(number))
                return;
            // Escaping the number keeps the attribute well formed; because duplicates are found by
            // this tag text, a number offered under two labels gets one button, which keeps the
            // first label.
            string tag = " tag=\"" + SecurityElement.Escape(number) + "\"";
            if (items.Exists(item => item.Contains(tag)))
                return;
            // For example, with two items already listed, kind "Fax", number "123" and label
            // "Office", this adds id "btnFax2", tag "123", label "Office: 123" and onAction
            // "FaxButtonClicked". Ids take the list's count, so they stay distinct as long as the
            // list only grows.
            items.Add(String.Format("<button id=\"btn{0}{1}\"{2} label=\"{3}\" onAction=\"{0}ButtonClicked\"/>",
                                    kind, items.Count, tag, SecurityElement.Escape(label + ": " + number)));
        }
    }
}
