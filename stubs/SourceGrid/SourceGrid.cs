// Stand-in for the SourceGrid grid library, which no package registry serves: a small working
// grid built on DataGridView, with only the members that TestTio32Dll_cs calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace SourceGrid
{
    public struct Position
    {
        public Position(int row, int column)
        {
            Row = row;
            Column = column;
        }

        public int Row { get; }
        public int Column { get; }
    }

    /// <summary>
    /// One cell of a Grid: its value, and the view it is drawn with. ToString gives the value's
    /// text.
    /// </summary>
    public class GridCell
    {
        private readonly DataGridViewCell cell;

        internal GridCell(DataGridViewCell cell)
        {
            this.cell = cell;
        }

        public object Value
        {
            get { return cell.Value; }
            set { cell.Value = value; }
        }

        public Cells.Views.Cell View
        {
            get { return cell.Tag as Cells.Views.Cell; }
            set
            {
                cell.Tag = value;
                cell.DataGridView.InvalidateCell(cell);
            }
        }

        public override string ToString()
        {
            return Convert.ToString(cell.Value);
        }
    }

    /// <summary>
    /// The cell a controller is called for. Value reads and writes that cell without calling any
    /// controller.
    /// </summary>
    public class CellContext
    {
        public Grid Grid { get; set; }
        public Position Position { get; set; }

        public object Value
        {
            get { return Grid[Position.Row, Position.Column].Value; }
            set { Grid[Position.Row, Position.Column].Value = value; }
        }
    }

    /// <summary>
    /// A grid addressed as [row, column]. A user's edit that changes a cell's value calls each
    /// controller's OnValueChanged, a double-click each one's OnDoubleClick; both run after the
    /// edit or click has ended, so a controller may insert and remove rows. Frozen rows are
    /// headers and call no controller.
    /// </summary>
    public class Grid : DataGridView
    {
        private object valueBeforeEdit;

        public List<Cells.Controllers.ControllerBase> Controllers { get; } = new List<Cells.Controllers.ControllerBase>();

        public Grid()
        {
            CellBeginEdit += (sender, e) => valueBeforeEdit = this[e.RowIndex, e.ColumnIndex].Value;
            CellEndEdit += (sender, e) =>
            {
                if (!Equals(valueBeforeEdit, this[e.RowIndex, e.ColumnIndex].Value))
                    callControllers(e, (controller, context) => controller.OnValueChanged(context, EventArgs.Empty));
            };
            CellDoubleClick += (sender, e) =>
            {
                if (e.RowIndex >= 0 && e.ColumnIndex >= 0 && !Rows[e.RowIndex].Frozen)
                    callControllers(e, (controller, context) => controller.OnDoubleClick(context, EventArgs.Empty));
            };
            CellFormatting += (sender, e) =>
            {
                Cells.Views.Cell view = this[e.RowIndex, e.ColumnIndex].View;
                if (view != null)
                {
                    e.CellStyle.BackColor = view.BackColor;
                    if (view.Font != null)
                        e.CellStyle.Font = view.Font;
                }
            };
        }

        public new GridCell this[int row, int column]
        {
            get { return new GridCell(Rows[row].Cells[column]); }
        }

        public int RowsCount
        {
            get { return Rows.Count; }
        }

        public int ColumnsCount
        {
            get { return Columns.Count; }
        }

        /// <summary>
        /// Scrolls the cell's row to the top of the view, as far as the grid can scroll.
        /// </summary>
        public void ShowCell(Position position, bool partial)
        {
            if (position.Row >= 0 && position.Row < RowsCount && Rows[position.Row].Visible)
                FirstDisplayedScrollingRowIndex = position.Row;
        }

        private void callControllers(DataGridViewCellEventArgs e, Action<Cells.Controllers.ControllerBase, CellContext> call)
        {
            CellContext context = new CellContext { Grid = this, Position = new Position(e.RowIndex, e.ColumnIndex) };
            BeginInvoke((MethodInvoker)delegate
            {
                foreach (Cells.Controllers.ControllerBase controller in Controllers.ToArray())
                    call(controller, context);
            });
        }
    }
}

namespace SourceGrid.Cells.Views
{
    /// <summary>
    /// How a cell is drawn. One view may be shared by many cells.
    /// </summary>
    public class Cell
    {
        public Font Font { get; set; }
        public Color BackColor { get; set; } = SystemColors.Window;
    }
}

namespace SourceGrid.Cells.Controllers
{
    public class ControllerBase
    {
        public virtual void OnValueChanged(CellContext sender, EventArgs e)
        {
        }

        public virtual void OnDoubleClick(CellContext sender, EventArgs e)
        {
        }
    }
}
