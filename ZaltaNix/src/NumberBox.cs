using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

namespace ZaltaNix
{
    /// <summary>
    /// A text box for a whole number between MinValue and MaxValue: other keys are refused, and on
    /// leaving, the text is put back within the range.
    /// </summary>
    public class NumberBox : TouchAwareTextBox
    {
        private int minValue = int.MinValue;
        private int maxValue = int.MaxValue;

        public bool AllowNegative { get; set; }

        public int MinValue
        {
            get { return minValue; }
            set { minValue = value; }
        }

        public int MaxValue
        {
            get { return maxValue; }
            set { maxValue = value; }
        }

        /// <summary>
        /// The number shown; an empty or unreadable text reads as the lowest allowed value.
        /// </summary>
        public int Value
        {
            get
            {
                long number;
                if (!long.TryParse(Text, NumberStyles.AllowLeadingSign, CultureInfo.CurrentCulture, out number))
                    number = LowestValue;
                return (int)Math.Max(LowestValue, Math.Min(maxValue, number));
            }
            set { Text = Math.Max(LowestValue, Math.Min(maxValue, value)).ToString(CultureInfo.CurrentCulture); }
        }

        private int LowestValue
        {
            get { return AllowNegative ? minValue : Math.Max(0, minValue); }
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if (char.IsControl(e.KeyChar) || char.IsDigit(e.KeyChar))
                return;
            if (AllowNegative && e.KeyChar == '-' && SelectionStart == 0 && !Text.StartsWith("-"))
                return;
            e.Handled = true;
        }

        protected override void OnValidating(CancelEventArgs e)
        {
            base.OnValidating(e);
            Value = Value;
        }
    }
}
