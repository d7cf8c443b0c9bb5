/*
 * Connects a ListView to the row and column accessor types. ListViewLimiter reports row and column
 * bounds from the control's current item and column counts. LVRowCol reads and writes one cell's
 * text through the item's subitems, checking bounds with IsValid before each access. The
 * ListViewHelper extensions work in Details view only: they turn control coordinates into a cell,
 * using column widths and the first item's horizontal position.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using ZenraTra.General;

namespace ZenraTra.Forms
{
    public class ListViewLimiter : RowColLimiter
    {
        private ListView _view;
        public ListView View
        {
            get
            {
                return _view;
            }
            set
            {
                _view = value;
            }
        }

        public ListViewLimiter(ListView lvw)
        {
            View = lvw;
        }

        #region RowColLimiter Members

        /// <summary>
        /// Bounds are read from the live control on every call, so columns or items added or
        /// removed later are seen at once.
        /// </summary>
        public override void ColumnLimits(out int iLow, out int iHigh)
        {
            iLow = 0;
            iHigh = View.Columns.Count;
        }

        public override void RowLimits(out int iLow, out int iHigh)
        {
            iLow = 0;
            iHigh = View.Items.Count;
        }

        /// <summary>
        /// Returns 0 on every call, whatever changes are made to the list.
        /// </summary>
        public override int Version
        {
            get
            {
                return 0;
            }
        }

        #endregion
    }

    /// <summary>
    /// Every constructor builds its own ListViewLimiter around the given list, so the cast in View
    /// always holds.
    /// </summary>
    public class LVRowCol : RowColAccessor<ListViewLimiter, string>
    {
        public LVRowCol(ListView lvw) : base(new ListViewLimiter(lvw)) {}

        public LVRowCol(ListView lvw, int row, int col)
            : this(lvw)
        {
            Row = row;
            Col = col;
        }

        public LVRowCol(ListView lvw, RowCol rc)
            : this(lvw)
        {
            Row = rc.Row;
            Col = rc.Col;
        }

        public ListView View
        {
            get { return ((ListViewLimiter)Limiter).View; }
        }

        public override string Value
        {
            get
            {
                if (!IsValid())
                    throw new ApplicationException("LVRowCol out of bounds (get).");

                // The item is indexed only after IsValid has passed, so an out-of-range Row throws
                // the exception above rather than an indexer error.
                ListViewItem item = View.Items[Row];
                // Col indexes SubItems, where subitem 0 is the item's own text and later subitems
                // fill the other columns. A column the row has no subitem for yet reads as empty.
                if (Col >= item.SubItems.Count)
                    return "";
                ListViewItem.ListViewSubItem subitem = item.SubItems[Col];
                return subitem.Text;
            }
            set
            {
                if (!IsValid())
                    throw new ApplicationException("LVRowCol out of bounds (set).");

                ListViewItem item = View.Items[Row];
                // Empty subitems are added up to Col, so any column's cell can be filled.
                while (item.SubItems.Count <= Col)
                    item.SubItems.Add("");
                ListViewItem.ListViewSubItem subitem = item.SubItems[Col];
                subitem.Text = value;
            }
        }
    }

    public static class ListViewHelper
    {
        /// <summary>
        /// Uses the first item's Bounds.Left as the horizontal position of every row, which moves
        /// when the view scrolls sideways. It returns 0 outside Details view or with no items.
        /// </summary>
        public static int SideScrollOffset(this ListView lvw)
        {
            if (lvw.View != View.Details)
                return 0;

            if (lvw.Items.Count == 0)
                return 0;

            ListViewItem item = lvw.Items[0];
            return item.Bounds.Left;
        }

        /// <summary>
        /// Sums the widths of the columns before iCol, then adds the scroll offset. For example,
        /// widths 50 and 80 with iCol 2 give 130 plus the offset. iCol clamps to the column count,
        /// so with no columns only the offset is returned.
        /// </summary>
        public static int ColumnOffset(this ListView lvw, int iCol)
        {
            if (lvw.View != View.Details)
                return 0;

            int iResult = 0;

            // A negative iCol clamps to 0, so only the scroll offset is returned.
            if (iCol > lvw.Columns.Count)
                iCol = lvw.Columns.Count;
            else if (iCol < 0)
                iCol = 0;

            for (int i = 0; i < iCol; i++)
            {
                ColumnHeader hdr = lvw.Columns[i];
                iResult += hdr.Width;
            }

            return iResult + lvw.SideScrollOffset();
        }

        /// <summary>
        /// Returns null outside Details view. The column search adds widths to a running right edge
        /// that starts at the scroll offset. For example, with offset 0, widths 50 and 80 and X 60,
        /// the edge is 50 after column 0, which is not past 60, and 130 after column 1, so col is
        /// 1. A point left of the offset lands in column 0. A point past every column or row leaves
        /// -1 in that coordinate, and the LVRowCol is still returned.
        /// </summary>
        public static LVRowCol CellFromPoint(this ListView lvw, Point ptCtl)
        {
            if (lvw.View != View.Details)
                return null;

            int c = 0;
            int left = lvw.SideScrollOffset();
            int col = -1;
            while (c < lvw.Columns.Count) 
            {
                ColumnHeader hdr = lvw.Columns[c];
                left += hdr.Width;
                // The strict comparison puts a point exactly on a column's right border into the
                // next column.
                if (left > ptCtl.X)
                {
                    col = c;
                    break;
                }
                c++;
            }

            int iItem = 0;
            int row = -1;
            Rectangle rItem = new Rectangle();
            while (iItem < lvw.Items.Count)
            {
                ListViewItem lvi = lvw.Items[iItem];
                rItem = lvi.Bounds;

                // Top and Bottom are both inclusive, so a Y on a border shared by two rows matches
                // the earlier row.
                if ((rItem.Top <= ptCtl.Y) && (rItem.Bottom >= ptCtl.Y))
                {
                    row = iItem;
                    break;
                }
                iItem++;
            }

            return new LVRowCol(lvw, row, col);
        }
    }
}
