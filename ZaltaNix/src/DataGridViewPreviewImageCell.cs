using System.Windows.Forms;
using System.Drawing;

using AldeFen;

namespace ZaltaNix
{
    /// <summary>
    /// Ячейка, отображающая предварительное изображение
    /// </summary>
    public class DataGridViewPreviewImageCell : DataGridViewImageCell
    {
        // Ширина и высота предварительного изображения 
        private int width = 100;
        private int height = 100;

        /// <summary>
        /// This always returns true, so the column's CenterVertically setting has no effect on
        /// painting.
        /// </summary>
        public bool CenterVertically { get { return true; } /* Центрировать ли изображение по вертикали */ }
        
        /// <summary>
        /// Создае и инициализирует объект
        /// </summary>
        public DataGridViewPreviewImageCell()
            : base()
        {
        }

        /// <summary>
        /// Создае и инициализирует объект
        /// </summary>
        public DataGridViewPreviewImageCell(int thumbHeight, int margin)
            : this()
        {
            // The width field keeps its default of 100; only the height depends on the arguments.
            this.height = thumbHeight + margin;
        }

        /// <summary>
        /// Вычисляет минимальную высоту строки
        /// </summary>
        protected int GetMinimumHeight()
        {
            return height;
        }

        public int MinimumHeight
        {
            get
            {
                return this.GetMinimumHeight();
            }
        }


        /// <summary>
        /// Рисует содержимое ячейки
        /// </summary>
        protected override void Paint(Graphics g, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            // Заливаем ячейку цветом фона
            g.FillRectangle(new SolidBrush(this.DataGridView.BackColor), cellBounds);

            if (value is Bitmap)
            {
                Bitmap image = (Bitmap)value;
                
                // Вычисляем границы прямоугольника для рисования миниатюры
                Rectangle rect = new Rectangle(cellBounds.Location, AldeFen.QuarevelLib.GetProportionalSize(image.Size, cellBounds.Size));
                // The offset uses the raw image size, not the scaled rect. With a 200-wide cell
                // and a 120-wide image, x moves (200-120)/2 = 40 even if the scaled image is
                // wider. An image larger than the cell gets no offset.
                rect.Offset((cellBounds.Width > image.Width ? ((cellBounds.Width - image.Width) / 2) : 0), (cellBounds.Height > image.Height ? (this.CenterVertically ? ((cellBounds.Height - image.Height) / 2) : 2) : 0));

                // Рисуем миниатюру
                g.DrawImage(image, rect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel);
                
            }
        }
    }
}
