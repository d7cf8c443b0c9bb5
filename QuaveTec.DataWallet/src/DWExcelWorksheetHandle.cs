using System.Collections.Generic;
using System.Drawing;
namespace QuaveTec.DataWallet {
    /// <summary>
    /// A worksheet that holds one SafeSet: a header row of field names, then one row per SafeRow.
    /// </summary>
    public class DWExcelWorksheetHandle : ExcelWorksheetHandle {
        internal DWExcelWorksheetHandle(ExcelWorkbookHandle wbk, string sName)
            : base(wbk, sName) {
        }
        public void Convert(SafeSet ss) {
            RowOptions roptHead = new RowOptions();
            roptHead.bBold = true;
            roptHead.bBorders = true;
            roptHead.clr = Color.LightGray;
            List<string> lstHead = new List<string>();
            foreach (string s in ss.FieldNames) {
                lstHead.Add(s);
            }
            AddRow(lstHead, roptHead);
            foreach (SafeRow sr in ss.Rows) {
                AddRow(new List<string>(sr.FieldStrings), null);
            }
        }
    }
}
