using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using ZaltaNix;
using AldeFen;
using AldeFen.Processing;
using Quarevel.Misc;
using Quarevel.Forms.HdrGeneration;

namespace Quarevel.Forms
{
	/// <summary>
	/// Lets the user choose the bracketed photos of a merge: the chosen files are listed with their
	/// thumbnails, exposure data and EV (editable when the exposures are unknown); more can be added
	/// through the browse panel, the add button or by dropping files on the window.
	/// </summary>
	public class SourceChooserForm : QuarevelForm
	{
		private const int Gap = 12;

		private readonly PhotoProcessor processor;
		private readonly List<string> fileNames = new List<string>();
		private readonly string[] initialFiles;
		private PhotoImage[] finalSourcePhotos;

		private PhotosListView photosList;
		private BrowsePhotoPanel browsePanel;
		private Panel panelButtons;
		private KButton btnAddFiles;
		private KButton btnOK;
		private KButton btnCancel;

		/// <summary>
		/// processor, when given, is the process the photos are chosen for: the chosen photos must
		/// pass its integrity check before the window closes. files are listed at once;
		/// canAddPhotos lets the user add more.
		/// </summary>
		public SourceChooserForm(PhotoProcessor processor, string[] files, bool canAddPhotos)
		{
			this.processor = processor;
			initialFiles = files;
			InitializeComponent(canAddPhotos);
			ShowList(false);
		}

		/// <summary>
		/// The list lays itself out when it is created, so the given files are loaded only once
		/// the window is.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (initialFiles != null && initialFiles.Length > 0)
				AddImageFiles(initialFiles);
		}

		/// <summary>
		/// The checked photos, in exposure order, with the EVs the user set written into their EXIF
		/// data. Null until the user confirms.
		/// </summary>
		public PhotoImage[] FinalSourcePhotos
		{
			get { return finalSourcePhotos; }
		}

		/// <summary>The files of the chosen photos, or all listed files before the user confirms.</summary>
		public string[] SelectedFiles
		{
			get
			{
				if (finalSourcePhotos == null)
					return fileNames.ToArray();
				return Array.ConvertAll(finalSourcePhotos, photo => photo.FileName);
			}
		}

		/// <summary>
		/// Adds the files not listed yet and reloads the list with all of them. When they cannot
		/// be loaded, the list goes back to the files it had.
		/// </summary>
		public void AddImageFiles(string[] paths)
		{
			List<string> previousFiles = new List<string>(fileNames);
			foreach (string path in paths)
			{
				if (!fileNames.Exists(name => string.Equals(name, path, StringComparison.OrdinalIgnoreCase)))
					fileNames.Add(path);
			}
			if (fileNames.Count == previousFiles.Count)
				return;

			bool loaded = LoadFiles();
			if (!loaded)
			{
				fileNames.Clear();
				fileNames.AddRange(previousFiles);
				loaded = fileNames.Count > 0 && LoadFiles();
			}
			ShowList(loaded);
		}

		private bool LoadFiles()
		{
			try
			{
				Cursor = Cursors.WaitCursor;
				return photosList.LoadPhotos(fileNames.ToArray()) != ESourceChooserFormCase.STATE_INVALID_DATA;
			}
			catch (Exception e)
			{
				MessageBox.Show(this, string.Format(LocalText.TextMsgErrLoadThumb, e.Message), Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			finally
			{
				Cursor = Cursors.Default;
			}
		}

		private void ShowList(bool loaded)
		{
			browsePanel.Visible = !loaded;
			photosList.Visible = loaded;
			btnOK.Enabled = loaded;

			Control shown = loaded ? (Control)photosList : browsePanel;
			panelButtons.Top = shown.Bottom + Gap;
			ClientSize = new Size(photosList.Width + 2 * Gap, panelButtons.Bottom);
			Rectangle area = Screen.FromControl(this).WorkingArea;
			if (Bottom > area.Bottom)
				Top = Math.Max(area.Top, area.Bottom - Height);
		}

		private void InitializeComponent(bool canAddPhotos)
		{
			SuspendLayout();

			photosList = new PhotosListView();
			photosList.Location = new Point(Gap, Gap);

			browsePanel = new BrowsePhotoPanel(this);
			browsePanel.Location = photosList.Location;
			browsePanel.Width = photosList.Width;
			browsePanel.Enabled = canAddPhotos;

			btnAddFiles = new KButton();
			btnAddFiles.ControlType = ECustomControlType.Button;
			btnAddFiles.Text = LocalText.TextSourceChooserAddPhotos;
			btnAddFiles.Bounds = new Rectangle(Gap, 8, 140, 28);
			btnAddFiles.Visible = canAddPhotos;
			btnAddFiles.Click += (sender, e) => browsePanel.BrowseForPhotos();

			btnCancel = new KButton();
			btnCancel.ControlType = ECustomControlType.CancelButton;
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.Text = LocalText.TextCancelButtonText;
			btnCancel.Bounds = new Rectangle(photosList.Right - 100, 8, 100, 28);

			btnOK = new KButton();
			btnOK.ControlType = ECustomControlType.DefaultButton;
			btnOK.Text = LocalText.TextContinueButtonText;
			btnOK.Bounds = new Rectangle(btnCancel.Left - 108, 8, 100, 28);
			btnOK.Click += new EventHandler(ButtonOKClick);

			panelButtons = new Panel();
			panelButtons.Bounds = new Rectangle(0, 0, photosList.Right + Gap, 44);
			panelButtons.Controls.AddRange(new Control[] { btnAddFiles, btnOK, btnCancel });

			Controls.AddRange(new Control[] { browsePanel, photosList, panelButtons });

			Text = LocalText.TextSourceChooserTitle;
			AcceptButton = btnOK;
			CancelButton = btnCancel;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			AllowDrop = canAddPhotos;
			DragEnter += new DragEventHandler(FilesDragEnter);
			DragDrop += new DragEventHandler(FilesDragDrop);

			ResumeLayout(false);
		}

		private void ButtonOKClick(object sender, EventArgs e)
		{
			photosList.ApplyEVChange();
			PhotoImage[] photos = photosList.SelectedPhotos.ToArray();
			if (photos.Length == 0)
				return;

			if (processor != null)
			{
				// The photos are only checked here: the processor gets back what it had, and
				// keeps the chosen photos undisposed.
				bool disposeInput = processor.DisposeInput;
				PhotoImage[] previousPhotos = processor.InputPhotos;
				processor.DisposeInput = false;
				try
				{
					processor.InputPhotos = photos;
					processor.CheckIntegrity();
				}
				catch (Exception ex)
				{
					MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
				finally
				{
					processor.InputPhotos = previousPhotos;
					processor.DisposeInput = disposeInput;
				}
			}

			finalSourcePhotos = photos;
			DialogResult = DialogResult.OK;
			Close();
		}

		private void FilesDragEnter(object sender, DragEventArgs e)
		{
			e.Effect = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
		}

		private void FilesDragDrop(object sender, DragEventArgs e)
		{
			string[] paths = e.Data.GetData(DataFormats.FileDrop) as string[];
			if (paths != null)
				AddImageFiles(Array.FindAll(paths, File.Exists));
		}
	}
}
