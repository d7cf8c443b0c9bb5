using System;
using System.Collections.Generic;
using System.Drawing;
using Microsoft.Office.Interop.Excel;
using System.Runtime.InteropServices;
namespace QuaveTec.DataWallet {
    /// <summary>
    /// Manages an Excel worksheet handle
    /// </summary>
    public class ExcelWorksheetHandle : IDisposable {
        protected Worksheet wks;
        protected ExcelWorkbookHandle wbk;
        /// <summary>
        /// Zero-based index of the next row AddRow writes; Excel row numbers are this plus one.
        /// </summary>
        protected int iRow = 0;
        internal Worksheet Handle {
            get { return wks; }
        }
        public ExcelWorkbookHandle Workbook {
            get { return wbk; }
        }
        public int Row {
            get { return iRow; }
            set { iRow = value; }
        }
        public string Name {
            get { return wks.Name; }
        }
        public class RowOptions {
            public Color clr = Color.Empty;
            public bool bBold = false;
            public bool bBorders = false;
        }
        /// <summary>
        /// The new sheet is added to the workbook and registered with it before any rows are
        /// written.
        /// </summary>
        internal ExcelWorksheetHandle(ExcelWorkbookHandle wbk, string sName) {
            this.wbk = wbk;
            object objMissing = Type.Missing;
            wks = (Worksheet)wbk.Handle.Worksheets.Add(objMissing, objMissing,
                objMissing, objMissing);
            if (wks != null) {
                wks.Name = sName;
            }
            wbk.Notify(this, true);
        }
        /// <summary>
        /// Columns are written left to right from column A; ropt may be null to write plain values
        /// with no formatting.
        /// </summary>
        public void AddRow(List<string> lstFlds, RowOptions ropt) {
            //add cell values
            for (int iCol = 0; iCol < lstFlds.Count; iCol++) {
                string s = lstFlds[iCol];
                string sCell = CellName(iRow, iCol);
                Range rngCell = wks.get_Range(sCell, sCell);
                rngCell.set_Value(XlRangeValueDataType.xlRangeValueDefault, s);
                if (ropt != null && ropt.bBorders) {
                        rngCell.Borders.LineStyle = XlLineStyle.xlContinuous;
                }
            }
            // Colour and bold are applied to the whole row at once; an empty field list has no
            // cells to apply them to.
            if (ropt != null && lstFlds.Count > 0) {
                string sFirstCell = CellName(iRow, 0);
                string sLastCell = CellName(iRow, lstFlds.Count - 1);
                Range rngRow = wks.get_Range(sFirstCell, sLastCell);
                if (ropt.clr != Color.Empty) {
                    int color = ConvertColor(ropt.clr);
                    rngRow.Interior.Color = color;
                }
                rngRow.Font.Bold = ropt.bBold;
            }
            //update the row count
            iRow++;
        }
        /// <summary>
        /// convert the color to what the excel process wants
        /// </summary>
        internal static int ConvertColor(Color clr) {
            int iRed = clr.R;
            int iGrn = clr.G;
            int iBlu = clr.B;
            // Excel expects BGR order, so red (255,0,0) becomes 255 and blue (0,0,255) becomes
            // 16711680.
            int i = (iBlu << 16) + (iGrn << 8) + iRed;
            return i;
        }
        /// <summary>
        /// convert the selector from numbers to letters and numbers
        /// </summary>
        internal static string CellName(int iRow, int iCol) {
            // Column 0 is "A", 25 is "Z", 26 is "AA".
            string c = "";
            for (int i = iCol + 1; i > 0; i = (i - 1) / 26)
                c = (char)('A' + (i - 1) % 26) + c;
            string s = c + (iRow + 1).ToString();
            return s;
        }
        /// <summary>
        /// Releasing twice is harmless because wks is cleared and checked; the workbook is told the
        /// sheet is gone either way.
        /// </summary>
        void IDisposable.Dispose() {
            if (wks == null) {
                return;
            }
            try {
                Marshal.ReleaseComObject(wks);
                wks = null;
            } catch {
                // should not throw exception, but no know catch
            }
            wbk.Notify(this, false);
        }
    }
}
