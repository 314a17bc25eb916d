/*
 * Shows one photo in a window, usually an MDI child, and keeps an UndoRedoStack of the images each
 * processing step produced. Every change goes through SetDoablePhoto, which pushes a step, marks
 * the window modified and shows the photo, while Undo and Redo show a stored step's image again;
 * ShowPhoto and IsModified both rebuild the title through SetLabel. The finishing touch starts as
 * soon as NeedPostProcess is set and the window is visible, in whichever order those happen, and
 * reports back through its controller's events. Closing a modified window asks whether to save,
 * except when an automation handler drives the window.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using AldeFen;
using AldeFen.Processing;
using AldeFen.Utils;
using Quarevel.Forms.Utils;
using Quarevel.Forms.Utils.PostProcess;
using Quarevel.Misc;
using Quarevel.Utils;
using ZaltaNix;

namespace Quarevel.Forms
{
    /// <summary>
    /// An image window of the main window over one PhotoImage: shows it, keeps its undo/redo
    /// steps, offers the finishing touch after tone mapping and saves it.
    /// </summary>
    public class DisplayableImageForm : QuarevelForm
    {
        private readonly DisplayableImageControl displayImage;
        private readonly AutomationClientHandler automationHandler;
        private UndoRedoStack undoRedo;
        private PostProcessingController postProcessing;
        private bool needPostProcess;
        private bool showGrid;
        private bool isModified;

        public DisplayableImageForm(PhotoImage photo)
            : this(photo, photo.FileName, null, false, null)
        {
        }

        public DisplayableImageForm(PhotoImage photo, string fileName, Form mdiParent, bool isModified)
            : this(photo, fileName, mdiParent, isModified, null)
        {
        }

        public DisplayableImageForm(PhotoImage photo, string fileName, Form mdiParent, bool isModified, AutomationClientHandler automationHandler)
        {
            this.automationHandler = automationHandler;
            this.isModified = isModified;
            // A null file name keeps the photo's own name.
            if (fileName != null)
                photo.FileName = fileName;
            this.undoRedo = new UndoRedoStack(photo);
            this.displayImage = new DisplayableImageControl();
            this.displayImage.Dock = DockStyle.Fill;
            this.displayImage.Photo = photo;
            this.displayImage.Paint += DrawGrid;
            this.Controls.Add(this.displayImage);
            this.ClientSize = FitSize(photo, mdiParent);
            // The window only becomes a child when the given parent is an MDI container; otherwise
            // it stays a top-level window.
            if (mdiParent != null && mdiParent.IsMdiContainer)
                this.MdiParent = mdiParent;
            // SetLabel reads Photo from the display control, so the photo must be assigned to it
            // first.
            this.SetLabel();
        }

        public PhotoImage Photo
        {
            get { return displayImage.Photo; }
            set { ShowPhoto(value); }
        }

        public PhotoImage PreviousPhoto
        {
            // The step before the current one, whose image undo would show; null when nothing can
            // be undone.
            get { return HasPreviousImage ? undoRedo.PreviousAction.StepImage : null; }
        }

        public bool HasPreviousImage { get { return undoRedo.CanUndo; } }

        public DisplayableImageControl DisplayImage { get { return displayImage; } }

        public AutomationClientHandler AutomationHandler { get { return automationHandler; } }

        public EPluginImportType PluginImportType { get; set; }

        /// <summary>The process whose result this window shows (a tone mapper or a blender).</summary>
        public PhotoProcessor OutputProcessor { get; set; }

        /// <summary>The process that made the image this window shows (e.g. the HDR merge).</summary>
        public PhotoProcessor InputProcessor { get; set; }

        public object LastSettingsUsed { get; set; }

        public bool IsLargeFileProcess { get; set; }

        public bool ToneMappedAlready { get; set; }

        /// <summary>The straightening grid, lines GridSpacing pixels apart over the window.</summary>
        public bool ShowGrid
        {
            get { return showGrid; }
            // Invalidate makes the control repaint, which runs DrawGrid with the new setting.
            set { showGrid = value; displayImage.Invalidate(); }
        }

        public int GridSpacing { get; set; }

        public bool IsModified
        {
            get { return isModified; }
            set { isModified = value; SetLabel(); }
        }

        /// <summary>
        /// Set once tone mapping is done: the finishing touch is offered when the window shows.
        /// </summary>
        public bool NeedPostProcess
        {
            get { return needPostProcess; }
            set
            {
                needPostProcess = value;
                // When the window is still hidden, OnVisibleChanged starts the finishing touch
                // once it is shown.
                if (value && Visible)
                    StartPostProcess();
            }
        }

        public event PostProcessingController.FinishingTouchFinishedHandler FinishingTouchDone;
        public event EventHandler PrepareToSaveBeforeClosing;
        public event EventHandler SaveBeforeClosingCancelled;

        public override void AttachToParent()
        {
            // An existing parent is kept; the main window is used only when there is none.
            if (MdiParent == null && MainForm.Instance != null)
                MdiParent = MainForm.Instance;
        }

        /// <summary>Shows the step that a process made, as a new undoable step.</summary>
        public void SetDoablePhoto(PhotoImage photo, string undoText, string redoText, object processor)
        {
            undoRedo.AddAction(new UndoRedoStack.UndoRedoObject(undoText, redoText, photo, processor));
            // Setting IsModified also refreshes the title, which ShowPhoto then sets again for the
            // new photo.
            IsModified = true;
            ShowPhoto(photo);
        }

        /// <summary>A copy of the photo, its pixels, name and colour profile, for undo to return to.</summary>
        private PhotoImage CopyOfPhoto()
        {
            PhotoImage copy = new PhotoImage(Photo) { FileName = Photo.FileName, IccProfile = Photo.IccProfile, ProfileLen = Photo.ProfileLen };
            copy.ImageBuffer = MemoryManager.ClonePBuffer(Photo.ImageBuffer);
            return copy;
        }

        /// <summary>Reduces the photo's noise as an undoable step; undo returns to a copy taken before.</summary>
        public void ReduceNoise()
        {
            // The copy must be taken before ReduceNoise, which changes Photo itself; CopyOfPhoto
            // does not carry the Exif data, hence the next line.
            PhotoImage before = CopyOfPhoto();
            before.ExifBuffer = Photo.ExifBuffer;
            Photo.ReduceNoise();
            // The current step's image becomes the untouched copy, so that undoing the new step
            // returns to the photo as it was before noise reduction.
            undoRedo.CurrentAction.StepImage = before;
            SetDoablePhoto(Photo, LocalText.TextTxtReduceNoise, LocalText.TextTxtReduceNoise, null);
        }

        public void Undo()
        {
            // Without a step to undo the call does nothing.
            if (undoRedo.CanUndo)
                ShowPhoto(undoRedo.Undo().StepImage);
        }

        public void Redo()
        {
            if (undoRedo.CanRedo)
                ShowPhoto(undoRedo.Redo().StepImage);
        }

        public bool CanUndo { get { return undoRedo.CanUndo; } }

        public bool CanRedo { get { return undoRedo.CanRedo; } }

        /// <summary>The finishing touch calls this from its worker threads too.</summary>
        public void SetOriginalZoom()
        {
            if (InvokeRequired)
            {
                // Invoke runs this method again on the window's thread and waits for it; the
                // return keeps the zoom from being set twice.
                Invoke((MethodInvoker)SetOriginalZoom);
                return;
            }
            displayImage.ZoomFactor = 1f;
            displayImage.Refresh(true);
        }

        public void SetLabel()
        {
            string name = Photo.FileName == null ? string.Empty : Path.GetFileName(Photo.FileName);
            // For example "sunset.tif * (16 bits)" for a modified 16-bit photo; the asterisk
            // disappears once it is saved.
            Text = string.Format("{0}{1} ({2} bits)", name, isModified ? " *" : string.Empty, Photo.BitsPerSample);
        }

        /// <summary>Asks for a file name and format and saves the photo there.</summary>
        public bool SaveAs()
        {
            using (var dialog = new SaveFileDialog())
            {
                // A photo with 32 bits per sample is offered only the floating-point formats, any
                // other only JPEG and TIFF.
                bool isHdr = Photo.BitsPerSample == 32;
                dialog.Filter = isHdr
                    ? "Radiance HDR (*.hdr)|*.hdr|OpenEXR (*.exr)|*.exr|Floating point TIFF (*.tif)|*.tif"
                    : "JPEG (*.jpg)|*.jpg|TIFF (*.tif)|*.tif";
                dialog.FileName = Path.GetFileNameWithoutExtension(Photo.FileName ?? string.Empty);
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return false;
                EImageFormatType[] formats = isHdr
                    ? new[] { EImageFormatType.FileFormatHdr, EImageFormatType.FileFormatExr, EImageFormatType.FileFormatTif32 }
                    : new[] { EImageFormatType.FileFormatJpg, EImageFormatType.FileFormatTiff };
                // A known extension typed in the name wins over the chosen filter: with the HDR
                // filters and "view.exr" typed is 1 and OpenEXR is used; with an unknown or no
                // extension the 1-based FilterIndex picks the format.
                int typed = Array.IndexOf(isHdr ? new[] { ".hdr", ".exr", ".tif" } : new[] { ".jpg", ".tif" }, Path.GetExtension(dialog.FileName).ToLowerInvariant());
                return Save(dialog.FileName, formats[typed >= 0 ? typed : dialog.FilterIndex - 1]);
            }
        }

        public bool Save(string fileName, EImageFormatType format)
        {
            // Name and format are set on the photo even when saving then fails; only IsModified
            // waits for success.
            Photo.FileName = fileName;
            Photo.ImageFormat = format;
            bool saved = Photo.Save(format);
            if (saved)
                IsModified = false;
            return saved;
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // Covers the case where NeedPostProcess was set while the window was hidden.
            if (needPostProcess && Visible)
                StartPostProcess();
        }

        /// <summary>A newly shown image window becomes the active one, after what showed it is done (under Mono a closing window handed activation back).</summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            BeginInvoke((MethodInvoker)Activate);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // The question is skipped when closing is already cancelled, nothing changed, or an
            // automation handler drives the window.
            if (e.Cancel || !isModified || automationHandler != null)
                return;
            DialogResult answer = MessageBox.Show(this, string.Format(LocalText.TextMsgSaveChanges, Photo.ShortFileName), Text, MessageBoxButtons.YesNoCancel);
            if (answer == DialogResult.Cancel)
                e.Cancel = true;
            else if (answer == DialogResult.Yes)
            {
                if (PrepareToSaveBeforeClosing != null)
                    PrepareToSaveBeforeClosing(this, EventArgs.Empty);
                // SaveAs returns false when the dialog is cancelled or the save fails; both keep
                // the window open and raise SaveBeforeClosingCancelled.
                if (!SaveAs())
                {
                    e.Cancel = true;
                    if (SaveBeforeClosingCancelled != null)
                        SaveBeforeClosingCancelled(this, EventArgs.Empty);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Clearing the field makes a second Dispose call skip the stack.
            if (disposing && undoRedo != null)
            {
                undoRedo.Dispose();
                undoRedo = null;
            }
            base.Dispose(disposing);
        }

        private void StartPostProcess()
        {
            // The flag is cleared first so that showing the window again does not restart it, and
            // a running controller blocks a second one.
            needPostProcess = false;
            if (postProcessing != null)
                return;
            // This copy is shared by both handlers below; it is handed to the undo stack on
            // success and disposed otherwise.
            PhotoImage before = CopyOfPhoto();
            postProcessing = new PostProcessingController(this, PluginImportType);
            postProcessing.ControllerFinished += (sender, args) =>
            {
                // The controller finished the photo in place; the copy taken before becomes the
                // step that undo returns to.
                PhotoImage finished = Photo;
                undoRedo.CurrentAction.StepImage = before;
                // Clearing the local tells ControllerDisposed that the undo stack now owns the
                // copy and it must not be disposed.
                before = null;
                SetDoablePhoto(finished, LocalText.TextMainMenuFinishingTouch, LocalText.TextMainMenuFinishingTouch, null);
                if (FinishingTouchDone != null)
                    FinishingTouchDone(this, args);
            };
            postProcessing.ControllerDisposed += (sender, args) =>
            {
                // Clearing the field lets a later NeedPostProcess start a new finishing touch.
                postProcessing = null;
                if (before != null)
                    before.Dispose();
            };
        }

        private void DrawGrid(object sender, PaintEventArgs e)
        {
            // A spacing of zero or less would never advance the loops below, so no grid is drawn
            // then.
            if (!showGrid || GridSpacing <= 0)
                return;
            Size size = displayImage.ClientSize;
            // Lines start one spacing in from the edge: with spacing 100 and width 350 they fall
            // at x 100, 200 and 300.
            for (int x = GridSpacing; x < size.Width; x += GridSpacing)
                e.Graphics.DrawLine(Pens.White, x, 0, x, size.Height);
            for (int y = GridSpacing; y < size.Height; y += GridSpacing)
                e.Graphics.DrawLine(Pens.White, 0, y, size.Width, y);
        }

        private void ShowPhoto(PhotoImage photo)
        {
            displayImage.Photo = photo;
            displayImage.Refresh(true);
            SetLabel();
        }

        private static Size FitSize(PhotoImage photo, Form mdiParent)
        {
            // The room is the parent's client area, or the primary screen's working area without a
            // parent.
            Size room = mdiParent != null ? mdiParent.ClientSize : Screen.PrimaryScreen.WorkingArea.Size;
            // The scale never exceeds 1, so small photos keep their size; a 3000x2000 photo in a
            // 1240x880 area gets min(1200/3000, 800/2000) = 0.4 and a 1200x800 window.
            float scale = Math.Min(1f, Math.Min((room.Width - 40f) / photo.Width, (room.Height - 80f) / photo.Height));
            // The window is never smaller than 200x150, whatever the scale.
            return new Size(Math.Max(200, (int)(photo.Width * scale)), Math.Max(150, (int)(photo.Height * scale)));
        }
    }
}
