/*
 * Keeps the shared OMClientAddin_Globals.g_Settings object in step with this dialog's controls. On
 * load it copies the stored values into the controls, then asks the server through foaming for
 * configuration sets, voice project names and language names to fill the combos. The list on the
 * left decides which single tab page is shown. OK writes the controls back, pushes voice user info
 * only when a voice-related control has changed, and saves; Cancel only restores the server
 * component names that selection changes had already written. The m_bVoxChanged flag is raised by
 * change events and cleared after every programmatic refill, so only user edits reach the voice
 * save.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace BrareMex.Client.OutlookAddin {
	/// <summary>
	/// Summary description for frmAddinSettings.
	/// </summary>
	public partial class frmAddinSettings : System.Windows.Forms.Form {
		/// <summary>
		/// Entries of lvwSettings, one per tab page; lvwSettings_SelectedIndexChanged compares them
		/// by selection to choose the page, so they are null until the form's Load handler builds
		/// them.
		/// </summary>
		ListViewItem m_lvwiAddrExt = null;
		ListViewItem m_lvwiVoice = null;
		ListViewItem m_lvwiGeneral = null;
		/// <summary>
		/// True once a voice control or the server name changed after the last programmatic fill;
		/// btnOK_Click sends voice settings only while it is set.
		/// </summary>
		bool m_bVoxChanged;

		public frmAddinSettings() {
			OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Debug, "AddinSettings ctor");
			//
			// Required for Windows Form Designer support
			//
			this.InitializeComponent();

			// The assembly version is shown first so the label still has a value if reading the
			// file version below fails.
			string strVersion = this.GetType().Assembly.GetName().Version.ToString();
			this.lblVersion.Text = "Version: " + strVersion;
			try {
				// Any exception here, including a null FileVersion, is swallowed and the assembly
				// version stays on the label.
				System.Diagnostics.FileVersionInfo fvi = System.Diagnostics.FileVersionInfo.GetVersionInfo(this.GetType().Assembly.Location);
				this.lblVersion.Text = "Version: " + fvi.FileVersion.ToString();
			} catch {
			}

			m_bVoxChanged = false;
		}

		private void frmAddinSettings_Load(object sender, EventArgs e) {
			OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Debug, "AddinSettings Load");
			// Load fires only on the first show of this instance; later shows reuse the control
			// values, because closing only hides the form.
			chkSavePositions.Checked = OMClientAddin_Globals.g_Settings.SavePositions;
			OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Verbose, String.Format("AddinSettings Load SavePositions='{0}'", OMClientAddin_Globals.g_Settings.SavePositions));
			this.Top = OMClientAddin_Globals.g_Settings.SettingsTop;
			OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Verbose, String.Format("AddinSettings Load SettingsTop='{0}'", OMClientAddin_Globals.g_Settings.SettingsTop));
			this.Left = OMClientAddin_Globals.g_Settings.SettingsLeft;
			OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Verbose, String.Format("AddinSettings Load SettingsLeft='{0}'", OMClientAddin_Globals.g_Settings.SettingsLeft));
			// Filling the voice controls fires their change handlers, and assigning the server
			// name below does too; the reset after them clears the flag those raise.
			FillVoxSettings();
			txtFmsrvName.Text = OMClientAddin_Globals.g_Settings.FmsrvServer;
			OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Verbose, String.Format("AddinSettings Load FmsrvName='{0}'", OMClientAddin_Globals.g_Settings.FmsrvServer));
			txtFmsrvPort.Text = OMClientAddin_Globals.g_Settings.FmsrvPort;
			OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Verbose, String.Format("AddinSettings Load FmsrvPort='{0}'", OMClientAddin_Globals.g_Settings.FmsrvPort));
			// The refresh at 880 has not run yet, so these lookups search whatever items the combo
			// holds at this point; FindString matches a prefix and returns -1 when nothing
			// matches.
			int iCfgSetIndex = 0;
			if(!String.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.FmsrvCfgSet)) {
				iCfgSetIndex = this.cboFmsrvCfgSet.FindString(OMClientAddin_Globals.g_Settings.FmsrvCfgSet);
			} else {
				iCfgSetIndex = this.cboFmsrvCfgSet.FindString("x");
			}
			OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Verbose, String.Format("AddinSettings Load FmsrvCfgSet='{0}'", OMClientAddin_Globals.g_Settings.FmsrvCfgSet));
			this.cboFmsrvCfgSet.SelectedIndex = iCfgSetIndex;
			chkNoAutoFindExplorer.Checked = OMClientAddin_Globals.g_Settings.NoAutoFindEmailExplorer;
			OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Verbose, String.Format("AddinSettings Load NoAutoFindEmailExplorer='{0}'", OMClientAddin_Globals.g_Settings.NoAutoFindEmailExplorer));
			chkNoAutoFindInspector.Checked = OMClientAddin_Globals.g_Settings.NoAutoFindEmailInspector;
			OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Verbose, String.Format("AddinSettings Load NoAutoFindEmailInspector='{0}'", OMClientAddin_Globals.g_Settings.NoAutoFindEmailInspector));

			if(OMClientAddin_Globals.g_MapiSession != null) {
				this.fraAppearance.Visible = !OMClientAddin_Globals.g_MapiSession.Application.Version.StartsWith("14"); // hide when using 2010 
			}

			// Clears the flag raised by the programmatic assignments above, so loading alone does
			// not count as a voice change.
			m_bVoxChanged = false;

			chkAddrExtInTheCloud.Checked = OMClientAddin_Globals.g_Settings.AddrExtInTheCloud;
			chkEnableFaxAddrExt.Checked = OMClientAddin_Globals.g_Settings.AddrExtFaxEnabled;
			txtFaxPostfix.Text = OMClientAddin_Globals.g_Settings.AddrExtFaxPostfix;
			OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Verbose, String.Format("AddinSettings Load AddrExtFaxPostfix='{0}'", OMClientAddin_Globals.g_Settings.AddrExtFaxPostfix));
			txtFaxPrefix.Text = OMClientAddin_Globals.g_Settings.AddrExtFaxPrefix;
			OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Verbose, String.Format("AddinSettings Load AddrExtFaxPrefix='{0}'", OMClientAddin_Globals.g_Settings.AddrExtFaxPrefix));
			chkEnableSmsAddrExt.Checked = OMClientAddin_Globals.g_Settings.AddrExtSmsEnabled;
			txtSmsPostfix.Text = OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix;
			OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Verbose, String.Format("AddinSettings Load AddrExtSmsPostfix='{0}'", OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix));
			txtSmsPrefix.Text = OMClientAddin_Globals.g_Settings.AddrExtSmsPrefix;
			OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Verbose, string.Format("AddinSettings Load AddrExtSmsPrefix='{0}'", OMClientAddin_Globals.g_Settings.AddrExtSmsPrefix));
			// Each stored SMS address start becomes one list entry with image 4, the same image
			// that btnAddSmsStart_Click uses.
			lvwSmsAddrStarts.Items.Clear();
			foreach(string strAddrStart in OMClientAddin_Globals.g_Settings.AddrExtSmsStarts) {
				lvwSmsAddrStarts.Items.Add(strAddrStart, 4);
			}
			// A null sender tells the refresh it was not clicked, so failures stay silent instead
			// of showing message boxes during load.
			btnRefreshFmsrvCfgSet_Click(null, EventArgs.Empty);

			// All three items are built before any is added, because selecting one below can raise
			// lvwSettings_SelectedIndexChanged, which reads all three fields.
			m_lvwiAddrExt = new System.Windows.Forms.ListViewItem(OMClientAddin_Resources.ResourceManager.GetString("Settings.AddrExt"), 3);
			m_lvwiVoice = new System.Windows.Forms.ListViewItem(OMClientAddin_Resources.ResourceManager.GetString("Settings.Voice"), 1);
			m_lvwiGeneral = new System.Windows.Forms.ListViewItem(OMClientAddin_Resources.ResourceManager.GetString("Settings.General"), 2);
			lvwSettings.Items.Clear();
			// Selection priority is address extensions, then voice, then general; an item never
			// added stays unselected, so the later checks fall through to the next one. If no
			// visibility flag is set, the list stays empty and no item is selected.
			if(OMClientAddin_Globals.g_Settings.FaxAddrExtVisible || OMClientAddin_Globals.g_Settings.SmsAddrExtVisible) {
				lvwSettings.Items.Add(m_lvwiAddrExt);
				m_lvwiAddrExt.Selected = true;
			}
			fraFaxAddrExt.Visible = OMClientAddin_Globals.g_Settings.FaxAddrExtVisible;
			fraSmsAddrExt.Visible = OMClientAddin_Globals.g_Settings.SmsAddrExtVisible;
			fraFmsrvSettings.Enabled = true;
			if(!String.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.VoxNumber) && OMClientAddin_Globals.g_Settings.VoiceVisible) {
				lvwSettings.Items.Add(m_lvwiVoice);
			}
			if(!m_lvwiAddrExt.Selected && !String.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.VoxNumber) && OMClientAddin_Globals.g_Settings.VoiceVisible) {
				m_lvwiVoice.Selected = true;
			}

			if(OMClientAddin_Globals.g_Settings.GeneralSettingsVisible) {
				lvwSettings.Items.Add(m_lvwiGeneral);
				if(!m_lvwiAddrExt.Selected && !m_lvwiVoice.Selected) {
					m_lvwiGeneral.Selected = true;
				}
			}
		}

		/// <summary>
		/// Runs before the form's AcceptButton and DialogResult handling; the form is hidden
		/// instead of closed so the same instance can be shown again.
		/// </summary>
		private void btnOK_Click(object sender, EventArgs e) {
			OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Debug, "AddinSettings Save");
			OMClientAddin_Globals.g_Settings.SavePositions = chkSavePositions.Checked;
			OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Verbose, String.Format("AddinSettings Save SavePositions='{0}'", OMClientAddin_Globals.g_Settings.SavePositions));
			OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Verbose, String.Format("AddinSettings Save VoicePrefixCut='{0}'", OMClientAddin_Globals.g_Settings.VoicePrefixCut));
			OMClientAddin_Globals.g_Settings.NoAutoFindEmailExplorer = chkNoAutoFindExplorer.Checked;
			OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Verbose, String.Format("AddinSettings Save NoAutoFindEmailExplorer='{0}'", OMClientAddin_Globals.g_Settings.NoAutoFindEmailExplorer));
			OMClientAddin_Globals.g_Settings.NoAutoFindEmailInspector = chkNoAutoFindInspector.Checked;
			OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Verbose, String.Format("AddinSettings Save NoAutoFindEmailInspector='{0}'", OMClientAddin_Globals.g_Settings.NoAutoFindEmailInspector));

			OMClientAddin_Globals.g_Settings.AddrExtInTheCloud = chkAddrExtInTheCloud.Checked;
			OMClientAddin_Globals.g_Settings.AddrExtFaxEnabled = chkEnableFaxAddrExt.Checked;
			OMClientAddin_Globals.g_Settings.AddrExtFaxPostfix = txtFaxPostfix.Text;
			OMClientAddin_Globals.g_Settings.AddrExtFaxPrefix = txtFaxPrefix.Text;
			OMClientAddin_Globals.g_Settings.AddrExtSmsEnabled = chkEnableSmsAddrExt.Checked;
			OMClientAddin_Globals.g_Settings.AddrExtSmsPostfix = txtSmsPostfix.Text;
			OMClientAddin_Globals.g_Settings.AddrExtSmsPrefix = txtSmsPrefix.Text;
			// The stored collection is replaced rather than cleared, so entries removed in the
			// list view also disappear from the settings.
			OMClientAddin_Globals.g_Settings.AddrExtSmsStarts = new System.Collections.Specialized.StringCollection();
			foreach(ListViewItem liAddrStart in lvwSmsAddrStarts.Items) {
				OMClientAddin_Globals.g_Settings.AddrExtSmsStarts.Add(liAddrStart.Text);
			}
			OMClientAddin_Globals.g_Settings.FmsrvServer = txtFmsrvName.Text;
			OMClientAddin_Globals.g_Settings.FmsrvPort = txtFmsrvPort.Text;
			// With no selected set an empty string is stored, which the check below treats as an
			// incomplete server configuration.
			if(this.cboFmsrvCfgSet.SelectedItem != null) {
				OMClientAddin_Globals.g_Settings.FmsrvCfgSet = this.cboFmsrvCfgSet.SelectedItem.ToString();
			} else {
				OMClientAddin_Globals.g_Settings.FmsrvCfgSet = "";
			}
			// If server, port or configuration set is empty, every voice, fax and SMS value is
			// cleared. FillVoxSettings then shows the cleared values and resets m_bVoxChanged, so
			// the voice block further down is skipped in this case.
			if(	String.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.FmsrvServer) ||
				String.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.FmsrvPort) ||
				String.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.FmsrvCfgSet)) {
				OMClientAddin_Globals.g_Settings.VoxAllowed = new System.Collections.Specialized.StringCollection();
				OMClientAddin_Globals.g_Settings.VoxPin = "";
				OMClientAddin_Globals.g_Settings.VoxToMyPhone = "";
				OMClientAddin_Globals.g_Settings.VoxProject = "";
				OMClientAddin_Globals.g_Settings.VoxLanguage = "";
				OMClientAddin_Globals.g_Settings.VoxLogCall = "";
				OMClientAddin_Globals.g_Settings.VoxCallerNumberReporting = "";
				OMClientAddin_Globals.g_Settings.VoxEnableCalendarReporting = "";
				OMClientAddin_Globals.g_Settings.VoxMwiMode = "";
				OMClientAddin_Globals.g_Settings.VoxNumber = "";
				OMClientAddin_Globals.g_Settings.VoxMwi = "";
				OMClientAddin_Globals.g_Settings.VoxPhoneNumber = "";
				OMClientAddin_Globals.g_Settings.VoxToMyPhoneMsn = "";
				OMClientAddin_Globals.g_Settings.FaxNumber = "";
				OMClientAddin_Globals.g_Settings.SmsNumber = "";

				FillVoxSettings();
			}

			// The Tag holds the dictionary from the last refresh, keyed by set name; the three
			// component names are copied from the saved set, and a key the set lacks stores null.
			if(cboFmsrvCfgSet.Tag != null && !String.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.FmsrvCfgSet)) {
				Dictionary<string, Dictionary<string, string>> dicCfgSets = cboFmsrvCfgSet.Tag as Dictionary<string, Dictionary<string, string>>;
				Dictionary<string, string> dicCfgSet = null;
				if(dicCfgSets.TryGetValue(OMClientAddin_Globals.g_Settings.FmsrvCfgSet, out dicCfgSet)) {
					string strTemp = null;
					if(dicCfgSet.TryGetValue("InfoComp", out strTemp)) {
						OMClientAddin_Globals.g_Settings.FmsrvInfoComp = strTemp;
					} else {
						OMClientAddin_Globals.g_Settings.FmsrvInfoComp = null;
					}
					if(dicCfgSet.TryGetValue("VoiceComp", out strTemp)) {
						OMClientAddin_Globals.g_Settings.FmsrvVoiceComp = strTemp;
					} else {
						OMClientAddin_Globals.g_Settings.FmsrvVoiceComp = null;
					}
					if(dicCfgSet.TryGetValue("VoiceGW", out strTemp)) {
						OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp = strTemp;
					} else {
						OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp = null;
					}
				}
			}
			if(m_bVoxChanged) {
				OMClientAddin_Globals.g_Settings.VoxAllowed = new System.Collections.Specialized.StringCollection();
				OMClientAddin_Globals.g_Settings.VoxAllowed.Add(txtVoxAllowed1.Text);
				OMClientAddin_Globals.g_Settings.VoxAllowed.Add(txtVoxAllowed2.Text);
				OMClientAddin_Globals.g_Settings.VoxAllowed.Add(txtVoxAllowed3.Text);
				OMClientAddin_Globals.g_Settings.VoxPin = txtVoxPin.Text;
				OMClientAddin_Globals.g_Settings.VoxToMyPhone = txtVoxToMyPhoneNumber.Text;
				// Index 0 is the default entry that the refresh inserts first, so it and no
				// selection both store an empty string; other entries are mapped from display name
				// to stored value through the Tag dictionary.
				if(cboVoxProject.SelectedIndex > 0 && cboVoxProject.SelectedItem != null) {
					Dictionary<string, string> dicNames = cboVoxProject.Tag as Dictionary<string, string>;
					OMClientAddin_Globals.g_Settings.VoxProject = dicNames[this.cboVoxProject.SelectedItem.ToString()];
				} else {
					OMClientAddin_Globals.g_Settings.VoxProject = "";
				}
				if(cboVoxLang.SelectedIndex > 0 && cboVoxLang.SelectedItem != null) {
					Dictionary<string, string> dicNames = cboVoxLang.Tag as Dictionary<string, string>;
					OMClientAddin_Globals.g_Settings.VoxLanguage = dicNames[this.cboVoxLang.SelectedItem.ToString()];
				} else {
					OMClientAddin_Globals.g_Settings.VoxLanguage = "";
				}
				// The three yes/no combos share one mapping: index 1 stores "Y", index 2 stores
				// "N", and index 0 or no selection stores an empty string.
				switch(cboVoxLogCalls.SelectedIndex) {
				case 1:
					OMClientAddin_Globals.g_Settings.VoxLogCall = "Y";
					break;
				case 2:
					OMClientAddin_Globals.g_Settings.VoxLogCall = "N";
					break;
				default:
					OMClientAddin_Globals.g_Settings.VoxLogCall = "";
					break;
				}
				switch(cboVoxCallerNumberReporting.SelectedIndex) {
				case 1:
					OMClientAddin_Globals.g_Settings.VoxCallerNumberReporting = "Y";
					break;
				case 2:
					OMClientAddin_Globals.g_Settings.VoxCallerNumberReporting = "N";
					break;
				default:
					OMClientAddin_Globals.g_Settings.VoxCallerNumberReporting = "";
					break;
				}
				switch(cboVoxEnableCalendarReporting.SelectedIndex) {
				case 1:
					OMClientAddin_Globals.g_Settings.VoxEnableCalendarReporting = "Y";
					break;
				case 2:
					OMClientAddin_Globals.g_Settings.VoxEnableCalendarReporting = "N";
					break;
				default:
					OMClientAddin_Globals.g_Settings.VoxEnableCalendarReporting = "";
					break;
				}
				// Index n from 1 to 4 stores n minus one as text, so index 3 stores "2"; index 0
				// or no selection stores an empty string.
				switch(cboVoxMwiMode.SelectedIndex) {
				case 1:
					OMClientAddin_Globals.g_Settings.VoxMwiMode = "0";
					break;
				case 2:
					OMClientAddin_Globals.g_Settings.VoxMwiMode = "1";
					break;
				case 3:
					OMClientAddin_Globals.g_Settings.VoxMwiMode = "2";
					break;
				case 4:
					OMClientAddin_Globals.g_Settings.VoxMwiMode = "3";
					break;
				default:
					OMClientAddin_Globals.g_Settings.VoxMwiMode = "";
					break;
				}
				// A failing server update is only logged, so the local settings are still saved
				// below.
				try {
					BrareMex.Client.OutlookAddin.foaming.SetUserInfo();
				} catch(Exception ex) {
					OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Exception, "Save Settings:\n" + ex.Message + "\n" + ex.InnerException + "\n" + ex.StackTrace + "\n" + ex.Source);
				}
			}

			OMClientAddin_Globals.g_Settings.Save();

			this.Hide();
		}

		/// <summary>
		/// Selecting configuration sets writes the component names into g_Settings at once, so
		/// Cancel rebuilds them from the saved set name; other edited control values are not
		/// reverted.
		/// </summary>
		private void btnCancel_Click(object sender, EventArgs e) {
			m_bVoxChanged = false;
			if(cboFmsrvCfgSet.Tag != null && !String.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.FmsrvCfgSet)) {
				Dictionary<string, Dictionary<string,string>> dicCfgSets = cboFmsrvCfgSet.Tag as Dictionary<string, Dictionary<string, string>>;
				Dictionary<string, string> dicCfgSet = null;
				if(dicCfgSets.TryGetValue(OMClientAddin_Globals.g_Settings.FmsrvCfgSet, out dicCfgSet)) {
					string strTemp = null;
					if(dicCfgSet.TryGetValue("InfoComp", out strTemp)) {
						OMClientAddin_Globals.g_Settings.FmsrvInfoComp = strTemp;
					} else {
						OMClientAddin_Globals.g_Settings.FmsrvInfoComp = null;
					}
					if(dicCfgSet.TryGetValue("VoiceComp", out strTemp)) {
						OMClientAddin_Globals.g_Settings.FmsrvVoiceComp = strTemp;
					} else {
						OMClientAddin_Globals.g_Settings.FmsrvVoiceComp = null;
					}
					if(dicCfgSet.TryGetValue("VoiceGW", out strTemp)) {
						OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp = strTemp;
					} else {
						OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp = null;
					}
				}
			}
			this.Hide();
		}

		/// <summary>
		/// Cancelling the close keeps the form and its controls alive for the next show; the form
		/// is only hidden.
		/// </summary>
		private void frmAddinSettings_FormClosing(object sender, FormClosingEventArgs e) {
			e.Cancel = true;
			this.Hide();
		}

		private void frmAddinSettings_Activated(object sender, EventArgs e) {
		}

		/// <summary>
		/// Keeps only the selected entry's page in the tab control, re-adding it if an earlier
		/// selection removed it. When no item is selected, no branch runs and the pages stay as
		/// they are.
		/// </summary>
		private void lvwSettings_SelectedIndexChanged(object sender, EventArgs e) {
			if(m_lvwiAddrExt.Selected) {
				if(!tabctrlSettings.TabPages.Contains(this.tabAddrExt)) {
					tabctrlSettings.TabPages.Add(this.tabAddrExt);
				}
				tabctrlSettings.TabPages.Remove(this.tabVoice);
				tabctrlSettings.TabPages.Remove(this.tabAddinSettings);
			} else if(m_lvwiVoice.Selected) {
				if(!tabctrlSettings.TabPages.Contains(this.tabVoice)) {
					tabctrlSettings.TabPages.Add(this.tabVoice);
				}
				tabctrlSettings.TabPages.Remove(this.tabAddrExt);
				tabctrlSettings.TabPages.Remove(this.tabAddinSettings);
			} else if(m_lvwiGeneral.Selected) {
				if(!tabctrlSettings.TabPages.Contains(this.tabAddinSettings)) {
					tabctrlSettings.TabPages.Add(this.tabAddinSettings);
				}
				tabctrlSettings.TabPages.Remove(this.tabAddrExt);
				tabctrlSettings.TabPages.Remove(this.tabVoice);
			}
			// Mono leaves a page hidden that is re-added and becomes selected by removing the page before it.
			tabctrlSettings.SelectedTab.Show();
		}

		/// <summary>
		/// Called from Load with a null sender and from the button with a real one; only the button
		/// path shows message boxes. The port box is read-only, so this is where it gets a value
		/// when empty.
		/// </summary>
		private void btnRefreshFmsrvCfgSet_Click(object sender, EventArgs e) {
			if(String.IsNullOrEmpty(txtFmsrvPort.Text)) txtFmsrvPort.Text = "3216";
			// All three combos and their Tag dictionaries are cleared before the server call, so a
			// failure leaves them empty rather than stale.
			cboFmsrvCfgSet.Tag = null;
			cboFmsrvCfgSet.Items.Clear();
			cboVoxProject.Tag = null;
			cboVoxProject.Items.Clear();
			cboVoxLang.Tag = null;
			cboVoxLang.Items.Clear();
			if(String.IsNullOrEmpty(txtFmsrvName.Text)) {
				if(sender != null) {
					MessageBox.Show(this, OMClientAddin_Resources.ResourceManager.GetString("Settings.NoServerName.Msg"), OMClientAddin_Resources.ResourceManager.GetString("Settings.NoServerName.Cpt"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				}
				return;
			}
			// A null result means no configuration sets were returned; the method then stops
			// before the project and language lists are fetched.
			Dictionary<string, Dictionary<string, string>> dicCfgSets = BrareMex.Client.OutlookAddin.foaming.GetFmsrvCfgSets(txtFmsrvName.Text, txtFmsrvPort.Text);
			if(dicCfgSets != null) {
				cboFmsrvCfgSet.Tag = dicCfgSets;
				cboFmsrvCfgSet.Items.Clear();
				int iIndex = 0;
				foreach(KeyValuePair<string, Dictionary<string, string>> kvpCfgSet in dicCfgSets) {
					// iIndex ends at the last key containing the literal "x", or 0 when none does.
					// For keys "A", "Bx", "C" that is 1.
					if(kvpCfgSet.Key.Contains("x")) {
						iIndex = cboFmsrvCfgSet.Items.Add(kvpCfgSet.Key);
					} else {
						cboFmsrvCfgSet.Items.Add(kvpCfgSet.Key);
					}
				}
				// A saved set name overrides that choice by prefix match; in the example, a saved
				// "C" gives 2, and a name that is not listed gives -1, leaving no selection.
				if(!String.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.FmsrvCfgSet)) {
					iIndex = cboFmsrvCfgSet.FindString(OMClientAddin_Globals.g_Settings.FmsrvCfgSet);
				}
				// Changing the selection here can raise cboFmsrvCfgSet_SelectedIndexChanged, which
				// reloads the voice values from the server while the project and language combos
				// are still empty.
				cboFmsrvCfgSet.SelectedIndex = cboFmsrvCfgSet.Items.Count > 0 ? iIndex : -1;
				// With a valid selection the component names of that set are written into the
				// settings at once, just as a user selection would write them.
				if(iIndex >= 0 && cboFmsrvCfgSet.SelectedItem != null) {
					Dictionary<string, string> dicCfgSet = null;
					if(dicCfgSets.TryGetValue(cboFmsrvCfgSet.SelectedItem.ToString(), out dicCfgSet)) {
						string strTemp = null;
						if(dicCfgSet.TryGetValue("InfoComp", out strTemp)) {
							OMClientAddin_Globals.g_Settings.FmsrvInfoComp = strTemp;
						} else {
							OMClientAddin_Globals.g_Settings.FmsrvInfoComp = null;
						}
						if(dicCfgSet.TryGetValue("VoiceComp", out strTemp)) {
							OMClientAddin_Globals.g_Settings.FmsrvVoiceComp = strTemp;
						} else {
							OMClientAddin_Globals.g_Settings.FmsrvVoiceComp = null;
						}
						if(dicCfgSet.TryGetValue("VoiceGW", out strTemp)) {
							OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp = strTemp;
						} else {
							OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp = null;
						}
					}
				}
			} else {
				if(sender != null) {
					MessageBox.Show(this, OMClientAddin_Resources.ResourceManager.GetString("Settings.NoUserData.Msg"), OMClientAddin_Resources.ResourceManager.GetString("Settings.NoUserData.Cpt"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				return;
			}
			Dictionary<string, string> dicNames = BrareMex.Client.OutlookAddin.foaming.GetVoxProjectNames(txtFmsrvName.Text, txtFmsrvPort.Text);
			if(dicNames != null) {
				cboVoxProject.Tag = dicNames;
				cboVoxProject.Items.Clear();
				// The default entry always sits at index 0, so btnOK_Click can treat index 0 as no
				// project. Each name whose value equals the stored project moves iIndex onto it,
				// and the last match wins. For names "Sales"→"p1" and "Support"→"p2" with stored
				// "p2", the items are default, Sales, Support and iIndex is 2.
				int iIndex = cboVoxProject.Items.Add(OMClientAddin_Resources.ResourceManager.GetString("Settings.Default"));
				iIndex = cboVoxProject.FindString(OMClientAddin_Resources.ResourceManager.GetString("Settings.Default"));
				foreach(KeyValuePair<string, string> kvpNames in dicNames) {
					if(kvpNames.Value == OMClientAddin_Globals.g_Settings.VoxProject) {
						iIndex = cboVoxProject.Items.Add(kvpNames.Key);
					} else {
						cboVoxProject.Items.Add(kvpNames.Key);
					}
				}
				cboVoxProject.SelectedIndex = iIndex;
			} else {
				if(sender != null) {
					MessageBox.Show(this, OMClientAddin_Resources.ResourceManager.GetString("Settings.NoVoiceProjects.Msg"), OMClientAddin_Resources.ResourceManager.GetString("Settings.NoVoiceProjects.Cpt"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				return;
			}
			dicNames = BrareMex.Client.OutlookAddin.foaming.GetVoxLanguageNames(txtFmsrvName.Text, txtFmsrvPort.Text);
			if(dicNames != null) {
				cboVoxLang.Tag = dicNames;
				cboVoxLang.Items.Clear();
				// Same layout as the project list: default entry at index 0, then names, with the
				// stored language's name selected.
				int iIndex = cboVoxLang.Items.Add(OMClientAddin_Resources.ResourceManager.GetString("Settings.Default"));
				iIndex = cboVoxLang.FindString(OMClientAddin_Resources.ResourceManager.GetString("Settings.Default"));
				foreach(KeyValuePair<string, string> kvpNames in dicNames) {
					if(kvpNames.Value == OMClientAddin_Globals.g_Settings.VoxLanguage) {
						iIndex = cboVoxLang.Items.Add(kvpNames.Key);
					} else {
						cboVoxLang.Items.Add(kvpNames.Key);
					}
				}
				cboVoxLang.SelectedIndex = iIndex;
			} else {
				if(sender != null) {
					MessageBox.Show(this, OMClientAddin_Resources.ResourceManager.GetString("Settings.NoVoiceProjects.Msg"), OMClientAddin_Resources.ResourceManager.GetString("Settings.NoVoiceProjects.Cpt"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				return;
			}
			// Reached only when all three fetches succeed; it clears the flag that the
			// SelectedIndex assignments above raised. The early returns leave the flag as it was.
			m_bVoxChanged = false;
		}

		private void txtFmsrvName_TextChanged(object sender, EventArgs e) {
			// The refresh button stays disabled while the server name is empty; any edit to the
			// name counts as a voice change.
			btnRefreshFmsrvCfgSet.Enabled = !String.IsNullOrEmpty(txtFmsrvName.Text);
			m_bVoxChanged = true;
		}

		/// <summary>
		/// Shared by every voice text box and combo, so any change to one of them marks the voice
		/// settings for sending on OK.
		/// </summary>
		private void txtVoxToMyPhoneNumber_TextChanged(object sender, EventArgs e) {
			m_bVoxChanged = true;
		}

		/// <summary>
		/// Re-reads the stored voice settings, writes the selected set's component names into the
		/// settings, then fetches the user's voice data from the server. A failure is only logged,
		/// and the controls are refilled from whatever the settings then hold.
		/// </summary>
		private void cboFmsrvCfgSet_SelectedIndexChanged(object sender, EventArgs e) {
			OMClientAddin_Globals.g_Settings.ReadVoxSettings();
			try {
				if(cboFmsrvCfgSet.Tag != null && this.cboFmsrvCfgSet.SelectedItem != null) {
					Dictionary<string, Dictionary<string, string>> dicCfgSets = cboFmsrvCfgSet.Tag as Dictionary<string, Dictionary<string, string>>;
					Dictionary<string, string> dicCfgSet = null;
					if(dicCfgSets.TryGetValue(this.cboFmsrvCfgSet.SelectedItem.ToString(), out dicCfgSet)) {
						string strTemp = null;
						if(dicCfgSet.TryGetValue("InfoComp", out strTemp)) {
							OMClientAddin_Globals.g_Settings.FmsrvInfoComp = strTemp;
						} else {
							OMClientAddin_Globals.g_Settings.FmsrvInfoComp = null;
						}
						if(dicCfgSet.TryGetValue("VoiceComp", out strTemp)) {
							OMClientAddin_Globals.g_Settings.FmsrvVoiceComp = strTemp;
						} else {
							OMClientAddin_Globals.g_Settings.FmsrvVoiceComp = null;
						}
						if(dicCfgSet.TryGetValue("VoiceGW", out strTemp)) {
							OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp = strTemp;
						} else {
							OMClientAddin_Globals.g_Settings.FmsrvVoiceGwComp = null;
						}
					}
				}
				BrareMex.Client.OutlookAddin.foaming.GetUserInfo();
			} catch(Exception ex) {
				OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Exception, "Get User Settings:\n" + ex.Message + "\n" + ex.InnerException + "\n" + ex.StackTrace + "\n" + ex.Source);
			}
			FillVoxSettings();
		}

		/// <summary>
		/// Copies the voice values from g_Settings into the controls; the assignments raise the
		/// change handlers, so the flag is cleared at the end.
		/// </summary>
		private void FillVoxSettings() {
			txtVoxNumber.Text = OMClientAddin_Globals.g_Settings.VoxNumber;
			OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Verbose, String.Format("AddinSettings Load VoxNumber='{0}'", OMClientAddin_Globals.g_Settings.VoxNumber));
			txtVoxPin.Text = OMClientAddin_Globals.g_Settings.VoxPin;
			OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Verbose, String.Format("AddinSettings Load VoxPin='{0}'", OMClientAddin_Globals.g_Settings.VoxPin));
			txtVoxToMyPhoneNumber.Text = OMClientAddin_Globals.g_Settings.VoxToMyPhone;
			OMClientAddin_Globals.g_log.Log(NSpring.Logging.Level.Verbose, String.Format("AddinSettings Load VoxToMyPhone='{0}'", OMClientAddin_Globals.g_Settings.VoxToMyPhone));
			// Up to three allowed numbers are shown; with fewer stored entries the remaining boxes
			// are emptied.
			txtVoxAllowed1.Text = OMClientAddin_Globals.g_Settings.VoxAllowed.Count > 0 ? OMClientAddin_Globals.g_Settings.VoxAllowed[0] : "";
			txtVoxAllowed2.Text = OMClientAddin_Globals.g_Settings.VoxAllowed.Count > 1 ? OMClientAddin_Globals.g_Settings.VoxAllowed[1] : "";
			txtVoxAllowed3.Text = OMClientAddin_Globals.g_Settings.VoxAllowed.Count > 2 ? OMClientAddin_Globals.g_Settings.VoxAllowed[2] : "";
			int iIndex = 0;
			// The combos show the display names, the keys of their Tag dictionaries; the settings
			// hold the dictionaries' values.
			if(!String.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.VoxLanguage)) {
				// When the Tag is null or no value matches, the lookup yields a null key.
				iIndex = cboVoxLang.FindStringExact((cboVoxLang.Tag as Dictionary<string, string>)?.FirstOrDefault(kvp => kvp.Value == OMClientAddin_Globals.g_Settings.VoxLanguage).Key);
			} else {
				iIndex = cboVoxLang.FindString("<default>");
			}
			cboVoxLang.SelectedIndex = iIndex;
			if(!String.IsNullOrEmpty(OMClientAddin_Globals.g_Settings.VoxProject)) {
				iIndex = cboVoxProject.FindStringExact((cboVoxProject.Tag as Dictionary<string, string>)?.FirstOrDefault(kvp => kvp.Value == OMClientAddin_Globals.g_Settings.VoxProject).Key);
			} else {
				iIndex = cboVoxProject.FindString("<default>");
			}
			cboVoxProject.SelectedIndex = iIndex;
			// The reverse of the mapping in btnOK_Click: "Y" selects index 1, "N" index 2, and any
			// other value, including empty, index 0.
			switch(OMClientAddin_Globals.g_Settings.VoxLogCall) {
			case "Y":
				cboVoxLogCalls.SelectedIndex = 1;
				break;
			case "N":
				cboVoxLogCalls.SelectedIndex = 2;
				break;
			default:
				cboVoxLogCalls.SelectedIndex = 0;
				break;
			}
			switch(OMClientAddin_Globals.g_Settings.VoxCallerNumberReporting) {
			case "Y":
				cboVoxCallerNumberReporting.SelectedIndex = 1;
				break;
			case "N":
				cboVoxCallerNumberReporting.SelectedIndex = 2;
				break;
			default:
				cboVoxCallerNumberReporting.SelectedIndex = 0;
				break;
			}
			switch(OMClientAddin_Globals.g_Settings.VoxEnableCalendarReporting) {
			case "Y":
				cboVoxEnableCalendarReporting.SelectedIndex = 1;
				break;
			case "N":
				cboVoxEnableCalendarReporting.SelectedIndex = 2;
				break;
			default:
				cboVoxEnableCalendarReporting.SelectedIndex = 0;
				break;
			}
			// Stored "0" to "3" select indexes 1 to 4; any other value selects index 0.
			switch(OMClientAddin_Globals.g_Settings.VoxMwiMode) {
			case "0":
				cboVoxMwiMode.SelectedIndex = 1;
				break;
			case "1":
				cboVoxMwiMode.SelectedIndex = 2;
				break;
			case "2":
				cboVoxMwiMode.SelectedIndex = 3;
				break;
			case "3":
				cboVoxMwiMode.SelectedIndex = 4;
				break;
			default:
				cboVoxMwiMode.SelectedIndex = 0;
				break;
			}
			m_bVoxChanged = false;
		}

		private void btnAddSmsStart_Click(object sender, EventArgs e) {
			// The new entry starts empty and goes straight into label editing, which the list
			// allows through its LabelEdit setting.
			lvwSmsAddrStarts.Items.Add("", 4).BeginEdit();
		}

		private void btnEditSmsStart_Click(object sender, EventArgs e) {
			// Editing is limited to exactly one selected entry, the same rule that enables the
			// edit button.
			if(lvwSmsAddrStarts.SelectedItems.Count == 1) {
				lvwSmsAddrStarts.SelectedItems[0].BeginEdit();
			}
		}

		/// <summary>
		/// The list allows only one selection, so at most one entry is removed per click.
		/// </summary>
		private void btnRemoveSmsStart_Click(object sender, EventArgs e) {
			foreach(ListViewItem liAddrStart in lvwSmsAddrStarts.SelectedItems) {
				lvwSmsAddrStarts.Items.Remove(liAddrStart);
			}
		}

		/// <summary>
		/// Edit is enabled only with exactly one selection and remove with at least one, matching
		/// the checks in their click handlers.
		/// </summary>
		private void lvwSmsAddrStarts_SelectedIndexChanged(object sender, EventArgs e) {
			btnEditSmsStart.Enabled = (lvwSmsAddrStarts.SelectedItems.Count == 1);
			btnRemoveSmsStart.Enabled = (lvwSmsAddrStarts.SelectedItems.Count > 0);
		}
	}
}
