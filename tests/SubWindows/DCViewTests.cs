/*
 * Checks that DCView.CalculateRowCount lays out a 1000 by 600 sub-window as expected. Each case
 * must give the expected rows and columns, keep the cells' width-to-height ratio, and fit the
 * cells inside the window.
 */
using Xunit;
using static SyveDex.View.SubWindows.TableWindow;

namespace SyveDex.Tests.SubWindows
{
    public class DCViewTests
    {
        /// <summary>
        /// Set up as StyleWindow.CallResize does for a sub-window of width x height.
        /// </summary>
        private static DCView Layout(int panels, double width, double height, double ratio)
        {
            // The grid is 10 narrower and 80 shorter than the window, so 1000 by 600 gives 990 by
            // 520; CellWidth starts at the full grid width.
            DCView view = new DCView { ChNum = panels, GridWidth = width - 10, GridHeight = height - 80 };
            view.CellWidth = view.GridWidth;
            view.CalculateRowCount(height, width, ratio);
            return view;
        }

        [Theory]
        [InlineData(6, 2.5, 3, 2)]
        [InlineData(12, 0.75, 2, 6)]
        [InlineData(3, 2, 2, 2)]
        public void PanelsGetTheLargestCellsThatFit(int panels, double ratio, int rows, int cols)
        {
            DCView view = Layout(panels, 1000, 600, ratio);

            Assert.Equal(rows, view.RowNum);
            Assert.Equal(cols, view.ColNum);
            Assert.Equal(ratio, view.CellWidth / view.CellHeight, 6);
            // Each column takes its cell width plus 4, and the rows must fit within the height
            // less 40; for 6 panels at 2.5, that is 2 columns and 3 rows.
            Assert.True(view.ColNum * (view.CellWidth + 4) <= 1000);
            Assert.True(view.RowNum * view.CellHeight <= 600 - 40);
        }
    }
}
