/*
 * Adds helpers for WinForms grids: one reads a check box cell's live state and one forces double
 * buffering on a grid. It also defines a button column whose cells can be greyed out, a check box
 * column whose cells can be hidden, and a one-time measure of the default check box size. Each
 * custom column installs a custom cell as its CellTemplate, and the column's default property
 * writes through to that template, which the grid copies for new rows. The disable-button cell
 * keeps its own enabled flag and repaints itself as a disabled push button when the flag is false.
 * Static enable, disable and isEnabled helpers let callers change or test that flag on a plain
 * DataGridViewCell.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.ComponentModel;

namespace PlateDraw_Pxml
{
    public static class DataGridViewUtils
    {
        /// <summary>
        /// Reads EditedFormattedValue rather than Value, so a click that has not been committed yet
        /// already counts. Three-state cells report a CheckState, where only Checked yields true
        /// and Indeterminate yields false. Two-state cells report a Boolean, which is returned as
        /// is. Any other value type falls through to false.
        /// </summary>
        public static bool isChecked(this DataGridViewCell cell)
        {
            DataGridViewCheckBoxCell checkBoxCell = cell as DataGridViewCheckBoxCell;
            
            if (checkBoxCell == null)
            {
                Util.breakPoint("DataGridViewCheckBoxCell or derived expected");
            }

            if (checkBoxCell.EditedFormattedValue is CheckState)
            {
                return ((CheckState)checkBoxCell.EditedFormattedValue) == CheckState.Checked;
            }
            else if (checkBoxCell.EditedFormattedValue is Boolean)
            {
                return (Boolean)checkBoxCell.EditedFormattedValue;
            }

            Util.breakPoint("");
            return false;
        }

        /// <summary>
        /// DoubleBuffered is a protected property of Control, so it is set through reflection with
        /// NonPublic and Instance binding on the DataGridView type. In a Terminal Server (remote
        /// desktop) session the call is skipped and the grid keeps its current setting.
        /// </summary>
        public static void setDoubleBuffering(DataGridView dataGridView, bool state)
        {
            if (!SystemInformation.TerminalServerSession)
            {
                Type dgvType = typeof(DataGridView);

                dgvType.InvokeMember(
                   "DoubleBuffered", 
                    BindingFlags.SetProperty | 
                    BindingFlags.Instance | 
                    BindingFlags.NonPublic, 
                    null,
                    dataGridView, 
                    new object[] { state });
            }
        }
    }

    //https://msdn.microsoft.com/en-us/library/41w23y0e.aspx
    [DataGridViewColumnDesignTimeVisibleAttribute(true)]
    public class DataGridViewDisableButtonColumn : DataGridViewButtonColumn
    {
        // Initialise private valuess
        private bool _CellEnabledDefault = true;

        // Constructor
        public DataGridViewDisableButtonColumn()
        {
            // Button text comes from each cell's own value instead of the column's Text, which
            // lets Paint recognise cells whose text is empty.
            this.UseColumnTextForButtonValue = false;
            // The field still holds its initializer value here, so the template, and every cell
            // cloned from it, starts enabled.
            DataGridViewDisableButtonCell buttonCell = new DataGridViewDisableButtonCell(_CellEnabledDefault);
            this.CellTemplate = buttonCell;
        }

        // CellEnabledDefault property
        [Category("Appearance"), DisplayName("Cell enabled (default)")]
        public bool CellEnabledByDefault
        {
            get
            {
                return this._CellEnabledDefault;
            }
            set
            {
                // Writing through to the template makes the new default apply to rows added
                // afterwards; cells that already exist keep their own flag.
                DataGridViewDisableButtonCell buttonCell = this.CellTemplate as DataGridViewDisableButtonCell;
                if (buttonCell != null)
                {
                    buttonCell.Enabled = value;
                }

                this._CellEnabledDefault = value;
            }
        }

        //  -------------------------
        // Override the Clone method so that the Enabled property is copied.
        public override object Clone()
        {
            DataGridViewDisableButtonColumn col = (DataGridViewDisableButtonColumn)base.Clone();
            // The private default is copied explicitly, so the clone reports the same
            // CellEnabledByDefault as this column instead of depending on base.Clone for it.
            col._CellEnabledDefault = _CellEnabledDefault;
            return col;
        }
    }

    public class CheckboxSize : CheckBox {
        private static Size size;

        /// <summary>
        /// Measures once per process. A throwaway CheckBox supplies the default font, and its font
        /// height is used for both sides, so a 13-pixel font gives a 13×13 size. The dummy control
        /// is disposed at once because only the height is kept.
        /// </summary>
        static CheckboxSize()
        {
            CheckBox dummy = new CheckBox();
            size = new Size(dummy.Font.Height, dummy.Font.Height);
            dummy.Dispose();
        }
        public static Size getSize() {
            return (size);
        }
    }

    //https://msdn.microsoft.com/en-us/library/41w23y0e.aspx
    [DataGridViewColumnDesignTimeVisibleAttribute(true)]
    public class DataGridViewHideCheckboxColumn : DataGridViewCheckBoxColumn
    {
        // Initialise private valuess
        private bool _CellVisibleDefault = true;

        // Constructor
        public DataGridViewHideCheckboxColumn()
        {
            DataGridViewHideCheckboxCell checkboxCell = new DataGridViewHideCheckboxCell(_CellVisibleDefault);
            // The template gets the square size measured by CheckboxSize, so every cell cloned
            // from it shares that size.
            checkboxCell.checkBoxSize = CheckboxSize.getSize();
            this.CellTemplate = checkboxCell;
        }

        // CellVisibleDefault property
        [Category("Appearance"), DisplayName("Cell visible (default)")]
        public bool CellVisibleByDefault
        {
            get
            {
                return this._CellVisibleDefault;
            }
            set
            {
                // Visible maps to the cell's opposite Hidden flag, so setting true here leaves the
                // template with Hidden false; rows that already exist are not touched.
                DataGridViewHideCheckboxCell checkboxCell = this.CellTemplate as DataGridViewHideCheckboxCell;
                if (checkboxCell != null)
                {
                    checkboxCell.Hidden = !value;
                }

                this._CellVisibleDefault = value;
            }
        }

        //  -------------------------
        // Override the Clone method so that the visible default is copied.
        public override object Clone()
        {
            DataGridViewHideCheckboxColumn col = (DataGridViewHideCheckboxColumn)base.Clone();
            // As in the button column, the private default is copied so the clone reports the same
            // CellVisibleByDefault.
            col._CellVisibleDefault = _CellVisibleDefault;
            return col;
        }
    }

    //http://stackoverflow.com/questions/14851024/disable-clicks-on-a-datagridviewbuttoncell
    public class DataGridViewDisableButtonCell : DataGridViewButtonCell
    {
        /// <summary>
        /// Per-cell flag read by Paint and by the static helpers; the column's default only seeds
        /// it through the template.
        /// </summary>
        private bool enabledValue;

        public DataGridViewDisableButtonCell(bool enabled) : base()
        {
            this.enabledValue = enabled;
        }

        /// <summary>
        /// With no edit control type, the grid hosts no editing control for this cell.
        /// </summary>
        public override Type EditType
        {
            get
            {
                return null;
            }
        }

        public override Type ValueType
        {
            get
            {
                return base.ValueType;
            }
        }

        /// <summary>
        /// Unlike enable, this takes the derived type, so only a null button is skipped.
        /// </summary>
        public static void disable(DataGridViewDisableButtonCell button)
        {
            if (button != null)
            {
                button.enabledValue = false;
            }
        }

        /// <summary>
        /// Accepts any cell and does nothing when it is not a DataGridViewDisableButtonCell, so
        /// callers can pass grid cells without casting.
        /// </summary>
        public static void enable(DataGridViewCell button)
        {
            DataGridViewDisableButtonCell disableButtonCell = button as DataGridViewDisableButtonCell;
            if (disableButtonCell != null)
            {
                disableButtonCell.enabledValue = true;
            }
        }

        /// <summary>
        /// Returns false for null and for any other cell type, so a plain button cell never counts
        /// as enabled.
        /// </summary>
        public static bool isEnabled(DataGridViewCell button)
        {
            DataGridViewDisableButtonCell disableButtonCell = button as DataGridViewDisableButtonCell;
            return disableButtonCell != null && disableButtonCell.enabledValue;
        }

        public bool Enabled
        {
            get
            {
                return this.enabledValue;
            }
            set
            {
                this.enabledValue = value;
            }
        }

        public override object Clone()
        {
            // Copies the flag, so a cell cloned from the column's template keeps the template's
            // enabled state.
            DataGridViewDisableButtonCell cell = (DataGridViewDisableButtonCell)base.Clone();
            cell.Enabled = this.Enabled;
            return cell;
        }

        public DataGridViewDisableButtonCell() : base()
        {
            // Without an argument the cell starts enabled, matching the column's initial default.
            this.enabledValue = true;
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates elementState, Object value, Object formattedValue, String errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            string cellText = "";
            
            if (formattedValue is string)
            {
                cellText = (string)formattedValue;
            }

            // An empty or non-string formatted value paints every part except the content parts.
            // The cell then shows background and border but no button face or text, whether or not
            // it is enabled.
            if (cellText.Length == 0)
            {
                DataGridViewPaintParts noContentPaintParts = paintParts & ~(DataGridViewPaintParts.ContentForeground | DataGridViewPaintParts.ContentBackground);
                base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, noContentPaintParts);
                return;
            }

            // A disabled cell is drawn by hand in this order: background, then border, then a
            // disabled push button inside the borders, then the text in GrayText using the grid's
            // font.
            if (!enabledValue)
            {
                if ((paintParts & DataGridViewPaintParts.Background) == DataGridViewPaintParts.Background)
                {
                    SolidBrush cellBackground = new SolidBrush(cellStyle.BackColor);
                    graphics.FillRectangle(cellBackground, cellBounds);
                    cellBackground.Dispose();
                }

                if ((paintParts & DataGridViewPaintParts.Border) == DataGridViewPaintParts.Border)
                {
                    PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
                }

                // The button area is moved right and down by the left and top border widths, and
                // shrunk by the widths that BorderWidths returns in Width and Height.
                Rectangle buttonArea = cellBounds;
                Rectangle buttonAdjustment = BorderWidths(advancedBorderStyle);
                buttonArea.X += buttonAdjustment.X;
                buttonArea.Y += buttonAdjustment.Y;
                buttonArea.Height -= buttonAdjustment.Height;
                buttonArea.Width -= buttonAdjustment.Width;
                ButtonRenderer.DrawButton(graphics, buttonArea, System.Windows.Forms.VisualStyles.PushButtonState.Disabled);

                if (formattedValue is string)
                {
                    TextRenderer.DrawText(graphics,
                         (string)formattedValue,
                         this.DataGridView.Font,
                         buttonArea,
                         SystemColors.GrayText);
                }
            }
            else
            {
                // Enabled cells that have text are painted entirely by the base button cell.
                base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
            }
        }
    }
}
