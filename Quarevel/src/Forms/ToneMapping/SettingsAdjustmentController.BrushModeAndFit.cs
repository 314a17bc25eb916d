/*
 * Reacts to the tone-mapping window's blending, brush and preset events, and lays out the preview,
 * settings and preset-thumbnail windows. Blending and slider changes update the current mapper or
 * blender, then re-render the preview on a new thread through ToneMapPreview. The flags
 * isInBrushMode, isInColorMode and updating decide whether a change goes to the global settings or
 * only to the local adjustment being painted. BrushModeEntered saves the color or blending
 * settings in prevColorSettings and BrushModeLeft writes them back, so the two calls pair up.
 * MoveFormsIntoPreview reparents the three windows' controls into side-by-side panels of the
 * preview form, and its size handlers then keep those panels in step. FitPreview uses
 * BestFitRectForPreviewWindow and SizeLevelForPreviewDim to choose the preview's position and zoom
 * level.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using ZaltaNix;
using AldeFen;
using AldeFen.Processing;
using AldeFen.Processing.Settings;
using Quarevel.Misc;

namespace Quarevel.Forms.ToneMapping
{
	public partial class SettingsAdjustmentController : QuarevelController, IDisposable
	{
		/// <summary>
		/// Runs only outside brush mode. Because isManualChange is set just before the check, the
		/// waiting cursor appears only when sliders are not realtime. The preview is then rebuilt
		/// on a new thread with onlyReplacement set.
		/// </summary>
		private void BlendingExposureChanged(object sender, int selectedExposure)
		{
			if (!isInBrushMode)
			{
				isManualChange = true;
				if (!isManualChange || !RegistryAccess.SlidersAreRealtime)
				{
					SetWaitingCursor(true);
				}
				Thread thread = new Thread(delegate()
				{
					ToneMapPreview(doSaveSettings: true, onlyReplacement: true);
				});
				thread.Start();
				isManualChange = false;
			}
		}

		/// <summary>
		/// Fills the exposure combo with each exposure's displayed EV and builds relativeEvArr,
		/// where each EV is snapped to whole stops plus 0, 1/3, 1/2, 2/3 or 1. The combo value at
		/// list position i is the displayed EV, but the snapped value is stored at the exposure's
		/// KeyIndexOrderedEV position, so the two arrays may be ordered differently.
		/// </summary>
		private void InitBlendingExposureItems(List<Dictionary<string, object>> orderedExposures)
		{
			float[] displayedEvs = new float[orderedExposures.Count];
			relativeEvArr = new float[orderedExposures.Count];
			int selectedIndex = -1;
			// A single exposure gets EV 0 in both arrays and is selected.
			if (orderedExposures.Count == 1)
			{
				displayedEvs[0] = 0f;
				relativeEvArr[0] = 0f;
				selectedIndex = 0;
			}
			else
			{
				// Fraction bounds: [0,0.3) maps to 0, [0.3,0.41) to 1/3, [0.41,0.58) to 1/2,
				// [0.58,0.7) to 2/3 and [0.7,1) to a full stop, through the same index into the
				// second table.
				float[] defaultExposureMinMax = new float[6] { 0f, 0.3f, 0.41f, 0.58f, 0.7f, 1f };
				float[] shortestToCenterExposureMinMax = new float[5] { 0f, 0.33333334f, 0.5f, 0.6666667f, 1f };
				for (int exposureIndex = 0; exposureIndex < orderedExposures.Count; exposureIndex++)
				{
					float displayedEv = displayedEvs[exposureIndex] = (float)orderedExposures[exposureIndex][KeyDisplayedEV];
					// Snapping works on the magnitude and restores the sign afterwards, so
					// positive and negative EVs snap symmetrically. Example: -1.45 gives
					// wholeStops 1, fraction 0.45, range 2, roundedFraction 0.5 and relativeEv
					// -1.5; 2.8 falls in range 4 and becomes 3.0.
					float absoluteEv = ((!(displayedEv >= 0f)) ? (0f - displayedEv) : displayedEv);
					int wholeStops = (int)absoluteEv;
					float fraction = absoluteEv - (float)wholeStops;
					if (fraction < 0f)
					{
						fraction = 0f - fraction;
					}
					int rangeIndex = 0;
					int bound;
					for (bound = 0; bound < 5; bound++)
					{
						if (fraction >= defaultExposureMinMax[bound] && fraction < defaultExposureMinMax[bound + 1])
						{
							rangeIndex = bound;
							break;
						}
					}
					// If no range matched, the loop ran to 5, and the last range (a full stop) is
					// used.
					if (bound == 5)
					{
						rangeIndex = 4;
					}
					float roundedFraction = shortestToCenterExposureMinMax[rangeIndex];
					float relativeEv = (float)wholeStops + roundedFraction;
					if (displayedEv < 0f)
					{
						relativeEv = 0f - relativeEv;
					}
					relativeEvArr[(int)orderedExposures[exposureIndex][KeyIndexOrderedEV]] = relativeEv;
				}
				// The middle exposure is preselected: 3 exposures select index 1, and 4 select
				// index 2.
				selectedIndex = orderedExposures.Count / 2;
			}
			tmForm.SetComboExposureItems(displayedEvs, selectedIndex);
		}

		/// <summary>
		/// Same flow as BlendingExposureChanged, but the opacity is still forwarded to the preview
		/// form in brush mode.
		/// </summary>
		private void BlendingOpacityChanged(object sender, int opacity)
		{
			if (!isInBrushMode)
			{
				isManualChange = true;
				if (!isManualChange || !RegistryAccess.SlidersAreRealtime)
				{
					SetWaitingCursor(true);
				}
				Thread thread = new Thread(delegate()
				{
					ToneMapPreview(doSaveSettings: true, onlyReplacement: true);
				});
				thread.Start();
				isManualChange = false;
			}
			previewForm.SetBlendingOpacity(opacity);
		}

		/// <summary>
		/// Starts a new selective adjustment in the preview with its adjustment settings reset,
		/// then updates which brush tool controls are enabled.
		/// </summary>
		private void AddNewSelection(object sender, EventArgs e)
		{
			previewForm.AddNewSelection(resetCurrentAdjustmentSettings: true);
			brushToolForm.SetControlsEnability(false, false, true);
		}

		private void UndoLastSelection(object sender, EventArgs e)
		{
			previewForm.UndoLastSelection();
		}

		private void BrushChanged(object sender, BrushArgs args)
		{
			previewForm.SetBrushSettings(args);
		}

		/// <summary>
		/// Handles the brush tool window closing. It restores the color or blending settings saved
		/// by BrushModeEntered, reading isInColorMode before it is cleared, then takes the
		/// settings, preview and preset windows out of brush mode.
		/// </summary>
		private void BrushModeLeft(object sender, FormClosingEventArgs e)
		{
			if (prevColorSettings != null)
			{
				if (isInColorMode)
				{
					tmForm.SetColorSettings(prevColorSettings);
				}
				else
				{
					tmForm.SetBlendingSettings(prevColorSettings);
				}
			}
			// Cleared so that a later exit without a new entry restores nothing.
			prevColorSettings = null;
			isInBrushMode = (isInColorMode = false);
			tmForm.SetBrushModeEnability(isBrushMode: false, isColorMode: false);
			previewForm.EnableZoomButtons = true;
			previewForm.BrushModeChanged(bShow: false, lassoMode: false, colorMode: false, null);
			presetForm.SetControlsEnability(enableButtons: true);
		}

		/// <summary>
		/// Enters brush or lasso editing for color (isColorMode true) or blending adjustments.
		/// Current values come from the tone-mapping control's settings when tone mapping,
		/// otherwise from the slider settings.
		/// </summary>
		private void BrushModeEntered(bool isColorMode)
		{
			SetWaitingCursor(true);
			isInBrushMode = true;
			isInColorMode = isColorMode;
			SharedProcessingSettings sharedProcessingSettings = null;
			sharedProcessingSettings = ((!IsToneMapping) ? tmForm.GetSliderSettings() : tmForm.CurrentToneMappingControl.CurrentSettings);
			// Saved so BrushModeLeft can put the global values back once the local adjustment is
			// finished.
			if (isColorMode)
			{
				prevColorSettings = sharedProcessingSettings.GetColorSettings();
			}
			else
			{
				prevColorSettings = sharedProcessingSettings.GetBlendingSettings();
			}
			brushToolForm.Init(isColorMode);
			// In lasso mode the sliders start from defaults, with saturation 0 for color or
			// opacity 50 for blending. ToneMappingSettingsChanged is detached while these defaults
			// are applied and attached again afterwards.
			if (brushToolForm.IsLassoMode)
			{
				tmForm.SettingsChanged -= ToneMappingSettingsChanged;
				SharedProcessingSettings defaultSettings = new SharedProcessingSettings();
				((XmpSettings)defaultSettings).SetDefault();
				if (isColorMode)
				{
					defaultSettings.GlobalSaturation = 0f;
				}
				else
				{
					defaultSettings.BlendOpacity = 50f;
				}
				if (isInColorMode)
				{
					tmForm.SetColorSettings(defaultSettings);
				}
				else
				{
					tmForm.SetBlendingSettings(defaultSettings);
				}
				tmForm.SettingsChanged += ToneMappingSettingsChanged;
			}
			Point locationForBrushToolWindow = tmForm.GetLocationForBrushToolWindow(isColorMode, brushToolForm.Height);
			// A negative Y means the tool window would start above the screen. Collapsing its help
			// box shortens the window, and the position is requested again with the new height.
			if (locationForBrushToolWindow.Y < 0)
			{
				brushToolForm.HelpBox.Expanded = false;
				locationForBrushToolWindow = tmForm.GetLocationForBrushToolWindow(isColorMode, brushToolForm.Height);
			}
			brushToolForm.Location = locationForBrushToolWindow;
			// Blocks until smoothImageCalculationDone is signalled, so the brush tool appears only
			// after that calculation; the waiting cursor covers the wait.
			smoothImageCalculationDone.WaitOne();
			SetWaitingCursor(false);
			brushToolForm.Show();
			brushToolForm.SetControlsEnability(false, false, previewForm.HasSelectiveAdjustment);
			tmForm.SetBrushModeEnability(isBrushMode: true, isColorMode);
			// The brush is shown only outside lasso mode. The preview receives the settings read
			// before any lasso defaults were applied.
			previewForm.BrushModeChanged(!brushToolForm.IsLassoMode, brushToolForm.IsLassoMode, isColorMode, isColorMode ? sharedProcessingSettings.GetColorSettings() : sharedProcessingSettings.GetBlendingSettings());
			presetForm.SetControlsEnability(enableButtons: false);
		}

		/// <summary>
		/// Moves every child control from one container to another, keeping their order. Index 0 is
		/// taken each time because removing a control shifts the rest down; the loop ends when the
		/// source is empty.
		/// </summary>
		private static void MoveControlsHierarchy(Control srcContainer, Control destContainer)
		{
			while (srcContainer.Controls.Count > 0)
			{
				Control control = srcContainer.Controls[0];
				srcContainer.Controls.Remove(control);
				destContainer.Controls.Add(control);
			}
		}

		/// <summary>
		/// Builds the unified layout. Three panels sit side by side in the preview form: settings
		/// at x 0, the preview next to it, then the preset thumbnails. The controls of the
		/// settings, preview and preset windows are moved into those panels, the two other windows
		/// are hidden, and size handlers keep the panels sized.
		/// </summary>
		private void MoveFormsIntoPreview()
		{
			pnlSettings = new Panel();
			pnlPreview = new Panel();
			pnlThumbs = new Panel();
			pnlSettings.Size = tmForm.Size;
			// A vertical preset strip needs extra width beside the preview; otherwise its height
			// is counted.
			int extraWidth = 0;
			int extraHeight = 0;
			if (presetForm.IsVertical)
			{
				extraWidth += presetForm.Width;
			}
			else
			{
				extraHeight += presetForm.Height;
			}
			// The preview panel is 14 pixels shorter than the preview form.
			pnlPreview.Size = new Size(previewForm.Width, previewForm.Height - 14);
			pnlSettings.Location = Point.Empty;
			pnlPreview.Location = new Point(pnlSettings.Width, 0);
			pnlThumbs.Location = new Point(pnlSettings.Width + pnlPreview.Width, 0);
			pnlThumbs.Size = presetForm.ClientSize;
			// Attached before the form is resized below, so those size changes already run
			// HandlePreviewFormSizeChanged.
			previewForm.Resize += HandlePreviewFormSizeChanged;
			previewForm.SizeChanged += HandlePreviewFormSizeChanged;
			// Unless unified mode has a stored sticky size and fit-to-window is off, the form is
			// widened by the settings width and a vertical preset strip, then stretched down to
			// the bottom of its screen's working area. The first and last branches compute the
			// same size.
			if (RegistryAccess.IsUnifiedMode && RegistryAccess.PreviewSizeFitToWindow)
			{
				previewForm.Size = new Size(previewForm.Width + tmForm.Width + extraWidth, Screen.FromControl(previewForm).WorkingArea.Height - previewForm.Top);
			}
			else if (RegistryAccess.IsUnifiedMode && stickyPreviewSize.Width > 0 && stickyPreviewSize.Height > 0)
			{
				previewForm.Size = stickyPreviewSize;
			}
			else
			{
				previewForm.Size = new Size(previewForm.Width + tmForm.Width + extraWidth, Screen.FromControl(previewForm).WorkingArea.Height - previewForm.Top);
			}
			// Clamped so the widened form does not exceed the working area of its screen.
			Rectangle workingArea = Screen.FromControl(previewForm).WorkingArea;
			if (workingArea.Width < previewForm.Width)
			{
				previewForm.Width = workingArea.Width;
			}
			if (workingArea.Height < previewForm.Height)
			{
				previewForm.Height = workingArea.Height;
			}
			// The original minimum is kept so HandlePresetThumbnailsSizeChange can rebuild the
			// minimum from it. The minimum height is at most 600, and less when the main form's
			// client area ends higher. The minimum width adds the settings panel and vertical
			// presets, and is at least QVDIM2.
			previewFormMinSize = previewForm.MinimumSize;
			Rectangle mainWorkingArea = Screen.FromControl(MainForm.Instance).WorkingArea;
			int minHeight = Math.Min(600, mainWorkingArea.Y + mainWorkingArea.Height - MainForm.Instance.RealClientRectangle.Top);
			previewForm.MinimumSize = new Size(Math.Max(QVDIM2, previewForm.MinimumSize.Width + pnlSettings.Width + extraWidth), minHeight);
			// Reparenting must happen before the panels are added to the preview form. Otherwise
			// the first call would also move the new panels into pnlPreview.
			MoveControlsHierarchy(previewForm, pnlPreview);
			MoveControlsHierarchy(tmForm, pnlSettings);
			MoveControlsHierarchy(presetForm, pnlThumbs);
			previewForm.Controls.Add(pnlSettings);
			previewForm.Controls.Add(pnlPreview);
			previewForm.Controls.Add(pnlThumbs);
			previewForm.SetDarkBackgroundScheme();
			// The source windows are hidden, and their ContainerForUX now points to the panels
			// that host their controls.
			tmForm.Visible = (presetForm.Visible = false);
			presetForm.ContainerForUX = pnlThumbs;
			tmForm.ContainerForUX = pnlSettings;
			previewForm.ContainerForUX = pnlPreview;
			pnlThumbs.SizeChanged += HandlePresetThumbsSizeChanged;
			presetForm.ThumbnailsSizeChanged += HandlePresetThumbnailsSizeChange;
			pnlSettings.SizeChanged += HandleSettingsPanelSizeChanged;
			// Baseline for HandlePreviewFormSizeChanged, which grows or shrinks the preview panel
			// by the form's width change measured from this size.
			initPanelPreviewSize = pnlPreview.Size;
			pnlThumbs.MouseWheel += HandleMouseWheelOnThumbnails;
			previewForm.SetControlLocationAndVisibility();
			pnlSettings.BackColor = QuarevelConstants.ColorBackDark;
			pnlThumbs.BackColor = QuarevelConstants.ColorBackDark;
			pnlPreview.BackColor = QuarevelConstants.ColorBackDarker;
			tmForm.UpdateControlsSizeAndVisibility(allowExpand: true);
			presetForm.UpdateControlsSize();
			previewForm.SetDispImageSizeToFitPreview();
			// Key presses seen by the preview form are forwarded to the preset form.
			previewForm.ProcessCmdKeyEvent += PreviewFormProcessCmdKey;
		}

		private void PreviewFormProcessCmdKey(ref Message msg, Keys keyData)
		{
			presetForm.TreatKeyDown(new KeyEventArgs(keyData));
		}

		/// <summary>
		/// Keeps the unified form wide enough for the preset thumbnails after they change size. If
		/// the three panels together are wider than the main form's client area, the preview panel
		/// gives up the excess. Example: settings 300, preview 1200 and thumbs 500 against 1800
		/// give an overflow of 200 and a 1000-wide preview.
		/// </summary>
		private void HandlePresetThumbnailsSizeChange(object sender, EventArgs e)
		{
			int totalWidth = pnlSettings.Width + pnlPreview.Width + pnlThumbs.Width;
			// The minimum height here is fixed at 600, unlike the screen-dependent value set in
			// MoveFormsIntoPreview.
			previewForm.MinimumSize = new Size(Math.Max(QVDIM2, previewFormMinSize.Width + pnlSettings.Width + pnlThumbs.Width), 600);
			if (totalWidth > MainForm.Instance.RealClientSize.Width)
			{
				// Size handlers are detached so setting ClientSize does not make
				// HandlePreviewFormSizeChanged recompute the preview width from its baseline and
				// undo the shrink. They are attached again at the end.
				previewForm.Resize -= HandlePreviewFormSizeChanged;
				previewForm.SizeChanged -= HandlePreviewFormSizeChanged;
				int overflow = totalWidth - MainForm.Instance.RealClientSize.Width;
				pnlPreview.Width -= overflow;
				previewForm.ClientSize = new Size(pnlSettings.Width + pnlPreview.Width + pnlThumbs.Width, Math.Max(Math.Max(pnlPreview.Height, pnlSettings.Height), pnlThumbs.Height));
				pnlThumbs.Location = new Point(pnlSettings.Width + pnlPreview.Width, pnlThumbs.Top);
				previewForm.SetControlLocationAndVisibility();
				previewForm.Resize += HandlePreviewFormSizeChanged;
				previewForm.SizeChanged += HandlePreviewFormSizeChanged;
			}
			else
			{
				// Otherwise the client area is sized to the panels' total width and the height of
				// the tallest panel.
				previewForm.ClientSize = new Size(pnlSettings.Width + pnlPreview.Width + pnlThumbs.Width, Math.Max(Math.Max(pnlPreview.Height, pnlSettings.Height), pnlThumbs.Height));
			}
		}

		/// <summary>
		/// Lays the panels out again after the form is resized. The preview panel takes the whole
		/// width change relative to the layout at setup. Example: client width 1900 with settings
		/// 300, baseline preview 1000 and thumbs 400 gives a delta of 200, a 1200-wide preview and
		/// thumbs at x 1500.
		/// </summary>
		private void HandlePreviewFormSizeChanged(object sender, EventArgs e)
		{
			int widthDelta = previewForm.ClientSize.Width - (pnlSettings.Width + initPanelPreviewSize.Width + pnlThumbs.Width);
			pnlPreview.Size = new Size(initPanelPreviewSize.Width + widthDelta, previewForm.ClientSize.Height - 14);
			pnlThumbs.Size = new Size(pnlThumbs.Width, previewForm.ClientSize.Height);
			pnlThumbs.Location = new Point(pnlSettings.Width + pnlPreview.Width, pnlThumbs.Top);
			// Minimum and maximum sizes are cleared first so the settings panel can take the full
			// client height.
			pnlSettings.MinimumSize = (pnlSettings.MaximumSize = Size.Empty);
			pnlSettings.Size = new Size(pnlSettings.Width, previewForm.ClientSize.Height);
		}

		private void HandleMouseWheelOnThumbnails(object sender, MouseEventArgs e)
		{
			presetForm.HandleMouseWheel(e);
		}

		/// <summary>
		/// Resizing the settings panel re-lays out its controls without letting them expand.
		/// </summary>
		private void HandleSettingsPanelSizeChanged(object sender, EventArgs e)
		{
			tmForm.UpdateControlsSizeAndVisibility(allowExpand: false);
		}

		private void HandlePresetThumbsSizeChanged(object sender, EventArgs e)
		{
			presetForm.UpdateControlsSize();
		}

		/// <summary>
		/// Ends a preview selection. It re-enables what PreviewFormStartSelection disabled, reloads
		/// the preview image at previewFactor, and refreshes the histogram when its window exists.
		/// </summary>
		private void PreviewFormEndSelection(object sender, EventArgs args)
		{
			allowGUIcalls = true;
			previewForm.DisplayRefresh = false;
			previewForm.EnableZoomButtons = true;
			tmForm.EnableSettings(value: true);
			previewForm.SetPhoto(previewLdr.GetNewRef(), previewFactor);
			previewForm.DisplayImage.ZoomFactor = previewFactor;
			if (histoForm != null)
			{
				histoForm.SetHistogram();
			}
			SetWaitingCursor(false);
		}

		/// <summary>
		/// Starts a preview selection by freezing display refresh, the zoom buttons, the settings
		/// and GUI calls until PreviewFormEndSelection.
		/// </summary>
		private void PreviewFormStartSelection(object sender, EventArgs args)
		{
			previewForm.DisplayRefresh = false;
			previewForm.EnableZoomButtons = false;
			tmForm.EnableSettings(value: false);
			allowGUIcalls = false;
			int currentSubMethodIndex = tmForm.CurrentSubMethodIndex;
			if (IsToneMapping)
			{
				if (RealInputGenerator == null)
				{
					return;
				}
				_ = mappers[currentSubMethodIndex];
			}
			else
			{
				_ = blenders[currentSubMethodIndex];
			}
		}

		/// <summary>
		/// Applies a slider change and starts a preview render; while updating is set, the change
		/// is ignored. In brush mode only the color or blending part of the slider settings becomes
		/// the current local adjustment. Otherwise the whole settings are copied into the current
		/// mapper or blender.
		/// </summary>
		private void ToneMappingSettingsChanging(bool manual)
		{
			if (updating)
			{
				return;
			}
			changingValuesFinished = false;
			settingsChanged = true;
			bool applyBlendingOnly = false;
			if (isInBrushMode)
			{
				SharedProcessingSettings localAdjustmentSettings = null;
				SharedProcessingSettings sliderSettings = null;
				sliderSettings = ((!IsToneMapping) ? tmForm.GetSliderSettings() : tmForm.CurrentToneMappingControl.CurrentSettings);
				localAdjustmentSettings = ((!isInColorMode) ? sliderSettings.GetBlendingSettings() : sliderSettings.GetColorSettings());
				previewForm.SetCurrentLocalAdjustmentSettings(localAdjustmentSettings);
			}
			else
			{
				UnRegisterSettingsChangedHook();
				XmpSettings xmpSettings = null;
				if (IsToneMapping)
				{
					xmpSettings = tmForm.CurrentToneMappingControl.CurrentSettings;
					CurrentMapper.CurrentSettings.SetParams(xmpSettings.GetParams());
				}
				else
				{
					xmpSettings = tmForm.GetSliderSettings();
					((XmpSettings)CurrentBlender.CurrentSettings).ApplySettings(xmpSettings);
				}
				// The preset selection is updated through Invoke, so it runs on the settings
				// window's UI thread.
				tmForm.Invoke((MethodInvoker)delegate
				{
					tmForm.SetSelectedPresetControl();
				});
				// Detects a change of opacity alone. A copy of the new settings gets the previous
				// opacity; if it then equals the previous settings, only opacity moved, and the
				// render can use onlyReplacement. Working on copies leaves both stored settings
				// objects unchanged.
				if (((SharedProcessingSettings)xmpSettings).BlendOpacity != ((SharedProcessingSettings)previousUpdateSettings).BlendOpacity)
				{
					SharedProcessingSettings currentCopy = (SharedProcessingSettings)xmpSettings.GetCopy();
					SharedProcessingSettings previousCopy = (SharedProcessingSettings)previousUpdateSettings.GetCopy();
					currentCopy.BlendOpacity = previousCopy.BlendOpacity;
					if (currentCopy.Equals(previousCopy))
					{
						applyBlendingOnly = true;
					}
				}
				if (xmpSettings != null)
				{
					CheckSameCoreHdrParam(xmpSettings.MethodNumber);
				}
				RegisterSettingsChangedHook();
			}
			// The waiting cursor is shown unless this is a manual change with realtime sliders.
			// The render itself runs on a new thread.
			isManualChange = manual;
			if (!isManualChange || !RegistryAccess.SlidersAreRealtime)
			{
				SetWaitingCursor(true);
			}
			Thread thread = new Thread(delegate()
			{
				ToneMapPreview(doSaveSettings: true, onlyReplacement: applyBlendingOnly);
			});
			thread.Start();
			isManualChange = false;
		}

		/// <summary>
		/// Marks the preset box that matches the settings in use; the tab-change handler below does
		/// the same.
		/// </summary>
		private void PresetCategoryChanged(object sender, EventArgs e)
		{
			presetForm.SetSelectedBox(CurrentlyUsedSettings);
		}

		private void PresetFormPresetTabChanged(object sender, EventArgs e)
		{
			presetForm.SetSelectedBox(CurrentlyUsedSettings);
		}

		private void PresetFormThumbnailsZoomClicked(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Docks settings on the left, moves the windows that share the preview's screen into
		/// place, clears their sticky locations and zooms the preview to fit. Settings are
		/// repositioned only outside unified mode, and only when they share the preview's screen or
		/// a virtual monitor is used.
		/// </summary>
		private void FitPreview(object sender, EventArgs e)
		{
			presetForm.FitPreview = true;
			settingsDockType = SettingsDockType.Left;
			if (!RegistryAccess.IsUnifiedMode && (Screen.FromControl(tmForm).Equals(Screen.FromControl(previewForm)) || RegistryAccess.UsesVirtualMonitor))
			{
				SetAdjustmentsPanelPosition();
				if (tmForm.Height != MainForm.Instance.RealClientRectangle.Height)
				{
					tmForm.FitInMainForm();
				}
			}
			if (Screen.FromControl(presetForm).Equals(Screen.FromControl(previewForm)))
			{
				SetPresetThmbnailsPosition();
			}
			SetPreviewFormPosition();
			if (Screen.FromControl(tmForm).Equals(Screen.FromControl(previewForm)))
			{
				RegistryAccess.SetStickyLocation(tmForm.Name, RegistryAccess.UndefinedPoint);
			}
			RegistryAccess.SetStickyLocation(previewForm.Name, RegistryAccess.UndefinedPoint);
			if (Screen.FromControl(presetForm).Equals(Screen.FromControl(previewForm)))
			{
				RegistryAccess.SetStickyLocation(presetForm.Name, RegistryAccess.UndefinedPoint);
			}
			CalculatePreviewFitSize(out var size, out var zoomFactor);
			// If neither the computed fit size nor the form size has changed since the last fit, a
			// repeated click resets the zoom factor to 1 instead. Otherwise the fit zoom is
			// applied and both sizes are remembered.
			if (!previousFitSize.Equals(fitSize) || !previousPreviewSize.Equals(previewForm.Size))
			{
				previewForm.ChangeZoomLevel(size, zoomFactor);
				previousFitSize = fitSize;
				previousPreviewSize = previewForm.Size;
			}
			else if (previewForm.ZoomFactor != 1f)
			{
				previewForm.ResetSize(1f);
			}
		}

		/// <summary>
		/// Moves the preview form to the top-left of the best free area without moving other
		/// panels, then derives the zoom level and zoomFactor for it. The pixel size found is
		/// stored in fitSize for FitPreview's comparison.
		/// </summary>
		private void CalculatePreviewFitSize(out int size, out float zoomFactor)
		{
			BestFitAreaForPreview area = BestFitRectForPreviewWindow(isOkToMovePanels: false);
			previewForm.Left = area.xBest;
			previewForm.Top = area.yBest;
			size = 0;
			zoomFactor = 1f;
			SizeLevelForPreviewDim(ref area, out size, out zoomFactor, out var width, out var height);
			fitSize = new Size(width, height);
		}

		/// <summary>
		/// Finds the zoom level as the number of 1.2x steps from initPreviewDimension that still
		/// fit the area, clamped to the form's minimum and maximum levels. Example, growing from
		/// 800x600 into a 1500-wide area with height permitting: 960, 1152, 1382, then 1658
		/// overshoots at level 4. One step is undone, giving level 3 and width 1381.
		/// </summary>
		private void SizeLevelForPreviewDim(ref BestFitAreaForPreview area, out int size, out float zoomFactor, out int width, out int height)
		{
			size = 0;
			zoomFactor = 1f;
			// Space below the largest image rectangle, counted in the height check together with
			// the image's screen Y.
			int bottomMargin = previewForm.ClientSize.Height - previewForm.MaxPreviewImageRectangle.Bottom;
			int previewWidth = initPreviewDimension.Width;
			int previewHeight = initPreviewDimension.Height;
			if (previewWidth < area.wBest)
			{
				while (previewWidth < area.wBest && previewHeight + previewForm.DisplayImage.PointToScreen(Point.Empty).Y + bottomMargin < area.hBest)
				{
					previewWidth = (int)((float)previewWidth * 1.2f);
					previewHeight = (int)((float)previewHeight * 1.2f);
					size++;
				}
				size--;
				previewWidth = (int)((float)previewWidth / 1.2f);
				previewHeight = (int)((float)previewHeight / 1.2f);
			}
			else
			{
				// If the image is too large, it shrinks by 1.2 until both dimensions fit, which
				// gives a negative level.
				while (previewWidth > area.wBest || previewHeight > area.hBest)
				{
					previewWidth = (int)((float)previewWidth / 1.2f);
					previewHeight = (int)((float)previewHeight / 1.2f);
					size--;
				}
			}
			if (size < previewForm.MinimumZoomLevel)
			{
				size = previewForm.MinimumZoomLevel;
			}
			if (size > previewForm.MaximumZoomLevel)
			{
				size = previewForm.MaximumZoomLevel;
			}
			// When the image ends smaller than the area in both directions, width and height are
			// scaled by one ratio to fill it, capped so neither exceeds the model image size. In
			// unified mode the settings and preset widths come off the available width: from the
			// panels once they are built, or from the windows' own widths before that. The height
			// also loses the frame, image top, bottom margin and 8 pixels.
			if (previewWidth < area.wBest && previewHeight < area.hBest)
			{
				float widthRatio = (float)Math.Min(area.wBest, modelImage.Width) / (float)previewWidth;
				if (RegistryAccess.IsUnifiedMode && pnlSettings != null && pnlThumbs != null)
				{
					widthRatio = (float)Math.Min(area.wBest - pnlSettings.Width - pnlThumbs.Width, modelImage.Width) / (float)previewWidth;
				}
				else if (RegistryAccess.IsUnifiedMode && (pnlSettings == null || pnlThumbs == null))
				{
					int presetsWindowWidth = presetForm.GetPresetsWindowWidth();
					int settingsWindowWidth = tmForm.GetSettingsWindowWidth();
					widthRatio = (float)Math.Min(area.wBest - settingsWindowWidth - presetsWindowWidth, modelImage.Width) / (float)previewWidth;
				}
				int frameHeight = previewForm.Height - previewForm.ClientSize.Height;
				float heightRatio = (float)Math.Min(area.hBest - frameHeight - previewForm.MaxPreviewImageRectangle.Top - bottomMargin - 8, modelImage.Height) / (float)previewHeight;
				float ratio = Math.Min(widthRatio, heightRatio);
				previewWidth = (int)((float)previewWidth * ratio) - (previewForm.FormStyle.BorderWidth.Left + previewForm.FormStyle.BorderWidth.Right);
				previewHeight = (int)Math.Ceiling(previewHeight * ratio) - 1;
			}
			width = previewWidth;
			height = previewHeight;
		}

		/// <summary>
		/// Finds where the preview window can go. In unified mode this is the main form's client
		/// area, from its top-left to the bottom-right of the working area. Otherwise the settings
		/// and vertical preset windows count as obstacles only on the preview's screen and when
		/// docked or touching the preview or a screen edge. The widest horizontal gap beside them
		/// is taken, and with isOkToMovePanels the method may plan shifting panels to make room for
		/// requiredWidth.
		/// </summary>
		private BestFitAreaForPreview BestFitRectForPreviewWindow(bool isOkToMovePanels)
		{
			PresetThumbnails presetThumbnails = null;
			SettingsAdjustmentsForm settingsAdjustmentsForm = null;
			Screen screen = Screen.FromControl(previewForm);
			bool presetsAdjacent = presetsDocked || previewForm.Right == presetForm.Left || previewForm.Left == presetForm.Right || presetForm.Left == 0 || presetForm.Right == screen.WorkingArea.Right;
			bool settingsAdjacent = settingsDockType != SettingsDockType.None || previewForm.Left == tmForm.Right || previewForm.Right == tmForm.Left || tmForm.Left == 0 || tmForm.Right == screen.WorkingArea.Right;
			if (presetForm.Visible && Screen.FromControl(presetForm).Equals(screen) && presetsAdjacent)
			{
				presetThumbnails = presetForm;
			}
			if (Screen.FromControl(tmForm).Equals(screen) && settingsAdjacent)
			{
				settingsAdjustmentsForm = tmForm;
			}
			int firstPanelLeft = 0;
			int firstPanelWidth = 0;
			int secondPanelLeft = 0;
			int secondPanelWidth = 0;
			int freeWidth = 0;
			int bestWidth = 0;
			int bestLeft = 0;
			int screenLeft = screen.WorkingArea.Left;
			int screenWidth = screen.WorkingArea.Width;
			bool shiftRight = false;
			bool shiftLeft = false;
			int shiftedRightX = 0;
			int shiftedLeftX = 0;
			// Width the preview would need at its current zoom, based on fitSize once a fit has
			// been computed.
			int requiredWidth = (int)((float)CurrentBasePreviewSize.Width * previewForm.ZoomFactor);
			if (!fitSize.IsEmpty)
			{
				requiredWidth = (int)((float)fitSize.Width * previewForm.ZoomFactor);
			}
			if (RegistryAccess.IsUnifiedMode)
			{
				Rectangle workingArea = Screen.FromControl(MainForm.Instance).WorkingArea;
				BestFitAreaForPreview unifiedArea = default(BestFitAreaForPreview);
				unifiedArea.xBest = MainForm.Instance.RealClientRectangle.Left;
				unifiedArea.yBest = MainForm.Instance.RealClientRectangle.Top;
				unifiedArea.wBest = workingArea.X + workingArea.Width - unifiedArea.xBest;
				unifiedArea.hBest = workingArea.Y + workingArea.Height - unifiedArea.yBest;
				return unifiedArea;
			}
			// Orders the two panels from left to right so the gaps between them can be measured.
			if (presetThumbnails != null && presetForm.IsVertical && settingsAdjustmentsForm != null)
			{
				if (presetThumbnails.Left > settingsAdjustmentsForm.Left)
				{
					firstPanelLeft = settingsAdjustmentsForm.Left;
					firstPanelWidth = settingsAdjustmentsForm.Width;
					secondPanelLeft = presetThumbnails.Left;
					secondPanelWidth = presetThumbnails.Width;
				}
				else
				{
					firstPanelLeft = presetThumbnails.Left;
					firstPanelWidth = presetThumbnails.Width;
					secondPanelLeft = settingsAdjustmentsForm.Left;
					secondPanelWidth = settingsAdjustmentsForm.Width;
				}
			}
			else if (presetThumbnails != null && presetForm.IsVertical)
			{
				firstPanelLeft = presetThumbnails.Left;
				firstPanelWidth = presetThumbnails.Width;
			}
			else if (settingsAdjustmentsForm != null)
			{
				firstPanelLeft = settingsAdjustmentsForm.Left;
				firstPanelWidth = settingsAdjustmentsForm.Width;
			}
			// With no obstacles, the whole working area width is free.
			if (firstPanelWidth == 0 && secondPanelWidth == 0)
			{
				bestWidth = screen.WorkingArea.Width;
				bestLeft = screen.WorkingArea.Left;
			}
			else if (secondPanelWidth == 0)
			{
				// With one panel, the wider of the gaps to its left and right wins. Example: a
				// 0..1920 screen with settings at 0, width 400, gives a left gap of 0 and a right
				// gap of 1520, so the preview goes at x 400 with width 1520.
				bestWidth = firstPanelLeft - screenLeft;
				bestLeft = screenLeft;
				freeWidth = screenLeft + screenWidth - (firstPanelLeft + firstPanelWidth);
				if (freeWidth > bestWidth)
				{
					bestWidth = freeWidth;
					bestLeft = firstPanelLeft + firstPanelWidth;
				}
				// If that is not wide enough and panels may move, the panel is pushed to the
				// screen edge away from the preview, freeing the screen width minus the panel.
				if (bestWidth < requiredWidth && isOkToMovePanels)
				{
					bestWidth = screenWidth - firstPanelWidth;
					if (firstPanelLeft > previewForm.Left)
					{
						bestLeft = screenLeft;
						shiftRight = firstPanelLeft < bestLeft + bestWidth;
						if (shiftRight)
						{
							shiftedRightX = bestLeft + bestWidth;
						}
					}
					else
					{
						bestLeft = screenLeft + firstPanelWidth;
						shiftLeft = firstPanelLeft > screenLeft;
						if (shiftLeft)
						{
							shiftedLeftX = screenLeft;
						}
					}
				}
			}
			else
			{
				// With two panels, the widest of the gaps left of the first, right of the second
				// and between them wins.
				bestWidth = firstPanelLeft - screenLeft;
				bestLeft = screenLeft;
				freeWidth = screenLeft + screenWidth - (secondPanelLeft + secondPanelWidth);
				if (freeWidth > bestWidth)
				{
					bestWidth = freeWidth;
					bestLeft = secondPanelLeft + secondPanelWidth;
				}
				freeWidth = secondPanelLeft - (firstPanelLeft + firstPanelWidth);
				if (freeWidth > bestWidth)
				{
					bestWidth = freeWidth;
					bestLeft = firstPanelLeft + firstPanelWidth;
				}
				// If still too narrow, first only the second panel moves to the right edge. If
				// that is not enough, the first also moves to the left edge, and the preview takes
				// everything in between.
				if (bestWidth < requiredWidth && isOkToMovePanels)
				{
					bestWidth = screenLeft + screenWidth - (firstPanelLeft + firstPanelWidth) - secondPanelWidth;
					bestLeft = firstPanelLeft + firstPanelWidth;
					shiftRight = secondPanelLeft < screenLeft + screenWidth - secondPanelWidth;
					if (shiftRight)
					{
						shiftedRightX = screenLeft + screenWidth - secondPanelWidth;
					}
					if (bestWidth < requiredWidth)
					{
						bestWidth = screenWidth - firstPanelWidth - secondPanelWidth;
						bestLeft = screenLeft + firstPanelWidth;
						shiftLeft = firstPanelLeft > screenLeft;
						if (shiftLeft)
						{
							shiftedLeftX = screenLeft;
						}
					}
				}
			}
			int fitWidth = bestWidth;
			int fitHeight = 0;
			// On the main form's screen, and without moving panels, the height is limited by the
			// main form's client height. A horizontal preset strip further limits it to the
			// strip's top.
			if (previewForm.SameScreenAsForm(MainForm.Instance) && !isOkToMovePanels)
			{
				fitHeight = Math.Min(screen.WorkingArea.Height + screen.WorkingArea.Top, MainForm.Instance.RealClientRectangle.Height);
			}
			else
			{
				fitHeight = screen.WorkingArea.Height;
			}
			int top = previewForm.Top;
			if (presetThumbnails != null && !presetThumbnails.IsVertical)
			{
				fitHeight = presetThumbnails.Top;
			}
			// The area is trimmed to the input's aspect ratio: landscape trims the width, portrait
			// trims the height. Example: 1520x1000 at ratio 1.5 gives 1520/1.5 = 1013 > 1000, so
			// the width becomes 1500.
			float aspectRatio = (float)previewInput.Width / (float)previewInput.Height;
			if ((double)aspectRatio >= 1.0)
			{
				if ((float)fitWidth / aspectRatio > (float)fitHeight)
				{
					fitWidth = (int)((float)fitHeight * aspectRatio);
				}
			}
			else if ((float)fitHeight * aspectRatio > (float)fitWidth)
			{
				fitHeight = (int)((float)fitWidth / aspectRatio);
			}
			bool needMoveSettingsPanel = false;
			bool needMoveThumbsPanel = false;
			int xMovedSettingsPanel = 0;
			int xMovedThumbsPanel = 0;
			// Shift plans are mapped to panels by their order. With both panels present, the left
			// one takes the left shift and the other the right shift. With only one, it takes
			// whichever shift was planned.
			if (isOkToMovePanels)
			{
				if (settingsAdjustmentsForm != null && presetThumbnails != null)
				{
					if (presetThumbnails.Left > settingsAdjustmentsForm.Left)
					{
						needMoveSettingsPanel = shiftLeft;
						xMovedSettingsPanel = shiftedLeftX;
						needMoveThumbsPanel = shiftRight;
						xMovedThumbsPanel = shiftedRightX;
					}
					else
					{
						needMoveSettingsPanel = shiftRight;
						xMovedSettingsPanel = shiftedRightX;
						needMoveThumbsPanel = shiftLeft;
						xMovedThumbsPanel = shiftedLeftX;
					}
				}
				else if (settingsAdjustmentsForm == null)
				{
					needMoveThumbsPanel = shiftLeft || shiftRight;
					if (shiftedLeftX > 0)
					{
						xMovedThumbsPanel = shiftedLeftX;
					}
					else if (shiftedRightX > 0)
					{
						xMovedThumbsPanel = shiftedRightX;
					}
				}
				else if (presetThumbnails == null)
				{
					needMoveSettingsPanel = shiftLeft || shiftRight;
					if (shiftedLeftX > 0)
					{
						xMovedSettingsPanel = shiftedLeftX;
					}
					else if (shiftedRightX > 0)
					{
						xMovedSettingsPanel = shiftedRightX;
					}
				}
			}
			BestFitAreaForPreview result = default(BestFitAreaForPreview);
			result.xBest = bestLeft;
			result.yBest = top;
			result.wBest = fitWidth;
			result.hBest = fitHeight;
			if (needMoveSettingsPanel)
			{
				result.needMoveSettingsPanel = needMoveSettingsPanel;
				result.xMovedSettingsPanel = xMovedSettingsPanel;
			}
			// A thumbs move is reported only with a positive target x.
			if (needMoveThumbsPanel && xMovedThumbsPanel > 0)
			{
				result.needMoveThumbsPanel = needMoveThumbsPanel;
				result.xMovedThumbsPanel = xMovedThumbsPanel;
			}
			return result;
		}

		/// <summary>
		/// After the preset thumbnails resize, the presets, preview and thumbnails are repositioned
		/// in that order, and the current preset is marked again.
		/// </summary>
		private void PresetFormThumbnailsSizeChanged(object sender, EventArgs e)
		{
			HandlePresetFormMoving();
			SetPreviewFormPosition();
			SetPresetThmbnailsPosition();
			presetForm.SetSelectedBox(CurrentlyUsedSettings);
		}

		/// <summary>
		/// Only docked presets make the preview resize along with their height.
		/// </summary>
		private void PresetThumbnailHeightChanged(object sender, EventArgs e)
		{
			if (presetsDocked)
			{
				SetPresetThmbnailsPosition();
				SetPreviewFormSize();
			}
		}

		private void PresetThumbnailsFormShown(object sender, EventArgs e)
		{
			presetForm.SetSelectedBox(CurrentlyUsedSettings);
		}

		/// <summary>
		/// Decides whether the preset window is close enough to the main form to dock. A horizontal
		/// strip (wider than tall, or not vertical) docks when its bottom is within
		/// presetDockingMargin of the main client bottom. A vertical one docks on the side opposite
		/// the docked settings, or on either side when settings are not docked left or right.
		/// </summary>
		private bool ShouldDockPresets()
		{
			if (presetForm.Width > presetForm.Height || !presetForm.IsVertical)
			{
				return Math.Abs(presetForm.Bottom - MainForm.Instance.RealClientRectangle.Bottom) < presetDockingMargin;
			}
			bool nearRight = Math.Abs(presetForm.Right - MainForm.Instance.Right) < presetDockingMargin;
			bool nearLeft = Math.Abs(presetForm.Left - MainForm.Instance.Left) < presetDockingMargin;
			if (settingsDockType == SettingsDockType.Left)
			{
				return nearRight;
			}
			if (settingsDockType == SettingsDockType.Right)
			{
				return nearLeft;
			}
			return nearRight || nearLeft;
		}
	}
}
