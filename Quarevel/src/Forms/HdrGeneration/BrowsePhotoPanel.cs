/*
 * A user control that lets the user pick photos with a file dialog and passes the chosen paths to
 * an associated SourceChooserForm; it also recolors its labels for two background schemes. The add
 * button's click runs BrowseForPhotos, which opens MainForm.Instance.PhotoOpenDialog and forwards
 * the result through PhotoChoosingForm.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Quarevel.Forms.HdrGeneration;
using System.Drawing;
using System.Drawing.Drawing2D;
using Quarevel.Utils;
using ZaltaNix;
using Quarevel.Misc;
using Quarevel.Forms.Notifications;

namespace Quarevel.Forms.HdrGeneration
{
    public partial class BrowsePhotoPanel : UserControl
    {
        #region member

        /// <summary>
        /// Receives the paths chosen in BrowseForPhotos; only the one-argument constructor sets it,
        /// so it must be assigned before the add button is used.
        /// </summary>
        public SourceChooserForm PhotoChoosingForm
        {
            get;
            set;
        }

        #endregion

        #region constructors

        public BrowsePhotoPanel()
        {
            InitializeComponent();
        }

        public BrowsePhotoPanel(SourceChooserForm associatedSourceChooserForm) : this()
        {
            PhotoChoosingForm = associatedSourceChooserForm; 
        }

        #endregion

        #region functions
        public void BrowseForPhotos()
        {
            var paths = MainForm.Instance.PhotoOpenDialog.OpenFiles(this);
            // A null result from the dialog skips the hand-off, so nothing is added.
            if (paths != null)
                PhotoChoosingForm.AddImageFiles(paths);
        }

        #endregion

        #region Event Handlers

        private void AddFileButtonClicked(object sender, EventArgs e)
        {
            BrowseForPhotos();
        }
        #endregion

        #region render

        public void SetDarkBackgroundScheme()
        {
            foreach (Label label in pnlLoadImages.Controls.OfType<Label>())
                label.ForeColor = QuarevelConstants.ColorForeLight3;
        }

        public void SetLightBackgroundScheme()
        {
            // Gives the panel a dark back color and makes the labels transparent so they show it,
            // with light text on top.
            this.pnlLoadImages.BackColor = QuarevelConstants.ColorBackDark;
            foreach (Label label in pnlLoadImages.Controls.OfType<Label>())
            {
                label.BackColor = Color.Transparent;
                label.ForeColor = QuarevelConstants.ColorForeLight3;
            }

            // Repaints the button so it is drawn against the new panel color.
            this.buttonAddFile.Refresh();
        }
        #endregion
    }
}
