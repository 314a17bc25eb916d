/*
 * Shows the size, channel type and pixel depth of the photo in the associated image form. For 8-
 * or 16-bit samples it also shows exposure, aperture and ISO from the photo's EXIF buffer, and for
 * 32-bit samples the dynamic range. The panel follows the main window's active MDI child and
 * refreshes each time it becomes visible. Closing only hides it, so the same instance is reused.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using ZaltaNix;
using AldeFen;
using Quarevel.Misc;

namespace Quarevel.Forms.Utils
{
	public partial class ImageInfoForm : ImageAssociableForm
	{

		private string originaltext;

		public ImageInfoForm(DisplayableImageForm parent)
			: base(parent)
		{
			InitializeComponent();

			// The designer title is kept as a format string because SetTitle overwrites Text and
			// fills {0} with the file name, or "-" when there is no photo.
			this.originaltext = this.Text;

			this.SetInfo();

			// Each change of the active MDI child retargets the panel to the currently displayed
			// image.
			MainForm.Instance.MdiChildActivate += new EventHandler(ActiveFormChanged);
		}

		private void SetTitle()
		{
			if (associatedForm != null && associatedForm.Photo != null)
			{
				this.Text = String.Format(originaltext, associatedForm.Photo.ShortFileName);
			}
			else
			{
				this.Text = string.Format(originaltext, "-");
			}
		}

		private void SetInfo()
		{
			if (associatedForm != null && associatedForm.Photo != null)
			{
				this.SetTitle();

				PhotoImage photo = associatedForm.Photo;

				this.lblWidth.Text = photo.Width.ToString();
				this.lblHeight.Text = photo.Height.ToString();
				this.lblChannels.Text = (photo.SamplesPerPixel > 1) ? "RGB" : "Grayscale";
				this.lblPixelDepth.Text = photo.PixelDepth.ToString();
				this.lblExposure.Text = "-";
				this.lblAperture.Text = "-";
				this.lblIso.Text = "-";
				this.lblDR.Text = "-";
				this.lblDR.Enabled = false;

				if (photo.BitsPerSample == 8 || photo.BitsPerSample == 16)
				{
					int[] exifInfo = photo.ExifBuffer;
					if (exifInfo != null)
					{
						int exp1 = exifInfo[0];
						int exp2 = exifInfo[1];
						int ap1 = exifInfo[2];
						int ap2 = exifInfo[3];
						int ap3 = exifInfo[5];
						float num = 0;
						string str = null;

						// Exposure is stored as two integers: 1 and 250 give "1/250 sec.", 5 and 2
						// give "2.50 sec.", and 4 and 2 give "2 sec.". If either is 0 or less, str
						// stays null and the label loses its "-".
						if (exp1 > 0 && exp2 > 0)
						{
							if (exp1 < exp2)
							{
								num = (float)exp2 / (float)exp1;
								str = String.Format("1/{0:F0} sec.", num);
							}
							else
							{
								num = (float)exp1 / (float)exp2;
								if ((num - (int)num) > 0)
								{
									str = String.Format("{0:F2} sec.", num);
								}
								else
								{
									str = String.Format("{0:F0} sec.", num);
								}
							}
						}
						this.lblExposure.Text = str;

						// Aperture is also a fraction: 28 and 10 give "f/2.8", and 8 and 1 give
						// "f/8".
						if (ap1 > 0 && ap2 > 0)
						{
							num = (float)ap1 / (float)ap2;
							if ((num - (int)num) > 0)
							{
								str = String.Format("f/{0:F1}", num);
							}
							else
							{
								str = String.Format("f/{0:F0}", num);
							}
							this.lblAperture.Text = str;
						}

						if (ap3 > 0)
						{
							this.lblIso.Text = exifInfo[5].ToString();
						}
					}
				}
				else if (photo.BitsPerSample == 32)
				{
					// Dynamic range is shown, and its label enabled, only when both the minimum
					// pixel value and the range are positive.
					if (photo.PixelMin > 0 && photo.DynamicRange > 0)
					{
						this.lblDR.Text = String.Format("{0:F0} : 1", photo.DynamicRange);
						this.lblDR.Enabled = true;
					}
				}

			}
		}

		#region Event Handlers

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);

			if (this.Visible)
			{
				this.SetInfo();
			}
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);

			// Cancelling keeps the instance and its MDI subscription alive for the next Show; the
			// form is only hidden.
			e.Cancel = true;

			this.Visible = false;
		}

		#endregion Event Handlers

		private void ActiveFormChanged(object sender, EventArgs e)
		{
			DisplayableImageForm displayedImage = MainForm.Instance.CurrentDisplayedImage;
			if (displayedImage != null)
			{
				associatedForm = displayedImage;
				SetInfo();
			}
		}
	}
}
