using System.Windows.Forms;
using System.ComponentModel;

using AldeFen;

namespace ZaltaNix
{
    /// <summary>
    /// Создаёт столбец таблицы для отображения предварительного изображения
    /// </summary>
    public class DataGridViewPreviewImageColumn : DataGridViewImageColumn
    {
        // Высота 
        private int height = 100;

        public bool CenterVertically { get; set; }

        /// <summary>
        /// Создаёт и инициализирует объект
        /// </summary>
        public DataGridViewPreviewImageColumn()
        {
            // The default template keeps the cell's 100-pixel height, matching this column's
            // default of 100.
            this.CellTemplate = new DataGridViewPreviewImageCell();
        }

        /// <summary>
        /// Создаёт и инициализирует объект
        /// </summary>
        public DataGridViewPreviewImageColumn(int thumbHeight, int margin)
        {
            this.CellTemplate = new DataGridViewPreviewImageCell(thumbHeight, margin);
            this.height = thumbHeight + margin;
        }

        /// <summary>
        /// Вычисляет минимальную высоту строки
        /// </summary>
        protected int GetMinimumHeight()
        {
            // The value is fixed at construction and is not recomputed from the cell or the image.
            return height;
        }

        /// <summary>
        /// Минимальная высота строки
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int MinimumHeight
        {
            get
            {
                return this.GetMinimumHeight();
            }
        }
    }
}
