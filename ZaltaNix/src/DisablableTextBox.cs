/*
 * Wraps a TextBox that fills the control and forwards its Text, border, colours and TextChanged.
 * IsEnabled makes the box read-only instead of disabling it, so the control keeps its own back
 * colour and shows grey text, and the remembered ForeColor returns when it is switched back on.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZaltaNix
{
    /// <summary>
    /// A text box that can be switched off (IsEnabled) while keeping its own colours: it then stops
    /// taking input and greys its text, instead of taking the system's disabled look.
    /// </summary>
    public class DisablableTextBox : UserControl
    {
        private readonly TextBox textBox;
        private bool isEnabled = true;
        private Color enabledForeColor;

        public DisablableTextBox()
        {
            textBox = new TextBox();
            textBox.Dock = DockStyle.Fill;
            textBox.TextChanged += InnerTextChanged;
            Controls.Add(textBox);
            enabledForeColor = textBox.ForeColor;
            // Sized to the inner box's preferred height.
            Height = textBox.PreferredHeight;
        }

        public override string Text
        {
            get { return textBox.Text; }
            set { textBox.Text = value; }
        }

        public BorderStyle TextBoxBorderStyle
        {
            get { return textBox.BorderStyle; }
            set { textBox.BorderStyle = value; }
        }

        public override Color BackColor
        {
            get { return base.BackColor; }
            set { base.BackColor = value; textBox.BackColor = value; }
        }

        public override Color ForeColor
        {
            get { return base.ForeColor; }
            set
            {
                base.ForeColor = value;
                // Always remembered but shown only while enabled, so a colour set while switched
                // off appears on re-enabling.
                enabledForeColor = value;
                if (isEnabled)
                    textBox.ForeColor = value;
            }
        }

        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                isEnabled = value;
                // ReadOnly stops input, TabStop takes it out of the tab order, and BackColor is
                // applied again so the read-only box keeps the control's background.
                textBox.ReadOnly = !value;
                textBox.TabStop = value;
                textBox.ForeColor = value ? enabledForeColor : SystemColors.GrayText;
                textBox.BackColor = BackColor;
            }
        }

        private void InnerTextChanged(object sender, EventArgs e)
        {
            OnTextChanged(e);
        }
    }
}
