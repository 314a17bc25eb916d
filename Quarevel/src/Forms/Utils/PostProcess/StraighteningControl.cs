/*
 * Shows three sliders, for vertical perspective, horizontal perspective and rotation, each
 * mirrored into a text box beside it, and exposes their current values as read-only properties.
 * The sliders' changing and changed events are relayed to listeners as StraighteningChanging and
 * StraighteningChanged. A typed value passes through ValueValidating, which clamps it or cancels,
 * and then ValueValidated pushes the number back into the matching slider. OnSizeChanged stretches
 * the sliders and keeps the text boxes right-aligned using two offsets that the constructor
 * measures after InitializeComponent. The cropping check box passes its state to
 * InteropPM.setPinToEdge.
 */
using System;
using System.Windows.Forms;
using Quarevel;
using ZaltaNix;
using AldeFen;
using Quarevel.Misc;

namespace Quarevel.Forms.Utils.PostProcess
{
    public partial class StraighteningControl : UnabstractedLocalizableControl
    {
        public event EventHandler StraighteningChanged;
        public event EventHandler StraighteningChanging;

        /// <summary>
        /// Both offsets stay 0 until the constructor measures them, so OnSizeChanged skips any
        /// resize that happens inside InitializeComponent.
        /// </summary>
        private int widthDiff = 0;
        private int xDiff = 0;

        public override Label[] LocalizableLabels
        {
            get { return new Label[] { lblVertPerspect, lblHorizPerspect, lblRotation }; }
        }

        public override TextBox[] ValueLabels
        {
            get { return new TextBox[] { lblVertPerspectVal, lblHorizPerspectVal, lblRotationVal }; }
        }

        public override KSlider[] Sliders
        {
            get { return new KSlider[] { sldVertPerspect, sldHorizPerspect, sldRotation }; }
        }

        public StraighteningControl()
        {
            InitializeComponent();

            // For example, a 300-wide control with a 250-wide slider gives widthDiff 54, so
            // resizing to 400 makes each slider 346 wide.
            this.widthDiff = this.Width - this.sldHorizPerspect.Width + 4;
            // A text box whose Right is 290 in a 300-wide control gives xDiff 14, so at width 400
            // its Right lands at 386.
            this.xDiff = this.Width - this.lblHorizPerspectVal.Right + 4;
        }

        /// <summary>
        /// Uses exact float equality, so this is true only when all three sliders sit exactly on
        /// their defaults.
        /// </summary>
        public bool IsDefault()
        {
            return
                this.sldVertPerspect.CurrentValue == this.sldVertPerspect.DefaultValue &&
                this.sldHorizPerspect.CurrentValue == this.sldHorizPerspect.DefaultValue &&
                this.sldRotation.CurrentValue == this.sldRotation.DefaultValue;
        }

        public float VerticalPerspective
        {
            get { return this.sldVertPerspect.CurrentValue; }
        }

        public float HorizontalPerspective
        {
            get { return this.sldHorizPerspect.CurrentValue; }
        }

        public float Rotation
        {
            get { return this.sldRotation.CurrentValue; }
        }

        private void SliderValueChanged(object sender, SliderArgs args)
        {
            SetSliderValue(sender);

            // A null sender updates no text box and raises no event.
            if (sender != null && StraighteningChanged != null)
            {
                StraighteningChanged.Invoke(this, new EventArgs());
            }
        }

        /// <summary>
        /// "+#;-#;0" rounds to a whole number with an explicit sign, so 12.6 shows "+13". The
        /// rotation format keeps one decimal place, so 2.34 shows "+2.3" and -0.5 shows "-0.5".
        /// </summary>
        private void SetSliderValue(object sender)
        {
            if (sender == this.sldVertPerspect)
                this.lblVertPerspectVal.Text = this.sldVertPerspect.CurrentValue.ToString("+#;-#;0");

            else if (sender == this.sldHorizPerspect)
                this.lblHorizPerspectVal.Text = this.sldHorizPerspect.CurrentValue.ToString("+#;-#;0");

            else if (sender == this.sldRotation)
                this.lblRotationVal.Text = this.sldRotation.CurrentValue.ToString("+0.0;-0.0;0");
        }

        private void SliderValueChanging(object sender, SliderArgs args)
        {
            SetSliderValue(sender);

            if (sender != null && StraighteningChanging != null)
            {
                StraighteningChanging.Invoke(this, new EventArgs());
            }
        }

        /// <summary>
        /// Raises StraighteningChanged every time it is called, even when the sliders were already
        /// at their defaults.
        /// </summary>
        public void Reset()
        {
            this.sldVertPerspect.CurrentValue = this.sldVertPerspect.DefaultValue;
            this.sldHorizPerspect.CurrentValue = this.sldHorizPerspect.DefaultValue;
            this.sldRotation.CurrentValue = this.sldRotation.DefaultValue;
            this.lblVertPerspectVal.Text = this.sldVertPerspect.CurrentValue.ToString("+#;-#;0");
            this.lblHorizPerspectVal.Text = this.sldHorizPerspect.CurrentValue.ToString("+#;-#;0");
            // The designer sets every default to 0, so all three boxes read "0" after a reset.
            this.lblRotationVal.Text = this.sldRotation.CurrentValue.ToString("+#;-#;0");

            if (StraighteningChanged != null)
            {
                StraighteningChanged.Invoke(this, new EventArgs());
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Does nothing until the constructor has stored a positive widthDiff.
            if (this.widthDiff > 0)
            {
                this.sldHorizPerspect.Width = this.Width - this.widthDiff;
                this.sldRotation.Width = this.Width - this.widthDiff;
                this.sldVertPerspect.Width = this.Width - this.widthDiff;

                this.lblHorizPerspectVal.Left = this.Width - this.lblHorizPerspectVal.Width - this.xDiff;
                this.lblRotationVal.Left = this.Width - this.lblRotationVal.Width - this.xDiff;
                this.lblVertPerspectVal.Left = this.Width - this.lblVertPerspectVal.Width - this.xDiff;
            }
        }

        private void ValueValidating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // Decimal numbers parse here, so a rotation value such as "+1.5" passes
                // validation.
                float val2 = float.Parse(((TextBox)sender).Text);
                // These bounds apply to every text box, including the rotation box.
                if (val2 < -100 || val2 > 100)
                {
                    // Out-of-range values are clamped to -100..100 and rewritten with an
                    // explicit sign, so "+250" becomes "+100" and validation still passes.
                    if (val2 < -100)
                        val2 = -100;
                    else
                        val2 = 100;

                    ((TextBox)sender).Text = val2.ToString("+#;-#;0");
                }
                return;
            }
            catch (Exception)
            {
                // Cancelling keeps focus in the text box and skips ValueValidated, so float.Parse
                // there only sees text that parsed as a number.
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Moving focus away on Return makes the text box validate, so Enter commits the value.
        /// Setting Handled stops the key's default handling.
        /// </summary>
        private void KeyPressed(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Return)
            {
                ((TextBox)sender).Parent.SelectNextControl(this.ActiveControl, true, true, true, true);
                e.Handled = true;
            }
        }

        /// <summary>
        /// The text being parsed here is what ValueValidating accepted, or the clamped value it
        /// wrote back.
        /// </summary>
        private void ValueValidated(object sender, EventArgs e)
        {
            if (sender == this.lblVertPerspectVal)
            {
                this.sldVertPerspect.SetValue(float.Parse(this.lblVertPerspectVal.Text));
            }
            if (sender == this.lblHorizPerspectVal)
            {
                this.sldHorizPerspect.SetValue(float.Parse(this.lblHorizPerspectVal.Text));
            }
            if (sender == this.lblRotationVal)
            {
                this.sldRotation.SetValue(float.Parse(this.lblRotationVal.Text));
            }

        }

        private void cbxCropping_CheckedChanged(object sender, EventArgs e)
        {
            // Checked passes 1 and unchecked passes 0.
            InteropPM.setPinToEdge(this.cbxCropping.Checked ? 1 : 0);
        }
    }
}
