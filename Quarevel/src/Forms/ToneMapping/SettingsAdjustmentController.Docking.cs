/*
 * Keeps the preview, presets and tone-mapping settings windows laid out around the main window,
 * and builds small thumbnails of the input photos. Drag, location-change and closing handlers
 * first recompute the dock state held in settingsDockType, presetsDocked and
 * presetsDockedVertically. They then call the position and size routines, which all read the
 * available area from MaximumPreviewFormBounds. When a window ends up docked on the main window's
 * screen, its stored sticky location is replaced with RegistryAccess.UndefinedPoint. The thumbnail
 * routine slices each low-resolution input out of one shared buffer and downsamples it into its
 * own buffer.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Quarevel.Misc;
using Quarevel.Utils;
using ZaltaNix;
using Quarevel.Misc.Exceptions;
using AldeFen;

namespace Quarevel.Forms.ToneMapping
{
    //handles the settings adjust user flow
    public partial class SettingsAdjustmentController : QuarevelController, IDisposable
    {
        /// <summary>
        /// True when the settings form's left edge is within settingsDockingMargin of zero or of
        /// its main parent's left edge, or its right edge is within the margin of the main form's
        /// client right edge. For example, with a margin of 10, a Left of -4 gives |−4| &lt; 10 and
        /// counts as docked.
        /// </summary>
        private bool ShouldDockSettings()
        {
            return (Math.Abs(tmForm.Left) < settingsDockingMargin || Math.Abs(tmForm.Left - tmForm.MainParent.Left) < settingsDockingMargin || Math.Abs(tmForm.Right - MainForm.Instance.ClientRectangle.Right) < settingsDockingMargin);
        }

        /// <summary>
        /// Area, in the main form's client coordinates, that the preview may fill. It is
        /// Rectangle.Empty if any of the three forms is null. In unified mode it is the whole
        /// working area of the main form's screen. Otherwise it starts from the main client size,
        /// makes room for docked settings on the preview's screen, and then cuts away the side
        /// where the presets sit.
        /// </summary>
        private Rectangle MaximumPreviewFormBounds
        {
            get
            {
                if (presetForm == null || previewForm == null || tmForm == null)
                {
                    return Rectangle.Empty;
                }

                if (RegistryAccess.IsUnifiedMode)
                {
                    return Screen.FromControl(MainForm.Instance).WorkingArea;
                }

                // Where the presets window would sit when docked against the current preview and
                // settings bounds; the presets branches below read it.
                Rectangle presetsRect = presetForm.DockedBounds(previewForm.Bounds, tmForm.Bounds, settingsDockType);

                // Counts the settings as docked also when no dock type is set but the preview sits
                // flush against the settings' right edge.
                bool tmFormDocked = settingsDockType != SettingsDockType.None || (previewForm.Left == tmForm.Right);

                // Use WorkingArea instead of Bounds so that the task bar height is taken into account if
                // the preview is on the settings' screen (as opposed to a the preview's screen)
                int extraWidth = tmForm.Bounds.Right - Screen.FromControl(tmForm).WorkingArea.X;

                // The width loses extraWidth only if the settings count as docked and share the
                // preview's screen. For example, a settings right edge at 300 on a working area
                // starting at 0 gives extraWidth 300, so a 1600-wide client leaves 1300.
                Rectangle newBounds = new Rectangle(
                    0,
                    0,
                    MainForm.Instance.RealClientSize.Width - ((tmFormDocked) && Screen.FromControl(tmForm).Equals(Screen.FromControl(previewForm)) ? extraWidth : 0),
                    MainForm.Instance.RealClientSize.Height);

                // Dock-side adjustments apply only when settings and preview are on the same
                // screen: left dock shifts the origin past the settings width, right dock trims
                // that width from the right.
                if (Screen.FromControl(tmForm).Equals(Screen.FromControl(previewForm)))
                {
                    if (settingsDockType == SettingsDockType.Left)
                    {
                        newBounds.X = tmForm.Width;
                    }
                    else if (settingsDockType == SettingsDockType.Right)
                    {
                        newBounds.Width = newBounds.Width - tmForm.Width;
                    }
                }

                // Hidden presets still reserve their space while
                // presetsTemporarilyInvisibleForOrientationChange is set, so the preview does not
                // grow into it during an orientation switch.
                if (!presetsDocked || (!presetForm.Visible && !presetsTemporarilyInvisibleForOrientationChange))
                {
                    return newBounds;
                }

                // the preview window cannot be displayed OVER the preset window
                if (presetForm.Width > presetForm.Height)
                {
                    // presets docked at the bottom
                    return new Rectangle(
                        newBounds.X,
                        newBounds.Y,
                        MainForm.Instance.RealClientSize.Width - newBounds.X,
                        MainForm.Instance.PointToClient(presetsRect.Location).Y - newBounds.Top - MainForm.Instance.MenuHeight);
                }
                else
                {
                    // A vertical presets window is treated as right-docked when its left edge is
                    // farther from the client's left than its right edge is from the client's
                    // right. For example, with a client spanning 0–1000 and presets at 800–1000,
                    // the distances are 800 against 0, so the preview width ends at the presets'
                    // client X.
                    if (Math.Abs(presetsRect.Left - MainForm.Instance.ClientRectangle.Left) > Math.Abs(presetsRect.Right - MainForm.Instance.ClientRectangle.Right))
                    {
                        // presets docked on the right
                        return new Rectangle(
                            newBounds.X,
                            newBounds.Y,
                            MainForm.Instance.PointToClient(presetsRect.Location).X - newBounds.Left,
                            MainForm.Instance.RealClientSize.Height - newBounds.Top);
                    }
                    else
                    {
                        // presets window docked on the left
                        return new Rectangle(
                            newBounds.X + presetsRect.Width,
                            newBounds.Y,
                            MainForm.Instance.RealClientSize.Width - newBounds.Left - presetsRect.Width,
                            MainForm.Instance.RealClientSize.Height - newBounds.Top);
                    }
                }
            }
        }

        /// <summary>
        /// Sizes the preview's client area to fit img at factor, capped by
        /// MaximumPreviewFormBounds. When isOkToMovePanels allows it and the preview sits beside a
        /// panel, it first asks BestFitRectForPreviewWindow for a layout that may shift the presets
        /// or settings, then places the preview at that rectangle. Otherwise it only resizes, never
        /// growing the preview beyond its current size unless the fitted image still needs it.
        /// </summary>
        private void SetPreviewFormSize(PhotoImage img, float factor, bool isOkToMovePanels)
        {
            if (presetForm == null || previewForm == null || tmForm == null)
            {
                return;
            }

            bool movedMainPanels = false;
            BestFitAreaForPreview bestFitBounds;

            // The presets may be shifted only if docked, touching either side of the preview, or
            // sitting at the left edge or at the preview screen's working-area right edge.
            bool needsMove = presetsDocked
                                || previewForm.Right == presetForm.Left
                                || previewForm.Left == presetForm.Right
                                || presetForm.Left == 0
                                || presetForm.Right == Screen.FromControl(previewForm).WorkingArea.Right;

            // Same test for the settings form, using the dock type instead of the presets' docked
            // flag.
            bool needsSettingsMove = (settingsDockType != SettingsDockType.None)
                                || previewForm.Left == tmForm.Right
                                || previewForm.Right == tmForm.Left
                                || tmForm.Left == 0
                                || tmForm.Right == Screen.FromControl(previewForm).WorkingArea.Right;

            // Panels are rearranged only after start-up, when the caller allows it, some panel
            // qualifies, and the preview sits directly right of the settings or the presets.
            if (!isStartUp && isOkToMovePanels && (needsMove || needsSettingsMove) && (previewForm.Left == tmForm.Right || previewForm.Left == presetForm.Right))
                {
                    // The returned fields are read below: the target preview rectangle and, for
                    // each panel, whether and where to move it.
                    bestFitBounds = BestFitRectForPreviewWindow(true);

                    if (bestFitBounds.needMoveThumbsPanel && needsMove
                        && Screen.FromControl(previewForm).Equals(Screen.FromControl(presetForm)))
                    {
                        // The presets move only when they share the preview's screen, because the
                        // best-fit X positions relate to that screen.
                        presetForm.Left = bestFitBounds.xMovedThumbsPanel;
                    }

                    if (bestFitBounds.needMoveSettingsPanel && needsSettingsMove
                        && Screen.FromControl(previewForm).Equals(Screen.FromControl(tmForm)))
                    {
                        tmForm.Left = bestFitBounds.xMovedSettingsPanel;
                    }

                    // Takes the preview's top and top border out of hBest so that it can cap the
                    // client height at the final resize.
                    bestFitBounds.hBest -= previewForm.Top + previewForm.FormStyle.BorderWidth.Top;
                    movedMainPanels = true;
                }
                else
                {
                    // Default value only, because movedMainPanels stays false on this path and the
                    // best-fit fields are never read.
                    bestFitBounds = new BestFitAreaForPreview();
                }

            // Default left offset of the image inside the preview; it drops to 0 whenever the
            // width has to be fitted to the available space.
            int displayShift = 8;
            Size newPreviewClientSize = previewForm.GetOptimalClientSizeToFitPhoto(img, factor);
            // In unified mode the preview also spans the settings and thumbnails panels, so their
            // widths are added to the photo's width.
            if (RegistryAccess.IsUnifiedMode && pnlSettings != null && pnlThumbs != null)
            {
                newPreviewClientSize.Width += pnlSettings.Width + pnlThumbs.Width;
            }

            Rectangle availableBounds = MaximumPreviewFormBounds;
            Size availableSize = availableBounds.Size;
            // The height limit is raised by the working area's top offset of the preview's screen.
            availableSize.Height += Screen.FromControl(previewForm).WorkingArea.Top;

            newPreviewClientSize.Height += 8;//because the image may be centered and touch 2 sides instead of one

            newPreviewClientSize.Width += +16;
                // Make room in case a vertical scrollbar is needed
                // (when the image height makes it necessary and the 2 sides of the image
                // display touch because the display is centered) Width makes sure that we have room for the scrollbar

            int oldBorderWidth = previewForm.Size.Width - previewForm.ClientSize.Width;
            // Non-client sizes measured before any resize; the fit tests below and the correction
            // after resizing use them.
            int oldBorderHeight = previewForm.Size.Height - previewForm.ClientSize.Height;

            int borderWidth = oldBorderWidth;
            int borderHeight = oldBorderHeight;
            // we don't know exactly what the form borders' width and height will be when setting the client area's size

            if (newPreviewClientSize.Width + borderWidth > availableSize.Width)
            // is window width greater than the maximum allowable? => fit to window width
            {
                // For example, an available width of 1000 with a 16-pixel border caps a wanted
                // client width of 1200 at 984, and adds DPI-scaled room for a horizontal
                // scrollbar.
                newPreviewClientSize.Width = availableSize.Width - borderWidth;
                newPreviewClientSize.Height += (int)(15f * GraphicsUtils.DpiRatioY); //make room for horizontal scrollbar 
                displayShift = 0; //jump to the left margin
            }

            // With vertical presets, the preview's current Top is also subtracted from the allowed
            // height.
            if (newPreviewClientSize.Height + borderHeight > availableSize.Height - (presetForm.IsVertical ? previewForm.Top : 0))
            // is window height greater than the maximum allowable? => fit to window height
            {
                newPreviewClientSize.Height = availableSize.Height - borderHeight - (presetForm.IsVertical ? previewForm.Top : 0);
                newPreviewClientSize.Width += (int)(15f * GraphicsUtils.DpiRatioX); // make room for a vertical scrollbar as well
            }

            // For example, a client width of 980 that grew to 995 through the vertical scrollbar,
            // under a 984 cap, is cut back to 984.
            if (newPreviewClientSize.Width + borderWidth > availableSize.Width)
            // our math was off because of the scrollbar added at the preceding step => adjust the width once more
            {
                newPreviewClientSize.Width = availableSize.Width - borderWidth;
                displayShift = 0; //jump to the left margin
            }

            // Applies the chosen shift: 8 pixels, or 0 once the width was fitted.
            previewForm.DisplayImage.ImageOffset = new Point(displayShift, 0);

            // the preview window may be displaced later when non-tone mapping options are changed, let's make room for that
            newPreviewClientSize.Height = newPreviewClientSize.Height + (previewForm.ClientSize.Height - previewForm.MaxPreviewImageRectangle.Bottom);

            // Expected outer size using the current borders; compared after resizing to find out
            // whether the border sizes changed.
            Size newPreviewSize = new Size(
                newPreviewClientSize.Width + previewForm.Size.Width - previewForm.ClientSize.Width,
                newPreviewClientSize.Height + previewForm.Size.Height - previewForm.ClientSize.Height);

            // Resize the preview window ONLY ONCE, because the controls are being constantly re-arranged in the window
            // when its size changes.
            if (movedMainPanels)
            {
                // The best-fit rectangle caps both client dimensions, and the preview moves to the
                // best-fit origin before taking its client size, so it is resized only once.
                newPreviewClientSize = new Size(Math.Min(bestFitBounds.wBest, newPreviewClientSize.Width), Math.Min(bestFitBounds.hBest, newPreviewClientSize.Height));
                previewForm.Location = new Point(bestFitBounds.xBest, bestFitBounds.yBest);
                previewForm.ClientSize = newPreviewClientSize;
            }
            else
            {
                // don't allow to scale the window bigger, unless the image is still smaller than the minimum size
                newPreviewClientSize.Width = Math.Max(newPreviewClientSize.Width, previewForm.ClientSize.Width);

                // Tallest client height that fits the screen's working area with the current
                // non-client height; in unified mode the main form's title offset is also removed.
                int maxPreviewHeight = Screen.FromControl(previewForm).WorkingArea.Height - (previewForm.Height - previewForm.ClientSize.Height);
                if (RegistryAccess.IsUnifiedMode)
                {
                    maxPreviewHeight -= MainForm.Instance.RealClientRectangle.Y - MainForm.Instance.Location.Y;
                }

                // Keeps the height at least the current client height but never above
                // maxPreviewHeight.
                newPreviewClientSize.Height = Math.Min(maxPreviewHeight, Math.Max(newPreviewClientSize.Height, previewForm.ClientSize.Height)); // don't allow to scale the window bigger, unless the image is still smaller than the minimum size

                previewForm.ClientSize = newPreviewClientSize;

                // If the outer size came out different from the expected one, the client size is
                // reset from the actual outer size minus the borders measured before the resize.
                if (previewForm.Size != newPreviewSize)
                {
                    previewForm.ClientSize = new Size(previewForm.Width - oldBorderWidth, previewForm.Height - oldBorderHeight);
                }
            }

            // The image is centered vertically only while the preview is at its minimum height.
            previewForm.DisplayImage.CenterImageVertical = previewForm.Height == previewForm.MinimumSize.Height;
        }

        /// <summary>
        /// Resizes for the photo and zoom already in the preview, without letting panels move.
        /// </summary>
        private void SetPreviewFormSize()
        {
            SetPreviewFormSize(previewForm.Photo, previewForm.ZoomFactor, false);
        }

        /// <summary>
        /// Left gives the main client origin; any other type, including None, gives the right edge
        /// minus the settings form's own width.
        /// </summary>
        private Point GetSettingsFormDockedPosition(SettingsDockType type) // use the width of presets window
        {
            if (type == SettingsDockType.Left)
            {
                return new Point(0, 0);
            }
            else
            {
                return new Point(MainForm.Instance.RealClientSize.Width - tmForm.Width, 0);
            }
        }

        private void SetPreviewFormPosition()
        {
            // Moves the preview to the origin of its allowed area; when a form is missing the
            // bounds are empty and the location becomes (0, 0).
            previewForm.LocationInParent = MaximumPreviewFormBounds.Location;
        }

        private void SetPresetThmbnailsPosition()
        {
            // Hidden presets are left where they are.
            if (presetForm != null && presetForm.Visible)
            {
                presetForm.SetDockedWindowPosition(previewForm.Bounds, tmForm.Bounds, settingsDockType);
            }
        }

        private void SetAdjustmentsPanelPosition()
        {
            // Only a visible, docked settings form is snapped; an undocked one keeps its position.
            if (tmForm != null && tmForm.Visible && settingsDockType != SettingsDockType.None)
            {
                tmForm.LocationInParent = GetSettingsFormDockedPosition(settingsDockType);
            }
        }

        #region Event and Delegate Wireup

        /// <summary>
        /// Size-changed events that repeat the last recorded size are ignored.
        /// </summary>
        private void PreviewSizeChanged(object sender, EventArgs e)
        {
            if (prevPreviewSize == previewForm.Size)
            {
                return;
            }

            prevPreviewSize = previewForm.Size;

            // The size is stored as sticky only in unified mode when the preview is not set to fit
            // the window.
            if (RegistryAccess.IsUnifiedMode && !RegistryAccess.PreviewSizeFitToWindow)
            {
                RegistryAccess.SetStickySize(previewForm.Name, previewForm.Size);
            }
        }

        private void MainFormLocationChanged(object sender, EventArgs e)
        {
            // A maximized main form is skipped; otherwise docked presets follow the main form.
            if (presetsDocked && MainForm.Instance.WindowState != FormWindowState.Maximized)
            {
                SetPresetThmbnailsPosition();
            }
        }

        /// <summary>
        /// Recomputes the presets' dock state, using the aspect ratio for orientation. The preview
        /// is resized and repositioned only when that state changes and the preview shares the
        /// presets' screen, so repeated move events with no change cost nothing.
        /// </summary>
        private void HandlePresetFormMoving()
        {
            bool newPresetDocked = ShouldDockPresets();

            bool newPresetDockedVertically = (presetForm.Height > presetForm.Width);
            if (newPresetDocked != presetsDocked || newPresetDockedVertically != presetsDockedVertically)
            {
                presetsDocked = newPresetDocked;
                presetsDockedVertically = newPresetDockedVertically;

                if (Screen.FromControl(previewForm).Equals(Screen.FromControl(presetForm)))
                {
                    SetPreviewFormSize();
                    SetPreviewFormPosition();
                }
            }
        }

        private void PresetFormWindowDragComplete(object sender, EventArgs e)
        {
            // The dock state is refreshed before the checks below read presetsDocked.
            HandlePresetFormMoving();

            // The preview is repositioned, and its sticky location cleared, only if it shares a
            // screen with both the presets and the main form.
            if (Screen.FromControl(previewForm).Equals(Screen.FromControl(presetForm))
                && Screen.FromControl(previewForm).Equals(Screen.FromControl(MainForm.Instance)))
            {
                SetPreviewFormPosition();
                RegistryAccess.SetStickyLocation(previewForm.Name, RegistryAccess.UndefinedPoint);
            }

            // A docked settings form on the presets' and main form's screen also gets its sticky
            // location cleared.
            if (settingsDockType != SettingsDockType.None && Screen.FromControl(tmForm).Equals(Screen.FromControl(presetForm))
                && Screen.FromControl(tmForm).Equals(Screen.FromControl(MainForm.Instance)))
            {
                RegistryAccess.SetStickyLocation(tmForm.Name, RegistryAccess.UndefinedPoint);
            }

            if (presetsDocked)
            {
                // the preview must be lined up with the presets window: (re)set its position and size
                SetPresetThmbnailsPosition();

                // A docked presets window keeps no sticky location.
                RegistryAccess.SetStickyLocation(presetForm.Name, RegistryAccess.UndefinedPoint);
            }
        }

        private void PresetFormLocationChanged(object sender, EventArgs e)
        {
            // we are losing the movement which result causes preset window to lose it's docked position
            HandlePresetFormMoving();
        }

        /// <summary>
        /// Runs the same dock check on every drag step, so the preview follows while the presets
        /// are dragged.
        /// </summary>
        private void PresetFormWindowDragged(object sender, EventArgs e)
        {
            HandlePresetFormMoving();
        }

        private void PresetFormClosing(object sender, FormClosingEventArgs e)
        {
            // A presets window closing docked on the main form's screen gets its sticky location
            // cleared.
            if (presetForm.SameScreenAsForm(MainForm.Instance) && ShouldDockPresets())
            {
                RegistryAccess.SetStickyLocation(presetForm.Name, RegistryAccess.UndefinedPoint);
            }

            // File system notifications for the presets stop before the window goes away.
            presetForm.ListenToFileSystemChanges = false;
            // When the preview itself is closing, there is no preview layout left to adjust.
            if (!previewClosing)
            {
                // Equivalent to not unified, or fit-to-window: the preview is resized into the
                // space the presets free up.
                if (!RegistryAccess.IsUnifiedMode || (RegistryAccess.IsUnifiedMode && RegistryAccess.PreviewSizeFitToWindow))
                {
                    // the preview must be adjusted when presets window disappear
                    SetPreviewFormSize();
                }

                // Repositioning is limited to unified fit-to-window mode on the main form's
                // screen.
                if (RegistryAccess.IsUnifiedMode && RegistryAccess.PreviewSizeFitToWindow && previewForm.SameScreenAsForm(MainForm.Instance))
                {
                    SetPreviewFormPosition();
                }
            }
        }

        /// <summary>
        /// Works out the new dock side from the settings form's edges. If that side changed, it
        /// repositions the presets and the preview where they share screens, and then resizes the
        /// preview.
        /// </summary>
        private void HandleSettingsFormMoving()
        {
            SettingsDockType newSettDocked;

            if (ShouldDockSettings())
            {
                // Being near zero or the parent's left edge means left; otherwise the docking came
                // from the right-edge test. For example, a Left of 3 with a margin of 10 gives
                // Left; a right edge 2 pixels from the client edge gives Right.
                if (Math.Abs(tmForm.Left) < settingsDockingMargin || Math.Abs(tmForm.Left - tmForm.MainParent.Left) < settingsDockingMargin)
                {
                    newSettDocked = SettingsDockType.Left;
                }
                else
                {
                    newSettDocked = SettingsDockType.Right;
                }
            }
            else
            {
                newSettDocked = SettingsDockType.None;
            }


            // Nothing is re-laid out unless the dock side actually changed.
            if (newSettDocked != settingsDockType)
            {
                settingsDockType = newSettDocked;

                if (presetForm != null)
                {
                    if (Screen.FromControl(presetForm).Equals(Screen.FromControl(tmForm))
                        && Screen.FromControl(tmForm).Equals(Screen.FromControl(MainForm.Instance)))
                    {
                        SetPresetThmbnailsPosition();
                    }
                }

                if (previewForm != null && Screen.FromControl(previewForm).Equals(Screen.FromControl(tmForm))
                    && Screen.FromControl(previewForm).Equals(Screen.FromControl(MainForm.Instance)))
                {
                    SetPreviewFormPosition();
                }
                // The preview is resized on any dock change, even when its position was left
                // alone.
                SetPreviewFormSize();
            }
        }

        /// <summary>
        /// Once a drag ends, a docked settings form is snapped to its docked point. Then the
        /// presets are re-docked against it, the preview's sticky location is cleared when it
        /// shares the screens, and the preview is positioned before it is sized, since sizing reads
        /// the new bounds.
        /// </summary>
        private void SettingsFormWindowDragComplete(object sender, EventArgs e)
        {
            HandleSettingsFormMoving();
            if (settingsDockType != SettingsDockType.None)
            {
                SetAdjustmentsPanelPosition();

                if (presetForm != null && Screen.FromControl(presetForm).Equals(Screen.FromControl(tmForm))
                    && Screen.FromControl(tmForm).Equals(Screen.FromControl(MainForm.Instance)))
                {
                    SetPresetThmbnailsPosition();
                }

                if (Screen.FromControl(previewForm).Equals(Screen.FromControl(tmForm))
                    && Screen.FromControl(previewForm).Equals(Screen.FromControl(MainForm.Instance)))
                {
                    RegistryAccess.SetStickyLocation(previewForm.Name, RegistryAccess.UndefinedPoint);
                }

                SetPreviewFormPosition();
                SetPreviewFormSize();
            }
        }

        /// <summary>
        /// Runs the same dock check as a drag, so moves made by code also update settingsDockType.
        /// </summary>
        private void SettingsFormLocationChanged(object sender, EventArgs e)
        {
            // we are losing the movement which result causes settings window to lose it's docked position    
            HandleSettingsFormMoving();
        }

        private void SettingsFormWindowDragged(object sender, EventArgs e)
        {
            HandleSettingsFormMoving();
        }

        /// <summary>
        /// Subscribes ToneMappingSettingsChanged to the settings form's SettingsChanged event.
        /// </summary>
        protected void RegisterSettingsChangedHook()
        {
            tmForm.SettingsChanged += new QuarevelEvents.SettingsChangedHandler(ToneMappingSettingsChanged);
        }

        protected void UnRegisterSettingsChangedHook()
        {
            // Removal works with a new delegate instance, because delegates compare equal by
            // target and method.
            tmForm.SettingsChanged -= new QuarevelEvents.SettingsChangedHandler(ToneMappingSettingsChanged);
        }

        #endregion // Event and Delegate Wireup

        /// <summary>
        /// Builds one thumbnail per input image. Every low-resolution input takes a consecutive
        /// block of the shared buffer, each block Width × Height × spp bytes at 8 bits per channel.
        /// </summary>
        private void CalcThumbnailsFor2Images()
        {
            PBuffer lowResInputPhotosBuffer = InputGenerator.LowResInputPhotosBuffer;
            Size lowResInputPhotosImageSize = InputGenerator.LowResInputPhotosImageSize;
            int channels =InputGenerator.spp;
            int thumbInputRowSize = 0;
            thumbnailImages = new PhotoImage[InputGenerator.NbImages];
            for (int i = 0; i < InputGenerator.NbImages; i++)
            {
                // Thumbnail size is derived proportionally from the low-res size, so it is the
                // same for every image.
                Size thumbnailSize = QuarevelLib.GetProportionalSize(lowResInputPhotosImageSize, 80);
                thumbInputRowSize = thumbnailSize.Width * channels;

                // The thumbnail is created with the input channel count at 8 bits, matching how
                // its rows are sized.
                thumbnailImages[i] = new PhotoImage(thumbnailSize.Width, thumbnailSize.Height, channels, 8);
                thumbnailImages[i].FileName = InputGenerator.InputPhotos[i].FileName;

                // The buffer belongs to the thumbnail once it is assigned below; until then this
                // method must dispose it on failure.
                PBuffer buffer = MemoryManager.AllocOptimal(thumbInputRowSize * thumbnailSize.Height, false);

                try
                {
                    // Start of image i's block; the cast to long keeps the product from
                    // overflowing. For example, 400 × 300 with 3 channels puts image 1 at 360000.
                    long offset = (long)i * lowResInputPhotosImageSize.Width * lowResInputPhotosImageSize.Height * channels;
                    int inRow = lowResInputPhotosImageSize.Width * channels;

                    MiscUtils.TraceMsg("###***###***downsampling thumbnail #{0} inRow={1}, outRow={2}, offset={3}, total={4}, thumbSize={5}, inputSize={6}",
                                       i, thumbInputRowSize, inRow, offset,
                                       inRow *lowResInputPhotosImageSize.Height * InputGenerator.NbImages, 
                                       thumbnailSize, lowResInputPhotosImageSize);

                    // last param is --- int order
                    // order of the mipmapping; controls the mutual weighting of columns and rows during averaging, 
                    // generally it must be set to the same value used during building of -PM- .
                    // Value 0 produces a linear averaging (very quick).
                    int ret = InteropPM.pm_downsample(lowResInputPhotosImageSize.Width, lowResInputPhotosImageSize.Height,
                                                      lowResInputPhotosImageSize.Width*channels,
                                                      thumbnailSize.Width, thumbnailSize.Height, thumbInputRowSize, 
                                                      channels, 8, 
                                                      lowResInputPhotosBuffer, offset, 
                                                      buffer, 0);

                    // A negative native return code is reported as an exception; any earlier
                    // thumbnails stay in thumbnailImages.
                    if (ret < 0)
                    {
                        throw new QuarevelException("Got error trying to generate thumbnails for 2 images method: {0}", ret);
                    }

                    // Swaps the channel order in place in the downsampled buffer before it is
                    // handed to the thumbnail.
                    InteropWrapper.BgrToRgb(thumbnailSize.Width, thumbnailSize.Height,
                                            thumbInputRowSize, channels, 8, buffer);

                    thumbnailImages[i].ImageBuffer = buffer;
                }
                catch (Exception)
                {
                    buffer.Dispose(); //we don't want a memory leak
                    // Rethrows with the original stack after freeing the buffer.
                    throw;
                }
            }
        }
    }
}
