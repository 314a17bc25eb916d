/*
 * Shows sharpening settings as three sliders (amount, radius, threshold), each paired with a text
 * box, and keeps every slider and its box in sync. It raises SharpeningChanging while a slider
 * moves and SharpeningChanged when a value settles. Slider events and the Amount, Radius and
 * Threshold setters all pass through SetSliderValue, which rewrites the matching box. When amount
 * is about zero, SetSliderValue also resets and disables radius and threshold. Typed values flow
 * the other way: Validating clamps the text to the slider's range, then Validated pushes it into
 * the slider.
 */
using System;
using System.Windows.Forms;
using System.Resources;
using System.ComponentModel;
using Quarevel.Misc;
using ZaltaNix;

namespace Quarevel.Forms.Utils.PostProcess
{
    public partial class SharpeningControl : UnabstractedLocalizableControl
    {		
        public SharpeningControl()
		{
			InitializeComponent();
            // These replace the designer's starting values, so the threshold begins at 4 and a
            // double-click reset returns it to 4 rather than the designer's 0.
            sldRadius.CurrentValue = 1;
            sldThreshold.CurrentValue = sldThreshold.DefaultValue = 4;
        }

        public bool IsDefault()
        {
            // Exact float equality, so a value typed as 4.0001 does not count as default.
            return (sldAmount.CurrentValue == sldAmount.DefaultValue
                && sldRadius.CurrentValue == sldRadius.DefaultValue
                && sldThreshold.CurrentValue == sldThreshold.DefaultValue);
        }

		public void Reset()
		{
            sldAmount.CurrentValue = sldAmount.DefaultValue;
            sldRadius.CurrentValue = sldRadius.DefaultValue;
            sldThreshold.CurrentValue = sldThreshold.DefaultValue;

            // Amount's default is 0, so after a reset sharpening is off and radius and threshold
            // stay locked, as SetSliderValue does for a near-zero amount.
            sldRadius.Enabled = false;
            sldThreshold.Enabled = false;
            lblRadiusVal.Enabled = false;
            lblThresholdVal.Enabled = false;

            lblAmountVal.Text = sldAmount.CurrentValue.ToString();
            lblRadiusVal.Text = sldRadius.CurrentValue.ToString();
            lblThresholdVal.Text = sldThreshold.CurrentValue.ToString();

			// Raised even when DisableRefresh is set.
			if (SharpeningChanged != null)
			{
				SharpeningChanged(this, new EventArgs());
			}
		}

        /// <summary>
        /// When true, slider handlers still update the text boxes but raise neither event; Reset
        /// and RefreshControl ignore it.
        /// </summary>
        public bool DisableRefresh { set; get; }

        public float Amount
        {
            get
            {
                return sldAmount.CurrentValue;
            }
            set
            {
                sldAmount.CurrentValue = value;
                // Passing the slider as sender makes SetSliderValue refresh the box and lets
                // SharpeningChanged fire; a null sender would update nothing and raise nothing.
                SliderValueChanged(sldAmount, null);
            }
        }

        public float Radius
        {
            get
            {
                return sldRadius.CurrentValue;
            }
            set
            {
                sldRadius.CurrentValue = value;
                SliderValueChanged(sldRadius, null);
            }
        }

        public float Threshold
        {
            get
            {
                return sldThreshold.CurrentValue;
            }
            set
            {
                sldThreshold.CurrentValue = value;
                SliderValueChanged(sldThreshold, null);
            }
        }

        #region Slider Events

        private void SliderValueChanged(object sender, SliderArgs args)
        {
            // Runs before the DisableRefresh check so the displayed text never lags the slider.
            SetSliderValue(sender);
          
            if (DisableRefresh)
                return;

            if ((sender != null) && (SharpeningChanged != null))
            {
                SharpeningChanged(this, new EventArgs());
            }
        }

        private void SliderValueChanging(object sender, SliderArgs args)
        {
            SetSliderValue(sender);

            if (DisableRefresh)
                return;

            if ((sender != null) && (SharpeningChanging != null))
            {
                SharpeningChanging(this, new EventArgs());
            }
        }

        private void SetSliderValue(object sender)
        {
            if (sender == sldAmount)
            {
                lblAmountVal.Text = sldAmount.CurrentValue.ToString();

                // The 0.001 tolerance treats tiny amounts as off. For example, amount 0 puts
                // radius back to 1 and threshold to 4, and both become uneditable until amount
                // rises.
                if (sldAmount.CurrentValue <= 0.001f)
                {                      
                    sldRadius.CurrentValue = sldRadius.DefaultValue;
                    sldRadius.Enabled = false;

                    sldThreshold.CurrentValue = sldThreshold.DefaultValue;
                    sldThreshold.Enabled = false;


                    lblRadiusVal.Text = sldRadius.DefaultValue.ToString();
                    lblRadiusVal.Enabled = false;

                    lblThresholdVal.Text = sldThreshold.DefaultValue.ToString();
                    lblThresholdVal.Enabled = false;
                }
                else
                {
                    sldRadius.Enabled = true;
                    sldThreshold.Enabled = true;

                    lblRadiusVal.Enabled = true;
                    lblThresholdVal.Enabled = true;
                }
            }
            else if (sender == sldRadius)
            {
                lblRadiusVal.Text = sldRadius.CurrentValue.ToString();
            }
            else if (sender == sldThreshold)
            {
                lblThresholdVal.Text = sldThreshold.CurrentValue.ToString();
            }
        }
        #endregion

		/// <summary>
		/// Lets callers force listeners to reapply the current settings without changing any value.
		/// </summary>
		public void RefreshControl()
		{
			if (SharpeningChanged != null)
			{
				SharpeningChanged(this, new System.EventArgs());
			}
		}

        #region Adjustments Events

        private void ValueValidating(object sender, CancelEventArgs e)
        {
            try
            {
                // Empty or non-numeric text throws, and the catch cancels validation so focus
                // stays in the box.
                float w = float.Parse(((TextBox)sender).Text);
    
                if (sender == lblAmountVal)
                {
                    // Out-of-range entries are clamped rather than rejected, e.g. 200 for amount
                    // becomes 150 and 0.2 for radius becomes 0.5.
                    if (w < sldAmount.MinValue)
                        w = sldAmount.MinValue;
                    if (w > sldAmount.MaxValue)
                        w = sldAmount.MaxValue;

                    ((TextBox)sender).Text = w.ToString();
                }

                if (sender == lblRadiusVal)
                {
                    if (w < sldRadius.MinValue)
                        w = sldRadius.MinValue;
                    if (w > sldRadius.MaxValue)
                        w = sldRadius.MaxValue;

                    ((TextBox)sender).Text = w.ToString();
                }

                if (sender == lblThresholdVal)
                {
                    if (w < sldThreshold.MinValue)
                        w = sldThreshold.MinValue;
                    if (w > sldThreshold.MaxValue)
                        w = sldThreshold.MaxValue;

                    ((TextBox)sender).Text = w.ToString();
                }
            }
            catch
            {
                e.Cancel = true;
            }
        }

        private void KeyPressed(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Enter)
            {                
                ((TextBox)sender).Parent.SelectNextControl(ActiveControl, true, true, true, true);
                e.Handled = true;
            }
        }

        private void ValueValidated(object sender, System.EventArgs e)
        {
            if (sender == lblAmountVal)
            {
                // Parsing cannot fail here because Validated only follows a Validating that did
                // not cancel, which left a clamped, parseable number in the box.
                sldAmount.SetValue(float.Parse(lblAmountVal.Text));
            }
            else if (sender == lblRadiusVal)
            {
                sldRadius.SetValue(float.Parse(lblRadiusVal.Text));
            }
            else if (sender == lblThresholdVal)
            {
                sldThreshold.SetValue(float.Parse(lblThresholdVal.Text));
            }
        }
        #endregion	

        // Fire whenever the shapening for an image changes
        public event System.EventHandler SharpeningChanged;
        /// <summary>
        /// Raised only from SliderValueChanging, i.e. while a slider is still being dragged.
        /// </summary>
        public event System.EventHandler SharpeningChanging;

        /// <summary>
        /// Each of these three members builds a new array on every call, always in amount, radius,
        /// threshold order.
        /// </summary>
        override public Label[] LocalizableLabels
        {
            get
            {
                return (new Label[] { lblAmount, lblRadius, lblThreshold });
            }    
        }
        override public TextBox[] ValueLabels
        {
            get
            {
                return (new TextBox[] { lblAmountVal, lblRadiusVal, lblThresholdVal });
            }      
        }
        override public KSlider[] Sliders
        {
            get
            {
                return (new KSlider[] { sldAmount, sldRadius, sldThreshold });
            }
        } 
	}
}
