/*
 * Shows a list of PhotoImage items next to a preview of the selected one, under a title label that
 * the Text property reads and writes. Selection changes made in the list update the stored index,
 * redraw the preview and raise SelectionChanged through SelectedImageIndexChanged. Filling the
 * list through Images detaches that handler and sets inUpdateList, so rebuilding the list raises
 * no events.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Quarevel.Misc;
using AldeFen;

namespace ZaltaNix
{
	public class ImageListBox : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.PictureBox imgPreview;
		private System.Windows.Forms.ListBox lbxImages;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// True while Images rebuilds the list; SelectedImageIndexChanged ignores changes during
		/// that time.
		/// </summary>
		private bool inUpdateList = false;
        private int imgIdx = -1;
        private PhotoImage[] images;
        private RoundedPanel pnlTitle;
        private Label lblTitle;

        public override string Text
        {
            get
            {
                return lblTitle.Text;
            }
            set
            {
                lblTitle.Text = value;
            }
        }

        public PhotoImage[] Images
        {
            get
            {
                return images;
            }

            set
            {
                UnRegisterSelectedIndexChanged();

                inUpdateList = true;

                images = value;
                this.lbxImages.Items.Clear();

                // images must not be null, or this foreach throws a NullReferenceException.
                foreach (PhotoImage image in images)
                {
                    this.lbxImages.Items.Add(image);
                }

                inUpdateList = false;
                // Removing and re-adding the handler with new delegate instances works because
                // delegates with the same target and method compare equal, so exactly one
                // subscription remains.
                RegisterSelectedIndexChanged();
            }
        }
        
        public int SelectedImageIndex
		{
			get { return imgIdx; }
			set 
			{ 
                // Values outside -1 to count minus 1 make the ListBox throw
                // ArgumentOutOfRangeException after imgIdx has already been set.
                if (value != imgIdx)
                {
				    imgIdx = value;
                }

				// Setting the list's index raises SelectedIndexChanged, which refreshes the
				// preview and fires SelectionChanged. imgIdx is also updated when the user picks an
				// item in the list.
				this.lbxImages.SelectedIndex = value; 
			}
		}

        public PhotoImage SelectedImage
		{
			get 
            { 
                // Throws ArgumentOutOfRangeException when nothing is selected, because
                // SelectedIndex is then -1.
                return (PhotoImage) lbxImages.Items[lbxImages.SelectedIndex];
            }
			set 
            { 
                PhotoImage PhotoImage;
                // With the handler detached, selecting here neither updates imgIdx nor raises
                // SelectionChanged; the preview is refreshed directly below. An image not matched
                // by == leaves the selection as it was.
                UnRegisterSelectedIndexChanged();
                for (int i = 0; i < images.Length; i++)
                {
                    PhotoImage = images[i];

                    if (PhotoImage == (PhotoImage) value)
                    {
                        lbxImages.SelectedIndex = i;
                        break;
                    }
                }
                RefreshPreviewImage();
                RegisterSelectedIndexChanged();
            }
        }

		public ImageListBox()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
            this.lbxImages.SelectedIndexChanged += new EventHandler(this.SelectedImageIndexChanged);

            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            this.BackColor = System.Drawing.Color.Transparent;
        }

        private void RegisterSelectedIndexChanged()
        {
            this.lbxImages.SelectedIndexChanged += new EventHandler(this.SelectedImageIndexChanged);
        }

        private void UnRegisterSelectedIndexChanged()
        {
            this.lbxImages.SelectedIndexChanged -= new EventHandler(this.SelectedImageIndexChanged);
        }

		public ImageListBox(PhotoImage[] images, int idx) : this()
		{
			// The Images setter fills the list, then idx is selected.
			this.Images = images;
			this.SelectedImageIndex = idx;
		}

		/// <summary>
		/// Selects index 0, so an empty array makes the ListBox throw ArgumentOutOfRangeException.
		/// </summary>
		public ImageListBox(PhotoImage[] images) : this(images, 0)
		{
		}

        public event EventHandler SelectionChanged;

        private void FireSelectionChanged()
        {
            if (SelectionChanged != null)
            {
                SelectionChanged(this, new EventArgs());
            }
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.imgPreview = new System.Windows.Forms.PictureBox();
            this.lbxImages = new System.Windows.Forms.ListBox();
            this.pnlTitle = new ZaltaNix.RoundedPanel();
            this.lblTitle = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.imgPreview)).BeginInit();
            this.pnlTitle.SuspendLayout();
            this.SuspendLayout();
            // 
            // imgPreview
            // 
            this.imgPreview.Location = new System.Drawing.Point(8, 24);
            this.imgPreview.Name = "imgPreview";
            this.imgPreview.Size = new System.Drawing.Size(80, 56);
            this.imgPreview.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.imgPreview.TabIndex = 0;
            this.imgPreview.TabStop = false;
            // 
            // lbxImages
            // 
            this.lbxImages.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lbxImages.Location = new System.Drawing.Point(96, 7);
            this.lbxImages.Name = "lbxImages";
            this.lbxImages.Size = new System.Drawing.Size(128, 80);
            this.lbxImages.TabIndex = 1;
            // 
            // pnlTitle
            // 
            this.pnlTitle.BackColor = System.Drawing.Color.Transparent;
            this.pnlTitle.Controls.Add(this.lblTitle);
            this.pnlTitle.ControlType = Quarevel.Misc.ECustomControlType.CustomActive;
            this.pnlTitle.Location = new System.Drawing.Point(8, 7);
            this.pnlTitle.Name = "pnlTitle";
            this.pnlTitle.Size = new System.Drawing.Size(82, 16);
            this.pnlTitle.TabIndex = 2;
            // 
            // lblTitle
            // 
            this.lblTitle.BackColor = System.Drawing.Color.Transparent;
            this.lblTitle.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.lblTitle.Location = new System.Drawing.Point(0, 0);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(82, 23);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // ImageListBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.pnlTitle);
            this.Controls.Add(this.lbxImages);
            this.Controls.Add(this.imgPreview);
            this.Name = "ImageListBox";
            this.Size = new System.Drawing.Size(230, 96);
            ((System.ComponentModel.ISupportInitialize)(this.imgPreview)).EndInit();
            this.pnlTitle.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

        private void RefreshPreviewImage()
        {
            if (this.lbxImages.SelectedIndex >= 0)
            {
                // Items that are not PhotoImage leave the current preview unchanged.
                PhotoImage image = this.lbxImages.Items[this.lbxImages.SelectedIndex] as PhotoImage;
                if (image != null)
                {
                    imgPreview.Image = image.GetAsBitmap(true);
                }
            }
        }

        private void SelectedImageIndexChanged(object sender, System.EventArgs e)
        {
            // A cleared selection (-1) is ignored, so imgIdx and the preview keep their last
            // values.
            if (inUpdateList == false && this.lbxImages.SelectedIndex >= 0)
            {
                imgIdx = this.lbxImages.SelectedIndex;
                RefreshPreviewImage();
                FireSelectionChanged();
            }
        }
	}
}
