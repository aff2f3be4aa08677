/*
 * Shows a dialog that, on load, asks an UpdaterFunctions instance whether a newer version is on
 * offer. If there is one, it shows the product and both versions, links the web page and enables
 * Update. Otherwise it says the install is up to date. The shortcut flag makes the form silent: a
 * failed check or nothing newer closes it with no message. Update starts the download; Cancel
 * cancels it and closes the form.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace UniversalUpdater
{
    public partial class UpdaterForm : Form
    {
        private UpdaterFunctions updater;
        private bool shortcut;
        private bool xml;

        public UpdaterForm(Version installedVersion, string updateUrl, bool shortcut, bool xml)
        {
            InitializeComponent();
            // The updater is handed this form itself. The constructor fills all three fields
            // before Load fires, so the check below sees the caller's url and flags.
            this.updater = new UpdaterFunctions(this, installedVersion, updateUrl);
            this.shortcut = shortcut;
            this.xml = xml;
        }

        private void UpdaterForm_Load(object sender, EventArgs e)
        {
            bool newer;
            try
            {
                // Any exception from the check, such as an unreachable server or a reply in the
                // wrong format, lands in the catch and closes the form.
                newer = updater.CheckForUpdate(xml);
            }
            catch (Exception ex)
            {
                if (!shortcut)
                {
                    MessageBox.Show(ex.Message);
                }
                Close();
                return;
            }
            if (newer)
            {
                infoLabel.Text = updater.ProductName + "\nInstalled version: " + updater.InstalledVersion
                    + "\nCurrent version: " + updater.CurrentVersion;
                webPageLink.Text = updater.AppWebPage;
                updateButton.Enabled = true;
            }
            else if (shortcut)
            {
                // In shortcut mode, a version that is not newer ends the program with no window
                // left.
                Close();
            }
            else
            {
                infoLabel.Text = "Installed version " + updater.InstalledVersion + " is up to date.";
            }
        }

        private void webPageLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start(updater.AppWebPage);
        }

        private void updateButton_Click(object sender, EventArgs e)
        {
            // Disabled before downloading so that a second click cannot start a second download.
            updateButton.Enabled = false;
            updater.DownloadFile();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            // Called whether or not Update was clicked, so CancelDownload also runs when no
            // download has started.
            updater.CancelDownload();
            Close();
        }
    }
}
