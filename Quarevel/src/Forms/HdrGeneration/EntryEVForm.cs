using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

using ZaltaNix;
using AldeFen;
using Quarevel.Misc;
using Quarevel.Utils;

namespace Quarevel.Forms.HdrGeneration
{
	/// <summary>
	/// Asks for the exposure value of each photo when their EXIF data gives none, or gives the same
	/// exposure for all. The EVs start as the photo chooser set them, or else as guessed from the
	/// photos' brightness; the user edits them or sets an even spacing.
	/// </summary>
	public class EntryEVForm : QuarevelForm
	{
		private static readonly string[] SpacingTexts = { "1/3", "1/2", "2/3", "1", "1 1/3", "1 1/2", "1 2/3", "2", "2 1/3", "2 1/2", "2 2/3", "3", "3 1/3", "3 1/2", "3 2/3", "4" };

		private readonly PhotoImage[] photos;
		/// <summary>The photos' indices from the darkest to the brightest.</summary>
		private readonly int[] brightnessOrder;
		private PhotoImage[] orderedPhotos;

		private Label lblMessage;
		private DataGridView grdPhotos;
		private DataGridViewEVFieldColumn colEV;
		private Label lblSpacing;
		private KComboBox cbxSpacing;
		private KButton btnOK;
		private KButton btnCancel;

		public EntryEVForm(PhotoImage[] photos, bool isThumbnail, EExposureInfo missingExposureInfo)
		{
			this.photos = photos;
			InitializeComponent();

			lblMessage.Text = (missingExposureInfo == EExposureInfo.NoExposureData ? LocalText.TextEntryEVFormMissingMetadata : LocalText.TextEntryEVFormSameExposure)
				+ "\n" + LocalText.TextEntryEVFormMissingMetadataEstimationInfo;

			int[] medians = new int[photos.Length];
			for (int i = 0; i < photos.Length; i++)
			{
				Bitmap preview = GetPreview(photos[i], isThumbnail);
				if (preview != null)
					medians[i] = GetMedian(preview);
				grdPhotos.Rows.Add(preview, "  " + photos[i].ShortFileName, new EVField(0f));
			}

			// The guess gives the EVs from the brightest photo down, and turns medians into the
			// photos' indices in that order.
			float[] evs = new float[photos.Length];
			InteropWrapper.GuessEV(true, photos.Length, 0, medians, evs);
			brightnessOrder = medians;
			// The EVs typed in the photo chooser (slot 4, in thousandths) come before the guess.
			bool typed = Array.TrueForAll(photos, p => p.ExifBuffer != null) && Array.Exists(photos, p => p.ExifBuffer[4] != 0);
			for (int i = 0; i < photos.Length; i++)
				grdPhotos.Rows[brightnessOrder[i]].Cells[colEV.Index].Value = new EVField(typed ? photos[brightnessOrder[i]].ExifBuffer[4] / 1000f : evs[i]);
		}

		/// <summary>The photos from the lowest EV up, each with its EV written into its EXIF data. Set when the user confirms.</summary>
		public PhotoImage[] OrderedPhotos
		{
			get { return orderedPhotos; }
		}

		private static Bitmap GetPreview(PhotoImage photo, bool isThumbnail)
		{
			if (isThumbnail)
			{
				PhotoImage thumbnail = photo.GetThumbnailImage();
				if (thumbnail != null && thumbnail.HasBuffer)
				{
					thumbnail.Resize(thumbnail.GetPreviewSize(120, 90));
					return thumbnail.GetAsBitmap();
				}
			}
			if (photo.IsRaw)
				return photo.GetPreview(120, 90);

			bool hadNoBuffer = !photo.HasBuffer;
			if (hadNoBuffer)
				photo.LoadBuffer();
			Bitmap preview = photo.GetPreview(120, 90);
			if (hadNoBuffer)
				photo.RemoveBuffer();
			return preview;
		}

		private static int GetMedian(Bitmap image)
		{
			BitmapData data = image.LockBits(new Rectangle(Point.Empty, image.Size), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
			try
			{
				using (PBuffer buffer = MemoryManager.AllocMem((long)data.Stride * data.Height, true))
				{
					MiscUtils.memcpy(buffer.Address, data.Scan0, new UIntPtr((ulong)buffer.Length));
					return InteropWrapper.GetImageMedian(1, image.Width, image.Height, data.Stride, 3, 8, buffer)[0];
				}
			}
			finally
			{
				image.UnlockBits(data);
			}
		}

		private float GetEV(int row)
		{
			object value = grdPhotos.Rows[row].Cells[colEV.Index].Value;
			return value is EVField ? ((EVField)value).GetValue() : 0f;
		}

		private void SpacingSelectedIndexChanged(object sender, EventArgs e)
		{
			// Evenly spaced around the middle photo of the brightness order.
			float spacing = MiscUtils.DetermineValueEV(SpacingTexts[cbxSpacing.SelectedIndex]);
			for (int i = 0; i < brightnessOrder.Length; i++)
				grdPhotos.Rows[brightnessOrder[i]].Cells[colEV.Index].Value = new EVField((brightnessOrder.Length / 2 - i) * spacing);
		}

		private void ButtonOKClick(object sender, EventArgs e)
		{
			grdPhotos.EndEdit();
			float[] evs = new float[photos.Length];
			for (int i = 0; i < photos.Length; i++)
			{
				evs[i] = GetEV(i);
				// Without an exposure time, the EV in thousandths is what the exposure is read from.
				if (photos[i].ExifBuffer == null)
					photos[i].ExifBuffer = new int[60];
				photos[i].ExifBuffer[0] = photos[i].ExifBuffer[1] = 0;
				photos[i].ExifBuffer[4] = (int)Math.Round(evs[i] * 1000);
			}

			orderedPhotos = (PhotoImage[])photos.Clone();
			Array.Sort((float[])evs.Clone(), orderedPhotos);
			DialogResult = DialogResult.OK;
			Close();
		}

		private void InitializeComponent()
		{
			SuspendLayout();

			lblMessage = new Label();
			lblMessage.Bounds = new Rectangle(12, 10, 520, 48);

			grdPhotos = new DataGridView();
			grdPhotos.Bounds = new Rectangle(12, 62, 520, 310);
			grdPhotos.AllowUserToAddRows = grdPhotos.AllowUserToDeleteRows = grdPhotos.AllowUserToResizeRows = false;
			grdPhotos.RowHeadersVisible = false;
			grdPhotos.BackgroundColor = BackColor;
			grdPhotos.SelectionMode = DataGridViewSelectionMode.CellSelect;
			grdPhotos.RowTemplate.Height = 96;
			DataGridViewPreviewImageColumn colImage = new DataGridViewPreviewImageColumn(90, 6) { Width = 130, ReadOnly = true };
			DataGridViewTextBoxColumn colFileName = new DataGridViewTextBoxColumn { AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill, ReadOnly = true };
			colEV = new DataGridViewEVFieldColumn { HeaderText = "EV", Width = 90 };
			colEV.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
			grdPhotos.Columns.AddRange(new DataGridViewColumn[] { colImage, colFileName, colEV });
			foreach (DataGridViewColumn column in grdPhotos.Columns)
				column.SortMode = DataGridViewColumnSortMode.NotSortable;

			lblSpacing = new Label();
			lblSpacing.AutoSize = true;
			lblSpacing.Location = new Point(12, 387);
			lblSpacing.Text = LocalText.TextEntryEVFormSetSpacing;

			cbxSpacing = new KComboBox();
			cbxSpacing.DropDownStyle = ComboBoxStyle.DropDownList;
			cbxSpacing.Bounds = new Rectangle(180, 383, 80, 21);
			cbxSpacing.Items.AddRange(SpacingTexts);
			cbxSpacing.SelectedIndexChanged += new EventHandler(SpacingSelectedIndexChanged);

			btnCancel = new KButton();
			btnCancel.ControlType = ECustomControlType.CancelButton;
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.Text = LocalText.TextCancelButtonText;
			btnCancel.Bounds = new Rectangle(432, 420, 100, 28);

			btnOK = new KButton();
			btnOK.ControlType = ECustomControlType.DefaultButton;
			btnOK.Text = LocalText.TextContinueButtonText;
			btnOK.Bounds = new Rectangle(324, 420, 100, 28);
			btnOK.Click += new EventHandler(ButtonOKClick);

			Controls.AddRange(new Control[] { lblMessage, grdPhotos, lblSpacing, cbxSpacing, btnOK, btnCancel });

			Text = LocalText.TextEntryEVFormTitle;
			ClientSize = new Size(544, 460);
			AcceptButton = btnOK;
			CancelButton = btnCancel;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;

			ResumeLayout(false);
		}
	}
}
