using System;
using System.Drawing;
using System.Windows.Forms;

namespace PlateDraw_Pxml
{
    /// <summary>
    /// Check box cell that can be hidden: a hidden cell paints its background and border only.
    /// </summary>
    public class DataGridViewHideCheckboxCell : DataGridViewCheckBoxCell
    {
        private bool hiddenValue;

        /// <summary>
        /// Check box size measured by the column; copied with the cell.
        /// </summary>
        public Size checkBoxSize;

        public DataGridViewHideCheckboxCell(bool visible) : base()
        {
            this.hiddenValue = !visible;
        }

        /// <summary>
        /// Used by Clone, which creates the cell through its type.
        /// </summary>
        public DataGridViewHideCheckboxCell() : base()
        {
            this.hiddenValue = false;
        }

        public bool Hidden
        {
            get
            {
                return this.hiddenValue;
            }
            set
            {
                this.hiddenValue = value;
            }
        }

        /// <summary>
        /// base.Clone does not copy the added fields.
        /// </summary>
        public override object Clone()
        {
            DataGridViewHideCheckboxCell cell = (DataGridViewHideCheckboxCell)base.Clone();
            cell.Hidden = this.Hidden;
            cell.checkBoxSize = this.checkBoxSize;
            return cell;
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates elementState, Object value, Object formattedValue, String errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            if (hiddenValue)
            {
                paintParts = paintParts & ~(DataGridViewPaintParts.ContentForeground | DataGridViewPaintParts.ContentBackground);
            }
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
        }
    }
}
