// Stand-in for Nez (no registry serves it): a grid of cells laid out in rows, and the cell that places one element.
using System;
using System.Collections.Generic;

namespace Nez.UI
{
    /// <summary>One table slot: its element, an optional fixed size, and where the element sits in it.</summary>
    public class Cell
    {
        internal readonly Element Element;
        internal float? FixedWidth, FixedHeight;
        internal int Alignment = Align.Center;

        internal Cell(Element element)
        {
            Element = element;
        }

        /// <summary>Fixes the cell's width; the element is made as wide.</summary>
        public Cell Width(float width)
        {
            FixedWidth = width;
            return this;
        }

        public Cell Height(float height)
        {
            FixedHeight = height;
            return this;
        }

        /// <summary>Puts the element in the middle of the cell.</summary>
        public Cell Center()
        {
            Alignment = Align.Center;
            return this;
        }

        internal float CellWidth => FixedWidth ?? Element.PreferredWidth;

        internal float CellHeight => FixedHeight ?? Element.PreferredHeight;
    }

    /// <summary>
    /// Rows of cells: each column is as wide as its widest cell and each row as tall as its tallest;
    /// the grid sits inside the table's box by the table's alignment (centred by default).
    /// </summary>
    public class Table : Group
    {
        readonly List<List<Cell>> _rows = new List<List<Cell>> { new List<Cell>() };
        int _alignment = Align.Center;

        /// <summary>Adds the element in a new cell at the end of the current row.</summary>
        public Cell Add(Element element)
        {
            AddElement(element);
            var cell = new Cell(element);
            _rows[_rows.Count - 1].Add(cell);
            return cell;
        }

        /// <summary>Ends the current row; the next cell starts a new one.</summary>
        public void Row()
        {
            if (_rows[_rows.Count - 1].Count > 0)
                _rows.Add(new List<Cell>());
        }

        /// <summary>Centres the grid of cells inside the table's box.</summary>
        public void Center() => _alignment = Align.Center;

        public override bool RemoveElement(Element element)
        {
            foreach (var row in _rows)
                row.RemoveAll(cell => cell.Element == element);
            return base.RemoveElement(element);
        }

        internal override bool LaysOut(Element child) => true;

        public override float PreferredWidth
        {
            get
            {
                float width = 0;
                foreach (var columnWidth in ColumnWidths())
                    width += columnWidth;
                return width;
            }
        }

        public override float PreferredHeight
        {
            get
            {
                float height = 0;
                foreach (var row in _rows)
                    height += RowHeight(row);
                return height;
            }
        }

        List<float> ColumnWidths()
        {
            var widths = new List<float>();
            foreach (var row in _rows)
            {
                for (var i = 0; i < row.Count; i++)
                {
                    if (i == widths.Count)
                        widths.Add(0);
                    widths[i] = Math.Max(widths[i], row[i].CellWidth);
                }
            }
            return widths;
        }

        static float RowHeight(List<Cell> row)
        {
            float height = 0;
            foreach (var cell in row)
                height = Math.Max(height, cell.CellHeight);
            return height;
        }

        protected override void Layout()
        {
            var columnWidths = ColumnWidths();
            var y = (Height - PreferredHeight) * Align.Vertical(_alignment);
            var left = (Width - PreferredWidth) * Align.Horizontal(_alignment);
            foreach (var row in _rows)
            {
                var rowHeight = RowHeight(row);
                var x = left;
                for (var i = 0; i < row.Count; i++)
                {
                    var cell = row[i];
                    // a fixed cell size is the element's size; otherwise the element keeps its preferred size
                    var width = cell.FixedWidth ?? cell.Element.PreferredWidth;
                    var height = cell.FixedHeight ?? cell.Element.PreferredHeight;
                    cell.Element.SetBounds(
                        x + (columnWidths[i] - width) * Align.Horizontal(cell.Alignment),
                        y + (rowHeight - height) * Align.Vertical(cell.Alignment),
                        width, height);
                    x += columnWidths[i];
                }
                y += rowHeight;
            }
            base.Layout();
        }
    }
}
