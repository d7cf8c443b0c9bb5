// Stand-in for the Microsoft.Office.Interop.Excel assembly, which drives the Excel program through
// COM and is not available here. It holds only the types and members that DataWallet calls, and
// hands the real work to ClosedXML: Workbooks.Open reads a real .xlsx and SaveAs writes one.
using System;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlRangeValueDataType { xlRangeValueDefault = 10 }

    public enum XlSaveAsAccessMode { xlExclusive = 3 }

    public enum XlLineStyle { xlContinuous = 1 }

    public class Application
    {
        public Workbooks Workbooks { get; } = new Workbooks();

        /// <summary>
        /// Does nothing here, whereas Excel's Quit ends the Excel program.
        /// </summary>
        public void Quit()
        {
        }
    }

    public class ApplicationClass : Application
    {
    }

    public class Workbooks
    {
        public Workbook Add(object template)
        {
            return new Workbook(new XLWorkbook());
        }

        public Workbook Open(string filename, object updateLinks, object readOnly, object format,
            object password, object writeResPassword, object ignoreReadOnlyRecommended, object origin,
            object delimiter, object editable, object notify, object converter, object addToMru,
            object local, object corruptLoad)
        {
            // Reads only the file name here; Excel's other arguments, such as password and
            // read-only, are ignored.
            return new Workbook(new XLWorkbook(filename));
        }
    }

    public class Workbook
    {
        private readonly XLWorkbook book;

        internal Workbook(XLWorkbook book)
        {
            this.book = book;
            Worksheets = new Sheets(book);
        }

        public Sheets Worksheets { get; }

        public void SaveAs(object filename, object fileFormat, object password, object writeResPassword,
            object readOnlyRecommended, object createBackup, XlSaveAsAccessMode accessMode,
            object conflictResolution, object addToMru, object textCodepage, object textVisualLayout,
            object local)
        {
            book.SaveAs((string)filename);
        }

        public void Close(object saveChanges, object filename, object routeWorkbook)
        {
            // saveChanges is ignored here and nothing is saved, unlike Excel when saveChanges is
            // true.
            book.Dispose();
        }
    }

    /// <summary>A workbook's sheets, 1-based as in Excel.</summary>
    public class Sheets
    {
        private readonly XLWorkbook book;

        internal Sheets(XLWorkbook book)
        {
            this.book = book;
        }

        public int Count
        {
            get { return book.Worksheets.Count; }
        }

        public object this[int index]
        {
            get { return new Worksheet(book.Worksheet(index)); }
        }

        /// <summary>Appends a new sheet.</summary>
        public object Add(object before, object after, object count, object type)
        {
            // Always appends at the end; before, after, count and type are ignored.
            int n = book.Worksheets.Count + 1;
            while (book.Worksheets.Contains("Sheet" + n))
                n++;
            return new Worksheet(book.Worksheets.Add("Sheet" + n));
        }
    }

    public interface _Worksheet
    {
        string Name { get; set; }
        Range Rows { get; }
    }

    public class Worksheet : _Worksheet
    {
        private readonly IXLWorksheet sheet;

        internal Worksheet(IXLWorksheet sheet)
        {
            this.sheet = sheet;
        }

        public string Name
        {
            get { return sheet.Name; }
            set { sheet.Name = value; }
        }

        /// <summary>Every row of the sheet, as Excel counts them.</summary>
        public Range Rows
        {
            // Covers only column A here, where Excel's Rows spans every column, so formatting set
            // through it reaches only that column.
            get { return new Range(sheet.Range(1, 1, XLHelper.MaxRowNumber, 1)); }
        }

        public Range get_Range(string cell1, string cell2)
        {
            return new Range(sheet.Range(cell1, cell2));
        }
    }

    public class Range
    {
        private readonly IXLRange range;

        internal Range(IXLRange range)
        {
            this.range = range;
        }

        public int Count
        {
            get { return range.RowCount() * range.ColumnCount(); }
        }

        public Borders Borders
        {
            get { return new Borders(range); }
        }

        public Interior Interior
        {
            get { return new Interior(range); }
        }

        public Font Font
        {
            get { return new Font(range); }
        }

        /// <summary>The first cell's value: null when empty, else a string, double, bool or DateTime.</summary>
        public object get_Value(XlRangeValueDataType type)
        {
            // Reads only the first cell, where Excel returns a two-dimensional array for several
            // cells; the type argument is ignored.
            XLCellValue v = range.FirstCell().Value;
            switch (v.Type)
            {
                case XLDataType.Blank: return null;
                case XLDataType.Number: return v.GetNumber();
                case XLDataType.Boolean: return v.GetBoolean();
                case XLDataType.DateTime: return v.GetDateTime();
                default: return v.ToString();
            }
        }

        public void set_Value(XlRangeValueDataType type, object value)
        {
            range.Value = value == null ? Blank.Value : XLCellValue.FromObject(value);
        }
    }

    public class Borders
    {
        private readonly IXLRange range;

        internal Borders(IXLRange range)
        {
            this.range = range;
        }

        public XlLineStyle LineStyle
        {
            set { range.Style.Border.OutsideBorder = XLBorderStyleValues.Thin; }
        }
    }

    public class Interior
    {
        private readonly IXLRange range;

        internal Interior(IXLRange range)
        {
            this.range = range;
        }

        /// <summary>An Excel colour: red in the low byte, then green, then blue.</summary>
        public int Color
        {
            set { range.Style.Fill.BackgroundColor = XLColor.FromArgb(value & 0xFF, (value >> 8) & 0xFF, (value >> 16) & 0xFF); }
        }
    }

    public class Font
    {
        private readonly IXLRange range;

        internal Font(IXLRange range)
        {
            this.range = range;
        }

        public bool Bold
        {
            set { range.Style.Font.Bold = value; }
        }
    }
}
