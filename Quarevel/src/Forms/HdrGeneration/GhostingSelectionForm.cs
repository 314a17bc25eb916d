/*
 * Keeps de-ghosting regions in two parallel lists, regionPaths for each polygon's points and
 * regionPhotos for the photo it shows, which are always added to and removed from together.
 * Pressing the mouse on the preview either selects the topmost region under it or starts a new
 * path; moving adds points, and releasing keeps the path as a region taking the photo then shown.
 * Picking another photo in the list while a region is selected gives that region the new photo.
 * Painting draws the shown photo, then each region clipped to its own photo's preview, and
 * SaveMask flattens both lists into the arrays the native mask writer takes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;

using ZaltaNix;
using AldeFen;
using Quarevel.Misc;

namespace Quarevel.Forms.HdrGeneration
{
	/// <summary>
	/// The de-ghosting screen of a merge. For selective de-ghosting the user draws around each
	/// moving object on the previews of the photos and picks, for each region, the photo it is
	/// taken from: the region shows that photo. For automatic de-ghosting the user picks the photo
	/// whose moving objects are kept. The regions are kept as paths in preview coordinates, the
	/// way ghost mask files hold them.
	/// </summary>
	public class GhostingSelectionForm : QuarevelForm
	{
		public const string MaskFileExtension = "pmdat";

		/// <summary>
		/// Points closer than this (sum of x and y distance) to the last kept point are skipped: a
		/// move of 1 pixel right and 1 down is dropped, one of 2 and 1 is kept.
		/// </summary>
		private const int MinPointDistance = 3;

		private readonly Bitmap[] previews;
		private readonly int[] displayOrder;
		private readonly bool selective;
		private readonly List<Point[]> regionPaths = new List<Point[]>();
		private readonly List<int> regionPhotos = new List<int>();
		private List<Point> drawnPath;
		/// <summary>
		/// -1 when no region is selected.
		/// </summary>
		private int selectedRegion = -1;
		/// <summary>
		/// True while the list's selection is changed by code, so that change is not taken as a new
		/// photo for the region.
		/// </summary>
		private bool selectingRegion;

		private Label lblHelp;
		private ListBox lbxPhotos;
		private PictureBox picPreview;
		private KButton btnRemoveRegion;
		private KButton btnSaveMask;
		private KButton btnOK;
		private KButton btnCancel;

		/// <summary>
		/// previews are indexed by photo; displayOrder lists the photos' indices in the order the
		/// list shows them, with photoLabels. referencePhotoIndex is shown first; -1 shows the middle
		/// photo of the list.
		/// </summary>
		public GhostingSelectionForm(Bitmap[] previews, int[] displayOrder, string[] photoLabels, bool selective, int referencePhotoIndex)
		{
			this.previews = previews;
			this.displayOrder = displayOrder;
			this.selective = selective;
			InitializeComponent();

			lbxPhotos.Items.AddRange(photoLabels);
			int position = Array.IndexOf(displayOrder, referencePhotoIndex);
			// A reference index not in displayOrder, including -1, falls back to the middle
			// position: position 2 of five photos.
			lbxPhotos.SelectedIndex = position >= 0 ? position : displayOrder.Length / 2;
			UpdateButtons();
		}

		/// <summary>
		/// The photo shown: new regions are taken from it, and automatic de-ghosting keeps its
		/// moving objects.
		/// </summary>
		public int ReferencePhotoIndex
		{
			// With no list selection the first photo in display order is used.
			get { return displayOrder[Math.Max(0, lbxPhotos.SelectedIndex)]; }
		}

		public int RegionCount
		{
			get { return regionPaths.Count; }
		}

		/// <summary>Writes the regions, with the photo each is taken from, as a ghost mask file.</summary>
		public bool SaveMask(string fileName)
		{
			int pointCount = 0;
			// The mask holds the point count of each path and then all x,y pairs in region order:
			// paths of 3 and 4 points give {3, 4} and 14 coordinates.
			int[] pointsPerPath = new int[regionPaths.Count];
			for (int i = 0; i < regionPaths.Count; i++)
			{
				pointsPerPath[i] = regionPaths[i].Length;
				pointCount += pointsPerPath[i];
			}
			int[] coordinates = new int[pointCount * 2];
			int n = 0;
			foreach (Point[] path in regionPaths)
			{
				foreach (Point point in path)
				{
					coordinates[n++] = point.X;
					coordinates[n++] = point.Y;
				}
			}
			// The size of the first preview is recorded as the space the coordinates are in.
			Size viewSize = previews[0].Size;
			// The write counts as done only when the native call returns a positive value.
			return InteropPM.write_ghost_mask(fileName, viewSize.Width, viewSize.Height, regionPaths.Count, regionPhotos.ToArray(), pointsPerPath, coordinates) > 0;
		}

		private int GetRegionAt(Point point)
		{
			// Searching from the last region back finds the one painted on top where regions
			// overlap.
			for (int i = regionPaths.Count - 1; i >= 0; i--)
			{
				using (GraphicsPath path = GetPath(regionPaths[i]))
				{
					if (path.IsVisible(point))
						return i;
				}
			}
			return -1;
		}

		private static GraphicsPath GetPath(Point[] points)
		{
			GraphicsPath path = new GraphicsPath();
			path.AddPolygon(points);
			return path;
		}

		private void UpdateButtons()
		{
			btnRemoveRegion.Enabled = selectedRegion >= 0;
			btnSaveMask.Enabled = regionPaths.Count > 0;
		}

		private void PhotoSelectedIndexChanged(object sender, EventArgs e)
		{
			if (selectedRegion >= 0 && !selectingRegion)
				regionPhotos[selectedRegion] = ReferencePhotoIndex;
			picPreview.Invalidate();
		}

		private void PreviewMouseDown(object sender, MouseEventArgs e)
		{
			// Automatic de-ghosting takes no drawing, and only the left button selects or draws.
			if (!selective || e.Button != MouseButtons.Left)
				return;
			selectedRegion = GetRegionAt(e.Location);
			if (selectedRegion >= 0)
			{
				// Showing the region's photo must not give the region the photo shown before.
				selectingRegion = true;
				lbxPhotos.SelectedIndex = Array.IndexOf(displayOrder, regionPhotos[selectedRegion]);
				selectingRegion = false;
			}
			else
				drawnPath = new List<Point> { e.Location };
			UpdateButtons();
			picPreview.Invalidate();
		}

		private void PreviewMouseMove(object sender, MouseEventArgs e)
		{
			if (drawnPath == null)
				return;
			Point last = drawnPath[drawnPath.Count - 1];
			// Points are clamped to the preview: on a 400-pixel-wide box x -5 becomes 0 and x 450
			// becomes 399.
			Point point = new Point(Math.Max(0, Math.Min(picPreview.Width - 1, e.X)), Math.Max(0, Math.Min(picPreview.Height - 1, e.Y)));
			if (Math.Abs(point.X - last.X) + Math.Abs(point.Y - last.Y) >= MinPointDistance)
			{
				drawnPath.Add(point);
				picPreview.Invalidate();
			}
		}

		private void PreviewMouseUp(object sender, MouseEventArgs e)
		{
			if (drawnPath == null)
				return;
			// A path of fewer than three points encloses nothing and is dropped.
			if (drawnPath.Count >= 3)
			{
				regionPaths.Add(drawnPath.ToArray());
				regionPhotos.Add(ReferencePhotoIndex);
				// The new region is selected, so picking another photo right after changes its
				// photo.
				selectedRegion = regionPaths.Count - 1;
			}
			drawnPath = null;
			UpdateButtons();
			picPreview.Invalidate();
		}

		private void PreviewPaint(object sender, PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			g.DrawImageUnscaled(previews[ReferencePhotoIndex], 0, 0);
			for (int i = 0; i < regionPaths.Count; i++)
			{
				using (GraphicsPath path = GetPath(regionPaths[i]))
				{
					g.SetClip(path);
					g.DrawImageUnscaled(previews[regionPhotos[i]], 0, 0);
					// The clip is reset before drawing the outline so that the whole border is
					// visible.
					g.ResetClip();
					using (Pen pen = new Pen(i == selectedRegion ? Color.Yellow : Color.OrangeRed, i == selectedRegion ? 2f : 1f))
						g.DrawPath(pen, path);
				}
			}
			if (drawnPath != null && drawnPath.Count > 1)
				g.DrawLines(Pens.Yellow, drawnPath.ToArray());
		}

		private void RemoveRegionClick(object sender, EventArgs e)
		{
			// The button is enabled only while a region is selected, so the index is valid here.
			regionPaths.RemoveAt(selectedRegion);
			regionPhotos.RemoveAt(selectedRegion);
			selectedRegion = -1;
			UpdateButtons();
			picPreview.Invalidate();
		}

		private void SaveMaskClick(object sender, EventArgs e)
		{
			using (SaveFileDialog dialog = new SaveFileDialog())
			{
				dialog.DefaultExt = MaskFileExtension;
				dialog.Filter = string.Format(LocalText.TextGhostingMaskFileDialogMask, MaskFileExtension);
				if (Directory.Exists(RegistryAccess.LastOpenDirectory))
					dialog.InitialDirectory = RegistryAccess.LastOpenDirectory;
				// The error is shown only when a file was chosen and writing it failed.
				if (dialog.ShowDialog(this) == DialogResult.OK && !SaveMask(dialog.FileName))
					MessageBox.Show(this, LocalText.TextGhostingSelectionSaveMaskFailed, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private KButton CreateButton(string text, ECustomControlType type, Rectangle bounds)
		{
			KButton button = new KButton();
			button.ControlType = type;
			button.Text = text;
			button.Bounds = bounds;
			return button;
		}

		/// <summary>
		/// The preview box takes the first preview's size, and the dialog buttons sit under
		/// whichever is lower, the preview or the Save Mask button.
		/// </summary>
		private void InitializeComponent()
		{
			SuspendLayout();
			Size previewSize = previews[0].Size;

			lblHelp = new Label();
			lblHelp.Text = selective ? LocalText.TextGhostingSelectionHelp : LocalText.TextGhostingSelectionHelpAutomatic;
			lblHelp.Bounds = new Rectangle(12, 10, 200, 120);

			lbxPhotos = new ListBox();
			lbxPhotos.Bounds = new Rectangle(12, 136, 200, 160);
			lbxPhotos.SelectedIndexChanged += new EventHandler(PhotoSelectedIndexChanged);

			picPreview = new PictureBox();
			picPreview.Bounds = new Rectangle(224, 12, previewSize.Width, previewSize.Height);
			picPreview.Cursor = selective ? Cursors.Cross : Cursors.Default;
			picPreview.Paint += new PaintEventHandler(PreviewPaint);
			picPreview.MouseDown += new MouseEventHandler(PreviewMouseDown);
			picPreview.MouseMove += new MouseEventHandler(PreviewMouseMove);
			picPreview.MouseUp += new MouseEventHandler(PreviewMouseUp);

			btnRemoveRegion = CreateButton(LocalText.TextGhostingSelectionRemoveRegion, ECustomControlType.Button, new Rectangle(12, 308, 200, 28));
			btnRemoveRegion.Visible = selective;
			btnRemoveRegion.Click += new EventHandler(RemoveRegionClick);

			btnSaveMask = CreateButton(LocalText.TextGhostingSelectionSaveMask, ECustomControlType.Button, new Rectangle(12, 344, 200, 28));
			btnSaveMask.Visible = selective;
			btnSaveMask.Click += new EventHandler(SaveMaskClick);

			int buttonsTop = Math.Max(picPreview.Bottom, btnSaveMask.Bottom) + 12;
			btnCancel = CreateButton(LocalText.TextCancelButtonText, ECustomControlType.CancelButton, new Rectangle(picPreview.Right - 100, buttonsTop, 100, 28));
			btnCancel.DialogResult = DialogResult.Cancel;
			btnOK = CreateButton(LocalText.TextContinueButtonText, ECustomControlType.DefaultButton, new Rectangle(btnCancel.Left - 108, buttonsTop, 100, 28));
			btnOK.DialogResult = DialogResult.OK;

			Controls.AddRange(new Control[] { lblHelp, lbxPhotos, picPreview, btnRemoveRegion, btnSaveMask, btnOK, btnCancel });

			Text = LocalText.TextGhostingSelectionTitle;
			ClientSize = new Size(picPreview.Right + 12, buttonsTop + 40);
			AcceptButton = btnOK;
			CancelButton = btnCancel;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;

			ResumeLayout(false);
		}
	}
}
