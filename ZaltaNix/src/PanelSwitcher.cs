/*
 * Draws a strip of owner-painted buttons, one per panel in TabPages, and shows only the panel at
 * the selected index. Panel captions reach ButtonList through NewTabPageAdded, and setting
 * ButtonList or a size-related property runs GetButtonSize. GetButtonSize measures each caption
 * into txtRect and, unless the strip is center-aligned, resizes the control to fit.
 * OnPaintBackground draws the buttons from those rectangles into an off-screen bitmap, and
 * OnMouseClick hit-tests the same rectangles to set SelectedIndex. The SelectedIndexChanged
 * handler then toggles panel visibility, so txtRect must exist before clicks or paints have any
 * effect.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using ZaltaNix.Utils;
using Quarevel.Misc;
using Quarevel.Utils;

#endregion

namespace ZaltaNix
{
  public class PanelSwitcher : Control
  {
    /// <summary>
    /// Horizontal inset of each button image when buttons are stacked.
    /// </summary>
    private const int spaceR = 4;
    private const int margin = 8;

    #region public properties Font, ColorScheme, UseFixedTabSize, FixedTabSize, TabSpacing, CenterTabs, IsCenterAlignedInContainer, ButtonList, ButtonIcons, IconLocation, IconSize, TwoRows, IsSelectedTabBold, TabPages, SelectedTab, SelectedIndex, SelectedIndexChanged, IsVertical

    /// <summary>
    /// The setter stores the font in ft, which measuring and painting read; in design mode it skips
    /// relayout.
    /// </summary>
    public override Font Font
    {
      get => ft;
      set
      {
        base.Font = value;
        ft = value;

        if (DesignMode) return;

        GetButtonSize();
        ThreadSafeAccess.InvokeRefresh(this);
      }
    }

    public ECustomControlColorScheme ColorScheme { get; set; }
    public bool UseFixedTabSize { get => useFixedTabSize; set { useFixedTabSize = value; GetButtonSize(); } }
    public Size FixedTabSize { get => fixedTabSize; set { fixedTabSize = value; GetButtonSize(); } }

    private Size tabSpacing = new Size(8, 8);
    public Size TabSpacing { get => tabSpacing; set => tabSpacing = value; }

    public bool CenterTabs { get; set; }

    public bool IsCenterAlignedInContainer
    {
      get => isCenterAlignedInContainer;
      set
      {
        isCenterAlignedInContainer = value;

        if (DesignMode) return;

        GetButtonSize();
        ThreadSafeAccess.InvokeRefresh(this);
      }
    }

    [Localizable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
    public List<string> ButtonList { get => btnList; set { btnList = value; GetButtonSize(); ThreadSafeAccess.InvokeRefresh(this); } }

    [Editor("System.Windows.Forms.Design.StringCollectionEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor))]
    public List<string> ButtonIcons
    {
      get => buttonIcons;
      // Loads one image per name into iconsList, so icon i belongs to button i; a null value
      // returns before iconsList is rebuilt, so earlier images stay in use.
      set
      {
        buttonIcons = value;
        if (value == null) return;

        iconsList = new List<Image>();
        for (var i = 0; i < buttonIcons.Count; i++)
        {
          var iconImg = ControlImages.GetImage(buttonIcons[i]);
          iconsList.Add(iconImg);
        }
      }
    }

    public Point IconLocation { get; set; }
    public Size IconSize { get; set; }
    public bool TwoRows { get; set; }

    public bool IsSelectedTabBold { get => isSelectedTabBold; set => isSelectedTabBold = value; }

    /// <summary>
    /// When isVertical is true, buttons advance along x; otherwise they stack along y. Example,
    /// side by side with spacing 8x8 and captions measuring 40x13 and 50x13: rects sit at x=0 and
    /// x=48, totalWidth is 90+16=106 and totalHeight is 13+16=29.
    /// </summary>
    private void GetButtonSize()
    {
      if (btnList == null) return;

      var x = 0;
      var y = isVertical ? 0 : tabSpacing.Height;
      var totalWidth = 0;
      var totalHeight = 0;

      // The centering offset uses FixedTabSize even when UseFixedTabSize is off; width 300 with
      // three 80-pixel tabs starts at x=30.
      if (IsCenterAlignedInContainer)
        x += (Width - FixedTabSize.Width * btnList.Count) / 2;

      txtRect = new Rectangle[btnList.Count];
      for (var i = 0; i < btnList.Count; i++)
      {
        var txt = btnList[i];
        var size = TextRenderer.MeasureText(txt, ft);
        // Side by side, the fixed size raises both dimensions; stacked, only the height, so widths
        // follow the text.
        if (UseFixedTabSize)
        {
          if (isVertical)
          {
            size.Width = Math.Max(size.Width, FixedTabSize.Width);
            size.Height = Math.Max(size.Height, FixedTabSize.Height);
          }
          else
          {
            size.Height = Math.Max(size.Height, FixedTabSize.Height);
          }
        }

        txtRect[i] = new Rectangle(new Point(x, y), size);
        if (totalHeight < size.Height) totalHeight = size.Height;

        if (isVertical)
        {
          totalWidth += size.Width;
          x += size.Width + tabSpacing.Width;
        }
        else
        {
          totalHeight += size.Height;
          y += size.Height + tabSpacing.Height;
        }
      }

      if (isVertical)
      {
        totalWidth += tabSpacing.Width * btnList.Count;
        totalHeight += tabSpacing.Height * 2;
      }
      else
      {
        totalWidth += tabSpacing.Width * 2;
        totalHeight += tabSpacing.Height * btnList.Count;
      }

      // A center-aligned strip keeps its size, since the offset above is measured against the
      // current Width.
      if (!IsCenterAlignedInContainer) Size = new Size(totalWidth, totalHeight);
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public BindingList<Panel> TabPages { get => tabPages; set { if (value == null) { tabPages.Clear(); return; } tabPages = value; tabPages.ListChanged += NewTabPageAdded; if (value.Count > 0) NewTabPageAdded(this, null); } }

    /// <summary>
    /// Indexes TabPages directly, so with no panels or an out-of-range index this throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public Control SelectedTab => tabPages[selectedIndex];

    private void OnSelectedIndexChanged(object sender, EventArgs e)
    {
      // Subscribed in the constructor; makes only the panel at SelectedIndex visible.
      if (tabPages == null) return;
      for (var i = 0; i < tabPages.Count; i++)
        tabPages[i].Visible = SelectedIndex == i;
    }

    public int SelectedIndex
    {
      get { return selectedIndex; }
      set
      {
        // No range check and no repaint: the event fires even when the value is unchanged, and
        // callers other than OnMouseClick must call Refresh to update the highlighted button.
        selectedIndex = value;
        if (SelectedIndexChanged != null)
          SelectedIndexChanged(this, null);
      }
    }

    public event EventHandler SelectedIndexChanged;

    public bool IsVertical
    {
      get => isVertical;
      set
      {
        isVertical = value;
        // Chooses NoWrap text for side-by-side buttons and vertical text for stacked ones;
        // painting later resets isVertical from the control's shape but leaves frm as set here.
        frm = new StringFormat(isVertical ? StringFormatFlags.NoWrap : StringFormatFlags.DirectionVertical);
      }
    }

    #endregion

    #region Internals

    private List<string> btnList;
    private List<string> prevList;
    private bool useFixedTabSize;
    private Size fixedTabSize;
    private bool isCenterAlignedInContainer;
    private List<string> buttonIcons;
    private List<Image> iconsList;
    private int selectedIndex;
    private bool isVertical;
    private IContainer components;

    /// <summary>
    /// During painting ft is replaced by a per-button variant and restored to this base font at the
    /// end.
    /// </summary>
    private Font ft = new Font("Tahoma", 8, FontStyle.Regular);

    /// <summary>
    /// tabPages exists before the ListChanged hook is attached, and the style flags make the
    /// control paint itself double-buffered.
    /// </summary>
    public PanelSwitcher(bool isVertical)
    {
      IsCenterAlignedInContainer = false;
      IsVertical = isVertical;
      InitializeComponent();
      tabPages.ListChanged += NewTabPageAdded;
      SelectedIndexChanged += OnSelectedIndexChanged;
      SetStyle(ControlStyles.AllPaintingInWmPaint, true);
      SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
      SetStyle(ControlStyles.UserPaint, true);
    }

    /// <summary>
    /// Panels with empty Text get an empty caption, so that caption i stays panel i. If no panel
    /// has text, the previous ButtonList is kept.
    /// </summary>
    private void NewTabPageAdded(object sender, ListChangedEventArgs e)
    {
      // Runs on every list change, including removals and item edits, rebuilding all captions and
      // reapplying panel visibility.
      var lst = new List<string>();
      for (var i = 0; i < tabPages.Count; i++)
      {
        var panel = tabPages[i];
        panel.Visible = SelectedIndex == i;
        lst.Add(panel.Text);
      }

      if (lst.Exists(text => text.Length > 0)) ButtonList = lst;
    }

    public PanelSwitcher() : this(true) { }

    private StringFormat frm = new StringFormat(StringFormatFlags.DirectionVertical);
    private string bmName = "ButtonsTab";

    protected override void OnMouseClick(MouseEventArgs e)
    {
      base.OnMouseClick(e);
      // Hit-testing uses the layout rectangles, not painted positions; the comparisons are strict,
      // so edge pixels and the already selected button are ignored.
      if (txtRect == null || txtRect.Length == 0) return;
      var X = e.X;
      var Y = e.Y;
      for (var i = 0; i < txtRect.Length; i++)
      {
        var rect = txtRect[i];
        if (selectedIndex != i && X > rect.Left && X < rect.Right && Y > rect.Top && Y < rect.Bottom)
        {
          SelectedIndex = i;
          Refresh();
        }
      }
    }

    protected override void OnPaintBackground(PaintEventArgs e)
    {
      base.OnPaintBackground(e);
      // Orientation follows the control's shape at every paint: wider than tall means side by
      // side.
      isVertical = Width > Height;
      if (btnList == null || btnList.Count <= 0) return;

      var isTextSame = prevList != null;
      if (isTextSame)
      {
        foreach (var txt in prevList)
        {
          if (!btnList.Contains(txt))
          {
            isTextSame = false;
            break;
          }
        }
      }

      // Everything is drawn into this bitmap and copied to the screen once at the end.
      var bmp = new Bitmap(Width, Height);
      var gr = Graphics.FromImage(bmp);

      var form = FindForm();
      // GetBrightness ranges from 0 to 1; a form above 0.5 gets black text, and bold selected
      // captions only appear on darker forms.
      var isLightColoured = form != null && form.BackColor.GetBrightness() > 0.5;
      var widthToTabButtons = Width;

      gr.FillRectangle(new SolidBrush(BackColor), ClientRectangle);

      var x = 0;
      var y = 0;

      if (IsCenterAlignedInContainer)
        x += ((Width) - (FixedTabSize.Width * btnList.Count)) / 2;
      var baseFt = ft;

      for (var i = 0; i < btnList.Count; i++)
      {
        var txt = btnList[i];
        var rect = txtRect[i];
        // Image variant 1 marks the selected button and 2 marks the others.
        var ind = selectedIndex == i ? 1 : 2;
        // Each button gets a fresh font derived from baseFt; the previous per-button font is
        // disposed, but baseFt never is.
        if (ft != baseFt) ft.Dispose();
        ft = new Font(baseFt, selectedIndex == i && !isLightColoured && isSelectedTabBold ? FontStyle.Bold : FontStyle.Regular);
        var imgName = ColorScheme == ECustomControlColorScheme.LightColoured ? bmName : bmName + "_Dark";
        var bmInterim = ControlImages.SliceImage(ControlImages.GetImage(imgName, true, ind));
        // Button width is the fixed tab width, or the control width minus 8; height comes from the
        // layout rectangle.
        var bm = ControlImages.BuildJoinedControl(bmInterim, new Size(UseFixedTabSize ? FixedTabSize.Width : widthToTabButtons - 8, rect.Height), false);
        gr.DrawImage(bm, new Point(txtRect[i].X + (isVertical ? 0 : spaceR), isVertical ? 0 : txtRect[i].Y));
        var widthTextMeasure = TextRenderer.MeasureText(txt, ft);
        var widthTextDrawString = (int)Math.Ceiling(gr.MeasureString(txt, ft).Width);
        // The larger of the GDI and GDI+ measurements is used, so centering covers whichever
        // renders wider.
        var widthText = Math.Max(widthTextMeasure.Width, widthTextDrawString);
        var iconWidth = widthText;
        var isIconsListNotEmpty = iconsList != null && i < iconsList.Count;
        // iconWidth is text plus icon image width plus a 9-pixel gap, the whole block centered
        // when CenterTabs is set.
        if (isIconsListNotEmpty) iconWidth += iconsList[i].Width + 9 /* 3 * iconsSpace */;
        var iconSize = new Size((int)(IconSize.Width * GraphicsUtils.DpiRatioX), (int)(IconSize.Height * GraphicsUtils.DpiRatioX));
        var txtBrush = !isLightColoured ? new SolidBrush(QuarevelConstants.ColorBackPanelLight) : Brushes.Black;
        if (CenterTabs)
        {
          // Centers text vertically in the button: a 30-pixel button with 13-pixel text gives y+8
          // after integer division.
          var txtHeight = y + (bm.Height - widthTextMeasure.Height) / 2;

          if (isIconsListNotEmpty)
          {
            var iconHeight = iconSize.Height;
            // TwoRows puts the caption at the bottom with the icon above; text wider than the
            // button shifts left by half the excess, e.g. 100 against 80 starts 10 pixels earlier.
            if (TwoRows)
            {
              frm.Alignment = StringAlignment.Center;
              var diff = widthText - bm.Width;
              gr.DrawString(txt, ft, txtBrush, new RectangleF(x - (diff > 0 ? diff / 2 : 0), y + bm.Height - widthTextMeasure.Height - 4, Math.Max(widthText, bm.Width), rect.Height), frm);
            }
            else
            {
              // Text starts after the icon inside the centered icon-plus-text block.
              gr.DrawString(txt, ft, txtBrush, new RectangleF(x + (((bm.Width - iconWidth)) / 2) + iconHeight + 9, txtHeight, widthText, rect.Height), frm);
            }
          }
          else
          {
            frm.Alignment = StringAlignment.Center;
            gr.DrawString(txt, ft, txtBrush, new RectangleF(x + tabSpacing.Width, isVertical ? txtHeight : (y + tabSpacing.Height), rect.Width, rect.Height), frm);
          }
        }
        else
        {
          // Without centering, text sits at the spacing offset from the cursor.
          gr.DrawString(txt, ft, txtBrush, new PointF(x + tabSpacing.Width, y + tabSpacing.Height), frm);
        }
        if (iconsList != null && i < iconsList.Count)
        {
          if (CenterTabs)
          {
            if (TwoRows)
              gr.DrawImage(iconsList[i], new Rectangle(x + tabSpacing.Width + ((bm.Width - iconSize.Width) / 2), y + IconLocation.Y, iconSize.Width, iconSize.Height));
            else
              gr.DrawImage(iconsList[i], new Rectangle(x + tabSpacing.Width + (((bm.Width - iconWidth)) / 2), y + (((bm.Height - iconSize.Height)) / 2), iconSize.Width, iconSize.Height));
          }
          else
          {
            gr.DrawImage(iconsList[i], new Rectangle(x + tabSpacing.Width + IconLocation.X, y + tabSpacing.Height + IconLocation.Y, iconSize.Width, iconSize.Height));
          }
        }

        // Advances the cursor exactly as GetButtonSize does, keeping drawing aligned with
        // hit-testing.
        if (isVertical)
          x += rect.Width + tabSpacing.Width;
        else
          y += rect.Height + tabSpacing.Height;
      }

      // Copies to the screen, releases the bitmap, and restores the base font so later measuring
      // uses it.
      e.Graphics.DrawImage(bmp, Point.Empty);
      gr.Dispose();
      bmp.Dispose();
      if (ft != baseFt) ft.Dispose();
      ft = baseFt;
      prevList = new List<string>(btnList);
    }

    private void InitializeComponent()
    {
      components = new System.ComponentModel.Container();
    }

    /// <summary>
    /// Starts non-null so the constructor can subscribe before any TabPages assignment.
    /// </summary>
    private BindingList<Panel> tabPages = new BindingList<Panel>();
    /// <summary>
    /// Layout rectangles shared by GetButtonSize, painting and clicks; null until a ButtonList is
    /// set.
    /// </summary>
    private Rectangle[] txtRect;
    private bool isSelectedTabBold = true;

    /// <summary>
    /// Disposes the designer container before the base control.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
    #endregion
  }
}
