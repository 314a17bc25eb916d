/*
 * Coordinates the tone-mapping and exposure-fusion adjustment session for one parent image form,
 * holding references to the settings, preview, preset, histogram, loupe, brush and progress forms
 * together with the mappers, blenders and pixel buffers they render with. Most state sits in
 * private fields shared across the class, and the properties here derive from it: whether fusion
 * applies (more than one input image), how many processing methods exist, which mapper, blender or
 * settings list matches the sub-method chosen in the settings form, and how large the base preview
 * is. Initial sizing reads the model image, which is the current batch image when one is set and
 * otherwise the parent's photo. Exposure ordering turns each input's delta value into a snapped EV
 * and lists the photos in the order returned by an interop routine. The public constructors chain
 * down to a three-argument overload, passing null for whatever they omit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Quarevel.Forms.Utils;
using Quarevel.Forms.Utils.Histograms;
using AldeFen;
using AldeFen.Processing;
using AldeFen.Processing.Settings;
using Quarevel.Misc;
using Quarevel.Utils;

namespace Quarevel.Forms.ToneMapping
{
    public partial class SettingsAdjustmentController : QuarevelController, IDisposable
    {
        /// <summary>
        /// Binds the C runtime memcpy with the cdecl convention; it copies count bytes from src to
        /// dest and returns dest, with no handling of overlapping ranges.
        /// </summary>
        [DllImport("msvcrt.dll", EntryPoint = "memcpy", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr memcpy(IntPtr dest, IntPtr src, UIntPtr count);

        public event EventHandler ControllerDisposed;

        /// <summary>
        /// Handler attached for an automation API client
        /// </summary>
        public Utils.AutomationClientHandler AttachedAutomationHandler
        {
            get { return automationHandler; }
        }

        /// <summary>
        /// Form to show thumbnails and info about presets
        /// </summary>
        public PreviewForm CurrentPreviewForm
        {
            get { return previewForm; }
        }

        /// <summary>
        /// Form showing the 100% view
        /// </summary>
        public Crop100Form CurrentLoupeForm
        {
            get { return crop100Form; }
        }

        /// <summary>
        /// Form showing the adjustment settings
        /// </summary>
        public SettingsAdjustmentsForm CurrentSettingsAdjustmentForm
        {
            get { return tmForm; }
        }

        /// <summary>
        /// Form showing the presets
        /// </summary>
        public PresetThumbnails CurrentPresetThumbnailsForm
        {
            get { return presetForm; }
        }

        /// <summary>
        /// Builds a new array on every read and holds four forms only (settings, preview, preset
        /// thumbnails, histogram), not the loupe, progress or brush forms; any entry is null if
        /// that form does not exist yet.
        /// </summary>
        private QuarevelForm[] ControlledForms
        {
            get
            {
                return new QuarevelForm[] { tmForm, previewForm, presetForm, histoForm };
            }
        }

        private const int presetDockingMargin = 25;

        private const int settingsDockingMargin = 100;

        private const int QVDIM2 = 1024;

        private PreviewForm previewForm;

        private Crop100Form crop100Form;

        private SettingsAdjustmentsForm tmForm;

        private ProgressForm progressForm;

        private PresetThumbnails presetForm;

        private BrushToolForm brushToolForm;

        private Quarevel.Forms.Utils.AutomationClientHandler automationHandler;

        private DisplayableImageForm parent;

        private Size initPanelPreviewSize;

        private Panel pnlSettings;

        private Panel pnlPreview;

        private Panel pnlThumbs;

        private bool closeParentOnTMClose;

        private bool disposed;

        private PhotoImage initialImage;

        private PhotoImage previewInput;

        private PhotoImage basePreviewInput;

        private PhotoImage basePreviewInputContrastOptimizer;

        private PhotoImage previewLdr;

        private PhotoImage curBatchImage;

        private PhotoImage[] thumbnailImages;

        /// <summary>
        /// full-sized preview input before the one from quick view low res
        /// </summary>
        private PBuffer basePreviewInputBuffer;

        /// <summary>
        /// enum Preview Size
        /// </summary>
        private EToneMappingPreviewSizeType previewSizeType;

        private int minRatioToOriginal;

        private float curRatioToOriginal;

        private EToneMappingPreviewSizeType[] availableSizeTypes;

        private PBuffer[] previewImagesBuffers;

        private PhotoProcessor generator;

        private ToneMapper[] mappers;

        private Blender[] blenders;

        private Blender cropBlender;

        private Blender presetBlender;

        private Blender presetBlenderSmall;

        private ToneMapper presetMapper;

        private PBuffer previewMask;

        private PBuffer presetMask;

        private ToneMapper finalMapper;

        private Blender finalBlender;

        private ArrayList[] settingsList;

        private int settingsIdx;

        private bool presetsDockedVertically = true;

        private bool presetsTemporarilyInvisibleForOrientationChange = false;

        /// <summary>
        /// Volatile so that a write made on one thread is seen by reads on another without a cached
        /// value getting in the way.
        /// </summary>
        private volatile bool previewClosing;

        private volatile bool tmFormClosing;

        private bool activated;

        private bool previewActivated;

        private const int CropSize = 400;

        private bool isCropped;

        private int cropX;

        private int cropY;

        //histogram
        private HistogramToneMappingForm histoForm;

        private Size stickyPreviewSize;

        private const int PREVIEW_MARGIN_SIZE = 8;

        /// <summary>
        /// Dictionary key for the int index of an input photo, taken in the order built by
        /// getOrderedExposures.
        /// </summary>
        public const string KeyIndexOrderedEV = "indexOrderedEV";

        /// <summary>
        /// Dictionary key for a boxed float EV, relative to the middle photo of that order.
        /// </summary>
        public const string KeyDisplayedEV = "displayedEV";

        private XmpSettings initialSettings;

        private volatile bool oneBatchSetDone;

        private bool isBrushDrawing;

        private float[] relativeEvArr;

        private List<Dictionary<string, object>> orderedExposures;

        private SharedProcessingSettings prevColorSettings;

        private bool isInBrushMode;

        private bool isInColorMode;

        private XmpSettings previousUpdateSettings;

        private bool isStartUp;

        private bool photoReplaced;

        private PBuffer contrastOptimizerBigBuffer;

        private volatile bool updating;

        private bool wait4Preview;

        private PBuffer savedTonemapBuffer;

        private int previewUpdatesRunning;

        private bool wasCropVisible;

        private bool onlyResize;

        private int basePreviewW;

        private int basePreviewH;

        private int basePreviewContrastOptimizerW;

        private int basePreviewContrastOptimizerH;

        private Size prevSize;

        private int[] orderedPhotos;

        private PBuffer smoothColorImage;

        private PBuffer smoothGrayscaleImage;

        private int lowContrast;

        private int mediumContrast;

        private int highContrast;

        /// <summary>
        /// Paired with the volatile shouldStop flag below, which other threads can write and read
        /// without caching.
        /// </summary>
        private Thread thread;

        private volatile bool shouldStop;

        private int previewZoomLevel;

        private bool zoomChangeRequested;

        private bool tonemappingSucceeded;

        private ToneMappingSettings previousContrastOptimizerSettings;

        private bool settingsChanged;

        private bool isManualChange;

        private volatile bool realtimeChanged;

        private PBuffer coreRenderedMapLoupe;

        private PBuffer coreRenderedMapPreview;

        private bool isSameCoreHdrParam;

        private PhotoImage originalPhoto;

        private float percentileWhitePoint;

        /// <summary>
        /// Uses QuarevelLib's default sizing while defaultDimension is empty, and otherwise scales
        /// initPreviewDimension by curRatioToOriginal, truncating each side; if either side passes
        /// the model image, the whole model size is returned. Example: 800x533 at ratio 2.5 gives
        /// 2000x1332, and with an 1800x1200 model that falls back to 1800x1200.
        /// </summary>
        public Size CurrentBasePreviewSize
        {
            get
            {
                // The ratio is truncated to an int for this call, so a ratio of 2.5 is passed as
                // 2.
                if (defaultDimension.IsEmpty)
                    return QuarevelLib.GetBasePreviewSize(modelImage.Size, (int)curRatioToOriginal);

                Size res = new Size((int)(initPreviewDimension.Width * curRatioToOriginal), (int)(initPreviewDimension.Height * curRatioToOriginal));
                if (res.Width > modelImage.Width || res.Height > modelImage.Height)
                    return modelImage.Size;

                return res;
            }
        }

        /// <summary>
        /// Fusion needs a generator and at least two input images; a null generator counts as not
        /// allowed.
        /// </summary>
        private bool IsExposureFusionAllowed
        {
            get
            {
                return InputGenerator != null && InputGenerator.NbImages > 1;
            }
        }

        /// <summary>
        /// Also true when there is no generator at all, not only for a single input.
        /// </summary>
        private bool IsSingleFile
        {
            get
            {
                return !IsExposureFusionAllowed;
            }
        }

        /// <summary>
        /// True only when the generator is a RawExposureGenerator; any other processor type, or
        /// null, gives false.
        /// </summary>
        private bool IsRAWWithFusion
        {
            get
            {
                return InputGenerator != null && InputGenerator is RawExposureGenerator;
            }
        }

        public bool IsToneMapping
        {
            get
            {
                return tmForm.IsToneMapping;
            }
        }

        public PhotoProcessor InputGenerator
        {
            get
            {
                return generator;
            }
            set
            {
                generator = value;
            }
        }

        private PhotoProcessor RealInputGenerator
        {
            get;
            set;
        }

        /// <summary>
        /// Returns null until settingsList has exactly one entry per method, so a list built before
        /// fusion availability changed is not indexed. Example: 3 tone-mapping and 2 fusion methods
        /// with fusion allowed require 5 lists.
        /// </summary>
        private ArrayList CurrentSettings
        {
            get
            {
                if (settingsList == null || settingsList.Length != NumMethods)
                    return null;

                return settingsList[tmForm.CurrentSubMethodIndex];
            }
        }

        /// <summary>
        /// Takes settings from the tone-mapping control in tone-mapping mode and from the current
        /// blender otherwise, giving null when that source is absent.
        /// </summary>
        private XmpSettings CurrentlyUsedSettings
        {
            get
            {
                if (IsToneMapping)
                {
                    if (CurrentToneMappingControl == null)
                        return null;

                    return CurrentToneMappingControl.CurrentSettings;
                }

                if (CurrentBlender == null)
                    return null;

                return CurrentBlender.CurrentSettings;
            }
        }

        /// <summary>
        /// The same sub-method index selects into mappers here and into blenders in CurrentBlender,
        /// and each returns null outside its own mode.
        /// </summary>
        public ToneMapper CurrentMapper
        {
            get
            {
                if (mappers == null || mappers.Length == 0 || !IsToneMapping)
                    return null;

                return mappers[tmForm.CurrentSubMethodIndex];
            }
        }

        public Blender CurrentBlender
        {
            get
            {
                if (blenders == null || blenders.Length == 0 || IsToneMapping)
                    return null;

                return blenders[tmForm.CurrentSubMethodIndex];
            }
        }

        /// <summary>
        /// May be null, because both properties it falls back on return null when their arrays are
        /// empty or the mode does not match.
        /// </summary>
        public PhotoProcessor CurrentProcessor
        {
            get
            {
                if (IsToneMapping)
                    return CurrentMapper;

                return CurrentBlender;
            }
        }

        public MultiBracketController BracketController
        {
            get;
            set;
        }

        /// <summary>
        /// False when no bracket controller is attached.
        /// </summary>
        public bool ProcessAsBatch
        {
            get
            {
                return BracketController != null && BracketController.ProcessAsBatch;
            }
        }

        /// <summary>
        /// All size decisions in this class read the batch image while one is set, and fall back to
        /// the parent's photo otherwise.
        /// </summary>
        private PhotoImage modelImage
        {
            get
            {
                return curBatchImage ?? parent.Photo;
            }
        }

        public ZaltaNix.ToneMapping.ToneMappingControl CurrentToneMappingControl
        {
            get { return tmForm.CurrentToneMappingControl; }
        }

        /// <summary>
        /// Stored on the parent form, so reads and writes here change the parent's flag directly.
        /// </summary>
        private bool IsLargeFileProcess
        {
            get
            {
                return parent.IsLargeFileProcess;
            }
            set
            {
                parent.IsLargeFileProcess = value;
            }
        }

        /// <summary>
        /// Wraps the int handle in an IntPtr and looks up the WinForms control that owns it;
        /// Control.FromChildHandle gives null when no control in this process matches.
        /// </summary>
        IWin32Window GetWindowFromHost(int hwnd)
        {
            return Control.FromChildHandle(new IntPtr(hwnd));
        }

        /// <summary>
        /// Tone-mapping methods are always counted, and fusion methods are added only when fusion
        /// is allowed.
        /// </summary>
        private int NumMethods
        {
            get
            {
                return ToneMappingMethods.Length + (IsExposureFusionAllowed ? ExposureFusionMethods.Length : 0);
            }
        }

        /// <summary>
        /// Acts only when the image's longer side exceeds 1536; smaller images keep whatever
        /// previewSizeType already holds. idx comes from integer division, and a square image
        /// counts as not horizontal. Example: minRatioToOriginal 8 over a first-type ratio of 2
        /// gives idx 4, so a 6000x4000 image gives w 1500 and picks _50, while 2000x1000 gives w
        /// 500 and picks _100.
        /// </summary>
        private void DetermineInitialSizeType()
        {
            bool isHorizontal = modelImage.Width > modelImage.Height;

            int maxPreviewSize = isHorizontal ? modelImage.Width : modelImage.Height;
            if (maxPreviewSize > 1536)
            {
                int idx = minRatioToOriginal / convertSizeTypeToRatio(availableSizeTypes[0]);
                int w = (int)((float)modelImage.Width / idx);
                int h = (int)((float)modelImage.Height / idx);

                if (isHorizontal && w < 512 || !isHorizontal && h < 320)
                    previewSizeType = EToneMappingPreviewSizeType._100;
                else
                    previewSizeType = EToneMappingPreviewSizeType._50;
            }
        }

        /// <summary>
        /// For each input, takes log2 of its delta, snaps the fractional part of the magnitude to
        /// 0, 1/3, 1/2, 2/3 or 1 within its interval, then restores the sign. Example: delta 0.3
        /// gives log2 of about -1.737, so ival is 1, the fraction 0.737 falls in [2/3, 1) below
        /// that interval's midpoint of 0.833, and the EV becomes -1.667.
        /// </summary>
        private List<Dictionary<string, object>> getOrderedExposures()
        {
            List<Dictionary<string, object>> result = new List<Dictionary<string, object>>();

            if (RealInputGenerator != null && RealInputGenerator.InputPhotos != null)
            {
                int nbPhotos;
                float[] deltas;
                // In batch mode the count and deltas come from the current bracketed set rather
                // than from the generator.
                if (ProcessAsBatch)
                {
                    MultiBracketController.BracketedSet curSet = BracketController.GetCurrentBracketedSet();
                    nbPhotos = curSet.NumberOfImages;
                    deltas = curSet.DeltaT;
                }
                else
                {
                    nbPhotos = generator.InputPhotos.Length;
                    deltas = new float[nbPhotos];
                    deltas = generator.GetDelta();
                }

                int[] linearOrder = new int[nbPhotos];
                float[] orderedEVs = new float[nbPhotos];

                float index;
                float index_ori;
                int ival;
                int sub;
                float[] fracs = new float[5] { 0.0f, 1.0f / 3.0f, 0.5f, 2.0f / 3.0f, 1.0f };

                for (int i = 0; i < nbPhotos; i++)
                {
                    index = (float)(Math.Log(deltas[i]) / Math.Log(2));
                    index_ori = index;
                    if (index_ori < 0)
                        index_ori = -index_ori;
                    ival = (int)(index_ori);
                    float fraction = index_ori - ival;
                    // Each interval picks its nearer end by comparing against the midpoint, and
                    // the break keeps sub at the matching interval.
                    for (sub = 0; sub < 4; sub++)
                    {
                        if (fraction >= fracs[sub] && fraction < fracs[sub + 1])
                        {
                            if (fraction < (fracs[sub] + fracs[sub + 1]) / 2.0)
                            {
                                index_ori = ival + fracs[sub];
                                break;
                            }
                            else
                            {
                                index_ori = ival + fracs[sub + 1];
                                break;
                            }
                        }
                    }

                    // If no interval matched, the loop ends with sub at 4 and the value is set to
                    // ival + 1.
                    if (sub == 4)
                        index_ori = ival + fracs[4];

                    if (index < 0)
                        index = -index_ori;
                    else
                        index = index_ori;

                    MiscUtils.TraceMsg("photo{0}   deltaT: {1:1.2f}  fraction: {2:1.2f}   isub: {3}   ival: {4}   ev: {5:1.2f} -->  {6:1.2f}",
                        i, deltas[i], fraction, sub, ival, Math.Log(deltas[i]) / Math.Log(2), index);

                    orderedEVs[i] = index;
                }

                // The routine fills linearOrder from orderedEVs, and the loop below reads it as
                // photo indices, with position i giving the photo placed i-th.
                InteropPM.fClassementCroissant(nbPhotos, orderedEVs, linearOrder);

                for (int i = 0; i < nbPhotos; i++)
                {
                    Dictionary<string, object> arrTemp = new Dictionary<string, object>();
                    arrTemp[KeyIndexOrderedEV] = linearOrder[i];
                    // EVs are shown relative to the photo at position nbPhotos/2, which for an
                    // even count is the upper of the two middle photos. Example: snapped EVs
                    // -1.667, 0 and 1 in that order are shown as -1.667, 0 and 1.
                    arrTemp[KeyDisplayedEV] = orderedEVs[linearOrder[i]] - orderedEVs[linearOrder[nbPhotos / 2]];
                    result.Add(arrTemp);
                }
            }
            else
            {
                // Without input photos a single entry is returned, with index 0 and a float 0 EV,
                // so readers unbox the same types as in the other branch.
                Dictionary<string, object> arrTemp = new Dictionary<string, object>();
                arrTemp[KeyIndexOrderedEV] = 0;
                arrTemp[KeyDisplayedEV] = 0f;
                result.Add(arrTemp);
            }

            return result;
        }

        public SettingsAdjustmentController(DisplayableImageForm hdrParent) : this(hdrParent, null) { }

        /// <summary>
        /// Chains to the three-argument constructor, passing null as its last argument.
        /// </summary>
        public SettingsAdjustmentController(DisplayableImageForm hdrParent, Quarevel.Forms.Utils.AutomationClientHandler automationHandler) : this(hdrParent, automationHandler, null) { }
    }
}
