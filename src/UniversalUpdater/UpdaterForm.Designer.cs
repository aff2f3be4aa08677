namespace UniversalUpdater
{
    partial class UpdaterForm
    {
        private void InitializeComponent()
        {
            this.infoLabel = new System.Windows.Forms.Label();
            this.webPageLink = new System.Windows.Forms.LinkLabel();
            this.DownloadProgress = new System.Windows.Forms.ProgressBar();
            this.updateButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.infoLabel.Location = new System.Drawing.Point(12, 9);
            this.infoLabel.Size = new System.Drawing.Size(360, 52);
            this.webPageLink.Location = new System.Drawing.Point(12, 64);
            this.webPageLink.Size = new System.Drawing.Size(360, 17);
            this.webPageLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.webPageLink_LinkClicked);
            this.DownloadProgress.Location = new System.Drawing.Point(12, 88);
            this.DownloadProgress.Size = new System.Drawing.Size(360, 23);
            this.updateButton.Enabled = false;
            this.updateButton.Location = new System.Drawing.Point(216, 122);
            this.updateButton.Text = "Update";
            this.updateButton.Click += new System.EventHandler(this.updateButton_Click);
            this.cancelButton.Location = new System.Drawing.Point(297, 122);
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            this.ClientSize = new System.Drawing.Size(384, 157);
            this.Controls.Add(this.infoLabel);
            this.Controls.Add(this.webPageLink);
            this.Controls.Add(this.DownloadProgress);
            this.Controls.Add(this.updateButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "EasyUpdate";
            this.Load += new System.EventHandler(this.UpdaterForm_Load);
            this.ResumeLayout(false);
        }

        internal System.Windows.Forms.Label infoLabel;
        internal System.Windows.Forms.LinkLabel webPageLink;
        internal System.Windows.Forms.ProgressBar DownloadProgress;
        internal System.Windows.Forms.Button updateButton;
        internal System.Windows.Forms.Button cancelButton;
    }
}
