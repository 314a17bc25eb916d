using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using AldeFen;
using Quarevel.Misc;
using Quarevel.Utils;

namespace ZaltaNix
{
  /// <summary>
  /// Implement the controller for the crop tool embedded in the displayableImageControl.
  /// Manages the mouse event and the visual effect in the control.
  /// The actual croping (including the change of image and the undo operation is implemented at the controller level).
  /// </summary>
  public class CropController
  {
    private const int MinCropRectWidth = 10;
    private const int MinCropRectHeight = 10;
    // DisplayableImage control.
    private DisplayableImageControl ctrlImage;

    // Flag for maintaining the Crop state
    private bool inCropMode = false;
    private bool inDragMode = false;

    // Place to start the crop point.
    private int startDragX = 0, startDragY = 0;
    private enum ERectangleArea
    {
      TopLeft = 0x0001, TopCenter = 0x0002, TopRight = 0x0004,
      MiddleLeft = 0x0010, MiddleCenter = 0x0020, MiddleRight = 0x0040,
      BottomLeft = 0x0100, BottomCenter = 0x0200, BottomRight = 0x0400,
      Outside = 0x0800
    }
    private ERectangleArea startDragPosition = ERectangleArea.MiddleCenter;

    // Rectangle base on screen coord.
    private Rectangle cropRect = Rectangle.Empty;
    // Rectangle in the original image coordinate. (can't be shared as a propoerty, since its value change during the displaying/resizing).
    private Rectangle startDragCropRect = Rectangle.Empty;

    private bool ShowCrop { get { return cropRect != Rectangle.Empty; } }

    /// <summary>
    /// Last confirmed crop rectangle. 
    /// </summary>
    public Rectangle CropRectangle { get; set; }

    /// <summary>
    /// Indicate whether we have an undo cropping possibility.
    /// </summary>
    public Boolean IsCropped { get; set; }

    public Boolean UndoPossible { get { return IsCropped; } }

    /// <summary>
    /// Is croping action possible 
    /// </summary>
    public Boolean CanCrop { get { return (cropRect != Rectangle.Empty) && inCropMode && !inDragMode; } }
    public Boolean CanUndo { get { return IsCropped; } }

    #region Construction and Event Management
    public CropController(DisplayableImageControl ctrl2Control)
    {
      this.ctrlImage = ctrl2Control;
      this.CropRectangle = Rectangle.Empty;
      this.CropRectangleImageUnits = Rectangle.Empty;
    }

    /// <summary>
    /// Listener for state changed on the Crop Controller.
    /// </summary>

    public event EventHandler CropStateChanged;

    private void FireCropStateChanged()
    {
      EventHandler l = CropStateChanged;
      if (l != null) l(null, null);
    }

    #endregion

    #region Rectangle Coordinates
    private ERectangleArea GetMousePositionInCropBox(Point mouseLoc)
    {
      ERectangleArea res = ERectangleArea.Outside;

      if (cropRect == Rectangle.Empty)
        return res;


      int offsetX = ctrlImage.Cursor.Size.Width / 2;
      int offsetY = ctrlImage.Cursor.Size.Height / 2;

      // Each handle is a cursor-sized square centred on a corner, or a strip along an edge between
      // corners; for a 32x32 cursor the top-left square is 32x32 centred on the crop corner.
      Rectangle nwRect = new Rectangle(cropRect.X - offsetX, cropRect.Y - offsetY, offsetX * 2, offsetY * 2);
      Rectangle nRect = new Rectangle(cropRect.X + offsetX, cropRect.Y - offsetY, cropRect.Width - offsetX * 2, offsetY * 2);
      Rectangle neRect = new Rectangle(cropRect.Right - offsetX, cropRect.Y - offsetY, offsetX * 2, offsetY * 2);
      Rectangle wRect = new Rectangle(cropRect.X - offsetX, cropRect.Y + offsetY, offsetX * 2, cropRect.Height - offsetY * 2);
      Rectangle eRect = new Rectangle(cropRect.Right - offsetX, cropRect.Y + offsetY, offsetX * 2, cropRect.Height - offsetY * 2);
      Rectangle swRect = new Rectangle(cropRect.X - offsetX, cropRect.Bottom - offsetY, offsetX * 2, offsetY * 2);
      Rectangle sRect = new Rectangle(cropRect.X + offsetX, cropRect.Bottom - offsetY, cropRect.Width - offsetX * 2, offsetY * 2);
      Rectangle seRect = new Rectangle(cropRect.Right - offsetX, cropRect.Bottom - offsetY, offsetX * 2, offsetY * 2);

      Rectangle centerRect = new Rectangle(
        cropRect.Left + offsetX, cropRect.Top + offsetY,
        cropRect.Width - offsetX * 2, cropRect.Height - offsetY * 2);
      // Order matters: the first containing rectangle wins, so corner and edge handles take
      // priority over the centre.
      Rectangle[] tegarRectangles = new Rectangle[] { nwRect, nRect, neRect, wRect, eRect, swRect, sRect, seRect, centerRect };

      ERectangleArea[] tegorRectanglesPosition = new ERectangleArea[] 
        { ERectangleArea.TopLeft, ERectangleArea.TopCenter, ERectangleArea.TopRight, 
                  ERectangleArea.MiddleLeft, ERectangleArea.MiddleRight, ERectangleArea.BottomLeft, ERectangleArea.BottomCenter,
                  ERectangleArea.BottomRight, ERectangleArea.MiddleCenter };
      for (int i = 0; i < tegarRectangles.Length; i++)
      {
        Rectangle testRect = tegarRectangles[i];
        if (testRect.Contains(mouseLoc))
        {
          res = tegorRectanglesPosition[i];
          break;
        }
      }
      return res;
    }

    /// <summary>
    ///  Translate a rectangle location and size from displayable control to image coordinates and sizes.
    /// </summary>
    /// <param name="screenRect"></param>
    /// <returns></returns>
    private Rectangle GetImageUnitsRectangle(Rectangle screenRect)
    {
      return ctrlImage.GetImageRectangle(screenRect.Location, new System.Drawing.Size(screenRect.Width, screenRect.Height));
    }

    /// <summary>
    ///  Retrieve the rectangle in the image coords rather than the control coords.
    /// </summary>
    /// <value>The crop rectangle image units.</value>
    private Rectangle CropRectangleImageUnits { get; set; }
    #endregion


    #region Event Handling
    private void DisplayImageImageMouseDown(object sender, MouseEventArgs e)
    {
      if (!inCropMode)
        return; ;

      startDragPosition = GetMousePositionInCropBox(e.Location);
      // inCropMode is always true here, so any press starts a drag, including one outside the box,
      // which starts a new crop.
      if (inCropMode || startDragPosition != ERectangleArea.Outside)
      {
        inDragMode = true;
        startDragX = e.X;
        startDragY = e.Y;
        // The drag works from the image-unit rectangle at press time, so each move recomputes from
        // the start rather than accumulating.
        startDragCropRect = this.CropRectangleImageUnits;
      }
    }

    public static Boolean FloatEquals(Single val1, Single val2)
    {
      return Math.Abs(val2 - val1) < 0.0000001;
    }
    private void RefreshCropRect(Rectangle newCropRect)
    {
      // A rectangle leaving the photo is dropped entirely, so the box stays at its last valid
      // position instead of being clamped.
      if (newCropRect.Left < 0 || newCropRect.Top < 0 || newCropRect.Right > ctrlImage.Photo.Width || newCropRect.Bottom > ctrlImage.Photo.Height)
        return;

      this.CropRectangleImageUnits = newCropRect;
      this.cropRect = ctrlImage.PixelRectToScreen(newCropRect);
      ctrlImage.ShowRectangleBox(newCropRect);
    }

    private void DisplayImageImageMouseMove(object sender, MouseEventArgs e)
    {
      if (!inCropMode)
        return; ;

      if (inDragMode)
      {
        // Mouse delta converted to image units; width and height may be negative when dragging up
        // or left.
        Rectangle imgRect = GetImageUnitsRectangle(new Rectangle(startDragX, startDragY, e.X - startDragX, e.Y - startDragY));

        Single newLeft = imgRect.Left, newTop = imgRect.Top, newWidth = imgRect.Width, newHeight = imgRect.Height;

        // Drag from an empty area will define a new crop zone.
        if (startDragPosition == ERectangleArea.Outside)
        {
          // A drag smaller than the minimum in either direction clears the selection instead of
          // making a tiny box.
          if (Math.Abs(newWidth) > MinCropRectWidth && Math.Abs(newHeight) > MinCropRectHeight)
          {
            // A negative size means the drag went left or up, so the box is flipped to start at
            // the current point and clipped at the image edge.
            if (newWidth < 0)
            {
              newWidth = Math.Abs(newWidth);
              newLeft -= newWidth;
              if (newLeft < 0)
              {
                newWidth += newLeft;
                newLeft = 0;
              }
            }
            if (newHeight < 0)
            {
              newHeight = Math.Abs(newHeight);
              newTop -= newHeight;
              if (newTop < 0)
              {
                newHeight += newTop;
                newTop = 0;
              }
            }
            // With a fixed ratio, height follows width; e.g. width 300 and ratio 0.5 give height
            // 150.
            if (!FloatEquals(this.cropRatio, 0))
            {
              newHeight = newWidth * this.cropRatio;
            }
            RefreshCropRect(Rectangle.Round(new RectangleF(newLeft, newTop, newWidth, newHeight)));
          }
          else
          {
            this.cropRect = this.CropRectangleImageUnits = Rectangle.Empty;
            ctrlImage.HideRectangleBox();
          }
        }
        else
        {
          Rectangle startRect = this.startDragCropRect;
          Single startWidth = startRect.Width, startHeight = startRect.Height;
          // Signs are flipped so the diffs point the way the handle moved; the per-handle rules
          // below then zero out or flip them so only the dragged edges move.
          Single hDiff = -imgRect.Width;
          Single vDiff = -imgRect.Height;

          Single hDiff2 = hDiff;
          Single vDiff2 = vDiff;
          if (!FloatEquals(this.cropRatio, 0))
          {
            // When we've got a fixed ratio value, we have to correct the height mobility.
            hDiff2 = hDiff * this.cropRatio;
            vDiff2 = vDiff / this.cropRatio;
          }

          Single hPosCorrect = hDiff;
          Single vPosCorrect = vDiff;
          Single hCorrectSign = 1.0F;
          Single vCorrectSign = 1.0F;

          // In centye we keep the same position, and increase the width of this value.
          if (startDragPosition == ERectangleArea.MiddleCenter)
          {
            hPosCorrect = 0.0f;
            vPosCorrect = 0.0f;

            hCorrectSign = -1.0f;
            vCorrectSign = -1.0f;
          }
          // In the vertical enlargement, we do not change the heigth
          if (startDragPosition == ERectangleArea.MiddleLeft || startDragPosition == ERectangleArea.MiddleRight)
          {
            vDiff = vPosCorrect = 0.0f;
          }
          // Imgage the slide as horizontal one as well.
          if (startDragPosition == ERectangleArea.TopCenter || startDragPosition == ERectangleArea.BottomCenter)
          {
            hDiff = hPosCorrect = 0.0f;
          }
          if (startDragPosition == ERectangleArea.TopRight ||
                  startDragPosition == ERectangleArea.MiddleRight || startDragPosition == ERectangleArea.BottomRight)
          {
            hDiff = 0;
          }
          if (startDragPosition == ERectangleArea.BottomLeft ||
              startDragPosition == ERectangleArea.BottomCenter || startDragPosition == ERectangleArea.BottomRight)
          {
            vDiff = 0;
          }
          if (startDragPosition == ERectangleArea.TopLeft ||
              startDragPosition == ERectangleArea.MiddleLeft || startDragPosition == ERectangleArea.BottomLeft)
          {
            hCorrectSign = -1.0f;
          }
          if (startDragPosition == ERectangleArea.TopLeft || startDragPosition == ERectangleArea.TopCenter || startDragPosition == ERectangleArea.TopRight)
          {
            vCorrectSign = -1.0f;
          }

          // With a fixed ratio, corner handles resize horizontally from the vertical movement so
          // the box keeps its ratio.
          if (!FloatEquals(this.cropRatio, 0))
          {
            if (startDragPosition == ERectangleArea.BottomRight)
            {
              hPosCorrect = vDiff2;
            }
            else
              if (startDragPosition == ERectangleArea.TopRight)
              {
                hPosCorrect = vDiff2;
                hCorrectSign = -1.0f;
              }
              else
                if (startDragPosition == ERectangleArea.BottomLeft)
                {
                  hDiff = hPosCorrect = vDiff2;
                  hCorrectSign = 1.0f;
                  vCorrectSign = 1.0f;
                }
                else
                  if (startDragPosition == ERectangleArea.TopLeft)
                  {
                    hDiff = hPosCorrect = vDiff2;
                    vCorrectSign = -1.0f;
                  }
          }
          Single tmpLeft = startRect.Left + hCorrectSign * hDiff;
          Single tmpTop = startRect.Top + vCorrectSign * vDiff;

          Single tmpWidth = startRect.Width + (-hCorrectSign) * hPosCorrect;
          Single tmpHeight = startRect.Height + (-vCorrectSign) * vPosCorrect;

          // With a fixed ratio, edge handles also grow the other dimension, centred by shifting
          // the position by half the change.
          if (!FloatEquals(this.cropRatio, 0))
          {
            if (startDragPosition == ERectangleArea.MiddleLeft || startDragPosition == ERectangleArea.MiddleRight)
            {
              tmpTop -= -hCorrectSign * hDiff2 / 2;
              tmpHeight += (-hCorrectSign) * hDiff2;
            }
            else
              if (startDragPosition == ERectangleArea.TopCenter || startDragPosition == ERectangleArea.BottomCenter)
              {
                tmpLeft -= -vCorrectSign * vDiff2 / 2;
                tmpWidth += (-vCorrectSign) * vDiff2;
              }
          }
          newLeft = tmpLeft;
          newTop = tmpTop;
          newWidth = tmpWidth;
          newHeight = tmpHeight;

          RefreshCropRect(Rectangle.Round(new RectangleF(newLeft, newTop, newWidth, newHeight)));
        }
        FireCropStateChanged();
      }
      else
      {
        ERectangleArea newPos = GetMousePositionInCropBox(e.Location);
        Dictionary<ERectangleArea, Cursor> cursorToPosition = new Dictionary<ERectangleArea, Cursor>();
        ERectangleArea[] poss = new ERectangleArea[]
        {
          ERectangleArea.TopLeft, ERectangleArea.TopCenter, 
          ERectangleArea.TopRight, ERectangleArea.MiddleLeft, 
          ERectangleArea.MiddleCenter, ERectangleArea.MiddleRight, 
          ERectangleArea.BottomLeft, ERectangleArea.BottomCenter, 
          ERectangleArea.BottomRight, ERectangleArea.Outside
        };

        Cursor[] cursors = new Cursor[]
        {
          Cursors.SizeNWSE, Cursors.SizeNS, Cursors.SizeNESW, 
          Cursors.SizeWE, Cursors.Hand, Cursors.SizeWE, 
          Cursors.SizeNESW, Cursors.SizeNS, Cursors.SizeNWSE,Cursors.Default
        };

        int offsetX = ctrlImage.Cursor.Size.Width / 2;
        int offsetY = ctrlImage.Cursor.Size.Height / 2;

        for (int i = 0; i < poss.Length; i++)
        {
          cursorToPosition.Add(poss[i], cursors[i]);
        }
        // Every ERectangleArea value is in the map, so this lookup cannot miss.
        ctrlImage.Cursor = cursorToPosition[newPos];
      }
    }
    private void DisplayImageImageMouseUp(object sender, MouseEventArgs e)
    {
      if (!inCropMode)
        return;

      inDragMode = false;
      FireCropStateChanged();
    }
    #endregion

    #region Crop Mode Management

    private Boolean initEnable2xBuffer;

    /// <summary>
    /// Start the crop mode we need first to initialize our private variables.
    /// </summary>
    public void StartCropMode()
    {
      this.cropRect = this.CropRectangleImageUnits = Rectangle.Empty;
      this.inDragMode = false;

      // Estimate whether the 2x buffering was enabled before we started.
      initEnable2xBuffer = this.ctrlImage.EnableDoubleBuffering;

      // Now we activate the buffering anyway.
      this.ctrlImage.EnableDoubleBuffering = true;

      // Now entering the crop mode.
      ctrlImage.MouseMove += new MouseEventHandler(this.DisplayImageImageMouseMove);
      ctrlImage.MouseDown += new MouseEventHandler(this.DisplayImageImageMouseDown);
      ctrlImage.MouseUp += new MouseEventHandler(this.DisplayImageImageMouseUp);

      inCropMode = true;
      
      FireCropStateChanged();
    }

    /// <summary>
    /// Stop the Crop mode and restore the previous control behaviour.
    /// </summary>
    public void StopCropMode()
    {
      // Leaving the crop mode. No more drag management.

      inCropMode = false;
      ctrlImage.UnDrawBox();

      // Removal works with new delegates because delegate equality compares target and method.
      ctrlImage.MouseMove -= new MouseEventHandler(this.DisplayImageImageMouseMove);
      ctrlImage.MouseDown -= new MouseEventHandler(this.DisplayImageImageMouseDown);
      ctrlImage.MouseUp -= new MouseEventHandler(this.DisplayImageImageMouseUp);

      this.ctrlImage.EnableDoubleBuffering = initEnable2xBuffer;
      FireCropStateChanged();
    }


    /// <summary>
    /// Execute the real crop process
    /// </summary>
    /// <param name="image"></param>
    /// <param name="rect"></param>
    public void CropImage(PhotoImage image, Rectangle rect)
    {
      PBuffer croped = null;
      try
      {
        // Not supporting HDR image for now.
        if (image.IsLdr)
        {
          croped = InteropWrapper.GetCroppedImage(image, rect);
          image.Width = rect.Width; image.Height = rect.Height;
          image.ImageBuffer = croped;
        }
      }
      catch (Exception)
      {
        // On failure a half-made cropped buffer is released before rethrowing.
        if (croped != null)
          croped.Dispose();
        throw;
      }
    }
    #endregion

    #region API: Perform crop & Undo
    /// <summary>
    /// API to perform crop (through a command) Image may be croped only one per time.
    /// </summary>
    public void DoCrop(PhotoImage curImage, Boolean refreshImage)
    {
      Rectangle selRect = CropRectangleImageUnits;
      // Final cleansing, we have to ensure that the CropRectangle doesn't overpass the image borders.
      if (selRect.X + selRect.Width > curImage.Width)
        selRect.Width = Math.Max(0, curImage.Width - selRect.X);
      if (selRect.Y + selRect.Height > curImage.Height)
        selRect.Height = Math.Max(0, curImage.Height - selRect.Y);
      // An empty or full-image selection does nothing and leaves IsCropped unchanged.
      if ((selRect.Width == 0 && selRect.Height == 0) || (selRect.Width == curImage.Width && selRect.Height == curImage.Height))
        return;

      // Now crop the image.
      CropImage(curImage, selRect);
      this.CropRectangle = selRect;

      cropRect = this.CropRectangleImageUnits = Rectangle.Empty;

      if (refreshImage)
      {
        ctrlImage.SetPhotoImage(curImage);
        ctrlImage.HideRectangleBox();
        ctrlImage.Refresh();
      }

      IsCropped = true;
      FireCropStateChanged();
    }

    private Single cropRatio = 0;
    public void SetRatio(Single newRatio)
    {
      if (this.CropRectangleImageUnits != Rectangle.Empty && !FloatEquals(newRatio, 0.0f))
      {
        Int32 width = this.CropRectangleImageUnits.Width, height = this.CropRectangleImageUnits.Height;
        Int32 top = this.CropRectangleImageUnits.Y, left = this.CropRectangleImageUnits.X;

        // Height is derived from width; if it runs past the bottom the box is moved up, and if
        // still too tall it is shrunk and width rederived.
        height = (Int32)(width * newRatio);
        if (top + height > ctrlImage.Photo.Height)
        {
          top = ctrlImage.Photo.Height - height;
          if (top < 0)
          {
            height += top;
            top = 0;
            width = (Int32)(height / newRatio);
          }
        }
        RefreshCropRect(new Rectangle(left, top, width, height));
      }
      // The ratio is stored even when there is no box; 0 means free aspect.
      this.cropRatio = newRatio;
    }

    /// <summary>
    ///API to undo the last crop performed from this controller Only on crop at time can be managed. 
    /// </summary>         
    public void UndoCrop()
    {
      // Must have been cropped before.
      if (IsCropped)
      {
        // Only clears the state and notifies; restoring the image is left to listeners.
        IsCropped = false;
        this.CropRectangle = Rectangle.Empty;
        FireCropStateChanged();
      }
    }
    #endregion
  }
}
