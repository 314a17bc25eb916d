/*
 * Shows a modal topmost dialog with up to three checkboxes, one per merge option enabled by the
 * constructor flags, and returns which ones the user ticked. OnLoad hides the disabled checkboxes
 * and shifts the remaining ones upward. It then builds the explanation sentence from the shown
 * option names, with singular or plural wording, and shrinks the window by the freed height.
 * Display skips the dialog when no option is enabled, and copies the checkbox states out before
 * disposing the form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ZaltaNix;
using Quarevel.Misc;


namespace Quarevel.Forms.Notifications
{
    public class BatchPreviewKeepMergeOptions : QuarevelForm
    {
        #region fields


        private Label lblExplanation;
        private PictureBox imgLogo;

        private KButton btnOK;
        private KButton btnCancel;

        private KCheckBox chkMergeOption1;
        private KCheckBox chkMergeOption2;
        private KCheckBox chkMergeOption3;

        /// <summary>
        /// Set only by the flag constructor before the form loads. OnLoad reads them to decide
        /// which of checkboxes 1, 2 and 3 stay visible.
        /// </summary>
        private bool showDeghosting = false;
        private bool showNR = false;
        private bool showReduceCA = false;


        // Required designer variable.
        private System.ComponentModel.Container components = null;
        #endregion fields


        #region properties
        public bool[] OptionsToShow
        {
            get
            {
                // Builds a fresh array on each call, with index 0 to 2 matching chkMergeOption1 to
                // 3, hidden boxes included.
                return new bool[] { chkMergeOption1.Checked, chkMergeOption2.Checked, chkMergeOption3.Checked };
            }
        }
        #endregion properties


        #region constructors

        public BatchPreviewKeepMergeOptions()
            : base()
        {
            InitializeComponent();
            // Set picture logo
            imgLogo.SizeMode = PictureBoxSizeMode.Zoom;
            imgLogo.Image = (new Icon(this.Icon, imgLogo.Size)).ToBitmap();
        }
        public BatchPreviewKeepMergeOptions(bool showDeghosting, bool showNR, bool showReduceCA)
            : this()
        {
            this.showDeghosting = showDeghosting;
            this.showNR = showNR;
            this.showReduceCA = showReduceCA;
        }
        #endregion constructors


        #region overrides
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Anchoring the buttons to the bottom keeps them at the same distance from the
            // window's lower edge when the height is reduced at the end of OnLoad.
            this.btnOK.Anchor = this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;

            // This is the gap under the last checkbox in the full layout, measured before anything
            // moves. The final resize restores this gap under the lowest visible checkbox.
            int spaceToBottomChkMergeOption3Original = Bottom - chkMergeOption3.Bottom;

            // Move the remaining options up in place of the hidden ones
            bool[] optionsToOmit = new bool[3];
            // The moves cascade upward and depend on this order. With options 1 and 2 hidden,
            // option 3 first takes slot 2 and option 2 takes slot 1. Then option 3 takes option
            // 2's new location, slot 1.
            if (!this.showDeghosting)
            {
                this.chkMergeOption1.Visible = false;

                this.chkMergeOption3.Location = this.chkMergeOption2.Location;
                this.chkMergeOption2.Location = this.chkMergeOption1.Location;

                optionsToOmit[0] = true;
            }
            if (!this.showNR)
            {
                this.chkMergeOption2.Visible = false;

                this.chkMergeOption3.Location = this.chkMergeOption2.Location;

                optionsToOmit[1] = true;
            }
            if (!this.showReduceCA)
            {
                this.chkMergeOption3.Visible = false;

                optionsToOmit[2] = true;
            }


            string[] mergeOptionNames = null;
            try
            {
                // If reading or splitting the names throws, the array stays null and each shown
                // option uses its checkbox text instead. A name list that is too short falls back
                // the same way, index by index.
                mergeOptionNames = LocalText.TextBatchPreviewKeepMergeOptionsAllNames.Split(':');

            }
            catch (Exception)
            {
            }


            // Determine which checkboxes are showing

            List<string> mergeOptionShown = new List<string>(3);

            // After the loop this holds the lowest visible checkbox, because the visible boxes
            // keep their index order from top to bottom.
            KCheckBox lastOptionChkBox = this.chkMergeOption3;

            for (int i = 0; i < optionsToOmit.Length; i++)
            {
                if (!optionsToOmit[i])
                {
                    KCheckBox option = (i == 0) ? this.chkMergeOption1 : ((i == 1) ? this.chkMergeOption2 : this.chkMergeOption3);

                    if (mergeOptionNames != null && i < mergeOptionNames.Length)
                    {
                        mergeOptionShown.Add(mergeOptionNames[i]);
                    }
                    else
                    {
                        mergeOptionShown.Add(option.Text);
                    }

                    lastOptionChkBox = option;
                }
            }

            // Build the text listing the options shown
            bool multipleOptions = false;

            // At least one option must be shown here. Display guarantees this by returning early
            // when all flags are false.
            string mergeOptionShownString = mergeOptionShown[0];
            if (mergeOptionShown.Count > 1)
            {
                multipleOptions = true;

                string optionLast = mergeOptionShown[mergeOptionShown.Count - 1];


                string optionFirstSetSeparatedByComa = null;
                // Two names give "A", the and-word, then "B". Three names give "A, B", the
                // and-word, then "C", after the last name is removed from the list before joining.
                if (mergeOptionShown.Count <= 2)
                {
                    optionFirstSetSeparatedByComa = mergeOptionShown[0];
                }
                else
                {
                    // Take all but the last one
                    mergeOptionShown.RemoveAt(mergeOptionShown.Count - 1);
                    optionFirstSetSeparatedByComa = string.Join(", ", mergeOptionShown.ToArray());
                }



                mergeOptionShownString = string.Join(LocalText.TextBatchPreviewKeepMergeOptionsWordAnd, new string[] { optionFirstSetSeparatedByComa, optionLast });
            }

            string wordOption = multipleOptions ? LocalText.TextBatchPreviewKeepMergeOptionsWordOptionPlural : LocalText.TextBatchPreviewKeepMergeOptionsWordOptionSingular;
            string wordParagraphMergeOption = multipleOptions ? LocalText.TextBatchPreviewKeepMergeOptionsWordThemPlural : LocalText.TextBatchPreviewKeepMergeOptionsWordThemSingular;
            string wordParagraphResult = multipleOptions ? LocalText.TextBatchPreviewKeepMergeOptionsWordBoxPlural : LocalText.TextBatchPreviewKeepMergeOptionsWordBoxSingular;

            // The designer text is used as a format string with slots 0 to 3: the name list, then
            // the three singular or plural words.
            this.lblExplanation.Text = String.Format(lblExplanation.Text, mergeOptionShownString, wordOption, wordParagraphMergeOption, wordParagraphResult);



            // Due to word wrapping issues, we can't just move the checkboxes up and reduce the size of the Window.
            // Because with word wrap, the UI can look differently on different computers.
            // So we calculate here the right size of the window to acommodate for the height reduction.
            int checkBoxActualBorderToWindowBorderOffset = this.Bottom - lastOptionChkBox.Bottom;
            // For example, a full-layout gap of 60 plus one hidden checkbox 25 pixels tall leaves
            // a gap of 85, so the height drops by 25.
            if (checkBoxActualBorderToWindowBorderOffset != spaceToBottomChkMergeOption3Original)
            {
                this.Size = new Size(this.Size.Width, this.Size.Height - (checkBoxActualBorderToWindowBorderOffset - spaceToBottomChkMergeOption3Original));
            }

        }
        #endregion overrides



        #region public
        public static bool[] Display(bool showDeghosting, bool showNR, bool showReduceCA)
        {


            // With no option enabled, three false values are returned and the form is never shown.
            if (!showDeghosting && !showNR && !showReduceCA)
            {

                return new bool[3];
            }

            BatchPreviewKeepMergeOptions infoWnd = new BatchPreviewKeepMergeOptions(showDeghosting, showNR, showReduceCA);
            infoWnd.TopMost = true;
            // Cancel returns null, which callers can tell apart from the all-false array returned
            // above.
            if (infoWnd.ShowDialog() == DialogResult.Cancel)
            {
                infoWnd.Dispose();
                return null;
            }
            // the chkbox getter is dependent of the window, so we copy the values
            bool[] optionsToShow = infoWnd.OptionsToShow;
            infoWnd.Dispose();
            infoWnd = null;
            return optionsToShow;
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BatchPreviewKeepMergeOptions));
            this.lblExplanation = new System.Windows.Forms.Label();
            this.btnOK = new ZaltaNix.KButton();
            this.chkMergeOption1 = new ZaltaNix.KCheckBox();
            this.btnCancel = new ZaltaNix.KButton();
            this.imgLogo = new System.Windows.Forms.PictureBox();
            this.chkMergeOption2 = new ZaltaNix.KCheckBox();
            this.chkMergeOption3 = new ZaltaNix.KCheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.imgLogo)).BeginInit();
            this.SuspendLayout();
            // 
            // lblExplanation
            // 
            resources.ApplyResources(this.lblExplanation, "lblExplanation");
            this.lblExplanation.Name = "lblExplanation";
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
            // chkMergeOption1
            // 
            this.chkMergeOption1.BackColor = System.Drawing.Color.Transparent;
            this.chkMergeOption1.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Default;
            this.chkMergeOption1.CustomControlSize = Quarevel.Misc.ECustomControlSize.Normal;
            resources.ApplyResources(this.chkMergeOption1, "chkMergeOption1");
            this.chkMergeOption1.Name = "chkMergeOption1";
            this.chkMergeOption1.UseVisualStyleBackColor = false;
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
            // imgLogo
            // 
            resources.ApplyResources(this.imgLogo, "imgLogo");
            this.imgLogo.Name = "imgLogo";
            this.imgLogo.TabStop = false;
            // 
            // chkMergeOption2
            // 
            this.chkMergeOption2.BackColor = System.Drawing.Color.Transparent;
            this.chkMergeOption2.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Default;
            this.chkMergeOption2.CustomControlSize = Quarevel.Misc.ECustomControlSize.Normal;
            resources.ApplyResources(this.chkMergeOption2, "chkMergeOption2");
            this.chkMergeOption2.Name = "chkMergeOption2";
            this.chkMergeOption2.UseVisualStyleBackColor = false;
            // 
            // chkMergeOption3
            // 
            this.chkMergeOption3.BackColor = System.Drawing.Color.Transparent;
            this.chkMergeOption3.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.Default;
            this.chkMergeOption3.CustomControlSize = Quarevel.Misc.ECustomControlSize.Normal;
            resources.ApplyResources(this.chkMergeOption3, "chkMergeOption3");
            this.chkMergeOption3.Name = "chkMergeOption3";
            this.chkMergeOption3.UseVisualStyleBackColor = false;
            // 
            // BatchPreviewKeepMergeOptions
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
            this.Controls.Add(this.chkMergeOption3);
            this.Controls.Add(this.chkMergeOption2);
            this.Controls.Add(this.chkMergeOption1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.lblExplanation);
            this.Controls.Add(this.imgLogo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "BatchPreviewKeepMergeOptions";
            this.PreviousLocation = new System.Drawing.Point(15,15);
            this.ShowInTaskbar = false;
            this.WindowMoveOffsetX = 15;
            this.WindowMoveOffsetY = 15;
            ((System.ComponentModel.ISupportInitialize)(this.imgLogo)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion designer

    }
}
