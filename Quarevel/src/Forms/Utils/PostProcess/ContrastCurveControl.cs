/*
 * Shows four tone sliders with editable value boxes and draws the contrast curve they produce in a
 * picture box. A slider move goes through RefreshCurve or RefreshingCurve. These update the
 * matching value box, fill a 65536-entry table from the four slider values via
 * InteropPM.get_contrast_lut, trace that table into the shared curve path, invalidate the picture
 * box, and then raise CurveChanged or CurveChanging. PaintCurve later draws the axes, a dashed
 * diagonal and the stored path. Typed values are clamped in ValueValidating and pushed into the
 * sliders by ValueValidated, while CurveLUT keeps the latest table for callers.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using ZaltaNix;
using AldeFen;
using Quarevel.Misc;

#pragma warning disable 67

namespace Quarevel.Forms.Utils.PostProcess
{
	public class ContrastCurveControl : UnabstractedLocalizableControl
	{
		/// <summary>
		/// The three overridden arrays list the tones in the same order (highlights, lights, darks,
		/// shadows), so index i names the same tone in each.
		/// </summary>
		public override Label[] LocalizableLabels
		{
			get { return new Label[] {lblHighlights, lblLights, lblDarks, lblShadows}; }
		}

		public override TextBox[] ValueLabels
		{
			get { return new TextBox[] {lblHighLightsVal, lblLightsVal, lblDarksVal, lblShadowsVal}; }
		}

		public override KSlider[] Sliders
		{
			get { return new KSlider[] {sldHighlights, sldLights, sldDarks, sldShadows}; }
		}

		#region Constants

		/// <summary>
		/// One entry for every 16-bit input level, 0 through 65535.
		/// </summary>
		private const int LutSize = 65536;
		/// <summary>
		/// Dividing a table entry by this maps 65535 to exactly 1.0 when the curve is drawn.
		/// </summary>
		private const float LutScaling = 65535.0f;

		#endregion

		#region Private Attributes

		private IContainer components;
		private PictureBox pcbContrastCurve;
		private KSlider sldHighlights;
		private KSlider sldLights;
		private KSlider sldDarks;
		private KSlider sldShadows;
		private Label lblHighlights;
		private Label lblLights;
		private Label lblDarks;
		private Label lblShadows;
		private TouchAwareTextBox lblHighLightsVal;
		private TouchAwareTextBox lblLightsVal;
		private TouchAwareTextBox lblDarksVal;
		private TouchAwareTextBox lblShadowsVal;

		/// <summary>
		/// Rebuilt by SetCurve and drawn by PaintCurve; it is reset before each rebuild, so only
		/// the latest curve is kept.
		/// </summary>
		private readonly GraphicsPath curve = new GraphicsPath ();

		#endregion

		#region Constructor

		public ContrastCurveControl ()
		{
			InitializeComponent ();
			// SetCurve writes into this array, so it must exist before OnLoad first calls
			// RefreshCurve.
			CurveLUT = new ushort[LutSize];
		}

		#endregion

		protected override void OnLoad (EventArgs e)
		{
			base.OnLoad (e);
			// The null sender builds the first curve without raising CurveChanged.
			RefreshCurve (null, null);
			int center = sldDarks.Left + sldDarks.Width / 2;
			// Centres the picture box on the darks slider, shifted one pixel left: with Left 100
			// and Width 40 the centre is 120, so an 80-wide picture box gets Left 120 - 40 - 1 =
			// 79.
			pcbContrastCurve.Left = center - pcbContrastCurve.Width / 2 - 1;
		}


		/// <summary>
		/// While true, slider moves still update the value boxes, but no curve is rebuilt and no
		/// event fires; call RefreshCurve() after clearing it to bring CurveLUT and the drawing
		/// back in step.
		/// </summary>
		public bool DisableRefresh { get; set; }

		/// <summary>
		/// Replaced on every SetCurve. A caller-assigned array must hold at least LutSize entries
		/// or the copy loop will overrun it.
		/// </summary>
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
		public ushort[] CurveLUT { get; set; }

		// Tone Controls

		public float Highlights
		{
			get { return sldHighlights.CurrentValue; }
			set
			{
				// Passing the slider as sender below lets SetLabels update its value box and makes
				// RefreshCurve raise CurveChanged.
				sldHighlights.CurrentValue = value;
				RefreshCurve (sldHighlights, null);
			}
		}

		public float Lights
		{
			get { return sldLights.CurrentValue; }
			set
			{
				sldLights.CurrentValue = value;
				RefreshCurve (sldLights, null);
			}
		}

		public float Darks
		{
			get { return sldDarks.CurrentValue; }
			set
			{
				sldDarks.CurrentValue = value;
				RefreshCurve (sldDarks, null);
			}
		}

		public float Shadows
		{
			get { return sldShadows.CurrentValue; }
			set
			{
				sldShadows.CurrentValue = value;
				RefreshCurve (sldShadows, null);
			}
		}


		// Events
		public event EventHandler CurveChanged;
		public event EventHandler CurveChanging;


		/// <summary>
		/// Puts every slider back to its default and raises CurveChanged once for all four changes.
		/// </summary>
		public void Reset ()
		{
			// Tone Controls
			sldHighlights.CurrentValue = sldHighlights.DefaultValue;
			sldLights.CurrentValue = sldLights.DefaultValue;
			sldDarks.CurrentValue = sldDarks.DefaultValue;
			sldShadows.CurrentValue = sldShadows.DefaultValue;

			// The value boxes are set here because the RefreshCurve call below passes this as
			// sender, which matches no slider in SetLabels. The format writes 25 as "+25", -30 as
			// "-30" and 0 as "0", rounding fractions to whole numbers.
			lblHighLightsVal.Text = sldHighlights.CurrentValue.ToString ("+#;-#;0");
			lblLightsVal.Text = sldLights.CurrentValue.ToString ("+#;-#;0");
			lblDarksVal.Text = sldDarks.CurrentValue.ToString ("+#;-#;0");
			lblShadowsVal.Text = sldShadows.CurrentValue.ToString ("+#;-#;0");
			RefreshCurve (this, new SliderArgs (0));
		}

		public Color CurveAxesColor { get; set; }

		public Color CurveBackColor { get; set; }

		public Color CurveBorderColor { get; set; }

		public Color CurveColor { get; set; }

		public float CurveWidth { get; set; }

		/// <summary>
		/// Compares floats exactly, so a slider left at 0.4 is not default even though its box
		/// shows "0".
		/// </summary>
		public bool IsDefault ()
		{
			return sldHighlights.CurrentValue == sldHighlights.DefaultValue &&
			       sldLights.CurrentValue == sldLights.DefaultValue &&
			       sldDarks.CurrentValue == sldDarks.DefaultValue &&
			       sldShadows.CurrentValue == sldShadows.DefaultValue;
		}


		/// <summary>
		/// Rebuilds the curve from the current slider values and always raises CurveChanged, since
		/// the sender is this.
		/// </summary>
		public void RefreshCurve ()
		{
			RefreshCurve (this, new SliderArgs (0));
		}

		/// <summary>
		/// Handler for each slider's SliderValueChanged event, and the common path for property
		/// setters, Reset and OnLoad.
		/// </summary>
		private void RefreshCurve (object sender, SliderArgs args)
		{
			if (DesignMode)
				return;

			// Labels are updated before the DisableRefresh check so the value boxes track the
			// sliders even while refresh is off.
			SetLabels (sender);

			if (DisableRefresh)
				return;

			SetCurve ();

			// Warn of Tone Curve change by Event
			if (sender != null && CurveChanged != null)
				CurveChanged (this, new EventArgs ());
		}


		/// <summary>
		///   Slider change event, but no update of the image
		/// </summary>
		private void RefreshingCurve (object sender, SliderArgs args)
		{
			// Handler for SliderValueChanging. It does the same work as RefreshCurve but raises
			// CurveChanging, so listeners can tell an in-progress drag from a finished change.
			if (DesignMode)
				return;
			SetLabels (sender);

			if (DisableRefresh)
				return;

			SetCurve ();

			// Warn of Tone Curve change by Event
			if (sender != null && CurveChanging != null)
				CurveChanging (this, new EventArgs ());
		}

		private void SetCurve ()
		{
			if (DesignMode)
				return;

			// Each slider range is turned into 0..1. Shadows and darks run from -100 to 0, so they
			// are negated (slider -40 gives 0.4), while highlights and lights, 0 to 100, are only
			// divided (slider 25 gives 0.25).
			float shadowsValue = -sldShadows.CurrentValue / 100;
			float darksValue = -sldDarks.CurrentValue / 100;
			float highLightsValue = sldHighlights.CurrentValue / 100;
			float lightsValue = sldLights.CurrentValue / 100;

			// The array order is highlights, lights, shadows, darks, which differs from the
			// property order; get_contrast_lut receives the values in this order.
			var values = new float[] { highLightsValue, lightsValue, shadowsValue, darksValue };
			var lut = new int[LutSize];
			InteropPM.get_contrast_lut(values, lut);

			// Each int entry is narrowed to ushort as it is copied into CurveLUT.
			for (int i = 0; i < LutSize; i++)
				CurveLUT[i] = (ushort)lut[i];

			float oldX = 0;
			float oldY = 0;

			curve.Reset ();

			// Spreads the entries evenly across the width: the x position moves by step, one part
			// in 65535, for each entry.
			float step = 1f / (LutSize - 1);
			for (int i = 0; i < LutSize; i++)
			{
				// The previous point in pixels. The y axis is flipped so larger values plot
				// higher, and it is lifted by half the pen width. The first segment starts at (0,
				// 0), the bottom-left corner, whatever CurveLUT[0] holds.
				var oldp = new PointF (oldX * pcbContrastCurve.Width, pcbContrastCurve.Height - oldY * pcbContrastCurve.Height - CurveWidth * 0.5f);

				oldY = CurveLUT[i]/LutScaling;
				oldX += step;

				// For a 200-pixel-high box, an entry of 65535 gives oldY 1 and y = 200 - 200 -
				// CurveWidth/2, the top edge, while 0 gives the bottom edge.
				var newp = new PointF (oldX*pcbContrastCurve.Width, pcbContrastCurve.Height - oldY*pcbContrastCurve.Height - CurveWidth*0.5f);

				curve.AddLine (oldp, newp);
			}

			// Makes the picture box raise Paint, which PaintCurve answers by drawing the rebuilt
			// path.
			pcbContrastCurve.Invalidate ();
		}

		/// <summary>
		/// Writes the slider's value into its own box. Any other sender, such as this or null,
		/// changes no text.
		/// </summary>
		private void SetLabels (object sender)
		{
			if (sender == sldHighlights)
				lblHighLightsVal.Text = ((KSlider) sender).CurrentValue.ToString ("+#;-#;0");

			else if (sender == sldLights)
				lblLightsVal.Text = ((KSlider) sender).CurrentValue.ToString ("+#;-#;0");

			else if (sender == sldDarks)
				lblDarksVal.Text = ((KSlider) sender).CurrentValue.ToString ("+#;-#;0");

			else if (sender == sldShadows)
				lblShadowsVal.Text = ((KSlider) sender).CurrentValue.ToString ("+#;-#;0");
		}


		/// <summary>
		/// Draws in layers, each over the last: background, border, centre axes, a dashed diagonal
		/// from bottom-left to top-right (where output equals input), then the curve path.
		/// </summary>
		private void PaintCurve (object sender, PaintEventArgs e)
		{
			e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
			e.Graphics.FillRectangle(new SolidBrush(CurveBackColor), e.ClipRectangle);
			// Width and height are reduced by one so the right and bottom border lines fall inside
			// the area.
			e.Graphics.DrawRectangle (new Pen (CurveBorderColor),
														new Rectangle (e.ClipRectangle.X,
																					e.ClipRectangle.Y,
																					e.ClipRectangle.Width - 1,
																					e.ClipRectangle.Height - 1));

			using (var axesPen = new Pen (CurveAxesColor, 1))
			{
				e.Graphics.DrawLine (axesPen,
														new Point (0, pcbContrastCurve.Height/2),
														new Point (pcbContrastCurve.Width, pcbContrastCurve.Height/2));

				e.Graphics.DrawLine (axesPen,
														new Point (pcbContrastCurve.Width/2, 0),
														new Point (pcbContrastCurve.Width/2, pcbContrastCurve.Height));
			}

			var dashPen = new Pen (CurveAxesColor, 1);
			dashPen.DashPattern = new[] {4f, 4f};
			e.Graphics.DrawLine (dashPen, 0, pcbContrastCurve.Height, pcbContrastCurve.Width, 0);

			var curvePen = new Pen (CurveColor, CurveWidth);
			e.Graphics.DrawPath (curvePen, curve);
		}

		#region Controls Text Boxes

		private void ValueValidating (object sender, CancelEventArgs e)
		{
			try
			{
				// int.Parse accepts the leading sign that the "+#;-#;0" format writes, so "+25" is
				// read back as 25.
				int value = int.Parse (((TextBox) sender).Text); // Checking value validity
				// Highlights and lights are clamped to 0..100, the same range their sliders use;
				// typing 150 in the lights box becomes "+100".
				if (sender == lblHighLightsVal || sender == lblLightsVal)
				{
					if (value < 0)
						value = 0;
					if (value > 100)
						value = 100;
					((TextBox) sender).Text = value.ToString ("+#;-#;0");
				}
				// Shadows and darks are clamped to -100..0, matching their sliders; typing 20 in
				// the shadows box becomes "0".
				if (sender == lblShadowsVal || sender == lblDarksVal)
				{
					if (value < -100)
						value = -100;
					if (value > 0)
						value = 0;
					((TextBox) sender).Text = value.ToString ("+#;-#;0");
				}
			}
			catch (Exception)
			{
				// Text that cannot be parsed cancels validation, so ValueValidated is not run for
				// it and the box keeps focus.
				e.Cancel = true;
				return;
			}
		}

		private void KeyPressed (object sender, KeyPressEventArgs e)
		{
			// Return moves focus to the next control, which starts the Validating and Validated
			// steps for this box.
			if (e.KeyChar == (char) Keys.Return)
			{
				((TextBox) sender).Parent.SelectNextControl (ActiveControl, true, true, true, true);
				// Marks the Return key as handled so the text box itself does not process it.
				e.Handled = true;
				return;
			}
		}

		/// <summary>
		/// Runs only after ValueValidating has accepted and rewritten the text, so the float.Parse
		/// calls here see clamped, formatted numbers.
		/// </summary>
		private void ValueValidated (object sender, EventArgs e)
		{
			if (sender == lblHighLightsVal)
				sldHighlights.SetValue (float.Parse (lblHighLightsVal.Text));

			if (sender == lblLightsVal)
				sldLights.SetValue (float.Parse (lblLightsVal.Text));

			if (sender == lblShadowsVal)
				sldShadows.SetValue (float.Parse (lblShadowsVal.Text));

			if (sender == lblDarksVal)
				sldDarks.SetValue (float.Parse (lblDarksVal.Text));
		}

		#endregion


		/// <summary>
		/// Disposes the designer container along with the control.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose ();
			base.Dispose (disposing);
		}

		private void InitializeComponent ()
		{
			// Positions, sizes and texts for the child controls come from this resource manager
			// through the ApplyResources calls below.
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ContrastCurveControl));
			this.lblShadowsVal = new ZaltaNix.TouchAwareTextBox();
			this.lblDarksVal = new ZaltaNix.TouchAwareTextBox();
			this.lblLightsVal = new ZaltaNix.TouchAwareTextBox();
			this.lblHighLightsVal = new ZaltaNix.TouchAwareTextBox();
			this.lblShadows = new System.Windows.Forms.Label();
			this.lblDarks = new System.Windows.Forms.Label();
			this.lblLights = new System.Windows.Forms.Label();
			this.lblHighlights = new System.Windows.Forms.Label();
			this.sldShadows = new ZaltaNix.KSlider();
			this.sldDarks = new ZaltaNix.KSlider();
			this.sldLights = new ZaltaNix.KSlider();
			this.sldHighlights = new ZaltaNix.KSlider();
			this.pcbContrastCurve = new PictureBox();
			((ISupportInitialize)(this.pcbContrastCurve)).BeginInit();
			this.SuspendLayout();
			//
			// lblShadowsVal
			//
			this.lblShadowsVal.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
			this.lblShadowsVal.BorderStyle = System.Windows.Forms.BorderStyle.None;
			resources.ApplyResources(this.lblShadowsVal, "lblShadowsVal");
			this.lblShadowsVal.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
			this.lblShadowsVal.Name = "lblShadowsVal";
			// Every value box shares the same three handlers, which tell the boxes apart by
			// comparing sender.
			this.lblShadowsVal.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.KeyPressed);
			this.lblShadowsVal.Validating += new System.ComponentModel.CancelEventHandler(this.ValueValidating);
			this.lblShadowsVal.Validated += new System.EventHandler(this.ValueValidated);
			//
			// lblDarksVal
			//
			this.lblDarksVal.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
			this.lblDarksVal.BorderStyle = System.Windows.Forms.BorderStyle.None;
			resources.ApplyResources(this.lblDarksVal, "lblDarksVal");
			this.lblDarksVal.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
			this.lblDarksVal.Name = "lblDarksVal";
			this.lblDarksVal.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.KeyPressed);
			this.lblDarksVal.Validating += new System.ComponentModel.CancelEventHandler(this.ValueValidating);
			this.lblDarksVal.Validated += new System.EventHandler(this.ValueValidated);
			//
			// lblLightsVal
			//
			this.lblLightsVal.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
			this.lblLightsVal.BorderStyle = System.Windows.Forms.BorderStyle.None;
			resources.ApplyResources(this.lblLightsVal, "lblLightsVal");
			this.lblLightsVal.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
			this.lblLightsVal.Name = "lblLightsVal";
			this.lblLightsVal.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.KeyPressed);
			this.lblLightsVal.Validating += new System.ComponentModel.CancelEventHandler(this.ValueValidating);
			this.lblLightsVal.Validated += new System.EventHandler(this.ValueValidated);
			//
			// lblHighLightsVal
			//
			this.lblHighLightsVal.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
			this.lblHighLightsVal.BorderStyle = System.Windows.Forms.BorderStyle.None;
			resources.ApplyResources(this.lblHighLightsVal, "lblHighLightsVal");
			this.lblHighLightsVal.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
			this.lblHighLightsVal.Name = "lblHighLightsVal";
			this.lblHighLightsVal.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.KeyPressed);
			this.lblHighLightsVal.Validating += new System.ComponentModel.CancelEventHandler(this.ValueValidating);
			this.lblHighLightsVal.Validated += new System.EventHandler(this.ValueValidated);
			//
			// lblShadows
			//
			resources.ApplyResources(this.lblShadows, "lblShadows");
			this.lblShadows.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
			this.lblShadows.Name = "lblShadows";
			//
			// lblDarks
			//
			resources.ApplyResources(this.lblDarks, "lblDarks");
			this.lblDarks.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
			this.lblDarks.Name = "lblDarks";
			//
			// lblLights
			//
			resources.ApplyResources(this.lblLights, "lblLights");
			this.lblLights.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
			this.lblLights.Name = "lblLights";
			//
			// lblHighlights
			//
			resources.ApplyResources(this.lblHighlights, "lblHighlights");
			this.lblHighlights.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
			this.lblHighlights.Name = "lblHighlights";
			//
			// sldShadows
			//
			this.sldShadows.BackColor = System.Drawing.Color.Transparent;
			this.sldShadows.BigValue = 10F;
			this.sldShadows.CurrentValue = 0F;
			this.sldShadows.DefaultValue = 0F;
			this.sldShadows.DisableForSmoothing = true;
			this.sldShadows.DoubleClickResetsValue = true;
			resources.ApplyResources(this.sldShadows, "sldShadows");
			// The -100..0 range set here is the one ValueValidating clamps shadows and darks to.
			this.sldShadows.MaxValue = 0F;
			this.sldShadows.MinValue = -100F;
			this.sldShadows.Name = "sldShadows";
			this.sldShadows.RealTime = true;
			this.sldShadows.ShowScale = true;
			this.sldShadows.ShowText = false;
			this.sldShadows.ShowValueAsFloat = false;
			this.sldShadows.SliderSize = ZaltaNix.KSlider.ESliderSize.Small;
			this.sldShadows.SmallValue = 1F;
			this.sldShadows.TextHeight = 15;
			// Each slider wires its finished change to RefreshCurve and its in-progress change to
			// RefreshingCurve.
			this.sldShadows.SliderValueChanged += new ZaltaNix.KSlider.SliderValueHandler(this.RefreshCurve);
			this.sldShadows.SliderValueChanging += new ZaltaNix.KSlider.SliderValueHandler(this.RefreshingCurve);
			//
			// sldDarks
			//
			this.sldDarks.BackColor = System.Drawing.Color.Transparent;
			this.sldDarks.BigValue = 10F;
			this.sldDarks.CurrentValue = 0F;
			this.sldDarks.DefaultValue = 0F;
			this.sldDarks.DisableForSmoothing = true;
			this.sldDarks.DoubleClickResetsValue = true;
			resources.ApplyResources(this.sldDarks, "sldDarks");
			this.sldDarks.MaxValue = 0F;
			this.sldDarks.MinValue = -100F;
			this.sldDarks.Name = "sldDarks";
			this.sldDarks.RealTime = true;
			this.sldDarks.ShowScale = true;
			this.sldDarks.ShowText = false;
			this.sldDarks.ShowValueAsFloat = false;
			this.sldDarks.SliderSize = ZaltaNix.KSlider.ESliderSize.Small;
			this.sldDarks.SmallValue = 1F;
			this.sldDarks.TextHeight = 15;
			this.sldDarks.SliderValueChanged += new ZaltaNix.KSlider.SliderValueHandler(this.RefreshCurve);
			this.sldDarks.SliderValueChanging += new ZaltaNix.KSlider.SliderValueHandler(this.RefreshingCurve);
			//
			// sldLights
			//
			this.sldLights.BackColor = System.Drawing.Color.Transparent;
			this.sldLights.BigValue = 10F;
			this.sldLights.CurrentValue = 0F;
			this.sldLights.DefaultValue = 0F;
			this.sldLights.DisableForSmoothing = true;
			this.sldLights.DoubleClickResetsValue = true;
			resources.ApplyResources(this.sldLights, "sldLights");
			// The 0..100 range set here is the one ValueValidating clamps highlights and lights
			// to.
			this.sldLights.MaxValue = 100F;
			this.sldLights.MinValue = 0F;
			this.sldLights.Name = "sldLights";
			this.sldLights.RealTime = true;
			this.sldLights.ShowScale = true;
			this.sldLights.ShowText = false;
			this.sldLights.ShowValueAsFloat = false;
			this.sldLights.SliderSize = ZaltaNix.KSlider.ESliderSize.Small;
			this.sldLights.SmallValue = 1F;
			this.sldLights.TextHeight = 15;
			this.sldLights.SliderValueChanged += new ZaltaNix.KSlider.SliderValueHandler(this.RefreshCurve);
			this.sldLights.SliderValueChanging += new ZaltaNix.KSlider.SliderValueHandler(this.RefreshingCurve);
			//
			// sldHighlights
			//
			this.sldHighlights.BackColor = System.Drawing.Color.Transparent;
			this.sldHighlights.BigValue = 10F;
			this.sldHighlights.CurrentValue = 0F;
			this.sldHighlights.DefaultValue = 0F;
			this.sldHighlights.DisableForSmoothing = true;
			this.sldHighlights.DoubleClickResetsValue = true;
			resources.ApplyResources(this.sldHighlights, "sldHighlights");
			this.sldHighlights.MaxValue = 100F;
			this.sldHighlights.MinValue = 0F;
			this.sldHighlights.Name = "sldHighlights";
			this.sldHighlights.RealTime = true;
			this.sldHighlights.ShowScale = true;
			this.sldHighlights.ShowText = false;
			this.sldHighlights.ShowValueAsFloat = false;
			this.sldHighlights.SliderSize = ZaltaNix.KSlider.ESliderSize.Small;
			this.sldHighlights.SmallValue = 1F;
			this.sldHighlights.TextHeight = 15;
			this.sldHighlights.SliderValueChanged += new ZaltaNix.KSlider.SliderValueHandler(this.RefreshCurve);
			this.sldHighlights.SliderValueChanging += new ZaltaNix.KSlider.SliderValueHandler(this.RefreshingCurve);
			//
			// pcbContrastCurve
			//
			resources.ApplyResources(this.pcbContrastCurve, "pcbContrastCurve");
			this.pcbContrastCurve.Name = "pcbContrastCurve";
			this.pcbContrastCurve.TabStop = false;
			// PaintCurve is the picture box's only drawing code, so the curve appears only after
			// SetCurve has invalidated it.
			this.pcbContrastCurve.Paint += new System.Windows.Forms.PaintEventHandler(this.PaintCurve);
			//
			// ContrastCurveControl
			//
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(96)))), ((int)(((byte)(96)))), ((int)(((byte)(96)))));
			this.Controls.Add(this.sldShadows);
			this.Controls.Add(this.sldDarks);
			this.Controls.Add(this.sldLights);
			this.Controls.Add(this.sldHighlights);
			this.Controls.Add(this.lblShadowsVal);
			this.Controls.Add(this.lblDarksVal);
			this.Controls.Add(this.lblLightsVal);
			this.Controls.Add(this.lblHighLightsVal);
			this.Controls.Add(this.lblShadows);
			this.Controls.Add(this.lblDarks);
			this.Controls.Add(this.lblLights);
			this.Controls.Add(this.lblHighlights);
			this.Controls.Add(this.pcbContrastCurve);
			this.Name = "ContrastCurveControl";
			((System.ComponentModel.ISupportInitialize)(this.pcbContrastCurve)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
