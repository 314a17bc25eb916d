namespace ZaltaNix
{
    partial class CheckExposuresControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CheckExposuresControl));
            this.webCheckPhotoResults = new System.Windows.Forms.WebBrowser();
            this.pnlCheckExposures = new System.Windows.Forms.Panel();
            this.btnCheckExposures = new KButton();
            this.btnHideReport = new KButton();
            this.pnlCheckExposures.SuspendLayout();
            this.SuspendLayout();
            // 
            // webCheckPhotoResults
            // 
            this.webCheckPhotoResults.AllowWebBrowserDrop = false;
            this.webCheckPhotoResults.IsWebBrowserContextMenuEnabled = false;
            resources.ApplyResources(this.webCheckPhotoResults, "webCheckPhotoResults");
            this.webCheckPhotoResults.Name = "webCheckPhotoResults";
            this.webCheckPhotoResults.WebBrowserShortcutsEnabled = false;
            // 
            // pnlCheckExposures
            // 
            this.pnlCheckExposures.Controls.Add(this.btnCheckExposures);
            this.pnlCheckExposures.Controls.Add(this.btnHideReport);
            this.pnlCheckExposures.Controls.Add(this.webCheckPhotoResults);
            resources.ApplyResources(this.pnlCheckExposures, "pnlCheckExposures");
            this.pnlCheckExposures.Name = "pnlCheckExposures";
            // 
            // btnCheckExposures
            // 
            this.btnCheckExposures.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Default;
            this.btnCheckExposures.ControlType = Quarevel.Misc.ECustomControlType.Default;
            this.btnCheckExposures.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btnCheckExposures, "btnCheckExposures");
            this.btnCheckExposures.Icon = null;
            this.btnCheckExposures.IsExpanded = false;
            this.btnCheckExposures.IsFlatButton = false;
            this.btnCheckExposures.IsPushButton = false;
            this.btnCheckExposures.IsSelectePushButton = true;
            this.btnCheckExposures.IsToggleButton = false;
            this.btnCheckExposures.IsToggled = false;
            this.btnCheckExposures.Name = "btnCheckExposures";
            this.btnCheckExposures.PushButtonFace = null;
            // 
            // btnHideReport
            // 
            this.btnHideReport.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Default;
            this.btnHideReport.ControlType = Quarevel.Misc.ECustomControlType.Close;
            this.btnHideReport.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btnHideReport, "btnHideReport");
            this.btnHideReport.Icon = null;
            this.btnHideReport.IsExpanded = false;
            this.btnHideReport.IsFlatButton = false;
            this.btnHideReport.IsPushButton = false;
            this.btnHideReport.IsSelectePushButton = true;
            this.btnHideReport.IsToggleButton = false;
            this.btnHideReport.IsToggled = false;
            this.btnHideReport.Name = "btnHideReport";
            this.btnHideReport.PushButtonFace = null;
            // 
            // CheckExposuresControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnlCheckExposures);
            this.Name = "CheckExposuresControl";
            this.pnlCheckExposures.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private KButton btnCheckExposures;
        private KButton btnHideReport;
        private System.Windows.Forms.WebBrowser webCheckPhotoResults;
        private System.Windows.Forms.Panel pnlCheckExposures;
    }
}
