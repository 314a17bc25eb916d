/*
 * Shows a small preview of the blend on one rectangle of the input photos. CropTo copies that
 * rectangle from every input image held in the parent blender's buffer into a packed 8-bit buffer
 * through ExtractCropBuff. It then runs a second Blender, built with the parent's blending type,
 * on that buffer and shows the result in dispImage. The parent blender supplies the model image,
 * the image count and the source buffer. Closing the form only hides it, so the same instance can
 * be shown again.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using AldeFen;
using AldeFen.Processing;
using Quarevel.Misc;
using ZaltaNix;

namespace Quarevel.Forms.Blending
{
	public class CropBlendingForm : QuarevelForm
	{
		#region Attributes
		private ZaltaNix.DisplayableImageControl dispImage;
		private System.ComponentModel.Container components;

		/// <summary>
		/// Source of the input buffer, the model photo and the image count. This form reads from it
		/// and never changes it.
		/// </summary>
		private Blender parentBlender;
		PhotoImage destImage;
        private Label lblWarning;
        
		/// <summary>
		/// The blender used to do the minipreviews
		/// </summary>
		private Blender blender;

		int nbImages;
		PhotoImage modelImage;
		#endregion
		#region Properties
        /// <summary>
        /// Showing or hiding the warning label also grows or shrinks the form by the label's
        /// height, so the image area keeps its size.
        /// </summary>
        public bool ShowWarning
        {
            get { return lblWarning.Visible; }
            set
            {
                lblWarning.Visible = value;
                Height += lblWarning.Height * (value ? 1 : -1);
            }
        }
		#endregion
		#region Constructors
		
		public CropBlendingForm()
		{
			InitializeComponent();
			OverrideDpi = true;
		}
		public CropBlendingForm(Blender parentBlender) : this()
		{
			this.parentBlender     = parentBlender;
			this.modelImage        = parentBlender.InputPhoto;
			this.nbImages          = parentBlender.InputPhotos.Length;
			this.Text              = string.Format("{0} - {1}", Text, modelImage.ShortFileName);

			this.blender           = new Blender(parentBlender.BlendingType);
			this.blender.Name      = "Crop Blender";

			this.StartPosition     = FormStartPosition.Manual;
			Rectangle screenBounds = Screen.GetBounds(MainForm.Instance);
			// Puts the form's right edge 4 pixels inside the main form's client width and its top
			// at the top of that screen, shifted by the screen origin for multi-monitor setups.
			this.Location          = new Point(MainForm.Instance.ClientSize.Width - this.Width - 4 + screenBounds.X, screenBounds.Y);
		}

		#endregion

        /// <summary>
		/// Extract the cropped part of the input images as 8-bit samples
		/// and put it in a continuous buffer.
        /// </summary>
		/// <param name="cropRect">The area of the input images to extract</param>
		/// <returns>The buffer holding the cropped parts of all input images</returns>
		unsafe PBuffer ExtractCropBuff(Rectangle cropRect)
		{
            int sX   = cropRect.X;
            int sY   = cropRect.Y;
            int imageWidth   = modelImage.Width;
            int imageHeight  = modelImage.Height;
            int cropWidth    = cropRect.Width;
            int cropHeight   = cropRect.Height;
			int samples      = modelImage.SamplesPerPixel;
			int wideStride   = imageWidth * samples;
			int bDepth       = modelImage.BitsPerSample;
			// Sample offsets inside one pixel. With 3 samples, i_G is 1 and i_B is 2. With 1
			// sample, both are 0, so the same gray sample is copied three times.
			int i_G          = (samples - 1) / 2;
			int i_B          = samples - 1;
			int cropRowBytes = QuarevelLib.CalcRowStride(cropRect.Width, samples);

            int x, y, srcIndex;
			int dstIndex     = 0;
			int imageOffset  = 0;
            
			// One block per input image, written back to back in the same order as the source
			// buffer.
			PBuffer p       = MemoryManager.AllocMem((long)(cropRowBytes * cropRect.Height * nbImages));
			PBuffer bufferA = parentBlender.InputPhotosBuffer;

			for (int imageIndex = 0; imageIndex < nbImages; imageIndex++)
			{
				// Input images lie one after another in the source buffer, each taking wideStride
				// * imageHeight samples.
				imageOffset    = imageIndex * wideStride * imageHeight;
				byte *pA       = (byte *)bufferA.Address.ToPointer();
				byte *pD       = (byte *)p.Address.ToPointer();

				// Only 8-bit and 16-bit samples are copied; the output is 8-bit in both cases.
				switch (bDepth)
				{
					case 8:
					for (y = sY; y < sY + cropHeight; y++)
					{
						srcIndex    = imageOffset + y * wideStride + sX * samples;
						
						for (x = 0; x < cropWidth; x++)
						{
							pD[dstIndex]          = pA[srcIndex];					// R sample
							pD[dstIndex + i_G] = pA[srcIndex + i_G];      // G sample
							pD[dstIndex + i_B] = pA[srcIndex + i_B];      // B sample

							srcIndex            += samples;
							dstIndex            += samples;
						}
					}
					break;
				
					case 16:
						// For 16-bit data, the indices count ushort samples, not bytes.
						ushort *pAInt16 = (ushort*)pA;

						for (y = sY; y < sY + cropHeight; y++)
						{
							srcIndex    = imageOffset + y * wideStride + sX * samples;

							for (x = 0; x < cropWidth; x++)
							{
								// Keeps the high byte, so 0xABCD becomes 0xAB.
								pD[dstIndex]        = (byte)(pAInt16[srcIndex] >> 8);          // R sample
								pD[dstIndex + i_G]  = (byte)(pAInt16[srcIndex + i_G] >> 8);    // G sample
								pD[dstIndex + i_B]  = (byte)(pAInt16[srcIndex + i_B] >> 8);    // B sample

								srcIndex   += samples;
								dstIndex   += samples;
							}
						}
						break;
				}
			}
			return p;
		}

		public void CropTo(Rectangle cropRect, Hashtable props)
		{
			blender.ApplySettings(props);
			PBuffer bufferA = ExtractCropBuff(cropRect);

			// The placeholder images are built only on the first call. Later calls reuse them, so
			// they keep the size of the first crop.
			if (blender.InputPhotos == null)
			{
				PhotoImage[] inputs = new PhotoImage[nbImages];
				for (int i = 0; i < nbImages; ++i)
				{
					inputs[i] = new PhotoImage(cropRect.Width, cropRect.Height, modelImage.SamplesPerPixel, 8);
				}
				blender.InputPhotos         = inputs;
				blender.IsIntegre           = false;
				blender.LoadImagesRequired  = false;
				blender.AlignImages         = false;
			}
			blender.InputPhotosBuffer       = bufferA;
            // Loupe mode is on only for this run and is turned off straight after it.
            blender.IsLoupe                 = true;
			blender.ExecuteProcess();
			blender.IsLoupe = false;
			destImage                       = blender.OutputPhoto;
			// Copies the model image's colour profile and EXIF data so the preview is shown with
			// the same colour handling as the source.
			destImage.ProfileLen            = modelImage.ProfileLen;
			destImage.IccProfile            = modelImage.IccProfile;
			destImage.ExifBuffer            = modelImage.ExifBuffer;
			dispImage.SetPhotoImage(destImage);
		}

		#region Overridden methods
		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing (e);
			this.Visible = false;
			// Cancelling the close keeps the form and its blender alive; it is only hidden.
			e.Cancel = true;
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion
		#region Component Designer generated code
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CropBlendingForm));
            this.dispImage = new ZaltaNix.DisplayableImageControl();
            this.lblWarning = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // dispImage
            // 
            this.dispImage.CrosshairLocation = new System.Drawing.Point(0, 0);
            this.dispImage.DrawingMode = ZaltaNix.DisplayableImageControl.EDrawingMode.None;
            this.dispImage.ExposureLevel = 1F;
            this.dispImage.HighlightPoints = null;
            resources.ApplyResources(this.dispImage, "dispImage");
            this.dispImage.MaximumZoomFactor = 10F;
            this.dispImage.MinimumZoomFactor = 0.1F;
            this.dispImage.Name = "dispImage";
            this.dispImage.Photo = null;
            this.dispImage.ShowBoxes = false;
            this.dispImage.ShowCrosshairs = false;
            this.dispImage.TabStop = false;
            this.dispImage.ZoomFactor = 1F;
            // 
            // lblWarning
            // 
            resources.ApplyResources(this.lblWarning, "lblWarning");
            this.lblWarning.Name = "lblWarning";
            // 
            // CropBlendingForm
            // 
            resources.ApplyResources(this, "$this");
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.Controls.Add(this.lblWarning);
            this.Controls.Add(this.dispImage);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.Name = "CropBlendingForm";
            this.ResumeLayout(false);

		}
		#endregion
	}
}
