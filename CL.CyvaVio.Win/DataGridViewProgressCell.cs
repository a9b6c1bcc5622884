using System.Drawing;
using System.Windows.Forms;

namespace CL.CyvaVio.Win
{
    /// <summary>
    /// Celda que dibuja su Value entero como barra de porcentaje
    /// </summary>
    public class DataGridViewProgressCell : DataGridViewTextBoxCell
    {
        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState,
            object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            // Any value that is not an int, including null, shows as 0%.
            int porcentaje = value is int ? (int)value : 0;
            // Empty formatted text makes the base draw the background and border without the raw
            // number.
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, string.Empty, errorText, cellStyle, advancedBorderStyle, paintParts);

            // Width 105 at 50% gives 100 * 50 / 100 = 50 px; multiplying first avoids truncating
            // to 0.
            Rectangle barra = new Rectangle(cellBounds.X + 2, cellBounds.Y + 3, (cellBounds.Width - 5) * porcentaje / 100, cellBounds.Height - 7);
            graphics.FillRectangle(Brushes.MediumSeaGreen, barra);
            TextRenderer.DrawText(graphics, porcentaje + "%", cellStyle.Font, cellBounds, Color.Black, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
    }
}
