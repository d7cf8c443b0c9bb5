/*
 * Shows a wallet (SafeFile) as a tab control in which each tab's Tag is one SafeSet and its only
 * control is a ListView listing that set's rows. Almost every edit goes through ChangeSet, which
 * pushes undo on the selected set, runs the change and redraws the tab with FillList. OpenWallet
 * and SaveWallet decide from the file extension whether a passphrase is needed. Most handlers read
 * the selection through CurrentSet, CurrentList, CurrentRow and CurrentField, so they act on the
 * selected tab. The nested WalletEnumerator drives find and replace over a flat list of {set, row,
 * field} cells, starting after the current position and wrapping round.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using ZenraTra.Encryption;
using ZenraTra.Forms;

namespace QuaveTec.DataWallet {
	/// <summary>
	/// The main window: one tab per set of the wallet, each holding a list of the set's rows.
	/// </summary>
	public class DataWalletForm : System.Windows.Forms.Form {
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuFile;
		private System.Windows.Forms.MenuItem menuEncryption;
		private System.Windows.Forms.MenuItem menuEdit;
		private System.Windows.Forms.MenuItem menuUndo;
		private System.Windows.Forms.MenuItem menuSet;
		private System.Windows.Forms.MenuItem menuRow;
		private System.Windows.Forms.MenuItem menuOpenUrl;
		private System.Windows.Forms.TabControl tabSets;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.SaveFileDialog saveFileDialog1;

		/// <summary>
		/// The wallet on screen; SetWallet replaces it whole, and each tab's Tag refers to one of
		/// its sets.
		/// </summary>
		private SafeFile sfile;
		/// <summary>
		/// False until the wallet has a path the user chose, so Save asks for one.
		/// </summary>
		private bool bNamed;
		/// <summary>
		/// Created on the first Find and then reused, so its FindRequestNotifyEvent handler is
		/// attached only once.
		/// </summary>
		private FrmFind frmFind;
		/// <summary>
		/// Raw column index, set by mouse down, column click, MoveField and find; it can be out of
		/// range for the current set, so it is read through CurrentField, which clamps it.
		/// </summary>
		private int iFldClicked;
		/// <summary>
		/// Nonzero while a list is filled, so its width events are not stored.
		/// </summary>
		private int cFiddle;

		/// <summary>
		/// Shared by Open and Save As; the first entry lists both extensions.
		/// </summary>
		private static readonly string sFilter = "Data Wallets (*.xedw;*.xdw)|*.xedw;*.xdw|Encrypted Data Wallets (*.xedw)|*.xedw|Plain Data Wallets (*.xdw)|*.xdw";

		/// <summary>
		/// Builds one radio item per Encryptor.EType and one Open URL item per available browser,
		/// each with the enum value in Tag for the click handlers, then shows a new, unnamed
		/// wallet.
		/// </summary>
		public DataWalletForm() {
			InitializeComponent();
			foreach (Encryptor.EType et in Enum.GetValues(typeof(Encryptor.EType))) {
				MenuItem mi = new MenuItem(et.ToString(), new EventHandler(this.menuEncryptionType_Click));
				mi.RadioCheck = true;
				mi.Tag = et;
				this.menuEncryption.MenuItems.Add(mi);
			}
			foreach (BrowserLauncher.EBrowser eb in Enum.GetValues(typeof(BrowserLauncher.EBrowser))) {
				if (BrowserLauncher.IsAvailable(eb)) {
					MenuItem mi = new MenuItem(BrowserLauncher.GetInfo(eb).DisplayName, new EventHandler(this.menuOpenUrlBrowser_Click));
					mi.Tag = eb;
					this.menuOpenUrl.MenuItems.Add(mi);
				}
			}
			SetWallet(new SafeFile(), false);
		}

		public static bool YesNoQuestion(string sQuestion, string sCaption) {
			return MessageBox.Show(sQuestion, sCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
		}

		public SafeFile Wallet {
			get { return this.sfile; }
		}

		public SafeSet CurrentSet {
			// Relies on AddTab putting the set in the page's Tag.
			get { return this.tabSets.SelectedTab == null ? null : (SafeSet)this.tabSets.SelectedTab.Tag; }
		}

		private ListView CurrentList {
			// AddTab adds exactly one control to each page, the ListView.
			get { return this.tabSets.SelectedTab == null ? null : (ListView)this.tabSets.SelectedTab.Controls[0]; }
		}

		public int CurrentRow {
			get {
				ListView lvw = this.CurrentList;
				// MultiSelect is off, so there is at most one selected index; -1 means no tab or
				// no selection.
				return (lvw == null || lvw.SelectedIndices.Count == 0) ? -1 : lvw.SelectedIndices[0];
			}
		}

		/// <summary>
		/// The column last clicked in the current list, kept within the set's fields.
		/// </summary>
		public int CurrentField {
			// Example: iFldClicked 5 with 3 fields gives 2. With no fields the result is 0, so
			// callers that index with it check FieldCount first.
			get { return Math.Max(0, Math.Min(this.iFldClicked, this.CurrentSet.FieldCount - 1)); }
			set { this.iFldClicked = value; }
		}

		/// <summary>
		/// Selects a set's tab and one of its rows.
		/// </summary>
		public void SelectRow(int iSet, int iRow) {
			// The tab is selected first so that CurrentList returns that set's list; an
			// out-of-range iRow leaves nothing selected.
			this.tabSets.SelectedIndex = iSet;
			ListView lvw = this.CurrentList;
			lvw.SelectedIndices.Clear();
			if (iRow >= 0 && iRow < lvw.Items.Count) {
				lvw.Items[iRow].Selected = true;
				lvw.Items[iRow].Focused = true;
				lvw.EnsureVisible(iRow);
			}
		}

		#region Windows Form Designer generated code
		private void InitializeComponent() {
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuFile = new System.Windows.Forms.MenuItem();
			this.menuEncryption = new System.Windows.Forms.MenuItem();
			this.menuEdit = new System.Windows.Forms.MenuItem();
			this.menuUndo = new System.Windows.Forms.MenuItem();
			this.menuSet = new System.Windows.Forms.MenuItem();
			this.menuRow = new System.Windows.Forms.MenuItem();
			this.menuOpenUrl = new System.Windows.Forms.MenuItem();
			this.tabSets = new System.Windows.Forms.TabControl();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.menuFile, this.menuEdit, this.menuSet, this.menuRow});
			// 
			// menuFile
			// 
			this.menuFile.Text = "&File";
			this.menuFile.Popup += new System.EventHandler(this.menuFile_Popup);
			this.menuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				new MenuItem("&New", new System.EventHandler(this.menuNew_Click), Shortcut.CtrlN),
				new MenuItem("&Open...", new System.EventHandler(this.menuOpen_Click), Shortcut.CtrlO),
				new MenuItem("&Save", new System.EventHandler(this.menuSave_Click), Shortcut.CtrlS),
				new MenuItem("Save &As...", new System.EventHandler(this.menuSaveAs_Click)),
				new MenuItem("-"),
				new MenuItem("&Passphrase...", new System.EventHandler(this.menuPassPhrase_Click)),
				this.menuEncryption,
				new MenuItem("&Title...", new System.EventHandler(this.menuTitle_Click)),
				new MenuItem("-"),
				new MenuItem("Print Pre&view Set...", new System.EventHandler(this.menuPrintPreviewSet_Click)),
				new MenuItem("P&rint Set...", new System.EventHandler(this.menuPrintSet_Click), Shortcut.CtrlP),
				new MenuItem("Print Preview &Wallet...", new System.EventHandler(this.menuPrintPreviewWallet_Click)),
				new MenuItem("Print Walle&t...", new System.EventHandler(this.menuPrintWallet_Click)),
				new MenuItem("-"),
				new MenuItem("Import &Excel...", new System.EventHandler(this.menuImportExcel_Click)),
				new MenuItem("Import Outlook &Contacts...", new System.EventHandler(this.menuImportContacts_Click)),
				new MenuItem("E&xport to Excel...", new System.EventHandler(this.menuExportExcel_Click)),
				new MenuItem("-"),
				new MenuItem("E&xit", new System.EventHandler(this.menuExit_Click))});
			this.menuEncryption.Text = "&Encryption";
			// 
			// menuEdit
			// 
			this.menuEdit.Text = "&Edit";
			this.menuEdit.Popup += new System.EventHandler(this.menuEdit_Popup);
			this.menuUndo.Text = "&Undo";
			this.menuUndo.Shortcut = Shortcut.CtrlZ;
			this.menuUndo.Click += new System.EventHandler(this.menuUndo_Click);
			this.menuEdit.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.menuUndo,
				new MenuItem("&Find/Replace...", new System.EventHandler(this.menuFind_Click), Shortcut.CtrlF),
				new MenuItem("-"),
				new MenuItem("&Generate Password", new System.EventHandler(this.menuGenPassword_Click), Shortcut.CtrlG),
				new MenuItem("&Purge Placeholders", new System.EventHandler(this.menuPurge_Click))});
			// 
			// menuSet
			// 
			this.menuSet.Text = "&Set";
			this.menuSet.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				new MenuItem("&New Set...", new System.EventHandler(this.menuSetNew_Click)),
				new MenuItem("&Rename...", new System.EventHandler(this.menuSetRename_Click)),
				new MenuItem("&Delete", new System.EventHandler(this.menuSetDelete_Click)),
				new MenuItem("D&uplicate", new System.EventHandler(this.menuSetDuplicate_Click)),
				new MenuItem("&Sort Sets", new System.EventHandler(this.menuSetSort_Click)),
				new MenuItem("-"),
				new MenuItem("&Add Field...", new System.EventHandler(this.menuFieldAdd_Click)),
				new MenuItem("Rena&me Field...", new System.EventHandler(this.menuFieldRename_Click)),
				new MenuItem("Dele&te Field", new System.EventHandler(this.menuFieldDelete_Click)),
				new MenuItem("Move Field &Left", new System.EventHandler(this.menuFieldLeft_Click)),
				new MenuItem("Move Field R&ight", new System.EventHandler(this.menuFieldRight_Click))});
			// 
			// menuRow
			// 
			this.menuRow.Text = "&Row";
			this.menuOpenUrl.Text = "Open &URL";
			this.menuRow.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				new MenuItem("&Add Row", new System.EventHandler(this.menuRowAdd_Click), Shortcut.CtrlIns),
				new MenuItem("&Insert Row", new System.EventHandler(this.menuRowInsert_Click), Shortcut.Ins),
				new MenuItem("&Edit Row...", new System.EventHandler(this.menuRowEdit_Click), Shortcut.CtrlE),
				new MenuItem("Edit &Cell...", new System.EventHandler(this.menuCellEdit_Click), Shortcut.F2),
				new MenuItem("&Delete Row", new System.EventHandler(this.menuRowDelete_Click), Shortcut.CtrlDel),
				new MenuItem("Move &Up", new System.EventHandler(this.menuRowUp_Click)),
				new MenuItem("Move Do&wn", new System.EventHandler(this.menuRowDown_Click)),
				new MenuItem("-"),
				this.menuOpenUrl,
				new MenuItem("&Run", new System.EventHandler(this.menuRun_Click))});
			// 
			// tabSets
			// 
			this.tabSets.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabSets.Name = "tabSets";
			this.tabSets.TabIndex = 0;
			// 
			// DataWalletForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(720, 420);
			this.Controls.Add(this.tabSets);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Menu = this.mainMenu1;
			this.Name = "DataWalletForm";
			this.Text = "Data Wallet";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.DataWalletForm_Closing);
			this.Load += new System.EventHandler(this.DataWalletForm_Load);
			this.ResumeLayout(false);
		}
		#endregion

		#region wallet and tabs

		/// <summary>
		/// Rebuilds every tab from sf; the bNamed parameter is copied to the field of the same
		/// name.
		/// </summary>
		private void SetWallet(SafeFile sf, bool bNamed) {
			this.sfile = sf;
			this.bNamed = bNamed;
			// Mono's TabControl keeps the selected index through Clear, and fails drawing past the last page.
			this.tabSets.SelectedIndex = -1;
			this.tabSets.TabPages.Clear();
			foreach (SafeSet ss in sf.Sets) {
				AddTab(ss);
			}
			UpdateCaption();
		}

		/// <summary>
		/// All lists share the same handlers, which work on the selected tab, and a double-click
		/// opens the row editor exactly as Edit Row does.
		/// </summary>
		private void AddTab(SafeSet ss) {
			ListView lvw = new ListView();
			lvw.Dock = DockStyle.Fill;
			lvw.View = View.Details;
			lvw.FullRowSelect = true;
			lvw.GridLines = true;
			lvw.HideSelection = false;
			lvw.MultiSelect = false;
			lvw.ColumnClick += new ColumnClickEventHandler(this.lvw_ColumnClick);
			lvw.ColumnWidthChanged += new ColumnWidthChangedEventHandler(this.lvw_ColumnWidthChanged);
			lvw.MouseDown += new MouseEventHandler(this.lvw_MouseDown);
			lvw.DoubleClick += new EventHandler(this.menuRowEdit_Click);
			TabPage tp = new TabPage(ss.Name);
			tp.Tag = ss;
			tp.Controls.Add(lvw);
			this.tabSets.TabPages.Add(tp);
			FillList(tp, -1);
		}

		/// <summary>
		/// Redraws a tab from its set and selects a row (-1 for none).
		/// </summary>
		private void FillList(TabPage tp, int iRowSelect) {
			SafeSet ss = (SafeSet)tp.Tag;
			ListView lvw = (ListView)tp.Controls[0];
			tp.Text = ss.Name;
			// Counted up before the columns are rebuilt, so lvw_ColumnWidthChanged ignores the
			// width events that Columns.Add raises; a counter rather than a flag keeps a nested
			// fill from clearing it early.
			this.cFiddle++;
			lvw.BeginUpdate();
			lvw.Items.Clear();
			lvw.Columns.Clear();
			for (int i = 0; i < ss.FieldCount; i++) {
				// A stored width that is zero or negative is replaced by 120 and written back into
				// the set.
				if ((int)ss.ColumnSizes[i] <= 0) {
					ss.ColumnSizes[i] = 120;
				}
				lvw.Columns.Add((string)ss.FieldNames[i], (int)ss.ColumnSizes[i], HorizontalAlignment.Left);
			}
			foreach (SafeRow sr in ss.Rows) {
				// One item per row with one subitem per field; null fields are shown as empty
				// text.
				lvw.Items.Add(new ListViewItem(Array.ConvertAll(sr.FieldStrings, s => s ?? "")));
			}
			// An index of -1, or one past the last row, selects nothing.
			if (iRowSelect >= 0 && iRowSelect < lvw.Items.Count) {
				lvw.Items[iRowSelect].Selected = true;
				lvw.Items[iRowSelect].Focused = true;
			}
			lvw.EndUpdate();
			this.cFiddle--;
			UpdateCaption();
		}

		private void UpdateCaption() {
			this.Text = string.Format("{0} - {1} - Data Wallet", this.sfile.Title, this.sfile.FileName);
		}

		/// <summary>
		/// Pushes undo on the current set, makes one change to it and redraws its tab with iRowSelect
		/// selected.
		/// </summary>
		private void ChangeSet(Action<SafeSet> change, int iRowSelect) {
			// With no tab selected, nothing is pushed and the change is not run.
			SafeSet ss = this.CurrentSet;
			if (ss == null) {
				return;
			}
			// Undo is pushed before the change so that PopUndo brings back the state the set had
			// before it.
			ss.PushUndo();
			change(ss);
			FillList(this.tabSets.SelectedTab, iRowSelect);
		}

		/// <summary>
		/// Writes the fields of one row of the current set, with undo.
		/// </summary>
		public void SetRow(int iRow, string[] asFields) {
			// Fields beyond asFields.Length keep their values.
			ChangeSet(ss => {
				SafeRow sr = (SafeRow)ss.Rows[iRow];
				for (int i = 0; i < asFields.Length; i++) {
					sr.SetField(i, asFields[i]);
				}
			}, iRow);
		}

		public void SetCell(int iRow, int iFld, string s) {
			ChangeSet(ss => ((SafeRow)ss.Rows[iRow]).SetField(iFld, s), iRow);
		}

		/// <summary>
		/// Null when no row is selected or the set has no fields; the field itself may also be
		/// null.
		/// </summary>
		private string CurrentCell() {
			int iRow = this.CurrentRow;
			return iRow < 0 || this.CurrentSet.FieldCount == 0 ? null : ((SafeRow)this.CurrentSet.Rows[iRow]).FieldStrings[this.CurrentField];
		}

		#endregion

		#region open and save

		/// <summary>
		/// Asks before the changes of a dirty wallet are lost: false means cancel.
		/// </summary>
		private bool ConfirmLoss() {
			// Clean wallets pass straight through. Yes returns Save's result, so a failed or
			// cancelled save also cancels; No returns true and Cancel returns false.
			if (!this.sfile.Dirty) {
				return true;
			}
			DialogResult dr = MessageBox.Show(this, string.Format("Save the changes to '{0}'?", this.sfile.Title),
				"Data Wallet", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
			if (dr == DialogResult.Yes) {
				return Save();
			}
			return dr == DialogResult.No;
		}

		/// <summary>
		/// Null when the dialog is not closed with OK.
		/// </summary>
		private string AskPassPhrase(string sFileName) {
			using (PassPhraseDialog dlg = new PassPhraseDialog()) {
				dlg.FileName = sFileName;
				return dlg.ShowDialog(this) == DialogResult.OK ? dlg.PassPhrase : null;
			}
		}

		/// <summary>
		/// Opens a wallet file; an encrypted one asks for its passphrase.
		/// </summary>
		public bool OpenWallet(string sPath) {
			string sPassPhrase = null;
			// The passphrase is asked only for the encrypted extension and before loading;
			// cancelling leaves the current wallet untouched.
			if (SafeFile.IsEncryptedExtension(sPath)) {
				sPassPhrase = AskPassPhrase(Path.GetFileName(sPath));
				if (sPassPhrase == null) {
					return false;
				}
			}
			return OpenWallet(sPath, sPassPhrase);
		}

		public bool OpenWallet(string sPath, string sPassPhrase) {
			SafeFile sf;
			try {
				// The current wallet's encryption type is handed to Load. An exception means the
				// file could not be read, a null result means a wrong passphrase, and only success
				// replaces the wallet.
				sf = SafeFile.Load(sPath, sPassPhrase, this.sfile.EncryptionType);
			} catch (Exception ex) {
				MessageBox.Show(this, string.Format("Unable to open '{0}': {1}", sPath, ex.Message), "Open Failure");
				return false;
			}
			if (sf == null) {
				MessageBox.Show(this, "The passphrase does not open this wallet.", "Wrong Passphrase");
				return false;
			}
			SetWallet(sf, true);
			return true;
		}

		private bool Save() {
			// A wallet never saved under a chosen path goes through the Save As dialog.
			return this.bNamed ? SaveWallet(this.sfile.FilePath) : SaveAs();
		}

		private bool SaveAs() {
			this.saveFileDialog1.Filter = sFilter;
			// The encrypted extension is the default, so a name typed without one is saved
			// encrypted.
			this.saveFileDialog1.DefaultExt = SafeFile.EncryptedExtension;
			this.saveFileDialog1.FileName = this.sfile.FileName;
			// SaveWallet runs only when the dialog returns OK.
			return this.saveFileDialog1.ShowDialog(this) == DialogResult.OK && SaveWallet(this.saveFileDialog1.FileName);
		}

		/// <summary>
		/// Saves to sPath: an encrypted file needs a passphrase, asked for if there is none, and a
		/// plain file is saved without one.
		/// </summary>
		public bool SaveWallet(string sPath) {
			// Saving to a plain extension drops the passphrase; saving to the encrypted one asks
			// only when the wallet has no passphrase yet, e.g. a plain wallet saved as .xedw.
			if (!SafeFile.IsEncryptedExtension(sPath)) {
				this.sfile.PassPhrase = null;
			} else if (!this.sfile.IsEncrypted) {
				string sPassPhrase = AskPassPhrase(Path.GetFileName(sPath));
				if (sPassPhrase == null) {
					return false;
				}
				this.sfile.PassPhrase = sPassPhrase;
			}
			try {
				this.sfile.Save(sPath);
			} catch (Exception ex) {
				MessageBox.Show(this, string.Format("Unable to save '{0}': {1}", sPath, ex.Message), "Save Failure");
				return false;
			}
			// Set only after a successful save, so a failed first save still sends the next Save
			// through the dialog.
			this.bNamed = true;
			UpdateCaption();
			return true;
		}

		private void DataWalletForm_Load(object sender, System.EventArgs e) {
			// A wallet path given as the first command-line argument is opened on load.
			string[] asArgs = FormsAppShell<DataWalletForm>.Arguments;
			if (asArgs != null && asArgs.Length > 0) {
				OpenWallet(asArgs[0]);
			}
		}

		private void DataWalletForm_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
			e.Cancel = !ConfirmLoss();
		}

		#endregion

		#region File menu

		private void menuFile_Popup(object sender, System.EventArgs e) {
			// Ticks the item whose Tag, set in the constructor, matches the wallet's current
			// encryption type.
			foreach (MenuItem mi in this.menuEncryption.MenuItems) {
				mi.Checked = (Encryptor.EType)mi.Tag == this.sfile.EncryptionType;
			}
		}

		private void menuNew_Click(object sender, System.EventArgs e) {
			if (ConfirmLoss()) {
				SetWallet(new SafeFile(), false);
			}
		}

		private void menuOpen_Click(object sender, System.EventArgs e) {
			if (!ConfirmLoss()) {
				return;
			}
			this.openFileDialog1.Filter = sFilter;
			if (this.openFileDialog1.ShowDialog(this) == DialogResult.OK) {
				OpenWallet(this.openFileDialog1.FileName);
			}
		}

		private void menuSave_Click(object sender, System.EventArgs e) {
			Save();
		}

		private void menuSaveAs_Click(object sender, System.EventArgs e) {
			SaveAs();
		}

		private void menuPassPhrase_Click(object sender, System.EventArgs e) {
			// Cancelling keeps the old passphrase.
			string sPassPhrase = AskPassPhrase(this.sfile.FileName);
			if (sPassPhrase != null) {
				this.sfile.PassPhrase = sPassPhrase;
			}
		}

		private void menuEncryptionType_Click(object sender, System.EventArgs e) {
			this.sfile.EncryptionType = (Encryptor.EType)((MenuItem)sender).Tag;
		}

		private void menuTitle_Click(object sender, System.EventArgs e) {
			// InputBox returns an empty string on cancel, so empty leaves the title unchanged.
			string s = Interaction.InputBox("Wallet title:", "Title", this.sfile.Title, -1, -1);
			if (s.Length > 0) {
				this.sfile.Title = s;
				UpdateCaption();
			}
		}

		/// <summary>
		/// A list is needed even to print the whole wallet, since PrintParams is built from it;
		/// with no tabs nothing is printed.
		/// </summary>
		private PrintSafe CreatePrint(bool bWallet) {
			ListView lvw = this.CurrentList;
			if (lvw == null) {
				return null;
			}
			PrintSafe.PrintParams pp = new PrintSafe.PrintParams(lvw);
			return bWallet ? new PrintSafe(this.sfile, pp) : new PrintSafe(this.CurrentSet, pp);
		}

		private void PrintPreview(bool bWallet) {
			PrintSafe ps = CreatePrint(bWallet);
			if (ps == null) {
				return;
			}
			try {
				using (PrintPreviewDialog dlg = new PrintPreviewDialog()) {
					dlg.Document = ps;
					dlg.ShowDialog(this);
				}
			} catch (Exception ex) {
				MessageBox.Show(this, ex.Message, "Print Failure");
			}
		}

		private void Print(bool bWallet) {
			PrintSafe ps = CreatePrint(bWallet);
			if (ps == null) {
				return;
			}
			try {
				using (PrintDialog dlg = new PrintDialog()) {
					dlg.Document = ps;
					if (dlg.ShowDialog(this) == DialogResult.OK) {
						// Printing starts only after the user confirms the dialog.
						ps.Print();
					}
				}
			} catch (Exception ex) {
				MessageBox.Show(this, ex.Message, "Print Failure");
			}
		}

		private void menuPrintPreviewSet_Click(object sender, System.EventArgs e) {
			PrintPreview(false);
		}

		private void menuPrintSet_Click(object sender, System.EventArgs e) {
			Print(false);
		}

		private void menuPrintPreviewWallet_Click(object sender, System.EventArgs e) {
			PrintPreview(true);
		}

		private void menuPrintWallet_Click(object sender, System.EventArgs e) {
			Print(true);
		}

		private void menuImportExcel_Click(object sender, System.EventArgs e) {
			using (FormImport frm = new FormImport()) {
				frm.ShowDialog(this);
				if (frm.Export != null) {
					// Walks a copy of the sets because RemoveSet changes frm.Export's collection;
					// each set is moved into this wallet and given a tab.
					foreach (SafeSet ss in frm.Export.Sets.ToArray()) {
						frm.Export.RemoveSet(ss);
						this.sfile.AddSet(ss);
						AddTab(ss);
					}
				}
			}
		}

		private void menuImportContacts_Click(object sender, System.EventArgs e) {
			string[] asProps;
			using (FormContacts frm = new FormContacts()) {
				frm.ShowDialog(this);
				// Read before the dialog is disposed; null means nothing to import.
				asProps = frm.ActiveProperties;
			}
			if (asProps == null) {
				return;
			}
			string sMsg;
			SafeSet ss;
			using (OutlookImport oimp = new OutlookImport()) {
				ss = oimp.ImportContacts("Outlook Contacts", asProps, out sMsg);
			}
			if (ss == null) {
				// Falls back to a fixed text when the importer gives no message.
				MessageBox.Show(this, sMsg ?? "No contacts were imported.", "Import Contacts");
				return;
			}
			this.sfile.AddSet(ss);
			AddTab(ss);
		}

		private void menuExportExcel_Click(object sender, System.EventArgs e) {
			// The dialog is shared with Save As, which sets its own Filter and DefaultExt each
			// time.
			this.saveFileDialog1.Filter = "Excel Workbooks (*.xlsx)|*.xlsx";
			this.saveFileDialog1.DefaultExt = ".xlsx";
			this.saveFileDialog1.FileName = Path.ChangeExtension(this.sfile.FileName, ".xlsx");
			if (this.saveFileDialog1.ShowDialog(this) != DialogResult.OK) {
				return;
			}
			string sMsg;
			if (!ExcelExport.ConvertSets(this.sfile, this.saveFileDialog1.FileName, out sMsg)) {
				MessageBox.Show(this, sMsg, "Export Failure");
			}
		}

		private void menuExit_Click(object sender, System.EventArgs e) {
			Close();
		}

		#endregion

		#region Edit menu

		private void menuEdit_Popup(object sender, System.EventArgs e) {
			// Undo is offered only when the selected set has something to undo.
			this.menuUndo.Enabled = this.CurrentSet != null && this.CurrentSet.Undoable();
		}

		private void menuUndo_Click(object sender, System.EventArgs e) {
			SafeSet ss = this.CurrentSet;
			if (ss != null && ss.Undoable()) {
				ss.PopUndo();
				// Redraws the set while keeping the same row index selected.
				FillList(this.tabSets.SelectedTab, this.CurrentRow);
			}
		}

		private void menuFind_Click(object sender, System.EventArgs e) {
			if (this.frmFind == null) {
				this.frmFind = new FrmFind(this);
				this.frmFind.FindRequestNotifyEvent += new FrmFind.FindRequestNotify(this.frmFind_FindRequest);
			}
			this.frmFind.Show(this);
		}

		private void frmFind_FindRequest(object sender, WalletEnumerator fparm) {
			// A null result means a match was selected and needs no message.
			string sMsg = fparm.Run();
			if (sMsg != null) {
				MessageBox.Show(this, sMsg, "Find");
			}
		}

		private void menuGenPassword_Click(object sender, System.EventArgs e) {
			int iRow = this.CurrentRow;
			// Goes through SetCell, so the generated password can be undone.
			if (iRow >= 0 && this.CurrentSet.FieldCount > 0) {
				SetCell(iRow, this.CurrentField, GenPassword.Password());
			}
		}

		private void menuPurge_Click(object sender, System.EventArgs e) {
			if (this.CurrentSet != null) {
				// Changes the set directly, without pushing undo, then redraws it.
				this.CurrentSet.PurgeDummyData();
				FillList(this.tabSets.SelectedTab, this.CurrentRow);
			}
		}

		#endregion

		#region Set menu

		private static string Ask(string sPrompt, string sDefault) {
			// Trimmed, so a cancelled box or blank answer gives an empty string.
			return Interaction.InputBox(sPrompt, "Data Wallet", sDefault, -1, -1).Trim();
		}

		private void menuSetNew_Click(object sender, System.EventArgs e) {
			string sName = Ask("Name of the new set:", "");
			if (sName.Length == 0) {
				return;
			}
			// Example: "a, ,b" splits to "a", "", "b" after trimming, and empty names are dropped,
			// leaving two fields; an empty answer gives a set with no fields.
			string[] asFields = Array.ConvertAll(Ask("Field names, separated by commas:", "").Split(','), s => s.Trim());
			AddTab(this.sfile.AddSet(sName, Array.FindAll(asFields, s => s.Length > 0)));
			// The new tab is the last one, so it is selected.
			this.tabSets.SelectedIndex = this.tabSets.TabCount - 1;
		}

		private void menuSetRename_Click(object sender, System.EventArgs e) {
			if (this.CurrentSet == null) {
				return;
			}
			string sName = Ask("New name of the set:", this.CurrentSet.Name);
			if (sName.Length > 0) {
				// Done through ChangeSet so it can be undone; FillList also updates the tab text.
				ChangeSet(ss => ss.Name = sName, this.CurrentRow);
			}
		}

		private void menuSetDelete_Click(object sender, System.EventArgs e) {
			SafeSet ss = this.CurrentSet;
			if (ss != null && YesNoQuestion(string.Format("Delete the set '{0}'?", ss.Name), "Delete Set")) {
				// The set leaves the wallet first, then its tab; the old index is kept to choose
				// the next selection.
				this.sfile.RemoveSet(ss);
				int iTab = this.tabSets.SelectedIndex;
				this.tabSets.TabPages.Remove(this.tabSets.SelectedTab);
				// Under Mono the page that takes the removed one's place is not shown until selected anew.
				this.tabSets.SelectedIndex = -1;
				// Example: removing index 2 of 3 tabs leaves 2 and selects Min(2, 1) = 1; removing
				// the only tab gives -1, so nothing is selected.
				this.tabSets.SelectedIndex = Math.Min(iTab, this.tabSets.TabCount - 1);
			}
		}

		private void menuSetDuplicate_Click(object sender, System.EventArgs e) {
			if (this.CurrentSet != null) {
				// The copy is added to the wallet and shown as a new last tab.
				AddTab(this.sfile.AddSet(this.sfile.CloneSet(this.CurrentSet)));
				this.tabSets.SelectedIndex = this.tabSets.TabCount - 1;
			}
		}

		private void menuSetSort_Click(object sender, System.EventArgs e) {
			// The wallet's sets are reordered, so every tab is rebuilt, keeping the named state.
			this.sfile.Sort();
			SetWallet(this.sfile, this.bNamed);
		}

		private void menuFieldAdd_Click(object sender, System.EventArgs e) {
			if (this.CurrentSet == null) {
				return;
			}
			string sName = Ask("Name of the new field:", "");
			if (sName.Length > 0) {
				ChangeSet(ss => ss.AddField(-1, sName, 0), this.CurrentRow);
			}
		}

		private void menuFieldRename_Click(object sender, System.EventArgs e) {
			if (this.CurrentSet == null || this.CurrentSet.FieldCount == 0) {
				return;
			}
			// The index is taken before the input box, so the field renamed is the one current
			// when the menu was chosen.
			int iFld = this.CurrentField;
			string sName = Ask("New name of the field:", (string)this.CurrentSet.FieldNames[iFld]);
			if (sName.Length > 0) {
				ChangeSet(ss => ss.RenameField(iFld, sName), this.CurrentRow);
			}
		}

		private void menuFieldDelete_Click(object sender, System.EventArgs e) {
			if (this.CurrentSet != null && this.CurrentSet.FieldCount > 0) {
				int iFld = this.CurrentField;
				ChangeSet(ss => ss.DeleteField(iFld), this.CurrentRow);
			}
		}

		/// <summary>
		/// Swaps the current field with its neighbour iStep away.
		/// </summary>
		private void MoveField(int iStep) {
			SafeSet ssCur = this.CurrentSet;
			if (ssCur == null || ssCur.FieldCount == 0) {
				return;
			}
			int iFld = this.CurrentField;
			int iTo = iFld + iStep;
			if (iTo < 0 || iTo >= ssCur.FieldCount) {
				return;
			}
			// Identity order with two entries swapped, e.g. 4 fields, field 1, step +1 gives {0,
			// 2, 1, 3}.
			int[] aiOrder = new int[ssCur.FieldCount];
			for (int i = 0; i < aiOrder.Length; i++) {
				aiOrder[i] = i;
			}
			aiOrder[iFld] = iTo;
			aiOrder[iTo] = iFld;
			ChangeSet(ss => ss.ReorderFields(aiOrder), this.CurrentRow);
			// The current field follows the moved one, so repeated moves keep moving the same
			// field.
			this.iFldClicked = iTo;
		}

		private void menuFieldLeft_Click(object sender, System.EventArgs e) {
			MoveField(-1);
		}

		private void menuFieldRight_Click(object sender, System.EventArgs e) {
			MoveField(1);
		}

		private void lvw_ColumnClick(object sender, ColumnClickEventArgs e) {
			// Remembers the column and sorts the set by it with undo, clearing the row selection.
			this.iFldClicked = e.Column;
			ChangeSet(ss => ss.Sort(e.Column), -1);
		}

		private void lvw_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e) {
			// Skips widths that FillList sets and columns beyond the set's fields, then stores the
			// width and marks the set dirty.
			if (this.cFiddle == 0 && this.CurrentSet != null && e.ColumnIndex < this.CurrentSet.FieldCount) {
				this.CurrentSet.ColumnSizes[e.ColumnIndex] = this.CurrentList.Columns[e.ColumnIndex].Width;
				this.CurrentSet.Dirty = true;
			}
		}

		private void lvw_MouseDown(object sender, MouseEventArgs e) {
			// The subitem's index in its item is the column; clicks on no item leave the current
			// field unchanged.
			ListViewHitTestInfo hti = ((ListView)sender).HitTest(e.Location);
			if (hti.Item != null && hti.SubItem != null) {
				this.iFldClicked = hti.Item.SubItems.IndexOf(hti.SubItem);
			}
		}

		#endregion

		#region Row menu

		private void AddRow(int iRowAfter) {
			// A negative iRowAfter appends and selects index Count; otherwise iRowAfter + 1 is
			// selected. Example: with 5 rows, appending selects 5 and inserting after row 2
			// selects 3. Insert with no row selected appends.
			int iRowNew = iRowAfter < 0 ? this.CurrentSet.Rows.Count : iRowAfter + 1;
			ChangeSet(ss => {
				SafeRow sr = iRowAfter < 0 ? ss.AddRow() : ss.AddRow(iRowAfter);
				for (int i = 0; i < ss.FieldCount; i++) {
					sr.SetField(i, ss.DummyFieldData(i));
				}
			}, iRowNew);
		}

		private void menuRowAdd_Click(object sender, System.EventArgs e) {
			if (this.CurrentSet != null) {
				AddRow(-1);
			}
		}

		private void menuRowInsert_Click(object sender, System.EventArgs e) {
			if (this.CurrentSet != null) {
				AddRow(this.CurrentRow);
			}
		}

		private void menuRowEdit_Click(object sender, System.EventArgs e) {
			int iRow = this.CurrentRow;
			if (iRow < 0) {
				return;
			}
			using (FormEditRow frm = new FormEditRow((SafeRow)this.CurrentSet.Rows[iRow])) {
				// The row is written back only on OK and when the editor reports a change.
				if (frm.ShowDialog(this) == DialogResult.OK && frm.Dirty) {
					SetRow(iRow, frm.Result());
				}
			}
		}

		private void menuCellEdit_Click(object sender, System.EventArgs e) {
			int iRow = this.CurrentRow;
			if (iRow < 0 || this.CurrentSet.FieldCount == 0) {
				return;
			}
			int iFld = this.CurrentField;
			string s = CurrentCell() ?? "";
			using (FormEditor frm = new FormEditor((SafeRow)this.CurrentSet.Rows[iRow], iFld)) {
				frm.EditText = s;
				// Text with a leading rich-text header is opened as rich text.
				frm.RtfText = s.StartsWith(@"{\rtf");
				// Only changed text is written, so a no-op edit pushes no undo.
				if (frm.ShowDialog(this) == DialogResult.OK && frm.EditText != s) {
					SetCell(iRow, iFld, frm.EditText);
				}
			}
		}

		private void menuRowDelete_Click(object sender, System.EventArgs e) {
			int iRow = this.CurrentRow;
			if (iRow >= 0) {
				// Worked out before the delete: Count - 2 is the last index afterwards. Example:
				// deleting row 2 of 3 selects 1; deleting the only row selects none.
				ChangeSet(ss => ss.DeleteRow(iRow), Math.Min(iRow, this.CurrentSet.Rows.Count - 2));
			}
		}

		private void MoveRow(int iStep) {
			int iRow = this.CurrentRow;
			int iTo = iRow + iStep;
			// Both rows must exist; the selection follows the moved row.
			if (iRow >= 0 && iTo >= 0 && iTo < this.CurrentSet.Rows.Count) {
				ChangeSet(ss => ss.SwapRow(iRow, iTo), iTo);
			}
		}

		private void menuRowUp_Click(object sender, System.EventArgs e) {
			MoveRow(-1);
		}

		private void menuRowDown_Click(object sender, System.EventArgs e) {
			MoveRow(1);
		}

		private void menuOpenUrlBrowser_Click(object sender, System.EventArgs e) {
			// An empty cell opens nothing; launch errors are shown rather than thrown.
			string sUrl = CurrentCell();
			if (string.IsNullOrEmpty(sUrl)) {
				return;
			}
			try {
				BrowserLauncher.BrowseUrl((BrowserLauncher.EBrowser)((MenuItem)sender).Tag, sUrl);
			} catch (Exception ex) {
				MessageBox.Show(this, ex.Message, "Open URL");
			}
		}

		private void menuRun_Click(object sender, System.EventArgs e) {
			string sFile = CurrentCell();
			string sMsg;
			// Runs nothing for an empty cell and shows the message when Execute returns false.
			if (!string.IsNullOrEmpty(sFile) && !ExecuteHelper.Execute(sFile, null, out sMsg)) {
				MessageBox.Show(this, sMsg, "Run");
			}
		}

		#endregion

		/// <summary>
		/// The find and replace settings of FrmFind, and the walk over the wallet's cells: set by
		/// set, row by row, field by field, from the current tab and row and the last field found.
		/// </summary>
		public class WalletEnumerator {
			/// <summary>
			/// The form whose wallet, tabs and selection the search reads and changes.
			/// </summary>
			private DataWalletForm frm;
			/// <summary>
			/// Position of the last match, so that the next search in the same row continues after
			/// that field instead of from the row's start.
			/// </summary>
			private SafeSet ssLast;
			private int iRowLast = -1;
			private int iFldLast = -1;

			public WalletEnumerator(DataWalletForm frm) {
				this.frm = frm;
				this.Forward = true;
			}

			public string TextSearch { get; set; }
			public string TextReplace { get; set; }
			public bool Forward { get; set; }
			public bool RegExp { get; set; }
			public bool IgnoreCase { get; set; }
			public bool Replace { get; set; }
			public bool Multiple { get; set; }

			private Regex Pattern() {
				// Without RegExp the search text is escaped, so it is matched literally.
				return new Regex(this.RegExp ? this.TextSearch : Regex.Escape(this.TextSearch),
					this.IgnoreCase ? RegexOptions.IgnoreCase : RegexOptions.None);
			}

			private string Replacement() {
				string s = this.TextReplace ?? "";
				// Without RegExp each "$" is doubled so it is inserted literally: "$5" becomes
				// "$$5", which inserts "$5".
				return this.RegExp ? s : s.Replace("$", "$$");
			}

			/// <summary>
			/// Every cell of the wallet in order, as {set, row, field}.
			/// </summary>
			private List<int[]> Cells() {
				// A set with no fields or no rows adds no cells.
				List<int[]> lst = new List<int[]>();
				for (int iSet = 0; iSet < this.frm.sfile.Sets.Count; iSet++) {
					SafeSet ss = (SafeSet)this.frm.sfile.Sets[iSet];
					for (int iRow = 0; iRow < ss.Rows.Count; iRow++) {
						for (int iFld = 0; iFld < ss.FieldCount; iFld++) {
							lst.Add(new int[] {iSet, iRow, iFld});
						}
					}
				}
				return lst;
			}

			/// <summary>
			/// Compares set, then row, then field, the same order as Cells.
			/// </summary>
			private static int Compare(int[] a, int[] b) {
				for (int i = 0; i < 3; i++) {
					if (a[i] != b[i]) {
						return a[i].CompareTo(b[i]);
					}
				}
				return 0;
			}

			/// <summary>
			/// Runs the search; gives the message to show, or null when a match was selected.
			/// </summary>
			public string Run() {
				Regex rx = Pattern();
				List<int[]> lstCells = Cells();
				// Replace-all visits every cell and pushes undo once per set, before its first
				// change; cReplaced counts matches, not cells.
				if (this.Replace && this.Multiple) {
					int cReplaced = 0;
					List<SafeSet> lstPushed = new List<SafeSet>();
					foreach (int[] cell in lstCells) {
						SafeSet ss = (SafeSet)this.frm.sfile.Sets[cell[0]];
						SafeRow sr = (SafeRow)ss.Rows[cell[1]];
						string s = sr.FieldStrings[cell[2]] ?? "";
						int c = rx.Matches(s).Count;
						if (c > 0) {
							if (!lstPushed.Contains(ss)) {
								ss.PushUndo();
								lstPushed.Add(ss);
							}
							sr.SetField(cell[2], rx.Replace(s, Replacement()));
							cReplaced += c;
						}
					}
					// Taken before redrawing; only the changed sets' tabs are redrawn, and only
					// the selected one keeps its row.
					int iRowSel = this.frm.CurrentRow;
					foreach (TabPage tp in this.frm.tabSets.TabPages) {
						if (lstPushed.Contains((SafeSet)tp.Tag)) {
							this.frm.FillList(tp, tp == this.frm.tabSets.SelectedTab ? iRowSel : -1);
						}
					}
					return string.Format("{0} occurrence(s) of '{1}' replaced.", cReplaced, this.TextSearch);
				}

				int iSetCur = Math.Max(0, this.frm.tabSets.SelectedIndex);
				int iRowCur = this.frm.CurrentRow;
				SafeSet ssCur = this.frm.CurrentSet;
				// The last field found is used only when the selection is still the last match's
				// row; otherwise -1 forward or int.MaxValue backward makes the whole current row
				// come next. Example: forward from {1, 2, -1}, the first later cell is {1, 2, 0}.
				int iFldCur = (ssCur == this.ssLast && iRowCur == this.iRowLast && iRowCur >= 0) ? this.iFldLast
					: (this.Forward ? -1 : int.MaxValue);
				int[] cur = new int[] {iSetCur, iRowCur, iFldCur};
				int n = lstCells.Count;
				// The first cell after, or last cell before, the current position; with none the
				// search wraps to the list's start or end.
				int iStart = this.Forward ? lstCells.FindIndex(c => Compare(c, cur) > 0)
					: lstCells.FindLastIndex(c => Compare(c, cur) < 0);
				if (iStart < 0) {
					iStart = this.Forward ? 0 : n - 1;
				}
				for (int k = 0; k < n; k++) {
					// The double modulo wraps negative indexes too: with 10 cells, start 2 and k =
					// 5 backward gives -3, then 7. With no cells the loop does not run and the
					// not-found message is returned.
					int[] cell = lstCells[((this.Forward ? iStart + k : iStart - k) % n + n) % n];
					SafeSet ss = (SafeSet)this.frm.sfile.Sets[cell[0]];
					string s = ((SafeRow)ss.Rows[cell[1]]).FieldStrings[cell[2]] ?? "";
					if (!rx.IsMatch(s)) {
						continue;
					}
					// The tab is selected before SetCell, since SetCell changes the current set.
					this.frm.tabSets.SelectedIndex = cell[0];
					if (this.Replace) {
						// Only the first match in the cell is replaced, with undo through SetCell.
						this.frm.SetCell(cell[1], cell[2], rx.Replace(s, Replacement(), 1));
					}
					this.frm.SelectRow(cell[0], cell[1]);
					// The found field becomes the current one, so cell commands act on it.
					this.frm.iFldClicked = cell[2];
					// Recorded so the next run continues after this cell.
					this.ssLast = ss;
					this.iRowLast = cell[1];
					this.iFldLast = cell[2];
					return null;
				}
				return string.Format("'{0}' was not found.", this.TextSearch);
			}
		}
	}
}
