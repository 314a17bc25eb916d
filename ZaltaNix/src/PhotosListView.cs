/*
 * Shows a set of photos as data grid rows with a thumbnail, file name, EXIF exposure summary and
 * an EV value, lets the user uncheck photos, and returns the checked ones. LoadPhotos drives
 * everything: it loads the files through ImageLoader, classifies the set, lays out the control,
 * fills a DataTable, guesses EVs from thumbnail medians and presets the spacing combo box. When
 * exposure data is not usable, the bottom panel appears and the user can change EVs by spacing or
 * by editing cells, which ApplyEVChange writes into each photo's ExifBuffer. The Order column
 * links rows to exposure positions and is read by SpacingSelectedIndexChanged and SelectedPhotos,
 * so LoadPhotos must run before them.
 */
namespace ZaltaNix
{
	using System;
	using System.Windows.Forms;
	using System.Drawing;
	using System.Data;
	using System.Resources;
	using System.ComponentModel;
	using System.Diagnostics;
	using Quarevel;
	using AldeFen;
	using Quarevel.Misc;
	using Quarevel.Utils;
	using ZaltaNix;
	using AldeFen.Processing;

	/// <summary>
	/// Holds an EV value whose display is snapped to thirds and halves of a stop with a sign, while
	/// GetValue returns the unrounded number.
	/// </summary>
	internal struct EVField
	{
		float value;

		/// <summary>
		/// Rounds the magnitude's fractional part and restores the sign, e.g. -1.35 gives ev 1,
		/// fraction 0.35, magnitude 1.333, negated to "-1.33"; 1.7 gives "+1.67".
		/// </summary>
		public override string ToString()
		{
			int n = (int)value;
			float ev = (float)n;
			float fraction = value - ev;

			if(fraction < 0.0)
				fraction = -fraction;

			float newEv = value;

			// Values within 0.001 of a whole number skip rounding and print as they are.
			if(Math.Abs(fraction) > 0.001f)
			{
				if(newEv < 0)
					newEv = -newEv;

				if(ev < 0)
					ev = -ev;

				// Fractions below 1/6 drop to the whole number, below 0.4 go to a third, below 0.6
				// to a half, below 5/6 to two thirds, else up to the next whole stop.
				if(fraction>0.0 && fraction<0.166666667)
					newEv = ev;
				else if(fraction < 0.4f)
					newEv = ev + 0.333333333f;
				else if(fraction < 0.6f)
					newEv = ev + 0.5f;
				else if(fraction < 0.8333333f)
					newEv = ev + 0.6666667f;
				else
					newEv = ev + 1.0f;

				// Here ev already holds the magnitude, so for negative input value - ev is
				// negative and the sign goes back on; e.g. -0.5 ends as -0.5.
				if(value - ev < 0)
					newEv = -newEv;
			}

			// Only results above 0.001 get a plus sign, so zero prints as "0.00".
			if(newEv > 0.001f)
				return "+" + newEv.ToString("0.00");
			else
				return newEv.ToString("0.00");
		}

		public EVField(float evValue)
		{
			value = evValue;
		}

		public float GetValue()
		{
			return value;
		}
	}

	public class PhotosListView : System.Windows.Forms.UserControl
	{
		private DataSet ds;
		private DataTable dt;

		private DataColumn colCheckBox;
		private DataColumn colImage;
		private DataColumn colFileName;
		private DataColumn colReadFromExif;
		private DataColumn colEV;
		private DataColumn colOrder;

		private DataGridPreviewImageColumn styleImage;

		private AldeFen.PhotoImage[] photos;
		/// <summary>
		/// Result of ImageLoader.ExifMissing; EI_OK keeps the EV column read-only and ApplyEVChange
		/// idle, any other value shows the bottom panel and makes EVs editable.
		/// </summary>
		private EExposureInfo exposureInvalidType;
		private bool isThumbnail;
		/// <summary>
		/// Set while LoadPhotos presets the spacing combo box so SpacingSelectedIndexChanged does
		/// not overwrite the guessed EVs.
		/// </summary>
		private bool isInitForm;
		private bool evPanelVisible;

		private ImageLoader loader;
		private string initInfoLabelText;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.DataGrid dgrImages;
		private System.Windows.Forms.Panel panelBottom;
		private ZaltaNix.KComboBox cbxSpacing;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label lblNoDetection;
		private System.Windows.Forms.Label lblSpecifyEV;
		private System.Windows.Forms.Label lblChangeManual;
		private System.Windows.Forms.Label lblOr;
		private System.Windows.Forms.Label lblRemovePhoto;

		public PhotoImage[] AllLoadedPhotos
		{
			get {return photos;}
		}

		// Need to set initial height because the default out of the Resources is changed afterwards
		int initListHeight = -1; 

		public PhotosListView()
		{
			InitializeComponent();

			initInfoLabelText = lblRemovePhoto.Text;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// Puts the hint label 8 pixels above the bottom edge and lets the grid fill the space
			// above it, with 8 more pixels of gap.
			lblRemovePhoto.Top = this.Height - lblRemovePhoto.Height - 8;
			dgrImages.Size = new Size(Width, lblRemovePhoto.Top - 8);

			// Recorded only once, so each later LoadPhotos call can restore the grid to this
			// height before shrinking it again.
			if (initListHeight < 0)
				initListHeight = dgrImages.Height;
		}

		public ESourceChooserFormCase LoadPhotos(string[] fileNames)
		{
			ESourceChooserFormCase retCase = 0;

			// A new loader is made on each call, and photos and exposureInvalidType come from it.
			loader = new ImageLoader();
	
			loader.UseGlobalBuffer = RegistryAccess.UseMemoryManager;			
			loader.LoadInputPhotos(fileNames);			
			loader.isThumbnail = true;
			loader.CheckIntegrity();

			bool isSingleImage = fileNames.Length <= 1;

			photos = loader.OutputPhotos;
			exposureInvalidType = loader.ExifMissing(); 

			isThumbnail = true;
						
			// No photos gives STATE_INVALID_DATA; one file gives STATE_SINGLE_FILE_FLOAT for 32
			// bits per sample or STATE_SINGLE_FILE; several files give STATE_ALL_OK only when EXIF
			// exposure is EI_OK, else STATE_EXIF_MISSING.
			retCase = (photos == null || photos.Length == 0) ? 
						ESourceChooserFormCase.STATE_INVALID_DATA :
						(isSingleImage ? (photos[0].BitsPerSample == 32 ? 
												ESourceChooserFormCase.STATE_SINGLE_FILE_FLOAT : 
													ESourceChooserFormCase.STATE_SINGLE_FILE) :
												(exposureInvalidType == EExposureInfo.EI_OK ? 
													ESourceChooserFormCase.STATE_ALL_OK : 
														ESourceChooserFormCase.STATE_EXIF_MISSING));

			// Undoes the shrinking a previous load may have done, so the adjustments below start
			// from the same height.
			if (dgrImages.Height != initListHeight)
				dgrImages.Height = initListHeight;

			if (exposureInvalidType != EExposureInfo.EI_OK	)
			{
				SetInvalidDataMessage();
				// Makes room for the bottom panel by moving the grid bottom and the hint label up
				// by the panel's height.
				dgrImages.Height -= panelBottom.Height;
				lblRemovePhoto.Top -= panelBottom.Height;
				panelBottom.Visible = true;
			}

			if (isSingleImage)
			{
				panelBottom.Visible = lblRemovePhoto.Visible = false;
				// One photo needs a single short row: the grid drops to a fifth of its height plus
				// 20 and the control ends at the grid.
				dgrImages.Height = dgrImages.Height / 5 + 20;
				Height = dgrImages.Bottom;
			}
			else
				Height = panelBottom.Bottom;

			// Each load builds a fresh DataSet, so rows and column objects from a previous call
			// are not reused.
			ds = new DataSet();
			dt = ds.Tables.Add();	
			colCheckBox = dt.Columns.Add("Checkbox", typeof(System.Boolean));
			colImage = dt.Columns.Add("Image", typeof(System.Drawing.Bitmap));
			colFileName = dt.Columns.Add("FileName", typeof(System.String));
			colReadFromExif = dt.Columns.Add(LocalText.TextLabelReadFromExif, typeof(System.String));
			colEV = dt.Columns.Add("EV", typeof(EVField));
			colOrder = dt.Columns.Add("Order", typeof(System.Int32));
			
			int imageColumnWidth = 0;
			int [] medians = new int[photos.Length];

			for (int i = 0; i < photos.Length; i++)
			 {
	
				PhotoImage photo = photos[i];	
				DataRow row = dt.NewRow();

				// Width follows each photo's orientation, so after the loop it reflects the last
				// photo.
				imageColumnWidth = (photo.IsHorizontal) ? 120 : 90;
				imageColumnWidth += (isSingleImage) ? 20 : 0;

				bool hasThumbnail = false;

				// Prefers the embedded thumbnail, scaled to fit inside 120 by 90.
				if (isThumbnail)
				{
					PhotoImage thImg = photo.GetThumbnailImage();

					if (thImg != null && thImg.HasBuffer)
					{
						Size preview = thImg.GetPreviewSize(120, 90);

						thImg.Resize(preview);					

						row[colImage] = thImg.GetAsBitmap();

						hasThumbnail = true;
					}
				}

				if (!hasThumbnail)
				{
					// A non-raw photo without a buffer is loaded only for the preview and released
					// again; a raw photo without a thumbnail gets no image, so its median stays 0.
					bool hadNoBuffer = !photo.HasBuffer;

					if (!photo.IsRaw)
					{
						if (hadNoBuffer)
							photo.LoadBuffer();

						row[colImage] = photo.GetPreview(120, 90);

						if (hadNoBuffer)
							photo.RemoveBuffer();
					}
				}				

				// The median of the first three samples per pixel feeds the EV guess below.
				if (row[colImage] is System.Drawing.Bitmap)
					medians[i] = GetBitmapMedian((System.Drawing.Bitmap)row[colImage], 3, photo.BitsPerSample);

				row[colCheckBox] = true;
				row[colFileName] = "  " + FileUtils.GetFileOnly(photo.FileName);
				row[colReadFromExif] = GetExposureInfo(photo);
				row[colEV] = new EVField(0.0f);

				dt.Rows.Add(row);
			}
		
			float [] evs = new float[photos.Length];

			// Fills evs from the medians; the loop below then reads medians[i] as the row index
			// that receives the i-th EV, with i as its Order.
			InteropWrapper.GuessEV(true, photos.Length, 0, medians, evs);

			for (int i = 0; i < photos.Length; i++)
			{
				int index = medians[i];
				dt.Rows[index][colEV] = new EVField(evs[i]);
				dt.Rows[index][colOrder] = i;
			}
 
			// Determine auto-spacing
			float evAvg = 0;
			float evPrev = evs[0];
			float evDiff = 0;
			float evDiffInt = 0;
			float evDiffFraction = 0;
			int spacingIntComponent = 0;
			int spacingFractionComponent = 0;

			// Averages the absolute differences between consecutive guessed EVs, e.g. 2, 0, -2
			// averages 2.
			for (int i = 1; i < photos.Length; i++)
			{
				evDiff = evs[i] - evPrev;
				if (evDiff < 0)
					evDiff = -evDiff;

				evPrev = evs[i];

				evAvg += evDiff;
			}

			evAvg = evAvg / (photos.Length - 1);

			spacingIntComponent = (int)evAvg;
			evDiffFraction = evAvg - spacingIntComponent;
			evDiffInt = evDiffFraction;
			if (evDiffInt < 0.2)
				spacingFractionComponent = 0;
			else if (evDiffInt < 0.4)
				spacingFractionComponent = 1;
			else if (evDiffInt < 0.6)
				spacingFractionComponent = 2;
			else if (evDiffInt < 0.8)
				spacingFractionComponent = 3;
			else
				spacingFractionComponent = 4;

			// Maps the average to a combo index with four entries per whole stop: 2.0 gives 2*4-1
			// = 7 ("2"), 1.5 gives 3+2 = 5 ("1 1/2"); the result is clamped to the item range.
			if (spacingIntComponent > 0)
				spacingIntComponent = spacingIntComponent * 4 - 1;

			spacingIntComponent += spacingFractionComponent;

			if (spacingIntComponent < 0)
				spacingIntComponent = 0;
			if (spacingIntComponent > this.cbxSpacing.Items.Count - 1)
				spacingIntComponent = this.cbxSpacing.Items.Count - 1;

			// The flag keeps the index change from recomputing EVs from the spacing.
			isInitForm = true;
			this.cbxSpacing.SelectedIndex = spacingIntComponent;
			isInitForm = false;																																																																																																								

			DataViewManager dvm = new DataViewManager(ds);
			// Rows are shown in Order, so the grid lists photos by guessed exposure, not by load
			// order.
			dvm.DataViewSettings[dt].Sort = colOrder.ColumnName; 

 			DataView dv = dvm.CreateDataView(dt);
			dv.AllowDelete = false;
			dv.AllowNew = false;

			dgrImages.DataSource = dv;

			// Create table style
			DataGridTableStyle tblStyle = new DataGridTableStyle();
			tblStyle.MappingName = dt.TableName;
			tblStyle.HeaderForeColor = QuarevelConstants.ColorForeDark;
			tblStyle.ForeColor = QuarevelConstants.ColorForeDark;

			// Checkbox column style
			DataGridBoolColumn boolColumn = new DataGridBoolColumn();
			boolColumn.AllowNull = false;		
			boolColumn.MappingName = colCheckBox.ColumnName;
			boolColumn.Width = isSingleImage ? 0 : 64;
			tblStyle.GridColumnStyles.Add(boolColumn);

			// Photo image column style
			styleImage = new DataGridPreviewImageColumn();
			styleImage.MappingName = colImage.ColumnName;
			styleImage.Width = imageColumnWidth;
			tblStyle.GridColumnStyles.Add(styleImage); 	
		
			// Filename column style
			DataGridTextBoxColumn tbStyleFile = new DataGridTextBoxColumn();
			tbStyleFile.ReadOnly = true;		
			tbStyleFile.MappingName = colFileName.ColumnName;
			tblStyle.GridColumnStyles.Add(tbStyleFile);

			// Exposure info column style
			DataGridTextBoxColumn tbStyleExif = null;
			tbStyleExif = new DataGridTextBoxColumn();
			tbStyleExif.ReadOnly = true;		
			tbStyleExif.MappingName = colReadFromExif.ColumnName;
			tbStyleExif.HeaderText = colReadFromExif.ColumnName;
			tbStyleExif.Width = 133;
			tblStyle.GridColumnStyles.Add(tbStyleExif);

			// EV value column style
			DataGridTextBoxColumn tbStyleEV = null;
			tbStyleEV = new DataGridTextBoxColumn();
			// Only editable when exposure data is not EI_OK, the case where the user must supply
			// EVs.
			tbStyleEV.ReadOnly = exposureInvalidType == EExposureInfo.EI_OK;
			tbStyleEV.MappingName = colEV.ColumnName;
			tbStyleEV.Width = exposureInvalidType == EExposureInfo.EI_OK_BUT_EXIF_MISSING ? 78 : 98;
			tbStyleEV.Alignment = HorizontalAlignment.Center;
			tbStyleEV.HeaderText = colEV.ColumnName;
			tblStyle.GridColumnStyles.Add(tbStyleEV);

			// Order column style
			DataGridTextBoxColumn tbStyleOrder = new DataGridTextBoxColumn();		
			tbStyleOrder.Width = 0;
			tbStyleOrder.MappingName = colOrder.ColumnName;
			tblStyle.GridColumnStyles.Add(tbStyleOrder);		

			while (dgrImages.TableStyles.Count > 0)
				dgrImages.TableStyles.RemoveAt(0);

			dgrImages.TableStyles.Add(tblStyle);
			// Mono's check box column starts out as if row 0 were being edited, with no state, and would
			// write that row back unchecked; aborting that edit keeps the row's value.
			dgrImages.EndEdit(boolColumn, 0, true);

			// Set file name column width to fill the remaining width
			tbStyleFile.Width = dgrImages.Width - imageColumnWidth - 16 - tbStyleEV.Width -
								tblStyle.GridColumnStyles.Count - tbStyleExif.Width - 
								boolColumn.Width; 

			tbStyleFile.DataGridTableStyle.PreferredRowHeight  = 100;

			// Hide order column
			tblStyle.GridColumnStyles[colOrder.ColumnName].Width = 0;

			tblStyle.RowHeadersVisible = false;
			tblStyle.ColumnHeadersVisible = true;
			tblStyle.AllowSorting = false;
			
			// Converts text typed into an EV cell into an EVField before it is stored.
			dt.ColumnChanging += new DataColumnChangeEventHandler(ColumnChanging);

			// Must assign the events after the datasource is assigned			
			dgrImages.CurrentCellChanged += 
				new System.EventHandler(this.dgrImages_CurrentCellChanged);

			dgrImages.AllowSorting = false;
			dgrImages.ColumnHeadersVisible = true;
			dgrImages.BackgroundColor = dgrImages.BackColor;
			((DataView)dgrImages.DataSource).Sort = colOrder.ColumnName;

			return retCase;
		}

		private void dgrImages_CurrentCellChanged(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Copies the locked pixel rows into a MemoryManager buffer and returns the single median
		/// InteropPM.ImageMedian computes with spp samples per pixel at 8 bits.
		/// </summary>
		private static int GetBitmapMedian(System.Drawing.Bitmap image, int spp, int bps)
		{
			int dimCount = 1;
			int[] med = new int[dimCount];
				
			// Lock the image for faster pixel access
			System.Drawing.Imaging.BitmapData bmData = image.LockBits(
				new System.Drawing.Rectangle(new Point(0, 0), image.Size), 
					System.Drawing.Imaging.ImageLockMode.ReadOnly, 
						image.PixelFormat);
			
			// The copy covers Stride times Height bytes, so row padding is included and the stride
			// is passed along to skip it.
			using(PBuffer buf = MemoryManager.AllocMem(bmData.Stride * bmData.Height, true))
			{
				MiscUtils.memcpy(buf.Address, bmData.Scan0, new System.UIntPtr((ulong)buf.Length));
				InteropPM.ImageMedian(dimCount, image.Width, image.Height, bmData.Stride, spp, 8, buf, med);	
			}

			// Unlock image bits
			image.UnlockBits(bmData);

			return med[0];
		}

		/// <summary>
		/// Writes the grid EVs back as EXIF data; with EI_OK the photos keep their own values.
		/// </summary>
		public void ApplyEVChange()
		{
			if (exposureInvalidType == EExposureInfo.EI_OK)
				return;

			for (int i = 0; i < photos.Length; i++)
			{
				PhotoImage p = photos[i];
					
				if (p.ExifBuffer == null)
					p.ExifBuffer = new int[60];

				// Zeroes the shutter numerator and denominator and stores the EV in thousandths,
				// e.g. -1.333 becomes -1333; row i holds photos[i] because rows are added in load
				// order.
				p.ExifBuffer[0] = p.ExifBuffer[1] = 0;
				float newEV = ((EVField)dt.Rows[i][colEV]).GetValue();
				p.ExifBuffer[4] = (int)(newEV * 1000);
			}				
		}

		/// <summary>
		/// Returns the checked photos, ordered by Order only when exposure data is not EI_OK, else
		/// in load order.
		/// </summary>
		public System.Collections.Generic.List<PhotoImage> SelectedPhotos
		{
			get
			{				
				// With invalid exposure data, photos are listed by each row's Order value, the
				// place of row i's photo. Row i stays the row of photos[i].
				PhotoImage[] newPhotos = photos;
				DataRow[] rows = new DataRow[photos.Length];
				for (int i = 0; i < photos.Length; i++)
					rows[i] = dt.Rows[i];
				if (exposureInvalidType != EExposureInfo.EI_OK)
				{
					newPhotos = new PhotoImage[photos.Length];

					for (int i = 0; i < photos.Length; i++)
					{
						int index = (int)dt.Rows[i][colOrder];
						newPhotos[index] = photos[i];
						rows[index] = dt.Rows[i];
					}
				}

				System.Collections.Generic.List<PhotoImage> list = new System.Collections.Generic.List<PhotoImage>();

				for (int i = 0; i < photos.Length; i++)
				{
					if ((bool)rows[i][colCheckBox])
						list.Add(newPhotos[i]);
				}

				return list;
			}
		}

		/// <summary>
		/// Builds "shutter unit - f/aperture - focal" from ExifBuffer slots 0-1 (shutter fraction),
		/// 2-3 (f-number fraction) and 5 (focal length); missing parts stay empty but the
		/// separators remain.
		/// </summary>
		private string GetExposureInfo(PhotoImage photo)
		{
			string shutterSpeed = "";
			string aperture = "";
			string focalLength = "";
			float floatValue;
			int[] exifBuf = photo.ExifBuffer;

			if ((exifBuf[1] > 0) &&
				(exifBuf[0] > 0))
			{
				int num = exifBuf[0];
				int den = exifBuf[1];

				// Exposures under a second show as a reciprocal, e.g. 1/250 gives "1/250"; longer
				// ones as a number, e.g. 25/10 gives 2.5.
				if (num < den)
				{
					float shutter = (float)den / (float)num;
					shutterSpeed = string.Format("1/{0}", shutter.ToString("0"));
				}
				else
				{
					float shutter = (float)num / (float)den;
					floatValue = shutter - (float)Math.Floor(shutter);

					if (floatValue > 0.0f)
					{
						shutterSpeed = shutter.ToString("0.00");

						// Drops a trailing zero, so 2.5 prints "2.5" rather than "2.50", while
						// 2.25 keeps two places.
						if (shutterSpeed.Substring(shutterSpeed.Length - 1) == "0")
							shutterSpeed = shutter.ToString("0.0");
					}
					else
						shutterSpeed = shutter.ToString("0");
				}
			}

			if ((exifBuf[2] > 0) &&
				(exifBuf[3] > 0))
			{
				float fNumber = (float)exifBuf[2] / (float)exifBuf[3];
				floatValue = fNumber - (float)Math.Floor(fNumber);

				// F-numbers with a clear fraction keep one decimal (56/10 gives "5.6"); near-whole
				// ones print whole (80/10 gives "8").
				if ((floatValue > 0.1) && (floatValue < 0.9))
					aperture = fNumber.ToString("0.0");
				else
				{
					aperture = fNumber.ToString("0");
				}

			}
	
			if (exifBuf[5] > 0)
				focalLength = ((int)exifBuf[5]).ToString();

			return string.Format("{0} {1} - f/{2} - {3}", shutterSpeed, LocalText.TextEntryEVFormMissingMetadataAbreviationOfSecond, aperture, focalLength);
		}

		/// <summary>
		/// If the text does not parse as a float, the exception is only logged and the proposed
		/// value stays as typed.
		/// </summary>
		private void ColumnChanging(object sender, DataColumnChangeEventArgs e)
		{
			if (e.Column.ColumnName == colEV.ColumnName)
			{
				try
				{
					float pro = float.Parse(e.ProposedValue.ToString());
					e.ProposedValue = new EVField(pro);
				}
				catch(Exception ex)
				{
					System.Diagnostics.Debug.WriteLine(ex.Message);
				}
			}
		}

		/// <summary>
		/// For missing EXIF it shows fixed texts; otherwise it fills the {0} in lblNoDetection with
		/// the size of the largest group of photos sharing shutter, aperture and focal length.
		/// </summary>
		private void SetInvalidDataMessage()
		{
			if (exposureInvalidType == EExposureInfo.EI_NOT_OK_EXIF_MISSING)
			{
				lblNoDetection.Text = LocalText.TextEntryEVFormMissingMetadata;
				label2.Text = LocalText.TextEntryEVFormMissingMetadataEstimationInfo;
			}
			else
			{
				int maxMatch = 0;

				for (int i=0; i < photos.Length; i++)
				{
					int match = 1;
					int[] exifi = photos[i].ExifBuffer;
			
					for (int j = i + 1; j < photos.Length; j++)
					{
						int[] exifj = photos[j].ExifBuffer;

						// Each photo counts itself plus every later photo with equal slots 0, 1,
						// 2, 3 and 5; the EV slot 4 is not compared.
						if (exifi[0] == exifj[0] &&
							exifi[1] == exifj[1] &&
							exifi[2] == exifj[2] &&
							exifi[3] == exifj[3] &&
							exifi[5] == exifj[5])			
						{
							match++;
						}
					}

					maxMatch = Math.Max(maxMatch, match);
				}

				string sameExposureNumber = "";

				// Counts up to 9 use the colon-separated number words indexed by the count; larger
				// counts use digits.
				if (maxMatch > 9)
					sameExposureNumber = maxMatch.ToString();
				else
					sameExposureNumber = LocalText.TextNumberWords.Split(":".ToCharArray())[maxMatch];

				lblNoDetection.Text = string.Format(lblNoDetection.Text, sameExposureNumber);
			}			
		}

		/// <summary>
		/// Spreads EVs evenly from +space*(n/2) downward and gives each row the EV at its Order
		/// position, e.g. 3 photos at spacing 2 get 2, 0 and -2.
		/// </summary>
		private void SpacingSelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (isInitForm)
				return;

			float space;	
			space = MiscUtils.DetermineValueEV(this.cbxSpacing.Items[this.cbxSpacing.SelectedIndex].ToString()); 

			// Integer division centres the sequence for odd counts; 4 photos at spacing 1 get 2,
			// 1, 0 and -1.
			float evFirstFromMiddle = space * (photos.Length / 2);
			float ev = evFirstFromMiddle;
			float[] evs = new float[photos.Length];

			for (int i = 0; i < photos.Length; i++)
			{
				evs[i] = ev;
				ev -= space;
			}

			for (int i = 0; i < photos.Length; i++)
			{
				dt.Rows[i][colEV] = new EVField(evs[(int)dt.Rows[i][colOrder]]);				
			}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The spacing items run in thirds and halves from 1/3 to 4, four per whole stop after the
		/// first, which the index mapping in LoadPhotos depends on.
		/// </summary>
		private void InitializeComponent()
		{
			this.dgrImages = new System.Windows.Forms.DataGrid();
			this.panelBottom = new System.Windows.Forms.Panel();
			this.cbxSpacing = new ZaltaNix.KComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.lblNoDetection = new System.Windows.Forms.Label();
			this.lblSpecifyEV = new System.Windows.Forms.Label();
			this.lblChangeManual = new System.Windows.Forms.Label();
			this.lblOr = new System.Windows.Forms.Label();
			this.lblRemovePhoto = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.dgrImages)).BeginInit();
			this.panelBottom.SuspendLayout();
			this.SuspendLayout();
			// 
			// dgrImages
			// 
			this.dgrImages.AllowNavigation = false;
			this.dgrImages.BackgroundColor = System.Drawing.Color.FromArgb(((byte)(236)), ((byte)(236)), ((byte)(236)));
			this.dgrImages.CaptionVisible = false;
			this.dgrImages.ColumnHeadersVisible = false;
			this.dgrImages.DataMember = "";
			this.dgrImages.Font = new System.Drawing.Font("Tahoma", 9F);
			this.dgrImages.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dgrImages.Location = new System.Drawing.Point(0, 0);
			this.dgrImages.Name = "dgrImages";
			this.dgrImages.Size = new System.Drawing.Size(532, 318);
			this.dgrImages.TabIndex = 1;
			// 
			// panelBottom
			// 
			this.panelBottom.BackColor = System.Drawing.Color.FromArgb(((byte)(236)), ((byte)(236)), ((byte)(236)));
			this.panelBottom.Controls.Add(this.cbxSpacing);
			this.panelBottom.Controls.Add(this.label2);
			this.panelBottom.Controls.Add(this.lblNoDetection);
			this.panelBottom.Controls.Add(this.lblSpecifyEV);
			this.panelBottom.Controls.Add(this.lblChangeManual);
			this.panelBottom.Controls.Add(this.lblOr);
			this.panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelBottom.Location = new System.Drawing.Point(0, 353);
			this.panelBottom.Name = "panelBottom";
			this.panelBottom.Size = new System.Drawing.Size(532, 135);
			this.panelBottom.TabIndex = 10;
			this.panelBottom.Visible = false;
			// 
			// cbxSpacing
			// 
			this.cbxSpacing.BackColor = System.Drawing.Color.Transparent;
			this.cbxSpacing.CustomControlSize = Quarevel.Misc.ECustomControlSize.NORMAL;
			this.cbxSpacing.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.cbxSpacing.DropDownItemHeight = 15;
			this.cbxSpacing.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbxSpacing.Font = new System.Drawing.Font("Tahoma", 9F);
			this.cbxSpacing.ItemHeight = 13;
			this.cbxSpacing.Items.AddRange(new object[] {
															"  1/3",
															"  1/2",
															"  2/3",
															"1",
															"1 1/3",
															"1 1/2",
															"1 2/3",
															"2",
															"2 1/3",
															"2 1/2",
															"2 2/3",
															"3",
															"3 1/3",
															"3 1/2",
															"3 2/3",
															"4"});
			this.cbxSpacing.ItemsCanBeChecked = true;
			this.cbxSpacing.Location = new System.Drawing.Point(150, 78);
			this.cbxSpacing.Name = "cbxSpacing";
			this.cbxSpacing.Size = new System.Drawing.Size(72, 19);
			this.cbxSpacing.TabIndex = 8;
			this.cbxSpacing.SelectedIndexChanged += new System.EventHandler(this.SpacingSelectedIndexChanged);
			// 
			// label2
			// 
			this.label2.BackColor = System.Drawing.Color.Transparent;
			this.label2.Font = new System.Drawing.Font("Tahoma", 9F);
			this.label2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label2.Location = new System.Drawing.Point(8, 38);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(514, 40);
			this.label2.TabIndex = 9;
			this.label2.Text = "If the exposures do differ, please adjust the Exposure Values (EV) listed in the " +
				"right column. To do this, either:";
			// 
			// lblNoDetection
			// 
			this.lblNoDetection.BackColor = System.Drawing.Color.Transparent;
			this.lblNoDetection.Font = new System.Drawing.Font("Tahoma", 9F);
			this.lblNoDetection.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblNoDetection.Location = new System.Drawing.Point(8, 10);
			this.lblNoDetection.Name = "lblNoDetection";
			this.lblNoDetection.Size = new System.Drawing.Size(514, 24);
			this.lblNoDetection.TabIndex = 3;
			this.lblNoDetection.Text = "{0} of your images have the same exposure information according to their EXIF met" +
				"adata.";
			// 
			// lblSpecifyEV
			// 
			this.lblSpecifyEV.AutoSize = true;
			this.lblSpecifyEV.BackColor = System.Drawing.Color.Transparent;
			this.lblSpecifyEV.Font = new System.Drawing.Font("Tahoma", 9F);
			this.lblSpecifyEV.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblSpecifyEV.Location = new System.Drawing.Point(24, 81);
			this.lblSpecifyEV.Name = "lblSpecifyEV";
			this.lblSpecifyEV.Size = new System.Drawing.Size(112, 14);
			this.lblSpecifyEV.TabIndex = 4;
			this.lblSpecifyEV.Text = "Set an EV Spacing:";
			// 
			// lblChangeManual
			// 
			this.lblChangeManual.BackColor = System.Drawing.Color.Transparent;
			this.lblChangeManual.Font = new System.Drawing.Font("Tahoma", 9F);
			this.lblChangeManual.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblChangeManual.Location = new System.Drawing.Point(24, 113);
			this.lblChangeManual.Name = "lblChangeManual";
			this.lblChangeManual.Size = new System.Drawing.Size(250, 14);
			this.lblChangeManual.TabIndex = 7;
			this.lblChangeManual.Text = "Or edit each EV directly";
			// 
			// lblOr
			// 
			this.lblOr.BackColor = System.Drawing.Color.Transparent;
			this.lblOr.Font = new System.Drawing.Font("Tahoma", 9F);
			this.lblOr.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblOr.Location = new System.Drawing.Point(8, 104);
			this.lblOr.Name = "lblOr";
			this.lblOr.Size = new System.Drawing.Size(24, 16);
			this.lblOr.TabIndex = 5;
			// 
			// lblRemovePhoto
			// 
			this.lblRemovePhoto.BackColor = System.Drawing.Color.Transparent;
			this.lblRemovePhoto.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.lblRemovePhoto.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblRemovePhoto.Location = new System.Drawing.Point(8, 324);
			this.lblRemovePhoto.Name = "lblRemovePhoto";
			this.lblRemovePhoto.Size = new System.Drawing.Size(514, 24);
			this.lblRemovePhoto.TabIndex = 10;
			this.lblRemovePhoto.Text = "You can uncheck a photo to remove it from the merge";
			// 
			// PhotosListView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.lblRemovePhoto);
			this.Controls.Add(this.panelBottom);
			this.Controls.Add(this.dgrImages);
			this.Name = "PhotosListView";
			this.Size = new System.Drawing.Size(532, 488);
			((System.ComponentModel.ISupportInitialize)(this.dgrImages)).EndInit();
			this.panelBottom.ResumeLayout(false);
			this.panelBottom.PerformLayout();
			this.ResumeLayout(false);

		}
	}
}
