/*
 * Runs the program's MDI main window, which owns every image window, builds the menu that starts
 * each flow, and accepts dropped files. The constructor sets the static Instance used by the
 * static helpers, then picks one of two modes. With "-fromClient" it wires an automation handler
 * whose requests start HDR generation or close the window; otherwise it opens the files named on
 * the command line and then shows the start notifications. Most menu commands go through
 * WithImage, so they act on the active image window or do nothing. HDR generation first passes
 * through PreviewBracketedSets, which can turn the input into a batch of bracketed sets previewed
 * in tone mapping; otherwise one HdrController merges the input.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using AldeFen;
using AldeFen.Processing;
using Quarevel.Forms.Batch;
using Quarevel.Forms.Batch.SingleFile;
using Quarevel.Forms.Blending;
using Quarevel.Forms.HdrGeneration;
using Quarevel.Forms.Notifications;
using Quarevel.Forms.ToneMapping;
using Quarevel.Forms.Utils;
using Quarevel.Forms.Utils.Histograms;
using Quarevel.Forms.Utils.PostProcess;
using Quarevel.Misc;
using Quarevel.Misc.Exceptions;
using Quarevel.Utils;

namespace Quarevel.Forms
{
    /// <summary>
    /// The program's MDI main window. Every image window is one of its children; its menu starts
    /// each flow of the program, and files dropped on it are opened or merged.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// Assigned in the constructor, so the last MainForm built is the one the static helpers
        /// reach; until then it is null.
        /// </summary>
        public static MainForm Instance { get; private set; }

        /// <summary>
        /// Built without click handlers (Item leaves Click unwired for null), so any action on
        /// these two View items has to be attached by other code through these public fields.
        /// </summary>
        public ToolStripMenuItem menuViewPresetThumbnails;
        public ToolStripMenuItem menuViewTogglePresets;

        private readonly MenuStrip menu;
        /// <summary>
        /// Created only in automation mode and null otherwise; OnFormClosed checks for null before
        /// disposing it.
        /// </summary>
        private readonly AutomationClientHandler automationHandler;
        private ImageInfoForm imageInfoForm;
        /// <summary>
        /// The image window that imageInfoForm was built for, so ShowImageInfo can tell when the
        /// info window must be rebuilt.
        /// </summary>
        private DisplayableImageForm imageInfoImage;

        public MainForm(string[] args)
        {
            // Set first, so anything created during construction can already reach the main
            // window.
            Instance = this;
            // A null array is treated as no arguments, so the Contains and Where calls below
            // cannot fail on it.
            args = args ?? new string[0];
            Text = LocalText.GetApplicationNameWithFullVersion(false);
            IsMdiContainer = true;
            ClientSize = new Size(1024, 700);
            StartPosition = FormStartPosition.CenterScreen;
            AllowDrop = true;
            PhotoOpenDialog = new PhotoOpenDialog();
            menu = BuildMenu();
            // Registers the strip as the form's main menu, besides adding it as a control on the
            // next line.
            MainMenuStrip = menu;
            Controls.Add(menu);

            // The switch must match exactly, but it may appear anywhere among the arguments.
            if (args.Contains("-fromClient"))
            {
                automationHandler = new AutomationClientHandler();
                // The request's arguments become the file list. The handler is passed on, so
                // StartHdrGeneration skips the interactive dialogs and reports failure to the
                // client.
                automationHandler.ToneMapRequested += (sender, e) => StartHdrGeneration(e.Args, ExternalInputType.OPEN_WITH_20PLUS, automationHandler);
                automationHandler.QuitRequested += (sender, e) => Close();
                // The handlers are attached before Start is called.
                automationHandler.Start();
            }
            else
            {
                // Only arguments that name existing files are kept, so other switches are dropped;
                // File.Exists is false for directories.
                string[] files = args.Where(File.Exists).ToArray();
                if (files.Length > 0)
                    Shown += (sender, e) => OpenImages(files);
                Shown += (sender, e) => ShowStartNotifications();
            }
        }

        /// <summary>What is new in this version, and the upgrade offer for an older licence.</summary>
        private void ShowStartNotifications()
        {
            // Each notification is governed by its own registry flag; the upgrade offer also needs
            // HasToUpgrade.
            if (RegistryAccess.ShowNewFeaturesDialog)
                new NewFeaturesNotification().Show(this);
            if (RegistryAccess.ShowUpgradeOfferDialog && RegistrationController.HasToUpgrade)
                new UpgradeOfferNotification().Show(this);
        }

        /// <summary>A single 8-bit photo may get noise reduction first, as the notification asks.</summary>
        private void ToneMapImage(DisplayableImageForm form)
        {
            // Asks only for 8-bit photos, and only while the dialog flag allows it. OK runs
            // ReduceNoise first; any other answer skips it. Tone mapping follows in every case.
            if (form.Photo.BitsPerSample == 8 && RegistryAccess.ShowDialog(RegistryAccess.EDialogTypeFlags.NotificationToneMapSingleLdr))
            {
                using (var notification = new ToneMapSingleLdrNotification())
                {
                    if (notification.ShowDialog(this) == DialogResult.OK)
                        form.ReduceNoise();
                }
            }
            // Interactive tone mapping of one image, so there is no automation handler and no
            // bracket controller.
            ToneMapHdr(form, null, null);
        }

        public PhotoOpenDialog PhotoOpenDialog { get; private set; }

        public HistogramBlendingForm BlendingHistogram { get; set; }

        public HistogramToneMappingForm HistogramTM { get; set; }

        public int MenuHeight { get { return menu.Height; } }

        public Size RealClientSize { get { return RealClientRectangle.Size; } }

        /// <summary>The MDI client area, below the menu.</summary>
        public Rectangle RealClientRectangle
        {
            // Starts under the menu. With a client area of 1024x700 and a 24-pixel menu it gives
            // (0, 24, 1024, 676).
            get { return new Rectangle(0, MenuHeight, ClientSize.Width, ClientSize.Height - MenuHeight); }
        }

        public FormWindowState CustomWindowState { get { return WindowState; } }

        public float DpiRatioX
        {
            // 96 DPI is the 100% baseline, so 144 DPI gives 1.5. A Graphics object is created and
            // disposed on every read.
            get { using (Graphics g = CreateGraphics()) return g.DpiX / 96f; }
        }

        /// <summary>
        /// Null when no child window is active, or when the active child is some other kind of
        /// form.
        /// </summary>
        public DisplayableImageForm CurrentDisplayedImage { get { return ActiveMdiChild as DisplayableImageForm; } }

        public PhotoImage[] GetChildrenPhotos()
        {
            // Children that are not image windows are skipped.
            return MdiChildren.OfType<DisplayableImageForm>().Select(f => f.Photo).ToArray();
        }

        /// <summary>Enables the main window's commands; a changed image is marked as modified.</summary>
        public void SetControlsEnability(bool enabled, bool imageChanged)
        {
            // Disabling the whole strip blocks every menu command while work is running. Only the
            // active image window is marked as modified, and nothing is marked when there is none.
            menu.Enabled = enabled;
            if (imageChanged && CurrentDisplayedImage != null)
                CurrentDisplayedImage.IsModified = true;
        }

        public void SetWaitingCursor()
        {
            Cursor = Cursors.WaitCursor;
        }

        public void SetNormalCursor()
        {
            Cursor = Cursors.Default;
        }

        public void ShowErrorMessage(string message)
        {
            MessageBox.Show(this, message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public void ShowCrashMessage(string message)
        {
            ShowCrashErrorMessage(message);
        }

        /// <summary>An error with its details, in a window whose text the user can copy.</summary>
        public static void ShowCrashErrorMessage(string message)
        {
            // Called from a worker thread, it re-queues itself on the UI thread and returns at
            // once, so the caller does not wait for the dialog. With no Instance, the dialog opens
            // without an owner.
            if (Instance != null && Instance.InvokeRequired)
            {
                Instance.BeginInvoke(new MethodInvoker(() => ShowCrashErrorMessage(message)));
                return;
            }
            using (var notification = new ErrorNotification())
            {
                notification.ErrorText = message;
                notification.ShowDialog(Instance);
            }
        }

        public static void ShowErrorMessageNotification(string message)
        {
            Instance.ShowErrorMessage(message);
        }

        /// <summary>Tone maps (or fuses) the HDR image of an image window.</summary>
        public void ToneMapHdr(DisplayableImageForm hdrForm, AutomationClientHandler handler, MultiBracketController bracketController)
        {
            // Constructing the controller is enough to start tone mapping; no reference to it is
            // kept here.
            new SettingsAdjustmentController(hdrForm, handler, bracketController);
        }

        public void OpenImages(string[] files)
        {
            foreach (string file in files)
            {
                // Each file is handled on its own, so a failure shows its error and the loop moves
                // on to the next file.
                try
                {
                    var photo = new PhotoImage(file);
                    // A file that loads with no recognised format is sent down the same error path
                    // as a load failure.
                    if (photo.ImageFormat == EImageFormatType.FileFormatNone)
                        throw new CantOpenImageException(CantOpenImageException.ELoadingImageError.ELoadingError, file);
                    var form = new DisplayableImageForm(photo, file, this, false);
                    form.Show();
                }
                catch (Exception e)
                {
                    ShowErrorMessage(string.Format(LocalText.TextMsgErrOpenFile, file, e.Message));
                }
            }
        }

        protected override void OnDragEnter(DragEventArgs e)
        {
            base.OnDragEnter(e);
            // Only file drops get the Copy effect; other data keeps the default effect, so the
            // drop is refused.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
                e.Effect = DragDropEffects.Copy;
        }

        protected override void OnDragDrop(DragEventArgs e)
        {
            base.OnDragDrop(e);
            var files = e.Data.GetData(DataFormats.FileDrop) as string[];
            if (files == null || files.Length == 0)
                return;
            // The user decides between opening and merging; any other answer leaves the files
            // untouched.
            switch (DraggedFileNotification.GetDragOption())
            {
                case EDragOption.Open:
                    OpenImages(files);
                    break;
                case EDragOption.Generate:
                    StartHdrGeneration(files, ExternalInputType.DRAGNDROP, null);
                    break;
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            if (automationHandler != null)
                automationHandler.Dispose();
            base.OnFormClosed(e);
        }

        private void StartHdrGeneration(string[] files, ExternalInputType inputType, AutomationClientHandler handler)
        {
            try
            {
                // Only interactive calls offer the batch preview. True means the files were sent
                // to the batch preview or the user cancelled, so nothing more is done here.
                if (handler == null && PreviewBracketedSets(files))
                    return;
                // A single file is merged into a pseudo HDR, and the user is told so before the
                // merge starts.
                if (handler == null && files.Length == 1)
                    PseudoHdrNotification.Display();
                new HdrController(files, inputType, handler, null);
            }
            catch (Exception e)
            {
                // An automation client receives a FAIL event carrying the message instead of a
                // message box.
                if (handler != null)
                    handler.EventOccurred(this, new AutomationEventArgs("HdrGeneration", "FAIL", e.Message));
                else
                    ShowErrorMessage(e.Message);
            }
        }

        /// <summary>The user chooses the bracketed photos, then they are merged.</summary>
        private void GenerateHdrClick(object sender, EventArgs e)
        {
            using (var chooser = new SourceChooserForm(null, new string[0], true))
            {
                if (chooser.ShowDialog(this) != DialogResult.OK || chooser.SelectedFiles.Length == 0)
                    return;
                try
                {
                    // PreviewBracketedSets reads the file paths itself, so when it takes over, the
                    // photos the chooser loaded are unused and are disposed here.
                    if (PreviewBracketedSets(chooser.SelectedFiles))
                    {
                        Array.ForEach(chooser.FinalSourcePhotos, photo => photo.Dispose());
                        return;
                    }
                    if (chooser.SelectedFiles.Length == 1)
                        PseudoHdrNotification.Display();
                    // Here the photos already loaded by the chooser are handed over, not the
                    // paths.
                    new HdrController(chooser.FinalSourcePhotos, ExternalInputType.OPEN_WITH_20PLUS, null);
                }
                catch (Exception error)
                {
                    ShowErrorMessage(error.Message);
                }
            }
        }

        /// <summary>
        /// Photos that fall into several bracketed sets may be previewed set by set in the tone
        /// mapping screen, which then hands them to the batch window. False when they are to be
        /// merged into one image.
        /// </summary>
        private bool PreviewBracketedSets(string[] files)
        {
            var bracketController = new MultiBracketController(files, null);
            // A set of files that cannot be batched counts as No, the same as the user declining.
            // OK leads to the batch preview and returns true; Cancel returns true with nothing
            // done; any other answer returns false so the caller merges the files.
            DialogResult choice = bracketController.IsBatchable ?
                BatchPreviewBracketsNotification.Display(bracketController.NumberOfPhotos, bracketController.NUmberOfBrackets) : DialogResult.No;
            if (choice != DialogResult.OK)
            {
                // The controller is disposed whenever it is not used.
                bracketController.Dispose();
                return choice == DialogResult.Cancel;
            }
            // This generator model carries the settings used for every set: warp alignment with
            // cropping.
            var model = new HdrGenerator();
            model.InputPhotos = new PhotoImage[3];
            model.AlignmentType = EAlignmentType.WarpImage;
            model.AlignmentCrop = true;
            bracketController.ProcessAsBatch = true;
            // Only the first finished set opens a tone mapping window; the handler removes itself
            // when it runs.
            bracketController.OneHdrGenerationDone += FirstBracketedSetDone;
            bracketController.HdrGenerationFinished += (sender, e) =>
            {
                if (!bracketController.HasResults)
                    BeginInvoke((MethodInvoker)(() => ShowErrorMessage(string.Join(Environment.NewLine, bracketController.BracketErrors))));
            };
            bracketController.StartMultiBracketProcess(model);
            // True, so the caller skips the single merge.
            return true;
        }

        private void FirstBracketedSetDone(object sender, EventArgs e)
        {
            var bracketController = (MultiBracketController)sender;
            // Removing the handler first keeps later sets from opening more windows.
            bracketController.OneHdrGenerationDone -= FirstBracketedSetDone;
            BeginInvoke((MethodInvoker)delegate
            {
                // The window gets its own new reference to the first set's HDR preview. The window
                // is created inside BeginInvoke, on the thread that owns this form.
                var hdrForm = new DisplayableImageForm(bracketController.GetBracketedSetForIndex(0).HdrPreview.GetNewRef());
                hdrForm.InputProcessor = bracketController.FirstSetGenerator;
                // The bracket controller goes with the tone mapping window, so the settings chosen
                // there can be applied to the remaining sets.
                ToneMapHdr(hdrForm, null, bracketController);
            });
        }

        private void OpenClick(object sender, EventArgs e)
        {
            // Null when the dialog is cancelled.
            string[] files = PhotoOpenDialog.OpenFiles(this);
            if (files != null)
                OpenImages(files);
        }

        private void WithImage(Action<DisplayableImageForm> action)
        {
            // The active image window is read once, then the action runs only if it exists.
            DisplayableImageForm form = CurrentDisplayedImage;
            if (form != null)
                action(form);
        }

        private MenuStrip BuildMenu()
        {
            var strip = new MenuStrip();
            // Undo and Redo sit in the File menu and use their tooltip texts as labels.
            strip.Items.Add(Menu(LocalText.TextMainMenuFile,
                Item(LocalText.TextMainMenuOpen, OpenClick),
                Item(LocalText.TextMainMenuSaveAs, (s, e) => WithImage(f => f.SaveAs())),
                Item(LocalText.TextMainMenuClose, (s, e) => WithImage(f => f.Close())),
                Item(LocalText.TextMainMenuExit, (s, e) => Close()),
                Item(LocalText.TooltipCmdUndo, (s, e) => WithImage(f => f.Undo())),
                Item(LocalText.TooltipCmdRedo, (s, e) => WithImage(f => f.Redo()))));
            strip.Items.Add(Menu(LocalText.TextMainMenuProcess,
                Item(LocalText.TextMainMenuGenerateHdr, GenerateHdrClick),
                Item(LocalText.TextMainMenuToneMap, (s, e) => WithImage(ToneMapImage)),
                Item(LocalText.TextMainMenuBlend, (s, e) => new BlendingController(null, ExternalInputType.DRAGNDROP)),
                Item(LocalText.TextMainMenuFinishingTouch, (s, e) => WithImage(f => f.NeedPostProcess = true)),
                Item(LocalText.TextMainMenuBatch, (s, e) => new BatchForm().Show(this)),
                Item(LocalText.TextMainMenuSingleFile, (s, e) => new ConversionForm().Show(this))));
            menuViewPresetThumbnails = Item(LocalText.TextMainMenuPresetThumbnails, null);
            menuViewTogglePresets = Item(LocalText.TextMainMenuTogglePresets, null);
            strip.Items.Add(Menu(LocalText.TextMainMenuView,
                menuViewPresetThumbnails,
                menuViewTogglePresets,
                Item(LocalText.TextMainMenuHdrHistogram, (s, e) => WithImage(f => { if (f.Photo.BitsPerSample == 32) new HdrHistogramForm(f).Show(this); })),
                Item(LocalText.TextMainMenuHistogram, (s, e) => WithImage(f => new Histogram8BitsForm(f.Photo).Show(this))),
                Item(LocalText.TextMainMenuCompareHistograms, (s, e) => WithImage(f => new CompareHistogramsForm(f.Photo).Show(this))),
                Item(LocalText.TextMainMenuImageInfo, (s, e) => WithImage(ShowImageInfo)),
                Item(LocalText.TextMainMenuEmbeddedSettings, (s, e) => WithImage(f => new EmbeddedSettingsForm(f).Show(this)))));
            strip.Items.Add(Menu(LocalText.TextMainMenuOptions,
                Item(LocalText.TextMainMenuRawOptions, (s, e) => WithImage(f => new RawProcessingOptions(f.Photo).ShowDialog(this)))));
            strip.Items.Add(Menu(LocalText.TextMainMenuHelp,
                Item(LocalText.TextMainMenuHelpContents, (s, e) => new HelpBrowserForm(LocalText.TextMainMenuHelpContents).ShowHelp(this, MiscUtils.GetHelpPath(EHelpLink.Main))),
                Item(LocalText.TextMainMenuRegister, (s, e) => new RegistrationForm(EProductType.Standalone).ShowDialog(this))));
            return strip;
        }

        /// <summary>One info window, following the active image window; opened again for another image.</summary>
        private void ShowImageInfo(DisplayableImageForm form)
        {
            // A different image disposes the old info window and builds a new one. The same image
            // reuses the window and only shows it again.
            if (imageInfoForm != null && imageInfoImage != form)
            {
                imageInfoForm.Dispose();
                imageInfoForm = null;
            }
            if (imageInfoForm == null)
            {
                imageInfoForm = new ImageInfoForm(form);
                imageInfoImage = form;
            }
            imageInfoForm.Show(this);
        }

        /// <summary>
        /// The new modifier hides Form's inherited Menu member behind this builder.
        /// </summary>
        private static new ToolStripMenuItem Menu(string text, params ToolStripItem[] items)
        {
            var menuItem = new ToolStripMenuItem(text);
            menuItem.DropDownItems.AddRange(items);
            return menuItem;
        }

        private static ToolStripMenuItem Item(string text, EventHandler click)
        {
            var item = new ToolStripMenuItem(text);
            // A null handler leaves the item with no Click handler, as for the two public View
            // items.
            if (click != null)
                item.Click += click;
            return item;
        }
    }
}
