/*
 * Shows per-channel histograms of a PhotoProcessor's output (luminance drawn in a settable color,
 * then red, green and blue) in a tool window that hides instead of closing. OnLoad saves the
 * labels' format strings, builds one HistogramControl per panel in tabContainer, hands the panels
 * to the PanelSwitcher and then calls SetHistogram. SetHistogram does nothing until OnLoad has
 * stored originalText. It fills a single buffer holding 256 counts per panel and splits that
 * buffer among the controls. Mouse moves over any control update the level, count and percentile
 * labels from those counts.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using ZaltaNix;
using AldeFen;
using AldeFen.Processing;
using Quarevel.Misc;

namespace Quarevel.Forms.Utils.Histograms
{
    /// <summary>
    /// Summary description for HistogramProcessorForm.
    /// </summary>
    public class HistogramProcessorForm : QuarevelForm
    {
        public PhotoProcessor CurrentProcessor
        {
            get { return processor; }
            set { processor = value; }
        }

        public Color HistogramBackColor
        {
            get { return histogramBackColor; }
            set
            {
                histogramBackColor = value;
                // Before OnLoad the array is null, and the stored color is applied when the
                // controls are built.
                if (histograms != null && histograms.Length > 0)
                {
                    foreach (HistogramControl hst in histograms)
                        hst.BackColor = histogramBackColor;
                }
            }
        }

        public Color LuminanceHistogramForeColor
        {
            get { return luminanceHistogramForeColor; }
            set
            {
                luminanceHistogramForeColor = value;
                if (histograms != null && histograms.Length > 0)
                {
                    // Only the first control, the luminance one, follows this color; the others
                    // keep their colors from HistogramColors.
                    histograms[0].ForeColor = luminanceHistogramForeColor;
                }
            }
        }

        /// <summary>
        /// The base version returns itself and ignores sets. Subclasses map it onto a MainForm
        /// slot, so the constructor registers the form and OnClosed unregisters it.
        /// </summary>
        public virtual HistogramProcessorForm MainFormInstanceHistogram
        {
            get { return this; }
            set { }
        }
        #region Events
        /// <summary>
        /// Forwards the handler to every histogram control, so it can only be used after OnLoad has
        /// created the array; sender is the control that saw the move.
        /// </summary>
        public event MouseEventHandler HistogramMouseMove
        {
            add {
                foreach (HistogramControl hst in histograms)
                {
                    hst.HistogramMouseMove += value;
                }
            }
            remove
            {
                foreach (HistogramControl hst in histograms)
                {
                    hst.HistogramMouseMove -= value;
                }
            }
        }

        #endregion
        #region Overrides

        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            base.ScaleControl(factor, specified);
            // Accumulates every scaling pass so OnLoad can scale the fixed tab size; for example,
            // a factor of 1.25 turns 66x21 into 82x26.
            controlScaling = new SizeF(controlScaling.Width * factor.Width, controlScaling.Height * factor.Height);
        }
        #endregion
        #region Privates

        #region Fields
        /// <summary>
        /// Indexed by histogram position. Index 0 is replaced by LuminanceHistogramForeColor, and
        /// positions 1 to 3 draw red, green and blue.
        /// </summary>
        private readonly Color[] HistogramColors = new Color[] { Color.Black, Color.Red, Color.Green, Color.Blue };
        private RoundedPanel tabContainer;
        private PanelSwitcher tbcHistograms;
        private RoundedPanel tbpLum;
        private RoundedPanel tbpRed;
        private RoundedPanel tbpGreen;
        private RoundedPanel tbpBlue;
        private Label lblLevel;
        private Label lblCount;
        private Label lblPercent;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components;

        /// <summary>
        /// One control per panel in tabContainer, in panel order, so index i matches the i-th
        /// 256-count slice filled by SetHistogram.
        /// </summary>
        private HistogramControl[] histograms;
        private Color histogramBackColor = QuarevelConstants.ColorBackLight;
        private Color luminanceHistogramForeColor = Color.Black;
        /// <summary>
        /// Shared with subclasses, whose typed properties cast it back to Blender or ToneMapper.
        /// </summary>
        protected PhotoProcessor processor;
        /// <summary>
        /// Set only by ForceClose; while it is false, OnClosing hides the window instead of closing
        /// it.
        /// </summary>
        private bool forceClose;
        private bool initDone;
        /// <summary>
        /// Format templates captured in OnLoad before the labels are first formatted, so every
        /// later update can format from the template again.
        /// </summary>
        private string originalText;
        private string originalLevel;
        private string originalCount;
        private string originalPercentile;
        private SizeF controlScaling=new SizeF(1.0f,1.0f);
        #endregion

        public HistogramProcessorForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            EnableCreateParams = !RegistryAccess.IsXpOrLower;
		}



		/// <summary>
		/// Constructor with photo that will derive this histogram
		/// </summary>
        public HistogramProcessorForm(PhotoProcessor processor)
            : this()
        {
            this.processor = processor;
            // A virtual call: a subclass stores this form on MainForm, while the base class
            // ignores it.
            MainFormInstanceHistogram = this;
            Icon = MainForm.Instance.Icon;
        }

        // Default history position to be used when form is opened, instead of last position
        public Point DefaultPosition { get; set; }


        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The texts are saved before formatting because formatting replaces the placeholders,
            // and SetHistogram and OnHistogramMouseMove need the templates.
            originalText = Text;
            originalCount = this.lblCount.Text;
            originalLevel = this.lblLevel.Text;
            originalPercentile = this.lblPercent.Text;

            this.lblCount.Text = String.Format(this.lblCount.Text, 0);
            this.lblLevel.Text = String.Format(this.lblLevel.Text, 0);
            this.lblPercent.Text = String.Format(this.lblPercent.Text, 0);

            histograms = new HistogramControl[this.tabContainer.Controls.Count];
            int index = 0;
            List<Panel> tabs = new List<Panel>(this.tabContainer.Controls.Count);
            for (int i = 0; i < this.tabContainer.Controls.Count; i++)
            {
                Panel panel = this.tabContainer.Controls[i] as Panel;
                // The index counts only panels, so it runs 0 to 3 for the designer's four panels,
                // which are added in Lum, Red, Green, Blue order.
                if (panel != null)
                {
                    HistogramControl control = new HistogramControl();
                    control.ForeColor = (index == 0 ? LuminanceHistogramForeColor : HistogramColors[index]);
                    this.histograms[index] = control;

                    control.BackColor = this.histogramBackColor;
                    control.Location = new Point(0, 0);
                    panel.Controls.Add(control);
                    control.Dock = DockStyle.Fill;
                    tabs.Add(panel);
                    index++;
                }
            }
            this.tbcHistograms.IsVertical = true;
            this.tbcHistograms.TabSpacing = new Size(0, 0);
            this.tbcHistograms.UseFixedTabSize = true;
            // The base size of 66x21 is multiplied by the scaling that ScaleControl has
            // accumulated.
            this.tbcHistograms.FixedTabSize = new Size((int)(66 * controlScaling.Width), (int)(21 * controlScaling.Height));
            this.tbcHistograms.CenterTabs = true;
            this.tbcHistograms.TabPages = new BindingList<Panel>(tabs);
            this.tbcHistograms.TabIndexChanged += new EventHandler(HistogramsTabIndexChanged);
            // Uses the custom event, which attaches the handler to each histogram just created.
            this.HistogramMouseMove += new MouseEventHandler(OnHistogramMouseMove);
            // This first fill works here because originalText is now set.
            SetHistogram();

            if (DefaultPosition != null)
            {
                // Only opening at DefaultPosition when no sticky position was found
                if (StickyLocation && RegistryAccess.GetStickyLocation(StickyStoreName) == RegistryAccess.UndefinedPoint)
                {
                    Location = DefaultPosition; 
                }
            }

            initDone = true;

            MaximizeBox = false;
            WindowState = FormWindowState.Normal;
            // Fixing MaximumSize to the loaded size keeps the window from growing past its layout.
            MaximumSize = Size;

        }

        public override void SetStickyLocation(Point loc)
        {
            // Not storing position if not moved (ie. opened at same position it was closed)
            if (Location != DefaultPosition)
                base.SetStickyLocation(loc);
        }
        public override void SetDarkBackgroundScheme()
        {
            base.SetDarkBackgroundScheme();
            // Goes through the setters so controls that are already built take the dark colors.
            HistogramBackColor = QuarevelConstants.ColorBackDarker;
            LuminanceHistogramForeColor = QuarevelConstants.ColorForeLightActionButtons;
        }

        public void SetHistogram()
        {
            // Calls from other threads are redirected: the method re-runs itself on the UI thread
            // through Invoke, which waits, and then the original call returns.
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(SetHistogram));
                return;
            }

            if (processor == null)
                return;
            PhotoImage src = processor.OutputPhoto;
            // originalText is null before OnLoad, so calls made before the form loads change
            // nothing.
            if (src != null && originalText != null)
            {
                Text = String.Format(originalText, src.ShortFileName);
                // Room for 256 counts per panel; InteropPM.Histo4Preview writes into this one
                // buffer.
                int[] values = new int[256*tabContainer.Controls.Count];
                InteropPM.Histo4Preview(src.Width, src.Height, src.SamplesPerPixel, 1, src.RowStride, src.ImageBuffer, values);
                for (int i = 0; i < histograms.Length; i++)
                {
                    int[] histo = new int[256];
                    for (int j = 0; j < 256; j++)
                    {
                        // Slice i starts at i*256; for example, the third control (i=2) gets
                        // values[512] to values[767].
                        histo[j] = values[i * 256 + j];
                    }

                    histograms[i].ImageSize = src.Size;
                    histograms[i].Values = histo;
                }
            }
        }

        private void HandleTabContainerSizeChanged(object sender, EventArgs e)
        {
            if (this.tbcHistograms.TabPages != null)
            {
                Control panel = this.tbcHistograms.TabPages[this.tbcHistograms.SelectedIndex];
                if (panel != null)
                {
                    panel.Size = this.tabContainer.Size;
                }
            }
        }

        public void ForceClose()
        {
            // The flag must be set before Close so that OnClosing lets the close go through.
            forceClose = true;
            Close();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (!forceClose)
            {
                // A normal close only hides the window, so it can be shown again with its state
                // intact.
                e.Cancel = true;
                Visible = false;
            }
        }
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Clears the MainForm slot a subclass points at, so a closed form is not handed out
            // again.
            MainFormInstanceHistogram = null;
        }
        /// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Common form designer code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HistogramProcessorForm));
            this.tbcHistograms = new ZaltaNix.PanelSwitcher();
            this.tabContainer = new ZaltaNix.RoundedPanel();
            this.tbpLum = new ZaltaNix.RoundedPanel();
            this.tbpRed = new ZaltaNix.RoundedPanel();
            this.tbpGreen = new ZaltaNix.RoundedPanel();
            this.tbpBlue = new ZaltaNix.RoundedPanel();
            this.lblLevel = new System.Windows.Forms.Label();
            this.lblCount = new System.Windows.Forms.Label();
            this.lblPercent = new System.Windows.Forms.Label();
            this.tabContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // tbcHistograms
            // 
            this.tbcHistograms.ButtonIcons = null;
            this.tbcHistograms.ButtonList = null;
            this.tbcHistograms.CenterTabs = false;
            this.tbcHistograms.FixedTabSize = new System.Drawing.Size(0, 0);
            resources.ApplyResources(this.tbcHistograms, "tbcHistograms");
            this.tbcHistograms.IconLocation = new System.Drawing.Point(0, 0);
            this.tbcHistograms.IconSize = new System.Drawing.Size(0, 0);
            this.tbcHistograms.IsVertical = true;
            this.tbcHistograms.Name = "tbcHistograms";
            this.tbcHistograms.SelectedIndex = 0;
            this.tbcHistograms.TabSpacing = new System.Drawing.Size(8, 8);
            this.tbcHistograms.TwoRows = false;
            this.tbcHistograms.UseFixedTabSize = false;
            // 
            // tabContainer
            // 
            this.tabContainer.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
            this.tabContainer.Controls.Add(this.tbpLum);
            this.tabContainer.Controls.Add(this.tbpRed);
            this.tabContainer.Controls.Add(this.tbpGreen);
            this.tabContainer.Controls.Add(this.tbpBlue);
            this.tabContainer.ControlType = Quarevel.Misc.ECustomControlType.TableTransparent;
            resources.ApplyResources(this.tabContainer, "tabContainer");
            this.tabContainer.Name = "tabContainer";
            // 
            // tbpLum
            // 
            this.tbpLum.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(190)))), ((int)(((byte)(190)))), ((int)(((byte)(190)))));
            this.tbpLum.ControlType = Quarevel.Misc.ECustomControlType.TableTransparent;
            resources.ApplyResources(this.tbpLum, "tbpLum");
            this.tbpLum.Name = "tbpLum";
            // 
            // tbpRed
            // 
            this.tbpRed.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(190)))), ((int)(((byte)(190)))), ((int)(((byte)(190)))));
            this.tbpRed.ControlType = Quarevel.Misc.ECustomControlType.TableTransparent;
            resources.ApplyResources(this.tbpRed, "tbpRed");
            this.tbpRed.Name = "tbpRed";
            // 
            // tbpGreen
            // 
            this.tbpGreen.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(190)))), ((int)(((byte)(190)))), ((int)(((byte)(190)))));
            this.tbpGreen.ControlType = Quarevel.Misc.ECustomControlType.TableTransparent;
            resources.ApplyResources(this.tbpGreen, "tbpGreen");
            this.tbpGreen.Name = "tbpGreen";
            // 
            // tbpBlue
            // 
            this.tbpBlue.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(190)))), ((int)(((byte)(190)))), ((int)(((byte)(190)))));
            this.tbpBlue.ControlType = Quarevel.Misc.ECustomControlType.TableTransparent;
            resources.ApplyResources(this.tbpBlue, "tbpBlue");
            this.tbpBlue.Name = "tbpBlue";
            // 
            // lblLevel
            // 
            resources.ApplyResources(this.lblLevel, "lblLevel");
            this.lblLevel.Name = "lblLevel";
            // 
            // lblCount
            // 
            resources.ApplyResources(this.lblCount, "lblCount");
            this.lblCount.Name = "lblCount";
            // 
            // lblPercent
            // 
            resources.ApplyResources(this.lblPercent, "lblPercent");
            this.lblPercent.Name = "lblPercent";
            // 
            // HistogramProcessorForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
            this.Controls.Add(this.lblPercent);
            this.Controls.Add(this.lblCount);
            this.Controls.Add(this.lblLevel);
            this.Controls.Add(this.tbcHistograms);
            this.Controls.Add(this.tabContainer);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "HistogramProcessorForm";
            this.PreviousLocation = new System.Drawing.Point(15, 15);
            this.WindowMoveOffsetX = 15;
            this.WindowMoveOffsetY = 15;
            this.tabContainer.ResumeLayout(false);
            this.ResumeLayout(false);

        }

		#endregion

        /// <summary>
        /// Attached in OnLoad but does no work on tab changes.
        /// </summary>
        private void HistogramsTabIndexChanged(object sender, EventArgs e)
        {
        }
        
        private void OnHistogramMouseMove(object sender, MouseEventArgs e)
        {
            HistogramControl hst = sender as HistogramControl;
            if (hst.Values == null)
                return;
            // The X coordinate is read directly as the level, so only positions 0 to 255 map to a
            // bin.
            if (e.X < 0 || e.X>=256 || e.Y<0 || e.Y>hst.Height)
                return;
            int x = e.X;
            this.lblLevel.Text = String.Format(originalLevel, x);
            this.lblCount.Text = String.Format(originalCount, hst.Values[x]);
            // Sums the counts of all levels strictly below x; level x itself is not included.
            int sumTillX = 0;
            for (int i = 0; i < x; i++)
            {
                sumTillX += hst.Values[i];
            }
            if (processor != null && processor.OutputPhoto != null)
            {
                // Percent of all pixels below the level: with 50,000 pixels below level 128 in a
                // 200x500 photo, 50000*100/100000 gives 50.
                float percentile = ((float)sumTillX * 100) / (processor.OutputPhoto.Width * processor.OutputPhoto.Height);
                this.lblPercent.Text = String.Format(originalPercentile, percentile);
            }
        }
        #endregion
    }

}
