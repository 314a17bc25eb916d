/*
 * Shows the histogram of an HDR photo with its mean, median and dynamic range in a tool window.
 * The constructors take a photo, or a parent image form whose photo is used and whose closing also
 * closes this window. OnLoad lays out the percentile rows, passes the photo's histogram to the
 * histogram control and fills the statistic labels from an info array that the interop call fills.
 * Changing either percentile spinner recomputes only the dynamic-range labels and lays the rows
 * out again. Nine gradation labels under the graph are placed at evenly spaced log2 positions
 * across the photo's pixel range.
 */
using System;
using Quarevel.Forms;
using Quarevel.Misc;
using ZaltaNix;
using Quarevel.Forms.Utils;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using AldeFen;

namespace Quarevel.Forms.Utils.Histograms
{
    /// <summary>
    /// Histogram and dynamic range information of an HDR image.
    /// </summary>
    public class HdrHistogramForm : QuarevelForm
    {
        /// <summary>
        /// Null when the form is built from a photo alone or with the parameterless constructor.
        /// </summary>
        public DisplayableImageForm AssociatedForm { get { return associatedForm; } }

        // Controls
        private Label lblMean = null;
        private Label lblMedian = null;
        private KComboBox cbxMinPer;
        private KComboBox cbxMaxPer;
        private Label lblMax = null;
        private Label lblMin = null;
        private Label lblDR = null;
        private Label lblAbsolute = null;
        private Label lblCorrected = null;
        private Label lblPercentileMin = null;
        private HistogramControl hstHdr = null;
        private System.Windows.Forms.Label lblInfo;
        private System.ComponentModel.Container components = null;
        private Label lblGrad0;
        private Label lblGrad5;
        private Label lblGrad4;
        private Label lblGrad3;
        private Label lblGrad2;
        private Label lblGrad1;
        private Label lblGrad7;
        private Label lblGrad6;
        private Label lblGrad8;
        private Label lblLog2;

        private PhotoImage photo;
        /// <summary>
        /// The nine gradation labels in index order 0 to 8, built in the constructor;
        /// displayXaxisEV maps index i to the value at offset (i - 4) steps from the centre.
        /// </summary>
        private Label[] lblArr;
        private const string FloatFormat1d = "{0:F1}";
        private const string FloatFormat2d = "{0:F2}";
        private const string FloatFormat3d = "{0:F3}";
        private const string FloatFormat6d = "{0:F6}";
        private const string FloatFormatForMost = "{0:G4}";
        private Label lblMaxEV;
        private Label lblMinEV;
        private Label lblMaxAbs;
        private Label lblValDR;
        private Label lblValMean;
        private Label lblValMedian;
        private Label lblMinAbs;
        /// <summary>
        /// Bin counts taken from photo.Histogram in SetHistogram32 and reused by every later
        /// GetHistoInfo call.
        /// </summary>
        private int[] histo;
        private Label lblDREV;
        private NumericUpDown nudPercMin;
        private NumericUpDown nudPercMax;
        private Label lblPercentileMax;
        private DisplayableImageForm associatedForm;

        public HdrHistogramForm()
        {
            InitializeComponent();

            // Must follow InitializeComponent, because the gradation label fields are null until
            // it runs.
            lblArr = new Label[] { lblGrad0,lblGrad1,lblGrad2,lblGrad3,lblGrad4,lblGrad5,lblGrad6,lblGrad7,lblGrad8 };

            // Both spinners share the same handlers. ValueChanged recomputes the values and sets
            // the flag, and TextChanged lays the rows out again only while that flag is set.
            nudPercMin.ValueChanged += PercentileSelectedIndexChanged;
            nudPercMax.ValueChanged += PercentileSelectedIndexChanged;

            nudPercMin.TextChanged += PercentileTextChanged;
            nudPercMax.TextChanged += PercentileTextChanged;
        }


        public HdrHistogramForm(PhotoImage photo)
            : this()
        {
            this.photo = photo;

            // The title from resources is a format string whose {0} receives the photo's short
            // file name.
            this.Text = string.Format(this.Text, photo.ShortFileName);
        }


        public HdrHistogramForm(DisplayableImageForm parent)
            : this(parent.Photo)
        {
            associatedForm = parent;

            // Ties this window's lifetime to the parent. OnFormClosed detaches the handler so the
            // parent does not keep this closed form referenced.
            associatedForm.Closed += new EventHandler(ParentFormClosed);
        }


        private void ParentFormClosed(object sender, EventArgs e)
        {
            this.Close();
        }


        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);

            if (associatedForm != null)
            {
                // A new delegate for the same target and method compares equal, so this removes
                // the subscription made in the constructor.
                associatedForm.Closed -= new EventHandler(ParentFormClosed);
            }
        }


        private void SetToolTips()
        {
            ToolTip toolTipDR = new ToolTip();

            toolTipDR.SetToolTip(lblAbsolute, LocalText.TooltipLabel2);

            toolTipDR.SetToolTip(lblCorrected, LocalText.TooltipLabel5);
        }

        /// <summary>
        /// For each row (min, max), works leftward from the fixed value label: the percent caption,
        /// then the spinner, then the row caption, with widths from measured text. Example: a
        /// percent label 30 px wide whose text measures 10 px gives width_Pad 20. The label's Left
        /// becomes value.Left - 10, and the spinner ends 20 px left of that.
        /// </summary>
        private void RepositionLabels()
        {
            // Store the graphics object of the control
            Graphics g = CreateGraphics();

            // min 
            // ------------------------------------------------------------------------------
            var p_minLabel = lblMin;
            var p_minPercentage = nudPercMin;
            var p_lblPercentageMin = lblPercentileMin;
            var p_lblFormActual = lblMinAbs;

            // max 
            // ------------------------------------------------------------------------------
            var p_maxLabel = lblMax;
            var p_maxPercentage = nudPercMax;
            var p_lblPercentageMax = lblPercentileMax;
            var p_lblFormActualMax = lblMaxAbs;

            var labels = new Control[][]
                { 
                    new Control[] { p_minLabel,p_minPercentage,p_lblPercentageMin,p_lblFormActual},
                    new Control[] { p_maxLabel,p_maxPercentage,p_lblPercentageMax,p_lblFormActualMax},
                };
            // ------------------------------------------------------------------------------

            foreach (Control[] groupOfThree in labels)
            {
                Control lblMain = groupOfThree[0];
                Control cbxPercentage = groupOfThree[1];
                Control lblPercentageText = groupOfThree[2];
                Control lblValue = groupOfThree[3];


                int lblPercentWidth = (int)Math.Ceiling(g.MeasureString(lblPercentageText.Text,
                    lblPercentageText.Font).Width);

                // Combobox width 
                int cbxMinPercentWidth = (int)Math.Ceiling(g.MeasureString(cbxPercentage.Text,
                   cbxPercentage.Font).Width * 1.25);


                int lblMinWidth = (int)Math.Ceiling(g.MeasureString(lblMain.Text,
                    lblMain.Font).Width);


                // Spare width of the percent label beyond its text; the same gap is left between
                // the spinner and that label.
                int width_Pad = lblPercentageText.Width - lblPercentWidth;
                lblPercentageText.Left = lblValue.Left - lblPercentWidth;
                cbxPercentage.Width = cbxMinPercentWidth + cbxPercentage.Controls[0].Width;
                cbxPercentage.Left = lblPercentageText.Left - width_Pad - cbxPercentage.Width;
                // The caption overlaps the spinner by half the child control's width, which is why
                // it is brought to the front below.
                lblMain.Left = cbxPercentage.Left - cbxPercentage.Controls[0].Width / 2 - lblMinWidth;

                // always make sure the label is on the top
                lblMain.BringToFront();
            }
        }

        /// <summary>
        /// Order matters: the rows are laid out first, the image size is set on the histogram
        /// control before its values, and then the statistics and gradation labels are filled.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            RepositionLabels();

            hstHdr.ImageSize = photo.Size;

            SetHistogram32();

            SetToolTips();
        }


        /// <summary>
        /// Shows the min and max with four significant digits and the range ratio truncated to an
        /// integer with group separators, plus the log2 of each. Example: min 0.01, max 1000, ratio
        /// 100000 give EV -6.6, 10.0 and 16.6. Math.Log returns -Infinity for 0 and NaN for
        /// negatives.
        /// </summary>
        private void CalculateDR(float[] info32)
        {
            lblMinAbs.Text = string.Format(FloatFormatForMost, info32[(int)eHistoInfo.MinValue]);
            lblMaxAbs.Text = string.Format(FloatFormatForMost, info32[(int)eHistoInfo.MaxValue]);

            lblValDR.Text = string.Format("{0:N0}:1", (int)info32[(int)eHistoInfo.DRValue]);

            lblMinEV.Text = string.Format(FloatFormat1d,
                Math.Log(info32[(int)eHistoInfo.MinValue], 2));

            lblMaxEV.Text = string.Format(FloatFormat1d,
                Math.Log(info32[(int)eHistoInfo.MaxValue], 2));

            lblDREV.Text = string.Format(FloatFormat1d,
                Math.Log(info32[(int)eHistoInfo.DRValue], 2));
        }


        private void RecalculateDR()
        {
            float[] info32 = GetHistoInfo();

            CalculateDR(info32);
        }


        /// <summary>
        /// Fills an 11-slot array. The inputs are the percentiles as fractions (spinner 99.95
        /// becomes 0.9995) and an x shift step of 1; the interop call writes the remaining slots.
        /// On a negative result a message box is shown, but the array is still returned and used.
        /// </summary>
        private float[] GetHistoInfo()
        {
            float[] info32 = new float[11];
            info32[(int)eHistoInfo.MinPct] = (float)nudPercMin.Value / 100;
            info32[(int)eHistoInfo.MaxPct] = (float)nudPercMax.Value / 100;
            info32[(int)eHistoInfo.XShiftStep] = 1;

            // Get the data
            if (InteropPM.GetInfoHdrHisto(photo.PixelDimensions, photo.BitsPerSample, histo, info32) < 0)
            {
                MessageBox.Show("Could not display histogram");
            }

            return info32;
        }

        // 32-bit version
        private void SetHistogram32()
        {
            histo = photo.Histogram;

            float[] info32 = GetHistoInfo();

            // Copies four slots of the info array for the histogram control to draw with.
            float[] imageValues = new float[]
            {info32[(int)eHistoInfo.MinPct],
             info32[(int)eHistoInfo.MaxPct], 
             info32[(int)eHistoInfo.XShiftStep],
             info32[3]};

            hstHdr.ImageValues = imageValues; ;
            hstHdr.ValuesLegend = "Linear (cd/m²)";
            // Replaces the designer default limit of 256 with the real bin count.
            hstHdr.ValuesLimit = photo.Histogram.Length;
            hstHdr.Values = photo.Histogram;

            // Mean and median are set only here on load; later percentile changes update only the
            // range labels.
            lblValMean.Text = string.Format(FloatFormat3d, info32[(int)eHistoInfo.Mean]);

            lblValMedian.Text = string.Format(FloatFormat3d, info32[(int)eHistoInfo.Median]);

            CalculateDR(info32);

            displayXaxisEV();
        }

        /// <summary>
        /// Places the gradation labels in log2 units of the photo's pixel range. If the range is
        /// not positive it returns early, leaving the labels at their designer positions and text.
        /// </summary>
        private void displayXaxisEV()
        {
            float min = (float)Math.Log(photo.PixelMin, 2);
            float max = (float)Math.Log(photo.PixelMax, 2);
            float ev_range = max - min;

            if (ev_range <= 0)
            {
                return;
            }

            float histogramWidth = hstHdr.Width;
            float graphBeginX = hstHdr.Location.X;
            float startIncreaseX = graphBeginX + 25;
            float endIncreaseX = graphBeginX + histogramWidth;
            // Horizontal pixels per EV across the full control width.
            float one_ev_pixels = histogramWidth / ev_range;

            // Aims at about six steps, at least 1 EV each. Example: min -4, max 10 give range 14
            // and step 2.
            float evStep = (float)Math.Floor(ev_range / 6.0);
            if (evStep < 1)
            { 
                evStep = 1;
            }
         
            // Adds 0.5 and then truncates. With the example: -4 + 7 + 0.5 = 3.5, which becomes 3.
            int center_ev = (int)(min + ev_range / 2f + 0.5);
            float center_value = center_ev;

            // Searches outward from the centre for a multiple of the step, trying centre - i and
            // then centre + i. Example: centre 3 with step 2 fails at i = 0 and succeeds at 3 - 1
            // = 2. With no match, center_value ends as centre + 4.
            for (int i = 0; i <= 4; i++)
            {
                center_value = (center_ev) - i;

                float step = (center_value / evStep);

                if (Math.Floor(step) == Math.Ceiling(step))
                {
                    break;
                }
                else
                {
                    center_value = center_ev + (i);

                    step = center_value/evStep;
                    if (Math.Floor(step) == Math.Ceiling(step))
                    {
                        break;
                    }
                }
            }

            // Labels take values centre + (i - 4) × step; with centre 2 and step 2 that is -6 to
            // 10. A label's centre must lie between graph start + 25 and the graph end, otherwise
            // it is hidden.
            for (int i = 0; i <= 8; i++)
            {
                float initVal = (i - 4) * evStep;
                float value = center_value + initVal;

                Rectangle pmLabelposition = new Rectangle(lblArr[i].Location, lblArr[i].Size);
                pmLabelposition.X = (int)(graphBeginX + (value - min) * one_ev_pixels);

                // check the label lies within the graph
                if ((pmLabelposition.X + pmLabelposition.Width / 2.0 > startIncreaseX) &&
                    (pmLabelposition.X + pmLabelposition.Width / 2.0 < endIncreaseX))
                {
                    lblArr[i].Location = new Point(pmLabelposition.X, pmLabelposition.Y);
                    lblArr[i].Size = new Size(pmLabelposition.Width, pmLabelposition.Height);

                    string positiveNegative = "";

                    // Positive values get an explicit plus sign; negatives already carry a minus,
                    // and zero has no sign. The "0" format rounds to a whole number.
                    if (value > 0)
                    {
                        positiveNegative = "+";
                    }

                    lblArr[i].Text = string.Format("{0}{1:0}", positiveNegative, value);
                }
                else
                {
                    // Hidden labels are not made visible again anywhere in this class.
                    lblArr[i].Visible = false;
                }
            }
        }

          
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #region Windows Forms Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HdrHistogramForm));
            this.lblInfo = new System.Windows.Forms.Label();
            this.lblMean = new System.Windows.Forms.Label();
            this.lblMedian = new System.Windows.Forms.Label();
            this.lblMax = new System.Windows.Forms.Label();
            this.lblMin = new System.Windows.Forms.Label();
            this.lblDR = new System.Windows.Forms.Label();
            this.lblAbsolute = new System.Windows.Forms.Label();
            this.lblCorrected = new System.Windows.Forms.Label();
            this.lblPercentileMin = new System.Windows.Forms.Label();
            this.lblGrad0 = new System.Windows.Forms.Label();
            this.lblGrad5 = new System.Windows.Forms.Label();
            this.lblGrad4 = new System.Windows.Forms.Label();
            this.lblGrad3 = new System.Windows.Forms.Label();
            this.lblGrad2 = new System.Windows.Forms.Label();
            this.lblGrad1 = new System.Windows.Forms.Label();
            this.lblGrad7 = new System.Windows.Forms.Label();
            this.lblGrad6 = new System.Windows.Forms.Label();
            this.lblGrad8 = new System.Windows.Forms.Label();
            this.lblLog2 = new System.Windows.Forms.Label();
            this.lblMaxEV = new System.Windows.Forms.Label();
            this.lblMinEV = new System.Windows.Forms.Label();
            this.lblMinAbs = new System.Windows.Forms.Label();
            this.lblMaxAbs = new System.Windows.Forms.Label();
            this.lblValDR = new System.Windows.Forms.Label();
            this.lblValMean = new System.Windows.Forms.Label();
            this.lblValMedian = new System.Windows.Forms.Label();
            this.lblDREV = new System.Windows.Forms.Label();
            this.nudPercMin = new System.Windows.Forms.NumericUpDown();
            this.nudPercMax = new System.Windows.Forms.NumericUpDown();
            this.lblPercentileMax = new System.Windows.Forms.Label();
            this.hstHdr = new ZaltaNix.HistogramControl();
            this.cbxMaxPer = new ZaltaNix.KComboBox();
            this.cbxMinPer = new ZaltaNix.KComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.nudPercMin)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudPercMax)).BeginInit();
            this.SuspendLayout();
            // 
            // lblInfo
            // 
            resources.ApplyResources(this.lblInfo, "lblInfo");
            this.lblInfo.Name = "lblInfo";
            // 
            // lblMean
            // 
            resources.ApplyResources(this.lblMean, "lblMean");
            this.lblMean.Name = "lblMean";
            // 
            // lblMedian
            // 
            resources.ApplyResources(this.lblMedian, "lblMedian");
            this.lblMedian.Name = "lblMedian";
            // 
            // lblMax
            // 
            resources.ApplyResources(this.lblMax, "lblMax");
            this.lblMax.Name = "lblMax";
            // 
            // lblMin
            // 
            resources.ApplyResources(this.lblMin, "lblMin");
            this.lblMin.Name = "lblMin";
            // 
            // lblDR
            // 
            resources.ApplyResources(this.lblDR, "lblDR");
            this.lblDR.Name = "lblDR";
            // 
            // lblAbsolute
            // 
            resources.ApplyResources(this.lblAbsolute, "lblAbsolute");
            this.lblAbsolute.Name = "lblAbsolute";
            // 
            // lblCorrected
            // 
            resources.ApplyResources(this.lblCorrected, "lblCorrected");
            this.lblCorrected.Name = "lblCorrected";
            // 
            // lblPercentileMin
            // 
            resources.ApplyResources(this.lblPercentileMin, "lblPercentileMin");
            this.lblPercentileMin.Name = "lblPercentileMin";
            // 
            // lblGrad0
            // 
            resources.ApplyResources(this.lblGrad0, "lblGrad0");
            this.lblGrad0.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(136)))), ((int)(((byte)(128)))), ((int)(((byte)(119)))));
            this.lblGrad0.Name = "lblGrad0";
            // 
            // lblGrad5
            // 
            resources.ApplyResources(this.lblGrad5, "lblGrad5");
            this.lblGrad5.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(136)))), ((int)(((byte)(128)))), ((int)(((byte)(119)))));
            this.lblGrad5.Name = "lblGrad5";
            // 
            // lblGrad4
            // 
            resources.ApplyResources(this.lblGrad4, "lblGrad4");
            this.lblGrad4.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(136)))), ((int)(((byte)(128)))), ((int)(((byte)(119)))));
            this.lblGrad4.Name = "lblGrad4";
            // 
            // lblGrad3
            // 
            resources.ApplyResources(this.lblGrad3, "lblGrad3");
            this.lblGrad3.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(136)))), ((int)(((byte)(128)))), ((int)(((byte)(119)))));
            this.lblGrad3.Name = "lblGrad3";
            // 
            // lblGrad2
            // 
            resources.ApplyResources(this.lblGrad2, "lblGrad2");
            this.lblGrad2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(136)))), ((int)(((byte)(128)))), ((int)(((byte)(119)))));
            this.lblGrad2.Name = "lblGrad2";
            // 
            // lblGrad1
            // 
            resources.ApplyResources(this.lblGrad1, "lblGrad1");
            this.lblGrad1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(136)))), ((int)(((byte)(128)))), ((int)(((byte)(119)))));
            this.lblGrad1.Name = "lblGrad1";
            // 
            // lblGrad7
            // 
            resources.ApplyResources(this.lblGrad7, "lblGrad7");
            this.lblGrad7.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(136)))), ((int)(((byte)(128)))), ((int)(((byte)(119)))));
            this.lblGrad7.Name = "lblGrad7";
            // 
            // lblGrad6
            // 
            resources.ApplyResources(this.lblGrad6, "lblGrad6");
            this.lblGrad6.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(136)))), ((int)(((byte)(128)))), ((int)(((byte)(119)))));
            this.lblGrad6.Name = "lblGrad6";
            // 
            // lblGrad8
            // 
            resources.ApplyResources(this.lblGrad8, "lblGrad8");
            this.lblGrad8.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(136)))), ((int)(((byte)(128)))), ((int)(((byte)(119)))));
            this.lblGrad8.Name = "lblGrad8";
            // 
            // lblLog2
            // 
            resources.ApplyResources(this.lblLog2, "lblLog2");
            this.lblLog2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(136)))), ((int)(((byte)(128)))), ((int)(((byte)(119)))));
            this.lblLog2.Name = "lblLog2";
            // 
            // lblMaxEV
            // 
            this.lblMaxEV.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
            this.lblMaxEV.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.lblMaxEV, "lblMaxEV");
            this.lblMaxEV.Name = "lblMaxEV";
            // 
            // lblMinEV
            // 
            this.lblMinEV.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
            this.lblMinEV.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.lblMinEV, "lblMinEV");
            this.lblMinEV.Name = "lblMinEV";
            // 
            // lblMinAbs
            // 
            this.lblMinAbs.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
            this.lblMinAbs.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.lblMinAbs, "lblMinAbs");
            this.lblMinAbs.Name = "lblMinAbs";
            // 
            // lblMaxAbs
            // 
            this.lblMaxAbs.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
            this.lblMaxAbs.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.lblMaxAbs, "lblMaxAbs");
            this.lblMaxAbs.Name = "lblMaxAbs";
            // 
            // lblValDR
            // 
            this.lblValDR.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
            this.lblValDR.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.lblValDR, "lblValDR");
            this.lblValDR.Name = "lblValDR";
            // 
            // lblValMean
            // 
            this.lblValMean.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
            this.lblValMean.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.lblValMean, "lblValMean");
            this.lblValMean.Name = "lblValMean";
            // 
            // lblValMedian
            // 
            this.lblValMedian.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
            this.lblValMedian.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.lblValMedian, "lblValMedian");
            this.lblValMedian.Name = "lblValMedian";
            // 
            // lblDREV
            // 
            this.lblDREV.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
            this.lblDREV.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.lblDREV, "lblDREV");
            this.lblDREV.Name = "lblDREV";
            // 
            // nudPercMin
            // 
            this.nudPercMin.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
            this.nudPercMin.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.nudPercMin.Cursor = System.Windows.Forms.Cursors.Default;
            this.nudPercMin.DecimalPlaces = 2;
            resources.ApplyResources(this.nudPercMin, "nudPercMin");
            this.nudPercMin.Increment = new decimal(new int[] {
            5,
            0,
            0,
            131072});
            this.nudPercMin.Maximum = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.nudPercMin.Name = "nudPercMin";
            this.nudPercMin.Value = new decimal(new int[] {
            2,
            0,
            0,
            65536});
            // 
            // nudPercMax
            // 
            this.nudPercMax.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
            this.nudPercMax.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.nudPercMax.Cursor = System.Windows.Forms.Cursors.Default;
            this.nudPercMax.DecimalPlaces = 2;
            resources.ApplyResources(this.nudPercMax, "nudPercMax");
            this.nudPercMax.Increment = new decimal(new int[] {
            5,
            0,
            0,
            131072});
            this.nudPercMax.Minimum = new decimal(new int[] {
            99,
            0,
            0,
            0});
            this.nudPercMax.Name = "nudPercMax";
            this.nudPercMax.Value = new decimal(new int[] {
            9995,
            0,
            0,
            131072});
            // 
            // lblPercentileMax
            // 
            resources.ApplyResources(this.lblPercentileMax, "lblPercentileMax");
            this.lblPercentileMax.Name = "lblPercentileMax";
            // 
            // hstHdr
            // 
            this.hstHdr.BackColor = System.Drawing.Color.Transparent;
            this.hstHdr.Border = 0;
            this.hstHdr.BorderColor = System.Drawing.Color.Yellow;
            this.hstHdr.ImageSize = new System.Drawing.Size(0, 0);
            this.hstHdr.ImageValues = null;
            resources.ApplyResources(this.hstHdr, "hstHdr");
            this.hstHdr.Name = "hstHdr";
            this.hstHdr.TabStop = false;
            this.hstHdr.Values = null;
            this.hstHdr.ValuesLegend = null;
            this.hstHdr.ValuesLimit = 256;
            // 
            // cbxMaxPer
            // 
            this.cbxMaxPer.BackColor = System.Drawing.Color.Transparent;
            this.cbxMaxPer.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.DefaultWhiteBackground;
            this.cbxMaxPer.CustomControlSize = Quarevel.Misc.ECustomControlSize.SizeSmall;
            this.cbxMaxPer.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cbxMaxPer.DropDownItemHeight = 15;
            this.cbxMaxPer.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cbxMaxPer, "cbxMaxPer");
            this.cbxMaxPer.ItemsCanBeChecked = true;
            this.cbxMaxPer.Name = "cbxMaxPer";
            // 
            // cbxMinPer
            // 
            this.cbxMinPer.BackColor = System.Drawing.Color.Transparent;
            this.cbxMinPer.ColorScheme = Quarevel.Misc.ECustomControlColorScheme.DefaultWhiteBackground;
            this.cbxMinPer.CustomControlSize = Quarevel.Misc.ECustomControlSize.SizeSmall;
            this.cbxMinPer.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cbxMinPer.DropDownItemHeight = 15;
            this.cbxMinPer.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cbxMinPer, "cbxMinPer");
            this.cbxMinPer.ItemsCanBeChecked = true;
            this.cbxMinPer.Name = "cbxMinPer";
            // 
            // HdrHistogramForm
            // 
            resources.ApplyResources(this, "$this");
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
            this.Controls.Add(this.lblMax);
            this.Controls.Add(this.lblMin);
            this.Controls.Add(this.nudPercMax);
            this.Controls.Add(this.lblPercentileMax);
            this.Controls.Add(this.nudPercMin);
            this.Controls.Add(this.lblDREV);
            this.Controls.Add(this.lblValMedian);
            this.Controls.Add(this.lblValMean);
            this.Controls.Add(this.lblValDR);
            this.Controls.Add(this.lblMaxAbs);
            this.Controls.Add(this.lblMinAbs);
            this.Controls.Add(this.lblMinEV);
            this.Controls.Add(this.lblMaxEV);
            this.Controls.Add(this.lblLog2);
            this.Controls.Add(this.lblGrad8);
            this.Controls.Add(this.lblGrad6);
            this.Controls.Add(this.lblGrad7);
            this.Controls.Add(this.lblGrad1);
            this.Controls.Add(this.lblGrad2);
            this.Controls.Add(this.lblGrad3);
            this.Controls.Add(this.lblGrad4);
            this.Controls.Add(this.lblGrad5);
            this.Controls.Add(this.lblGrad0);
            this.Controls.Add(this.hstHdr);
            this.Controls.Add(this.lblPercentileMin);
            this.Controls.Add(this.lblCorrected);
            this.Controls.Add(this.lblAbsolute);
            this.Controls.Add(this.cbxMaxPer);
            this.Controls.Add(this.cbxMinPer);
            this.Controls.Add(this.lblDR);
            this.Controls.Add(this.lblMedian);
            this.Controls.Add(this.lblMean);
            this.Controls.Add(this.lblInfo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "HdrHistogramForm";
            this.PreviousLocation = new System.Drawing.Point(15, 15);
            this.WindowMoveOffsetX = 15;
            this.WindowMoveOffsetY = 15;
            ((System.ComponentModel.ISupportInitialize)(this.nudPercMin)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudPercMax)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion


        /// <summary>
        /// Recomputes the range labels from the current spinner values, lays the rows out again and
        /// raises the flag that PercentileTextChanged reads.
        /// </summary>
        private void PercentileSelectedIndexChanged(object sender, EventArgs e)
        {
            RecalculateDR();

            RepositionLabels();

            valueHasChanged = true;
        }
        /// <summary>
        /// Shared by both spinners; a set flag makes the next TextChanged run the layout once and
        /// clear it.
        /// </summary>
        private bool valueHasChanged = false;
        private void PercentileTextChanged(object sender, EventArgs e)
        {
            if (valueHasChanged)
            {
                RepositionLabels();
                valueHasChanged = false;
            }
        }
    }
}
