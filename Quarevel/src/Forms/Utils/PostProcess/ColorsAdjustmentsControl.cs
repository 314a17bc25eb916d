/*
 * Pairs eight saturation sliders with eight text boxes so that either one can set a value. Moving
 * a slider writes its value into the matching box and raises ColorsChanging or ColorsChanged.
 * Typing in a box goes through ValueValidating, which parses and clamps the text, and then
 * ValueValidated, which pushes the number into the slider. Reset puts every slider back to its
 * default, rewrites all boxes and raises ColorsChanged once.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

using ZaltaNix;
using Quarevel.Misc;

namespace Quarevel.Forms.Utils.PostProcess
{
    /// <summary>
    /// User control that holds a list of sliders for adjustments of saturation of certain colors
    /// </summary>
    public partial class ColorsAdjustmentsControl : UnabstractedLocalizableControl
    {
        /// <summary>
        /// Raised from the SliderValueChanged handler and from Reset; ColorsChanging below is
        /// raised only from the SliderValueChanging handler.
        /// </summary>
        public event EventHandler ColorsChanged;
        public event EventHandler ColorsChanging;

        #region Class initializing

        public ColorsAdjustmentsControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Uses exact float equality, so it returns true only when all eight sliders hold exactly
        /// their DefaultValue (0 as set in InitializeComponent); a value of 0.0001 counts as
        /// changed.
        /// </summary>
        public bool IsDefault()
        {
            return this.sldRed.CurrentValue == this.sldRed.DefaultValue &&
                   this.sldOrange.CurrentValue == this.sldOrange.DefaultValue &&
                   this.sldYellow.CurrentValue == this.sldYellow.DefaultValue &&
                   this.sldGreen.CurrentValue == this.sldGreen.DefaultValue &&
                   this.sldAqua.CurrentValue == this.sldAqua.DefaultValue &&
                   this.sldBlue.CurrentValue == this.sldBlue.DefaultValue &&
                   this.sldPurple.CurrentValue == this.sldPurple.DefaultValue &&
                   this.sldMagenta.CurrentValue == this.sldMagenta.DefaultValue;
        }

        #region Public properties

        /// <summary>
        /// Each property reads the slider live, so values fall in the slider's MinValue..MaxValue
        /// range, -100..100 as configured in InitializeComponent.
        /// </summary>
        public float Red { get { return this.sldRed.CurrentValue; } }
        public float Orange { get { return this.sldOrange.CurrentValue; } }
        public float Yellow { get { return this.sldYellow.CurrentValue; } }
        public float Green { get { return this.sldGreen.CurrentValue; } }
        public float Aqua { get { return this.sldAqua.CurrentValue; } }
        public float Blue { get { return this.sldBlue.CurrentValue; } }
        public float Purple { get { return this.sldPurple.CurrentValue; } }
        public float Magenta { get { return this.sldMagenta.CurrentValue; } }

        #endregion

        #region Event handlers

        /// <summary>
        /// The text box is updated before subscribers are notified, so a handler reading the boxes
        /// sees the new value; a null sender updates nothing and raises nothing.
        /// </summary>
        private void SliderValueChanged(object sender, SliderArgs args)
        {
            this.SetSliderValue(sender);

            if (this.ColorsChanged != null && sender != null)
            {
                this.ColorsChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Matches the sender by reference against each slider, and an unknown sender changes no
        /// box. The format "+#;-#;0" prints a plus sign for positives and plain 0 for zero, with no
        /// decimals, so 25 gives "+25", -7 gives "-7", and a float like 12.6 rounds to "+13".
        /// </summary>
        private void SetSliderValue(object sender)
        {
            if (sender == this.sldRed)
            {
                this.lblRedVal.Text = this.sldRed.CurrentValue.ToString("+#;-#;0");
            }
            else if (sender == this.sldOrange)
            {
                this.lblOrangeVal.Text = this.sldOrange.CurrentValue.ToString("+#;-#;0");
            }
            else if (sender == this.sldYellow)
            {
                this.lblYellowVal.Text = this.sldYellow.CurrentValue.ToString("+#;-#;0");
            }
            else if (sender == this.sldGreen)
            {
                this.lblGreenVal.Text = this.sldGreen.CurrentValue.ToString("+#;-#;0");
            }
            else if (sender == this.sldAqua)
            {
                this.lblAquaVal.Text = this.sldAqua.CurrentValue.ToString("+#;-#;0");
            }
            else if (sender == this.sldBlue)
            {
                this.lblBlueVal.Text = this.sldBlue.CurrentValue.ToString("+#;-#;0");
            }
            else if (sender == this.sldPurple)
            {
                this.lblPurpleVal.Text = this.sldPurple.CurrentValue.ToString("+#;-#;0");
            }
            else if (sender == this.sldMagenta)
            {
                this.lblMagentaVal.Text = this.sldMagenta.CurrentValue.ToString("+#;-#;0");
            }
        }

        /// <summary>
        /// Same flow as SliderValueChanged, but raises ColorsChanging while the slider is still
        /// moving.
        /// </summary>
        private void SliderValueChanging(object sender, SliderArgs args)
        {
            this.SetSliderValue(sender);

            if (this.ColorsChanging != null && sender != null)
            {
                this.ColorsChanging(this, new EventArgs());
            }
        }

        #endregion

        /// <summary>
        /// Sets CurrentValue directly on each slider rather than going through SetValue.
        /// </summary>
        public void Reset()
        {
            this.sldRed.CurrentValue = this.sldRed.DefaultValue;
            this.sldOrange.CurrentValue = this.sldOrange.DefaultValue;
            this.sldYellow.CurrentValue = this.sldYellow.DefaultValue;
            this.sldGreen.CurrentValue = this.sldGreen.DefaultValue;
            this.sldAqua.CurrentValue = this.sldAqua.DefaultValue;
            this.sldBlue.CurrentValue = this.sldBlue.DefaultValue;
            this.sldPurple.CurrentValue = this.sldPurple.DefaultValue;
            this.sldMagenta.CurrentValue = this.sldMagenta.DefaultValue;

            // Boxes are rewritten here from the restored values using the same sign format, so
            // they read "0" after a reset with the designer defaults.
            this.lblRedVal.Text = this.sldRed.CurrentValue.ToString("+#;-#;0");
            this.lblOrangeVal.Text = this.sldOrange.CurrentValue.ToString("+#;-#;0");
            this.lblYellowVal.Text = this.sldYellow.CurrentValue.ToString("+#;-#;0");
            this.lblGreenVal.Text = this.sldGreen.CurrentValue.ToString("+#;-#;0");
            this.lblAquaVal.Text = this.sldAqua.CurrentValue.ToString("+#;-#;0");
            this.lblBlueVal.Text = this.sldBlue.CurrentValue.ToString("+#;-#;0");
            this.lblPurpleVal.Text = this.sldPurple.CurrentValue.ToString("+#;-#;0");
            this.lblMagentaVal.Text = this.sldMagenta.CurrentValue.ToString("+#;-#;0");

            // Raised once after all eight sliders are restored, even when every slider was already
            // at its default.
            if (this.ColorsChanged != null)
            {
                this.ColorsChanged(this, new EventArgs());
            }

        }

        #endregion

        #region EditBox handling

        /// <summary>
        /// Shared by all eight boxes, but the bounds come from sldRed alone; this is correct only
        /// while every slider keeps the same MinValue and MaxValue.
        /// </summary>
        private void ValueValidating(object sender, CancelEventArgs e)
        {
            try
            {
                // int.Parse accepts a leading sign, so "+25" parses; empty text, "abc" or "12.5"
                // throws and reaches the catch below.
                int result = int.Parse(((TextBox)sender).Text);
                // Out-of-range input is clamped rather than rejected: "150" becomes 100 and is
                // shown as "+100", and "-300" becomes "-100".
                if (result < this.sldRed.MinValue || result > this.sldRed.MaxValue)
                {
                    if (result < this.sldRed.MinValue)
                    {
                        result = (int)this.sldRed.MinValue;
                    }
                    else
                    {
                        result = (int)this.sldRed.MaxValue;
                    }
                    ((TextBox)sender).Text = result.ToString("+#;-#;0");
                }
            }
            catch (Exception)
            {
                // Cancelling validation keeps focus in the box and skips ValueValidated, so the
                // slider never receives unparsable text.
                e.Cancel = true;
            }
        }

        private void KeyPressed(object sender, KeyPressEventArgs e)
        {
            // Enter moves focus forward in the parent's tab order, which triggers validation of
            // the box just left. Setting Handled stops the carriage return from being processed
            // further.
            if (e.KeyChar == '\r')
            {
                //Move focus from edit boxes to the next control
                ((TextBox)sender).Parent.SelectNextControl(this.ActiveControl, true, true, true, true);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Runs only when ValueValidating did not cancel, so the text is an integer string inside
        /// the slider range; float.Parse reads signed text such as "+100" or "-7" as 100 and -7.
        /// </summary>
        private void ValueValidated(object sender, System.EventArgs e)
        {
            if (sender == this.lblRedVal)
            {
                this.sldRed.SetValue(float.Parse(this.lblRedVal.Text));
            }
            if (sender == this.lblOrangeVal)
            {
                this.sldOrange.SetValue(float.Parse(this.lblOrangeVal.Text));
            }
            if (sender == this.lblYellowVal)
            {
                this.sldYellow.SetValue(float.Parse(this.lblYellowVal.Text));
            }
            if (sender == this.lblGreenVal)
            {
                this.sldGreen.SetValue(float.Parse(this.lblGreenVal.Text));
            }
            if (sender == this.lblAquaVal)
            {
                this.sldAqua.SetValue(float.Parse(this.lblAquaVal.Text));
            }
            if (sender == this.lblBlueVal)
            {
                this.sldBlue.SetValue(float.Parse(this.lblBlueVal.Text));
            }
            if (sender == this.lblPurpleVal)
            {
                this.sldPurple.SetValue(float.Parse(this.lblPurpleVal.Text));
            }
            if (sender == this.lblMagentaVal)
            {
                this.sldMagenta.SetValue(float.Parse(this.lblMagentaVal.Text));
            }
        }

        #endregion
    }
}
