/*
 * Serves Outlook's ribbon extensibility callbacks for the add-in. GetCustomUI returns embedded
 * ribbon XML for each supported ribbon ID, and Office then calls the callbacks named in that XML
 * (labels, descriptions, visibility, dynamic menu content, clicks) with an IRibbonControl. Each
 * callback switches on the control's Tag or Id. It reads flags and captions from
 * OMClientAddin_Globals.g_Settings and localized text from OMClientAddin_Resources, then routes
 * actions to the OutlookInspectorUI or OutlookExplorerUI wrapper that matches the control's
 * Context. When the context is not a window of the expected kind, several callbacks fall back to
 * the active inspector or explorer. The load callbacks keep the IRibbonUI so controls can later be
 * invalidated.
 */
using Microsoft.Office.Core;
using BrareMex.Client.OutlookAddin.fomClientoutl14;
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using Office = Microsoft.Office.Core;
using Oli = Microsoft.Office.Interop.Outlook;
using NSpring.Logging;

namespace BrareMex.Client.OutlookAddin.fomClientoutl14
{
    /// <summary>
    /// Office reaches this object and its public callbacks through COM, so it must be COM-visible.
    /// Each public callback name must match an attribute value in the ribbon XML, such as
    /// onAction="Explorer_ButtonClicked" in the constants below.
    /// </summary>
    [ComVisible(true)]
    public class Outlook14Ribbon : Office.IRibbonExtensibility
    {
        /// <summary>
        /// May be null if the constructor received null. Every callback that calls ActiveInspector
        /// or ActiveExplorer first refills it from Globals.OMClientAddin.Application.
        /// </summary>
        private Oli.Application m_olApplication;
        /// <summary>
        /// Every string returned by Inspector_FillMenu and Explorer_FillMenu for a known tag opens
        /// with this root element and closes with RibbonMenuEnd. The items in between must be
        /// customUI XML fragments in this namespace.
        /// </summary>
        const string RibbonMenuStart = "<menu xmlns=\"http://schemas.microsoft.com/office/2009/07/customui\">";
        /// <summary>
        /// Find button prepended to explorer dynamic menus, followed by a separator. Its tag
        /// btnFindNumbers makes a click reach the btnFindNumbers case of Explorer_ButtonClicked,
        /// and its label comes from Explorer_GetLabel.
        /// </summary>
        const string RibbonMenuExplorerFindButton = "<button id=\"btnFindNumbers\" tag=\"btnFindNumbers\" " +
                "getDescription=\"Explorer_GetDescription\" getLabel=\"Explorer_GetLabel\" getVisible =\"Explorer_GetVisible\" " +
                "onAction =\"Explorer_ButtonClicked\" getEnabled=\"Explorer_GetEnabled\" imageMso =\"FindDialog\"/>" +
                "<menuSeparator id=\"mnuFindButtonSeparator\" />";
        /// <summary>
        /// Inspector counterpart of the explorer find button, wired to the Inspector_* callbacks.
        /// Both constants reuse the same ids because each is inserted into a separate menu.
        /// </summary>
        const string RibbonMenuInspectorFindButton = "<button id=\"btnFindNumbers\" tag=\"btnFindNumbers\" " +
                "getDescription=\"Inspector_GetDescription\" getLabel=\"Inspector_GetLabel\" getVisible =\"Inspector_GetVisible\" " +
                "onAction =\"Inspector_ButtonClicked\" getEnabled=\"Inspector_GetEnabled\" imageMso =\"FindDialog\"/>" +
                "<menuSeparator id=\"mnuFindButtonSeparator\" />";
        const string RibbonMenuEnd = "</menu>";

        /// <summary>
        /// Takes the Outlook application and hands it to OMClientAddin_Globals.InitGlobalStuff at
        /// construction. This runs before Office can request ribbon XML or call any callback that
        /// reads the globals.
        /// </summary>
        internal Outlook14Ribbon(Oli.Application outlookApplication)
        {
            m_olApplication = outlookApplication;
            OMClientAddin_Globals.InitGlobalStuff(m_olApplication);
        }

        #region IRibbonExtensibility-Methoden

        /// <summary>
        /// Office calls this once per ribbon ID and expects the full customUI XML for that window
        /// type. Five IDs map to embedded resources. For example, "Microsoft.Outlook.Mail.Read"
        /// loads Outlook14InspectorReadmailRibbon.xml. Any other ID returns an empty string, and
        /// that ribbon is not customized.
        /// </summary>
        public string GetCustomUI(string ribbonID)
        {
            string customRibbonXML = string.Empty;

            // Refills the application reference when the constructor got none. Nothing in this
            // method uses it directly.
            if (m_olApplication == null)
            {
                m_olApplication = Globals.OMClientAddin.Application;
            }
            switch (ribbonID)
            {
                case "Microsoft.Outlook.Explorer":       // ribbonID = "Microsoft.Outlook.Explorer"
                    {
                        // GetResourceText returns null when no embedded resource name matches, and
                        // that null is handed back to Office unchanged.
                        customRibbonXML = GetResourceText("Outlook14ExplorerRibbon.xml");
                        break;
                    }
                case "Microsoft.Outlook.Mail.Read":      // ribbonID = "Microsoft.Outlook.Mail.Read"
                    {
                        customRibbonXML = GetResourceText("Outlook14InspectorReadmailRibbon.xml");
                        break;
                    }
                case "Microsoft.Outlook.Response.Read":      // ribbonID = "Microsoft.Outlook.Response.Read"
                    {
                        customRibbonXML = GetResourceText("Outlook14InspectorResponseRibbon.xml");
                        break;
                    }
                case "Microsoft.Outlook.Mail.Compose":   // ribbonID = "Microsoft.Outlook.Mail.Compose"
                    {
                        customRibbonXML = GetResourceText("Outlook14InspectorComposeRibbon.xml");
                        break;
                    }
                case "Microsoft.Outlook.Contact":        // ribbonID = "Microsoft.Outlook.Contact"
                    {
                        customRibbonXML = GetResourceText("Outlook14InspectorContactRibbon.xml");
                        break;
                    }
                // Unlisted ribbon IDs keep the initial empty string.
                default:
                    {
                        break;
                    }
            }

            return customRibbonXML;
        }

        #endregion

        /// <summary>
        /// Maps a control's Context to the add-in's wrapper for that inspector window. It returns
        /// null for a null control, a null context or any context that is not an Oli.Inspector (for
        /// example an Explorer). Otherwise it returns whatever OMClientAddin.FindOutlookInspector
        /// yields, so callers must still check for null.
        /// </summary>
        OutlookInspectorUI GetInspector(Office.IRibbonControl control)
        {
            if (control == null)
            {
                return null;
            }

            if (control.Context == null)
            {
                return null;
            }

            if (control.Context is Oli.Inspector)
            {
                return OMClientAddin.FindOutlookInspector((Oli.Inspector)control.Context);
            }

            return null;
        }

        #region Inspector

        /// <summary>
        /// Office passes the ribbon UI object when an inspector ribbon loads. The active inspector
        /// is taken as the owner, and the object is stored on its wrapper. If no wrapper is found,
        /// the IRibbonUI is not kept.
        /// </summary>
        public void InspectorRibbon_Load(Office.IRibbonUI ribbonUI)
        {
            if (m_olApplication == null)
            {
                m_olApplication = Globals.OMClientAddin.Application;
            }
            // ActiveInspector is resolved through the add-in's wrapper lookup, so an inspector
            // that has no wrapper yields null here.
            OutlookInspectorUI OutlookUi = OMClientAddin.FindOutlookInspector(m_olApplication.ActiveInspector());
            if (OutlookUi != null)
            {
                OutlookUi.m_ribbon = ribbonUI;
            }
        }

        /// <summary>
        /// Dispatches clicks on inspector controls by Tag. Tags without a case, including null, do
        /// nothing.
        /// </summary>
        public void Inspector_ButtonClicked(Office.IRibbonControl control)
        {
            switch (control.Tag)
            {
                case "btnToMyPhone":
                    {
                        // The voice buttons first try the control's own inspector. If that gives
                        // no wrapper (for example when the control sits in an attachment context
                        // menu), they fall back to the active inspector. If neither resolves, the
                        // click is ignored.
                        OutlookInspectorUI OutlookUi = GetInspector(control);
                        if (OutlookUi != null)
                        {
                            OMClientAddin_Globals.g_vox.ToMyPhone(OutlookUi.CurrentItem);
                        }
                        else
                        {
                            if (m_olApplication == null)
                            {
                                m_olApplication = Globals.OMClientAddin.Application;
                            }
                            OutlookUi = OMClientAddin.FindOutlookInspector(m_olApplication.ActiveInspector());
                            if (OutlookUi != null)
                            {
                                OMClientAddin_Globals.g_vox.ToMyPhone(OutlookUi.CurrentItem);
                            }
                        }
                        break;
                    }
                case "btnPlayVoice":
                    {
                        // Same two-step lookup as btnToMyPhone, ending in g_vox.Play on the
                        // wrapper's current item.
                        OutlookInspectorUI OutlookUi = GetInspector(control);
                        if (OutlookUi != null)
                        {
                            OMClientAddin_Globals.g_vox.Play(OutlookUi.CurrentItem);
                        }
                        else
                        {
                            if (m_olApplication == null)
                            {
                                m_olApplication = Globals.OMClientAddin.Application;
                            }
                            OutlookUi = OMClientAddin.FindOutlookInspector(m_olApplication.ActiveInspector());
                            if (OutlookUi != null)
                            {
                                OMClientAddin_Globals.g_vox.Play(OutlookUi.CurrentItem);
                            }
                        }
                        break;
                    }

                // If no wrapper exists yet for an inspector context, one is created on the spot.
                // It gets the add-in's shared Close and InvalidateControl handlers and is added to
                // OMClientAddin.g_lstOutlInspectors, so the fax options can still open.
                case "btnFaxOptions":
                    {
                        OutlookInspectorUI OutlookUi = GetInspector(control);
                        OMClientAddin_Globals.g_log.Log(Level.Info, "OutlookInspectorRibbonCompose btnFaxOptions_Click()");
                        if (OutlookUi == null && control.Context is Oli.Inspector)
                        {
                            OutlookUi = new OutlookInspectorUI((Oli.Inspector)control.Context);

                            OutlookUi.Close += OMClientAddin.WrappedInspectorWindow_Close;
                            OutlookUi.InvalidateControl += OMClientAddin.WrappedInspectorWindow_InvalidateControl;
                            OMClientAddin.g_lstOutlInspectors.Add(OutlookUi);
                        }
                        // zusätzliche Sicherheit zur Behebung eines seltenen Fehler, Beschreibung siehe in outlInspector ThisAddIn_Startup() zum Event g_OutlookApp_InspectorActivate
                        if (OutlookUi != null)
                        {
                            // Runs for a wrapper that was either found or just created. A
                            // non-inspector context with no wrapper skips it.
                            OutlookUi.FaxOptions_Click();
                        }
                        break;
                    }
                case "btnFindNumbers":
                    {
                        // Unlike the voice buttons, there is no fallback to the active inspector.
                        // A control without an inspector context does nothing.
                        OMClientAddin_Globals.g_log.Log(Level.Debug, "OutlookInspector FindNumbersClicked");
                        OutlookInspectorUI OutlookUi = GetInspector(control);
                        if (OutlookUi != null)
                        {
                            OutlookUi.FindNumbers();
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Only the group tag has a description, taken from the configured Outlook caption. Every
        /// other tag gets an empty string.
        /// </summary>
        public string Inspector_GetDescription(Office.IRibbonControl control)
        {
            switch (control.Tag)
            {
                case "OfmaClientGroup":
                {
                    return OMClientAddin_Globals.g_Settings.OutlookCaption;
                }
                default:
                    return "";
            }

        }

        /// <summary>
        /// The menu and group share the configured caption, and the voice submenu has the fixed
        /// text "Voice". Other known tags use resource strings, which are null if the key is
        /// missing from the resources. Unknown tags get an empty string.
        /// </summary>
        public string Inspector_GetLabel(Office.IRibbonControl control)
        {
            switch (control.Tag)
            {
                case "mnuOfmaClient":
                case "OfmaClientGroup":
                {
                    return OMClientAddin_Globals.g_Settings.OutlookCaption;
                }
                case "mnuVoiceToMyPhone":
                {
                    return "Voice";
                }
                case "btnToMyPhone":
                {
                    return OMClientAddin_Resources.ResourceManager.GetString("ToMyPhone");
                }
                case "btnPlayVoice":
                {
                    return OMClientAddin_Resources.ResourceManager.GetString("Play");
                }

                case "mnuFaxClient":
                {
                    return OMClientAddin_Resources.ResourceManager.GetString("Fax");
                }
                case "mnuSmsClient":
                {
                    return OMClientAddin_Resources.ResourceManager.GetString("Sms");
                }
                case "btnFindNumbers":
                {
                    return OMClientAddin_Resources.ResourceManager.GetString("FindNumbers");
                }
                case "OfmaClientGroupFaxOptions":
                {
                    return OMClientAddin_Resources.ResourceManager.GetString("Group.FaxOptions");
                }
                case "btnFaxOptions":
                {
                    return OMClientAddin_Resources.ResourceManager.GetString("FaxOptions");
                }
                default:
                    return "";
            }
        }

        /// <summary>
        /// Matching on control.Id comes first, and each Id case returns. An attachment-menu control
        /// such as Id "CtxAtt_btnPlayVoice" is therefore decided there, even though its Tag may
        /// equal "btnPlayVoice" in the second switch.
        /// </summary>
        public bool Inspector_GetVisible(Office.IRibbonControl control)
        {
            switch (control.Id)
            {
                // For attachment context menus the Office control context is not an Inspector, so
                // the active inspector is used instead. The voice items appear only when a server
                // is configured, voice is enabled, and the open item is a voice message (IsVoxMessage).
                case "CtxAtt_btnToMyPhone":
                case "CtxAtt_btnPlayVoice":
                case "CtxAtt_mnuVoiceToMyPhone":
                case "Attachment_OfmaClientGroup":
                    {
                        // All three must hold: a server name that is not blank, VoiceVisible set,
                        // and an active-inspector wrapper. A blank or whitespace-only FmsrvServer
                        // hides these items whatever VoiceVisible says.
                        if (!string.IsNullOrWhiteSpace(OMClientAddin_Globals.g_Settings.FmsrvServer))
                        {
                            if (OMClientAddin_Globals.g_Settings.VoiceVisible)
                            {
                                if (m_olApplication == null)
                                {
                                    m_olApplication = Globals.OMClientAddin.Application;
                                }
                                OutlookInspectorUI OutlookUi = OMClientAddin.FindOutlookInspector(m_olApplication.ActiveInspector());
                                if (OutlookUi != null)
                                {
                                    return OutlookUi.IsVoxMessage;
                                }
                            }
                        }
                        return false;
                    }
            }
            switch (control.Tag)
            {
                case "OfmaClientGroupFaxOptions":
                    {
                        // The fax options group follows its own setting alone.
                        return OMClientAddin_Globals.g_Settings.FaxOptionsVisible;
                    }
                case "btnFindNumbers":
                    {
                        // The find button is shown only when NoAutoFindEmailInspector is true. The
                        // same flag decides whether Inspector_FillMenu adds
                        // RibbonMenuInspectorFindButton to the fax and SMS menus.
                        return OMClientAddin_Globals.g_Settings.NoAutoFindEmailInspector;
                    }
                case "mnuVoiceToMyPhone":
                case "btnPlayVoice":
                case "btnToMyPhone":
                    // Same conditions as the attachment case, except that the wrapper must come
                    // from the control's own inspector context. A control outside an inspector is
                    // hidden.
                    if (!string.IsNullOrWhiteSpace(OMClientAddin_Globals.g_Settings.FmsrvServer))
                    {
                        if (OMClientAddin_Globals.g_Settings.VoiceVisible)
                        {
                            if (control.Context is Oli.Inspector)
                            {
                                OutlookInspectorUI OutlookUi = GetInspector(control);
                                if (OutlookUi != null)
                                {
                                    return OutlookUi.IsVoxMessage;
                                }
                            }
                        }
                    }
                    return false;
                default:
                    // Any Tag not listed is visible.
                    return true;
            }

        }

        /// <summary>
        /// Builds the XML for the mnuFaxClient and mnuSmsClient dynamic menus. For example, with
        /// NoAutoFindEmailInspector true and two fax items, it returns the menu start, the find
        /// button and separator, item one, item two, then the menu end. A context that is not an
        /// inspector yields an empty menu element. Any other tag returns null.
        /// </summary>
        public string Inspector_FillMenu(Office.IRibbonControl control)
        {
            System.Text.StringBuilder strCustomUI;

            switch (control.Tag)
            {
                case "mnuFaxClient":
                {
                    strCustomUI = new System.Text.StringBuilder();
                    strCustomUI.Append(RibbonMenuStart);
                    if (control.Context is Oli.Inspector)
                      {
                        if (OMClientAddin_Globals.g_Settings.NoAutoFindEmailInspector)
                        {
                          strCustomUI.Append(RibbonMenuInspectorFindButton);
                        }
                        OutlookInspectorUI OutlookUi = GetInspector(control);
                        if (OutlookUi != null)
                        {
                            // Each entry is a prepared XML fragment appended verbatim, so an
                            // invalid fragment breaks the whole menu.
                            foreach (string strFaxItem in OutlookUi.m_lstFaxItems)
                            {
                                strCustomUI.Append(strFaxItem);
                            }
                        }
                    }
                    strCustomUI.Append(RibbonMenuEnd);
                    return strCustomUI.ToString();
                    }
                case "mnuSmsClient":
                {
                    strCustomUI = new System.Text.StringBuilder();
                    strCustomUI.Append(RibbonMenuStart);
                    if (control.Context is Oli.Inspector)
                    {
                        if (OMClientAddin_Globals.g_Settings.NoAutoFindEmailInspector)
                        {
                           strCustomUI.Append(RibbonMenuInspectorFindButton);
                        }
                        OutlookInspectorUI OutlookUi = GetInspector(control);
                        if (OutlookUi != null)
                        {
                            // SMS items come from the wrapper's separate m_lstSmsItems list,
                            // appended the same way.
                            foreach (string strSmsItem in OutlookUi.m_lstSmsItems)
                            {
                                strCustomUI.Append(strSmsItem);
                            }
                        }
                    }
                    strCustomUI.Append(RibbonMenuEnd);
                    return strCustomUI.ToString();
                }
            }

            return null;

        }

        /// <summary>
        /// getEnabled of the find button in the dynamic menus (RibbonMenuInspectorFindButton).
        /// </summary>
        public bool Inspector_GetEnabled(Office.IRibbonControl control)
        {
            // Returns true for every control, so the find button in the dynamic menus is always
            // enabled.
            return true;
        }

        /// <summary>
        /// Callback to display custom icons in the menu in the ribbon  
        /// </summary>
        /// <param name="control"></param>
        /// <returns></returns>
        public Bitmap Inspector_GetImage(Office.IRibbonControl control)
        {
            // Returns null for every control, so no custom image is supplied.
            switch (control.Tag)
            {
            }
            return null;
        }

        /// <summary>
        /// The clicked item's Tag is passed as text to OMClientAddin.NewFax. A null Tag does
        /// nothing.
        /// </summary>
        public void FaxButtonClicked(Office.IRibbonControl control)
        {
            if (control.Tag != null)
            {
                OMClientAddin.NewFax(control.Tag.ToString());
            }
        }

        /// <summary>
        /// Same as FaxButtonClicked, but the Tag goes to OMClientAddin.NewSms.
        /// </summary>
        public void SmsButtonClicked(Office.IRibbonControl control)
        {
            if (control.Tag != null)
            {
                OMClientAddin.NewSms(control.Tag.ToString());
            }
        }
        #endregion

        #region Explorer


        /// <summary>
        /// Explorer counterpart of GetInspector: null unless the Context is an Oli.Explorer, then
        /// whatever OMClientAddin.FindOutlookExplorer returns.
        /// </summary>
        OutlookExplorerUI GetExplorer(Office.IRibbonControl control)
        {
            if (control == null)
            {
                return null;
            }

            if (control.Context == null)
            {
                return null;
            }

            if (control.Context is Oli.Explorer)
            {
                return OMClientAddin.FindOutlookExplorer((Oli.Explorer)control.Context);
            }

            return null;
        }

        /// <summary>
        /// Stores the explorer ribbon UI in OMClientAddin.g_Ribbon, which Explorer_ButtonClicked
        /// later uses to invalidate controls, and also on the active explorer's wrapper. Each
        /// explorer ribbon load overwrites g_Ribbon.
        /// </summary>
        public void ExplorerRibbon_Load(Office.IRibbonUI ribbonUI)
        {
            if (m_olApplication == null)
            {
                m_olApplication = Globals.OMClientAddin.Application;
            }

            OMClientAddin.g_Ribbon = ribbonUI;
            OutlookExplorerUI OutlookUi = OMClientAddin.FindOutlookExplorer(m_olApplication.ActiveExplorer());
            if (OutlookUi != null)
            {
                OutlookUi.m_ribbon = ribbonUI;
            }
        }

        /// <summary>
        /// Dispatches clicks on explorer controls by Tag. Unknown tags are ignored.
        /// </summary>
        public void Explorer_ButtonClicked(Office.IRibbonControl control)
        {
            switch (control.Tag)
            {
                case "btnSettingsClientAddin":
                {
                    // The settings form is created on the first click and reused afterwards
                    // through the global field. ShowDialog blocks until it closes, so the
                    // invalidation below runs only after the user is done.
                    if (OMClientAddin_Globals.g_frmAddinSettings == null)
                    {
                        OMClientAddin_Globals.g_frmAddinSettings = new frmAddinSettings();
                    }
                    OMClientAddin_Globals.g_frmAddinSettings.ShowDialog();
                    // Invalidating makes Office call the getVisible and getLabel callbacks again
                    // for these ids, so changed voice settings take effect. This relies on
                    // ExplorerRibbon_Load having already set g_Ribbon.
                    OMClientAddin.g_Ribbon.InvalidateControl("btnToMyPhone");
                    OMClientAddin.g_Ribbon.InvalidateControl("btnPlayVoice");
                    break;
                }
                case "btnFindNumbers":
                    {
                        // Find numbers acts only through the control's explorer context and has no
                        // active-explorer fallback.
                        OutlookExplorerUI OutlookUi = GetExplorer(control);
                        if (OutlookUi != null)
                        {
                            OutlookUi.FindNumbers();
                        }
                        break;
                    }
                case "btnToMyPhone":
                    {
                        OMClientAddin_Globals.g_log.Log(Level.Debug, "OutlookExplorer To My Phone Clicked");
                        // Tries the control's explorer first, then the active explorer. If neither
                        // has a wrapper, the click is ignored.
                        OutlookExplorerUI OutlookUi = GetExplorer(control);
                        if (OutlookUi != null)
                        {
                            OutlookUi.ToMyPhone();
                        }
                        else
                        {
                            if (m_olApplication == null)
                            {
                                m_olApplication = Globals.OMClientAddin.Application;
                            }
                            OutlookUi = OMClientAddin.FindOutlookExplorer(m_olApplication.ActiveExplorer());
                            if (OutlookUi != null)
                            {
                                OutlookUi.ToMyPhone();
                            }
                        }
                        break;
                    }
                case "btnPlayVoice":
                    {
                        OMClientAddin_Globals.g_log.Log(Level.Debug, "OutlookExplorer Play Voice Clicked");
                        // Same two-step lookup as btnToMyPhone, ending in PlayVoice.
                        OutlookExplorerUI OutlookUi = GetExplorer(control);
                        if (OutlookUi != null)
                        {
                            OutlookUi.PlayVoice();
                        }
                        else
                        {
                            if (m_olApplication == null)
                            {
                                m_olApplication = Globals.OMClientAddin.Application;
                            }
                            OutlookUi = OMClientAddin.FindOutlookExplorer(m_olApplication.ActiveExplorer());
                            if (OutlookUi != null)
                            {
                                OutlookUi.PlayVoice();
                            }
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Returns descriptions for four tags and an empty string for the rest.
        /// </summary>
        public string Explorer_GetDescription(Office.IRibbonControl control)
        {
            switch (control.Tag)
            {
                case "OfmaClientGroup":
                {
                    return OMClientAddin_Globals.g_Settings.OutlookCaption;
                }
                case "mnuOfmaClient":
                {
                    // The resource text is used as a composite format string, with the configured
                    // caption filling placeholder {0}. If the key is missing, GetString returns
                    // null and String.Format throws ArgumentNullException.
                    return String.Format(OMClientAddin_Resources.ResourceManager.GetString("Call BrareMex Client functions"), OMClientAddin_Globals.g_Settings.OutlookCaption);
                }
                case "btnSettingsClientAddin":
                {
                    // Built by concatenation, with fixed English text around the caption.
                    return "Open " + OMClientAddin_Globals.g_Settings.OutlookCaption + " Addin Settings Dialog";
                }
                case "mnuVoiceToMyPhone":
                {
                    return OMClientAddin_Resources.ResourceManager.GetString("Use voice");
                }
                default:
                    return "";
            }
        }

        /// <summary>
        /// The ribbon menus and their context-menu variants (the ctx prefixed tags) share the same
        /// fax and SMS labels.
        /// </summary>
        public string Explorer_GetLabel(Office.IRibbonControl control)
        {
            switch (control.Tag)
            {
                case "mnuOfmaClient":
                case "OfmaClientGroup":
                {
                    return OMClientAddin_Globals.g_Settings.OutlookCaption;
                }
                case "btnSettingsClientAddin":
                {
                    return OMClientAddin_Resources.ResourceManager.GetString("Settings");
                }
                case "btnFindNumbers":
                {
                    return OMClientAddin_Resources.ResourceManager.GetString("FindNumbers");
                }
                case "mnuVoiceToMyPhone":
                {
                    return "Voice";
                }
                case "btnToMyPhone":
                {
                    return OMClientAddin_Resources.ResourceManager.GetString("ToMyPhone");
                }
                case "btnPlayVoice":
                {
                    return OMClientAddin_Resources.ResourceManager.GetString("Play");
                }
                case "mnuFaxClient":
                case "ctxmnuFaxClient":
                {
                    return OMClientAddin_Resources.ResourceManager.GetString("Fax");
                }
                case "mnuSmsClient":
                case "ctxmnuSmsClient":
                {
                    return OMClientAddin_Resources.ResourceManager.GetString("Sms");
                }
                default:
                    return "";
            }
        }

        /// <summary>
        /// Groups are matched by Id before tags. Mail_OfmaClientGroup is visible when the settings
        /// button would be (SettingsVisible) or the voice items would be (server set and
        /// VoiceVisible). For example, SettingsVisible false with a whitespace-only FmsrvServer
        /// hides the group whatever VoiceVisible says.
        /// </summary>
        public bool Explorer_GetVisible(Office.IRibbonControl control)
        {
            switch (control.Id)
            {
                case "Mail_OfmaClientGroup":
                    {
                        if ((OMClientAddin_Globals.g_Settings.SettingsVisible) ||
                              (!string.IsNullOrWhiteSpace(OMClientAddin_Globals.g_Settings.FmsrvServer) && OMClientAddin_Globals.g_Settings.VoiceVisible))
                        {
                            return true;
                        }
                        return false;
                    }
                case "Attachment_OfmaClientGroup":
                    {
                      // The attachment group needs only the voice conditions, because the settings
                      // flag plays no part here.
                      if (!string.IsNullOrWhiteSpace(OMClientAddin_Globals.g_Settings.FmsrvServer) &&
                            OMClientAddin_Globals.g_Settings.VoiceVisible)
                        {
                            return true;
                        }
                        return false;
                    }
            }
            switch (control.Tag)
            {
                case "btnSettingsClientAddin":
                    {
                        return OMClientAddin_Globals.g_Settings.SettingsVisible;
                    }
                // These three voice tags use the same server and VoiceVisible test as the groups
                // above. Unlike the inspector version, they need no voice message to be open.
                case "mnuVoiceToMyPhone":
                case "btnToMyPhone":
                case "btnPlayVoice":
                    {
                        if (!string.IsNullOrWhiteSpace(OMClientAddin_Globals.g_Settings.FmsrvServer) && OMClientAddin_Globals.g_Settings.VoiceVisible)
                        {
                            return true;
                        }
                        return false;
                    }
                default:
                    // Any Tag not listed is visible.
                    return true;
            }
        }

        /// <summary>
        /// Builds dynamic menu XML for four tags. The ribbon menus use the control's explorer
        /// context and add the find button when NoAutoFindEmailExplorer is true. The ctx prefixed
        /// context-menu variants use the active explorer instead, add items only when its wrapper
        /// has a SelectedItem, and never add the find button. Any other tag returns null.
        /// </summary>
        public string Explorer_FillMenu(Office.IRibbonControl control)
        {
            System.Text.StringBuilder strCustomUI;

            switch (control.Tag)
            {
                case "mnuFaxClient":
                {
                        strCustomUI = new System.Text.StringBuilder();
                        strCustomUI.Append(RibbonMenuStart);
                        // A context that is not an explorer yields an empty menu element.
                        if (control.Context is Oli.Explorer)
                        {
                          if (OMClientAddin_Globals.g_Settings.NoAutoFindEmailExplorer)
                          {
                            strCustomUI.Append(RibbonMenuExplorerFindButton);
                          }
                          OutlookExplorerUI OutlookUi = GetExplorer(control);
                        if (OutlookUi != null)
                        {
                            foreach (string strFaxItem in OutlookUi.m_lstFaxItems)
                            {
                                strCustomUI.Append(strFaxItem);
                            }
                        }
                    }
                    strCustomUI.Append(RibbonMenuEnd);
                    return strCustomUI.ToString();
                }
                case "ctxmnuFaxClient":
                    {
                        strCustomUI = new System.Text.StringBuilder();
                        strCustomUI.Append(RibbonMenuStart);
                        if (m_olApplication == null)
                        {
                            m_olApplication = Globals.OMClientAddin.Application;
                        }
                        // The control's context is not used here; the active explorer's wrapper
                        // supplies the items.
                        OutlookExplorerUI OutlookUi = OMClientAddin.FindOutlookExplorer(m_olApplication.ActiveExplorer());
                        // With no selected item the menu stays empty, returning just the start and
                        // end elements.
                        if (OutlookUi != null && OutlookUi.SelectedItem != null)
                        {
                            foreach (string strFaxItem in OutlookUi.m_lstFaxItems)
                            {
                                strCustomUI.Append(strFaxItem);
                            }
                        }
                        strCustomUI.Append(RibbonMenuEnd);
                        return strCustomUI.ToString();
                    }
                case "mnuSmsClient":
                 {
                        strCustomUI = new System.Text.StringBuilder();
                        strCustomUI.Append(RibbonMenuStart);
                        // Same layout as the fax menu, but items come from m_lstSmsItems.
                        if (control.Context is Oli.Explorer)
                        {
                            if (OMClientAddin_Globals.g_Settings.NoAutoFindEmailExplorer)
                        {
                          strCustomUI.Append(RibbonMenuExplorerFindButton);
                        }
                        OutlookExplorerUI OutlookUi = GetExplorer(control);
                        if (OutlookUi != null)
                        {
                            foreach (string strSmsItem in OutlookUi.m_lstSmsItems)
                            {
                                strCustomUI.Append(strSmsItem);
                            }
                        }
                    }
                    strCustomUI.Append(RibbonMenuEnd);
                    return strCustomUI.ToString();
                }
                case "ctxmnuSmsClient":
                    {
                        strCustomUI = new System.Text.StringBuilder();
                        strCustomUI.Append(RibbonMenuStart);
                        if (m_olApplication == null)
                        {
                            m_olApplication = Globals.OMClientAddin.Application;
                        }
                        // Uses the active explorer and the SelectedItem test, as in
                        // ctxmnuFaxClient.
                        OutlookExplorerUI OutlookUi = OMClientAddin.FindOutlookExplorer(m_olApplication.ActiveExplorer());
                        if (OutlookUi != null && OutlookUi.SelectedItem != null)
                        {
                            foreach (string strSmsItem in OutlookUi.m_lstSmsItems)
                            {
                                strCustomUI.Append(strSmsItem);
                            }
                        }
                        strCustomUI.Append(RibbonMenuEnd);
                        return strCustomUI.ToString();
                    }
            }

            return null;
        }

        /// <summary>
        /// getEnabled of the find button in the dynamic menus (RibbonMenuExplorerFindButton).
        /// </summary>
        public bool Explorer_GetEnabled(Office.IRibbonControl control)
        {
            // Returns true for every control, so the find button in explorer menus is always
            // enabled.
            return true;
        }

        /// <summary>
        /// Callback to display custom icons in the menu in the ribbon  
        /// </summary>
        /// <param name="control"></param>
        /// <returns></returns>
        public Bitmap Explorer_GetImage(Office.IRibbonControl control)
        {
            // Only mnuOfmaClient gets an image. A new Bitmap is built from the resource on each
            // call, and every other tag gets null.
            switch (control.Tag)
            {
                case "mnuOfmaClient":
                    return new Bitmap(OMClientAddin_Resources.ledred32);
            }
            return null;
        }


        /// <summary>
        /// Returns true for every control, whatever its context.
        /// </summary>
        public Boolean OutlookExplorerTab_GetVisible(Office.IRibbonControl control)
        {
            if (control.Context is Oli.Explorer)
            {
                return true;
            }
            return true;
        }

        #endregion

        #region "Ribbon Helper"
        // walk through .NET resources to get the ribbon xml file
        private static string GetResourceText(string resourceName)
        {
            // Scans the assembly's manifest resource names in order. Each name is tested first for
            // a case-insensitive exact match, then a case-insensitive suffix match, then a
            // case-sensitive substring match, and the first name passing any test wins. For
            // example, a resource named with its namespace prefix followed by
            // ".Outlook14ExplorerRibbon.xml" passes the suffix test for
            // "Outlook14ExplorerRibbon.xml". An earlier name that merely contains the text wins
            // over a later exact match.
            Assembly asm = Assembly.GetExecutingAssembly();
            string[] resourceNames = asm.GetManifestResourceNames();
            for (int i = 0; i < resourceNames.Length; ++i) {
                if (string.Compare(resourceName, resourceNames[i], StringComparison.OrdinalIgnoreCase) == 0) {
                    // Disposing the reader also closes the resource stream. The whole resource is
                    // returned as one string.
                    using (StreamReader resourceReader = new StreamReader(asm.GetManifestResourceStream(resourceNames[i]))) {
                        if (resourceReader == null) {
                            continue;
                        }
                        return resourceReader.ReadToEnd();
                    }
                }
                else if (resourceNames[i].EndsWith(resourceName, StringComparison.OrdinalIgnoreCase)) {
                    // Suffix test: lets a bare file name find a resource stored under a
                    // namespace-qualified name.
                    using (StreamReader resourceReader = new StreamReader(asm.GetManifestResourceStream(resourceNames[i]))) {
                        if (resourceReader == null) {
                            continue;
                        }
                        return resourceReader.ReadToEnd();
                    }
                }
                else if (resourceNames[i].Contains(resourceName)) {
                    // String.Contains compares ordinally, so this last test is case-sensitive,
                    // unlike the two before it.
                    using (StreamReader resourceReader = new StreamReader(asm.GetManifestResourceStream(resourceNames[i]))) {
                        if (resourceReader == null) {
                            continue;
                        }
                        return resourceReader.ReadToEnd();
                    }
                }
            }

            // No resource name matched, so the caller receives null.
            return null;
        }

        #endregion // Helpers

    }
}
