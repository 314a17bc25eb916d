using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using AldeFen.Processing.Settings;
using Quarevel.Misc;

namespace ZaltaNix
{
    /// <summary>
    /// Base of the panels of sliders that edit processing settings. A slider that stops moves its
    /// value into the settings (SetSettingsValue) and raises SettingsChanged when
    /// InstantSliderChange is set; a slider being dragged does the same with SettingsChanging when
    /// RefreshWhileSliderMove is set.
    /// </summary>
    public class ProcessingSettingsControl : UserControl
    {
        protected const int SliderHeight = 40;
        protected const int SliderSpacing = 4;

        public event QuarevelEvents.SettingsChangedHandler SettingsChanged;
        public event QuarevelEvents.SettingsChangedHandler SettingsChanging;

        private readonly List<KSlider> sliders = new List<KSlider>();
        private ToolTip toolTip = new ToolTip();

        public ProcessingSettingsControl()
        {
            InstantSliderChange = true;
        }

        public bool InstantSliderChange { get; set; }

        public bool RefreshWhileSliderMove { get; set; }

        public ToolTip ToolTipInstance
        {
            get { return toolTip; }
            set { toolTip = value; }
        }

        /// <summary>
        /// The sliders whose values the panel keeps in its settings.
        /// </summary>
        public KSlider[] AssociatedSliders
        {
            get { return sliders.ToArray(); }
        }

        /// <summary>
        /// Sliders then report their values while they move.
        /// </summary>
        public void SetRealtime()
        {
            RefreshWhileSliderMove = true;
        }

        /// <summary>
        /// The settings the panel edits, as the colour and blending boxes of its form edit them too.
        /// </summary>
        protected internal virtual SharedProcessingSettings SharedSettings
        {
            get { return null; }
        }

        public virtual void SetToolTips()
        {
        }

        /// <summary>
        /// Moves the settings' values onto the sliders.
        /// </summary>
        public virtual void SetSliderValues()
        {
        }

        /// <summary>
        /// Moves the sliders' values into the settings.
        /// </summary>
        protected virtual void SetSettingsValue()
        {
        }

        /// <summary>
        /// Puts every slider back to its default value and the settings with them.
        /// </summary>
        public virtual void Reset()
        {
            foreach (KSlider slider in sliders)
                slider.CurrentValue = slider.DefaultValue;
            SetSettingsValue();
        }

        public void NotifySettingsChanged()
        {
            if (SettingsChanged != null)
                SettingsChanged(true);
        }

        public void NotifySettingsChanging()
        {
            if (SettingsChanging != null)
                SettingsChanging(true);
        }

        protected void SlidersValueChanged(object obj, SliderArgs args)
        {
            SetSettingsValue();
            if (InstantSliderChange)
                NotifySettingsChanged();
        }

        protected void SlidersValueChanging(object obj, SliderArgs args)
        {
            if (!RefreshWhileSliderMove)
                return;
            SetSettingsValue();
            NotifySettingsChanging();
        }

        /// <summary>
        /// Makes a slider under the last one added (or at top) and follows its changes.
        /// </summary>
        protected KSlider AddSlider(string caption, float min, float max, float defaultValue, float smallValue, bool showAsFloat, int top)
        {
            KSlider slider = new KSlider();
            slider.Text = caption;
            slider.MinValue = min;
            slider.MaxValue = max;
            slider.DefaultValue = defaultValue;
            slider.CurrentValue = defaultValue;
            slider.SmallValue = smallValue;
            slider.BigValue = (max - min) / 10;
            slider.ShowValueAsFloat = showAsFloat;
            slider.BackColor = Color.Transparent;
            slider.Location = new Point(0, top);
            slider.Size = new Size(Width, SliderHeight);
            slider.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            slider.SliderValueChanged += SlidersValueChanged;
            slider.SliderValueChanging += SlidersValueChanging;
            sliders.Add(slider);
            return slider;
        }

        protected KSlider AddSlider(string caption, float min, float max, float defaultValue, float smallValue, bool showAsFloat)
        {
            int top = 0;
            foreach (KSlider s in sliders)
            {
                if (s.Parent == this && s.Bottom + SliderSpacing > top)
                    top = s.Bottom + SliderSpacing;
            }
            KSlider slider = AddSlider(caption, min, max, defaultValue, smallValue, showAsFloat, top);
            Controls.Add(slider);
            Height = slider.Bottom + SliderSpacing;
            return slider;
        }
    }
}
