/*
 * Lets the user open an Excel workbook through COM interop, view one worksheet at a time in a
 * ListView, and convert viewed sheets into SafeSets collected in one exported SafeFile. Selecting
 * a sheet in lbxSheets reloads the ListView from the worksheet. Converting builds a set from the
 * ListView contents, not from the worksheet, so it depends on the selected sheet being the one
 * shown. Each ImportedSheet remembers its converted set, and lbxSets lists set names so that
 * deleting a name can undo a conversion. The Excel application is created on Load and, with the
 * open workbook, closed and released on Closing.
 */
namespace QuaveTec.DataWallet {
	using System;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Runtime.InteropServices;
	using System.IO;
	using Excel = Microsoft.Office.Interop.Excel;

	public class FormImport : System.Windows.Forms.Form {
		/// <summary>
		/// Pairs a worksheet with the set converted from it. ToString supplies the list box text,
		/// with a trailing '*' marking a converted sheet.
		/// </summary>
		public class ImportedSheet {
			protected Excel.Worksheet	wks;
			protected SafeSet			sset;

			public ImportedSheet(Excel.Worksheet wks) {
				this.wks = wks;
				this.sset = null;
			}

			public Excel.Worksheet Worksheet {
				get  { return this.wks; }
			}

			public SafeSet Set {
				get  { return this.sset; }
				set  { this.sset = value; }
			}

			public bool Converted {
				get  { return this.sset != null; }
			}

			public override string ToString() {
				string s = this.wks.Name.Trim();
				if (this.Converted)  {
					s += "*";
				}
				return s;
			}
		}

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ListView lvwSheet;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.SaveFileDialog saveFileDialog1;
		private System.Windows.Forms.MenuItem menuCtxOpenExcel;
		private System.Windows.Forms.MenuItem menuCtxConvertSheet;
		private System.Windows.Forms.Panel panelLeft;
		private System.Windows.Forms.ListBox lbxSheets;
		private System.Windows.Forms.ListBox lbxSets;
		private System.Windows.Forms.ContextMenu contextMenuSheets;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.ContextMenu contextMenuSets;
		private System.Windows.Forms.Panel panelRight;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.MenuItem menuCtxSetsDelete;
		/// <summary>
		/// Created in FormImport_Load and needed before any workbook can be opened.
		/// </summary>
		private Excel.Application		xlapp;
		private Excel.Workbook			wkbk;
		private string					sFileNameImport;
		/// <summary>
		/// Created on the first conversion if the caller did not supply one through Export. Every
		/// converted set is added to it.
		/// </summary>
		private SafeFile				sfExport;
		/// <summary>
		/// Nonzero while the code itself replaces an lbxSheets item, so that
		/// lbxSheets_SelectedIndexChanged skips reloading the sheet.
		/// </summary>
		private int						cFiddle = 0;

		public FormImport() {
			InitializeComponent();
		}

		public SafeFile Export {
			get {
				return this.sfExport;
			}
			set  {
				this.sfExport = value;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) {
				 components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormImport));
			this.lvwSheet = new System.Windows.Forms.ListView();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.contextMenuSheets = new System.Windows.Forms.ContextMenu();
			this.menuCtxOpenExcel = new System.Windows.Forms.MenuItem();
			this.menuCtxConvertSheet = new System.Windows.Forms.MenuItem();
			this.panelLeft = new System.Windows.Forms.Panel();
			this.lbxSheets = new System.Windows.Forms.ListBox();
			this.lbxSets = new System.Windows.Forms.ListBox();
			this.contextMenuSets = new System.Windows.Forms.ContextMenu();
			this.menuCtxSetsDelete = new System.Windows.Forms.MenuItem();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.panelRight = new System.Windows.Forms.Panel();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.panelLeft.SuspendLayout();
			this.panelRight.SuspendLayout();
			this.SuspendLayout();
			// 
			// lvwSheet
			// 
			this.lvwSheet.BackColor = System.Drawing.Color.LavenderBlush;
			this.lvwSheet.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvwSheet.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lvwSheet.GridLines = true;
			this.lvwSheet.Location = new System.Drawing.Point(0, 0);
			this.lvwSheet.Name = "lvwSheet";
			this.lvwSheet.Size = new System.Drawing.Size(490, 333);
			this.lvwSheet.TabIndex = 1;
			this.toolTip1.SetToolTip(this.lvwSheet, "Contents of current sheet");
			this.lvwSheet.View = System.Windows.Forms.View.Details;
			// 
			// contextMenuSheets
			// 
			this.contextMenuSheets.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							   this.menuCtxOpenExcel,
																							   this.menuCtxConvertSheet});
			this.contextMenuSheets.Popup += new System.EventHandler(this.contextMenu1_Popup);
			// 
			// menuCtxOpenExcel
			// 
			this.menuCtxOpenExcel.Index = 0;
			this.menuCtxOpenExcel.Text = "Open Workbook...";
			this.menuCtxOpenExcel.Click += new System.EventHandler(this.menuCtxOpenExcel_Click);
			// 
			// menuCtxConvertSheet
			// 
			this.menuCtxConvertSheet.Index = 1;
			this.menuCtxConvertSheet.Text = "Convert Spreadsheet";
			this.menuCtxConvertSheet.Click += new System.EventHandler(this.menuCtxConvertSheet_Click);
			// 
			// panelLeft
			// 
			this.panelLeft.Controls.Add(this.lbxSheets);
			this.panelLeft.Controls.Add(this.lbxSets);
			this.panelLeft.Dock = System.Windows.Forms.DockStyle.Left;
			this.panelLeft.Location = new System.Drawing.Point(0, 0);
			this.panelLeft.Name = "panelLeft";
			this.panelLeft.Size = new System.Drawing.Size(190, 333);
			this.panelLeft.TabIndex = 2;
			// 
			// lbxSheets
			// 
			this.lbxSheets.BackColor = System.Drawing.Color.NavajoWhite;
			this.lbxSheets.ContextMenu = this.contextMenuSheets;
			this.lbxSheets.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lbxSheets.IntegralHeight = false;
			this.lbxSheets.Location = new System.Drawing.Point(0, 0);
			this.lbxSheets.Name = "lbxSheets";
			this.lbxSheets.Size = new System.Drawing.Size(190, 199);
			this.lbxSheets.TabIndex = 0;
			this.toolTip1.SetToolTip(this.lbxSheets, "List of sheets in the current workbook (right-click for menu)");
			this.lbxSheets.SelectedIndexChanged += new System.EventHandler(this.lbxSheets_SelectedIndexChanged);
			// 
			// lbxSets
			// 
			this.lbxSets.BackColor = System.Drawing.Color.PaleGoldenrod;
			this.lbxSets.ContextMenu = this.contextMenuSets;
			this.lbxSets.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.lbxSets.Location = new System.Drawing.Point(0, 199);
			this.lbxSets.Name = "lbxSets";
			this.lbxSets.Size = new System.Drawing.Size(190, 134);
			this.lbxSets.TabIndex = 1;
			this.toolTip1.SetToolTip(this.lbxSets, "List of sheets converted to data sets (right-click for menu)");
			this.lbxSets.DoubleClick += new System.EventHandler(this.lbxSets_DoubleClick);
			this.lbxSets.SelectedIndexChanged += new System.EventHandler(this.lbxSets_SelectedIndexChanged);
			// 
			// contextMenuSets
			// 
			this.contextMenuSets.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							 this.menuCtxSetsDelete});
			this.contextMenuSets.Popup += new System.EventHandler(this.contextMenuSets_Popup);
			// 
			// menuCtxSetsDelete
			// 
			this.menuCtxSetsDelete.Index = 0;
			this.menuCtxSetsDelete.Text = "Delete Set";
			this.menuCtxSetsDelete.Click += new System.EventHandler(this.menuCtxSetsDelete_Click);
			// 
			// splitter1
			// 
			this.splitter1.Location = new System.Drawing.Point(190, 0);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(8, 333);
			this.splitter1.TabIndex = 3;
			this.splitter1.TabStop = false;
			// 
			// panelRight
			// 
			this.panelRight.Controls.Add(this.lvwSheet);
			this.panelRight.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelRight.Location = new System.Drawing.Point(198, 0);
			this.panelRight.Name = "panelRight";
			this.panelRight.Size = new System.Drawing.Size(490, 333);
			this.panelRight.TabIndex = 4;
			// 
			// FormImport
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(688, 333);
			this.Controls.Add(this.panelRight);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.panelLeft);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "FormImport";
			this.Text = "Convert Spreadsheets to DataWallet Sets";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.FormImport_Closing);
			this.Load += new System.EventHandler(this.FormImport_Load);
			this.panelLeft.ResumeLayout(false);
			this.panelRight.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void ClearWorksheet()  {
			this.lvwSheet.Clear();
		}

		/// <summary>
		/// Any failure while loading, including a declined large-sheet prompt, empties the view and
		/// drops the sheet from the list before reporting the message.
		/// </summary>
		private void TryLoadWorksheet()  {
			if (this.lbxSheets.SelectedItem == null)  {
				return;
			}
			ImportedSheet wks = this.lbxSheets.SelectedItem as ImportedSheet;
			Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
			string sMsg = null;
			try  {
				this.ClearWorksheet();
				this.LoadWorksheet(wks);
			}
			catch (Exception e)  {
				sMsg = e.Message;
			}
			Cursor.Current = System.Windows.Forms.Cursors.Default;
			if (sMsg != null)  {
				// Problem occurred.
				this.ClearWorksheet();
				this.lbxSheets.Items.Remove(wks);
				sMsg = string.Format("Sheet loading failed: {0}", sMsg);
				MessageBox.Show(this, sMsg, "Load Failure");
			}
		}

		private void LoadWorksheet(ImportedSheet impsht)  {
			Excel.Worksheet	wks = impsht.Worksheet;
			ArrayList		alst;
			// iRowHead is -1 and alst empty when no heading row is found. Then every row counts as
			// empty and loading stops after eleven rows.
			int				iRowHead = this.LoadWorksheetHeaders(wks, out alst);
			// Add the headings to the listview control.
			foreach (string sHead in alst)  {
				ColumnHeader ch = new ColumnHeader();
				ch.Text = sHead;
				ch.Width = 150;
				this.lvwSheet.Columns.Add(ch);
			}
			// Populate the listview control with rows of data
			// from the input worksheet.  Drop fully blank rows from the
			// list to improve quality of data source (until ten blank
			// rows occur, whereupon we assume they're just away from the
			// main block of rows).
			// We could go all the way to 65,565 rows, but let's assume less
			// that 1000 data rows for a dataset.
			int cSheetRows = ((Excel._Worksheet) wks).Rows.Count;
			int cRows = 0, cEmptyRows = 0, cEmptyRowsMax = 10;
			for (int iRow = 1; iRow <= cSheetRows; iRow++)  {
				if (iRow == iRowHead)  {
					// Drop the headings row.
					continue;
				}
				// Search the row for content in any field of interest.
				ListViewItem lvi = null;
				bool bEmptyRow = true;
				// Emptiness is judged only over the heading columns; content to their right is
				// ignored.
				for (int iCol = 0; iCol < alst.Count; iCol++)  {
					string sCellName = this.CellName(iRow, iCol);
					Excel.Range rng = wks.get_Range(sCellName, sCellName);
					string s = GetRangeString(rng);
					if (s != null && s.Trim().Length > 0)  {
						bEmptyRow = false;
						break;
					}
				}
				if (bEmptyRow)  {
					// A run of more than ten consecutive empty rows ends the scan. A non-empty row
					// resets the run, so ten blank rows between blocks are skipped over.
					if (++cEmptyRows > cEmptyRowsMax)  {
						// At least ten empty rows where found.  Assume this is the
						// end of the worksheet data.
						break;
					}
					continue;
				}
				// We've found a non-empty row, so add it to the display.  Also, reset the
				// counter of empty rows.
				cEmptyRows = 0;
				// Asks only once, as the thousandth data row is reached. Declining throws, and
				// TryLoadWorksheet handles it.
				if (++cRows == 1000)  {
					if (!DataWalletForm.YesNoQuestion("Selected sheet has more than 1000 rows.  Import anyway?", "Importation Warning"))  {
						throw new Exception("too many rows in sheet");
					}
				}
				// Add each field in the row to the row display.
				for (int iCol = 0; iCol < alst.Count; iCol++)  {
					string sCellName = this.CellName(iRow, iCol);
					Excel.Range rng = wks.get_Range(sCellName, sCellName);
					string s = GetRangeString(rng);
					if (s == null)  {
						s = "";
					}  else  {
						s = s.Trim();
					}
					// The first cell becomes the item text and the rest become subitems, so each
					// item has one entry per heading column.
					if (lvi == null)  {
						lvi = this.lvwSheet.Items.Add(s);
					}  else  {
						lvi.SubItems.Add(s);
					}
				}
			}
		}

		/// <summary>
		/// Scans rows 1 to 99 and collects a row's cells from column A until the first empty one.
		/// It keeps the row with the most cells and stops as soon as the best row has two or more.
		/// Example: row 1 holds only "Title" and row 2 holds "Site", "User", "Pass"; row 1 is kept
		/// first, then row 2 replaces it and the scan stops.
		/// </summary>
		private int LoadWorksheetHeaders(Excel.Worksheet wks, out ArrayList alstHeaders)  {
			ArrayList alstNewHeaders = new ArrayList();
			int iRowHead = -1;
			for (int iRow = 1; iRow < 100; iRow++)  {
				ArrayList alst = new ArrayList();
				string sRow = iRow.ToString();
				for (int iCol = 65; iCol < 90; iCol++)  {
					// Start from column A.
					string sRange = (((char) iCol).ToString() + sRow);
					Excel.Range rng = wks.get_Range(sRange, sRange);
					string s = this.GetRangeString(rng);
					if (s == null || s.Length == 0)  {
						// No contents found.
						break;
					}  else  {
						// More field headings found.
						alst.Add(s);
					}
				}
				if (alst.Count > alstNewHeaders.Count)  {
					// Record this row as the best heading row.
					alstNewHeaders = alst;
					iRowHead = iRow;
				}
				if (alstNewHeaders.Count > 1)  {
					// Found a row with at least two fields.
					break;
				}
			}
			alstHeaders = alstNewHeaders;
			return iRowHead;
		}

		private string CellName(int iRow, int iCol)  {
			// Maps a zero-based column to a single letter from 'A'. Example: CellName(3, 1) gives
			// "B3".
			char c = ((char) (65 + iCol));
			return (c + iRow.ToString());
		}

		/// <summary>
		/// Returns null when the cell has no value or reading it throws. Doubles and other values
		/// are converted with ToString, so numbers use the current culture's format.
		/// </summary>
		private string GetRangeString(Excel.Range rng)  {
			object	obj = this.GetRangeObject(rng);
			if (obj == null)  {
				return null;
			}
			if (obj.GetType() == typeof(string))  {
				return (string) obj;
			}
			if (obj.GetType() == typeof(double))  {
				double d = (double) obj;
				return d.ToString();
			}
			return obj.ToString();
		}
		
		private object GetRangeObject(Excel.Range rng)  {
			try  {
				return rng.get_Value(Excel.XlRangeValueDataType.xlRangeValueDefault);
			}
			catch  {
				return null;
			}
		}
		
		private void OpenWorkBook() {
			try  {
				Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
				this.openFileDialog1.Filter = "Excel Workbooks (*.xls*)|*.xls*";
				this.openFileDialog1.Title = "Choose Excel Workbook";
				if (this.openFileDialog1.ShowDialog(this) == DialogResult.OK)  {
					this.OpenNewWorkBook(this.openFileDialog1.FileName);
				}
			}  catch (Exception e) {
				MessageBox.Show("Exception: "+e.Message);
			}
			Cursor.Current = System.Windows.Forms.Cursors.Default;
		}

		private void OpenNewWorkBook(string sFilePath) {
			// Closes any previous workbook before opening the next, so only one is open at a time.
			if (this.wkbk != null) {
				this.wkbk.Close(System.Type.Missing, System.Type.Missing, System.Type.Missing);
				this.wkbk = null;
				this.ClearWorksheet();
			}

			// Type.Missing leaves each optional COM parameter of Open at its default.
			this.wkbk = this.xlapp.Workbooks.Open(
				sFilePath,
				System.Type.Missing,
				System.Type.Missing,
				System.Type.Missing,
				System.Type.Missing,
				System.Type.Missing,
				System.Type.Missing,
				System.Type.Missing,
				System.Type.Missing,
				System.Type.Missing,
				System.Type.Missing,
				System.Type.Missing,
				System.Type.Missing,
				System.Type.Missing,
				System.Type.Missing);

			// Only the file name is kept; it goes into new set names and the export file title.
			this.sFileNameImport = Path.GetFileName(sFilePath);
			this.LoadSheetListBox();
		}

		private void LoadSheetListBox()  {
			this.lbxSheets.Items.Clear();
			// Excel's Worksheets collection is indexed from 1.
			for (int iSheet = 1; iSheet <= this.wkbk.Worksheets.Count; iSheet++)  {
				Excel.Worksheet wks = (Excel.Worksheet) this.wkbk.Worksheets[iSheet];
				ImportedSheet sh = new ImportedSheet(wks);
				this.lbxSheets.Items.Add(sh);
			}
		}

		/// <summary>
		/// The sheet context menu enables this only when a sheet is selected and not yet converted.
		/// </summary>
		private void ConvertSeletedSheet() {
			ImportedSheet wks = this.lbxSheets.SelectedItem as ImportedSheet;
			if (wks.Converted)  {
				// Already done.
				return;
			}
			string sSetName = ((Excel._Worksheet) wks.Worksheet).Name;
			// Example: sheet "Logins" from "home.xls" becomes the set "Logins (home.xls)". This
			// name is also the key DeleteSet uses to find the set.
			sSetName = string.Format("{0} ({1})", sSetName, this.sFileNameImport);
			wks.Set = this.ConvertCurrentSheetToSafeSet(sSetName);
			this.lbxSets.Items.Add(sSetName);
			this.cFiddle++;
			// Reassigning the same item makes the list box redraw it with the '*' from ToString.
			// cFiddle keeps that from reloading the sheet.
			this.lbxSheets.Items[this.lbxSheets.SelectedIndex] = wks;
			this.cFiddle--;
			this.lbxSheets.Update();
		}

		private SafeSet ConvertCurrentSheetToSafeSet(string sSetName)  {
			if (this.sfExport == null)  {
				this.sfExport = new SafeFile();
				// The title comes from whichever workbook was converted first, even when later
				// sets come from other files.
				this.sfExport.Title = string.Format("Exported Excel Worksheets ({0})", this.sFileNameImport);
			}
			string[] alstHeads = new string[this.lvwSheet.Columns.Count];
			int iHead = 0;
			foreach (ColumnHeader ch in this.lvwSheet.Columns)  {
				alstHeads[iHead++] = ch.Text;
			}
			SafeSet ss = new SafeSet(sSetName, alstHeads);
			this.sfExport.AddSet(ss);
			foreach (ListViewItem lvi in this.lvwSheet.Items)  {
				// Add a new safe row.
				SafeRow sr = ss.AddRow();
				// Populate it.
				for (int iField = 0; iField < lvi.SubItems.Count; iField++)  {
					// Field indexes follow the ListView column order, which matches the heading
					// order passed to SafeSet.
					sr.SetField(iField, lvi.SubItems[iField].Text);
				}
			}
			this.sfExport.Repair();
			return ss;
		}

		private void DeleteSet()  {
			string sSetName = this.lbxSets.SelectedItem as string;
			if (sSetName == null)  {
				return;
			}
			if (this.sfExport == null)  {
				return;
			}
			// The set is looked up by its displayed name. The name is removed from lbxSets even
			// when no set is found.
			SafeSet ss = this.sfExport.FindSet(sSetName);
			if (ss != null)  {
				// Found it.  Remove it from our export copy as well as the imported worksheet list.
				for (int iSht = 0; iSht < this.lbxSheets.Items.Count; iSht++)  {
					ImportedSheet wks = this.lbxSheets.Items[iSht] as ImportedSheet;
					// Clearing Set lets the sheet be converted again and removes its '*'.
					if (wks.Set == ss)  {
						wks.Set = null;
						this.cFiddle++;
						this.lbxSheets.Items[iSht] = wks;
						this.cFiddle--;
						break;
					}
				}
				this.lbxSheets.Update();
				this.sfExport.RemoveSet(ss);
			}
			this.lbxSets.Items.Remove(sSetName);
		}

		private void FormImport_Load(object sender, System.EventArgs e) {
			this.xlapp = new Excel.ApplicationClass();
		}

		private void FormImport_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
			// Closes the workbook and quits Excel, then releases the COM references. Any exception
			// is ignored, so closing proceeds.
			try {
				if (this.wkbk != null) {
					this.wkbk.Close(System.Type.Missing, System.Type.Missing, System.Type.Missing);
					Marshal.ReleaseComObject(this.wkbk);
					this.wkbk = null;
				}
				if (this.xlapp != null) {
					this.xlapp.Quit();
					Marshal.ReleaseComObject(this.xlapp);
					this.xlapp = null;
				}
			}  catch  {
			}
		}

		private void menuCtxOpenExcel_Click(object sender, System.EventArgs e) {
			this.OpenWorkBook();
		}

		private void menuCtxConvertSheet_Click(object sender, System.EventArgs e) {
			this.ConvertSeletedSheet();
		}

		private void contextMenu1_Popup(object sender, System.EventArgs e) {
			ImportedSheet wks = this.lbxSheets.SelectedItem as ImportedSheet;
			// Conversion is offered only for a selected sheet not yet converted, which keeps
			// ConvertSeletedSheet from seeing a null selection.
			this.menuCtxConvertSheet.Enabled = wks != null && !wks.Converted;
		}

		private void lbxSheets_SelectedIndexChanged(object sender, System.EventArgs e) {
			if (this.cFiddle != 0)  {
				// We're setting this, not the user.
				// This test ensures we avoid recursion problems.
				return;
			}
			this.TryLoadWorksheet();
		}

		private void lbxSets_SelectedIndexChanged(object sender, System.EventArgs e) {
		}

		private void lbxSets_DoubleClick(object sender, System.EventArgs e) {
		}

		private void menuCtxSetsDelete_Click(object sender, System.EventArgs e) {
			this.DeleteSet();
		}

		private void contextMenuSets_Popup(object sender, System.EventArgs e) {
			// Deletion is offered only while a set name is selected.
			this.menuCtxSetsDelete.Enabled = this.lbxSets.SelectedItem != null;
		}
	}
}
