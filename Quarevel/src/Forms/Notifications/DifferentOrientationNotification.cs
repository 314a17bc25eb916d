/*
 * A modal notification that shows a header, a message and three radio-button choices, with OK and
 * Cancel buttons that close it with the matching DialogResult. Display builds one from the given
 * texts, shows it topmost, disposes it and returns the result. SelectedOption maps the checked
 * choice to 0, 1 or 2.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Quarevel.Forms.Notifications{
    public class DifferentOrientationNotification : QuarevelForm {
        private Label lblMainText;
        private PictureBox imgLogo;
        private ZaltaNix.KButton btnOK;
        private Label lblNote;
        private ZaltaNix.KButton btnCancel;
        private ZaltaNix.KRadioButton rbnOption1;
        private ZaltaNix.KRadioButton rbnOption2;
        private ZaltaNix.KRadioButton rbnOption3;
        private System.ComponentModel.Container components;

        public DifferentOrientationNotification() {
            InitializeComponent();

            imgLogo.SizeMode = PictureBoxSizeMode.Zoom;
            // The icon is built at the picture box's size, so Icon picks its closest-sized image
            // before it becomes a bitmap.
            imgLogo.Image = new Icon(this.Icon, imgLogo.Size).ToBitmap();
        }

        /// <summary>
        /// Chaining to this() creates the controls first, so the texts below have labels to land
        /// on.
        /// </summary>
        public DifferentOrientationNotification(string header, string message, string option1, string option2, string option3)
            : this() {
            this.lblMainText.Text = header;
            this.lblNote.Text = message;
            this.rbnOption1.Text = option1;
            this.rbnOption2.Text = option2;
            this.rbnOption3.Text = option3;
        }

        public static DialogResult Display(string header, string message, string option1, string option2, string option3) {
            DifferentOrientationNotification notification = new DifferentOrientationNotification(header, message, option1, option2, option3);
            notification.TopMost = true;
            DialogResult result = notification.ShowDialog();
            notification.Dispose();
            return result;
        }

        public int SelectedOption {
            // The first option starts checked; if neither of the first two is checked, the result
            // is 2.
            get { return rbnOption1.Checked ? 0 : rbnOption2.Checked ? 1 : 2; }
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout and texts come from the form's resources; only the buttons' DialogResult values
        /// drive how the dialog closes.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DifferentOrientationNotification));
            this.btnOK = new ZaltaNix.KButton();
            this.lblMainText = new System.Windows.Forms.Label();
            this.imgLogo = new System.Windows.Forms.PictureBox();
            this.lblNote = new System.Windows.Forms.Label();
            this.btnCancel = new ZaltaNix.KButton();
            this.rbnOption1 = new ZaltaNix.KRadioButton();
            this.rbnOption2 = new ZaltaNix.KRadioButton();
            this.rbnOption3 = new ZaltaNix.KRadioButton();
            ((System.ComponentModel.ISupportInitialize)(this.imgLogo)).BeginInit();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.ControlType = Quarevel.Misc.ECustomControlType.NonExpandableSubmitButton;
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
            // lblMainText
            // 
            resources.ApplyResources(this.lblMainText, "lblMainText");
            this.lblMainText.Name = "lblMainText";
            // 
            // imgLogo
            // 
            resources.ApplyResources(this.imgLogo, "imgLogo");
            this.imgLogo.Name = "imgLogo";
            this.imgLogo.TabStop = false;
            // 
            // lblNote
            // 
            resources.ApplyResources(this.lblNote, "lblNote");
            this.lblNote.Name = "lblNote";
            // 
            // btnCancel
            // 
            this.btnCancel.ControlType = Quarevel.Misc.ECustomControlType.NonExpandableCloseButton;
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
            // rbnOption1
            // 
            resources.ApplyResources(this.rbnOption1, "rbnOption1");
            this.rbnOption1.BackColor = System.Drawing.Color.Transparent;
            this.rbnOption1.Checked = true;
            this.rbnOption1.Name = "rbnOption1";
            this.rbnOption1.TabStop = true;
            this.rbnOption1.UseVisualStyleBackColor = false;
            // 
            // rbnOption2
            // 
            resources.ApplyResources(this.rbnOption2, "rbnOption2");
            this.rbnOption2.BackColor = System.Drawing.Color.Transparent;
            this.rbnOption2.Name = "rbnOption2";
            this.rbnOption2.UseVisualStyleBackColor = false;
            // 
            // rbnOption3
            // 
            resources.ApplyResources(this.rbnOption3, "rbnOption3");
            this.rbnOption3.BackColor = System.Drawing.Color.Transparent;
            this.rbnOption3.Name = "rbnOption3";
            this.rbnOption3.UseVisualStyleBackColor = false;
            // 
            // DifferentOrientationNotification
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
            this.Controls.Add(this.rbnOption3);
            this.Controls.Add(this.rbnOption2);
            this.Controls.Add(this.rbnOption1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.lblNote);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.lblMainText);
            this.Controls.Add(this.imgLogo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "DifferentOrientationNotification";
            this.PreviousLocation = new System.Drawing.Point(15, 15);
            this.ShowInTaskbar = false;
            this.WindowMoveOffsetX = 15;
            this.WindowMoveOffsetY = 15;
            ((System.ComponentModel.ISupportInitialize)(this.imgLogo)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
