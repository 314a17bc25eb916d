/*
 * Declares what an image view offers: mouse-move events, mouse-to-image point conversion, zoom and
 * the displayed photo.
 */
using System.Windows.Forms;
using System.Drawing;

namespace AldeFen
{
    public interface IDisplayableImage
    {
        event MouseEventHandler ImageMouseMove;
        Point GetImagePoint(Point mousePoint);
        float ZoomFactor { get; set; }
        PhotoImage Photo { get; }
        void ZoomTo(float factor);
    }
}
