/*
 * A dialog for editing the text of one field of a SafeRow in a RichTextBox, stored either as plain
 * text or as RTF markup. The caller sets EditText and RtfText before showing it. Load pushes that
 * text into the box, and FormClosing captures it back into sText, so EditText can still be read
 * after the dialog closes. The Copy and Paste buttons go through the clipboard. Paste is enabled
 * only while the clipboard holds text, and that is rechecked whenever the form is entered,
 * activated or changes visibility.
 */
namespace QuaveTec.DataWallet {
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	public class FormEditor : System.Windows.Forms.Form {
		private System.Windows.Forms.Panel panelMain;
		private System.Windows.Forms.Panel panelControl;
		private System.Windows.Forms.Panel panelEdit;
		private System.Windows.Forms.Button butnCancel;
		private System.Windows.Forms.Button butnOK;
		private System.Windows.Forms.RichTextBox rtbxEdit;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// True from Load until FormClosing. While it is set, EditText reads and writes the box
		/// directly; otherwise it uses only the cached sText.
		/// </summary>
		private bool			bActive;
		private bool			bRtf;
		private string			sText;
		private int				cRecurse;
		private System.Windows.Forms.CheckBox ckbxRtf;
		private System.Windows.Forms.Button butnCopy;
		private System.Windows.Forms.Button butnPaste;
		private SafeRow			srow;
		private int				iFld = -1;
		/// <summary>
		/// Holds the designer caption so that SetTitle can add the wallet, set and field details
		/// after it.
		/// </summary>
		private string			sCaption;

		public FormEditor(SafeRow srow, int iFld) {
			this.srow = srow;
			this.iFld = iFld;
			InitializeComponent();
			// Read after InitializeComponent, because that call assigns the designer caption to
			// Text.
			this.sCaption = this.Text;
			SetTitle();
		}

		private void SetTitle() {
			// Requires the row to have a parent set and that set a parent file. Example: "Edit
			// Cell Contents: Wallet 'Home', set 'Logins', field 2".
			SafeSet ss = this.srow.Parent;
			SafeFile sf = ss.Parent;
			this.Text = string.Format("{0}: Wallet '{1}', set '{2}', field {3}", this.sCaption, sf.Title, ss.Name, this.iFld);
		}

		public string EditText {
			get  {
				if (this.bActive)  {
					this.CaptureText();
				}
				return this.sText;
			}
			set  {
				this.sText = value;
				if (this.bActive)  {
					this.SetText();
				}
			}
		}

		public bool RtfText  {
			get  {
				return this.bRtf;
			}
			set  {
				this.bRtf = value;
			}
		}

		private string GetClipboardString()  {
			IDataObject idao = Clipboard.GetDataObject();
			if (idao == null)  {
				return null;
			}
			if (!idao.GetDataPresent(DataFormats.Text))  {
				return null;
			}
			return (string)idao.GetData(DataFormats.Text);
		}

		private void CaptureText() {
			// Reads the format selected by bRtf at the moment of capture, so toggling the checkbox
			// changes the format that gets stored, not the box content.
			this.sText = this.bRtf? rtbxEdit.Rtf: rtbxEdit.Text;
		}

		private string GetText()  {
			if (!this.bRtf)  {
				return rtbxEdit.Text;
			}
			return rtbxEdit.Rtf;
		}

		private void SetText()  {
			if (this.bRtf)  {
				// RichTextBox.Rtf accepts only RTF markup and throws ArgumentException for
				// anything else, such as pasted plain text, which goes in as plain text.
				try {
					rtbxEdit.Rtf = this.sText;
				} catch (ArgumentException) {
					rtbxEdit.Text = this.sText;
				}
			}  else  {
				rtbxEdit.Text = this.sText;
			}
		}

		private void HandleActivation() {
			this.butnPaste.Enabled = this.GetClipboardString() != null;
		}

		/// <summary>
		/// bActive is set before SetText, so later EditText calls go straight to the box. The
		/// checkbox is synced before that, so its CheckedChanged writes back the same bRtf value.
		/// </summary>
		private void FormEditor_Load(object sender, System.EventArgs e) {
			this.cRecurse++;
			this.bActive = true;
			this.ckbxRtf.Checked = this.bRtf;
			this.SetText();
			this.HandleActivation();
			this.cRecurse--;
		}

		private void FormEditor_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e) {
			// bActive is cleared and the text captured, so EditText returns the final text after
			// the controls are gone.
			this.bActive = false;
			this.CaptureText();
		}

		private void ckbxRtf_CheckedChanged(object sender, System.EventArgs e) {
			this.bRtf = this.ckbxRtf.Checked;
		}

		private void butnCopy_Click(object sender, System.EventArgs e) {
			// Copies RTF markup rather than plain text when bRtf is set.
			Clipboard.SetDataObject(this.EditText);
			this.HandleActivation();
		}

		private void butnPaste_Click(object sender, System.EventArgs e) {
			string s = this.GetClipboardString();
			if (s == null)  {
				return;
			}
			// The form is active, so the setter replaces the whole box content through SetText.
			// Clearing the clipboard afterwards lets HandleActivation disable Paste.
			this.EditText = s;
			Clipboard.Clear();
			this.HandleActivation();
		}

		private void FormEditor_Enter(object sender, System.EventArgs e) {
			this.HandleActivation();
		}

		private void FormEditor_VisibleChanged(object sender, System.EventArgs e) {
			this.HandleActivation();
		}

		private void FormEditor_Activated(object sender, System.EventArgs e) {
			this.HandleActivation();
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
			this.panelMain = new System.Windows.Forms.Panel();
			this.panelEdit = new System.Windows.Forms.Panel();
			this.rtbxEdit = new System.Windows.Forms.RichTextBox();
			this.panelControl = new System.Windows.Forms.Panel();
			this.ckbxRtf = new System.Windows.Forms.CheckBox();
			this.butnCancel = new System.Windows.Forms.Button();
			this.butnOK = new System.Windows.Forms.Button();
			this.butnCopy = new System.Windows.Forms.Button();
			this.butnPaste = new System.Windows.Forms.Button();
			this.panelMain.SuspendLayout();
			this.panelEdit.SuspendLayout();
			this.panelControl.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelMain
			// 
			this.panelMain.Controls.Add(this.panelEdit);
			this.panelMain.Controls.Add(this.panelControl);
			this.panelMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelMain.Location = new System.Drawing.Point(0, 0);
			this.panelMain.Name = "panelMain";
			this.panelMain.Size = new System.Drawing.Size(651, 314);
			this.panelMain.TabIndex = 0;
			// 
			// panelEdit
			// 
			this.panelEdit.Controls.Add(this.rtbxEdit);
			this.panelEdit.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelEdit.Location = new System.Drawing.Point(0, 0);
			this.panelEdit.Name = "panelEdit";
			this.panelEdit.Size = new System.Drawing.Size(651, 276);
			this.panelEdit.TabIndex = 0;
			// 
			// rtbxEdit
			// 
			this.rtbxEdit.BackColor = System.Drawing.Color.NavajoWhite;
			this.rtbxEdit.Dock = System.Windows.Forms.DockStyle.Fill;
			this.rtbxEdit.Location = new System.Drawing.Point(0, 0);
			this.rtbxEdit.Name = "rtbxEdit";
			this.rtbxEdit.Size = new System.Drawing.Size(651, 276);
			this.rtbxEdit.TabIndex = 0;
			this.rtbxEdit.Text = "";
			// 
			// panelControl
			// 
			this.panelControl.Controls.Add(this.butnPaste);
			this.panelControl.Controls.Add(this.butnCopy);
			this.panelControl.Controls.Add(this.ckbxRtf);
			this.panelControl.Controls.Add(this.butnCancel);
			this.panelControl.Controls.Add(this.butnOK);
			this.panelControl.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelControl.Location = new System.Drawing.Point(0, 276);
			this.panelControl.Name = "panelControl";
			this.panelControl.Size = new System.Drawing.Size(651, 38);
			this.panelControl.TabIndex = 1;
			// 
			// ckbxRtf
			// 
			this.ckbxRtf.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.ckbxRtf.AutoSize = true;
			this.ckbxRtf.Location = new System.Drawing.Point(341, 13);
			this.ckbxRtf.Name = "ckbxRtf";
			this.ckbxRtf.Size = new System.Drawing.Size(109, 17);
			this.ckbxRtf.TabIndex = 2;
			this.ckbxRtf.Text = "Store as rich text";
			this.ckbxRtf.UseVisualStyleBackColor = true;
			this.ckbxRtf.CheckedChanged += new System.EventHandler(this.ckbxRtf_CheckedChanged);
			// 
			// butnCancel
			// 
			this.butnCancel.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.butnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.butnCancel.Location = new System.Drawing.Point(564, 9);
			this.butnCancel.Name = "butnCancel";
			this.butnCancel.Size = new System.Drawing.Size(75, 23);
			this.butnCancel.TabIndex = 1;
			this.butnCancel.Text = "Cancel";
			this.butnCancel.UseVisualStyleBackColor = true;
			// 
			// butnOK
			// 
			this.butnOK.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.butnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.butnOK.Location = new System.Drawing.Point(483, 9);
			this.butnOK.Name = "butnOK";
			this.butnOK.Size = new System.Drawing.Size(75, 23);
			this.butnOK.TabIndex = 0;
			this.butnOK.Text = "OK";
			this.butnOK.UseVisualStyleBackColor = true;
			// 
			// butnCopy
			// 
			this.butnCopy.Location = new System.Drawing.Point(12, 6);
			this.butnCopy.Name = "butnCopy";
			this.butnCopy.Size = new System.Drawing.Size(75, 23);
			this.butnCopy.TabIndex = 3;
			this.butnCopy.Text = "Copy";
			this.butnCopy.UseVisualStyleBackColor = true;
			this.butnCopy.Click += new System.EventHandler(this.butnCopy_Click);
			// 
			// butnPaste
			// 
			this.butnPaste.Location = new System.Drawing.Point(93, 7);
			this.butnPaste.Name = "butnPaste";
			this.butnPaste.Size = new System.Drawing.Size(75, 23);
			this.butnPaste.TabIndex = 4;
			this.butnPaste.Text = "Paste";
			this.butnPaste.UseVisualStyleBackColor = true;
			this.butnPaste.Click += new System.EventHandler(this.butnPaste_Click);
			// 
			// FormEditor
			// 
			this.AcceptButton = this.butnOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.butnCancel;
			this.ClientSize = new System.Drawing.Size(651, 314);
			this.Controls.Add(this.panelMain);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormEditor";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Edit Cell Contents";
			this.Enter += new System.EventHandler(this.FormEditor_Enter);
			this.Activated += new System.EventHandler(this.FormEditor_Activated);
			this.VisibleChanged += new System.EventHandler(this.FormEditor_VisibleChanged);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormEditor_FormClosing);
			this.Load += new System.EventHandler(this.FormEditor_Load);
			this.panelMain.ResumeLayout(false);
			this.panelEdit.ResumeLayout(false);
			this.panelControl.ResumeLayout(false);
			this.panelControl.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
