/*
 * Loads control bitmaps from the assembly's resources, picking the dark-skin and high-DPI variant
 * where one exists, and keeps every result in static caches. Sprite strips are cut into single
 * state cells by the GetImage overloads. SliceImage cuts one cell into nine frame pieces, and
 * BuildJoinedControl joins those pieces again at a control's size, so a caller usually runs
 * GetImage, then SliceImage, then BuildJoinedControl. The three caches are emptied only by
 * ClearImageCache and DisposeBitmap. The class also loads embedded fonts and resizes or moves
 * controls when their text changes length.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Resources;
using System.Text;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

using Quarevel.Utils;
using Quarevel.Misc;


namespace ZaltaNix
{

	public class ControlImages
	{
		#region Data members

		/// <summary>
		/// Created on first access from the resource base name "ZaltaNix.ControlImages" in the
		/// assembly that holds this class; every image lookup below goes through it.
		/// </summary>
		public static ResourceManager ImageManager
		{
			get
			{
				if (imageManager == null)
				{
					imageManager = new ResourceManager("ZaltaNix.ControlImages", Instance.GetType().Assembly);
				}

				return imageManager;
			}
		}

		public static readonly Color DefaultFontColor = Color.FromArgb(33, 33, 33);

		/// <summary>
		/// Static brush shared by all callers; no code here disposes it.
		/// </summary>
		public static readonly Brush DefaultFontBrush = new SolidBrush(DefaultFontColor);

		public const string ImageNameQuarevelProLogo = "QuarevelProLogo";

		public const string ImageNameTabPane = "TabBox";
		public const string ImageNameTabPaneDark = "TabBoxDark";

		public const string ImageNameTabControl = "TabButtonsLRC";
		public const string ImageNameTabControlDark = "TabButtonsDarkLRC";

		// Slider control
		public const string ImageNameCursor = "SliderButtons";
		public const string ImageNameCursorSmall = "SliderButtonsSmall";
		public const string ImageNameTrail = "SliderBox";
		public const string ImageNameTrailSmall = "SliderBoxSmall";

		// Button control
		public const string ImageNameButtons = "ButtonsWorkflow";
		public const string ImageNameButtonsWorkflow = "ButtonsWorkflow";
		public const string ImageNameButtonsWorkflowNoHighlight = "ButtonsWorkflowNoHighlight";
		public const string ImageNameButtonsTutorial = "ButtonsTutorial";
		public const string ImageNameButtonsDisclosureSettings = "ButtonsDisclosureSettings";
		public const string ImageNameButtonsDisclosure = "ButtonsDisclosure";
		public const string ImageNameButtonsDisclosureAdditionalOptions = "ButtonsDisclosureAdditionalOptions";
		public const string ImageNameButtonsDisclosureArrow = "DisclosureArrow";
		public const string ImageNameButtonsDisclosureArrowExpanded = "DisclosureArrowExpanded";
		public const string ImageNameButtonsDisclosureArrowDark = "DisclosureDarkArrow";
		public const string ImageNameButtonsDisclosureArrowDarkExpanded = "DisclosureDarkArrowExpanded";
		public const string ImageNameButtonsProcess = "ButtonsProcess";
		public const string ImageNameButtonsProcessApply = "ButtonsProcessApply";
		public const string ImageNameButtonsProcessDark = "ButtonsProcessDark";
		public const string ImageNameButtonsOkDarkBackground = "ButtonsOkPreviewAdjust";
		public const string ImageNameButtonsOkBrighter = "ButtonsOk";
		public const string ImageNameButtonsCancel = "ButtonsCancel";
		public const string ImageNameButtonsReset = "ButtonsReset";
		public const string ImageNameButtonsTab = "ButtonsTab";
		public const string ImageNameButtonsWhite = "ButtonsWhite";
		public const string ImageNameButtonsFit = "ButtonsFit";
		public const string ImageNameButtonsSplit = "ButtonsSplit";
		public const string ImageNameButtonsBrowseLoad = "ButtonsBrowseLoad";
		public const string ImageNameButtonsApplyCrop = "ButtonsApplyCrop";
		public const string ImageNameButtonsPreviewDeghosting = "ButtonsPreviewDeghosting";

		// GroupBox control
		public const string ImageNameGroupBox = "GroupBox";
		public const string ImageNameGroupBoxWorkflow = "GroupBoxWorkflow";
		public const string ImageNameGroupBoxMainTools = "GroupBoxMainTools";
		public const string ImageNameGroupBoxTutorial = "GroupBoxTutorial";
		public const string ImageNameGroupBoxSettings = "GroupBoxSettings";
		public const string ImageNameGroupBoxSettingsSingle = "GroupBoxSettingsSingle";
		public const string ImageNameGroupBoxSettingsClosed = "GroupBoxSettingsClosed";
		public const string ImageNameGroupBoxPreview = "GroupBoxPreview";
		public const string ImageNameGroupBoxHelp = "GroupBoxHelp";
		public const string ImageNameGroupBoxLightingAdjustments = "GroupBoxLightingAdjustments";
		public const string ImageNameGroupBoxTab = "TabBox";

		// RadioButton control
		public const string ImageNameRadioButtons = "RadioButtons";

		// CheckBox control
		public const string ImageNameCheckBox = "CheckBox";
		public const string ImageNameCheckBoxSmall = "CheckBoxSmall";

		// ComboBox control
		public const string ImageNameComboBoxGlyph = "ComboGlyph";
		public const string ImageNameComboBoxGlyphSmall = "ComboGlyphSmall";
		public const string ImageNameComboBox = "ComboBox";
		public const string ImageNameComboBoxSmall = "ComboBoxSmall";

		// Custom buttons
		public const string ImageNameButtonRound = "ButtonsRound";
		public const string ImageNameButtonsAction = "ButtonsAction";
		public const string ImageNameButtonsLightSmoothing = "ButtonsLightSmoothing";

		// Other controls
		public const string ImageNameButtonsUndo = "ButtonsUndoGlyph";
		public const string ImageNameButtonsRedo = "ButtonsRedoGlyph";

		public const string ImageNameButtonsUndoSmall = "ButtonsUndoSmallGlyph";
		public const string ImageNameButtonsRedoSmall = "ButtonsRedoSmallGlyph";

		public const string ImageNameButtonsZoomIn = "ButtonsZoomInGlyph";
		public const string ImageNameButtonsZoomOut = "ButtonsZoomOutGlyph";

		public const string ImageNameButtonsBrush = "ButtonsBrush";

		public const string ImageNameScrollbar = "ScrollBar";
		public const string ImageNameScrollbar_Flat = "ScrollBar_Flat";
		public const string ImageNameScrollbarSmall = "ScrollBarSmall";
		public const string ImageNameScrollbarPME = "ScrollBar_PME";

		public const string ImageNameStarUnrated = "StarUnrated";
		public const string ImageNameStarHighlighted = "StarHighlighted";
		public const string ImageNameStarRated = "StarRated";

		public const string ImageNameFinishingContrastIcon = "FinishingContrast";
		public const string ImageNameFinishingCropIcon = "FinishingCrop";
		public const string ImageNameFinishingSharpenIcon = "FinishingSharpen";
		public const string ImageNameFinishingStraightenIcon = "FinishingStraighten";

		public const string ImageNameButtonHdrZoomIn = "hdr-zoom-in";
		public const string ImageNameButtonHdrZoomOut = "hdr-zoom-out";

		public const string ImageNameButtonPlusEV = "ev-plus";
		public const string ImageNameButtonMinusEV = "ev-minus";

		public const string ImageNameHistogramButton = "histogram";

		public const string ImageNameHelpButton = "mode-help";

		// Form buttons
		public const string ImageNameFormButtonsClose = "Windowframe_Close_buttons";
		public const string ImageNameFormButtonsMinimize = "Windowframe_Min_buttons";
		public const string ImageNameFormButtonsRestore = "Windowframe_Restore_buttons";
		public const string ImageNameFormButtonsMaximize = "Windowframe_Max_buttons";
		public const string ImageNameFormTitle = "Windowframe_Titlebar";

		public const string ImageNameFormButtonsImagePrefixBig = "TitleBig";
		public const string ImageNameFormButtonsImagePrefixSmall = "TitleSmall";
		public const string ImageNameFormButtonsForClose = "Close";
		public const string ImageNameFormButtonsForMax = "Max";
		public const string ImageNameFormButtonsForRestore = "Restore";
		public const string ImageNameFormButtonsForMin = "Min";
		public const string ImageNameFormButtonsForTouchScreen = "_TouchScreen";

		// Form title bars
		public const string ImageNameFormTitleBarLarge_TouchScreen = "Windowframe_Titlebar_30px";
		public const string ImageNameFormTitleBarLarge = "Windowframe_Titlebar_30px";
		public const string ImageNameFormTitleBarSmall = "Windowframe_Titlebar_22px";

		// Suffix, UI resource names
		public const string DarkSkinSuffix = "_Dark";

		public const string ImageNameHelpIcon = "HelpIcon";
		public const string ImageNameFolderIcon = "FolderIcon";

		public const string DefaultFontName = "Tahoma";
			
		#endregion


		#region Methods for DLLImport calls to the Win32 AddFontMemResourceEx API

		/// <summary>
		/// gdi32 call that installs a font from memory for the process; pcFonts receives the number
		/// of fonts added. GetFont passes each embedded font to it before adding it to the private
		/// collection.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("gdi32.dll")]
		static extern IntPtr AddFontMemResourceEx(IntPtr pbFont, uint cbFont,
		    IntPtr pdv, [System.Runtime.InteropServices.In] ref uint pcFonts);

		#endregion
		
		#region Data members

		/// <summary>
		/// Lazily created by Instance. In this code it only supplies GetType().Assembly for
		/// resource lookups.
		/// </summary>
		private static ControlImages instance;
		/// <summary>
		/// Keyed by resolved resource names such as "HelpIcon_Dark@2x", by
		/// "&lt;name&gt;Light&lt;level&gt;" for brightened copies, and by crop keys from the cell
		/// overload of GetImage.
		/// </summary>
		private static Dictionary<string, Bitmap> bitmaps = new Dictionary<string, Bitmap>();
		/// <summary>
		/// Three levels deep: source bitmap reference, then item Size, then cell index, ending in
		/// the nine-piece array from SliceImage.
		/// </summary>
		private static Hashtable slicedImages = new Hashtable();
		/// <summary>
		/// Keyed by the piece array reference, giving a Hashtable from control Size to the joined
		/// bitmap.
		/// </summary>
		private static Hashtable builtImages = new Hashtable();

		private static ResourceManager imageManager;

		private static System.Drawing.Text.PrivateFontCollection customFonts = null;
		#endregion

		#region Constructor

		public static ControlImages Instance
		{
			get
			{
				if (ControlImages.instance == null)
				{
					ControlImages.instance = new ControlImages();
				}

				return ControlImages.instance;
			}
		}

		private ControlImages()
		{
		}
		#endregion



		/// <summary>
		/// Empties only the bitmap dictionary; sliced and joined caches stay, and the removed
		/// bitmaps are not disposed.
		/// </summary>
		public void ClearImageCache()
		{
			bitmaps.Clear();
		}

		/// <summary>
		/// Tries up to four resource names in turn, checking the cache before each resource read,
		/// and stops at the first hit. For "HelpIcon" with the dark skin at DPI ratio 1.5 the order
		/// is "HelpIcon_Dark@2x", "HelpIcon_Dark", "HelpIcon@2x", "HelpIcon". With the light skin
		/// the first and third names match. When lightLevel &gt; 0 every cache check uses the
		/// light-level key instead.
		/// </summary>
		public static Bitmap GetImage(
			string imgResourceName,
			float lightLevel,
			bool loadHighDpiIfNeeded)
		{
			string lightLevelBmName = string.Format("{0}Light{1}", imgResourceName, lightLevel);
			
			// cosmetic: if it's UI skin-independent, drop the _Dark suffix
			if (imgResourceName.Contains(DarkSkinSuffix) && (Bitmap)ImageManager.GetObject(imgResourceName) == null)
			{
				imgResourceName = imgResourceName.Replace(DarkSkinSuffix, "");
			}

			string resourceNameLowDpi = imgResourceName;
			string resourceNameApplySkinSuffix = GetSkinDependentFileName(imgResourceName, !RegistryAccess.UseLightUISkin);
			string resourceNameApplySkin = loadHighDpiIfNeeded ? GetHiResVersionFileName(resourceNameApplySkinSuffix) : resourceNameApplySkinSuffix;
			string resourceNameNoSkin = loadHighDpiIfNeeded ? GetHiResVersionFileName(resourceNameLowDpi) : resourceNameLowDpi;

			// check if the bitmap was previously loaded and stored in the cache (per the type of skin it has)
			// imgResourceName might be something like 'HelpIcon_Dark'
			// try to load the hi DPI version and fall back to the version needed if file doesn't exist
			string dictionaryKey = resourceNameApplySkin;

			// A cache hit returns the shared instance; callers draw with it and must not dispose
			// it.
			if (bitmaps.ContainsKey(lightLevel > 0 ? lightLevelBmName : dictionaryKey))
			{
				return bitmaps[lightLevel > 0 ? lightLevelBmName : dictionaryKey];
			}

			Bitmap bmp = (Bitmap)ImageManager.GetObject(dictionaryKey);
			if (bmp == null)
			{
				dictionaryKey = resourceNameApplySkinSuffix;
				if (bitmaps.ContainsKey(lightLevel > 0 ? lightLevelBmName : dictionaryKey))
				{
					return bitmaps[lightLevel > 0 ? lightLevelBmName : dictionaryKey];
				}
				bmp = (Bitmap)ImageManager.GetObject(dictionaryKey);

				if (bmp == null)
				{
					dictionaryKey = resourceNameNoSkin;

					if (bitmaps.ContainsKey(lightLevel > 0 ? lightLevelBmName : dictionaryKey))
					{
						return bitmaps[lightLevel > 0 ? lightLevelBmName : dictionaryKey];
					}

					bmp = (Bitmap)ImageManager.GetObject(dictionaryKey);

					// If this last read also returns null, null is cached under the plain name,
					// and later calls with that name return null straight from the cache.
					if (bmp == null)
					{
						dictionaryKey = imgResourceName;

						if (bitmaps.ContainsKey(lightLevel > 0 ? lightLevelBmName : dictionaryKey))
						{
							return bitmaps[lightLevel > 0 ? lightLevelBmName : dictionaryKey];
						}

						// fallback to low dpi version
						bmp = (Bitmap)ImageManager.GetObject(dictionaryKey);
					}
				}
			}

			// The bitmap is brightened in place and stored only under the light-level key, e.g.
			// "SliderBoxLight1.2".
			if (lightLevel > 0)
			{
				ChangeLightLevel(bmp, lightLevel);
				dictionaryKey = lightLevelBmName;
			}
			
			bitmaps.Add(dictionaryKey, bmp);

			return bmp;
		}

		/// <summary>
		/// Adds "_Dark" for the dark scheme and nothing otherwise: ("CheckBox", true) gives
		/// "CheckBox_Dark".
		/// </summary>
		public static string GetSkinDependentFileName(string resourceName, bool darkScheme)
		{
			return string.Format("{0}{1}", resourceName, darkScheme ? DarkSkinSuffix : "");
		}

		private static string GetHiResVersionFileName(string resourceName)
		{
			float dpiRatioX = GraphicsUtils.DpiRatioX;

			if (dpiRatioX > 1)
			{
				string suffix = "";
				if (dpiRatioX <= 2)
				{
					suffix = "2";
				}
				else if (dpiRatioX <= 3)
				{
					suffix = "3";
				}
				else
				{
					suffix = "4";
				}

				resourceName = string.Format("{0}@{1}x", resourceName, suffix); 
			}

			return resourceName;
		}

		/// <summary>
		/// The default form: no brightening (-1) and a high-DPI variant when one exists.
		/// </summary>
		public static Bitmap GetImage(string imgResourceName)
		{
			return GetImage(imgResourceName, -1, true);
		}

		/// <summary>
		/// Copies one cell of a sprite strip at the same pixel size. Cells run along X for a
		/// horizontal strip and along Y for a vertical one. For example, a horizontal strip with
		/// index 1 and a 32x32 cell is read from x = 32. The crop is cached under a key such as
		/// "ButtonsOk_False_32_32_1".
		/// </summary>
		public static Bitmap GetImage(string imgResourceName, bool vertical, int imgIdx, Size itemSize)
		{
			Bitmap bmHighDpi = GetImage(imgResourceName);

			StringBuilder key = new StringBuilder(imgResourceName);
			key.Append("_");
			key.Append(vertical);
			key.Append("_");
			key.Append(itemSize.Width);
			key.Append("_");
			key.Append(itemSize.Height);
			key.Append("_");
			key.Append(imgIdx);
			Bitmap scaledDown = null;
			if (bitmaps.ContainsKey(key.ToString()))
			{
				scaledDown = bitmaps[key.ToString()];
			}
			else
			{
				scaledDown = new Bitmap(itemSize.Width, itemSize.Height);
				int srcX = vertical ? 0 : imgIdx * itemSize.Width;
				int srcY = vertical ? imgIdx * itemSize.Height : 0;
				Rectangle srcRec = new Rectangle(srcX, srcY, itemSize.Width, itemSize.Height);
				Graphics g = Graphics.FromImage(scaledDown);
				Point destPoint = new Point();
				g.DrawImage(bmHighDpi, new Rectangle(destPoint, itemSize), srcRec, GraphicsUnit.Pixel);
				g.Dispose();

				bitmaps.Add(key.ToString(), scaledDown);
			}

			return scaledDown;
		}

		/// <summary>
		/// Treats the strip as numberOfStates square cells and sizes each cell from the shorter
		/// side. For example, a vertical 32x128 image with 4 states gives min(32, 128/4) = 32, so
		/// each cell is 32x32.
		/// </summary>
		public static Bitmap GetImage(string imgResourceName, bool vertical, int imgIdx, int numberOfStates)
		{
			Bitmap bm = GetImage(imgResourceName);
			int itemRes = vertical ? Math.Min(bm.Width, bm.Height / numberOfStates) : Math.Min(bm.Width / numberOfStates, bm.Height);

			return GetImage(imgResourceName, vertical, imgIdx, new Size(itemRes, itemRes));
		}

		/// <summary>
		/// Takes cells as squares sized by the image's shorter side: a 128x32 horizontal strip
		/// gives four 32x32 cells.
		/// </summary>
		public static Bitmap GetImage(string imgResourceName, bool vertical, int imgIdx)
		{
			Bitmap bm = GetImage(imgResourceName);
			int itemRes = Math.Min(bm.Width, bm.Height);

			return GetImage(imgResourceName, vertical, imgIdx, new Size(itemRes, itemRes));
		}

		public static Bitmap GetImage(string imgResourceName, bool vertical)
		{
			return GetImage(imgResourceName, vertical, 0);
		}

		/// <summary>
		/// Enlarges the bitmap by an integer factor and writes it as PNG. For example, factor 8
		/// turns 16x16 into 128x128.
		/// </summary>
		private static void SaveBig(Bitmap im, string path, int factor)
		{
			int newWidth = im.Width * factor;
			int newHeight = im.Height * factor;
			Bitmap bmNew = new Bitmap(newWidth, newHeight);
			Graphics g = Graphics.FromImage(bmNew);

			Rectangle srcRec = new Rectangle(0, 0, im.Width, im.Height);
			Rectangle destRec = new Rectangle(0, 0, newWidth, newHeight);
			g.DrawImage(im, destRec, srcRec, GraphicsUnit.Pixel);

			g.Dispose();
			bmNew.Save(path, ImageFormat.Png);
		}

		public static void SaveBig(Bitmap im, string path)
		{
			SaveBig(im, path, 8);
		}

		public static void SaveBig(Bitmap im)
		{
			SaveBig(im, @"C:\Temp\test.png");
		}

		/// <summary>
		/// Cuts one cell into a 3x3 grid of bitmaps stored row by row at j + i*3: 0 to 2 are the
		/// top row, 4 is the center and 8 is the bottom-right corner. The cache key is the bitmap,
		/// itemSize and imgIdx only, so a later call that differs only in vertical or margin gets
		/// the earlier pieces back.
		/// </summary>
		public static Bitmap[] SliceImage
			(Bitmap srcImage, bool vertical, int imgIdx, Size itemSize,
			Padding margin)
		{
			Hashtable sizeH = null;
			Hashtable idxH = null;
			if (slicedImages.ContainsKey(srcImage))
			{
				sizeH = slicedImages[srcImage] as Hashtable;
				if (sizeH.ContainsKey(itemSize))
				{
					idxH = sizeH[itemSize] as Hashtable;
					if (idxH.ContainsKey(imgIdx))
					{
						return (Bitmap[])idxH[imgIdx];
					}
				}
				else
				{
					idxH = new Hashtable();
					sizeH[itemSize] = idxH;
				}
			}
			else
			{
				sizeH = new Hashtable();
				idxH = new Hashtable();
				slicedImages[srcImage] = sizeH;
				sizeH[itemSize] = idxH;
			}

			Bitmap[] newBigImages = new Bitmap[9];
			int srcX = vertical ? 0 : imgIdx * itemSize.Width;
			int srcY = vertical ? imgIdx * itemSize.Height : 0;

			int newWidth = 0, newHeight = 0;

			int tempX = 0;
			int tempY = 0;
			// For a 40x30 cell with margin 8, the columns are 8, 24 and 8 px wide and the rows 8,
			// 14 and 8 px high. The middle sizes are whatever the margins leave over.
			for (int i = 0; i < 3; ++i)
			{
				tempX = 0;
				for (int j = 0; j < 3; ++j)
				{
					if (j % 2 == 0)
					{
						newWidth = j == 0 ? margin.Left : margin.Right;
					}
					else
					{
						newWidth = itemSize.Width - margin.Left - margin.Right;
					}

					if (i % 2 == 0)
					{
						newHeight = i == 0 ? margin.Top : margin.Bottom;
					}
					else
					{
						newHeight = itemSize.Height - margin.Top - margin.Bottom;
					}

					Rectangle srcRec = new Rectangle(
						srcX + tempX,
						srcY + tempY,
						newWidth,
						newHeight);
					Rectangle destRec = new Rectangle(0, 0, newWidth, newHeight);

					newBigImages[j + (i * 3)] = new Bitmap(newWidth, newHeight);
					Graphics g = Graphics.FromImage(newBigImages[j + (i * 3)]);
					g.DrawImage(srcImage, destRec, srcRec, GraphicsUnit.Pixel);
					g.Dispose();

					tempX += newWidth;
				}
				// newHeight depends only on the row, so the last value in the inner loop is the
				// height of the whole row.
				tempY += newHeight;
			}

			idxH[imgIdx] = newBigImages;

			return newBigImages;
		}

		/// <summary>
		/// Keeps the largest working-area width and the largest height separately, and they may
		/// come from different screens. For example, 1920x1040 and 1280x1400 give 1920x1400. The
		/// result is Size.Empty when there are no screens.
		/// </summary>
		public static Size MaxScreenSize
		{
			get
			{
				Size maxScreenSize = Size.Empty;
				foreach (Screen scr in Screen.AllScreens)
				{
					if (scr.WorkingArea.Width > maxScreenSize.Width)
					{
						maxScreenSize.Width = scr.WorkingArea.Width;
					}

					if (scr.WorkingArea.Height > maxScreenSize.Height)
					{
						maxScreenSize.Height = scr.WorkingArea.Height;
					}
				}

				return maxScreenSize;
			}
		}

		public static Bitmap[] SliceImage
			(Bitmap srcImage, bool vertical, int imgIdx, Size itemSize,
			int margin)
		{
			return SliceImage(srcImage, vertical, imgIdx, itemSize, new Padding(margin));
		}

		public static Bitmap[] SliceImage(
			Bitmap srcImage, int imgIdx, Size itemSize, int margin)
		{
			return SliceImage(srcImage, true, imgIdx, itemSize, margin);
		}

		public static Bitmap[] SliceImage(Bitmap srcImage, Size itemSize, int margin)
		{
			return SliceImage(srcImage, 0, itemSize, margin);
		}

		/// <summary>
		/// Takes the whole bitmap as a single vertical cell at index 0.
		/// </summary>
		public static Bitmap[] SliceImage(Bitmap srcImage, int margin)
		{
			return SliceImage(srcImage, srcImage.Size, margin);
		}

		/// <summary>
		/// Default margin of 8 px on every side.
		/// </summary>
		public static Bitmap[] SliceImage(Bitmap srcImage)
		{
			return SliceImage(srcImage, 8);
		}

		/// <summary>
		/// Repeats the pattern from the top-left corner at steps of the pattern size. The loops run
		/// one step past the target bounds so the far edges are covered, and the edge tiles get the
		/// widths and heights set by the checks below. The caller owns the new bitmap.
		/// </summary>
		public static Bitmap TilePattern(Bitmap pattern, Size imgSize)
		{
			int width = imgSize.Width;
			int height = imgSize.Height;

			int patternWidth = pattern.Width;
			int patternHeight = pattern.Height;

			Bitmap newBm = new Bitmap(width, height);
			Graphics g = Graphics.FromImage(newBm);
			Rectangle patternRec = new Rectangle(0, 0, patternWidth, patternHeight);

			for (int i = 0; i < width + patternWidth; i += patternWidth)
			{
				for (int j = 0; j < height + patternHeight; j += patternHeight)
				{
					int w = patternWidth;
					int h = patternHeight;
					if (i + patternWidth > width)
					{
						w = width - patternWidth;
					}

					if (j + patternHeight > height)
					{
						h = height - patternHeight;
					}

					Rectangle destRec = new Rectangle(i, j, w, h);
					g.DrawImage(pattern, destRec, patternRec, GraphicsUnit.Pixel);
				}
			}
			g.Dispose();

			return newBm;
		}

		/// <summary>
		/// Joins nine pieces from SliceImage into one bitmap of ctrlSize. The corners keep their
		/// size, and the middle row and column stretch, or tile when doTile is set, to fill the
		/// rest. Results are cached by the array reference and the size. The null result from the
		/// zero-space case is not cached, so that case is worked out again on each call.
		/// </summary>
		public static Bitmap BuildJoinedControl(Bitmap[] images, Size ctrlSize, bool doTile)
		{

			Hashtable bmsH = null;
			if (builtImages.ContainsKey(images))
			{
				bmsH = (Hashtable)builtImages[images];
				if (bmsH.ContainsKey(ctrlSize))
				{
					if ((Bitmap)bmsH[ctrlSize] == null)
					{
						MiscUtils.TraceMsg("ControlImages.BuildJoinedControl(): (Bitmap)sizeH[ctrlSize] = null! ctrlSize={0}", ctrlSize.ToString());
					}
					return (Bitmap)bmsH[ctrlSize];
				}
			}
			else
			{
				bmsH = new Hashtable();
				builtImages.Add(images, bmsH);
			}

			// Corner sizes come from pieces 0, 2 and 6, so the left and right columns take the
			// top-row widths and the top and bottom rows take the left-column heights.
			int cWidthL = images[0].Width;
			int cWidthR = images[2].Width;
			int cHeightT = images[0].Height;
			int cHeightB = images[6].Height;

			Bitmap bm = new Bitmap(ctrlSize.Width, ctrlSize.Height);
			if (bm == null)
			{
				MiscUtils.TraceMsg("ControlImages.BuildJoinedControl(): bm = null! ctrlSize={0}", ctrlSize.ToString());
			}
			Graphics g = Graphics.FromImage(bm);

			// For a 100x30 control with 8 px corners, 84 x 14 px remain for the middle. A negative
			// value means the corners alone do not fit.
			int sWidth = ctrlSize.Width - cWidthL - cWidthR;
			int sHeight = ctrlSize.Height - cHeightT - cHeightB;

			MiscUtils.TraceMsg("ControlImages.BuildJoinedControl(): sWidth={0} sHeight={1} ctrlSize={2} cWidthL={3} cWidthR={4} cHeightT={5} cHeightB={6}",
				sWidth, sHeight, ctrlSize.ToString(), cWidthL, cWidthR, cHeightT, cHeightB);

			float scaleX = 1f;
			float scaleY = 1f;
			if ((sHeight <= 0) || (sWidth <= 0))
			{
				// Too narrow: every piece is scaled by the width ratio. For example, a width of 12
				// with 8 px corners and a 24 px middle gives scaleX = 12/40 = 0.3, so columns of
				// ceil(2.4)=3, ceil(7.2)=8 and 3. Top and bottom heights scale too, and with a
				// height of 30 the middle row grows from 14 to 14 + 16 - 3 - 3 = 24, filling the
				// height left over.
				if (sWidth < 0) // the width remaining is less than the base (middle) image
				{
					int oWidth = cWidthL + cWidthR + images[1].Width;
					scaleX = (float)ctrlSize.Width / (float)oWidth;
					sWidth = images[1].Width;
					int oHeight = cHeightT + cHeightB + images[4].Height;
					sHeight += oHeight - images[4].Height - (int)Math.Ceiling(cHeightT * scaleX) - (int)Math.Ceiling(cHeightB * scaleX);
					g.PixelOffsetMode = PixelOffsetMode.Half;
				}
				else if (sHeight < 0)
				{
					int oHeight = cHeightT + cHeightB + images[4].Height;
					scaleY = (float)ctrlSize.Height / (float)oHeight;
					sHeight = images[4].Height;
				}
				else
				{
					// Reached when a remaining size is exactly zero and neither is negative.
					return null;
				}
			}

			int width, height = 0;

			int tempX = 0;
			int tempY = 0;
			for (int i = 0; i < 3; i++)
			{
				tempX = 0;
				for (int j = 0; j < 3; j++)
				{
					int lWidth = j == 0 ? cWidthL : cWidthR;
					int lHeight = i == 0 ? cHeightT : cHeightB;
					int index = j + i * 3;
					Rectangle srcRec = new Rectangle(new Point(0, 0), images[index].Size);

					if (j % 2 == 0)
						width = lWidth;
					else
						width = sWidth;

					if (i % 2 == 0)
						height = lHeight;
					else
						height = sHeight;

					if (i == 0 || i == 2)
					{
						// The 0.01 margin means scaling is applied only below 0.99. The top and
						// bottom rows use scaleX for both axes so the corners keep their shape.
						if ((scaleX <= (1 - 0.01f)))
						{
							width = (int)Math.Ceiling(width * scaleX);
							height = (int)Math.Ceiling(height * scaleX);
						}
						else if ((scaleY <= (1 - 0.01f)))
						{
							height = (int)Math.Ceiling(height * scaleY);
						}
					}
					else
					{
						if ((scaleX <= (1 - 0.01f)) || (scaleY <= (1 - 0.01f)))
						{
							width = (int)Math.Ceiling(width * scaleX);
							height = (int)Math.Ceiling(height * scaleY);
						}
					}

					Rectangle destRec = new Rectangle(tempX, tempY, width, height);

					// Cuts one pixel from each side of a middle-column source that is being
					// resized, so the stretched piece is taken from the inside of the source.
					if ((j == 1) && (srcRec.Width > 2) && (srcRec.Width != destRec.Width))
					{
						srcRec.Inflate(-1, 0);
					}

					if ((i == 1) && (srcRec.Height > 2) && (srcRec.Height != destRec.Height))
					{
						srcRec.Inflate(0, -1);
					}

					// Once set, these modes stay on the Graphics for every piece drawn after this
					// one.
					if ((srcRec.Width == 2) || (srcRec.Height == 2))
					{
						g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
						g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Half;
					}

					// With doTile, every piece in the middle row or middle column is tiled to the
					// destination size rather than stretched. The tiled bitmap is then drawn with
					// the whole tiled area as its source.
					if (doTile && ((i % 3 == 1) || (j % 3 == 1)))
					{
						g.DrawImage(TilePattern(images[index], destRec.Size), destRec, new Rectangle(new Point(0, 0), destRec.Size), GraphicsUnit.Pixel);
					}
					else
					{
						g.DrawImage(images[index], destRec, srcRec, GraphicsUnit.Pixel);
					}

					// tempX and tempY add up the drawn sizes, so rounding from Math.Ceiling can
					// make the total slightly larger than ctrlSize.
					tempX += width;
				}
				tempY += height;
			}

			g.Dispose();

			bmsH[ctrlSize] = bm;

			return bm;
		}

		/// <summary>
		/// the default color scheme is not very light, so the user asked to make it a bit lighter
		/// brightness goes overboard on the Histogram back image, where white must stay white, not become whiter
		/// lightLevel = 1 is normal, > 1 light to white, less than 1 or negative = dark to black
		/// </summary>
		public static void ChangeLightLevel(Bitmap bm, float lightLevel)
		{
			// Each channel is multiplied and clamped while alpha is kept. For example, with level
			// 1.2, R=200 becomes 240 and R=230 becomes 276, clamped to 255. Any level of 0 or
			// below gives black. The bitmap is changed in place.
			for (int row = 0; row < bm.Height; ++row)
			{
				for (int col = 0; col < bm.Width; ++col)
				{
					Color clr = bm.GetPixel(col, row);

					Color newColor = Color.FromArgb(clr.A,
						Math.Max(0, Math.Min(255, (int)(clr.R * lightLevel))),
						Math.Max(0, Math.Min(255, (int)(clr.G * lightLevel))),
						Math.Max(0, Math.Min(255, (int)(clr.B * lightLevel))));
					bm.SetPixel(col, row, newColor);
				}
			}
		}

		/// <summary>
		/// Searches upward starting from the parent, so the control's own BackColor is not used. A
		/// control with no Form above it counts as light. The test uses HSL brightness: the default
		/// font color (33,33,33) is about 0.13, which counts as dark.
		/// </summary>
		public static bool IsDark(Control c)
		{
			Control form = c.Parent;
			while ((form != null) && !(form is Form))
			{
				form = form.Parent;
			}

			if (form != null)
			{
				return form.BackColor.GetBrightness() < 0.5f;
			}

			return false;
		}

		/// <summary>
		/// Removes entries that use this bitmap as a key from the sliced and joined caches, then
		/// disposes it. The bitmap dictionary is not changed.
		/// </summary>
		public static void DisposeBitmap(Bitmap img)
		{
			if (builtImages.ContainsKey(img))
			{
				builtImages.Remove(img);
			}

			if (slicedImages.ContainsKey(img))
			{
				slicedImages.Remove(img);
			}

			img.Dispose();
		}

		/// <summary>
		/// Loads an embedded TrueType font once into a lazily created private collection, then
		/// finds it again by family name on later calls.
		/// </summary>
		public static System.Drawing.Font GetFont(string familyName, float emSize, FontStyle style, System.Drawing.GraphicsUnit unit)
		{
			if (customFonts == null)
			{
				customFonts = new System.Drawing.Text.PrivateFontCollection();
			}
			// Fonts are embedded as "ZaltaNix.Resources.<family>.ttf". A missing resource falls
			// back to Tahoma and ignores unit.
			System.IO.Stream memoryFont = Instance.GetType().Assembly.GetManifestResourceStream("ZaltaNix.Resources." + familyName + ".ttf");
			if (memoryFont == null)
			{
				return new System.Drawing.Font(DefaultFontName, emSize, style); // oops - return system font if there's a problem
			}

			// Linear search of the loaded families for an exact, case-sensitive name match.
			int famIdx = -1;
			int middleFamIdx = 0;
			while (middleFamIdx < customFonts.Families.Length)
			{
				if (customFonts.Families[middleFamIdx].Name.CompareTo(familyName) == 0)
				{
					famIdx = middleFamIdx;
					break;
				}
				middleFamIdx++;
			}
			if (famIdx == -1)
			{
				IntPtr ptrMemoryFont = System.Runtime.InteropServices.Marshal.AllocCoTaskMem((int)memoryFont.Length);
				byte[] arrFont = new byte[memoryFont.Length];
				memoryFont.Read(arrFont, 0, (int)memoryFont.Length);
				System.Runtime.InteropServices.Marshal.Copy(arrFont, 0, ptrMemoryFont, (int)memoryFont.Length);

				// Pass the font to the font collection
				uint cFonts = 0;
				// The font is installed through gdi32 and also added to the private collection
				// from the same buffer, and the buffer is freed after both calls.
				AddFontMemResourceEx(ptrMemoryFont, (uint)arrFont.Length, IntPtr.Zero, ref cFonts);
				customFonts.AddMemoryFont(ptrMemoryFont, (int)memoryFont.Length);
				memoryFont.Close();
				// Free the memory occupied by the font file. The font was saved in the PrivateFontCollection, so it's safe to free the memory used by the file
				System.Runtime.InteropServices.Marshal.FreeCoTaskMem(ptrMemoryFont);
				// Assumes the family just added is last in Families.
				famIdx = customFonts.Families.Length - 1;
			}
			System.Drawing.FontFamily fam = customFonts.Families[famIdx];
			// If the requested style is missing from the family, Regular is used instead of
			// failing.
			if (fam.IsStyleAvailable(style))
			{
				return new System.Drawing.Font(fam, emSize, style, unit);
			}
			else
			{
				return new System.Drawing.Font(fam, emSize, FontStyle.Regular, unit);
			}
		}

		/// <summary>
		/// MeasureString's float size is truncated to whole pixels by ToSize.
		/// </summary>
		public static int GetTextWidth(Graphics g, Font f, string text)
		{
			return g.MeasureString(text, f).ToSize().Width;
		}

		/// <summary>
		/// Reading c.Handle creates the window handle if it does not exist yet.
		/// </summary>
		public static int GetTextWidth(Control c, string text)
		{
			int textWidth = 0;
			using (Graphics g = Graphics.FromHwnd(c.Handle))
			{
				textWidth = GetTextWidth(g, c.Font, text);
			}

			return textWidth;
		}

		public static int GetTextWidth(Control c)
		{
			int textWidth = 0;
			using (Graphics g = Graphics.FromHwnd(c.Handle))
			{
				textWidth = GetTextWidth(g, c.Font, c.Text);
			}

			return textWidth;
		}

		/// <summary>
		/// Positive when the new text is wider; the result is in pixels for font f.
		/// </summary>
		public static int GetTextSizeDifference(Graphics g, Font f, string newText, string oldText)
		{
			int oldTextWidth, newTextWidth, deltaW;

			oldTextWidth = g.MeasureString(oldText, f).ToSize().Width;
			newTextWidth = g.MeasureString(newText, f).ToSize().Width;
			deltaW = newTextWidth - oldTextWidth;

			return deltaW;
		}

		public static int GetTextSizeDifference(Control c, string newText, string oldText)
		{
			int deltaW = 0;
			using (Graphics g = Graphics.FromHwnd(c.Handle))
			{
				deltaW = GetTextSizeDifference(g, c.Font, newText, oldText);
			}

			return deltaW;
		}

		/// <summary>
		/// Both strings are wrapped at txtWidth, so the result is the change in wrapped height, for
		/// example one extra line when a longer translation wraps.
		/// </summary>
		public static int GetTextHeightDifference(Graphics g, Font f, int txtWidth, string newText, string oldText)
		{
			int oldTextHeight, newTextHeight, deltaH;

			oldTextHeight = g.MeasureString(oldText, f, txtWidth).ToSize().Height;
			newTextHeight = g.MeasureString(newText, f, txtWidth).ToSize().Height;
			deltaH = newTextHeight - oldTextHeight;

			return deltaH;
		}

		/// <summary>
		/// Wraps at the control's current width.
		/// </summary>
		public static int GetTextHeightDifference(Control c, string newText, string oldText)
		{
			int deltaH = 0;
			using (Graphics g = Graphics.FromHwnd(c.Handle))
			{
				deltaH = GetTextHeightDifference(g, c.Font, c.Width, newText, oldText);
			}

			return deltaH;
		}

		/// <summary>
		/// Measures against the control's current Text, so the width change must be worked out
		/// before Text is replaced. The new location and size are applied only when changeLoc or
		/// changeSize is set and the value has changed.
		/// </summary>
		public static void LocalizeControlAndAdjustLocation(Control ctrl, string newText, bool moveRight, bool changeLoc, bool changeSize)
		{
			Point oldLoc = ctrl.Location;
			Size oldSize = ctrl.Size;

			using (Graphics g = Graphics.FromHwnd(ctrl.Handle))
			{
				// moveRight flips the sign of the move only. By default the control grows to the left: for example,
				// text 30 px wider moves X left by 30 and widens it by 30. X is clamped at 0, and
				// the width still grows.
				int textDeltaW = GetTextSizeDifference(g, ctrl.Font, newText, ctrl.Text);
				int deltaW = textDeltaW * (moveRight ? -1 : 1);

				oldLoc.X -= deltaW;
				if (oldLoc.X < 0)
				{
					oldLoc.X = 0;
				}

				oldSize.Width += textDeltaW;
			}
			ctrl.Text = newText;

			if (changeLoc && oldLoc != ctrl.Location)
			{
				ctrl.Location = oldLoc;
			}

			if (changeSize && oldSize != ctrl.Size)
			{
				ctrl.Size = oldSize;
			}
		}

		/// <summary>
		/// Grows to the left by default.
		/// </summary>
		public static void LocalizeControlAndAdjustLocation(Control ctrl, string newText, bool changeLoc, bool changeSize)
		{
			LocalizeControlAndAdjustLocation(ctrl, newText, false, changeLoc, changeSize);
		}

		/// <summary>
		/// Location and size are both updated.
		/// </summary>
		public static void LocalizeControlAndAdjustLocation(Control ctrl, string newText, bool moveRight)
		{
			LocalizeControlAndAdjustLocation(ctrl, newText, moveRight, true, true);
		}

		public static void LocalizeControlAndAdjustLocation(Control ctrl, string newText)
		{
			LocalizeControlAndAdjustLocation(ctrl, newText, false);
		}
	}
}
