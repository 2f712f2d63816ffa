using System;

namespace SyveDex.View.SubWindows
{
    /// <summary>
    /// Layout of a sub-window's panels as a table.
    /// </summary>
    public static class TableWindow
    {
        /// <summary>
        /// Chooses the rows and columns of ChNum panels in a GridWidth x GridHeight area, with cells
        /// of a given width:height ratio made as large as they fit.
        /// </summary>
        public class DCView
        {
            public int ChNum { get; set; }
            public double GridWidth { get; set; }
            public double GridHeight { get; set; }
            public double CellWidth { get; set; }
            public double CellHeight { get; set; }
            public int RowNum { get; set; }
            public int ColNum { get; set; }

            /// <summary>
            /// Tries every column count and keeps the one giving the widest cell, 4 px of margin
            /// per cell included; returns the row count.
            /// </summary>
            public int CalculateRowCount(double height, double width, double ratio)
            {
                CellWidth = 0;
                for (int cols = 1; cols <= Math.Max(ChNum, 1); cols++)
                {
                    int rows = (int)Math.Ceiling((double)ChNum / cols);
                    double cellWidth = Math.Min(GridWidth / cols - 4, GridHeight / rows * ratio);
                    if (cellWidth > CellWidth)
                    {
                        CellWidth = cellWidth;
                        CellHeight = cellWidth / ratio;
                        ColNum = cols;
                        RowNum = rows;
                    }
                }
                return RowNum;
            }
        }
    }
}
