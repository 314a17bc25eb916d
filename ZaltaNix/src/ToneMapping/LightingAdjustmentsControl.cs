using System;
using System.Drawing;
using System.Windows.Forms;

using Quarevel.Misc;

namespace ZaltaNix.ToneMapping
{
    /// <summary>
    /// A row of five light-smoothing buttons, from the strongest smoothing (step 0) to the most
    /// natural lighting (step 4); the chosen one is the Details Enhancer's lighting step.
    /// </summary>
    public class LightingAdjustmentsControl : RoundedPanel
    {
        private static readonly string[] Captions = { "Max", "High", "Medium", "Low", "Natural" };

        private const int ButtonHeight = 22;
        private const int ButtonSpacing = 2;

        public event EventHandler LightingChanged;

        private readonly KButton[] buttons = new KButton[Captions.Length];
        private int selectedIndex = 2;

        public LightingAdjustmentsControl()
        {
            ControlType = ECustomControlType.GroupBoxLightingAdjustments;
            BackColor = Color.Transparent;
            for (int i = 0; i < buttons.Length; i++)
            {
                KButton button = new KButton();
                button.Text = Captions[i];
                button.IsToggleButton = true;
                button.IsToggled = i == selectedIndex;
                button.Tag = i;
                button.Click += ButtonClick;
                buttons[i] = button;
                Controls.Add(button);
            }
            Height = ButtonHeight + 2 * ButtonSpacing;
            ChangeWidth(true);
        }

        /// <summary>
        /// The chosen button, 0 to 4.
        /// </summary>
        public int Step
        {
            get { return selectedIndex; }
            set { Select(Math.Max(0, Math.Min(buttons.Length - 1, value))); }
        }

        /// <summary>
        /// Spreads the buttons over the width, less a vertical scroll bar when fullWidth is false.
        /// </summary>
        public void ChangeWidth(bool fullWidth)
        {
            int width = Width - (fullWidth ? 0 : SystemInformation.VerticalScrollBarWidth);
            int buttonWidth = Math.Max(1, (width - ButtonSpacing * (buttons.Length + 1)) / buttons.Length);
            for (int i = 0; i < buttons.Length; i++)
                buttons[i].Bounds = new Rectangle(ButtonSpacing + i * (buttonWidth + ButtonSpacing), ButtonSpacing, buttonWidth, ButtonHeight);
        }

        private void Select(int index)
        {
            selectedIndex = index;
            for (int i = 0; i < buttons.Length; i++)
                buttons[i].IsToggled = i == index;
        }

        private void ButtonClick(object sender, EventArgs e)
        {
            Select((int)((KButton)sender).Tag);
            if (LightingChanged != null)
                LightingChanged(this, EventArgs.Empty);
        }
    }
}
