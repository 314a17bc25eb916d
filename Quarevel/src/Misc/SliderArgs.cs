using System;

namespace Quarevel.Misc
{
    /// <summary>
    /// Value of a ZaltaNix.KSlider when it changes.
    /// </summary>
    public class SliderArgs : EventArgs
    {
        private float sliderValue;

        public SliderArgs(float sliderValue)
        {
            this.sliderValue = sliderValue;
        }

        public float SliderValue
        {
            get { return sliderValue; }
        }
    }
}
