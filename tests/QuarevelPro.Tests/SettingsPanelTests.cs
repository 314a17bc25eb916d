/*
 * Moving the tone compressor panel's tonal range compression slider must raise SettingsChanged and
 * store the value both under its setting name and at index 1 of the parameter array.
 */
using System;
using Xunit;
using ZaltaNix;
using ZaltaNix.ToneMapping;

namespace QuarevelPro.Tests
{
    public class SettingsPanelTests
    {
        [Fact]
        public void MovingAToneCompressorSliderChangesItsSettingAndTellsTheForm()
        {
            var panel = new ToneCompressorControl();
            bool changed = false;
            panel.SettingsChanged += manual => changed = true;

            // Looked up by the slider's label text; Array.Find returns null if no slider has that
            // text, and SetValue would then throw.
            KSlider compression = Array.Find(panel.AssociatedSliders, s => s.Text == "Tonal range compression");
            compression.SetValue(7);

            Assert.True(changed);
            Assert.Equal(7f, Convert.ToSingle(panel.CurrentSettings["TonalRangeCompression"]));
            Assert.Equal(7f, panel.CurrentSettings.GetParams()[1]);
        }
    }
}
