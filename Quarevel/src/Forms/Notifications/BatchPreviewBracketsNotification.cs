/*
 * Asks the user, in a modal topmost dialog, how a batch preview of bracketed images should be
 * handled, filling the designer's resource texts with the image and bracket counts. The count
 * constructor picks one of two layouts. For two or three brackets it offers a choice between
 * processing brackets and merging all. Otherwise it shows a third paragraph and hides both
 * choices. Display builds the form, shows it, folds the radio choice into the returned
 * DialogResult and disposes the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ZaltaNix;
using Quarevel.Misc;


namespace Quarevel.Forms.Notifications
{
    public class BatchPreviewBracketsNotification : QuarevelForm
    {
        #region fields
        private Label lblParagraph1;
        private PictureBox imgLogo;
        private KButton btnOK;
        private Label lblParagraph2;
        private KButton btnCancel;
        private KRadioButton rbnProcessBrackets;
        private KRadioButton rbnMergeAll;
        private Label lblPargraph3;

        // Required designer variable.
        private System.ComponentModel.Container components = null;
        #endregion fields

        #region constructors

        public BatchPreviewBracketsNotification()
            : base()
        {
            InitializeComponent();

            // Set picture logo
            imgLogo.SizeMode = PictureBoxSizeMode.Zoom;
            // The logo is the form's own icon drawn at the picture box size, so this must run
            // after InitializeComponent has sized imgLogo.
            imgLogo.Image = (new Icon(this.Icon, imgLogo.Size)).ToBitmap();

        }

        public BatchPreviewBracketsNotification(int nbImages, int nbBrackets)
            : this()
        {
            // The designer texts are used as format strings and are formatted only once per form.
            // For 5 brackets the else branch runs and both choices are hidden, but
            // rbnProcessBrackets keeps the Checked state set in the designer, so OK stays OK in
            // Display.
            if (nbBrackets == 2 || nbBrackets == 3)
            {
                lblParagraph1.Text = String.Format(lblParagraph1.Text, nbImages, nbBrackets);
                lblParagraph2.Text = String.Format(lblParagraph2.Text, nbBrackets);
                rbnProcessBrackets.Text = String.Format(rbnProcessBrackets.Text, nbBrackets);
                rbnMergeAll.Text = String.Format(rbnMergeAll.Text, nbImages);
            }
            else
            {
                lblParagraph1.Text = String.Format(LocalText.TextBatchPreviewDialogParagraph1, nbImages, nbBrackets);
                lblParagraph2.Text = String.Format(LocalText.TextBatchPreviewDialogParagraph2, nbBrackets);

                lblPargraph3.Visible = true;
                rbnProcessBrackets.Visible = rbnMergeAll.Visible = false;
            }
        }
        #endregion constructors


        #region public
        public static DialogResult Display(int nbImages, int nbBrackets)
        {
            BatchPreviewBracketsNotification infoWnd = new BatchPreviewBracketsNotification(nbImages, nbBrackets);
            infoWnd.TopMost = true;
            DialogResult result = infoWnd.ShowDialog();
            // Choosing merge-all and pressing OK is reported as No, while Cancel passes through
            // unchanged.
            if (result == DialogResult.OK && !infoWnd.ProcessBrackets)
            {
                result = DialogResult.No;
            }
            infoWnd.Dispose();
            infoWnd = null;
            return result;
        }

        public bool ProcessBrackets
        {
            get
            {
                return rbnProcessBrackets.Checked;
            }
        }
        #endregion public

        #region disposing
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                if (components != null)
                    components.Dispose();

            base.Dispose(disposing);
        }
        #endregion disposing

        #region designer
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BatchPreviewBracketsNotification));
            this.lblParagraph1 = new System.Windows.Forms.Label();
            this.imgLogo = new System.Windows.Forms.PictureBox();
            this.lblParagraph2 = new System.Windows.Forms.Label();
            this.lblPargraph3 = new System.Windows.Forms.Label();
            this.btnOK = new ZaltaNix.KButton();
            this.rbnMergeAll = new ZaltaNix.KRadioButton();
            this.rbnProcessBrackets = new ZaltaNix.KRadioButton();
            this.btnCancel = new ZaltaNix.KButton();
            ((System.ComponentModel.ISupportInitialize)(this.imgLogo)).BeginInit();
            this.SuspendLayout();
            // 
            // lblParagraph1
            // 
            resources.ApplyResources(this.lblParagraph1, "lblParagraph1");
            this.lblParagraph1.Name = "lblParagraph1";
            // 
            // imgLogo
            // 
            resources.ApplyResources(this.imgLogo, "imgLogo");
            this.imgLogo.Name = "imgLogo";
            this.imgLogo.TabStop = false;
            // 
            // lblParagraph2
            // 
            resources.ApplyResources(this.lblParagraph2, "lblParagraph2");
            this.lblParagraph2.Name = "lblParagraph2";
            // 
            // lblPargraph3
            // 
            resources.ApplyResources(this.lblPargraph3, "lblPargraph3");
            this.lblPargraph3.Name = "lblPargraph3";
            // 
            // btnOK
            // 
            this.btnOK.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Default;
            this.btnOK.ControlType = Quarevel.Misc.ECustomControlType.KButton_OK;
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Icon = null;
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.IsExpanded = false;
            this.btnOK.IsFlatButton = false;
            this.btnOK.IsPushButton = false;
            this.btnOK.IsSelectePushButton = true;
            this.btnOK.IsToggleButton = false;
            this.btnOK.IsToggled = false;
            this.btnOK.Name = "btnOK";
            this.btnOK.PushButtonFace = null;
            // 
            // rbnMergeAll
            // 
            resources.ApplyResources(this.rbnMergeAll, "rbnMergeAll");
            this.rbnMergeAll.BackColor = System.Drawing.Color.Transparent;
            this.rbnMergeAll.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Default;
            this.rbnMergeAll.Name = "rbnMergeAll";
            this.rbnMergeAll.UseVisualStyleBackColor = false;
            // 
            // rbnProcessBrackets
            // 
            resources.ApplyResources(this.rbnProcessBrackets, "rbnProcessBrackets");
            this.rbnProcessBrackets.BackColor = System.Drawing.Color.Transparent;
            this.rbnProcessBrackets.Checked = true;
            this.rbnProcessBrackets.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Default;
            this.rbnProcessBrackets.Name = "rbnProcessBrackets";
            this.rbnProcessBrackets.TabStop = true;
            this.rbnProcessBrackets.UseVisualStyleBackColor = false;
            // 
            // btnCancel
            // 
            this.btnCancel.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Default;
            this.btnCancel.ControlType = Quarevel.Misc.ECustomControlType.KButton_CancelGray;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Icon = null;
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.IsExpanded = false;
            this.btnCancel.IsFlatButton = false;
            this.btnCancel.IsPushButton = false;
            this.btnCancel.IsSelectePushButton = true;
            this.btnCancel.IsToggleButton = false;
            this.btnCancel.IsToggled = false;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.PushButtonFace = null;
            // 
            // BatchPreviewBracketsNotification
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
            this.Controls.Add(this.rbnMergeAll);
            this.Controls.Add(this.rbnProcessBrackets);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.lblParagraph2);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.lblParagraph1);
            this.Controls.Add(this.imgLogo);
            this.Controls.Add(this.lblPargraph3);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "BatchPreviewBracketsNotification";
            this.PreviousLocation = new System.Drawing.Point(15, 15);
            this.ShowInTaskbar = false;
            this.WindowMoveOffsetX = 15;
            this.WindowMoveOffsetY = 15;
            ((System.ComponentModel.ISupportInitialize)(this.imgLogo)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion designer

    }
}
