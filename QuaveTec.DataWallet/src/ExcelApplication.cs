/*
 * Keeps one lazily started Excel instance that every workbook handle shares, plus a list of the
 * open workbook handles. When the last listed workbook reports that it is gone, Excel is quit and
 * released. Workbook handles report their creation and disposal through Notify.
 */
using System.Collections.Generic;
using Excel = Microsoft.Office.Interop.Excel;
using Microsoft.Office.Interop.Excel;

namespace QuaveTec.DataWallet
{
    public static class ExcelApplication
    {
        private static Application xlapp = null;
        private static List<ExcelWorkbookHandle> lstBooks = new List<ExcelWorkbookHandle>();

        internal static Application App
        {
            // Each read goes through Activate, so after Terminate a new Excel instance is started
            // on the next access.
            get { Activate(); return xlapp; }
        }

        public static ExcelWorkbookHandle CreateWorkbook()
		{
			return new ExcelWorkbookHandle();
		}

        internal static void Activate()
        {
            if (xlapp == null)
            {
                xlapp = new Microsoft.Office.Interop.Excel.ApplicationClass();
            }
        }

        internal static void Terminate()
        {
            if (xlapp == null)
            {
                return;
            }

            try 
            { 
                xlapp.Quit();
                // Release comes after Quit, and any COM error is swallowed so the fields below are
                // still reset.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(xlapp); 
            } 
            catch 
            {
            }
            xlapp = null;
            lstBooks = new List<ExcelWorkbookHandle>();
        }

        internal static void Notify(ExcelWorkbookHandle hndBook,bool bCreate)
        {
            // Removing first keeps a handle from being listed twice if it reports creation again.
            lstBooks.Remove(hndBook);
            if (bCreate)
            {
                lstBooks.Add(hndBook);
            }

            // Example: two books created gives a count of 2, and disposing both brings it to 0,
            // which quits Excel. A disposal report that arrives when the list is already empty
            // also lands here.
            if (ExcelApplication.lstBooks.Count == 0)
            {
                Terminate();
            }
        }
	}
}
