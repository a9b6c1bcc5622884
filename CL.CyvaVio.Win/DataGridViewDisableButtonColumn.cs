using System.Drawing;
using System.Windows.Forms;

namespace CL.CyvaVio.Win
{
    /// <summary>
    /// Columna de botones cuyas celdas pueden deshabilitarse
    /// </summary>
    public class DataGridViewDisableButtonColumn : DataGridViewButtonColumn
    {
        public DataGridViewDisableButtonColumn()
        {
            CellTemplate = new DataGridViewDisableButtonCell();
        }
    }

    /// <summary>
    /// Celda boton con Enabled: deshabilitada se dibuja en gris
    /// </summary>
    public class DataGridViewDisableButtonCell : DataGridViewButtonCell
    {
        /// <summary>
        /// Defaults to true so cells paint as ordinary buttons until disabled.
        /// </summary>
        public bool Enabled { get; set; } = true;

        /// <summary>
        /// The grid builds new cells by cloning CellTemplate, and the base Clone does not copy
        /// Enabled; without this line every clone starts enabled again.
        /// </summary>
        public override object Clone()
        {
            DataGridViewDisableButtonCell cell = (DataGridViewDisableButtonCell)base.Clone();
            cell.Enabled = Enabled;
            return cell;
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates elementState,
            object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            if (Enabled)
            {
                base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
                return;
            }

            // Disabled cells skip the base painting and draw the background, border, an inactive
            // button inset 2 px per side, and grey text themselves.
            using (SolidBrush fondo = new SolidBrush(cellStyle.BackColor))
                graphics.FillRectangle(fondo, cellBounds);
            PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);

            Rectangle boton = new Rectangle(cellBounds.X + 2, cellBounds.Y + 2, cellBounds.Width - 4, cellBounds.Height - 4);
            ControlPaint.DrawButton(graphics, boton, ButtonState.Inactive);
            TextRenderer.DrawText(graphics, formattedValue as string, cellStyle.Font, boton, SystemColors.GrayText);
        }
    }
}
