/*
 * A grid column whose cells turn edited text into EVField values. The column installs the custom
 * cell as its template, and the cell parses the typed text as a float. When parsing fails, the
 * cell keeps its previous EVField or falls back to DBNull.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;

using Quarevel.Misc;
using AldeFen;

namespace ZaltaNix
{
    [ToolboxItem(false)]
    public class DataGridViewEVFieldColumn : DataGridViewColumn
    {
        public DataGridViewEVFieldColumn()
        {
            this.CellTemplate = new DataGridViewEVFieldCell();
        }
    }

    [ToolboxItem(false)]
    public class DataGridViewEVFieldCell : DataGridViewTextBoxCell
    {
        public DataGridViewEVFieldCell()
            : base()
        {
        }

        public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
        {
            try
            {
                float val = float.Parse(formattedValue.ToString());
                return new EVField(val);
            }
            catch (Exception)
            {
                // This branch is reached for text such as "abc", and for a null formattedValue,
                // whose ToString call throws inside the try. An existing EVField is kept rather
                // than cleared.
                if (Value is EVField)
                    return Value;

                return DBNull.Value;
            }
        }
    }
}
