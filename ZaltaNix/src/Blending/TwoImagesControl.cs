/*
 * Lets the user choose two of the given photos, by index, with two combo boxes, and keeps the
 * chosen indexes in a TwoImages BlendingSettings object. Programmatic selection goes through
 * SelectSilently, which changes a combo without running its change handler and then stores both
 * indexes; a user's choice runs ImageIndexChanged, which stores the indexes and raises
 * SelectionChanged. An index of -1 means nothing is chosen.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using AldeFen;
using AldeFen.Processing.Settings;
using Quarevel.Misc;

namespace ZaltaNix.Blending
{
    /// <summary>
    /// Picks the two photos the two-image fusion blends, out of the bracketed photos.
    /// </summary>
    public class TwoImagesControl : ProcessingSettingsControl
    {
        public event EventHandler SelectionChanged;

        private readonly BlendingSettings currentSettings = new BlendingSettings(EBlendingType.TwoImages);
        private readonly PhotoImage[] photos;
        private readonly KComboBox cbxImage1;
        private readonly KComboBox cbxImage2;

        public TwoImagesControl(PhotoImage[] photos)
        {
            // A null array is treated as empty, and then both combos stay without a selection.
            this.photos = photos ?? new PhotoImage[0];
            currentSettings.SetDefault();
            Width = 250;
            cbxImage1 = MakeCombo("First photo", 0);
            // Each block is an 18-pixel label with a 22-pixel combo 20 pixels below it, so the
            // second block starts at 48 and the control ends at 90 plus SliderSpacing.
            cbxImage2 = MakeCombo("Second photo", 48);
            Height = cbxImage2.Bottom + SliderSpacing;
            IndexImage1 = 0;
            // With a single photo both combos select index 0.
            IndexImage2 = this.photos.Length > 1 ? 1 : 0;
            cbxImage1.SelectedIndexChanged += ImageIndexChanged;
            cbxImage2.SelectedIndexChanged += ImageIndexChanged;
        }

        private KComboBox MakeCombo(string caption, int top)
        {
            Label label = new Label();
            label.Text = caption;
            label.BackColor = Color.Transparent;
            label.Bounds = new Rectangle(0, top, Width, 18);
            KComboBox combo = new KComboBox();
            combo.Bounds = new Rectangle(0, top + 20, Width, 22);
            combo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            for (int i = 0; i < photos.Length; i++)
                combo.Items.Add(photos[i] != null && photos[i].FileName != null ? photos[i].ShortFileName : (i + 1).ToString());
            Controls.Add(label);
            Controls.Add(combo);
            return combo;
        }

        public BlendingSettings CurrentSettings
        {
            get { return currentSettings; }
        }

        protected internal override SharedProcessingSettings SharedSettings
        {
            get { return currentSettings; }
        }

        public bool HasMoreThanTwoImages
        {
            get { return photos.Length > 2; }
        }

        public int IndexImage1
        {
            get { return cbxImage1.SelectedIndex; }
            set { SelectSilently(cbxImage1, value); }
        }

        public int IndexImage2
        {
            get { return cbxImage2.SelectedIndex; }
            set { SelectSilently(cbxImage2, value); }
        }

        public int GetIndexImage1()
        {
            return IndexImage1;
        }

        public int GetIndexImage2()
        {
            return IndexImage2;
        }

        public PhotoImage FirstSelected
        {
            get { return IndexImage1 >= 0 ? photos[IndexImage1] : null; }
            // A photo not in the array gives -1 from Array.IndexOf, which clears the selection.
            set { IndexImage1 = Array.IndexOf(photos, value); }
        }

        public PhotoImage SecondSelected
        {
            get { return IndexImage2 >= 0 ? photos[IndexImage2] : null; }
            set { IndexImage2 = Array.IndexOf(photos, value); }
        }

        private void SelectSilently(KComboBox combo, int index)
        {
            // Accepts -1, which clears the combo, up to the last item; any other index is ignored
            // and nothing is stored.
            if (index < -1 || index >= combo.Items.Count)
                return;
            // Detached so a programmatic change raises no SelectionChanged; the indexes are stored
            // directly afterwards instead.
            combo.SelectedIndexChanged -= ImageIndexChanged;
            combo.SelectedIndex = index;
            combo.SelectedIndexChanged += ImageIndexChanged;
            SetSettingsValue();
        }

        public override void SetSliderValues()
        {
            // The stored indexes are cast to int; one outside the combo's range is ignored by
            // SelectSilently.
            IndexImage1 = (int)currentSettings.TwoImagesIndexImage1;
            IndexImage2 = (int)currentSettings.TwoImagesIndexImage2;
        }

        protected override void SetSettingsValue()
        {
            currentSettings.TwoImagesIndexImage1 = IndexImage1;
            currentSettings.TwoImagesIndexImage2 = IndexImage2;
        }

        public override void Reset()
        {
            currentSettings.SetDefault();
            SetSliderValues();
        }

        private void ImageIndexChanged(object sender, EventArgs e)
        {
            SetSettingsValue();
            if (SelectionChanged != null)
                SelectionChanged(this, EventArgs.Empty);
        }
    }
}
