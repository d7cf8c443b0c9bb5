using System;
using System.Text;
namespace QuaveTec.DataWallet {
    /// <summary>
    /// Export the tree as an Excel workbook, one worksheet per Set.
    /// </summary>
    public static class ExcelExport {
        /// <summary>
        /// export a SafeFile as a one-workbook, multiple-worksheet Excel file
        /// the DataWallet behavior.  Mapping from model to spreadsheet.
        /// </summary>
        public static bool ConvertSets(SafeFile sf, string sWkbkPath, out string sErrorMsg) {
            sErrorMsg = "";
            bool bRet = false;
            try {
                // The using block releases the workbook even if a sheet fails, and no file is
                // saved in that case.
                using (ExcelWorkbookHandle wb = ExcelApplication.CreateWorkbook()) {
                    DWExcelWorksheetHandle exh;
                    foreach (SafeSet ss in sf.Sets) {
                        // Each set gets its own worksheet named after it; the handle is released
                        // before the next is created.
                        exh = new DWExcelWorksheetHandle(wb, ss.Name);
                        exh.Convert(ss);
                        ((IDisposable)exh).Dispose();
                    }
                    wb.Save(sWkbkPath);
                }
                bRet = true;
            } catch (Exception ex) {
                // Only the message is kept; any failure gives false with this text for the caller.
                sErrorMsg = ex.Message;
            }
            return bRet;
        }
    }
}
