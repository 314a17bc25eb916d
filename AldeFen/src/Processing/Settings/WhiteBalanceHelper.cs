using System;
using Quarevel.Misc;

namespace AldeFen.Processing.Settings
{
    /// <summary>
    /// The white balance choices of the raw conversion, in the order the combo boxes list them,
    /// with their texts.
    /// </summary>
    public static class WhiteBalanceHelper
    {
        public static readonly EWhiteBalance[] WhiteBalanceValues =
        {
            EWhiteBalance.AsShot, EWhiteBalance.AutoWhiteBalance, EWhiteBalance.Sunny, EWhiteBalance.Cloudy,
            EWhiteBalance.Shade, EWhiteBalance.Tungsten, EWhiteBalance.Fluorescent, EWhiteBalance.Custom
        };

        public static string[] WhiteBalanceTexts
        {
            get
            {
                return new[]
                {
                    LocalText.TextCmbWbAsshot, LocalText.TextCmbWbAuto, LocalText.TextCmbWbDaylight, LocalText.TextCmbWbCloudy,
                    LocalText.TextCmbWbShade, LocalText.TextCmbWbTungsten, LocalText.TextCmbWbFluo, LocalText.TextCmbWbCustom
                };
            }
        }

        /// <summary>An exposure value as the user reads it: "0 EV", "+1.33 EV", "-2 EV".</summary>
        public static string GetHumanReadableEV(float ev)
        {
            float rounded = (float)Math.Round(ev, 2);
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}{1} EV", rounded > 0 ? "+" : string.Empty, rounded);
        }
    }
}
