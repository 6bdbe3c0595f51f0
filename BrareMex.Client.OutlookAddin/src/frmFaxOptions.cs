/*
 * Code-behind for the fax options dialog. It keeps labels, combo boxes and the date picker enabled
 * only while their matching option allows them. When the user picks the fetch entry, it fills the
 * cover page and letter lists from the server. On load, four of the enable handlers run once so
 * the initial enabled state matches the designer's check states.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections;

namespace BrareMex.Client.OutlookAddin
{
    internal partial class frmFaxOptions : Form
    {
        internal frmFaxOptions()
        {
            InitializeComponent();
        }
        private void frmFaxOptions_Load(object sender, EventArgs e)
        {
            // The earliest send time that can be picked is the moment the dialog loads.
            dtSendTimeLater.MinDate = DateTime.Now; // radio-button later association happens in optSendTimeLater_CheckedChanged
            optSendTimeLater_CheckedChanged(sender, e); // call needed, because event is only thrown when check state changes
            chkNoLetterAtt_CheckedChanged(sender, e); // call needed, because event is only thrown when check state changes
            chkNoLetterBody_CheckedChanged(sender, e); // call needed, because event is only thrown when check state changes
            chkNoCover_CheckedChanged(sender, e); // call needed, because event is only thrown when check state changes
        }

        private void chkNoCover_CheckedChanged(object sender, EventArgs e)
        {
            lblCover.Enabled = cboCover.Enabled = !chkNoCover.Checked;
        }

        /// <summary>
        /// The letter body controls depend on two boxes. This handler and chkNoBody_CheckedChanged
        /// compute the same expression, so a change to either box updates them.
        /// </summary>
        private void chkNoLetterBody_CheckedChanged(object sender, EventArgs e)
        {
            lblLetterBody.Enabled = cboLetterBody.Enabled = !chkNoLetterBody.Checked && !chkNoBody.Checked;
        }

        private void chkNoLetterAtt_CheckedChanged(object sender, EventArgs e)
        {
            lblLetterAtt.Enabled = cboLetterAtt.Enabled = !chkNoLetterAtt.Checked;
        }

        private void optSendTimeLater_CheckedChanged(object sender, EventArgs e)
        {
            dtSendTimeLater.Enabled = optSendTimeLater.Checked;
        }

        /// <summary>
        /// Checking chkNoBody also locks chkNoLetterBody, whatever its own state.
        /// </summary>
        private void chkNoBody_CheckedChanged(object sender, EventArgs e)
        {
            chkNoLetterBody.Enabled = !chkNoBody.Checked;
            lblLetterBody.Enabled = cboLetterBody.Enabled = !chkNoLetterBody.Checked && !chkNoBody.Checked;
        }

        /// <summary>
        /// All three combo boxes share this handler. Only the fetch entry, in English or German,
        /// goes on; any other selection returns at once. On a false result or an empty cover list,
        /// a message is shown and the lists stay as they were.
        /// </summary>
        private void cboCover_SelectedValueChanged(object sender, EventArgs e)
        {
            if( (sender as ComboBox).SelectedItem as string != "<get from server>" && (sender as ComboBox).SelectedItem as string != "<vom Server holen>")
                return;

            ArrayList alCoverpages = null;
            ArrayList alAttachments = null;
            if(!foaming.GetMsxCoverPages(out alCoverpages, out alAttachments))
            {
                MessageBox.Show(OMClientAddin_Resources.ResourceManager.GetString("Get CoverPages failed"));
                return;
            }

            if(alCoverpages == null || alCoverpages.Count <= 0)
            {
                MessageBox.Show(OMClientAddin_Resources.ResourceManager.GetString("Get CoverPages failed"));
                return;
            }

            // cover page
            cboCover.Items.Clear();
            // Replacing the items also removes the fetch entry. The attachment list fills both
            // letter boxes.
            cboCover.Items.AddRange((string[])alCoverpages.ToArray(typeof(string)));

            // letter attachment
            cboLetterAtt.Items.Clear();
            cboLetterAtt.Items.AddRange((string[])alAttachments.ToArray(typeof(string)));

            // letter body
            cboLetterBody.Items.Clear();
            cboLetterBody.Items.AddRange((string[])alAttachments.ToArray(typeof(string)));
        }
    }
}
