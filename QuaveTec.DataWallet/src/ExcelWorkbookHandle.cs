/*
 * Wraps one Excel workbook opened in the shared Excel instance and keeps a list of worksheet
 * handles through Notify. Disposal closes the workbook without saving, disposes the listed sheets,
 * releases the COM object and reports to ExcelApplication, which may then quit Excel.
 */
using System;
using System.Collections.Generic;
using Excel = Microsoft.Office.Interop.Excel;
using Microsoft.Office.Interop.Excel;

namespace QuaveTec.DataWallet
{
	public class ExcelWorkbookHandle : IDisposable
	{
		private Workbook wbk;

        internal Workbook Handle
		{
		    get { return this.wbk; }
		}

        private List<ExcelWorksheetHandle> lstSheet = new List<ExcelWorksheetHandle>();

		internal ExcelWorkbookHandle()
		{
            // Reading App starts Excel if needed, and the handle is registered only after Add
            // succeeds, so a failed Add leaves the workbook count unchanged.
            this.wbk = ExcelApplication.App.Workbooks.Add(Type.Missing);
            ExcelApplication.Notify(this,true);
		}

        public ExcelWorksheetHandle CreateWorksheet(string sName)
        {
            return new ExcelWorksheetHandle(this,sName);
        }

        public void Save(string sPath)
		{
			object missing = Type.Missing;
            // Saves with exclusive access and default values for every other SaveAs option.
            this.wbk.SaveAs(sPath,
                                    missing,missing,missing,
                                    missing,missing,XlSaveAsAccessMode.xlExclusive,
                                    missing,missing,missing,
                                    missing,missing);
		}

        internal void Notify(ExcelWorksheetHandle wks,bool bCreate)
        {
            // If a sheet reports back while Dispose is looping over lstSheet, the list is left
            // untouched so that foreach is not disturbed.
            if (this.bDisposing)
            {
                return;
            }

            lstSheet.Remove(wks);
            if (bCreate)
            {
                lstSheet.Add(wks);
            }
        }

        private bool bDisposing;

        void IDisposable.Dispose()
        {
            // After a successful release wbk is null, so a repeated Dispose returns at once.
            if (this.wbk == null)
            {
                return;
            }

            this.bDisposing = true;
            try
            {
                // Closing first means the sheets' COM objects are released after their workbook is
                // gone; failures are ignored so cleanup continues. Changes not saved by Save are
                // dropped without a prompt.
                this.wbk.Close(false,Type.Missing,Type.Missing);
            }
            catch
            {
            }
            foreach (ExcelWorksheetHandle ws in lstSheet)
            {
                try 
                { 
                    ((IDisposable)ws).Dispose();
                }
                catch
                {
                }
            }
            lstSheet.Clear();

            try 
            { 
                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.wbk);
                this.wbk = null;
            } 
            catch 
            {
            }

            // This is reached even when closing or releasing failed, so the workbook count still
            // drops and disposing the last workbook quits Excel.
            ExcelApplication.Notify(this,false);
        }
	}
}
